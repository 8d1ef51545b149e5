using System;
using FendeVel.QKB.Vocab;

namespace FendeVel.QKB.Chopper
{
	/// <summary>
	/// An individual chopping rule.
	/// </summary>
	/// <remarks>
	/// <para>This class wraps the underlying native QKB API objects required by the .NET environment.</para>
	/// <para>
	/// Rules are read (as a set) from a rule table and represent decision points in chopping a
	/// given character stream.  Rules depend on certain chopping operations having been
	/// previously completed (e.g., "10" might depend on "1" having been applied first ... the
	/// rule with the "10" pattern would have "1" as its dependancy).  Collections of rules are
	/// combined and the "earliest" active rule (and a correct operation per rule mode) is
	/// triggered for any character sequence.
	/// </para>
	/// <para>Currently the QKB supports two different mechanisms for triggering chopping rules.
	/// They both operate independantly.  This class allows you to read the rules for each
	/// type.  A regular expression based rule lets you trigger an operation based on a character
	/// sequence given your regular expression.  A vocabulary based rule will trigger an
	/// operation anytime one of the names from a specified vocabulary appears in the
	/// character sequence.  This operation cannot be applied to a rule rule table (and vice
	/// versa).</para>
	/// <para>The following member chopping operations do not apply to the vocabulary rule types:
	/// Mode, Regex.</para>
	/// <para>For an explanation for what each member offers, see the documentation for the
	/// underlying native (C) qkbq_chopper_tables_rules_* functions.</para>
	/// </remarks>
	/// <threadsafety>
	/// <p>See the notes in the top-level _Session.cs for a discussion about
	/// threadsafety and locking.  This class also inherits the thread restrictions
	/// from its container.</p>
	/// </threadsafety>
	internal abstract class _Rule : IRule
	{
		/// <summary>
		/// All five fields are set once by the constructor and have no setters here, so a rule's
		/// values are fixed for its lifetime. To change one, create a new rule and put it in place
		/// through the rules collection.
		/// </summary>
		private IRule.RuleType _type;
		private IRule.ChopMode _mode;
		private string _prereq;
		private string _flags;
		private string _notes;

		// Public (DotNet) Properties
		//--------------------------------------------------

		/// <summary>
		/// Get the type of rule
		/// </summary>
		/// <value>See the rule_type enum for specific types</value>
		/// <remarks>
		/// This corresponds to the underlying native (C) member 
		/// qkbq_chopper_tables_rules_type.
		/// </remarks>
		/// <seealso cref="IRule.Type"/>
		/// <seealso cref="IRule.RuleType"/>
		public virtual IRule.RuleType Type
		{
			get
			{
				return this._type;
			}
		}

		/// <summary>
		/// Get name of an operation that should be triggered prior to this rule
		/// </summary>
		/// <value>
		/// Essentially, the "parent" operation.
		/// Table dependent.
		/// </value>
		/// <remarks>
		/// This corresponds to the underlying native (C) member 
		/// qkbq_chopper_tables_rules_prereq.  An empty collection is the same as a null value.
		/// </remarks>
		/// <seealso cref="IRule.Prereq"/>
		public virtual string Prereq
		{
			get
			{
				return this._prereq;
			}
		}

		/// <summary>
		/// Get flags associated with this rule.
		/// </summary>
		/// <value>This value is a space delimited collection of flags.  Perl regex (Boost implementaiton) and regex match flags are supported.  Zero length collections are allowed.</value>
		/// <remarks>
		/// The underlying native (C) member qkbq_chopper_tables_rules_flags can be set to none of the currently defined values.
		/// It is not clear how, given setting this member, one would not call the function because it would
		/// default to an empty string value.  A possible flag values: 'i' - case insensative regex compares; 'x' - ignore whitespace regex compare; 's' - '.' matches everything; 'm' - possible matches in the middle of a line.
		/// </remarks>
		/// <seealso cref="IRule.Flags"/>
		/// <seealso cref="System.Text.RegularExpressions"/>
		public virtual string Flags
		{
			get
			{
				return this._flags;
			}
		}

		/// <seealso cref="IRule.Mode"/>
		public virtual IRule.ChopMode Mode
		{
			get
			{
				return this._mode;
			}
		}

		/// <seealso cref="IRule.Notes"/>
		public virtual string Notes
		{
			get
			{
				return this._notes;
			}
		}


		// DotNet Constructors / Destructors
		//--------------------------------------------------

		/// <remarks>
		/// For internal use only.
		/// </remarks>
		protected _Rule(IRule.RuleType type, string prereq, string flags, IRule.ChopMode mode, string notes)
		{
			// The constructor is protected, so type is chosen by each subclass rather than by the
			// code that creates rules.
			this._type = type;
			this._mode = mode;
			// Values are stored as given. No check for null, empty or unsupported flag characters
			// is made here.
			this._prereq = prereq;
			this._flags = flags;
			this._notes = notes;
		}


		// Implementation
		//--------------------------------------------------

		/// <summary>
		/// Dispose() calls Dispose(true)
		/// </summary>
		public void Dispose()
		{
			// Dispose(bool) is empty in this class; subclasses that hold resources override it.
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
