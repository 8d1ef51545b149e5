using System;
using System.Collections.Generic;
using FendeVel.QKB.Vocab;

namespace FendeVel.QKB.Chopper
{
	/// <summary>
	/// Collection of chopper rules.
	/// </summary>
	/// <remarks>
	/// <p>Rules determine when to apply chopping operations</p>
	/// <p>Rules are chosen to apply by a technique of collation.  Each rule during construction
	/// chooses a character sequence to choose when it should be applied.  Character sequences are specified one character
	/// at a time until the sequence is complete.  Examples: 1, 12, 123.  Rules having this form collate
	/// in a hierarchy as (1(2(3))).</p>
	/// <p>Rules that have the same publicly known character sequence for terminal characters collate
	/// in unison at that terminal character node.  Example: 1, 2, 1, 2, 3, 3 collates to (1(1, 2)(2(3, 3)))</p>
	/// <p>Given the collated match sequence, each rule choice is then applied when the terminal
	/// character node is encountered.  For instance, rule 12 (as above) would be selected when
	/// the characters "12" are encountered.</p>
	/// <p>Given a match, it is possible for multiple rules to grab the match.  In such a case, one
	/// of the rules is chosen to execute depending on the rules application "mode."  There are
	/// several modes to chose from... look in Chopper.Mode for more information.</p>
	/// </remarks>
	/// <threadsafety>
	/// See the notes in the top-level _Session.cs for a discussion about
	/// threadsafety and locking.
	/// </threadsafety>
	internal partial class _Rules : IRules
	{
		private IChopper _chopper;
		/// <summary>
		/// The rules as the chopper holds them; Rules reads a copy of them.
		/// </summary>
		private List<IRule> _held;
		private bool _enabled;
		private string _initFlags;
		/// <summary>
		/// This is set to null after every rebuild, so the next read does not see the rule order
		/// from before the change.
		/// </summary>
		private IList<IRule> _rulesCache;

		// Additional Members
		//--------------------------------------------------

		/// <summary>
		/// Provide a typesafe IEnumerator interface for this collection.
		/// </summary>
		/// <returns>The enumerator requested.</returns>
		/// <seealso cref="IRules.GetEnumerator()"/>
		public virtual System.Collections.Generic.IEnumerator<IRule> GetEnumerator()
		{
			return new RuleEnumerator(this);
		}

		/// <summary>
		/// This allows you to get rule from the rule set.
		/// </summary>
		/// <param name='index'>Where the rule is stored.</param>
		/// <seealso cref="IRules.this[int]"/>
		public virtual IRule this[int index]
		{
			get
			{
				return this.Rules[index];
			}
			set
			{
				// As in Remove, only 0 through Count-1 names a rule to replace.
				if (((uint)index) >= this.Count)
				{
					throw new IndexOutOfRangeException("Invalid index: " + index);
				}
				IList<IRule> rules;

				{
					// The current rules are copied into a separate list first because Clear runs
					// next, and the rebuild below reads only from this copy.
					IList<IRule> mine = this.Rules;
					rules = new List<IRule>(mine.Count);
					using (System.Collections.Generic.IEnumerator<IRule> iter = mine.GetEnumerator())
					{
						while (iter.MoveNext())
						{
							rules.Add(iter.Current);
						}
					}
				}

				this.Clear();

				{
					int i = 0;
					// The rebuild keeps the old order but puts value in place of the rule at
					// index. Example: A, B, C with index 1 gives A, value, C.
					if (0 < rules.Count) do
					{
						if (i == index)
						{
							this.Add(value);
						}
						else
						{
							this.Add(rules[i]);
						}
						i = i + 1;
					}
					while (i < rules.Count);
				}

				this._rulesCache = null;
			}
		}  // property this



		/// <summary>
		/// Create a new Rule matching on text.
		/// </summary>
		/// <param name="regex">
		/// The text pattern to match on.
		/// </param>
		/// <param name="prereq">
		/// The chopping 'operation' that this rule is dependent upon.
		/// </param>
		/// <param name="flags">
		/// Any flags that should affect how regex is matched.  Must be a sequence
		/// of 'i', 'x', 's', 'm' or ' ' characters.  i = ignore case, x = ignore
		/// whitepace, s = every char matches '.', m = matches possible in the
		/// middle of a line (see boost::regex on-line documentation for info).
		/// </param>
		/// <param name="mode">
		/// The selection technique if two rules collide.
		/// </param>
		/// <param name="notes">
		/// An arbitrary string to associate with this rule.
		/// </param>
		/// <returns>
		/// The rule created.
		/// </returns>
		/// <seealso cref="IRules.Create(String,String,String,Int32,String)"/>
		public virtual IRegexRule Create(string regex, string prereq, string flags,
			IRule.ChopMode mode, string notes)
		{
			// This only builds the rule. The call does not add it to this collection; use Add or
			// Insert for that.
			return new _RegexRule(regex, prereq, flags, mode, notes);
		}

		/// <summary>
		/// Create a new Rule matching on a reference (expansion) vocabulary.
		/// </summary>
		/// <param name="vocab">
		/// The vocabulary to match against.
		/// </param>
		/// <param name="cat">
		/// The name of the category within that vocabulary to match.
		/// </param>
		/// <param name="shortest">
		/// Should the shortest match be selected?
		/// </param>
		/// <param name="prereq">
		/// The chopping operation this rule is dependent upon.
		/// </param>
		/// <param name="flags">
		/// Any flags that should affect how regex is matched.  Must be a sequence
		/// of 'i', 'x', 's', 'm' or ' ' characters.  i = ignore case, x = ignore
		/// whitepace, s = every char matches '.', m = matches possible in the
		/// middle of a line (see boost::regex on-line documentation for info).
		/// </param>
		/// <param name="mode">
		/// The selection technique if two rules collide.
		/// </param>
		/// <param name="notes">
		/// An arbitrary string to associate with this rule.
		/// </param>
		/// <returns>
		/// The rule created.
		/// </returns>
		/// <seealso cref="IRules.Create(IVocab,ICategory,Boolean,String,String,Int32,String)"/>
		public virtual IVocabRule Create(
			IVocab vocab, ICategory cat, bool shortest, string prereq,
			string flags, IRule.ChopMode mode, string notes)
		{
			// As with the regex overload, the rule is only built here and is not placed in the
			// collection.
			return new _VocabRule(vocab, cat, shortest, prereq, flags, mode, notes);
		}

		/// <summary>
		/// Insert an additional rule at a given location.
		/// </summary>
		/// <param name="index">
		/// Where to put rule.  E.g. 0 => front.
		/// </param>
		/// <param name="rule">
		/// The (new) rule to insert... Must not be null.  Must not be
		/// already in the collection.
		/// </param>
		/// <seealso cref="IRules.Insert(Int32,IRule)"/>
		public virtual void Insert(int index, IRule rule)
		{
			// Casting to uint turns a negative index into a value above Count, so one test rejects
			// both negatives and indexes past the end. Count itself is a valid position.
			if (((uint)index) > this.Count)
			{
				throw new IndexOutOfRangeException("Invalid index: " + index);
			}
			else if (index == ((int)this.Count))
			{
				// Inserting at Count is an append, so no rebuild is needed.
				this.Add(rule);
			}
			else
			{
				IList<IRule> rules;

				{
					// The snapshot is taken before Clear because the rebuild below reads only from
					// this copy.
					IList<IRule> mine = this.Rules;
					rules = new List<IRule>(mine.Count);
					using (System.Collections.Generic.IEnumerator<IRule> iter = mine.GetEnumerator())
					{
						while (iter.MoveNext())
						{
							rules.Add(iter.Current);
						}
					}
				}

				this.Clear();

				{
					int i = 0;
					using (System.Collections.Generic.IEnumerator<IRule> iter = rules.GetEnumerator())
					{
						while (iter.MoveNext())
						{
							IRule existing = iter.Current;
							// The new rule goes in just before the rule that currently sits at
							// index. Example: A, B, C with index 1 gives A, rule, B, C.
							if (i == index)
							{
								this.Add(rule);
							}
							this.Add(existing);
							i = i + 1;
						}
					}
				}
			}

			this._rulesCache = null;
		}

		/// <summary>
		/// Remove a given rule from rule collection.
		/// </summary>
		/// <param name="index">
		/// Where rule is currently located.
		/// </param>
		/// <returns>
		/// The removed rule is returned.
		/// </returns>
		/// <seealso cref="IRules.Remove(Int32)"/>
		public virtual IRule Remove(int index)
		{
			int i;

			int count = (int)this.Count;
			// Valid indexes are 0 through Count-1. Anything else throws before the collection is
			// touched.
			if (index < count && index >= 0)
			{
				IList<IRule> rules;

				{
					// The rules are copied first since Clear runs next and would leave nothing to
					// rebuild from.
					IList<IRule> mine = this.Rules;
					rules = new List<IRule>(count);
					using (System.Collections.Generic.IEnumerator<IRule> iter = mine.GetEnumerator())
					{
						while (iter.MoveNext())
						{
							rules.Add(iter.Current);
						}
					}
				}

				this.Clear();

				IRule removed = null;
				i = 0;
				if (0 < count) do
				{
					// Every rule is added back except the one at index, which is kept to return.
					// Example: A, B, C with index 1 returns B and leaves A, C.
					if (i == index)
					{
						removed = rules[i];
					}
					else
					{
						this.Add(rules[i]);
					}
					i = i + 1;
				}
				while (i < count);

				this._rulesCache = null;

				return removed;
			}
			else
			{
				throw new IndexOutOfRangeException("Invalid index: " + index);
			}
		}


		/// <seealso cref="IRules.Count"/>
		public virtual uint Count
		{
			get
			{
				return (uint)this.Rules.Count;
			}
		}

		/// <summary>
		/// While the rules are disabled, Chop splits by the table alone.
		/// </summary>
		/// <seealso cref="IRules.Enabled"/>
		public virtual bool Enabled
		{
			get
			{
				return this._enabled;
			}
			set
			{
				this._enabled = value;
				((_Chopper)this._chopper).Modified = true;
			}
		}

		/// <seealso cref="IRules.InitFlags"/>
		public virtual string InitFlags
		{
			get
			{
				return this._initFlags;
			}
			set
			{
				this._initFlags = value;
				((_Chopper)this._chopper).Modified = true;
			}
		}

		/// <seealso cref="IRules.Clear()"/>
		public virtual void Clear()
		{
			this._held.Clear();
			this.InvalidateCache();
			((_Chopper)this._chopper).Modified = true;
		}

		/// <summary>
		/// Appends a rule to the rule set.
		/// </summary>
		/// <seealso cref="IRules.Add(IRule)"/>
		public virtual void Add(IRule rule)
		{
			this._held.Add(rule);
			this.InvalidateCache();
			((_Chopper)this._chopper).Modified = true;
		}

		/// <summary>
		/// A copy of the rules in order, kept until the next change.
		/// </summary>
		private IList<IRule> Rules
		{
			get
			{
				if (this._rulesCache == null)
				{
					this._rulesCache = new List<IRule>(this._held);
				}
				return this._rulesCache;
			}
		}


		// DotNet Constructors / Destructors
		//--------------------------------------------------

		/// <remarks>
		/// For internal use only.
		/// </remarks>
		internal _Rules(IChopper chopper)
		{
			this._chopper = chopper;
			this._rulesCache = null;
			this._held = new List<IRule>();
			this._enabled = true;
			this._initFlags = "";
		}


		// Implementation
		//--------------------------------------------------

		/// <summary>
		/// Helper property for returning the underlying native session.
		/// </summary>
		protected unsafe df_session* H
		{
			get
			{
				return ((_Chopper)this._chopper).H;
			}
		}

		/// <summary>
		/// Helper property for returning an index code used both internally and externally.
		/// </summary>
		protected uint Index
		{
			get
			{
				return ((_Chopper)this._chopper).Index;
			}
		}

		/// <summary>
		/// Helper operation to stop rules from being cached.
		/// </summary>
		private void InvalidateCache()
		{
			this._rulesCache = null;
		}

		/// <summary>
		/// Non-generic enumerator for this collection.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}


		/// <summary>
		/// Dispose() calls Dispose(true)
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Implementation of serial destruction method.
		/// </summary>
		/// <param name="disposing">
		/// True if called directly through Dispose().
		/// </param>
		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
