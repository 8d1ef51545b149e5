/*
 * Declares descriptive data about an available locale: ISO code, description, path.
 */
using System;

namespace FendeVel.QKB
{
public interface ILocaleInfo : IDisposable
{
  string ISO { get; }
  string Description { get; }
  string Path { get; }
} // interface ILocaleInfo
}
