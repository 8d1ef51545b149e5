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
		/// The index is unsigned and starts at zero, not -1, so every comparison with _count in
		/// MoveNext is unsigned.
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
		public IEntry Entry
		{
			get { throw new System.NotImplementedException(); }
		}
		public virtual void Reset()
		{
			throw new System.NotImplementedException();
		}
		/// <summary>
		/// Advances the enumerator to the next entry.
		/// </summary>
		/// <returns><span class="keyword"><b><c>true</c></b></span> if there is another subsequent entry; <span class="keyword"><b><c>false</c></b></span> if the end of the collection has been reached.</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool MoveNext()
		{
			var valid = _valid;
			if (!valid)
				throw new QKBException("Scheme enumerator is invalid.");

			var index = _index;
			var count = _count;
			// Past the end this returns false rather than throwing.
			if (index >= count)
				return false;
			var cursor = index + 1;
			_index = cursor;
			// The cached entry is cleared on every advance, so no entry from an earlier position
			// is kept.
			_curr = null;
			return cursor < count;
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
		/// Starts invalid with the index at zero, so MoveNext throws QKBException until _valid is
		/// set again.
		/// </summary>
		internal Enumerator(IScheme scheme)
		{
			_scheme = scheme;
			_count = 0;
			_index = 0;
			_curr = null;
			_valid = false;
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
