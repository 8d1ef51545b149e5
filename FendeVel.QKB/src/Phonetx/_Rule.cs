/*
 * Holds one phonetic rule: an expression, its substitution, a priority and three flags. The
 * constructor sets all of them, and afterwards they change only through protected setters.
 * InternalFlags packs the flags through their virtual accessors, so a subclass override also
 * changes the packed value. Valid checks the expression by compiling it each time it is read.
 */
using System;
using System.Runtime.InteropServices;

namespace FendeVel.QKB.Phonetx
{
	/// <summary>
	/// Object containing phonetic rule information.
	/// </summary>
	
	#region _Rule
	public class _Rule: IRule
	{
		private IPhonetx _phonetx;
		private string _expression;
		private string _substitution;
		private int _priority;
		private bool _resetFlag;
		private bool _rewindFlag;
		private bool _ignoreFlag;
		/// <summary>
		/// Combines the three flag accessors into a bit mask
		/// (1 = reset, 2 = rewind, 4 = ignore).
		/// </summary>
		internal uint InternalFlags
		{
			get
			{
				// Example: reset and ignore set, rewind clear gives 1 | 4 = 5.
				uint flags = ResetFlag?1u:0u;
				if (RewindFlag)
		            flags |= 2;
		        if (IgnoreFlag)
		            flags |= 4;
		        return flags;

			}
		}
		
		public virtual string Expression
		{
			get {
				return _expression;
			}
			protected set {
				_expression = value;
			}
		}
		public virtual string Substitution
		{
			get {
				return _substitution;
			}
			protected set {
				_substitution = value;
			}
		}
		public virtual int Priority
		{
			get {
				return _priority;
			}
			protected set {
				_priority = value;
			}
		}
		public virtual bool ResetFlag
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return _resetFlag;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			protected set {
				_resetFlag = value;
			}
		}
		public virtual bool RewindFlag
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return _rewindFlag;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			protected set {
				_rewindFlag = value;
			}
		}
		public virtual bool IgnoreFlag
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return _ignoreFlag;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			protected set {
				_ignoreFlag = value;
			}
		}
		/// <summary>
		/// True when the expression is a regular expression that compiles.
		/// </summary>
		internal bool Valid
		{
			get
			{
				try
				{
					// A new Regex is built and discarded on each read; only whether construction
					// throws matters. A null expression raises ArgumentNullException, which
					// derives from ArgumentException, so it also yields false.
					new System.Text.RegularExpressions.Regex(_expression);
					return true;
				}
				catch (ArgumentException)
				{
					return false;
				}
			}
		}
		/// <summary>
		/// Gets the Phonetx object for this rule.
		/// </summary>
		public virtual IPhonetx Phonetx
		{
			get {
				return _phonetx;
			}
		}
		/// <summary>
		/// Stores the arguments as given, with no check on the expression, substitution or
		/// priority; an invalid pattern only shows up later through Valid.
		/// </summary>
		internal _Rule(IPhonetx phonetx, string expression, string substitution, int priority, [MarshalAs(UnmanagedType.U1)] bool reset, [MarshalAs(UnmanagedType.U1)] bool rewind, [MarshalAs(UnmanagedType.U1)] bool ignore)
		{
			_phonetx = phonetx;
			_expression = expression;
			_substitution = substitution;
			_priority = priority;
			_resetFlag = reset;
			_rewindFlag = rewind;
			_ignoreFlag = ignore;
		}
		#region IDisposable Members
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		public void Dispose()
		{
			// Dispose(bool) does nothing here, so disposing releases nothing unless a derived
			// class overrides it.
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}

		#endregion
	}
	#endregion
}
