using System;

namespace FendeVel.QKB.Grammar
{
	/// <summary>
	/// A grammar symbol collection filter that removes terminal symbols from an iteration.
	/// </summary>
	/// <remarks>
	/// <p>Grammar symbols are the building blocks of the QKB parsing grammar.</p>
	/// </remarks>
	/// <threadsafety>
	/// See the notes in the top-level _Session.cs for a discussion about
	/// threadsafety and locking.
	/// </threadsafety>
	internal class NonterminalFilter : ISymbolFilter, IDisposable
	{
		// Additional Members
		//--------------------------------------------------

		/// <seealso cref="ISymbolFilter.Matches(ISymbol)"/>
		public virtual bool Matches(ISymbol symbol)
		{
			// symbol must not be null. A _Symbol is terminal exactly when it has no rules, so a
			// symbol passes this filter only after a rule has been added, and drops out again if
			// all its rules are removed.
			return !symbol.IsTerminal;
		}


		/// <summary>Internal use only.</summary>
		internal NonterminalFilter()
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
