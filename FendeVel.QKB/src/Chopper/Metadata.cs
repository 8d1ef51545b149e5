using System;
using System.ComponentModel;

namespace FendeVel.QKB.Chopper
{
	/// <summary>
	/// Represents the metadata associated with a character in the QKB's 'character table.
	/// </summary>
	/// <seealso cref="IClassifications.this[uint]"/>
	/// <seealso cref="IClassifications.this[UInt32,String]"/>
	/// <seealso cref="IClassifications.this[String,String]"/>
	public class Metadata : IDisposable
	{
		/// <summary>
		/// The type is public and mutable. Every setter stores the value as given without checks,
		/// and the object holds no reference back to the table it describes.
		/// </summary>
		private uint _codepoint;
		private string _desc;
		private IOperation.Type _operation;
		private IClassification.Type _classif;



		/// <summary>
		/// Simple constructor.
		/// </summary>
		/// <param name="codepoint">The native UTF32 codepoint.</param>
		/// <param name="description">The literal description of the character.</param>
		/// <param name="operation">The chopping operation to be applied to the character.</param>
		/// <param name="classif">The classification of the character.</param>
		public Metadata(uint codepoint, string description,
			IOperation.Type operation, IClassification.Type classif)
		{
			// codepoint is a UTF-32 value. No range check is made, so values outside Unicode are
			// kept as they are.
			this._codepoint = codepoint;
			this._desc = description;
			this._operation = operation;
			this._classif = classif;
		}



		/// <seealso cref="IChopTable.Codepoint"/>
		/// <seealso cref="IChopTable.SetCodepoint(UInt32)"/>
		public uint Codepoint
		{
			get
			{
				return this._codepoint;
			}
			set
			{
				this._codepoint = value;
			}
		}

		/// <seealso cref="IChopTable.Description"/>
		/// <seealso cref="IChopTable.SetDescription()"/>
		public string Description
		{
			get
			{
				return this._desc;
			}
			set
			{
				this._desc = value;
			}
		}

		/// <seealso cref="IChopTable.Operation"/>
		/// <seealso cref="IChopTable.SetOperation()"/>
		public IOperation.Type Operation
		{
			get
			{
				return this._operation;
			}
			set
			{
				this._operation = value;
			}
		}

		/// <seealso cref="IChopTable.Classification"/>
		/// <seealso cref="IChopTable.SetClassification()"/>
		public IClassification.Type Class
		{
			get
			{
				return this._classif;
			}
			set
			{
				this._classif = value;
			}
		}



		/// <summary>
		/// Dispose() calls Dispose(true)
		/// </summary>
		public void Dispose()
		{
			// Nothing is released here. Dispose exists so the type can be used in a using block.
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
