/*
 * Creates the single static _DefinitionType named "Case", with ID and QKBEnum both 0.
 */
namespace FendeVel.QKB
{
	using System.Runtime;
	using System.Security.Permissions;
	
	
	internal class Case__GLOBAL
	{
		
		internal static FendeVel.QKB.DefinitionType me = new FendeVel.QKB._DefinitionType("Case", 0, 0);
	}
}
