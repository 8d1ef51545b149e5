/*
 * Creates the single static _DefinitionType named "Extraction", with ID and QKBEnum both 1.
 */
namespace FendeVel.QKB
{
	using System.Runtime;
	using System.Security.Permissions;
	
	
	internal class Extraction__GLOBAL
	{
		
		internal static FendeVel.QKB.DefinitionType me = new FendeVel.QKB._DefinitionType("Extraction", 1, 1);
	}
}
