/*
 * Parses configuration strings into int, long and bool values. A null input gives 0 or false,
 * surrounding whitespace is trimmed, and any text that does not parse throws a ConnectorException
 * with code rsb:StrFormat and the raw value in the message.
 */
using System;
using System.Windows.Forms;
using System.Resources;

namespace App.Keyed
{
	internal class ValueParser
	{
		public static int ParseInt(string a)
		{
			int c;
			bool d = !(a == null);

			if (!d)
			{
				c = 0;
			}
			else
			{
				try
				{
					c = Int32.Parse(a.Trim());
				}
				catch (Exception)
				{
					// Empty text and out-of-range numbers such as "3000000000" also end up here.
					throw new ConnectorException("rsb:StrFormat", "Error parsing integer value [" + a + "]");
				}
			}
			return c;
		}

		public static long ParseLong(string a)
		{
			long c;
			bool d = !(a == null);

			if (!d)
			{
				c = 0L;
			}
			else
			{
				try
				{
					c = Int64.Parse(a.Trim());
				}
				catch (Exception)
				{
					throw new ConnectorException("rsb:StrFormat", "Error parsing long value [" + a + "]");
				}
			}
			return c;
		}

		public static bool ParseBool(string a)
		{
			bool b = false;
			bool c = !(a == null);

			if (!c)
			{
				b = false;
			}
			else
			{

				a = a.Trim();
				// The digits must match exactly while the words ignore case, so " Yes " gives true
				// and "2" throws.
				c = a.Equals("1") || a.ToLower().Equals("yes") || a.ToLower().Equals("true");

				if (c)
				{
					b = true;
				}
				else
				{

					c = a.Equals("0") || a.ToLower().Equals("no") || a.ToLower().Equals("false");

					if (c)
					{
						b = false;
					}
					else
					{
						throw new ConnectorException("rsb:StrFormat", "Error parsing boolean value [" + a + "]");
					}
				}
			}
			return b;
		}
	}
}
