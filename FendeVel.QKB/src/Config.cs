/*
 * Keeps one process-wide table of string settings keyed by Option, guarded by a native lock. The
 * static field initializer builds the single instance, and its constructor allocates 12 bytes
 * through Module1 and constructs the lock in place. Get and Set enter that lock, touch the
 * dictionary, and exit it in a finally block, so an access that throws still unlocks. Dispose
 * destroys the lock and frees its 12 bytes through ReleaseLock.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace FendeVel.QKB
{
	public class Config : IDisposable
	{
		private static Config _instance = new Config();
		private unsafe Lock* _lock;

		public enum Option : int
		{
			CompatVer = 0,
			DefaultLocName = 1,
			LibraryPath = 2,
			QKBPath = 3
		};

		unsafe private Config()
		{
			_lock = null;
			// Allocates 12 bytes for the native lock; ConstructLock constructs it in place.
			Lock* memory = (Lock*)Module1.@new(12u);
			// Both branches set this flag, so the finally block frees the memory only when
			// ConstructLock throws.
			bool constructed = false;
			Lock* created;
			try
			{
				if (memory != null)
				{
					created = Module1.ConstructLock(memory);
					constructed = true;
				}
				else
				{
					// A null allocation leaves _lock null.
					created = null;
					constructed = true;
				}
			}
			finally
			{
				if (!constructed)
				{
					Module1.delete((void*)memory, 12u);
				}
			}

			_lock = created;
			GC.KeepAlive(this);
		}

		unsafe private void ReleaseLock()
		{
			Lock* toDelete;
			Lock* current = _lock;
			if (current != null)
			{
				toDelete = current;

				Module1.DestroyLock(toDelete);
				Module1.delete((void*)toDelete, 12u);
			}
			GC.KeepAlive(this);
		}

		unsafe private void Lock()
		{
			Module1.EnterLock(_lock);
			GC.KeepAlive(this);
		}

		unsafe private void Unlock()
		{
			Module1.ExitLock(_lock);
			GC.KeepAlive(this);
		}

		static private Config Instance => _instance;

		private System.Collections.Generic.IDictionary<Option, string> _values = new System.Collections.Generic.Dictionary<Option, string>();

		/// <summary>
		/// The value held for the option, or null when none was set.
		/// </summary>
		public static string Get(Option option)
		{
			Config config = Instance;
			config.Lock();
			try
			{
				string value;
				config._values.TryGetValue(option, out value);
				return value;
			}
			finally
			{
				config.Unlock();
			}
		}

		public static void Set(Option option, string value)
		{
			Config config = Instance;
			config.Lock();
			try
			{
				// The indexer replaces any earlier value, and storing null makes Get return null,
				// just as for an option that was never set.
				config._values[option] = value;
			}
			finally
			{
				config.Unlock();
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseLock();
				return;
			}
			ReleaseLock();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}
