using System;
using System.Collections.Generic;

namespace FendeVel.QKB.Grammar
{
    /// <summary>
    /// Collection of grammar symbols that takes an optional filter.
    /// </summary>
    /// <remarks>
    /// <p>Grammar symbols are the building blocks of the QKB parsing grammar.</p>
    /// <p>This class is designed from the ground up to be read-only.  To aid in iterating
    /// the content, a class such as this can expand its size every time it is accessed
    /// ... namely, it can be expected that the number of symbols will grow over time in a
    /// (more or less) SQL queried manner.</p>
    /// </remarks>
    /// <threadsafety>
    /// See the notes in the top-level _Session.cs for a discussion about
    /// threadsafety and locking.
    /// </threadsafety>
    internal class FilteredSymbols : ISymbols
    {
        /// <summary>
        /// This is a view over basis, not a copy. Every call goes back to basis, so symbols that
        /// basis gains later show up here too.
        /// </summary>
        private ISymbols _basis;
        private ISymbolFilter _filter;
        
        /// <seealso cref="ISymbols.Basis"/>
        public ISymbols Basis
        {
            get { return _basis; }
        }
        
        /// <seealso cref="ISymbols.this[ICategory]"/>
        public virtual ISymbol this[ICategory category]
        {
            get
            {
                // The lookup goes to basis first. A symbol that exists there but fails the filter
                // is reported as missing with QKBException.
                ISymbol result = this._basis[category];
                if (!(this._filter.Matches(result)))
                {
                    throw (new QKBException(("Symbol not found in set: " + category.Abbreviation)));
                }
                return result;
            }
        }
        
        /// <seealso cref="ISymbols.this[string]"/>
        public virtual ISymbol this[string name]
        {
            get
            {
                ISymbol result = this._basis[name];
                if (!(this._filter.Matches(result)))
                {
                    throw (new QKBException(("Symbol not found in set: " + name)));
                }
                return result;
            }
        }
        
        /// <seealso cref="ISymbols.this[int]"/>
        public virtual ISymbol this[int index]
        {
            get
            {
                int i;
                ISymbol result = null;
                // position counts matches so far and starts at -1, so the first match is at 0.
                // The loop stops as soon as position reaches index, leaving result on the wanted
                // symbol. Example: basis T, N, T, N with the nonterminal filter and index 1 stops
                // at basis[3].
                int position = -1;
                i = 0;
                while (i < (int)_basis.Count && position < index)
                {
                    result = _basis[i];
                    if (_filter.Matches(result))
                    {
                        position += 1;
                    }
                    i += 1;
                }
                // Fewer than index + 1 matches in basis means the index is out of range.
                if ((position < index))
                {
                    throw (new IndexOutOfRangeException(("Invalid index: " + index)));
                }
                return result;
            }
        }
        
        /// <seealso cref="ISymbols.Count"/>
        public virtual uint Count
        {
            get
            {
                int i;
                int count = 0;
                i = 0;
                // Every call scans all of basis, so the cost grows with the size of basis, not of
                // the filtered set.
                while (i < (int)_basis.Count)
                {
                    ISymbol symbol = _basis[i];
                    if (_filter.Matches(symbol))
                    {
                        count += 1;
                    }
                    i += 1;
                }
                return ((uint)(count));
            }
        }
        
        internal FilteredSymbols(ISymbols basis, ISymbolFilter filter)
        {
            this._basis = basis;
            this._filter = filter;
        }
        
        /// <seealso cref="ISymbols.Add(ICategory)"/>
        public virtual ISymbol Add(ICategory category)
        {
            // The symbol is added to basis even when the filter rejects it; in that case the
            // caller gets null instead of the symbol.
            ISymbol result = this._basis.Add(category);
            if (!(this._filter.Matches(result)))
            {
                result = null;
            }
            return result;
        }
        
        /// <summary>
        /// Provide a typesafe IEnumerator interface for this collection.
        /// </summary>
        /// <returns>The enumerator requested.</returns>
        /// <seealso cref="IGrammar.GetEnumerator()"/>
        public virtual System.Collections.Generic.IEnumerator<ISymbol> GetEnumerator()
        {
            return new FilteredEnumerator(_basis, _filter);
        }
        
        /// <seealso cref="ISymbols.Has(ICategory)"/>
        public virtual bool Has(ICategory category)
        {
            bool result;
            // Basis is checked first so its indexer is never asked for a category it does not
            // hold.
            if (this._basis.Has(category))
            {
                ISymbol s = _basis[category];
                result = _filter.Matches(s);
                return result;
            }
            return false;
        }

        /// <summary>
        /// Non-generic enumerator for this collection.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        
        protected virtual void Dispose(bool disposing)
        {
        }
        
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
