/*
 * Parses setting text into int and bool values, throwing kR rsb:StrFormat on bad input.
 */
using System;

namespace dds240O
{
	internal class Oyk
	{
		public static int Y(string text)
		{
			int     result;
			bool    present = text != null;
			if (!present)
			{
				result = 0;
			}
			else
			{
				try
				{
					// null gives 0; surrounding spaces are trimmed, so " 42 " gives 42.
					result = int.Parse(text.Trim());
				}
				catch (System.Exception)
				{
					throw new kR("rsb:StrFormat", "Error parsing integer value [" + text + "]");
				}
			}
			return result;
		}

		public static bool w(string text)
		{
			bool    result;
			bool    skip = text != null;
			if (!skip)
			{
				result = false;
			}
			else
			{
				text = text.Trim();
				// null gives false. After trimming, 1, yes or true in any case give true, and 0,
				// no or false give false; " Yes " is true and "maybe" throws.
				skip = !text.Equals("1") && !text.ToLower().Equals("yes") && !text.ToLower().Equals("true");
				if (!skip)
				{
					result = true;
				}
				else
				{
					skip = !text.Equals("0") && !text.ToLower().Equals("no") && !text.ToLower().Equals("false");
					if (!skip)
					{
						result = false;
					}
					else
					{
						throw new kR("rsb:StrFormat", "Error parsing boolean value [" + text + "]");
					}
				}
			}
			return result;
		}
	}
}
