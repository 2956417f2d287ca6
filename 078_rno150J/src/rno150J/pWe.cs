/*
 * E reports whether a string is null or has no characters.
 */
namespace rno150J
{
	internal sealed class pWe
	{
		private static XFA cache = null;

		public static bool E(string text)
		{
			bool result = text == null || text.Length <= 0;
			return result;
		}
	}
}
