/*
 * Creates the single static _DefinitionType named "Standardization", with ID and QKBEnum both 9.
 */
namespace FendeVel.QKB
{
	using System.Runtime;
	using System.Security.Permissions;
	
	
	internal class Standardization__GLOBAL
	{
		
		internal static FendeVel.QKB.DefinitionType me = new FendeVel.QKB._DefinitionType("Standardization", 9, 9);
	}
}
