/*
 * Exercises the two rule libraries: Phonetx, whose rules carry an expression, replacement,
 * priority and three flags, and Regexlib, whose rules carry a regex, replacement and notes. The
 * tests cover applying the sample libraries of en-US, rule order and flag effects, refusal of
 * invalid expressions, enumerator invalidation, Move, and saving then rereading in a new session.
 */
using System.Collections.Generic;
using System.Linq;
using FendeVel.QKB;
using FendeVel.QKB.Phonetx;
using FendeVel.QKB.Regexlib;
using Xunit;
using IRule = FendeVel.QKB.Phonetx.IRule;

namespace FendeVel.QKB.Tests
{
	public class RuleLibraryTests
	{
		private static IPhonetx Phonetx(ISession session)
		{
			return (IPhonetx)session.QKB.GetLocale("en-US", true).GetLibrary("english", LibraryType.Phonetx, true);
		}

		private static IRegexlib Regexlib(ISession session)
		{
			return (IRegexlib)session.QKB.GetLocale("en-US", true).GetLibrary("cleanup", LibraryType.Regex, false);
		}

		[Fact]
		public void SampleLibrariesRewriteTheirInputs()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				ISession session = kb.Open();
				Assert.Equal("Filip Night", Phonetx(session).Apply("Phillip Knight"));
				Assert.Equal("SmIt SKmit", Phonetx(session).Apply("Smyt Schmitt"));
				Assert.Equal("Smith, Jon.", Regexlib(session).Apply("  Smith ,   Jon... "));
				Assert.Equal("a, b", Regexlib(session).Apply("a,b"));
			}
		}

		[Fact]
		public void PhonetxRulesFollowTheirOrderAndFlags()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				IPhonetx phonetx = (IPhonetx)kb.Open(true).QKB.GetLocale("en", true).CreateLibrary("flags", "Flags", "", LibraryType.Phonetx);
				IRule toB = phonetx.Add("A", "B", 0, false, false, false);
				IRule toC = phonetx.Add("B", "C", 0, false, false, false);
				// Rules run in list order: "ABa" becomes "BBa" then "CCa", and lowercase a is
				// untouched; after Move puts B→C first it becomes "ACa" then "BCa".
				Assert.Equal("CCa", phonetx.Apply("ABa"));
				phonetx.Move(toC, toB);
				Assert.Equal("BCa", phonetx.Apply("ABa"));

				phonetx.Clear();
				Assert.Equal("ABa", phonetx.Apply("ABa"));
				// Without the fifth argument a rule fires once per pass, so "XAAA" loses one A;
				// with it true the rule repeats until "X" is left.
				phonetx.Add("XA", "X", 0, false, false, false);
				Assert.Equal("XAA", phonetx.Apply("XAAA"));
				phonetx.Clear();
				phonetx.Add("XA", "X", 0, false, true, false);
				Assert.Equal("X", phonetx.Apply("XAAA"));

				phonetx.Clear();
				phonetx.Add("B", "A", 0, false, false, false);
				IRule reset = phonetx.Add("C", "B", 0, false, false, false);
				// "C" becomes "B" only after the B→A rule has passed; with the fourth argument
				// true, a firing restarts the list so B→A then yields "A".
				Assert.Equal("B", phonetx.Apply("C"));
				phonetx.Remove(reset);
				phonetx.Add("C", "B", 0, true, false, false);
				Assert.Equal("A", phonetx.Apply("C"));

				phonetx.Clear();
				phonetx.Add("a", "b", 0, false, false, false);
				Assert.Equal("bA", phonetx.Apply("aA"));
				// The sixth argument makes the match case-insensitive, so "A" is rewritten too.
				phonetx.Add("a", "b", 0, false, false, true);
				Assert.Equal("bb", phonetx.Apply("aA"));

				phonetx.Clear();
				phonetx.Add("^A", "AA", 0, false, true, false);
				// "^A"→"AA" would repeat forever; length 1001 from one A means the repeats stop
				// after 1000 replacements.
				Assert.Equal(1001, phonetx.Apply("A").Length);
			}
		}

		[Fact]
		public void InvalidExpressionsAreRefused()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				ISession session = kb.Open();
				IPhonetx phonetx = Phonetx(session);
				Assert.Equal("Rule is invalid.", Assert.Throws<QKBException>(() => phonetx.Add("(", "x", 0, false, false, false)).Comment);
				// A refused Add leaves the library unchanged: counts stay 6 and 4 and Modified
				// stays false.
				Assert.Equal(6u, phonetx.Count);
				IRegexlib regexlib = Regexlib(session);
				Assert.Equal("Rule is invalid.", Assert.Throws<QKBException>(() => regexlib.Add("[a", "x", "")).Comment);
				Assert.Equal(4u, regexlib.Count);
				Assert.False(phonetx.Modified);
			}
		}

		[Fact]
		public void EnumeratorsVisitEveryRuleAndFailAfterAChange()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				ISession session = kb.Open();
				IPhonetx phonetx = Phonetx(session);
				Assert.Equal(new[] { "PH", @"([A-Z])\1", @"\bKN", "SCH", "CK", "Y" }, phonetx.Select(r => r.Expression));
				// An enumerator taken before a Remove or Move throws on its next MoveNext.
				IEnumerator<IRule> stale = phonetx.GetEnumerator();
				phonetx.Remove(phonetx[0]);
				Assert.Equal("Phonetx enumerator is invalid.", Assert.Throws<QKBException>(() => stale.MoveNext()).Comment);

				IRegexlib regexlib = Regexlib(session);
				Assert.Equal(new[] { "one space between words", "trim the ends", "one space after a comma", "one full stop" }, regexlib.Select(r => r.Notes));
				IEnumerator<FendeVel.QKB.Regexlib.IRule> old = regexlib.GetEnumerator();
				regexlib.Move(regexlib[3], regexlib[0]);
				Assert.Equal("Regexlib enumerator is invalid.", Assert.Throws<QKBException>(() => old.MoveNext()).Comment);
				Assert.Equal("Smith, Jon.", regexlib.Apply("Smith,Jon.. "));
			}
		}

		[Fact]
		public void MovePutsTheRuleBeforeItsDestinationOrLastAndKeepsIt()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				ILocale en = kb.Open(true).QKB.GetLocale("en", true);
				IPhonetx phonetx = (IPhonetx)en.CreateLibrary("moves", "Moves", "", LibraryType.Phonetx);
				IRule a = phonetx.Add("A", "", 0, false, false, false);
				IRule b = phonetx.Add("B", "", 0, false, false, false);
				// Move(rule, null) sends a rule last and Move(b, a) places b just before a: [A, B]
				// becomes [B, A] and stays so, and the rereads show that order survived Save.
				phonetx.Move(a, null);
				phonetx.Move(b, a);
				phonetx.Save();
				IRegexlib regexlib = (IRegexlib)en.CreateLibrary("shifts", "Shifts", "", LibraryType.Regex);
				FendeVel.QKB.Regexlib.IRule first = regexlib.Add("A", "", "");
				FendeVel.QKB.Regexlib.IRule second = regexlib.Add("B", "", "");
				regexlib.Move(first, null);
				regexlib.Move(second, first);
				regexlib.Save();

				ILocale reread = kb.Open().QKB.GetLocale("en", true);
				Assert.Equal(new[] { "B", "A" }, ((IPhonetx)reread.GetLibrary("moves", LibraryType.Phonetx, false)).Select(r => r.Expression));
				Assert.Equal(new[] { "B", "A" }, ((IRegexlib)reread.GetLibrary("shifts", LibraryType.Regex, false)).Select(r => r.Regex));
			}
		}

		[Fact]
		public void SavedRulesApplyTheSameInANewSession()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				ISession session = kb.Open(true);
				IPhonetx phonetx = Phonetx(session);
				// Removing the ([A-Z])\1 rule leaves the double l in "Fillip"; the appended IGHT
				// rule sits at index 5 and keeps its priority and flags after Save.
				phonetx.Remove(phonetx[1]);
				phonetx.Add("IGHT", "ITE", 7, true, true, true);
				phonetx.Save();
				IRegexlib regexlib = Regexlib(session);
				// Removing the "trim the ends" rule keeps the outer spaces; the added rule lands
				// at index 3 with its notes.
				regexlib.Remove(regexlib[1]);
				regexlib.Add("Jon", "John", "full first name");
				regexlib.Save();

				ISession next = kb.Open();
				IPhonetx reread = Phonetx(next);
				Assert.Equal(phonetx.Apply("Phillip Knight"), reread.Apply("Phillip Knight"));
				Assert.Equal("Fillip NITE", reread.Apply("Phillip Knight"));
				Assert.Equal(7, reread[5].Priority);
				Assert.True(reread[5].ResetFlag && reread[5].RewindFlag && reread[5].IgnoreFlag);
				Assert.Equal(" Smith, John ", Regexlib(next).Apply(" Smith,Jon "));
				Assert.Equal("full first name", Regexlib(next)[3].Notes);
			}
		}
	}
}
