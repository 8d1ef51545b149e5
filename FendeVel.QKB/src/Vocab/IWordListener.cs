/*
 * Declares an internal callback that is given a word when it is modified.
 */
using System;

namespace FendeVel.QKB.Vocab {
  interface IWordListener : IDisposable {
    void OnWordModified (IWord word);
  }
}
