/*
 * Converts text to int, long and bool, mapping null to 0, 0L or false and turning any parse
 * failure into a QbException that quotes the input. The three methods share no state.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Data.SqlTypes;
using Microsoft.Win32;

namespace QuickBooksAdapter
{
	internal class BoolFormatter
	{
		/// <summary>
		/// Trims first, so " 42 " gives 42. Blank, non-numeric or out-of-range text such as
		/// "3000000000" ends in the QbException.
		/// </summary>
		public static int ParseInt(string value)
		{
			int result;
			if (value == null) {
				result = 0;
			} else {
				try {
					result = int.Parse(value.Trim());
				} catch (Exception) {
					throw new QbException("rsb:StrFormat", "Error parsing integer value [" + value + "]");
				}
			}
			return result;
		}
	
		public static long ParseLong(string value)
		{
			long result;
			if (value == null) {
				result = 0L;
			} else {
				try {
					result = long.Parse(value.Trim());
				} catch (Exception) {
					throw new QbException("rsb:StrFormat", "Error parsing long value [" + value + "]");
				}
			}
			return result;
		}
	
		public static bool ParseBool(string value)
		{
			bool result;
			if (value == null) {
				result = false;
			} else {
				value = value.Trim();
				// ToLower makes the words case-insensitive, so " YES " gives true. Any spelling
				// outside the six listed, including "", throws.
				if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true")) {
					result = true;
				} else {
					if (!value.Equals("0") && !value.ToLower().Equals("no") && !value.ToLower().Equals("false")) {
						throw new QbException("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
					}
					result = false;
				}
			}
			return result;
		}

	}
}
