/*
 * Joins every argument after the first into one text and connects through a local host to the
 * knowledge base folder named by the first argument. It then prints what the knowledge base makes
 * of that text. It starts with the knowledge base as a whole: its generic upper case, and each
 * locale with its parent. It then goes down to the en-US locale, lists its definitions and
 * libraries with inheritance, and runs the text through a match definition, a phonetic library, a
 * regex library, a scheme, a chopper, a vocabulary and a grammar.
 */
using System;
using System.Linq;
using FendeVel.QKB;
using FendeVel.QKB.Chopper;
using FendeVel.QKB.Grammar;
using FendeVel.QKB.Phonetx;
using FendeVel.QKB.Regexlib;
using FendeVel.QKB.Scheme;
using FendeVel.QKB.Vocab;

/// <summary>
/// Opens the knowledge base folder given first and shows what it makes of the text given after it.
/// </summary>
internal static class Program
{
	private static int Main(string[] args)
	{
		// At least two arguments are needed, the folder and one word of text; with fewer, the
		// usage goes to standard error and the exit code is 2.
		if (args.Length < 2)
		{
			Console.Error.WriteLine("usage: Example.exe <knowledge base folder> <text>");
			return 2;
		}
		// The arguments after the folder are joined with single spaces, so Jon Smith given as two
		// arguments gives the same text as "Jon Smith" quoted as one.
		string text = string.Join(" ", args, 1, args.Length - 1);
		using (IHost host = new Host("localhost"))
		{
			// false asks for a session that is not an edit session; the connection tests show that
			// several of these can share one connection.
			ISession session = host.Connect(args[0]).CreateSession(false);
			IQKB qkb = session.QKB;
			Console.WriteLine("Upper case: " + qkb.GenericUppercase(text));
			foreach (ILocaleInfo info in qkb.GetAvailableLocaleInfo())
			{
				// Each locale is fetched only to read its Parent; a locale with no parent prints
				// no parent part.
				ILocale parent = qkb.GetLocale(info.ISO, true).Parent;
				Console.WriteLine("Locale " + info.ISO + ": " + info.Description + (parent == null ? "" : ", parent " + parent.ISOName));
			}
			ILocale locale = qkb.GetLocale("en-US", true);
			foreach (IDefinition definition in locale.GetDefinitions(true))
				Console.WriteLine("Definition " + definition.Subtype.Name + " " + definition.Name + " of " + definition.Datatype.Name + " in " + definition.Locale.ISOName);
			IMatchDefn match = (IMatchDefn)locale.GetDefinition("Name", DefinitionType.Match, true);
			// The same text is coded at sensitivities 50 and 85 so the two codes can be compared
			// side by side.
			Console.WriteLine("Match code at 50: " + match.Matchcode(text, 50) + ", at 85: " + match.Matchcode(text, 85));
			foreach (ILibrary library in locale.GetLibraries(true))
				Console.WriteLine("Library " + library.Subtype.Name + " " + library.Name + ": " + library.FriendlyName + " in " + library.Locale.ISOName);
			Console.WriteLine("Phonetx english: " + ((IPhonetx)locale.GetLibrary("english", LibraryType.Phonetx, true)).Apply(text));
			Console.WriteLine("Regexlib cleanup: " + ((IRegexlib)locale.GetLibrary("cleanup", LibraryType.Regex, true)).Apply(text));
			// The ?? covers a text the scheme holds no standard for.
			Console.WriteLine("Scheme states: " + (((IScheme)locale.GetLibrary("states", LibraryType.Scheme, true)).get_Item(text) ?? "(no standard)"));
			Console.WriteLine("Chopper basic: " + string.Join(" | ", ((IChopper)locale.GetLibrary("basic", LibraryType.Chopper, true)).Chop(text)));
			IVocab vocab = (IVocab)locale.GetLibrary("names", LibraryType.Vocab, true);
			// Words are looked up in upper case, split on spaces, commas and full stops with empty
			// pieces dropped, so "Smith, Jon." gives SMITH and JON.
			foreach (string part in qkb.GenericUppercase(text).Split(new[] { ' ', ',', '.' }, StringSplitOptions.RemoveEmptyEntries))
			{
				IWord word = vocab.Words[part];
				Console.Write("Vocab names " + part + ":");
				// A word the vocabulary lacks comes back null; it is listed with no categories and
				// then marked as not a word.
				foreach (IWordCategory category in word == null ? new IWordCategory[0] : word.Categories)
					Console.Write(" " + category.Category.Name + " (" + category.Likelihood + ")");
				Console.WriteLine(word == null ? " (not a word)" : "");
			}
			// Only nonterminals are walked, so symbols without rules print nothing.
			foreach (ISymbol symbol in ((IGrammar)locale.GetLibrary("names", LibraryType.Grammar, true)).Nonterminals)
			{
				foreach (var rule in symbol.Rules)
					Console.WriteLine("Grammar names " + symbol.Category.Abbreviation + " (" + rule.Priority + "): " + string.Join(" ", rule.Select(part => part.Category.Abbreviation)));
			}
		}
		return 0;
	}
}
