using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text.RegularExpressions;

using FendeVel.QKB;

namespace FendeVel.QKB.Phonetx
{
	/// <summary>
	/// Library of phonetic rules. The rule list keeps insertion order, which Move can change. Every
	/// change clears Prepared, sets Modified and invalidates any live enumerators.
	/// </summary>
	internal class _Phonetx : _Library, IPhonetx
	{
		// - Private Instance Fields -
#region Private Instance Fields

		private IList<IRule> _rules;
		/// <summary>
		/// Weak references, so the library does not keep handed-out enumerators alive. Entries
		/// whose target has been collected are pruned on the next GetEnumerator call.
		/// </summary>
		private IList<WeakReference> _enums;
		private bool _prepared;
		/// <summary>
		/// The rules' expressions compiled in list order, valid while Prepared holds.
		/// </summary>
		private IList<Regex> _compiled;
		/// <summary>
		/// The most rule applications one Apply makes, so rewind and reset flags cannot loop
		/// forever.
		/// </summary>
		private const int MaxPasses = 1000;

#endregion Private Instance Fields



		// - Public Instance Properties -
#region Public Instance Properties

		public override string FriendlyName
		{
			get
			{
				// A saved, loaded library takes its name from the knowledge base's library info. A
				// new or unloaded one uses the cached _frName.
				if(!this.New && this.IsLoaded())
				{
					string name = this.Locale.QKB.GetAvailableLibraryInfoFor(this.Name, (LibraryType)this.Subtype)?.Name;

					// A null name from the library info falls through to the empty string. It does
					// not fall back to _frName.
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
				// Same source choice as FriendlyName. A null owner from either source becomes the
				// empty string.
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



		// - IPhonetx Interface Implementation -
#region IPhonetx Interface Implementation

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
				// Dead entries are collected into a separate list first, because removing from
				// _enums while iterating it would throw.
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
			// The new enumerator is registered so that a later Add, Move or Remove can invalidate
			// it.
			WeakReference we = new WeakReference(e);
			this._enums.Add(we);

			// Give back the enumerator.
			GC.KeepAlive(this);
			return e;
		}

		public virtual IRule this[int index]
		{
			get
			{
				// The index is passed straight to the list, so an out-of-range index throws from
				// the list itself.
				IRule result = this._rules[index];

				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual uint Count
		{
			get
			{
				int length = this._rules.Count;

				GC.KeepAlive(this);
				// The list count is never negative, so this cast cannot wrap.
				return (uint) length;
			}
		}

		public virtual IRule Add(string expr,
						   string subst,
						   int priority,
						   [MarshalAs(UnmanagedType.U1)] bool reset,
						   [MarshalAs(UnmanagedType.U1)] bool rewind,
						   [MarshalAs(UnmanagedType.U1)] bool ignore)
		{
			IRule rule = new _Rule(this, 
								   expr,
								   subst,
								   priority,
								   reset,
								   rewind,
								   ignore);

			// Validity is checked before the rule is stored, so an invalid rule never enters the
			// list and no state flags change.
			if(!((_Rule) rule).Valid)
			{
				throw new QKBException("Rule is invalid.");
			}

			this._rules.Add(rule);
			// Any change to the rule set means the prepared form is stale and live enumerators
			// must stop.
			this.Prepared = false;
			this.Modified = true;
			this.InvalidateEnumerators();

			return rule;
		}

		public virtual void Move(IRule rule, IRule dest)
		{
			// The source must already be in this library.
			int index = this._rules.IndexOf(rule);

			if(index == -1)
			{
				throw new QKBException("Could not locate source rule.");
			}

			index = this._rules.Count - 1;
			
			// A null destination moves the rule to the end: the last index once the rule is
			// removed.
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
			// Remove reports failure by return value, which is turned into an exception here. The
			// state flags change only on success.
			if(!this._rules.Remove(rule))
			{
				throw new QKBException("Could not locate rule to remove.");
			}

			this.Modified = true;
			this.Prepared = false;
			this.InvalidateEnumerators();
		}

		/// <summary>
		/// Applies the rules in list order, each replacing the matches of its expression. A rule
		/// that changed the text is applied again with its rewind flag, or starts the rules over
		/// with its reset flag; the ignore flag matches without regard to case.
		/// </summary>
		public virtual string Apply(string input)
		{
			if(!this.Prepared)
			{
				this._compiled = new List<Regex>();
				foreach(IRule rule in this._rules)
				{
					this._compiled.Add(new Regex(rule.Expression, rule.IgnoreFlag ? RegexOptions.IgnoreCase | RegexOptions.CultureInvariant : RegexOptions.None));
				}
				this.Prepared = true;
			}

			string text = input;
			int index = 0;
			for(int pass = 0; pass < MaxPasses && index < this._rules.Count; pass++)
			{
				IRule rule = this._rules[index];
				string result = this._compiled[index].Replace(text, rule.Substitution);
				bool changed = (result != text);
				text = result;
				if(changed && rule.ResetFlag)
				{
					index = 0;
				}
				else if(!(changed && rule.RewindFlag))
				{
					index++;
				}
			}

			GC.KeepAlive(this);
			return text;
		}

		public virtual void Clear()
		{
			this._rules.Clear();

			this.Modified = true;
			this.Prepared = false;
			this.InvalidateEnumerators();
		}

#endregion Public Instance Methods

#endregion IPhonetx Interface Implementation



		// - Friend Constructors -
#region Friend Constructors
		internal _Phonetx(ISession session, string name, ILocale loc) :
			base(session, name, loc, LibraryType.Phonetx)
		{
			bool success = false;

			try
			{
				// If list creation throws, the finally block disposes the base so that no
				// half-built library is left holding resources.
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
		/// Reads "rule", expression, substitution, priority and the flags as InternalFlags gives
		/// them.
		/// </summary>
		protected override void ReadBody(IList<string[]> records)
		{
			this._rules.Clear();
			foreach(string[] fields in records)
			{
				if(fields[0] == "rule")
				{
					uint flags = uint.Parse(fields[4]);
					this._rules.Add(new _Rule(this, fields[1], fields[2], int.Parse(fields[3]), (flags & 1) != 0, (flags & 2) != 0, (flags & 4) != 0));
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
				records.Add(new string[] { "rule", rule.Expression, rule.Substitution, rule.Priority.ToString(), ((_Rule)rule).InternalFlags.ToString() });
			}
			return records;
		}

		private void InvalidateEnumerators()
		{
			IList<WeakReference> temp = this._enums;
			if (temp != null)
			{
				foreach(WeakReference wr in temp)
				{
					// Target is read once into a local, because it can become null between a check
					// and a second read.
					Enumerator en = (Enumerator)wr.Target;
					if (en != null)
					{ 
						en.Invalidate(); 
					}
				}
				GC.KeepAlive(this);
			}
		}

		private bool Prepared
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return this._prepared; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { this._prepared = value; }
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
			// Managed fields are released only on an explicit dispose. The base is disposed in
			// every case, even if the release throws.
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
