/*
 * Declares the object kinds of the knowledge base and the editing surfaces of two library kinds.
 * QbjectType names the three kinds that _Locale asks its QbjectFactory for, and the empty
 * definition interfaces tell definition kinds apart by type alone. The Chopper namespace describes
 * a library that splits text, driven by a table of character classifications and operations and by
 * an ordered list of vocabulary or regular-expression rules. The Grammar namespace describes a
 * library of symbols, each with prioritized rules made of sequences of symbols.
 */
namespace FendeVel.QKB {
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
public enum QbjectType { Library, Definition, Datatype };
/// <summary>
/// Adds no members; the definition kind is carried only by the type itself.
/// </summary>
public interface ICaseDefn : IDefinition { }
public interface IExtractionDefn : IDefinition { }
public interface IGenderDefn : IDefinition { }
public interface IIdentificationDefn : IDefinition { }
public interface ILanguageGuessDefn : IDefinition { }
public interface ILocaleGuessDefn : IDefinition { }
public interface IParseDefn : IDefinition { }
public interface IPatternDefn : IDefinition { }
public interface IStandardizationDefn : IDefinition { }
}
namespace FendeVel.QKB.Chopper {
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// Chop returns a list of strings for one input; Table and Rules are the library's editable parts.
/// </summary>
public interface IChopper : ILibrary {
  IList<string> Chop (string input);
  ITable Table { get; }
  IRules Rules { get; }
} // interface IChopper
public interface IClassification : IDisposable {
  public enum Type { Letter, LowerCaseLetter, UpperCaseLetter, Number, LeadSeparator, TrailSeparator, FullSeparator, DefaultCJK, Null, None }
  string Name { get; }
  IClassification.Type Class { get; }
} // interface IClassification
/// <summary>
/// Indexed by int but counted by uint, so callers convert between the two when looping.
/// </summary>
public interface IClassifications : IDisposable {
  IClassification this [int index] { get; }
  uint Count { get; }
} // interface IClassifications
public interface IOperation : IDisposable {
  public enum Type { Use, Hide, Suppress, Replace, None }
  string Name { get; }
  IOperation.Type Operation { get; }
} // interface IOperation
public interface IOperations : IDisposable {
  IOperation this [int index] { get; }
  uint Count { get; }
} // interface IOperations
public interface IRegexRule : IRule {
  string Expression { get; }
} // interface IRegexRule
/// <summary>
/// Not the same type as FendeVel.QKB.Grammar.IRule, which shares its name; the two derived kinds
/// here are IRegexRule and IVocabRule.
/// </summary>
public interface IRule : IDisposable {
    public enum RuleType { Vocab, Regex }
    public enum ChopMode { Before, After, None, Both }
    IRule.RuleType Type { get; }
    string Prereq { get; }
    string Flags { get; }
    IRule.ChopMode Mode { get; }
    string Notes { get; }
} // interface IRule
/// <summary>
/// An ordered, indexed list that can also be enumerated; Create has one overload per rule kind, and
/// Add and Insert take the rule to place.
/// </summary>
public interface IRules : IDisposable, IEnumerable<IRule> {
  IRule this [int index] { get; set; }
  uint Count { get; }
  bool Enabled { [return: MarshalAs (UnmanagedType.U1)] get; [param: MarshalAs (UnmanagedType.U1)] set; }
  string InitFlags { get; set; }
  void Clear();
  void Add (IRule rule);
  IRegexRule Create (string regex, string prereq, string flags, IRule.ChopMode mode, string notes);
  IVocabRule Create (FendeVel.QKB.Vocab.IVocab vocab, ICategory cat, [MarshalAs (UnmanagedType.U1)] bool shortest, string prereq, string flags, IRule.ChopMode mode, string notes);
  void Insert (int index, IRule rule);
  IRule Remove (int index);
} // interface IRules
public interface ITable : IDisposable {
  /// <summary>
  /// Indexed by int, each slot holding a Metadata value that can be replaced.
  /// </summary>
  Metadata this [int index] { get; set; }
  bool Enabled { [return: MarshalAs (UnmanagedType.U1)] get; [param: MarshalAs (UnmanagedType.U1)] set; }
  bool UsingImplicitSep { [return: MarshalAs (UnmanagedType.U1)] get; [param: MarshalAs (UnmanagedType.U1)] set; }
  bool BatchMode { [return: MarshalAs (UnmanagedType.U1)] get; [param: MarshalAs (UnmanagedType.U1)] set; }
  IClassifications Classifications { get; }
  IOperations Operations { get; }
} // interface ITable
public interface IVocabRule : IRule {
  FendeVel.QKB.Vocab.IVocab Vocab { get; }
  ICategory Category { get; }
  bool UsingShortest { [return: MarshalAs (UnmanagedType.U1)] get; }
} // interface IVocabRule
}
namespace FendeVel.QKB.Grammar {
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// How strongly a rule is preferred over the other rules of its symbol, from least to most.
/// </summary>
public enum Priority { VeryLow, Low, Medium, High, VeryHigh }
/// <summary>
/// A symbol can be found by name or by category, while Symbols, Terminals and Nonterminals give
/// whole sets.
/// </summary>
public interface IGrammar : ILibrary, IEnumerable<ISymbol> {
  ISymbol this [string name] { get; }
  ISymbol this [ICategory cat] { get; }
  ISymbols Symbols { get; }
  ISymbols Terminals { get; }
  ISymbols Nonterminals { get; }
} // interface IGrammar
/// <summary>
/// One rule of Parent: an ordered list of symbols, indexed by int for reading but by uint for
/// Insert and Remove.
/// </summary>
public interface IRule : IEnumerable<ISymbol>, IDisposable {
  ISymbol this [int index] { get; }
  uint Count { get; }
  Priority Priority { get; set; }
  ISymbol Parent { get; }
  void Add (ISymbol sym);
  void Insert (uint index, ISymbol sym);
  ISymbol Remove (uint index);
} // interface IRule
/// <summary>
/// Add creates a rule from a priority and its first symbol and returns it; further symbols go
/// through IRule.Add or Insert.
/// </summary>
public interface IRules : IDisposable, IEnumerable<IRule> {
  IRule this [int index] { get; }
  uint Count { get; }
  ISymbol Parent { get; }
  IRule Add (Priority priority, ISymbol firstSym);
  void Remove (IRule rule);
  void Clear();
} // interface IRules
public interface ISymbol : IDisposable {
  ICategory Category { get; }
  bool IsTerminal { [return: MarshalAs (UnmanagedType.U1)] get; }
  IRules Rules { get; }
  IGrammar Grammar { get; }
} // interface ISymbol
/// <summary>
/// A predicate over symbols, visible only inside the assembly.
/// </summary>
internal interface ISymbolFilter {
  [return: MarshalAs (UnmanagedType.U1)]
  bool Matches (ISymbol symbol);
} // interface ISymbolFilter
/// <summary>
/// Looks symbols up by position, category or name; Has tests a category without fetching a symbol.
/// </summary>
public interface ISymbols : IDisposable, IEnumerable<ISymbol> {
  ISymbol this [int index] { get; }
  ISymbol this [ICategory cat] { get; }
  ISymbol this [string name] { get; }
  uint Count { get; }
  ISymbol Add (ICategory category);
  [return: MarshalAs (UnmanagedType.U1)]
  bool Has (ICategory category);
} // interface ISymbols
}
