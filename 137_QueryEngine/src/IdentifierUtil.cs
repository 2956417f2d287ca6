/*
 * Identifier helpers: the comparisons ignore case using the current culture, and IsBlank treats
 * null or empty as blank but not whitespace.
 */
namespace QueryEngine
{
	internal class IdentifierUtil
	{
		public static int CompareCaseInsensitive(string first, string second)
		{
			return string.Compare(first, second, true);
		}
		public static int CompareIdentifiers(string first, string second)
		{
			return string.Compare(first, second, true);
		}
		public static bool NamesEqual(string first, string second)
		{
			return IdentifierUtil.CompareCaseInsensitive(first, second) == 0;
		}
		public static bool IsBlank(string value)
		{
			return value == null || value.Length == 0;
		}
	}
}
