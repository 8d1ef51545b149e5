namespace FendeVel.QKB
{
	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;
	using System.Runtime.ExceptionServices;
	using System.Security.Permissions;

	
	internal abstract partial class _Definition : _Qbject, IDefinition
	{
		/// <summary>
		/// uint.MaxValue marks "not loaded" for IsLoaded.
		/// </summary>
		uint _index;
		unsafe df_lock* _lock;
		
		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool IsLoaded()
		{
			return ((_index != uint.MaxValue));
		}
		
		internal uint Index
		{ 
			get { return this._index; }
			set { this._index = value; }
		}
		
		protected abstract uint GetDatatypeIndex();
		
		public virtual IDatatype Datatype
		{
			get { throw new System.NotImplementedException(); }
		}
		
		/// <summary>
		/// The one lookup behind every kind's GetDatatypeIndex.
		/// </summary>
		protected uint LookupDatatypeIndex()
		{
			throw new System.NotImplementedException();
		}
		
		protected unsafe _Definition(ISession session, string name, ILocale locale, DefinitionType type) : base(session, name, locale, QbjectType.Definition, type)
		{
			this._index = uint.MaxValue;
			this._lock = null;
		}
		
		protected unsafe df_lock* Lock
		{
			get { return this._lock; }
		}
		
		private unsafe void ps()
		{
			this._index = uint.MaxValue;
			this._lock = null;
		}
		
		
		/// <summary>
		/// ps runs in both paths, and the base Dispose still runs if ps throws. The return inside
		/// try does not skip the finally.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			if(A_0)
			{
				try
				{
					this.ps();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			
			try
			{
				this.ps();
			}
			finally
			{
				base.Dispose(false);
			}
		}
		
		
	}
}
