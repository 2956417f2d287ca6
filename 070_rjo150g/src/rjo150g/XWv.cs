using System;
namespace rjo150g {
	internal class XWv {
		public static string I(string dn, string server) {
			string path = dn;
			string prefix = "LDAP://";
			if (dn.StartsWith(prefix)) {
			    path = Xry.P(dn,prefix.Length,dn.Length);
				if (path.StartsWith(server)) {
				    // The +1 skips the '/' after the server name.
				    path = Xry.P(dn,prefix.Length + server.Length + 1,dn.Length);
				} else {
                    throw XWe.y("LDAP Utilities", 
				    "The server specified in the DN does not match the server specified in the connection string.");
				}
			}
			return path;
		}

		/// <summary>
		/// Returns the numeric suffix after the last '_', or -1 when there is none or it does not
		/// parse, e.g. "mail_3" gives 3.
		/// </summary>
		public static int E(string name) {
            if (name.IndexOf("_") >= 0) {
                string suffix = Xry.a(name, name.LastIndexOf("_") + 1);
                if (Xor.XW(suffix)) {
                    return Xor.AX(suffix, -1);
                }
            }
            return -1;
		}

		/// <summary>
		/// The same suffix test as E, returning the name without "_digits".
		/// </summary>
		public static string O(string name) {
			if (name.IndexOf("_") >= 0) {
				string suffix = Xry.a(name,name.LastIndexOf("_") + 1);
				if (Xor.XW(suffix)) {
					return Xry.P(name,0,name.LastIndexOf("_"));
				}
			}
			return name;
		}
	}
}
