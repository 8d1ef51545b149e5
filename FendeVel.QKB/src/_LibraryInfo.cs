using System;

namespace FendeVel.QKB
{
   /// <summary>
   /// .NET version of QKB v5 type dfqLibraryInfo_s
   /// </summary>
   internal class _LibraryInfo : ILibraryInfo
   {
      /// <summary>
      /// These fields are assigned only in the constructor and have no setters, so an instance
      /// never changes after it is built; the properties only return them.
      /// </summary>
      private string    _name;
      private string    _iso;
      private string    _path;
      private string    _owner;
      private string    _desc;
      private LibraryType _type;

#region Properties

      /// <summary>
      /// Name of the library.
      /// </summary>
      public virtual string Name { get { return _name; } }
      /// <summary>
      /// Language in 5 character IETF ISO format.
      /// </summary>
      public virtual string LocaleISO { get { return _iso; } }
      /// <summary>
      /// Full path to library on disk.
      /// </summary>
      public virtual string Path { get { return _path; } }
      /// <summary>
      /// Owner of the library.
      /// </summary>
      public virtual string Owner { get { return _owner; } }
      /// <summary>
      /// Library description.
      /// </summary>
      public virtual string Description { get { return _desc; } }
      /// <summary>
      /// Type of libraries.
      /// </summary>
      public virtual LibraryType Type { get { return _type; } }

#endregion

      /// <summary>
      /// Constructor. Initializes class.
      /// </summary>
      internal _LibraryInfo(string name, string iso, string path, string owner, string desc, LibraryType type)
      {
         // Arguments are stored as given, with no check: a null or empty value is kept and handed
         // back unchanged by its property, and iso is not checked against the five character
         // format.
         _name    = name;
         _iso     = iso;
         _path    = path;
         _owner   = owner;
         _desc    = desc;
         // A type value outside the defined LibraryType members is kept as is.
         _type    = type;
      }

      #region IDisposable Members

      /// <summary>
      /// Performs actions to clean up <see cref="_LibraryInfo" /> class information, including
      /// destroying objects, releasing memory, etc.
      /// </summary>
      protected virtual void Dispose(bool bDisposing)
      {
         // Since this class does not use any unmanaged resources,
         // we don't need to do anything.
      }

      /// <summary>
      /// Dispose object
      /// </summary>
      public void Dispose()
      {
         // Call our dispose
         this.Dispose(true);

         // Tell the world not to call our destructor when we've already cleaned ourselves up
         GC.SuppressFinalize(this);

         // Keep us alive until we're ready to be destroyed
         GC.KeepAlive(this);
      }

      #endregion
   }
}
