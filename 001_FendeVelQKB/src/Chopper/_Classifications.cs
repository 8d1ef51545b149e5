using System;

namespace FendeVel.QKB.Chopper
{
	/// <summary>
	/// Internal (Implementation) of IClassifications.
	/// </summary>
	/// <remarks>This is a simple wrapper of the underlying native chopping classifications functionality.  It is intended to be internal only.</remarks>
	/// <threadsafety>
	/// <p>See notes for each class in underlying class hierarchy.</p>
	/// </threadsafety>
	internal class _Classifications : IClassifications
	{
		/// <summary>
		/// Only the chopper is held. _Table builds one instance on the first read of its
		/// Classifications property and then reuses it.
		/// </summary>
		private IChopper _chopper;

		// DotNet Constructors / Destructors
		//--------------------------------------------------

		/// <remarks>
		/// For internal use only.
		/// </remarks>
		internal _Classifications(IChopper chopper)
		{
			this._chopper = chopper;
		}


		public virtual IClassification this[int index]
		{
			get { throw new System.NotImplementedException(); }
		}

		public virtual uint Count
		{
			get { throw new System.NotImplementedException(); }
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
