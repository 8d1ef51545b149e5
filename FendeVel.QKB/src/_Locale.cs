/*
 * Implements ILocale over a text file in the knowledge-base folder. The constructor stores the ISO
 * name and knowledge base, then Load reads the header fields description, parent, stepparent and
 * partial and keeps the body records that GetRecords filters for datatypes and definitions.
 * Objects come from the session's QbjectFactory; with inherit, lookups climb Parent, which
 * resolves each ancestor by name through IQKB.GetLocale. Single lookups stop at the first hit,
 * while list lookups visit every ancestor and, for datatypes and definitions, keep the nearest
 * locale's object for each name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FendeVel.QKB
{
internal partial class _Locale : ILocale
{
  /// <summary>
  /// Starts true; Load takes it from the locale file's header.
  /// </summary>
  private bool _partial;
  /// <summary>
  /// Holds uint.MaxValue until Load finds the locale file and sets it to 0; ISOName and Load test
  /// it to tell a loaded locale from an unloaded one.
  /// </summary>
  private uint _code;
  private string _isoName;
  private IQKB _qkb;
  private string _description;
  /// <summary>
  /// Null when the header names no parent; Parent, Grandparent and every inherited lookup resolve
  /// this name on each access.
  /// </summary>
  private string _parentName;
  private string _stepparentName;
  /// <summary>
  /// The body records of the locale's file: datatypes and definitions.
  /// </summary>
  private IList<string[]> _body = new List<string[]>();

  public virtual bool IsPartial { [return: MarshalAs (UnmanagedType.U1)] get { return _partial; } }

  /// <summary>
  /// The getter compares the knowledge base's default name with this ISO name; the setter is not
  /// part of ILocale and is reachable only through a _Locale.
  /// </summary>
  public virtual bool IsDefault {
      [return: MarshalAs (UnmanagedType.U1)] get {
      string defaultName = _qkb.DefaultLocaleName;
      if (defaultName == null) {
        GC.KeepAlive (this);
        return (false);
      }
      bool isDefault = (defaultName.CompareTo (_isoName) == 0);
      GC.KeepAlive (this);
      return isDefault;
    }
    [param: MarshalAs (UnmanagedType.U1)] set {
      if (value)
      {
        _qkb.DefaultLocaleName = _isoName;
      }
      else if (_qkb.DefaultLocaleName == _isoName)
      {
        _qkb.DefaultLocaleName = null;
      }
      GC.KeepAlive (this);
    }
  }
  /// <summary>
  /// Throws until Load has succeeded, so code asking an unloaded locale for its name, such as
  /// GetLibraries walking ancestors, throws as well.
  /// </summary>
  public virtual string ISOName { get { if (_code == uint.MaxValue) throw new QKBException ("No locale loaded."); return _isoName; } }
  public virtual ILocale Grandparent { get { ILocale parent = Parent; if (parent == null) return null; ILocale grandparent = parent.Parent; GC.KeepAlive (this); return grandparent; } }

  public virtual string Description { get { return _description; } }
  /// <summary>
  /// Asks the knowledge base for the parent by name, with loading requested, on every access; null
  /// when the header names no parent.
  /// </summary>
  public virtual ILocale Parent { get { return (_parentName == null) ? null : _qkb.GetLocale (_parentName, true); } }
  public virtual ILocale Stepparent { get { return (_stepparentName == null) ? null : _qkb.GetLocale (_stepparentName, true); } }
  public virtual IQKB QKB { get { return _qkb; } }
  public virtual ISession Session { get { ISession session = _qkb.Session; GC.KeepAlive (this); return session; } }

  public virtual void Reload()
  {
    // reload true skips the already-loaded guard; a locale file that has disappeared leaves the
    // previous data in place.
    Load (_isoName, true);
  }

  public virtual IDatatype CreateDatatype (string name)
  {
    // Session must be a _Session, since the factory is reached through that cast; another ISession
    // throws InvalidCastException.
    return (IDatatype)(((_Session)Session).Factory.New (this, QbjectType.Datatype, null, name));
  }

  public virtual IDatatype GetDatatype (string name, [MarshalAs (UnmanagedType.U1)] bool inherit)
  {
    ILocale locale = this;
    QbjectFactory factory = ((_Session)Session).Factory;
    IDatatype datatype;
    // The body runs at least once, so this locale is always tried first, and with inherit false
    // nothing else is. Example: a name absent here but present in the parent returns the parent's
    // datatype; one found nowhere returns null.
    do
    {
      datatype = ((IDatatype)(factory.Get (locale, QbjectType.Datatype, null, name)));
      locale = locale.Parent;
    } while (inherit && (datatype == null) && (locale != null));
    GC.KeepAlive (this);
    return datatype;
  }

  /// <summary>
  /// Collects the datatypes of this locale and, when inherit is true, of each ancestor; a name
  /// already seen in a nearer locale is skipped, as in GetDefinitions.
  /// </summary>
  public virtual IList<IDatatype> GetDatatypes ([MarshalAs (UnmanagedType.U1)] bool inherit)
  {
    IList<IDatatype> datatypes = new List<IDatatype>();
    IDictionary<string, int> names = new Dictionary<string, int>();
    QbjectFactory factory = ((_Session)Session).Factory;
    ILocale locale = this;
    do
    {
      // The cast requires every locale in the chain to be a _Locale; with a null kind filter every
      // datatype record is returned, its name in the second field.
      foreach (string[] record in ((_Locale)locale).GetRecords ("datatype", null))
      {
        // Nearer locales are visited first, so they win. Example: child holds Name, parent holds
        // Name and Date; the result is the child's Name, then the parent's Date.
        if (!names.ContainsKey (record[1]))
        {
          datatypes.Add ((IDatatype)(factory.Get (locale, QbjectType.Datatype, null, record[1])));
          names[record[1]] = 1;
        }
      }
      locale = locale.Parent;
    } while ((locale != null) && inherit);
    GC.KeepAlive (this);
    return datatypes;
  }

  public virtual IDefinition CreateDefinition (string name, DefinitionType type)
  {
    return (IDefinition)(((_Session)Session).Factory.New (this, QbjectType.Definition, type, name));
  }

  public virtual IDefinition GetDefinition (string name, DefinitionType type, [MarshalAs (UnmanagedType.U1)] bool inherit)
  {
    ILocale locale = this;
    QbjectFactory factory = ((_Session)Session).Factory;
    IDefinition definition;
    do
    {
      definition = ((IDefinition)(factory.Get (locale, QbjectType.Definition, type, name)));
      locale = locale.Parent;
    } while (inherit && (definition == null) && (locale != null));
    GC.KeepAlive (this);
    return definition;
  }

  public virtual IList<IDefinition> GetDefinitions (DefinitionType dt, [MarshalAs (UnmanagedType.U1)] bool inherit)
  {
    ILocale locale;
    uint count;
    string name;
    uint i;
    IList<IDefinition> defs;
    IDictionary<string, int> names;
    QbjectFactory factory = ((_Session)Session).Factory;
    IDefinition def;
    names = new Dictionary<string, int>();
    defs = new List<IDefinition>();
    locale = this;
    do
    {
      // Each GetDefinitionName call below scans the whole body again, so cost grows with the count
      // times the number of records.
      count = ((_Locale)locale).GetDefinitionCount (dt);
      {
        i = 0;
        if (i < count)
        do
        {
          name = ((_Locale)locale).GetDefinitionName (dt, i);
          if (!names.ContainsKey (name))
          {
            def = ((IDefinition)(factory.Get (locale, QbjectType.Definition, dt, name)));
            defs.Add (def);
            names[name] = 1;
          }
        } while ((++i) < count);
      }
      locale = locale.Parent;
    } while ((locale != null) && inherit);
    GC.KeepAlive (this);
    return defs;
  }

  /// <summary>
  /// Duplicates are removed within each kind only, so one name used by two definition kinds appears
  /// once per kind.
  /// </summary>
  public virtual IList<IDefinition> GetDefinitions ([MarshalAs (UnmanagedType.U1)] bool inherit)
  {
    var defs = new List<IList<IDefinition>>();
    defs.Add (GetDefinitions (DefinitionType.Case, inherit));
    defs.Add (GetDefinitions (DefinitionType.Extraction, inherit));
    defs.Add (GetDefinitions (DefinitionType.Gender, inherit));
    defs.Add (GetDefinitions (DefinitionType.Identification, inherit));
    defs.Add (GetDefinitions (DefinitionType.LanguageGuess, inherit));
    defs.Add (GetDefinitions (DefinitionType.LocaleGuess, inherit));
    defs.Add (GetDefinitions (DefinitionType.Match, inherit));
    defs.Add (GetDefinitions (DefinitionType.Pattern, inherit));
    defs.Add (GetDefinitions (DefinitionType.Parse, inherit));
    defs.Add (GetDefinitions (DefinitionType.Standardization, inherit));
    int i, j;
    IList<IDefinition> allDefinitions = new List<IDefinition>();
    if ((i = 0) < defs.Count) do
    {
      var curDefs = defs[i];
      if (curDefs != null)
      {
        if ((j = 0) < curDefs.Count) do
        {
          var def = curDefs[j];
          if (def != null) allDefinitions.Add (def);
        } while ((++j) < curDefs.Count);
      }
    } while ((++i) < defs.Count);
    GC.KeepAlive (this);
    return allDefinitions;
  }

  public virtual ILibrary CreateLibrary (string name, string frName, string desc, LibraryType type)
  {
    ILibrary lib;
    QbjectFactory factory = ((_Session)Session).Factory;
    // The object is created in the factory before its file exists, so a failed save drops the
    // cached entry for name under this locale before the exception goes on.
    lib = ((ILibrary)(factory.New (this, QbjectType.Library, type, name)));
    try
    {
      string filePath = ((_QKB)Session.QKB).VaultProp.DeterminePathNameWithoutFileName (QbjectType.Library, type);
      ((_Library)lib).SaveAs (filePath, name, frName, desc);
    }
    catch (QKBException e)
    {
      factory.RemoveFromCache (this, QbjectType.Library, type, name);
      throw e;
    }
    return lib;
  }

  public virtual void DeleteLibrary (string name, LibraryType type)
  {
    QbjectFactory factory = ((_Session)Session).Factory;
    // Looks only in this locale; a name it does not hold makes GetLibrary return null and .Path
    // throw NullReferenceException before anything is removed. The file goes first, so a failed
    // delete leaves the factory entry in place.
    System.IO.File.Delete (GetLibrary (name, type, false).Path);
    factory.Remove (this, QbjectType.Library, type, name);
    ((_QKB)QKB).VaultProp.GetObjects (null, QbjectType.Library, type, true);
  }

  public virtual ILibrary GetLibrary (string name, LibraryType type, [MarshalAs (UnmanagedType.U1)] bool inherit)
  {
    ILocale locale = this;
    QbjectFactory factory = ((_Session)Session).Factory;
    ILibrary library;
    do
    {
      library = ((ILibrary)(factory.Get (locale, QbjectType.Library, type, name)));
      locale = locale.Parent;
    } while (inherit && (library == null) && (locale != null));
    GC.KeepAlive (this);
    return library;
  }

  public virtual ILibrary DuplicateLibrary (string existingName, string newName, string newFrName, LibraryType type, [MarshalAs (UnmanagedType.U1)] bool inherit)
  {
    ILocale locale = this;
    QbjectFactory factory = ((_Session)Session).Factory;
    ILibrary lib;
    // Unlike GetLibrary, the walk moves to the parent only after a miss, so locale ends as the one
    // actually holding existingName and is passed to Duplicate. Example: absent here, present in
    // the parent, inherit true: the parent's library is copied.
    do
    {
      lib = ((ILibrary)(factory.Get (locale, QbjectType.Library, type, existingName)));
      if (lib == null) locale = locale.Parent;
      if (!inherit) break;
      if (lib != null) break;
    } while (locale != null);
    if (lib == null) throw new QKBException ("Could not find object " + existingName);
    try
    {
      ILibrary copy = ((ILibrary)(factory.Duplicate (locale, QbjectType.Library, type, existingName, newName, newFrName)));
      GC.KeepAlive (this);
      return copy;
    }
    catch (QKBException e)
    {
      factory.RemoveFromCache (this, QbjectType.Library, type, existingName);
      throw e;
    }
  }

  /// <summary>
  /// The libraries of one kind that this locale holds and, when inherit is true, those its
  /// ancestors hold.
  /// </summary>
  public virtual IList<ILibrary> GetLibraries (LibraryType type, [MarshalAs (UnmanagedType.U1)] bool inherit)
  {
    IList<ILibrary> libraries = new List<ILibrary>();
    QbjectFactory factory = ((_Session)Session).Factory;
    ILocale locale = this;
    do
    {
      // Fetches each library file of this type by its short file name; names are not deduplicated,
      // so with inherit a name held by both child and parent appears twice.
      foreach (VaultFile file in ((_QKB)QKB).VaultProp.GetObjects (locale.ISOName, QbjectType.Library, type, false))
        libraries.Add ((ILibrary)(factory.Get (locale, QbjectType.Library, type, file.ShortFile)));
      locale = locale.Parent;
    } while ((locale != null) && inherit);
    GC.KeepAlive (this);
    return libraries;
  }

  /// <summary>
  /// The libraries of all six kinds, kind by kind.
  /// </summary>
  public virtual IList<ILibrary> GetLibraries ([MarshalAs (UnmanagedType.U1)] bool inherit)
  {
    List<ILibrary> libraries = new List<ILibrary>();
    libraries.AddRange (GetLibraries (LibraryType.Chopper, inherit));
    libraries.AddRange (GetLibraries (LibraryType.Grammar, inherit));
    libraries.AddRange (GetLibraries (LibraryType.Phonetx, inherit));
    libraries.AddRange (GetLibraries (LibraryType.Regex, inherit));
    libraries.AddRange (GetLibraries (LibraryType.Scheme, inherit));
    libraries.AddRange (GetLibraries (LibraryType.Vocab, inherit));
    GC.KeepAlive (this);
    return libraries;
  }


  /// <summary>
  /// Fields are set before Load because Load runs against this instance's name and knowledge base.
  /// </summary>
  /// <summary>
  /// Reads locale/ISO.qkb; without reload a locale already loaded stays as it is, and an ISO
  /// that the folder does not hold leaves the locale unloaded.
  /// </summary>
  private void Load (string isoName, [MarshalAs (UnmanagedType.U1)] bool reload)
  {
    // The constructor passes false while _code still holds the sentinel, so the first load always
    // proceeds.
    if (!reload && _code != uint.MaxValue) return;
    string path = ((_QKB)_qkb).VaultProp.DetermineLocalePathName (isoName);
    // A missing file returns silently: _code keeps its sentinel and ISOName keeps throwing.
    if (!System.IO.File.Exists (path)) return;
    IList<string[]> body = new List<string[]>();
    // ReadFile fills body and returns the header; _body is swapped only after it succeeds, so a
    // read that throws leaves the old records.
    IDictionary<string, string> header = _Library.ReadFile (path, body);
    _body = body;
    _description = _Library.HeaderValue (header, "description");
    _parentName = _Library.HeaderValue (header, "parent");
    _stepparentName = _Library.HeaderValue (header, "stepparent");
    // Only the exact lowercase text true sets the flag; any other value clears it, including the
    // true left by the constructor.
    _partial = (_Library.HeaderValue (header, "partial") == "true");
    // No native code stands behind a locale read from the folder; any value but the sentinel
    // marks it loaded.
    _code = 0;
    GC.KeepAlive (this);
  }

  /// <summary>
  /// The body records of one kind, "datatype" or "definition"; for definitions, of one
  /// definition kind when dt is not null.
  /// </summary>
  internal IList<string[]> GetRecords (string kind, DefinitionType dt)
  {
    IList<string[]> records = new List<string[]>();
    foreach (string[] fields in _body)
    {
      // fields[0] is the record kind; the second field is compared with dt.Name only when a
      // definition kind is given. An empty record throws IndexOutOfRangeException.
      if (fields[0] == kind && (dt == null || fields[1] == dt.Name)) records.Add (fields);
    }
    return records;
  }

  internal uint GetDefinitionCount (DefinitionType dt)
  {
    return (uint)GetRecords ("definition", dt).Count;
  }

  internal string GetDefinitionName (DefinitionType dt, uint index)
  {
    // The name is the third field; an index at or past the count throws
    // ArgumentOutOfRangeException.
    return GetRecords ("definition", dt)[(int)index][2];
  }

  /// <summary>
  /// Leaves _code, _isoName, _qkb and _partial untouched, so after Dispose ISOName still answers
  /// and Reload can read the file again.
  /// </summary>
  private void Cleanup()
  {
    _body = new List<string[]>();
    _description = null;
    _parentName = null;
    _stepparentName = null;
  }

  internal _Locale (IQKB qkb, string isoName)
  {
    _partial = true;
    _code = uint.MaxValue;
    _isoName = isoName;
    _qkb = qkb;
    Load (isoName, false);
  }
  internal unsafe df_session* H { get { df_session* handle = ((_Session)Session).H; GC.KeepAlive (this); return handle; } }
  protected virtual void Dispose ([MarshalAs (UnmanagedType.U1)] bool disposing)
  {
    if (disposing) Cleanup();
  }

  public void Dispose()
  {
    Dispose (true);
    GC.SuppressFinalize (this);
    GC.KeepAlive (this);
  }
}
}
