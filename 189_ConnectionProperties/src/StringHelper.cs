/*
 * Static string helpers: culture-sensitive comparisons through string.Compare with or without
 * case, and a null-or-empty test. IsPlain is true only when a FilterBuilder returns false for both
 * QN() and QQ().
 */
using cD;
using cQU;
using cfv;
using cLZ;
using cLr;
using UCR;
using UHg;
using UIk;
using UjW;
namespace ConnectionProperties
{
	internal class StringHelper
	{
		public static int CompareIgnoreCase(string first, string second)
		{
			int result = string.Compare(first, second, true);
			return result;
		}
		public static int Compare(string first, string second)
		{
			int result = string.Compare(first, second, false);
			return result;
		}
		public static bool EqualsIgnoreCase(string first, string second)
		{
			bool result = StringHelper.CompareIgnoreCase(first, second) == 0;
			return result;
		}
		public static bool IsNullOrEmpty(string value)
		{
			bool result = value == null || value.Length == 0;
			return result;
		}
		public static bool IsPlain(FilterBuilder table)
		{
			bool result = !table.QN() && !table.QQ();
			return result;
		}
	}
}
