/*
 * Wraps a native lock handle as a re-entrant lock. Lock_ takes the native lock only when the
 * calling thread is not the recorded owner, then counts nesting; Unlock_ releases it once the
 * count returns to zero. Destroy, which the finalizer also runs, first takes the lock when the
 * calling thread is not the owner, then destroys the handle.
 */
using System;

namespace FendeVel.QKB
{
	unsafe class Lock
    {
        public Lock()
        {
            mLockVal = 0;
            mThreadId = ThreadUtil.NULL_THREAD;
            mLockPtr = dfLibrary.dfLockCreate(0, 0);
        }

        ~Lock()
        {
			Destroy();
        }

		/// <summary>
		/// Destroys the lock object
		/// </summary>
        public void Destroy()
        {
            // A lock already destroyed, explicitly or before the finalizer runs, has nothing left.
            if (mLockPtr == null)
                return;
            if (ThreadUtil.ThreadId() != mThreadId)
                dfLibrary.dfLockGet(mLockPtr, 1, 1);

            dfLibrary.dfLockDestroy(mLockPtr);
            mLockPtr = null;
        }

        public void Lock_()
        {
            UInt32 currThread = ThreadUtil.ThreadId();
            // A thread that already holds the lock skips the blocking acquire, so nested Lock_
            // calls on one thread do not deadlock.
            if (mThreadId != currThread)
                dfLibrary.dfLockGet(mLockPtr, 1, 1); // blocking call

            ++mLockVal;
            mThreadId = currThread;
        }

        public void Unlock_()
        {
            ThreadUtil.ThreadId();
            --mLockVal;
            if (mLockVal == 0)
            {
                mThreadId = ThreadUtil.NULL_THREAD;
                dfLibrary.dfLockRelease(mLockPtr);
            }
        }

        dfLock* mLockPtr;
        int mLockVal;
        UInt32 mThreadId;
    } // Lock
}
