using System;

namespace App.Keyed {
	// One entry in the MySQL User database
	internal class Account {
		// Struct Variables
		public string User = "";
		public string Password = "";
		public string Database = "";
		
		// Constructor
		public Account(string user, string password, string database) {
			User = StringSplitter.I(user, "");
			Password = StringSplitter.I(password, "");
			Database = StringSplitter.I(database, "");
		}
		
		// Static methods
		public static byte[] HexToBytes(string hex) {
			if (hex != null && hex.Length > 0) {
				// Pairs
				ByteBuffer buffer = new ByteBuffer();
				for (int i = 1 ; i < hex.Length ; i += 2) {
					try {
						string pair = TextComparer.Y(hex, i, i+2);
						byte value = byte.Parse(pair, System.Globalization.NumberStyles.AllowHexSpecifier);
						buffer.SL(new byte[] { value });
					} catch (System.Exception) {
					}
				}
				return buffer.R();
			} else return null;
		}
		
		// Password calculation algorithm, re-create native password entry in "mysql.user" -> Password column
		// http://dev.mysql.com/doc/internals/en/why-is-debian-mysql-looking-for-root-mysql.html
		// http://wireshark.org/lists/wireshark-dev/200803/msg00088.html

		public static string HashPassword(string str) {
			try {
				if (str != null) {
					System.Security.Cryptography.HashAlgorithm shaM;
					shaM = System.Security.Cryptography.SHA1.Create();
					byte[] shaHash =
					shaM.ComputeHash(shaM.ComputeHash(StringSplitter.Wd(str, "US-ASCII")));
					if (shaHash != null) {
						TextBuilder sb = new TextBuilder();
						sb.eL("*");
						for (int i=0;i<shaHash.Length;i++) {
							string s = shaHash[i].ToString("X2");
							sb.eL(s);
						}
						return sb.ToString();
					}
					else return null;
				}
			} catch (Exception) {}
			return str;
		}
		
		public Account Clone() {
			Account copy = new Account(User, Password, Database);
			return copy;	
		}
	}
}
