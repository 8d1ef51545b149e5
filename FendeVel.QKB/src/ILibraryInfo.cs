/*
 * Declares read-only facts about one library file: name, locale, path, owner, description, type.
 */
using System;

namespace FendeVel.QKB
{
public interface ILibraryInfo : IDisposable
{
  string Name { get; }
  string LocaleISO { get; }
  string Path { get; }
  string Owner { get; }
  string Description { get; }
  LibraryType Type { get; }
} // interface ILibraryInfo
}
