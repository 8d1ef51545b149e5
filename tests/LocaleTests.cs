/*
 * Checks locales on a fresh disposable copy of the sample knowledge base per test: listing and
 * one-time loading with parent, stepparent and grandparent links, IsDefault, shadowing of
 * ancestors' definitions and datatypes by a nearer locale, and matchcodes.
 */
using System.IO;
using System.Linq;
using FendeVel.QKB;
using Xunit;

namespace FendeVel.QKB.Tests
{
	public class LocaleTests
	{
		[Fact]
		public void LocalesAreListedAndLoadedOnceWithTheirChain()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				// The key=value header, ended by a blank line, gives the new locale parent en-US
				// and stepparent en; it is written before Open.
				File.WriteAllText(Path.Combine(kb.Folder, "locale", "en-US-x.qkb"), "description=Test\nparent=en-US\nstepparent=en\n\n");
				IQKB qkb = kb.Open().QKB;
				ILocaleInfo us = qkb.GetAvailableLocaleInfo().Single(i => i.ISO == "en-US");
				Assert.Equal("English, United States", us.Description);
				Assert.True(File.Exists(us.Path));
				Assert.Equal(new[] { "en", "en-US", "en-US-x" }, qkb.GetAvailableLocaleInfo().Select(i => i.ISO).OrderBy(i => i));

				// With false, GetLocale returns only an already loaded locale; true loads it, and
				// later false calls return that same instance.
				Assert.Null(qkb.GetLocale("en-US-x", false));
				ILocale child = qkb.GetLocale("en-US-x", true);
				Assert.Same(child, qkb.GetLocale("en-US-x", false));
				Assert.Equal("en-US", child.Parent.ISOName);
				// The grandparent reached through en-US is the same cached en instance, and the
				// chain ends there.
				ILocale grandparent = child.Grandparent;
				Assert.Same(qkb.GetLocale("en", false), grandparent);
				Assert.Equal("en", child.Stepparent.ISOName);
				Assert.Null(child.Grandparent.Parent);
				Assert.Null(child.Parent.Stepparent);
				Assert.True(child.Parent.IsPartial);
				Assert.False(child.Grandparent.IsPartial);

				// A name without a locale file ends in QKBException "No locale loaded.".
				Assert.Equal("No locale loaded.", Assert.Throws<QKBException>(() => qkb.GetLocale("xx", true).ISOName).Comment);
			}
		}

		[Fact]
		public void IsDefaultFollowsTheDefaultLocaleName()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				IQKB qkb = kb.Open().QKB;
				ILocale us = qkb.GetLocale("en-US", true);
				// IsDefault is checked against DefaultLocaleName when read, so later changes to
				// the name take effect; the parent stays false.
				qkb.DefaultLocaleName = "en-US";
				Assert.True(us.IsDefault);
				Assert.False(us.Parent.IsDefault);
				qkb.DefaultLocaleName = null;
				Assert.False(us.IsDefault);
			}
		}

		[Fact]
		public void NearerLocalesShadowDefinitionsAndDatatypesOfTheirParents()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				ILocale us = kb.Open().QKB.GetLocale("en-US", true);
				// en-US owns both match definitions, so inheritance adds nothing here and every
				// result belongs to en-US.
				Assert.Equal(new[] { "Name", "Postal Code" }, us.GetDefinitions(DefinitionType.Match, false).Select(d => d.Name));
				Assert.Equal(new[] { "Name", "Postal Code" }, us.GetDefinitions(DefinitionType.Match, true).Select(d => d.Name));
				Assert.All(us.GetDefinitions(DefinitionType.Match, true), d => Assert.Same(us, d.Locale));
				Assert.Equal(new[] { "Proper", "Name", "Name", "Postal Code", "Name", "Address" }, us.GetDefinitions(true).Select(d => d.Name));
				Assert.Equal(4, us.GetDefinitions(false).Count);

				Assert.Equal(new[] { "Address", "Postal Code" }, us.GetDatatypes(false).Select(d => d.Name));
				// en-US's own Address hides the parent's, whose example differs; Phone exists only
				// in an ancestor, so it needs inheritance to be found.
				Assert.Equal(new[] { "Address", "Postal Code", "Name", "Phone" }, us.GetDatatypes(true).Select(d => d.Name));
				Assert.Equal("100 Main St, Springfield", us.GetDatatype("Address", true).Example);
				Assert.Equal("100 Main Street", us.Parent.GetDatatype("Address", false).Example);
				Assert.Null(us.GetDatatype("Phone", false));
				Assert.Equal("555 0100", us.GetDatatype("Phone", true).Example);
			}
		}

		[Fact]
		public void DefinitionsNameTheirDatatypeThroughInheritance()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				ILocale us = kb.Open().QKB.GetLocale("en-US", true);
				// With no Name datatype in en-US, the definition's Datatype resolves to the
				// parent's.
				IDatatype name = us.GetDefinition("Name", DefinitionType.Gender, false).Datatype;
				Assert.Equal("John Smith", name.Example);
				Assert.Same(us.Parent, name.Locale);
				Assert.Equal("Postal Code", us.GetDefinition("Postal Code", DefinitionType.Match, false).Datatype.Name);
				Assert.Null(us.CreateDefinition("Fresh", DefinitionType.Pattern).Datatype);
			}
		}

		[Fact]
		public void MatchcodesAgreeForAlikeInputsAndGrowWithSensitivity()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				var match = (IMatchDefn)kb.Open().QKB.GetLocale("en-US", true).GetDefinition("Name", DefinitionType.Match, false);
				Assert.Equal(match.Matchcode("Jon Smyth", 85), match.Matchcode("john smith!", 85));
				Assert.NotEqual(match.Matchcode("Jon Smyth", 85), match.Matchcode("Jane Doe", 85));
				// The code at 50 is a prefix of the one at 85, so inputs sharing a code at 85 also
				// share one at 50.
				Assert.True(match.Matchcode("Jon Smyth", 85).Length > match.Matchcode("Jon Smyth", 50).Length);
				Assert.StartsWith(match.Matchcode("Jon Smyth", 50), match.Matchcode("Jon Smyth", 85));
			}
		}
	}
}
