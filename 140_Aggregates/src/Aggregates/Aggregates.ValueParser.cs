/*
 * Converts configuration strings to int and bool, returning 0 or false for null. Any other text it
 * cannot read raises a ServiceException with code rsb:StrFormat.
 */
#pragma warning disable
using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using pfv096W;
using pfvr96e;
using pfvw96f;
using pfvy958;
using pq11Kbw;
using pq11Kbv;
using pq11KZ4;
using pq11K1J;
using pq11K1P;
using pq11K03;
using pq11KyN;
using pq11KxQ;
using pq11Kti;
using pq11Ktj;
using pq11Kul;
using pq11KM3;
using pq11KPT;
using pq11KNW;
using pq11Kmo;
using pq11Kno;
using pq11Kjk;
using pq11Fqw;
using pq11KnK;
using pq11Kn4;
using pq11KnL;
using pq11KkD;
using pq11Kl6;
using pq11KlG;
using pq11KKD;
using pq11KLW;
using pq11Kw7;
using pq11Kwg;
using pq10KFV;
using pq10KE3;
using pq10KKz;
using pq10KGD;
using pq10KH4;
using pq10Kx6;
using pq10Kxq;
using pq10Kyf;
using pq10Kyl;
using pq10Kzd;
using pq10Kzo;
using pq10Kuv;
using pq10Jzg;
using pq10Jzu;
using dppx24F9;
namespace Aggregates {
	internal class ValueParser {
		public static int ParseInt(string value) {
			int result = 0;
			if (value == null) {
				return 0;
			}

			try {
				// Int32.Parse rejects empty text and values outside the int range such as
				// "2147483648"; " 42 " parses to 42.
				result = Int32.Parse(value.Trim());
			} catch (Exception) {
				throw new ServiceException("rsb:StrFormat", "Error parsing integer value [" + value + "]");
			}

			return result;
		}

		public static bool ParseBool(string value) {
			if (value == null) {
				return false;
			}

			value = value.Trim();

			// The words are compared in lower case, so " YES " is true, while digits other than
			// "1" and "0", such as "2", throw.
			if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true")) {
				return true;
			} else if (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false")) {
				return false;
			}

			throw new ServiceException("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
		}
	}
}
