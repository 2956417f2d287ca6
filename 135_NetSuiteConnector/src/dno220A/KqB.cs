/*
 * Holds one static check whose method returns false unconditionally.
 */
using System.Management;
using Microsoft.VisualBasic.CompilerServices;

namespace dno220A
{
	internal static class KqB
	{
		public static bool r()
		{
			bool result = false;
			return result;
		}
	}
}
