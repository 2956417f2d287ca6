/*
 * Parses setting strings. n trims and parses an integer, with null giving 0. K accepts 1, yes or
 * true and 0, no or false in any letter case, so " Yes " gives true, with null giving false.
 * Unparsable input throws an rsb:StrFormat GX naming the value.
 */
using System;

namespace eo230H
{
	 internal class MsU
	{
		public static int n(string value) {
			if (value == null) {
				return 0;
			}
			try {
				return int.Parse(value.Trim());
			}
			catch (System.Exception) {
				throw new GX("rsb:StrFormat", "Error parsing integer value [" + value + "]");
			}
		}

		public static bool K(string value) {
			if (value == null) {
				return false;
			}
			value = value.Trim();
			if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true"))
			{
				return true;
			}
			if (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false"))
			{
				return false;
			}
			throw new GX("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
		}


	}
}
