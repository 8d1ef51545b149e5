/*
 * Holds one session's state over a connection's vault: the edit flag, the active locale, an object
 * factory created up front, and a knowledge base view created on the first read of QKB. Cleanup
 * disposes the factory and the view, then clears them along with the active locale, leaving the
 * vault to the connection that owns it.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace FendeVel.QKB
{
	internal partial class _Session :
		ISession
	{
		private IConnection _connection;
		private string _address;
		private ILocale _active;
		private IQKB _qkb;
		private bool _edit;
		private unsafe df_session* _h;
		private unsafe BlueFusionSingleton* _singleton;
		private QbjectFactory _factory;
		private Vault _vault;

		public virtual bool IsEdit => _edit;

		public virtual IQKB QKB
		{
			get
			{
				// Created on first read and kept afterwards; once Cleanup clears it, a later read
				// builds a fresh view.
				if (_qkb == null)
					_qkb = new _QKB(this, _vault);
				return _qkb;
			}
		}

		public virtual ILocale ActiveLocale
		{
			get { return _active; }
			set { _active = value; }
		}

		public virtual IConnection Connection => _connection;
		public QbjectFactory Factory => _factory;
		public unsafe df_session* H => _h;

		internal unsafe _Session(IConnection connection, string address, Vault vault, [MarshalAs(UnmanagedType.U1)] bool edit)
		{
			_connection = connection;
			_address = address;
			_vault = vault;
			_edit = edit;
			_active = null;
			_qkb = null;
			_h = null;
			_singleton = null;
			// The factory receives this session and is created before any object is requested.
			_factory = new QbjectFactory(this);
		}

		private void Release()
		{
			Cleanup();
		}

		/// <summary>
		/// Releases the object cache and the knowledge base view; the vault belongs to the
		/// connection and stays.
		/// </summary>
		private void Cleanup()
		{
			// The null checks let a second Cleanup call do nothing instead of disposing again.
			if (_factory != null)
				_factory.Dispose();
			// The factory is disposed before the view it may have served objects for.
			if (_qkb != null)
				_qkb.Dispose();
			_factory = null;
			_qkb = null;
			_active = null;
			GC.KeepAlive(this);
		}

		internal unsafe BlueFusionSingleton* EngineSingleton => _singleton;

		/// <summary>
		/// Both the disposing and finalizing paths end up in Cleanup(); only the route differs.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Release();
				return;
			}
			Cleanup();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}
