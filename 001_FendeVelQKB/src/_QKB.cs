namespace FendeVel.QKB
{
	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;
	using System.Security.Permissions;
	using System.Collections;
	using System.Collections.Generic;

	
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
				string foo = Config.Get(Config.Option.DefaultLocName);
				
				GC.KeepAlive(this);
				return foo;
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
			throw new NotImplementedException();
		}
		
		public virtual IList<ILibraryInfo> GetAvailableLibraryInfo(string locale, LibraryType type, [MarshalAs(UnmanagedType.U1)] bool inherit)
		{
			throw new NotImplementedException();
		}
		
		public virtual ILibraryInfo GetAvailableLibraryInfoFor(string filename, LibraryType type)
		{
			throw new NotImplementedException();
		}
		
		public virtual IQKB.CheckNameResult CheckLibraryName(string name, LibraryType type)
		{
			throw new NotImplementedException();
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
				return (ILocale)null;
			}
			
			// Created once per name and reused, so later calls return this same instance.
			result = new _Locale(this, isoName);
			this._locales.Add(isoName, result);
			
			GC.KeepAlive(this);
			return result;
		}
		
		public virtual IList<ILibraryInfo> GetAvailableLibraryInfo(LibraryType type)
		{	
			// A null name and false pass through to the wider overload, which is not shown here.
			return GetAvailableLibraryInfo((string)null, type, false);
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
			this._locales = null;
			this._vault = vault;
			this._cats = null;
			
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
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			if(A_0)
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
