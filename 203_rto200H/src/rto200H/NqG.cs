/*
 * Holds one static predicate that returns false on every call.
 */
namespace rto200H
{
	internal static class NqG
	{
		public static bool l()
		{
			return false;
		}
	}
}
