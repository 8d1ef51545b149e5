using System;
using System.Collections.Generic;

namespace FendeVel.QKB.Chopper
{
	/// <summary>
	/// Helper iterator for iterating over rule sets
	/// </summary>
	/// <remarks>
	/// <p>This class is implemented as a kludgy facade over the private members of its associated rule collection.
	/// In a properly GC'ed language, it'd be a whole lot cleaner, but since it's not, you're just leaving yourself
	/// open to memory problems if you're not careful.</p>
	/// <p>This interator is optimized for forward only type iteration.  When an iterator is created, the current
	/// state of a rule set's count member is cached and also refreshed if at the end of an iteration (via IEnumerator's
	/// Reset() method).  Removing and adding new items to an active iterator is clearly not supported.  Doing so will
	/// lead to undefinied memory usage and quite possibly to a memory access violation.</p>
	/// </remarks>
	/// <threadsafety>
	/// See the notes in the top-level _Session.cs for a discussion about
	/// threadsafety and locking as it pertains to the underlying QKB.
	/// Generally you can have multiple iterators of a single collection.
	/// They can all be read at the same time (and from different threads).
	/// Caveat emptor, that one iterator can invalidate another so you want
	/// to wait until the iterator is destroyed to perform the wrtie lock.
	/// </threadsafety>
	internal class RuleEnumerator : IEnumerator<IRule>
	{
		private IRules _rules;
		private int _index;
		/// <summary>
		/// The count is captured at construction and again on Reset, so rules added or removed
		/// later are not seen by this enumerator.
		/// </summary>
		private uint _count;

		/// <summary>
		/// Moves iteration to next off position relative to (i.e.) the underlying collection.
		/// </summary>
		/// <returns>If false, then there are no more rules.</returns>
		/// <seealso cref="IEnumerator{T}.MoveNext()"/>
		public virtual bool MoveNext()
		{
			// _index starts at -1, before the first rule. Example with three rules: calls move it
			// to 0, 1, 2 and return true, then the fourth call moves it to 3 and returns false.
			// Later calls stay false.
			// Empty set or last element reached?
			if (this._index >= (int)this._count)
				return false;

			this._index++;
			return this._index < (int)this._count;

		}



		/// <seealso cref="IEnumerator.Current"/>
		public virtual IRule Current
		{
			get
			{
				// This reads through the collection's indexer on each access and is valid only
				// after MoveNext returned true.
				return this._rules[this._index];
			}
		}


		/// <summary>
		/// Reset the iterator's position back to the beginning of its current
		/// underlying collection.
		/// </summary>
		/// <seealso cref="IEnumerator{T}.Reset()"/>
		public virtual void Reset()
		{
			this._index = -1;
			this._count = this._rules.Count;
		}



		// DotNet Constructors
		//--------------------------------------------------

		/// <remarks>Internal use only.</remarks>
		internal RuleEnumerator(IRules rules)
		{
			this._rules = rules;
			this._index = -1;
			// A null collection behaves as empty, so the first MoveNext returns false.
			this._count = (rules != null) ? rules.Count : 0u;
		}

		/// <summary>
		/// Non-generic access to the current rule.
		/// </summary>
		object System.Collections.IEnumerator.Current
		{
			get
			{
				return this.Current;
			}
		}


		/// <summary>
		/// Dispose() calls Dispose(true)
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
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
