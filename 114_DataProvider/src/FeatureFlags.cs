/*
 * Static helper whose IsEnabled always returns false, so any branch guarded only by it never runs.
 */
namespace DataProvider
{
	internal static class FeatureFlags
	{
		public static bool IsEnabled()
		{
			return false;
		}
	}
}
