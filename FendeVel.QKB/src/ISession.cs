/*
 * Declares a session, editable or read-only, with its knowledge base, active locale and
 * connection.
 */
using System;
using System.Runtime.InteropServices;

namespace FendeVel.QKB
{
public interface ISession : IDisposable
{
  bool IsEdit { [return: MarshalAs (UnmanagedType.U1)] get; }
  IQKB QKB { get; }
  ILocale ActiveLocale { get; set; }
  IConnection Connection { get; }
} // interface ISession
}
