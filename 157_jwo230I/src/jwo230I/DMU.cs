/*
 * Strict parsers that map null to 0 or false and throw wv("rsb:StrFormat", ...) for any other
 * input they cannot read.
 */
using System;
namespace jwo230I {
	internal class DMU {
		public static int M(string value) {
			int result;
			bool isNull = value == null;
			if (isNull) {
				result = 0;
			}
			else {
				try {
					// Trims first, so " 42 " gives 42. Inputs such as "4.2", "" or values past int
					// range throw and are rewrapped.
					result = int.Parse(value.Trim());
				}
				catch (Exception) {
					throw new wv("rsb:StrFormat", "Error parsing integer value [" + value + "]");
				}
			}
			return result;
		}
		public static bool f(string value) {
			bool result;
			bool isNull = value == null;
			if (isNull) {
				result = false;
			}
			else {
				value = value.Trim();
				// After trimming, accepts "1" or, ignoring case, "yes" or "true", so " YES " is
				// true. "0", "no" and "false" give false, and anything else, such as "y", throws.
				bool notTrue = !value.Equals("1") && !value.ToLower().Equals("yes") && !value.ToLower().Equals("true");
				if (!notTrue) {
					result = true;
				}
				else {
					bool notFalse = !value.Equals("0") && !value.ToLower().Equals("no") && !value.ToLower().Equals("false");
					if (!notFalse) {
						result = false;
					}
					else {
						throw new wv("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
					}
				}
			}
			return result;
		}
	}
}
