/*
 * Creates the single static _DefinitionType named "Match", with ID and QKBEnum both 6.
 */
namespace FendeVel.QKB
{
	using System.Runtime;
	using System.Security.Permissions;
	
	
	internal class Match__GLOBAL
	{
		
		internal static FendeVel.QKB.DefinitionType me = new FendeVel.QKB._DefinitionType("Match", 6, 6);
	}
}
