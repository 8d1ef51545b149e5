namespace FendeVel.QKB
{
	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;
	using System.Runtime.ExceptionServices;
	using System.Security.Permissions;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;

	internal abstract partial class _Library : _Qbject, ILibrary
	{
		
		
		/// <summary>
		/// Values set and not yet read back from the catalogue; each kind's getters read them
		/// while the library is new or unloaded, and the next save writes them.
		/// </summary>
		protected string _owner, _description, _frName;
		
		public virtual string FriendlyName
		{
			get { return this._frName; }
			set
			{
				this._frName = value;
				this.Modified = true;
			}
		}

		public override string Description
		{
			get { return this._description; }
			set
			{
				this._description = value;
				this.Modified = true;
			}
		}

		public virtual string Owner
		{
			get { return this._owner; }
			set
			{
				this._owner = value;
				this.Modified = true;
			}
		}
		
		/// <summary>
		/// Turns the body records of the library's file into the kind's objects, replacing what it
		/// held.
		/// </summary>
		protected abstract void ReadBody(IList<string[]> records);
		
		/// <summary>
		/// The kind's objects as body records of the library's file.
		/// </summary>
		protected abstract IList<string[]> WriteBody();
		
		/// <summary>
		/// Writes the library as name into the folder path, with this library's locale and owner.
		/// Saving under the library's own name makes that file its own; another name writes a
		/// copy. A file of another library is never overwritten.
		/// </summary>
		public virtual void SaveAs(string path, string name, string frName, string desc)
		{
			Vault vault = ((_QKB)this.Session.QKB).VaultProp;
			string file = System.IO.Path.Combine(path, System.IO.Path.GetFileName(vault.DeterminePathName(name, QbjectType.Library, this.Subtype)));
			if(File.Exists(file) && file != this.Path)
			{
				throw new QKBException("Library " + name + " already exists.");
			}
			IDictionary<string, string> header = new Dictionary<string, string>();
			header["locale"] = this.Locale.ISOName;
			header["name"] = frName;
			header["owner"] = this._owner ?? this.Owner;
			header["description"] = desc;
			WriteFile(file, header, this.WriteBody());
			vault.GetObjects(null, QbjectType.Library, this.Subtype, true);
			if(name == this.Name)
			{
				this.Path = file;
				this._frName = frName;
				this._description = desc;
				this.Modified = false;
			}
			GC.KeepAlive(this);
		}
		
		public override void Save()
		{
			this.SaveAs(System.IO.Path.GetDirectoryName(this.Path), this.Name, this._frName ?? this.FriendlyName, this._description ?? this.Description);
		}
		
		/// <summary>
		/// Reads the library's file; Index is its position in the catalogue of its kind.
		/// </summary>
		internal override void Load()
		{
			Vault vault = ((_QKB)this.Session.QKB).VaultProp;
			this.Path = vault.DeterminePathName(this.Name, QbjectType.Library, this.Subtype);
			IList<string[]> records = new List<string[]>();
			ReadFile(this.Path, records);
			this.ReadBody(records);
			this.Modified = false;
			IList<VaultFile> files = vault.GetObjects(null, QbjectType.Library, this.Subtype, false);
			uint index = 0;
			while(index < files.Count && files[(int)index].ShortFile != this.Name)
			{
				index++;
			}
			this.Index = index;
			this.New = false;
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// A new library is empty and loaded; it is not in the catalogue yet, so its Index is the
		/// position after the last.
		/// </summary>
		internal override void Create()
		{
			this.Index = (uint)((_QKB)this.Session.QKB).VaultProp.GetObjects(null, QbjectType.Library, this.Subtype, false).Count;
			this.New = true;
		}
		
		/// <summary>
		/// Drops the values set since the last save; Load reads the rest again.
		/// </summary>
		internal override void Unload()
		{
			this.Index = uint.MaxValue;
			this._owner = null;
			this._description = null;
			this._frName = null;
			this.Modified = false;
		}
		
		/// <summary>
		/// Takes one lock reference; Unlock gives it back.
		/// </summary>
		public virtual void Lock()
		{
			this._lockRefs = this._lockRefs + 1;
		}
		
		/// <summary>
		/// Whether the catalogue holds this library in its own locale; each kind's CanLoad asks
		/// it, so the factory keeps only what the locale holds.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal bool HeldByLocale()
		{
			foreach(VaultFile file in ((_QKB)this.Session.QKB).VaultProp.GetObjects(this.Locale.ISOName, QbjectType.Library, this.Subtype, false))
			{
				if(file.ShortFile == this.Name)
				{
					return true;
				}
			}
			return false;
		}
		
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
			if(this._lockRefs == 0)
			{
				throw new QKBException("No lock references held.");
			}
			
			this._lockRefs = this._lockRefs - 1;
			if(this._lockRefs == 0)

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

		/// <summary>
		/// Reads a knowledge base file: header lines "key=value" up to the first blank line, then
		/// body lines whose fields are separated by tabs, added to body when it is not null; with
		/// a null body the reading stops at the header's end. A key with an empty value is left out
		/// of the header.
		/// </summary>
		internal static IDictionary<string, string> ReadFile(string path, IList<string[]> body)
		{
			IDictionary<string, string> header = new Dictionary<string, string>();
			bool inHeader = true;
			foreach (string line in File.ReadLines(path, Encoding.UTF8))
			{
				int equals = line.IndexOf('=');
				if (inHeader && line.Length == 0 && body == null)
					break;
				if (inHeader && line.Length == 0)
					inHeader = false;
				else if (inHeader && equals > 0 && equals < line.Length - 1)
					header[line.Substring(0, equals)] = line.Substring(equals + 1);
				else if (!inHeader && line.Length > 0 && body != null)
					body.Add(line.Split('\t'));
			}
			return header;
		}
		
		/// <summary>
		/// The header value of the key, or null when the header has none.
		/// </summary>
		internal static string HeaderValue(IDictionary<string, string> header, string key)
		{
			string value;
			header.TryGetValue(key, out value);
			return value;
		}
		
		/// <summary>
		/// Writes the header, leaving out null values, a blank line, then each body record with its
		/// fields joined by tabs.
		/// </summary>
		internal static void WriteFile(string path, IDictionary<string, string> header, IEnumerable<string[]> body)
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, string> entry in header)
			{
				if (entry.Value != null)
					text.Append(entry.Key).Append('=').Append(entry.Value).Append('\n');
			}
			text.Append('\n');
			foreach (string[] fields in body)
				text.Append(string.Join("\t", fields)).Append('\n');
			File.WriteAllText(path, text.ToString(), new UTF8Encoding(false));
		}

		protected unsafe df_lock* FileLock
		{
			get { return this._lock; }
		}
		
		/// <summary>
		/// Drops every lock reference; the library holds nothing else of its own.
		/// </summary>
		private unsafe void Cleanup()
		{
			this._lockRefs = 0;
			this._lock = null;
		}
		
		
		/// <summary>
		/// Cleanup runs in both paths, and the base Dispose still runs if Cleanup throws.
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
