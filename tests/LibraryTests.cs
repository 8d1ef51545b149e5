/*
 * Tests the life of a library. It covers creating one and reading its header in later sessions,
 * and how header edits wait for Save and are dropped by Reload. It checks that GetLibrary and
 * GetLibraries reach parent locales only when inheriting, and how duplicating and deleting change
 * the folder and the catalogue. It also checks that lock references are counted.
 */
using System.IO;
using System.Linq;
using FendeVel.QKB;
using FendeVel.QKB.Scheme;
using Xunit;

namespace FendeVel.QKB.Tests
{
	public class LibraryTests
	{
		[Fact]
		public void CreatedLibrariesAreOnDiskAndKeepTheirHeaderAcrossSessions()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				ISession session = kb.Open(true);
				ILocale us = session.QKB.GetLocale("en-US", true);
				// CreateLibrary writes the file at once and takes the name in the catalogue
				// straight away; the new library is flagged New.
				ILibrary created = us.CreateLibrary("fresh", "Fresh Library", "Made by a test", LibraryType.Phonetx);
				Assert.True(File.Exists(created.Path));
				Assert.True(((_Library)created).New);
				Assert.Equal("Fresh Library", created.FriendlyName);
				Assert.Equal(IQKB.CheckNameResult.Duplicate, session.QKB.CheckLibraryName("fresh", LibraryType.Phonetx));
				Assert.Contains("Fresh Library", session.QKB.GetAvailableLibraryInfo("en-US", LibraryType.Phonetx, false).Select(i => i.Name));
				// The same name and type is refused in the parent locale en as well.
				Assert.Throws<QKBException>(() => us.Parent.CreateLibrary("fresh", "Again", "", LibraryType.Phonetx));

				// Opened from another session, the library is no longer New and keeps the header
				// it was created with; an owner never given reads as an empty string.
				ILibrary again = kb.Open(true).QKB.GetLocale("en-US", true).GetLibrary("fresh", LibraryType.Phonetx, false);
				Assert.False(((_Library)again).New);
				Assert.Equal("Fresh Library", again.FriendlyName);
				Assert.Equal("Made by a test", again.Description);
				Assert.Equal("", again.Owner);

				// Header edits mark the library modified, but the getters keep giving the saved
				// values until Save.
				again.FriendlyName = "Renamed";
				again.Owner = "Tester";
				again.Description = "Changed";
				Assert.True(again.Modified);
				Assert.Equal("Fresh Library", again.FriendlyName);
				again.Save();
				Assert.False(again.Modified);
				Assert.Equal("Renamed", again.FriendlyName);

				ILibrary reread = kb.Open().QKB.GetLocale("en-US", true).GetLibrary("fresh", LibraryType.Phonetx, false);
				Assert.Equal(new[] { "Renamed", "Tester", "Changed" }, new[] { reread.FriendlyName, reread.Owner, reread.Description });
				// Reload drops the unsaved owner, so the Save that follows writes Tester again,
				// which the first session's catalogue shows.
				reread.Owner = "Dropped";
				reread.Reload();
				reread.Save();
				Assert.Equal("Tester", session.QKB.GetAvailableLibraryInfoFor("fresh", LibraryType.Phonetx).Owner);
			}
		}

		[Fact]
		public void GetLibraryReachesTheParentsOnlyWithInherit()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				ILocale us = kb.Open().QKB.GetLocale("en-US", true);
				// Without inheritance en-US has no english phonetic library, and with inheritance
				// the one in en is found; a missing name or the wrong type gives null rather than
				// throwing.
				Assert.Null(us.GetLibrary("english", LibraryType.Phonetx, false));
				ILibrary english = us.GetLibrary("english", LibraryType.Phonetx, true);
				Assert.Equal("en", english.Locale.ISOName);
				Assert.Equal("English Sounds", english.FriendlyName);
				Assert.Equal("Sample", english.Owner);
				Assert.Null(us.GetLibrary("missing", LibraryType.Phonetx, true));
				Assert.Null(us.GetLibrary("english", LibraryType.Regex, true));

				// Without inheritance only en-US's own three libraries are listed; with
				// inheritance the parent's are added, and names appears twice because two
				// libraries share that name.
				Assert.Equal(new[] { "names", "cleanup", "states" }, us.GetLibraries(false).Select(l => l.Name));
				Assert.Equal(new[] { "basic", "names", "english", "cleanup", "states", "names" }, us.GetLibraries(true).Select(l => l.Name));
				Assert.Equal(new[] { "english" }, us.GetLibraries(LibraryType.Phonetx, true).Select(l => l.Name));
				Assert.Empty(us.GetLibraries(LibraryType.Phonetx, false));
			}
		}

		[Fact]
		public void DuplicateAndDeleteChangeTheFolderAndTheCatalogue()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				ISession session = kb.Open(true);
				ILocale us = session.QKB.GetLocale("en-US", true);
				// With inherit true, the english library in en is found and the copy goes into en
				// too; the copy keeps the description but takes the new friendly name.
				ILibrary copy = us.DuplicateLibrary("english", "english2", "English Copy", LibraryType.Phonetx, true);
				Assert.Equal("english2", copy.Name);
				Assert.Equal("English Copy", copy.FriendlyName);
				Assert.Equal("Rewrites English spellings by how they sound", copy.Description);
				Assert.Equal("en", copy.Locale.ISOName);
				Assert.True(File.Exists(copy.Path));
				// A missing source throws with "Could not find object" followed by the name;
				// without inherit, en-US cannot see english, so that call throws too.
				Assert.Equal("Could not find object nothing", Assert.Throws<QKBException>(() => us.DuplicateLibrary("nothing", "x", "X", LibraryType.Phonetx, true)).Comment);
				Assert.Throws<QKBException>(() => us.DuplicateLibrary("english", "x", "X", LibraryType.Phonetx, false));

				ILocale en = us.Parent;
				string path = copy.Path;
				// Deleting removes the file and the catalogue entry, which frees the name;
				// deleting the same library again throws.
				en.DeleteLibrary("english2", LibraryType.Phonetx);
				Assert.False(File.Exists(path));
				Assert.Null(session.QKB.GetAvailableLibraryInfoFor("english2", LibraryType.Phonetx));
				Assert.Equal(IQKB.CheckNameResult.OK, session.QKB.CheckLibraryName("english2", LibraryType.Phonetx));
				Assert.ThrowsAny<System.Exception>(() => en.DeleteLibrary("english2", LibraryType.Phonetx));
			}
		}

		[Fact]
		public void LockReferencesAreCountedAndUnlockNeedsOne()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				ILibrary states = kb.Open().QKB.GetLocale("en-US", true).GetLibrary("states", LibraryType.Scheme, false);
				Assert.IsAssignableFrom<IScheme>(states);
				// Each Lock adds a reference that one Unlock takes away, and an Unlock with no
				// reference left throws.
				states.Lock();
				states.Lock();
				states.Unlock();
				states.Unlock();
				Assert.Equal("No lock references held.", Assert.Throws<QKBException>(() => states.Unlock()).Comment);
			}
		}
	}
}
