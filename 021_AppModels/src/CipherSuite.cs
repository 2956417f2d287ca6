/*
 * Describes the TLS/SSL cipher suites that can be negotiated, and for one connection drives that
 * suite's bulk cipher and digest. Every static instance passes through the registering constructor
 * when the class loads, so the id table and the ordered list are filled in declaration order.
 * FilterSuites and SelectSuite work on those registered instances. GetById hands out an
 * initialized clone instead, so each caller gets its own cipher, transforms and MAC key. After
 * Initialize, callers set the key, IV and MAC key before they encrypt, decrypt or hash.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace App.Models
{
	/**
	* A generic TLS/SSL cipher suite description record.
	*/
	internal sealed class CipherSuite
	{
		/// <summary>
		/// Both collections must be declared above the suite fields: static initializers run in
		/// textual order, and the constructor writes into these collections while each suite below
		/// is being built.
		/// </summary>
		private static Hashtable suitesById = new Hashtable();
		private static ObjectList suiteList = new ObjectList();

		/// <summary>
		/// The arguments are name, id, key-exchange code (see GetKeyExchangeName), hash code (1
		/// MD5, 2 SHA1, 3 SHA256), cipher name, key bits, version value and strength; the
		/// declaration order here becomes the order of suiteList.
		/// </summary>
		internal static CipherSuite DheRsaWithAes256CbcSha256 = new CipherSuite("TLS_DHE_RSA_WITH_AES_256_CBC_SHA256", 107, 7, 3, "AES", 256, 1, 12);
		internal static CipherSuite DheDssWithAes256CbcSha256 = new CipherSuite("TLS_DHE_DSS_WITH_AES_256_CBC_SHA256", 106, 5, 3, "AES", 256, 1, 12);
		internal static CipherSuite DheRsaWithAes256CbcSha = new CipherSuite("TLS_DHE_RSA_WITH_AES_256_CBC_SHA", 57, 7, 2, "AES", 256, 1, 12);
		internal static CipherSuite DheDssWithAes256CbcSha = new CipherSuite("TLS_DHE_DSS_WITH_AES_256_CBC_SHA", 56, 5, 2, "AES", 256, 1, 12);

		internal static CipherSuite DheRsaWithAes128CbcSha256 = new CipherSuite("TLS_DHE_RSA_WITH_AES_128_CBC_SHA256", 103, 7, 3, "AES", 128, 1, 12);
		internal static CipherSuite DheDssWithAes128CbcSha256 = new CipherSuite("TLS_DHE_DSS_WITH_AES_128_CBC_SHA256", 64, 5, 3, "AES", 128, 1, 12);
		internal static CipherSuite DheRsaWithAes128CbcSha = new CipherSuite("TLS_DHE_RSA_WITH_AES_128_CBC_SHA", 51, 7, 2, "AES", 128, 1, 12);
		internal static CipherSuite DheDssWithAes128CbcSha = new CipherSuite("TLS_DHE_DSS_WITH_AES_128_CBC_SHA", 50, 5, 2, "AES", 128, 1, 12);

		internal static CipherSuite DheRsaWith3DesEdeCbcSha = new CipherSuite("TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA", 22, 7, 2, "3DES", 192, 1, 12);
		internal static CipherSuite DheDssWith3DesEdeCbcSha = new CipherSuite("TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA", 19, 5, 2, "3DES", 192, 1, 12);

		internal static CipherSuite DheRsaWithDesCbcSha = new CipherSuite("TLS_DHE_RSA_WITH_DES_CBC_SHA", 21, 7, 2, "DES", 64, 1, 12);
		internal static CipherSuite DheDssWithDesCbcSha = new CipherSuite("TLS_DHE_DSS_WITH_DES_CBC_SHA", 18, 5, 2, "DES", 64, 1, 12);
		internal static CipherSuite DheDssExportWithDes40CbcSha = new CipherSuite("TLS_DHE_DSS_EXPORT_WITH_DES40_CBC_SHA", 17, 6, 2, "DES", 40, 1, 12);
		internal static CipherSuite DheRsaExportWithDes40CbcSha = new CipherSuite("TLS_DHE_RSA_EXPORT_WITH_DES40_CBC_SHA", 20, 8, 2, "DES", 40, 1, 12);

		internal static CipherSuite RsaWithAes256CbcSha256 = new CipherSuite("TLS_RSA_WITH_AES_256_CBC_SHA256", 61, 1, 3, "AES", 256, 1, 12);
		internal static CipherSuite DhAnonWithAes256CbcSha256 = new CipherSuite("TLS_DH_ANON_WITH_AES_256_CBC_SHA256", 109, 9, 3, "AES", 256, 1, 12);
		internal static CipherSuite RsaWithAes256CbcSha = new CipherSuite("TLS_RSA_WITH_AES_256_CBC_SHA", 53, 1, 2, "AES", 256, 1, 12);
		internal static CipherSuite DhAnonWithAes256CbcSha = new CipherSuite("TLS_DH_ANON_WITH_AES_256_CBC_SHA", 58, 9, 2, "AES", 256, 1, 12);

		internal static CipherSuite RsaWithAes128CbcSha256 = new CipherSuite("TLS_RSA_WITH_AES_128_CBC_SHA256", 60, 1, 3, "AES", 128, 1, 12);
		internal static CipherSuite DhAnonWithAes128CbcSha256 = new CipherSuite("TLS_DH_ANON_WITH_AES_128_CBC_SHA256", 108, 9, 3, "AES", 128, 1, 12);
		internal static CipherSuite RsaWithAes128CbcSha = new CipherSuite("TLS_RSA_WITH_AES_128_CBC_SHA", 47, 1, 2, "AES", 128, 1, 12);
		internal static CipherSuite DhAnonWithAes128CbcSha = new CipherSuite("TLS_DH_ANON_WITH_AES_128_CBC_SHA", 52, 9, 2, "AES", 128, 1, 12);

		internal static CipherSuite RsaWith3DesEdeCbcSha = new CipherSuite("TLS_RSA_WITH_3DES_EDE_CBC_SHA", 10, 1, 2, "3DES", 192, 1, 12);
		internal static CipherSuite DhAnonWith3DesEdeCbcSha = new CipherSuite("TLS_DH_ANON_WITH_3DES_EDE_CBC_SHA", 27, 9, 2, "3DES", 192, 1, 12);

		internal static CipherSuite RsaWithDesCbcSha = new CipherSuite("TLS_RSA_WITH_DES_CBC_SHA", 9, 1, 2, "DES", 64, 1, 12);
		internal static CipherSuite DhAnonWithDesCbcSha = new CipherSuite("TLS_DH_ANON_WITH_DES_CBC_SHA", 26, 9, 2, "DES", 64, 1, 12);
		internal static CipherSuite RsaExportWithDes40CbcSha = new CipherSuite("TLS_RSA_EXPORT_WITH_DES40_CBC_SHA", 8, 2, 2, "DES", 40, 1, 12);
		internal static CipherSuite DhAnonExportWithDes40CbcSha = new CipherSuite("TLS_DH_anon_EXPORT_WITH_DES40_CBC_SHA", 25, 10, 2, "DES", 40, 1, 12);

		internal static CipherSuite RsaWithRc4128Md5 = new CipherSuite("TLS_RSA_WITH_RC4_128_MD5", 4, 1, 1, "RC4", 128, 1, 12);
		internal static CipherSuite RsaWithRc4128Sha = new CipherSuite("TLS_RSA_WITH_RC4_128_SHA", 5, 1, 2, "RC4", 128, 1, 12);
		internal static CipherSuite DhAnonWithRc4128Md5 = new CipherSuite("TLS_DH_anon_WITH_RC4_128_MD5", 24, 9, 1, "RC4", 128, 1, 12);

		private string name;
		private int id;
		private int keyExchange;
		private int hashAlgorithm;
		private int versionValue;
		private int strength;
		private string cipherName;
		/// <summary>
		/// Stored in bytes, for example 256 bits gives 32 and a 40-bit export key gives 5.
		/// </summary>
		private int keyLength;
		private DigestAlgorithm digest;
		private byte[] macKey;
		private SymmetricAlgorithm cipher;
		/// <summary>
		/// The two transforms stay null until GetEncryptor or GetDecryptor first asks for them.
		/// </summary>
		private ICryptoTransform encryptor;
		private ICryptoTransform decryptor;

		/// <summary>
		/// Suites built through this overload are always registered; only Clone passes false.
		/// </summary>
		public CipherSuite(string name, int id, int keyExchange, int hashAlgorithm, string cipherName, int keyBits, int versionValue, int strength) : this(name, id, keyExchange, hashAlgorithm, cipherName, keyBits, versionValue, strength, true) {}

		public CipherSuite(string name, int id, int keyExchange, int hashAlgorithm, string cipherName, int keyBits, int versionValue, int strength, bool register)
		{
			this.name = name;
			this.id = id;
			this.keyExchange = keyExchange;
			this.hashAlgorithm = hashAlgorithm;
			this.versionValue = versionValue;
			this.strength = strength;
			this.cipherName = cipherName;
			keyLength = keyBits / 8;

			if (register)
			{
				HashtableHelper.f(suitesById, id, this);
				// All declared ids are below 256, so every one lands in both collections; an id
				// with bits in 0xff0000 would be found by id but not by name or by the "*" filter.
				if ((id & 0xff0000) == 0)
				{
					suiteList.Add(this);
				}
			}
		}

		/// <summary>
		/// Every method that uses cipher or digest needs this first; within this class only Clone
		/// calls it, so the registered static instances keep a null cipher.
		/// </summary>
		public void Initialize()
		{
			cipher = CryptoUtilities.y(cipherName);
			if (cipher == null)
			{
				throw new CryptographicException("Cipher Algorithm '" + cipherName + "' not supported");
			}

			CryptoUtilities.B(cipher, CipherMode.CBC);
			CryptoUtilities.y(cipher, PaddingMode.None);
			// A hash code outside 1 to 3 leaves digest null without any error.
			digest = CreateDigest();
		}

		public string GetCipherName()
		{
			return cipherName;
		}

		public int GetHashSize()
		{
			return CryptoUtilities.r(digest) / 8;
		}

		public int GetBlockSize()
		{
			return cipher.BlockSize;
		}

		public int GetKeyLength()
		{
			return keyLength;
		}

		public int GetIvSize()
		{
			return IsExportSuite() ? (cipherName.Equals("DES") ? 8 : 16) : GetKeyLength();
		}

		public int GetBlockSizeBytes()
		{
			// SymmetricAlgorithm.BlockSize is in bits, so AES gives 16 bytes and DES gives 8.
			return GetBlockSize() / 8;
		}

		public int GetKeyExchange()
		{
			return keyExchange;
		}

		/// <summary>
		/// Codes outside 1 to 10 give null.
		/// </summary>
		public string GetKeyExchangeName()
		{
			switch (GetKeyExchange())
			{
				case 1:
				case 2:
					return "RSA";
				case 3:
				case 4:
					return "DH";
				case 5:
				case 6:
				case 7:
				case 8:
					return "DH Ephemeral";
				case 9:
				case 10:
					return "DH Anonymous";
				default:
					return null;
			}
		}

		public void SetKeyAndIv(byte[] key, byte[] iv)
		{
			CryptoUtilities.h(cipher, iv);
			CryptoUtilities.F(cipher, key);
		}

		/// <summary>
		/// The array is kept by reference, so GetMacKey returns the caller's own array.
		/// </summary>
		public void SetMacKey(byte[] key)
		{
			CryptoUtilities.k(digest, key);
			macKey = key;
		}

		public byte[] GetMacKey()
		{
			return macKey;
		}

		public bool IsNullCipher()
		{
			return cipher is NullCipher;
		}

		/// <summary>
		/// Created once and then reused, so a key or IV set after the first call does not reach
		/// this transform.
		/// </summary>
		public ICryptoTransform GetEncryptor()
		{
			if (encryptor == null)
			{
				encryptor = cipher.CreateEncryptor();
			}
			return encryptor;
		}

		public ICryptoTransform GetDecryptor()
		{
			if (decryptor == null)
			{
				decryptor = cipher.CreateDecryptor();
			}
			return decryptor;
		}

		/// <summary>
		/// Hash code 1 selects the 48-byte pads; every other code selects the 40-byte ones.
		/// </summary>
		public byte[] GetInnerPad()
		{
			return hashAlgorithm == 1 ? InnerPad48 : InnerPad40;
		}

		public byte[] GetOuterPad()
		{
			return hashAlgorithm == 1 ? OuterPad48 : OuterPad40;
		}

		public string GetHashName()
		{
			switch (hashAlgorithm)
			{
				case 1:
					return "MD5";
				case 2:
					return "SHA1";
				case 3:
					return "SHA256";
				default:
					return null;
			}
		}

		public byte[] ComputeHash(byte[] data)
		{
			return digest.ComputeHash(data);
		}

		public byte[] Encrypt(byte[] data)
		{
			// Because padding is None, data must be a whole number of cipher blocks; the result is
			// written over data, and that same array is returned.
			ICryptoTransform transform = GetEncryptor();
			byte[] output = data;
			int written = transform.TransformBlock(data, 0, data.Length, output, 0);
			byte[] result = output;
			return result;
		}

		public byte[] Decrypt(byte[] data)
		{
			ICryptoTransform transform = GetDecryptor();
			byte[] output = data;
			int written = transform.TransformBlock(data, 0, data.Length, output, 0);
			byte[] result = output;
			return result;
		}

		public int GetId()
		{
			return id;
		}

		public bool IsAnonymous()
		{
			return keyExchange == 9 || keyExchange == 10;
		}

		public bool IsRsaKeyExchange()
		{
			// DHE_RSA codes 7 and 8 count as RSA here, which is what lets SelectSuite pair them
			// with a context value of 1.
			return keyExchange == 1 || keyExchange == 2 || keyExchange == 4 || keyExchange == 7 || keyExchange == 8;
		}

		public bool IsDiffieHellman()
		{
			return keyExchange == 3 || keyExchange == 5 || keyExchange == 6;
		}

		public bool IsExportSuite()
		{
			return keyExchange == 2 || keyExchange == 8 || keyExchange == 6 || keyExchange == 10;
		}

		public bool ContainsSuiteName(string list)
		{
			// Matching is by substring against the upper-cased name, so
			// "TLS_DH_anon_WITH_RC4_128_MD5" only matches a list that holds
			// "TLS_DH_ANON_WITH_RC4_128_MD5".
			bool result = (list.IndexOf(ToString().ToUpper()) >= 0);
			return result;
		}

		public bool IsSupportedVersion(int version)
		{
			bool result;
			// For version 771 and above every suite passes; below that, suites with hash code 3
			// are rejected.
			if (version >= 771)
			{
				result = true;
			}
			else
			{
				result = (hashAlgorithm != 3);
			}
			return result;
		}

		public int GetVersionValue(int version)
		{
			int result;
			// Only exactly 771 yields the stored value; every other version yields 0.
			if (version != 771)
			{
				result = 0;
			}
			else
			{
				result = versionValue;
			}
			return result;
		}

		public int GetStrength()
		{
			return strength;
		}

		/// <summary>
		/// A "*" anywhere in list keeps every registered suite in declaration order and skips the
		/// version check. Otherwise names are looked up one by one in list order, unknown or
		/// unsupported names drop out, and a repeated name repeats its id.
		/// </summary>
		public static int[] FilterSuites(string list, int version, bool allowExport)
		{
			ObjectList suites = suiteList;
			string[] names;
			int index;
			CipherSuite suite;
			ObjectList previous;
			int[] ids, result;
			if (list.IndexOf("*") == -1)
			{
				names = StringUtilities.d(list, ";", true);
				suites = new ObjectList();
				for (index = 0; index < names.Length; index++)
				{
					// The lookup is by exact, case-sensitive name.
					suite = FindByName(names[index]);
					if ((suite != null) && suite.IsSupportedVersion(version))
					{
						suites.Add(suite);
					}
				}
			}
			if (!allowExport)
			{
				// A new list is built rather than removing entries, so the shared suiteList is
				// never changed when the "*" branch handed it over.
				previous = suites;
				suites = new ObjectList();
				for (index = 0; index < previous.Q(); index++)
				{
					suite = (CipherSuite)previous.r(index);
					if (!suite.IsExportSuite())
					{
						suites.Add(suite);
					}
				}
			}
			ids = new int[suites.Q()];
			for (index = 0; index < ids.Length; index++)
			{
				ids[index] = ((CipherSuite)suites.r(index)).id;
			}
			result = ids;
			return result;
		}

		/// <summary>
		/// Returns null for an unknown id.
		/// </summary>
		public static CipherSuite GetById(int id)
		{
			CipherSuite suite = (CipherSuite)HashtableHelper.O(suitesById, id);
			CipherSuite result;
			if (suite != null)
			{
				result = suite.Clone();
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Walks ids in the caller's order and returns the first suite that survives all checks.
		/// That result is the registered instance, not a clone, and null means none qualified.
		/// </summary>
		public static CipherSuite SelectSuite(int[] ids, ConnectionContext context, string allowed, bool excludeAnonymous, bool allowExport)
		{
			bool matchAll = allowed.IndexOf("*") >= 0;
			ObjectList candidates = new ObjectList();
			for (int index = 0; index < ids.Length; index++)
			{
				CipherSuite suite = (CipherSuite)HashtableHelper.O(suitesById, ids[index]);
				if (suite == null)
				{
					continue;
				}
				if (!allowExport && suite.IsExportSuite())
				{
					continue;
				}
				if (!(matchAll || suite.ContainsSuiteName(allowed)))
				{
					continue;
				}
				// When excludeAnonymous is true, an anonymous suite falls through to the context
				// check, and codes 9 and 10 match neither class there, so it is never chosen; with
				// a null context only anonymous suites can be picked.
				if (suite.IsAnonymous() && !excludeAnonymous)
				{
					candidates.Add(suite);
				}
				else if (context != null)
				{
					if (context.Ci() == 1 && suite.IsRsaKeyExchange())
					{
						candidates.Add(suite);
					}
					else if (context.Ci() == 2 && suite.IsDiffieHellman())
					{
						candidates.Add(suite);
					}
				}
			}
			CipherSuite result;
			if (candidates.Q() > 0)
			{
				result = (CipherSuite)candidates.r(0);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public override string ToString()
		{
			return name;
		}

		/// <summary>
		/// Passing register false keeps copies out of the table and list; keyLength times 8
		/// restores the original bits exactly because every declared size is a multiple of 8.
		/// </summary>
		public CipherSuite Clone()
		{
			CipherSuite copy = new CipherSuite(name, id, keyExchange, hashAlgorithm, cipherName, (keyLength * 8), versionValue, strength, false);
			copy.Initialize();
			CipherSuite result = copy;
			return result;
		}

		private DigestAlgorithm CreateDigest()
		{
			DigestAlgorithm result;
			switch (hashAlgorithm)
			{
				case 1:
					result = new Md5Digest();
					break;
				case 2:
					result = new Sha1Digest();
					break;
				case 3:
					result = new Sha256Digest();
					break;
				default:
					result = null;
					break;
			}
			return result;
		}

		/// <summary>
		/// A linear scan over suiteList in which the first exact match wins.
		/// </summary>
		private static CipherSuite FindByName(string suiteName)
		{
			for (int index = 0; index < suiteList.Q(); index++)
			{
				CipherSuite suite = (CipherSuite)suiteList.r(index);
				if (suiteName.Equals(suite.name))
				{
					CipherSuite result = suite;
					return result;
				}
			}
			return null;
		}

		/// <summary>
		/// The 48-byte arrays go with hash code 1 and the 40-byte arrays with the other codes,
		/// chosen through GetInnerPad and GetOuterPad.
		/// </summary>
		public static byte[] InnerPad48 = new byte[]
		{
			54, 54, 54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54
		};
		public static byte[] InnerPad40 = new byte[]
		{
			54, 54, 54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54, 54, 54
		};
		public static byte[] OuterPad48 = new byte[]
		{
			92, 92, 92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92
		};
		public static byte[] OuterPad40 = new byte[]
		{
			92, 92, 92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92, 92, 92
		};
	}
}
