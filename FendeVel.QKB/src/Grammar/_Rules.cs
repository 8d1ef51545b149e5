using System;
using System.Collections.Generic;

namespace FendeVel.QKB.Grammar
{
	/// <summary>
	/// Collection of grammar rules.
	/// </summary>
	/// <remarks>
	/// <p>Grammar rules tell you how to represent a given symbol lexically.</p>
	/// </remarks>
	/// <threadsafety>
	/// See the notes in the top-level _Session.cs for a discussion about
	/// threadsafety and locking.
	/// </threadsafety>
	internal class _Rules : IRules
	{
		private ISymbol _parent;
		private IList<IRule> _rules;

		// Additional Members
		//--------------------------------------------------

		/// <seealso cref="IRules.GetEnumerator()" />
		public virtual System.Collections.Generic.IEnumerator<IRule> GetEnumerator()
		{
			return new RuleEnumerator(this);
		}
		
		/// <seealso cref="IRules.Count" />
		public virtual uint Count
		{
			get
			{
				return (uint)this._rules.Count;
			}
		}


		/// <seealso cref="IRules.Parent" />
		public virtual ISymbol Parent
		{
			get { return this._parent; }
		}

		/// <seealso cref="IRules.this[int]"/>
		public virtual IRule this[int index]
		{
			get
			{
				// The range is checked here so a bad index throws IndexOutOfRangeException, as the
				// other collections do, rather than the list's ArgumentOutOfRangeException.
				if (((index < ((int)(this.Count)))
					 && (index >= 0)))
				{
					return this._rules[index];
				}
				else
				{
					throw (new IndexOutOfRangeException(("Invalid index: " + index)));
				}
			}
		}
		
		
		/// <seealso cref="IRules.Add(Priority,ISymbol)"/>
		public virtual IRule Add(Priority priority, ISymbol firstSym)
		{
			// The new rule takes this collection's parent symbol. Since _Symbol.IsTerminal counts
			// rules, the first Add makes the parent non-terminal.
			IRule rule = new _Rule(Parent, priority, firstSym);
			_rules.Add(rule);
			((_Grammar)this._parent.Grammar).Modified = true;
			return rule;
		}

		/// <seealso cref="IRules.Remove(IRule)"/>
		public virtual void Remove(IRule rule)
		{
			// List.Remove matches by equality, and a rule not in the collection is ignored.
			// Removing the last rule makes the parent terminal again.
			if (_rules.Remove(rule))
			{
				((_Grammar)this._parent.Grammar).Modified = true;
			}
		}

		/// <seealso cref="IRules.Clear()"/>
		public virtual void Clear()
		{
			_rules.Clear();
			((_Grammar)this._parent.Grammar).Modified = true;
		}
		

		/// <remarks>
		/// <p>For internal use only.</p>
		/// </remarks>
		internal _Rules(ISymbol parent)
		{
			this._parent = parent;
			this._rules = new List<IRule>();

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
