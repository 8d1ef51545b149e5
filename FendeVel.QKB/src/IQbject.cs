/*
 * Declares what every knowledge-base object exposes: identity, type, owning locale and session,
 * unsaved-change state, and reload and save.
 */
using System;
using System.Runtime.InteropServices;

namespace FendeVel.QKB
{
public interface IQbject : IDisposable
{
  string Name { get; }
  string Description { get; }
  QbjectType Type { get; }
  QbjectSubtype Subtype { get; }
  ILocale Locale { get; }
  string Path { get; }
  bool Modified { [return: MarshalAs (UnmanagedType.U1)] get; }
  ISession Session { get; }
  void Reload();
  void Save();
} // interface IQbject
}
