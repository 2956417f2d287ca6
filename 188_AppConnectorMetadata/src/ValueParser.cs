/*
 * Converts connection-property strings to int, long and bool. Null gives 0 or false, and every
 * parse failure is wrapped in a ConnectorException that quotes the offending value.
 */
using System;
using System.Data.SqlTypes;
using System.Data.Common;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml.Serialization;
using System.Management;
using System.Transactions;
using System.Runtime.CompilerServices;

namespace App.Connector.Metadata
{
	using System;
	using System.Data.SqlTypes;

	internal class ValueParser
	{
		public static int ParseInt(string value)
		{
			int num;
			if (value == null)
			{
				num = 0;
			}
			else
			{
				try
				{
					// Surrounding whitespace is ignored. Empty or blank text, non-numeric text and
					// out-of-range values such as 3000000000 all end in the ConnectorException
					// below.
					num = int.Parse(value.Trim());
				}
				catch (Exception)
				{
					throw new ConnectorException("rsb:StrFormat", "Error parsing integer value [" + value + "]");
				}
			}

			return num;
		}

		public static long ParseLong(string value)
		{
			long num;
			if (value == null)
			{
				num = 0L;
			}
			else
			{
				try
				{
					num = long.Parse(value.Trim());
				}
				catch (Exception)
				{
					throw new ConnectorException("rsb:StrFormat", "Error parsing long value [" + value + "]");
				}
			}

			return num;
		}

		public static bool ParseBool(string value)
		{
			bool result;
			if (value == null)
			{
				result = false;
			}
			else
			{
				value = value.Trim();
				// Accepts 1, yes and true (letters in any case) as true and 0, no and false as
				// false; anything else, including an empty string, throws with the trimmed value
				// in the message.
				bool flag = value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true");
				if (flag)
				{
					result = true;
				}
				else
				{
					flag = (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false"));
					if (flag)
					{
						result = false;
					}
					else
					{
						throw new ConnectorException("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
					}
				}
			}

			return result;
		}
	}
}
