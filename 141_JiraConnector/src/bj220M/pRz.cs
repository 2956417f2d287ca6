/*
 * Strict parsers for string settings that turn bad input into Fs errors coded rsb:StrFormat.
 */
using System;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace bj220M {
	internal class pRz {
		/// <summary>
		/// null gives 0 and surrounding whitespace is trimmed, so " 42 " gives 42; empty,
		/// non-numeric or out-of-range text throws.
		/// </summary>
		public static int u(string value) {
			int result;
			if (value == null) {
				result = 0;
			} else {
				try {
					result = int.Parse(value.Trim());
				} catch (Exception) {
					throw new Fs("rsb:StrFormat", "Error parsing integer value [" + value + "]");
				}
			}
			return result;
		}

		/// <summary>
		/// null gives false; after trimming, 1, yes and true give true and 0, no and false give
		/// false, with the words in any case. So " Yes " is true and "2" throws.
		/// </summary>
		public static bool a(string value) {
			bool result;
			if (value == null) {
				result = false;
			} else {
				value = value.Trim();
				if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true")) {
					result = true;
				} else if (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false")) {
					result = false;
				} else {
					throw new Fs("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
				}
			}
			return result;
		}

		public pRz() {
		}
	}
}
