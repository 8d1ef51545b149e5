using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace FendeVel.QKB.Scheme {
/*  <_Scheme.cs>

    File doc: object for accessing schemes
*/
  
  internal partial class _Scheme: _Library, IScheme {
    internal _Scheme(ISession session, string name, ILocale loc) : base(session, name, loc, LibraryType.Scheme) {
    }

    private IDictionary<string, WeakReference> _refs = null;
    private uint _numRefChecks = 0;
    public virtual IEnumerator<IEntry> GetEnumerator() {
      if (BatchMode)
        throw new QKBException("Enumeration not allowed in batch mode.");
      // Enumerators are tracked only through weak references, so an abandoned enumerator can still
      // be garbage collected and the list never keeps it alive.
      if (_enums == null)
        _enums = new List<WeakReference>();
      if (_enums.Count > 0) {
        // Dead references are gathered first and removed afterwards, because removing from _enums
        // while enumerating it would invalidate that enumerator.
        IList<WeakReference> toBeCollected = new List<WeakReference>();
        IEnumerator<WeakReference> e = _enums.GetEnumerator();
        try { while (e.MoveNext()) {
          WeakReference e2 = e.Current;
          if (e2.Target == null)
            toBeCollected.Add(e2);
        }} finally { if (e != null) e.Dispose(); }
        IEnumerator<WeakReference> c = toBeCollected.GetEnumerator();
        try { while (c.MoveNext()) {
          WeakReference ar = c.Current;
          _enums.Remove(ar);
        }} finally { if (c != null) c.Dispose(); }
      }
      IEnumerator<IEntry> returnValue = new Enumerator(this);
      WeakReference newWr = new WeakReference(returnValue);
      // Every handed-out enumerator is registered so that InvalidateEnumerators can reach it
      // later.
      _enums.Add(newWr);
      GC.KeepAlive(this);
      return returnValue;
    }
    IEnumerator IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }
    
    public override string FriendlyName {
      get {
        // A new or unloaded scheme reports its locally held name; otherwise the name comes from
        // the locale's library info, and null becomes an empty string.
        return (New || !IsLoaded()? _frName: Locale.QKB.GetAvailableLibraryInfoFor(Name, (LibraryType)Subtype).Name as string) ?? "";
      }
    }
    public override string Description {
      get {
        string d = !New && IsLoaded()? (string)Locale.QKB.GetAvailableLibraryInfoFor(Name, (LibraryType)Subtype)?.Description: _description;
        return  d ?? "";
      }
    }
    public override string Owner {
      get {
        return (New || !IsLoaded()? _owner: Locale.QKB.GetAvailableLibraryInfoFor(Name, (LibraryType)Subtype).Owner as string) ?? "";
      }
    }
    
    private void ReleaseFields() {
      _refs = null;
      _enums = null;
      _owner = null;
      _description = null;
      _frName = null;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    internal override bool CanLoad() {
      // Only a library that this locale holds is kept by the factory.
      return HeldByLocale();
    }
    
    protected override void ReadBody(IList<string[]> records) {
    }
    
    protected override IList<string[]> WriteBody() {
      return new List<string[]>();
    }
    
    internal IEntry GetEntry(string data, string standard) {
      // GetEntry dereferences _refs below, so CleanReferences must leave _refs non-null.
      CleanReferences(false);
      string id = _Entry.MakeID(data, standard);
      // Entries are cached by an ID built from both data and standard, so the same pair returns
      // the same object while it is still alive.
      if (_refs.ContainsKey(id)) {
        IEntry entry = (IEntry) _refs[id].Target;
        if (entry != null) {
          GC.KeepAlive(this);
          return entry;
          } else {
          // The entry was collected, so its stale slot is dropped and a fresh entry replaces it.
          _refs.Remove(id);
        }
      }
      IEntry rens = new _Entry(data, standard);
      WeakReference wr = new WeakReference(rens);
      _refs[id] = wr;
      GC.KeepAlive(this);
      return rens;
    }
    public virtual bool BatchMode {
      [return: MarshalAs(UnmanagedType.U1)]
      get {
        return _batchMode;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set {
        throw new NotImplementedException();
      }
    }
    
    private bool _batchMode;
    
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool Has(string data) {
      // Has is true for any index other than -1.
      return (IndexOf(data) == -1? (byte)(0): (byte)(1)) != (byte)(0);
    }
    public virtual string this[string abbr] {
      set {
        // Setting an existing key removes it first and then adds it, so setting a key always
        // replaces its standard form.
        if (Has(abbr))
          Remove(abbr);
        Add(abbr, value);
      }
    }
    void IScheme.set_Item(string data, string standard) {
      this[data] = standard;
    }
    public virtual IEntry get_Item(int index) {
      throw new NotImplementedException();
    }
    string IScheme.get_Item(string data) {
      throw new NotImplementedException();
    }
    public virtual uint Count {
      get { throw new NotImplementedException(); }
    }
    public virtual IMatchDefn MatchDefn {
      get { throw new NotImplementedException(); }
      set { throw new NotImplementedException(); }
    }
    public virtual uint Sensitivity {
      get { throw new NotImplementedException(); }
      set { throw new NotImplementedException(); }
    }
    bool IScheme.this[IScheme.Option option] {
      [return: MarshalAs(UnmanagedType.U1)]
      get { throw new NotImplementedException(); }
      [param: MarshalAs(UnmanagedType.U1)]
      set { throw new NotImplementedException(); }
    }
    public virtual void Clear() {
      throw new NotImplementedException();
    }
    public virtual void Add(string data, string standard) {
      throw new NotImplementedException();
    }
    public virtual void Remove(string data) {
      throw new NotImplementedException();
    }
    internal int IndexOf(string data) {
      throw new NotImplementedException();
    }
    private void CleanReferences([MarshalAs(UnmanagedType.U1)] bool force) {
      throw new NotImplementedException();
    }
    
    
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
      // Managed fields are released only on an explicit dispose; the base dispose still runs even
      // if releasing throws.
      if (disposing)
        try {
          ReleaseFields();
        } finally {
          base.Dispose(disposing);
        }
      else
        base.Dispose(false);
    }
    
    
    private IList<WeakReference> _enums;
    
    private void InvalidateEnumerators() { 
      IList<WeakReference> iers = _enums;
      if (iers != null) {
        IEnumerator<WeakReference> e = iers.GetEnumerator();
        try { while (e.MoveNext()) {
          // Collected enumerators are skipped; live ones are told the scheme changed.
          Enumerator ier = (Enumerator) e.Current.Target;
          if (ier != null)
            ier.Invalidate();
        }} finally { if (e != null) e.Dispose(); }
        GC.KeepAlive(this);
      }
    }
  }
}
