using System;
using System.Collections.Generic;

namespace FendeVel.QKB.Grammar
{
	/// <summary>
	/// Collection of grammar symbols.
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
	internal partial class _Symbols : ISymbols
	{
		private IGrammar _grammar;
		private IList<ISymbol> _symbols;
		/// <summary>
		/// Null means the symbols have not been loaded yet. The int indexer and Count call Refresh
		/// when it is null.
		/// </summary>
		private IDictionary<ICategory, ISymbol> _cache;

		/// <seealso cref="ISymbols.GetEnumerator()"/>
		public virtual System.Collections.Generic.IEnumerator<ISymbol> GetEnumerator()
		{
			return new SymbolEnumerator(this);
		}

		/// <seealso cref="ISymbols.this[int]"/>
		public virtual ISymbol this[int index]
		{
			get
			{
				if ((_cache == null))
				{
					Refresh();
				}
				// Count is read after Refresh, so the bounds test uses the loaded list.
				if (((index < ((int)(Count)))
					 && (index >= 0)))
				{
					return _symbols[index];
				}
				else
				{
					throw (new IndexOutOfRangeException(("Invalid index: " + index)));
				}
			}
		}

		/// <seealso cref="ISymbols.this[ICategory]"/>
		public virtual ISymbol this[ICategory category]
		{
			get { return Lookup(category); }
		}

		/// <seealso cref="ISymbols.this[string]"/>
		public virtual ISymbol this[string name]
		{
			get
			{
				// Names go through the session's category table first. A name it does not know
				// throws QKBException rather than returning null.
				ICategory category = ((_QKB)this._grammar.Session.QKB).Categories.Get(name);
				if ((category == null))
				{
					throw (new QKBException(("Unknown category: " + name)));
				}
				return this[category];
			}
		}

		/// <seealso cref="ISymbols.Count"/>
		public virtual uint Count
		{
			get
			{
				if ((_cache == null))
				{
					Refresh();
				}
				return (uint)_symbols.Count;
			}
		}

		/// <summary>
		/// Indexes the grammar's symbols, kept in order, by their categories.
		/// </summary>
		internal void Refresh()
		{
			if ((_symbols == null))
			{
				_symbols = new List<ISymbol>();
			}
			_cache = new Dictionary<ICategory, ISymbol>();
			foreach (ISymbol symbol in _symbols)
			{
				_cache[symbol.Category] = symbol;
			}
		}

		/// <summary>
		/// Replaces the symbols with those read from the grammar's file.
		/// </summary>
		internal void Read(IList<ISymbol> symbols)
		{
			_symbols = symbols;
			Refresh();
		}

		/// <seealso cref="ISymbols.Add(ICategory)"/>
		public virtual ISymbol Add(ICategory category)
		{
			if (Has(category))
			{
				throw (new QKBException(("Symbol already exists: " + category.Abbreviation)));
			}
			ISymbol result = new _Symbol(this._grammar, category);
			_symbols.Add(result);
			_cache[category] = result;
			((_Grammar)this._grammar).Modified = true;
			return result;
		}

		/// <seealso cref="ISymbols.Has(ICategory)"/>
		public virtual bool Has(ICategory category)
		{
			if ((_cache == null))
			{
				Refresh();
			}
			return _cache.ContainsKey(category);
		}
		
		/// <remarks>
		/// <p>Interal use only.</p>
		/// </remarks>
		internal _Symbols(IGrammar grammar)
		{
			this._grammar = grammar;
			this._symbols = null;
			this._cache = null;
		}

		/// <summary>
		/// Helper operation to look up a symbol.
		/// </summary>
		/// <param name="category">The category to find.</param>
		/// <returns>Non-NULL on success.</returns>
		protected ISymbol Lookup(ICategory category)
		{
			ISymbol result = null;
			if ((_cache == null))
			{
				Refresh();
			}
			// On a miss, Refresh runs once and the lookup is tried again, since the symbol set can
			// grow after it was last loaded. A category still missing after that returns null, not
			// an exception.
			if ((!_cache.TryGetValue(category, out result)))
			{
				Refresh();
				_cache.TryGetValue(category, out result);
			}
			return result;
		}

		/// <summary>
		/// Helper property for returning the underlying native session.
		/// </summary>
		protected unsafe df_session* H
		{
			get { return ((_Grammar)this._grammar).H; }
		}

		/// <summary>
		/// Helper property for returning an index code used both internally and externally.
		/// </summary>
		protected uint Index
		{
			get { return ((_Grammar)this._grammar).Index; }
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
