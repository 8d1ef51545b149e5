/*
 * Declares a disposable host that opens a connection from an address string.
 */
using System;

namespace FendeVel.QKB
{
public interface IHost : IDisposable
{
  IConnection Connect (string address);
} // interface IHost
}
