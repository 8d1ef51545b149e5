/*
 * Declares a vocabulary of words and categories. Each word carries a list of category links, each
 * pairing a category with a likelihood, and IWords and ICategories look entries up by string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FendeVel.QKB.Vocab {
  public interface ICategories : IEnumerable<ICategory> {
    ICategory this[string name] { get; }

    uint Count { get; }

    void Add (ICategory category);

    [return: MarshalAs (UnmanagedType.U1)]
    bool Has (ICategory category);
    void Remove (ICategory category);
  }

  public interface IWordCategory : IDisposable {
    ICategory Category { get; }
    /// <summary>
    /// Likelihood here is the enum nested inside IVocab.
    /// </summary>
    IVocab.Likelihood Likelihood { get; }
  }

  public interface IWord : IDisposable {
    string Str { get; }
    IList<IWordCategory> Categories { get; }
    
    bool Removed { [return: MarshalAs (UnmanagedType.U1)] get; }
    
    /// <summary>
    /// Add takes both a category and a likelihood, matching the pair an IWordCategory exposes.
    /// </summary>
    void Add (ICategory cat, IVocab.Likelihood like);
    void Remove (ICategory cat);

    [return: MarshalAs (UnmanagedType.U1)]
    bool Has (ICategory cat);
    void Clear ();
  }

  public interface IWords : IEnumerable<IWord> {
    IWord this[string str] { get; }

    uint Count { get; }

    IWord Add (string str);

    [return: MarshalAs (UnmanagedType.U1)]
    bool Has (string str);
    void Remove (string str);
  }

  public interface IVocab : ILibrary, IEnumerable<IWord> {
    /// <summary>
    /// Default numbering gives VeryLow 0 through VeryHigh 4.
    /// </summary>
    enum Likelihood {
      VeryLow,
      Low,
      Medium,
      High,
      VeryHigh,
    }

    ICategories Categories { get; }
    IWords Words { get; }

    void Clear ();
  }
}
