/*
 * Tests schemes, tables mapping data strings to standard values, using an empty scheme created in
 * en-US and the sample "states" scheme: lookup, replace and remove, the AllowDups, CaseIns,
 * MatchDefn and NoTrim options, sensitivity, enumeration limits, and saving then rereading.
 */
using System.Collections.Generic;
using System.Linq;
using FendeVel.QKB;
using FendeVel.QKB.Scheme;
using Xunit;

namespace FendeVel.QKB.Tests
{
	public class SchemeTests
	{
		private static IScheme States(ISession session)
		{
			return (IScheme)session.QKB.GetLocale("en-US", true).GetLibrary("states", LibraryType.Scheme, false);
		}

		private static IScheme Empty(ISession session)
		{
			return (IScheme)session.QKB.GetLocale("en-US", true).CreateLibrary("empty", "Empty", "", LibraryType.Scheme);
		}

		[Fact]
		public void EntriesAreAddedFoundReplacedAndRemoved()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				IScheme scheme = Empty(kb.Open(true));
				scheme.Add("Street", "St");
				scheme.Add("Avenue", "Ave");
				Assert.Equal(2u, scheme.Count);
				// The string indexer returns the standard for exactly matching data or null, while
				// the numeric one returns the entry in insertion order, the same object on each
				// call.
				Assert.Equal("Ave", scheme.get_Item("Avenue"));
				Assert.Null(scheme.get_Item("avenue"));
				Assert.True(scheme.Has("Street"));
				Assert.Equal("Avenue", scheme.get_Item(1).Data);
				Assert.Same(scheme.get_Item(1), scheme.get_Item(1));

				// set_Item replaces the standard of existing data without adding an entry.
				scheme.set_Item("Street", "Str");
				Assert.Equal("Str", scheme.get_Item("Street"));
				Assert.Equal(2u, scheme.Count);
				scheme.Remove("Avenue");
				Assert.False(scheme.Has("Avenue"));
				Assert.Equal("Data not found in scheme.", Assert.Throws<QKBException>(() => scheme.Remove("Avenue")).Comment);
				scheme.Clear();
				Assert.Equal(0u, scheme.Count);
			}
		}

		[Fact]
		public void OptionsChangeHowDataIsCompared()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				IScheme scheme = Empty(kb.Open(true));
				scheme.Add("Road", "Rd");
				// With AllowDups on, a second "Road" is kept, but lookup still returns the first
				// standard "Rd".
				Assert.Equal("Data already exists in scheme.", Assert.Throws<QKBException>(() => scheme.Add("Road", "R")).Comment);
				scheme[IScheme.Option.AllowDups] = true;
				scheme.Add("Road", "R");
				Assert.Equal(2u, scheme.Count);
				Assert.Equal("Rd", scheme.get_Item("Road"));

				Assert.Null(scheme.get_Item("ROAD"));
				scheme[IScheme.Option.CaseIns] = true;
				Assert.Equal("Rd", scheme.get_Item("ROAD"));
				Assert.True(scheme[IScheme.Option.CaseIns]);
				Assert.False(scheme[IScheme.Option.MatchDefn]);
			}
		}

		[Fact]
		public void MatchDefinitionsMatchAlikeDataAtTheSensitivity()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				ISession session = kb.Open(true);
				IScheme scheme = Empty(session);
				scheme.Add("Massachusetts", "MA");
				scheme.MatchDefn = (IMatchDefn)session.QKB.GetLocale("en-US", true).GetDefinition("Name", DefinitionType.Match, true);
				// Assigning MatchDefn alone leaves lookup exact; the MatchDefn option must be on
				// too. At 50 both the misspelling and "Massachusetts Bay" match, at 95 only the
				// misspelling.
				Assert.Null(scheme.get_Item("Masachusets"));
				scheme[IScheme.Option.MatchDefn] = true;
				scheme.Sensitivity = 50;
				Assert.Equal("MA", scheme.get_Item("Masachusets"));
				Assert.Equal("MA", scheme.get_Item("Massachusetts Bay"));
				scheme[IScheme.Option.AllowDups] = true;
				scheme.Add("Masachusets", "MS");
				// An exact entry wins over a matchcode one, and Remove deletes only the exactly
				// matching "Masachusets" entry.
				Assert.Equal("MS", scheme.get_Item("Masachusets"));
				scheme.Remove("Masachusets");
				Assert.Equal(new[] { "MA" }, scheme.Select(e => e.Standard));
				scheme.Sensitivity = 95;
				Assert.Equal("MA", scheme.get_Item("Masachusets"));
				Assert.Null(scheme.get_Item("Massachusetts Bay"));
			}
		}

		[Fact]
		public void EnumerationVisitsEveryEntryUnlessBatchModeOrAChangeStopsIt()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				IScheme scheme = States(kb.Open());
				Assert.Equal(new[] { "CA", "MA", "NY", "NC", "TX" }, scheme.Select(e => e.Standard));
				IEnumerator<IEntry> stale = scheme.GetEnumerator();
				Assert.True(stale.MoveNext());
				scheme.Remove("Texas");
				// An enumerator taken before a Remove throws on MoveNext, and BatchMode refuses to
				// hand out an enumerator at all.
				Assert.Equal("Scheme enumerator is invalid.", Assert.Throws<QKBException>(() => stale.MoveNext()).Comment);
				scheme.BatchMode = true;
				Assert.Equal("Enumeration not allowed in batch mode.", Assert.Throws<QKBException>(() => scheme.GetEnumerator()).Comment);
			}
		}

		[Fact]
		public void SavedSchemesReadBackTheSame()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				IScheme scheme = States(kb.Open(true));
				// The sample scheme resolves case and spelling variants; the options, sensitivity
				// and added "Ohio" entry are then saved and must all survive the reread.
				Assert.Equal("NY", scheme.get_Item("new york"));
				Assert.Equal("NC", scheme.get_Item("Nort Karolina"));
				scheme[IScheme.Option.CaseIns] = false;
				scheme[IScheme.Option.NoTrim] = true;
				scheme.Sensitivity = 60;
				scheme.Add("Ohio", "OH");
				scheme.Save();

				IScheme reread = States(kb.Open());
				Assert.Equal(6u, reread.Count);
				Assert.Equal("OH", reread.get_Item(5).Standard);
				Assert.False(reread[IScheme.Option.CaseIns]);
				Assert.True(reread[IScheme.Option.NoTrim] && reread[IScheme.Option.MatchDefn]);
				Assert.Equal(60u, reread.Sensitivity);
				Assert.Equal("Name", reread.MatchDefn.Name);
				// "new york" still resolves with CaseIns off, through the match definition, which
				// stays on.
				Assert.Equal("NY", reread.get_Item("new york"));
			}
		}
	}
}
