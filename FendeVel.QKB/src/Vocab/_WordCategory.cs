/*
 * Pairs a category with the likelihood that a word belongs to it. Outside callers cannot change
 * either value after construction, because the setters are protected. _Word creates one for each
 * category added to it, and _Words creates them while reading stored records.
 */
namespace FendeVel.QKB.Vocab
{
    using System;
    using System.Windows.Forms;

    internal class _WordCategory : IWordCategory
    {
        #region Constructors

        /// <summary>
        /// Neither argument is checked, so a null category is stored as given.
        /// </summary>
        internal _WordCategory(IVocab.Likelihood like, ICategory cat)
        {
            _cat = cat;
            _like = like;
        }
        
        #endregion
        
        #region IWordCategory Members

        public virtual ICategory Category
        {
            get 
            {
                return _cat;
            }
            protected set  
            {
                _cat = value;
            }
        }

        public virtual IVocab.Likelihood Likelihood
        {
            get 
            {
                return _like;
            }
            protected set  
            {
                _like = value;
            }
        }

        #endregion IWordCategory Members

        #region Member variables

    ICategory _cat;
    IVocab.Likelihood _like;
        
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

    } // class WordCategory
} // Namespace
