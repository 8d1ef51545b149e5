/*
 * Declares a knowledge base opened within a session: its default locale, locale lookup, listings
 * of available locales and libraries, name checking and uppercasing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FendeVel.QKB
{
public interface IQKB : IDisposable
{
  ISession Session { get; }
  string DefaultLocaleName { get; set; }
  ILocale GetLocale (string isoName, [MarshalAs (UnmanagedType.U1)] bool load);
  IList<ILocaleInfo> GetAvailableLocaleInfo();
  IList<ILibraryInfo> GetAvailableLibraryInfo (LibraryType type);
  IList<ILibraryInfo> GetAvailableLibraryInfo (string locale, LibraryType type, [MarshalAs (UnmanagedType.U1)] bool inherit);
  ILibraryInfo GetAvailableLibraryInfoFor (string filename, LibraryType type);
  /// <summary>
  /// Nested in the interface and written as IQKB.CheckNameResult; CheckLibraryName returns one of
  /// its six values.
  /// </summary>
  enum CheckNameResult {OK, Too_Long, Empty, Illegal_Character, Duplicate, Error}
  IQKB.CheckNameResult CheckLibraryName (string name, LibraryType type);
  string GenericUppercase (string input);
} // interface IQKB
}
