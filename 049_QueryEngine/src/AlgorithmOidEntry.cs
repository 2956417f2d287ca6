/*
 * Translates algorithm names such as SHA256 or AESCBC128 into dotted OID strings using a fixed
 * static table, and returns any name the table lacks unchanged, so an OID or an unknown name can
 * be passed through it as well. Several names share one OID, for example RC2, RC2CBC40 and
 * RC2CBC128 all resolve to the same string.
 */
namespace QueryEngine
{
	using System;
	
	internal sealed class AlgorithmOidEntry
	{
		public System.String Algorithm = "";
		public System.String Oid = "";
		
		public AlgorithmOidEntry(System.String algorithm, System.String oid)
		{
			Algorithm = algorithm;
			Oid = oid;
		}
		
		/// <summary> Mapear algoritmo OIDs con los valores correspondientes</summary>
		internal static System.String ResolveOid(System.String name)
		{
			// Null or empty names skip the search and come back as given. The scan is linear and
			// uses case-sensitive String.Equals, so sha256 is not found and is returned unchanged;
			// the CmsProcessor setters uppercase names before calling.
			bool valid = name != null && name.Length > 0;
			if (valid)
			{
				for (int index = 0; index < Entries.Length; ++index)
				{
					if (name.Equals(Entries[index].Algorithm))
					{
						return Entries[index].Oid;
					}
				}
			}
			return name;
		}


        /// <summary>
        /// Read only by ResolveOid, where the first matching name wins; both hyphenated and plain
        /// spellings such as SHA-256 and SHA256 are listed so either form resolves.
        /// </summary>
        private static AlgorithmOidEntry[] Entries = new AlgorithmOidEntry[]
            {
            new AlgorithmOidEntry("RC2", "1.2.840.113549.3.2"), new AlgorithmOidEntry("RC2CBC40", "1.2.840.113549.3.2"), new AlgorithmOidEntry("RC2CBC64", "1.2.840.113549.3.2"), new AlgorithmOidEntry("RC2CBC128", "1.2.840.113549.3.2"), new AlgorithmOidEntry("SHA1", "1.3.14.3.2.26"), new AlgorithmOidEntry("MD2", "1.2.840.113549.2.2"), new AlgorithmOidEntry("MD5", "1.2.840.113549.2.5"), new AlgorithmOidEntry("MD2RSA", "1.2.840.113549.1.1.2"), new AlgorithmOidEntry("MD4RSA", "1.2.840.113549.1.1.3"), new AlgorithmOidEntry("MD5RSA", "1.2.840.113549.1.1.4"), new AlgorithmOidEntry("SHA1RSA", "1.2.840.113549.1.1.5"), new AlgorithmOidEntry("RC2CBC", "1.2.840.113549.3.2"), new AlgorithmOidEntry("RC4", "1.2.840.113549.3.4"), new AlgorithmOidEntry("DES", "1.3.14.3.2.7"), new AlgorithmOidEntry("3DES", "1.2.840.113549.3.7"), new AlgorithmOidEntry("DESCBC", "1.3.14.3.2.7"), new AlgorithmOidEntry("3DESCBC", "1.2.840.113549.3.7"), new AlgorithmOidEntry("DES_EDE3_CBC", "1.2.840.113549.3.7"), new AlgorithmOidEntry("AES", "2.16.840.1.101.3.4.1.2"), new AlgorithmOidEntry("AESCBC128", "2.16.840.1.101.3.4.1.2"), new AlgorithmOidEntry("AESCBC192", "2.16.840.1.101.3.4.1.22"), new AlgorithmOidEntry("AESCBC256", "2.16.840.1.101.3.4.1.42"), new AlgorithmOidEntry("SHA256", "2.16.840.1.101.3.4.2.1"), new AlgorithmOidEntry("SHA-256", "2.16.840.1.101.3.4.2.1"), new AlgorithmOidEntry("SHA384", "2.16.840.1.101.3.4.2.2"), new AlgorithmOidEntry("SHA-384", "2.16.840.1.101.3.4.2.2"), new AlgorithmOidEntry("SHA512", "2.16.840.1.101.3.4.2.3"), new AlgorithmOidEntry("SHA-512", "2.16.840.1.101.3.4.2.3"), new AlgorithmOidEntry("SHA224", "2.16.840.1.101.3.4.2.4"), new AlgorithmOidEntry("SHA-224", "2.16.840.1.101.3.4.2.4")
            };
    }
}
