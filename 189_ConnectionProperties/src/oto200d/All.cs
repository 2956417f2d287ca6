/*
 * Describes a fixed set of cipher suites and the cryptographic state one negotiated suite carries.
 * The static constructor builds every suite instance, indexes all of them by id in suitesById, and
 * keeps the non-anonymous ones, in preference order, in supportedSuites. The static methods
 * P(names, …) and Y(…) filter that catalogue into an offered id list or pick one suite from a
 * peer's list. The table entries themselves never get a cipher or MAC: W(int, bool) and n() return
 * a fresh copy, and W(bool) on that copy creates the cipher and HMAC. Only after that do the
 * encrypt, decrypt and MAC members work. The static helpers W, j, X and P at the end derive keys
 * by chained HMAC rounds and do not depend on any instance.
 */
namespace oto200d {
    using System;
    using System.Collections;
    using System.Security.Cryptography;

    // A  set of cipher suite encryption constants.
    internal sealed class All
    {
        /// <summary>
        /// Every suite built in the static constructor, keyed by its numeric id, anonymous suites
        /// included, so W(int, bool) and Y can resolve any of the 77 ids.
        /// </summary>
        private static Hashtable suitesById;

        /// <summary>
        /// The non-anonymous suites, in the order of the static constructor's array. P(names, …)
        /// keeps this order when names contains "*", and e(string) and FindByName search it front
        /// to back.
        /// </summary>
        private static Aql supportedSuites;

        /// <summary>
        /// Display strings keyed by id, filled from e(). P(int) reads it, so it also names ids that
        /// have no suite instance here.
        /// </summary>
        private static Hashtable suiteNames;

        /// <summary>
        /// Filled once from H() in the static constructor.
        /// </summary>
        private static Aql defaultSuiteNames;

        private string name;

        private int id;

        /// <summary>
        /// Key exchange code. W() maps 1–2 to "RSA", 3, 4, 13 and 14 to "DH", 5–8, 11 and 12 to "DH
        /// Ephemeral", and 9, 10 and 15 to "DH Anonymous". The predicate methods further down test
        /// the same codes in other groupings. The table entries built with 772 use 0, which falls
        /// in none of these groups.
        /// </summary>
        private int keyExchange;

        /// <summary>
        /// Hash code from 1 to 4. It selects the HMAC in CreateMac, the name in Rm and the byte
        /// arrays in Ra and Rd.
        /// </summary>
        private int macAlgorithm;

        /// <summary>
        /// Stored as 1 or 2 by the table entries, with 2 used for the suites whose MAC code is 4.
        /// m(int) returns it only for qualifying versions.
        /// </summary>
        private int prfAlgorithm;

        private int verifyDataLength;

        private string cipherName;

        /// <summary>
        /// Stored in bytes, not bits: the constructor divides keyBits by 8, and n() multiplies by 8
        /// again when it copies.
        /// </summary>
        private int keyLength;

        /// <summary>
        /// Created by W(bool) through eP(). It stays null on the shared table entries.
        /// </summary>
        private KeyedHashAlgorithm mac;

        /// <summary>
        /// The last key given to j(byte[]), kept so that z() can return it.
        /// </summary>
        private byte[] macKey;

        /// <summary>
        /// Created by W(bool). Null on the shared table entries, so any member that touches it
        /// needs a copy from n() first.
        /// </summary>
        private SymmetricAlgorithm cipher;

        /// <summary>
        /// Cached by RP() and RS() on first use and reused afterwards.
        /// </summary>
        private ICryptoTransform encryptor;

        private ICryptoTransform decryptor;

        /// <summary>
        /// An opaque slot: F() stores the reference and l() returns it, with no copy and no
        /// processing.
        /// </summary>
        private byte[] savedData;

        /// <summary>
        /// Lowest protocol version number the suite may be used with. P(names, …) and Y compare it
        /// against maxVersion, and 772 is also treated as a separate class of suite.
        /// </summary>
        private int minVersion;

        /// <summary>
        /// dti and dtk hold 48 bytes each, and dtj and dtl hold 40 bytes each. Ra() and Rd() choose
        /// between them by MAC code. The arrays are public and are returned by reference, so a
        /// caller that writes to them changes them for every suite.
        /// </summary>
        public static byte[] dti;

        public static byte[] dtj;

        public static byte[] dtk;

        public static byte[] dtl;

        /// <summary>
        /// The shared suite instances from dtm down to Le are assigned in the static constructor,
        /// and the same objects go into suitesById and supportedSuites. They are never given a
        /// cipher or MAC.
        /// </summary>
        internal static All dtm;

        internal static All dtn;

        internal static All dto;

        internal static All dtp;

        internal static All dtq;

        internal static All dtr;

        internal static All i;

        internal static All r;

        internal static All dts;

        internal static All dtt;

        internal static All dtu;

        internal static All dtv;

        internal static All dtw;

        internal static All s;

        internal static All dtx;

        internal static All dty;

        internal static All dtz;

        internal static All dua;

        internal static All dub;

        internal static All duc;

        internal static All p;

        internal static All dud;

        internal static All due;

        internal static All B;

        internal static All duf;

        internal static All dug;

        internal static All Gc;

        internal static All GG;

        internal static All GL;

        internal static All GA;

        internal static All GF;

        internal static All GK;

        internal static All Gi;

        internal static All Gr;

        internal static All Gn;

        internal static All Gm;

        internal static All Gv;

        internal static All GU;

        internal static All GX;

        internal static All Gs;

        internal static All GH;

        internal static All GJ;

        internal static All GW;

        internal static All GY;

        internal static All Gt;

        internal static All GD;

        internal static All Gp;

        internal static All Gq;

        internal static All GO;

        internal static All GB;

        internal static All Ge;

        internal static All Gz;

        internal static All Lc;

        internal static All LG;

        internal static All LL;

        internal static All LA;

        internal static All LF;

        internal static All LK;

        internal static All Li;

        internal static All Lr;

        internal static All Ln;

        internal static All Lm;

        internal static All Lv;

        internal static All LU;

        internal static All LX;

        internal static All Ls;

        internal static All LH;

        internal static All LJ;

        internal static All LW;

        internal static All LY;

        internal static All Lt;

        internal static All LD;

        internal static All Lp;

        internal static All Lq;

        internal static All LO;

        internal static All LB;

        internal static All Le;

        /// <summary>
        /// Shorter form for suites with no explicit minimum version: it forwards 768 as the
        /// version.
        /// </summary>
        public All(string suiteName, int suiteId, int exchange, int hash, string cipherAlgorithm, int keyBits, int prf, int verifyLength)
            : this(suiteName, suiteId, exchange, hash, cipherAlgorithm, keyBits, prf, verifyLength, 768) {
        }

        /// <summary>
        /// Only records the parameters. No cryptographic objects exist until W(bool) runs. keyBits
        /// is integer-divided by 8, so 192 becomes 24 and 40 becomes 5.
        /// </summary>
        public All(string suiteName, int suiteId, int exchange, int hash, string cipherAlgorithm, int keyBits, int prf, int verifyLength, int version) {
            name = suiteName;
            id = suiteId;
            keyExchange = exchange;
            macAlgorithm = hash;
            prfAlgorithm = prf;
            this.verifyDataLength = verifyLength;
            cipherName = cipherAlgorithm;
            keyLength = keyBits / 8;
            minVersion = version;
        }

        /// <summary>
        /// Returns the display string from suiteNames for an id. When AlX.JN accepts the lookup
        /// result, it builds a fallback instead, so an id absent from e(), such as 1234, yields
        /// "Unknown (1234)".
        /// </summary>
        internal static string P(int suiteId) {
            var text = (string) Alr.H(suiteNames, suiteId);
            if (AlX.JN(text) == true) {
                text = "Unknown (" + suiteId + ")";
            }

            return text;
        }

        /// <summary>
        /// Builds a new list of 18 suite names on every call, so callers may change the result
        /// without affecting later calls.
        /// </summary>
        internal static Aql H() {
            var list = new Aql();
            list.Add("TLS_ECDHE_ECDSA_WITH_3DES_EDE_CBC_SHA");
            list.Add("TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA");
            list.Add("TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256");
            list.Add("TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256");
            list.Add("TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA");
            list.Add("TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384");
            list.Add("TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384");
            list.Add("TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA");
            list.Add("TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA");
            list.Add("TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256");
            list.Add("TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256");
            list.Add("TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA");
            list.Add("TLS_RSA_WITH_3DES_EDE_CBC_SHA");
            list.Add("TLS_RSA_WITH_AES_128_CBC_SHA256");
            list.Add("TLS_RSA_WITH_AES_128_GCM_SHA256");
            list.Add("TLS_RSA_WITH_AES_256_CBC_SHA");
            list.Add("TLS_RSA_WITH_AES_256_CBC_SHA256");
            list.Add("TLS_RSA_WITH_AES_256_GCM_SHA384");
            return list;
        }

        /// <summary>
        /// Builds a fresh id-to-text table on every call. Each value is the suite name followed by
        /// the id in hex, so 47 maps to text ending in "(0x002f)". Keys are unique, but some texts
        /// repeat under different keys, and the table covers far more ids than there are suite
        /// instances, so P(int) can name suites that W(int, bool) cannot create.
        /// </summary>
        internal static Hashtable e() {
            var table = new Hashtable();
            Alr.H(table, 1, "TLS_RSA_WITH_NULL_MD5 (0x0001)");
            Alr.H(table, 2, "TLS_RSA_WITH_NULL_SHA (0x0002)");
            Alr.H(table, 3, "TLS_RSA_EXPORT_WITH_RC4_40_MD5 (0x0003)");
            Alr.H(table, 4, "TLS_RSA_WITH_RC4_128_MD5 (0x0004)");
            Alr.H(table, 5, "TLS_RSA_WITH_RC4_128_SHA (0x0005)");
            Alr.H(table, 6, "TLS_RSA_EXPORT_WITH_RC2_CBC_40_MD5 (0x0006)");
            Alr.H(table, 7, "TLS_RSA_WITH_IDEA_CBC_SHA (0x0007)");
            Alr.H(table, 8, "TLS_RSA_EXPORT_WITH_DES40_CBC_SHA (0x0008)");
            Alr.H(table, 9, "TLS_RSA_WITH_DES_CBC_SHA (0x0009)");
            Alr.H(table, 10, "TLS_RSA_WITH_3DES_EDE_CBC_SHA (0x000a)");
            Alr.H(table, 11, "TLS_DH_DSS_EXPORT_WITH_DES40_CBC_SHA (0x000b)");
            Alr.H(table, 12, "TLS_DH_DSS_WITH_DES_CBC_SHA (0x000c)");
            Alr.H(table, 13, "TLS_DH_DSS_WITH_3DES_EDE_CBC_SHA (0x000d)");
            Alr.H(table, 14, "TLS_DH_RSA_EXPORT_WITH_DES40_CBC_SHA (0x000e)");
            Alr.H(table, 15, "TLS_DH_RSA_WITH_DES_CBC_SHA (0x000f)");
            Alr.H(table, 16, "TLS_DH_RSA_WITH_3DES_EDE_CBC_SHA (0x0010)");
            Alr.H(table, 17, "TLS_DHE_DSS_EXPORT_WITH_DES40_CBC_SHA (0x0011)");
            Alr.H(table, 18, "TLS_DHE_DSS_WITH_DES_CBC_SHA (0x0012)");
            Alr.H(table, 19, "TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA (0x0013)");
            Alr.H(table, 20, "TLS_DHE_RSA_EXPORT_WITH_DES40_CBC_SHA (0x0014)");
            Alr.H(table, 21, "TLS_DHE_RSA_WITH_DES_CBC_SHA (0x0015)");
            Alr.H(table, 22, "TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA (0x0016)");
            Alr.H(table, 23, "TLS_DH_anon_EXPORT_WITH_RC4_40_MD5 (0x0017)");
            Alr.H(table, 24, "TLS_DH_anon_WITH_RC4_128_MD5 (0x0018)");
            Alr.H(table, 25, "TLS_DH_anon_EXPORT_WITH_DES40_CBC_SHA (0x0019)");
            Alr.H(table, 26, "TLS_DH_anon_WITH_DES_CBC_SHA (0x001a)");
            Alr.H(table, 27, "TLS_DH_anon_WITH_3DES_EDE_CBC_SHA (0x001b)");
            Alr.H(table, 28, "SSL_FORTEZZA_KEA_WITH_NULL_SHA (0x001c)");
            Alr.H(table, 29, "SSL_FORTEZZA_KEA_WITH_FORTEZZA_CBC_SHA (0x001d)");
            Alr.H(table, 30, "TLS_KRB5_WITH_DES_CBC_SHA (0x001e)");
            Alr.H(table, 31, "TLS_KRB5_WITH_3DES_EDE_CBC_SHA (0x001f)");
            Alr.H(table, 32, "TLS_KRB5_WITH_RC4_128_SHA (0x0020)");
            Alr.H(table, 33, "TLS_KRB5_WITH_IDEA_CBC_SHA (0x0021)");
            Alr.H(table, 34, "TLS_KRB5_WITH_DES_CBC_MD5 (0x0022)");
            Alr.H(table, 35, "TLS_KRB5_WITH_3DES_EDE_CBC_MD5 (0x0023)");
            Alr.H(table, 36, "TLS_KRB5_WITH_RC4_128_MD5 (0x0024)");
            Alr.H(table, 37, "TLS_KRB5_WITH_IDEA_CBC_MD5 (0x0025)");
            Alr.H(table, 38, "TLS_KRB5_EXPORT_WITH_DES_CBC_40_SHA (0x0026)");
            Alr.H(table, 39, "TLS_KRB5_EXPORT_WITH_RC2_CBC_40_SHA (0x0027)");
            Alr.H(table, 40, "TLS_KRB5_EXPORT_WITH_RC4_40_SHA (0x0028)");
            Alr.H(table, 41, "TLS_KRB5_EXPORT_WITH_DES_CBC_40_MD5 (0x0029)");
            Alr.H(table, 42, "TLS_KRB5_EXPORT_WITH_RC2_CBC_40_MD5 (0x002a)");
            Alr.H(table, 43, "TLS_KRB5_EXPORT_WITH_RC4_40_MD5 (0x002b)");
            Alr.H(table, 44, "TLS_PSK_WITH_NULL_SHA (0x002c)");
            Alr.H(table, 45, "TLS_DHE_PSK_WITH_NULL_SHA (0x002d)");
            Alr.H(table, 46, "TLS_RSA_PSK_WITH_NULL_SHA (0x002e)");
            Alr.H(table, 47, "TLS_RSA_WITH_AES_128_CBC_SHA (0x002f)");
            Alr.H(table, 48, "TLS_DH_DSS_WITH_AES_128_CBC_SHA (0x0030)");
            Alr.H(table, 49, "TLS_DH_RSA_WITH_AES_128_CBC_SHA (0x0031)");
            Alr.H(table, 50, "TLS_DHE_DSS_WITH_AES_128_CBC_SHA (0x0032)");
            Alr.H(table, 51, "TLS_DHE_RSA_WITH_AES_128_CBC_SHA (0x0033)");
            Alr.H(table, 52, "TLS_DH_anon_WITH_AES_128_CBC_SHA (0x0034)");
            Alr.H(table, 53, "TLS_RSA_WITH_AES_256_CBC_SHA (0x0035)");
            Alr.H(table, 54, "TLS_DH_DSS_WITH_AES_256_CBC_SHA (0x0036)");
            Alr.H(table, 55, "TLS_DH_RSA_WITH_AES_256_CBC_SHA (0x0037)");
            Alr.H(table, 56, "TLS_DHE_DSS_WITH_AES_256_CBC_SHA (0x0038)");
            Alr.H(table, 57, "TLS_DHE_RSA_WITH_AES_256_CBC_SHA (0x0039)");
            Alr.H(table, 58, "TLS_DH_anon_WITH_AES_256_CBC_SHA (0x003a)");
            Alr.H(table, 59, "TLS_RSA_WITH_NULL_SHA256 (0x003b)");
            Alr.H(table, 60, "TLS_RSA_WITH_AES_128_CBC_SHA256 (0x003c)");
            Alr.H(table, 61, "TLS_RSA_WITH_AES_256_CBC_SHA256 (0x003d)");
            Alr.H(table, 62, "TLS_DH_DSS_WITH_AES_128_CBC_SHA256 (0x003e)");
            Alr.H(table, 63, "TLS_DH_RSA_WITH_AES_128_CBC_SHA256 (0x003f)");
            Alr.H(table, 64, "TLS_DHE_DSS_WITH_AES_128_CBC_SHA256 (0x0040)");
            Alr.H(table, 65, "TLS_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0041)");
            Alr.H(table, 66, "TLS_DH_DSS_WITH_CAMELLIA_128_CBC_SHA (0x0042)");
            Alr.H(table, 67, "TLS_DH_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0043)");
            Alr.H(table, 68, "TLS_DHE_DSS_WITH_CAMELLIA_128_CBC_SHA (0x0044)");
            Alr.H(table, 69, "TLS_DHE_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0045)");
            Alr.H(table, 70, "TLS_DH_anon_WITH_CAMELLIA_128_CBC_SHA (0x0046)");
            Alr.H(table, 96, "TLS_RSA_EXPORT1024_WITH_RC4_56_MD5 (0x0060)");
            Alr.H(table, 97, "TLS_RSA_EXPORT1024_WITH_RC2_CBC_56_MD5 (0x0061)");
            Alr.H(table, 98, "TLS_RSA_EXPORT1024_WITH_DES_CBC_SHA (0x0062)");
            Alr.H(table, 99, "TLS_DHE_DSS_EXPORT1024_WITH_DES_CBC_SHA (0x0063)");
            Alr.H(table, 100, "TLS_RSA_EXPORT1024_WITH_RC4_56_SHA (0x0064)");
            Alr.H(table, 101, "TLS_DHE_DSS_EXPORT1024_WITH_RC4_56_SHA (0x0065)");
            Alr.H(table, 102, "TLS_DHE_DSS_WITH_RC4_128_SHA (0x0066)");
            Alr.H(table, 103, "TLS_DHE_RSA_WITH_AES_128_CBC_SHA256 (0x0067)");
            Alr.H(table, 104, "TLS_DH_DSS_WITH_AES_256_CBC_SHA256 (0x0068)");
            Alr.H(table, 105, "TLS_DH_RSA_WITH_AES_256_CBC_SHA256 (0x0069)");
            Alr.H(table, 106, "TLS_DHE_DSS_WITH_AES_256_CBC_SHA256 (0x006a)");
            Alr.H(table, 107, "TLS_DHE_RSA_WITH_AES_256_CBC_SHA256 (0x006b)");
            Alr.H(table, 108, "TLS_DH_anon_WITH_AES_128_CBC_SHA256 (0x006c)");
            Alr.H(table, 109, "TLS_DH_anon_WITH_AES_256_CBC_SHA256 (0x006d)");
            Alr.H(table, 128, "TLS_GOSTR341094_WITH_28147_CNT_IMIT (0x0080)");
            Alr.H(table, 129, "TLS_GOSTR341001_WITH_28147_CNT_IMIT (0x0081)");
            Alr.H(table, 130, "TLS_GOSTR341094_WITH_NULL_GOSTR3411 (0x0082)");
            Alr.H(table, 131, "TLS_GOSTR341001_WITH_NULL_GOSTR3411 (0x0083)");
            Alr.H(table, 132, "TLS_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0084)");
            Alr.H(table, 133, "TLS_DH_DSS_WITH_CAMELLIA_256_CBC_SHA (0x0085)");
            Alr.H(table, 134, "TLS_DH_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0086)");
            Alr.H(table, 135, "TLS_DHE_DSS_WITH_CAMELLIA_256_CBC_SHA (0x0087)");
            Alr.H(table, 136, "TLS_DHE_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0088)");
            Alr.H(table, 137, "TLS_DH_anon_WITH_CAMELLIA_256_CBC_SHA (0x0089)");
            Alr.H(table, 138, "TLS_PSK_WITH_RC4_128_SHA (0x008a)");
            Alr.H(table, 139, "TLS_PSK_WITH_3DES_EDE_CBC_SHA (0x008b)");
            Alr.H(table, 140, "TLS_PSK_WITH_AES_128_CBC_SHA (0x008c)");
            Alr.H(table, 141, "TLS_PSK_WITH_AES_256_CBC_SHA (0x008d)");
            Alr.H(table, 142, "TLS_DHE_PSK_WITH_RC4_128_SHA (0x008e)");
            Alr.H(table, 143, "TLS_DHE_PSK_WITH_3DES_EDE_CBC_SHA (0x008f)");
            Alr.H(table, 144, "TLS_DHE_PSK_WITH_AES_128_CBC_SHA (0x0090)");
            Alr.H(table, 145, "TLS_DHE_PSK_WITH_AES_256_CBC_SHA (0x0091)");
            Alr.H(table, 146, "TLS_RSA_PSK_WITH_RC4_128_SHA (0x0092)");
            Alr.H(table, 147, "TLS_RSA_PSK_WITH_3DES_EDE_CBC_SHA (0x0093)");
            Alr.H(table, 148, "TLS_RSA_PSK_WITH_AES_128_CBC_SHA (0x0094)");
            Alr.H(table, 149, "TLS_RSA_PSK_WITH_AES_256_CBC_SHA (0x0095)");
            Alr.H(table, 150, "TLS_RSA_WITH_SEED_CBC_SHA (0x0096)");
            Alr.H(table, 151, "TLS_DH_DSS_WITH_SEED_CBC_SHA (0x0097)");
            Alr.H(table, 152, "TLS_DH_RSA_WITH_SEED_CBC_SHA (0x0098)");
            Alr.H(table, 153, "TLS_DHE_DSS_WITH_SEED_CBC_SHA (0x0099)");
            Alr.H(table, 154, "TLS_DHE_RSA_WITH_SEED_CBC_SHA (0x009a)");
            Alr.H(table, 155, "TLS_DH_anon_WITH_SEED_CBC_SHA (0x009b)");
            Alr.H(table, 156, "TLS_RSA_WITH_AES_128_GCM_SHA256 (0x009c)");
            Alr.H(table, 157, "TLS_RSA_WITH_AES_256_GCM_SHA384 (0x009d)");
            Alr.H(table, 158, "TLS_DHE_RSA_WITH_AES_128_GCM_SHA256 (0x009e)");
            Alr.H(table, 159, "TLS_DHE_RSA_WITH_AES_256_GCM_SHA384 (0x009f)");
            Alr.H(table, 160, "TLS_DH_RSA_WITH_AES_128_GCM_SHA256 (0x00a0)");
            Alr.H(table, 161, "TLS_DH_RSA_WITH_AES_256_GCM_SHA384 (0x00a1)");
            Alr.H(table, 162, "TLS_DHE_DSS_WITH_AES_128_GCM_SHA256 (0x00a2)");
            Alr.H(table, 163, "TLS_DHE_DSS_WITH_AES_256_GCM_SHA384 (0x00a3)");
            Alr.H(table, 164, "TLS_DH_DSS_WITH_AES_128_GCM_SHA256 (0x00a4)");
            Alr.H(table, 165, "TLS_DH_DSS_WITH_AES_256_GCM_SHA384 (0x00a5)");
            Alr.H(table, 166, "TLS_DH_anon_WITH_AES_128_GCM_SHA256 (0x00a6)");
            Alr.H(table, 167, "TLS_DH_anon_WITH_AES_256_GCM_SHA384 (0x00a7)");
            Alr.H(table, 168, "TLS_PSK_WITH_AES_128_GCM_SHA256 (0x00a8)");
            Alr.H(table, 169, "TLS_PSK_WITH_AES_256_GCM_SHA384 (0x00a9)");
            Alr.H(table, 170, "TLS_DHE_PSK_WITH_AES_128_GCM_SHA256 (0x00aa)");
            Alr.H(table, 171, "TLS_DHE_PSK_WITH_AES_256_GCM_SHA384 (0x00ab)");
            Alr.H(table, 172, "TLS_RSA_PSK_WITH_AES_128_GCM_SHA256 (0x00ac)");
            Alr.H(table, 173, "TLS_RSA_PSK_WITH_AES_256_GCM_SHA384 (0x00ad)");
            Alr.H(table, 174, "TLS_PSK_WITH_AES_128_CBC_SHA256 (0x00ae)");
            Alr.H(table, 175, "TLS_PSK_WITH_AES_256_CBC_SHA384 (0x00af)");
            Alr.H(table, 176, "TLS_PSK_WITH_NULL_SHA256 (0x00b0)");
            Alr.H(table, 177, "TLS_PSK_WITH_NULL_SHA384 (0x00b1)");
            Alr.H(table, 178, "TLS_DHE_PSK_WITH_AES_128_CBC_SHA256 (0x00b2)");
            Alr.H(table, 179, "TLS_DHE_PSK_WITH_AES_256_CBC_SHA384 (0x00b3)");
            Alr.H(table, 180, "TLS_DHE_PSK_WITH_NULL_SHA256 (0x00b4)");
            Alr.H(table, 181, "TLS_DHE_PSK_WITH_NULL_SHA384 (0x00b5)");
            Alr.H(table, 182, "TLS_RSA_PSK_WITH_AES_128_CBC_SHA256 (0x00b6)");
            Alr.H(table, 183, "TLS_RSA_PSK_WITH_AES_256_CBC_SHA384 (0x00b7)");
            Alr.H(table, 184, "TLS_RSA_PSK_WITH_NULL_SHA256 (0x00b8)");
            Alr.H(table, 185, "TLS_RSA_PSK_WITH_NULL_SHA384 (0x00b9)");
            Alr.H(table, 186, "TLS_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00ba)");
            Alr.H(table, 187, "TLS_DH_DSS_WITH_CAMELLIA_128_CBC_SHA256 (0x00bb)");
            Alr.H(table, 188, "TLS_DH_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00bc)");
            Alr.H(table, 189, "TLS_DHE_DSS_WITH_CAMELLIA_128_CBC_SHA256 (0x00bd)");
            Alr.H(table, 190, "TLS_DHE_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00be)");
            Alr.H(table, 191, "TLS_DH_anon_WITH_CAMELLIA_128_CBC_SHA256 (0x00bf)");
            Alr.H(table, 192, "TLS_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c0)");
            Alr.H(table, 193, "TLS_DH_DSS_WITH_CAMELLIA_256_CBC_SHA256 (0x00c1)");
            Alr.H(table, 194, "TLS_DH_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c2)");
            Alr.H(table, 195, "TLS_DHE_DSS_WITH_CAMELLIA_256_CBC_SHA256 (0x00c3)");
            Alr.H(table, 196, "TLS_DHE_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c4)");
            Alr.H(table, 197, "TLS_DH_anon_WITH_CAMELLIA_256_CBC_SHA256 (0x00c5)");
            // Ids 49153–49177 and 49187–49202 in this block are the ECDH, ECDHE and ECDH_anon
            // entries that K(int) tests for by range.
            Alr.H(table, 49153, "TLS_ECDH_ECDSA_WITH_NULL_SHA (0xc001)");
            Alr.H(table, 49154, "TLS_ECDH_ECDSA_WITH_RC4_128_SHA (0xc002)");
            Alr.H(table, 49155, "TLS_ECDH_ECDSA_WITH_3DES_EDE_CBC_SHA (0xc003)");
            Alr.H(table, 49156, "TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA (0xc004)");
            Alr.H(table, 49157, "TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA (0xc005)");
            Alr.H(table, 49158, "TLS_ECDHE_ECDSA_WITH_NULL_SHA (0xc006)");
            Alr.H(table, 49159, "TLS_ECDHE_ECDSA_WITH_RC4_128_SHA (0xc007)");
            Alr.H(table, 49160, "TLS_ECDHE_ECDSA_WITH_3DES_EDE_CBC_SHA (0xc008)");
            Alr.H(table, 49161, "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA (0xc009)");
            Alr.H(table, 49162, "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA (0xc00a)");
            Alr.H(table, 49163, "TLS_ECDH_RSA_WITH_NULL_SHA (0xc00b)");
            Alr.H(table, 49164, "TLS_ECDH_RSA_WITH_RC4_128_SHA (0xc00c)");
            Alr.H(table, 49165, "TLS_ECDH_RSA_WITH_3DES_EDE_CBC_SHA (0xc00d)");
            Alr.H(table, 49166, "TLS_ECDH_RSA_WITH_AES_128_CBC_SHA (0xc00e)");
            Alr.H(table, 49167, "TLS_ECDH_RSA_WITH_AES_256_CBC_SHA (0xc00f)");
            Alr.H(table, 49168, "TLS_ECDHE_RSA_WITH_NULL_SHA (0xc010)");
            Alr.H(table, 49169, "TLS_ECDHE_RSA_WITH_RC4_128_SHA (0xc011)");
            Alr.H(table, 49170, "TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA (0xc012)");
            Alr.H(table, 49171, "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA (0xc013)");
            Alr.H(table, 49172, "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA (0xc014)");
            Alr.H(table, 49173, "TLS_ECDH_anon_WITH_NULL_SHA (0xc015)");
            Alr.H(table, 49174, "TLS_ECDH_anon_WITH_RC4_128_SHA (0xc016)");
            Alr.H(table, 49175, "TLS_ECDH_anon_WITH_3DES_EDE_CBC_SHA (0xc017)");
            Alr.H(table, 49176, "TLS_ECDH_anon_WITH_AES_128_CBC_SHA (0xc018)");
            Alr.H(table, 49177, "TLS_ECDH_anon_WITH_AES_256_CBC_SHA (0xc019)");
            Alr.H(table, 49178, "TLS_SRP_SHA_WITH_3DES_EDE_CBC_SHA (0xc01a)");
            Alr.H(table, 49179, "TLS_SRP_SHA_RSA_WITH_3DES_EDE_CBC_SHA (0xc01b)");
            Alr.H(table, 49180, "TLS_SRP_SHA_DSS_WITH_3DES_EDE_CBC_SHA (0xc01c)");
            Alr.H(table, 49181, "TLS_SRP_SHA_WITH_AES_128_CBC_SHA (0xc01d)");
            Alr.H(table, 49182, "TLS_SRP_SHA_RSA_WITH_AES_128_CBC_SHA (0xc01e)");
            Alr.H(table, 49183, "TLS_SRP_SHA_DSS_WITH_AES_128_CBC_SHA (0xc01f)");
            Alr.H(table, 49184, "TLS_SRP_SHA_WITH_AES_256_CBC_SHA (0xc020)");
            Alr.H(table, 49185, "TLS_SRP_SHA_RSA_WITH_AES_256_CBC_SHA (0xc021)");
            Alr.H(table, 49186, "TLS_SRP_SHA_DSS_WITH_AES_256_CBC_SHA (0xc022)");
            Alr.H(table, 49187, "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256 (0xc023)");
            Alr.H(table, 49188, "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384 (0xc024)");
            Alr.H(table, 49189, "TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA256 (0xc025)");
            Alr.H(table, 49190, "TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA384 (0xc026)");
            Alr.H(table, 49191, "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256 (0xc027)");
            Alr.H(table, 49192, "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA384 (0xc028)");
            Alr.H(table, 49193, "TLS_ECDH_RSA_WITH_AES_128_CBC_SHA256 (0xc029)");
            Alr.H(table, 49194, "TLS_ECDH_RSA_WITH_AES_256_CBC_SHA384 (0xc02a)");
            Alr.H(table, 49195, "TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256 (0xc02b)");
            Alr.H(table, 49196, "TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384 (0xc02c)");
            Alr.H(table, 49197, "TLS_ECDH_ECDSA_WITH_AES_128_GCM_SHA256 (0xc02d)");
            Alr.H(table, 49198, "TLS_ECDH_ECDSA_WITH_AES_256_GCM_SHA384 (0xc02e)");
            Alr.H(table, 49199, "TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256 (0xc02f)");
            Alr.H(table, 49200, "TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384 (0xc030)");
            Alr.H(table, 49201, "TLS_ECDH_RSA_WITH_AES_128_GCM_SHA256 (0xc031)");
            Alr.H(table, 49202, "TLS_ECDH_RSA_WITH_AES_256_GCM_SHA384 (0xc032)");
            Alr.H(table, 49203, "TLS_ECDHE_PSK_WITH_RC4_128_SHA (0xc033)");
            Alr.H(table, 49204, "TLS_ECDHE_PSK_WITH_3DES_EDE_CBC_SHA (0xc034)");
            Alr.H(table, 49205, "TLS_ECDHE_PSK_WITH_AES_128_CBC_SHA (0xc035)");
            Alr.H(table, 49206, "TLS_ECDHE_PSK_WITH_AES_256_CBC_SHA (0xc036)");
            Alr.H(table, 49207, "TLS_ECDHE_PSK_WITH_AES_128_CBC_SHA256 (0xc037)");
            Alr.H(table, 49208, "TLS_ECDHE_PSK_WITH_AES_256_CBC_SHA384 (0xc038)");
            Alr.H(table, 49209, "TLS_ECDHE_PSK_WITH_NULL_SHA (0xc039)");
            Alr.H(table, 49210, "TLS_ECDHE_PSK_WITH_NULL_SHA256 (0xc03a)");
            Alr.H(table, 49211, "TLS_ECDHE_PSK_WITH_NULL_SHA384 (0xc03b)");
            Alr.H(table, 49212, "TLS_RSA_WITH_ARIA_128_CBC_SHA256 (0xc03c)");
            Alr.H(table, 49213, "TLS_RSA_WITH_ARIA_256_CBC_SHA384 (0xc03d)");
            Alr.H(table, 49214, "TLS_DH_DSS_WITH_ARIA_128_CBC_SHA256 (0xc03e)");
            Alr.H(table, 49215, "TLS_DH_DSS_WITH_ARIA_256_CBC_SHA384 (0xc03f)");
            Alr.H(table, 49216, "TLS_DH_RSA_WITH_ARIA_128_CBC_SHA256 (0xc040)");
            Alr.H(table, 49217, "TLS_DH_RSA_WITH_ARIA_256_CBC_SHA384 (0xc041)");
            Alr.H(table, 49218, "TLS_DHE_DSS_WITH_ARIA_128_CBC_SHA256 (0xc042)");
            Alr.H(table, 49219, "TLS_DHE_DSS_WITH_ARIA_256_CBC_SHA384 (0xc043)");
            Alr.H(table, 49220, "TLS_DHE_RSA_WITH_ARIA_128_CBC_SHA256 (0xc044)");
            Alr.H(table, 49221, "TLS_DHE_RSA_WITH_ARIA_256_CBC_SHA384 (0xc045)");
            Alr.H(table, 49222, "TLS_DH_anon_WITH_ARIA_128_CBC_SHA256 (0xc046)");
            Alr.H(table, 49223, "TLS_DH_anon_WITH_ARIA_256_CBC_SHA384 (0xc047)");
            Alr.H(table, 49224, "TLS_ECDHE_ECDSA_WITH_ARIA_128_CBC_SHA256 (0xc048)");
            Alr.H(table, 49225, "TLS_ECDHE_ECDSA_WITH_ARIA_256_CBC_SHA384 (0xc049)");
            Alr.H(table, 49226, "TLS_ECDH_ECDSA_WITH_ARIA_128_CBC_SHA256 (0xc04a)");
            Alr.H(table, 49227, "TLS_ECDH_ECDSA_WITH_ARIA_256_CBC_SHA384 (0xc04b)");
            Alr.H(table, 49228, "TLS_ECDHE_RSA_WITH_ARIA_128_CBC_SHA256 (0xc04c)");
            Alr.H(table, 49229, "TLS_ECDHE_RSA_WITH_ARIA_256_CBC_SHA384 (0xc04d)");
            Alr.H(table, 49230, "TLS_ECDH_RSA_WITH_ARIA_128_CBC_SHA256 (0xc04e)");
            Alr.H(table, 49231, "TLS_ECDH_RSA_WITH_ARIA_256_CBC_SHA384 (0xc04f)");
            Alr.H(table, 49232, "TLS_RSA_WITH_ARIA_128_GCM_SHA256 (0xc050)");
            Alr.H(table, 49233, "TLS_RSA_WITH_ARIA_256_GCM_SHA384 (0xc051)");
            Alr.H(table, 49234, "TLS_DHE_RSA_WITH_ARIA_128_GCM_SHA256 (0xc052)");
            Alr.H(table, 49235, "TLS_DHE_RSA_WITH_ARIA_256_GCM_SHA384 (0xc053)");
            Alr.H(table, 49236, "TLS_DH_RSA_WITH_ARIA_128_GCM_SHA256 (0xc054)");
            Alr.H(table, 49237, "TLS_DH_RSA_WITH_ARIA_256_GCM_SHA384 (0xc055)");
            Alr.H(table, 49238, "TLS_DHE_DSS_WITH_ARIA_128_GCM_SHA256 (0xc056)");
            Alr.H(table, 49239, "TLS_DHE_DSS_WITH_ARIA_256_GCM_SHA384 (0xc057)");
            Alr.H(table, 49240, "TLS_DH_DSS_WITH_ARIA_128_GCM_SHA256 (0xc058)");
            Alr.H(table, 49241, "TLS_DH_DSS_WITH_ARIA_256_GCM_SHA384 (0xc059)");
            Alr.H(table, 49242, "TLS_DH_anon_WITH_ARIA_128_GCM_SHA256 (0xc05a)");
            Alr.H(table, 49243, "TLS_DH_anon_WITH_ARIA_256_GCM_SHA384 (0xc05b)");
            Alr.H(table, 49244, "TLS_ECDHE_ECDSA_WITH_ARIA_128_GCM_SHA256 (0xc05c)");
            Alr.H(table, 49245, "TLS_ECDHE_ECDSA_WITH_ARIA_256_GCM_SHA384 (0xc05d)");
            Alr.H(table, 49246, "TLS_ECDH_ECDSA_WITH_ARIA_128_GCM_SHA256 (0xc05e)");
            Alr.H(table, 49247, "TLS_ECDH_ECDSA_WITH_ARIA_256_GCM_SHA384 (0xc05f)");
            Alr.H(table, 49248, "TLS_ECDHE_RSA_WITH_ARIA_128_GCM_SHA256 (0xc060)");
            Alr.H(table, 49249, "TLS_ECDHE_RSA_WITH_ARIA_256_GCM_SHA384 (0xc061)");
            Alr.H(table, 49250, "TLS_ECDH_RSA_WITH_ARIA_128_GCM_SHA256 (0xc062)");
            Alr.H(table, 49251, "TLS_ECDH_RSA_WITH_ARIA_256_GCM_SHA384 (0xc063)");
            Alr.H(table, 49252, "TLS_PSK_WITH_ARIA_128_CBC_SHA256 (0xc064)");
            Alr.H(table, 49253, "TLS_PSK_WITH_ARIA_256_CBC_SHA384 (0xc065)");
            Alr.H(table, 49254, "TLS_DHE_PSK_WITH_ARIA_128_CBC_SHA256 (0xc066)");
            Alr.H(table, 49255, "TLS_DHE_PSK_WITH_ARIA_256_CBC_SHA384 (0xc067)");
            Alr.H(table, 49256, "TLS_RSA_PSK_WITH_ARIA_128_CBC_SHA256 (0xc068)");
            Alr.H(table, 49257, "TLS_RSA_PSK_WITH_ARIA_256_CBC_SHA384 (0xc069)");
            Alr.H(table, 49258, "TLS_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06a)");
            Alr.H(table, 49259, "TLS_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06b)");
            Alr.H(table, 49260, "TLS_DHE_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06c)");
            Alr.H(table, 49261, "TLS_DHE_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06d)");
            Alr.H(table, 49262, "TLS_RSA_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06e)");
            Alr.H(table, 49263, "TLS_RSA_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06f)");
            Alr.H(table, 49264, "TLS_ECDHE_PSK_WITH_ARIA_128_CBC_SHA256 (0xc070)");
            Alr.H(table, 49265, "TLS_ECDHE_PSK_WITH_ARIA_256_CBC_SHA384 (0xc071)");
            Alr.H(table, 49266, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc072)");
            Alr.H(table, 49267, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc073)");
            Alr.H(table, 49268, "TLS_ECDH_ECDSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc074)");
            Alr.H(table, 49269, "TLS_ECDH_ECDSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc075)");
            Alr.H(table, 49270, "TLS_ECDHE_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc076)");
            Alr.H(table, 49271, "TLS_ECDHE_RSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc077)");
            Alr.H(table, 49272, "TLS_ECDH_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc078)");
            Alr.H(table, 49273, "TLS_ECDH_RSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc079)");
            Alr.H(table, 49274, "TLS_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07a)");
            Alr.H(table, 49275, "TLS_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07b)");
            Alr.H(table, 49276, "TLS_DHE_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07c)");
            Alr.H(table, 49277, "TLS_DHE_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07d)");
            Alr.H(table, 49278, "TLS_DH_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07e)");
            Alr.H(table, 49279, "TLS_DH_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07f)");
            Alr.H(table, 49280, "TLS_DHE_DSS_WITH_CAMELLIA_128_GCM_SHA256 (0xc080)");
            Alr.H(table, 49281, "TLS_DHE_DSS_WITH_CAMELLIA_256_GCM_SHA384 (0xc081)");
            Alr.H(table, 49282, "TLS_DH_DSS_WITH_CAMELLIA_128_GCM_SHA256 (0xc082)");
            Alr.H(table, 49283, "TLS_DH_DSS_WITH_CAMELLIA_256_GCM_SHA384 (0xc083)");
            Alr.H(table, 49284, "TLS_DH_anon_WITH_CAMELLIA_128_GCM_SHA256 (0xc084)");
            Alr.H(table, 49285, "TLS_DH_anon_WITH_CAMELLIA_256_GCM_SHA384 (0xc085)");
            Alr.H(table, 49286, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc086)");
            Alr.H(table, 49287, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc087)");
            Alr.H(table, 49288, "TLS_ECDH_ECDSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc088)");
            Alr.H(table, 49289, "TLS_ECDH_ECDSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc089)");
            Alr.H(table, 49290, "TLS_ECDHE_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc08a)");
            Alr.H(table, 49291, "TLS_ECDHE_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc08b)");
            Alr.H(table, 49292, "TLS_ECDH_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc08c)");
            Alr.H(table, 49293, "TLS_ECDH_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc08d)");
            Alr.H(table, 49294, "TLS_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc08e)");
            Alr.H(table, 49295, "TLS_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc08f)");
            Alr.H(table, 49296, "TLS_DHE_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc090)");
            Alr.H(table, 49297, "TLS_DHE_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc091)");
            Alr.H(table, 49298, "TLS_RSA_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc092)");
            Alr.H(table, 49299, "TLS_RSA_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc093)");
            Alr.H(table, 49300, "TLS_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc094)");
            Alr.H(table, 49301, "TLS_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc095)");
            Alr.H(table, 49302, "TLS_DHE_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc096)");
            Alr.H(table, 49303, "TLS_DHE_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc097)");
            Alr.H(table, 49304, "TLS_RSA_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc098)");
            Alr.H(table, 49305, "TLS_RSA_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc099)");
            Alr.H(table, 49306, "TLS_ECDHE_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc09a)");
            Alr.H(table, 49307, "TLS_ECDHE_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc09b)");
            Alr.H(table, 49308, "TLS_RSA_WITH_AES_128_CCM (0xc09c)");
            Alr.H(table, 49309, "TLS_RSA_WITH_AES_256_CCM (0xc09d)");
            Alr.H(table, 49310, "TLS_DHE_RSA_WITH_AES_128_CCM (0xc09e)");
            Alr.H(table, 49311, "TLS_DHE_RSA_WITH_AES_256_CCM (0xc09f)");
            Alr.H(table, 49312, "TLS_RSA_WITH_AES_128_CCM_8 (0xc0a0)");
            Alr.H(table, 49313, "TLS_RSA_WITH_AES_256_CCM_8 (0xc0a1)");
            Alr.H(table, 49314, "TLS_DHE_RSA_WITH_AES_128_CCM_8 (0xc0a2)");
            Alr.H(table, 49315, "TLS_DHE_RSA_WITH_AES_256_CCM_8 (0xc0a3)");
            Alr.H(table, 49316, "TLS_PSK_WITH_AES_128_CCM (0xc0a4)");
            Alr.H(table, 49317, "TLS_PSK_WITH_AES_256_CCM (0xc0a5)");
            Alr.H(table, 49318, "TLS_DHE_PSK_WITH_AES_128_CCM (0xc0a6)");
            Alr.H(table, 49319, "TLS_DHE_PSK_WITH_AES_256_CCM (0xc0a7)");
            Alr.H(table, 49320, "TLS_PSK_WITH_AES_128_CCM_8 (0xc0a8)");
            Alr.H(table, 49321, "TLS_PSK_WITH_AES_256_CCM_8 (0xc0a9)");
            Alr.H(table, 49322, "TLS_PSK_DHE_WITH_AES_128_CCM_8 (0xc0aa)");
            Alr.H(table, 49323, "TLS_PSK_DHE_WITH_AES_256_CCM_8 (0xc0ab)");
            Alr.H(table, 49324, "TLS_ECDHE_ECDSA_WITH_AES_128_CCM (0xc0ac)");
            Alr.H(table, 49325, "TLS_ECDHE_ECDSA_WITH_AES_256_CCM (0xc0ad)");
            Alr.H(table, 49326, "TLS_ECDHE_ECDSA_WITH_AES_128_CCM_8 (0xc0ae)");
            Alr.H(table, 49327, "TLS_ECDHE_ECDSA_WITH_AES_256_CCM_8 (0xc0af)");
            Alr.H(table, 52243, "TLS_ECDHE_RSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc13)");
            Alr.H(table, 52244, "TLS_ECDHE_ECDSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc14)");
            Alr.H(table, 52245, "TLS_DHE_RSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc15)");
            // Two pairs of keys here carry the same name text with different hex suffixes. A
            // lookup by id still returns exactly one string.
            Alr.H(table, 65278, "SSL_RSA_FIPS_WITH_DES_CBC_SHA (0xfefe)");
            Alr.H(table, 65279, "SSL_RSA_FIPS_WITH_3DES_EDE_CBC_SHA (0xfeff)");
            Alr.H(table, 65504, "SSL_RSA_FIPS_WITH_3DES_EDE_CBC_SHA (0xffe0)");
            Alr.H(table, 65505, "SSL_RSA_FIPS_WITH_DES_CBC_SHA (0xffe1)");
            // These keys are larger than 16 bits. Values like these are what the (id & 16711680)
            // test in the static constructor would keep out of supportedSuites.
            Alr.H(table, 65664, "SSL2_RC4_128_WITH_MD5 (0x010080)");
            Alr.H(table, 131200, "SSL2_RC4_128_EXPORT40_WITH_MD5 (0x020080)");
            Alr.H(table, 196736, "SSL2_RC2_128_CBC_WITH_MD5 (0x030080)");
            Alr.H(table, 262272, "SSL2_RC2_128_CBC_EXPORT40_WITH_MD5 (0x040080)");
            Alr.H(table, 327808, "SSL2_IDEA_128_CBC_WITH_MD5 (0x050080)");
            Alr.H(table, 393280, "SSL2_DES_64_CBC_WITH_MD5 (0x060040)");
            Alr.H(table, 458944, "SSL2_DES_192_EDE3_CBC_WITH_MD5 (0x0700c0)");
            // These five keys sit below the 0xc0xx block numerically but are added last. Insertion
            // order does not matter to a Hashtable lookup. The texts for 4868 and 4869 repeat
            // those of 4866 and 4865.
            Alr.H(table, 4865, "TLS_AES_128_GCM_SHA256 (0x1301)");
            Alr.H(table, 4866, "TLS_AES_256_GCM_SHA384 (0x1302)");
            Alr.H(table, 4867, "TLS_CHACHA20_POLY1305_SHA256 (0x1303)");
            Alr.H(table, 4868, "TLS_AES_256_GCM_SHA384 (0x1304)");
            Alr.H(table, 4869, "TLS_AES_128_GCM_SHA256 (0x1305)");
            return table;
        }

        /// <summary>
        /// Prepares a copied suite for use and must run before any encrypt, decrypt or MAC member.
        /// If no cipher is produced for cipherName, it throws rather than leaving a half-built
        /// suite. For a cipher that is not AAw, it sets CBC mode with no padding, so callers must
        /// pass whole blocks. For an AHD cipher, it calls W(true) on it instead. The MAC is created
        /// last, with no key set yet.
        /// </summary>
        public void W(bool preferProvider) {
            cipher = CreateCipher(cipherName, preferProvider);
            if (cipher == null) {
                throw new CryptographicException("Cipher Algorithm '" + cipherName + "' not supported");
            }

            if (Re() == false) {
                AXA.Q(cipher, CipherMode.CBC);
                AXA.O(cipher, PaddingMode.None);
            } else if (cipher is AHD) {
                (cipher as AHD).W(true);
            }

            mac = eP();
        }

        public string P() {
            return cipherName;
        }

        /// <summary>
        /// Computes AXA.pw(mac) divided by 8. It requires W(bool) to have run, because mac is null
        /// before that.
        /// </summary>
        public int S() {
            return (AXA.pw(mac) / 8);
        }

        public int a() {
            return cipher.BlockSize;
        }

        public int d() {
            return keyLength;
        }

        /// <summary>
        /// Gives the key size used for key material. An export suite (RO()) gets 8 for DES and 16
        /// for any other cipher, whatever its stored length. For example, dty is DES with 40 bits,
        /// so d() is 5 but m() is 8, while dtp with 256 bits gives 32.
        /// </summary>
        public int m() {
            int length;
            if (RO()) {
                length = (cipherName.Equals("DES") == true) ? 8 : 16;
            } else {
                length = d();
            }

            return length;
        }

        /// <summary>
        /// The three suites with ids 4865–4867 always return 12. Every other suite returns the
        /// cipher's BlockSize divided by 8, so AES with 128 gives 16 and 3DES or DES with 64 gives
        /// 8. Only the non-fixed branch needs the cipher to exist.
        /// </summary>
        public int U() {
            if ((id == 4865) || (id == 4866) || (id == 4867))
                return 12;

            return (a() / 8);
        }

        public int G() {
            return keyExchange;
        }

        /// <summary>
        /// Returns null for any code not listed, including the 0 used by the suites built with 772,
        /// so callers must expect null.
        /// </summary>
        public string W() {
            switch (G()) {
                case 1:
                case 2:
                    return ("RSA");

                case 3:
                case 4:
                case 13:
                case 14:
                    return ("DH");

                case 5:
                case 6:
                case 7:
                case 8:
                case 11:
                case 12:
                    return ("DH Ephemeral");

                case 9:
                case 10:
                case 15:
                    return ("DH Anonymous");

                default:
                    return (null);

            }

        }

        /// <summary>
        /// An empty or null key leaves the current key in place, which lets a caller change only
        /// the IV. The IV is set on every call. Key and IV should be set before the first RP() or
        /// RS(), because those transforms are created once and then cached.
        /// </summary>
        public void P(byte[] iv, byte[] key) {
            if ((key != null) && (key.Length > 0)) {
                AXA.B(cipher, key);
            }

            AXA.S(cipher, iv);
        }

        public byte[] C() {
            return (AXA.pJ(cipher));
        }

        /// <summary>
        /// Keys the shared HMAC and also stores the same array reference for z(). Later changes to
        /// the caller's array therefore show up in z().
        /// </summary>
        public void j(byte[] key) {
            AXA.ua(mac, key);
            macKey = key;
        }

        public void F(byte[] data) {
            savedData = data;
        }

        public byte[] l() {
            return (savedData);
        }

        /// <summary>
        /// Returns 16 for AAw ciphers and 0 for all others.
        /// </summary>
        public int O() {
            return (Re() == true) ? 16 : 0;
        }

        public byte[] z() {
            return (macKey);
        }

        public bool RH() {
            return (cipher is Aej);
        }

        public bool Re() {
            return (cipher is AAw);
        }

        /// <summary>
        /// Created from the cipher on the first call only. Every later call returns the same
        /// transform, even if the key or IV has since been changed through P(iv, key).
        /// </summary>
        public ICryptoTransform RP() {
            if (encryptor == null) {
                encryptor = cipher.CreateEncryptor();
            }

            return (encryptor);
        }

        public ICryptoTransform RS() {
            if (decryptor == null) {
                decryptor = cipher.CreateDecryptor();
            }

            return (decryptor);
        }

        /// <summary>
        /// MAC code 1 selects the 48-byte array, and every other code selects the 40-byte one. Rd()
        /// makes the same choice between dtk and dtl.
        /// </summary>
        public byte[] Ra() {
            return ((macAlgorithm == 1) ? dti : dtj);
        }

        public byte[] Rd() {
            return ((macAlgorithm == 1) ? dtk : dtl);
        }

        /// <summary>
        /// Returns names for codes 1–5. CreateMac has no case for 5 and returns null for it, so Rm
        /// and eP can disagree on that code.
        /// </summary>
        public string Rm() {
            switch (macAlgorithm) {
                case 1:
                    return ("MD5");

                case 2:
                    return ("SHA1");

                case 3:
                    return ("SHA256");

                case 4:
                    return ("SHA384");

                case 5:
                    return ("SHA512");

                default:
                    return (null);

            }

        }

        public int RU() {
            return macAlgorithm;
        }

        /// <summary>
        /// Uses the HMAC keyed through j(byte[]). It needs W(bool) first, because mac is null on
        /// table entries.
        /// </summary>
        public byte[] t(byte[] data) {
            return (mac.ComputeHash(data));
        }

        /// <summary>
        /// Does nothing for ciphers that are not AAw. A non-empty tag routes the nonce and
        /// additional data to the decryptor with a 128 size argument. A null or empty tag routes
        /// them to the encryptor. The casts succeed only when the transforms from RS() and RP() are
        /// AAU and AAr, so this call belongs after W(bool) on an AAw-backed suite.
        /// </summary>
        public void P(byte[] nonce, byte[] additionalData, byte[] tag) {
            if (Re() == false)
                return;

            if ((tag != null) && (tag.Length > 0)) {
                AAU decrypting = (AAU) RS();
                decrypting.Vs(nonce, additionalData, tag, 128);
            } else {
                AAr encrypting = (AAr) RP();
                encrypting.Rp(nonce, additionalData, 128);
            }
        }

        /// <summary>
        /// For AAw ciphers, the whole input goes through TransformFinalBlock into a new array,
        /// which Alf.W then combines with the transform's si() value. For other ciphers,
        /// TransformBlock writes back into the caller's own array and returns that same array, with
        /// no padding. Under CBC the length must therefore be a whole number of blocks, for example
        /// 32 bytes for AES.
        /// </summary>
        public byte[] Q(byte[] data) {
            ICryptoTransform transform = RP();
            byte[] output = data;

            if (Re() == true) {
                byte[] encrypted = transform.TransformFinalBlock(data, 0, data.Length);
                output = Alf.W(encrypted, ((AAk) transform).si());
            } else {
                transform.TransformBlock(data, 0, data.Length, output, 0);
            }

            return (output);
        }

        /// <summary>
        /// Mirrors Q. For AAw ciphers, TransformFinalBlock on the input returns a new array.
        /// Otherwise, decryption overwrites the input array in place and returns it.
        /// </summary>
        public byte[] U(byte[] data) {
            var transform = RS();
            byte[] output = data;
            if (Re() == true) {
                output = transform.TransformFinalBlock(data, 0, data.Length);
            } else {
                transform.TransformBlock(data, 0, data.Length, output, 0);
            }

            return (output);
        }

        public int RG() {
            return id;
        }

        /// <summary>
        /// The codes W() calls "DH Anonymous". The static constructor keeps these suites out of
        /// supportedSuites, and Y admits them only when allowAnonymous is true.
        /// </summary>
        public bool RW() {
            return (keyExchange == 9 || keyExchange == 10 || keyExchange == 15);
        }

        /// <summary>
        /// The key exchange codes that Y accepts for a certificate whose wR() is 1.
        /// </summary>
        public bool RC() {
            return (keyExchange == 1 || keyExchange == 2 || keyExchange == 4 || keyExchange == 7 || keyExchange == 8 || keyExchange == 12);
        }

        /// <summary>
        /// The key exchange codes that Y accepts for a certificate whose wR() is 2.
        /// </summary>
        public bool Rl() {
            return (keyExchange == 3 || keyExchange == 5 || keyExchange == 6);
        }

        /// <summary>
        /// The export test. P(names, …) and Y drop these suites when allowExport is false, and m()
        /// gives them a fixed key size.
        /// </summary>
        public bool RO() {
            return (keyExchange == 2 || keyExchange == 8 || keyExchange == 6 || keyExchange == 10);
        }

        /// <summary>
        /// True for codes 11–15, which are the suites whose ids fall in the ranges K(int) checks. Y
        /// requires at least one curve that AlD.Bk accepts before it picks one of them.
        /// </summary>
        public bool Rz() {
            return (eR() || eH());
        }

        /// <summary>
        /// Codes 13–15. For certificates of kind 3 or 4, Y also requires the certificate's own
        /// curve to be among the peer's curves for these codes.
        /// </summary>
        public bool eH() {
            return (keyExchange == 13 || keyExchange == 14 || keyExchange == 15);
        }

        public bool eR() {
            return (keyExchange == 11 || keyExchange == 12);
        }

        /// <summary>
        /// Runs an upper-cased substring search, so names must be written in upper case. A listed
        /// name also matches every suite whose name contains it. For example, allowing
        /// "TLS_RSA_WITH_AES_128_CBC_SHA256" also allows "TLS_RSA_WITH_AES_128_CBC_SHA".
        /// </summary>
        public bool d(string names) {
            return (names.IndexOf(name.ToUpper()) >= 0);
        }

        /// <summary>
        /// Returns the stored value for version 771, or when Als.a accepts the low 16 bits taken as
        /// a short. Any other version returns 0.
        /// </summary>
        public int m(int version) {
            return ((version == 771) || Als.a((int) ((short) (version & 65535)))) ? prfAlgorithm : 0;
        }

        public int ee() {
            return verifyDataLength;
        }

        /// <summary>
        /// Compares names with AlX.sV, while FindByName uses exact Equals, so the two lookups may
        /// accept different spellings. It searches only supportedSuites, so anonymous suites give
        /// -1, as do unknown names.
        /// </summary>
        public static int e(string suiteName) {
            var index = 0;
            while (index < supportedSuites.G()) {
                if (AlX.sV(((All) supportedSuites.H(index)).name, suiteName) == true)
                    return ((All) supportedSuites.H(index)).id;

                index++;
            }

            return -1;
        }

        /// <summary>
        /// Builds the id list to offer, in supportedSuites order for "*" or in the order of the
        /// ";"-separated names otherwise. Unknown names are dropped, and a repeated name is added
        /// twice. Anonymous suites are never returned, because they are absent from
        /// supportedSuites. For example, "TLS_RSA_WITH_AES_128_CBC_SHA;TLS_AES_128_GCM_SHA256" with
        /// maxVersion 771 yields only 47, because the second suite needs 772.
        /// </summary>
        public static int[] P(string names, int maxVersion, bool allowExport, int protocols) {
            var suites = new Aql();
            var index = 0;
            while (index < supportedSuites.G()) {
                suites.Add(supportedSuites.H(index));
                index++;
            }

            if (names.IndexOf("*") == -1) {
                var parts = AlX.ok(names, ";", true);
                suites = new Aql();
                index = 0;
                while (index < parts.Length) {
                    var found = FindByName(parts[index]);
                    if (found != null)
                        suites.Add(found);

                    index++;
                }
            }

            // Filters into a new list rather than removing in place, so the index sequence of the
            // original is never disturbed.
            if (allowExport == false) {
                var all = suites;
                suites = new Aql();
                index = 0;
                while (index < all.G()) {
                    var suite = (All) all.H(index);
                    if (suite.RO() == false)
                        suites.Add(suite);

                    index++;
                }
            }

            // Walks backwards so that suites.m(index) never shifts an element that has not yet
            // been visited. When protocols is 12288, only suites built with 772 survive.
            index = (suites.G() - 1);
            while (index >= 0) {
                var suite = (All) suites.H(index);
                if (suite.minVersion > maxVersion) {
                    suites.m(index);
                } else if ((protocols == 12288) && (suite.minVersion < 772)) {
                    suites.m(index);
                }

                index--;
            }

            var ids = new int[suites.G()];
            index = 0;
            while (index < ids.Length) {
                ids[index] = ((All) suites.H(index)).id;
                index++;
            }

            return ids;
        }

        /// <summary>
        /// Returns a new, ready-to-use copy and never the shared table entry, so per-connection
        /// cipher state is not shared. Unknown ids give null, and so do ids that appear only in
        /// e().
        /// </summary>
        public static All W(int suiteId, bool preferProvider) {
            var suite = (All) Alr.H(suitesById, suiteId);
            var created = ((suite != null) ? suite.n(preferProvider) : null);
            return created;
        }

        /// <summary>
        /// Picks one suite from the peer's offered ids. The peer's order decides, not
        /// supportedSuites. The result is the shared table instance without a cipher, so callers
        /// need n() or W(int, bool) before using it for crypto. Without a certificate, only
        /// anonymous suites can qualify, and null means nothing matched.
        /// </summary>
        public static All Y(int[] offered, AqV certificate, Aql curves, string allowedNames, bool allowAnonymous, bool allowExport, bool allowTls13, int maxVersion) {
            int index;
            var allowAll = allowedNames.IndexOf("*") >= 0;
            var candidates = new Aql();
            int certificateCurve = -1;
            // Only certificates of kind 3 or 4 yield a curve. For every other kind, and for null,
            // the value stays -1, so it matches no listed curve.
            if ((certificate != null) && (certificate.wR() == 3)) {
                certificateCurve = Alj.O(((AXt) AqD.a(certificate)).cti);
            } else if ((certificate != null) && (certificate.wR() == 4)) {
                certificateCurve = Alj.O(((AXt) AqD.H(certificate)).cti);
            }

            bool hasSupportedCurve = false;
            bool hasCertificateCurve = false;
            index = 0;
            // A null curve list leaves both flags false. Every suite for which Rz() is true then
            // fails, except when it is admitted through allowTls13.
            while (curves != null && index < curves.G()) {
                var curve = (int) curves.H(index);
                if (AlD.Bk(curve) == true) {
                    hasSupportedCurve = true;
                }

                if (curve == certificateCurve) {
                    hasCertificateCurve = true;
                }

                index++;
            }

            index = 0;
            while (index < offered.Length) {
                // Ids missing from suitesById are skipped silently. The empty branches act as
                // rejections in the order unknown, export, not allowed by name.
                var suite = (All) Alr.H(suitesById, offered[index]);
                if (suite == null) {
                } else if ((allowExport == false) && (suite.RO() == true)) {
                } else if ((allowAll == false) && (suite.d(allowedNames) == false)) {
                } else if (suite.RW() == true) {
                    if (allowAnonymous == true) {
                        candidates.Add(suite);
                    }
                } else if (certificate != null) {
                    // A suite built with 772 is accepted for any certificate kind once allowTls13
                    // is set. Its key exchange code 0 would fail every other branch.
                    if ((allowTls13 == true) && (suite.minVersion == 772)) {
                        candidates.Add(suite);
                    } else if ((certificate.wR() == 1) && (suite.RC() == true) && ((suite.Rz() == false) || (hasSupportedCurve == true))) {
                        candidates.Add(suite);
                    } else if ((certificate.wR() == 2) && (suite.Rl() == true)) {
                        candidates.Add(suite);
                    } else if (((certificate.wR() == 3) || (certificate.wR() == 4)) && (suite.Rz() == true) && (hasSupportedCurve == true)) {
                        if ((suite.eH() == false) || (hasCertificateCurve == true)) {
                            candidates.Add(suite);
                        }
                    }
                }

                index++;
            }

            if (candidates.G() > 0) {
                index = 0;
                while (index < candidates.G()) {
                    var candidate = (All) candidates.H(index);
                    // Candidates keep offered order, so the first one within maxVersion wins. A
                    // suite built with 772 also wins when allowTls13 is set, even if maxVersion is
                    // lower.
                    if ((candidate.minVersion <= maxVersion) || ((candidate.minVersion == 772) && (allowTls13 == true))) {
                        return candidate;
                    }

                    index++;
                }
            }

            return null;
        }

        public override string ToString() {
            return (name + " (0x" + AlX.ou(id, 2, false) + ")");
        }

        /// <summary>
        /// Rebuilds through the shorter constructor. keyLength times 8 restores the original bit
        /// count, because every table entry uses a multiple of 8. W(bool) then creates the copy's
        /// own cipher and MAC.
        /// </summary>
        public All n(bool preferProvider) {
            var copy = new All(name, id, keyExchange, macAlgorithm, cipherName, keyLength * 8, prfAlgorithm, verifyDataLength);
            copy.W(preferProvider);
            return (copy);
        }

        public KeyedHashAlgorithm eP() {
            return (CreateMac(macAlgorithm));
        }

        /// <summary>
        /// Supports codes 1–4 only. Any other code leaves the name empty, and the method returns
        /// null without trying to create anything. If AXA.uO throws, AXA.so is tried with the same
        /// name, and an exception from that call propagates.
        /// </summary>
        private static KeyedHashAlgorithm CreateMac(int hash) {
            var algorithmName = "";
            switch (hash) {
                case 1:
                    algorithmName = "HMACMD5";
                    break;

                case 2:
                    algorithmName = "HMACSHA1";
                    break;

                case 3:
                    algorithmName = "HMACSHA256";
                    break;

                case 4:
                    algorithmName = "HMACSHA384";
                    break;
            }

            if (AlX.JN(algorithmName) == true)
                return null;

            try {
                return (AXA.uO(algorithmName, true));
            } catch (Exception) {
                return (AXA.so(algorithmName));
            }
        }

        /// <summary>
        /// Tries AXA.ud only when preferProvider is set and ignores any exception from it. AXA.pZ
        /// is the fallback, and its result may be null, which W(bool) turns into a
        /// CryptographicException.
        /// </summary>
        private static SymmetricAlgorithm CreateCipher(string algorithmName, bool preferProvider) {
            SymmetricAlgorithm algorithm = null;
            if (preferProvider == true) {
                try {
                    algorithm = AXA.ud(algorithmName, 2);
                } catch (Exception) {
                }
            }

            if (algorithm == null)
                algorithm = AXA.pZ(algorithmName);

            return (algorithm);
        }

        /// <summary>
        /// Exact, case-sensitive match against supportedSuites. It returns the shared instance, or
        /// null for anonymous and unknown names.
        /// </summary>
        private static All FindByName(string suiteName) {
            var index = 0;
            while (index < supportedSuites.G()) {
                var suite = ((All) supportedSuites.H(index));
                if (suiteName.Equals(suite.name) == true)
                    return suite;

                index++;
            }

            return null;
        }

        /// <summary>
        /// Single keyed hash: a fresh HMAC is created and keyed for every call, so calls never
        /// share state. Codes outside 1–4 make CreateMac return null, and the keying call then
        /// receives null.
        /// </summary>
        public static byte[] W(int hash, byte[] key, byte[] data) {
            var hmac = CreateMac(hash);
            AXA.ua(hmac, key);
            var result = hmac.ComputeHash(data);
            return (result);
        }

        /// <summary>
        /// Expands key into length bytes by chained blocks: each block is the HMAC over the
        /// previous block, then info, then a one-byte counter starting at 1. For code 3 with length
        /// 42, the first 32-byte digest is not enough, the second brings the total to 64, and the
        /// first 42 bytes are returned. A length of 0 or less returns one full digest. Any failure
        /// is wrapped in Ale.
        /// </summary>
        public static byte[] W(int hash, byte[] key, byte[] info, int length) {
            KeyedHashAlgorithm hmac;
            int rounds;
            try {
                hmac = CreateMac(hash);
                // The loop bound is at least one digest's worth. The early break on reaching
                // length is what actually ends the loop.
                rounds = length;
                if ((AXA.pw(hmac) / 8) > rounds)
                    rounds = (AXA.pw(hmac) / 8);

                if (length <= 0)
                    length = rounds;

                var output = new AfU();
                byte[] previous = new byte[0];
                int counter = 1;
                while (counter <= rounds) {
                    // A fresh HMAC is created and keyed each round, so no internal state carries
                    // over between blocks.
                    hmac = CreateMac(hash);
                    AXA.ua(hmac, key);
                    AfU block = new AfU(previous);
                    block.d(info);
                    // Only the low 8 bits of the counter go into the block, so a count above 255
                    // would repeat earlier counter bytes.
                    block.v((byte) (counter & 255));
                    byte[] digest = hmac.ComputeHash(block.U());
                    output.d(digest);
                    if (output.x() >= length)
                        break;

                    previous = digest;
                    counter++;
                }

                var result = output.I(0, length);
                return result;
            } catch (Exception ex) {
                throw new Ale(ex);
            }
        }

        /// <summary>
        /// Serialises the expansion input in this order: length through qq, the combined length of
        /// prefix and label through qp, prefix then label, the context length through qp, then
        /// context. None of the arrays may be null, because each one's Length is read.
        /// </summary>
        public static byte[] j(byte[] label, int length, byte[] context, byte[] prefix) {
            var writer = new Akf();
            writer.qq(length);
            writer.qp((prefix.Length + label.Length));
            writer.qc(prefix);
            writer.qc(label);
            writer.qp(context.Length);
            writer.qc(context);
            var result = writer.d();
            return result;
        }

        /// <summary>
        /// Chains j into the expansion W, using the same length for the encoded field and for the
        /// output size, so the two always agree.
        /// </summary>
        public static byte[] X(int hash, byte[] secret, byte[] label, byte[] context, int length, byte[] prefix) {
            var info = j(label, length, context, prefix);
            var result = W(hash, secret, info, length);
            return result;
        }

        /// <summary>
        /// Uses the hash's full output size as the length, which is AXA.pw of a fresh MAC divided
        /// by 8. For code 3 that is 32 bytes.
        /// </summary>
        public static byte[] P(int hash, byte[] secret, byte[] label, byte[] context, byte[] prefix) {
            var result = X(hash, secret, label, context, (AXA.pw(CreateMac(hash)) / 8), prefix);
            return result;
        }

        /// <summary>
        /// The two id ranges match the ECDH, ECDHE and ECDH_anon suites named in e(), 0xc001–0xc019
        /// and 0xc023–0xc032. Ids in the gap, such as 49178, return false.
        /// </summary>
        public static bool K(int suiteId) {
            return ((suiteId >= 49153) && (suiteId <= 49177)) || ((suiteId >= 49187) && (suiteId <= 49202));
        }

        /// <summary>
        /// Returns on the first match. An empty array returns false.
        /// </summary>
        public static bool l(int[] suiteIds) {
            for (var index = 0; index < suiteIds.Length; index++) {
                if (K(suiteIds[index]) == true)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Runs once before any static member is used, so suitesById and supportedSuites are always
        /// populated before P(names, …), Y, e(string) or W(int, bool) read them. The table fields
        /// from e() and H() are filled first.
        /// </summary>
        static All() {
            suitesById = new Hashtable();
            supportedSuites = new Aql();
            suiteNames = e();
            defaultSuiteNames = H();

            dti = new byte[] {
                0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
                0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
                0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
                0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
                0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36
            };

            dtj = new byte[] {
                0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
                0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
                0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
                0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36
            };

            dtk = new byte[] {
                0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C,
                0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C,
                0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C,
                0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C,
                0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C
            };

            dtl = new byte[] {
                0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C,
                0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C,
                0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C,
                0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C
            };

            // The argument order is name, id, key exchange, MAC code, cipher name, key bits, prf,
            // verify length and, optionally, minimum version. These three suites use key exchange
            // 0 and verify length 0, and their ids are the ones U() gives a fixed 12.
            dtm = new All("TLS_AES_128_GCM_SHA256", 4865, 0, 3, "AES-GCM", 128, 1, 0, 772);
            dtn = new All("TLS_AES_256_GCM_SHA384", 4866, 0, 4, "AES-GCM", 256, 2, 0, 772);
            dto = new All("TLS_CHACHA20_POLY1305_SHA256", 4867, 0, 3, "CHACHA20-POLY1305", 256, 1, 0, 772);
            dtp = new All("TLS_DHE_RSA_WITH_AES_256_CBC_SHA256", 107, 7, 3, "AES", 256, 1, 12, 771);
            dtq = new All("TLS_DHE_DSS_WITH_AES_256_CBC_SHA256", 106, 5, 3, "AES", 256, 1, 12, 771);
            // With no version argument, this suite and the others like it get 768, so they survive
            // even the lowest maxVersion filter in P(names, …) and Y.
            dtr = new All("TLS_DHE_RSA_WITH_AES_256_CBC_SHA", 57, 7, 2, "AES", 256, 1, 12);
            i = new All("TLS_DHE_DSS_WITH_AES_256_CBC_SHA", 56, 5, 2, "AES", 256, 1, 12);
            r = new All("TLS_DHE_RSA_WITH_AES_128_CBC_SHA256", 103, 7, 3, "AES", 128, 1, 12, 771);
            dts = new All("TLS_DHE_DSS_WITH_AES_128_CBC_SHA256", 64, 5, 3, "AES", 128, 1, 12, 771);
            dtt = new All("TLS_DHE_RSA_WITH_AES_128_CBC_SHA", 51, 7, 2, "AES", 128, 1, 12);
            dtu = new All("TLS_DHE_DSS_WITH_AES_128_CBC_SHA", 50, 5, 2, "AES", 128, 1, 12);
            dtv = new All("TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA", 22, 7, 2, "3DES", 192, 1, 12);
            dtw = new All("TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA", 19, 5, 2, "3DES", 192, 1, 12);
            s = new All("TLS_DHE_RSA_WITH_DES_CBC_SHA", 21, 7, 2, "DES", 64, 1, 12);
            dtx = new All("TLS_DHE_DSS_WITH_DES_CBC_SHA", 18, 5, 2, "DES", 64, 1, 12);
            // Key exchange 6 and 8 make these export suites. Their 40-bit DES key is stored as 5
            // bytes, while m() reports 8.
            dty = new All("TLS_DHE_DSS_EXPORT_WITH_DES40_CBC_SHA", 17, 6, 2, "DES", 40, 1, 12);
            dtz = new All("TLS_DHE_RSA_EXPORT_WITH_DES40_CBC_SHA", 20, 8, 2, "DES", 40, 1, 12);
            dua = new All("TLS_RSA_WITH_AES_256_CBC_SHA256", 61, 1, 3, "AES", 256, 1, 12, 771);
            // Anonymous suites (codes 9, 10 and 15) get ids in suitesById but are left out of
            // supportedSuites by the loop below.
            dub = new All("TLS_DH_ANON_WITH_AES_256_CBC_SHA256", 109, 9, 3, "AES", 256, 1, 12, 771);
            duc = new All("TLS_RSA_WITH_AES_256_CBC_SHA", 53, 1, 2, "AES", 256, 1, 12);
            p = new All("TLS_DH_ANON_WITH_AES_256_CBC_SHA", 58, 9, 2, "AES", 256, 1, 12);
            dud = new All("TLS_RSA_WITH_AES_128_CBC_SHA256", 60, 1, 3, "AES", 128, 1, 12, 771);
            due = new All("TLS_DH_ANON_WITH_AES_128_CBC_SHA256", 108, 9, 3, "AES", 128, 1, 12, 771);
            B = new All("TLS_RSA_WITH_AES_128_CBC_SHA", 47, 1, 2, "AES", 128, 1, 12);
            duf = new All("TLS_DH_ANON_WITH_AES_128_CBC_SHA", 52, 9, 2, "AES", 128, 1, 12);
            dug = new All("TLS_RSA_WITH_3DES_EDE_CBC_SHA", 10, 1, 2, "3DES", 192, 1, 12);
            Gc = new All("TLS_DH_ANON_WITH_3DES_EDE_CBC_SHA", 27, 9, 2, "3DES", 192, 1, 12);
            GG = new All("TLS_RSA_WITH_DES_CBC_SHA", 9, 1, 2, "DES", 64, 1, 12);
            GL = new All("TLS_DH_ANON_WITH_DES_CBC_SHA", 26, 9, 2, "DES", 64, 1, 12);
            GA = new All("TLS_RSA_EXPORT_WITH_DES40_CBC_SHA", 8, 2, 2, "DES", 40, 1, 12);
            GF = new All("TLS_DH_anon_EXPORT_WITH_DES40_CBC_SHA", 25, 10, 2, "DES", 40, 1, 12);
            GK = new All("TLS_RSA_WITH_RC4_128_MD5", 4, 1, 1, "RC4", 128, 1, 12);
            Gi = new All("TLS_RSA_WITH_RC4_128_SHA", 5, 1, 2, "RC4", 128, 1, 12);
            Gr = new All("TLS_DH_anon_WITH_RC4_128_MD5", 24, 9, 1, "RC4", 128, 1, 12);
            Gn = new All("TLS_RSA_WITH_AES_128_GCM_SHA256", 156, 1, 3, "AES-GCM", 128, 1, 12, 771);
            Gm = new All("TLS_RSA_WITH_AES_256_GCM_SHA384", 157, 1, 4, "AES-GCM", 256, 2, 12, 771);
            Gv = new All("TLS_DHE_RSA_WITH_AES_128_GCM_SHA256", 158, 7, 3, "AES-GCM", 128, 1, 12, 771);
            GU = new All("TLS_DHE_RSA_WITH_AES_256_GCM_SHA384", 159, 7, 4, "AES-GCM", 256, 2, 12, 771);
            GX = new All("TLS_DH_RSA_WITH_AES_128_GCM_SHA256", 160, 4, 3, "AES-GCM", 128, 1, 12, 771);
            Gs = new All("TLS_DH_RSA_WITH_AES_256_GCM_SHA384", 161, 4, 4, "AES-GCM", 256, 2, 12, 771);
            GH = new All("TLS_DHE_DSS_WITH_AES_128_GCM_SHA256", 162, 5, 3, "AES-GCM", 128, 1, 12, 771);
            GJ = new All("TLS_DHE_DSS_WITH_AES_256_GCM_SHA384", 163, 5, 4, "AES-GCM", 256, 2, 12, 771);
            GW = new All("TLS_DH_DSS_WITH_AES_128_GCM_SHA256", 164, 3, 3, "AES-GCM", 128, 1, 12, 771);
            GY = new All("TLS_DH_DSS_WITH_AES_256_GCM_SHA384", 165, 3, 4, "AES-GCM", 256, 2, 12, 771);
            Gt = new All("TLS_DH_anon_WITH_AES_128_GCM_SHA256", 166, 9, 3, "AES-GCM", 128, 1, 12, 771);
            GD = new All("TLS_DH_anon_WITH_AES_256_GCM_SHA384", 167, 9, 4, "AES-GCM", 256, 2, 12, 771);
            // The ECDH and ECDHE CBC-SHA suites take 769, and their SHA256 and SHA384 variants
            // below take 771.
            Gp = new All("TLS_ECDH_ECDSA_WITH_3DES_EDE_CBC_SHA", 49155, 13, 2, "3DES", 192, 1, 12, 769);
            Gq = new All("TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA", 49156, 13, 2, "AES", 128, 1, 12, 769);
            GO = new All("TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA", 49157, 13, 2, "AES", 256, 1, 12, 769);
            GB = new All("TLS_ECDHE_ECDSA_WITH_3DES_EDE_CBC_SHA", 49160, 11, 2, "3DES", 192, 1, 12, 769);
            Ge = new All("TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA", 49161, 11, 2, "AES", 128, 1, 12, 769);
            Gz = new All("TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA", 49162, 11, 2, "AES", 256, 1, 12, 769);
            Lc = new All("TLS_ECDH_RSA_WITH_3DES_EDE_CBC_SHA", 49165, 14, 2, "3DES", 192, 1, 12, 769);
            LG = new All("TLS_ECDH_RSA_WITH_AES_128_CBC_SHA", 49166, 14, 2, "AES", 128, 1, 12, 769);
            LL = new All("TLS_ECDH_RSA_WITH_AES_256_CBC_SHA", 49167, 14, 2, "AES", 256, 1, 12, 769);
            LA = new All("TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA", 49170, 12, 2, "3DES", 192, 1, 12, 769);
            LF = new All("TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA", 49171, 12, 2, "AES", 128, 1, 12, 769);
            LK = new All("TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA", 49172, 12, 2, "AES", 256, 1, 12, 769);
            Li = new All("TLS_ECDH_ANON_WITH_3DES_EDE_CBC_SHA", 49175, 15, 2, "3DES", 192, 1, 12, 769);
            Lr = new All("TLS_ECDH_ANON_WITH_AES_128_CBC_SHA", 49176, 15, 2, "AES", 128, 1, 12, 769);
            Ln = new All("TLS_ECDH_ANON_WITH_AES_256_CBC_SHA", 49177, 15, 2, "AES", 256, 1, 12, 769);
            Lm = new All("TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256", 49187, 11, 3, "AES", 128, 1, 12, 771);
            Lv = new All("TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384", 49188, 11, 4, "AES", 256, 2, 12, 771);
            LU = new All("TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA256", 49189, 13, 3, "AES", 128, 1, 12, 771);
            LX = new All("TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA384", 49190, 13, 4, "AES", 256, 2, 12, 771);
            Ls = new All("TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256", 49191, 12, 3, "AES", 128, 1, 12, 771);
            LH = new All("TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA384", 49192, 12, 4, "AES", 256, 2, 12, 771);
            LJ = new All("TLS_ECDH_RSA_WITH_AES_128_CBC_SHA256", 49193, 14, 3, "AES", 128, 1, 12, 771);
            LW = new All("TLS_ECDH_RSA_WITH_AES_256_CBC_SHA384", 49194, 14, 4, "AES", 256, 2, 12, 771);
            LY = new All("TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256", 49195, 11, 3, "AES-GCM", 128, 1, 12, 771);
            Lt = new All("TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384", 49196, 11, 4, "AES-GCM", 256, 2, 12, 771);
            LD = new All("TLS_ECDH_ECDSA_WITH_AES_128_GCM_SHA256", 49197, 13, 3, "AES-GCM", 128, 1, 12, 771);
            Lp = new All("TLS_ECDH_ECDSA_WITH_AES_256_GCM_SHA384", 49198, 13, 4, "AES-GCM", 256, 2, 12, 771);
            Lq = new All("TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256", 49199, 12, 3, "AES-GCM", 128, 1, 12, 771);
            LO = new All("TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384", 49200, 12, 4, "AES-GCM", 256, 2, 12, 771);
            LB = new All("TLS_ECDH_RSA_WITH_AES_128_GCM_SHA256", 49201, 14, 3, "AES-GCM", 128, 1, 12, 771);
            Le = new All(
                "TLS_ECDH_RSA_WITH_AES_256_GCM_SHA384",
                49202,
                14, 4, "AES-GCM", 256, 2, 12, 771);
            // The declared length 77 must equal the number of initialisers, so adding a suite
            // means updating both. This order is the preference order for supportedSuites and
            // therefore for P(names, …) with "*".
            All[] suites = new All[77] {
                dtn, dto, dtm,
        Lt,
        LY,
        Lq,
        LO,
        Lp,
        Gm,
        Gn,
        LD,
        GJ,
        GU,
        Le,
        LB,
        Gv,
        GH,
        GX,
        Gs,
        GW,
        GY,
        Lv,
        Lm,
        LX,
        dtq,
        dua,
        LH,
        LW,
        dtp,
        r,
        Ls,
        dud,
        LU,
        LJ,
        dts,
        duc,
        Gz,
        LK,
        GO,
        dtr,
        LL,
        i,
        B,
        LF,
        Ge,
        Gq,
        LG,
        dtt,
        dtu,
        GB,
        LA,
        Gp,
        Lc,
        dtv,
        dtw,
        dug,
        GG,
        s,
        dtx,
        GK,
        Gi,
        dty,
        dtz,
        GA,
        GD,
        Gt,
        dub,
        Ln,
        p,
        due,
        Lr,
        duf,
        Li,
        Gc,
        GL,
        GF,
        Gr
            };
            // Both collections were just created, so the clears only make sure the loop starts
            // from empty.
            supportedSuites.Clear();
            suitesById.Clear();
            var index = 0;
            while (index < suites.Length) {
                // Every suite is indexed by id. A repeated id would overwrite the earlier entry or
                // fail, depending on Alr.H.
                Alr.H(suitesById, suites[index].RG(), suites[index]);
                // The mask keeps only ids that fit in 16 bits, which all 77 here do, and the
                // anonymous test removes codes 9, 10 and 15. So supportedSuites is the table minus
                // its anonymous entries, in array order.
                if (((suites[index].RG() & 16711680) == 0) && (suites[index].RW() == false))
                    supportedSuites.Add(suites[index]);

                index++;
            }
        }
    }
}
