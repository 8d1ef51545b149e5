/*
 * Creates the single static _LibraryType named "Phonetx", with ID and QKBEnum both 2.
 */
namespace FendeVel.QKB
{
	using System.Runtime;
	using System.Security.Permissions;
	
	
	internal class Phonetx__GLOBAL
	{
		
		internal static FendeVel.QKB.LibraryType me = new FendeVel.QKB._LibraryType("Phonetx", 2, 2);
	}
}
