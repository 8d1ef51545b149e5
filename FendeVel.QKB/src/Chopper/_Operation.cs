using System;

namespace FendeVel.QKB.Chopper
{
	/// <summary>
	/// Internal (implementation) for IOperation.
	/// </summary>
	/// <remarks>
	/// This class just wraps the underlying native chopper operation functionality
	/// and raises errors if there are problems.  It is intended to be internal
	/// only.
	/// </remarks>
	/// <threadsafety>
	/// See notes for each class in underlying class hierarchy.
	/// </threadsafety>
	internal class _Operation : IOperation
	{
		/// <summary>
		/// Name and type are set once by the constructor and cannot be changed through this class.
		/// </summary>
		private string _name;
		private IOperation.Type _type;

		// Public (DotNet) Properties
		//--------------------------------------------------

		/// <seealso cref="IOperation.Name"/>
		public virtual string Name
		{
			get
			{
				return this._name;
			}
		}

		/// <seealso cref="IOperation.Operation"/>
		public virtual IOperation.Type Operation
		{
			get
			{
				return this._type;
			}
		}

		// DotNet Constructors / Destructors
		//--------------------------------------------------

		/// <remarks>
		/// For internal use only.
		/// </remarks>
		internal _Operation(string name, IOperation.Type oper)
		{
			// Both values are stored as given. A null or duplicate name is not checked here.
			this._name = name;
			this._type = oper;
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
