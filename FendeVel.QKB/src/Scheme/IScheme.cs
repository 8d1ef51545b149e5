/*
 * Declares a scheme of data-to-standard entries with option flags, a match definition and a
 * sensitivity setting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FendeVel.QKB.Scheme {
  public interface IEntry : IDisposable {
    string Data     { get; }
    string Standard { get; }
  }

  public interface IScheme : ILibrary, IEnumerable<IEntry> {
    /// <summary>
    /// Members take default numbering in order, so Element is 0 and DMEI is 10.
    /// </summary>
    enum Option {
      Element,
      CaseIns,
      MatchDefn,
      MultiStd,
      UpperCase,
      LowerCase,
      ProperCase,
      NoTrim,
      AllowDups,
      UseMetaOpts,
      DMEI,
    }
    
    /// <summary>
    /// Item access is declared as explicit get_Item and set_Item methods rather than as indexers.
    /// One get_Item looks up by index and the other by data string.
    /// </summary>
    IEntry get_Item (int index);
    string get_Item (string data);
    void set_Item (string data, string standard);

    uint Count { get; }

    bool BatchMode { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs (UnmanagedType.U1)]set; }

    IMatchDefn MatchDefn { get; set; }

    uint Sensitivity { get; set; }

    [IndexerName ("Options")]
    bool this[Option option] { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs (UnmanagedType.U1)]set; }

    void Clear();
    void Add (string data, string standard);
    void Remove (string data);

    [return: MarshalAs (UnmanagedType.U1)]
    bool Has (string data);
  }
}
