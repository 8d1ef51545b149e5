using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace FendeVel.QKB
{
	internal partial class _Datatype :
		_Qbject,
		IDatatype
	{
		/// <summary>
		/// Datatypes count as always loaded, so Reload never unloads them and the load hooks do
		/// nothing.
		/// </summary>
		private uint _index;
		private unsafe df_lock* _lock;

		public override void Save()
		{
		}

		internal uint Index
		{
			get { return _index; }
			set { _index = value; }
		}

		internal unsafe df_lock* Lock => _lock;

		/// <summary>
		/// The example that the locale's file gives for this datatype; null when it gives none.
		/// </summary>
		public virtual string Example
		{
			get
			{
				foreach (string[] record in ((_Locale)Locale).GetRecords("datatype", null))
				{
					if (record[1] == Name && record.Length > 2)
						return record[2];
				}
				return null;
			}
		}

		internal unsafe _Datatype(ISession session, string name, ILocale locale) : base(session, name, locale, QbjectType.Datatype, null)
		{
			_index = uint.MaxValue;
			_lock = null;
		}

		private unsafe void Cleanup()
		{
			_lock = null;
		}

		internal override void Unload()
		{
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool CanLoad()
		{
			// Only a datatype that the locale's file holds is kept by the factory.
			return ((_Locale)Locale).GetRecords("datatype", null).Any(record => record[1] == Name);
		}

		internal override void Create()
		{
		}

		internal override void Load()
		{
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool IsLoaded()
		{
			return true;
		}

		/// <summary>
		/// Cleanup() runs on both paths, and finally makes sure the base dispose still happens if it
		/// throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					Cleanup();
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			try
			{
				Cleanup();
			}
			finally
			{
				base.Dispose(false);
			}

		}
	}
}
