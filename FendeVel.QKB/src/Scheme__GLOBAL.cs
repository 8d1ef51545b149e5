/*
 * Creates the single static _LibraryType named "Scheme", with ID and QKBEnum both 4.
 */
namespace FendeVel.QKB
{
	using System.Runtime;
	using System.Security.Permissions;
	
	
	internal class Scheme__GLOBAL
	{
		
		internal static FendeVel.QKB.LibraryType me = new FendeVel.QKB._LibraryType("Scheme", 4, 4);
	}
}
