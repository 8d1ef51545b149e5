/*
 * Creates the single static _DefinitionType named "LanguageGuess", with ID and QKBEnum both 4.
 */
namespace FendeVel.QKB
{
	using System.Runtime;
	using System.Security.Permissions;
	
	
	internal class LanguageGuess__GLOBAL
	{
		
		internal static FendeVel.QKB.DefinitionType me = new FendeVel.QKB._DefinitionType("LanguageGuess", 4, 4);
	}
}
