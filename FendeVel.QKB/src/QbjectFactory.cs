/*
 * Builds, caches and removes a session's knowledge base objects, keyed by locale, object type,
 * subtype and name. Get returns a cached object, or builds one through Make and keeps it only when
 * CanLoad agrees and Load succeeds. New builds an empty object through Create instead of Load.
 * Lookup creates any missing level of the nested cache on first use. Duplicate saves a library
 * under a new name and reads it back through Get, while Remove and RemoveFromCache unload an
 * object and drop it from the cache.
 */
namespace FendeVel.QKB
{
	using System;
	using System.Runtime.InteropServices;
	using System.Collections;
	using System.Collections.Generic;
	
	
	using FendeVel.QKB.Chopper;
	using FendeVel.QKB.Grammar;
	using FendeVel.QKB.Phonetx;
	using FendeVel.QKB.Regexlib;
	using FendeVel.QKB.Scheme;
	using FendeVel.QKB.Vocab;
	
	internal class QbjectFactory : IDisposable
	{
		/// <summary>
		/// Passed to every object that Make builds.
		/// </summary>
		private ISession _session;
		/// <summary>
		/// Nested cache from locale to type to subtype to name; Dispose sets it to null.
		/// </summary>
		private Dictionary<ILocale, Dictionary<QbjectType, Dictionary<QbjectSubtype, Dictionary<string, IQbject>>>> _repo;

		internal QbjectFactory(ISession session)
		{
			this._session = session;
			this._repo = new Dictionary<ILocale, Dictionary<QbjectType, Dictionary<QbjectSubtype, Dictionary<string, IQbject>>>>();
		}
		
		/// <summary>
		/// Returns null for a null or empty name, for a name starting with '\0', or when CanLoad
		/// says no. An unloadable object is not cached, so a later call tries again.
		/// </summary>
		internal IQbject Get(ILocale locale, QbjectType type, QbjectSubtype subtype, string name)
		{	
			IQbject result = null;
			
			if(!string.IsNullOrEmpty(name) && name[0] != '\0')
			{
				IDictionary<string, IQbject> lookup = Lookup(locale, type, subtype);
				
				if(!(lookup.TryGetValue(name, out result)))
				{
					result = this.Make(locale, type, subtype, name);
					
					_Qbject qbject = (_Qbject)result;
					
					if(!qbject.CanLoad())
					{
						result = null;
						GC.KeepAlive(this);
						return result;
					}
					
					 // Load runs before the object is cached, so if it throws, no half-loaded
					 // entry remains.
					 qbject.Load();
					
					lookup[name] = result;
				}
			}
			
			GC.KeepAlive(this);
			return result;
		}
		
		/// <summary>
		/// Expects a library, because the cast to _Library throws for any other object. The copy
		/// lands in the same folder as the original.
		/// </summary>
		internal IQbject Duplicate(ILocale locale, QbjectType type, QbjectSubtype subtype, string existingName, string newName, string newFrName)
		{
			IQbject qbj = this.Get(locale, type, subtype, existingName);
			
			// Keeps the directory part of the path, with this machine's separator. For example,
			// "kb/chopinfo/lib.qkb" gives "kb/chopinfo".
			string newPath = System.IO.Path.GetDirectoryName(qbj.Path);
			
			((_Library)qbj).SaveAs(newPath, newName, newFrName, qbj.Description);
			
			// This runs after SaveAs, which still needs the loaded original's content. The old
			// name is unloaded, and the final Get reads the new file.
			RemoveFromCache(locale, type, subtype, existingName);
			
			return this.Get(locale, type, subtype, newName);
		}
		
		/// <summary>
		/// Only the cache is checked for the name. Create sets up an empty object without reading
		/// any file, and Add cannot hit a duplicate because the name was just found absent.
		/// </summary>
		internal IQbject New(ILocale locale, QbjectType type, QbjectSubtype subtype, string name)
		{
			IQbject result = null;
			IDictionary<string, IQbject> lookup = Lookup(locale, type, subtype);
			
			if(lookup.TryGetValue(name, out result))
			{
				throw new QKBException("Object already exists!");
			}
			
			result = Make(locale, type, subtype, name);
			
			_Qbject qbject = (_Qbject)result;
			
			qbject.Create();
			
			lookup.Add(name, result);
			
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Same steps as RemoveFromCache: throws QKBException for a name not in the cache, unloads
		/// the object, then drops its entry.
		/// </summary>
		internal void Remove(ILocale locale, QbjectType type, QbjectSubtype subtype, string name)
		{
			IDictionary<string, IQbject> lookup = Lookup(locale, type, subtype);
			IQbject qbject;
			if(!(lookup.TryGetValue(name, out qbject)))
			{
				throw new QKBException("Object " + name + " does not already exist!");
			}
			
			((_Qbject)qbject).Unload();
			
			if(!lookup.Remove(name))
			{
				throw new QKBException("Error deleting " + name);
			}
			
			GC.KeepAlive(this);
		}
		
		internal void RemoveFromCache(ILocale locale, QbjectType type, QbjectSubtype subtype, string name)
		{
			IDictionary<string, IQbject > lookup = Lookup(locale, type, subtype);
			
			IQbject qbject;
			if(!(lookup.TryGetValue(name, out qbject)))
			{
				throw new QKBException("Object " + name + " does not already exist!");
			}
			
			((_Qbject)qbject).Unload();
			
			if(!lookup.Remove(name))
			{
				throw new QKBException("Error deleting " + name);
			}
			
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Each missing level is created and stored, so the result is never null. A first call for
		/// a locale adds three empty dictionaries.
		/// </summary>
		protected Dictionary<string, IQbject> Lookup(ILocale locale, QbjectType type, QbjectSubtype subtype)
		{	
			Dictionary<QbjectSubtype, Dictionary<string, IQbject>> bySubtype = null;
			Dictionary<QbjectType, Dictionary<QbjectSubtype, Dictionary<string, IQbject>>> byType = null;
			Dictionary<string, IQbject> result = null;
			
			if(!(this._repo.TryGetValue(locale, out byType)))
			{
				byType = new Dictionary<QbjectType, Dictionary<QbjectSubtype, Dictionary<string, IQbject>>>();
				this._repo[locale] = byType;
			}
			
			if(!(byType.TryGetValue(type, out bySubtype)))
			{
				bySubtype = new Dictionary<QbjectSubtype, Dictionary<string, IQbject>>();
				byType[type] = bySubtype;
			}
			
			// A datatype has no subtype; its objects are kept under one stand-in key.
			QbjectSubtype key = subtype ?? NoSubtype.Key;
			// Dictionary throws ArgumentNullException on a null key, so a null subtype must be
			// swapped before the lookup.
			if(!(bySubtype.TryGetValue(key, out result)))
			{
				result = new Dictionary<string, IQbject>();
				bySubtype[key] = result;
			}
			
			GC.KeepAlive(this);
			return result;
		}
		
		/// <summary>
		/// Datatypes ignore subtype. An unknown type, or a subtype that MakeLibrary or
		/// MakeDefinition does not match, ends in QKBException.
		/// </summary>
		protected IQbject Make(ILocale locale, QbjectType type, QbjectSubtype subtype, string name)
		{	
			IQbject result = null;
			
			if((type == QbjectType.Library))
			{
				result = MakeLibrary(locale, subtype, name);
			}
			else if((type == QbjectType.Definition))
			{
				result = MakeDefinition(locale, subtype, name);
			}
			else if((type == QbjectType.Datatype))
			{
				result = new _Datatype(this._session, name, locale);
			}
			
			if(result == null)
			{
				throw new QKBException("Invalid object type.");
			}
			
			return result;
		}
		
		/// <summary>
		/// Matches subtype against the six library kinds; any other value gives null.
		/// </summary>
		protected ILibrary MakeLibrary(ILocale locale, QbjectSubtype subtype, string name)
		{	
			if((subtype == LibraryType.Chopper))
			{
				GC.KeepAlive(this);
				return new FendeVel.QKB.Chopper._Chopper(this._session, name, locale);
			}
			else if((subtype == LibraryType.Grammar))
			{
				GC.KeepAlive(this);
				return new FendeVel.QKB.Grammar._Grammar(this._session, name, locale);
			}
			else if((subtype == LibraryType.Phonetx))
			{
				GC.KeepAlive(this);
				return new FendeVel.QKB.Phonetx._Phonetx(this._session, name, locale);
			}
			else if((subtype == LibraryType.Regex))
			{
				GC.KeepAlive(this);
				return new FendeVel.QKB.Regexlib._Regexlib(this._session, name, locale);
			}
			else if((subtype == LibraryType.Scheme))
			{
				GC.KeepAlive(this);
				return new FendeVel.QKB.Scheme._Scheme(this._session, name, locale);
			}
			else if((subtype == LibraryType.Vocab))
			{
				GC.KeepAlive(this);
				return new FendeVel.QKB.Vocab._Vocab(this._session, name, locale);
			}
			
			return null;
		}
		
		/// <summary>
		/// Matches subtype against the ten definition kinds; any other value gives null.
		/// </summary>
		protected IDefinition MakeDefinition(ILocale locale, QbjectSubtype subtype, string name)
		{	
			if((subtype == DefinitionType.Case))
			{
				GC.KeepAlive(this);
				return new _CaseDefn(this._session, name, locale);
			}
			else if((subtype == DefinitionType.Extraction))
			{
				GC.KeepAlive(this);
				return new _ExtractionDefn(this._session, name, locale);
			}
			else if((subtype == DefinitionType.Gender))
			{
				GC.KeepAlive(this);
				return new _GenderDefn(this._session, name, locale);
			}
			else if((subtype == DefinitionType.Identification))
			{
				GC.KeepAlive(this);
				return new _IdentificationDefn(this._session, name, locale);
			}
			else if((subtype == DefinitionType.LanguageGuess))
			{
				GC.KeepAlive(this);
				return new _LanguageGuessDefn(this._session, name, locale);
			}
			else if((subtype == DefinitionType.LocaleGuess))
			{
				GC.KeepAlive(this);
				return new _LocaleGuessDefn(this._session, name, locale);
			}
			else if((subtype == DefinitionType.Match))
			{
				GC.KeepAlive(this);
				return new _MatchDefn(this._session, name, locale);
			}
			else if((subtype == DefinitionType.Pattern))
			{
				GC.KeepAlive(this);
				return new _PatternDefn(this._session, name, locale);
			}
			else if((subtype == DefinitionType.Parse))
			{
				GC.KeepAlive(this);
				return new _ParseDefn(this._session, name, locale);
			}
			else if((subtype == DefinitionType.Standardization))
			{
				GC.KeepAlive(this);
				return new _StandardizationDefn(this._session, name, locale);
			}
			
			return null;
		}
		
		protected IDatatype MakeDatatype(ILocale locale, string name)
		{	
			return new _Datatype(this._session, name, locale);
		}
		
		/// <summary>
		/// Has ID -1 and a null Name; being private, it can only serve as Lookup's key.
		/// </summary>
		private sealed class NoSubtype : QbjectSubtype
		{
			internal static readonly QbjectSubtype Key = new NoSubtype();
			public override int ID => -1;
			public override string Name => null;
		}
		
		private void ReleaseRepository()
		{
			this._repo = null;
		}
		
		
		/// <summary>
		/// Drops the cache reference without unloading or disposing the cached objects.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
			{
				this.ReleaseRepository();
			}
		}
		
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}
