/*
 * Keeps a scheme as an ordered list of data/standard pairs, plus a set of options, an optional
 * match definition and a sensitivity, and turns them to and from string records for the library
 * base class. Lookups by data all go through IndexOf, which compares exactly or ignoring case and
 * can fall back to match codes. Positional reads hand out _Entry objects cached by weak reference,
 * so a live pair always yields the same object. Each mutator runs OnChanged, which marks the
 * scheme modified, sweeps that cache and calls Invalidate on every enumerator still alive.
 */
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

    /// <summary>
    /// The entries in order, each data with its standard.
    /// </summary>
    private List<KeyValuePair<string, string>> _entries = new List<KeyValuePair<string, string>>();
    private HashSet<IScheme.Option> _options = new HashSet<IScheme.Option>();
    private IMatchDefn _matchDefn;
    /// <summary>
    /// Used when no sensitivity record has been read; ReadBody does not reset it, so a body without
    /// one keeps the earlier value.
    /// </summary>
    private uint _sensitivity = 85;

    /// <summary>
    /// Cache of handed-out entries keyed by _Entry.MakeID; CleanReferences creates it on first use
    /// and ReleaseFields drops it.
    /// </summary>
    private IDictionary<string, WeakReference> _refs = null;
    /// <summary>
    /// Counts CleanReferences calls so that unforced sweeps run only on multiples of 100.
    /// </summary>
    private uint _numRefChecks = 0;
    /// <summary>
    /// Each new enumerator is registered by weak reference, so InvalidateEnumerators can reach it
    /// without keeping it alive.
    /// </summary>
    public virtual IEnumerator<IEntry> GetEnumerator() {
      if (BatchMode)
        throw new QKBException("Enumeration not allowed in batch mode.");
      if (_enums == null)
        _enums = new List<WeakReference>();
      if (_enums.Count > 0) {
        // Dead references are gathered first and removed in a second pass, because removing from
        // _enums while enumerating it would throw.
        IList<WeakReference> toBeCollected = new List<WeakReference>();
        IEnumerator<WeakReference> e = _enums.GetEnumerator();
        try { while (e.MoveNext()) {
          WeakReference reference = e.Current;
          if (reference.Target == null)
            toBeCollected.Add(reference);
        }} finally { if (e != null) e.Dispose(); }
        IEnumerator<WeakReference> c = toBeCollected.GetEnumerator();
        try { while (c.MoveNext()) {
          _enums.Remove(c.Current);
        }} finally { if (c != null) c.Dispose(); }
      }
      IEnumerator<IEntry> returnValue = new Enumerator(this);
      WeakReference newWr = new WeakReference(returnValue);
      _enums.Add(newWr);
      GC.KeepAlive(this);
      return returnValue;
    }
    IEnumerator IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }
    
    public override string FriendlyName {
      get {
        // A new or unloaded library answers from its own field; a loaded one asks the locale's
        // library info, and missing info or a null name gives "".
        return (New || !IsLoaded()? _frName: Locale.QKB.GetAvailableLibraryInfoFor(Name, (LibraryType)Subtype)?.Name) ?? "";
      }
    }
    public override string Description {
      get {
        string d = !New && IsLoaded()? Locale.QKB.GetAvailableLibraryInfoFor(Name, (LibraryType)Subtype)?.Description: _description;
        return  d ?? "";
      }
    }
    public override string Owner {
      get {
        return (New || !IsLoaded()? _owner: Locale.QKB.GetAvailableLibraryInfoFor(Name, (LibraryType)Subtype)?.Owner) ?? "";
      }
    }
    
    /// <summary>
    /// Clears cached state on dispose; the entries, options and match definition are left as they
    /// are.
    /// </summary>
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
    
    /// <summary>
    /// Reads the options that are on, the match definition by name through the locale, the
    /// sensitivity and the entries.
    /// </summary>
    protected override void ReadBody(IList<string[]> records) {
      // Entries, options and match definition start over, so a reload replaces them rather than
      // merging.
      _entries.Clear();
      _options.Clear();
      _matchDefn = null;
      // The first field names the record kind, and unknown kinds are skipped; a bad option name or
      // sensitivity makes Enum.Parse or uint.Parse throw, leaving the records read so far in
      // place.
      foreach (string[] fields in records) {
        if (fields[0] == "option")
          _options.Add((IScheme.Option)Enum.Parse(typeof(IScheme.Option), fields[1]));
        else if (fields[0] == "matchdefn")
          _matchDefn = (IMatchDefn)Locale.GetDefinition(fields[1], DefinitionType.Match, true);
        else if (fields[0] == "sensitivity")
          _sensitivity = uint.Parse(fields[1]);
        else if (fields[0] == "entry")
          _entries.Add(new KeyValuePair<string, string>(fields[1], fields[2]));
      }
      // Old enumerators are invalidated here, but Modified is not set.
      InvalidateEnumerators();
    }
    
    /// <summary>
    /// Records come out as options in set order, the match definition by name, the sensitivity in
    /// every case, then entries in list order, and ReadBody reads them back in that form.
    /// </summary>
    protected override IList<string[]> WriteBody() {
      IList<string[]> records = new List<string[]>();
      foreach (IScheme.Option option in _options)
        records.Add(new string[] {"option", option.ToString()});
      if (_matchDefn != null)
        records.Add(new string[] {"matchdefn", _matchDefn.Name});
      records.Add(new string[] {"sensitivity", _sensitivity.ToString()});
      foreach (KeyValuePair<string, string> entry in _entries)
        records.Add(new string[] {"entry", entry.Key, entry.Value});
      return records;
    }
    
    internal IEntry GetEntry(string data, string standard) {
      // Ensures _refs exists and counts toward the periodic sweep.
      CleanReferences(false);
      string id = _Entry.MakeID(data, standard);
      // A live cached entry is reused, so repeated reads of one pair give the same object; a
      // collected one is dropped and replaced.
      if (_refs.ContainsKey(id)) {
        IEntry entry = (IEntry) _refs[id].Target;
        if (entry != null) {
          GC.KeepAlive(this);
          return entry;
          } else {
          _refs.Remove(id);
        }
      }
      IEntry created = new _Entry(data, standard);
      _refs[id] = new WeakReference(created);
      GC.KeepAlive(this);
      return created;
    }
    public virtual bool BatchMode {
      [return: MarshalAs(UnmanagedType.U1)]
      get {
        return _batchMode;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set {
        _batchMode = value;
      }
    }
    
    private bool _batchMode;
    
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool Has(string data) {
      return IndexOf(data) != -1;
    }
    public virtual string this[string abbr] {
      set {
        // Replacing removes the first matching entry and appends the new one at the end, so order
        // changes: with entries a, b, setting this["a"] = "x" leaves b, then a:x. With MatchDefn
        // on, the removed entry may hold different data that only shares a match code.
        if (Has(abbr))
          Remove(abbr);
        Add(abbr, value);
      }
    }
    void IScheme.set_Item(string data, string standard) {
      this[data] = standard;
    }
    public virtual IEntry get_Item(int index) {
      // An index outside 0..Count-1 makes the list indexer throw.
      KeyValuePair<string, string> entry = _entries[index];
      return GetEntry(entry.Key, entry.Value);
    }
    /// <summary>
    /// The standard of the data, or null when the scheme has no such data.
    /// </summary>
    string IScheme.get_Item(string data) {
      int index = IndexOf(data);
      return (index == -1)? null: _entries[index].Value;
    }
    public virtual uint Count {
      get {
        return (uint)_entries.Count;
      }
    }
    public virtual IMatchDefn MatchDefn {
      get {
        return _matchDefn;
      }
      set {
        _matchDefn = value;
        OnChanged();
      }
    }
    public virtual uint Sensitivity {
      get {
        return _sensitivity;
      }
      set {
        _sensitivity = value;
        OnChanged();
      }
    }
    bool IScheme.this[IScheme.Option option] {
      [return: MarshalAs(UnmanagedType.U1)]
      get {
        return _options.Contains(option);
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set {
        if (value)
          _options.Add(option);
        else
          _options.Remove(option);
        // Setting an option, even to its current value, counts as a change.
        OnChanged();
      }
    }
    public virtual void Clear() {
      // Only entries are cleared; options, match definition and sensitivity stay.
      _entries.Clear();
      OnChanged();
    }
    /// <summary>
    /// Data that the scheme holds already is refused unless the AllowDups option is on.
    /// </summary>
    public virtual void Add(string data, string standard) {
      // Has goes through IndexOf, so with CaseIns or MatchDefn on, data that is equal but for
      // case, or that shares a match code, also counts as present.
      if (!_options.Contains(IScheme.Option.AllowDups) && Has(data))
        throw new QKBException("Data already exists in scheme.");
      _entries.Add(new KeyValuePair<string, string>(data, standard));
      OnChanged();
    }
    public virtual void Remove(string data) {
      int index = IndexOf(data);
      if (index == -1)
        throw new QKBException("Data not found in scheme.");
      _entries.RemoveAt(index);
      OnChanged();
    }
    /// <summary>
    /// The position of the first entry whose data is equal, or equal but for case with CaseIns on;
    /// where none is, of the first whose match code at Sensitivity is equal, with MatchDefn on and
    /// a match definition set; else -1.
    /// </summary>
    internal int IndexOf(string data) {
      StringComparison comparison = _options.Contains(IScheme.Option.CaseIns)? StringComparison.OrdinalIgnoreCase: StringComparison.Ordinal;
      int index = _entries.FindIndex(entry => string.Equals(entry.Key, data, comparison));
      if (index != -1 || !_options.Contains(IScheme.Option.MatchDefn) || _matchDefn == null)
        return index;
      // Each call recomputes the match code of entries until one matches, so the cost grows with
      // Count.
      string code = _matchDefn.Matchcode(data, _sensitivity);
      return _entries.FindIndex(entry => _matchDefn.Matchcode(entry.Key, _sensitivity) == code);
    }
    /// <summary>
    /// Drops the references to entries that have been collected; unless forced, only on every
    /// hundredth call, since it walks every reference.
    /// </summary>
    private void CleanReferences([MarshalAs(UnmanagedType.U1)] bool force) {
      if (_refs == null)
        _refs = new Dictionary<string, WeakReference>();
      // Unforced calls sweep only when the count reaches 100, 200 and so on; the 99 calls between
      // those just return.
      _numRefChecks++;
      if (!force && _numRefChecks % 100 != 0)
        return;
      // Keys are gathered first, because removing from a Dictionary during foreach throws.
      List<string> dead = new List<string>();
      foreach (KeyValuePair<string, WeakReference> reference in _refs) {
        if (reference.Value.Target == null)
          dead.Add(reference.Key);
      }
      foreach (string id in dead)
        _refs.Remove(id);
    }
    /// <summary>
    /// Every change marks the scheme modified, drops dead entry references and stops live
    /// enumerators.
    /// </summary>
    private void OnChanged() {
      Modified = true;
      // The forced sweep runs on every change, whatever the counter holds.
      CleanReferences(true);
      InvalidateEnumerators();
    }
    
    
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
      // Fields are released only on explicit dispose; the base dispose runs in both cases, even if
      // releasing throws.
      if (disposing)
        try {
          ReleaseFields();
        } finally {
          base.Dispose(disposing);
        }
      else
        base.Dispose(false);
    }
    
    
    /// <summary>
    /// Weak references to enumerators from GetEnumerator; created on first enumeration and dropped
    /// by ReleaseFields.
    /// </summary>
    private IList<WeakReference> _enums;
    
    private void InvalidateEnumerators() { 
      IList<WeakReference> enums = _enums;
      if (enums != null) {
        IEnumerator<WeakReference> e = enums.GetEnumerator();
        try { while (e.MoveNext()) {
          // Dead references are skipped here and are pruned only by the next GetEnumerator.
          Enumerator enumerator = (Enumerator) e.Current.Target;
          if (enumerator != null)
            enumerator.Invalidate();

        }} finally { if (e != null) e.Dispose(); }
        GC.KeepAlive(this);
      }
    }
  }
}
