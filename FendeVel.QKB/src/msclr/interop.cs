/*
 * Supports marshalling strings to native code: each node class owns one native string buffer that
 * its Dispose frees, and marshal_context holds a list of objects it disposes together.
 * unicode_context_node copies a string into HGlobal memory as UTF-16 and hands the pointer back
 * through its first argument.
 */
namespace msclr
{
namespace interop
{
  using System;
  using System.Runtime.InteropServices;
  using System.Security;
  internal class context_node_base
  {
    public context_node_base() {}
    public static bool _Needs_Context = true;

  }
  
  internal unsafe class ansi_context_node : context_node_base, IDisposable
  {
    /// <summary>
    /// Native buffer released through Module1.Free on both dispose paths.
    /// </summary>
    private sbyte* _ptr;
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptionsAttribute]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) { if (disposing) {Module1.Free((void*)(_ptr)); GC.KeepAlive(this); return;} ReleasePointer(); }
    private void ReleasePointer() {Module1.Free((void*)(_ptr)); GC.KeepAlive(this);}
    
    public void Dispose() {Dispose(true); GC.SuppressFinalize(this); GC.KeepAlive(this);}
  }
  
  internal unsafe class unicode_context_node : context_node_base, IDisposable
  {
    private IntPtr _ip;
    /// <summary>
    /// A null string gives IntPtr.Zero from StringToHGlobalUni, so the caller receives a null
    /// pointer and FreeBuffer skips the free.
    /// </summary>
    public unicode_context_node(ushort** _to_object, string _from_object) { IntPtr buffer = Marshal.StringToHGlobalUni(_from_object); _ip = buffer; *_to_object = (ushort*)((IntPtr)_ip).ToPointer(); GC.KeepAlive(this);}
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptionsAttribute]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) { FreeBuffer(); }
    private void FreeBuffer()
    {
      if (_ip != IntPtr.Zero) Marshal.FreeHGlobal (_ip);
      GC.KeepAlive(this);
    }
    
    public void Dispose() {Dispose(true); GC.SuppressFinalize(this); GC.KeepAlive(this);}
    
  }
  internal class marshal_context : IDisposable
  {
    /// <summary>
    /// Entries are disposed in insertion order; ones that are not IDisposable are passed over.
    /// </summary>
    internal readonly System.Collections.Generic.LinkedList<object> _clean_up_list = new System.Collections.Generic.LinkedList<object>();
    public class context_tag {public context_tag() {}}
    public marshal_context() { }
    
    /// <summary>
    /// Dispose(false) does nothing, so entries are released only by an explicit Dispose.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) { if (disposing) CleanUp(); }
    private void CleanUp() {IDisposable disposable; System.Collections.Generic.LinkedList<object>.Enumerator enumerator = _clean_up_list.GetEnumerator(); if (enumerator.MoveNext()) do {disposable = enumerator.Current as IDisposable; if (disposable != null) disposable.Dispose();} while (enumerator.MoveNext()); GC.KeepAlive(this); }
    
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
      GC.KeepAlive (this);
    }
  }
}
}
