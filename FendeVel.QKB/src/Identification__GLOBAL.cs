/*
 * Creates the single static _DefinitionType named "Identification", with ID and QKBEnum both 3.
 */
namespace FendeVel.QKB
{
	using System.Runtime;
	using System.Security.Permissions;
	
	
	internal class Identification__GLOBAL
	{
		
		internal static FendeVel.QKB.DefinitionType me = new FendeVel.QKB._DefinitionType("Identification", 3, 3);
	}
}
