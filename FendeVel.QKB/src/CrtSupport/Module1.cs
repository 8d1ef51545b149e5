/*
 * Provides load-failure exception types, a shared list of shutdown handlers, the ICategory
 * interface, and Module1, through which native callers get unmanaged memory and a managed Lock
 * held by pointer. ModuleLoadExceptionHandlerException carries a second exception raised while the
 * first was being handled. ModuleUninitializer is one stack of EventHandlers, guarded by a single
 * static lock, that runs its handlers when the AppDomain unloads or the process exits. Module1
 * keeps a GCHandle to each Lock in the first pointer-sized bytes of a native block, so
 * ConstructLock must run on a block before EnterLock, ExitLock or DestroyLock use it.
 */
using System.Runtime.InteropServices;
using Lock = FendeVel.QKB.Lock;
namespace CrtSupport {
  using System;
  using System.Collections;
  using System.Runtime.ConstrainedExecution;
  using System.Runtime.Serialization;
  using System.Runtime.Versioning;
  using System.Runtime.CompilerServices;
  using System.Security;
  using System.Threading;
  [Serializable]
  class ModuleLoadException : Exception {
    protected ModuleLoadException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";
    public ModuleLoadException(string message, Exception innerException) : base(message, innerException) {}
    public ModuleLoadException(string message) : base(message) {}
  }
  [Serializable]
  class ModuleLoadExceptionHandlerException : ModuleLoadException {
    /// <summary>
    /// Reads back the nested exception under the same NestedException key that GetObjectData
    /// writes; renaming either key breaks the round trip through serialization.
    /// </summary>
    protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context) {Type type = typeof(Exception); string key = "NestedException"; NestedException = (Exception) info.GetValue (key, type); GC.KeepAlive(this);}
    private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";
    private Exception nestedException;
    public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException) {NestedException = nestedException;}
    public Exception NestedException {get {return nestedException;} set {nestedException = value;}}
    /// <summary>
    /// Formats type, message, primary (inner) exception and nested exception into the four slots of
    /// formatString; a missing part becomes an empty string rather than null.
    /// </summary>
    public override string ToString() {object[] args; string s2; string s3; if (this.InnerException != null) s2 = this.InnerException.ToString(); else s2 = String.Empty; if (this.NestedException != null) s3 = this.NestedException.ToString(); else s3 = String.Empty; args = new object[4]{this.GetType(), Message == null ? "" : Message, s2 == null ? "" : s2, s3 == null ? "" : s3}; string result = String.Format (formatString, args); GC.KeepAlive(this); return result; }
    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) { base.GetObjectData (info, context); Type type = typeof(Exception); Exception nested = NestedException; info.AddValue ("NestedException", nested, type); GC.KeepAlive(this);}
  }
  class ModuleUninitializer : Stack {
    static object @lock = new object();
    /// <summary>
    /// Created once during static initialization; the private constructor hooks
    /// SingletonDomainUnload to both DomainUnload and ProcessExit.
    /// </summary>
    internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();
    [SecuritySafeCritical]
    internal void AddHandler(EventHandler handler) {
      bool lockTaken = false;
      RuntimeHelpers.PrepareConstrainedRegions();
      try {
        RuntimeHelpers.PrepareConstrainedRegions();
        // lockTaken becomes true only once the monitor is held, so the finally block never exits a
        // lock it does not own.
        Monitor.Enter (@lock, ref lockTaken);
        RuntimeHelpers.PrepareDelegate (handler);
        Push (handler);
      }
      finally {
        if (lockTaken)
          Monitor.Exit (@lock);
      }
    }
    [SecurityCritical] 
    static ModuleUninitializer() {}
    [SecuritySafeCritical]
    private ModuleUninitializer() { EventHandler handler = new EventHandler (SingletonDomainUnload); AppDomain domain = AppDomain.CurrentDomain; domain.DomainUnload += handler; domain.ProcessExit += handler; }
    [PrePrepareMethod]
    [SecurityCritical]
    private void SingletonDomainUnload(object source, EventArgs arguments) {
      bool lockTaken = false;
      RuntimeHelpers.PrepareConstrainedRegions();
      try {
        RuntimeHelpers.PrepareConstrainedRegions();
        Monitor.Enter (@lock, ref lockTaken);
        // Runs handlers from the top of the stack, so the last one added runs first; the lock
        // stays held throughout, so a concurrent AddHandler waits until the loop ends, and
        // handlers stay in the stack afterwards.
        System.Collections.IEnumerator enumerator = this.GetEnumerator();
        try {
          while (enumerator.MoveNext())  ((EventHandler) enumerator.Current) (source, arguments);
        }
        finally {
          IDisposable disposable = enumerator as IDisposable; if (disposable != null) disposable.Dispose();
        }
      }
      finally {
        if (lockTaken)
          Monitor.Exit (@lock);
      }
    }
  }
}
namespace FendeVel.QKB
{
using System;
public interface ICategory : IDisposable
{
  string Abbreviation { get; }
  string Name { get; }
} // interface ICategory
}
/// <summary>
/// The module's native glue: raw memory, and the thunks that build, destroy, lock and unlock a
/// Lock kept in that memory through a GCHandle.
/// </summary>
internal static unsafe class Module1
{
  internal static void* @new(uint size) { return (void*)Marshal.AllocHGlobal((int)size); }
  internal static void delete(void* memory, uint size) { Marshal.FreeHGlobal((System.IntPtr)memory); }
  /// <summary>
  /// Frees memory that the module allocated, such as a marshalled string.
  /// </summary>
  internal static void Free(void* memory) { Marshal.FreeHGlobal((System.IntPtr)memory); }
  /// <summary>
  /// Stores a handle to a new Lock in the block's first pointer-sized bytes; the handle keeps the
  /// Lock alive while only native memory refers to it, and the same pointer is returned.
  /// </summary>
  internal static Lock* ConstructLock(Lock* memory)
  {
    *(System.IntPtr*)memory = GCHandle.ToIntPtr(GCHandle.Alloc(new Lock()));
    return memory;
  }
  /// <summary>
  /// Destroys the lock and frees its handle; the memory itself is freed by delete.
  /// </summary>
  internal static void DestroyLock(Lock* memory)
  {
    GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)memory);
    ((Lock)handle.Target).Destroy();
    // After Free the stored IntPtr no longer names a live handle, so EnterLock and ExitLock must
    // not use the block again.
    handle.Free();
  }
  internal static void EnterLock(Lock* memory) { Target(memory).Lock_(); }
  internal static void ExitLock(Lock* memory) { Target(memory).Unlock_(); }
  private static Lock Target(Lock* memory) { return (Lock)GCHandle.FromIntPtr(*(System.IntPtr*)memory).Target; }
}
