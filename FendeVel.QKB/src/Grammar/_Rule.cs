using System;
using System.Collections.Generic;

namespace FendeVel.QKB.Grammar
{
	/// <summary>
	/// Internal (implementation) class for IRule.
	/// </summary>
	/// <remarks>
	/// <p>Grammar rules determine how multi-component strings are constructed in a QKB.</p>
	/// </remarks>
	/// <threadsafety>
	/// See the notes in the top-level _Session.cs for a discussion about
	/// threadsafety and locking.  Note that rule instances are contained
	/// by their parent, and are sensitive to the access restrictions
	/// therein - with two exceptions: 1) you can store a reference
	/// to a rule and use it after the rule is removed from the
	/// rule set, 2) you can access the priority member from more
	/// than one thread, but the normal threadsafety concerns apply.
	/// </threadsafety>
	internal class _Rule : IRule
	{
		/// <summary>
		/// These are the symbols that make up this rule, in order. The constructor always puts
		/// firstSym in, but Remove can later leave the list empty.
		/// </summary>
		private IList<ISymbol> _syms;
		private Priority _priority;
		private ISymbol _parent;

		// Additional Members
		//--------------------------------------------------

		/// <seealso cref="ISymbols.GetEnumerator()"/>
		public virtual System.Collections.Generic.IEnumerator<ISymbol> GetEnumerator()
		{
			return this._syms.GetEnumerator();
		}
		
		/// <seealso cref="ISymbols.Count" />
		public virtual uint Count
		{
			get
			{
				return (uint)this._syms.Count;
			}
		}

		/// <seealso cref="IRule.Parent" />
		public virtual ISymbol Parent
		{
			get { return this._parent; }
		}

		/// <seealso cref="IRule.Priority" />
		public virtual Priority Priority
		{
			get { return this._priority; }
			set
			{
				this._priority = value;
				((_Grammar)this._parent.Grammar).Modified = true;
			}
		}
		
		/// <seealso cref="ISymbols.this[int]"/>
		public virtual ISymbol this[int index]
		{
			get
			{
				return this._syms[index];
			}
		}


		/// <seealso cref="IRule.Add(ISymbol)"/>
		public virtual void Add(ISymbol sym)
		{
			this._syms.Add(sym);
			((_Grammar)this._parent.Grammar).Modified = true;
		}

		/// <seealso cref="IRule.Insert(UInt32, ISymbol)"/>
		public virtual void Insert(uint index, ISymbol sym)
		{
			// index is cast to int. Values above int.MaxValue become negative, and List.Insert
			// then throws ArgumentOutOfRangeException. Count itself is a valid position and
			// appends.
			this._syms.Insert(((int)(index)), sym);
			((_Grammar)this._parent.Grammar).Modified = true;
		}

		/// <seealso cref="IRule.Remove(UInt32)"/>
		public virtual ISymbol Remove(uint index)
		{
			// The symbol is read before RemoveAt so it can be returned. An out-of-range index
			// throws at this read, and nothing is removed.
			ISymbol result = this._syms[((int)(index))];
			this._syms.RemoveAt(((int)(index)));
			((_Grammar)this._parent.Grammar).Modified = true;
			return result;
		}


		/// <remarks>
		/// <p>For internal use only.</p>
		/// </remarks>
		internal _Rule(ISymbol parent, Priority prio, ISymbol firstSym)
		{
			this._priority = prio;
			this._parent = parent;
			
			// Start it out small...
			this._syms = new List<ISymbol>(1);
			this._syms.Add(firstSym);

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
