namespace FendeVel.QKB.Vocab
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Windows.Forms;


    internal partial class Enumerator : IEnumerator<IWord>
    {
        #region Constructors, Destructors

        /// <summary>
        /// Starts valid and reset, with no current word (_curr is null), so foreach can use it at
        /// once.
        /// </summary>
        internal Enumerator(IVocab vocab)
        {
            _vocab = vocab;
            _curr = null;
            _valid = true;
            Reset();
        } // construtor

        #endregion

        #region IEnumerator<IWord> Members

        public virtual IWord Current
        {
            get 
            {
                return this.Word;
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return this.Current;
            }
        }

        #endregion

        #region IEnumerator Members

        /// <summary>
        /// Re-reads the backed count and takes a fresh enumerator over the pending-add dictionary.
        /// Changing that dictionary later makes this cached enumerator throw on its next move.
        /// </summary>
        public virtual void Reset()
        {
            _backedIndex = 0;
            // These casts assume the vocabulary's word list is a _Words. Any other IWords
            // implementation throws InvalidCastException here.
            _backedCount = ((_Words)(_vocab.Words)).GetBackedCount();
            _cachedIter = ((_Words)(_vocab.Words)).ToAdd.GetEnumerator();
            _cachedIter.Reset();
            GC.KeepAlive(this);
        } // Enumerator::Reset

        /// <summary>
        /// Moves to the next backed word that is not removed or changed, then to the next pending
        /// word.
        /// </summary>
        public virtual bool MoveNext()
        {
            if (!_valid)
                throw new QKBException("Vocab enumerator is invalid.");

            _Words words = (_Words)(_vocab.Words);
            while (_backedIndex < _backedCount)
            {
                string str = ((_Vocab)_vocab).BackedWords[(int)_backedIndex][1];
                _backedIndex++;
                if (!words.ToRemove.Contains(str))
                {
                    _curr = str;
                    return true;
                }
            }

            _curr = _cachedIter.MoveNext() ? _cachedIter.Current.Key : null;
            GC.KeepAlive(this);
            return _curr != null;
        }

        #endregion

        #region Member variables

        IVocab _vocab;
        uint _backedIndex;
        uint _backedCount;
        System.Collections.Generic.IEnumerator<KeyValuePair<string, IWord>> _cachedIter;
        string _curr;
        /// <summary>
        /// whether the enumerator is valid; cleared when some other code changes the enumerated container
        /// </summary>
        Boolean _valid;

        #endregion
         
        #region Properties

        /// <summary>
        /// The word at the current index
        /// </summary>
        public IWord Word
        {
            get 
            {
                IWord retWord;
                // Before any word is positioned, Word returns null rather than throwing. Otherwise
                // the word is looked up by name through the vocabulary, so it reflects pending
                // changes.
                if (this._curr == null)
                    retWord = null;
                else
                    retWord = _vocab.Words[this._curr];
                GC.KeepAlive(this);
                return retWord;
            }
        }

        public Boolean Valid
        {
            get 
            {
                return _valid;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Marks the enumerator as invalid.
        /// </summary>
        /// <remarks>
        /// Called when the object it points to gets un-initialized.
        /// </remarks>
        internal void Invalidate()
        {
            // Only the flag is cleared. The cached iterator and current name stay as they are.
            _valid = false;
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
    }
}
