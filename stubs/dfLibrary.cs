// Stand-in for the native library's thread and lock functions. A dfLock* handle points at native
// memory that holds a GCHandle to a semaphore, so dfLockGet really blocks until dfLockRelease.
using System;
using System.Runtime.InteropServices;
using System.Threading;

public static unsafe class dfLibrary
{
    /// <summary>
    /// The managed thread id; it is never 0xFFFFFFFF, the value that marks a lock no thread holds.
    /// </summary>
    public static uint dfThreadID()
    {
        return (uint)Thread.CurrentThread.ManagedThreadId;
    }

    public static dfLock* dfLockCreate(int flags, int options)
    {
        IntPtr memory = Marshal.AllocHGlobal(IntPtr.Size);
        *(IntPtr*)memory = GCHandle.ToIntPtr(GCHandle.Alloc(new SemaphoreSlim(1, 1)));
        return (dfLock*)memory;
    }

    /// <summary>
    /// Waits until the lock is free and takes it. A null handle is nothing to do.
    /// </summary>
    public static void dfLockGet(dfLock* handle, int wait, int blocking)
    {
        if (handle != null)
            Semaphore(handle).Wait();
    }

    public static void dfLockRelease(dfLock* handle)
    {
        if (handle != null)
            Semaphore(handle).Release();
    }

    public static void dfLockDestroy(dfLock* handle)
    {
        if (handle == null)
            return;
        GCHandle semaphore = GCHandle.FromIntPtr(*(IntPtr*)handle);
        ((SemaphoreSlim)semaphore.Target).Dispose();
        semaphore.Free();
        Marshal.FreeHGlobal((IntPtr)handle);
    }

    private static SemaphoreSlim Semaphore(dfLock* handle)
    {
        return (SemaphoreSlim)GCHandle.FromIntPtr(*(IntPtr*)handle).Target;
    }
}
