/*
 * Holds one definition kind as a name and two integer codes fixed at construction. Each kind's
 * static field builds exactly one instance.
 */
namespace FendeVel.QKB
{
	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;
	using System.Security.Permissions;

	
	internal class _DefinitionType : DefinitionType, IDisposable
	{
		string _name;
		int _id;
		int _qkbEnum;
		
		public override int ID
		{
			get { return this._id; }
		}
		
		public override string Name
		{
			get { return this._name; }
		}
		
		internal int QKBEnum
		{
			get { return this._qkbEnum; }
		}
		
		internal _DefinitionType(string name, int id, int qkbEnum)
		{
			this._name = name;
			this._id = id;
			this._qkbEnum = qkbEnum;
		}
		
		/// <summary>
		/// After Dispose, Name returns null while ID and QKBEnum keep their values. Nothing here
		/// depends on the order of calls.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
			{
				this._name = null;
			}
		}
		
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}
