/*
 * Declares a rule list for phonetic rewriting. Each IRule holds an expression, a substitution, a
 * priority and three flags, and points back to the IPhonetx that owns it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FendeVel.QKB.Phonetx {
  public interface IRule : IDisposable {
    string Expression { get; }
    string Substitution { get; }
    int Priority { get; }

    /// <summary>
    /// The U1 attribute makes each flag cross an interop boundary as a one-byte value.
    /// </summary>
    bool ResetFlag { [return: MarshalAs(UnmanagedType.U1)] get; }
    bool RewindFlag { [return: MarshalAs(UnmanagedType.U1)] get; }
    bool IgnoreFlag { [return: MarshalAs(UnmanagedType.U1)] get; }

    IPhonetx Phonetx { get; }
  }

  public interface IPhonetx : ILibrary, IEnumerable<IRule> {
    IRule this[int index] { get; }

    uint Count { get; }

    string Apply (string input);
    IRule Add (string expr, string subst, int priority, [MarshalAs (UnmanagedType.U1)]bool reset, [MarshalAs (UnmanagedType.U1)]bool rewind, [MarshalAs (UnmanagedType.U1)]bool ignore);
    void Move (IRule rule, IRule dest);
    void Remove (IRule rule);
    void Clear ();
  }
}
