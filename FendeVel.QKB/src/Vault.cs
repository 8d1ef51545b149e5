/*
 * Catalogues the library files of a knowledge base folder by kind and keeps that catalogue current
 * as files change. GetObjects lists a kind's subfolder and keeps each file that DeterminePathName
 * resolves to for its short name. It reads that file's header for name and locale, and caches the
 * list by vault type number, 8 to 13, under a mutex. A FileSystemWatcher passes events through
 * OnChanged to a BackgroundWorker running Monitor, which finds the kind whose folder holds the
 * file, rereads that kind and raises Changed. Events are dropped while ChangedEventsEnabled is
 * false or the worker is busy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace FendeVel.QKB
{
	//
	// Represents a file in the vault
	//

	internal class VaultFile
	{
		private string _name;
		private string _path;
		/// <summary>
		/// The vault type number, 8 to 13, taken from ConvertQKBTypeToVaultType.
		/// </summary>
		private int _type;
		/// <summary>
		/// The file name with .bfd, .bfv, .qkb and .qkv removed; Monitor matches a changed file to
		/// its catalogue entry by this value.
		/// </summary>
		private string _shortFile;
		/// <summary>
		/// The locale from the file header; FilterByLocale compares it with ordinal, case-sensitive
		/// string equality.
		/// </summary>
		private string _localeISO;

		public VaultFile(string name, string path, int type, string shortFile, string localeISO)
		{
			_name = name;
			_path = path;
			_type = type;
			_shortFile = shortFile;
			_localeISO = localeISO;
		}

		public override string ToString()
		{
			return _name;
		}

		public string Name => _name;
		public string Path => _path;
		public int Type => _type;
		public string ShortFile => _shortFile;
		public string LocaleISO => _localeISO;
	}

	internal partial class Vault :
		IDisposable
	{
		/// <summary>
		/// Subscribers are called on the BackgroundWorker's thread, with the file, the change type
		/// and the write time.
		/// </summary>
		public VaultFileEventHandler Changed;
		/// <summary>
		/// Guards _cache, because GetObjects runs both on callers' threads and on the worker thread
		/// inside Monitor.
		/// </summary>
		private Mutex _mutex;
		private unsafe DfvVault* _vault;
		private FileSystemWatcher _fsw;
		/// <summary>
		/// Maps each full path to the write time last reported for it, so repeated events for the
		/// same write raise Changed once.
		/// </summary>
		private IDictionary<string, DateTime> _lastNotified;
		private IDictionary<int, IList<VaultFile>> _cache;
		private BackgroundWorker _monitor;
		private bool _changedEventsEnabled;
		private string _path;

		public void OnChanged(object o, FileSystemEventArgs e)
		{
			if (_changedEventsEnabled)

			{
				// Only one Monitor run happens at a time, and events that arrive while it runs are
				// dropped rather than queued.
				if (_monitor.IsBusy)
				{
					GC.KeepAlive(this);
					return;
				}
				try
				{
					// Two watcher events can both pass the IsBusy check; the second RunWorkerAsync
					// then throws InvalidOperationException, and that event is dropped.
					_monitor.RunWorkerAsync(e);
				}
				catch (InvalidOperationException)
				{
					return;
				}
				GC.KeepAlive(this);
			}
		}

		public void OnRenamed(object o, RenamedEventArgs e)
		{
			// The old directory is rebuilt by cutting OldName out of OldFullPath, and the new args
			// join the two parts back into the old full path. Monitor therefore sees a path that
			// no longer exists, and it stamps the change with the current time.
			var file_src = e.OldFullPath.Replace(e.OldName, "");
			var args = new FileSystemEventArgs(e.ChangeType, file_src, e.OldName);
			OnChanged(o, args);
		}

		public void Refresh(string localeISO)
		{
			// The results are discarded, so localeISO does not change what gets cached; each call
			// rereads and recaches all six kinds.
			GetObjects(localeISO, QbjectType.Library, LibraryType.Chopper, true);
			GetObjects(localeISO, QbjectType.Library, LibraryType.Grammar, true);
			GetObjects(localeISO, QbjectType.Library, LibraryType.Phonetx, true);
			GetObjects(localeISO, QbjectType.Library, LibraryType.Regex, true);
			GetObjects(localeISO, QbjectType.Library, LibraryType.Scheme, true);
			GetObjects(localeISO, QbjectType.Library, LibraryType.Vocab, true);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Watches the folder and its kind folders; the changes reach the catalogue only once
		/// ChangedEventsEnabled is set.
		/// </summary>
		internal unsafe Vault(string address)
		{
			_path = address;
			_vault = null;
			// Events stay off until the owner turns them on; the watcher still fires, but
			// OnChanged ignores its events.
			_changedEventsEnabled = false;
			_mutex = new Mutex();
			_lastNotified = new Dictionary<string, DateTime>();
			_cache = new Dictionary<int, IList<VaultFile>>();
			_monitor = new BackgroundWorker();
			_monitor.DoWork += Monitor;
			// FileSystemWatcher throws ArgumentException when the folder does not exist, so a
			// vault cannot be built on a missing path.
			_fsw = new FileSystemWatcher(address);
			_fsw.IncludeSubdirectories = true;
			_fsw.Changed += OnChanged;
			_fsw.Created += OnChanged;
			_fsw.Deleted += OnChanged;
			_fsw.Renamed += OnRenamed;
			// Raising is switched on only after every handler is attached, so no early event is
			// missed.
			_fsw.EnableRaisingEvents = true;
		}

		/// <summary>
		/// The library files of one kind, read again when refresh is true or the kind was never
		/// read; a null locale gives the files of every locale.
		/// </summary>
		internal IList<VaultFile> GetObjects(string localeISO, QbjectType type, QbjectSubtype subtype, [MarshalAs(UnmanagedType.U1)] bool refresh)
		{
			// The kind is converted before the mutex is taken, so an unknown kind throws
			// QKBException without locking.
			int vaultType = ConvertQKBTypeToVaultType(type, subtype);
			IList<VaultFile> files;
			_mutex.WaitOne();
			try
			{
				if (refresh || !_cache.TryGetValue(vaultType, out files))
				{
					files = new List<VaultFile>();
					string folder = DeterminePathNameWithoutFileName(type, subtype);
					// A missing folder gives an empty list, and that empty list stays cached until
					// the next refresh.
					string[] paths = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
					// Directory.GetFiles returns files in no fixed order, so the ordinal sort
					// keeps the catalogue order stable.
					Array.Sort(paths, StringComparer.Ordinal);
					foreach (string path in paths)
					{
						string shortFile = RemoveEncryptedExtension(Path.GetFileName(path));
						// Only the file that DeterminePathName picks for a name is that library.
						if (DeterminePathName(shortFile, type, subtype) != path)
							continue;
						IDictionary<string, string> header = _Library.ReadFile(path, null);
						// An IOException raised while reading a header leaves the method through
						// the finally block, which releases the mutex; Monitor retries on exactly
						// that exception.
						files.Add(new VaultFile(_Library.HeaderValue(header, "name"), path, vaultType, shortFile, _Library.HeaderValue(header, "locale")));
					}
					// The whole list is replaced, so a list handed out earlier keeps its old
					// contents.
					_cache[vaultType] = files;
				}
			}
			finally
			{
				_mutex.ReleaseMutex();
			}
			// With a null locale the caller gets the cached list itself, so changing that list
			// changes the cache; a locale filter builds a new list.
			IList<VaultFile> result = (localeISO == null) ? files : FilterByLocale(files, localeISO);
			GC.KeepAlive(this);
			return result;
		}

		internal string DetermineLocalePathName(string isoName)
		{
			// For example, _path "/kb" and isoName "en-US" give "/kb/locale/en-US.qkb".
			return _path + Path.DirectorySeparatorChar + "locale" + Path.DirectorySeparatorChar + isoName + ".qkb";
		}

		internal string[] GetLocaleFiles()
		{
			// An empty name gives "/kb/locale/.qkb", whose directory part is the locale folder.
			string folder = Path.GetDirectoryName(DetermineLocalePathName(""));
			string[] paths = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.qkb") : new string[0];
			Array.Sort(paths, StringComparer.Ordinal);
			return paths;
		}

		/// <summary>
		/// Reads again the kind whose folder holds the changed file and reports the change, unless
		/// the file's last write was reported already.
		/// </summary>
		private void Monitor(object o, DoWorkEventArgs e)
		{
			FileSystemEventArgs change = (FileSystemEventArgs)e.Argument;
			// A write comes as a burst of events, those after the first dropped while this runs;
			// waiting for the burst to end lets the refresh read what the writer left.
			Thread.Sleep(100);
			// Both sides go through GetFullPath, so a relative vault path still compares equal to
			// the watcher's path.
			string folder = Path.GetFullPath(Path.GetDirectoryName(change.FullPath));
			// These are the six numbers ConvertVaultTypeToQKBSubtype accepts; a file outside every
			// kind folder, such as a locale file, matches none and raises nothing.
			for (int type = 8; type <= 13; type++)
			{
				QbjectSubtype subtype = ConvertVaultTypeToQKBSubtype(type);
				if (Path.GetFullPath(DeterminePathNameWithoutFileName(QbjectType.Library, subtype)) != folder)
					continue;
				// A deleted or renamed-away file has no write time, so the current time is used,
				// and that time always differs from the one stored.
				DateTime time = File.Exists(change.FullPath) ? File.GetLastWriteTime(change.FullPath) : DateTime.Now;
				lock (_lastNotified)
				{
					DateTime last;
					if (_lastNotified.TryGetValue(change.FullPath, out last) && last == time)
						return;
					// The time is recorded before the refresh, so an event arriving during the
					// reread for the same write is skipped.
					_lastNotified[change.FullPath] = time;
				}
				string shortFile = RemoveEncryptedExtension(Path.GetFileName(change.FullPath));
				// This fallback entry has a null name and a null locale, and it is reported when
				// the reread no longer lists the file, as after a deletion.
				VaultFile changed = new VaultFile(null, change.FullPath, type, shortFile, null);
				IList<VaultFile> files = null;
				// The program that writes the file may still hold it; reading waits for it, a while.
				for (int attempt = 0; files == null; attempt++)
				{
					try
					{
						files = GetObjects(null, QbjectType.Library, subtype, true);
					}
					catch (IOException) when (attempt < 50)
					{
						// Attempts 0 to 49 wait 20 ms each, about one second in all. The
						// IOException from the next attempt escapes the filter, and the
						// BackgroundWorker catches it as the DoWork error without raising Changed.
						Thread.Sleep(20);
					}
				}
				foreach (VaultFile file in files)
				{
					// Entries match by short name, and the last match wins.
					if (file.ShortFile == shortFile)
						changed = file;
				}
				// Copying the delegate first means that an unsubscribe between the null check and
				// the call cannot leave a null delegate to invoke.
				VaultFileEventHandler handler = Changed;
				if (handler != null)
					handler(changed, change.ChangeType, time);
			}
		}

		/// <summary>
		/// Stops watching and releases the cache and the lock that guards it.
		/// </summary>
		private void Cleanup()
		{
			// Raising is switched off before disposing, so no new event starts a Monitor run
			// during teardown.
			_fsw.EnableRaisingEvents = false;
			_fsw.Dispose();
			_monitor.Dispose();
			_mutex.Dispose();
			_cache = null;
			GC.KeepAlive(this);
		}

		public bool ChangedEventsEnabled
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return _changedEventsEnabled; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { _changedEventsEnabled = value; }
		}


		// ==================== Internal methods

		internal static int ConvertQKBTypeToVaultType(QbjectType type, QbjectSubtype subtype)
		{
			// The == comparison has no operator on QbjectSubtype, so it tests identity against the
			// shared LibraryType instances.
			if (type == QbjectType.Library)
			{
				if (subtype == LibraryType.Chopper)
				{
					return 8;
				}
				if (subtype == LibraryType.Grammar)
				{
					return 9;
				}
				if (subtype == LibraryType.Phonetx)
				{
					return 10;
				}
				if (subtype == LibraryType.Regex)
				{
					return 11;
				}
				if (subtype == LibraryType.Scheme)
				{
					return 12;
				}
				if (subtype == LibraryType.Vocab)
				{
					return 13;
				}
				throw new QKBException("Unknown QKB library type!");
			}
			throw new QKBException("Unknown QKB object type!");
		}

		internal static QbjectType ConvertVaultTypeToQKBType(int type)
		{
			// Subtracting 8 maps 8 to 13 onto cases 0 to 5; for example, 13 gives 5 and returns
			// Library, while 14 gives 6 and throws.
			switch (type - 8)
			{
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 0:
					return QbjectType.Library;
				default:
					throw new QKBException("Unsupported vault type!");
			}
		}

		internal static QbjectSubtype ConvertVaultTypeToQKBSubtype(int type)
		{
			switch (type - 8)
			{
				case 0:
					return LibraryType.Chopper;
				case 1:
					return LibraryType.Grammar;
				case 2:
					return LibraryType.Phonetx;
				case 3:
					return LibraryType.Regex;
				case 4:
					return LibraryType.Scheme;
				case 5:
					return LibraryType.Vocab;
				default:
					throw new QKBException("Unsupported vault type!");
			}
		}

		internal string DeterminePathName(string fileName, QbjectType type, QbjectSubtype subtype)
		{
			string path = "";
			if (type == QbjectType.Library)
			{
				path += DeterminePathNameWithoutFileName(QbjectType.Library, subtype) + Path.DirectorySeparatorChar + fileName;
				// Vocab files use .qkv, or .bfv when encrypted, and other kinds use .qkb or .bfd.
				// The plain extension wins when both files exist, and it is also returned when
				// neither exists. For example, scheme/x with only x.bfd present gives x.bfd.
				if (subtype == LibraryType.Vocab)
				{
					if (File.Exists(path + ".qkv"))
					{
						var result = path + ".qkv";
						GC.KeepAlive(this);
						return result;
					}
					else
					{
						if (File.Exists(path + ".bfv"))
						{
							var result = path + ".bfv";
							GC.KeepAlive(this);
							return result;
						}
						else
						{
							var result = path + ".qkv";
							GC.KeepAlive(this);
							return result;
						}
					}
				}
				else
				{
					if (File.Exists(path + ".qkb"))
					{
						var result = path + ".qkb";
						GC.KeepAlive(this);
						return result;
					}
					else
					{
						if (File.Exists(path + ".bfd"))
						{
							var result = path + ".bfd";
							GC.KeepAlive(this);
							return result;
						}
						else
						{
							var result = path + ".qkb";
							GC.KeepAlive(this);
							return result;
						}
					}
				}
			}
			throw new QKBException("Unknown QKB object type!");
		}

		internal string DeterminePathNameWithoutFileName(QbjectType type, QbjectSubtype subtype)
		{
			string subpath;
			string path = _path;
			if (type == QbjectType.Library)
			{
				if (subtype == LibraryType.Chopper)
					subpath = "chopinfo";
				else if (subtype == LibraryType.Grammar)
					subpath = "grammar";
				else if (subtype == LibraryType.Phonetx)
					subpath = "phonetx";
				else if (subtype == LibraryType.Regex)
					subpath = "regexlib";
				else if (subtype == LibraryType.Scheme)
					subpath = "scheme";
				else if (subtype == LibraryType.Vocab)
					subpath = "vocab";
				else
					throw new QKBException("Unknown QKB library type!");
				// For example, _path "/kb" with Regex gives "/kb/regexlib".
				path += Path.DirectorySeparatorChar + subpath;
				GC.KeepAlive(this);
				return path;
			}
			throw new QKBException("Unknown QKB object type!");
		}

		private string RemoveEncryptedExtension(string fileName)
		{
			// Replace removes an extension anywhere in the name, not just at the end; for example,
			// "a.qkb.bak" becomes "a.bak".
			string name = fileName.Replace(".bfd", "");
			name = name.Replace(".bfv", "");
			name = name.Replace(".qkb", "");
			name = name.Replace(".qkv", "");
			GC.KeepAlive(this);
			return name;
		}

		private IList<VaultFile> FilterByLocale(IList<VaultFile> files, string localeISO)
		{
			IList<VaultFile> matched = new List<VaultFile>();
			if (files != null)
			{
				foreach (VaultFile file in files)
				{
					if (file.LocaleISO == localeISO)
						matched.Add(file);
				}
			}
			GC.KeepAlive(this);
			return matched;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Cleanup();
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
