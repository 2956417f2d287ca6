/*
 * Svz has one static method, g, which returns false on every call.
 */
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;

namespace reo220Q
{
	internal static class Svz
	{
		public static bool g()
		{
			return false;
		}
	}
}
