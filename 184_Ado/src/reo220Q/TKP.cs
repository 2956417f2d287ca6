/*
 * Parses trimmed strings into int, long and bool. A null string gives 0 or false, and text that
 * fails to parse throws JT naming the value. TKK uses e for firewall_port.
 */
using System;

namespace reo220Q
{
	internal class TKP
	{
		public static int L(string value)
		{
			bool flag = value == null;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				try
				{
					result = int.Parse(value.Trim());
				}
				catch (Exception)
				{
					throw new JT("rsb:StrFormat", "Error parsing integer value [" + value + "]");
				}
			}
			return result;
		}

		public static long e(string value)
		{
			bool flag = value == null;
			long result;
			if (flag)
			{
				result = 0L;
			}
			else
			{
				try
				{
					result = long.Parse(value.Trim());
				}
				catch (Exception)
				{
					throw new JT("rsb:StrFormat", "Error parsing long value [" + value + "]");
				}
			}
			return result;
		}

		/// <summary>
		/// Accepts "1", "yes" and "true" as true and "0", "no" and "false" as false, comparing the
		/// words without case after trimming. " Yes " gives true, and "2" throws JT.
		/// </summary>
		public static bool P(string value)
		{
			bool flag = value == null;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				value = value.Trim();
				bool flag2 = value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true");
				if (flag2)
				{
					result = true;
				}
				else
				{
					bool flag3 = value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false");
					if (flag3)
					{
						result = false;
					}
					else
					{
						throw new JT("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
					}
				}
			}
			return result;
		}
	}
}
