/*
 * Parses trimmed strings into int, long or bool, mapping null to zero or false. Any input that
 * does not parse raises HY with the offending text.
 */
using System;
using System.Data.Common;
namespace mivavik170B {
	internal class StrFormat {
		public static int ParseInt(string value) {
			int ret;
			if(value==null) {
				ret=0;
			} else {
				try {
					// Surrounding spaces are trimmed first, so " 42 " gives 42. Overflowing input
					// or letters such as "4x" throw, and the catch turns that into HY.
					ret=int.Parse((value).Trim());
				} catch(Exception ) {
					throw new HY("rsb:StrFormat","Error parsing integer value ["+value+"]");
				}
			}
			return (ret);
		}
		public static long ParseLong(string value) {
			long ret;
			if(value==null) {
				ret=0;
			} else {
				try {
					ret=long.Parse((value).Trim());
				} catch(Exception ) {
					throw new HY("rsb:StrFormat","Error parsing long value ["+value+"]");
				}
			}
			return (ret);
		}
		public static bool ParseBool(string value) {
			bool ret;
			if(value==null) {
				ret=false;
			} else {
				value=value.Trim();
				// Only the words are compared without regard to case. For example, " YES " gives
				// true, "0" gives false, and "2" throws.
				if(value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true")) {
					ret=true;
				} else if(value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false")) {
					ret=false;
				} else {
					throw new HY("rsb:StrFormat","Error parsing boolean value ["+value+"]");
				}
			}
			return (ret);
		}
	}
}
