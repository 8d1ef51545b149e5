/*
 * Names a host and opens a new _Connection for each Connect call, passing itself as that
 * connection's host. Connect does not add to _connections, and disposing only drops the list, so
 * each connection must be disposed by whoever opened it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FendeVel.QKB
{
	public class Host :
		IHost
	{
		private string _hostname;
		private IList<IConnection> _connections;

		public Host(string hostname)
		{
			_hostname = hostname;
			_connections = new List<IConnection>();
		}

		private void ReleaseConnections()
		{
			_connections = null;
		}

		public virtual IConnection Connect(string address)
		{
			return new _Connection(this, address);
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseConnections();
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
