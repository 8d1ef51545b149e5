/*
 * Declares a list of regex rules, each with a substitution, notes and a link back to its owning
 * IRegexlib, which exposes Apply, Add, Move and Remove over them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FendeVel.QKB.Regexlib {
  public interface IRule : IDisposable {
    string Regex { get; }
    string Substitution { get; }
    string Notes { get; }

    IRegexlib Regexlib { get; }

    [return:MarshalAs(UnmanagedType.U1)]
    bool Validate ();
  }

  public interface IRegexlib : ILibrary, System.Collections.Generic.IEnumerable<IRule> {
    IRule this[int index] { get; }

    uint Count { get; }

    string Apply (string input);
    IRule Add (string regex, string sub, string notes);
    void Move (IRule rule, IRule dest);
    void Remove (IRule rule);
  }
}
