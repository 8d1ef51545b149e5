using System;
using System.ComponentModel;

namespace FendeVel.QKB.Grammar
{
	/// <summary>
	/// Internal (Implementation) of ISymbol.
	/// </summary>
	/// <remarks>
	/// <p>Grammar symbols are the building blocks of the QKB parsing grammar.</p>
	/// </remarks>
	/// <threadsafety>
	/// See the notes in the top-level _Session.cs for a discussion about
	/// threadsafety and locking.  This class also inherits the thread restrictions
	/// from its container.  Note that symbol instances are contained
	/// by their parent, and are sensitive to the access restrictions
	/// therein - with two exceptions: 1) you can store a reference
	/// to a symbol and use it after the symbol is removed from the
	/// symbol category, 2) you can access the priority member from more
	/// than one thread, but the normal threadsafety concerns apply.
	/// </threadsafety>
	internal class _Symbol : ISymbol
	{
		private IGrammar _grammar;
		private ICategory _category;
		private IRules _rules;

		// Public (DotNet) Properties
		//--------------------------------------------------
		
		/// <seealso cref="ISymbol.Category"/>
		public virtual ICategory Category
		{
			get { return this._category; }
		}
		
		/// <seealso cref="ISymbol.IsTerminal"/>
		public virtual bool IsTerminal
		{
			get
			{
				// Terminal means the symbol has no rules. Example: a new symbol has zero rules and
				// is terminal; after one Rules.Add it is not.
				return this._rules.Count == 0;
			}
		}
		
		/// <seealso cref="ISymbol.Rules"/>
		/// <threadsafetynote>See class notes for instruction.</threadsafetynote>
		public virtual IRules Rules
		{
			get { return this._rules; }
		}

		/// <seealso cref="ISymbol.Grammar"/>
		public virtual IGrammar Grammar
		{
			get { return this._grammar; }
		}


		// DotNet Constructors / Destructors
		//--------------------------------------------------

		/// <remarks>
		/// <p>For internal use only.</p>
		/// </remarks>
		internal _Symbol(IGrammar grammar, ICategory category)
		{
			this._grammar = grammar;
			this._category = category;

			// The rules collection is made here with this symbol as parent. As a result, Rules is
			// never null, and every rule added through it points back to this symbol.
			this._rules = new _Rules(this);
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
