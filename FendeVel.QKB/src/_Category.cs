/*
 * Holds a category's name and abbreviation, both set by the internal constructor. CategoryMgr.New
 * creates it, and derived types may change the values through the protected setters.
 */
using System;

namespace FendeVel.QKB
{
    internal class _Category : ICategory
    {
        private string  _abbr = null;
        private string  _name = null;


        public virtual string Abbreviation
        {
            get
            {
                return _abbr;
            }

            // CategoryMgr keys the entry on the abbreviation it was given at creation, so changing
            // the value here does not move that dictionary entry.
            protected set
            {
                _abbr = value;
            }
        }

        public virtual string Name
        {
            get
            {
                return _name;
            }

            protected set
            {
                _name = value;
            }
        }

        /// <summary>
        /// The parameter order is name before abbreviation, the same as CategoryMgr.New, and both
        /// values are stored as given.
        /// </summary>
        internal _Category(string name, string abbr)
        {
            _abbr = abbr;
            _name = name;
        }

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
        }

        public void Dispose(  )
        {
            Dispose(true);
            GC.SuppressFinalize(this);
			GC.KeepAlive(this);
        }

        #endregion
    }
}
