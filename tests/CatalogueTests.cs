/*
 * Tests the catalogue of library info. It covers lookups by locale with and without inheritance,
 * lookups by name and type, and each result CheckLibraryName gives for a proposed name. It also
 * checks that a library file copied into a kind folder from outside is picked up while the session
 * stays open. Each test builds its own sample knowledge base and disposes of it at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using FendeVel.QKB;
using Xunit;

namespace FendeVel.QKB.Tests
{
	public class CatalogueTests
	{
		[Fact]
		public void LibraryInfoIsFoundByLocaleWithInheritanceAndByName()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				// The arguments are the kind folder, the file name, the locale and the friendly
				// name; the .txt file is never found as a library, as the last assertion below
				// shows.
				kb.WriteLibrary("scheme", "parentonly.qkb", "en", "Parent only");
				kb.WriteLibrary("scheme", "childonly.qkb", "en-US", "Child only");
				kb.WriteLibrary("scheme", "ignored.txt", "en-US", "Not a library");
				IQKB qkb = kb.Open().QKB;
				// Keeping only names that end in "only" leaves the sample's own scheme libraries
				// out of the comparison.
				Func<string, bool, string[]> names = (locale, inherit) =>
					qkb.GetAvailableLibraryInfo(locale, LibraryType.Scheme, inherit).Select(i => i.Name).Where(n => n.EndsWith("only")).ToArray();
				Assert.Equal(new[] { "Child only" }, names("en-US", false));
				// With inheritance, en-US also sees the en library, listed after its own.
				Assert.Equal(new[] { "Child only", "Parent only" }, names("en-US", true));
				Assert.Equal(new[] { "Parent only" }, names("en", true));
				// The overload without a locale lists the libraries of every locale.
				Assert.Equal(new[] { "Child only", "Parent only" }, qkb.GetAvailableLibraryInfo(LibraryType.Scheme).Select(i => i.Name).Where(n => n.EndsWith("only")));

				// The lookup is by file name without extension, while the info's Name is the
				// friendly name written in the file.
				ILibraryInfo info = qkb.GetAvailableLibraryInfoFor("childonly", LibraryType.Scheme);
				Assert.Equal("en-US", info.LocaleISO);
				Assert.Equal("tests", info.Owner);
				Assert.Equal("written by a test", info.Description);
				Assert.Same(LibraryType.Scheme, info.Type);
				// The same name under another type is not found, so names are looked up per type.
				Assert.Null(qkb.GetAvailableLibraryInfoFor("childonly", LibraryType.Vocab));
				Assert.Null(qkb.GetAvailableLibraryInfoFor("ignored", LibraryType.Scheme));
			}
		}

		[Fact]
		public void CheckLibraryNameGivesEachResult()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				kb.WriteLibrary("vocab", "taken.qkv", "en", "Taken");
				IQKB qkb = kb.Open().QKB;
				Assert.Equal(IQKB.CheckNameResult.OK, qkb.CheckLibraryName("fresh", LibraryType.Vocab));
				Assert.Equal(IQKB.CheckNameResult.Duplicate, qkb.CheckLibraryName("taken", LibraryType.Vocab));
				Assert.Equal(IQKB.CheckNameResult.OK, qkb.CheckLibraryName("taken", LibraryType.Scheme));
				Assert.Equal(IQKB.CheckNameResult.Empty, qkb.CheckLibraryName("", LibraryType.Vocab));
				// 252 characters is over the limit, and 251 is the longest name accepted.
				Assert.Equal(IQKB.CheckNameResult.Too_Long, qkb.CheckLibraryName(new string('a', 252), LibraryType.Vocab));
				Assert.Equal(IQKB.CheckNameResult.OK, qkb.CheckLibraryName(new string('a', 251), LibraryType.Vocab));
				Assert.Equal(IQKB.CheckNameResult.Illegal_Character, qkb.CheckLibraryName("a:b", LibraryType.Vocab));
				Assert.Equal(IQKB.CheckNameResult.Illegal_Character, qkb.CheckLibraryName("a\tb", LibraryType.Vocab));
				// A null type gives Error rather than an exception.
				Assert.Equal(IQKB.CheckNameResult.Error, qkb.CheckLibraryName("fresh", null));
			}
		}

		[Fact]
		public void ALibraryWrittenByAnotherProgramAppearsInTheCatalogue()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				IQKB qkb = kb.Open().QKB;
				Assert.Null(qkb.GetAvailableLibraryInfoFor("arrived", LibraryType.Grammar));
				// The watcher needs a moment to reach the kind folders after connecting.
				Thread.Sleep(500);
				// The header is written in a temporary file and copied in, so the finished
				// contents reach the kind folder in one step.
				string source = Path.GetTempFileName();
				// The header is key=value lines, locale and name, ended by a blank line.
				File.WriteAllText(source, "locale=en\nname=Arrived\n\n");
				File.Copy(source, Path.Combine(kb.Folder, "grammar", "arrived.qkb"));
				File.Delete(source);
				ILibraryInfo info = null;
				// Polls every 100 ms for up to about ten seconds, and keeps waiting while
				// LocaleISO is null as well as while there is no info at all.
				for (int wait = 0; wait < 100 && (info == null || info.LocaleISO == null); wait++)
				{
					Thread.Sleep(100);
					info = qkb.GetAvailableLibraryInfoFor("arrived", LibraryType.Grammar);
				}
				Assert.Equal("Arrived", info.Name);
				Assert.Contains("Arrived", qkb.GetAvailableLibraryInfo("en", LibraryType.Grammar, false).Select(i => i.Name));
			}
		}
	}
}
