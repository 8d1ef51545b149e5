using System;
using System.Collections.Generic;
using System.Globalization;

namespace FendeVel.QKB.Chopper
{
	/// <summary>
	/// Collection of chopping operations for a given category.
	/// </summary>
	/// <remarks>
	/// <para>Each chopping table maps operations to QKB character categories.  Use the classification
	/// table to determine the category of a given character.  The operations table will tell you
	/// what chopping operation is performed on that character.</para>
	/// <para>Each type of chopping operation has its own defined behavior.  Some operations
	/// actually cause characters to be physically changed as they are processed.  Other operations
	/// are considered informational and simply trigger a write event to the chopped output stream
	/// without affecting the input.  Use the Operation enumeration to find out what each repective chopping operation
	/// does.</para>
	/// </remarks>
	/// <threadsafety>
	/// See the notes in the top-level _Session.cs for a discussion about
	/// threadsafety and locking.
	/// </threadsafety>
	/// <seealso cref="Chopper.Operation"/>
	internal class _Table : ITable
	{
		/// <summary>
		/// The chopper this table reads from. H and Index cast it to _Chopper, so any other
		/// IChopper implementation makes those helpers throw InvalidCastException.
		/// </summary>
		private IChopper _chopper;
		private bool _batchMode;
		private IClassifications _classifications;
		private IOperations _operations;
		private IDictionary<int, Metadata> _entries;
		private bool _enabled;
		private bool _implicitSep;

		// Public (DotNet) Properties
		//--------------------------------------------------

		/// <summary>
		/// Get information on whether batch mode it activated or not.
		/// </summary>
		/// <remarks>
		/// Batch mode speeds up processing by skipping over some of the standard
		/// checks that are done to make sure a table is fully specified.  Experimentation
		/// with batch mode is strongly encouraged.
		/// </remarks>
		/// <seealso cref="ITable.BatchMode"/>
		public virtual bool BatchMode
		{
			get
			{
				return this._batchMode;
			}
			set
			{
				this._batchMode = value;
			}
		}

		/// <summary>
		/// The entry of a codepoint; a codepoint that the table does not list gets its default.
		/// Setting an entry marks the chopper modified.
		/// </summary>
		public virtual Metadata this[int index]
		{
			get
			{
				Metadata entry;
				if (this._entries.TryGetValue(index, out entry))
				{
					return entry;
				}
				return Default(index, this._implicitSep);
			}
			set
			{
				this._entries[index] = value;
				((_Chopper)this._chopper).Modified = true;
			}
		}

		/// <summary>
		/// While the table is disabled, Chop gives every character its default.
		/// </summary>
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

		/// <summary>
		/// When on, a character that the table does not list separates.
		/// </summary>
		public virtual bool UsingImplicitSep
		{
			get
			{
				return this._implicitSep;
			}
			set
			{
				this._implicitSep = value;
				((_Chopper)this._chopper).Modified = true;
			}
		}

		/// <summary>
		/// The entries that the table lists, each with the codepoint it is set at.
		/// </summary>
		internal IDictionary<int, Metadata> Entries
		{
			get
			{
				return this._entries;
			}
		}

		/// <summary>
		/// The metadata that Chop uses for a codepoint: its entry, or its default while the table
		/// is disabled.
		/// </summary>
		internal Metadata Lookup(int codepoint)
		{
			return this._enabled ? this[codepoint] : Default(codepoint, false);
		}

		/// <summary>
		/// The default of a codepoint that the table does not list: with implicit separators it
		/// separates; otherwise letters and digits are used, white space separates and is dropped,
		/// and any other character stands as its own token.
		/// </summary>
		private static Metadata Default(int codepoint, bool implicitSep)
		{
			string text = (codepoint < 0x10000) ? ((char)codepoint).ToString() : char.ConvertFromUtf32(codepoint);
			UnicodeCategory category = CharUnicodeInfo.GetUnicodeCategory(text, 0);
			IClassification.Type classif = IClassification.Type.FullSeparator;
			IOperation.Type operation = IOperation.Type.Use;
			if (implicitSep || char.IsWhiteSpace(text, 0))
			{
				operation = IOperation.Type.Suppress;
			}
			else if (category == UnicodeCategory.UppercaseLetter)
			{
				classif = IClassification.Type.UpperCaseLetter;
			}
			else if (category == UnicodeCategory.LowercaseLetter)
			{
				classif = IClassification.Type.LowerCaseLetter;
			}
			else if (char.IsLetter(text, 0))
			{
				classif = IClassification.Type.Letter;
			}
			else if (char.IsNumber(text, 0))
			{
				classif = IClassification.Type.Number;
			}
			return new Metadata((uint)codepoint, category.ToString(), operation, classif);
		}

		/// <summary>
		/// Get the classifications defined by a given QKB.
		/// </summary>
		/// <remarks>
		/// <para>
		/// The collection returned is implicitly tied to the <see cref="ITable"/> since the collection is
		/// read-only and internal and the <see cref="ITable"/> has no write operation.
		/// </para>
		/// </remarks>
		/// <seealso cref="ITable.Classifications"/>
		/// <seealso cref="Classification"/>
		public virtual IClassifications Classifications
		{
			get
			{
				// Null means not read yet. The first call builds the collection from the chopper,
				// and later calls return that same instance. There is no locking here, so see the
				// session notes before reading from several threads.
				if (this._classifications == null)
				{
					// lazy read on first fetch
					this._classifications = new _Classifications(this._chopper);
				}

				return this._classifications;
			}
		}

		/// <summary>
		/// Get the operations defined by a charopping table.
		/// </summary>
		/// <seealso cref="Operations"/>
		public virtual IOperations Operations
		{
			get
			{
				// Operations follows the same lazy rule as Classifications: it is built once on
				// first access and then reused.
				if (this._operations == null)
				{
					// lazy read on first fetch
					this._operations = new _Operations(this._chopper);
				}

				return this._operations;
			}
		}


		// DotNet Constructors / Destructors
		//--------------------------------------------------

		/// <remarks>
		/// For internal use only.
		/// </remarks>
		internal _Table(IChopper chopper)
		{
			this._chopper = chopper;
			// Batch mode starts off until the BatchMode setter turns it on.
			this._batchMode = false;
			this._entries = new Dictionary<int, Metadata>();
			this._enabled = true;
			this._implicitSep = false;
			this._classifications = null;
			this._operations = null;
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
		/// Dispose() calls Dispose(true)
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
			// KeepAlive keeps this object reachable until Dispose(true) and SuppressFinalize have
			// both run.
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
