/*
 * Gives the Pattern kind to the definition base class and leaves every lookup to it. Both the
 * record search in the locale's file and the datatype position come from the base.
 */
namespace FendeVel.QKB
{
	using System.Runtime;
	using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;
	using System.Runtime.ExceptionServices;
	using System.Security.Permissions;
	
	
	/// <summary>
	/// Pattern definition. Load, Create, Unload and Save do nothing; CanLoad answers whether
	/// the locale holds it.
	/// </summary>
	internal class _PatternDefn : _Definition, IPatternDefn
	{
		public override void Save() { }
		
		internal _PatternDefn(ISession session, string name, ILocale loc) : base(session, name, loc, DefinitionType.Pattern)
			{ }
		
		internal override void Unload()
		{ }
		
		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool CanLoad()
		{
			return this.HeldByLocale();
		}
		
		internal override void Create()
		{ }
		
		internal override void Load()
		{ }
		
		/// <summary>
		/// Returns uint.MaxValue when the record is missing, has no datatype field, or names a
		/// datatype the locale lacks.
		/// </summary>
		protected override uint GetDatatypeIndex()
		{
			return this.LookupDatatypeIndex();
		}
		
		/// <summary>
		/// With disposing true, the try holds only a return whose finally calls base.Dispose(true);
		/// false goes straight to base.Dispose(false).
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
			{
				try
				{
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}
		
		
	}
}
