using System;

namespace DataProviderSettings
{
	/// <summary>
	/// Makes a hex id from a new Guid's 32-bit hash code.
	/// </summary>
	class IdGenerator {
        public static string NewHexId()
        {
            return Guid.NewGuid().GetHashCode().ToString("x");
        }	
	}
}
