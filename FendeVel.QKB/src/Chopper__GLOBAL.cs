/*
 * Creates the single static _LibraryType named "Chopper", with ID and QKBEnum both 0.
 */
namespace FendeVel.QKB
{
	using System.Runtime;
	using System.Security.Permissions;
	
	
	internal class Chopper__GLOBAL
	{
		
		internal static FendeVel.QKB.LibraryType me = new FendeVel.QKB._LibraryType("Chopper", 0, 0);
	}
}
