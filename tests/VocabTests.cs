/*
 * Tests the en-US "names" vocabulary, where words are tied to categories each with a likelihood:
 * listing and lookup of categories, counting words present at start together with added and
 * removed ones, category links on words, Clear, and Save followed by Reload.
 */
using System.Linq;
using FendeVel.QKB;
using FendeVel.QKB.Vocab;
using Xunit;

namespace FendeVel.QKB.Tests
{
	public class VocabTests
	{
		private static IVocab Names(ISession session)
		{
			return (IVocab)session.QKB.GetLocale("en-US", true).GetLibrary("names", LibraryType.Vocab, true);
		}

		[Fact]
		public void CategoriesAreListedFoundAddedAndRemoved()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				ISession session = kb.Open();
				IVocab vocab = Names(session);
				// Category lookup by abbreviation throws when absent, and a word's category link
				// refers to the same category object the vocabulary lists.
				Assert.Equal(new[] { "GIVEN", "FAMILY", "TITLE" }, vocab.Categories.Select(c => c.Abbreviation));
				Assert.Equal("Family Name", vocab.Categories["FAMILY"].Name);
				Assert.Equal("Category not found in vocab.", Assert.Throws<QKBException>(() => vocab.Categories["NONE"]).Comment);
				Assert.Same(vocab.Categories["FAMILY"], vocab.Words["SMITH"].Categories[0].Category);

				ICategory title = vocab.Categories["TITLE"];
				// Adding a category already present throws; removing one sets Modified, and it can
				// be added back.
				Assert.Equal("Category already exists.", Assert.Throws<QKBException>(() => vocab.Categories.Add(title)).Comment);
				vocab.Categories.Remove(title);
				Assert.False(vocab.Categories.Has(title));
				Assert.Equal(2u, vocab.Categories.Count);
				Assert.True(vocab.Modified);
				vocab.Categories.Add(title);
				Assert.True(vocab.Categories.Has(title));
			}
		}

		[Fact]
		public void WordsAreCountedAcrossBackedAddedAndRemovedOnes()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				IVocab vocab = Names(kb.Open());
				IWords words = vocab.Words;
				// The count combines words: 7 at start plus JANE gives 8, and removing JON and
				// JANE gives 6.
				Assert.Equal(7u, words.Count);
				Assert.Same(words["JON"], words["JON"]);
				// The word indexer is case-sensitive and returns null for a missing word, where
				// the category indexer throws.
				Assert.Null(words["jon"]);
				Assert.Equal("Word already exists in vocabulary.", Assert.Throws<QKBException>(() => words.Add("JON")).Comment);
				IWord added = words.Add("JANE");
				Assert.Same(added, words["JANE"]);
				Assert.Equal("Word already exists in vocabulary.", Assert.Throws<QKBException>(() => words.Add("JANE")).Comment);
				Assert.Equal(8u, words.Count);

				IWord jon = words["JON"];
				words.Remove("JON");
				words.Remove("JANE");
				Assert.Equal(6u, words.Count);
				Assert.Null(words["JON"]);
				Assert.False(words.Has("JANE"));
				// A removed word's object stays alive, flagged Removed, and its methods throw
				// "Word has been removed.".
				Assert.True(jon.Removed);
				Assert.Equal("Word not found in vocabulary.", Assert.Throws<QKBException>(() => words.Remove("JON")).Comment);
				Assert.Equal("Word has been removed.", Assert.Throws<QKBException>(() => jon.Add(vocab.Categories["GIVEN"], IVocab.Likelihood.Low)).Comment);
				Assert.Equal("Word has been removed.", Assert.Throws<QKBException>(() => jon.Categories).Comment);

				words.Add("JON");
				// Re-adding JON makes a new word with no categories, enumerated last.
				Assert.Empty(words["JON"].Categories);
				Assert.Equal(new[] { "DR", "MR", "JAMES", "JOHN", "SMITH", "SMYTH", "JON" }, vocab.Select(w => w.Str));
			}
		}

		[Fact]
		public void AWordsCategoriesCarryLikelihoods()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				IVocab vocab = Names(kb.Open());
				ICategory given = vocab.Categories["GIVEN"];
				ICategory family = vocab.Categories["FAMILY"];
				IWord smyth = vocab.Words["SMYTH"];
				Assert.False(smyth.Has(given));
				smyth.Add(given, IVocab.Likelihood.Low);
				Assert.True(smyth.Has(given));
				// The new GIVEN link is appended after SMYTH's FAMILY link, and linking makes
				// "GIVEN" itself a word, raising the count from 7 to 8; removing links or clearing
				// SMYTH keeps it at 8.
				Assert.Equal(IVocab.Likelihood.Low, smyth.Categories[1].Likelihood);
				Assert.Equal("Category already exists in word.", Assert.Throws<QKBException>(() => smyth.Add(given, IVocab.Likelihood.High)).Comment);
				Assert.True(vocab.Words.Has("GIVEN"));
				Assert.Equal(8u, vocab.Words.Count);

				smyth.Remove(family);
				Assert.False(smyth.Has(family));
				Assert.Equal("Category not found in word.", Assert.Throws<QKBException>(() => smyth.Remove(family)).Comment);
				smyth.Clear();
				Assert.Empty(vocab.Words["SMYTH"].Categories);
				Assert.Equal(8u, vocab.Words.Count);
			}
		}

		[Fact]
		public void ClearEmptiesTheVocabulary()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				IVocab vocab = Names(kb.Open());
				vocab.Words.Add("JANE");
				vocab.Clear();
				// Clear empties both words and categories and marks the vocabulary modified.
				Assert.Equal(0u, vocab.Words.Count);
				Assert.Equal(0u, vocab.Categories.Count);
				Assert.Empty(vocab);
				Assert.Null(vocab.Words["JOHN"]);
				Assert.True(vocab.Modified);
			}
		}

		[Fact]
		public void SavedChangesReadBackAndReloadDropsUnsavedOnes()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				IVocab vocab = Names(kb.Open(true));
				vocab.Words.Remove("MR");
				vocab.Words["SMITH"].Remove(vocab.Categories["GIVEN"]);
				vocab.Words.Add("JANE").Add(vocab.Categories["GIVEN"], IVocab.Likelihood.High);
				vocab.Categories.Remove(vocab.Categories["TITLE"]);
				vocab.Save();
				Assert.False(vocab.Modified);
				// 7 words, minus MR, plus JANE, plus the GIVEN word created by linking, gives 8,
				// and Save clears Modified.
				Assert.Equal(8u, vocab.Words.Count);

				IVocab reread = Names(kb.Open());
				// In the reread, the edited SMITH follows SMYTH, with JANE and GIVEN after them,
				// and TITLE is gone from the categories.
				Assert.Equal(new[] { "DR", "JAMES", "JOHN", "JON", "SMYTH", "SMITH", "JANE", "GIVEN" }, reread.Select(w => w.Str));
				Assert.Equal(IVocab.Likelihood.High, reread.Words["JANE"].Categories.Single().Likelihood);
				Assert.Single(reread.Words["SMITH"].Categories);
				Assert.Equal(new[] { "GIVEN", "FAMILY" }, reread.Categories.Select(c => c.Abbreviation));

				reread.Words.Remove("JANE");
				reread.Words["JOHN"].Clear();
				// Reload discards the unsaved removal of JANE and the cleared JOHN, restoring 8
				// words and Modified false.
				reread.Reload();
				Assert.Equal(8u, reread.Words.Count);
				Assert.Single(reread.Words["JOHN"].Categories);
				Assert.False(reread.Modified);
			}
		}
	}
}
