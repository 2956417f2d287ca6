/*
 * Holds a constant check: IsEnabled takes no input and returns false on every call.
 */
namespace rcp240Y
{
	internal static class PlatformInfo
	{
		public static bool IsEnabled()
		{
			return false;
		}
	}
}
