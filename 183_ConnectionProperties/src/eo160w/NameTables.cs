/*
 * Holds four static string-to-integer dictionaries. None of them is created here, so each stays
 * null until other code assigns it.
 */
using System.Collections.Generic;

namespace eo160w
{
	internal sealed class NameTables
	{
		internal static Dictionary<string, int> FirstMap;

		internal static Dictionary<string, int> SecondMap;

		internal static Dictionary<string, int> ThirdMap;

		internal static Dictionary<string, int> FourthMap;
	}
}
