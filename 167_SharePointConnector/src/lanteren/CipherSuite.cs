/*
 * Keeps a static catalogue of TLS cipher suites, each tying a wire code to key-exchange, MAC, PRF
 * and cipher parameters, and turns a catalogue entry into a working per-connection object. The
 * static instances register themselves while they are constructed, in declaration order, into
 * suitesByCode and registeredSuites. GetSupportedCodes builds an offer list from that order,
 * Select picks the first acceptable code from a peer's list, and Create clones a registered entry
 * and calls Initialize to build its cipher and HMAC. A clone must be initialized before keys are
 * set, and SetKey must come before the first GetEncryptor or GetDecryptor because those transforms
 * are cached. Static helpers compute one-shot HMACs, expand secrets in HKDF style, and map codes
 * to display names.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace lanteren
{
	/// <summary>
	/// Instances held in the static fields act only as templates: no code in this class calls
	/// Initialize on them, so their cipher and mac stay null. Per-connection work goes through
	/// Create or Clone, which return a separate, initialized object, so one connection's key state
	/// is never written into a shared entry.
	/// </summary>
	internal sealed class CipherSuite
	{
		/// <summary>
		/// Each registering constructor passes this table, its code and itself to LBL.d, and Create
		/// and Select read entries back through LBL.B. It is declared above the suite fields
		/// because C# runs static initializers in textual order; moved below them, it would still
		/// be null while they are constructed.
		/// </summary>
		private static Hashtable suitesByCode = new Hashtable();
		/// <summary>
		/// Holds registered suites in declaration order. That order is the default offer order in
		/// GetSupportedCodes and the search order in FindCode and FindByName. Like suitesByCode, it
		/// must be declared before the suite fields so it exists when they register.
		/// </summary>
		private static Lsn registeredSuites = new Lsn();
		/// <summary>
		/// Used only for display by GetName. It covers many codes that have no CipherSuite object,
		/// including three-byte values such as 0x010080. It is built by CreateNameTable and does
		/// not depend on the suite fields, so its place in the initialization order does not
		/// matter.
		/// </summary>
		private static Hashtable suiteNames = CreateNameTable();

		/// <summary>
		/// Holds 48 identical bytes. GetPad1 returns this array when macAlgorithm is 1. It returns
		/// the shared array itself, not a copy, so writing into the result would change it for
		/// every suite.
		/// </summary>
		public static byte[] Md5Pad1 = new byte[]
		{
			54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54
		};

		/// <summary>
		/// Holds 40 bytes. GetPad1 returns this array for every macAlgorithm other than 1,
		/// including 3 and 4.
		/// </summary>
		public static byte[] ShaPad1 = new byte[]
		{
			54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54
		};

		/// <summary>
		/// Holds 48 bytes with a different fill value from Md5Pad1. GetPad2 returns it when
		/// macAlgorithm is 1, and returns the shared instance rather than a copy.
		/// </summary>
		public static byte[] Md5Pad2 = new byte[]
		{
			92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92
		};

		/// <summary>
		/// Holds 40 bytes. GetPad2 returns it for every macAlgorithm other than 1.
		/// </summary>
		public static byte[] ShaPad2 = new byte[]
		{
			92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92
		};

		// Standard cipher suites (highest to lowest priority):
		internal static CipherSuite TLS_AES_128_GCM_SHA256 = new CipherSuite("TLS_AES_128_GCM_SHA256", 0x1301, 0, 3, "AES-GCM", 128, 1, 0, 772, true);
		/// <summary>
		/// This entry and its two neighbours, codes 0x1301 to 0x1303 (4865 to 4867 in decimal), are
		/// the codes GetIvLength answers with 12. Their keyExchange 0 falls outside every set the
		/// Is and Uses predicates test, so Select can pick them only through its allowTls13 branch.
		/// </summary>
		internal static CipherSuite TLS_AES_256_GCM_SHA384 = new CipherSuite("TLS_AES_256_GCM_SHA384", 0x1302, 0, 4, "AES-GCM", 256, 2, 0, 772, true);
		internal static CipherSuite TLS_CHACHA20_POLY1305_SHA256 = new CipherSuite("TLS_CHACHA20_POLY1305_SHA256", 0x1303, 0, 3, "CHACHA20-POLY1305", 256, 1, 0, 772, true);
		/// <summary>
		/// The positional arguments are name, code, keyExchange, macAlgorithm, cipherAlgorithm, key
		/// size in bits, prfAlgorithm, verifyDataLength, minVersion and register. Here keyExchange
		/// 7 is named "DH Ephemeral" by GetKeyExchangeName, macAlgorithm 3 is "SHA256" per
		/// GetMacName, and 256 bits become keyLength 32.
		/// </summary>
		internal static CipherSuite TLS_DHE_RSA_WITH_AES_256_CBC_SHA256 = new CipherSuite("TLS_DHE_RSA_WITH_AES_256_CBC_SHA256", 0x006b, 7, 3, "AES", 256, 1, 12, 771, true);
		internal static CipherSuite TLS_DHE_DSS_WITH_AES_256_CBC_SHA256 = new CipherSuite("TLS_DHE_DSS_WITH_AES_256_CBC_SHA256", 0x006a, 5, 3, "AES", 256, 1, 12, 771, true);
		/// <summary>
		/// Eight-argument entries get register true and minVersion 768 from the shorter
		/// constructors. GetSupportedCodes therefore keeps them for any maxVersion of at least 768,
		/// but screens them out when mode is 12288.
		/// </summary>
		internal static CipherSuite TLS_DHE_RSA_WITH_AES_256_CBC_SHA = new CipherSuite("TLS_DHE_RSA_WITH_AES_256_CBC_SHA", 0x0039, 7, 2, "AES", 256, 1, 12);
		internal static CipherSuite TLS_DHE_DSS_WITH_AES_256_CBC_SHA = new CipherSuite("TLS_DHE_DSS_WITH_AES_256_CBC_SHA", 0x0038, 5, 2, "AES", 256, 1, 12);
		internal static CipherSuite TLS_DHE_RSA_WITH_AES_128_CBC_SHA256 = new CipherSuite("TLS_DHE_RSA_WITH_AES_128_CBC_SHA256", 0x0067, 7, 3, "AES", 128, 1, 12, 771, true);
		internal static CipherSuite TLS_DHE_DSS_WITH_AES_128_CBC_SHA256 = new CipherSuite("TLS_DHE_DSS_WITH_AES_128_CBC_SHA256", 0x0040, 5, 3, "AES", 128, 1, 12, 771, true);
		internal static CipherSuite TLS_DHE_RSA_WITH_AES_128_CBC_SHA = new CipherSuite("TLS_DHE_RSA_WITH_AES_128_CBC_SHA", 0x0033, 7, 2, "AES", 128, 1, 12);
		internal static CipherSuite TLS_DHE_DSS_WITH_AES_128_CBC_SHA = new CipherSuite("TLS_DHE_DSS_WITH_AES_128_CBC_SHA", 0x0032, 5, 2, "AES", 128, 1, 12);
		internal static CipherSuite TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA = new CipherSuite("TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA", 0x0016, 7, 2, "3DES", 192, 1, 12);
		internal static CipherSuite TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA = new CipherSuite("TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA", 0x0013, 5, 2, "3DES", 192, 1, 12);
		internal static CipherSuite TLS_DHE_RSA_WITH_DES_CBC_SHA = new CipherSuite("TLS_DHE_RSA_WITH_DES_CBC_SHA", 0x0015, 7, 2, "DES", 64, 1, 12);
		internal static CipherSuite TLS_DHE_DSS_WITH_DES_CBC_SHA = new CipherSuite("TLS_DHE_DSS_WITH_DES_CBC_SHA", 0x0012, 5, 2, "DES", 64, 1, 12);
		/// <summary>
		/// keyExchange 6 here, and 8, 2 and 10 in nearby entries, are the values IsExport tests. A
		/// 40-bit key gives keyLength 5, while GetExpandedKeyLength reports 8 for these "DES"
		/// entries.
		/// </summary>
		internal static CipherSuite TLS_DHE_DSS_EXPORT_WITH_DES40_CBC_SHA = new CipherSuite("TLS_DHE_DSS_EXPORT_WITH_DES40_CBC_SHA", 0x0011, 6, 2, "DES", 40, 1, 12);
		internal static CipherSuite TLS_DHE_RSA_EXPORT_WITH_DES40_CBC_SHA = new CipherSuite("TLS_DHE_RSA_EXPORT_WITH_DES40_CBC_SHA", 0x0014, 8, 2, "DES", 40, 1, 12);
		internal static CipherSuite TLS_RSA_WITH_AES_256_CBC_SHA256 = new CipherSuite("TLS_RSA_WITH_AES_256_CBC_SHA256", 0x003d, 1, 3, "AES", 256, 1, 12, 771, true);
		internal static CipherSuite TLS_DH_ANON_WITH_AES_256_CBC_SHA256 = new CipherSuite("TLS_DH_ANON_WITH_AES_256_CBC_SHA256", 0x006d, 9, 3, "AES", 256, 1, 12, 771, true);
		internal static CipherSuite TLS_RSA_WITH_AES_256_CBC_SHA = new CipherSuite("TLS_RSA_WITH_AES_256_CBC_SHA", 0x0035, 1, 2, "AES", 256, 1, 12);
		internal static CipherSuite TLS_DH_ANON_WITH_AES_256_CBC_SHA = new CipherSuite("TLS_DH_ANON_WITH_AES_256_CBC_SHA", 0x003a, 9, 2, "AES", 256, 1, 12);
		internal static CipherSuite TLS_RSA_WITH_AES_128_CBC_SHA256 = new CipherSuite("TLS_RSA_WITH_AES_128_CBC_SHA256", 0x003c, 1, 3, "AES", 128, 1, 12, 771, true);
		internal static CipherSuite TLS_DH_ANON_WITH_AES_128_CBC_SHA256 = new CipherSuite("TLS_DH_ANON_WITH_AES_128_CBC_SHA256", 0x006c, 9, 3, "AES", 128, 1, 12, 771, true);
		internal static CipherSuite TLS_RSA_WITH_AES_128_CBC_SHA = new CipherSuite("TLS_RSA_WITH_AES_128_CBC_SHA", 0x002f, 1, 2, "AES", 128, 1, 12);
		internal static CipherSuite TLS_DH_ANON_WITH_AES_128_CBC_SHA = new CipherSuite("TLS_DH_ANON_WITH_AES_128_CBC_SHA", 0x0034, 9, 2, "AES", 128, 1, 12);
		internal static CipherSuite TLS_RSA_WITH_3DES_EDE_CBC_SHA = new CipherSuite("TLS_RSA_WITH_3DES_EDE_CBC_SHA", 0x000a, 1, 2, "3DES", 192, 1, 12);
		internal static CipherSuite TLS_DH_ANON_WITH_3DES_EDE_CBC_SHA = new CipherSuite("TLS_DH_ANON_WITH_3DES_EDE_CBC_SHA", 0x001b, 9, 2, "3DES", 192, 1, 12);
		internal static CipherSuite TLS_RSA_WITH_DES_CBC_SHA = new CipherSuite("TLS_RSA_WITH_DES_CBC_SHA", 0x0009, 1, 2, "DES", 64, 1, 12);
		internal static CipherSuite TLS_DH_ANON_WITH_DES_CBC_SHA = new CipherSuite("TLS_DH_ANON_WITH_DES_CBC_SHA", 0x001a, 9, 2, "DES", 64, 1, 12);
		internal static CipherSuite TLS_RSA_EXPORT_WITH_DES40_CBC_SHA = new CipherSuite("TLS_RSA_EXPORT_WITH_DES40_CBC_SHA", 0x0008, 2, 2, "DES", 40, 1, 12);
		internal static CipherSuite TLS_DH_anon_EXPORT_WITH_DES40_CBC_SHA = new CipherSuite("TLS_DH_anon_EXPORT_WITH_DES40_CBC_SHA", 0x0019, 10, 2, "DES", 40, 1, 12);
		/// <summary>
		/// macAlgorithm 1 makes GetPad1 and GetPad2 return the 48-byte pads and makes CreateHmac
		/// choose "HMACMD5". "RC4" is resolved by CreateCipher like any other name, and
		/// IsStreamCipher depends only on the runtime type of what comes back.
		/// </summary>
		internal static CipherSuite TLS_RSA_WITH_RC4_128_MD5 = new CipherSuite("TLS_RSA_WITH_RC4_128_MD5", 0x0004, 1, 1, "RC4", 128, 1, 12);
		internal static CipherSuite TLS_RSA_WITH_RC4_128_SHA = new CipherSuite("TLS_RSA_WITH_RC4_128_SHA", 0x0005, 1, 2, "RC4", 128, 1, 12);
		internal static CipherSuite TLS_DH_anon_WITH_RC4_128_MD5 = new CipherSuite("TLS_DH_anon_WITH_RC4_128_MD5", 0x0018, 9, 1, "RC4", 128, 1, 12);
		internal static CipherSuite TLS_RSA_WITH_AES_128_GCM_SHA256 = new CipherSuite("TLS_RSA_WITH_AES_128_GCM_SHA256", 0x009c, 1, 3, "AES-GCM", 128, 1, 12, 771, true);
		/// <summary>
		/// Entries with macAlgorithm 4 also carry prfAlgorithm 2, but GetPrfAlgorithm hands that
		/// value out only when the version check there passes; otherwise it returns 0.
		/// </summary>
		internal static CipherSuite TLS_RSA_WITH_AES_256_GCM_SHA384 = new CipherSuite("TLS_RSA_WITH_AES_256_GCM_SHA384", 0x009d, 1, 4, "AES-GCM", 256, 2, 12, 771, true);
		internal static CipherSuite TLS_DHE_RSA_WITH_AES_128_GCM_SHA256 = new CipherSuite("TLS_DHE_RSA_WITH_AES_128_GCM_SHA256", 0x009e, 7, 3, "AES-GCM", 128, 1, 12, 771, true);
		internal static CipherSuite TLS_DHE_RSA_WITH_AES_256_GCM_SHA384 = new CipherSuite("TLS_DHE_RSA_WITH_AES_256_GCM_SHA384", 0x009f, 7, 4, "AES-GCM", 256, 2, 12, 771, true);
		internal static CipherSuite TLS_DH_RSA_WITH_AES_128_GCM_SHA256 = new CipherSuite("TLS_DH_RSA_WITH_AES_128_GCM_SHA256", 0x00a0, 4, 3, "AES-GCM", 128, 1, 12, 771, true);
		internal static CipherSuite TLS_DH_RSA_WITH_AES_256_GCM_SHA384 = new CipherSuite("TLS_DH_RSA_WITH_AES_256_GCM_SHA384", 0x00a1, 4, 4, "AES-GCM", 256, 2, 12, 771, true);
		internal static CipherSuite TLS_DHE_DSS_WITH_AES_128_GCM_SHA256 = new CipherSuite("TLS_DHE_DSS_WITH_AES_128_GCM_SHA256", 0x00a2, 5, 3, "AES-GCM", 128, 1, 12, 771, true);
		internal static CipherSuite TLS_DHE_DSS_WITH_AES_256_GCM_SHA384 = new CipherSuite("TLS_DHE_DSS_WITH_AES_256_GCM_SHA384", 0x00a3, 5, 4, "AES-GCM", 256, 2, 12, 771, true);
		internal static CipherSuite TLS_DH_DSS_WITH_AES_128_GCM_SHA256 = new CipherSuite("TLS_DH_DSS_WITH_AES_128_GCM_SHA256", 0x00a4, 3, 3, "AES-GCM", 128, 1, 12, 771, true);
		internal static CipherSuite TLS_DH_DSS_WITH_AES_256_GCM_SHA384 = new CipherSuite("TLS_DH_DSS_WITH_AES_256_GCM_SHA384", 0x00a5, 3, 4, "AES-GCM", 256, 2, 12, 771, true);
		internal static CipherSuite TLS_DH_anon_WITH_AES_128_GCM_SHA256 = new CipherSuite("TLS_DH_anon_WITH_AES_128_GCM_SHA256", 0x00a6, 9, 3, "AES-GCM", 128, 1, 12, 771, true);
		internal static CipherSuite TLS_DH_anon_WITH_AES_256_GCM_SHA384 = new CipherSuite("TLS_DH_anon_WITH_AES_256_GCM_SHA384", 0x00a7, 9, 4, "AES-GCM", 256, 2, 12, 771, true);
		/// <summary>
		/// The elliptic-curve entries occupy codes 0xc003 to 0xc032, which lie inside the ranges
		/// IsEccSuite recognises. Their keyExchange values 11 to 15 drive IsEcdhe and IsEcdh, so
		/// Select accepts them only when curveSupported is true.
		/// </summary>
		internal static CipherSuite TLS_ECDH_ECDSA_WITH_3DES_EDE_CBC_SHA = new CipherSuite("TLS_ECDH_ECDSA_WITH_3DES_EDE_CBC_SHA", 0xc003, 13, 2, "3DES", 192, 1, 12, 769, true);
		internal static CipherSuite TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA", 0xc004, 13, 2, "AES", 128, 1, 12, 769, true);
		internal static CipherSuite TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA", 0xc005, 13, 2, "AES", 256, 1, 12, 769, true);
		internal static CipherSuite TLS_ECDHE_ECDSA_WITH_3DES_EDE_CBC_SHA = new CipherSuite("TLS_ECDHE_ECDSA_WITH_3DES_EDE_CBC_SHA", 0xc008, 11, 2, "3DES", 192, 1, 12, 769, true);
		internal static CipherSuite TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA", 0xc009, 11, 2, "AES", 128, 1, 12, 769, true);
		internal static CipherSuite TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA", 0xc00a, 11, 2, "AES", 256, 1, 12, 769, true);
		internal static CipherSuite TLS_ECDH_RSA_WITH_3DES_EDE_CBC_SHA = new CipherSuite("TLS_ECDH_RSA_WITH_3DES_EDE_CBC_SHA", 0xc00d, 14, 2, "3DES", 192, 1, 12, 769, true);
		internal static CipherSuite TLS_ECDH_RSA_WITH_AES_128_CBC_SHA = new CipherSuite("TLS_ECDH_RSA_WITH_AES_128_CBC_SHA", 0xc00e, 14, 2, "AES", 128, 1, 12, 769, true);
		internal static CipherSuite TLS_ECDH_RSA_WITH_AES_256_CBC_SHA = new CipherSuite("TLS_ECDH_RSA_WITH_AES_256_CBC_SHA", 0xc00f, 14, 2, "AES", 256, 1, 12, 769, true);
		internal static CipherSuite TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA = new CipherSuite("TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA", 0xc012, 12, 2, "3DES", 192, 1, 12, 769, true);
		internal static CipherSuite TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA", 0xc013, 12, 2, "AES", 128, 1, 12, 769, true);
		internal static CipherSuite TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA", 0xc014, 12, 2, "AES", 256, 1, 12, 769, true);
		internal static CipherSuite TLS_ECDH_ANON_WITH_3DES_EDE_CBC_SHA = new CipherSuite("TLS_ECDH_ANON_WITH_3DES_EDE_CBC_SHA", 0xc017, 15, 2, "3DES", 192, 1, 12, 769, true);
		internal static CipherSuite TLS_ECDH_ANON_WITH_AES_128_CBC_SHA = new CipherSuite("TLS_ECDH_ANON_WITH_AES_128_CBC_SHA", 0xc018, 15, 2, "AES", 128, 1, 12, 769, true);
		internal static CipherSuite TLS_ECDH_ANON_WITH_AES_256_CBC_SHA = new CipherSuite("TLS_ECDH_ANON_WITH_AES_256_CBC_SHA", 0xc019, 15, 2, "AES", 256, 1, 12, 769, true);
		internal static CipherSuite TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256 = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256", 0xc023, 11, 3, "AES", 128, 1, 12, 771, true);
		internal static CipherSuite TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384 = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384", 0xc024, 11, 4, "AES", 256, 2, 12, 771, true);
		internal static CipherSuite TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA256 = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA256", 0xc025, 13, 3, "AES", 128, 1, 12, 771, true);
		internal static CipherSuite TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA384 = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA384", 0xc026, 13, 4, "AES", 256, 2, 12, 771, true);
		internal static CipherSuite TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256 = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256", 0xc027, 12, 3, "AES", 128, 1, 12, 771, true);
		internal static CipherSuite TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA384 = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA384", 0xc028, 12, 4, "AES", 256, 2, 12, 771, true);
		internal static CipherSuite TLS_ECDH_RSA_WITH_AES_128_CBC_SHA256 = new CipherSuite("TLS_ECDH_RSA_WITH_AES_128_CBC_SHA256", 0xc029, 14, 3, "AES", 128, 1, 12, 771, true);
		internal static CipherSuite TLS_ECDH_RSA_WITH_AES_256_CBC_SHA384 = new CipherSuite("TLS_ECDH_RSA_WITH_AES_256_CBC_SHA384", 0xc02a, 14, 4, "AES", 256, 2, 12, 771, true);
		internal static CipherSuite TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256 = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256", 0xc02b, 11, 3, "AES-GCM", 128, 1, 12, 771, true);
		internal static CipherSuite TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384 = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384", 0xc02c, 11, 4, "AES-GCM", 256, 2, 12, 771, true);
		internal static CipherSuite TLS_ECDH_ECDSA_WITH_AES_128_GCM_SHA256 = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_128_GCM_SHA256", 0xc02d, 13, 3, "AES-GCM", 128, 1, 12, 771, true);
		internal static CipherSuite TLS_ECDH_ECDSA_WITH_AES_256_GCM_SHA384 = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_256_GCM_SHA384", 0xc02e, 13, 4, "AES-GCM", 256, 2, 12, 771, true);
		internal static CipherSuite TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256 = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256", 0xc02f, 12, 3, "AES-GCM", 128, 1, 12, 771, true);
		internal static CipherSuite TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384 = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384", 0xc030, 12, 4, "AES-GCM", 256, 2, 12, 771, true);
		internal static CipherSuite TLS_ECDH_RSA_WITH_AES_128_GCM_SHA256 = new CipherSuite("TLS_ECDH_RSA_WITH_AES_128_GCM_SHA256", 0xc031, 14, 3, "AES-GCM", 128, 1, 12, 771, true);
		internal static CipherSuite TLS_ECDH_RSA_WITH_AES_256_GCM_SHA384 = new CipherSuite("TLS_ECDH_RSA_WITH_AES_256_GCM_SHA384", 0xc032, 14, 4, "AES-GCM", 256, 2, 12, 771, true);

		/// <summary>
		/// FindByName compares this name exactly, FindCode compares it through LBh.@do, and
		/// MatchesFilter upper-cases it before searching the filter.
		/// </summary>
		private string name;

		/// <summary>
		/// This is the key under which the suite is passed to LBL.d. A value with any bit set in
		/// 0x00ff0000 keeps the suite out of registeredSuites.
		/// </summary>
		private int code;

		/// <summary>
		/// A small category number. GetKeyExchangeName groups 1 and 2 as RSA; 3, 4, 13 and 14 as
		/// DH; 5 to 8, 11 and 12 as ephemeral; and 9, 10 and 15 as anonymous. The value 0 belongs
		/// to no group.
		/// </summary>
		private int keyExchange;

		/// <summary>
		/// Values 1 to 5 are named by GetMacName, but CreateHmac maps only 1 to 4 to an HMAC.
		/// </summary>
		private int macAlgorithm;

		/// <summary>
		/// GetPrfAlgorithm returns this value only for versions it accepts, and 0 otherwise.
		/// </summary>
		private int prfAlgorithm;

		/// <summary>
		/// Stored and returned unchanged: 12 for most entries here, and 0 for codes 0x1301 to
		/// 0x1303.
		/// </summary>
		private int verifyDataLength;

		/// <summary>
		/// CreateCipher receives this name, and GetExpandedKeyLength compares it with "DES".
		/// </summary>
		private string cipherAlgorithm;

		/// <summary>
		/// Stored in bytes as keyBits / 8 using integer division. Clone multiplies it back by 8,
		/// which reproduces the original bit count for every value used here, since all of them are
		/// multiples of 8.
		/// </summary>
		private int keyLength;

		/// <summary>
		/// GetSupportedCodes compares this with maxVersion and with 772, and Select compares it
		/// with 772.
		/// </summary>
		private int minVersion;

		/// <summary>
		/// Set by Initialize through CreateMac. It stays null until then, and is also null when
		/// CreateHmac has no HMAC name for macAlgorithm.
		/// </summary>
		private KeyedHashAlgorithm mac;

		/// <summary>
		/// This is the very array passed to SetMacKey, kept as-is for GetMacKey.
		/// </summary>
		private byte[] macKey;

		/// <summary>
		/// Null until Initialize runs. Its runtime type alone decides IsAead and IsStreamCipher.
		/// </summary>
		private SymmetricAlgorithm cipher;

		/// <summary>
		/// Created on the first GetEncryptor call and reused for every later call on this instance.
		/// </summary>
		private ICryptoTransform encryptor;

		/// <summary>
		/// Created on the first GetDecryptor call and reused for every later call on this instance.
		/// </summary>
		private ICryptoTransform decryptor;

		/// <summary>
		/// Opaque bytes stored by SetExtraData. Nothing in this class reads them except
		/// GetExtraData, and Clone does not copy them.
		/// </summary>
		private byte[] extraData;

		/// <summary>
		/// Supplies register true. The static entries that omit the last two arguments use this
		/// constructor.
		/// </summary>
		public CipherSuite(string name, int code, int keyExchange, int macAlgorithm, string cipherAlgorithm, int keyBits, int prfAlgorithm, int verifyDataLength)
			: this(name, code, keyExchange, macAlgorithm, cipherAlgorithm, keyBits, prfAlgorithm, verifyDataLength, true)
		{
		}
		/// <summary>
		/// Supplies minVersion 768. Clone uses this constructor with register false.
		/// </summary>
		public CipherSuite(string name, int code, int keyExchange, int macAlgorithm, string cipherAlgorithm, int keyBits, int prfAlgorithm, int verifyDataLength, bool register)
			: this(name, code, keyExchange, macAlgorithm, cipherAlgorithm, keyBits, prfAlgorithm, verifyDataLength, 768, register)
		{
		}
		/// <summary>
		/// Registration happens inside construction. Any instance built with register true, even
		/// one created outside the static list, immediately becomes visible to Create, Select and
		/// GetSupportedCodes.
		/// </summary>
		public CipherSuite(string name, int code, int keyExchange, int macAlgorithm, string cipherAlgorithm, int keyBits, int prfAlgorithm, int verifyDataLength, int minVersion, bool register)
		{
			this.name = name;
			this.code = code;
			this.keyExchange = keyExchange;
			this.macAlgorithm = macAlgorithm;
			this.prfAlgorithm = prfAlgorithm;
			this.verifyDataLength = verifyDataLength;
			this.cipherAlgorithm = cipherAlgorithm;
			// Converts bits to bytes with integer division: 192 becomes 24, 128 becomes 16, and 40
			// becomes 5.
			this.keyLength = keyBits / 8;
			this.minVersion = minVersion;
			if (register)
			{
				// Every registering suite is handed to LBL.d, including those that the mask check
				// below keeps out of registeredSuites.
				LBL.d(suitesByCode, code, this);
				// The mask tests bits 16 to 23 of the code. For 0x1301, 0x1301 & 0x00ff0000 is 0,
				// so the suite is listed. A code such as 0x010080 would stay reachable by code
				// through Create and Select, but would be neither offered nor found by name.
				if ((code & 0x00ff0000) == 0)
				{
					registeredSuites.Add(this);
				}
			}
		}

		/// <summary>
		/// Looks the code up in suiteNames. When LBh.FC reports true for the result, it builds a
		/// fallback that prints the code in decimal: 0x1306 gives "Unknown (4870)". ToString
		/// formats a suite differently, using its own name field and LBh.j.
		/// </summary>
		internal static string GetName(int code)
		{
			string text = (string)LBL.B(suiteNames, code);
			if (LBh.FC(text))
			{
				text = "Unknown (" + code + ")";
			}
			return text;
		}

		/// <summary>
		/// Builds a new table on every call. Each stored string already carries its hex code in
		/// parentheses, so GetName returns it unchanged. Keys are int literals, so lookups must
		/// also use int values.
		/// </summary>
		internal static Hashtable CreateNameTable()
		{
			Hashtable hashtable = new Hashtable();
			LBL.d(hashtable, 0x0001, "TLS_RSA_WITH_NULL_MD5 (0x0001)");
			LBL.d(hashtable, 0x0002, "TLS_RSA_WITH_NULL_SHA (0x0002)");
			LBL.d(hashtable, 0x0003, "TLS_RSA_EXPORT_WITH_RC4_40_MD5 (0x0003)");
			LBL.d(hashtable, 0x0004, "TLS_RSA_WITH_RC4_128_MD5 (0x0004)");
			LBL.d(hashtable, 0x0005, "TLS_RSA_WITH_RC4_128_SHA (0x0005)");
			LBL.d(hashtable, 0x0006, "TLS_RSA_EXPORT_WITH_RC2_CBC_40_MD5 (0x0006)");
			LBL.d(hashtable, 0x0007, "TLS_RSA_WITH_IDEA_CBC_SHA (0x0007)");
			LBL.d(hashtable, 0x0008, "TLS_RSA_EXPORT_WITH_DES40_CBC_SHA (0x0008)");
			LBL.d(hashtable, 0x0009, "TLS_RSA_WITH_DES_CBC_SHA (0x0009)");
			LBL.d(hashtable, 0x000a, "TLS_RSA_WITH_3DES_EDE_CBC_SHA (0x000a)");
			LBL.d(hashtable, 0x000b, "TLS_DH_DSS_EXPORT_WITH_DES40_CBC_SHA (0x000b)");
			LBL.d(hashtable, 0x000c, "TLS_DH_DSS_WITH_DES_CBC_SHA (0x000c)");
			LBL.d(hashtable, 0x000d, "TLS_DH_DSS_WITH_3DES_EDE_CBC_SHA (0x000d)");
			LBL.d(hashtable, 0x000e, "TLS_DH_RSA_EXPORT_WITH_DES40_CBC_SHA (0x000e)");
			LBL.d(hashtable, 0x000f, "TLS_DH_RSA_WITH_DES_CBC_SHA (0x000f)");
			LBL.d(hashtable, 0x0010, "TLS_DH_RSA_WITH_3DES_EDE_CBC_SHA (0x0010)");
			LBL.d(hashtable, 0x0011, "TLS_DHE_DSS_EXPORT_WITH_DES40_CBC_SHA (0x0011)");
			LBL.d(hashtable, 0x0012, "TLS_DHE_DSS_WITH_DES_CBC_SHA (0x0012)");
			LBL.d(hashtable, 0x0013, "TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA (0x0013)");
			LBL.d(hashtable, 0x0014, "TLS_DHE_RSA_EXPORT_WITH_DES40_CBC_SHA (0x0014)");
			LBL.d(hashtable, 0x0015, "TLS_DHE_RSA_WITH_DES_CBC_SHA (0x0015)");
			LBL.d(hashtable, 0x0016, "TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA (0x0016)");
			LBL.d(hashtable, 0x0017, "TLS_DH_anon_EXPORT_WITH_RC4_40_MD5 (0x0017)");
			LBL.d(hashtable, 0x0018, "TLS_DH_anon_WITH_RC4_128_MD5 (0x0018)");
			LBL.d(hashtable, 0x0019, "TLS_DH_anon_EXPORT_WITH_DES40_CBC_SHA (0x0019)");
			LBL.d(hashtable, 0x001a, "TLS_DH_anon_WITH_DES_CBC_SHA (0x001a)");
			LBL.d(hashtable, 0x001b, "TLS_DH_anon_WITH_3DES_EDE_CBC_SHA (0x001b)");
			LBL.d(hashtable, 0x001c, "SSL_FORTEZZA_KEA_WITH_NULL_SHA (0x001c)");
			LBL.d(hashtable, 0x001d, "SSL_FORTEZZA_KEA_WITH_FORTEZZA_CBC_SHA (0x001d)");
			LBL.d(hashtable, 0x001e, "TLS_KRB5_WITH_DES_CBC_SHA (0x001e)");
			LBL.d(hashtable, 0x001f, "TLS_KRB5_WITH_3DES_EDE_CBC_SHA (0x001f)");
			LBL.d(hashtable, 0x0020, "TLS_KRB5_WITH_RC4_128_SHA (0x0020)");
			LBL.d(hashtable, 0x0021, "TLS_KRB5_WITH_IDEA_CBC_SHA (0x0021)");
			LBL.d(hashtable, 0x0022, "TLS_KRB5_WITH_DES_CBC_MD5 (0x0022)");
			LBL.d(hashtable, 0x0023, "TLS_KRB5_WITH_3DES_EDE_CBC_MD5 (0x0023)");
			LBL.d(hashtable, 0x0024, "TLS_KRB5_WITH_RC4_128_MD5 (0x0024)");
			LBL.d(hashtable, 0x0025, "TLS_KRB5_WITH_IDEA_CBC_MD5 (0x0025)");
			LBL.d(hashtable, 0x0026, "TLS_KRB5_EXPORT_WITH_DES_CBC_40_SHA (0x0026)");
			LBL.d(hashtable, 0x0027, "TLS_KRB5_EXPORT_WITH_RC2_CBC_40_SHA (0x0027)");
			LBL.d(hashtable, 0x0028, "TLS_KRB5_EXPORT_WITH_RC4_40_SHA (0x0028)");
			LBL.d(hashtable, 0x0029, "TLS_KRB5_EXPORT_WITH_DES_CBC_40_MD5 (0x0029)");
			LBL.d(hashtable, 0x002a, "TLS_KRB5_EXPORT_WITH_RC2_CBC_40_MD5 (0x002a)");
			LBL.d(hashtable, 0x002b, "TLS_KRB5_EXPORT_WITH_RC4_40_MD5 (0x002b)");
			LBL.d(hashtable, 0x002c, "TLS_PSK_WITH_NULL_SHA (0x002c)");
			LBL.d(hashtable, 0x002d, "TLS_DHE_PSK_WITH_NULL_SHA (0x002d)");
			LBL.d(hashtable, 0x002e, "TLS_RSA_PSK_WITH_NULL_SHA (0x002e)");
			LBL.d(hashtable, 0x002f, "TLS_RSA_WITH_AES_128_CBC_SHA (0x002f)");
			LBL.d(hashtable, 0x0030, "TLS_DH_DSS_WITH_AES_128_CBC_SHA (0x0030)");
			LBL.d(hashtable, 0x0031, "TLS_DH_RSA_WITH_AES_128_CBC_SHA (0x0031)");
			LBL.d(hashtable, 0x0032, "TLS_DHE_DSS_WITH_AES_128_CBC_SHA (0x0032)");
			LBL.d(hashtable, 0x0033, "TLS_DHE_RSA_WITH_AES_128_CBC_SHA (0x0033)");
			LBL.d(hashtable, 0x0034, "TLS_DH_anon_WITH_AES_128_CBC_SHA (0x0034)");
			LBL.d(hashtable, 0x0035, "TLS_RSA_WITH_AES_256_CBC_SHA (0x0035)");
			LBL.d(hashtable, 0x0036, "TLS_DH_DSS_WITH_AES_256_CBC_SHA (0x0036)");
			LBL.d(hashtable, 0x0037, "TLS_DH_RSA_WITH_AES_256_CBC_SHA (0x0037)");
			LBL.d(hashtable, 0x0038, "TLS_DHE_DSS_WITH_AES_256_CBC_SHA (0x0038)");
			LBL.d(hashtable, 0x0039, "TLS_DHE_RSA_WITH_AES_256_CBC_SHA (0x0039)");
			LBL.d(hashtable, 0x003a, "TLS_DH_anon_WITH_AES_256_CBC_SHA (0x003a)");
			LBL.d(hashtable, 0x003b, "TLS_RSA_WITH_NULL_SHA256 (0x003b)");
			LBL.d(hashtable, 0x003c, "TLS_RSA_WITH_AES_128_CBC_SHA256 (0x003c)");
			LBL.d(hashtable, 0x003d, "TLS_RSA_WITH_AES_256_CBC_SHA256 (0x003d)");
			LBL.d(hashtable, 0x003e, "TLS_DH_DSS_WITH_AES_128_CBC_SHA256 (0x003e)");
			LBL.d(hashtable, 0x003f, "TLS_DH_RSA_WITH_AES_128_CBC_SHA256 (0x003f)");
			LBL.d(hashtable, 0x0040, "TLS_DHE_DSS_WITH_AES_128_CBC_SHA256 (0x0040)");
			LBL.d(hashtable, 0x0041, "TLS_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0041)");
			LBL.d(hashtable, 0x0042, "TLS_DH_DSS_WITH_CAMELLIA_128_CBC_SHA (0x0042)");
			LBL.d(hashtable, 0x0043, "TLS_DH_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0043)");
			LBL.d(hashtable, 0x0044, "TLS_DHE_DSS_WITH_CAMELLIA_128_CBC_SHA (0x0044)");
			LBL.d(hashtable, 0x0045, "TLS_DHE_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0045)");
			LBL.d(hashtable, 0x0046, "TLS_DH_anon_WITH_CAMELLIA_128_CBC_SHA (0x0046)");
			LBL.d(hashtable, 0x0060, "TLS_RSA_EXPORT1024_WITH_RC4_56_MD5 (0x0060)");
			LBL.d(hashtable, 0x0061, "TLS_RSA_EXPORT1024_WITH_RC2_CBC_56_MD5 (0x0061)");
			LBL.d(hashtable, 0x0062, "TLS_RSA_EXPORT1024_WITH_DES_CBC_SHA (0x0062)");
			LBL.d(hashtable, 0x0063, "TLS_DHE_DSS_EXPORT1024_WITH_DES_CBC_SHA (0x0063)");
			LBL.d(hashtable, 0x0064, "TLS_RSA_EXPORT1024_WITH_RC4_56_SHA (0x0064)");
			LBL.d(hashtable, 0x0065, "TLS_DHE_DSS_EXPORT1024_WITH_RC4_56_SHA (0x0065)");
			LBL.d(hashtable, 0x0066, "TLS_DHE_DSS_WITH_RC4_128_SHA (0x0066)");
			LBL.d(hashtable, 0x0067, "TLS_DHE_RSA_WITH_AES_128_CBC_SHA256 (0x0067)");
			LBL.d(hashtable, 0x0068, "TLS_DH_DSS_WITH_AES_256_CBC_SHA256 (0x0068)");
			LBL.d(hashtable, 0x0069, "TLS_DH_RSA_WITH_AES_256_CBC_SHA256 (0x0069)");
			LBL.d(hashtable, 0x006a, "TLS_DHE_DSS_WITH_AES_256_CBC_SHA256 (0x006a)");
			LBL.d(hashtable, 0x006b, "TLS_DHE_RSA_WITH_AES_256_CBC_SHA256 (0x006b)");
			LBL.d(hashtable, 0x006c, "TLS_DH_anon_WITH_AES_128_CBC_SHA256 (0x006c)");
			LBL.d(hashtable, 0x006d, "TLS_DH_anon_WITH_AES_256_CBC_SHA256 (0x006d)");
			LBL.d(hashtable, 0x0080, "TLS_GOSTR341094_WITH_28147_CNT_IMIT (0x0080)");
			LBL.d(hashtable, 0x0081, "TLS_GOSTR341001_WITH_28147_CNT_IMIT (0x0081)");
			LBL.d(hashtable, 0x0082, "TLS_GOSTR341094_WITH_NULL_GOSTR3411 (0x0082)");
			LBL.d(hashtable, 0x0083, "TLS_GOSTR341001_WITH_NULL_GOSTR3411 (0x0083)");
			LBL.d(hashtable, 0x0084, "TLS_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0084)");
			LBL.d(hashtable, 0x0085, "TLS_DH_DSS_WITH_CAMELLIA_256_CBC_SHA (0x0085)");
			LBL.d(hashtable, 0x0086, "TLS_DH_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0086)");
			LBL.d(hashtable, 0x0087, "TLS_DHE_DSS_WITH_CAMELLIA_256_CBC_SHA (0x0087)");
			LBL.d(hashtable, 0x0088, "TLS_DHE_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0088)");
			LBL.d(hashtable, 0x0089, "TLS_DH_anon_WITH_CAMELLIA_256_CBC_SHA (0x0089)");
			LBL.d(hashtable, 0x008a, "TLS_PSK_WITH_RC4_128_SHA (0x008a)");
			LBL.d(hashtable, 0x008b, "TLS_PSK_WITH_3DES_EDE_CBC_SHA (0x008b)");
			LBL.d(hashtable, 0x008c, "TLS_PSK_WITH_AES_128_CBC_SHA (0x008c)");
			LBL.d(hashtable, 0x008d, "TLS_PSK_WITH_AES_256_CBC_SHA (0x008d)");
			LBL.d(hashtable, 0x008e, "TLS_DHE_PSK_WITH_RC4_128_SHA (0x008e)");
			LBL.d(hashtable, 0x008f, "TLS_DHE_PSK_WITH_3DES_EDE_CBC_SHA (0x008f)");
			LBL.d(hashtable, 0x0090, "TLS_DHE_PSK_WITH_AES_128_CBC_SHA (0x0090)");
			LBL.d(hashtable, 0x0091, "TLS_DHE_PSK_WITH_AES_256_CBC_SHA (0x0091)");
			LBL.d(hashtable, 0x0092, "TLS_RSA_PSK_WITH_RC4_128_SHA (0x0092)");
			LBL.d(hashtable, 0x0093, "TLS_RSA_PSK_WITH_3DES_EDE_CBC_SHA (0x0093)");
			LBL.d(hashtable, 0x0094, "TLS_RSA_PSK_WITH_AES_128_CBC_SHA (0x0094)");
			LBL.d(hashtable, 0x0095, "TLS_RSA_PSK_WITH_AES_256_CBC_SHA (0x0095)");
			LBL.d(hashtable, 0x0096, "TLS_RSA_WITH_SEED_CBC_SHA (0x0096)");
			LBL.d(hashtable, 0x0097, "TLS_DH_DSS_WITH_SEED_CBC_SHA (0x0097)");
			LBL.d(hashtable, 0x0098, "TLS_DH_RSA_WITH_SEED_CBC_SHA (0x0098)");
			LBL.d(hashtable, 0x0099, "TLS_DHE_DSS_WITH_SEED_CBC_SHA (0x0099)");
			LBL.d(hashtable, 0x009a, "TLS_DHE_RSA_WITH_SEED_CBC_SHA (0x009a)");
			LBL.d(hashtable, 0x009b, "TLS_DH_anon_WITH_SEED_CBC_SHA (0x009b)");
			LBL.d(hashtable, 0x009c, "TLS_RSA_WITH_AES_128_GCM_SHA256 (0x009c)");
			LBL.d(hashtable, 0x009d, "TLS_RSA_WITH_AES_256_GCM_SHA384 (0x009d)");
			LBL.d(hashtable, 0x009e, "TLS_DHE_RSA_WITH_AES_128_GCM_SHA256 (0x009e)");
			LBL.d(hashtable, 0x009f, "TLS_DHE_RSA_WITH_AES_256_GCM_SHA384 (0x009f)");
			LBL.d(hashtable, 0x00a0, "TLS_DH_RSA_WITH_AES_128_GCM_SHA256 (0x00a0)");
			LBL.d(hashtable, 0x00a1, "TLS_DH_RSA_WITH_AES_256_GCM_SHA384 (0x00a1)");
			LBL.d(hashtable, 0x00a2, "TLS_DHE_DSS_WITH_AES_128_GCM_SHA256 (0x00a2)");
			LBL.d(hashtable, 0x00a3, "TLS_DHE_DSS_WITH_AES_256_GCM_SHA384 (0x00a3)");
			LBL.d(hashtable, 0x00a4, "TLS_DH_DSS_WITH_AES_128_GCM_SHA256 (0x00a4)");
			LBL.d(hashtable, 0x00a5, "TLS_DH_DSS_WITH_AES_256_GCM_SHA384 (0x00a5)");
			LBL.d(hashtable, 0x00a6, "TLS_DH_anon_WITH_AES_128_GCM_SHA256 (0x00a6)");
			LBL.d(hashtable, 0x00a7, "TLS_DH_anon_WITH_AES_256_GCM_SHA384 (0x00a7)");
			LBL.d(hashtable, 0x00a8, "TLS_PSK_WITH_AES_128_GCM_SHA256 (0x00a8)");
			LBL.d(hashtable, 0x00a9, "TLS_PSK_WITH_AES_256_GCM_SHA384 (0x00a9)");
			LBL.d(hashtable, 0x00aa, "TLS_DHE_PSK_WITH_AES_128_GCM_SHA256 (0x00aa)");
			LBL.d(hashtable, 0x00ab, "TLS_DHE_PSK_WITH_AES_256_GCM_SHA384 (0x00ab)");
			LBL.d(hashtable, 0x00ac, "TLS_RSA_PSK_WITH_AES_128_GCM_SHA256 (0x00ac)");
			LBL.d(hashtable, 0x00ad, "TLS_RSA_PSK_WITH_AES_256_GCM_SHA384 (0x00ad)");
			LBL.d(hashtable, 0x00ae, "TLS_PSK_WITH_AES_128_CBC_SHA256 (0x00ae)");
			LBL.d(hashtable, 0x00af, "TLS_PSK_WITH_AES_256_CBC_SHA384 (0x00af)");
			LBL.d(hashtable, 0x00b0, "TLS_PSK_WITH_NULL_SHA256 (0x00b0)");
			LBL.d(hashtable, 0x00b1, "TLS_PSK_WITH_NULL_SHA384 (0x00b1)");
			LBL.d(hashtable, 0x00b2, "TLS_DHE_PSK_WITH_AES_128_CBC_SHA256 (0x00b2)");
			LBL.d(hashtable, 0x00b3, "TLS_DHE_PSK_WITH_AES_256_CBC_SHA384 (0x00b3)");
			LBL.d(hashtable, 0x00b4, "TLS_DHE_PSK_WITH_NULL_SHA256 (0x00b4)");
			LBL.d(hashtable, 0x00b5, "TLS_DHE_PSK_WITH_NULL_SHA384 (0x00b5)");
			LBL.d(hashtable, 0x00b6, "TLS_RSA_PSK_WITH_AES_128_CBC_SHA256 (0x00b6)");
			LBL.d(hashtable, 0x00b7, "TLS_RSA_PSK_WITH_AES_256_CBC_SHA384 (0x00b7)");
			LBL.d(hashtable, 0x00b8, "TLS_RSA_PSK_WITH_NULL_SHA256 (0x00b8)");
			LBL.d(hashtable, 0x00b9, "TLS_RSA_PSK_WITH_NULL_SHA384 (0x00b9)");
			LBL.d(hashtable, 0x00ba, "TLS_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00ba)");
			LBL.d(hashtable, 0x00bb, "TLS_DH_DSS_WITH_CAMELLIA_128_CBC_SHA256 (0x00bb)");
			LBL.d(hashtable, 0x00bc, "TLS_DH_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00bc)");
			LBL.d(hashtable, 0x00bd, "TLS_DHE_DSS_WITH_CAMELLIA_128_CBC_SHA256 (0x00bd)");
			LBL.d(hashtable, 0x00be, "TLS_DHE_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00be)");
			LBL.d(hashtable, 0x00bf, "TLS_DH_anon_WITH_CAMELLIA_128_CBC_SHA256 (0x00bf)");
			LBL.d(hashtable, 0x00c0, "TLS_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c0)");
			LBL.d(hashtable, 0x00c1, "TLS_DH_DSS_WITH_CAMELLIA_256_CBC_SHA256 (0x00c1)");
			LBL.d(hashtable, 0x00c2, "TLS_DH_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c2)");
			LBL.d(hashtable, 0x00c3, "TLS_DHE_DSS_WITH_CAMELLIA_256_CBC_SHA256 (0x00c3)");
			LBL.d(hashtable, 0x00c4, "TLS_DHE_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c4)");
			LBL.d(hashtable, 0x00c5, "TLS_DH_anon_WITH_CAMELLIA_256_CBC_SHA256 (0x00c5)");
			LBL.d(hashtable, 0xc001, "TLS_ECDH_ECDSA_WITH_NULL_SHA (0xc001)");
			LBL.d(hashtable, 0xc002, "TLS_ECDH_ECDSA_WITH_RC4_128_SHA (0xc002)");
			LBL.d(hashtable, 0xc003, "TLS_ECDH_ECDSA_WITH_3DES_EDE_CBC_SHA (0xc003)");
			LBL.d(hashtable, 0xc004, "TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA (0xc004)");
			LBL.d(hashtable, 0xc005, "TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA (0xc005)");
			LBL.d(hashtable, 0xc006, "TLS_ECDHE_ECDSA_WITH_NULL_SHA (0xc006)");
			LBL.d(hashtable, 0xc007, "TLS_ECDHE_ECDSA_WITH_RC4_128_SHA (0xc007)");
			LBL.d(hashtable, 0xc008, "TLS_ECDHE_ECDSA_WITH_3DES_EDE_CBC_SHA (0xc008)");
			LBL.d(hashtable, 0xc009, "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA (0xc009)");
			LBL.d(hashtable, 0xc00a, "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA (0xc00a)");
			LBL.d(hashtable, 0xc00b, "TLS_ECDH_RSA_WITH_NULL_SHA (0xc00b)");
			LBL.d(hashtable, 0xc00c, "TLS_ECDH_RSA_WITH_RC4_128_SHA (0xc00c)");
			LBL.d(hashtable, 0xc00d, "TLS_ECDH_RSA_WITH_3DES_EDE_CBC_SHA (0xc00d)");
			LBL.d(hashtable, 0xc00e, "TLS_ECDH_RSA_WITH_AES_128_CBC_SHA (0xc00e)");
			LBL.d(hashtable, 0xc00f, "TLS_ECDH_RSA_WITH_AES_256_CBC_SHA (0xc00f)");
			LBL.d(hashtable, 0xc010, "TLS_ECDHE_RSA_WITH_NULL_SHA (0xc010)");
			LBL.d(hashtable, 0xc011, "TLS_ECDHE_RSA_WITH_RC4_128_SHA (0xc011)");
			LBL.d(hashtable, 0xc012, "TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA (0xc012)");
			LBL.d(hashtable, 0xc013, "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA (0xc013)");
			LBL.d(hashtable, 0xc014, "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA (0xc014)");
			LBL.d(hashtable, 0xc015, "TLS_ECDH_anon_WITH_NULL_SHA (0xc015)");
			LBL.d(hashtable, 0xc016, "TLS_ECDH_anon_WITH_RC4_128_SHA (0xc016)");
			LBL.d(hashtable, 0xc017, "TLS_ECDH_anon_WITH_3DES_EDE_CBC_SHA (0xc017)");
			LBL.d(hashtable, 0xc018, "TLS_ECDH_anon_WITH_AES_128_CBC_SHA (0xc018)");
			LBL.d(hashtable, 0xc019, "TLS_ECDH_anon_WITH_AES_256_CBC_SHA (0xc019)");
			LBL.d(hashtable, 0xc01a, "TLS_SRP_SHA_WITH_3DES_EDE_CBC_SHA (0xc01a)");
			LBL.d(hashtable, 0xc01b, "TLS_SRP_SHA_RSA_WITH_3DES_EDE_CBC_SHA (0xc01b)");
			LBL.d(hashtable, 0xc01c, "TLS_SRP_SHA_DSS_WITH_3DES_EDE_CBC_SHA (0xc01c)");
			LBL.d(hashtable, 0xc01d, "TLS_SRP_SHA_WITH_AES_128_CBC_SHA (0xc01d)");
			LBL.d(hashtable, 0xc01e, "TLS_SRP_SHA_RSA_WITH_AES_128_CBC_SHA (0xc01e)");
			LBL.d(hashtable, 0xc01f, "TLS_SRP_SHA_DSS_WITH_AES_128_CBC_SHA (0xc01f)");
			LBL.d(hashtable, 0xc020, "TLS_SRP_SHA_WITH_AES_256_CBC_SHA (0xc020)");
			LBL.d(hashtable, 0xc021, "TLS_SRP_SHA_RSA_WITH_AES_256_CBC_SHA (0xc021)");
			LBL.d(hashtable, 0xc022, "TLS_SRP_SHA_DSS_WITH_AES_256_CBC_SHA (0xc022)");
			LBL.d(hashtable, 0xc023, "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256 (0xc023)");
			LBL.d(hashtable, 0xc024, "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384 (0xc024)");
			LBL.d(hashtable, 0xc025, "TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA256 (0xc025)");
			LBL.d(hashtable, 0xc026, "TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA384 (0xc026)");
			LBL.d(hashtable, 0xc027, "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256 (0xc027)");
			LBL.d(hashtable, 0xc028, "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA384 (0xc028)");
			LBL.d(hashtable, 0xc029, "TLS_ECDH_RSA_WITH_AES_128_CBC_SHA256 (0xc029)");
			LBL.d(hashtable, 0xc02a, "TLS_ECDH_RSA_WITH_AES_256_CBC_SHA384 (0xc02a)");
			LBL.d(hashtable, 0xc02b, "TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256 (0xc02b)");
			LBL.d(hashtable, 0xc02c, "TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384 (0xc02c)");
			LBL.d(hashtable, 0xc02d, "TLS_ECDH_ECDSA_WITH_AES_128_GCM_SHA256 (0xc02d)");
			LBL.d(hashtable, 0xc02e, "TLS_ECDH_ECDSA_WITH_AES_256_GCM_SHA384 (0xc02e)");
			LBL.d(hashtable, 0xc02f, "TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256 (0xc02f)");
			LBL.d(hashtable, 0xc030, "TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384 (0xc030)");
			LBL.d(hashtable, 0xc031, "TLS_ECDH_RSA_WITH_AES_128_GCM_SHA256 (0xc031)");
			LBL.d(hashtable, 0xc032, "TLS_ECDH_RSA_WITH_AES_256_GCM_SHA384 (0xc032)");
			LBL.d(hashtable, 0xc033, "TLS_ECDHE_PSK_WITH_RC4_128_SHA (0xc033)");
			LBL.d(hashtable, 0xc034, "TLS_ECDHE_PSK_WITH_3DES_EDE_CBC_SHA (0xc034)");
			LBL.d(hashtable, 0xc035, "TLS_ECDHE_PSK_WITH_AES_128_CBC_SHA (0xc035)");
			LBL.d(hashtable, 0xc036, "TLS_ECDHE_PSK_WITH_AES_256_CBC_SHA (0xc036)");
			LBL.d(hashtable, 0xc037, "TLS_ECDHE_PSK_WITH_AES_128_CBC_SHA256 (0xc037)");
			LBL.d(hashtable, 0xc038, "TLS_ECDHE_PSK_WITH_AES_256_CBC_SHA384 (0xc038)");
			LBL.d(hashtable, 0xc039, "TLS_ECDHE_PSK_WITH_NULL_SHA (0xc039)");
			LBL.d(hashtable, 0xc03a, "TLS_ECDHE_PSK_WITH_NULL_SHA256 (0xc03a)");
			LBL.d(hashtable, 0xc03b, "TLS_ECDHE_PSK_WITH_NULL_SHA384 (0xc03b)");
			LBL.d(hashtable, 0xc03c, "TLS_RSA_WITH_ARIA_128_CBC_SHA256 (0xc03c)");
			LBL.d(hashtable, 0xc03d, "TLS_RSA_WITH_ARIA_256_CBC_SHA384 (0xc03d)");
			LBL.d(hashtable, 0xc03e, "TLS_DH_DSS_WITH_ARIA_128_CBC_SHA256 (0xc03e)");
			LBL.d(hashtable, 0xc03f, "TLS_DH_DSS_WITH_ARIA_256_CBC_SHA384 (0xc03f)");
			LBL.d(hashtable, 0xc040, "TLS_DH_RSA_WITH_ARIA_128_CBC_SHA256 (0xc040)");
			LBL.d(hashtable, 0xc041, "TLS_DH_RSA_WITH_ARIA_256_CBC_SHA384 (0xc041)");
			LBL.d(hashtable, 0xc042, "TLS_DHE_DSS_WITH_ARIA_128_CBC_SHA256 (0xc042)");
			LBL.d(hashtable, 0xc043, "TLS_DHE_DSS_WITH_ARIA_256_CBC_SHA384 (0xc043)");
			LBL.d(hashtable, 0xc044, "TLS_DHE_RSA_WITH_ARIA_128_CBC_SHA256 (0xc044)");
			LBL.d(hashtable, 0xc045, "TLS_DHE_RSA_WITH_ARIA_256_CBC_SHA384 (0xc045)");
			LBL.d(hashtable, 0xc046, "TLS_DH_anon_WITH_ARIA_128_CBC_SHA256 (0xc046)");
			LBL.d(hashtable, 0xc047, "TLS_DH_anon_WITH_ARIA_256_CBC_SHA384 (0xc047)");
			LBL.d(hashtable, 0xc048, "TLS_ECDHE_ECDSA_WITH_ARIA_128_CBC_SHA256 (0xc048)");
			LBL.d(hashtable, 0xc049, "TLS_ECDHE_ECDSA_WITH_ARIA_256_CBC_SHA384 (0xc049)");
			LBL.d(hashtable, 0xc04a, "TLS_ECDH_ECDSA_WITH_ARIA_128_CBC_SHA256 (0xc04a)");
			LBL.d(hashtable, 0xc04b, "TLS_ECDH_ECDSA_WITH_ARIA_256_CBC_SHA384 (0xc04b)");
			LBL.d(hashtable, 0xc04c, "TLS_ECDHE_RSA_WITH_ARIA_128_CBC_SHA256 (0xc04c)");
			LBL.d(hashtable, 0xc04d, "TLS_ECDHE_RSA_WITH_ARIA_256_CBC_SHA384 (0xc04d)");
			LBL.d(hashtable, 0xc04e, "TLS_ECDH_RSA_WITH_ARIA_128_CBC_SHA256 (0xc04e)");
			LBL.d(hashtable, 0xc04f, "TLS_ECDH_RSA_WITH_ARIA_256_CBC_SHA384 (0xc04f)");
			LBL.d(hashtable, 0xc050, "TLS_RSA_WITH_ARIA_128_GCM_SHA256 (0xc050)");
			LBL.d(hashtable, 0xc051, "TLS_RSA_WITH_ARIA_256_GCM_SHA384 (0xc051)");
			LBL.d(hashtable, 0xc052, "TLS_DHE_RSA_WITH_ARIA_128_GCM_SHA256 (0xc052)");
			LBL.d(hashtable, 0xc053, "TLS_DHE_RSA_WITH_ARIA_256_GCM_SHA384 (0xc053)");
			LBL.d(hashtable, 0xc054, "TLS_DH_RSA_WITH_ARIA_128_GCM_SHA256 (0xc054)");
			LBL.d(hashtable, 0xc055, "TLS_DH_RSA_WITH_ARIA_256_GCM_SHA384 (0xc055)");
			LBL.d(hashtable, 0xc056, "TLS_DHE_DSS_WITH_ARIA_128_GCM_SHA256 (0xc056)");
			LBL.d(hashtable, 0xc057, "TLS_DHE_DSS_WITH_ARIA_256_GCM_SHA384 (0xc057)");
			LBL.d(hashtable, 0xc058, "TLS_DH_DSS_WITH_ARIA_128_GCM_SHA256 (0xc058)");
			LBL.d(hashtable, 0xc059, "TLS_DH_DSS_WITH_ARIA_256_GCM_SHA384 (0xc059)");
			LBL.d(hashtable, 0xc05a, "TLS_DH_anon_WITH_ARIA_128_GCM_SHA256 (0xc05a)");
			LBL.d(hashtable, 0xc05b, "TLS_DH_anon_WITH_ARIA_256_GCM_SHA384 (0xc05b)");
			LBL.d(hashtable, 0xc05c, "TLS_ECDHE_ECDSA_WITH_ARIA_128_GCM_SHA256 (0xc05c)");
			LBL.d(hashtable, 0xc05d, "TLS_ECDHE_ECDSA_WITH_ARIA_256_GCM_SHA384 (0xc05d)");
			LBL.d(hashtable, 0xc05e, "TLS_ECDH_ECDSA_WITH_ARIA_128_GCM_SHA256 (0xc05e)");
			LBL.d(hashtable, 0xc05f, "TLS_ECDH_ECDSA_WITH_ARIA_256_GCM_SHA384 (0xc05f)");
			LBL.d(hashtable, 0xc060, "TLS_ECDHE_RSA_WITH_ARIA_128_GCM_SHA256 (0xc060)");
			LBL.d(hashtable, 0xc061, "TLS_ECDHE_RSA_WITH_ARIA_256_GCM_SHA384 (0xc061)");
			LBL.d(hashtable, 0xc062, "TLS_ECDH_RSA_WITH_ARIA_128_GCM_SHA256 (0xc062)");
			LBL.d(hashtable, 0xc063, "TLS_ECDH_RSA_WITH_ARIA_256_GCM_SHA384 (0xc063)");
			LBL.d(hashtable, 0xc064, "TLS_PSK_WITH_ARIA_128_CBC_SHA256 (0xc064)");
			LBL.d(hashtable, 0xc065, "TLS_PSK_WITH_ARIA_256_CBC_SHA384 (0xc065)");
			LBL.d(hashtable, 0xc066, "TLS_DHE_PSK_WITH_ARIA_128_CBC_SHA256 (0xc066)");
			LBL.d(hashtable, 0xc067, "TLS_DHE_PSK_WITH_ARIA_256_CBC_SHA384 (0xc067)");
			LBL.d(hashtable, 0xc068, "TLS_RSA_PSK_WITH_ARIA_128_CBC_SHA256 (0xc068)");
			LBL.d(hashtable, 0xc069, "TLS_RSA_PSK_WITH_ARIA_256_CBC_SHA384 (0xc069)");
			LBL.d(hashtable, 0xc06a, "TLS_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06a)");
			LBL.d(hashtable, 0xc06b, "TLS_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06b)");
			LBL.d(hashtable, 0xc06c, "TLS_DHE_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06c)");
			LBL.d(hashtable, 0xc06d, "TLS_DHE_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06d)");
			LBL.d(hashtable, 0xc06e, "TLS_RSA_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06e)");
			LBL.d(hashtable, 0xc06f, "TLS_RSA_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06f)");
			LBL.d(hashtable, 0xc070, "TLS_ECDHE_PSK_WITH_ARIA_128_CBC_SHA256 (0xc070)");
			LBL.d(hashtable, 0xc071, "TLS_ECDHE_PSK_WITH_ARIA_256_CBC_SHA384 (0xc071)");
			LBL.d(hashtable, 0xc072, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc072)");
			LBL.d(hashtable, 0xc073, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc073)");
			LBL.d(hashtable, 0xc074, "TLS_ECDH_ECDSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc074)");
			LBL.d(hashtable, 0xc075, "TLS_ECDH_ECDSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc075)");
			LBL.d(hashtable, 0xc076, "TLS_ECDHE_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc076)");
			LBL.d(hashtable, 0xc077, "TLS_ECDHE_RSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc077)");
			LBL.d(hashtable, 0xc078, "TLS_ECDH_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc078)");
			LBL.d(hashtable, 0xc079, "TLS_ECDH_RSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc079)");
			LBL.d(hashtable, 0xc07a, "TLS_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07a)");
			LBL.d(hashtable, 0xc07b, "TLS_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07b)");
			LBL.d(hashtable, 0xc07c, "TLS_DHE_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07c)");
			LBL.d(hashtable, 0xc07d, "TLS_DHE_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07d)");
			LBL.d(hashtable, 0xc07e, "TLS_DH_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07e)");
			LBL.d(hashtable, 0xc07f, "TLS_DH_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07f)");
			LBL.d(hashtable, 0xc080, "TLS_DHE_DSS_WITH_CAMELLIA_128_GCM_SHA256 (0xc080)");
			LBL.d(hashtable, 0xc081, "TLS_DHE_DSS_WITH_CAMELLIA_256_GCM_SHA384 (0xc081)");
			LBL.d(hashtable, 0xc082, "TLS_DH_DSS_WITH_CAMELLIA_128_GCM_SHA256 (0xc082)");
			LBL.d(hashtable, 0xc083, "TLS_DH_DSS_WITH_CAMELLIA_256_GCM_SHA384 (0xc083)");
			LBL.d(hashtable, 0xc084, "TLS_DH_anon_WITH_CAMELLIA_128_GCM_SHA256 (0xc084)");
			LBL.d(hashtable, 0xc085, "TLS_DH_anon_WITH_CAMELLIA_256_GCM_SHA384 (0xc085)");
			LBL.d(hashtable, 0xc086, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc086)");
			LBL.d(hashtable, 0xc087, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc087)");
			LBL.d(hashtable, 0xc088, "TLS_ECDH_ECDSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc088)");
			LBL.d(hashtable, 0xc089, "TLS_ECDH_ECDSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc089)");
			LBL.d(hashtable, 0xc08a, "TLS_ECDHE_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc08a)");
			LBL.d(hashtable, 0xc08b, "TLS_ECDHE_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc08b)");
			LBL.d(hashtable, 0xc08c, "TLS_ECDH_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc08c)");
			LBL.d(hashtable, 0xc08d, "TLS_ECDH_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc08d)");
			LBL.d(hashtable, 0xc08e, "TLS_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc08e)");
			LBL.d(hashtable, 0xc08f, "TLS_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc08f)");
			LBL.d(hashtable, 0xc090, "TLS_DHE_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc090)");
			LBL.d(hashtable, 0xc091, "TLS_DHE_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc091)");
			LBL.d(hashtable, 0xc092, "TLS_RSA_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc092)");
			LBL.d(hashtable, 0xc093, "TLS_RSA_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc093)");
			LBL.d(hashtable, 0xc094, "TLS_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc094)");
			LBL.d(hashtable, 0xc095, "TLS_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc095)");
			LBL.d(hashtable, 0xc096, "TLS_DHE_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc096)");
			LBL.d(hashtable, 0xc097, "TLS_DHE_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc097)");
			LBL.d(hashtable, 0xc098, "TLS_RSA_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc098)");
			LBL.d(hashtable, 0xc099, "TLS_RSA_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc099)");
			LBL.d(hashtable, 0xc09a, "TLS_ECDHE_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc09a)");
			LBL.d(hashtable, 0xc09b, "TLS_ECDHE_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc09b)");
			LBL.d(hashtable, 0xc09c, "TLS_RSA_WITH_AES_128_CCM (0xc09c)");
			LBL.d(hashtable, 0xc09d, "TLS_RSA_WITH_AES_256_CCM (0xc09d)");
			LBL.d(hashtable, 0xc09e, "TLS_DHE_RSA_WITH_AES_128_CCM (0xc09e)");
			LBL.d(hashtable, 0xc09f, "TLS_DHE_RSA_WITH_AES_256_CCM (0xc09f)");
			LBL.d(hashtable, 0xc0a0, "TLS_RSA_WITH_AES_128_CCM_8 (0xc0a0)");
			LBL.d(hashtable, 0xc0a1, "TLS_RSA_WITH_AES_256_CCM_8 (0xc0a1)");
			LBL.d(hashtable, 0xc0a2, "TLS_DHE_RSA_WITH_AES_128_CCM_8 (0xc0a2)");
			LBL.d(hashtable, 0xc0a3, "TLS_DHE_RSA_WITH_AES_256_CCM_8 (0xc0a3)");
			LBL.d(hashtable, 0xc0a4, "TLS_PSK_WITH_AES_128_CCM (0xc0a4)");
			LBL.d(hashtable, 0xc0a5, "TLS_PSK_WITH_AES_256_CCM (0xc0a5)");
			LBL.d(hashtable, 0xc0a6, "TLS_DHE_PSK_WITH_AES_128_CCM (0xc0a6)");
			LBL.d(hashtable, 0xc0a7, "TLS_DHE_PSK_WITH_AES_256_CCM (0xc0a7)");
			LBL.d(hashtable, 0xc0a8, "TLS_PSK_WITH_AES_128_CCM_8 (0xc0a8)");
			LBL.d(hashtable, 0xc0a9, "TLS_PSK_WITH_AES_256_CCM_8 (0xc0a9)");
			LBL.d(hashtable, 0xc0aa, "TLS_PSK_DHE_WITH_AES_128_CCM_8 (0xc0aa)");
			LBL.d(hashtable, 0xc0ab, "TLS_PSK_DHE_WITH_AES_256_CCM_8 (0xc0ab)");
			LBL.d(hashtable, 0xc0ac, "TLS_ECDHE_ECDSA_WITH_AES_128_CCM (0xc0ac)");
			LBL.d(hashtable, 0xc0ad, "TLS_ECDHE_ECDSA_WITH_AES_256_CCM (0xc0ad)");
			LBL.d(hashtable, 0xc0ae, "TLS_ECDHE_ECDSA_WITH_AES_128_CCM_8 (0xc0ae)");
			LBL.d(hashtable, 0xc0af, "TLS_ECDHE_ECDSA_WITH_AES_256_CCM_8 (0xc0af)");
			LBL.d(hashtable, 0xcc13, "TLS_ECDHE_RSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc13)");
			LBL.d(hashtable, 0xcc14, "TLS_ECDHE_ECDSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc14)");
			LBL.d(hashtable, 0xcc15, "TLS_DHE_RSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc15)");
			LBL.d(hashtable, 0xfefe, "SSL_RSA_FIPS_WITH_DES_CBC_SHA (0xfefe)");
			LBL.d(hashtable, 0xfeff, "SSL_RSA_FIPS_WITH_3DES_EDE_CBC_SHA (0xfeff)");
			LBL.d(hashtable, 0xffe0, "SSL_RSA_FIPS_WITH_3DES_EDE_CBC_SHA (0xffe0)");
			LBL.d(hashtable, 0xffe1, "SSL_RSA_FIPS_WITH_DES_CBC_SHA (0xffe1)");
			// These three-byte codes are values the constructor's mask would keep out of
			// registeredSuites. Here they serve only GetName.
			LBL.d(hashtable, 0x010080, "SSL2_RC4_128_WITH_MD5 (0x010080)");
			LBL.d(hashtable, 0x020080, "SSL2_RC4_128_EXPORT40_WITH_MD5 (0x020080)");
			LBL.d(hashtable, 0x030080, "SSL2_RC2_128_CBC_WITH_MD5 (0x030080)");
			LBL.d(hashtable, 0x040080, "SSL2_RC2_128_CBC_EXPORT40_WITH_MD5 (0x040080)");
			LBL.d(hashtable, 0x050080, "SSL2_IDEA_128_CBC_WITH_MD5 (0x050080)");
			LBL.d(hashtable, 0x060040, "SSL2_DES_64_CBC_WITH_MD5 (0x060040)");
			LBL.d(hashtable, 0x0700c0, "SSL2_DES_192_EDE3_CBC_WITH_MD5 (0x0700c0)");
			// Of these five codes, only the first three have a CipherSuite object in this class;
			// the others resolve only through GetName.
			LBL.d(hashtable, 0x1301, "TLS_AES_128_GCM_SHA256 (0x1301)");
			LBL.d(hashtable, 0x1302, "TLS_AES_256_GCM_SHA384 (0x1302)");
			LBL.d(hashtable, 0x1303, "TLS_CHACHA20_POLY1305_SHA256 (0x1303)");
			LBL.d(hashtable, 0x1304, "TLS_AES_256_GCM_SHA384 (0x1304)");
			LBL.d(hashtable, 0x1305, "TLS_AES_128_GCM_SHA256 (0x1305)");
			return hashtable;
		}

		/// <summary>
		/// Must run before any method that touches cipher or mac, including GetBlockSize, SetKey,
		/// Encrypt and GetMacLength. Clone calls it for every object that Create returns. If
		/// CreateCipher yields null, it throws a CryptographicException that names the algorithm.
		/// </summary>
		public void Initialize(bool preferProvider)
		{
			this.cipher = CreateCipher(this.cipherAlgorithm, preferProvider);
			if (this.cipher == null)
			{
				throw new CryptographicException("Cipher Algorithm '" + this.cipherAlgorithm + "' not supported");
			}
			if (!this.IsAead())
			{
				// Non-AEAD ciphers are handed CipherMode.CBC and PaddingMode.None through OuJ.E
				// and OuJ.U. Encrypt and Decrypt add or strip no padding of their own.
				OuJ.E(this.cipher, CipherMode.CBC);
				OuJ.U(this.cipher, PaddingMode.None);
			}
			else
			{
				// An AEAD cipher gets V(true) only if it is also an LLW; otherwise this step is
				// skipped without error.
				LLW aeadCipher = this.cipher as LLW;
				if (aeadCipher != null)
				{
					aeadCipher.V(true);
				}
			}
			// The HMAC is created last and even for AEAD suites. It can be null, in which case
			// ComputeMac throws NullReferenceException.
			this.mac = this.CreateMac();
		}

		public string GetCipherAlgorithm()
		{
			return this.cipherAlgorithm;
		}

		/// <summary>
		/// Divides the value OuJ.T reports for mac by 8. Requires Initialize to have run.
		/// </summary>
		public int GetMacLength()
		{
			return OuJ.T((HashAlgorithm)this.mac) / 8;
		}

		/// <summary>
		/// Reports BlockSize in bits. Before Initialize, cipher is null and this throws
		/// NullReferenceException.
		/// </summary>
		public int GetBlockSize()
		{
			return this.cipher.BlockSize;
		}

		public int GetKeyLength()
		{
			return this.keyLength;
		}

		/// <summary>
		/// For export suites, "DES" gives 8 and any other cipher gives 16; all other suites return
		/// keyLength. Example: TLS_RSA_EXPORT_WITH_DES40_CBC_SHA has keyLength 5 but an expanded
		/// length of 8.
		/// </summary>
		public int GetExpandedKeyLength()
		{
			if (this.IsExport())
			{
				if (this.cipherAlgorithm.Equals("DES"))
				{
					return 8;
				}
				return 16;
			}
			else
			{
				return this.GetKeyLength();
			}
		}

		/// <summary>
		/// Codes 4865 to 4867 (0x1301 to 0x1303) always give 12, even before Initialize. Every
		/// other code divides BlockSize by 8, so a 128-bit block gives 16; that path needs an
		/// initialized cipher.
		/// </summary>
		public int GetIvLength()
		{
			if (this.code == 4865 || this.code == 4866 || this.code == 4867)
			{
				return 12;
			}
			return this.GetBlockSize() / 8;
		}

		public int GetKeyExchange()
		{
			return this.keyExchange;
		}

		/// <summary>
		/// Returns null for any value outside the listed groups, including 0, so callers that
		/// display the result must handle null.
		/// </summary>
		public string GetKeyExchangeName()
		{
			switch (this.GetKeyExchange())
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
		/// Hands the IV to the cipher first, and only if it is non-null and non-empty; otherwise
		/// the cipher's current IV is left untouched. The key follows. Transforms already cached by
		/// GetEncryptor or GetDecryptor are not rebuilt here, so keys must be set before those are
		/// first called.
		/// </summary>
		public void SetKey(byte[] key, byte[] iv)
		{
			if (iv != null && iv.Length > 0)
			{
				OuJ.B(this.cipher, iv);
			}
			OuJ.h(this.cipher, key);
		}

		/// <summary>
		/// Reads back, through OuJ.Y, whatever IV the cipher currently holds.
		/// </summary>
		public byte[] GetIv()
		{
			return OuJ.Y(this.cipher);
		}

		/// <summary>
		/// Passes the key to OuJ.L and then keeps a reference to the same array, so later changes
		/// the caller makes to that array show through GetMacKey.
		/// </summary>
		public void SetMacKey(byte[] key)
		{
			OuJ.L(this.mac, key);
			this.macKey = key;
		}

		public void SetExtraData(byte[] data)
		{
			this.extraData = data;
		}

		public byte[] GetExtraData()
		{
			return this.extraData;
		}

		/// <summary>
		/// Returns 16 for AEAD ciphers and 0 otherwise. It also returns 0 before Initialize,
		/// because a null cipher fails the type test in IsAead.
		/// </summary>
		public int GetTagLength()
		{
			if (!this.IsAead())
			{
				return 0;
			}
			return 16;
		}

		public byte[] GetMacKey()
		{
			return this.macKey;
		}

		/// <summary>
		/// A plain type test on cipher, which is false while cipher is null.
		/// </summary>
		public bool IsStreamCipher()
		{
			return this.cipher is LnW;
		}

		public bool IsAead()
		{
			return this.cipher is Oui;
		}

		/// <summary>
		/// The cached transform is shared by every Encrypt call and by the encrypt path of
		/// PrepareAead, so per-record AEAD inputs reach the same object that Encrypt then uses.
		/// </summary>
		public ICryptoTransform GetEncryptor()
		{
			if (this.encryptor == null)
			{
				this.encryptor = this.cipher.CreateEncryptor();
			}
			return this.encryptor;
		}

		public ICryptoTransform GetDecryptor()
		{
			if (this.decryptor == null)
			{
				this.decryptor = this.cipher.CreateDecryptor();
			}
			return this.decryptor;
		}

		/// <summary>
		/// Only macAlgorithm 1 selects the 48-byte pad. SHA256 and SHA384 suites get the 40-byte
		/// one, the same as SHA1.
		/// </summary>
		public byte[] GetPad1()
		{
			if (this.macAlgorithm == 1)
			{
				return Md5Pad1;
			}
			return ShaPad1;
		}

		public byte[] GetPad2()
		{
			if (this.macAlgorithm == 1)
			{
				return Md5Pad2;
			}
			return ShaPad2;
		}

		/// <summary>
		/// Value 5 has a name here, but CreateHmac maps only 1 to 4, so a suite built with 5 would
		/// end up with a null mac.
		/// </summary>
		public string GetMacName()
		{
			switch (this.macAlgorithm)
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
			default:
				return null;
			}
		}

		public int GetMacAlgorithm()
		{
			return this.macAlgorithm;
		}

		/// <summary>
		/// Computes one hash over data using the key from SetMacKey. It throws
		/// NullReferenceException if mac is null.
		/// </summary>
		public byte[] ComputeMac(byte[] data)
		{
			return this.mac.ComputeHash(data);
		}

		/// <summary>
		/// Does nothing for non-AEAD suites. A non-null, non-empty tag selects the cached
		/// decryptor; a null or empty tag selects the cached encryptor. Each cast throws
		/// InvalidCastException if the cached transform is not the expected type.
		/// </summary>
		public void PrepareAead(byte[] nonce, byte[] additionalData, byte[] tag)
		{
			if (!this.IsAead())
			{
				return;
			}
			if (tag != null && tag.Length > 0)
			{
				OuL decryptTransform = (OuL)this.GetDecryptor();
				decryptTransform.QD(nonce, additionalData, tag, 128);
				return;
			}
			Oun encryptTransform = (Oun)this.GetEncryptor();
			encryptTransform.ue(nonce, additionalData, 128);
		}

		/// <summary>
		/// TransformBlock writes into data itself, because the output buffer is the input array, so
		/// the caller's bytes are overwritten. For non-AEAD suites the returned array is that same
		/// object. For AEAD suites, a zero-length final block produces the tag, which LBc.B
		/// combines with the ciphertext and the value from iN().
		/// </summary>
		public byte[] Encrypt(byte[] data)
		{
			ICryptoTransform cryptoTransform = this.GetEncryptor();
			byte[] output = data;
			cryptoTransform.TransformBlock(data, 0, data.Length, output, 0);
			if (this.IsAead())
			{
				byte[] tag = cryptoTransform.TransformFinalBlock(LmF.J, 0, 0);
				output = LBc.B(output, tag, ((OuK)cryptoTransform).iN());
			}
			return output;
		}

		/// <summary>
		/// Decrypts in place in the caller's array, just like Encrypt. For AEAD suites, the final
		/// block's result and the transformed data are passed to LBc.I, and what it returns becomes
		/// the result.
		/// </summary>
		public byte[] Decrypt(byte[] data)
		{
			ICryptoTransform cryptoTransform = this.GetDecryptor();
			byte[] output = data;
			cryptoTransform.TransformBlock(data, 0, data.Length, output, 0);
			if (this.IsAead())
			{
				byte[] tag = cryptoTransform.TransformFinalBlock(LmF.J, 0, 0);
				output = LBc.I(output, tag);
			}
			return output;
		}

		public int GetCode()
		{
			return this.code;
		}

		/// <summary>
		/// Matches the "DH Anonymous" group in GetKeyExchangeName. Value 10 is also an export
		/// value, so a suite can be both anonymous and export.
		/// </summary>
		public bool IsAnonymous()
		{
			return this.keyExchange == 9 || this.keyExchange == 10 || this.keyExchange == 15;
		}

		/// <summary>
		/// Values 1, 2, 4, 7, 8, 12 and 14 qualify. Value 13, used by the ECDH ECDSA entries, does
		/// not.
		/// </summary>
		public bool UsesRsaCertificate()
		{
			return this.keyExchange == 1 || this.keyExchange == 2 || this.keyExchange == 4 || this.keyExchange == 7 || this.keyExchange == 8 || this.keyExchange == 14 || this.keyExchange == 12;
		}

		/// <summary>
		/// Values 3, 5 and 6 qualify; 6 is also an export value.
		/// </summary>
		public bool UsesDssCertificate()
		{
			return this.keyExchange == 3 || this.keyExchange == 5 || this.keyExchange == 6;
		}

		/// <summary>
		/// Values 2, 6, 8 and 10. GetSupportedCodes and Select drop these unless allowExport is
		/// true.
		/// </summary>
		public bool IsExport()
		{
			return this.keyExchange == 2 || this.keyExchange == 8 || this.keyExchange == 6 || this.keyExchange == 10;
		}

		/// <summary>
		/// True for values 11 to 15, which is the union of IsEcdhe and IsEcdh.
		/// </summary>
		public bool IsEllipticCurve()
		{
			return this.IsEcdhe() || this.IsEcdh();
		}

		public bool IsEcdh()
		{
			return this.keyExchange == 13 || this.keyExchange == 14 || this.keyExchange == 15;
		}

		public bool IsEcdhe()
		{
			return this.keyExchange == 11 || this.keyExchange == 12;
		}

		/// <summary>
		/// Upper-cases only the suite name, not the filter, and tests for containment anywhere in
		/// the filter. "TLS_DH_anon_WITH_RC4_128_MD5" is therefore searched for as
		/// "TLS_DH_ANON_WITH_RC4_128_MD5". A null filter throws NullReferenceException.
		/// </summary>
		public bool MatchesFilter(string filter)
		{
			return filter.IndexOf(this.name.ToUpper()) >= 0;
		}

		/// <summary>
		/// Returns prfAlgorithm when version is exactly 771, or when LBg.w accepts the low 16 bits
		/// of version as a short. Example: version 769 returns 0 unless LBg.w accepts it.
		/// </summary>
		public int GetPrfAlgorithm(int version)
		{
			if (version == 771 || LBg.w((short)(version & 65535)))
			{
				return this.prfAlgorithm;
			}
			return 0;
		}

		public int GetVerifyDataLength()
		{
			return this.verifyDataLength;
		}

		/// <summary>
		/// Searches only registeredSuites, in declaration order, comparing names through LBh.@do.
		/// It returns the first match's code, or -1 when nothing matches.
		/// </summary>
		public static int FindCode(string cipherName)
		{
			for (int i = 0; i < registeredSuites.w(); i++)
			{
				CipherSuite suite = (CipherSuite)registeredSuites.T(i);
				if (LBh.@do(suite.name, cipherName))
				{
					return suite.code;
				}
			}
			return -1;
		}

		/// <summary>
		/// Builds the list in four passes: start from the registered suites, optionally replace
		/// them with names from the filter, drop export suites, then screen by version. The result
		/// keeps the order that survives these passes. A null filter throws NullReferenceException.
		/// </summary>
		public static int[] GetSupportedCodes(string filter, int maxVersion, bool allowExport, int mode)
		{
			Lsn suites = new Lsn();
			for (int i = 0; i < registeredSuites.w(); i++)
			{
				suites.Add(registeredSuites.T(i));
			}
			// A "*" anywhere keeps the full registered list and ignores the rest of the filter, so
			// "*;X" acts like "*". Otherwise the filter is split on ";" by LBh.r and each part is
			// matched exactly, case included, by FindByName. Order comes from the filter, unknown
			// names are dropped, and repeated names repeat their code.
			// "TLS_RSA_WITH_AES_128_CBC_SHA;BOGUS" yields one code, 0x002f.
			if (filter.IndexOf("*") == -1)
			{
				string[] names = LBh.r(filter, ";", true);
				suites = new Lsn();
				for (int i = 0; i < names.Length; i++)
				{
					CipherSuite suite = FindByName(names[i]);
					if (suite != null)
					{
						suites.Add(suite);
					}
				}
			}
			// Rebuilds the list without export suites and keeps the relative order of the rest.
			if (!allowExport)
			{
				Lsn allSuites = suites;
				suites = new Lsn();
				for (int i = 0; i < allSuites.w(); i++)
				{
					CipherSuite suite = (CipherSuite)allSuites.T(i);
					if (!suite.IsExport())
					{
						suites.Add(suite);
					}
				}
			}
			// Walks from the last index down to 0. With maxVersion 771, the three entries with
			// minVersion 772 are passed to suites.M. With mode 12288, every entry below 772 is
			// passed instead, leaving only codes 0x1301 to 0x1303 among the shown suites.
			for (int i = suites.w() - 1; i >= 0; i--)
			{
				CipherSuite suite = (CipherSuite)suites.T(i);
				if (suite.minVersion > maxVersion)
				{
					suites.M(i);
				}
				else if (mode == 12288 && suite.minVersion < 772)
				{
					suites.M(i);
				}
			}
			// The array can be empty when every suite is screened out.
			int[] codes = new int[suites.w()];
			for (int i = 0; i < codes.Length; i++)
			{
				codes[i] = ((CipherSuite)suites.T(i)).code;
			}
			return codes;
		}

		/// <summary>
		/// Looks the code up in suitesByCode, so codes kept out of registeredSuites still resolve
		/// here. An unknown code returns null. Otherwise it returns a new, initialized clone, and
		/// Initialize may throw a CryptographicException.
		/// </summary>
		public static CipherSuite Create(int code, bool preferProvider)
		{
			CipherSuite suite = (CipherSuite)LBL.B(suitesByCode, code);
			if (suite != null)
			{
				return suite.Clone(preferProvider);
			}
			return null;
		}

		/// <summary>
		/// Returns the first suite, in the order of codes, that passes export, name-filter and
		/// certificate checks, or null if none passes. Priority therefore follows the order of
		/// codes, not the declaration order of the suites.
		/// </summary>
		public static CipherSuite Select(int[] codes, LsD certificate, Lsn supportedCurves, string filter, bool requireCertificate, bool allowExport, bool allowTls13)
		{
			// A "*" anywhere in filter turns off name filtering entirely.
			bool matchAll = filter.IndexOf("*") >= 0;
			Lsn candidates = new Lsn();
			int certificateCurve = -1;
			// Only a certificate whose UF() is 3 supplies a curve, taken from LBP.c. For any other
			// certificate, certificateCurve stays -1.
			if (certificate != null && certificate.UF() == 3)
			{
				certificateCurve = LBP.c(((Ozs)LsK.j(certificate)).cws);
			}
			bool curveSupported = false;
			bool certificateCurveSupported = false;
			// A null supportedCurves skips this loop and leaves both flags false. Each entry is
			// unboxed as int, so an entry of another type throws InvalidCastException.
			for (int i = 0; supportedCurves != null && i < supportedCurves.w(); i++)
			{
				int curve = (int)supportedCurves.T(i);
				if (LBx.wu(curve))
				{
					curveSupported = true;
				}
				if (curve == certificateCurve)
				{
					certificateCurveSupported = true;
				}
			}
			for (int k = 0; k < codes.Length; k++)
			{
				// Codes without a registered suite are skipped silently.
				CipherSuite suite = (CipherSuite)LBL.B(suitesByCode, codes[k]);
				if (suite == null)
				{
					continue;
				}
				if (!allowExport && suite.IsExport())
				{
					continue;
				}
				if (!matchAll && !suite.MatchesFilter(filter))
				{
					continue;
				}
				// Anonymous suites need no certificate when requireCertificate is false. When it
				// is true, they fall through to the certificate checks below, where they pass only
				// the way any other suite does.
				if (suite.IsAnonymous() && !requireCertificate)
				{
					candidates.Add(suite);
				}
				else if (certificate != null)
				{
					// With allowTls13, a suite whose minVersion is 772 is accepted for any
					// certificate kind, but only when certificate is non-null.
					if (allowTls13 && suite.minVersion == 772)
					{
						candidates.Add(suite);
					}
					else if (certificate.UF() == 1 && suite.UsesRsaCertificate() && (!suite.IsEllipticCurve() || curveSupported))
					{
						candidates.Add(suite);
					}
					else if (certificate.UF() == 2 && suite.UsesDssCertificate())
					{
						candidates.Add(suite);
					}
					else if (certificate.UF() == 3 && suite.IsEllipticCurve() && curveSupported && (!suite.IsEcdh() || certificateCurveSupported))
					{
						candidates.Add(suite);
					}
				}
			}
			// An empty candidate list yields null, and callers must treat that as "no shared
			// suite".
			if (candidates.w() <= 0)
			{
				return null;
			}
			return (CipherSuite)candidates.T(0);
		}

		public override string ToString()
		{
			// Uses the name field with a hex code from LBh.j, independent of the strings in
			// suiteNames.
			return this.name + " (0x" + LBh.j((long)this.code, 2, false) + ")";
		}

		public CipherSuite Clone(bool preferProvider)
		{
			// Uses register false, so the copy never enters suitesByCode or registeredSuites. It
			// gets its own cipher, mac and cached transforms, and does not copy keys or extraData.
			// keyLength * 8 turns bytes back into bits, e.g. 32 becomes 256.
			CipherSuite suite = new CipherSuite(this.name, this.code, this.keyExchange, this.macAlgorithm, this.cipherAlgorithm, this.keyLength * 8, this.prfAlgorithm, this.verifyDataLength, false);
			suite.Initialize(preferProvider);
			return suite;
		}

		/// <summary>
		/// Recomputed from macAlgorithm on every call, so each call returns a separate HMAC object.
		/// </summary>
		public KeyedHashAlgorithm CreateMac()
		{
			return CreateHmac(this.macAlgorithm);
		}

		/// <summary>
		/// Maps 1 to 4 to an HMAC name. Any other value leaves hmacName at its initial value, and
		/// when LBh.FC then reports true, null is returned. Otherwise it first calls OuJ.a(name,
		/// true); any exception from that call falls back to OuJ.z(name).
		/// </summary>
		private static KeyedHashAlgorithm CreateHmac(int algorithm)
		{
			string hmacName = "";
			switch (algorithm)
			{
			case 1:
				hmacName = "HMACMD5";
				break;
			case 2:
				hmacName = "HMACSHA1";
				break;
			case 3:
				hmacName = "HMACSHA256";
				break;
			case 4:
				hmacName = "HMACSHA384";
				break;
			}
			if (LBh.FC(hmacName))
			{
				return null;
			}
			try
			{
				return OuJ.a(hmacName, true);
			}
			catch (Exception)
			{
				return OuJ.z(hmacName);
			}
		}

		/// <summary>
		/// When preferProvider is true, it tries OuJ.T(algorithm, true) and discards any exception.
		/// A null result, or preferProvider false, falls through to OuJ.G. Exceptions from OuJ.G
		/// propagate, and a null from it makes Initialize throw.
		/// </summary>
		private static SymmetricAlgorithm CreateCipher(string algorithm, bool preferProvider)
		{
			SymmetricAlgorithm symmetricAlgorithm = null;
			if (preferProvider)
			{
				try
				{
					symmetricAlgorithm = OuJ.T(algorithm, true);
				}
				catch (Exception)
				{
				}
			}
			if (symmetricAlgorithm == null)
			{
				symmetricAlgorithm = OuJ.G(algorithm);
			}
			return symmetricAlgorithm;
		}

		/// <summary>
		/// Uses an exact, case-sensitive string.Equals, which is stricter than the LBh.@do
		/// comparison in FindCode. A null name throws NullReferenceException.
		/// </summary>
		private static CipherSuite FindByName(string name)
		{
			for (int i = 0; i < registeredSuites.w(); i++)
			{
				CipherSuite suite = (CipherSuite)registeredSuites.T(i);
				if (name.Equals(suite.name))
				{
					return suite;
				}
			}
			return null;
		}

		/// <summary>
		/// Builds a fresh keyed HMAC on each call, so nothing is shared between calls. If
		/// CreateHmac returns null, ComputeHash throws NullReferenceException unless OuJ.L has
		/// already thrown.
		/// </summary>
		public static byte[] ComputeHmac(int algorithm, byte[] key, byte[] data)
		{
			KeyedHashAlgorithm hmac = CreateHmac(algorithm);
			OuJ.L(hmac, key);
			return hmac.ComputeHash(data);
		}

		/// <summary>
		/// Produces length bytes by chaining HMAC rounds keyed with secret. The hmac created first
		/// only supplies the digest size; each round builds its own instance. Every failure,
		/// including an unsupported algorithm, surfaces as LBO.
		/// </summary>
		public static byte[] HkdfExpand(int algorithm, byte[] secret, byte[] info, int length)
		{
			try
			{
				KeyedHashAlgorithm hmac = CreateHmac(algorithm);
				// maxBlocks is the larger of length and the digest size in bytes. With algorithm 3
				// (a 32-byte digest), length 42 gives 42 and length 16 gives 32. It bounds the
				// loop and is always at least as large as the rounds actually needed.
				int maxBlocks = length;
				if (OuJ.T((HashAlgorithm)hmac) / 8 > maxBlocks)
				{
					maxBlocks = OuJ.T((HashAlgorithm)hmac) / 8;
				}
				// A non-positive length becomes the digest size, because maxBlocks then holds that
				// size: length 0 with algorithm 3 becomes 32.
				if (length <= 0)
				{
					length = maxBlocks;
				}
				LAe output = new LAe();
				byte[] previous = new byte[0];
				// Each round hands a new LAe, seeded with the previous digest, the info bytes and
				// a one-byte counter to a freshly keyed HMAC. With a 32-byte digest and length 42,
				// counters 1 and 2 run before the size check breaks out of the loop.
				for (int counter = 1; counter <= maxBlocks; counter++)
				{
					hmac = CreateHmac(algorithm);
					OuJ.L(hmac, secret);
					LAe block = new LAe(previous);
					block.s(info);
					// Only the low 8 bits of counter are used, so a counter of 256 would be
					// written as 0.
					block.h((byte)(counter & 255));
					byte[] digest = hmac.ComputeHash(block.w());
					output.s(digest);
					if (output.k() >= length)
					{
						break;
					}
					// Each digest seeds the next round's input, so the rounds must run in counter
					// order.
					previous = digest;
				}
				return output.h(0, length);
			}
			catch (Exception ex)
			{
				throw new LBO(ex);
			}
		}

		/// <summary>
		/// Passes these values to the LyB writer in a fixed order: length, prefix.Length +
		/// label.Length, prefix, label, context.Length, then context. A 6-byte prefix with a 5-byte
		/// label gives a combined length of 11. A null prefix, label or context throws
		/// NullReferenceException.
		/// </summary>
		public static byte[] BuildHkdfLabel(byte[] label, int length, byte[] context, byte[] prefix)
		{
			LyB writer = new LyB();
			writer.d(length);
			writer.I(prefix.Length + label.Length);
			writer.G(prefix);
			writer.G(label);
			writer.I(context.Length);
			writer.G(context);
			return writer.P();
		}

		/// <summary>
		/// The same length goes both into the encoded label and into HkdfExpand, so the two always
		/// agree.
		/// </summary>
		public static byte[] HkdfExpandLabel(int algorithm, byte[] secret, byte[] label, byte[] context, int length, byte[] prefix)
		{
			byte[] hkdfLabel = BuildHkdfLabel(label, length, context, prefix);
			return HkdfExpand(algorithm, secret, hkdfLabel, length);
		}

		/// <summary>
		/// The output length is the digest size of algorithm in bytes, read from an extra HMAC
		/// instance. With algorithm 3 that is 32, and an unsupported algorithm fails before any
		/// expansion.
		/// </summary>
		public static byte[] DeriveSecret(int algorithm, byte[] secret, byte[] label, byte[] context, byte[] prefix)
		{
			return HkdfExpandLabel(algorithm, secret, label, context, OuJ.T((HashAlgorithm)CreateHmac(algorithm)) / 8, prefix);
		}

		/// <summary>
		/// Recognises 0xc001 to 0xc019 and 0xc023 to 0xc032. Codes in the gap, such as 0xc01a,
		/// return false, as does everything from 0xc033 upward.
		/// </summary>
		public static bool IsEccSuite(int code)
		{
			return (code >= 0xc001 && code <= 0xc019) || (code >= 0xc023 && code <= 0xc032);
		}

		/// <summary>
		/// Unboxes each entry as int, so a non-int entry throws InvalidCastException. It stops at
		/// the first elliptic-curve code and returns false for an empty list.
		/// </summary>
		public static bool ContainsEccSuite(Lsn codes)
		{
			for (int i = 0; i < codes.w(); i++)
			{
				if (IsEccSuite((int)codes.T(i)))
				{
					return true;
				}
			}
			return false;
		}
	}
}
