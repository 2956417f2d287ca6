/*
 * Describes TLS cipher suites and chooses among them. Each instance holds a suite's id,
 * key-exchange code, MAC code, cipher name, key size, PRF code and minimum version. The static
 * instances at the bottom register themselves in shared tables while the class initializes. Those
 * tables drive V, which turns a ';'-separated name list into an ordered id list, and b, which
 * picks the first acceptable suite from a peer's id list for a given certificate. k hands out an
 * unregistered copy that has been through w, so cipher, MAC and transform objects are not shared.
 * After w and key setup, X and N encrypt and decrypt in place and F computes MACs. The static d, S
 * and o derive key material by chained keyed hashing over a labelled info block.
 */
using System;
using System.Collections.Generic;

namespace draleRex 
{
	/// <summary>
	/// The instances built by the static fields act as prototypes. k returns copies that have been
	/// through w, so per-use cipher and MAC state lives in those copies rather than in the shared
	/// registered objects.
	/// </summary>
	internal sealed class CLS
	{
		/// <summary>
		/// Holds every registered suite by id, including ids with bits in 0x00FF0000. It must be
		/// declared above the static suite fields: static initializers run in textual order, and
		/// their constructors write into this dictionary.
		/// </summary>
		private static Dictionary<int, CLS> suitesById = new Dictionary<int, CLS>();
		/// <summary>
		/// Holds registered suites whose id has no bits in 0x00FF0000, in registration order. This
		/// is the order V returns when names contains '*', and the list FindByName searches.
		/// </summary>
		private static List<CLS> registeredSuites = new List<CLS>();
		/// <summary>
		/// Built by X before any suite field below initializes; only d(int) reads it.
		/// </summary>
		private static Dictionary<int, string> suiteNames = X();

		/// <summary>
		/// 48-byte table returned by Dw when macAlgorithm is 1.
		/// </summary>
		public static byte[] cll = new byte[] {0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
			0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
			0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
			0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
			0x36, 0x36, 0x36, 0x36};
		/// <summary>
		/// 40-byte table returned by Dw for every other MAC code.
		/// </summary>
		public static byte[] clm = new byte[] {0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
			0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
			0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36,
			0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36, 0x36};
		/// <summary>
		/// 48-byte table returned by DF when macAlgorithm is 1.
		/// </summary>
		public static byte[] cln = new byte[] {0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C,
			0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C,
			0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C,
			0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C,
			0x5C, 0x5C, 0x5C, 0x5C};
		/// <summary>
		/// 40-byte table returned by DF for every other MAC code.
		/// </summary>
		public static byte[] clo = new byte[] {0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C,
			0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C,
			0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C,
			0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C, 0x5C};

		private string suiteName;
		private int suiteId;
		/// <summary>
		/// Key-exchange code. DB, DG, Dn and Do group these codes, and S names them.
		/// </summary>
		private int keyExchange;
		/// <summary>
		/// MAC code, expected to be 1 to 5. It selects the hash in CreateHash, the name in Dl and
		/// the tables in Dw and DF.
		/// </summary>
		private int macAlgorithm;
		/// <summary>
		/// Handed out by b(int) only for versions it accepts.
		/// </summary>
		private int prfAlgorithm;
		/// <summary>
		/// Returned by Dp. It is 12 for the older suites below and 0 for s and clp.
		/// </summary>
		private int verifyDataLength;
		private string cipherName;
		/// <summary>
		/// Key length in bytes, computed as keyBits / 8; DJ multiplies it back by 8 when copying.
		/// </summary>
		private int keyLength;
		/// <summary>
		/// Set by w from DQ, so it stays null on an instance that has not been through w.
		/// </summary>
		private RBM mac;
		private byte[] macKey;
		private System.Security.Cryptography.SymmetricAlgorithm cipher;
		/// <summary>
		/// Cached by DX and DK on first use and never rebuilt afterwards.
		/// </summary>
		private System.Security.Cryptography.ICryptoTransform encryptor;
		private System.Security.Cryptography.ICryptoTransform decryptor;
		/// <summary>
		/// Stored by l(byte[]) and returned by z; no other code in this class reads it.
		/// </summary>
		private byte[] extraData;
		/// <summary>
		/// Compared by V with maxVersion and with 772, and by b with 772.
		/// </summary>
		private int minVersion;

		/// <summary>
		/// Returns the display name from suiteNames, e.g. d(0x1301) gives 'TLS_AES_128_GCM_SHA256
		/// (0x1301)'. An id missing from the table leaves name null, and CRa.yk decides whether
		/// 'Unknown (id)' is returned instead.
		/// </summary>
		internal static string d(int id)
		{
			string name;
			suiteNames.TryGetValue(id, out name);
			if (CRa.yk(name))
			{
				name = "Unknown (" + id + ")";
			}
			return name;
		}

		/// <summary>
		/// Registers the suite and, through the chained constructor, uses minVersion 0x300.
		/// </summary>
		public CLS(string name, int id, int keyExchange, int macAlgorithm, string cipherName, int keyBits, int prfAlgorithm, int verifyDataLength) : this(name, id, keyExchange, macAlgorithm, cipherName, keyBits, prfAlgorithm, verifyDataLength, true)
		{
		}

		/// <summary>
		/// Same as the full constructor with minVersion 0x300. Pass register false to get an
		/// instance that stays out of both tables.
		/// </summary>
		public CLS(string name, int id, int keyExchange, int macAlgorithm, string cipherName, int keyBits, int prfAlgorithm, int verifyDataLength, bool register) : this(name, id, keyExchange, macAlgorithm, cipherName, keyBits, prfAlgorithm, verifyDataLength, 0x300, register)
		{
		}

		public CLS(string name, int id, int keyExchange, int macAlgorithm, string cipherName, int keyBits, int prfAlgorithm, int verifyDataLength, int minVersion, bool register)
		{
			suiteName = name;
			suiteId = id;
			this.keyExchange = keyExchange;
			this.macAlgorithm = macAlgorithm;
			this.prfAlgorithm = prfAlgorithm;
			this.verifyDataLength = verifyDataLength;
			this.cipherName = cipherName;
			// Uses integer division: 40 gives 5, 64 gives 8, 192 gives 24, 256 gives 32. A size
			// that is not a multiple of 8 would lose its remainder.
			this.keyLength = keyBits / 8;
			this.minVersion = minVersion;
			// A later suite with the same id replaces the earlier one in suitesById, but
			// registeredSuites keeps both, because Add does no duplicate check.
			if (register)
			{
				suitesById[id] = this;
				// An id with any bit set in 0x00FF0000, such as 0x010080 from the name table, can
				// still be looked up by id. It is never offered by V or matched by FindByName.
				if ((id & 0x00FF0000) == 0)
				{
					registeredSuites.Add(this);
				}
			}
		}

		/// <summary>
		/// Must run before anything that touches cipher or mac (C, J, l, A, X, N, F, DX, DK); DJ
		/// calls it on every copy. Throws CryptographicException when Rtw.d yields no cipher for
		/// cipherName.
		/// </summary>
		public void w()
		{
			cipher = Rtw.d(cipherName);
			if (cipher == null)
			{
				throw new System.Security.Cryptography.CryptographicException("Cipher Algorithm '" + cipherName + "' not supported");
			}

			// Non-Rxz ciphers are given CBC mode and no padding. Rxz ciphers keep whatever
			// settings Rtw.d gave them.
			if (!this.DU())
			{
				Rtw.t(cipher, System.Security.Cryptography.CipherMode.CBC);
				Rtw.X(cipher, System.Security.Cryptography.PaddingMode.None);
			}

			// The MAC object is created fresh here, so every initialized instance owns its own.
			mac = this.DQ();
		}

		public string F()
		{
			return cipherName;
		}

		/// <summary>
		/// Divides the value Rtw.o gives for the MAC by 8, e.g. 160 gives 20. Needs w first.
		/// </summary>
		public int l()
		{
			return Rtw.o(mac) / 8;
		}

		/// <summary>
		/// Returns cipher.BlockSize unchanged; J divides it by 8.
		/// </summary>
		public int C()
		{
			return cipher.BlockSize;
		}

		/// <summary>
		/// Returns the stored key length in bytes; p may return a different size for export suites.
		/// </summary>
		public int o()
		{
			return this.keyLength;
		}

		/// <summary>
		/// For suites that Do accepts, returns 8 when cipherName is exactly 'DES' and 16 otherwise,
		/// instead of keyLength. For example, the 40-bit DES suite D has keyLength 5, but p returns
		/// 8. All other suites return keyLength, e.g. 24 for 3DES.
		/// </summary>
		public int p()
		{
			if (this.Do())
			{
				return cipherName.Equals("DES", System.StringComparison.Ordinal) ? 8 : 16;
			}

			return this.o();
		}

		/// <summary>
		/// Only ids 0x1301 and 0x1302 return 12. Every other suite returns block size / 8, e.g. 128
		/// gives 16, including other AES-GCM suites such as wQ.
		/// </summary>
		public int J()
		{
			if (suiteId == 0x1301 || suiteId == 0x1302)
			{
				return 12;
			}

			return this.C() / 8;
		}

		public int t()
		{
			return keyExchange;
		}

		/// <summary>
		/// Code 0, used by s and clp, and any other unlisted code return null.
		/// </summary>
		public string S()
		{
			switch (this.t())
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
			}
			return null;
		}

		/// <summary>
		/// The IV is applied only when it is non-null and non-empty, and the key is then always
		/// applied, so an empty IV leaves the cipher's previous IV in place. DX and DK do not
		/// rebuild already cached transforms after this call.
		/// </summary>
		public void J(byte[] key, byte[] iv)
		{
			if (iv != null && iv.Length > 0)
			{
				Rtw.d(cipher, iv);
			}
			Rtw.V(cipher, key);
		}

		/// <summary>
		/// Returns whatever Rtw.J yields for the cipher; needs w first.
		/// </summary>
		public byte[] A()
		{
			return Rtw.J(cipher);
		}

		/// <summary>
		/// Keys the MAC and keeps the same array for DD. The array is stored, not copied, so later
		/// writes by the caller show through DD.
		/// </summary>
		public void A(byte[] key)
		{
			Rtw.q(mac, key);
			macKey = key;
		}

		public void l(byte[] value)
		{
			extraData = value;
		}

		public byte[] z()
		{
			return extraData;
		}

		/// <summary>
		/// Returns 16 for Rxz ciphers and 0 for all others, including before w.
		/// </summary>
		public int Dh()
		{
			return this.DU() ? 16 : 0;
		}

		public byte[] DD()
		{
			return macKey;
		}

		/// <summary>
		/// Type test on cipher; it is false while cipher is still null before w.
		/// </summary>
		public bool DI()
		{
			return cipher is RzM;
		}

		public bool DU()
		{
			return cipher is Rxz;
		}

		/// <summary>
		/// Creates the encryptor on the first call and returns the same object on every later one,
		/// so every X call and the encrypt branch of F share it.
		/// </summary>
		public System.Security.Cryptography.ICryptoTransform DX()
		{
			if (encryptor == null)
			{
				encryptor = cipher.CreateEncryptor();
			}

			return encryptor;
		}

		/// <summary>
		/// Creates the decryptor on the first call and returns the same object on every later one,
		/// so every N call and the decrypt branch of F share it.
		/// </summary>
		public System.Security.Cryptography.ICryptoTransform DK()
		{
			if (decryptor == null)
			{
				decryptor = cipher.CreateDecryptor();
			}

			return decryptor;
		}

		/// <summary>
		/// Chooses by MAC code 1 versus every other code. The returned arrays are the shared
		/// statics, so a caller that writes into the result changes them for all suites.
		/// </summary>
		public byte[] Dw()
		{
			if (macAlgorithm == 1)
			{
				return cll;
			}
			else
			{
				return clm;
			}
		}

		public byte[] DF()
		{
			if (macAlgorithm == 1)
			{
				return cln;
			}
			else
			{
				return clo;
			}
		}

		/// <summary>
		/// Gives a name for MAC codes 1 to 5; any other code gives null.
		/// </summary>
		public string Dl()
		{
			switch (macAlgorithm)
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

		public int Dv()
		{
			return macAlgorithm;
		}

		/// <summary>
		/// Uses the MAC that w created and A(byte[]) keyed.
		/// </summary>
		public byte[] F(byte[] data)
		{
			return mac.ComputeHash(data);
		}

		public void F(byte[] nonce, byte[] additionalData, byte[] tag)
		{
			// For GCM cipher, we are required to set the nonce (initVector) and
			// additional authenticated data (aad).
			if (!this.DU())
			{
				return;
			}

			// A non-empty tag selects the decrypt side and passes nonce, data and tag. A null or
			// empty tag selects the encrypt side and passes 128 as the third argument.
			if (tag != null && tag.Length > 0)
			{
				// Casts the cached decryptor, which is the same object N uses next, so this call
				// must come before N.
				Rxz.by gcmDecryptor = (Rxz.by)this.DK();
				gcmDecryptor.S(nonce, additionalData, tag);
			}
			else
			{
				// Casts the cached encryptor, which is the same object X uses next, so this call
				// must come before X.
				Rxz.be gcmEncryptor = (Rxz.be)this.DX();
				gcmEncryptor.d(nonce, additionalData, 128);
			}
		}

		/// <summary>
		/// Encrypts data in place. result starts as the same array, and TransformBlock writes its
		/// output back into it from offset 0, so the caller's buffer is overwritten.
		/// </summary>
		public byte[] X(byte[] data)
		{
			System.Security.Cryptography.ICryptoTransform transform = this.DX();

			byte[] result = data;
			int written = transform.TransformBlock(data, 0, data.Length, result, 0);

			// For Rxz ciphers, a final call with count 0 follows. CLg.k then combines the
			// transformed bytes, that final output and ME() of the encryptor into the value
			// returned instead of data.
			if (this.DU())
			{
				byte[] finalBlock = transform.TransformFinalBlock(CRR.bwz, 0, 0);
				result = CLg.k(result, finalBlock, ((Rxz.be)transform).ME());
			}
			return result;
		}

		/// <summary>
		/// Decrypts in place the same way X encrypts. For Rxz ciphers, the output of an empty final
		/// call is passed with result to CLg.F to form the returned array.
		/// </summary>
		public byte[] N(byte[] data)
		{
			System.Security.Cryptography.ICryptoTransform transform = this.DK();

			byte[] result = data;
			int written = transform.TransformBlock(data, 0, data.Length, result, 0);
			if (this.DU())
			{
				byte[] finalBlock = transform.TransformFinalBlock(CRR.bwz, 0, 0);
				result = CLg.F(result, finalBlock);
			}
			return result;
		}

		public int DC()
		{
			return suiteId;
		}

		/// <summary>
		/// Checks codes 9 and 10, which every suite built with them carries along with anon or ANON
		/// in its name. b accepts these suites without a certificate.
		/// </summary>
		public bool DB()
		{
			return keyExchange == 9 || keyExchange == 10;
		}

		/// <summary>
		/// Checks codes 1, 2, 4, 7 and 8, which b accepts for a certificate whose Bv() is 1, e.g.
		/// the DHE_RSA suites built with code 7.
		/// </summary>
		public bool DG()
		{
			return keyExchange == 1 || keyExchange == 2 || keyExchange == 4 || keyExchange == 7 ||
				keyExchange == 8;
		}

		/// <summary>
		/// Checks codes 3, 5 and 6, which b accepts for a certificate whose Bv() is 2, e.g. the
		/// DHE_DSS suites built with code 5.
		/// </summary>
		public bool Dn()
		{
			return keyExchange == 3 || keyExchange == 5 || keyExchange == 6;
		}

		/// <summary>
		/// Checks codes 2, 6, 8 and 10, the codes the EXPORT suites below use. V and b drop these
		/// suites unless allowExport is set, and p sizes their keys differently.
		/// </summary>
		public bool Do()
		{
			return keyExchange == 2 || keyExchange == 8 || keyExchange == 6 || keyExchange == 10;
		}

		/// <summary>
		/// Does a substring test of the upper-cased suite name against names as given, so names
		/// must already be in upper case. A shorter name can match inside a longer one:
		/// TLS_RSA_WITH_AES_128_CBC_SHA is found in a list holding only
		/// TLS_RSA_WITH_AES_128_CBC_SHA256.
		/// </summary>
		public bool g(string names)
		{
			return names.IndexOf(suiteName.ToUpperInvariant()) >= 0;
		}

		/// <summary>
		/// Returns prfAlgorithm for version 0x0303, or when CLn.l accepts the low 16 bits cast to
		/// short. Any other version gives 0.
		/// </summary>
		public int b(int version)
		{
			if (version == 0x0303 || CLn.l((short)(version & 0xFFFF)))
			{
				return prfAlgorithm;
			}

			return 0;
		}

		public int Dp()
		{
			return verifyDataLength;
		}

		/// <summary>
		/// Builds the offered id list in four passes: start from registeredSuites, replace it with
		/// named suites unless '*' is present, drop export suites, then drop suites by version.
		/// </summary>
		public static int[] V(string names, int maxVersion, bool allowExport, int flags)
		{
			List<CLS> suites = new List<CLS>();
			for (int index = 0; index < registeredSuites.Count; index++)
			{
				suites.Add(registeredSuites[index]);
			}

			// Without '*', the list is rebuilt from exact, case-sensitive names split on ';',
			// keeping the order of names. Unknown names are skipped, and a repeated name adds its
			// suite twice.
			if (names.IndexOf("*") == -1)
			{
				string[] parts = CRa.q(names, ";", true);
				suites = new List<CLS>();
				for (int index = 0; index < parts.Length; index++)
				{
					CLS suite = FindByName(parts[index]);
					if (suite != null)
					{
						suites.Add(suite);
					}
				}
			}

			// When export is not allowed, the suites that Do rejects are copied into a new list in
			// the same order.
			if (!allowExport)
			{
				List<CLS> allSuites = suites;
				suites = new List<CLS>();
				for (int index = 0; index < allSuites.Count; index++)
				{
					CLS suite = allSuites[index];
					if (!suite.Do())
					{
						suites.Add(suite);
					}
				}
			}

			// Walks backwards so that RemoveAt does not shift elements not yet visited. A suite
			// goes when its minVersion exceeds maxVersion, e.g. maxVersion 771 removes s and clp
			// (772). When flags is exactly 12288, every suite below 772 goes as well.
			for (int index = suites.Count - 1; index >= 0; index--)
			{
				CLS suite = suites[index];
				if (suite.minVersion > maxVersion)
				{
					suites.RemoveAt(index);
				}
				else if (flags == 12288 && suite.minVersion < 772)
				{
					suites.RemoveAt(index);
				}
			}

			// Ids come out in the surviving order, and the array is empty when nothing survives.
			int[] ids = new int[suites.Count];
			for (int index = 0; index < ids.Length; index++)
			{
				ids[index] = suites[index].suiteId;
			}
			return ids;
		}

		/// <summary>
		/// Returns a new, initialized copy of the registered suite via DJ, or null for an unknown
		/// id. Each call yields a separate object with its own cipher and MAC, and it can throw
		/// from w when the cipher is unsupported.
		/// </summary>
		public static CLS k(int id)
		{
			CLS suite;
			suitesById.TryGetValue(id, out suite);
			if (suite != null)
			{
				return suite.DJ();
			}
			return null;
		}

		/// <summary>
		/// Walks ids in the order given and returns the first suite that passes. Later candidates
		/// are collected but never used, so the caller's id order decides the choice.
		/// </summary>
		public static CLS b(int[] ids, CCB certificate, string names, bool excludeAnonymous, bool allowExport, bool allowTls13)
		{
			// A '*' anywhere in names lets every name through; otherwise g's substring test
			// applies.
			bool anyName = names.IndexOf("*") >= 0;
			List<CLS> candidates = new List<CLS>();
			for (int index = 0; index < ids.Length; index++)
			{
				CLS suite;
				suitesById.TryGetValue(ids[index], out suite);
				if (suite == null)
				{
					continue;
				}

				if (!allowExport && suite.Do())
				{
					continue;
				}

				if (!anyName && !suite.g(names))
				{
					continue;
				}

				// Anonymous suites are taken when excludeAnonymous is false, whatever the
				// certificate. When it is true they fall to the certificate branch, where no test
				// below accepts codes 9 or 10.
				if (suite.DB() && !excludeAnonymous)
				{
					candidates.Add(suite);
				}
				else if (certificate != null)
				{
					// With allowTls13, a suite whose minVersion is 772 is accepted for any
					// certificate. Example: ids {0x0038, 0x0039}, a certificate with Bv() 1, and
					// names '*'. The loop skips 0x0038 (code 5, a Dn code) and takes 0x0039 (code
					// 7, a DG code).
					if (allowTls13 && suite.minVersion == 772)
					{
						candidates.Add(suite);
					}
					else if (certificate.Bv() == 1 && suite.DG())
					{
						candidates.Add(suite);
					}
					else if (certificate.Bv() == 2 && suite.Dn())
					{
						candidates.Add(suite);
					}
				}
			}

			if (candidates.Count > 0)
			{
				// Returns the registered instance itself, not a copy prepared by w as k does.
				return candidates[0];
			}
			return null;
		}

		/// <summary>
		/// Gives the suite name followed by the id, formatted by CRa.Y, inside '(0x...)'.
		/// </summary>
		public override string ToString()
		{
			return suiteName + " (0x" + CRa.Y((long)suiteId, 2, false) + ")";
		}

		/// <summary>
		/// Rebuilds the suite from its fields with register false, so the copy stays out of
		/// suitesById and registeredSuites, then runs w on it. keyLength * 8 restores keyBits
		/// exactly because every size used here is a multiple of 8.
		/// </summary>
		public CLS DJ()
		{
			CLS copy = new CLS(suiteName, suiteId, keyExchange, macAlgorithm, cipherName, keyLength * 8, prfAlgorithm, verifyDataLength, false);
			copy.w();
			return copy;
		}

		/// <summary>
		/// Returns a new hash object on each call; w stores the one it gets.
		/// </summary>
		public RBM DQ()
		{
			return CreateHash(macAlgorithm);
		}

		/// <summary>
		/// Creates a new object for codes 1 to 4 and returns null for any other code.
		/// </summary>
		private static RBM CreateHash(int algorithm)
		{
			switch (algorithm)
			{
				case 1:
					return new RBP();
				case 2:
					return new RBh();
				case 3:
					return new RBE();
				case 4:
					return new RBw();
			}
			return null;
		}

		/// <summary>
		/// Matches exact, case-sensitive names against registeredSuites, and the first hit wins.
		/// Unlike g, it does no upper-casing or substring matching, and ids with bits in 0x00FF0000
		/// are never found.
		/// </summary>
		private static CLS FindByName(string name)
		{
			for (int index = 0; index < registeredSuites.Count; index++)
			{
				CLS suite = registeredSuites[index];
				if (name.Equals(suite.suiteName))
				{
					return suite;
				}
			}
			return null;
		}

		/// <summary>
		/// Computes a one-shot keyed hash: a fresh object from CreateHash receives key through d
		/// before ComputeHash runs over data.
		/// </summary>
		public static byte[] N(int hashAlgorithm, byte[] key, byte[] data)
		{
			RBM hash = CreateHash(hashAlgorithm);
			hash.d(key);
			return hash.ComputeHash(data);
		}

		/// <summary>
		/// Expands secret into length bytes by repeated keyed hashing, feeding each block into the
		/// next round.
		/// </summary>
		public static byte[] d(int hashAlgorithm, byte[] secret, byte[] info, int length)
		{
			byte[] result;
			try
			{
				RBM hash = CreateHash(hashAlgorithm);
				// rounds is the larger of length and the hash size from Rtw.o / 8. It only caps
				// the loop; the check after each round normally ends it first.
				int rounds = length;
				if (Rtw.o(hash) / 8 > rounds)
				{
					rounds = Rtw.o(hash) / 8;
				}

				// A length of 0 or less asks for exactly one hash output, e.g. 32 bytes when Rtw.o
				// gives 256.
				if (length <= 0)
				{
					length = rounds;
				}

				CRB output = new CRB();
				byte[] previous = new byte[0];
				// Round i feeds the previous block (empty in round 1), info and the byte i & 0xFF
				// to a hash given secret. Example with a 32-byte output and length 40: round 1
				// yields 32 bytes, round 2 brings the total to 64, the loop breaks, and the first
				// 40 bytes are returned.
				for (int counter = 1; counter <= rounds; counter++)
				{
					// Creates a new hash object each round, so no state carries over from the
					// previous ComputeHash.
					hash = CreateHash(hashAlgorithm);
					hash.d(secret);
					CRB input = new CRB(previous);
					input.d(info);
					input.Sc((byte)(counter & 0xFF));
					byte[] block = hash.ComputeHash(input.H());
					output.d(block);
					if (output.w() >= length)
					{
						break;
					}
					previous = block;
				}

				result = output.BM(0, length);
			}
			catch (Exception ex)
			{
				throw new CRg(ex);
			}
			return result;
		}

		/// <summary>
		/// Builds the info block that d consumes. The writer receives, in this order: length, the
		/// combined prefix and label length, prefix, label, context length and context; r() then
		/// returns the bytes. For example, a 6-byte prefix and a 7-byte label give 13 as the second
		/// field. A null prefix, label or context throws NullReferenceException.
		/// </summary>
		public static byte[] o(byte[] label, int length, byte[] context, byte[] prefix)
		{
			Cix writer = new Cix();
			writer.F(length);
			writer.w(prefix.Length + label.Length);
			writer.V(prefix);
			writer.V(label);
			writer.w(context.Length);
			writer.V(context);
			return writer.r();
		}

		/// <summary>
		/// Derives key material from a label: o builds info with the requested length, and d
		/// expands secret to that many bytes, so the same length appears both inside info and as
		/// the output size.
		/// </summary>
		public static byte[] S(int hashAlgorithm, byte[] secret, byte[] label, byte[] context, int length, byte[] prefix)
		{
			byte[] info = o(label, length, context, prefix);
			return d(hashAlgorithm, secret, info, length);
		}

		/// <summary>
		/// The output length defaults to one hash output, measured on a throwaway hash object.
		/// </summary>
		public static byte[] S(int hashAlgorithm, byte[] secret, byte[] label, byte[] context, byte[] prefix)
		{
			return S(hashAlgorithm, secret, label, context, Rtw.o(CreateHash(hashAlgorithm)) / 8, prefix);
		}

		/// <summary>
		/// Holds display names by suite id for d(int) only. Adding a name here does not make a
		/// suite selectable; that needs a constructed instance below.
		/// </summary>
		internal static Dictionary<int, string> X()
		{
			Dictionary<int, string> cip = new Dictionary<int, string>();
			cip[0x0001] = "TLS_RSA_WITH_NULL_MD5 (0x0001)";
			cip[0x0002] = "TLS_RSA_WITH_NULL_SHA (0x0002)";
			cip[0x0003] = "TLS_RSA_EXPORT_WITH_RC4_40_MD5 (0x0003)";
			cip[0x0004] = "TLS_RSA_WITH_RC4_128_MD5 (0x0004)";
			cip[0x0005] = "TLS_RSA_WITH_RC4_128_SHA (0x0005)";
			cip[0x0006] = "TLS_RSA_EXPORT_WITH_RC2_CBC_40_MD5 (0x0006)";
			cip[0x0007] = "TLS_RSA_WITH_IDEA_CBC_SHA (0x0007)";
			cip[0x0008] = "TLS_RSA_EXPORT_WITH_DES40_CBC_SHA (0x0008)";
			cip[0x0009] = "TLS_RSA_WITH_DES_CBC_SHA (0x0009)";
			cip[0x000A] = "TLS_RSA_WITH_3DES_EDE_CBC_SHA (0x000a)";
			cip[0x000B] = "TLS_DH_DSS_EXPORT_WITH_DES40_CBC_SHA (0x000b)";
			cip[0x000C] = "TLS_DH_DSS_WITH_DES_CBC_SHA (0x000c)";
			cip[0x000D] = "TLS_DH_DSS_WITH_3DES_EDE_CBC_SHA (0x000d)";
			cip[0x000E] = "TLS_DH_RSA_EXPORT_WITH_DES40_CBC_SHA (0x000e)";
			cip[0x000F] = "TLS_DH_RSA_WITH_DES_CBC_SHA (0x000f)";
			cip[0x0010] = "TLS_DH_RSA_WITH_3DES_EDE_CBC_SHA (0x0010)";
			cip[0x0011] = "TLS_DHE_DSS_EXPORT_WITH_DES40_CBC_SHA (0x0011)";
			cip[0x0012] = "TLS_DHE_DSS_WITH_DES_CBC_SHA (0x0012)";
			cip[0x0013] = "TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA (0x0013)";
			cip[0x0014] = "TLS_DHE_RSA_EXPORT_WITH_DES40_CBC_SHA (0x0014)";
			cip[0x0015] = "TLS_DHE_RSA_WITH_DES_CBC_SHA (0x0015)";
			cip[0x0016] = "TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA (0x0016)";
			cip[0x0017] = "TLS_DH_anon_EXPORT_WITH_RC4_40_MD5 (0x0017)";
			cip[0x0018] = "TLS_DH_anon_WITH_RC4_128_MD5 (0x0018)";
			cip[0x0019] = "TLS_DH_anon_EXPORT_WITH_DES40_CBC_SHA (0x0019)";
			cip[0x001A] = "TLS_DH_anon_WITH_DES_CBC_SHA (0x001a)";
			cip[0x001B] = "TLS_DH_anon_WITH_3DES_EDE_CBC_SHA (0x001b)";
			cip[0x001C] = "SSL_FORTEZZA_KEA_WITH_NULL_SHA (0x001c)";
			cip[0x001D] = "SSL_FORTEZZA_KEA_WITH_FORTEZZA_CBC_SHA (0x001d)";
			cip[0x001E] = "TLS_KRB5_WITH_DES_CBC_SHA (0x001e)";
			cip[0x001F] = "TLS_KRB5_WITH_3DES_EDE_CBC_SHA (0x001f)";
			cip[0x0020] = "TLS_KRB5_WITH_RC4_128_SHA (0x0020)";
			cip[0x0021] = "TLS_KRB5_WITH_IDEA_CBC_SHA (0x0021)";
			cip[0x0022] = "TLS_KRB5_WITH_DES_CBC_MD5 (0x0022)";
			cip[0x0023] = "TLS_KRB5_WITH_3DES_EDE_CBC_MD5 (0x0023)";
			cip[0x0024] = "TLS_KRB5_WITH_RC4_128_MD5 (0x0024)";
			cip[0x0025] = "TLS_KRB5_WITH_IDEA_CBC_MD5 (0x0025)";
			cip[0x0026] = "TLS_KRB5_EXPORT_WITH_DES_CBC_40_SHA (0x0026)";
			cip[0x0027] = "TLS_KRB5_EXPORT_WITH_RC2_CBC_40_SHA (0x0027)";
			cip[0x0028] = "TLS_KRB5_EXPORT_WITH_RC4_40_SHA (0x0028)";
			cip[0x0029] = "TLS_KRB5_EXPORT_WITH_DES_CBC_40_MD5 (0x0029)";
			cip[0x002A] = "TLS_KRB5_EXPORT_WITH_RC2_CBC_40_MD5 (0x002a)";
			cip[0x002B] = "TLS_KRB5_EXPORT_WITH_RC4_40_MD5 (0x002b)";
			cip[0x002C] = "TLS_PSK_WITH_NULL_SHA (0x002c)";
			cip[0x002D] = "TLS_DHE_PSK_WITH_NULL_SHA (0x002d)";
			cip[0x002E] = "TLS_RSA_PSK_WITH_NULL_SHA (0x002e)";
			cip[0x002F] = "TLS_RSA_WITH_AES_128_CBC_SHA (0x002f)";
			cip[0x0030] = "TLS_DH_DSS_WITH_AES_128_CBC_SHA (0x0030)";
			cip[0x0031] = "TLS_DH_RSA_WITH_AES_128_CBC_SHA (0x0031)";
			cip[0x0032] = "TLS_DHE_DSS_WITH_AES_128_CBC_SHA (0x0032)";
			cip[0x0033] = "TLS_DHE_RSA_WITH_AES_128_CBC_SHA (0x0033)";
			cip[0x0034] = "TLS_DH_anon_WITH_AES_128_CBC_SHA (0x0034)";
			cip[0x0035] = "TLS_RSA_WITH_AES_256_CBC_SHA (0x0035)";
			cip[0x0036] = "TLS_DH_DSS_WITH_AES_256_CBC_SHA (0x0036)";
			cip[0x0037] = "TLS_DH_RSA_WITH_AES_256_CBC_SHA (0x0037)";
			cip[0x0038] = "TLS_DHE_DSS_WITH_AES_256_CBC_SHA (0x0038)";
			cip[0x0039] = "TLS_DHE_RSA_WITH_AES_256_CBC_SHA (0x0039)";
			cip[0x003A] = "TLS_DH_anon_WITH_AES_256_CBC_SHA (0x003a)";
			cip[0x003B] = "TLS_RSA_WITH_NULL_SHA256 (0x003b)";
			cip[0x003C] = "TLS_RSA_WITH_AES_128_CBC_SHA256 (0x003c)";
			cip[0x003D] = "TLS_RSA_WITH_AES_256_CBC_SHA256 (0x003d)";
			cip[0x003E] = "TLS_DH_DSS_WITH_AES_128_CBC_SHA256 (0x003e)";
			cip[0x003F] = "TLS_DH_RSA_WITH_AES_128_CBC_SHA256 (0x003f)";
			cip[0x0040] = "TLS_DHE_DSS_WITH_AES_128_CBC_SHA256 (0x0040)";
			cip[0x0041] = "TLS_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0041)";
			cip[0x0042] = "TLS_DH_DSS_WITH_CAMELLIA_128_CBC_SHA (0x0042)";
			cip[0x0043] = "TLS_DH_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0043)";
			cip[0x0044] = "TLS_DHE_DSS_WITH_CAMELLIA_128_CBC_SHA (0x0044)";
			cip[0x0045] = "TLS_DHE_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0045)";
			cip[0x0046] = "TLS_DH_anon_WITH_CAMELLIA_128_CBC_SHA (0x0046)";

			cip[0x0060] = "TLS_RSA_EXPORT1024_WITH_RC4_56_MD5 (0x0060)";
			cip[0x0061] = "TLS_RSA_EXPORT1024_WITH_RC2_CBC_56_MD5 (0x0061)";
			cip[0x0062] = "TLS_RSA_EXPORT1024_WITH_DES_CBC_SHA (0x0062)";
			cip[0x0063] = "TLS_DHE_DSS_EXPORT1024_WITH_DES_CBC_SHA (0x0063)";
			cip[0x0064] = "TLS_RSA_EXPORT1024_WITH_RC4_56_SHA (0x0064)";
			cip[0x0065] = "TLS_DHE_DSS_EXPORT1024_WITH_RC4_56_SHA (0x0065)";
			cip[0x0066] = "TLS_DHE_DSS_WITH_RC4_128_SHA (0x0066)";
			cip[0x0067] = "TLS_DHE_RSA_WITH_AES_128_CBC_SHA256 (0x0067)";
			cip[0x0068] = "TLS_DH_DSS_WITH_AES_256_CBC_SHA256 (0x0068)";
			cip[0x0069] = "TLS_DH_RSA_WITH_AES_256_CBC_SHA256 (0x0069)";
			cip[0x006A] = "TLS_DHE_DSS_WITH_AES_256_CBC_SHA256 (0x006a)";
			cip[0x006B] = "TLS_DHE_RSA_WITH_AES_256_CBC_SHA256 (0x006b)";
			cip[0x006C] = "TLS_DH_anon_WITH_AES_128_CBC_SHA256 (0x006c)";
			cip[0x006D] = "TLS_DH_anon_WITH_AES_256_CBC_SHA256 (0x006d)";

			cip[0x0080] = "TLS_GOSTR341094_WITH_28147_CNT_IMIT (0x0080)";
			cip[0x0081] = "TLS_GOSTR341001_WITH_28147_CNT_IMIT (0x0081)";
			cip[0x0082] = "TLS_GOSTR341094_WITH_NULL_GOSTR3411 (0x0082)";
			cip[0x0083] = "TLS_GOSTR341001_WITH_NULL_GOSTR3411 (0x0083)";
			cip[0x0084] = "TLS_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0084)";
			cip[0x0085] = "TLS_DH_DSS_WITH_CAMELLIA_256_CBC_SHA (0x0085)";
			cip[0x0086] = "TLS_DH_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0086)";
			cip[0x0087] = "TLS_DHE_DSS_WITH_CAMELLIA_256_CBC_SHA (0x0087)";
			cip[0x0088] = "TLS_DHE_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0088)";
			cip[0x0089] = "TLS_DH_anon_WITH_CAMELLIA_256_CBC_SHA (0x0089)";
			cip[0x008A] = "TLS_PSK_WITH_RC4_128_SHA (0x008a)";
			cip[0x008B] = "TLS_PSK_WITH_3DES_EDE_CBC_SHA (0x008b)";
			cip[0x008C] = "TLS_PSK_WITH_AES_128_CBC_SHA (0x008c)";
			cip[0x008D] = "TLS_PSK_WITH_AES_256_CBC_SHA (0x008d)";
			cip[0x008E] = "TLS_DHE_PSK_WITH_RC4_128_SHA (0x008e)";
			cip[0x008F] = "TLS_DHE_PSK_WITH_3DES_EDE_CBC_SHA (0x008f)";
			cip[0x0090] = "TLS_DHE_PSK_WITH_AES_128_CBC_SHA (0x0090)";
			cip[0x0091] = "TLS_DHE_PSK_WITH_AES_256_CBC_SHA (0x0091)";
			cip[0x0092] = "TLS_RSA_PSK_WITH_RC4_128_SHA (0x0092)";
			cip[0x0093] = "TLS_RSA_PSK_WITH_3DES_EDE_CBC_SHA (0x0093)";
			cip[0x0094] = "TLS_RSA_PSK_WITH_AES_128_CBC_SHA (0x0094)";
			cip[0x0095] = "TLS_RSA_PSK_WITH_AES_256_CBC_SHA (0x0095)";
			cip[0x0096] = "TLS_RSA_WITH_SEED_CBC_SHA (0x0096)";
			cip[0x0097] = "TLS_DH_DSS_WITH_SEED_CBC_SHA (0x0097)";
			cip[0x0098] = "TLS_DH_RSA_WITH_SEED_CBC_SHA (0x0098)";
			cip[0x0099] = "TLS_DHE_DSS_WITH_SEED_CBC_SHA (0x0099)";
			cip[0x009A] = "TLS_DHE_RSA_WITH_SEED_CBC_SHA (0x009a)";
			cip[0x009B] = "TLS_DH_anon_WITH_SEED_CBC_SHA (0x009b)";
			cip[0x009C] = "TLS_RSA_WITH_AES_128_GCM_SHA256 (0x009c)";
			cip[0x009D] = "TLS_RSA_WITH_AES_256_GCM_SHA384 (0x009d)";
			cip[0x009E] = "TLS_DHE_RSA_WITH_AES_128_GCM_SHA256 (0x009e)";
			cip[0x009F] = "TLS_DHE_RSA_WITH_AES_256_GCM_SHA384 (0x009f)";
			cip[0x00A0] = "TLS_DH_RSA_WITH_AES_128_GCM_SHA256 (0x00a0)";
			cip[0x00A1] = "TLS_DH_RSA_WITH_AES_256_GCM_SHA384 (0x00a1)";
			cip[0x00A2] = "TLS_DHE_DSS_WITH_AES_128_GCM_SHA256 (0x00a2)";
			cip[0x00A3] = "TLS_DHE_DSS_WITH_AES_256_GCM_SHA384 (0x00a3)";
			cip[0x00A4] = "TLS_DH_DSS_WITH_AES_128_GCM_SHA256 (0x00a4)";
			cip[0x00A5] = "TLS_DH_DSS_WITH_AES_256_GCM_SHA384 (0x00a5)";
			cip[0x00A6] = "TLS_DH_anon_WITH_AES_128_GCM_SHA256 (0x00a6)";
			cip[0x00A7] = "TLS_DH_anon_WITH_AES_256_GCM_SHA384 (0x00a7)";
			cip[0x00A8] = "TLS_PSK_WITH_AES_128_GCM_SHA256 (0x00a8)";
			cip[0x00A9] = "TLS_PSK_WITH_AES_256_GCM_SHA384 (0x00a9)";
			cip[0x00AA] = "TLS_DHE_PSK_WITH_AES_128_GCM_SHA256 (0x00aa)";
			cip[0x00AB] = "TLS_DHE_PSK_WITH_AES_256_GCM_SHA384 (0x00ab)";
			cip[0x00AC] = "TLS_RSA_PSK_WITH_AES_128_GCM_SHA256 (0x00ac)";
			cip[0x00AD] = "TLS_RSA_PSK_WITH_AES_256_GCM_SHA384 (0x00ad)";
			cip[0x00AE] = "TLS_PSK_WITH_AES_128_CBC_SHA256 (0x00ae)";
			cip[0x00AF] = "TLS_PSK_WITH_AES_256_CBC_SHA384 (0x00af)";
			cip[0x00B0] = "TLS_PSK_WITH_NULL_SHA256 (0x00b0)";
			cip[0x00B1] = "TLS_PSK_WITH_NULL_SHA384 (0x00b1)";
			cip[0x00B2] = "TLS_DHE_PSK_WITH_AES_128_CBC_SHA256 (0x00b2)";
			cip[0x00B3] = "TLS_DHE_PSK_WITH_AES_256_CBC_SHA384 (0x00b3)";
			cip[0x00B4] = "TLS_DHE_PSK_WITH_NULL_SHA256 (0x00b4)";
			cip[0x00B5] = "TLS_DHE_PSK_WITH_NULL_SHA384 (0x00b5)";
			cip[0x00B6] = "TLS_RSA_PSK_WITH_AES_128_CBC_SHA256 (0x00b6)";
			cip[0x00B7] = "TLS_RSA_PSK_WITH_AES_256_CBC_SHA384 (0x00b7)";
			cip[0x00B8] = "TLS_RSA_PSK_WITH_NULL_SHA256 (0x00b8)";
			cip[0x00B9] = "TLS_RSA_PSK_WITH_NULL_SHA384 (0x00b9)";
			cip[0x00BA] = "TLS_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00ba)";
			cip[0x00BB] = "TLS_DH_DSS_WITH_CAMELLIA_128_CBC_SHA256 (0x00bb)";
			cip[0x00BC] = "TLS_DH_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00bc)";
			cip[0x00BD] = "TLS_DHE_DSS_WITH_CAMELLIA_128_CBC_SHA256 (0x00bd)";
			cip[0x00BE] = "TLS_DHE_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00be)";
			cip[0x00BF] = "TLS_DH_anon_WITH_CAMELLIA_128_CBC_SHA256 (0x00bf)";
			cip[0x00C0] = "TLS_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c0)";
			cip[0x00C1] = "TLS_DH_DSS_WITH_CAMELLIA_256_CBC_SHA256 (0x00c1)";
			cip[0x00C2] = "TLS_DH_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c2)";
			cip[0x00C3] = "TLS_DHE_DSS_WITH_CAMELLIA_256_CBC_SHA256 (0x00c3)";
			cip[0x00C4] = "TLS_DHE_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c4)";
			cip[0x00C5] = "TLS_DH_anon_WITH_CAMELLIA_256_CBC_SHA256 (0x00c5)";

			cip[0xC001] = "TLS_ECDH_ECDSA_WITH_NULL_SHA (0xc001)";
			cip[0xC002] = "TLS_ECDH_ECDSA_WITH_RC4_128_SHA (0xc002)";
			cip[0xC003] = "TLS_ECDH_ECDSA_WITH_3DES_EDE_CBC_SHA (0xc003)";
			cip[0xC004] = "TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA (0xc004)";
			cip[0xC005] = "TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA (0xc005)";
			cip[0xC006] = "TLS_ECDHE_ECDSA_WITH_NULL_SHA (0xc006)";
			cip[0xC007] = "TLS_ECDHE_ECDSA_WITH_RC4_128_SHA (0xc007)";
			cip[0xC008] = "TLS_ECDHE_ECDSA_WITH_3DES_EDE_CBC_SHA (0xc008)";
			cip[0xC009] = "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA (0xc009)";
			cip[0xC00A] = "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA (0xc00a)";
			cip[0xC00B] = "TLS_ECDH_RSA_WITH_NULL_SHA (0xc00b)";
			cip[0xC00C] = "TLS_ECDH_RSA_WITH_RC4_128_SHA (0xc00c)";
			cip[0xC00D] = "TLS_ECDH_RSA_WITH_3DES_EDE_CBC_SHA (0xc00d)";
			cip[0xC00E] = "TLS_ECDH_RSA_WITH_AES_128_CBC_SHA (0xc00e)";
			cip[0xC00F] = "TLS_ECDH_RSA_WITH_AES_256_CBC_SHA (0xc00f)";
			cip[0xC010] = "TLS_ECDHE_RSA_WITH_NULL_SHA (0xc010)";
			cip[0xC011] = "TLS_ECDHE_RSA_WITH_RC4_128_SHA (0xc011)";
			cip[0xC012] = "TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA (0xc012)";
			cip[0xC013] = "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA (0xc013)";
			cip[0xC014] = "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA (0xc014)";
			cip[0xC015] = "TLS_ECDH_anon_WITH_NULL_SHA (0xc015)";
			cip[0xC016] = "TLS_ECDH_anon_WITH_RC4_128_SHA (0xc016)";
			cip[0xC017] = "TLS_ECDH_anon_WITH_3DES_EDE_CBC_SHA (0xc017)";
			cip[0xC018] = "TLS_ECDH_anon_WITH_AES_128_CBC_SHA (0xc018)";
			cip[0xC019] = "TLS_ECDH_anon_WITH_AES_256_CBC_SHA (0xc019)";
			cip[0xC01A] = "TLS_SRP_SHA_WITH_3DES_EDE_CBC_SHA (0xc01a)";
			cip[0xC01B] = "TLS_SRP_SHA_RSA_WITH_3DES_EDE_CBC_SHA (0xc01b)";
			cip[0xC01C] = "TLS_SRP_SHA_DSS_WITH_3DES_EDE_CBC_SHA (0xc01c)";
			cip[0xC01D] = "TLS_SRP_SHA_WITH_AES_128_CBC_SHA (0xc01d)";
			cip[0xC01E] = "TLS_SRP_SHA_RSA_WITH_AES_128_CBC_SHA (0xc01e)";
			cip[0xC01F] = "TLS_SRP_SHA_DSS_WITH_AES_128_CBC_SHA (0xc01f)";
			cip[0xC020] = "TLS_SRP_SHA_WITH_AES_256_CBC_SHA (0xc020)";
			cip[0xC021] = "TLS_SRP_SHA_RSA_WITH_AES_256_CBC_SHA (0xc021)";
			cip[0xC022] = "TLS_SRP_SHA_DSS_WITH_AES_256_CBC_SHA (0xc022)";
			cip[0xC023] = "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256 (0xc023)";
			cip[0xC024] = "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384 (0xc024)";
			cip[0xC025] = "TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA256 (0xc025)";
			cip[0xC026] = "TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA384 (0xc026)";
			cip[0xC027] = "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256 (0xc027)";
			cip[0xC028] = "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA384 (0xc028)";
			cip[0xC029] = "TLS_ECDH_RSA_WITH_AES_128_CBC_SHA256 (0xc029)";
			cip[0xC02A] = "TLS_ECDH_RSA_WITH_AES_256_CBC_SHA384 (0xc02a)";
			cip[0xC02B] = "TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256 (0xc02b)";
			cip[0xC02C] = "TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384 (0xc02c)";
			cip[0xC02D] = "TLS_ECDH_ECDSA_WITH_AES_128_GCM_SHA256 (0xc02d)";
			cip[0xC02E] = "TLS_ECDH_ECDSA_WITH_AES_256_GCM_SHA384 (0xc02e)";
			cip[0xC02f] = "TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256 (0xc02f)";
			cip[0xC030] = "TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384 (0xc030)";
			cip[0xC031] = "TLS_ECDH_RSA_WITH_AES_128_GCM_SHA256 (0xc031)";
			cip[0xC032] = "TLS_ECDH_RSA_WITH_AES_256_GCM_SHA384 (0xc032)";
			cip[0xC033] = "TLS_ECDHE_PSK_WITH_RC4_128_SHA (0xc033)";
			cip[0xC034] = "TLS_ECDHE_PSK_WITH_3DES_EDE_CBC_SHA (0xc034)";
			cip[0xC035] = "TLS_ECDHE_PSK_WITH_AES_128_CBC_SHA (0xc035)";
			cip[0xC036] = "TLS_ECDHE_PSK_WITH_AES_256_CBC_SHA (0xc036)";
			cip[0xC037] = "TLS_ECDHE_PSK_WITH_AES_128_CBC_SHA256 (0xc037)";
			cip[0xC038] = "TLS_ECDHE_PSK_WITH_AES_256_CBC_SHA384 (0xc038)";
			cip[0xC039] = "TLS_ECDHE_PSK_WITH_NULL_SHA (0xc039)";
			cip[0xC03A] = "TLS_ECDHE_PSK_WITH_NULL_SHA256 (0xc03a)";
			cip[0xC03B] = "TLS_ECDHE_PSK_WITH_NULL_SHA384 (0xc03b)";
			cip[0xC03C] = "TLS_RSA_WITH_ARIA_128_CBC_SHA256 (0xc03c)";
			cip[0xC03D] = "TLS_RSA_WITH_ARIA_256_CBC_SHA384 (0xc03d)";
			cip[0xC03E] = "TLS_DH_DSS_WITH_ARIA_128_CBC_SHA256 (0xc03e)";
			cip[0xC03F] = "TLS_DH_DSS_WITH_ARIA_256_CBC_SHA384 (0xc03f)";
			cip[0xC040] = "TLS_DH_RSA_WITH_ARIA_128_CBC_SHA256 (0xc040)";
			cip[0xC041] = "TLS_DH_RSA_WITH_ARIA_256_CBC_SHA384 (0xc041)";
			cip[0xC042] = "TLS_DHE_DSS_WITH_ARIA_128_CBC_SHA256 (0xc042)";
			cip[0xC043] = "TLS_DHE_DSS_WITH_ARIA_256_CBC_SHA384 (0xc043)";
			cip[0xC044] = "TLS_DHE_RSA_WITH_ARIA_128_CBC_SHA256 (0xc044)";
			cip[0xC045] = "TLS_DHE_RSA_WITH_ARIA_256_CBC_SHA384 (0xc045)";
			cip[0xC046] = "TLS_DH_anon_WITH_ARIA_128_CBC_SHA256 (0xc046)";
			cip[0xC047] = "TLS_DH_anon_WITH_ARIA_256_CBC_SHA384 (0xc047)";
			cip[0xC048] = "TLS_ECDHE_ECDSA_WITH_ARIA_128_CBC_SHA256 (0xc048)";
			cip[0xC049] = "TLS_ECDHE_ECDSA_WITH_ARIA_256_CBC_SHA384 (0xc049)";
			cip[0xC04A] = "TLS_ECDH_ECDSA_WITH_ARIA_128_CBC_SHA256 (0xc04a)";
			cip[0xC04B] = "TLS_ECDH_ECDSA_WITH_ARIA_256_CBC_SHA384 (0xc04b)";
			cip[0xC04C] = "TLS_ECDHE_RSA_WITH_ARIA_128_CBC_SHA256 (0xc04c)";
			cip[0xC04D] = "TLS_ECDHE_RSA_WITH_ARIA_256_CBC_SHA384 (0xc04d)";
			cip[0xC04E] = "TLS_ECDH_RSA_WITH_ARIA_128_CBC_SHA256 (0xc04e)";
			cip[0xC04F] = "TLS_ECDH_RSA_WITH_ARIA_256_CBC_SHA384 (0xc04f)";
			cip[0xC050] = "TLS_RSA_WITH_ARIA_128_GCM_SHA256 (0xc050)";
			cip[0xC051] = "TLS_RSA_WITH_ARIA_256_GCM_SHA384 (0xc051)";
			cip[0xC052] = "TLS_DHE_RSA_WITH_ARIA_128_GCM_SHA256 (0xc052)";
			cip[0xC053] = "TLS_DHE_RSA_WITH_ARIA_256_GCM_SHA384 (0xc053)";
			cip[0xC054] = "TLS_DH_RSA_WITH_ARIA_128_GCM_SHA256 (0xc054)";
			cip[0xC055] = "TLS_DH_RSA_WITH_ARIA_256_GCM_SHA384 (0xc055)";
			cip[0xC056] = "TLS_DHE_DSS_WITH_ARIA_128_GCM_SHA256 (0xc056)";
			cip[0xC057] = "TLS_DHE_DSS_WITH_ARIA_256_GCM_SHA384 (0xc057)";
			cip[0xC058] = "TLS_DH_DSS_WITH_ARIA_128_GCM_SHA256 (0xc058)";
			cip[0xC059] = "TLS_DH_DSS_WITH_ARIA_256_GCM_SHA384 (0xc059)";
			cip[0xC05A] = "TLS_DH_anon_WITH_ARIA_128_GCM_SHA256 (0xc05a)";
			cip[0xC05B] = "TLS_DH_anon_WITH_ARIA_256_GCM_SHA384 (0xc05b)";
			cip[0xC05C] = "TLS_ECDHE_ECDSA_WITH_ARIA_128_GCM_SHA256 (0xc05c)";
			cip[0xC05D] = "TLS_ECDHE_ECDSA_WITH_ARIA_256_GCM_SHA384 (0xc05d)";
			cip[0xC05E] = "TLS_ECDH_ECDSA_WITH_ARIA_128_GCM_SHA256 (0xc05e)";
			cip[0xC05F] = "TLS_ECDH_ECDSA_WITH_ARIA_256_GCM_SHA384 (0xc05f)";
			cip[0xC060] = "TLS_ECDHE_RSA_WITH_ARIA_128_GCM_SHA256 (0xc060)";
			cip[0xC061] = "TLS_ECDHE_RSA_WITH_ARIA_256_GCM_SHA384 (0xc061)";
			cip[0xC062] = "TLS_ECDH_RSA_WITH_ARIA_128_GCM_SHA256 (0xc062)";
			cip[0xC063] = "TLS_ECDH_RSA_WITH_ARIA_256_GCM_SHA384 (0xc063)";
			cip[0xC064] = "TLS_PSK_WITH_ARIA_128_CBC_SHA256 (0xc064)";
			cip[0xC065] = "TLS_PSK_WITH_ARIA_256_CBC_SHA384 (0xc065)";
			cip[0xC066] = "TLS_DHE_PSK_WITH_ARIA_128_CBC_SHA256 (0xc066)";
			cip[0xC067] = "TLS_DHE_PSK_WITH_ARIA_256_CBC_SHA384 (0xc067)";
			cip[0xC068] = "TLS_RSA_PSK_WITH_ARIA_128_CBC_SHA256 (0xc068)";
			cip[0xC069] = "TLS_RSA_PSK_WITH_ARIA_256_CBC_SHA384 (0xc069)";
			cip[0xC06A] = "TLS_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06a)";
			cip[0xC06B] = "TLS_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06b)";
			cip[0xC06C] = "TLS_DHE_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06c)";
			cip[0xC06D] = "TLS_DHE_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06d)";
			cip[0xC06E] = "TLS_RSA_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06e)";
			cip[0xC06F] = "TLS_RSA_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06f)";
			cip[0xC070] = "TLS_ECDHE_PSK_WITH_ARIA_128_CBC_SHA256 (0xc070)";
			cip[0xC071] = "TLS_ECDHE_PSK_WITH_ARIA_256_CBC_SHA384 (0xc071)";
			cip[0xC072] = "TLS_ECDHE_ECDSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc072)";
			cip[0xC073] = "TLS_ECDHE_ECDSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc073)";
			cip[0xC074] = "TLS_ECDH_ECDSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc074)";
			cip[0xC075] = "TLS_ECDH_ECDSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc075)";
			cip[0xC076] = "TLS_ECDHE_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc076)";
			cip[0xC077] = "TLS_ECDHE_RSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc077)";
			cip[0xC078] = "TLS_ECDH_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc078)";
			cip[0xC079] = "TLS_ECDH_RSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc079)";
			cip[0xC07A] = "TLS_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07a)";
			cip[0xC07B] = "TLS_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07b)";
			cip[0xC07C] = "TLS_DHE_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07c)";
			cip[0xC07D] = "TLS_DHE_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07d)";
			cip[0xC07E] = "TLS_DH_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07e)";
			cip[0xC07F] = "TLS_DH_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07f)";
			cip[0xC080] = "TLS_DHE_DSS_WITH_CAMELLIA_128_GCM_SHA256 (0xc080)";
			cip[0xC081] = "TLS_DHE_DSS_WITH_CAMELLIA_256_GCM_SHA384 (0xc081)";
			cip[0xC082] = "TLS_DH_DSS_WITH_CAMELLIA_128_GCM_SHA256 (0xc082)";
			cip[0xC083] = "TLS_DH_DSS_WITH_CAMELLIA_256_GCM_SHA384 (0xc083)";
			cip[0xC084] = "TLS_DH_anon_WITH_CAMELLIA_128_GCM_SHA256 (0xc084)";
			cip[0xC085] = "TLS_DH_anon_WITH_CAMELLIA_256_GCM_SHA384 (0xc085)";
			cip[0xC086] = "TLS_ECDHE_ECDSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc086)";
			cip[0xC087] = "TLS_ECDHE_ECDSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc087)";
			cip[0xC088] = "TLS_ECDH_ECDSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc088)";
			cip[0xC089] = "TLS_ECDH_ECDSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc089)";
			cip[0xC08A] = "TLS_ECDHE_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc08a)";
			cip[0xC08B] = "TLS_ECDHE_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc08b)";
			cip[0xC08C] = "TLS_ECDH_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc08c)";
			cip[0xC08D] = "TLS_ECDH_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc08d)";
			cip[0xC08E] = "TLS_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc08e)";
			cip[0xC08F] = "TLS_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc08f)";
			cip[0xC090] = "TLS_DHE_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc090)";
			cip[0xC091] = "TLS_DHE_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc091)";
			cip[0xC092] = "TLS_RSA_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc092)";
			cip[0xC093] = "TLS_RSA_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc093)";
			cip[0xC094] = "TLS_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc094)";
			cip[0xC095] = "TLS_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc095)";
			cip[0xC096] = "TLS_DHE_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc096)";
			cip[0xC097] = "TLS_DHE_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc097)";
			cip[0xC098] = "TLS_RSA_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc098)";
			cip[0xC099] = "TLS_RSA_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc099)";
			cip[0xC09A] = "TLS_ECDHE_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc09a)";
			cip[0xC09B] = "TLS_ECDHE_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc09b)";
			cip[0xC09C] = "TLS_RSA_WITH_AES_128_CCM (0xc09c)";
			cip[0xC09D] = "TLS_RSA_WITH_AES_256_CCM (0xc09d)";
			cip[0xC09E] = "TLS_DHE_RSA_WITH_AES_128_CCM (0xc09e)";
			cip[0xC09F] = "TLS_DHE_RSA_WITH_AES_256_CCM (0xc09f)";
			cip[0xC0A0] = "TLS_RSA_WITH_AES_128_CCM_8 (0xc0a0)";
			cip[0xC0A1] = "TLS_RSA_WITH_AES_256_CCM_8 (0xc0a1)";
			cip[0xC0A2] = "TLS_DHE_RSA_WITH_AES_128_CCM_8 (0xc0a2)";
			cip[0xC0A3] = "TLS_DHE_RSA_WITH_AES_256_CCM_8 (0xc0a3)";
			cip[0xC0A4] = "TLS_PSK_WITH_AES_128_CCM (0xc0a4)";
			cip[0xC0A5] = "TLS_PSK_WITH_AES_256_CCM (0xc0a5)";
			cip[0xC0A6] = "TLS_DHE_PSK_WITH_AES_128_CCM (0xc0a6)";
			cip[0xC0A7] = "TLS_DHE_PSK_WITH_AES_256_CCM (0xc0a7)";
			cip[0xC0A8] = "TLS_PSK_WITH_AES_128_CCM_8 (0xc0a8)";
			cip[0xC0A9] = "TLS_PSK_WITH_AES_256_CCM_8 (0xc0a9)";
			cip[0xC0AA] = "TLS_PSK_DHE_WITH_AES_128_CCM_8 (0xc0aa)";
			cip[0xC0AB] = "TLS_PSK_DHE_WITH_AES_256_CCM_8 (0xc0ab)";
			cip[0xC0AC] = "TLS_ECDHE_ECDSA_WITH_AES_128_CCM (0xc0ac)";
			cip[0xC0AD] = "TLS_ECDHE_ECDSA_WITH_AES_256_CCM (0xc0ad)";
			cip[0xC0AE] = "TLS_ECDHE_ECDSA_WITH_AES_128_CCM_8 (0xc0ae)";
			cip[0xC0AF] = "TLS_ECDHE_ECDSA_WITH_AES_256_CCM_8 (0xc0af)";

			cip[0xCC13] = "TLS_ECDHE_RSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc13)";
			cip[0xCC14] = "TLS_ECDHE_ECDSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc14)";
			cip[0xCC15] = "TLS_DHE_RSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc15)";

			cip[0xFEFE] = "SSL_RSA_FIPS_WITH_DES_CBC_SHA (0xfefe)";
			cip[0xFEFF] = "SSL_RSA_FIPS_WITH_3DES_EDE_CBC_SHA (0xfeff)";
			cip[0xFFE0] = "SSL_RSA_FIPS_WITH_3DES_EDE_CBC_SHA (0xffe0)";
			cip[0xFFE1] = "SSL_RSA_FIPS_WITH_DES_CBC_SHA (0xffe1)";

			// SSL v2 cipher suites
			cip[0x010080] = "SSL2_RC4_128_WITH_MD5 (0x010080)";
			// Ids from here through 0x0700C0 have bits in 0x00FF0000, the same mask the
			// constructor uses to keep a suite out of registeredSuites.
			cip[0x020080] = "SSL2_RC4_128_EXPORT40_WITH_MD5 (0x020080)";
			cip[0x030080] = "SSL2_RC2_128_CBC_WITH_MD5 (0x030080)";
			cip[0x040080] = "SSL2_RC2_128_CBC_EXPORT40_WITH_MD5 (0x040080)";
			cip[0x050080] = "SSL2_IDEA_128_CBC_WITH_MD5 (0x050080)";
			cip[0x060040] = "SSL2_DES_64_CBC_WITH_MD5 (0x060040)";
			cip[0x0700C0] = "SSL2_DES_192_EDE3_CBC_WITH_MD5 (0x0700c0)";

			// TLS 1.3 cipher suites
			cip[0x1301] = "TLS_AES_128_GCM_SHA256 (0x1301)";
			cip[0x1302] = "TLS_AES_256_GCM_SHA384 (0x1302)";
			cip[0x1303] = "TLS_CHACHA20_POLY1305_SHA256 (0x1303)";
			cip[0x1304] = "TLS_AES_256_GCM_SHA384 (0x1304)";
			cip[0x1305] = "TLS_AES_128_GCM_SHA256 (0x1305)";

			return cip;
		}

		/// <summary>
		/// Field order below is registration order, and so the order V returns for '*'; moving a
		/// field changes the preference list. This suite has key-exchange code 0, so S returns null
		/// and DB, DG, Dn and Do are all false. b can pick it only through allowTls13 with a
		/// certificate.
		/// </summary>
		internal static CLS s = new CLS("TLS_AES_128_GCM_SHA256", 0x1301, 0, 3,
			"AES-GCM",
			128, 0x01, 0, 772, true);

		internal static CLS clp = new CLS("TLS_AES_256_GCM_SHA384", 0x1302, 0, 4,
			"AES-GCM",
			256, 0x02, 0, 772, true);

		/// <summary>
		/// Arguments in order: name, id, key-exchange code, MAC code, cipher name, key bits, PRF
		/// code, verify-data length, minVersion, register. minVersion 771 keeps it out of V
		/// whenever maxVersion is below 771.
		/// </summary>
		internal static CLS m = new CLS("TLS_DHE_RSA_WITH_AES_256_CBC_SHA256", 0x006B,
			7, 3,
			"AES",
			256, 0x01, 12, 771, true);

		internal static CLS K = new CLS("TLS_DHE_DSS_WITH_AES_256_CBC_SHA256", 0x006A,
			5, 3,
			"AES",
			256, 0x01, 12, 771, true);

		/// <summary>
		/// The eight-argument constructor registers it with minVersion 0x300.
		/// </summary>
		internal static CLS u = new CLS("TLS_DHE_RSA_WITH_AES_256_CBC_SHA", 0x0039, 7,
			2,
			"AES",
			256, 0x01, 12);

		internal static CLS clq = new CLS("TLS_DHE_DSS_WITH_AES_256_CBC_SHA", 0x0038, 5,
			2, "AES",
			256, 0x01, 12);

		internal static CLS clr = new CLS("TLS_DHE_RSA_WITH_AES_128_CBC_SHA256", 0x0067, 7,
			3, "AES",
			128, 0x01, 12, 771, true);

		internal static CLS cls = new CLS("TLS_DHE_DSS_WITH_AES_128_CBC_SHA256", 0x0040, 5,
			3, "AES",
			128, 0x01, 12, 771, true);

		internal static CLS y = new CLS("TLS_DHE_RSA_WITH_AES_128_CBC_SHA", 0x0033, 7, 2,
			"AES", 128, 0x01, 12);

		internal static CLS r = new CLS("TLS_DHE_DSS_WITH_AES_128_CBC_SHA", 0x0032, 5, 2,
			"AES", 128, 0x01, 12);

		internal static CLS clt = new CLS("TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA", 0x0016, 7,
			2,
			"3DES", 192, 0x01, 12);

		internal static CLS clu = new CLS("TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA", 0x0013, 5,
			2, "3DES",
			192, 0x01, 12);

		internal static CLS i = new CLS("TLS_DHE_RSA_WITH_DES_CBC_SHA", 0x0015, 7, 2,
			"DES", 64, 0x01,
			12);

		internal static CLS clv = new CLS("TLS_DHE_DSS_WITH_DES_CBC_SHA", 0x0012, 5, 2,
			"DES", 64, 0x01,
			12);

		/// <summary>
		/// Export suite with code 6: 40 key bits give keyLength 5, while p returns 8 because the
		/// cipher is 'DES'.
		/// </summary>
		internal static CLS D = new CLS("TLS_DHE_DSS_EXPORT_WITH_DES40_CBC_SHA", 0x0011,
			6, 2, "DES",
			40, 0x01, 12);

		internal static CLS clw = new CLS("TLS_DHE_RSA_EXPORT_WITH_DES40_CBC_SHA", 0x0014,
			8, 2, "DES",
			40, 0x01, 12);

		internal static CLS clx = new CLS("TLS_RSA_WITH_AES_256_CBC_SHA256", 0x003D, 1,
			3,
			"AES",
			256, 0x01, 12, 771, true);

		/// <summary>
		/// Registered under the upper-case ANON name, so FindByName matches
		/// 'TLS_DH_ANON_WITH_AES_256_CBC_SHA256' but not the 'anon' spelling used in the name
		/// table.
		/// </summary>
		internal static CLS x = new CLS("TLS_DH_ANON_WITH_AES_256_CBC_SHA256", 0x006D,
			9, 3,
			"AES",
			256, 0x01, 12, 771, true);

		internal static CLS cly = new CLS("TLS_RSA_WITH_AES_256_CBC_SHA", 0x0035, 1, 2,
			"AES", 256, 0x01,
			12);

		internal static CLS clz = new CLS("TLS_DH_ANON_WITH_AES_256_CBC_SHA", 0x003A, 9,
			2, "AES",
			256, 0x01, 12);

		internal static CLS cma = new CLS("TLS_RSA_WITH_AES_128_CBC_SHA256", 0x003C, 1,
			3,
			"AES",
			128, 0x01, 12, 771, true);

		internal static CLS cmb = new CLS("TLS_DH_ANON_WITH_AES_128_CBC_SHA256", 0x006C,
			9, 3,
			"AES",
			128, 0x01, 12, 771, true);

		internal static CLS n = new CLS("TLS_RSA_WITH_AES_128_CBC_SHA", 0x002F, 1, 2,
			"AES", 128, 0x01,
			12);

		internal static CLS e = new CLS("TLS_DH_ANON_WITH_AES_128_CBC_SHA", 0x0034, 9,
			2, "AES",
			128, 0x01, 12);

		internal static CLS j = new CLS("TLS_RSA_WITH_3DES_EDE_CBC_SHA", 0x000A, 1, 2,
			"3DES", 192,
			0x01, 12);

		internal static CLS cmc = new CLS("TLS_DH_ANON_WITH_3DES_EDE_CBC_SHA", 0x001B,
			9, 2, "3DES",
			192, 0x01, 12);

		internal static CLS ws = new CLS("TLS_RSA_WITH_DES_CBC_SHA", 0x0009, 1, 2,
			"DES", 64, 0x01,
			12);

		internal static CLS ww = new CLS("TLS_DH_ANON_WITH_DES_CBC_SHA", 0x001A, 9, 2,
			"DES", 64, 0x01,
			12);

		internal static CLS wm = new CLS("TLS_RSA_EXPORT_WITH_DES40_CBC_SHA", 0x0008, 2,
			2, "DES",
			40, 0x01, 12);

		/// <summary>
		/// Uses the lower-case 'anon' spelling. g upper-cases this name and FindByName does not, so
		/// names needs a different spelling for each to match.
		/// </summary>
		internal static CLS wK = new CLS("TLS_DH_anon_EXPORT_WITH_DES40_CBC_SHA", 0x0019,
			10, 2, "DES",
			40, 0x01, 12);

		/// <summary>
		/// MAC code 1, which makes Dw and DF return their 48-byte tables for this suite.
		/// </summary>
		internal static CLS wu = new CLS("TLS_RSA_WITH_RC4_128_MD5", 0x0004, 1, 1,
			"RC4", 128, 0x01,
			12);

		internal static CLS wV = new CLS("TLS_RSA_WITH_RC4_128_SHA", 0x0005, 1, 2,
			"RC4", 128, 0x01,
			12);

		internal static CLS wg = new CLS("TLS_DH_anon_WITH_RC4_128_MD5", 0x0018, 9,
			1, "RC4", 128,
			0x01, 12);

		/// <summary>
		/// Ids from here on are written in decimal, 156 being 0x009C. J uses the block size for
		/// these suites rather than 12, since only 0x1301 and 0x1302 are special-cased.
		/// </summary>
		internal static CLS wQ = new CLS("TLS_RSA_WITH_AES_128_GCM_SHA256", 156, 1,
			3,
			"AES-GCM",
			128, 0x01, 12, 771, true);

		/// <summary>
		/// Uses MAC code 4 and PRF code 0x02, like the other 256-bit GCM suites; b(int) hands out
		/// the PRF code only for versions it accepts.
		/// </summary>
		internal static CLS wy = new CLS("TLS_RSA_WITH_AES_256_GCM_SHA384", 157, 1,
			4,
			"AES-GCM",
			256, 0x02, 12, 771, true);

		internal static CLS wr = new CLS("TLS_DHE_RSA_WITH_AES_128_GCM_SHA256", 158,
			7, 3,
			"AES-GCM", 128, 0x01, 12, 771, true);

		internal static CLS wp = new CLS("TLS_DHE_RSA_WITH_AES_256_GCM_SHA384", 159, 7,
			4,
			"AES-GCM",
			256, 0x02, 12, 771, true);

		internal static CLS wl = new CLS("TLS_DH_RSA_WITH_AES_128_GCM_SHA256", 160, 4,
			3,
			"AES-GCM", 128,
			0x01, 12, 771, true);

		internal static CLS wi = new CLS("TLS_DH_RSA_WITH_AES_256_GCM_SHA384", 161, 4,
			4,
			"AES-GCM",
			256, 0x02, 12, 771, true);

		internal static CLS wA = new CLS("TLS_DHE_DSS_WITH_AES_128_GCM_SHA256", 162, 5,
			3,
			"AES-GCM",
			128, 0x01, 12, 771, true);

		internal static CLS wD = new CLS("TLS_DHE_DSS_WITH_AES_256_GCM_SHA384", 163, 5,
			4,
			"AES-GCM",
			256, 0x02, 12, 771, true);

		internal static CLS wF = new CLS("TLS_DH_DSS_WITH_AES_128_GCM_SHA256", 164, 3,
			3,
			"AES-GCM", 128,
			0x01, 12, 771, true);

		internal static CLS wO = new CLS("TLS_DH_DSS_WITH_AES_256_GCM_SHA384", 165, 3,
			4,
			"AES-GCM",
			256, 0x02, 12, 771, true);

		internal static CLS wx = new CLS("TLS_DH_anon_WITH_AES_128_GCM_SHA256", 166, 9,
			3,
			"AES-GCM",
			128, 0x01, 12, 771, true);

		/// <summary>
		/// Last registered field, so it ends the list V returns for '*'. As an anonymous suite, b
		/// takes it only when excludeAnonymous is false.
		/// </summary>
		internal static CLS wb = new CLS("TLS_DH_anon_WITH_AES_256_GCM_SHA384", 167, 9,
			4,
			"AES-GCM",
			256, 0x02, 12, 771, true);
	}
}
