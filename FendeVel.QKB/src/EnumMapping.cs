using System;

namespace FendeVel.QKB
{
	/// <summary>
	/// One entry of an enumeration translation table; a table ends with an entry whose key is -1
	/// </summary>
	struct EnumMapping
	{
		public int Key;
		public int Value;
	} // EnumMapping

	internal static unsafe class EnumMappings
	{
		/// <summary>
		/// Find the value that belongs to the given key
		/// </summary>
		public static int ValueForKey(EnumMapping* map, int val)
		{
			// Scanning stops at a key or value of -1, so -1 can never be looked up.
			for (int i = 0; map[i].Key != -1; i++)
			{
				if (map[i].Value == -1)
					break;
				if (map[i].Key == val)
					return map[i].Value;
			}
			// An unmatched value throws instead of returning a default.
			throw new QKBException("Enum mapping not found!");
		}

		/// <summary>
		/// Find the key that belongs to the given value
		/// </summary>
		public static int KeyForValue(EnumMapping* map, int val)
		{
			for (int i = 0; map[i].Key != -1; i++)
			{
				if (map[i].Value == -1)
					break;
				// If several entries share a value, the first one's key is returned.
				if (map[i].Value == val)
					return map[i].Key;
			}
			throw new QKBException("Enum mapping not found!");
		}
	} // EnumMappings
}
