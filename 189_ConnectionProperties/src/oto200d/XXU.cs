/*
 * Exposes one static check, G, which returns false on every call.
 */
using System.Runtime.CompilerServices;

namespace oto200d
{
	internal static class XXU
	{
		public static bool G()
		{
			return false;
		}
	}
}
