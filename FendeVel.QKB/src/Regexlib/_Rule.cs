using System;
using System.Runtime.InteropServices;

namespace FendeVel.QKB.Regexlib
{
	/// <summary>
	/// Object containing regexlib rule information.
	/// </summary>
	
	#region Rule
	internal class _Rule: IRule
	{
		/// <summary>
		/// These fields are assigned only in the constructor and have no setters, so a rule cannot
		/// change after it is built.
		/// </summary>
		private IRegexlib _regexlib;
		private string _regex;
		private string _subst;
		private string _notes;

		#region Properties
		/// <summary>
		/// Gets the regular expression.
		/// </summary>
		public virtual string Regex
		{
			get {
				return _regex;
			}
		}
		/// <summary>
		/// Gets the substitution rule.
		/// </summary>
		public virtual string Substitution
		{
			get {
				return _subst;
			}
		}
		/// <summary>
		/// Gets the rule notes.
		/// </summary>
		public virtual string Notes
		{
			get {
				return _notes;
			}
		}
		/// <summary>
		/// Gets the Regexlib object for this rule.
		/// </summary>
		public virtual IRegexlib Regexlib
		{
			get {
				return _regexlib;
			}
		}
		/// <summary>
		/// True when the expression is a regular expression that compiles.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Validate()
		{
			try
			{
				new System.Text.RegularExpressions.Regex(_regex);
				return true;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}
		#endregion Properties
		
		#region Constructor

		/// <summary>
		/// Values are stored as given, with no checks.
		/// </summary>
		internal _Rule(IRegexlib lib, string expr, string subst, string notes)
		{
			_regexlib = lib;
			_regex = expr;
			_subst = subst;
			_notes = notes;
		}
		#endregion Constructor
		#region IDisposable Members
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}

		#endregion
	}
	#endregion Rule
}
