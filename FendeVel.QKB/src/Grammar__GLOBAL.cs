/*
 * Creates the single static _LibraryType named "Grammar", with ID and QKBEnum both 1.
 */
namespace FendeVel.QKB
{
	using System.Runtime;
	using System.Security.Permissions;
	
	
	internal class Grammar__GLOBAL
	{
		
		internal static FendeVel.QKB.LibraryType me = new FendeVel.QKB._LibraryType("Grammar", 1, 1);
	}
}
