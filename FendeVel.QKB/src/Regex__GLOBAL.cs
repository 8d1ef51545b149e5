/*
 * Creates the single static _LibraryType named "Regex", with ID and QKBEnum both 3.
 */
namespace FendeVel.QKB
{
	using System.Runtime;
	using System.Security.Permissions;
	
	
	internal class Regex__GLOBAL
	{
		
		internal static FendeVel.QKB.LibraryType me = new FendeVel.QKB._LibraryType("Regex", 3, 3);
	}
}
