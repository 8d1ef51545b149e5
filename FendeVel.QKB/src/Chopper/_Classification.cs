using System;

namespace FendeVel.QKB.Chopper
{
	/// <summary>
	/// Internal (implementation) for IClassification.
	/// </summary>
	/// <remarks>
	/// This class just wraps the underlying native chopper classification functionality
	/// and raises errors if there are problems.  It is intended to be internal
	/// only.
	/// </remarks>
	/// <threadsafety>
	/// See notes for each class in underlying class hierarchy.
	/// </threadsafety>
	internal class _Classification : IClassification
	{
		/// <summary>
		/// Name and type are set once by the constructor and cannot be changed through this class.
		/// </summary>
		private string _name;
		private IClassification.Type _type;

		// Public (DotNet) Properties
		//--------------------------------------------------

		/// <seealso cref="IClassification.Name" />
		public virtual string Name
		{
			get
			{
				return this._name;
			}
		}

		/// <seealso cref="IClassification.Class"/>
		public virtual IClassification.Type Class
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
		internal _Classification(string name, IClassification.Type clazz)
		{
			// Both values are stored as given. A null or duplicate name is not checked here.
			this._name = name;
			this._type = clazz;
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
