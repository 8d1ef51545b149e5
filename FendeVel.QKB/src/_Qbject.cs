/*
 * Base for knowledge base objects. It holds the session, name, locale, kind, path and modified
 * flag, and leaves loading and saving to subclasses through the abstract members. Reload unloads
 * only when IsLoaded returns true and then always loads, and disposing with disposing true
 * likewise unloads only a loaded object.
 */
using System;
using System.Runtime.InteropServices;

namespace FendeVel.QKB
{
	internal abstract class _Qbject : IQbject
	{
		private ISession _session;
		private string _name;
		private string _description;
		private string _path;
		private ILocale _locale;
		private QbjectType _type;
		private QbjectSubtype _subtype;
		private bool _modified;

		public virtual string Name
		{
			get
			{
				return _name;
			}
			protected set
			{
				_name = value;
			}
		}

		public virtual string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}

		public virtual QbjectType Type => _type;

		public virtual QbjectSubtype Subtype => _subtype;

		public virtual ILocale Locale
		{
			get { return _locale; }
			internal set { _locale = value; }
		}

		public virtual String Path
		{
			get { return _path; }
			internal set { _path = value; }
		}

		public virtual ISession Session => _session;

		public virtual bool Modified
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return _modified; }
			[param: MarshalAs(UnmanagedType.U1)]
			internal set { _modified = value; }
		}

		public abstract void Save();
		internal abstract void Unload();
		[return: MarshalAs(UnmanagedType.U1)]
		internal abstract bool CanLoad();
		internal abstract void Create();
		internal abstract void Load();
		[return: MarshalAs(UnmanagedType.U1)]
		internal abstract bool IsLoaded();

		public virtual void Reload()
		{
			if (IsLoaded())
			{
				Unload();
			}
			Load();
		}

		protected _Qbject(ISession session, string name, ILocale locale, QbjectType type, QbjectSubtype subtype)
		{
			_session = session;
			_name = name;
			// Path starts null and is set only through its internal setter.
			_path = null;
			_locale = locale;
			_type = type;
			_subtype = subtype;
			// Objects start unmodified; only internal code can set Modified.
			_modified = false;
		}

		private void UnloadIfLoaded()
		{
			if (IsLoaded())
			{
				Unload();
			}
		}

		/// <summary>
		/// Casts the session to _Session, so an object built on another ISession implementation
		/// throws InvalidCastException here.
		/// </summary>
		internal unsafe df_session* H
		{
			get
			{
				var result = ((_Session)_session).H;
				GC.KeepAlive(this);
				return result;
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				// The finalizing path, where disposing is false, does not unload.
				UnloadIfLoaded();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}
