/*
 * Creates the single static _DefinitionType named "Gender", with ID and QKBEnum both 2.
 */
namespace FendeVel.QKB
{
	using System.Runtime;
	using System.Security.Permissions;
	
	
	internal class Gender__GLOBAL
	{
		
		internal static FendeVel.QKB.DefinitionType me = new FendeVel.QKB._DefinitionType("Gender", 2, 2);
	}
}
