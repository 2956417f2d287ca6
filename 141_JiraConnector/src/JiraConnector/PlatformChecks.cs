/*
 * Reports the platform as supported, because IsUnsupported always returns false.
 */
namespace JiraConnector
{
	internal static class PlatformChecks
	{
		public static bool IsUnsupported()
		{
			return false;
		}
	}
}
