/*
 * Tests the en-US "names" grammar. It covers looking up symbols by index, category and
 * abbreviation, and how adding or removing rules moves a symbol between the nonterminal and
 * terminal sets. It also covers editing the symbols in a rule, and saving and reading back. Spell
 * writes a rule as its priority followed by its symbols' abbreviations, such as "High: GIVEN
 * FAMILY", so rule lists compare as strings.
 */
using System.Linq;
using FendeVel.QKB;
using FendeVel.QKB.Grammar;
using Xunit;

namespace FendeVel.QKB.Tests
{
	public class GrammarTests
	{
		private static IGrammar Names(ISession session)
		{
			// With inherit false, the grammar has to be in en-US itself.
			return (IGrammar)session.QKB.GetLocale("en-US", true).GetLibrary("names", LibraryType.Grammar, false);
		}

		private static string Spell(IRule rule)
		{
			return rule.Priority + ": " + string.Join(" ", rule.Select(s => s.Category.Abbreviation));
		}

		[Fact]
		public void SymbolsAreFoundByIndexCategoryAndAbbreviation()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				IGrammar grammar = Names(kb.Open());
				// The indexer takes an abbreviation or a category and gives back the same symbol
				// object either way.
				ISymbol name = grammar["NAME"];
				Assert.Same(name, grammar.Symbols[0]);
				Assert.Same(name, grammar[name.Category]);
				Assert.True(grammar.Symbols.Has(name.Category));
				Assert.Equal("Person Name", name.Category.Name);
				Assert.Equal(4u, grammar.Symbols.Count);
				// An unknown abbreviation throws QKBException, while an index equal to Count
				// throws IndexOutOfRangeException.
				Assert.Equal("Unknown category: NONE", Assert.Throws<QKBException>(() => grammar["NONE"]).Comment);
				Assert.Throws<System.IndexOutOfRangeException>(() => grammar.Symbols[4]);
				Assert.Equal(new[] { "NAME", "GIVEN", "FAMILY", "TITLE" }, grammar.Select(s => s.Category.Abbreviation));
				// The sample has one nonterminal, NAME, with three rules listed from High down to
				// Low.
				Assert.Equal(new[] { "High: GIVEN FAMILY", "Medium: TITLE GIVEN FAMILY", "Low: FAMILY GIVEN" }, name.Rules.Select(Spell));
			}
		}

		[Fact]
		public void RulesMakeSymbolsNonterminal()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				ISession session = kb.Open();
				IGrammar grammar = Names(session);
				Assert.Equal(new[] { "NAME" }, grammar.Nonterminals.Select(s => s.Category.Abbreviation));
				Assert.Equal(new[] { "GIVEN", "FAMILY", "TITLE" }, grammar.Terminals.Select(s => s.Category.Abbreviation));
				Assert.Equal(3u, grammar.Terminals.Count);

				ISymbol title = grammar["TITLE"];
				// Rules.Add returns the new rule. Giving TITLE a rule puts it in Nonterminals
				// after NAME and takes it out of Terminals.
				IRule titled = title.Rules.Add(Priority.VeryLow, grammar["GIVEN"]);
				Assert.False(title.IsTerminal);
				Assert.Equal(new[] { "NAME", "TITLE" }, grammar.Nonterminals.Select(s => s.Category.Abbreviation));
				Assert.Same(title, grammar.Nonterminals[1]);
				Assert.Equal("Symbol not found in set: TITLE", Assert.Throws<QKBException>(() => grammar.Terminals["TITLE"]).Comment);
				// Removing its only rule makes TITLE a terminal again.
				title.Rules.Remove(titled);
				Assert.True(grammar.Terminals.Has(title.Category));

				ICategory suffix = new FendeVel.QKB._Category("Suffix", "SUFFIX");
				// A new symbol has no rules, so it is added through Terminals, lands after the
				// four existing symbols and marks the grammar modified. Adding it again through
				// Symbols throws, and Nonterminals.Add gives null for a new category.
				ISymbol added = grammar.Terminals.Add(suffix);
				Assert.Same(added, grammar.Symbols[4]);
				Assert.True(grammar.Modified);
				Assert.Equal("Symbol already exists: SUFFIX", Assert.Throws<QKBException>(() => grammar.Symbols.Add(suffix)).Comment);
				Assert.Null(grammar.Nonterminals.Add(new FendeVel.QKB._Category("Middle", "MIDDLE")));
			}
		}

		[Fact]
		public void RulesHoldSymbolsInOrder()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				IGrammar grammar = Names(kb.Open());
				IRule rule = grammar["NAME"].Rules[0];
				// Rule 0 starts as GIVEN FAMILY. Inserting TITLE in front and appending TITLE
				// gives TITLE GIVEN FAMILY TITLE, and removing index 2 takes FAMILY out.
				rule.Insert(0, grammar["TITLE"]);
				rule.Add(grammar["TITLE"]);
				Assert.Same(grammar["FAMILY"], rule.Remove(2));
				rule.Priority = Priority.VeryHigh;
				Assert.Equal("VeryHigh: TITLE GIVEN TITLE", Spell(rule));
				Assert.Same(grammar["NAME"], rule.Parent);
				// Clearing NAME's rules leaves the grammar with no nonterminal at all.
				grammar["NAME"].Rules.Clear();
				Assert.True(grammar["NAME"].IsTerminal);
				Assert.Empty(grammar.Nonterminals);
			}
		}

		[Fact]
		public void SavedGrammarsReadBackTheSame()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				ISession session = kb.Open(true);
				IGrammar grammar = Names(session);
				ISymbol title = grammar["TITLE"];
				// Rules.Add starts a rule holding one symbol and returns it, so the Add on the
				// result appends the next symbol: FAMILY GIVEN.
				title.Rules.Add(Priority.VeryHigh, grammar["FAMILY"]).Add(grammar["GIVEN"]);
				grammar.Save();
				// This second rule is saved, then its only symbol is removed and the grammar saved
				// again; editing a rule's symbols also marks the grammar modified. The reread
				// grammar shows only the first rule on TITLE, so the emptied rule is not kept.
				IRule emptied = title.Rules.Add(Priority.Low, grammar["NAME"]);
				Assert.True(grammar.Modified);
				grammar.Save();
				emptied.Remove(0);
				Assert.True(grammar.Modified);
				grammar.Save();

				IGrammar reread = Names(kb.Open());
				Assert.Equal(new[] { "NAME", "GIVEN", "FAMILY", "TITLE" }, reread.Select(s => s.Category.Abbreviation));
				// NAME's rules read back exactly as in the session that saved them.
				Assert.Equal(grammar["NAME"].Rules.Select(Spell), reread["NAME"].Rules.Select(Spell));
				Assert.Equal(new[] { "VeryHigh: FAMILY GIVEN" }, reread["TITLE"].Rules.Select(Spell));
				Assert.Equal("Title", reread["TITLE"].Category.Name);
			}
		}
	}
}
