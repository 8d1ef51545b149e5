/*
 * Creates the single static _DefinitionType named "Pattern", with ID and QKBEnum both 7.
 */
namespace FendeVel.QKB
{
	using System.Runtime;
	using System.Security.Permissions;
	
	
	internal class Pattern__GLOBAL
	{
		
		internal static FendeVel.QKB.DefinitionType me = new FendeVel.QKB._DefinitionType("Pattern", 7, 7);
	}
}
