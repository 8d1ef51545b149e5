namespace FendeVel.QKB.Vocab
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    /// <summary>
    /// This class implements the vocabulary words interface. 
    /// </summary>
    /// <remarks>
    /// Does not have any base classes because:
    /// -derived classes do not want control over returning this object
    /// -derived classes do not want control over addition failure
    /// </remarks>
    internal partial class _Words : IWords, IWordListener
    {
        #region Constructors

        /// <summary>
        /// Pending changes against the backed word list. _toAdd holds new or modified words,
        /// _toRemove holds names removed or shadowed, and _wordAdj is the net count change. _refs
        /// holds weak references so Remove can flag live _Word objects.
        /// </summary>
        internal _Words(IVocab vocab)
        {
            _vocab = vocab;
            _numRefChecks = 0;
            _enums = null;

            _refs = new Dictionary<string, System.WeakReference>();
            _toAdd = new Dictionary<string, IWord>();
            _toRemove = new HashSet<string>();
        }

        #endregion

        #region IWords Members

        /// <summary>
        /// _enums is created on the first call. Each later call drops entries whose enumerators
        /// have been collected before adding the new one.
        /// </summary>
        public virtual IEnumerator<IWord> GetEnumerator()
        {
            // dead object clean up; remove the dead enumerators.
            if (_enums == null)
            {
                _enums = new List<WeakReference>();
            } // _enums == null

            if (_enums.Count > 0)
            {
                // Dead entries are gathered first and removed afterward, because removing from
                // _enums inside the foreach would throw.
                List<WeakReference> deadEnums = new List<WeakReference>();

                foreach (WeakReference tmp_enum in _enums)
                {
                    if (tmp_enum.Target == null)
                    {
                        deadEnums.Add(tmp_enum);
                    }
                }

                foreach(WeakReference deadRef in deadEnums)
                {
                    _enums.Remove(deadRef);
                }
            } // _enums.Count > 0



            Enumerator retEnum = new Enumerator(_vocab);
            // Held weakly so an abandoned enumerator can still be collected, while
            // InvalidateEnumerators can reach the live ones.
            WeakReference retWeakEnum = new WeakReference(retEnum);

            _enums.Add(retWeakEnum);

            GC.KeepAlive(this);

            return retEnum;
        }  // Words::GetEnumerator

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// A pending word, else a backed word with its categories, else null; a name removed is
        /// null. The same object comes back while it lives.
        /// </summary>
        public virtual IWord this[string str]
        {
            get
            {
                IWord word;
                if (_toAdd.TryGetValue(str, out word))
                    return word;
                if (!FindBackedWordInfo(str, 0, 0))
                    return null;

                CleanReferences(false);
                WeakReference wr;
                if (_refs.TryGetValue(str, out wr))
                {
                    word = (IWord)wr.Target;
                    if (word != null)
                        return word;
                }

                _Vocab vocab = (_Vocab)_vocab;
                string[] record = vocab.BackedWords[vocab.BackedPositions[str]];
                IList<IWordCategory> cats = new List<IWordCategory>();
                for (int i = 2; i < record.Length; i++)
                {
                    int colon = record[i].LastIndexOf(':');
                    IVocab.Likelihood like = (IVocab.Likelihood)Enum.Parse(typeof(IVocab.Likelihood), record[i].Substring(colon + 1));
                    cats.Add(new _WordCategory(like, ((_Categories)_vocab.Categories).Find(record[i].Substring(0, colon))));
                }
                word = new _Word(_vocab, this, str, cats);
                _refs[str] = new WeakReference(word);

                GC.KeepAlive(this);
                return word;
            }
        }

        public virtual uint Count
        {
            get 
            {
                // Count is the backed count plus _wordAdj. For example, 10 backed words with 2
                // adds and 3 removes give 10 + (2 - 3) = 9.
                int count = _wordAdj + (int)this.GetBackedCount();

                // Floored at zero so a negative total never wraps to a huge uint.
                if (count < 0)
                  count = 0;

                return (uint)count;
            }
        } // Words::Count

        public virtual IWord Add(string str)
        {
            CleanReferences(true);

            // A name in _toRemove may be added again unless it is also pending in _toAdd. A name
            // that is already pending, or present in the backed list, is rejected.
            if (_toRemove.Contains(str))
            {
                if (_toAdd.ContainsKey(str))
                    throw new QKBException("Word already exists in vocabulary.");
            }
            else if (_toAdd.ContainsKey(str))
            {
                throw new QKBException("Word already exists in vocabulary.");
            }
            else if (FindBackedWordInfo(str, 0, 0))
            {
                throw new QKBException("Word already exists in vocabulary.");
            }
            
            IList<IWordCategory> cats = new List<IWordCategory>();
            // New words start with an empty, non-null category list, so EnsureCategories never
            // fetches for them.
            IWord retWord = new _Word(_vocab, this, str, cats);

            _toAdd[str] = retWord;
            _wordAdj = _wordAdj + 1;

            _refs[str] = new WeakReference(retWord);

            ((_Qbject)_vocab).Modified = true;

            GC.KeepAlive(this);

            return retWord;
        }  // Words::Add

        public virtual Boolean Has(string str)
        {
            // True exactly when the indexer returns a word for this name.
            return this[str] != null;

        }

        public virtual void Remove(string str)
        {
            // A pending add is simply dropped. Otherwise the name must exist in the backed list.
            // Either way the name is recorded in _toRemove and the count drops by one.
            if (_toAdd.ContainsKey(str))
              {
                _toAdd.Remove(str);
              }
            else if (FindBackedWordInfo(str, 0, 0) == false)
            {
                throw new QKBException("Word not found in vocabulary.");
            }

            this._toRemove.Add(str);

            _wordAdj += -1;

            if (_refs.ContainsKey(str))
            {
                // If the word object is still alive, it is marked Removed so later category access
                // on it throws.
                IWord cur_word = (IWord)(_refs[str].Target);
                if (cur_word != null)
                    ((_Word)cur_word).Removed = true;
            }

            ((_Vocab)_vocab).Modified = true;

            GC.KeepAlive(this);
        } // Words::Remove

        /// <summary>
        /// The number of backed words, those removed or changed since included.
        /// </summary>
        internal uint GetBackedCount()
        {
            return (uint)((_Vocab)_vocab).BackedWords.Count;
        }

        /// <summary>
        /// Whether a backed word of this name stands at a position from first on, within count
        /// positions (0 for all), and no removal is pending for it.
        /// </summary>
        internal Boolean FindBackedWordInfo(string str, int first, int count)
        {
            int position;
            if (!((_Vocab)_vocab).BackedPositions.TryGetValue(str, out position) || _toRemove.Contains(str))
                return false;
            return position >= first && (count == 0 || position < first + count);
        }

        /// <summary>
        /// Drops the references to words that have been collected; unless forced, only on every
        /// hundredth call, since it walks every reference.
        /// </summary>
        private void CleanReferences(Boolean force)
        {
            _numRefChecks++;
            if (!force && _numRefChecks % 100 != 0)
                return;

            List<string> deadRefs = new List<string>();
            foreach (KeyValuePair<string, WeakReference> tmp_ref in _refs)
            {
                if (tmp_ref.Value.Target == null)
                    deadRefs.Add(tmp_ref.Key);
            }

            foreach (string deadRef in deadRefs)
            {
                _refs.Remove(deadRef);
            }
        }

        #endregion IWords Members

        #region IWordListener Members

        /// <summary>
        /// Moves the word to the local modified list.
        /// </summary>
        /// <param name="word">The word that has been modified.</param>
        public virtual void OnWordModified(IWord word)
        {
            // A modification is recorded as shadowing the backed entry (_toRemove) and storing the
            // modified word (_toAdd). _wordAdj is untouched, so Count does not change. A word
            // already in _toAdd needs no bookkeeping.
            string curStr = word.Str;

            if (!_toAdd.ContainsKey(curStr)) // new local word
            {
                // check for conflict
                if (_toRemove.Contains(curStr))
                {
                    // The name is in _toRemove but not in _toAdd, so it was deleted and cannot be
                    // modified.
                    throw new QKBException("Category added to missing word.");
                }
                else 
                {
                  _toRemove.Add(curStr);
                  _toAdd[curStr] = word;
                }
            } // if (!_toAdd.ContainsKey(curStr))

            ((_Vocab)_vocab).Modified = true;
            GC.KeepAlive(this);
        } // Words::IWordListener::OnWordModified()

        #endregion

        #region Member Variables

        IVocab _vocab;

        IDictionary<string, WeakReference> _refs;
        uint _numRefChecks;

        IDictionary<string, IWord> _toAdd;
        HashSet<string> _toRemove;
        HashSet<ICategory> _cats;

        /// <summary>
        /// The adjustment to the vocab word count. Applied to the backed word count to get the actual word count.
        /// </summary>
        Int32 _wordAdj;

        /// <summary>
        /// List of "enumerators" for this "collection"; provides an ability to invalidate all of them to help avoid
        /// some "thorny" problems.
        /// </summary>
        private IList<System.WeakReference> _enums;

        #endregion

        #region Functions

        /// <summary>
        /// Clears the collection
        /// </summary>
        internal void Clear(Boolean refsToo)
        {
            // Drops all pending changes, so Count falls back to the backed count. _refs is kept
            // unless refsToo is set.
            this._toRemove.Clear();
            this._toAdd.Clear();
            this._wordAdj = 0;

            if (refsToo)
                _refs.Clear();
            // Enumerators over the collection stop, since what they walk is gone.
            InvalidateEnumerators();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Gets the toAdd collection
        /// </summary>
        internal IDictionary<string, IWord> ToAdd
        {
            get 
            {
                return this._toAdd;
            }
        }

        /// <summary>
        /// The set of words that have been removed from the backing DB.
        /// </summary>
        internal HashSet<string> ToRemove
        {
            get
            {
                return this._toRemove;
            }
        }


        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Calls Invalidate on all Enumerator objects.
        /// </summary>
        private void InvalidateEnumerators()
        {
            // _enums stays null until the first GetEnumerator call. Entries whose enumerators were
            // collected are skipped.
            if (_enums != null)
            {
                foreach (WeakReference tmpEnum in _enums)
                {
                    Enumerator curEnum = (Enumerator)tmpEnum.Target;
                    if (curEnum != null)
                        curEnum.Invalidate();
                }
                GC.KeepAlive(this);
            }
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

    } // class Words
} // Namespace
