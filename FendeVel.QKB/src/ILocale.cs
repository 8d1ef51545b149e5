/*
 * Declares a locale of the knowledge base: its place among parent, grandparent and stepparent
 * locales, and the creation and lookup of the datatypes, definitions and libraries it holds. In
 * _Locale, an inherit of true makes lookups continue up the Parent chain; single lookups stop at
 * the first locale that has the object, while list lookups gather from each ancestor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FendeVel.QKB
{
public interface ILocale : IDisposable
{
  bool IsPartial { [return: MarshalAs (UnmanagedType.U1)] get; }
  bool IsDefault { [return: MarshalAs (UnmanagedType.U1)] get; }
  string ISOName { get; }
  string Description { get; }
  ILocale Parent { get; }
  ILocale Grandparent { get; }
  ILocale Stepparent { get; }
  IQKB QKB { get; }
  ISession Session { get; }
  void Reload();
  IDatatype CreateDatatype (string name);
  IDatatype GetDatatype (string name, [MarshalAs (UnmanagedType.U1)] bool inherit);
  IList<IDatatype> GetDatatypes ([MarshalAs (UnmanagedType.U1)] bool inherit);
  IDefinition CreateDefinition (string name, DefinitionType type);
  IDefinition GetDefinition (string name, DefinitionType type, [MarshalAs (UnmanagedType.U1)] bool inherit);
  IList<IDefinition> GetDefinitions (DefinitionType type, [MarshalAs (UnmanagedType.U1)] bool inherit);
  IList<IDefinition> GetDefinitions ([MarshalAs (UnmanagedType.U1)] bool inherit);
  ILibrary CreateLibrary (string name, string frName, string desc, LibraryType type);
  void DeleteLibrary (string name, LibraryType type);
  ILibrary GetLibrary (string name, LibraryType type, [MarshalAs (UnmanagedType.U1)] bool inherit);
  /// <summary>
  /// In _Locale, existingName is searched for as in GetLibrary, and the copy is given newName and
  /// newFrName.
  /// </summary>
  ILibrary DuplicateLibrary (string existingName, string newName, string newFrName, LibraryType type, [MarshalAs (UnmanagedType.U1)] bool inherit);
  IList<ILibrary> GetLibraries (LibraryType type, [MarshalAs (UnmanagedType.U1)] bool inherit);
  IList<ILibrary> GetLibraries ([MarshalAs (UnmanagedType.U1)] bool inherit);
} // interface ILocale
}
