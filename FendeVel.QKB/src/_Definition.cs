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
		
		/// <summary>
		/// The datatype that the locale's file names for this definition, as the locale sees it
		/// with inheritance; null when there is none.
		/// </summary>
		public virtual IDatatype Datatype
		{
			get
			{
				uint index = this.GetDatatypeIndex();
				if(index == uint.MaxValue)
				{
					return null;
				}
				return this.Locale.GetDatatypes(true)[(int)index];
			}
		}
		
		/// <summary>
		/// Whether the locale's file holds a definition of this kind and name; every kind's
		/// CanLoad asks it, so the factory keeps only what the locale holds.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal bool HeldByLocale()
		{
			return this.FindRecord() != null;
		}
		
		/// <summary>
		/// The one lookup behind every kind's GetDatatypeIndex: the position of the definition's
		/// datatype in the locale's inherited datatypes, or uint.MaxValue when it has none.
		/// </summary>
		protected uint LookupDatatypeIndex()
		{
			string[] record = this.FindRecord();
			if(record != null && record.Length > 3)
			{
				System.Collections.Generic.IList<IDatatype> datatypes = this.Locale.GetDatatypes(true);
				for(int i = 0; i < datatypes.Count; i++)
				{
					if(datatypes[i].Name == record[3])
					{
						return (uint)i;
					}
				}
			}
			return uint.MaxValue;
		}
		
		/// <summary>
		/// The locale file's record of this definition: kind, name and datatype name; null when
		/// the file has none.
		/// </summary>
		private string[] FindRecord()
		{
			foreach(string[] record in ((_Locale)this.Locale).GetRecords("definition", (DefinitionType)this.Subtype))
			{
				if(record[2] == this.Name)
				{
					return record;
				}
			}
			return null;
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
		
		private unsafe void Cleanup()
		{
			this._index = uint.MaxValue;
			this._lock = null;
		}
		
		
		/// <summary>
		/// Cleanup runs in both paths, and the base Dispose still runs if Cleanup throws. The return inside
		/// try does not skip the finally.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
			{
				try
				{
					this.Cleanup();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			
			try
			{
				this.Cleanup();
			}
			finally
			{
				base.Dispose(false);
			}
		}
		
		
	}
}
