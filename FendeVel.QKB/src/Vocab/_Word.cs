/*
 * Represents one vocabulary word: its text plus a list of category links, each carrying a
 * likelihood. Each change made through Add, Remove or Clear is reported to the listener given at
 * construction; _Words then records the word as pending and marks the vocabulary modified. A null
 * category list is filled on first use from the word the vocabulary holds under the same text, and
 * both objects then share that list. Once the vocabulary marks the word removed, the category
 * members throw.
 */
namespace FendeVel.QKB.Vocab
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    internal class _Word : IWord
    {
        #region Constructors

        internal _Word(IVocab vocab, IWordListener wordListener, string str, IList<IWordCategory> cats)
        {
            _vocab = vocab;
            _listener = wordListener;
            _str = str;
            _cats = cats;
        }
        
        #endregion
        
        #region IWord Members

        public virtual string Str
        {
            get
            {
                return _str;
            }
            protected set  
            {
                _str = value;
            }
        }

        public virtual IList<IWordCategory> Categories
        {
            get
            {
                // if removed, accessing categories data is no longer appropriate
                if (_removed)
                    throw new QKBException("Word has been removed.");
                // Loads the shared list before returning it; callers get the live list, so changes
                // they make to it do not reach the listener.
                EnsureCategories();

                return _cats;
            }
            protected set
            {
                _cats = value;
            }
        }

        public virtual Boolean Removed
        {
            get
            {
                return _removed;
            }
            // _Words.Remove sets this on the instance it still tracks; after that, Categories,
            // Add, Remove and Has throw.
            internal set
            {
                _removed = value;
            }
        }

        public virtual void Add(ICategory cat, IVocab.Likelihood like)
        {
            if (_removed)
                throw new QKBException("Word has been removed.");
            EnsureCategories();

            // See if already there.
            foreach (IWordCategory curWC in _cats)
            {
                // Duplicates are found by reference to the category object, unlike Has, which
                // compares abbreviations.
                if (curWC.Category == cat)
                    throw new QKBException("Category already exists in word.");
                else
                    continue;
            }

            // The category's abbreviation must also exist as a word; for a category abbreviated
            // "N" that the vocabulary lacks, an empty word "N" is added first.
            if (!_vocab.Words.Has(cat.Abbreviation))
                _vocab.Words.Add(cat.Abbreviation);
            _cats.Add(new _WordCategory(like, cat));


            // The listener is called only after the list has changed, so it sees the updated word.
            _listener.OnWordModified(this);
        }

        public virtual void Remove(ICategory cat)
        {
            if (_removed)
                throw new QKBException("Word has been removed.");

            EnsureCategories();
            // Get the word category
            Int32 catIndex;
            IWordCategory found = null;

            for (catIndex = 0; catIndex < _cats.Count; catIndex++)
            {
                // A match ends the loop on the next pass, so only the first link to this category
                // is removed.
                if (found != null)
                    break;

                if (_cats[catIndex].Category == cat)
                    found = _cats[catIndex];
            }

            if (found == null)
                throw new QKBException("Category not found in word.");

            // Remove the category
            _cats.Remove(found);

            _listener.OnWordModified(this);
        }

        public virtual Boolean Has(ICategory cat)
        {
            if (_removed)
              throw new QKBException("Word has been removed.");

            EnsureCategories();
            string catAbbrev = cat.Abbreviation;

            foreach (IWordCategory tmpWordCat in _cats)
            {
                 // Matches on abbreviation text, so a different category object with the same
                 // abbreviation counts as present.
                 if (catAbbrev.Equals(tmpWordCat.Category.Abbreviation))
                 {
                    GC.KeepAlive(this);
                    return true;
                 }
            }
            GC.KeepAlive(this);
            return false;
        }

        public virtual void Clear()
        {
            // Unlike the other members, this does not check Removed, and it notifies the listener
            // even when the list was already empty.
            EnsureCategories();
            _cats.Clear();

            _listener.OnWordModified(this);
        }

        #endregion IWord Members

        #region Member variables

    IVocab _vocab;
    IWordListener _listener;
    string _str;
    IList<IWordCategory> _cats;

    bool _removed;

        #endregion

        #region Functions

        /// <summary>
        /// Ensures that the set of WordCategory's underlying the word are "fetched" in, if our _cats member is not set, 
        /// </summary>
        private void EnsureCategories()
        {
            // Borrows the stored word's list instead of copying it, so both objects see later
            // changes; throws if the vocabulary has no word for this text.
            if (_cats == null)
            {
                IWord stored = _vocab.Words[_str];
                if (stored == null)
                    throw new QKBException("Word does not exist in vocabulary.");
                _cats = ((_Word)stored)._cats;
            }
        }

        /// <summary>
        /// Verifies that the word has not been removed.
        /// </summary>
        private void EnsureNotRemoved()
        {
            if (this._removed)
                throw new QKBException("Word has been removed.");
        }

        #endregion

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        #endregion IDisposable Members

    } // class Word
} // Namespace
