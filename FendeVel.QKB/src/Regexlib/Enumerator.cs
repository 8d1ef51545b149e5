using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FendeVel.QKB.Regexlib
{
	/// <summary>
	/// Provides a managed enumerator for enumerating rules. Each call to the <see cref="MoveNext"/> method increments the enumerator to the next rule. If there are no further rules, <see cref="MoveNext"/> returns <span class="keyword"><b><c>false</c></b></span>.<br></br><br></br>You can use a <span class="keyword">foreach</span> construct to enumerate the collection.
	/// </summary>
	

	internal class Enumerator: IEnumerator<IRule>
	{
		private IRegexlib _regexlib;
		private bool _valid;
		private uint _count;
		private int _index;
		/// <summary>
		/// Gets the current rule in the enumeration.
		/// </summary>

		public virtual IRule Current
		{
			get {
				return Rule;
			}
		}
		/// <summary>
		/// Resets the enumerator to the first group rule.
		/// </summary>
		public virtual void Reset()
		{
			// The count is captured here, so rules added after Reset are not visited until the
			// next Reset.
			_count = _regexlib.Count;
			_index = -1;
			_valid = true;
		}
		/// <summary>
		/// After this call, every MoveNext and Rule call throws QKBException until Reset makes the
		/// enumerator valid again.
		/// </summary>
		internal void Invalidate()
		{
			_valid = false;
		}
		/// <summary>
		/// Advances the enumerator to the next element.
		/// </summary>
		/// <returns><span class="keyword"><b><c>true</c></b></span> if there is another subsequent element; <span class="keyword"><b><c>false</c></b></span> if the end of the collection has been reached.</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool MoveNext()
		{
			// Uses the virtual Valid property rather than the field, so an override of Valid also
			// controls this check.
			if (!Valid)
				throw new QKBException("Regexlib enumerator is invalid.");
			// Calling again after the end keeps returning false. With a count of 2, the index
			// goes -1, 0, 1, 2 and stays there.
			if (_index >= (int)_count)
				return false;
			_index++;
			return _index < (int)_count;
		}
		/// <summary>
		/// Gets the current rule in the collection.
		/// </summary>
		public IRule Rule
		{
			get
			{
				if (!Valid)
					throw new QKBException("Regexlib enumerator is invalid.");

		    	// The index is not range-checked here. Only read after MoveNext has returned true.
		    	var res = this._regexlib[_index];
		    	GC.KeepAlive(this);
		    	
		    	return res;
			}
		}
		/// <summary>
		/// Gets an indication whether the enumerator is valid. <span class="keyword"><b><c>true</c></b></span> indicates that the enumerator is valid. <span class="keyword"><b><c>false</c></b></span> indicates that the enumerator is invalid.
		/// </summary>
		public virtual bool Valid
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return _valid;
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}
		/// <summary>
		/// A new enumerator is reset at once, so foreach can use it without a Reset first.
		/// </summary>
		internal Enumerator(IRegexlib regexlib)
		{
			_regexlib = regexlib;
			Reset();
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
