using System;

namespace FendeVel.QKB.Grammar
{
	/// <summary>
	/// A grammar symbol collection filter that removes non-terminal symbols from an iteration.
	/// </summary>
	/// <remarks>
	/// <p>Grammar symbols are the building blocks of the QKB parsing grammar.</p>
	/// </remarks>
	/// <threadsafety>
	/// See the notes in the top-level _Session.cs for a discussion about
	/// threadsafety and locking.
	/// </threadsafety>
	internal class TerminalFilter : ISymbolFilter, IDisposable
	{
		// Additional Members
		//--------------------------------------------------

		/// <seealso cref="ISymbolFilter.Matches(ISymbol)"/>
		public virtual bool Matches(ISymbol symbol)
		{
			// symbol must not be null. For a _Symbol, IsTerminal is true while it has no rules, so
			// a new symbol passes until its first rule is added.
			return symbol.IsTerminal;
		}


		/// <summary>Internal use only.</summary>
		internal TerminalFilter()
		{
		}


		/// <summary>
		/// Dispose() calls Dispose(true)
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Implementation of serial destruction method.
		/// </summary>
		/// <param name="disposing">
		/// True if called directly through Dispose().
		/// </param>
		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
