/*
 * Declares a connection that opens edit or read-only sessions and exposes its host.
 */
using System;
using System.Runtime.InteropServices;

namespace FendeVel.QKB
{
public interface IConnection : IDisposable
{
  ISession CreateSession ([MarshalAs (UnmanagedType.U1)] bool edit);
  IHost Host { get; }
} // interface IConnection
}
