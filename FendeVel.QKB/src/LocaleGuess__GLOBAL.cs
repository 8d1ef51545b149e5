/*
 * Creates the single static _DefinitionType named "LocaleGuess", with ID and QKBEnum both 5.
 */
namespace FendeVel.QKB
{
	using System.Runtime;
	using System.Security.Permissions;
	
	
	internal class LocaleGuess__GLOBAL
	{
		
		internal static FendeVel.QKB.DefinitionType me = new FendeVel.QKB._DefinitionType("LocaleGuess", 5, 5);
	}
}
