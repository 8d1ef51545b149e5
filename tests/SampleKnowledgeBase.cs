using System;
using System.Collections.Generic;
using System.IO;
using FendeVel.QKB;

namespace FendeVel.QKB.Tests
{
	/// <summary>
	/// A copy of the sample knowledge base in a temporary folder, with a host to connect to it.
	/// </summary>
	internal sealed class SampleKnowledgeBase : IDisposable
	{
		public string Folder { get; }
		public IHost Host { get; } = new Host("localhost");

		public SampleKnowledgeBase()
		{
			string source = AppDomain.CurrentDomain.BaseDirectory;
			while (!Directory.Exists(Path.Combine(source, "FendeVel.QKB", "qkb")))
				source = Path.GetDirectoryName(source.TrimEnd(Path.DirectorySeparatorChar));
			source = Path.Combine(source, "FendeVel.QKB", "qkb");
			Folder = Path.Combine(Path.GetTempPath(), "qkb-" + Guid.NewGuid().ToString("N"));
			foreach (string dir in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
				Directory.CreateDirectory(dir.Replace(source, Folder));
			foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
				File.Copy(file, file.Replace(source, Folder));
		}

		private readonly List<IConnection> _connections = new List<IConnection>();

		/// <summary>
		/// A connection to the copy, disposed with it, so its folder watcher stops.
		/// </summary>
		public IConnection Connect()
		{
			IConnection connection = Host.Connect(Folder);
			_connections.Add(connection);
			return connection;
		}

		public ISession Open(bool edit = false)
		{
			return Connect().CreateSession(edit);
		}

		/// <summary>
		/// Writes a library file of the kind folder given, as another program would.
		/// </summary>
		public string WriteLibrary(string kindFolder, string name, string locale, string friendlyName)
		{
			string path = Path.Combine(Folder, kindFolder, name);
			File.WriteAllText(path, "locale=" + locale + "\nname=" + friendlyName + "\nowner=tests\ndescription=written by a test\n\n");
			return path;
		}

		public void Dispose()
		{
			_connections.ForEach(connection => connection.Dispose());
			Directory.Delete(Folder, true);
		}
	}
}
