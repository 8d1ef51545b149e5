/*
 * Creates the single static _DefinitionType named "Parse", with ID and QKBEnum both 8.
 */
namespace FendeVel.QKB
{
	using System.Runtime;
	using System.Security.Permissions;
	
	
	internal class Parse__GLOBAL
	{
		
		internal static FendeVel.QKB.DefinitionType me = new FendeVel.QKB._DefinitionType("Parse", 8, 8);
	}
}
