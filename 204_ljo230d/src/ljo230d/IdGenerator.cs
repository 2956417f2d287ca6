/*
 * Returns a fresh GUID's 32-bit hash code in hexadecimal, at most eight characters, so separate
 * calls can produce the same value.
 */
using System;

namespace ljo230d
{
	internal class IdGenerator
	{
		public static string J()
		{
			return Guid.NewGuid().GetHashCode().ToString("x");
		}
	}
}
