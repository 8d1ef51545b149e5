namespace FendeVel.QKB
{
	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;
	using System.Runtime.ExceptionServices;
	using System.Security.Permissions;

	
	internal abstract partial class _Library : _Qbject, ILibrary
	{
		
		
		public virtual string FriendlyName
		{ get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public override string Description
		{ get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		public virtual string Owner
		{ get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		
		public virtual void SaveAs(string path, string name, string frName, string desc)
		{ throw new NotImplementedException(); }
		
		public override void Save()
		{ throw new NotImplementedException(); }
		
		internal override void Load()
		{ throw new NotImplementedException(); }
		
		internal override void Create()
		{ throw new NotImplementedException(); }
		
		internal override void Unload()
		{ throw new NotImplementedException(); }
		
		public virtual void Lock()
		{ throw new NotImplementedException(); }
		
		/// <summary>
		/// Counts outstanding holders of the file lock. The lock pointer is cleared when the count
		/// returns to zero.
		/// </summary>
		protected uint _lockRefs;
		uint _index;
		unsafe df_lock* _lock;
		bool _isNew;
		
		
		
		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool IsLoaded()
		{
			return ((_index != uint.MaxValue));
		}
		
		/// <summary>
		/// Releases one lock reference. Calling it at zero throws, so the unsigned count never
		/// wraps past zero. For example, a count of 2 needs two calls before the lock is cleared.
		/// </summary>
		public virtual unsafe void Unlock()
		{
			uint inUseNow = this._lockRefs;
			if((inUseNow == 0))
			{
				throw new QKBException("No lock references held.");
			}
			
			uint lockCopy = this._lockRefs;
			uint newValue = lockCopy - 1;
			this._lockRefs = newValue;
			if((newValue <= 0))
			{
				this._lock = null;
			}
		}
		
		internal uint Index
		{ 
			get { return this._index; }
			set { this._index = value; }
		}
		
		internal bool New
		{ 
			[return: MarshalAs(UnmanagedType.U1)]
			get { return this._isNew; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { this._isNew = value; }
		}
		
		protected unsafe _Library(ISession session, string name, ILocale locale, LibraryType type) : base(session, name, locale, QbjectType.Library, type)
			{
			
			
			this._lockRefs = 0;
			// uint.MaxValue is the "not loaded" marker, so a new library reports IsLoaded false
			// until an index is assigned.
			this._index = uint.MaxValue;
			this._lock = null;
			this._isNew = false;
			
			
		}

		protected unsafe df_lock* FileLock
		{
			get { return this._lock; }
		}
		
		/// <summary>
		/// Drops every lock reference; the library holds nothing else of its own.
		/// </summary>
		private unsafe void qf()
		{
			this._lockRefs = 0;
			this._lock = null;
		}
		
		
		/// <summary>
		/// qf runs in both paths, and the base Dispose still runs if qf throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			if(A_0)
			{
				try
				{
					this.qf();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}

			try
			{
				this.qf();
			}
			finally
			{
				base.Dispose(false);
			}
		}
		
		
	}
}
