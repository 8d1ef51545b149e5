/*
 * Keeps categories in a dictionary keyed by abbreviation, so lookup, existence checks and removal
 * all go by that key. New refuses an abbreviation already stored by throwing. Register looks the
 * key up first and creates a category only when Get returns null.
 */
using System;
using System.Collections.Generic;

namespace FendeVel.QKB
{
    internal class CategoryMgr : IDisposable
    {
        private ISession    _session;
        private IDictionary<string, ICategory> _repo;

        public CategoryMgr(ISession session)
        {
            _session = session;

            // The default string comparer is ordinal and case-sensitive, so "Kg" and "kg" are
            // separate categories, and a null abbreviation makes each dictionary call throw
            // ArgumentNullException.
            _repo = new Dictionary<string, ICategory>( );
        }

        public ICategory Get(string abbr)
        {
            ICategory c = null;
            
            if( _repo.TryGetValue(abbr, out c) )
                return c;
                        
            // An absent abbreviation yields null rather than an exception, which lets Register
            // fall through to New with ??.
            return null;
        }

        public bool Has(string abbr)
        {
            return _repo.ContainsKey(abbr);
        }

        public ICategory New(string name, string abbr)
        {
            // The duplicate check runs before construction, so a second New with the same
            // abbreviation leaves the stored category in place.
            if( this.Has(abbr) )
                throw new QKBException( "Category already exists." );

            ICategory c = new _Category(name, abbr);
            _repo[abbr] = c;
            return c;
        }

        /// <summary>
        /// The category of the abbreviation, made under the name given when there is none yet,
        /// so one abbreviation is one category object across the session's libraries.
        /// </summary>
        public ICategory Register(string name, string abbr)
        {
            return Get(abbr) ?? New(name, abbr);
        }

        public void Remove(string abbr)
        {
            // Removing an abbreviation that is not stored does nothing.
            _repo.Remove(abbr);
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
