/*
 * Ties a host address to one Vault and hands out sessions over it. The constructor opens the vault
 * on the address, which starts watching that folder, and turns its change events on. CreateSession
 * allows any number of read sessions or a single edit session, checked against every session
 * created so far.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FendeVel.QKB
{
	internal class _Connection :
		IConnection
	{
		private IHost _host;
		private string _address;
		private IList<ISession> _sessions;
		private Vault _vault;

		public virtual ISession CreateSession([MarshalAs(UnmanagedType.U1)] bool edit)
		{
			if (edit && _sessions.Count > 0)
			{
				throw new QKBException("Other sessions active.");
			}
			// Checking the first session is enough, because an edit session can only be created
			// while the list is empty.
			if (_sessions.Count > 0 && _sessions[0].IsEdit)
			{
				throw new QKBException("Edit session already active.");
			}
			ISession result = new _Session(this, _address, _vault, edit);
			_sessions.Add(result);
			GC.KeepAlive(this);
			return result;
		}

		public virtual IHost Host => _host;

		internal _Connection(IHost host, string address)
		{
			_host = host;
			_address = address;
			_sessions = new List<ISession>();
			_vault = new Vault(address);
			_vault.ChangedEventsEnabled = true;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				// The sessions are only dropped; the vault, which the connection owns, stops
				// watching its folder.
				_vault.Dispose();
				_sessions = null;
				_vault = null;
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
