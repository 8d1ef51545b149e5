using System;

namespace FendeVel.QKB
{
	/// <summary>
	/// Base class for all objects in the QKB API
	/// </summary>
	unsafe class API
	{
		/// <summary>
		/// Each instance gets its own native lock, separate from the process-wide mLib lock.
		/// </summary>
		public API()
		{
			_lock = new Lock();
		}

		/// <summary>
		/// The single shared lock for this process (domain).
		/// </summary>
		public static Lock mLib = new Lock();

		/// <summary>
		/// Lock this instance for our use
		/// </summary>
		public void Lock_()
		{
			_lock.Lock_();
		}

		/// <summary>
		/// Unlock this instance
		/// </summary>
		public void Unlock_()
		{
			_lock.Unlock_();
		}

		/// <summary>
		/// The base lock used to lock this instance
		/// </summary>
		private Lock _lock;
	} // API

	/// <summary>
	/// Thread ids come from the native library so they match the owner id the native locks track.
	/// </summary>
	internal static unsafe class ThreadUtil
	{
		public static UInt32 ThreadId()
		{
			return dfLibrary.dfThreadID();
		}

		/// <summary>
		/// Marks a lock that no thread holds; a real thread id must never equal this value.
		/// </summary>
		public const UInt32 NULL_THREAD = 0xFFFFFFFF;
	} // ThreadUtil
}
