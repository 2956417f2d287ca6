/*
 * Maps algorithm names to their ASN.1 object identifiers and back, using one fixed static table.
 * GetOid searches the Name column and GetName searches the Oid column. Several names share one
 * OID, such as the RC2 variants or "SHA256" and "SHA-256". Because of this, the reverse lookup is
 * not a perfect inverse. Both lookups fall back to returning their input, so callers can pass
 * either form through them.
 */
using System;
using nsoftware.Sys.Internal.Public;

namespace ConnectionProperties {
	/// <summary>
	/// Each instance is one immutable-by-convention table row; the only instances are created in
	/// ReplacementTable.
	/// </summary>
	internal sealed class AlgorithmOidMap {
		// Class constructor.
		public AlgorithmOidMap(string a, string b) {
			// Argument a is stored as the name and b as the OID; the table entries rely on this
			// order.
			Name = a;
			Oid = b;
		}



		// Static object members.

		// Compares a name with the replacement table and returns its replacement.  If no replacement portion is found, returns the name.
		internal static string GetOid(string a) {
			int i;
			// Null or empty input is returned as is, so null never reaches a.Equals and the table
			// is never scanned.
			if (a == null || a.Length <= 0) {
				return a;
			}
			for (i = 0; i < ReplacementTable.Length; i++) {
				// The match is exact and case-sensitive, so "sha1" is not found and is returned
				// unchanged, while "SHA1" yields "1.3.14.3.2.26".
				if (a.Equals(ReplacementTable[i].Name)) {
					return ReplacementTable[i].Oid;
				}
			}
			// Unknown names fall through unchanged, e.g. "Foo" returns "Foo", which lets callers
			// pass an OID through GetOid safely.
			return a;
		}

		// Compares an OID with the replacement table and returns its name.  If no entry is found, returns the OID.
		internal static string GetName(string a) {
			int i;
			if (a == null || a.Length <= 0) {
				return a;
			}
			for (i = 0; i < ReplacementTable.Length; i++) {
				// The first row in table order wins, so "1.2.840.113549.3.2" returns "RC2", never
				// "RC2CBC40", and "2.16.840.1.101.3.4.2.1" returns "SHA256" rather than "SHA-256".
				if (a.Equals(ReplacementTable[i].Oid)) {
					return ReplacementTable[i].Name;
				}
			}
			return a;
		}



		// Object Declarations.
		public string Name = "";
		public string Oid = "";



		// Class Declarations.
		private static AlgorithmOidMap[] ReplacementTable = new AlgorithmOidMap[] {
			new AlgorithmOidMap("RC2", "1.2.840.113549.3.2"),
			new AlgorithmOidMap("RC2CBC40", "1.2.840.113549.3.2"),
			new AlgorithmOidMap("RC2CBC64", "1.2.840.113549.3.2"),
			new AlgorithmOidMap("RC2CBC128", "1.2.840.113549.3.2"),
			new AlgorithmOidMap("SHA1", "1.3.14.3.2.26"),
			new AlgorithmOidMap("MD2", "1.2.840.113549.2.2"),
			new AlgorithmOidMap("MD5", "1.2.840.113549.2.5"),
			new AlgorithmOidMap("MD2RSA", "1.2.840.113549.1.1.2"),
			new AlgorithmOidMap("MD4RSA", "1.2.840.113549.1.1.3"),
			new AlgorithmOidMap("MD5RSA", "1.2.840.113549.1.1.4"),
			new AlgorithmOidMap("SHA1RSA", "1.2.840.113549.1.1.5"),
			new AlgorithmOidMap("RC2CBC", "1.2.840.113549.3.2"),
			new AlgorithmOidMap("RC4", "1.2.840.113549.3.4"),
			new AlgorithmOidMap("DES", "1.3.14.3.2.7"),
			new AlgorithmOidMap("3DES", "1.2.840.113549.3.7"),
			new AlgorithmOidMap("DESCBC", "1.3.14.3.2.7"),
			new AlgorithmOidMap("3DESCBC", "1.2.840.113549.3.7"),
			new AlgorithmOidMap("DES_EDE3_CBC", "1.2.840.113549.3.7"),
			new AlgorithmOidMap("AES", "2.16.840.1.101.3.4.1.2"),
			new AlgorithmOidMap("AESCBC128", "2.16.840.1.101.3.4.1.2"),
			new AlgorithmOidMap("AESCBC192", "2.16.840.1.101.3.4.1.22"),
			new AlgorithmOidMap("AESCBC256", "2.16.840.1.101.3.4.1.42"),
			new AlgorithmOidMap("AESGCM", "2.16.840.1.101.3.4.1.6"),
			new AlgorithmOidMap("AESGCM128", "2.16.840.1.101.3.4.1.6"),
			new AlgorithmOidMap("AESGCM192", "2.16.840.1.101.3.4.1.26"),
			new AlgorithmOidMap("AESGCM256", "2.16.840.1.101.3.4.1.46"),
			new AlgorithmOidMap("SHA256", "2.16.840.1.101.3.4.2.1"),
			new AlgorithmOidMap("SHA-256", "2.16.840.1.101.3.4.2.1"),
			new AlgorithmOidMap("SHA384", "2.16.840.1.101.3.4.2.2"),
			new AlgorithmOidMap("SHA-384", "2.16.840.1.101.3.4.2.2"),
			new AlgorithmOidMap("SHA512", "2.16.840.1.101.3.4.2.3"),
			new AlgorithmOidMap("SHA-512", "2.16.840.1.101.3.4.2.3"),
			new AlgorithmOidMap("SHA224", "2.16.840.1.101.3.4.2.4"),
			new AlgorithmOidMap("SHA-224", "2.16.840.1.101.3.4.2.4")
		};
	}
}
