using System;

namespace Archiving
{
	internal class UniqueIdGenerator
	{
		/// <summary>
		/// Hex of a new GUID, using all 128 bits so that ids do not collide in practice.
		/// </summary>
		public static string CreateHexId()
		{
			return Guid.NewGuid().ToString("N");
		}
	}
}
