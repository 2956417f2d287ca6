/*
 * IsSupported always returns false, so every caller sees the feature as unsupported.
 */
namespace App.Interop
{
	internal static class FeatureFlags
	{
		public static bool IsSupported()
		{
			return false;
		}
	}
}
