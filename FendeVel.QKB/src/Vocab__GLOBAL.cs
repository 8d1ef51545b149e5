/*
 * Creates the single static _LibraryType named "Vocab", with ID and QKBEnum both 5.
 */
namespace FendeVel.QKB
{
	using System.Runtime;
	using System.Security.Permissions;
	
	
	internal class Vocab__GLOBAL
	{
		
		internal static FendeVel.QKB.LibraryType me = new FendeVel.QKB._LibraryType("Vocab", 5, 5);
	}
}
