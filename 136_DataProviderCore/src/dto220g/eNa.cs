/*
 * Provides a parameterless static check that returns false on every call.
 */
namespace dto220g
{
	internal static class eNa
	{
		public static bool Check()
		{
			return false;
		}
	}
}
