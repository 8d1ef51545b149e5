using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FendeVel.QKB.Scheme
{
	/// <summary>
	/// Provides a managed enumerator for enumerating entries. Each call to the <see cref="MoveNext"/> method increments the enumerator to the next entry. If there are no further entries, <see cref="MoveNext"/> returns <span class="keyword"><b><c>false</c></b></span>.<br></br><br></br>You can also use a <span class="keyword">foreach</span> construct to enumerate the entries in the scheme.
	/// </summary>
	

	internal partial class Enumerator: IEnumerator<IEntry>
	{
		private IScheme _scheme;
		private uint _count;
		/// <summary>
		/// The index is unsigned and starts at zero, not -1: it counts the entries passed, so the
		/// current entry is the one before it.
		/// </summary>
		private uint _index;
		private IEntry _curr;
		private bool _valid;
		/// <summary>
		/// Gets the current entry in the enumeration.
		/// </summary>

		public virtual IEntry Current
		{
			get {
				return Entry;
			}
		}
		/// <summary>
		/// The entry that the last MoveNext passed, the one before the index.
		/// </summary>
		public IEntry Entry
		{
			get {
				if (!_valid)
					throw new QKBException("Scheme enumerator is invalid.");
				if (_curr == null)
					_curr = _scheme.get_Item((int)_index - 1);
				return _curr;
			}
		}
		/// <summary>
		/// Resets the enumerator to before the first entry.
		/// </summary>
		public virtual void Reset()
		{
			_count = _scheme.Count;
			_index = 0;
			_curr = null;
			_valid = true;
		}
		/// <summary>
		/// Advances the enumerator to the next entry.
		/// </summary>
		/// <returns><span class="keyword"><b><c>true</c></b></span> if there is another subsequent entry; <span class="keyword"><b><c>false</c></b></span> if the end of the collection has been reached.</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool MoveNext()
		{
			if (!_valid)
				throw new QKBException("Scheme enumerator is invalid.");

			// Past the end this returns false rather than throwing.
			if (_index >= _count)
				return false;
			_index++;
			// The cached entry is cleared on every advance, so no entry from an earlier position
			// is kept.
			_curr = null;
			return _index <= _count;

		}
		/// <summary>
		/// Gets an indication whether the enumerator is valid. <span class="keyword"><b><c>true</c></b></span> indicates that the enumerator is valid. <span class="keyword"><b><c>false</c></b></span> indicates that the enumerator is invalid.
		/// </summary>
		public bool Valid
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return _valid;
			}
		}

		/// <summary>
		/// After this call, MoveNext throws QKBException.
		/// </summary>
		internal void Invalidate()
		{
			_valid = false;
		}
		/// <summary>
		/// Starts reset, so foreach can use it without a Reset first.
		/// </summary>
		internal Enumerator(IScheme scheme)
		{
			_scheme = scheme;
			Reset();
		}
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}
		#region IEnumerator Members

		object IEnumerator.Current
		{
			get
			{
				return Current;
			}
		}

		#endregion
		
		#region IDisposable Members

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}

		#endregion
	}
}
