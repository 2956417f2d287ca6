/*
 * Wraps hashing, keyed hashing, RSA, DSA, elliptic-curve key operations, symmetric ciphers, a MAC
 * and random generation behind one object holding an integer algorithm id and a single
 * implementation object. An Init or Import method checks the request against the FIPS flags in
 * ByteConstants, records the id and picks an implementation class by provider mode (0, 1 or 2).
 * Later calls for that family cast the stored object back through a private getter, so they must
 * follow the matching Init or Import. Static helpers map names to ids and to digest, key and IV
 * sizes, and three lazily created shared instances back the static random-byte functions.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Threading;

namespace DataProvider
{
	/// <summary>
	/// One instance serves one family at a time. Another family's Init or Import replaces both
	/// fields, and calling a family method on an instance set up for a different family fails its
	/// cast with InvalidCastException.
	/// </summary>
	internal sealed class CryptoFacade
	{
		/// <summary>
		/// The typed getters below only cast the stored object. Before any Init or Import the field
		/// is null, so the cast yields null and the member call that follows throws
		/// NullReferenceException.
		/// </summary>
		private IHashState GetHashState()
		{
			return (IHashState)this.implementation;
		}

		private IHashSource GetKeyedHash()
		{
			return (IHashSource)this.implementation;
		}

		private IRsaKeyPair GetRsaKey()
		{
			return (IRsaKeyPair)this.implementation;
		}

		private IDsaKeyPair GetDsaKey()
		{
			return (IDsaKeyPair)this.implementation;
		}

		private IKeyWrapper GetKeyWrapper()
		{
			return (IKeyWrapper)this.implementation;
		}

		private ISymmetricCipher GetCipher()
		{
			return (ISymmetricCipher)this.implementation;
		}

		private MacProvider GetMac()
		{
			return (MacProvider)this.implementation;
		}

		private RandomNumberGenerator GetRandom()
		{
			return (RandomNumberGenerator)this.implementation;
		}

		/// <summary>
		/// An id of -1 with a null implementation is the unset state that IsUnset tests and that
		/// the shared random instances rely on for lazy setup.
		/// </summary>
		public CryptoFacade()
		{
			this.algorithmId = -1;
			this.implementation = null;
		}

		/// <summary>
		/// Either field alone marks the instance unset, so an InitRandomGenerator call that sets
		/// the id but leaves the implementation null still reads as unset.
		/// </summary>
		public bool IsUnset()
		{
			return this.algorithmId == -1 || this.implementation == null;
		}

		/// <summary>
		/// True only for ids 15 (aes-gcm) and 16 (chacha20-poly1305), as mapped in
		/// GetSymmetricAlgorithmId.
		/// </summary>
		public bool IsNotAuthenticatedCipher()
		{
			return this.algorithmId >= 15 && this.algorithmId <= 16;
		}

		public int GetAlgorithmId()
		{
			return this.algorithmId;
		}

		/// <summary>
		/// Resets the current operation by id range: 17 RSA, 18 DSA, 22 elliptic-curve, 23 to 45
		/// the plain hashes, 46 to 52 the keyed hashes. Symmetric, MAC and random ids fall through
		/// with nothing done. A CryptographicException from the reset is swallowed, so callers such
		/// as ComputeHashFinal always carry on.
		/// </summary>
		public void TryCompleteOperation()
		{
			try
			{
				if (this.algorithmId == 17)
				{
					this.GetRsaKey().ClearKey();
				}
				else if (this.algorithmId == 18)
				{
					this.GetDsaKey().Reset();
				}
				else if (this.algorithmId == 22)
				{
					this.GetKeyWrapper().ResetKey();
				}
				else if (this.algorithmId >= 23 && this.algorithmId <= 45)
				{
					this.GetHashState().ResetHash();
				}
				else if (this.algorithmId >= 46 && this.algorithmId <= 52)
				{
					this.GetKeyedHash().Reset();
				}
			}
			catch (CryptographicException)
			{
			}
		}

		/// <summary>
		/// When FipsMode is set, most Init, Import and Generate methods ignore the requested
		/// provider mode and take their FIPS path; InitHashWithMode with mode 1 is the one case
		/// that still picks its own class.
		/// </summary>
		public static bool IsFipsEnabled()
		{
			return ByteConstants.FipsMode;
		}

		/// <summary>
		/// ProviderMode 1 makes the parameterless Init, Import and Generate methods request
		/// provider mode 2; any other value makes them request mode 0.
		/// </summary>
		public static bool IsFipsSelected()
		{
			return ByteConstants.ProviderMode == 1;
		}

		/// <summary>
		/// Uses a throwaway instance with the default provider mode. Any exception, validation
		/// failures included, surfaces wrapped in ArchiveException.
		/// </summary>
		public static byte[] ComputeHashOneShot(string a, byte[] f)
		{
			CryptoFacade cryptoFacade = new CryptoFacade();
			byte[] result;
			try
			{
				cryptoFacade.InitHash(a);
				cryptoFacade.AppendHashData(f, true);
				result = cryptoFacade.GetHashResult();
			}
			catch (Exception ex)
			{
				throw new ArchiveException(ex);
			}
			return result;
		}

		public byte[] GetHashResult()
		{
			return this.GetHashState().GetHashValue();
		}

		public void InitHash(string a)
		{
			this.InitHashWithMode(a, CryptoFacade.IsFipsSelected() ? 2 : 0);
		}

		/// <summary>
		/// Validation runs before anything is assigned, so a rejected name leaves the id and
		/// implementation unchanged. Mode 1 picks CngHashAlgorithm even when FIPS is enabled.
		/// Otherwise FIPS or mode 2 picks HashAlgorithmWrapper and mode 0 picks HashComputer, and
		/// any other mode throws. The implementation receives the lowercased name.
		/// </summary>
		public void InitHashWithMode(string a, int f)
		{
			string text = a.ToLower(CultureInfo.InvariantCulture);
			this.ValidateHashAlgorithm(text, f);
			this.algorithmId = CryptoFacade.GetHashAlgorithmId(text);
			if (f == 1)
			{
				this.implementation = new CngHashAlgorithm();
			}
			else if (CryptoFacade.IsFipsEnabled() || f == 2)
			{
				this.implementation = new HashAlgorithmWrapper();
			}
			else
			{
				if (f != 0)
				{
					throw new CryptographicException("Unsupported provider.");
				}
				this.implementation = new HashComputer();
			}
			this.GetHashState().SetHashAlgorithm(text);
		}

		/// <summary>
		/// TryCompleteOperation runs first, so earlier hash state is reset before a is appended and
		/// the value is read.
		/// </summary>
		public byte[] ComputeHashFinal(byte[] a)
		{
			this.TryCompleteOperation();
			this.AppendHashData(a, true);
			return this.GetHashResult();
		}

		public void AppendHashData(byte[] a, bool f)
		{
			this.AppendHashDataRange(a, 0, a.Length, f);
		}

		public void AppendHashDataRange(byte[] a, int f, int i, bool t)
		{
			this.GetHashState().AppendData(a, f, i, t);
		}

		/// <summary>
		/// Builds a new facade holding the same id and whatever CloneHash returns. Calling it on an
		/// instance not set up by InitHash fails the cast.
		/// </summary>
		public CryptoFacade CloneHashState()
		{
			return new CryptoFacade
			{
				algorithmId = this.algorithmId,
				implementation = this.GetHashState().CloneHash()
			};
		}

		/// <summary>
		/// Unknown names are always rejected. With FIPS enabled only sha1, sha256, sha384 and
		/// sha512 (ids 23, 25, 30, 27) pass. Without FIPS, provider mode 2 also lets md5 (24)
		/// through, and every other mode accepts any known name.
		/// </summary>
		private void ValidateHashAlgorithm(string a, int f)
		{
			int num = CryptoFacade.GetHashAlgorithmId(a);
			if (num == -1)
			{
				throw new CryptographicException("Could not create hash algorithm: \"" + a + "\" not supported.");
			}
			if (CryptoFacade.IsFipsEnabled())
			{
				if (num != 23 && num != 25 && num != 30 && num != 27)
				{
					throw new CryptographicException("Hash algorithm \"" + a + "\" is not supported in FIPS compliance mode.");
				}
			}
			else if (f == 2 && num != 23 && num != 25 && num != 30 && num != 27 && num != 24)
			{
				throw new CryptographicException("Could not create hash algorithm: \"" + a + "\" not supported.");
			}
		}

		/// <summary>
		/// Example: "SHA-256" maps to id 25 and gives 32 bytes. An unknown name maps to -1, which
		/// in turn returns -1.
		/// </summary>
		public static int GetHashSizeByName(string a)
		{
			return CryptoFacade.GetHashSizeById(CryptoFacade.GetHashAlgorithmId(a));
		}

		/// <summary>
		/// Digest lengths in bytes by hash id; for example, 23 (sha1) gives 20 and 30 (sha384)
		/// gives 48. Any id outside the table, -1 included, gives -1.
		/// </summary>
		public static int GetHashSizeById(int a)
		{
			switch (a)
			{
			case 23:
				return 20;
			case 24:
				return 16;
			case 25:
				return 32;
			case 26:
				return 28;
			case 27:
				return 64;
			case 28:
				return 28;
			case 29:
				return 32;
			case 30:
				return 48;
			case 35:
				return 28;
			case 36:
				return 32;
			case 37:
				return 48;
			case 38:
				return 64;
			case 41:
				return 28;
			case 42:
				return 32;
			case 43:
				return 48;
			case 44:
				return 64;
			case 39:
				return 32;
			case 40:
				return 64;
			case 32:
				return 16;
			case 33:
				return 16;
			case 34:
				return 36;
			case 45:
				return 64;
			case 31:
				return 20;
			default:
				return -1;
			}
		}

		/// <summary>
		/// Keyed-hash counterpart of ComputeHashOneShot: algorithm a, key f and data i, using the
		/// default provider mode, with every exception wrapped in ArchiveException.
		/// </summary>
		public static byte[] ComputeKeyedHashOneShot(string a, byte[] f, byte[] i)
		{
			CryptoFacade cryptoFacade = new CryptoFacade();
			byte[] result;
			try
			{
				cryptoFacade.InitKeyedHash(a, f);
				cryptoFacade.AppendKeyedHashData(i, true);
				result = cryptoFacade.GetKeyedHashResult();
			}
			catch (Exception ex)
			{
				throw new ArchiveException(ex);
			}
			return result;
		}

		public byte[] GetKeyedHashResult()
		{
			return this.GetKeyedHash().GetHash();
		}

		public void InitKeyedHash(string a, byte[] f)
		{
			this.InitKeyedHashWithMode(a, f, CryptoFacade.IsFipsSelected() ? 2 : 0);
		}

		/// <summary>
		/// Only two classes exist here: HmacWrapper for FIPS or mode 2 and KeyedHashComputer for
		/// mode 0. With FIPS off, mode 1 or any other value throws Unsupported provider.
		/// SelectAlgorithm receives the caller's original name a, not the lowercased copy used to
		/// find the id.
		/// </summary>
		public void InitKeyedHashWithMode(string a, byte[] f, int i)
		{
			string text = a.ToLower(CultureInfo.InvariantCulture);
			this.ValidateKeyedHashAlgorithm(text, i);
			this.algorithmId = CryptoFacade.GetKeyedHashAlgorithmId(text);
			if (CryptoFacade.IsFipsEnabled() || i == 2)
			{
				this.implementation = new HmacWrapper();
			}
			else
			{
				if (i != 0)
				{
					throw new CryptographicException("Unsupported provider.");
				}
				this.implementation = new KeyedHashComputer();
			}
			this.GetKeyedHash().SelectAlgorithm(a, f);
		}

		public void AppendKeyedHashData(byte[] a, bool f)
		{
			this.AppendKeyedHashDataRange(a, 0, a.Length, f);
		}

		public void AppendKeyedHashDataRange(byte[] a, int f, int i, bool t)
		{
			this.GetKeyedHash().Append(a, f, i, t);
		}

		/// <summary>
		/// The size comes from the stored id, so it only means something after InitKeyedHash; on an
		/// unset instance the -1 id returns -1.
		/// </summary>
		public int GetKeyedHashSize()
		{
			return CryptoFacade.GetKeyedHashSizeById(this.algorithmId);
		}

		/// <summary>
		/// Outside FIPS and mode 2, every known name passes. Inside them only hmacsha1, hmacsha256,
		/// hmacsha512 and hmacsha384 (46, 48, 50, 51) pass. On Windows with a major version of 5 or
		/// lower, or with a WinCE platform id, only hmacsha1 is left. Hosts that are not Windows
		/// skip the version test.
		/// </summary>
		private void ValidateKeyedHashAlgorithm(string a, int f)
		{
			int num = CryptoFacade.GetKeyedHashAlgorithmId(a);
			if (num == -1)
			{
				throw new CryptographicException("Could not create keyed hash algorithm: \"" + a + "\" not supported.");
			}
			if (!CryptoFacade.IsFipsEnabled() && f != 2)
			{
				return;
			}
			if (num != 46 && num != 48 && num != 51 && num != 50)
			{
				throw new CryptographicException("Could not create keyed hash algorithm: \"" + a + "\" not supported.");
			}
			if (!ByteConstants.IsWindows())
			{
				return;
			}
			bool flag = Environment.OSVersion.Version.Major > 5 && Environment.OSVersion.Platform != PlatformID.WinCE;
			if (flag)
			{
				return;
			}
			if (num == 48 || num == 51 || num == 50)
			{
				throw new CryptographicException("Could not create keyed hash algorithm: \"" + a + "\" not supported.");
			}
		}

		/// <summary>
		/// Tag lengths in bytes by keyed-hash id. Id 50 is hmacsha512 (64) and 51 is hmacsha384
		/// (48), matching GetKeyedHashAlgorithmId.
		/// </summary>
		public static int GetKeyedHashSizeById(int a)
		{
			switch (a)
			{
			case 46:
				return 20;
			case 47:
				return 16;
			case 48:
				return 32;
			case 49:
				return 28;
			case 50:
				return 64;
			case 51:
				return 48;
			case 52:
				return 20;
			default:
				return -1;
			}
		}

		public void ImportRsaHandle(IntPtr a)
		{
			this.ImportRsaHandleNamed(a, "");
		}

		/// <summary>
		/// The id and the CngRsaKey are set before the handle and name f are imported. If
		/// ImportPrivateKeyHandle throws, the instance already reports id 17 with that object
		/// attached.
		/// </summary>
		public void ImportRsaHandleNamed(IntPtr a, string f)
		{
			this.implementation = new CngRsaKey();
			this.algorithmId = 17;
			((CngRsaKey)this.implementation).ImportPrivateKeyHandle(a, f);
		}

		public void ImportRsaParameters(RSAParameters a)
		{
			this.ImportRsaParametersWithMode(a, CryptoFacade.IsFipsSelected() ? 2 : 0);
		}

		/// <summary>
		/// With FIPS or mode 2, a key that has P and Q but lacks any of DP, DQ or InverseQ goes to
		/// CngRsaKey. Every other key, whether public-only or full CRT, goes to RsaWrapper.
		/// Otherwise RsaEncryptor is used, so mode 1 behaves like mode 0 here.
		/// </summary>
		public void ImportRsaParametersWithMode(RSAParameters a, int f)
		{
			this.algorithmId = 17;
			if (CryptoFacade.IsFipsEnabled() || f == 2)
			{
				if (a.P == null || a.Q == null || (a.DP != null && a.DQ != null && a.InverseQ != null))
				{
					this.implementation = new RsaWrapper();
				}
				else
				{
					this.implementation = new CngRsaKey();
				}
			}
			else
			{
				this.implementation = new RsaEncryptor();
			}
			this.GetRsaKey().ImportParameters(a);
		}

		public byte[] RsaEncrypt(byte[] a)
		{
			return this.RsaEncryptWithParams(a, false, null, null, null);
		}

		/// <summary>
		/// The extra checks only run when FIPS is enabled and f is set. Both hash names must pass
		/// ValidateRsaHashName, and a non-empty i or a hash other than SHA1 forces the switch to
		/// CngRsaKey, which throws on hosts that are not Windows. On that path i, t and u must be
		/// non-null, since i's length and ToUpper on t and u are read. RsaEncrypt passes f false
		/// and skips all of this.
		/// </summary>
		public byte[] RsaEncryptWithParams(byte[] a, bool f, byte[] i, string t, string u)
		{
			if (CryptoFacade.IsFipsEnabled() && f)
			{
				CryptoFacade.ValidateRsaHashName(t);
				CryptoFacade.ValidateRsaHashName(u);
				if (i.Length > 0 || !t.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1") || !u.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1"))
				{
					if (!this.EnsureCngRsaKey())
					{
						if (i.Length > 0)
						{
							throw new CryptographicException("RSA error: Could not encrypt with RSA: OAEP parameters are not supported in .NET FIPS mode.");
						}
						throw new CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
					}
				}
			}
			return this.GetRsaKey().DecryptData(a, f, i, t, u);
		}

		public byte[] RsaDecrypt(byte[] a)
		{
			return this.RsaDecryptWithParams(a, false, null, null, null);
		}

		/// <summary>
		/// Same FIPS gate as RsaEncryptWithParams, applied before the key object is called.
		/// </summary>
		public byte[] RsaDecryptWithParams(byte[] a, bool f, byte[] i, string t, string u)
		{
			if (CryptoFacade.IsFipsEnabled() && f)
			{
				CryptoFacade.ValidateRsaHashName(t);
				CryptoFacade.ValidateRsaHashName(u);
				if (i.Length > 0 || !t.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1") || !u.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1"))
				{
					if (!this.EnsureCngRsaKey())
					{
						if (i.Length > 0)
						{
							throw new CryptographicException("RSA error: Could not encrypt with RSA: OAEP parameters are not supported in .NET FIPS mode.");
						}
						throw new CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
					}
				}
			}
			return this.GetRsaKey().EncryptData(a, f, i, t, u);
		}

		/// <summary>
		/// Passes the hash name as both f and t, with i false and u set to -1.
		/// </summary>
		public byte[] RsaSignHash(byte[] a, string f)
		{
			return this.RsaSignWithParams(a, f, false, f, -1);
		}

		/// <summary>
		/// In FIPS mode the key must be at least 2048 bits as measured by GetRsaKeySize. After
		/// that, PSS (i) or any hash other than SHA1 requires the CngRsaKey switch. Outside FIPS no
		/// check runs and every argument passes straight through.
		/// </summary>
		public byte[] RsaSignWithParams(byte[] a, string f, bool i, string t, int u)
		{
			if (CryptoFacade.IsFipsEnabled())
			{
				if (this.GetRsaKeySize() < 2048)
				{
					throw new CryptographicException(string.Concat(new object[]
					{
						"RSA error: Could not generate signature: FIPS mode requires that the RSA modulus size for signature generation must be 2048 bits or more, but the size is only ",
						this.GetRsaKeySize(),
						" bits."
					}));
				}
				CryptoFacade.ValidateRsaHashName(f);
				if (i || !f.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1"))
				{
					if (!this.EnsureCngRsaKey())
					{
						if (i)
						{
							throw new CryptographicException("RSA error: RSA PSS is not supported in FIPS mode.");
						}
						throw new CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
					}
				}
			}
			return this.GetRsaKey().SignHash(a, f, i, t, u);
		}

		public bool RsaVerifyHash(byte[] a, byte[] f, string i)
		{
			return this.RsaVerifyWithParams(a, f, i, false, i, -1, true);
		}

		/// <summary>
		/// Verification has no key-size floor, unlike signing; only the hash-name check and the PSS
		/// (t) check apply in FIPS mode.
		/// </summary>
		public bool RsaVerifyWithParams(byte[] a, byte[] f, string i, bool t, string u, int w, bool z)
		{
			if (CryptoFacade.IsFipsEnabled())
			{
				CryptoFacade.ValidateRsaHashName(i);
				if (t || !i.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1"))
				{
					if (!this.EnsureCngRsaKey())
					{
						if (t)
						{
							throw new CryptographicException("RSA error: RSA PSS is not supported in FIPS mode.");
						}
						throw new CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
					}
				}
			}
			return this.GetRsaKey().VerifySignature(a, f, i, t, u, w, z);
		}

		/// <summary>
		/// Leading zero bytes are dropped, then the byte count is rounded up to a multiple of 8
		/// bytes and converted to bits. Example: a 257-byte modulus with one leading zero leaves
		/// 256 bytes, (256+7)/8*8 = 256, and times 8 that is 2048. A 255-byte modulus also rounds
		/// to 2048. An all-zero modulus keeps its full length, because the loop never breaks.
		/// </summary>
		public static int GetRsaKeySizeBits(RSAParameters a)
		{
			int num = a.Modulus.Length;
			for (int i = 0; i < num; i++)
			{
				if (a.Modulus[i] != 0)
				{
					num -= i;
					break;
				}
			}
			return (num + 7) / 8 * 8 * 8;
		}

		public int GetRsaKeySize()
		{
			return CryptoFacade.GetRsaKeySizeBits(this.GetRsaKey().ExportCurrentParameters());
		}

		/// <summary>
		/// Returns true when the key already is a CngRsaKey or has just become one. On Windows it
		/// copies the current parameters into a new CngRsaKey and replaces the implementation.
		/// Elsewhere it returns false and leaves the implementation as it is.
		/// </summary>
		private bool EnsureCngRsaKey()
		{
			if (this.implementation is CngRsaKey)
			{
				return true;
			}
			if (ByteConstants.IsWindows())
			{
				CngRsaKey cngRsaKey = new CngRsaKey();
				cngRsaKey.ImportParameters(this.GetRsaKey().ExportCurrentParameters());
				this.implementation = cngRsaKey;
				return true;
			}
			return false;
		}

		public static RSAParameters GenerateRsaKeyParams(int a)
		{
			return CryptoFacade.GenerateRsaKeyParamsWithMode(a, CryptoFacade.IsFipsSelected() ? 2 : 0);
		}

		/// <summary>
		/// FIPS or mode 2 generates through RsaWrapper, and any other mode through RsaEncryptor; a
		/// is passed straight to ExportParameters.
		/// </summary>
		public static RSAParameters GenerateRsaKeyParamsWithMode(int a, int f)
		{
			if (CryptoFacade.IsFipsEnabled() || f == 2)
			{
				return new RsaWrapper().ExportParameters(a);
			}
			return new RsaEncryptor().ExportParameters(a);
		}

		/// <summary>
		/// Null or empty names pass. Otherwise the name, compared without regard to case, must be
		/// SHA1, SHA256, SHA384, SHA512 or RAW; the uppercased copy only affects this check and the
		/// error text.
		/// </summary>
		public static void ValidateRsaHashName(string a)
		{
			if (a != null && a.Length != 0)
			{
				a = a.ToUpper(CultureInfo.InvariantCulture);
				if (!a.Equals("SHA1") && !a.Equals("SHA256") && !a.Equals("SHA384") && !a.Equals("SHA512") && !a.Equals("RAW"))
				{
					throw new CryptographicException("RSA error: The hash algorithm is not supported in FIPS mode: " + a);
				}
			}
		}

		public void ImportDsaParameters(DSAParameters a)
		{
			this.ImportDsaParametersWithMode(a, CryptoFacade.IsFipsSelected() ? 2 : 0);
		}

		/// <summary>
		/// FIPS or mode 2 uses DsaProvider, and otherwise DsaKeyBase is used. The id is set to 18
		/// first, so TryCompleteOperation routes to Reset.
		/// </summary>
		public void ImportDsaParametersWithMode(DSAParameters a, int f)
		{
			this.algorithmId = 18;
			if (CryptoFacade.IsFipsEnabled() || f == 2)
			{
				this.implementation = new DsaProvider();
			}
			else
			{
				this.implementation = new DsaKeyBase();
			}
			this.GetDsaKey().ImportParameters(a);
		}

		public byte[] DsaSignHash(byte[] a, string f)
		{
			return this.DsaSignWithParams(a, f, 0);
		}

		/// <summary>
		/// Under FIPS, signing accepts only 2048- or 3072-bit keys as computed by GetDsaKeySize,
		/// while DsaVerifyHash also accepts 1024.
		/// </summary>
		public byte[] DsaSignWithParams(byte[] a, string f, int i)
		{
			if (CryptoFacade.IsFipsEnabled() && this.GetDsaKeySize() != 2048 && this.GetDsaKeySize() != 3072)
			{
				throw new CryptographicException(string.Concat(new object[]
				{
					"DSA error: Could not generate signature: FIPS mode requires that the DSA key size for signature generation must be 2048 or 3072 bits, but the size is ",
					this.GetDsaKeySize(),
					" bits."
				}));
			}
			return this.GetDsaKey().SignHash(a, f, i);
		}

		public bool DsaVerifyHash(byte[] a, byte[] f, string i)
		{
			if (CryptoFacade.IsFipsEnabled() && this.GetDsaKeySize() != 1024 && this.GetDsaKeySize() != 2048 && this.GetDsaKeySize() != 3072)
			{
				throw new CryptographicException(string.Concat(new object[]
				{
					"DSA error: Could not verify signature: FIPS mode requires that the DSA key size for signature verification must be 1024, 2048 or 3072 bits, but the size is ",
					this.GetDsaKeySize(),
					" bits."
				}));
			}
			return this.GetDsaKey().VerifySignature(a, f, i);
		}

		/// <summary>
		/// Takes the bits of P plus 8 and rounds down to a multiple of 64. Example: a 256-byte P
		/// gives (2048+8)/64*64 = 2048, and a 129-byte P gives (1032+8)/64*64 = 1024.
		/// </summary>
		public int GetDsaKeySize()
		{
			return (this.GetDsaKey().GetParameters().P.Length * 8 + 8) / 64 * 64;
		}

		public static DSAParameters GenerateDsaKeyParams(int a)
		{
			return CryptoFacade.GenerateDsaKeyParamsWithMode(a, CryptoFacade.IsFipsSelected() ? 2 : 0);
		}

		public static DSAParameters GenerateDsaKeyParamsWithMode(int a, int f)
		{
			if (CryptoFacade.IsFipsEnabled() || f == 2)
			{
				return new DsaProvider().ExportParameters(a);
			}
			return new DsaKeyBase().ExportParameters(a);
		}

		public void ImportEdDsaHandle(IntPtr a)
		{
			this.ImportEdDsaHandleNamed(a, "");
		}

		/// <summary>
		/// As with the RSA handle import, the id and the CngEcdsaAlgorithm are set before the
		/// handle and name f are imported.
		/// </summary>
		public void ImportEdDsaHandleNamed(IntPtr a, string f)
		{
			this.implementation = new CngEcdsaAlgorithm();
			this.algorithmId = 22;
			((CngEcdsaAlgorithm)this.implementation).ImportPrivateKey(a, f);
		}

		public void ImportEdDsaKey(EccKeyBlob a)
		{
			this.ImportEdDsaKeyWithMode(a, CryptoFacade.IsFipsSelected() ? 2 : 0);
		}

		/// <summary>
		/// Every path uses id 22. FIPS rejects keys the blob reports as EdDSA. Mode 2 without FIPS
		/// uses CngEcdsaAlgorithm with no such check. Mode 1 rejects curve ids 3 and 4, and any
		/// other mode uses AsymmetricCipher.
		/// </summary>
		public void ImportEdDsaKeyWithMode(EccKeyBlob a, int f)
		{
			this.algorithmId = 22;
			if (CryptoFacade.IsFipsEnabled() || f == 2)
			{
				if (CryptoFacade.IsFipsEnabled() && a.IsEdDsaKey())
				{
					throw new CryptographicException("EdDSA is unsupported in FIPS mode.");
				}
				this.implementation = new CngEcdsaAlgorithm();
			}
			else if (f == 1)
			{
				if (a.CurveId == 3 || a.CurveId == 4)
				{
					throw new CryptographicException("EdDSA is unsupported in CNG.");
				}
				this.implementation = new CngEcdsaAlgorithm();
			}
			else
			{
				this.implementation = new AsymmetricCipher();
			}
			this.GetKeyWrapper().ImportKeyBlob(a);
		}

		public EccKeyBlob GetEdDsaKey()
		{
			return this.GetKeyWrapper().GetKeyBlob();
		}

		public byte[] EdDsaSign(byte[] a)
		{
			return this.EdDsaSignWithContext(a, 0);
		}

		/// <summary>
		/// Sets encoding format f on the key object before signing a; EdDsaSign passes 0.
		/// </summary>
		public byte[] EdDsaSignWithContext(byte[] a, int f)
		{
			this.GetKeyWrapper().SetEncodingFormat(f);
			return this.GetKeyWrapper().SignHash(a);
		}

		public bool EdDsaVerify(byte[] a, byte[] f)
		{
			return this.GetKeyWrapper().VerifyHash(a, f);
		}

		public byte[] ProcessEdDsaBlock(byte[] a)
		{
			return this.ProcessEdDsaBlockWithParams(a, false, new byte[0]);
		}

		/// <summary>
		/// ProcessEdDsaBlock and VerifyEdDsaBlock pass false and an empty array for the extra
		/// arguments.
		/// </summary>
		public byte[] ProcessEdDsaBlockWithParams(byte[] a, bool f, byte[] i)
		{
			return this.GetKeyWrapper().SignEdDsa(a, f, i);
		}

		public bool VerifyEdDsaBlock(byte[] a, byte[] f)
		{
			return this.VerifyEdDsaBlockWithParams(a, f, false, new byte[0]);
		}

		public bool VerifyEdDsaBlockWithParams(byte[] a, byte[] f, bool i, byte[] t)
		{
			return this.GetKeyWrapper().VerifyEdDsa(a, f, i, t);
		}

		/// <summary>
		/// Imports a with the default provider mode, then derives with the peer blob f, the fixed
		/// value 99 and three empty arrays. Unlike the hash one-shots, only CryptographicException
		/// is wrapped in ArchiveException.
		/// </summary>
		public static byte[] ProcessEdDsaWithKeys(EccKeyBlob a, EccKeyBlob f)
		{
			byte[] result;
			try
			{
				CryptoFacade cryptoFacade = new CryptoFacade();
				cryptoFacade.ImportEdDsaKey(a);
				result = cryptoFacade.ProcessEdDsaKeyOp(f, 99, new byte[0], new byte[0], new byte[0]);
			}
			catch (CryptographicException ex)
			{
				throw new ArchiveException(ex);
			}
			return result;
		}

		public byte[] ProcessEdDsaKeyOp(EccKeyBlob a, int f, byte[] i, byte[] t, byte[] u)
		{
			return this.GetKeyWrapper().DeriveKeyMaterial(a, f, i, t, u);
		}

		/// <summary>
		/// A null or empty hash name falls back to SHA256 before DeriveConcatKey runs.
		/// </summary>
		public byte[] ComputeEdDsaPrehash(EccKeyBlob a, string f, byte[] i, byte[] t, byte[] u, byte[] w, byte[] z)
		{
			if (f == null || f.Length == 0)
			{
				f = "SHA256";
			}
			return this.GetKeyWrapper().DeriveConcatKey(a, f, i, t, u, w, z);
		}

		public static EccKeyBlob GenerateEdDsaKeyParams(int a)
		{
			return CryptoFacade.GenerateEdDsaKeyParamsWithMode(a, CryptoFacade.IsFipsSelected() ? 2 : 0);
		}

		/// <summary>
		/// Mirrors ImportEdDsaKeyWithMode for generation. FIPS rejects curve ids 3 and 4, mode 2
		/// without FIPS lets them through to CngEcdsaAlgorithm, mode 1 rejects them, and every
		/// other mode uses AsymmetricCipher.
		/// </summary>
		public static EccKeyBlob GenerateEdDsaKeyParamsWithMode(int a, int f)
		{
			if (CryptoFacade.IsFipsEnabled() || f == 2)
			{
				if (CryptoFacade.IsFipsEnabled() && (a == 3 || a == 4))
				{
					throw new CryptographicException("EdDSA is unsupported in FIPS mode.");
				}
				return new CngEcdsaAlgorithm().ExportKeyForCurve(a);
			}
			else if (f == 1)
			{
				if (a == 3 || a == 4)
				{
					throw new CryptographicException("EdDSA is unsupported in CNG.");
				}
				return new CngEcdsaAlgorithm().ExportKeyForCurve(a);
			}
			else
			{
				return new AsymmetricCipher().ExportKeyForCurve(a);
			}
		}

		public void InitSymmetric(string a, byte[] f, byte[] i, bool t, CipherMode u, PaddingMode w)
		{
			this.InitSymmetricWithMode(a, f, i, t, u, w, CryptoFacade.IsFipsSelected() ? 2 : 0, "");
		}

		/// <summary>
		/// Key f and IV i must be non-null arrays. The id is stored before the key and IV checks,
		/// so a size failure leaves the new id with the old implementation. The key check is
		/// skipped for an empty key; the IV check is skipped for an empty IV, ECB or aes-gcm.
		/// Example: a 24-byte AES key is 192 bits, inside 128..256 and a multiple of 64, so it
		/// passes; a 20-byte key is 160 bits and throws. FIPS picks AesTransformFactory whatever z
		/// is; otherwise z values 2, 0 and 1 pick their classes and any other value throws.
		/// </summary>
		public void InitSymmetricWithMode(string a, byte[] f, byte[] i, bool t, CipherMode u, PaddingMode w, int z, string aa)
		{
			string text = a.ToLower(CultureInfo.InvariantCulture);
			this.ValidateSymmetricAlgorithm(text, z, u, w, aa);
			this.algorithmId = CryptoFacade.GetSymmetricAlgorithmId(text);
			if (f.Length > 0 && !CryptoFacade.IsValidKeySizeForAlgorithm(this.algorithmId, f.Length * 8))
			{
				throw new CryptographicException("Specified key is not a valid size for this algorithm.");
			}
			if (i.Length > 0 && u != CipherMode.ECB && this.algorithmId != 15 && !CryptoFacade.IsValidIvSizeForAlgorithm(this.algorithmId, i.Length * 8))
			{
				throw new CryptographicException("Specified initialization vector (IV) does not match the block size for this algorithm.");
			}
			if (CryptoFacade.IsFipsEnabled())
			{
				this.implementation = new AesTransformFactory();
			}
			else if (z == 2)
			{
				this.implementation = new AesProviderFactory();
			}
			else if (z == 0)
			{
				this.implementation = new CipherFactory();
			}
			else
			{
				if (z != 1)
				{
					throw new CryptographicException("Unsupported provider.");
				}
				this.implementation = new CngSymmetricCipher();
			}
			this.GetCipher().Initialize(text, f, i, t, u, w, aa);
		}

		/// <summary>
		/// Both transform wrappers hand the range and flag straight to the cipher object.
		/// </summary>
		public byte[] EncryptSymmetricBlocks(byte[] a, int f, int i, bool t)
		{
			return this.GetCipher().TransformBytes(a, f, i, t);
		}

		public byte[] DecryptSymmetricBlocks(byte[] a, int f, int i, bool t)
		{
			return this.GetCipher().TransformData(a, f, i, t);
		}

		public void SetSymmetricIv(byte[] a, int f, byte[] i)
		{
			this.SetSymmetricIvChecked(a, f, i, false);
		}

		/// <summary>
		/// The 12-byte IV rule is enforced here only for aes-gcm on AesTransformFactory, the FIPS
		/// implementation; other implementations get the IV with no check. SetSymmetricIv passes
		/// false for t.
		/// </summary>
		public void SetSymmetricIvChecked(byte[] a, int f, byte[] i, bool t)
		{
			if (this.GetCipher() is AesTransformFactory && this.algorithmId == 15 && a.Length != 12)
			{
				throw new CryptographicException("Invalid IV size: Windows CNG requires that the IV size for AES-GCM must be 96 bits.");
			}
			this.GetCipher().Configure(a, f, i, t);
		}

		public byte[] FinalizeSymmetricEncrypt(byte[] a, int f, int i, bool t)
		{
			return this.GetCipher().TransformWithTag(a, f, i, t);
		}

		public byte[] FinalizeSymmetricDecrypt(byte[] a, int f, int i, bool t)
		{
			return this.GetCipher().TransformAndVerifyTag(a, f, i, t);
		}

		/// <summary>
		/// Takes a symmetric id. Outside FIPS every id passes. Under FIPS only aes (0), aes-gcm
		/// (15), and 3des (2) when AllowTripleDesInFips is set, pass.
		/// </summary>
		public static bool IsSymmetricModeSupported(int a)
		{
			return !CryptoFacade.IsFipsEnabled() || a == 0 || a == 15 || (a == 2 && ByteConstants.AllowTripleDesInFips);
		}

		/// <summary>
		/// In FIPS mode the id must be 0 or 15, or 2 when AllowsUnvalidatedHash holds, which under
		/// FIPS reduces to AllowTripleDesInFips. CTS and OFB modes are then refused; the
		/// FeedbackSize=8 option in u only changes the message. Without FIPS, mode 2 allows ids 0,
		/// 1, 2, 3, 4, 7, 8, 15 and 16, and every other mode allows any known name.
		/// </summary>
		private void ValidateSymmetricAlgorithm(string a, int f, CipherMode i, PaddingMode t, string u)
		{
			int num = CryptoFacade.GetSymmetricAlgorithmId(a);
			if (num == -1)
			{
				throw new CryptographicException("Could not create symmetric algorithm: \"" + a + "\" not supported.");
			}
			if (CryptoFacade.IsFipsEnabled())
			{
				if (num != 0 && num != 15 && (num != 2 || !CryptoFacade.AllowsUnvalidatedHash()))
				{
					throw new CryptographicException("Symmetric algorithm \"" + a + "\" is not supported in FIPS compliance mode.");
				}
				if (i == CipherMode.CTS)
				{
					throw new CryptographicException("CipherMode CTS is not supported in FIPS compliance mode.");
				}
				if (i == CipherMode.OFB && u.Contains("FeedbackSize=8"))
				{
					throw new CryptographicException("CipherMode 8OFB is not supported in FIPS compliance mode.");
				}
				if (i == CipherMode.OFB)
				{
					throw new CryptographicException("CipherMode OFB is not supported in .NET FIPS compliance mode.");
				}
			}
			else if (f == 2 && num != 0 && num != 1 && num != 2 && num != 4 && num != 8 && num != 7 && num != 15 && num != 16 && num != 3 && num != 8)
			{
				throw new CryptographicException("Could not create symmetric algorithm: \"" + a + "\" not supported.");
			}
		}

		/// <summary>
		/// Without either FIPS flag, the first element is a positive number built from i/8 random
		/// bytes and the second is a raised to it modulo f. Example: i = 2048 gives 256 bytes; i =
		/// 1023 gives 127, since the division truncates. With either flag,
		/// DiffieHellman.GenerateKeyPair does the whole job.
		/// </summary>
		public static BigNumber2[] ComputeBigNumberPair(BigNumber2 a, BigNumber2 f, int i)
		{
			if (CryptoFacade.IsFipsEnabled() || CryptoFacade.IsFipsSelected())
			{
				return DiffieHellman.GenerateKeyPair(a, f, i);
			}
			BigNumber2[] array = new BigNumber2[2];
			array[0] = new BigNumber2(1, CryptoFacade.GenerateRandomBytes(i / 8));
			array[1] = a.ModPow(array[0], f);
			return array;
		}

		/// <summary>
		/// Without either FIPS flag, t is unused and the result is a raised to f modulo i.
		/// Otherwise DiffieHellman.DeriveSharedSecret computes the bytes, which are read back as a
		/// positive number.
		/// </summary>
		public static BigNumber2 ModularMultiplyBigNumber(BigNumber2 a, BigNumber2 f, BigNumber2 i, BigNumber2 t)
		{
			if (CryptoFacade.IsFipsEnabled() || CryptoFacade.IsFipsSelected())
			{
				return new BigNumber2(1, DiffieHellman.DeriveSharedSecret(a, f, i, t));
			}
			return a.ModPow(f, i);
		}

		/// <summary>
		/// A null buffer or a zero count does nothing. When the request covers the whole array it
		/// is filled in place. Otherwise the count is clamped to the space after f, filled into a
		/// temporary array and copied in. Example: a 10-byte buffer with f = 6 and i = 8 fills only
		/// 4 bytes.
		/// </summary>
		public void FillNonZeroRandom(byte[] a, int f, int i)
		{
			if (a == null || i == 0)
			{
				return;
			}
			if (f == 0 && i == a.Length)
			{
				this.GetRandom().GetNonZeroBytes(a);
				return;
			}
			i = Math.Min(i, a.Length - f);
			byte[] array = new byte[i];
			this.GetRandom().GetNonZeroBytes(array);
			Array.Copy(array, 0, a, f, i);
		}

		/// <summary>
		/// Id 54 is set before anything else. hash_drbg creates HmacDrbgGenerator outside FIPS and
		/// throws ArchiveException under FIPS. A CryptographicException from that constructor is
		/// swallowed, leaving the implementation as it was. Any other name gets
		/// RandomNumberGenerator.Create().
		/// </summary>
		public void InitRandomGenerator(string a)
		{
			this.algorithmId = 54;
			string text = a.ToLower(CultureInfo.InvariantCulture);
			if (text.Equals("hash_drbg"))
			{
				if (!CryptoFacade.IsFipsEnabled())
				{
					try
					{
						this.implementation = new HmacDrbgGenerator();
						return;
					}
					catch (CryptographicException)
					{
						return;
					}
				}
				throw new ArchiveException("Hash_DRBG is not supported in FIPS mode.");
			}
			this.implementation = RandomNumberGenerator.Create();
		}

		public static byte[] GenerateRandomBytes(int a)
		{
			byte[] array = new byte[a];
			CryptoFacade.FillRandomBytes(array, 0, a);
			return array;
		}

		/// <summary>
		/// Chooses one of three shared instances: drbgRandom when RandomMode is 2 (refused under
		/// FIPS), fipsRandom under FIPS, and defaultRandom otherwise. Each is set up on first use
		/// with double-checked locking on the instance itself. The unlocked IsUnset test keeps the
		/// common path free of the lock, and the second test inside the lock stops two threads from
		/// both initialising it.
		/// </summary>
		public static void FillRandomBytes(byte[] a, int f, int i)
		{
			if (ByteConstants.RandomMode == 2)
			{
				if (CryptoFacade.IsFipsEnabled())
				{
					throw new ArchiveException("Hash_DRBG is not supported in FIPS mode.");
				}
				if (CryptoFacade.drbgRandom.IsUnset())
				{
					bool flag = false;
					try
					{
						Monitor.Enter(CryptoFacade.drbgRandom, ref flag);
						if (CryptoFacade.drbgRandom.IsUnset())
						{
							CryptoFacade.drbgRandom.InitRandomGenerator("hash_drbg");
						}
					}
					finally
					{
						if (flag)
						{
							Monitor.Exit(CryptoFacade.drbgRandom);
						}
					}
				}
				CryptoFacade.drbgRandom.FillNonZeroRandom(a, f, i);
				return;
			}
			if (CryptoFacade.IsFipsEnabled())
			{
				if (CryptoFacade.fipsRandom.IsUnset())
				{
					bool flag2 = false;
					try
					{
						Monitor.Enter(CryptoFacade.fipsRandom, ref flag2);
						if (CryptoFacade.fipsRandom.IsUnset())
						{
							CryptoFacade.fipsRandom.InitRandomGenerator("rng");
						}
					}
					finally
					{
						if (flag2)
						{
							Monitor.Exit(CryptoFacade.fipsRandom);
						}
					}
				}
				CryptoFacade.fipsRandom.FillNonZeroRandom(a, f, i);
				return;
			}
			if (CryptoFacade.defaultRandom.IsUnset())
			{
				bool flag3 = false;
				try
				{
					Monitor.Enter(CryptoFacade.defaultRandom, ref flag3);
					if (CryptoFacade.defaultRandom.IsUnset())
					{
						CryptoFacade.defaultRandom.InitRandomGenerator("rng");
					}
				}
				finally
				{
					if (flag3)
					{
						Monitor.Exit(CryptoFacade.defaultRandom);
					}
				}
			}
			CryptoFacade.defaultRandom.FillNonZeroRandom(a, f, i);
		}

		/// <summary>
		/// Packs four random bytes big-endian and clears the sign bit, giving 0 to int.MaxValue.
		/// Example: the bytes 0x81, 0x02, 0x03, 0x04 build 0x81020304, and the mask leaves
		/// 0x01020304.
		/// </summary>
		public static int GenerateRandomNonNegativeInt()
		{
			byte[] array = CryptoFacade.GenerateRandomBytes(4);
			int num = 0;
			for (int i = 0; i < 4; i++)
			{
				num = (num << 8) + (int)(array[i] & byte.MaxValue);
			}
			return num & int.MaxValue;
		}

		/// <summary>
		/// For a power of two, a times the 31-bit value shifted right by 31 keeps the top bits;
		/// with a = 8 the result is the top three bits, 0 to 7. Otherwise the remainder is taken,
		/// and the draw repeats while bits minus remainder plus (a - 1) overflows to a negative
		/// number, which rejects draws from the last incomplete block of a values. Both a = 0 and a
		/// = 1 take the power-of-two branch and return 0.
		/// </summary>
		public static int GenerateRandomIntBelow(int a)
		{
			int num = CryptoFacade.GenerateRandomNonNegativeInt();
			int num2 = a - 1;
			int result;
			if ((a & num2) == 0)
			{
				num = (int)((long)a * (long)num >> 31);
			}
			else
			{
				int bits = num;
				while (bits - (num = bits % a) + num2 < 0)
				{
					bits = CryptoFacade.GenerateRandomNonNegativeInt();
				}
			}
			result = num;
			return result;
		}

		/// <summary>
		/// Outside both FIPS flags, the managed Pbkdf2KeyDerivation derives u bytes (set as u * 8
		/// bits) from password f, salt i and t iterations using the uppercased hash name. With
		/// either flag the host must be Windows and CngPbkdf2 does the work. Only FipsMode, not the
		/// provider selection, adds the 16-byte salt minimum.
		/// </summary>
		public static byte[] DerivePbkdf2Key(string a, byte[] f, byte[] i, int t, int u)
		{
			a = a.ToUpper(CultureInfo.InvariantCulture);
			if (!CryptoFacade.IsFipsEnabled() && !CryptoFacade.IsFipsSelected())
			{
				Pbkdf2KeyDerivation pbkdf2 = new Pbkdf2KeyDerivation();
				pbkdf2.SetHashName(a);
				pbkdf2.SetKeyLength(u * 8);
				pbkdf2.SetPassword(f);
				pbkdf2.SetIterationCount(t);
				pbkdf2.SetSalt(i);
				return pbkdf2.DeriveKey();
			}
			if (CryptoFacade.IsFipsEnabled() && i.Length < 16)
			{
				throw new CryptographicException(string.Concat(new object[]
				{
					"Salt too short. FIPS mode requires that salt must be at least 16 bytes (128 bits), but the salt is only ",
					i.Length,
					" bytes."
				}));
			}
			if (!ByteConstants.IsWindows())
			{
				throw new CryptographicException("FIPS compliant PBKDF2 is supported for Windows only.");
			}
			return CngPbkdf2.DeriveBytes(t, a, f, i, u);
		}

		public byte[] GetMacTag()
		{
			return this.GetMac().GetTag();
		}

		/// <summary>
		/// Refused under either FIPS flag. An instance already on id 53 keeps its MacProvider and
		/// re-initialises it with a and f; any other state gets a new provider first.
		/// </summary>
		public void InitMac(byte[] a, int f)
		{
			if (!CryptoFacade.IsNonFipsMacAllowed())
			{
				throw new CryptographicException("UMAC is not supported in " + (CryptoFacade.IsFipsEnabled() ? "FIPS mode." : "this implementation."));
			}
			if (this.algorithmId != 53)
			{
				this.implementation = new MacProvider();
			}
			this.algorithmId = 53;
			this.GetMac().Initialize(a, f);
		}

		public void UpdateMacRange(byte[] a, int f, int i)
		{
			this.GetMac().Update(a, f, i);
		}

		public void UpdateMacWithBytes(byte[] a)
		{
			this.GetMac().Update(a);
		}

		/// <summary>
		/// These helpers combine the two FIPS switches; only AllowsUnvalidatedHash adds a third
		/// flag, AllowTripleDesInFips.
		/// </summary>
		public static bool IsNonFipsRuntime()
		{
			return !CryptoFacade.IsFipsEnabled();
		}

		public static bool IsNonFipsDefaultProvider()
		{
			return !CryptoFacade.IsFipsEnabled() && !CryptoFacade.IsFipsSelected();
		}

		public static bool IsNonFipsAlternateProvider()
		{
			return !CryptoFacade.IsFipsEnabled() && !CryptoFacade.IsFipsSelected();
		}

		public static bool IsFipsDisabledForHash()
		{
			return !CryptoFacade.IsFipsEnabled();
		}

		public static bool IsFipsDisabledForRng()
		{
			return !CryptoFacade.IsFipsEnabled();
		}

		public static bool IsNonFipsStrictDefault()
		{
			return !CryptoFacade.IsFipsEnabled() && !CryptoFacade.IsFipsSelected();
		}

		public static bool AllowsUnvalidatedHash()
		{
			return !CryptoFacade.IsFipsEnabled() || ByteConstants.AllowTripleDesInFips;
		}

		public static bool IsFipsDisabledForDrbg()
		{
			return !CryptoFacade.IsFipsEnabled();
		}

		public static bool IsNonFipsMacAllowed()
		{
			return !CryptoFacade.IsFipsEnabled() && !CryptoFacade.IsFipsSelected();
		}

		/// <summary>
		/// SHA-2 names are accepted with or without a hyphen, and SHA-3 names with an underscore or
		/// a hyphen; the rest take only the spellings listed. Ids run from 23 to 45, and -1 means
		/// unknown.
		/// </summary>
		private static int GetHashAlgorithmId(string a)
		{
			a = a.ToLower(CultureInfo.InvariantCulture);
			if (a.Equals("sha1") || a.Equals("sha-1"))
			{
				return 23;
			}
			if (a.Equals("md5"))
			{
				return 24;
			}
			if (a.Equals("sha256") || a.Equals("sha-256"))
			{
				return 25;
			}
			if (a.Equals("sha224") || a.Equals("sha-224"))
			{
				return 26;
			}
			if (a.Equals("sha512") || a.Equals("sha-512"))
			{
				return 27;
			}
			if (a.Equals("sha512/224") || a.Equals("sha-512/224"))
			{
				return 28;
			}
			if (a.Equals("sha512/256") || a.Equals("sha-512/256"))
			{
				return 29;
			}
			if (a.Equals("sha384") || a.Equals("sha-384"))
			{
				return 30;
			}
			if (a.Equals("sha3_224") || a.Equals("sha3-224"))
			{
				return 35;
			}
			if (a.Equals("sha3_256") || a.Equals("sha3-256"))
			{
				return 36;
			}
			if (a.Equals("sha3_384") || a.Equals("sha3-384"))
			{
				return 37;
			}
			if (a.Equals("sha3_512") || a.Equals("sha3-512"))
			{
				return 38;
			}
			if (a.Equals("keccak224"))
			{
				return 41;
			}
			if (a.Equals("keccak256"))
			{
				return 42;
			}
			if (a.Equals("keccak384"))
			{
				return 43;
			}
			if (a.Equals("keccak512"))
			{
				return 44;
			}
			if (a.Equals("shake128"))
			{
				return 39;
			}
			if (a.Equals("shake256"))
			{
				return 40;
			}
			if (a.Equals("md4"))
			{
				return 32;
			}
			if (a.Equals("md2"))
			{
				return 33;
			}
			if (a.Equals("md5sha1"))
			{
				return 34;
			}
			if (a.Equals("blake2b"))
			{
				return 45;
			}
			if (a.Equals("ripemd160") || a.Equals("ripemd-160") || a.Equals("md160"))
			{
				return 31;
			}
			return -1;
		}

		/// <summary>
		/// Hyphens are removed first, so "HMAC-SHA-256" and "hmacsha256" both map to 48.
		/// </summary>
		private static int GetKeyedHashAlgorithmId(string a)
		{
			string text = a.ToLower(CultureInfo.InvariantCulture);
			text = text.Replace("-", "");
			if (text.Equals("hmacsha1"))
			{
				return 46;
			}
			if (text.Equals("hmacmd5"))
			{
				return 47;
			}
			if (text.Equals("hmacsha256"))
			{
				return 48;
			}
			if (text.Equals("hmacsha224"))
			{
				return 49;
			}
			if (text.Equals("hmacsha384"))
			{
				return 51;
			}
			if (text.Equals("hmacsha512"))
			{
				return 50;
			}
			if (text.Equals("hmacripemd160"))
			{
				return 52;
			}
			return -1;
		}

		/// <summary>
		/// Ids run from 0 to 16. aes-ccm and aes-ocb share id 0 with aes, so they get the same size
		/// and key rules; -1 means unknown.
		/// </summary>
		private static int GetSymmetricAlgorithmId(string a)
		{
			string text = a.ToLower(CultureInfo.InvariantCulture);
			if (text.Equals("aes") || text.Equals("aes-ccm") || text.Equals("aes-ocb"))
			{
				return 0;
			}
			if (text.Equals("3des") || text.Equals("tripledes"))
			{
				return 2;
			}
			if (text.Equals("des"))
			{
				return 1;
			}
			if (text.Equals("rc2"))
			{
				return 8;
			}
			if (text.Equals("cast5") || text.Equals("cast128"))
			{
				return 3;
			}
			if (text.Equals("blowfish"))
			{
				return 4;
			}
			if (text.Equals("twofish"))
			{
				return 5;
			}
			if (text.Equals("idea"))
			{
				return 6;
			}
			if (text.Equals("rc4") || text.Equals("arcfour"))
			{
				return 7;
			}
			if (text.Equals("tea"))
			{
				return 9;
			}
			if (text.Equals("xtea") || text.Equals("blocktea"))
			{
				return 10;
			}
			if (text.Equals("xxtea") || text.Equals("correctedblocktea"))
			{
				return 11;
			}
			if (text.Equals("rijndael"))
			{
				return 12;
			}
			if (text.Equals("chacha20"))
			{
				return 13;
			}
			if (text.Equals("salsa20"))
			{
				return 14;
			}
			if (text.Equals("aes-gcm"))
			{
				return 15;
			}
			if (text.Equals("chacha20-poly1305"))
			{
				return 16;
			}
			return -1;
		}

		/// <summary>
		/// Inverse of GetSymmetricAlgorithmId, giving the first alias for each id, or an empty
		/// string for an unknown id.
		/// </summary>
		private static string GetSymmetricAlgorithmName(int a)
		{
			if (a == 0)
			{
				return "aes";
			}
			if (a == 2)
			{
				return "3des";
			}
			if (a == 1)
			{
				return "des";
			}
			if (a == 8)
			{
				return "rc2";
			}
			if (a == 3)
			{
				return "cast5";
			}
			if (a == 4)
			{
				return "blowfish";
			}
			if (a == 5)
			{
				return "twofish";
			}
			if (a == 6)
			{
				return "idea";
			}
			if (a == 7)
			{
				return "rc4";
			}
			if (a == 9)
			{
				return "tea";
			}
			if (a == 10)
			{
				return "xtea";
			}
			if (a == 11)
			{
				return "xxtea";
			}
			if (a == 12)
			{
				return "rijndael";
			}
			if (a == 13)
			{
				return "chacha20";
			}
			if (a == 14)
			{
				return "salsa20";
			}
			if (a == 15)
			{
				return "aes-gcm";
			}
			if (a == 16)
			{
				return "chacha20-poly1305";
			}
			return "";
		}

		/// <summary>
		/// Largest key size in bits for each name, and -1 when the name is unknown.
		/// </summary>
		public static int GetSymmetricMaxKeySize(string a)
		{
			string text = a.ToLower(CultureInfo.InvariantCulture);
			if (text.Equals("aes") || text.Equals("aes-ccm") || text.Equals("aes-ocb"))
			{
				return 256;
			}
			if (text.Equals("3des") || text.Equals("tripledes"))
			{
				return 128;
			}
			if (text.Equals("des"))
			{
				return 64;
			}
			if (text.Equals("rc2"))
			{
				return 64;
			}
			if (text.Equals("cast5") || text.Equals("cast128"))
			{
				return 128;
			}
			if (text.Equals("blowfish"))
			{
				return 128;
			}
			if (text.Equals("twofish"))
			{
				return 256;
			}
			if (text.Equals("idea"))
			{
				return 128;
			}
			if (text.Equals("rc4") || text.Equals("arcfour"))
			{
				return 128;
			}
			if (text.Equals("tea"))
			{
				return 128;
			}
			if (text.Equals("xtea") || text.Equals("blocktea"))
			{
				return 128;
			}
			if (text.Equals("xxtea") || text.Equals("correctedblocktea"))
			{
				return 128;
			}
			if (text.Equals("rijndael"))
			{
				return 256;
			}
			if (text.Equals("chacha20"))
			{
				return 256;
			}
			if (text.Equals("salsa20"))
			{
				return 256;
			}
			if (text.Equals("aes-gcm"))
			{
				return 256;
			}
			if (text.Equals("chacha20-poly1305"))
			{
				return 256;
			}
			return -1;
		}

		/// <summary>
		/// Resolves the id to its name and returns the GetSymmetricBlockSizeByName value; an
		/// unknown id yields an empty name and therefore -1.
		/// </summary>
		public static int GetSymmetricKeySizeById(int a)
		{
			return CryptoFacade.GetSymmetricBlockSizeByName(CryptoFacade.GetSymmetricAlgorithmName(a));
		}

		/// <summary>
		/// Block size in bits. The stream ciphers chacha20 and salsa20 report 512 and rc4 reports
		/// 64; an unknown name gives -1.
		/// </summary>
		public static int GetSymmetricBlockSizeByName(string a)
		{
			string text = a.ToLower(CultureInfo.InvariantCulture);
			if (text.Equals("aes") || text.Equals("aes-ccm") || text.Equals("aes-ocb"))
			{
				return 128;
			}
			if (text.Equals("3des") || text.Equals("tripledes"))
			{
				return 64;
			}
			if (text.Equals("des"))
			{
				return 64;
			}
			if (text.Equals("rc2"))
			{
				return 64;
			}
			if (text.Equals("cast5") || text.Equals("cast128"))
			{
				return 64;
			}
			if (text.Equals("blowfish"))
			{
				return 64;
			}
			if (text.Equals("twofish"))
			{
				return 128;
			}
			if (text.Equals("idea"))
			{
				return 64;
			}
			if (text.Equals("rc4") || text.Equals("arcfour"))
			{
				return 64;
			}
			if (text.Equals("tea"))
			{
				return 64;
			}
			if (text.Equals("xtea") || text.Equals("blocktea"))
			{
				return 64;
			}
			if (text.Equals("xxtea") || text.Equals("correctedblocktea"))
			{
				return 64;
			}
			if (text.Equals("rijndael"))
			{
				return 128;
			}
			if (text.Equals("chacha20"))
			{
				return 512;
			}
			if (text.Equals("salsa20"))
			{
				return 512;
			}
			if (text.Equals("aes-gcm"))
			{
				return 128;
			}
			if (text.Equals("chacha20-poly1305"))
			{
				return 128;
			}
			return -1;
		}

		public static bool IsValidIvSizeByName(string a, int f)
		{
			return CryptoFacade.IsValidIvSizeForAlgorithm(CryptoFacade.GetSymmetricAlgorithmId(a), f);
		}

		/// <summary>
		/// Each id sets a minimum, maximum and step in bits, where a step of 0 means no multiple is
		/// required. rc4, chacha20, chacha20-poly1305 and salsa20 (7, 13, 16, 14) always pass. An
		/// unknown id keeps 0, 0, 0 and accepts only 0. Example: rijndael (12) with 192 bits lies
		/// in 128..256 and 192 % 64 is 0, so it passes; aes (0) accepts only 128.
		/// </summary>
		public static bool IsValidIvSizeForAlgorithm(int a, int f)
		{
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			if (a == 0 || a == 15)
			{
				num = 128;
				num2 = 128;
				num3 = 0;
			}
			else if (a == 1)
			{
				num = 64;
				num2 = 64;
				num3 = 0;
			}
			else if (a == 6)
			{
				num = 64;
				num2 = 64;
				num3 = 0;
			}
			else if (a == 8)
			{
				num = 64;
				num2 = 64;
				num3 = 0;
			}
			else if (a == 7)
			{
				num = 8;
				num2 = 2048;
				num3 = 8;
			}
			else if (a == 2)
			{
				num = 64;
				num2 = 64;
				num3 = 0;
			}
			else if (a == 4)
			{
				num = 64;
				num2 = 64;
				num3 = 0;
			}
			else if (a == 5)
			{
				num = 128;
				num2 = 128;
				num3 = 0;
			}
			else if (a == 3)
			{
				num = 64;
				num2 = 64;
				num3 = 0;
			}
			else if (a == 9)
			{
				num = 64;
				num2 = 64;
				num3 = 0;
			}
			else if (a == 10)
			{
				num = 64;
				num2 = 64;
				num3 = 0;
			}
			else if (a == 11)
			{
				num = 64;
				num2 = int.MaxValue;
				num3 = 32;
			}
			else if (a == 12)
			{
				num = 128;
				num2 = 256;
				num3 = 64;
			}
			else if (a == 13)
			{
				num = 512;
				num2 = 512;
				num3 = 0;
			}
			else if (a == 16)
			{
				num = 512;
				num2 = 512;
				num3 = 0;
			}
			else if (a == 14)
			{
				num = 512;
				num2 = 512;
				num3 = 0;
			}
			return a == 7 || a == 13 || a == 16 || a == 14 || (f >= num && f <= num2 && (num3 == 0 || f % num3 == 0));
		}

		public static bool IsValidKeySizeByName(string a, int f)
		{
			return CryptoFacade.IsValidKeySizeForAlgorithm(CryptoFacade.GetSymmetricAlgorithmId(a), f);
		}

		/// <summary>
		/// Uses the same minimum, maximum and step scheme as IsValidIvSizeForAlgorithm.
		/// AllowShortKeys lowers the minimum for rc2, rc4, blowfish and cast5 (8, 7, 4, 3) from 112
		/// to 8, 8, 32 or 40. Example: 3des (2) accepts 128 and 192 but not 160, since 160 % 64 is
		/// 32; blowfish's step of 1 allows any length in its range.
		/// </summary>
		public static bool IsValidKeySizeForAlgorithm(int a, int f)
		{
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			if (a == 0 || a == 12)
			{
				num = 128;
				num2 = 256;
				num3 = 64;
			}
			else if (a == 15)
			{
				num = 128;
				num2 = 256;
				num3 = 8;
			}
			else if (a == 1)
			{
				num = 64;
				num2 = 64;
				num3 = 0;
			}
			else if (a == 6)
			{
				num = 128;
				num2 = 128;
				num3 = 0;
			}
			else if (a == 8)
			{
				num = ((!ByteConstants.AllowShortKeys) ? 112 : 8);
				num2 = 128;
				num3 = 8;
			}
			else if (a == 7)
			{
				num = ((!ByteConstants.AllowShortKeys) ? 112 : 8);
				num2 = 2048;
				num3 = 8;
			}
			else if (a == 2)
			{
				num = 128;
				num2 = 192;
				num3 = 64;
			}
			else if (a == 4)
			{
				num = ((!ByteConstants.AllowShortKeys) ? 112 : 32);
				num2 = 448;
				num3 = 1;
			}
			else if (a == 5)
			{
				num = 128;
				num2 = 256;
				num3 = 8;
			}
			else if (a == 3)
			{
				num = ((!ByteConstants.AllowShortKeys) ? 112 : 40);
				num2 = 128;
				num3 = 8;
			}
			else if (a == 9 || a == 10 || a == 11)
			{
				num = 128;
				num2 = 128;
				num3 = 0;
			}
			else if (a == 13 || a == 16)
			{
				num = 256;
				num2 = 256;
				num3 = 0;
			}
			else if (a == 14)
			{
				num = 128;
				num2 = 256;
				num3 = 128;
			}
			return f >= num && f <= num2 && (num3 == 0 || f % num3 == 0);
		}

		/// <summary>
		/// Holds -1 while unset; otherwise the id of the current family, which TryCompleteOperation
		/// and GetKeyedHashSize read.
		/// </summary>
		private int algorithmId;

		/// <summary>
		/// Holds the object chosen by the last Init or Import; its type depends on the family and
		/// the provider mode.
		/// </summary>
		private object implementation;

		/// <summary>
		/// The three shared instances back FillRandomBytes, one per random mode, and each is
		/// initialised once under a lock on itself.
		/// </summary>
		private static readonly CryptoFacade defaultRandom = new CryptoFacade();

		private static readonly CryptoFacade fipsRandom = new CryptoFacade();

		private static readonly CryptoFacade drbgRandom = new CryptoFacade();
	}
}
