using System;

namespace FendeVel.QKB.Chopper
{
	/// <summary>
	/// Internal (Implementation) of IOperations.
	/// </summary>
	/// <remarks>This is a simple wrapper of the underlying native chopping operations functionality.  It is intended to be internal only.</remarks>
	/// <threadsafety>
	/// <p>See notes for each class in underlying class hierarchy.</p>
	/// </threadsafety>
	internal class _Operations : IOperations
	{
		/// <summary>
		/// Only the chopper is held. _Table builds one instance on the first read of its Operations
		/// property and then reuses it.
		/// </summary>
		private IChopper _chopper;

		// DotNet Constructors / Destructors
		//--------------------------------------------------

		/// <remarks>
		/// For internal use only.
		/// </remarks>
		internal _Operations(IChopper chopper)
		{
			this._chopper = chopper;
		}


		/// <summary>
		/// One item per operation that the table can assign, in the order the type declares them.
		/// </summary>
		public virtual IOperation this[int index]
		{
			get
			{
				Array types = Enum.GetValues(typeof(IOperation.Type));
				if (index < 0 || index >= types.Length)
				{
					throw new IndexOutOfRangeException("Invalid index: " + index);
				}
				IOperation.Type type = (IOperation.Type)types.GetValue(index);
				return new _Operation(type.ToString(), type);
			}
		}

		public virtual uint Count
		{
			get
			{
				return (uint)Enum.GetValues(typeof(IOperation.Type)).Length;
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
