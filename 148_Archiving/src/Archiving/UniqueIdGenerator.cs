using System;

namespace Archiving
{
	internal class UniqueIdGenerator
	{
		/// <summary>
		/// Hex of a 32-bit GUID hash, e.g. "1a2b3c4d". The result is short but not guaranteed
		/// unique.
		/// </summary>
		public static string CreateHexId()
		{
			string result = Guid.NewGuid().GetHashCode().ToString("x");
			return result;
		}
	}
}
