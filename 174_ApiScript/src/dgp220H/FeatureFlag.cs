/*
 * Reports a feature as switched off: IsEnabled returns false on every call.
 */
using System.Runtime.CompilerServices;

namespace dgp220H
{
	internal static class FeatureFlag
	{
		public static bool IsEnabled()
		{
			return false;
		}
	}
}
