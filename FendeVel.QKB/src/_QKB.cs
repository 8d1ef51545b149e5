namespace FendeVel.QKB
{
	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;
	using System.Security.Permissions;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

	
	using FendeVel.QKB.Chopper;
	
	internal partial class _QKB : IQKB
	{
		private ISession _session;
		private IDictionary<string, ILocale> _locales;
		Vault _vault;
		CategoryMgr _cats;
		
		public virtual string DefaultLocaleName
		{
			get
			{
				string name = Config.Get(Config.Option.DefaultLocName);
				
				GC.KeepAlive(this);
				return name;
			}
			set
			{
				Config.Set(Config.Option.DefaultLocName, value);
			}
		}
		
		/// <summary>
		/// Upper case by the invariant culture, so the result does not depend on the machine's
		/// culture.
		/// </summary>
		public virtual string GenericUppercase(string input)
		{
			return input.ToUpperInvariant();
		}
		
		public virtual IList<ILocaleInfo> GetAvailableLocaleInfo()
		{
			IList<ILocaleInfo> infos = new List<ILocaleInfo>();
			foreach(string path in this._vault.GetLocaleFiles())
			{
				IDictionary<string, string> header = _Library.ReadFile(path, null);
				infos.Add(new _LocaleInfo(System.IO.Path.GetFileNameWithoutExtension(path), _Library.HeaderValue(header, "description"), path));
			}
			GC.KeepAlive(this);
			return infos;
		}
		
		/// <summary>
		/// A null locale lists the libraries of every locale; inherit adds those of the locale's
		/// parent chain.
		/// </summary>
		public virtual IList<ILibraryInfo> GetAvailableLibraryInfo(string locale, LibraryType type, [MarshalAs(UnmanagedType.U1)] bool inherit)
		{
			IList<ILibraryInfo> infos = new List<ILibraryInfo>();
			ILocale current = (locale != null && inherit) ? this.GetLocale(locale, true) : null;
			string iso = locale;
			while(true)
			{
				foreach(VaultFile file in this._vault.GetObjects(iso, QbjectType.Library, type, false))
				{
					infos.Add(this.MakeLibraryInfo(file, type));
				}
				current = (current == null) ? null : current.Parent;
				if(current == null)
				{
					break;
				}
				iso = current.ISOName;
			}
			GC.KeepAlive(this);
			return infos;
		}
		
		/// <summary>
		/// Finds a library by its name, the file name without extension; null when none.
		/// </summary>
		public virtual ILibraryInfo GetAvailableLibraryInfoFor(string filename, LibraryType type)
		{
			foreach(VaultFile file in this._vault.GetObjects(null, QbjectType.Library, type, false))
			{
				if(file.ShortFile == filename)
				{
					return this.MakeLibraryInfo(file, type);
				}
			}
			return null;
		}
		
		private static readonly char[] _illegalNameChars = "\"<>|:*?\\/".Concat(Enumerable.Range(0, 32).Select(c => (char)c)).ToArray();
		
		/// <summary>
		/// Illegal characters are those no file system allows in a file name; the longest name
		/// leaves room for the extension in a 255 character file name.
		/// </summary>
		public virtual IQKB.CheckNameResult CheckLibraryName(string name, LibraryType type)
		{
			if(string.IsNullOrEmpty(name))
			{
				return IQKB.CheckNameResult.Empty;
			}
			if(name.Length + ".qkb".Length > 255)
			{
				return IQKB.CheckNameResult.Too_Long;
			}
			if(name.IndexOfAny(_illegalNameChars) >= 0)
			{
				return IQKB.CheckNameResult.Illegal_Character;
			}
			try
			{
				if(this.GetAvailableLibraryInfoFor(name, type) != null)
				{
					return IQKB.CheckNameResult.Duplicate;
				}
			}
			catch(QKBException)
			{
				return IQKB.CheckNameResult.Error;
			}
			catch(System.IO.IOException)
			{
				return IQKB.CheckNameResult.Error;
			}
			return IQKB.CheckNameResult.OK;
		}
		
		/// <summary>
		/// Owner and description come from the file's header.
		/// </summary>
		private ILibraryInfo MakeLibraryInfo(VaultFile file, LibraryType type)
		{
			IDictionary<string, string> header = _Library.ReadFile(file.Path, null);
			return new _LibraryInfo(file.Name, file.LocaleISO, file.Path, _Library.HeaderValue(header, "owner"), _Library.HeaderValue(header, "description"), type);
		}
		
		/// <summary>
		/// Locales are cached by ISO name. With load false, a missing locale returns null and
		/// nothing is added. A null isoName throws from the dictionary.
		/// </summary>
		public virtual ILocale GetLocale(string isoName, [MarshalAs(UnmanagedType.U1)] bool load)
		{
			ILocale result = null;
			
			if(this._locales.TryGetValue(isoName, out result))
			{
				GC.KeepAlive(this);
				return result;
			}
			
			if(!load)
			{
				return null;
			}
			
			// Created once per name and reused, so later calls return this same instance.
			result = new _Locale(this, isoName);
			this._locales.Add(isoName, result);
			
			GC.KeepAlive(this);
			return result;
		}
		
		public virtual IList<ILibraryInfo> GetAvailableLibraryInfo(LibraryType type)
		{	
			// A null locale and false pass through to the wider overload.
			return GetAvailableLibraryInfo(null, type, false);
		}
		
		public virtual ISession Session
		{
			get { return this._session; } 
		}
		
		public Vault VaultProp
		{
			get { return this._vault; } 
		}
		
		internal _QKB(ISession session, Vault vault)
		{
			this._session = session;
			this._vault = vault;
			
			this._locales = new Dictionary<string, ILocale>();
			this._cats = new CategoryMgr(session);
		}
		
		private void ReleaseCollections()
		{
			this._locales = null;
			this._cats = null;
		}

		internal CategoryMgr Categories
		{
			get { return this._cats; }
		}
		
		/// <summary>
		/// Drops the locale cache and the category manager. Locale objects themselves are not
		/// disposed here.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
			{
				this.ReleaseCollections();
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
