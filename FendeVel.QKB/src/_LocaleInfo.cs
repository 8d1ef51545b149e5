/*
 * Holds a locale's ISO code, description and path, set once by the constructor and exposed through
 * read-only virtual properties, with a dispose pattern whose overridable step does no cleanup
 * here.
 */
namespace FendeVel.QKB {
    
        internal class _LocaleInfo : ILocaleInfo { 
            private string _iso ; 
            private string _desc ; 
            private string _path ; 
            public virtual string ISO { 
                get{ 
 return _iso ; 
} 
} 
            public virtual string Description { 
                get{ 
 return _desc ; 
} 
} 
            public virtual string Path { 
                get{ 
 return _path ; 
} 
} 
        /// <summary>
        /// Arguments are stored as given without checks, so a null passed in comes back from the
        /// matching property.
        /// </summary>
        internal _LocaleInfo( string  iso, string  desc, string  path ){ 
_iso = iso; 
_desc = desc; 
_path = path; 
return;} 
        protected virtual void Dispose( bool  disposing ){ 
return;} 
        public void Dispose( ){ 
this.Dispose(true); 
System.GC.SuppressFinalize(this); 
// KeepAlive keeps this object reachable until Dispose finishes.
System.GC.KeepAlive(this); 
return;} 
}
}
