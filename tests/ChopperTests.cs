/*
 * Tests the en-US chopper named "basic". It covers how its character table splits text by each
 * character's class and operation, and how its regex and vocabulary rules cut tokens at their
 * matches in each chop mode. It also covers editing table entries and the rule list with its index
 * bounds, and checks that a saved chopper read back in a new session chops the same. Chop joins
 * the tokens with "|" so each expected string shows where the boundaries fall.
 */
using System;
using System.Linq;
using FendeVel.QKB;
using FendeVel.QKB.Chopper;
using FendeVel.QKB.Vocab;
using Xunit;

namespace FendeVel.QKB.Tests
{
	public class ChopperTests
	{
		private static IChopper Basic(ISession session)
		{
			return (IChopper)session.QKB.GetLocale("en-US", true).GetLibrary("basic", LibraryType.Chopper, true);
		}

		private static string Chop(IChopper chopper, string input)
		{
			return string.Join("|", chopper.Chop(input));
		}

		[Fact]
		public void TheTableSplitsByEachCharactersClassAndOperation()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				IChopper chopper = Basic(kb.Open());
				// Rules are switched off so that only the table decides the tokens here.
				chopper.Rules.Enabled = false;
				// Repeated spaces give no empty tokens, the apostrophe vanishes from O'Brien, the
				// hyphen splits Smith-Jones and is dropped, the comma becomes a token of its own,
				// Dr. keeps its full stop and # starts a token of its own.
				Assert.Equal("Dr.|Jon|OBrien|Smith|Jones|,|Apt|#5", Chop(chopper, " Dr.Jon  O'Brien Smith-Jones, Apt#5"));
				// Text made only of separators gives no tokens at all.
				Assert.Equal("", Chop(chopper, " - "));
				// A tab splits too, and a letter outside ASCII stays inside its word.
				Assert.Equal("Ünal|7", Chop(chopper, "Ünal\t7"));

				chopper.Table.UsingImplicitSep = true;
				// Setting an entry replaces that character's metadata in this chopper's table.
				chopper.Table['a'] = new Metadata('a', "a", IOperation.Type.Use, IClassification.Type.LowerCaseLetter);
				Assert.Equal("a|a.|a", Chop(chopper, "ab,a.c a"));
				// With the table off as well, each punctuation mark still splits the text and
				// becomes a token of its own.
				chopper.Table.Enabled = false;
				Assert.Equal("Jon|,|Dr|.|O|'|Brien", Chop(chopper, "Jon,Dr.O'Brien"));
			}
		}

		[Fact]
		public void RulesSplitTokensAtTheirMatches()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				IChopper chopper = Basic(kb.Open());
				// The sample's two rules, a regex and a vocabulary rule, cut JonSmyth and 5B,
				// which stay whole once the rules are cleared.
				Assert.Equal("Jon|Smyth|Apt|#|5|B", Chop(chopper, "JonSmyth Apt#5B"));
				IRules rules = chopper.Rules;
				rules.Clear();
				Assert.Equal("JonSmyth", Chop(chopper, "JonSmyth"));
				// The two arrays line up by index, and each mode is tried on aXxb with a rule x+
				// under flag "i", which matches Xx. Before cuts ahead of the match, After cuts
				// behind it, Both cuts on each side and None does not cut.
				var modes = new[] { IRule.ChopMode.Before, IRule.ChopMode.After, IRule.ChopMode.Both, IRule.ChopMode.None };
				var expected = new[] { "a|Xxb", "aXx|b", "a|Xx|b", "aXxb" };
				for (int i = 0; i < modes.Length; i++)
				{
					rules.Clear();
					rules.Add(rules.Create("x+", "", "i", modes[i], ""));
					Assert.Equal(expected[i], Chop(chopper, "aXxb"));
				}

				IVocab names = (IVocab)chopper.Locale.GetLibrary("names", LibraryType.Vocab, false);
				rules.Clear();
				// The false argument is UsingShortest. With it off, the longest TITLE word at the
				// start wins, so once MRS is added MRSMITH cuts as MRS|MITH. With it on, as below,
				// MR wins again.
				rules.Add(rules.Create(names, names.Categories["TITLE"], false, "", "", IRule.ChopMode.After, ""));
				Assert.Equal("MR|SMITH|Mrs", Chop(chopper, "MRSMITH Mrs"));
				names.Words.Add("MRS").Add(names.Categories["TITLE"], IVocab.Likelihood.High);
				Assert.Equal("MRS|MITH", Chop(chopper, "MRSMITH"));
				// Assigning by index replaces the rule in place.
				rules[0] = rules.Create(names, names.Categories["TITLE"], true, "", "", IRule.ChopMode.After, "");
				Assert.Equal("MR|SMITH", Chop(chopper, "MRSMITH"));
			}
		}

		[Fact]
		public void TableEntriesAndRuleSetsAreEdited()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				IChopper chopper = Basic(kb.Open());
				ITable table = chopper.Table;
				Assert.Equal(IOperation.Type.Replace, table['-'].Operation);
				Assert.Equal(IClassification.Type.UpperCaseLetter, table['A'].Class);
				Assert.Equal(IClassification.Type.FullSeparator, table[','].Class);
				// Making '/' a Replace character with a Null class splits a/b into two tokens and
				// marks the chopper modified.
				table['/'] = new Metadata('/', "slash", IOperation.Type.Replace, IClassification.Type.Null);
				Assert.Equal("slash", table['/'].Description);
				Assert.Equal("a|b", Chop(chopper, "a/b"));
				Assert.True(chopper.Modified);
				// Operations[5] lies past the end of the operation list and throws
				// IndexOutOfRangeException.
				Assert.Equal(10u, table.Classifications.Count);
				Assert.Equal(IClassification.Type.TrailSeparator, table.Classifications[5].Class);
				Assert.Equal("Suppress", table.Operations[2].Name);
				Assert.Throws<IndexOutOfRangeException>(() => table.Operations[5]);

				IRules rules = chopper.Rules;
				// The sample's rule list holds one regex rule followed by one vocabulary rule.
				Assert.Equal(new[] { "Regex", "Vocab" }, rules.Select(r => r.Type.ToString()));
				IRule digits = rules[0];
				IRule first = rules.Create("^a", "", "", IRule.ChopMode.After, "first");
				// Insert at 1 puts the new rule between the two existing rules; Insert at 3, equal
				// to Count, appends.
				rules.Insert(1, first);
				rules.Insert(3, rules.Create("z", "", "", IRule.ChopMode.Before, "last"));
				Assert.Equal(new[] { "digits stand apart", "first", "a family name starts a token", "last" }, rules.Select(r => r.Notes));
				rules[2] = rules.Create("q", "", "", IRule.ChopMode.None, "replaced");
				// Remove returns the rule it takes out, and the later rules shift down by one.
				Assert.Same(digits, rules.Remove(0));
				Assert.Equal(new[] { "first", "replaced", "last" }, rules.Select(r => r.Notes));
				// Insert accepts 0 to Count and Remove accepts 0 to Count-1, and both throw
				// IndexOutOfRangeException outside those ranges; the indexer throws
				// ArgumentOutOfRangeException instead.
				Assert.Throws<IndexOutOfRangeException>(() => rules.Insert(4, first));
				Assert.Throws<IndexOutOfRangeException>(() => rules.Insert(-1, first));
				Assert.Throws<IndexOutOfRangeException>(() => rules.Remove(3));
				Assert.Throws<ArgumentOutOfRangeException>(() => rules[3]);
				Assert.Equal(3u, rules.Count);
			}
		}

		[Fact]
		public void SavedChoppersChopTheSame()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				// The chopper is edited and saved through this session; a later session reads it
				// back.
				IChopper chopper = Basic(kb.Open(true));
				chopper.Table['/'] = new Metadata('/', "slash", IOperation.Type.Use, IClassification.Type.LeadSeparator);
				chopper.Table.UsingImplicitSep = true;
				IVocab names = (IVocab)chopper.Locale.GetLibrary("names", LibraryType.Vocab, false);
				chopper.Rules.Insert(0, chopper.Rules.Create(names, names.Categories["GIVEN"], true, "", "i", IRule.ChopMode.After, "given first"));
				chopper.Rules.InitFlags = "x";
				// '\\' is given the same metadata as '/' and reads back with the "slash"
				// description too.
				chopper.Table['\\'] = chopper.Table['/'];
				// The titles vocabulary is created and saved in a second session before a rule
				// refers to it, so the saved chopper depends on a library other than names.
				IVocab titles = (IVocab)kb.Open(true).QKB.GetLocale("en-US", true).CreateLibrary("titles", "Titles", "", LibraryType.Vocab);
				titles.Categories.Add(names.Categories["TITLE"]);
				titles.Words.Add("MME").Add(names.Categories["TITLE"], IVocab.Likelihood.High);
				titles.Save();
				chopper.Rules.Add(chopper.Rules.Create(titles, titles.Categories["TITLE"], false, "", "", IRule.ChopMode.After, "titre"));
				chopper.Save();

				IChopper reread = Basic(kb.Open());
				Assert.True(reread.Table.UsingImplicitSep);
				// Implicit separators are turned off on both choppers so the two are compared
				// under the same settings.
				reread.Table.UsingImplicitSep = chopper.Table.UsingImplicitSep = false;
				const string input = "JonSmith/x5 Dr.O'Neil+Brown";
				// After the edit, '/' leads a token, so /x stays together; O'Neil loses its
				// apostrophe and + stands as a token of its own.
				Assert.Equal("Jon|Smith|/x|5|Dr.|ONeil|+|Brown", Chop(reread, input));
				Assert.Equal(Chop(chopper, input), Chop(reread, input));
				var rule = (IVocabRule)reread.Rules[0];
				Assert.Equal(new object[] { "names", "GIVEN", true, "given first", "x" }, new object[] { rule.Vocab.Name, rule.Category.Abbreviation, rule.UsingShortest, rule.Notes, reread.Rules.InitFlags });
				Assert.Equal("slash", reread.Table['/'].Description);
				Assert.Equal("slash", reread.Table['\\'].Description);
				// The rule on the titles library survives the save as well and cuts MME off the
				// front.
				Assert.Equal("MME|Durand", Chop(reread, "MMEDurand"));
			}
		}
	}
}
