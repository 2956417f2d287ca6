/*
 * Maps between algorithm OID strings and names through chains of exact string comparisons. Hash
 * OIDs map to lower-case hash names and back, RSA OIDs map to padding scheme names, and cipher
 * OIDs map to key sizes in bits. The hash name lookup accepts several OIDs per name, while the
 * reverse lookup returns a single OID per name. A round trip therefore changes the OID:
 * 1.2.840.113549.1.1.11 gives sha256, and sha256 gives back 2.16.840.1.101.3.4.2.1. Unknown input
 * throws Asn1Exception in both hash lookups, falls back to the PKCS1-v1_5 names in the padding
 * lookups, and returns -1 from the key size lookup.
 */
namespace Aggregates
{
    using System;

    internal sealed class AlgorithmOids
    {
        /// <summary>
        /// Returns the hash algorithm name for the given OID, or an empty string if it is unknown.
        /// </summary>
        public static string TryGetHashAlgorithmName(string oid)
        {
            // Every exception from GetHashAlgorithmName becomes an empty string. This covers the
            // Asn1Exception for an unknown OID and also the NullReferenceException that a null oid
            // raises at its first Equals call.
            try
            {
                return GetHashAlgorithmName(oid);
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Returns the hash algorithm name for the given OID.
        /// </summary>
        public static string GetHashAlgorithmName(string oid)
        {
            string name;
            // string.Equals is ordinal and exact, so an OID with surrounding whitespace or a
            // trailing dot matches nothing and ends in the exception below.
            bool flag = !oid.Equals("1.2.840.113549.2.5");
            if (!flag)
            {
                name = "md5";
            }
            else
            {
                // Two OIDs resolve to sha1, and the later branches accept two or three OIDs per
                // name in the same way.
                flag = !oid.Equals("1.3.14.3.2.26") && !oid.Equals("1.2.840.113549.1.1.5");
                if (!flag)
                {
                    name = "sha1";
                }
                else
                {
                    flag = !oid.Equals("2.16.840.1.101.3.4.2.1") && !oid.Equals("1.2.840.113549.1.1.11") && !oid.Equals("2.16.840.1.101.3.4.3.2");
                    if (!flag)
                    {
                        name = "sha256";
                    }
                    else
                    {
                        flag = !oid.Equals("2.16.840.1.101.3.4.2.2") && !oid.Equals("1.2.840.113549.1.1.12");
                        if (!flag)
                        {
                            name = "sha384";
                        }
                        else
                        {
                            flag = !oid.Equals("2.16.840.1.101.3.4.2.3") && !oid.Equals("1.2.840.113549.1.1.13");
                            if (!flag)
                            {
                                name = "sha512";
                            }
                            else
                            {
                                flag = !oid.Equals("2.16.840.1.101.3.4.2.4") && !oid.Equals("1.2.840.113549.1.1.14");
                                if (!flag)
                                {
                                    name = "sha224";
                                }
                                else
                                {
                                    // Unknown OIDs throw instead of returning a sentinel value,
                                    // and TryGetHashAlgorithmName turns that into an empty string.
                                    throw new Asn1Exception("Unknown hash oid:" + oid);
                                }
                            }
                        }
                    }
                }
            }
            return name;
        }
        /// <summary>
        /// Returns the OID for the given hash algorithm name.
        /// </summary>
        public static string GetHashAlgorithmOid(string algorithm)
        {
            string oid;
            // Names are matched through Asn1Utils.nH rather than Equals. Each SHA name is listed
            // both with and without its hyphen, for example sha256 and sha-256, while md5 is
            // listed in one spelling only.
            bool flag = !Asn1Utils.nH(algorithm, "md5");
            if (!flag)
            {
                oid = "1.2.840.113549.2.5";
            }
            else
            {
                flag = !Asn1Utils.nH(algorithm, "sha1") && !Asn1Utils.nH(algorithm, "sha-1");
                if (!flag)
                {
                    oid = "1.3.14.3.2.26";
                }
                else
                {
                    flag = !Asn1Utils.nH(algorithm, "sha256") && !Asn1Utils.nH(algorithm, "sha-256");
                    if (!flag)
                    {
                        oid = "2.16.840.1.101.3.4.2.1";
                    }
                    else
                    {
                        flag = !Asn1Utils.nH(algorithm, "sha384") && !Asn1Utils.nH(algorithm, "sha-384");
                        if (!flag)
                        {
                            oid = "2.16.840.1.101.3.4.2.2";
                        }
                        else
                        {
                            flag = !Asn1Utils.nH(algorithm, "sha512") && !Asn1Utils.nH(algorithm, "sha-512");
                            if (!flag)
                            {
                                oid = "2.16.840.1.101.3.4.2.3";
                            }
                            else
                            {
                                flag = !Asn1Utils.nH(algorithm, "sha224") && !Asn1Utils.nH(algorithm, "sha-224");
                                if (!flag)
                                {
                                    oid = "2.16.840.1.101.3.4.2.4";
                                }
                                else
                                {
                                    // An unmatched name throws Asn1Exception whose message ends
                                    // with the name that was given.
                                    throw new Asn1Exception("Unknown hash oid:" + algorithm);
                                }
                            }
                        }
                    }
                }
            }
            return oid;
        }
        /// <summary>
        /// Return the encryption algorithm name for an oid, e.g.
        ///	RSAES-PKCS1-v1_5 or RSAES-OAEP Only supports RSA for now
        /// </summary>
        public static string GetRsaEncryptionPadding(string oid)
        {
            string name;
            // Only 1.2.840.113549.1.1.7 yields RSAES-OAEP. Any other string, including an OID from
            // an unrelated algorithm, yields RSAES-PKCS1-v1_5, and a null oid throws
            // NullReferenceException.
            bool flag = !oid.Equals("1.2.840.113549.1.1.7");
            if (!flag)
            {
                name = "RSAES-OAEP";
            }
            else
            {
                name = "RSAES-PKCS1-v1_5";
            }
            return name;
        }
        /// <summary>
        /// Return the signature algorithm name for an oid, e.g.
        ///	RSASSA-PKCS1-v1_5 or RSASSA-PSS Only supports RSA for now
        /// </summary>
        public static string GetRsaSignaturePadding(string oid)
        {
            string name;
            // Only 1.2.840.113549.1.1.10 yields RSASSA-PSS. Every other non-null string yields
            // RSASSA-PKCS1-v1_5.
            bool flag = !oid.Equals("1.2.840.113549.1.1.10");
            if (!flag)
            {
                name = "RSASSA-PSS";
            }
            else
            {
                name = "RSASSA-PKCS1-v1_5";
            }
            return name;
        }
        /// <summary>
        /// Returns the key size in bits.
        /// </summary>
        public static int GetCipherKeySize(string oid)
        {
            int size;
            // Several OIDs share a size: 1.2.840.113549.3.2, 1.2.840.113549.3.4 and
            // 2.16.840.1.101.3.4.1.2 all return 128.
            bool flag = !oid.Equals("1.2.840.113549.3.2");
            if (!flag)
            {
                size = 128;
            }
            else
            {
                flag = !oid.Equals("1.2.840.113549.3.7");
                if (!flag)
                {
                    size = 192;
                }
                else
                {
                    flag = !oid.Equals("1.3.14.3.2.7");
                    if (!flag)
                    {
                        size = 64;
                    }
                    else
                    {
                        flag = !oid.Equals("1.2.840.113549.3.4");
                        if (!flag)
                        {
                            size = 128;
                        }
                        else
                        {
                            flag = !oid.Equals("2.16.840.1.101.3.4.1.2");
                            if (!flag)
                            {
                                size = 128;
                            }
                            else
                            {
                                flag = !oid.Equals("2.16.840.1.101.3.4.1.22");
                                if (!flag)
                                {
                                    size = 192;
                                }
                                else
                                {
                                    flag = !oid.Equals("2.16.840.1.101.3.4.1.42");
                                    if (!flag)
                                    {
                                        size = 256;
                                    }
                                    else
                                    {
                                        // Unknown OIDs return -1 rather than throwing, so callers
                                        // must test for a negative size before using the value.
                                        size = -1;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return size;
        }
    }
}
