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
        SetBacked(new List<string[]>());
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
    /// <summary>
    /// The vocabulary as its file holds it, or as the last save wrote it: the category records
    /// that _Categories has not read yet, and the word records that _Words keeps its pending
    /// changes against, with the position of each word.
    /// </summary>
    internal IList<string[]> BackedCategories { get; private set; }
    internal IList<string[]> BackedWords { get; private set; }
    internal IDictionary<string, int> BackedPositions { get; private set; }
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
        return (New || !IsLoaded()? _frName: Locale.QKB.GetAvailableLibraryInfoFor(Name, (LibraryType)Subtype)?.Name) ?? "";
      }
    }
    public override string Description {
      get {
        // A loaded, saved vocab reads its description from the locale's library info; a new or
        // unloaded vocab uses the local field, and null becomes an empty string.
        string d = !New && IsLoaded()? Locale.QKB.GetAvailableLibraryInfoFor(Name, (LibraryType)Subtype)?.Description: _description;
        return  d ?? "";
      }
    }
    public override string Owner {
      get {
        return (New || !IsLoaded()? _owner: Locale.QKB.GetAvailableLibraryInfoFor(Name, (LibraryType)Subtype)?.Owner) ?? "";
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
    
    /// <summary>
    /// The records become the backed state; pending changes are dropped.
    /// </summary>
    protected override void ReadBody(IList<string[]> records) {
      SetBacked(records);
      ((_Words)_words).Clear(true);
      ((_Categories)_categories).Clear();
    }
    
    /// <summary>
    /// Writes the categories, then the backed words that are not removed or changed, then the
    /// pending words, each with its categories and likelihoods.
    /// </summary>
    protected override IList<string[]> WriteBody() {
      IList<string[]> records = new List<string[]>();
      foreach (ICategory cat in _categories)
        records.Add(new string[] {"category", cat.Abbreviation, cat.Name});
      _Words words = (_Words)_words;
      foreach (string[] record in BackedWords) {
        if (!words.ToRemove.Contains(record[1]))
          records.Add(record);
      }
      foreach (IWord word in words.ToAdd.Values) {
        List<string> fields = new List<string> {"word", word.Str};
        foreach (IWordCategory wc in word.Categories)
          fields.Add(wc.Category.Abbreviation + ":" + wc.Likelihood);
        records.Add(fields.ToArray());
      }
      return records;
    }
    
    /// <summary>
    /// After a save under its own name, the saved file is the new backed state and nothing is
    /// pending.
    /// </summary>
    public override void SaveAs(string path, string name, string frName, string desc) {
      base.SaveAs(path, name, frName, desc);
      if (name == Name)
        ReadBody(WriteBody());
    }
    
    private void SetBacked(IList<string[]> records) {
      BackedCategories = new List<string[]>();
      BackedWords = new List<string[]>();
      BackedPositions = new Dictionary<string, int>();
      foreach (string[] fields in records) {
        if (fields[0] == "category")
          BackedCategories.Add(fields);
        else if (fields[0] == "word") {
          BackedPositions[fields[1]] = BackedWords.Count;
          BackedWords.Add(fields);
        }
      }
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
      SetBacked(new List<string[]>());
      ((_Words)_words).Clear(true);
      ((_Categories)_categories).Clear();
      // The vocab is marked modified so that the cleared state counts as a change.
      Modified = true;
    }
  }
  
  internal partial class _Categories: ICategories {
    internal _Categories(IVocab vocab) {
      _vocab = vocab;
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
          WeakReference reference = e.Current;
          if (reference.Target == null)
            toBeCollected.Add(reference);
        }} finally { if (e != null) e.Dispose(); }
        IEnumerator<WeakReference> c = toBeCollected.GetEnumerator();
        try { while (c.MoveNext()) {
          _enums.Remove(c.Current);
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
        ICategory cat;
        if (_cats.Count == 0)
          Update();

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
      get {
        if (_cats.Count == 0)
          Update();
        return (uint)_cats.Count;
      }
    }
    public virtual void Remove(ICategory category) {
      if (_cats.Count == 0)
        Update();
      if (!_cats.Remove(category.Abbreviation))
        throw new QKBException("Category not found in vocab.");
      ((_Qbject)_vocab).Modified = true;
      GC.KeepAlive(this);
    }
    /// <summary>
    /// The vocabulary's category of the abbreviation; one that the vocabulary does not list is
    /// registered under its abbreviation.
    /// </summary>
    internal ICategory Find(string abbr) {
      ICategory cat;
      if (_cats.Count == 0)
        Update();
      if (!_cats.TryGetValue(abbr, out cat))
        cat = ((_QKB)_vocab.Session.QKB).Categories.Register(abbr, abbr);
      return cat;
    }
    /// <summary>
    /// Reads the categories that the vocabulary's file lists and has not handed over yet,
    /// registering each in the session's category manager.
    /// </summary>
    private void Update() {
      _Vocab vocab = (_Vocab)_vocab;
      foreach (string[] record in vocab.BackedCategories)
        _cats[record[1]] = ((_QKB)vocab.Session.QKB).Categories.Register(record[2], record[1]);
      vocab.BackedCategories.Clear();
      GC.KeepAlive(this);
    }
    
    internal void Clear() {
      // This does not set Modified; the vocab's Clear sets it instead.
      _cats.Clear();
      GC.KeepAlive(this);
    }
  }
}
