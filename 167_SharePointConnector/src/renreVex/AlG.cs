/*
 * Keeps a registry of TLS cipher suites and builds, for a chosen suite, the symmetric cipher, HMAC
 * and key-expansion helpers a record layer uses. The static constructor gathers the suite
 * templates into two collections: an id table holding every suite in its array, and an ordered
 * list of the non-anonymous ones. Name lookups and the offer list built by U(suiteList, ...) read
 * the list, while k(id, ...) and the server-side choice e(...) read the id table. A working suite
 * is a copy made by s and prepared by f, which creates the cipher and HMAC. Keys and IVs then go
 * in through T, e and C, AEAD nonces through r, and records through k (encryptor side) and J
 * (decryptor side). The static helpers O, h, a, p and U compute one-shot HMACs and an HMAC-chained
 * expansion of a secret over a length-prefixed label, and D and v give printable names for suite
 * ids.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace renreVex
{
    /// <summary>
    /// Each instance holds one suite's parameters. On the static template fields, m_algC, m_algH
    /// and the transforms stay null because f never runs on them. Copies made by s or k have had f
    /// run and hold their own cipher, HMAC, key arrays and cached transforms, so state set on one
    /// copy is not seen by another.
    /// </summary>
    internal sealed class AlG
    {
        /// <summary>
        /// This form forwards 768 as m_minVerSv, so every suite declared below without a ninth
        /// argument (the plain CBC, 3DES, DES and RC4 entries) ends up with 768.
        /// </summary>
        public AlG(
            string name,
            int id,
            int keyExchType,
            int macType,
            string cipherMethod,
            int cipherBits,
            int minVerNum,
            int extensionSN)
            : this(name, id, keyExchType, macType, cipherMethod, cipherBits, minVerNum, extensionSN, 768)
        {
        }

        /// <summary>
        /// cipherBits is turned into whole bytes by integer division: 128 becomes 16, 192 becomes
        /// 24, and the export value 40 becomes 5. s multiplies m_cipherKeySize by 8 when copying,
        /// which gives back these exact bit counts because every shown bit count is a multiple of
        /// 8.
        /// </summary>
        public AlG(

            string		   name,
			int			   id,
            int            keyExchType,
            int            macType,
			string		   cipherMethod,
			int		   cipherBits,
            int            minVerNum,
			int			   extensionSN,
            int            minVerSv)
		{
			this.m_name = name;
			this.m_id = id;
            this.m_MinVerNum = minVerNum;
            this.m_macType = macType;
            this.m_minVerSv = minVerSv;
			this.m_extensionSN = extensionSN;
			this.m_cipherMethod = cipherMethod;
			this.m_cipherKeySize = cipherBits / 8;
            this.m_keyExchType = keyExchType;
		}

        /// <summary>
        /// C# runs static field initializers in textual order before this body, so both collections
        /// and every suite field already exist when the array below is built.
        /// </summary>
        static AlG()
        {
            // The order of this array is the order of s_suiteList, and therefore the order of ids
            // that U(suiteList, ...) returns when the list contains "*". A suite field left out of
            // this array cannot be reached by k, e, U or FindByName, although D can still name its
            // id.
            AlG[] suites = new AlG[]
            {
                u, d, K, dT, dQ, dl, dr, dp, uV, uF,
                de, uN, uB, dI, dm, uC, ua, uH, us, uO,
                uQ, dC, dV, dH, fpd, Q, da, dO, fpc, W,
                ds, fpn, dB, dN, F, fpl, uz, dY, ur, Y,
                dd, x, fpp, dG, uI, ul, du, V, fpe, um,
                dJ, up, dK, fpf, H, z, uu, fpg, fph, uY,
                ux, fpi, fpj, uJ, ue, uT, fpk, dF, fpm, fpo,
                dW, fpq, dx, uK, ud, uG, uW
            };

            // Both collections are cleared before filling, so afterwards they contain exactly the
            // entries that come from this array.
            s_suiteList.Clear();
            s_suitesById.Clear();
            for (int i = 0; i < suites.Length; i++)
            {
                // Every suite, anonymous ones included, is paired with its own id in s_suitesById
                // through All.e. This is the table that k(id, ...) and e(...) read.
                All.e(s_suitesById, suites[i].Rl(), suites[i]);
                // A suite enters s_suiteList only if its id has no bits in 0xFF0000 and its
                // key-exchange code is not anonymous (9, 10 or 15). For example, the anonymous
                // suite 58 stays out of the list but can still be found by id.
                if ((suites[i].Rl() & 0xFF0000) == 0 && !suites[i].RZ())
                {
                    s_suiteList.Add(suites[i]);
                }
            }
        }

        /// <summary>
        /// Reads the display string from s_suiteNames through All.T, and builds "Unknown (" + id +
        /// ")" when Als.ns reports true for that result. For a listed id the table string comes
        /// back as is, so D(4865) gives "TLS_AES_128_GCM_SHA256 (0x1301)".
        /// </summary>
        internal static string D(int id)
        {
            string name = (string)All.T(s_suiteNames, id);
            if (Als.ns(name))
            {
                name = "Unknown (" + id + ")";
            }
            return name;
        }

        /// <summary>
        /// Builds the fixed list of 18 suite names that is kept in s_defaultSuiteNames. Each string
        /// is spelled the same way as the m_name of a declared suite field, so an exact comparison
        /// such as the one in FindByName can match it.
        /// </summary>
        internal static AQx T()
        {
            AQx names = new AQx();
            names.Add("TLS_ECDHE_ECDSA_WITH_3DES_EDE_CBC_SHA");
            names.Add("TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA");
            names.Add("TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256");
            names.Add("TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256");
            names.Add("TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA");
            names.Add("TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384");
            names.Add("TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384");
            names.Add("TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA");
            names.Add("TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA");
            names.Add("TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256");
            names.Add("TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256");
            names.Add("TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA");
            names.Add("TLS_RSA_WITH_3DES_EDE_CBC_SHA");
            names.Add("TLS_RSA_WITH_AES_128_CBC_SHA256");
            names.Add("TLS_RSA_WITH_AES_128_GCM_SHA256");
            names.Add("TLS_RSA_WITH_AES_256_CBC_SHA");
            names.Add("TLS_RSA_WITH_AES_256_CBC_SHA256");
            names.Add("TLS_RSA_WITH_AES_256_GCM_SHA384");
            return names;
        }

        /// <summary>
        /// Builds the table of display strings, keyed by id, that is stored in s_suiteNames and
        /// read by D. Each string ends with its key written in hex, so key 49199 maps to a name
        /// followed by "(0xc02f)". The keys are not contiguous, for example 70 is followed by 96.
        /// </summary>
        internal static Hashtable v()
        {
            Hashtable names = new Hashtable();
            All.e(names, 1, "TLS_RSA_WITH_NULL_MD5 (0x0001)");
            All.e(names, 2, "TLS_RSA_WITH_NULL_SHA (0x0002)");
            All.e(names, 3, "TLS_RSA_EXPORT_WITH_RC4_40_MD5 (0x0003)");
            All.e(names, 4, "TLS_RSA_WITH_RC4_128_MD5 (0x0004)");
            All.e(names, 5, "TLS_RSA_WITH_RC4_128_SHA (0x0005)");
            All.e(names, 6, "TLS_RSA_EXPORT_WITH_RC2_CBC_40_MD5 (0x0006)");
            All.e(names, 7, "TLS_RSA_WITH_IDEA_CBC_SHA (0x0007)");
            All.e(names, 8, "TLS_RSA_EXPORT_WITH_DES40_CBC_SHA (0x0008)");
            All.e(names, 9, "TLS_RSA_WITH_DES_CBC_SHA (0x0009)");
            All.e(names, 10, "TLS_RSA_WITH_3DES_EDE_CBC_SHA (0x000a)");
            All.e(names, 11, "TLS_DH_DSS_EXPORT_WITH_DES40_CBC_SHA (0x000b)");
            All.e(names, 12, "TLS_DH_DSS_WITH_DES_CBC_SHA (0x000c)");
            All.e(names, 13, "TLS_DH_DSS_WITH_3DES_EDE_CBC_SHA (0x000d)");
            All.e(names, 14, "TLS_DH_RSA_EXPORT_WITH_DES40_CBC_SHA (0x000e)");
            All.e(names, 15, "TLS_DH_RSA_WITH_DES_CBC_SHA (0x000f)");
            All.e(names, 16, "TLS_DH_RSA_WITH_3DES_EDE_CBC_SHA (0x0010)");
            All.e(names, 17, "TLS_DHE_DSS_EXPORT_WITH_DES40_CBC_SHA (0x0011)");
            All.e(names, 18, "TLS_DHE_DSS_WITH_DES_CBC_SHA (0x0012)");
            All.e(names, 19, "TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA (0x0013)");
            All.e(names, 20, "TLS_DHE_RSA_EXPORT_WITH_DES40_CBC_SHA (0x0014)");
            All.e(names, 21, "TLS_DHE_RSA_WITH_DES_CBC_SHA (0x0015)");
            All.e(names, 22, "TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA (0x0016)");
            All.e(names, 23, "TLS_DH_anon_EXPORT_WITH_RC4_40_MD5 (0x0017)");
            All.e(names, 24, "TLS_DH_anon_WITH_RC4_128_MD5 (0x0018)");
            All.e(names, 25, "TLS_DH_anon_EXPORT_WITH_DES40_CBC_SHA (0x0019)");
            All.e(names, 26, "TLS_DH_anon_WITH_DES_CBC_SHA (0x001a)");
            All.e(names, 27, "TLS_DH_anon_WITH_3DES_EDE_CBC_SHA (0x001b)");
            All.e(names, 28, "SSL_FORTEZZA_KEA_WITH_NULL_SHA (0x001c)");
            All.e(names, 29, "SSL_FORTEZZA_KEA_WITH_FORTEZZA_CBC_SHA (0x001d)");
            All.e(names, 30, "TLS_KRB5_WITH_DES_CBC_SHA (0x001e)");
            All.e(names, 31, "TLS_KRB5_WITH_3DES_EDE_CBC_SHA (0x001f)");
            All.e(names, 32, "TLS_KRB5_WITH_RC4_128_SHA (0x0020)");
            All.e(names, 33, "TLS_KRB5_WITH_IDEA_CBC_SHA (0x0021)");
            All.e(names, 34, "TLS_KRB5_WITH_DES_CBC_MD5 (0x0022)");
            All.e(names, 35, "TLS_KRB5_WITH_3DES_EDE_CBC_MD5 (0x0023)");
            All.e(names, 36, "TLS_KRB5_WITH_RC4_128_MD5 (0x0024)");
            All.e(names, 37, "TLS_KRB5_WITH_IDEA_CBC_MD5 (0x0025)");
            All.e(names, 38, "TLS_KRB5_EXPORT_WITH_DES_CBC_40_SHA (0x0026)");
            All.e(names, 39, "TLS_KRB5_EXPORT_WITH_RC2_CBC_40_SHA (0x0027)");
            All.e(names, 40, "TLS_KRB5_EXPORT_WITH_RC4_40_SHA (0x0028)");
            All.e(names, 41, "TLS_KRB5_EXPORT_WITH_DES_CBC_40_MD5 (0x0029)");
            All.e(names, 42, "TLS_KRB5_EXPORT_WITH_RC2_CBC_40_MD5 (0x002a)");
            All.e(names, 43, "TLS_KRB5_EXPORT_WITH_RC4_40_MD5 (0x002b)");
            All.e(names, 44, "TLS_PSK_WITH_NULL_SHA (0x002c)");
            All.e(names, 45, "TLS_DHE_PSK_WITH_NULL_SHA (0x002d)");
            All.e(names, 46, "TLS_RSA_PSK_WITH_NULL_SHA (0x002e)");
            All.e(names, 47, "TLS_RSA_WITH_AES_128_CBC_SHA (0x002f)");
            All.e(names, 48, "TLS_DH_DSS_WITH_AES_128_CBC_SHA (0x0030)");
            All.e(names, 49, "TLS_DH_RSA_WITH_AES_128_CBC_SHA (0x0031)");
            All.e(names, 50, "TLS_DHE_DSS_WITH_AES_128_CBC_SHA (0x0032)");
            All.e(names, 51, "TLS_DHE_RSA_WITH_AES_128_CBC_SHA (0x0033)");
            All.e(names, 52, "TLS_DH_anon_WITH_AES_128_CBC_SHA (0x0034)");
            All.e(names, 53, "TLS_RSA_WITH_AES_256_CBC_SHA (0x0035)");
            All.e(names, 54, "TLS_DH_DSS_WITH_AES_256_CBC_SHA (0x0036)");
            All.e(names, 55, "TLS_DH_RSA_WITH_AES_256_CBC_SHA (0x0037)");
            All.e(names, 56, "TLS_DHE_DSS_WITH_AES_256_CBC_SHA (0x0038)");
            All.e(names, 57, "TLS_DHE_RSA_WITH_AES_256_CBC_SHA (0x0039)");
            All.e(names, 58, "TLS_DH_anon_WITH_AES_256_CBC_SHA (0x003a)");
            All.e(names, 59, "TLS_RSA_WITH_NULL_SHA256 (0x003b)");
            All.e(names, 60, "TLS_RSA_WITH_AES_128_CBC_SHA256 (0x003c)");
            All.e(names, 61, "TLS_RSA_WITH_AES_256_CBC_SHA256 (0x003d)");
            All.e(names, 62, "TLS_DH_DSS_WITH_AES_128_CBC_SHA256 (0x003e)");
            All.e(names, 63, "TLS_DH_RSA_WITH_AES_128_CBC_SHA256 (0x003f)");
            All.e(names, 64, "TLS_DHE_DSS_WITH_AES_128_CBC_SHA256 (0x0040)");
            All.e(names, 65, "TLS_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0041)");
            All.e(names, 66, "TLS_DH_DSS_WITH_CAMELLIA_128_CBC_SHA (0x0042)");
            All.e(names, 67, "TLS_DH_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0043)");
            All.e(names, 68, "TLS_DHE_DSS_WITH_CAMELLIA_128_CBC_SHA (0x0044)");
            All.e(names, 69, "TLS_DHE_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0045)");
            All.e(names, 70, "TLS_DH_anon_WITH_CAMELLIA_128_CBC_SHA (0x0046)");
            All.e(names, 96, "TLS_RSA_EXPORT1024_WITH_RC4_56_MD5 (0x0060)");
            All.e(names, 97, "TLS_RSA_EXPORT1024_WITH_RC2_CBC_56_MD5 (0x0061)");
            All.e(names, 98, "TLS_RSA_EXPORT1024_WITH_DES_CBC_SHA (0x0062)");
            All.e(names, 99, "TLS_DHE_DSS_EXPORT1024_WITH_DES_CBC_SHA (0x0063)");
            All.e(names, 100, "TLS_RSA_EXPORT1024_WITH_RC4_56_SHA (0x0064)");
            All.e(names, 101, "TLS_DHE_DSS_EXPORT1024_WITH_RC4_56_SHA (0x0065)");
            All.e(names, 102, "TLS_DHE_DSS_WITH_RC4_128_SHA (0x0066)");
            All.e(names, 103, "TLS_DHE_RSA_WITH_AES_128_CBC_SHA256 (0x0067)");
            All.e(names, 104, "TLS_DH_DSS_WITH_AES_256_CBC_SHA256 (0x0068)");
            All.e(names, 105, "TLS_DH_RSA_WITH_AES_256_CBC_SHA256 (0x0069)");
            All.e(names, 106, "TLS_DHE_DSS_WITH_AES_256_CBC_SHA256 (0x006a)");
            All.e(names, 107, "TLS_DHE_RSA_WITH_AES_256_CBC_SHA256 (0x006b)");
            All.e(names, 108, "TLS_DH_anon_WITH_AES_128_CBC_SHA256 (0x006c)");
            All.e(names, 109, "TLS_DH_anon_WITH_AES_256_CBC_SHA256 (0x006d)");
            All.e(names, 128, "TLS_GOSTR341094_WITH_28147_CNT_IMIT (0x0080)");
            All.e(names, 129, "TLS_GOSTR341001_WITH_28147_CNT_IMIT (0x0081)");
            All.e(names, 130, "TLS_GOSTR341094_WITH_NULL_GOSTR3411 (0x0082)");
            All.e(names, 131, "TLS_GOSTR341001_WITH_NULL_GOSTR3411 (0x0083)");
            All.e(names, 132, "TLS_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0084)");
            All.e(names, 133, "TLS_DH_DSS_WITH_CAMELLIA_256_CBC_SHA (0x0085)");
            All.e(names, 134, "TLS_DH_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0086)");
            All.e(names, 135, "TLS_DHE_DSS_WITH_CAMELLIA_256_CBC_SHA (0x0087)");
            All.e(names, 136, "TLS_DHE_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0088)");
            All.e(names, 137, "TLS_DH_anon_WITH_CAMELLIA_256_CBC_SHA (0x0089)");
            All.e(names, 138, "TLS_PSK_WITH_RC4_128_SHA (0x008a)");
            All.e(names, 139, "TLS_PSK_WITH_3DES_EDE_CBC_SHA (0x008b)");
            All.e(names, 140, "TLS_PSK_WITH_AES_128_CBC_SHA (0x008c)");
            All.e(names, 141, "TLS_PSK_WITH_AES_256_CBC_SHA (0x008d)");
            All.e(names, 142, "TLS_DHE_PSK_WITH_RC4_128_SHA (0x008e)");
            All.e(names, 143, "TLS_DHE_PSK_WITH_3DES_EDE_CBC_SHA (0x008f)");
            All.e(names, 144, "TLS_DHE_PSK_WITH_AES_128_CBC_SHA (0x0090)");
            All.e(names, 145, "TLS_DHE_PSK_WITH_AES_256_CBC_SHA (0x0091)");
            All.e(names, 146, "TLS_RSA_PSK_WITH_RC4_128_SHA (0x0092)");
            All.e(names, 147, "TLS_RSA_PSK_WITH_3DES_EDE_CBC_SHA (0x0093)");
            All.e(names, 148, "TLS_RSA_PSK_WITH_AES_128_CBC_SHA (0x0094)");
            All.e(names, 149, "TLS_RSA_PSK_WITH_AES_256_CBC_SHA (0x0095)");
            All.e(names, 150, "TLS_RSA_WITH_SEED_CBC_SHA (0x0096)");
            All.e(names, 151, "TLS_DH_DSS_WITH_SEED_CBC_SHA (0x0097)");
            All.e(names, 152, "TLS_DH_RSA_WITH_SEED_CBC_SHA (0x0098)");
            All.e(names, 153, "TLS_DHE_DSS_WITH_SEED_CBC_SHA (0x0099)");
            All.e(names, 154, "TLS_DHE_RSA_WITH_SEED_CBC_SHA (0x009a)");
            All.e(names, 155, "TLS_DH_anon_WITH_SEED_CBC_SHA (0x009b)");
            All.e(names, 156, "TLS_RSA_WITH_AES_128_GCM_SHA256 (0x009c)");
            All.e(names, 157, "TLS_RSA_WITH_AES_256_GCM_SHA384 (0x009d)");
            All.e(names, 158, "TLS_DHE_RSA_WITH_AES_128_GCM_SHA256 (0x009e)");
            All.e(names, 159, "TLS_DHE_RSA_WITH_AES_256_GCM_SHA384 (0x009f)");
            All.e(names, 160, "TLS_DH_RSA_WITH_AES_128_GCM_SHA256 (0x00a0)");
            All.e(names, 161, "TLS_DH_RSA_WITH_AES_256_GCM_SHA384 (0x00a1)");
            All.e(names, 162, "TLS_DHE_DSS_WITH_AES_128_GCM_SHA256 (0x00a2)");
            All.e(names, 163, "TLS_DHE_DSS_WITH_AES_256_GCM_SHA384 (0x00a3)");
            All.e(names, 164, "TLS_DH_DSS_WITH_AES_128_GCM_SHA256 (0x00a4)");
            All.e(names, 165, "TLS_DH_DSS_WITH_AES_256_GCM_SHA384 (0x00a5)");
            All.e(names, 166, "TLS_DH_anon_WITH_AES_128_GCM_SHA256 (0x00a6)");
            All.e(names, 167, "TLS_DH_anon_WITH_AES_256_GCM_SHA384 (0x00a7)");
            All.e(names, 168, "TLS_PSK_WITH_AES_128_GCM_SHA256 (0x00a8)");
            All.e(names, 169, "TLS_PSK_WITH_AES_256_GCM_SHA384 (0x00a9)");
            All.e(names, 170, "TLS_DHE_PSK_WITH_AES_128_GCM_SHA256 (0x00aa)");
            All.e(names, 171, "TLS_DHE_PSK_WITH_AES_256_GCM_SHA384 (0x00ab)");
            All.e(names, 172, "TLS_RSA_PSK_WITH_AES_128_GCM_SHA256 (0x00ac)");
            All.e(names, 173, "TLS_RSA_PSK_WITH_AES_256_GCM_SHA384 (0x00ad)");
            All.e(names, 174, "TLS_PSK_WITH_AES_128_CBC_SHA256 (0x00ae)");
            All.e(names, 175, "TLS_PSK_WITH_AES_256_CBC_SHA384 (0x00af)");
            All.e(names, 176, "TLS_PSK_WITH_NULL_SHA256 (0x00b0)");
            All.e(names, 177, "TLS_PSK_WITH_NULL_SHA384 (0x00b1)");
            All.e(names, 178, "TLS_DHE_PSK_WITH_AES_128_CBC_SHA256 (0x00b2)");
            All.e(names, 179, "TLS_DHE_PSK_WITH_AES_256_CBC_SHA384 (0x00b3)");
            All.e(names, 180, "TLS_DHE_PSK_WITH_NULL_SHA256 (0x00b4)");
            All.e(names, 181, "TLS_DHE_PSK_WITH_NULL_SHA384 (0x00b5)");
            All.e(names, 182, "TLS_RSA_PSK_WITH_AES_128_CBC_SHA256 (0x00b6)");
            All.e(names, 183, "TLS_RSA_PSK_WITH_AES_256_CBC_SHA384 (0x00b7)");
            All.e(names, 184, "TLS_RSA_PSK_WITH_NULL_SHA256 (0x00b8)");
            All.e(names, 185, "TLS_RSA_PSK_WITH_NULL_SHA384 (0x00b9)");
            All.e(names, 186, "TLS_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00ba)");
            All.e(names, 187, "TLS_DH_DSS_WITH_CAMELLIA_128_CBC_SHA256 (0x00bb)");
            All.e(names, 188, "TLS_DH_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00bc)");
            All.e(names, 189, "TLS_DHE_DSS_WITH_CAMELLIA_128_CBC_SHA256 (0x00bd)");
            All.e(names, 190, "TLS_DHE_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00be)");
            All.e(names, 191, "TLS_DH_anon_WITH_CAMELLIA_128_CBC_SHA256 (0x00bf)");
            All.e(names, 192, "TLS_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c0)");
            All.e(names, 193, "TLS_DH_DSS_WITH_CAMELLIA_256_CBC_SHA256 (0x00c1)");
            All.e(names, 194, "TLS_DH_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c2)");
            All.e(names, 195, "TLS_DHE_DSS_WITH_CAMELLIA_256_CBC_SHA256 (0x00c3)");
            All.e(names, 196, "TLS_DHE_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c4)");
            All.e(names, 197, "TLS_DH_anon_WITH_CAMELLIA_256_CBC_SHA256 (0x00c5)");
            All.e(names, 49153, "TLS_ECDH_ECDSA_WITH_NULL_SHA (0xc001)");
            All.e(names, 49154, "TLS_ECDH_ECDSA_WITH_RC4_128_SHA (0xc002)");
            All.e(names, 49155, "TLS_ECDH_ECDSA_WITH_3DES_EDE_CBC_SHA (0xc003)");
            All.e(names, 49156, "TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA (0xc004)");
            All.e(names, 49157, "TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA (0xc005)");
            All.e(names, 49158, "TLS_ECDHE_ECDSA_WITH_NULL_SHA (0xc006)");
            All.e(names, 49159, "TLS_ECDHE_ECDSA_WITH_RC4_128_SHA (0xc007)");
            All.e(names, 49160, "TLS_ECDHE_ECDSA_WITH_3DES_EDE_CBC_SHA (0xc008)");
            All.e(names, 49161, "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA (0xc009)");
            All.e(names, 49162, "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA (0xc00a)");
            All.e(names, 49163, "TLS_ECDH_RSA_WITH_NULL_SHA (0xc00b)");
            All.e(names, 49164, "TLS_ECDH_RSA_WITH_RC4_128_SHA (0xc00c)");
            All.e(names, 49165, "TLS_ECDH_RSA_WITH_3DES_EDE_CBC_SHA (0xc00d)");
            All.e(names, 49166, "TLS_ECDH_RSA_WITH_AES_128_CBC_SHA (0xc00e)");
            All.e(names, 49167, "TLS_ECDH_RSA_WITH_AES_256_CBC_SHA (0xc00f)");
            All.e(names, 49168, "TLS_ECDHE_RSA_WITH_NULL_SHA (0xc010)");
            All.e(names, 49169, "TLS_ECDHE_RSA_WITH_RC4_128_SHA (0xc011)");
            All.e(names, 49170, "TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA (0xc012)");
            All.e(names, 49171, "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA (0xc013)");
            All.e(names, 49172, "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA (0xc014)");
            All.e(names, 49173, "TLS_ECDH_anon_WITH_NULL_SHA (0xc015)");
            All.e(names, 49174, "TLS_ECDH_anon_WITH_RC4_128_SHA (0xc016)");
            All.e(names, 49175, "TLS_ECDH_anon_WITH_3DES_EDE_CBC_SHA (0xc017)");
            All.e(names, 49176, "TLS_ECDH_anon_WITH_AES_128_CBC_SHA (0xc018)");
            All.e(names, 49177, "TLS_ECDH_anon_WITH_AES_256_CBC_SHA (0xc019)");
            All.e(names, 49178, "TLS_SRP_SHA_WITH_3DES_EDE_CBC_SHA (0xc01a)");
            All.e(names, 49179, "TLS_SRP_SHA_RSA_WITH_3DES_EDE_CBC_SHA (0xc01b)");
            All.e(names, 49180, "TLS_SRP_SHA_DSS_WITH_3DES_EDE_CBC_SHA (0xc01c)");
            All.e(names, 49181, "TLS_SRP_SHA_WITH_AES_128_CBC_SHA (0xc01d)");
            All.e(names, 49182, "TLS_SRP_SHA_RSA_WITH_AES_128_CBC_SHA (0xc01e)");
            All.e(names, 49183, "TLS_SRP_SHA_DSS_WITH_AES_128_CBC_SHA (0xc01f)");
            All.e(names, 49184, "TLS_SRP_SHA_WITH_AES_256_CBC_SHA (0xc020)");
            All.e(names, 49185, "TLS_SRP_SHA_RSA_WITH_AES_256_CBC_SHA (0xc021)");
            All.e(names, 49186, "TLS_SRP_SHA_DSS_WITH_AES_256_CBC_SHA (0xc022)");
            All.e(names, 49187, "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256 (0xc023)");
            All.e(names, 49188, "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384 (0xc024)");
            All.e(names, 49189, "TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA256 (0xc025)");
            All.e(names, 49190, "TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA384 (0xc026)");
            All.e(names, 49191, "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256 (0xc027)");
            All.e(names, 49192, "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA384 (0xc028)");
            All.e(names, 49193, "TLS_ECDH_RSA_WITH_AES_128_CBC_SHA256 (0xc029)");
            All.e(names, 49194, "TLS_ECDH_RSA_WITH_AES_256_CBC_SHA384 (0xc02a)");
            All.e(names, 49195, "TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256 (0xc02b)");
            All.e(names, 49196, "TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384 (0xc02c)");
            All.e(names, 49197, "TLS_ECDH_ECDSA_WITH_AES_128_GCM_SHA256 (0xc02d)");
            All.e(names, 49198, "TLS_ECDH_ECDSA_WITH_AES_256_GCM_SHA384 (0xc02e)");
            All.e(names, 49199, "TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256 (0xc02f)");
            All.e(names, 49200, "TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384 (0xc030)");
            All.e(names, 49201, "TLS_ECDH_RSA_WITH_AES_128_GCM_SHA256 (0xc031)");
            All.e(names, 49202, "TLS_ECDH_RSA_WITH_AES_256_GCM_SHA384 (0xc032)");
            All.e(names, 49203, "TLS_ECDHE_PSK_WITH_RC4_128_SHA (0xc033)");
            All.e(names, 49204, "TLS_ECDHE_PSK_WITH_3DES_EDE_CBC_SHA (0xc034)");
            All.e(names, 49205, "TLS_ECDHE_PSK_WITH_AES_128_CBC_SHA (0xc035)");
            All.e(names, 49206, "TLS_ECDHE_PSK_WITH_AES_256_CBC_SHA (0xc036)");
            All.e(names, 49207, "TLS_ECDHE_PSK_WITH_AES_128_CBC_SHA256 (0xc037)");
            All.e(names, 49208, "TLS_ECDHE_PSK_WITH_AES_256_CBC_SHA384 (0xc038)");
            All.e(names, 49209, "TLS_ECDHE_PSK_WITH_NULL_SHA (0xc039)");
            All.e(names, 49210, "TLS_ECDHE_PSK_WITH_NULL_SHA256 (0xc03a)");
            All.e(names, 49211, "TLS_ECDHE_PSK_WITH_NULL_SHA384 (0xc03b)");
            All.e(names, 49212, "TLS_RSA_WITH_ARIA_128_CBC_SHA256 (0xc03c)");
            All.e(names, 49213, "TLS_RSA_WITH_ARIA_256_CBC_SHA384 (0xc03d)");
            All.e(names, 49214, "TLS_DH_DSS_WITH_ARIA_128_CBC_SHA256 (0xc03e)");
            All.e(names, 49215, "TLS_DH_DSS_WITH_ARIA_256_CBC_SHA384 (0xc03f)");
            All.e(names, 49216, "TLS_DH_RSA_WITH_ARIA_128_CBC_SHA256 (0xc040)");
            All.e(names, 49217, "TLS_DH_RSA_WITH_ARIA_256_CBC_SHA384 (0xc041)");
            All.e(names, 49218, "TLS_DHE_DSS_WITH_ARIA_128_CBC_SHA256 (0xc042)");
            All.e(names, 49219, "TLS_DHE_DSS_WITH_ARIA_256_CBC_SHA384 (0xc043)");
            All.e(names, 49220, "TLS_DHE_RSA_WITH_ARIA_128_CBC_SHA256 (0xc044)");
            All.e(names, 49221, "TLS_DHE_RSA_WITH_ARIA_256_CBC_SHA384 (0xc045)");
            All.e(names, 49222, "TLS_DH_anon_WITH_ARIA_128_CBC_SHA256 (0xc046)");
            All.e(names, 49223, "TLS_DH_anon_WITH_ARIA_256_CBC_SHA384 (0xc047)");
            All.e(names, 49224, "TLS_ECDHE_ECDSA_WITH_ARIA_128_CBC_SHA256 (0xc048)");
            All.e(names, 49225, "TLS_ECDHE_ECDSA_WITH_ARIA_256_CBC_SHA384 (0xc049)");
            All.e(names, 49226, "TLS_ECDH_ECDSA_WITH_ARIA_128_CBC_SHA256 (0xc04a)");
            All.e(names, 49227, "TLS_ECDH_ECDSA_WITH_ARIA_256_CBC_SHA384 (0xc04b)");
            All.e(names, 49228, "TLS_ECDHE_RSA_WITH_ARIA_128_CBC_SHA256 (0xc04c)");
            All.e(names, 49229, "TLS_ECDHE_RSA_WITH_ARIA_256_CBC_SHA384 (0xc04d)");
            All.e(names, 49230, "TLS_ECDH_RSA_WITH_ARIA_128_CBC_SHA256 (0xc04e)");
            All.e(names, 49231, "TLS_ECDH_RSA_WITH_ARIA_256_CBC_SHA384 (0xc04f)");
            All.e(names, 49232, "TLS_RSA_WITH_ARIA_128_GCM_SHA256 (0xc050)");
            All.e(names, 49233, "TLS_RSA_WITH_ARIA_256_GCM_SHA384 (0xc051)");
            All.e(names, 49234, "TLS_DHE_RSA_WITH_ARIA_128_GCM_SHA256 (0xc052)");
            All.e(names, 49235, "TLS_DHE_RSA_WITH_ARIA_256_GCM_SHA384 (0xc053)");
            All.e(names, 49236, "TLS_DH_RSA_WITH_ARIA_128_GCM_SHA256 (0xc054)");
            All.e(names, 49237, "TLS_DH_RSA_WITH_ARIA_256_GCM_SHA384 (0xc055)");
            All.e(names, 49238, "TLS_DHE_DSS_WITH_ARIA_128_GCM_SHA256 (0xc056)");
            All.e(names, 49239, "TLS_DHE_DSS_WITH_ARIA_256_GCM_SHA384 (0xc057)");
            All.e(names, 49240, "TLS_DH_DSS_WITH_ARIA_128_GCM_SHA256 (0xc058)");
            All.e(names, 49241, "TLS_DH_DSS_WITH_ARIA_256_GCM_SHA384 (0xc059)");
            All.e(names, 49242, "TLS_DH_anon_WITH_ARIA_128_GCM_SHA256 (0xc05a)");
            All.e(names, 49243, "TLS_DH_anon_WITH_ARIA_256_GCM_SHA384 (0xc05b)");
            All.e(names, 49244, "TLS_ECDHE_ECDSA_WITH_ARIA_128_GCM_SHA256 (0xc05c)");
            All.e(names, 49245, "TLS_ECDHE_ECDSA_WITH_ARIA_256_GCM_SHA384 (0xc05d)");
            All.e(names, 49246, "TLS_ECDH_ECDSA_WITH_ARIA_128_GCM_SHA256 (0xc05e)");
            All.e(names, 49247, "TLS_ECDH_ECDSA_WITH_ARIA_256_GCM_SHA384 (0xc05f)");
            All.e(names, 49248, "TLS_ECDHE_RSA_WITH_ARIA_128_GCM_SHA256 (0xc060)");
            All.e(names, 49249, "TLS_ECDHE_RSA_WITH_ARIA_256_GCM_SHA384 (0xc061)");
            All.e(names, 49250, "TLS_ECDH_RSA_WITH_ARIA_128_GCM_SHA256 (0xc062)");
            All.e(names, 49251, "TLS_ECDH_RSA_WITH_ARIA_256_GCM_SHA384 (0xc063)");
            All.e(names, 49252, "TLS_PSK_WITH_ARIA_128_CBC_SHA256 (0xc064)");
            All.e(names, 49253, "TLS_PSK_WITH_ARIA_256_CBC_SHA384 (0xc065)");
            All.e(names, 49254, "TLS_DHE_PSK_WITH_ARIA_128_CBC_SHA256 (0xc066)");
            All.e(names, 49255, "TLS_DHE_PSK_WITH_ARIA_256_CBC_SHA384 (0xc067)");
            All.e(names, 49256, "TLS_RSA_PSK_WITH_ARIA_128_CBC_SHA256 (0xc068)");
            All.e(names, 49257, "TLS_RSA_PSK_WITH_ARIA_256_CBC_SHA384 (0xc069)");
            All.e(names, 49258, "TLS_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06a)");
            All.e(names, 49259, "TLS_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06b)");
            All.e(names, 49260, "TLS_DHE_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06c)");
            All.e(names, 49261, "TLS_DHE_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06d)");
            All.e(names, 49262, "TLS_RSA_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06e)");
            All.e(names, 49263, "TLS_RSA_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06f)");
            All.e(names, 49264, "TLS_ECDHE_PSK_WITH_ARIA_128_CBC_SHA256 (0xc070)");
            All.e(names, 49265, "TLS_ECDHE_PSK_WITH_ARIA_256_CBC_SHA384 (0xc071)");
            All.e(names, 49266, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc072)");
            All.e(names, 49267, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc073)");
            All.e(names, 49268, "TLS_ECDH_ECDSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc074)");
            All.e(names, 49269, "TLS_ECDH_ECDSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc075)");
            All.e(names, 49270, "TLS_ECDHE_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc076)");
            All.e(names, 49271, "TLS_ECDHE_RSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc077)");
            All.e(names, 49272, "TLS_ECDH_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc078)");
            All.e(names, 49273, "TLS_ECDH_RSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc079)");
            All.e(names, 49274, "TLS_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07a)");
            All.e(names, 49275, "TLS_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07b)");
            All.e(names, 49276, "TLS_DHE_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07c)");
            All.e(names, 49277, "TLS_DHE_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07d)");
            All.e(names, 49278, "TLS_DH_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07e)");
            All.e(names, 49279, "TLS_DH_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07f)");
            All.e(names, 49280, "TLS_DHE_DSS_WITH_CAMELLIA_128_GCM_SHA256 (0xc080)");
            All.e(names, 49281, "TLS_DHE_DSS_WITH_CAMELLIA_256_GCM_SHA384 (0xc081)");
            All.e(names, 49282, "TLS_DH_DSS_WITH_CAMELLIA_128_GCM_SHA256 (0xc082)");
            All.e(names, 49283, "TLS_DH_DSS_WITH_CAMELLIA_256_GCM_SHA384 (0xc083)");
            All.e(names, 49284, "TLS_DH_anon_WITH_CAMELLIA_128_GCM_SHA256 (0xc084)");
            All.e(names, 49285, "TLS_DH_anon_WITH_CAMELLIA_256_GCM_SHA384 (0xc085)");
            All.e(names, 49286, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc086)");
            All.e(names, 49287, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc087)");
            All.e(names, 49288, "TLS_ECDH_ECDSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc088)");
            All.e(names, 49289, "TLS_ECDH_ECDSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc089)");
            All.e(names, 49290, "TLS_ECDHE_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc08a)");
            All.e(names, 49291, "TLS_ECDHE_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc08b)");
            All.e(names, 49292, "TLS_ECDH_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc08c)");
            All.e(names, 49293, "TLS_ECDH_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc08d)");
            All.e(names, 49294, "TLS_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc08e)");
            All.e(names, 49295, "TLS_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc08f)");
            All.e(names, 49296, "TLS_DHE_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc090)");
            All.e(names, 49297, "TLS_DHE_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc091)");
            All.e(names, 49298, "TLS_RSA_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc092)");
            All.e(names, 49299, "TLS_RSA_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc093)");
            All.e(names, 49300, "TLS_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc094)");
            All.e(names, 49301, "TLS_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc095)");
            All.e(names, 49302, "TLS_DHE_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc096)");
            All.e(names, 49303, "TLS_DHE_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc097)");
            All.e(names, 49304, "TLS_RSA_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc098)");
            All.e(names, 49305, "TLS_RSA_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc099)");
            All.e(names, 49306, "TLS_ECDHE_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc09a)");
            All.e(names, 49307, "TLS_ECDHE_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc09b)");
            All.e(names, 49308, "TLS_RSA_WITH_AES_128_CCM (0xc09c)");
            All.e(names, 49309, "TLS_RSA_WITH_AES_256_CCM (0xc09d)");
            All.e(names, 49310, "TLS_DHE_RSA_WITH_AES_128_CCM (0xc09e)");
            All.e(names, 49311, "TLS_DHE_RSA_WITH_AES_256_CCM (0xc09f)");
            All.e(names, 49312, "TLS_RSA_WITH_AES_128_CCM_8 (0xc0a0)");
            All.e(names, 49313, "TLS_RSA_WITH_AES_256_CCM_8 (0xc0a1)");
            All.e(names, 49314, "TLS_DHE_RSA_WITH_AES_128_CCM_8 (0xc0a2)");
            All.e(names, 49315, "TLS_DHE_RSA_WITH_AES_256_CCM_8 (0xc0a3)");
            All.e(names, 49316, "TLS_PSK_WITH_AES_128_CCM (0xc0a4)");
            All.e(names, 49317, "TLS_PSK_WITH_AES_256_CCM (0xc0a5)");
            All.e(names, 49318, "TLS_DHE_PSK_WITH_AES_128_CCM (0xc0a6)");
            All.e(names, 49319, "TLS_DHE_PSK_WITH_AES_256_CCM (0xc0a7)");
            All.e(names, 49320, "TLS_PSK_WITH_AES_128_CCM_8 (0xc0a8)");
            All.e(names, 49321, "TLS_PSK_WITH_AES_256_CCM_8 (0xc0a9)");
            All.e(names, 49322, "TLS_PSK_DHE_WITH_AES_128_CCM_8 (0xc0aa)");
            All.e(names, 49323, "TLS_PSK_DHE_WITH_AES_256_CCM_8 (0xc0ab)");
            All.e(names, 49324, "TLS_ECDHE_ECDSA_WITH_AES_128_CCM (0xc0ac)");
            All.e(names, 49325, "TLS_ECDHE_ECDSA_WITH_AES_256_CCM (0xc0ad)");
            All.e(names, 49326, "TLS_ECDHE_ECDSA_WITH_AES_128_CCM_8 (0xc0ae)");
            All.e(names, 49327, "TLS_ECDHE_ECDSA_WITH_AES_256_CCM_8 (0xc0af)");
            All.e(names, 52243, "TLS_ECDHE_RSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc13)");
            All.e(names, 52244, "TLS_ECDHE_ECDSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc14)");
            All.e(names, 52245, "TLS_DHE_RSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc15)");
            All.e(names, 65278, "SSL_RSA_FIPS_WITH_DES_CBC_SHA (0xfefe)");
            All.e(names, 65279, "SSL_RSA_FIPS_WITH_3DES_EDE_CBC_SHA (0xfeff)");
            All.e(names, 65504, "SSL_RSA_FIPS_WITH_3DES_EDE_CBC_SHA (0xffe0)");
            All.e(names, 65505, "SSL_RSA_FIPS_WITH_DES_CBC_SHA (0xffe1)");
            // The SSL2 keys need three bytes; 65664 is written as 0x010080. An id of this size
            // would fail the 0xFF0000 test in the static constructor and stay out of s_suiteList.
            All.e(names, 65664, "SSL2_RC4_128_WITH_MD5 (0x010080)");
            All.e(names, 131200, "SSL2_RC4_128_EXPORT40_WITH_MD5 (0x020080)");
            All.e(names, 196736, "SSL2_RC2_128_CBC_WITH_MD5 (0x030080)");
            All.e(names, 262272, "SSL2_RC2_128_CBC_EXPORT40_WITH_MD5 (0x040080)");
            All.e(names, 327808, "SSL2_IDEA_128_CBC_WITH_MD5 (0x050080)");
            All.e(names, 393280, "SSL2_DES_64_CBC_WITH_MD5 (0x060040)");
            All.e(names, 458944, "SSL2_DES_192_EDE3_CBC_WITH_MD5 (0x0700c0)");
            // Keys 4865 to 4867 are the ids of the K, u and d suite fields, and they are also the
            // three ids for which e() returns a fixed 12.
            All.e(names, 4865, "TLS_AES_128_GCM_SHA256 (0x1301)");
            All.e(names, 4866, "TLS_AES_256_GCM_SHA384 (0x1302)");
            All.e(names, 4867, "TLS_CHACHA20_POLY1305_SHA256 (0x1303)");
            All.e(names, 4868, "TLS_AES_256_GCM_SHA384 (0x1304)");
            All.e(names, 4869, "TLS_AES_128_GCM_SHA256 (0x1305)");
            return names;
        }

        /// <summary>
        /// Must run before anything that reads m_algC or m_algH. It creates the cipher for
        /// m_cipherMethod and throws when none comes back, configures it by kind, and finally
        /// obtains the HMAC for m_macType. s and k call it on each fresh copy.
        /// </summary>
        public void f(bool hardwareAccelerate)
        {
            // When hardwareAccelerate is set, CreateCipher first tries the accelerated rVs.O path
            // and falls back to rVs.e on any exception there, so a failing accelerated path never
            // surfaces here.
            this.m_algC = CreateCipher(this.m_cipherMethod, hardwareAccelerate);

            // Null means neither path produced a cipher for m_cipherMethod. Throwing here keeps a
            // copy without a cipher from ever reaching Ra, RJ or a().
            if (this.m_algC == null)
            {
                throw new CryptographicException(
                    "Cipher Algorithm '" + this.m_cipherMethod + "' not supported");
            }
            // Ciphers that are not rGx get CipherMode.CBC and PaddingMode.None through rVs. An rGx
            // that is also an Arp gets y(true) instead. The non-rGx branch is the one k and J
            // later feed through TransformBlock.
            if (!this.Rs())
            {
                rVs.I(this.m_algC, CipherMode.CBC);
                rVs.s(this.m_algC, PaddingMode.None);
            }
            else if (this.m_algC is Arp)
            {
                (this.m_algC as Arp).y(true);
            }

            // m_algH comes from CreateHmac for this suite's mac type. s() and G() read it, and
            // e(macKey) passes it to rVs.y.
            this.m_algH = gu();
        }

        public string C()
        {
            return this.m_cipherMethod;
        }

        /// <summary>
        /// Gives the value rVs.l reports for the HMAC, divided by 8. It reads m_algH, so f must
        /// have run.
        /// </summary>
        public int s()
        {
            return (rVs.l(m_algH) / 8);
        }

        /// <summary>
        /// Reads BlockSize from the live cipher; .NET reports this in bits, for example 128 for
        /// AES. On a template, where m_algC is still null, this throws.
        /// </summary>
        public int a()
        {
            return this.m_algC.BlockSize;
        }

        /// <summary>
        /// Key length in bytes, as stored by the constructor: 16 for AES-128, 32 for AES-256 and
        /// CHACHA20-POLY1305, 24 for 3DES, 8 for DES, and 5 for the 40-bit export DES entries.
        /// </summary>
        public int J()
        {
            return this.m_cipherKeySize;
        }

        /// <summary>
        /// Export suites (gg, key-exchange codes 2, 6, 8 and 10) report a fixed length: 8 when the
        /// method is exactly "DES", otherwise 16. Every other suite reports J(). For example,
        /// "TLS_RSA_EXPORT_WITH_DES40_CBC_SHA" has J() = 5 but N() = 8, while
        /// "TLS_RSA_WITH_AES_256_CBC_SHA" gives 32 for both.
        /// </summary>
        public int N()
        {
            int result;
            if (gg())
            {
                result = m_cipherMethod.Equals("DES") ? 8 : 16;
            }
            else
            {
                result = J();
            }
            return result;
        }

        /// <summary>
        /// Ids 4865, 4866 and 4867 return 12 without touching the cipher. Every other suite returns
        /// its block size in bytes, so a cipher with a 128-bit block gives 128 / 8 = 16. That
        /// branch calls a() and therefore needs f to have run.
        /// </summary>
        public int e()
        {
            return (m_id == 4865) || (m_id == 4866)
                 || (m_id == 4867) ? 12 : (this.a() / 8);
        }

        /// <summary>
        /// Raw key-exchange code. The declared suites use 0 to 15, and h() and the predicates below
        /// classify them.
        /// </summary>
        public int m()
        {
            return this.m_keyExchType;
        }


        /// <summary>
        /// Maps key-exchange codes to labels: 1 and 2 give "RSA"; 3, 4, 13 and 14 give "DH"; 5 to
        /// 8, 11 and 12 give "DH Ephemeral"; 9, 10 and 15 give "DH Anonymous". Code 0, which the
        /// three suites with ids 4865 to 4867 carry, reaches the final return null, so callers that
        /// print this must handle null.
        /// </summary>
        public string h()
        {
            switch (m())
            {

                case 1:
                case 2:
                    return "RSA";
                case 3:
                case 4:
                case 13:
                case 14:
                    return "DH";
                case 5:
                case 6:
                case 7:
                case 8:
                case 11:
                case 12:
                    return "DH Ephemeral";
                case 9:
                case 10:
                case 15:
                    return "DH Anonymous";
            }


            return null;
        }

        /// <summary>
        /// iv goes to rVs.r only when it is non-null and non-empty, so passing null or an empty
        /// array leaves the cipher's existing IV state alone. key always goes to rVs.T afterwards.
        /// The standard .NET algorithms capture key and IV when CreateEncryptor or CreateDecryptor
        /// runs, and Ra and RJ cache those objects, so this call belongs before the first Ra or RJ.
        /// </summary>
        public void T(byte[] key, byte[] iv)
        {
            if (iv != null && iv.Length > 0)
            {
                rVs.r(m_algC, iv);
            }
            rVs.T(m_algC, key);
        }

        public byte[] l()
        {
            return rVs.U(m_algC);
        }

        /// <summary>
        /// Passes macKey to the HMAC through rVs.y and also keeps the same array reference in
        /// m_macKey, so Rv returns the caller's own array rather than a copy.
        /// </summary>
        public void e(byte[] macKey)
        {
            rVs.y(m_algH, macKey);
            m_macKey = macKey;
        }

        /// <summary>
        /// Stores the array reference itself. Z returns that same array, so later changes the
        /// caller makes to it are visible through Z.
        /// </summary>
        public void C(byte[] secretKey)
        {
            m_secret_key = secretKey;
        }

        public byte[] Z()
        {
            return m_secret_key;
        }

        /// <summary>
        /// AEAD suites (m_algC is an rGx) report 16; every other suite reports 0.
        /// </summary>
        public int RT()
        {
            return Rs() ? 16 : 0;
        }

        public byte[] Rv()
        {
            return m_macKey;
        }

        /// <summary>
        /// Both this and Rs test the live cipher's type. On a template, where m_algC is null, an is
        /// test is false, so both return false instead of throwing.
        /// </summary>
        public bool RC()
        {
            return m_algC is AwZ;
        }

        /// <summary>
        /// This is the switch between the two code paths in f, r, k, J and RT: the rGx path and the
        /// CBC-style path.
        /// </summary>
        public bool Rs()
        {
            return m_algC is rGx;
        }

        /// <summary>
        /// Creates the encryptor on the first call and returns that same object on every later
        /// call. Nothing in the class sets m_ctEncryptor back to null, so whatever r configures on
        /// it carries into the next k, and a later key change is not picked up by an already
        /// created transform.
        /// </summary>
        public ICryptoTransform Ra()
        {
            if (m_ctEncryptor == null)
            {
                m_ctEncryptor = m_algC.CreateEncryptor();
            }
            return m_ctEncryptor;
        }

        /// <summary>
        /// Decryptor counterpart of Ra. It is created once from m_algC and reused by r and J for
        /// the lifetime of the copy.
        /// </summary>
        public ICryptoTransform RJ()
        {
            if (m_ctDecryptor == null)
            {
                m_ctDecryptor = m_algC.CreateDecryptor();
            }
            return m_ctDecryptor;
        }

        /// <summary>
        /// Chooses by mac type: mac type 1 gets the 48-byte fpa, and every other type gets the
        /// 40-byte o.
        /// </summary>
        public byte[] RN()
        {
            return ((m_macType == 1) ? fpa : o);
        }

        /// <summary>
        /// Same choice for the second pair: the 48-byte j for mac type 1 and the 40-byte fpb
        /// otherwise. RN and Re therefore always return arrays of equal length for a given suite.
        /// </summary>
        public byte[] Re()
        {
            return ((m_macType == 1) ? j : fpb);
        }

        /// <summary>
        /// Gives a hash label for mac types 1 to 5 and null for anything else. This is only a
        /// label; the HMAC actually built comes from CreateHmac.
        /// </summary>
        public string Rm()
        {
            switch (m_macType)
            {
                case 1:
                    return "MD5";
                case 2:
                    return "SHA1";
                case 3:
                    return "SHA256";
                case 4:
                    return "SHA384";
                case 5:
                    return "SHA512";
            }


            return null;
        }

        public int Rh()
        {
            return m_macType;
        }

        /// <summary>
        /// One-shot hash of data with this copy's HMAC object, whatever key rVs.y last gave it. It
        /// reads m_algH, so f must have run.
        /// </summary>
        public byte[] G(byte[] data)
        {
            return m_algH.ComputeHash(data);
        }

        /// <summary>
        /// Acts only for rGx ciphers. A non-empty tag selects the decrypt side and gives nonce,
        /// additional data and tag to the rGo decryptor's dV with 128. A null or empty tag selects
        /// the encrypt side and gives nonce and additional data to the rGm encryptor's LR with 128.
        /// Because Ra and RJ return cached transforms, these values land on the same objects that
        /// the next k or J uses.
        /// </summary>
        public void r(byte[] nonce, byte[] additionalData, byte[] tag)
        {
            if (!Rs())
            {
                return;
            }
            if (tag != null && tag.Length > 0)
            {
                // The cast assumes the decryptor of an rGx cipher is an rGo. If it is any other
                // transform type, C# throws InvalidCastException here, and likewise for the rGm
                // cast below.
                rGo decryptor = (rGo)RJ();
                decryptor.dV(nonce, additionalData, tag, 128);
            }
            else
            {
                rGm encryptor = (rGm)Ra();
                encryptor.LR(nonce, additionalData, 128);
            }
        }

        /// <summary>
        /// Runs data through the cached encryptor. The copy must have had f run, and r first on the
        /// AEAD path.
        /// </summary>
        public byte[] k(byte[] data)
        {
            ICryptoTransform cryptoTransform = Ra();
            byte[] result = data;

            if (Rs())
            {
                // AEAD path: TransformFinalBlock returns a new array. After a cast of the
                // transform to rGC, AlV.T combines that array with the transform's oL() value, and
                // the combined array is what k returns.
                byte[] array = cryptoTransform.TransformFinalBlock(data, 0, data.Length);
                result = AlV.T(array, ((rGC)cryptoTransform).oL());
            }
            else
            {
                // Non-AEAD path: the output buffer is the input array itself, so the caller's data
                // is overwritten and that same array is returned. With padding off, its length has
                // to be a whole number of input blocks for TransformBlock to accept it.
                cryptoTransform.TransformBlock(data, 0, data.Length, result, 0);
            }

            return result;
        }

        /// <summary>
        /// Runs data through the cached decryptor. On the AEAD path the new array from
        /// TransformFinalBlock is returned as is, with no AlV step. On the other path the data is
        /// decrypted in place and the caller's array is returned.
        /// </summary>
        public byte[] J(byte[] data)
        {
            ICryptoTransform cryptoTransform = RJ();
            byte[] result = data;

            if (Rs())
            {
                result = cryptoTransform.TransformFinalBlock(data, 0, data.Length);
            }
            else
            {
                cryptoTransform.TransformBlock(data, 0, data.Length, result, 0);
            }

            return result;
        }

        /// <summary>
        /// The suite id, which is also the key under which the suite sits in s_suitesById.
        /// </summary>
        public int Rl()
        {
            return m_id;
        }

        /// <summary>
        /// Codes 9, 10 and 15 are the DH_anon, DH_anon EXPORT and ECDH_ANON entries in the suite
        /// table. This test keeps them out of s_suiteList, and out of e() unless allowAnonymous is
        /// set.
        /// </summary>
        public bool RZ()
        {
            return m_keyExchType == 9 || m_keyExchType == 10 || m_keyExchType == 15;
        }

        /// <summary>
        /// Codes 1, 2, 4, 7, 8 and 12 are the entries whose names carry RSA (RSA, RSA_EXPORT,
        /// DH_RSA, DHE_RSA, DHE_RSA_EXPORT, ECDHE_RSA). e() pairs them with certificate type 1.
        /// ECDH_RSA, code 14, is not among them.
        /// </summary>
        public bool gp()
        {
            return m_keyExchType == 1 || m_keyExchType == 2 || m_keyExchType == 4
                || m_keyExchType == 7 || m_keyExchType == 8 || m_keyExchType == 12;
        }

        /// <summary>
        /// Codes 3, 5 and 6 are the DH_DSS, DHE_DSS and DHE_DSS_EXPORT entries. e() pairs them only
        /// with certificate type 2.
        /// </summary>
        public bool gR()
        {
            return m_keyExchType == 3 || m_keyExchType == 5 || m_keyExchType == 6;
        }

        /// <summary>
        /// Codes 2, 6, 8 and 10 are exactly the entries with EXPORT in their names. Both U and e
        /// drop these when allowExport is false, and N() gives them a fixed length.
        /// </summary>
        public bool gg()
        {
            return m_keyExchType == 2 || m_keyExchType == 8
                || m_keyExchType == 6 || m_keyExchType == 10;
        }

        /// <summary>
        /// True for any elliptic-curve exchange, whether ephemeral (gv) or fixed (gT). e() admits
        /// these only when the curves list has at least one curve that AmA.lE accepts.
        /// </summary>
        public bool gB()
        {
            return gv() || gT();
        }


        /// <summary>
        /// Codes 13, 14 and 15 are ECDH_ECDSA, ECDH_RSA and ECDH_ANON. For certificate types 3 and
        /// 4, e() also requires that the offered curves include the certificate's own curve.
        /// </summary>
        public bool gT()
        {
            return m_keyExchType == 13 || m_keyExchType == 14 || m_keyExchType == 15;
        }


        /// <summary>
        /// Codes 11 and 12 are ECDHE_ECDSA and ECDHE_RSA.
        /// </summary>
        public bool gv()
        {
            return m_keyExchType == 11 || m_keyExchType == 12;
        }

        /// <summary>
        /// Only the suite name is upper-cased; suiteList is searched as given with a case-sensitive
        /// IndexOf, so the list has to use upper case. "TLS_DH_anon_WITH_RC4_128_MD5" matches only
        /// text containing "TLS_DH_ANON_WITH_RC4_128_MD5". Matching is by substring, so a list
        /// containing "TLS_RSA_WITH_AES_128_CBC_SHA256" also admits "TLS_RSA_WITH_AES_128_CBC_SHA".
        /// </summary>
        public bool m(string suiteList)
        {
            return (suiteList.IndexOf(m_name.ToUpper()) >= 0);
        }

        /// <summary>
        /// Returns m_MinVerNum only when version is exactly 771 or when AlZ.X accepts the low 16
        /// bits of version cast to short; any other version gives 0. In the suite table m_MinVerNum
        /// is 2 for the SHA384 suites and 1 for all others.
        /// </summary>
        public int O(int version)
        {
            return (version == 771 || AlZ.X((short)(version & 0xFFFF))) ? m_MinVerNum : 0;
        }

        /// <summary>
        /// Returns the constructor's extensionSN value, which is 0 for the three suites with ids
        /// 4865 to 4867 and 12 for the other declared suites.
        /// </summary>
        public int gC()
        {
            return m_extensionSN;
        }

        /// <summary>
        /// Searches s_suiteList only, in its static-constructor order, comparing each m_name with
        /// text through Als.IB. The first hit's id is returned, and -1 is returned when nothing
        /// matches, which includes every anonymous suite.
        /// </summary>
        public static int U(string text)
        {
            for (int i = 0; i < s_suiteList.T(); i++)
            {
                if (Als.IB(((AlG)s_suiteList.J(i)).m_name, text))
                {
                    return ((AlG)s_suiteList.J(i)).m_id;
                }
            }

            return -1;
        }

        /// <summary>
        /// Builds the list of ids to offer. It starts from the whole s_suiteList, narrows it to
        /// named suites when no "*" is present, drops export suites unless allowed, then drops
        /// suites outside the version limits. For example,
        /// "TLS_RSA_WITH_AES_128_CBC_SHA;TLS_AES_128_GCM_SHA256" with maxVersion 771 and a protocol
        /// other than 12288 gives [47], because 4865 needs 772.
        /// </summary>
        public static int[] U(string suiteList, int maxVersion, bool allowExport, int protocol)
        {
            AQx suites = new AQx();
            int i;
            for (i = 0; i < s_suiteList.T(); i++)
            {
                suites.Add(s_suiteList.J(i));
            }
            // A "*" anywhere in suiteList keeps the full list in its static-constructor order.
            // Otherwise the list is rebuilt from the names that Als.m splits out on ";", in the
            // order the caller wrote them.
            if (suiteList.IndexOf("*") == -1)
            {
                string[] array = Als.m(suiteList, ";", true);
                suites = new AQx();
                for (i = 0; i < array.Length; i++)
                {
                    // FindByName compares exactly and case-sensitively against s_suiteList, so an
                    // unknown, misspelled or anonymous name is dropped silently. A name written
                    // twice is added twice.
                    AlG suite = FindByName(array[i]);
                    if (suite != null)
                    {
                        suites.Add(suite);
                    }
                }
            }
            // Export suites (gg) are removed by copying the others into a new list, which keeps
            // their relative order.
            if (!allowExport)
            {
                AQx allSuites = suites;
                suites = new AQx();
                for (i = 0; i < allSuites.T(); i++)
                {
                    AlG suite = (AlG)allSuites.J(i);
                    if (!suite.gg())
                    {
                        suites.Add(suite);
                    }
                }
            }
            // Walks from the last index down and passes to suites.l(i) every suite whose
            // m_minVerSv exceeds maxVersion. With maxVersion 771, the three 772 suites go and the
            // 771, 769 and 768 suites stay.
            for (i = suites.T() - 1; i >= 0; i--)
            {
                AlG suite = (AlG)suites.J(i);
                if (suite.m_minVerSv > maxVersion)
                {
                    suites.l(i);
                }
                else if (protocol == 12288 && suite.m_minVerSv < 772)
                {
                    // With protocol 12288, any suite below 772 also goes, which leaves only the
                    // three suites with ids 4865 to 4867 that survived the earlier steps.
                    suites.l(i);
                }
            }
            int[] result = new int[suites.T()];
            for (i = 0; i < result.Length; i++)
            {
                result[i] = ((AlG)suites.J(i)).m_id;
            }
            return result;
        }


        /// <summary>
        /// Returns a fresh working copy made by s, with its own cipher and HMAC from f, rather than
        /// the shared template, so callers can key it without affecting anyone else. When the
        /// lookup finds no suite, it returns null. The copy's m_minVerSv is 768 whatever the
        /// template held.
        /// </summary>
        public static AlG k(int id, bool hardwareAccelerate)
        {
            AlG suite = (AlG)All.T(s_suitesById, id);
            AlG result;

            if (suite != null)
            {
                result = suite.s(hardwareAccelerate);
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Server-side choice. It walks offeredIds in the order given, collects every suite that
        /// passes the lookup, export, name, anonymous and certificate filters, and returns the
        /// first candidate that also passes the version check. The offering side's order therefore
        /// decides the result, not s_suiteList. The name filter is m(), the upper-case substring
        /// test, unless allowedSuites contains "*".
        /// </summary>
        public static AlG e(int[] offeredIds, AQV certificate, AQx curves, string allowedSuites,
            bool allowAnonymous, bool allowExport, bool tls13, int maxVersion)
        {
            bool allowAll = allowedSuites.IndexOf("*") >= 0;
            AQx candidates = new AQx();
            int certificateCurve = -1;
            bool hasSupportedCurve;
            bool hasCertificateCurve;
            // certificateCurve stays -1 unless certificate.Qp() is 3 or 4. In that case it comes
            // from Amn.D applied to the n field of the rVI returned by AQZ.f (type 3) or AQZ.O
            // (type 4).
            if (certificate.Qp() == 3)
            {
                certificateCurve = Amn.D(((rVI)AQZ.f(certificate)).n);
            }
            else
            {
                if (certificate.Qp() == 4)
                {
                    certificateCurve = Amn.D(((rVI)AQZ.O(certificate)).n);
                }
            }
            hasSupportedCurve = false;
            hasCertificateCurve = false;
            // A null curves argument skips this loop and leaves both flags false, which rules out
            // every elliptic-curve suite below. hasSupportedCurve needs only one curve that AmA.lE
            // accepts; hasCertificateCurve needs a curve equal to certificateCurve.
            for (int i = 0; curves != null && i < curves.T(); i++)
            {
                int curve = (int)curves.J(i);
                if (AmA.lE(curve))
                {
                    hasSupportedCurve = true;
                }
                if (curve == certificateCurve)
                {
                    hasCertificateCurve = true;
                }

            }
            for (int i = 0; i < offeredIds.Length; i++)
            {
                // Ids that are not in s_suitesById are skipped. Anonymous suites are found here,
                // unlike in s_suiteList, and pass on only when allowAnonymous is set.
                AlG suite = (AlG)All.T(s_suitesById, offeredIds[i]);
                if (suite != null)
                {
                    if (allowExport || !suite.gg())
                    {
                        if (allowAll || suite.m(allowedSuites))
                        {
                            if ((!suite.RZ() || allowAnonymous) && certificate != null)
                            {
                                if (tls13 && suite.m_minVerSv == 772)
                                {
                                    // With tls13 set, a suite whose m_minVerSv is 772 is accepted
                                    // whatever the certificate type and curves are.
                                    candidates.Add(suite);
                                }
                                else if (certificate.Qp() == 1 && suite.gp() && (!suite.gB() || hasSupportedCurve))
                                {
                                    // Type 1 certificates take gp suites, and the elliptic-curve
                                    // ones among them also need a supported curve. For example,
                                    // with offered ids [49199, 156] and no curves, 49199 (code 12,
                                    // gB true) is rejected and 156 (code 1) is accepted.
                                    candidates.Add(suite);
                                }
                                else if (certificate.Qp() == 2 && suite.gR())
                                {
                                    // Type 2 certificates take only the DSS codes 3, 5 and 6.
                                    candidates.Add(suite);
                                }
                                else if ((certificate.Qp() == 3 || certificate.Qp() == 4) && suite.gB() && hasSupportedCurve && (!suite.gT() || hasCertificateCurve))
                                {
                                    // Types 3 and 4 take elliptic-curve suites only, and need a
                                    // supported curve. Fixed ECDH (gT) additionally needs the
                                    // certificate's own curve among those offered, while ECDHE
                                    // needs only a supported curve.
                                    candidates.Add(suite);
                                }
                            }
                        }
                    }
                }
            }
            if (candidates.T() > 0)
            {
                for (int i = 0; i < candidates.T(); i++)
                {
                    AlG candidate = (AlG)candidates.J(i);
                    // Candidates stay in offered order. The first one with m_minVerSv at most
                    // maxVersion wins, and a 772 suite also wins when tls13 is set even if
                    // maxVersion is lower. If no candidate passes, the method falls through and
                    // returns null.
                    if (candidate.m_minVerSv <= maxVersion || (candidate.m_minVerSv == 772 && tls13))
                    {
                        return candidate;
                    }
                }
            }
            return null;
        }

        public override string ToString()
        {
            // Appends the id, run through Als.C with 2 and false, inside " (0x" and ")" after the
            // name.
            return m_name.ToString() + " (0x" + Als.C((long)m_id, 2, false) + ")";
        }

        /// <summary>
        /// Copies through the eight-argument constructor. Name, id, codes, cipher method,
        /// m_MinVerNum and m_extensionSN carry over, but m_minVerSv becomes 768. The key size goes
        /// back to bits (16 × 8 = 128) because the constructor divides by 8 again. No keys, MAC key
        /// or transforms are copied; f builds a new cipher and HMAC for the copy.
        /// </summary>
        public AlG s(bool hardwareAccelerate)
        {
            AlG result = new AlG(this.m_name, this.m_id, this.m_keyExchType, this.m_macType,
                this.m_cipherMethod, this.m_cipherKeySize * 8, this.m_MinVerNum, this.m_extensionSN);
            result.f(hardwareAccelerate);
            return result;
        }

        /// <summary>
        /// Each call returns a new HMAC object for m_macType from CreateHmac; f stores one of these
        /// in m_algH.
        /// </summary>
        public System.Security.Cryptography.KeyedHashAlgorithm gu()
        {
            return CreateHmac(this.m_macType);
        }

        /// <summary>
        /// Mac types 1 to 4 map to HMACMD5, HMACSHA1, HMACSHA256 and HMACSHA384. Any other type
        /// leaves algName as initialized, and the Als.ns check below decides. rVs.jh(name, true) is
        /// tried first; if it throws anything, rVs.FT(name) is tried, and an exception from that
        /// second call propagates to the caller.
        /// </summary>
        private static KeyedHashAlgorithm CreateHmac(int macType)
        {
            string algName = "";  // initialize name of algorithm

            switch (macType)
            {
                case 1:
                    algName = "HMACMD5";
                    break;
                case 2:
                    algName = "HMACSHA1";
                    break;
                case 3:
                    algName = "HMACSHA256";
                    break;
                case 4:
                    algName = "HMACSHA384";
                    break;
            }


            KeyedHashAlgorithm result;
            if (Als.ns(algName))
            {
                result = null;
            }
            else
            {
                try
                {
                    result = rVs.jh(algName, true);
                }

                catch (System.Exception)
                {
                    result = rVs.FT(algName);
                }
            }
            return result;
        }

        /// <summary>
        /// When hardwareAccelerate is set, rVs.O(cipherMethod, 2) is tried and any exception is
        /// swallowed. A null from that path, or no acceleration at all, falls through to
        /// rVs.e(cipherMethod), whose exceptions are not caught. A null result is passed back, and
        /// f treats it as an unsupported method.
        /// </summary>
        private static SymmetricAlgorithm CreateCipher(string cipherMethod, bool hardwareAccelerate)
        {
            SymmetricAlgorithm symmetricAlgorithm = null;

            if (hardwareAccelerate)
            {
                try
                {
                    symmetricAlgorithm = rVs.O(cipherMethod, 2);
                }
                catch (System.Exception)
                {
                    symmetricAlgorithm = null;
                }
            }
            if (symmetricAlgorithm == null)
            {
                symmetricAlgorithm = rVs.e(cipherMethod);
            }
            return symmetricAlgorithm;
        }

        /// <summary>
        /// Exact, case-sensitive comparison against m_name within s_suiteList only. The first match
        /// in list order is returned, or null if none matches, so anonymous suites are never found
        /// here.
        /// </summary>
        private static AlG FindByName(string text)
        {
            for (int i = 0; i < s_suiteList.T(); i++)
            {
                AlG suite = (AlG)s_suiteList.J(i);
                if (text.Equals(suite.m_name))
                {
                    return suite;
                }
            }
            return null;
        }

        /// <summary>
        /// One-shot HMAC: a new HMAC object is created and given key through rVs.y on every call,
        /// so it shares no state with any suite copy. macType has to be one that CreateHmac maps to
        /// a name.
        /// </summary>
        public static byte[] O(int macType, byte[] key, byte[] data)
        {
            KeyedHashAlgorithm keyedHashAlgorithm = CreateHmac(macType);
            rVs.y(keyedHashAlgorithm, key);
            byte[] result = keyedHashAlgorithm.ComputeHash(data);
            return result;
        }

        /// <summary>
        /// Expands secret into length bytes by chaining HMAC rounds over info. Any exception
        /// inside, from CreateHmac, rVs or the buffer calls, is rethrown wrapped in AlJ.
        /// </summary>
        public static byte[] h(int macType, byte[] secret, byte[] info, int length)
        {
            byte[] result;
            try
            {
                KeyedHashAlgorithm keyedHashAlgorithm = CreateHmac(macType);
                // hashSize is the larger of length and the HMAC's rVs.l value over 8. It is used
                // only as the loop's upper bound on rounds, not as the output size.
                int hashSize = length;
                if (rVs.l(keyedHashAlgorithm) / 8 > hashSize)
                {
                    hashSize = rVs.l(keyedHashAlgorithm) / 8;
                }
                // A non-positive length asks for one HMAC output's worth. If rVs.l reports 256,
                // length 0 makes hashSize 32 and then length 32.
                if (length <= 0)
                {
                    length = hashSize;
                }
                Amo amo = new Amo();
                byte[] array = new byte[0];
                // Round i keys a new HMAC with secret and hashes a buffer started from the
                // previous round's output (empty in round 1), given info and then the byte i &
                // 0xFF. The counter starts at 1, so the first round's byte is 1. Outputs are
                // gathered in amo until amo.b() reaches length; with 32-byte outputs, 48 requested
                // bytes take two rounds and keep 48 of the 64.
                for (int i = 1; i <= hashSize; i++)
                {
                    keyedHashAlgorithm = CreateHmac(macType);
                    rVs.y(keyedHashAlgorithm, secret);
                    Amo amo2 = new Amo(array);
                    amo2.y(info);
                    amo2.O((byte)(i & 0xFF));
                    byte[] array2 = keyedHashAlgorithm.ComputeHash(amo2.I());
                    amo.y(array2);
                    if (amo.b() >= length)
                    {
                        break;
                    }
                    // Only a round that did not break hands its output on as the start of the next
                    // round's buffer.
                    array = array2;
                }
                // The result is amo.O(0, length) taken from the gathered output.
                result = amo.O(0, length);
            }
            catch (System.Exception ex)
            {
                throw new AlJ(ex);
            }
            return result;
        }

        /// <summary>
        /// Builds the info block that p feeds to h. Through AsC it writes length, then the combined
        /// length of prefix and label, then prefix, then label, then context's length and context,
        /// in that order. prefix, label and context must be non-null because their Length is read.
        /// </summary>
        public static byte[] a(byte[] label, int length, byte[] context, byte[] prefix)
        {
            AsC asC = new AsC();
            asC.N(length);
            asC.a(prefix.Length + label.Length);
            asC.e(prefix);
            asC.e(label);
            asC.a(context.Length);
            asC.e(context);
            byte[] result = asC.s();
            return result;
        }

        public static byte[] p(int macType, byte[] secret, byte[] label,
            byte[] context, int length, byte[] prefix)
        {
            // The same length goes into the info block and into h. When length is 0 or less, the
            // block still records that value while h returns one full HMAC output.
            byte[] array = a(label, length, context, prefix);
            byte[] result = h(macType, secret, array, length);
            return result;
        }

        public static byte[] U(int macType, byte[] secret, byte[] label,
            byte[] context, byte[] prefix)
        {
            // Uses the HMAC's rVs.l value over 8 as length, so the info block and the output agree
            // on one hash-sized length. CreateHmac runs once here only to get that size, and h
            // creates its own objects.
            byte[] result = p(macType, secret, label, context, rVs.l(CreateHmac(macType)) / 8, prefix);
            return result;
        }

        public static bool X(int id)
        {
            // Since && binds tighter than ||, this is two ranges: 49153–49177 (0xc001–0xc019) and
            // 49187–49202 (0xc023–0xc032). In the name table these are the ECDH_ and ECDHE_ suites
            // with ECDSA, RSA or anon; the SRP ids 49178–49186 and ECDHE_PSK from 49203 on fall
            // outside.
            return id >= 49153 && id <= 49177 || id >= 49187 && id <= 49202;
        }


        public static bool T(int[] ids)
        {
            // Returns true at the first id in X's ranges and false when none matches, including
            // for an empty array.
            for (int i = 0; i < ids.Length; i++)
            {
                if (X(ids[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Value from the constructor's extensionSN, returned by gC; the suite table uses 0 and 12.
        /// </summary>
        private int m_extensionSN;
        /// <summary>
        /// Returned by O when the version check passes; 1 or 2 in the suite table.
        /// </summary>
        private int m_MinVerNum;
        /// <summary>
        /// Compared with maxVersion and with 772 in U and e. It is 768 unless a ninth constructor
        /// argument is given, and always 768 in copies made by s.
        /// </summary>
        private int m_minVerSv;

        private string m_name;
        private int m_id;

        private int m_macType;
        /// <summary>
        /// Stored in bytes, not bits; s multiplies it by 8 to rebuild the constructor argument.
        /// </summary>
        private int m_cipherKeySize;
        /// <summary>
        /// Key-exchange code, classified by h() and the gp, gR, gg, gB, gT, gv and RZ predicates.
        /// </summary>
        private int m_keyExchType;

        private string m_cipherMethod;
        /// <summary>
        /// m_algH and m_algC are set by f, m_macKey by e, and m_secret_key by C. All of them stay
        /// null on the static templates.
        /// </summary>
        private KeyedHashAlgorithm m_algH;
        private byte[] m_macKey;
        private SymmetricAlgorithm m_algC;
        /// <summary>
        /// Created on first use by Ra and RJ and never reset. They keep whatever key, IV or nonce
        /// state they had when created or last configured.
        /// </summary>
        private ICryptoTransform m_ctEncryptor;
        private ICryptoTransform m_ctDecryptor;
        private byte[] m_secret_key;


        /// <summary>
        /// Every suite from the static constructor's array, keyed by id; read by k and e.
        /// </summary>
        private static Hashtable s_suitesById = new Hashtable();

        /// <summary>
        /// Non-anonymous suites in static-constructor order; read by both U overloads and by
        /// FindByName.
        /// </summary>
        private static AQx s_suiteList = new AQx();

        /// <summary>
        /// Filled once by v during type initialization; read only by D.
        /// </summary>
        private static Hashtable s_suiteNames = v();

        /// <summary>
        /// The 18 names built by T() during type initialization.
        /// </summary>
        private static AQx s_defaultSuiteNames = T();

        /// <summary>
        /// 48-byte table that RN returns for mac type 1.
        /// </summary>
        public static byte[] fpa = new byte[]
                                {
                                    54, 54, 54, 54, 54, 54, 54, 54,
                                    54, 54, 54, 54, 54, 54, 54, 54,
                                    54, 54, 54, 54, 54, 54, 54, 54,
                                    54, 54, 54, 54, 54, 54, 54, 54,
                                    54, 54, 54, 54, 54, 54, 54, 54,
                                    54, 54, 54, 54, 54, 54, 54, 54
                                };


        /// <summary>
        /// 40-byte table that RN returns for every other mac type.
        /// </summary>
        public static byte[] o = new byte[]
                                {
                                    54, 54, 54, 54, 54, 54, 54, 54,
                                    54, 54, 54, 54, 54, 54, 54, 54,
                                    54, 54, 54, 54, 54, 54, 54, 54,
                                    54, 54, 54, 54, 54, 54, 54, 54,
                                    54, 54, 54, 54, 54, 54, 54, 54
                                };

        /// <summary>
        /// 48-byte table that Re returns for mac type 1.
        /// </summary>
        public static byte[] j = new byte[]
                                {
                                    92, 92, 92, 92, 92, 92, 92, 92,
                                    92, 92, 92, 92, 92, 92, 92, 92,
                                    92, 92, 92, 92, 92, 92, 92, 92,
                                    92, 92, 92, 92, 92, 92, 92, 92,
                                    92, 92, 92, 92, 92, 92, 92, 92,
                                    92, 92, 92, 92, 92, 92, 92, 92
                                };
        /// <summary>
        /// 40-byte table that Re returns for every other mac type.
        /// </summary>
        public static byte[] fpb = new byte[]
                                {
                                    92, 92, 92, 92, 92, 92, 92, 92,
                                    92, 92, 92, 92, 92, 92, 92, 92,
                                    92, 92, 92, 92, 92, 92, 92, 92,
                                    92, 92, 92, 92, 92, 92, 92, 92,
                                    92, 92, 92, 92, 92, 92, 92, 92
                                };

        /// <summary>
        /// Argument order for all suite fields: name, id, key-exchange code, mac type, cipher
        /// method, cipher bits, m_MinVerNum, m_extensionSN, m_minVerSv. K, u and d are the only
        /// suites with code 0 and m_minVerSv 772, so they alone survive the protocol 12288 filter
        /// in U.
        /// </summary>
        internal static AlG K = new AlG("TLS_AES_128_GCM_SHA256", 4865,
            0, 3,
            "AES-GCM", 128, 1, 0, 772);

        internal static AlG u = new AlG("TLS_AES_256_GCM_SHA384", 4866,
            0, 4,
            "AES-GCM", 256, 2, 0, 772);

        /// <summary>
        /// 256 cipher bits give J() = 32. This id is among the three for which e() returns 12.
        /// </summary>
        internal static AlG d = new AlG("TLS_CHACHA20_POLY1305_SHA256", 4867,
            0, 3,
            "CHACHA20-POLY1305", 256, 1, 0, 772);


        /// <summary>
        /// A ninth argument of 771 keeps this suite out of the offer list when maxVersion is below
        /// 771.
        /// </summary>
        internal static AlG fpc = new AlG("TLS_DHE_RSA_WITH_AES_256_CBC_SHA256", 107,
			 7, 3,
			 "AES", 256, 1, 12, 771);


        internal static AlG fpd = new AlG("TLS_DHE_DSS_WITH_AES_256_CBC_SHA256", 106,
			 5, 3,
			 "AES", 256, 1, 12, 771);


        /// <summary>
        /// With no ninth argument, m_minVerSv is 768, so this suite passes any maxVersion of 768 or
        /// more.
        /// </summary>
        internal static AlG Y = new AlG("TLS_DHE_RSA_WITH_AES_256_CBC_SHA", 57,
			 7, 2,
			 "AES", 256, 1, 12);


        internal static AlG x = new AlG("TLS_DHE_DSS_WITH_AES_256_CBC_SHA", 56,
			 5, 2,
			 "AES", 256, 1, 12);


        internal static AlG W = new AlG("TLS_DHE_RSA_WITH_AES_128_CBC_SHA256", 103,
		     7, 3,
		     "AES", 128, 1, 12, 771);

        internal static AlG F = new AlG("TLS_DHE_DSS_WITH_AES_128_CBC_SHA256", 64,
		     5, 3,
		     "AES", 128, 1, 12, 771);

        internal static AlG V = new AlG("TLS_DHE_RSA_WITH_AES_128_CBC_SHA", 51,
             7, 2,
             "AES", 128, 1, 12);

        internal static AlG fpe = new AlG("TLS_DHE_DSS_WITH_AES_128_CBC_SHA", 50,
             5, 2,
             "AES", 128, 1, 12);

        internal static AlG fpf = new AlG("TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA", 22,
             7, 2,
             "3DES", 192, 1, 12);

        internal static AlG H = new AlG("TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA", 19,
             5, 2,
             "3DES", 192, 1, 12);


        internal static AlG fpg = new AlG("TLS_DHE_RSA_WITH_DES_CBC_SHA", 21,
             7, 2,
             "DES", 64, 1, 12);

        internal static AlG fph = new AlG("TLS_DHE_DSS_WITH_DES_CBC_SHA", 18,
            5, 2,
            "DES", 64, 1, 12);

        /// <summary>
        /// Code 6 is an export DSS exchange. 40 bits give J() = 5, while N() gives 8 because the
        /// method is "DES".
        /// </summary>
        internal static AlG fpi = new AlG("TLS_DHE_DSS_EXPORT_WITH_DES40_CBC_SHA", 17,
            6, 2,
            "DES", 40, 1, 12);
        internal static AlG fpj = new AlG("TLS_DHE_RSA_EXPORT_WITH_DES40_CBC_SHA", 20,
            8, 2,
            "DES", 40, 1, 12);


        internal static AlG Q = new AlG("TLS_RSA_WITH_AES_256_CBC_SHA256", 61,
            1, 3,
            "AES", 256, 1, 12, 771);


        internal static AlG fpk = new AlG("TLS_DH_ANON_WITH_AES_256_CBC_SHA256", 109,
            9, 3,
            "AES", 256, 1, 12, 771);


        internal static AlG fpl = new AlG("TLS_RSA_WITH_AES_256_CBC_SHA", 53,
            1, 2,
            "AES", 256, 1, 12);


        internal static AlG fpm = new AlG("TLS_DH_ANON_WITH_AES_256_CBC_SHA", 58,
            9, 2,
            "AES", 256, 1, 12);



        internal static AlG fpn = new AlG("TLS_RSA_WITH_AES_128_CBC_SHA256", 60,
            1, 3,
            "AES", 128, 1, 12, 771);


        internal static AlG fpo = new AlG("TLS_DH_ANON_WITH_AES_128_CBC_SHA256", 108,
            9, 3,
            "AES", 128, 1, 12, 771);


        internal static AlG fpp = new AlG("TLS_RSA_WITH_AES_128_CBC_SHA", 47,
            1, 2,
            "AES", 128, 1, 12);


        internal static AlG fpq = new AlG("TLS_DH_ANON_WITH_AES_128_CBC_SHA", 52,
            9, 2,
            "AES", 128, 1, 12);


        internal static AlG z = new AlG("TLS_RSA_WITH_3DES_EDE_CBC_SHA", 10,
            1, 2,
            "3DES", 192, 1, 12);


        internal static AlG uK = new AlG("TLS_DH_ANON_WITH_3DES_EDE_CBC_SHA", 27,
            9, 2,
            "3DES", 192, 1, 12);


        internal static AlG uu = new AlG("TLS_RSA_WITH_DES_CBC_SHA", 9,
            1, 2,
            "DES", 64, 1, 12);


        internal static AlG ud = new AlG("TLS_DH_ANON_WITH_DES_CBC_SHA", 26,
            9, 2,
            "DES", 64, 1, 12);


        /// <summary>
        /// Code 2 marks RSA export: this suite is in gp and gg, and h() labels it "RSA".
        /// </summary>
        internal static AlG uJ = new AlG("TLS_RSA_EXPORT_WITH_DES40_CBC_SHA", 8,
			2, 2,
			"DES", 40, 1, 12);


        internal static AlG uG = new AlG("TLS_DH_anon_EXPORT_WITH_DES40_CBC_SHA", 25,
			10, 2,
			"DES", 40, 1, 12);


        /// <summary>
        /// Mac type 1 makes Rm give "MD5", CreateHmac build HMACMD5, and RN and Re return the
        /// 48-byte tables.
        /// </summary>
        internal static AlG uY = new AlG("TLS_RSA_WITH_RC4_128_MD5", 4,
			1, 1,
			"RC4", 128, 1, 12);


        internal static AlG ux = new AlG("TLS_RSA_WITH_RC4_128_SHA", 5,
			1, 2,
			"RC4", 128, 1, 12);


        internal static AlG uW = new AlG("TLS_DH_anon_WITH_RC4_128_MD5", 24,
			9, 1,
			"RC4", 128, 1, 12);


        internal static AlG uF = new AlG("TLS_RSA_WITH_AES_128_GCM_SHA256", 156,
	         1, 3,
	         "AES-GCM", 128, 1, 12, 771);


        /// <summary>
        /// Mac type 4 and m_MinVerNum 2 go together here, as in every SHA384 entry.
        /// </summary>
        internal static AlG uV = new AlG("TLS_RSA_WITH_AES_256_GCM_SHA384", 157,
	         1, 4,
	        "AES-GCM", 256, 2, 12, 771);


        internal static AlG uC = new AlG("TLS_DHE_RSA_WITH_AES_128_GCM_SHA256", 158,
	        7, 3,
	        "AES-GCM", 128, 1, 12, 771);


        internal static AlG uB = new AlG("TLS_DHE_RSA_WITH_AES_256_GCM_SHA384", 159,
	          7, 4,
	          "AES-GCM", 256, 2, 12, 771);


        internal static AlG uH = new AlG("TLS_DH_RSA_WITH_AES_128_GCM_SHA256", 160,
	          4, 3,
	          "AES-GCM", 128, 1, 12, 771);


        internal static AlG us = new AlG("TLS_DH_RSA_WITH_AES_256_GCM_SHA384",
	        161, 4, 4,
	        "AES-GCM", 256, 2, 12, 771);


        internal static AlG ua = new AlG("TLS_DHE_DSS_WITH_AES_128_GCM_SHA256",
	         162, 5, 3,
	        "AES-GCM", 128, 1, 12, 771);


        internal static AlG uN = new AlG("TLS_DHE_DSS_WITH_AES_256_GCM_SHA384",
	         163, 5, 4,
	        "AES-GCM", 256, 2, 12, 771);


        internal static AlG uO = new AlG("TLS_DH_DSS_WITH_AES_128_GCM_SHA256", 164,
	         3, 3,
	        "AES-GCM", 128, 1, 12, 771);


        internal static AlG uQ = new AlG("TLS_DH_DSS_WITH_AES_256_GCM_SHA384",
	        165, 3, 4,
	        "AES-GCM", 256, 2, 12, 771);


        internal static AlG uT = new AlG("TLS_DH_anon_WITH_AES_128_GCM_SHA256", 166,
	         9, 3,
	        "AES-GCM", 128, 1, 12, 771);


        internal static AlG ue = new AlG("TLS_DH_anon_WITH_AES_256_GCM_SHA384", 167,
	          9, 4,
	          "AES-GCM", 256, 2, 12, 771);



        /// <summary>
        /// ECDH and ECDHE entries declared with 769 pass a lower maxVersion than the 771 entries
        /// further down.
        /// </summary>
        internal static AlG up = new AlG("TLS_ECDH_ECDSA_WITH_3DES_EDE_CBC_SHA", 49155,
             13, 2,
             "3DES", 192, 1, 12, 769);


        internal static AlG ul = new AlG("TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA", 49156,
            13, 2,
            "AES", 128, 1, 12, 769);


        internal static AlG ur = new AlG("TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA", 49157,
            13, 2,
            "AES", 256, 1, 12, 769);

        /// <summary>
        /// Code 11 is ECDHE_ECDSA. e() admits it for certificate types 3 and 4 with any supported
        /// curve, but not for type 1, because 11 is not in gp.
        /// </summary>
        internal static AlG um = new AlG("TLS_ECDHE_ECDSA_WITH_3DES_EDE_CBC_SHA", 49160,
			11, 2,
			"3DES", 192, 1, 12, 769);


        internal static AlG uI = new AlG("TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA", 49161,
			11, 2,
			"AES", 128, 1, 12, 769);


        internal static AlG uz = new AlG("TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA", 49162,
			11, 2,
			"AES", 256, 1, 12, 769);


        internal static AlG dK = new AlG("TLS_ECDH_RSA_WITH_3DES_EDE_CBC_SHA", 49165,
			14, 2,
			"3DES", 192, 1, 12, 769);


        internal static AlG du = new AlG("TLS_ECDH_RSA_WITH_AES_128_CBC_SHA", 49166,
			14, 2,
			"AES", 128, 1, 12, 769);


        internal static AlG dd = new AlG("TLS_ECDH_RSA_WITH_AES_256_CBC_SHA", 49167,
			14, 2,
			"AES", 256, 1, 12, 769);


        internal static AlG dJ = new AlG("TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA", 49170,
			12, 2,
			"3DES", 192, 1, 12, 769);


        internal static AlG dG = new AlG("TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA", 49171,
			12, 2,
			"AES", 128, 1, 12, 769);


        internal static AlG dY = new AlG("TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA", 49172,
			12, 2,
			"AES", 256, 1, 12, 769);


        /// <summary>
        /// Code 15 is both gT and RZ, so the suite is kept out of s_suiteList and e() admits it
        /// only with allowAnonymous, a supported curve and, for types 3 and 4, the certificate's
        /// curve.
        /// </summary>
        internal static AlG dx = new AlG("TLS_ECDH_ANON_WITH_3DES_EDE_CBC_SHA", 49175,
			15, 2,
			"3DES", 192, 1, 12, 769);


        internal static AlG dW = new AlG("TLS_ECDH_ANON_WITH_AES_128_CBC_SHA", 49176,
			15, 2,
			"AES", 128, 1, 12, 769);


        internal static AlG dF = new AlG("TLS_ECDH_ANON_WITH_AES_256_CBC_SHA", 49177,
			15, 2,
			"AES", 256, 1, 12, 769);


        /// <summary>
        /// The SHA256 ECDHE_ECDSA entries need 771, unlike the SHA-1 ECDHE_ECDSA ones at 769.
        /// </summary>
        internal static AlG dV = new AlG("TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256",
			49187, 11, 3,
			"AES", 128, 1, 12, 771);


        internal static AlG dC = new AlG("TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384",
			49188, 11, 4,
			"AES", 256, 2, 12, 771);


        internal static AlG dB = new AlG("TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA256", 49189,
			13, 3,
			"AES", 128, 1, 12, 771);

        internal static AlG dH = new AlG("TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA384", 49190,
			13, 4,
			"AES", 256, 2, 12, 771);


        internal static AlG ds = new AlG("TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256", 49191,
			12, 3,
			"AES", 128, 1, 12, 771);


        internal static AlG da = new AlG("TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA384", 49192,
			12, 4,
			"AES", 256, 2, 12, 771);


        internal static AlG dN = new AlG("TLS_ECDH_RSA_WITH_AES_128_CBC_SHA256", 49193,
			14, 3,
			"AES", 128, 1, 12, 771);


        internal static AlG dO = new AlG("TLS_ECDH_RSA_WITH_AES_256_CBC_SHA384", 49194,
			14, 4,
			"AES", 256, 2, 12, 771);


        /// <summary>
        /// AES-GCM with 128 bits makes this an AEAD suite once f creates an rGx cipher, which makes
        /// RT() 16 and sends k and J through TransformFinalBlock.
        /// </summary>
        internal static AlG dQ = new AlG("TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256",
			49195, 11, 3,
			"AES-GCM", 128, 1, 12, 771);


        internal static AlG dT = new AlG("TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384",
			49196, 11, 4,
			"AES-GCM", 256, 2, 12, 771);


        internal static AlG de = new AlG("TLS_ECDH_ECDSA_WITH_AES_128_GCM_SHA256",
			49197, 13, 3,
			"AES-GCM", 128, 1, 12, 771);


        internal static AlG dp = new AlG("TLS_ECDH_ECDSA_WITH_AES_256_GCM_SHA384",
			49198, 13, 4,
			"AES-GCM", 256, 2, 12, 771);


        internal static AlG dl = new AlG("TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256",
			49199, 12, 3,
			"AES-GCM", 128, 1, 12, 771);


        internal static AlG dr = new AlG("TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384",
			49200, 12, 4,
			"AES-GCM", 256, 2, 12, 771);


        internal static AlG dm = new AlG("TLS_ECDH_RSA_WITH_AES_128_GCM_SHA256",
			49201, 14, 3,
			"AES-GCM", 128, 1, 12, 771);


        internal static AlG dI = new AlG("TLS_ECDH_RSA_WITH_AES_256_GCM_SHA384",
			49202, 14, 4,
			"AES-GCM", 256, 2, 12, 771);
    }
}
