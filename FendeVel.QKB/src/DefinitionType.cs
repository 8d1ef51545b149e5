/*
 * Exposes the ten definition kinds as static properties on an abstract QbjectSubtype. Each
 * property returns the me field of its matching __GLOBAL class instead of building an instance, so
 * every read gives the object held in that field.
 */
namespace FendeVel.QKB
{
	public abstract class DefinitionType :
		QbjectSubtype
	{
		public static DefinitionType Case => Case__GLOBAL.me;
		public static DefinitionType Extraction => Extraction__GLOBAL.me;
		public static DefinitionType Gender => Gender__GLOBAL.me;
		public static DefinitionType Identification => Identification__GLOBAL.me;
		public static DefinitionType LanguageGuess => LanguageGuess__GLOBAL.me;
		public static DefinitionType LocaleGuess => LocaleGuess__GLOBAL.me;
		public static DefinitionType Match => Match__GLOBAL.me;
		public static DefinitionType Pattern => Pattern__GLOBAL.me;
		public static DefinitionType Parse => Parse__GLOBAL.me;
		public static DefinitionType Standardization => Standardization__GLOBAL.me;
	}
}
