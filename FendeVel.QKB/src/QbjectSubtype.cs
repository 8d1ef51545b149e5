/*
 * Base for subtype kinds, each giving a numeric ID and a name.
 */
namespace FendeVel.QKB
{
	public abstract class QbjectSubtype
	{
		public abstract int ID { get; }
		public abstract string Name { get; }
	}
}
