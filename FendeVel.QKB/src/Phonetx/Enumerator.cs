using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FendeVel.QKB.Phonetx
{
	/// <summary>
	/// Provides a managed enumerator for enumerating <see cref="IRule"/> objects. Once you retrieve the current rule, you can obtain its needed properties via its <see cref="IRule"/> interface.<br></br><br></br>You can also use a <span class="keyword">foreach</span> construct to enumerate the rules.
	/// </summary>
	

	internal class Enumerator: IEnumerator<IRule>
	{
		private IPhonetx _phonetx;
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
		/// Resets the enumerator to the first rule.
		/// </summary>
		public virtual void Reset()
		{
			_count = _phonetx.Count;
			_index = -1;
			_valid = true;
		}
		internal void Invalidate()
		{
			_valid = false;
		}
		/// <summary>
		/// Advances the enumerator to the next rule.
		/// </summary>
		/// <returns><span class="keyword"><b><c>true</c></b></span> if there is another subsequent rule; <span class="keyword"><b><c>false</c></b></span> if the end of the collection has been reached.</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool MoveNext()
		{
			if (!_valid)

				throw new QKBException("Phonetx enumerator is invalid.");
			if (_index >= (int)_count)
				return false;

			_index++;
			return _index < (int)_count;
		}
		/// <summary>
		/// Gets the current phonetic rule in the collection.
		/// </summary>
		public IRule Rule
		{
			get
			{
				if (!_valid)
					throw new QKBException("Phonetx enumerator is invalid.");
				var value = _phonetx[_index];
			#if !NET40
				GC.KeepAlive(this);
			#endif
				return value;
			}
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

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}
		internal Enumerator(IPhonetx phonetx)
		{
			_phonetx = phonetx;
			// Ready at once, so foreach can use it without a Reset first.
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
