using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace FendeVel.QKB.Vocab {
/*  <_Vocab.cs>

    File doc: object for creating and updating vocabularies
*/
  
  internal partial class _Vocab: _Library, IVocab {
    internal _Vocab(ISession session, string name, ILocale loc) : base(session, name, loc, LibraryType.Vocab) {
      // If creating either collection throws, the base is disposed so that a half-built vocab does
      // not keep its resources.
      bool complete = false;
      try {
        _categories = new _Categories(this);
        _words = new _Words(this);
        complete = true;
      } finally {
        if (!complete)
          base.Dispose(true);
      }
    }
    
    private ICategories _categories;
    private IWords _words;
    public virtual IEnumerator<IWord> GetEnumerator() {
      // Enumerating a vocab enumerates its words, not its categories.
      IEnumerator<IWord> returnValue = _words.GetEnumerator();
      GC.KeepAlive(this);
      return returnValue;
    }
    IEnumerator IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }
    public virtual ICategories Categories {
      get {
        return _categories;
      }
    }
    
    public virtual IWords Words {
      get {
        return _words;
      }
    }
    
    public override string FriendlyName {
      get {
        return (New || !IsLoaded()? _frName: Locale.QKB.GetAvailableLibraryInfoFor(Name, (LibraryType)Subtype).Name as string) ?? "";
      }
    }
    public override string Description {
      get {
        // A loaded, saved vocab reads its description from the locale's library info; a new or
        // unloaded vocab uses the local field, and null becomes an empty string.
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
      _categories = null;
      _words = null;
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
    
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
      if (disposing)
        try {
          ReleaseFields();
        } finally {
          base.Dispose(disposing);
        }
      else
        base.Dispose(false);
    }
    
    public virtual void Clear() {
      ((_Words)_words).Clear(true);
      ((_Categories)_categories).Clear();
      // The vocab is marked modified so that the cleared state counts as a change.
      Modified = true;
    }
  }
  
  internal partial class _Categories: ICategories {
    internal _Categories(IVocab vocab) {
      _vocab = vocab;
      _cats = null;
      // The category map starts empty, and the first access through the members below loads it
      // with Update.
      _cats = new Dictionary<string, ICategory>();
    }
    
    private IList<WeakReference> _enums;
    private IVocab _vocab;
    public virtual IEnumerator<ICategory> GetEnumerator() {
      // An empty map is taken as not yet loaded, so Update is called again each time the vocab has
      // no categories.
      if (_cats.Count == 0)
        Update();
      if (_enums == null)
        _enums = new List<WeakReference>();
      if (_enums.Count > 0) {
        // Dead weak references are pruned in two passes so that _enums is not changed while it is
        // being enumerated.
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
      // The returned enumerator runs over the live dictionary values, so adding a category
      // afterwards makes that enumerator throw on its next MoveNext.
      IEnumerator<ICategory> returnValue = _cats.Values.GetEnumerator();
      WeakReference newWr = new WeakReference(returnValue);
      _enums.Add(newWr);
      GC.KeepAlive(this);
      return returnValue;
    }
    IEnumerator IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }
    
    private IDictionary<string, ICategory> _cats;
    [IndexerName("Item")]
    public virtual ICategory this[string abbr] {
      get {
        ICategory cat = null;
        if (_cats.Count == 0)
          Update();
        cat = null;
        // A missing abbreviation throws instead of returning null.
        if (!_cats.TryGetValue(abbr, out cat))
          throw new QKBException("Category not found in vocab.");
        GC.KeepAlive(this);
        return cat;
      }
    }
    
    public virtual void Add(ICategory category) {
      if (_cats.Count == 0)
        Update();
      // Categories are keyed by abbreviation; a duplicate throws and leaves the map and the
      // Modified flag unchanged.
      if (_cats.ContainsKey(category.Abbreviation))
        throw new QKBException("Category already exists.");
      _cats[category.Abbreviation] = category;
      ((_Qbject)_vocab).Modified = true;
      GC.KeepAlive(this);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool Has(ICategory category) {
      if (_cats.Count == 0)
        Update();
      bool returnValue = _cats.ContainsKey(category.Abbreviation);
      GC.KeepAlive(this);
      return returnValue;
    }
    
    public virtual uint Count {
      get { throw new System.NotImplementedException(); }
    }
    public virtual void Remove(ICategory category) {
      throw new System.NotImplementedException();
    }
    private void Update() {
      throw new System.NotImplementedException();
    }
    
    internal void Clear() {
      // This does not set Modified; the vocab's Clear sets it instead.
      _cats.Clear();
      GC.KeepAlive(this);
    }
  }
}
