namespace FendeVel.QKB.Chopper
{
	using System.Runtime;
	using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;
	using System.Runtime.ExceptionServices;
	using System.Security.Permissions;

	
	internal class _Chopper : _Library, IChopper
	{
		
		private ITable _table;
		private IRules _rules;
		
		/// <summary>
		/// A saved, loaded library reads its name from the knowledge base's library info. A new or
		/// unloaded one uses the local field. Null becomes "".
		/// </summary>
		public override string FriendlyName
		{
			get
			{
				string result;

				if (!this.New && this.IsLoaded())
				{
					ILibraryInfo info = this.Locale.QKB.GetAvailableLibraryInfoFor(this.Name, (FendeVel.QKB.LibraryType)this.Subtype);
					result = info.Name;
				}
				else
				{
					result = this._frName;
				}
				
				if (result == null)
				{
					return "";
				}

				return result;
			}
		}
		
		/// <summary>
		/// Same source rule as FriendlyName. Missing info or a null value both give "".
		/// </summary>
		public override string Description
		{
			get
			{
				string result = null;
				
				if (!this.New && this.IsLoaded())
				{
					ILibraryInfo info = this.Locale.QKB.GetAvailableLibraryInfoFor(this.Name, (FendeVel.QKB.LibraryType)this.Subtype);
					
					if (info != null)
					{
						result = info.Description;
					}
				}
				else
				{
					result = this._description;
				}
				
				if (result == null)
				{
					return "";
				}

				return result;
			}
		}
		
		/// <summary>
		/// Same source rule as FriendlyName. A null value gives "".
		/// </summary>
		public override string Owner
		{
			get
			{
				string result;

				if (!this.New && this.IsLoaded())
				{
					ILibraryInfo info = this.Locale.QKB.GetAvailableLibraryInfoFor(this.Name, (FendeVel.QKB.LibraryType)this.Subtype);
					result = info.Owner;
				}
				else
				{
					result = this._owner;
				}
				
				
				if (result == null)
				{
					return "";
				}

				return result;
			}
		}
		
		public virtual ITable Table
		{
			get { return this._table; }
			
		}
		
		public virtual IRules Rules
		{
			get { return this._rules; }
			
		}
		
		public virtual System.Collections.Generic.IList<string> Chop(string input)
		{
			throw new System.NotImplementedException();
		}
		
		/// <summary>
		/// If _Table or _Rules construction throws, the base is disposed before the exception
		/// leaves the constructor, so no half-built library keeps its resources.
		/// </summary>
		internal _Chopper(ISession session, string name, ILocale loc) : base(session, name, loc, LibraryType.Chopper)
		{ 
			bool flag = false;
			try
			{
				this._table = new _Table(this);
				this._rules = new _Rules(this);
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}
		
		private void ReleaseFields()
		{
			this._table = null;
			this._rules = null;
			this._owner = null;
			this._description = null;
			this._frName = null;
		}
		
		/// <summary>
		/// Reports whether this locale holds the library, so the factory keeps only what it holds.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool CanLoad()
		{ 
			return this.HeldByLocale();
		}
		
		protected override System.Collections.Generic.IList<string[]> WriteBody()
		{
			return new System.Collections.Generic.List<string[]>();
		}
		
		protected override void ReadBody(System.Collections.Generic.IList<string[]> records)
		{
		}
		
		/// <summary>
		/// The fields are cleared first, and base.Dispose(true) still runs through the finally.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			if(A_0)
			{
				try
				{
					this.ReleaseFields();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}
		
		
	}
}
