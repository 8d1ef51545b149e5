using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FendeVel.QKB.Grammar
{
	/// <summary>
	/// Provides a managed enumerator for enumerating <see cref="ISymbol"/> objects that match a filter's criteria. Each call to the <see cref="MoveNext"/> method increments the enumerator to the next matching element. If there are no further matching elements, <see cref="MoveNext"/> returns <span class="keyword"><b><c>false</c></b></span>.<br></br><br></br>You can use a <span class="keyword">foreach</span> construct to enumerate the matching symbols.
	/// </summary>
	

	internal class FilteredEnumerator: IEnumerator<ISymbol>
	{
		/// <summary>
		/// Gets the current <see cref="ISymbol"/> object in the enumeration.
		/// </summary>
		public virtual ISymbol Current
		{
			get {
				var value = _basis[_index];
			#if !NET40
				GC.KeepAlive(this);
			#endif
				return value;
			}
		}
		/// <summary>
		/// Resets the enumerator to the first filtered element in the collection.
		/// </summary>
		public virtual void Reset()
		{
			_index = -1;
			_count = _basis.Count;
		#if !NET40
			GC.KeepAlive(this);
		#endif
		}
		/// <summary>
		/// Advances the enumerator to the next filtered element in the collection.
		/// </summary>
		/// <returns><span class="keyword"><b><c>true</c></b></span> if there is another subsequent matching element; <span class="keyword"><b><c>false</c></b></span> if the end of the collection has been reached.</returns>
		
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool MoveNext()
		{
			if (_index >= (int)_count)
				return false;

			do
			{
				_index++;
			} while (_index < (int)_count && !_filter.Matches(_basis[_index]));


			return _index < (int)_count;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}
		internal FilteredEnumerator(ISymbols basis, ISymbolFilter filter)
		{
			_basis = basis;
			_filter = filter;
			// Ready at once, so foreach can use it without a Reset first.
			Reset();
		}
		private ISymbols _basis;
		private ISymbolFilter _filter;
		private int _index;
		private uint _count;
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
