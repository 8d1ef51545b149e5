/*
 * Exposes the six library kinds, each the me field of its __GLOBAL class; Vault maps them to
 * folders and to the numbers 8 to 13.
 */
namespace FendeVel.QKB
{
	public abstract class LibraryType :
		QbjectSubtype
	{
		public static LibraryType Chopper => Chopper__GLOBAL.me;
		public static LibraryType Grammar => Grammar__GLOBAL.me;
		public static LibraryType Phonetx => Phonetx__GLOBAL.me;
		public static LibraryType Regex => Regex__GLOBAL.me;
		public static LibraryType Scheme => Scheme__GLOBAL.me;
		public static LibraryType Vocab => Vocab__GLOBAL.me;

	}
}
