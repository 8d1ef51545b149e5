using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Permissions;

using FendeVel.QKB;

namespace FendeVel.QKB.Regexlib
{
	/// <summary>
	/// Library of regular-expression substitution rules. It follows the same rules as the phonetic
	/// library: ordered list, and every change clears Prepared, sets Modified and invalidates live
	/// enumerators.
	/// </summary>
	internal class _Regexlib : _Library, IRegexlib
	{
		// - Private Instance Fields -
#region Private Instance Fields

		private IList<IRule> _rules;
		/// <summary>
		/// Weak references, so the library does not keep handed-out enumerators alive. Dead entries
		/// are pruned in GetEnumerator.
		/// </summary>
		private IList<WeakReference> _enums;
		private bool _prepared;

#endregion Private Instance Fields



		// - Public Instance Properties -
#region Public Instance Properties

		public override string FriendlyName
		{
			get
			{
				// A saved, loaded library reads its name from the knowledge base. A new or
				// unloaded one uses the cached _frName. A null name gives the empty string.
				if(!this.New && this.IsLoaded())
				{
					string name = this.Locale.QKB.GetAvailableLibraryInfoFor(this.Name, (LibraryType)this.Subtype)?.Name;

					if(name != null)
					{
						return name;
					}
				}
				else if(this._frName != null)
				{
					return this._frName;
				}

				// return the empty string if anything fails
				return "";
			}
		}
		
		public override string Description
		{
			get 
			{
				string tmp = null;

				if(!this.New && this.IsLoaded())
				{
                    // The info lookup may return null, so this is checked before reading
                    // Description.
                    ILibraryInfo libInfo = this.Locale.QKB.GetAvailableLibraryInfoFor(this.Name, (LibraryType)this.Subtype);
                    if (libInfo != null)
                        tmp = libInfo.Description;
				
				}
				else
				{
					tmp = this._description;
				}
				
				// return the empty string if anything fails
				return (tmp == null) ? "" : tmp;
			}
		}

		public override string Owner
		{
			get 
			{
				string tmp;
				// Same source choice as the other properties. A null owner becomes the empty
				// string.
				if(!this.New && this.IsLoaded())
				{
					tmp = this.Locale.QKB.GetAvailableLibraryInfoFor(this.Name, (LibraryType)this.Subtype)?.Owner;
				}
				else
				{
					tmp = this._owner;
				}
				
				// return the empty string if anything fails
				return (tmp == null) ? "" : tmp;
			}
		}

#endregion Public Instance Properties



		// - IRegexlib Interface Implementation -
#region IRegexlib Interface Implementation

		// - Public Instance Methods -
#region Public Instance Methods
		public virtual IEnumerator<IRule> GetEnumerator()
		{
			// Make sure the list is initialized.
			if (this._enums == null)
			{
				this._enums = new List<WeakReference>();
			}

			// Garbage collect any dead (no-longer-in-scope) enumerators.
			if (this._enums.Count > 0)
			{
				// Dead entries are gathered first, because the list cannot be changed while
				// foreach is iterating it.
				IList<WeakReference> removals = new List<WeakReference>();

				foreach (WeakReference wr in this._enums)
				{
					if (wr.Target == null)
					{
						// A garbage collection on an enumerator likely just happened.
						// Need to remove it.
						removals.Add(wr);
					}
				}

				foreach (WeakReference re in removals)
				{
					this._enums.Remove(re);
				}
			}
			
			// Create a new enumerator and add it to the list.
			IEnumerator<IRule> e = new Enumerator(this);
			WeakReference we = new WeakReference(e);
			// Registration lets a later Add, Move or Remove invalidate this enumerator.
			this._enums.Add(we);

			// Give back the enumerator.
			GC.KeepAlive(this);
			return e;
		}

		public virtual IRule this[int index]
		{
			get
			{
				// An out-of-range index throws from the underlying list.
				IRule rule = this._rules[index];

				GC.KeepAlive(this);
				return rule;
			}
		}

		public virtual uint Count
		{
			get
			{
				int length = this._rules.Count;

				GC.KeepAlive(this);
				return (uint) length;
			}
		}

		public virtual IRule Add(string regex, 
							string subst, 
							string notes)
		{
			IRule rule = new _Rule(this, 
								   regex,
								   subst,
								   notes);

			// The rule checks itself before it is stored. A failing rule leaves the list and the
			// flags unchanged.
			if(!rule.Validate())
			{
				throw new QKBException("Rule is invalid.");
			}

			this._rules.Add(rule);
			this.Prepared = false;
			this.Modified = true;
			this.InvalidateEnumerators();

			return rule;
		}

		public virtual void Move(IRule rule, IRule dest)
		{
			// The source must already be in this library before any destination lookup is done.
			int index = this._rules.IndexOf(rule);

			if(index == -1)
			{
				throw new QKBException("Could not locate source rule.");
			}

			index = this._rules.Count - 1;
			
			// A null destination moves the rule to the end: the last index once it is removed.
			if(dest != null)
			{
				index = this._rules.IndexOf(dest);
				
				if(index == -1)
				{
					throw new QKBException("Could not locate destination rule.");
				}

				// Removing a rule that stands before its destination moves the destination
				// one place up; the rule goes in just before it.
				if(this._rules.IndexOf(rule) < index)
				{
					index--;
				}
			}

			this._rules.Remove(rule);
			this._rules.Insert(index, rule);

			this.Modified = true;
			this.Prepared = false;
			this.InvalidateEnumerators();
		}

		public virtual void Remove(IRule rule)
		{
			// A rule that is not in the list raises an exception, and the flags stay unchanged.
			if(!this._rules.Remove(rule))
			{
				throw new QKBException("Could not locate rule to remove.");
			}

			this.Modified = true;
			this.Prepared = false;
			this.InvalidateEnumerators();
		}


		/// <summary>
		/// Replaces the matches of each rule's expression by its substitution, in list order.
		/// </summary>
		public virtual string Apply(string input)
		{
			string text = input;
			foreach(IRule rule in this._rules)
			{
				text = System.Text.RegularExpressions.Regex.Replace(text, rule.Regex, rule.Substitution);
			}

			GC.KeepAlive(this);
			return text;
		}

#endregion Public Instance Methods
#endregion IRegexlib Interface Implementation



		// - Friend Constructors -
#region Friend Constructors
		internal _Regexlib(ISession session, string name, ILocale loc) :
			base(session, name, loc, LibraryType.Regex)
		{
			bool success = false;

			try
			{
				// If this throws, the finally block disposes the base so that no half-built
				// library remains.
				this._rules = new List<IRule>();

				success = true;
			}
			finally
			{
				if(!success)
				{base.Dispose(true);}
			}
		}
#endregion Friend Constructors



		// - Private Instance Methods -
#region Private Instance Methods
		private void ReleaseResources()
		{
			// No more acknowledging dependent objects
			this._rules = null;
			this._enums = null;

			// Free strings
			this._owner = null;
			this._description = null;
			this._frName = null;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool CanLoad()
		{
			// Only a library that this locale holds is kept by the factory.
			return this.HeldByLocale();
		}

		/// <summary>
		/// Reads "rule", expression, substitution and notes.
		/// </summary>
		protected override void ReadBody(IList<string[]> records)
		{
			this._rules.Clear();
			foreach(string[] fields in records)
			{
				if(fields[0] == "rule")
				{
					this._rules.Add(new _Rule(this, fields[1], fields[2], fields[3]));
				}
			}
			this.Prepared = false;
			this.InvalidateEnumerators();
		}

		protected override IList<string[]> WriteBody()
		{
			IList<string[]> records = new List<string[]>();
			foreach(IRule rule in this._rules)
			{
				records.Add(new string[] { "rule", rule.Regex, rule.Substitution, rule.Notes });
			}
			return records;
		}

		protected bool Prepared
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return this._prepared; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { this._prepared = value; }
		}

		private void InvalidateEnumerators()
		{
			IList<WeakReference> temp = this._enums;
			if (temp != null)
			{
				foreach(WeakReference wr in temp)
				{
					// Target is read once, because collection can clear it at any moment.
					Enumerator en = (Enumerator)wr.Target;
					if (en != null)
					{ 
						en.Invalidate(); 
					}
				}
				GC.KeepAlive(this);
			}
		}

#endregion Private Instance Methods

		// - IEnumerable Implementation -
#region IEnumerable Implementation
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
#endregion IEnumerable Implementation



		// - Protected Instance Methods -
#region Protected Instance Methods
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
			// Fields are released only when disposing explicitly. The base is disposed in every
			// case.
			if(disposing)
			{
				try
				{
					this.ReleaseResources();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
#endregion Protected Instance Methods

	}
}
