/*
 * Provides shared static helpers for OpenPGP processing. It keeps process-wide state: a status
 * text, three preference byte lists (symmetric ciphers, hashes, compression) that are seeded on
 * first read, and FIPS and relaxed flags. It maps algorithm names, ids, curve OIDs and packet
 * codes in both directions. It builds hash and cipher objects through CryptoFacade after FIPS
 * checks, signs and verifies hashes with DSA, elliptic-curve and RSA keys, and handles paths, line
 * endings and bytes. Every field is static and set in the static constructor, so a Set or Add call
 * changes what all later callers see. Name-to-id lookups throw ArchiveException on unknown names,
 * while id-to-name lookups return fallback text.
 */
using System;
using System.Security.Cryptography;

namespace DataProvider
{
	internal sealed class PgpUtility
	{
		/// <summary>
		/// Appended by AppendTrailingSeparator when a directory lacks a trailing slash; it is read
		/// once from FileHandle when the type initializes.
		/// </summary>
		private static char pathSeparator;

		/// <summary>
		/// Pattern for a user id: a name with no parentheses or angle brackets, an optional
		/// parenthesised comment, then an optional angle-bracketed address containing exactly one
		/// @.
		/// </summary>
		private static PatternMatcher userIdPattern;

		/// <summary>
		/// When true, CreateCipher passes mode 1 instead of 0 for the AES ids 7, 8 and 9.
		/// </summary>
		private static bool relaxedMode;

		private static TextBuilder lastStatus;

		/// <summary>
		/// Symmetric algorithm preference bytes. The list stays empty until the first GetEntropy or
		/// GetEntropyLength call seeds it.
		/// </summary>
		private static TextBuilder entropy;

		/// <summary>
		/// Hash algorithm preference bytes, seeded by GetNonce the first time it finds the list
		/// empty.
		/// </summary>
		private static TextBuilder nonce;

		/// <summary>
		/// Compression algorithm preference bytes, seeded by GetHeader the first time it finds the
		/// list empty.
		/// </summary>
		private static TextBuilder header;

		/// <summary>
		/// If either this flag or ByteConstants.FipsRequired is set, CreateHashProvider and
		/// CreateCipher reject ids outside their allowed sets.
		/// </summary>
		private static bool fipsMode;

		/// <summary>
		/// TrimBuffer keeps at most twice this many characters; with the default of 4 that is 8.
		/// </summary>
		public static int BufferFactor;

		/// <summary>
		/// Holds 256 fixed entries, filled in the static constructor. It is a public, writable
		/// array shared by all callers.
		/// </summary>
		public static int[] CrcTable;

		public static string GetLastStatus()
		{
			string status = lastStatus.GetText();
			return status;
		}

		public static void SetLastStatus(string status)
		{
			lastStatus.SetText(status);
		}

		/// <summary>
		/// Returns the symmetric preference list and seeds it from GetEntropySeed when it is empty.
		/// If FIPS is required and the list still equals the default list, it is replaced with a
		/// FIPS list. This also covers a list that was seeded before the requirement applied. A
		/// list set through AddEntropy to anything other than the default list is returned as set.
		/// </summary>
		public static byte[] GetEntropy()
		{
			byte[] result;
			if (entropy.Length() <= 0)
			{
				entropy.SetBytes(GetEntropySeed());
			}
			if (ByteConstants.FipsRequired && entropy.BytesEqual(OidConstants.DefaultSymmetricPrefs))
			{
				// The FIPS list that includes TripleDES is chosen only when CryptoFacade reports
				// symmetric mode 2 as supported.
				entropy.SetBytes((!CryptoFacade.IsSymmetricModeSupported(2)) ? OidConstants.FipsSymmetricPrefs : OidConstants.FipsSymmetricPrefsWithTripleDes);
			}
			result = entropy.GetBytes();
			return result;
		}

		public static int GetEntropyLength()
		{
			// Calls GetEntropy first so that an unseeded list reports its seeded length rather
			// than 0.
			GetEntropy();
			int length = entropy.Length();
			return length;
		}

		/// <summary>
		/// Overwrites the stored list through SetBytes rather than appending to it. The next
		/// GetEntropy returns it unchanged unless FIPS is required and it equals the default list.
		/// </summary>
		public static void AddEntropy(byte[] data, int length)
		{
			entropy.SetBytes(data, length);
		}

		/// <summary>
		/// Picks the list that GetEntropy seeds from. GetSymmetricId also reads its first byte as
		/// the default id for a blank name. It ignores anything set through AddEntropy.
		/// </summary>
		public static byte[] GetEntropySeed()
		{
			byte[] result;
			if (ByteConstants.FipsRequired)
			{
				result = ((!CryptoFacade.IsSymmetricModeSupported(2)) ? OidConstants.FipsSymmetricPrefs : OidConstants.FipsSymmetricPrefsWithTripleDes);
			}
			else
			{
				result = OidConstants.DefaultSymmetricPrefs;
			}
			return result;
		}

		public static byte[] GetNonce()
		{
			byte[] result;
			if (nonce.Length() <= 0)
			{
				nonce.SetBytes(GetNonceSeed());
			}
			// Under FIPS the default hash list is replaced with 4 bytes of the FIPS hash list,
			// which matches what GetNonceSeed would seed in that case.
			if (ByteConstants.FipsRequired && nonce.BytesEqual(OidConstants.DefaultHashPrefs))
			{
				nonce.SetBytes(OidConstants.FipsHashPrefs, 4);
			}
			result = nonce.GetBytes();
			return result;
		}

		public static int GetNonceLength()
		{
			GetNonce();
			int length = nonce.Length();
			return length;
		}

		/// <summary>
		/// Replaces the hash preference list through SetBytes, the same way AddEntropy replaces the
		/// symmetric list.
		/// </summary>
		public static void AddNonce(byte[] data, int length)
		{
			nonce.SetBytes(data, length);
		}

		/// <summary>
		/// GetHashId uses the first byte of this seed, not of the stored list, as its answer for a
		/// blank name.
		/// </summary>
		public static byte[] GetNonceSeed()
		{
			byte[] result = ((!ByteConstants.FipsRequired) ? OidConstants.DefaultHashPrefs : OidConstants.FipsHashPrefs);
			return result;
		}

		/// <summary>
		/// Seeds the compression list from 4 bytes of the default list when it is empty. Unlike the
		/// other two lists, it is never swapped for a FIPS variant.
		/// </summary>
		public static byte[] GetHeader()
		{
			byte[] result;
			if (header.Length() <= 0)
			{
				header.SetBytes(OidConstants.DefaultCompressionPrefs, 4);
			}
			result = header.GetBytes();
			return result;
		}

		public static int GetHeaderLength()
		{
			GetHeader();
			int length = header.Length();
			return length;
		}

		public static void AddHeader(byte[] data, int length)
		{
			header.SetBytes(data, length);
		}

		public static bool IsFipsMode()
		{
			bool result = fipsMode;
			return result;
		}

		public static void SetFipsMode(bool value)
		{
			fipsMode = value;
		}

		public static bool IsRelaxedMode()
		{
			bool result = relaxedMode;
			return result;
		}

		public static void SetRelaxedMode(bool value)
		{
			relaxedMode = value;
		}

		/// <summary>
		/// The four TextBuilder fields must be created before the final SetText call, which writes
		/// the initial status text into lastStatus.
		/// </summary>
		static PgpUtility()
		{
			pathSeparator = FileHandle.GetSeparatorChar();
			userIdPattern = new PatternMatcher("^([^\\(\\)<>]{1,})(\\s+\\([^\\(\\)]+\\))?(\\s+<[^<>@]+@[^<>@]+>)?$");
			relaxedMode = false;
			lastStatus = new TextBuilder();
			entropy = new TextBuilder();
			nonce = new TextBuilder();
			header = new TextBuilder();
			fipsMode = false;
			BufferFactor = 4;
			CrcTable = new int[256]
			{
				0, 8801531, 9098509, 825846, 9692897, 1419802, 1651692, 10452759, 10584377, 2608578,
				2839604, 11344079, 3303384, 11807523, 12104405, 4128302, 12930697, 4391538, 5217156, 13227903,
				5679208, 13690003, 14450021, 5910942, 6606768, 14844747, 15604413, 6837830, 16197969, 7431594,
				8256604, 16494759, 840169, 9084178, 8783076, 18463, 10434312, 1670131, 1434117, 9678590,
				11358416, 2825259, 2590173, 10602790, 4109873, 12122826, 11821884, 3289031, 13213536, 5231515,
				4409965, 12912278, 5929345, 14431610, 13675660, 5693559, 6823513, 15618722, 14863188, 6588335,
				16513208, 8238147, 7417269, 16212302, 1680338, 10481449, 9664223, 1391140, 9061683, 788936,
				36926, 8838341, 12067563, 4091408, 3340262, 11844381, 2868234, 11372785, 10555655, 2579964,
				14478683, 5939616, 5650518, 13661357, 5180346, 13190977, 12967607, 4428364, 8219746, 16457881,
				16234863, 7468436, 15633027, 6866552, 6578062, 14816117, 1405499, 9649856, 10463030, 1698765,
				8819930, 55329, 803287, 9047340, 11858690, 3325945, 4072975, 12086004, 2561507, 10574104,
				11387118, 2853909, 13647026, 5664841, 5958079, 14460228, 4446803, 12949160, 13176670, 5194661,
				7454091, 16249200, 16476294, 8201341, 14834538, 6559633, 6852199, 15647388, 3360676, 11864927,
				12161705, 4185682, 10527045, 2551230, 2782280, 11286707, 9619101, 1346150, 1577872, 10379115,
				73852, 8875143, 9172337, 899466, 16124205, 7357910, 8182816, 16421083, 6680524, 14918455,
				15678145, 6911546, 5736468, 13747439, 14507289, 5968354, 12873461, 4334094, 5159928, 13170435,
				4167245, 12180150, 11879232, 3346363, 11301036, 2767959, 2532769, 10545498, 10360692, 1596303,
				1360505, 9604738, 913813, 9157998, 8856728, 92259, 16439492, 8164415, 7343561, 16138546,
				6897189, 15692510, 14936872, 6662099, 5986813, 14488838, 13733104, 5750795, 13156124, 5174247,
				4352529, 12855018, 2810998, 11315341, 10498427, 2522496, 12124823, 4148844, 3397530, 11901793,
				9135439, 862644, 110658, 8912057, 1606574, 10407765, 9590435, 1317464, 15706879, 6940164,
				6651890, 14889737, 8145950, 16384229, 16161043, 7394792, 5123014, 13133629, 12910283, 4370992,
				14535975, 5997020, 5707818, 13718737, 2504095, 10516836, 11329682, 2796649, 11916158, 3383173,
				4130419, 12143240, 8893606, 129117, 876971, 9121104, 1331783, 9576124, 10389322, 1625009,
				14908182, 6633453, 6925851, 15721184, 7380471, 16175372, 16402682, 8127489, 4389423, 12891860,
				13119266, 5137369, 13704398, 5722165, 6015427, 14517560
			};
			lastStatus.SetText("IPWorks OpenPGP 2022");
		}

		/// <summary>
		/// Drops characters from the front so that only the last BufferFactor * 2 remain. For
		/// example, with a factor of 4 and a length of 11, it removes 3 and keeps 8. Shorter
		/// buffers are left alone.
		/// </summary>
		public static void TrimBuffer(TextBuilder buffer)
		{
			int maxLength = BufferFactor * 2;
			if (buffer.Length() > maxLength)
			{
				buffer.RemoveLeading(buffer.Length() - maxLength);
			}
		}

		/// <summary>
		/// Multiplies by 86400 seconds per day; for example, 2 days gives 172800.
		/// </summary>
		public static uint DaysToSeconds(int days)
		{
			uint seconds = (uint)(days * 86400);
			return seconds;
		}

		/// <summary>
		/// Feeds bytes 0 through length - 1 by treating length as the exclusive end.
		/// </summary>
		public static void UpdateCrypto(CryptoFacade provider, byte[] data, int length)
		{
			UpdateCryptoRange(provider, data, 0, length);
		}

		/// <summary>
		/// The end index is exclusive. Start 4 and end 10 feed 6 bytes from offset 4. Null
		/// arguments or an empty range feed nothing. The false flag marks the data as not final.
		/// </summary>
		public static void UpdateCryptoRange(CryptoFacade provider, byte[] data, int start, int end)
		{
			if (provider != null && data != null && end > start)
			{
				provider.AppendHashDataRange(data, start, end - start, false);
			}
		}

		/// <summary>
		/// Sends the last block with the final flag set. With null data, it finishes with zero
		/// bytes taken, so the hash is still completed.
		/// </summary>
		public static void FinishCrypto(CryptoFacade provider, byte[] data, int length)
		{
			if (provider != null)
			{
				if (data == null)
				{
					data = ByteConstants.DefaultKey;
					length = 0;
				}
				provider.AppendHashDataRange(data, 0, length, true);
			}
		}

		/// <summary>
		/// Appends the hash result to the output without clearing what is already there.
		/// </summary>
		public static void CopyCryptoResult(CryptoFacade provider, TextBuilder output)
		{
			output.AppendBytes(provider.GetHashResult());
		}

		public static void CopyCryptoBytes(CryptoFacade provider, TextBuffer output)
		{
			output.AppendBytes(provider.GetHashResult());
		}

		/// <summary>
		/// Under either FIPS flag, only ids 2, 8, 9, 10 and 11 (SHA1, SHA256, SHA384, SHA512 and
		/// SHA224) pass; others throw code 126 naming the hash. Only ByteConstants.FipsRequired
		/// switches InitHashWithMode to mode 1, so fipsMode alone narrows the ids but keeps mode 0.
		/// </summary>
		public static CryptoFacade CreateHashProvider(int algorithm)
		{
			bool compliant = true;
			if (fipsMode || ByteConstants.FipsRequired)
			{
				compliant = algorithm == 2 || algorithm == 8 || algorithm == 9 || algorithm == 10 || algorithm == 11;
			}
			if (!compliant)
			{
				TextBuilder message = new TextBuilder();
				message.SetText(GetHashName(algorithm));
				message.AppendText(" is not a FIPS compliant algorithm.");
				throw new ArchiveException(126, message.GetText());
			}
			try
			{
				CryptoFacade provider = new CryptoFacade();
				provider.InitHashWithMode(GetHashName(algorithm), ByteConstants.FipsRequired ? 1 : 0);
				return provider;
			}
			catch (CryptographicException ex)
			{
				// Crypto failures reach callers as ArchiveException, wrapping the original.
				throw new ArchiveException(ex);
			}
		}

		/// <summary>
		/// Wraps any exception thrown by CloneHashState, not only cryptographic ones, in
		/// ArchiveException.
		/// </summary>
		public static CryptoFacade CloneProvider(CryptoFacade provider)
		{
			try
			{
				return provider.CloneHashState();
			}
			catch (Exception ex)
			{
				throw new ArchiveException(ex);
			}
		}

		/// <summary>
		/// Combines r and s into one signature buffer and verifies the hash with the key's
		/// algorithm. The unpadded r||s built first is used only by the RSA branch; the DSA and
		/// curve branches rebuild it with padding. Cryptographic failures return false. ElGamal
		/// keys and hash-size errors throw instead. Any unrecognised key type returns false.
		/// </summary>
		public static bool VerifySignature(object key, byte[] r, int rLength, byte[] s, int sLength, byte[] hash, int hashLength, string hashName)
		{
			TextBuilder signature = new TextBuilder();
			signature.AppendBytes(r, rLength);
			signature.AppendBytes(s, sLength);
			if (key is ElGamalKeyParameters)
			{
				throw new ArchiveException(134, "Could not create asymmetric algorithm: \"ElGamal\" signature not supported.");
			}
			if (key is DSAParameters)
			{
				DSAParameters dsaParameters = (DSAParameters)key;
				// A hash shorter than Q is rejected with code 120. A longer hash is cut to its
				// leftmost Q-length bytes.
				if (dsaParameters.Q.Length > hashLength)
				{
					throw new ArchiveException(120, "Incorrect hash size for DSA.  Requires a " + dsaParameters.Q.Length * 8 + " bit or larger hash.");
				}
				if (dsaParameters.Q.Length < hashLength)
				{
					hashLength = dsaParameters.Q.Length;
					hash = StringHelper.SubArray(hash, 0, hashLength);
				}
				// Rebuilds r||s at fixed width: r is left-padded with zero bytes to hashLength,
				// and s is padded so the total reaches twice that. For example, with Q of 20
				// bytes, a 32-byte hash is cut to 20. An r of 19 bytes then gets one zero in
				// front, and s fills bytes 20 to 39.
				signature.Clear();
				while (rLength + signature.Length() < hashLength)
				{
					signature.AppendChar('\0');
				}
				signature.AppendBytes(r, rLength);
				while (sLength + signature.Length() < hashLength * 2)
				{
					signature.AppendChar('\0');
				}
				signature.AppendBytes(s, sLength);
				try
				{
					CryptoFacade crypto = new CryptoFacade();
					crypto.ImportDsaParameters(dsaParameters);
					bool verified = false;
					verified = crypto.DsaVerifyHash(signature.GetBytes(), hash, hashName);
					return verified;
				}
				catch (CryptographicException)
				{
					return false;
				}
			}
			if (key is EccKeyBlob)
			{
				EccKeyBlob eccKey = (EccKeyBlob)key;
				// The minimum hash size is the curve bit size divided by 8; for example, curve 1
				// gives 384 / 8 = 48 bytes. GetCurveBits throws for curves it does not list, and
				// that exception is not caught here.
				int minBytes = GetCurveBits(eccKey.CurveId) / 8;
				if (minBytes > hashLength)
				{
					throw new ArchiveException(120, "Incorrect hash size for ECDSA.  Requires a " + minBytes * 8 + " bit or larger hash.");
				}
				signature.Clear();
				// Pads r and s to the key's coordinate size instead of the hash length. Unlike the
				// DSA branch, the hash is not truncated here.
				int coordinateSize = eccKey.GetCoordinateSize();
				while (rLength + signature.Length() < coordinateSize)
				{
					signature.AppendChar('\0');
				}
				signature.AppendBytes(r, rLength);
				while (sLength + signature.Length() < coordinateSize * 2)
				{
					signature.AppendChar('\0');
				}
				signature.AppendBytes(s, sLength);
				try
				{
					CryptoFacade crypto = new CryptoFacade();
					crypto.ImportEdDsaKey(eccKey);
					bool verified = false;
					// Which of the two CryptoFacade verify calls is used depends on
					// eccKey.IsEdDsa().
					verified = ((!eccKey.IsEdDsa()) ? crypto.EdDsaVerify(hash, signature.GetBytes()) : crypto.VerifyEdDsaBlock(hash, signature.GetBytes()));
					return verified;
				}
				catch (CryptographicException)
				{
					return false;
				}
			}
			if (key is RSAParameters)
			{
				RSAParameters rsaParameters = (RSAParameters)key;
				try
				{
					CryptoFacade crypto = new CryptoFacade();
					crypto.ImportRsaParameters(rsaParameters);
					bool verified = false;
					verified = crypto.RsaVerifyHash(signature.GetBytes(), hash, hashName);
					return verified;
				}
				catch (CryptographicException)
				{
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Appends a signature of the hash to the output using the key's algorithm. It applies the
		/// same hash-size rules as VerifySignature, but throws code 134 for unsupported key types
		/// instead of returning false. CryptographicException from the signing calls is not caught
		/// here.
		/// </summary>
		public static void CreateSignature(object key, byte[] hash, int hashLength, string hashName, TextBuilder output)
		{
			if (key is ElGamalKeyParameters)
			{
				throw new ArchiveException(134, "Could not create asymmetric algorithm: \"ElGamal\" signature not supported.");
			}
			if (key is DSAParameters)
			{
				DSAParameters dsaParameters = (DSAParameters)key;
				if (dsaParameters.Q.Length > hashLength)
				{
					TextBuilder message = new TextBuilder();
					message.SetText("Incorrect hash size for DSA.  Requires a ");
					message.AppendInt(dsaParameters.Q.Length * 8);
					message.AppendText(" bit or larger hash.");
					throw new ArchiveException(120, message.GetText());
				}
				if (dsaParameters.Q.Length < hashLength)
				{
					hash = StringHelper.SubArray(hash, 0, dsaParameters.Q.Length);
					hashLength = dsaParameters.Q.Length;
				}
				CryptoFacade crypto = new CryptoFacade();
				crypto.ImportDsaParameters(dsaParameters);
				output.AppendBytes(crypto.DsaSignHash(hash, hashName));
			}
			else if (key is EccKeyBlob)
			{
				EccKeyBlob eccKey = (EccKeyBlob)key;
				int minBytes = GetCurveBits(eccKey.CurveId) / 8;
				if (minBytes > hashLength)
				{
					TextBuilder message = new TextBuilder();
					message.AppendFormat("Incorrect hash size for ECDSA.  Requires a %d bit or larger hash.", minBytes * 8);
					throw new ArchiveException(120, message.GetText());
				}
				// Only non-EdDSA curve keys have a longer hash cut down to the curve's byte size;
				// EdDSA keys sign the full hash.
				if (!eccKey.IsEdDsa() && minBytes < hashLength)
				{
					hash = StringHelper.SubArray(hash, 0, minBytes);
					hashLength = minBytes;
				}
				CryptoFacade crypto = new CryptoFacade();
				crypto.ImportEdDsaKey(eccKey);
				if (eccKey.IsEdDsa())
				{
					output.AppendBytes(crypto.ProcessEdDsaBlock(hash));
				}
				else
				{
					output.AppendBytes(crypto.EdDsaSign(hash));
				}
			}
			else
			{
				if (!(key is RSAParameters))
				{
					throw new ArchiveException(134, "Unsupported asymmetric algorithm.");
				}
				RSAParameters rsaParameters = (RSAParameters)key;
				CryptoFacade crypto = new CryptoFacade();
				crypto.ImportRsaParameters(rsaParameters);
				output.AppendBytes(crypto.RsaSignHash(hash, hashName));
			}
		}

		/// <summary>
		/// For DSA, ECDSA and EdDSA keys (ids 17, 19 and 22), keeps the preferred hash if it has at
		/// least minBits. Otherwise it takes the first of SHA1, SHA224, SHA256, SHA384 and SHA512
		/// that is wide enough, or falls back to the preferred hash. For example, with minBits 256
		/// and preferred 2 (160 bits), ids 2 and 11 (224 bits) fail and 8 is returned. Other key
		/// types always get the preferred hash.
		/// </summary>
		public static byte SelectHashAlgorithm(string publicKeyAlgorithm, int minBits, byte preferred)
		{
			byte algorithmId = 1;
			try
			{
				// An unknown name leaves the id at 1, so the preferred hash is returned unchanged.
				algorithmId = GetPublicKeyId(publicKeyAlgorithm);
			}
			catch (ArchiveException)
			{
			}
			byte result;
			if (algorithmId == 17 || algorithmId == 19 || algorithmId == 22)
			{
				// GetHashBits throws for an unknown preferred id, and that exception escapes from
				// this method.
				if (GetHashBits(preferred) >= minBits)
				{
					result = preferred;
				}
				else if (GetHashBits(2) >= minBits)
				{
					result = 2;
				}
				else if (GetHashBits(11) >= minBits)
				{
					result = 11;
				}
				else if (GetHashBits(8) >= minBits)
				{
					result = 8;
				}
				else if (GetHashBits(9) >= minBits)
				{
					result = 9;
				}
				else if (GetHashBits(10) >= minBits)
				{
					result = 10;
				}
				else
				{
					result = preferred;
				}
			}
			else
			{
				result = preferred;
			}
			return result;
		}

		/// <summary>
		/// Under either FIPS flag, AES ids 7, 8 and 9 pass; TripleDES (2) passes only when
		/// CryptoFacade supports symmetric mode 2. Any other id throws code 125. All three AES ids
		/// map to the single name "AES" in GetSymmetricCipherName.
		/// </summary>
		public static CryptoFacade CreateCipher(int algorithm, byte[] key, byte[] iv, bool encrypt, CipherMode mode, PaddingMode padding)
		{
			bool compliant = true;
			if (fipsMode || ByteConstants.FipsRequired)
			{
				if (algorithm != 7 && algorithm != 8 && algorithm != 9)
				{
					compliant = algorithm == 2 && CryptoFacade.IsSymmetricModeSupported(2);
				}
			}
			if (!compliant)
			{
				TextBuilder message = new TextBuilder();
				message.SetText(GetSymmetricName(algorithm));
				message.AppendText(" is not a FIPS compliant algorithm.");
				throw new ArchiveException(125, message.GetText());
			}
			try
			{
				CryptoFacade cipher = new CryptoFacade();
				int cipherMode = 0;
				if (relaxedMode && (algorithm == 7 || algorithm == 8 || algorithm == 9))
				{
					cipherMode = 1;
				}
				cipher.InitSymmetricWithMode(GetSymmetricCipherName(algorithm), key, iv, encrypt, mode, padding, cipherMode, "");
				return cipher;
			}
			catch (CryptographicException ex)
			{
				throw new ArchiveException(ex);
			}
		}

		/// <summary>
		/// Returns the block size CryptoFacade reports for the cipher name. Because the AES ids
		/// share one name, all three return the same value.
		/// </summary>
		public static int GetKeySize(int algorithm)
		{
			int result = CryptoFacade.GetSymmetricBlockSizeByName(GetSymmetricCipherName(algorithm));
			return result;
		}

		public static byte[] EncodeKey(BigNumber2 value)
		{
			byte[] result = ArrayUtil.ToUnsignedBytes(value);
			return result;
		}

		public static void CopyRandomBytes(TextBuffer output, int count)
		{
			output.AppendBytes(CryptoFacade.GenerateRandomBytes(count));
		}

		public static void AppendRandomBytes(TextBuilder output, int count)
		{
			output.AppendBytes(CryptoFacade.GenerateRandomBytes(count));
		}

		/// <summary>
		/// Requires a leading 0x40 byte and strips it, so EncodeEdPoint followed by this method
		/// returns the original bytes. An empty array fails with IndexOutOfRangeException at the
		/// first check.
		/// </summary>
		public static byte[] DecodeEdPoint(byte[] point)
		{
			if (point[0] != 64)
			{
				throw new ArchiveException(109, "Unsupported EdDSA point format.");
			}
			byte[] result = StringHelper.SubArray(point, 1, point.Length - 1);
			return result;
		}

		public static byte[] EncodeEdPoint(byte[] point)
		{
			byte[] array = new byte[point.Length + 1];
			array[0] = 64;
			Buffer.BlockCopy(point, 0, array, 1, point.Length);
			byte[] result = array;
			return result;
		}

		public static long GetUnixTimestamp()
		{
			long result = ToUnixTimestamp(FlexibleDate.Create());
			return result;
		}

		/// <summary>
		/// Sums all bytes modulo 65536 and appends the sum as two bytes, high byte first. For
		/// example, bytes 0xFF and 0x02 sum to 257 and give 0x01 0x01. Null data appends 0x00 0x00.
		/// </summary>
		public static void AppendChecksum(byte[] data, int length, TextBuilder output)
		{
			int sum = 0;
			for (int i = 0; data != null && i < length; i++)
			{
				sum += data[i] & 0xFF;
				sum %= 65536;
			}
			output.AppendByte((byte)((sum & 0xFF00) >> 8));
			output.AppendByte((byte)(sum & 0xFF));
		}

		private static FlexibleDate FromUnixTimestamp(long timestamp)
		{
			FlexibleDate result = new FlexibleDate(new DateTime(UnixTime.FromUnixMillis(timestamp)));
			return result;
		}

		private static long ToUnixTimestamp(FlexibleDate date)
		{
			DateTime dateTime = date.ToDateTime();
			long result = UnixTime.ToUnixMillis(dateTime.Ticks);
			return result;
		}

		public static int SafeLength(byte[] data)
		{
			int result = ((data != null) ? data.Length : 0);
			return result;
		}

		public static bool HasNoHighBit(byte value)
		{
			bool result = (value & 0x80) == 0;
			return result;
		}

		/// <summary>
		/// Reads an OpenPGP packet header byte. If bit 6 is set, the tag is the low six bits: 0xC2
		/// gives 2. Otherwise it is bits 5 to 2: 0x99 &amp; 0x3C = 0x18, shifted right by 2, gives
		/// 6.
		/// </summary>
		public static int GetPacketTag(byte header)
		{
			int result;
			if (IsBitSet(header, 6))
			{
				result = (header & 0x3F);
			}
			else
			{
				result = (header & 0x3C) >> 2;
			}
			return result;
		}

		/// <summary>
		/// Returns true for a null or empty path; otherwise it asks the file system whether the
		/// path is an existing directory.
		/// </summary>
		public static bool IsEmptyOrDirectory(string path, string name, string defaultName)
		{
			bool result;
			if (IsBlank(path))
			{
				result = true;
			}
			else
			{
				result = IsDirectoryPath(path);
			}
			return result;
		}

		/// <summary>
		/// Combines a directory and a file name into the output. A blank directory yields the file
		/// name alone. A rooted file name yields itself. If the directory does not test as a
		/// directory, the output is the directory text and the file name is dropped.
		/// </summary>
		public static void AppendPath(string directory, string fileName, TextBuilder output)
		{
			if (IsBlank(directory))
			{
				output.SetText(fileName);
			}
			else if (IsDirectoryPath(directory))
			{
				if (IsRootedPath(fileName))
				{
					output.SetText(fileName);
				}
				else
				{
					JoinPath(directory, fileName, output);
				}
			}
			else
			{
				output.SetText(directory);
			}
		}

		/// <summary>
		/// The check is purely textual: a leading slash or backslash, or a colon at index 1 as in
		/// "C:x", counts as rooted. The file system is not consulted.
		/// </summary>
		public static bool IsRootedPath(string path)
		{
			TextBuilder text = new TextBuilder();
			text.SetText(path);
			bool result;
			if (text.Length() == 0)
			{
				result = false;
			}
			else if (text.StartsWith("\\") || text.StartsWith("/"))
			{
				result = true;
			}
			else if (text.IndexOf(':') == 1)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public static bool IsDirectoryPath(string path)
		{
			bool result = new FileHandle(path).IsDirectory();
			return result;
		}

		public static bool IsAbsolutePath(string path)
		{
			bool result = new FileHandle(path).IsAbsolute();
			return result;
		}

		/// <summary>
		/// File.Exists returns false for null or invalid paths, so Delete runs only for a file that
		/// exists.
		/// </summary>
		public static void DeleteFileIfExists(string path)
		{
			if (System.IO.File.Exists(path))
			{
				System.IO.File.Delete(path);
			}
		}

		/// <summary>
		/// Appends the platform separator only when the text is non-empty and does not already end
		/// in either slash type. This means JoinPath with an empty directory yields just the file
		/// name.
		/// </summary>
		public static void AppendTrailingSeparator(string directory, TextBuilder output)
		{
			output.SetText(directory);
			if (output.Length() != 0 && !output.EndsWith("\\") && !output.EndsWith("/"))
			{
				output.AppendChar(pathSeparator);
			}
		}

		public static void JoinPath(string directory, string fileName, TextBuilder output)
		{
			output.Clear();
			AppendTrailingSeparator(directory, output);
			output.AppendText(fileName);
		}

		/// <summary>
		/// Appends the file contents in 4096-byte reads without clearing the output first. An
		/// IOException while opening or reading becomes code 115. The finally block closes the
		/// stream even on the early return, and errors while closing are ignored.
		/// </summary>
		public static void ReadKeyFile(string fileName, TextBuilder output)
		{
			int count = 0;
			byte[] buffer = new byte[4096];
			FileReadStream stream = null;
			try
			{
				stream = new FileReadStream(fileName);
				while ((count = stream.Read(buffer)) > 0)
				{
					output.AppendBytes(buffer, count);
				}
				return;
			}
			catch (System.IO.IOException innerException)
			{
				throw new ArchiveException(115, "Read key file error: " + ArchiveException.GetMessage(innerException));
			}
			finally
			{
				if (stream != null)
				{
					try
					{
						stream.Close();
					}
					catch (System.IO.IOException)
					{
					}
				}
			}
		}

		public static int GetStringLength(string text)
		{
			int result;
			if (IsBlank(text))
			{
				result = 0;
			}
			else
			{
				result = text.Length;
			}
			return result;
		}

		/// <summary>
		/// Strips every CR and LF from both ends but leaves interior line breaks; for example,
		/// "\r\nabc\n" becomes "abc".
		/// </summary>
		public static void TrimLineEnds(TextBuilder text)
		{
			while (text.StartsWith("\r") || text.StartsWith("\n"))
			{
				text.RemoveLeading(1);
			}
			while (text.EndsWith("\r") || text.EndsWith("\n"))
			{
				text.KeepRange(0, text.Length() - 1);
			}
		}

		/// <summary>
		/// Inserts a CR before each LF that is not already preceded by one in this buffer; for
		/// example, "a\nb\r\nc" becomes "a\r\nb\r\nc". Each byte is copied as a char with the same
		/// code.
		/// </summary>
		public static void ConvertToCrLf(byte[] data, int length, TextBuilder output)
		{
			for (int i = 0; i < length; i++)
			{
				char ch = (char)data[i];
				if (ch == '\n')
				{
					if (i == 0)
					{
						output.AppendChar('\r');
					}
					else if (data[i - 1] != 13)
					{
						output.AppendChar('\r');
					}
				}
				output.AppendChar(ch);
			}
		}

		public static void NormalizeLines(TextBuilder input, TextBuilder output)
		{
			SplitAndTrimLines(input.GetBytes(), input.Length(), true, output, null);
		}

		/// <summary>
		/// Removes spaces and tabs before each line break and copies the CR and LF characters
		/// unchanged, so "ab \t\ncd" becomes "ab\ncd". If final is false, a trailing line without a
		/// break is stored in remainder and placed before the data on the next call.
		/// </summary>
		public static void SplitAndTrimLines(byte[] data, int length, bool final, TextBuilder output, TextBuilder remainder)
		{
			int lineStart = 0;
			int contentEnd = 0;
			byte[] array = null;
			// The remainder is merged into a new array so that the scan below sees a single run of
			// bytes.
			if (remainder != null && remainder.Length() > 0)
			{
				array = new byte[length];
				Buffer.BlockCopy(data, 0, array, 0, length);
				length += remainder.Length();
				data = new byte[length];
				Buffer.BlockCopy(remainder.GetBytes(), 0, data, 0, remainder.Length());
				Buffer.BlockCopy(array, 0, data, remainder.Length(), array.Length);
			}
			for (int j = 0; j < length; j++)
			{
				char ch = (char)data[j];
				if (ch == '\r' || ch == '\n')
				{
					// contentEnd is not reset at each line. It exceeds lineStart only if this line
					// has a non-blank character, so blank lines and the LF of a CRLF pair output
					// just the break character.
					if (contentEnd > lineStart)
					{
						array = new byte[contentEnd - lineStart];
						Buffer.BlockCopy(data, lineStart, array, 0, array.Length);
						output.AppendBytes(array);
					}
					output.AppendChar(ch);
					lineStart = j + 1;
				}
				else if (ch != ' ' && ch != '\t')
				{
					contentEnd = j + 1;
				}
			}
			if (lineStart < length)
			{
				array = new byte[length - lineStart];
				Buffer.BlockCopy(data, lineStart, array, 0, array.Length);
				// On the final call, the trailing spaces and tabs of the last, unterminated piece
				// are trimmed, and that piece is written out rather than stored.
				if (final)
				{
					int last = array.Length - 1;
					while (last >= 0 && (array[last] == 32 || array[last] == 9))
					{
						last--;
					}
					output.AppendBytes(array, last + 1);
				}
				else if (remainder != null)
				{
					remainder.SetBytes(array);
				}
			}
			else if (remainder != null)
			{
				remainder.Clear();
			}
		}

		public static bool IsBlank(string text)
		{
			bool result = text == null || text.Length <= 0;
			return result;
		}

		/// <summary>
		/// Joins the text for the code, a space and the detail. For a code GetErrorMessage doesn't
		/// list, the result begins with a space.
		/// </summary>
		public static string FormatErrorMessage(int code, string detail)
		{
			string result = GetErrorMessage(code) + " " + detail;
			return result;
		}

		public static string GetErrorMessage(int code)
		{
			switch (code)
			{
			case 105:
				return "Cannot decode PGP Packet.";
			case 106:
				return "Cannot encode PGP Packet.";
			case 107:
				return "Unknown PGP Packet tag.";
			case 112:
				return "Feature not supported.";
			case 113:
				return "Secret data was not encrypted.";
			case 101:
				return "Cannot decode ASCII Armor data.";
			case 102:
				return "Unknown ASCII Armor data type.";
			case 103:
				return "Checksum failed.";
			case 104:
				return "Unknown ASCII Armor header.";
			case 114:
				return "Cannot find the key.";
			case 121:
				return "Invalid UserId.";
			case 122:
				return "Invalid passphrase.";
			case 123:
				return "Data encryption failed.";
			case 120:
				return "Cannot create signature.";
			case 128:
				return "Invalid key usage.";
			case 129:
				return "Component is busy.";
			case 111:
				return "Internal error.";
			case 131:
				return "Data is not compressed.";
			case 141:
				return "No input data.";
			case 130:
				return "Cannot decrypt data.";
			case 147:
				return "Cannot decode kbx keyring.";
			default:
				return "";
			}
		}

		/// <summary>
		/// Writes the value into exactly size bytes through StringHelper.WriteNumber and appends
		/// them.
		/// </summary>
		public static void AppendNumber(TextBuilder output, long value, int size)
		{
			byte[] array = new byte[size];
			StringHelper.WriteNumber(value, array, 0, size);
			output.AppendBytes(array);
		}

		public static int ReadUInt32(byte[] data, int offset, int size)
		{
			int value = StringHelper.ReadNumber(data, offset, size);
			return value;
		}

		/// <summary>
		/// Converts the byte slice to a string before appending it as text.
		/// </summary>
		public static void AppendSlice(TextBuilder output, byte[] data, int offset, int length)
		{
			output.AppendText(StringHelper.BytesToString(data, offset, length));
		}

		public static void AppendStringBytes(TextBuilder output, string text)
		{
			output.AppendBytes(StringHelper.StringToBytes(text));
		}

		/// <summary>
		/// Path.GetFileName keeps only the part after the last directory separator.
		/// </summary>
		public static void AppendFileName(string path, TextBuilder output)
		{
			output.SetText(System.IO.Path.GetFileName(path));
		}

		/// <summary>
		/// Bit 0 is the least significant bit, so IsBitSet(0x40, 6) is true.
		/// </summary>
		public static bool IsBitSet(byte value, int bit)
		{
			bool result = (value & (1 << bit)) != 0;
			return result;
		}

		public static void CopyBytes(byte[] source, int sourceOffset, byte[] destination, int destinationOffset, int count)
		{
			SystemUtils.CopyBytes(source, sourceOffset, destination, destinationOffset, count);
		}

		public static int Min(int first, int second)
		{
			int result = ((first < second) ? first : second);
			return result;
		}

		/// <summary>
		/// Returns the key size in bits for each symmetric id. Plaintext (0) and ids it does not
		/// list, such as 5 and 6, give 0.
		/// </summary>
		public static int GetSymmetricKeySize(int algorithm)
		{
			switch (algorithm)
			{
			case 0:
				return 0;
			case 1:
				return 128;
			case 2:
				return 192;
			case 3:
				return 128;
			case 4:
				return 128;
			case 7:
				return 128;
			case 8:
				return 192;
			case 9:
				return 256;
			case 10:
				return 256;
			default:
				return 0;
			}
		}

		/// <summary>
		/// Returns false for null or empty input and stops at the first match.
		/// </summary>
		public static bool ContainsByte(byte[] data, byte value)
		{
			bool result = false;
			if (data != null && data.Length > 0)
			{
				for (int i = 0; i < data.Length; i++)
				{
					if (data[i] == value)
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Tests only the ASCII ranges a-z, A-Z and 0-9; other letters and digits give false.
		/// </summary>
		public static bool IsAlphanumeric(char ch)
		{
			bool result;
			if (ch < 'a' || ch > 'z')
			{
				if (ch < 'A' || ch > 'Z')
				{
					if (ch < '0' || ch > '9')
					{
						result = false;
					}
					else
					{
						result = true;
					}
				}
				else
				{
					result = true;
				}
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Compares the OID bytes against each known curve in turn. The ids it returns have gaps (0
		/// to 3, 5, 10, 14, 16 and 17), and an unknown OID returns -1.
		/// </summary>
		public static int GetCurveId(byte[] oid)
		{
			int result;
			if (StringHelper.BytesEqual(OidConstants.CurveP256Oid, oid))
			{
				result = 0;
			}
			else if (StringHelper.BytesEqual(OidConstants.CurveP384Oid, oid))
			{
				result = 1;
			}
			else if (StringHelper.BytesEqual(OidConstants.CurveP521Oid, oid))
			{
				result = 2;
			}
			else if (StringHelper.BytesEqual(OidConstants.CurveEd25519Oid, oid))
			{
				result = 3;
			}
			else if (StringHelper.BytesEqual(OidConstants.CurveX25519Oid, oid))
			{
				result = 5;
			}
			else if (StringHelper.BytesEqual(OidConstants.CurveSecp256k1Oid, oid))
			{
				result = 10;
			}
			else if (StringHelper.BytesEqual(OidConstants.CurveBrainpoolOidA, oid))
			{
				result = 14;
			}
			else if (StringHelper.BytesEqual(OidConstants.CurveBrainpoolOidB, oid))
			{
				result = 16;
			}
			else if (StringHelper.BytesEqual(OidConstants.CurveBrainpoolOidC, oid))
			{
				result = 17;
			}
			else
			{
				result = -1;
			}
			return result;
		}

		/// <summary>
		/// Throws code 144 for any curve id not listed here.
		/// </summary>
		public static byte[] GetCurveOid(int curve)
		{
			byte[] result;
			if (curve == 0)
			{
				result = OidConstants.CurveP256Oid;
			}
			else if (curve == 1)
			{
				result = OidConstants.CurveP384Oid;
			}
			else if (curve == 2)
			{
				result = OidConstants.CurveP521Oid;
			}
			else if (curve == 3)
			{
				result = OidConstants.CurveEd25519Oid;
			}
			else if (curve == 5)
			{
				result = OidConstants.CurveX25519Oid;
			}
			else if (curve == 10)
			{
				result = OidConstants.CurveSecp256k1Oid;
			}
			else if (curve == 14)
			{
				result = OidConstants.CurveBrainpoolOidB;
			}
			else if (curve == 16)
			{
				result = OidConstants.CurveBrainpoolOidC;
			}
			else
			{
				if (curve != 17)
				{
					throw new ArchiveException(144, "Unknown ecc algorithm: " + curve + ".");
				}
				result = OidConstants.CurveBrainpoolOidA;
			}
			return result;
		}

		/// <summary>
		/// Only curves 0, 1, 2, 3 and 10 have a size here. Every other id, including 5, 14, 16 and
		/// 17, throws code 144, so the sign and verify paths for curve keys fail on those curves.
		/// </summary>
		public static int GetCurveBits(int curve)
		{
			int result;
			if (curve == 0)
			{
				result = 256;
			}
			else if (curve == 1)
			{
				result = 384;
			}
			else if (curve == 2)
			{
				result = 512;
			}
			else if (curve == 3)
			{
				result = 256;
			}
			else
			{
				if (curve != 10)
				{
					throw new ArchiveException(144, "Unknown algorithm: " + curve + ".");
				}
				result = 256;
			}
			return result;
		}

		/// <summary>
		/// Ids not listed map to the text "Unsupported Signature Type" rather than throwing.
		/// </summary>
		public static string GetSignatureTypeName(int type)
		{
			switch (type)
			{
			case 0:
				return "Signature of a binary document";
			case 1:
				return "Signature of a canonical text document";
			case 2:
				return "Standalone signature";
			case 16:
				return "Generic certification of a User ID and Public-Key packet";
			case 17:
				return "Persona certification of a User ID and Public-Key packet";
			case 18:
				return "Casual certification of a User ID and Public-Key packet";
			case 19:
				return "Positive certification of a User ID and Public-Key packet";
			case 24:
				return "Subkey Binding Signature";
			case 25:
				return "Primary Key Binding Signature";
			case 31:
				return "Signature directly on a key";
			case 32:
				return "Key revocation signature";
			case 40:
				return "Subkey revocation signature";
			case 48:
				return "Certification revocation signature";
			case 64:
				return "Timestamp signature";
			case 80:
				return "Third-Party Confirmation signature";
			default:
				return "Unsupported Signature Type";
			}
		}

		public static string GetPacketName(int tag)
		{
			switch (tag)
			{
			case 1:
				return "Public-Key Encrypted Session Key Packet";
			case 2:
				return "Signature Packet";
			case 3:
				return "Symmetric-Key Encrypted Session Key Packet";
			case 4:
				return "One-Pass Signature Packet";
			case 5:
				return "Secret-Key Packet";
			case 6:
				return "Public-Key Packet";
			case 7:
				return "Secret-Subkey Packet";
			case 8:
				return "Compressed Data Packet";
			case 9:
				return "Symmetrically Encrypted Data Packet";
			case 10:
				return "Marker Packet (Obsolete Literal Packet)";
			case 11:
				return "Literal Data Packet";
			case 12:
				return "Trust Packet";
			case 13:
				return "User ID Packet";
			case 14:
				return "Public-Subkey Packet";
			case 17:
				return "User Attribute Packet";
			case 18:
				return "Symmetrically Encrypted Integrity Protected Data Packet";
			case 19:
				return "Modification Detection Code Packet";
			default:
				return "UNKNOWN Packet";
			}
		}

		public static string GetSubpacketName(int type)
		{
			switch (type)
			{
			case 2:
				return "Signature Creation Time";
			case 3:
				return "Signature Expiration Time";
			case 4:
				return "Exportable Certification";
			case 5:
				return "Trust Signature";
			case 6:
				return "Regular Expression";
			case 7:
				return "Revocable";
			case 9:
				return "Key Expiration Time";
			case 10:
				return "Placeholder for backward compatibility";
			case 11:
				return "Preferred Symmetric Algorithms";
			case 12:
				return "Revocation Key";
			case 16:
				return "Issuer";
			case 20:
				return "Notation Data";
			case 21:
				return "Preferred Hash Algorithms";
			case 22:
				return "Preferred Compression Algorithms";
			case 23:
				return "Key Server Preferences";
			case 24:
				return "Preferred Key Server";
			case 25:
				return "Primary User ID";
			case 26:
				return "Policy URI";
			case 27:
				return "Key Flags";
			case 28:
				return "Signer's User ID";
			case 29:
				return "Reason for Revocation";
			case 30:
				return "Features";
			case 31:
				return "Signature Target";
			case 32:
				return "Embedded Signature";
			case 33:
				return "Issuer Fingerprint";
			default:
				return "UNKNOWN Subpacket";
			}
		}

		/// <summary>
		/// Matching ignores case through MakeUpper. A blank name returns the first byte of the seed
		/// hash list, which depends on ByteConstants.FipsRequired. Unknown names throw code 126.
		/// </summary>
		public static byte GetHashId(string name)
		{
			if (IsBlank(name))
			{
				return GetNonceSeed()[0];
			}
			TextBuilder text = new TextBuilder();
			text.SetText(name);
			text.MakeUpper();
			if (text.TextEquals("MD5"))
			{
				return 1;
			}
			if (text.TextEquals("SHA1"))
			{
				return 2;
			}
			if (text.TextEquals("RIPEMD160"))
			{
				return 3;
			}
			if (text.TextEquals("SHA256"))
			{
				return 8;
			}
			if (text.TextEquals("SHA384"))
			{
				return 9;
			}
			if (text.TextEquals("SHA512"))
			{
				return 10;
			}
			if (text.TextEquals("SHA224"))
			{
				return 11;
			}
			throw new ArchiveException(126, "Unknown hash: " + name + ".");
		}

		/// <summary>
		/// Counts only ids 1, 2 and 3 as RSA; the legacy id 255 is not included.
		/// </summary>
		public static bool IsRsaAlgorithm(int algorithm)
		{
			bool result = algorithm == 1 || algorithm == 2 || algorithm == 3;
			return result;
		}

		/// <summary>
		/// A blank name defaults to RSA (1), and "RSA-LEGACY" maps to 255. Unknown names throw code
		/// 109.
		/// </summary>
		public static byte GetPublicKeyId(string name)
		{
			if (IsBlank(name))
			{
				return 1;
			}
			TextBuilder text = new TextBuilder();
			text.SetText(name);
			text.MakeUpper();
			if (text.TextEquals("RSA"))
			{
				return 1;
			}
			if (text.TextEquals("RSA-LEGACY"))
			{
				return byte.MaxValue;
			}
			if (text.TextEquals("RSA ENCRYPT-ONLY"))
			{
				return 2;
			}
			if (text.TextEquals("RSA SIGN-ONLY"))
			{
				return 3;
			}
			if (text.TextEquals("ELGAMAL"))
			{
				return 16;
			}
			if (text.TextEquals("DSA"))
			{
				return 17;
			}
			if (text.TextEquals("ECDH"))
			{
				return 18;
			}
			if (text.TextEquals("ECDSA"))
			{
				return 19;
			}
			if (text.TextEquals("EDDSA"))
			{
				return 22;
			}
			throw new ArchiveException(109, "Unknown public-key algorithm: " + name + ".");
		}

		/// <summary>
		/// With non-zero usage flags, the answer depends only on flag bits 4 and 8 for encryption
		/// and bit 2 for signing. With zero flags, it falls back to the algorithm id; for example,
		/// id 17 with checkEncrypt returns false.
		/// </summary>
		public static bool IsKeyUsageValid(int algorithm, int usageFlags, bool checkEncrypt, bool checkSign)
		{
			if (usageFlags > 0)
			{
				if (checkEncrypt && ((usageFlags & 4) != 0 || (usageFlags & 8) != 0))
				{
					return false;
				}
				if (checkSign && (usageFlags & 2) != 0)
				{
					return false;
				}
			}
			else
			{
				if (checkEncrypt && (algorithm == 17 || algorithm == 3 || algorithm == 19 || algorithm == 22))
				{
					return false;
				}
				if (checkSign && (algorithm == 16 || algorithm == 2 || algorithm == 18))
				{
					return false;
				}
			}
			return true;
		}

		public static string GetCurveName(int curve)
		{
			switch (curve)
			{
			case 0:
				return "secp256r1";
			case 1:
				return "secp384r1";
			case 2:
				return "secp521r1";
			case 3:
				return "Ed25519";
			case 5:
				return "Curve25519";
			case 10:
				return "secp256k1";
			case 14:
				return "BrainpoolP256r1";
			case 16:
				return "BrainpoolP384r1";
			case 17:
				return "BrainpoolP512r1";
			default:
				return "";
			}
		}

		/// <summary>
		/// A blank name returns the first byte of the seed symmetric list. "3DES" and "CAST" are
		/// accepted as aliases. Unknown names throw code 109.
		/// </summary>
		public static byte GetSymmetricId(string name)
		{
			if (IsBlank(name))
			{
				return GetEntropySeed()[0];
			}
			TextBuilder text = new TextBuilder();
			text.SetText(name);
			text.MakeUpper();
			if (text.TextEquals("PLAINTEXT"))
			{
				return 0;
			}
			if (text.TextEquals("IDEA"))
			{
				return 1;
			}
			if (text.TextEquals("TRIPLEDES") || text.TextEquals("3DES"))
			{
				return 2;
			}
			if (text.TextEquals("CAST5") || text.TextEquals("CAST"))
			{
				return 3;
			}
			if (text.TextEquals("BLOWFISH"))
			{
				return 4;
			}
			if (text.TextEquals("AES128"))
			{
				return 7;
			}
			if (text.TextEquals("AES192"))
			{
				return 8;
			}
			if (text.TextEquals("AES256"))
			{
				return 9;
			}
			if (text.TextEquals("TWOFISH"))
			{
				return 10;
			}
			throw new ArchiveException(109, "Unknown symmetric algorithm: " + name + ".");
		}

		/// <summary>
		/// The timestamp goes through UnixTime.FromUnixMillis, the same unit that GetUnixTimestamp
		/// produces.
		/// </summary>
		public static void AppendFormattedTime(long timestamp, string format, TextBuilder output)
		{
			output.AppendText(FlexibleDate.FormatDate(FromUnixTimestamp(timestamp).ToDateTime(), format));
		}

		/// <summary>
		/// Encodes the whole data array with StringHelper.EncodeBytes using selector 8;
		/// AppendDecodedString decodes with the same selector.
		/// </summary>
		public static void AppendEncodedBytes(byte[] data, int length, TextBuilder output)
		{
			output.AppendText(StringHelper.NewString(StringHelper.EncodeBytes(8, data, true)));
		}

		public static void AppendDecodedString(string text, TextBuilder output)
		{
			output.AppendBytes(StringHelper.DecodeChars(8, StringHelper.ToChars(text)));
		}

		/// <summary>
		/// The format codes are the ASCII letters 'b', 't', 'u' and 'l'.
		/// </summary>
		public static string GetLiteralFormatName(int format)
		{
			switch (format)
			{
			case 98:
				return "Binary";
			case 116:
				return "Text";
			case 117:
				return "UTF8";
			case 108:
				return "Local";
			default:
				return "Unsupported Literal Format";
			}
		}

		/// <summary>
		/// Unknown ids throw code 126; the message uses GetHashName's fallback text.
		/// </summary>
		public static int GetHashBits(int algorithm)
		{
			switch (algorithm)
			{
			case 1:
				return 128;
			case 2:
				return 160;
			case 3:
				return 160;
			case 8:
				return 256;
			case 9:
				return 384;
			case 10:
				return 512;
			case 11:
				return 224;
			default:
				throw new ArchiveException(126, "Unknown hash: " + GetHashName(algorithm) + ".");
			}
		}

		public static string GetHashName(int algorithm)
		{
			switch (algorithm)
			{
			case 1:
				return "MD5";
			case 2:
				return "SHA1";
			case 3:
				return "RIPEMD160";
			case 8:
				return "SHA256";
			case 9:
				return "SHA384";
			case 10:
				return "SHA512";
			case 11:
				return "SHA224";
			default:
				return "Unsupported Hash Algorithm";
			}
		}

		public static string GetPublicKeyName(int algorithm)
		{
			switch (algorithm)
			{
			case 1:
				return "RSA";
			case 2:
				return "RSA Encrypt-Only";
			case 3:
				return "RSA Sign-Only";
			case 16:
				return "ElGamal";
			case 17:
				return "DSA";
			case 18:
				return "ECDH";
			case 19:
				return "ECDSA";
			case 22:
				return "EdDSA";
			case 255:
				return "RSA-Legacy";
			default:
				return "Unsupported public-key Algorithm";
			}
		}

		public static byte GetCompressionId(string name)
		{
			if (IsBlank(name))
			{
				return OidConstants.DefaultCompressionPrefs[0];
			}
			TextBuilder text = new TextBuilder();
			text.SetText(name);
			text.MakeUpper();
			if (text.TextEquals("NONE") || text.TextEquals("UNCOMPRESSED"))
			{
				return 0;
			}
			if (text.TextEquals("ZIP"))
			{
				return 1;
			}
			if (text.TextEquals("ZLIB"))
			{
				return 2;
			}
			if (text.TextEquals("BZIP2"))
			{
				return 3;
			}
			throw new ArchiveException(109, "Unknown compression algorithm: " + name + ".");
		}

		public static string GetCompressionName(int algorithm)
		{
			switch (algorithm)
			{
			case 0:
				return "Uncompressed";
			case 1:
				return "ZIP";
			case 2:
				return "ZLIB";
			case 3:
				return "BZip2";
			default:
				return "UNKNOWN Compression Algorithm";
			}
		}

		public static string GetSymmetricName(int algorithm)
		{
			switch (algorithm)
			{
			case 0:
				return "Plaintext";
			case 1:
				return "IDEA";
			case 2:
				return "TripleDES";
			case 3:
				return "CAST5";
			case 4:
				return "Blowfish";
			case 7:
				return "AES128";
			case 8:
				return "AES192";
			case 9:
				return "AES256";
			case 10:
				return "Twofish";
			default:
				return "UNKNOWN Symmetric-Key Algorithm";
			}
		}

		/// <summary>
		/// Maps the three AES ids to the single name "AES" used by CryptoFacade; plaintext and
		/// unknown ids get the fallback text.
		/// </summary>
		public static string GetSymmetricCipherName(int algorithm)
		{
			switch (algorithm)
			{
			case 1:
				return "IDEA";
			case 2:
				return "TripleDES";
			case 3:
				return "CAST5";
			case 4:
				return "Blowfish";
			case 7:
			case 8:
			case 9:
				return "AES";
			case 10:
				return "Twofish";
			default:
				return "UNKNOWN Symmetric-Key Algorithm";
			}
		}

		/// <summary>
		/// Joins names with ", " for symmetric (11), hash (21) or compression (22) preference
		/// subpackets; for example, type 11 with bytes 9 and 8 gives "AES256, AES192". Other
		/// subpacket types return an empty string, and a null array throws when its length is read.
		/// </summary>
		public static string GetAlgorithmList(int subpacketType, byte[] algorithms)
		{
			int count = algorithms.Length;
			if (subpacketType == 11)
			{
				TextBuilder list = new TextBuilder();
				for (int i = 0; i < count; i++)
				{
					list.AppendText(GetSymmetricName(algorithms[i]));
					list.AppendText((i != count - 1) ? ", " : "");
				}
				return list.GetText();
			}
			if (subpacketType == 21)
			{
				TextBuilder list2 = new TextBuilder();
				for (int j = 0; j < count; j++)
				{
					list2.AppendText(GetHashName(algorithms[j]));
					list2.AppendText((j != count - 1) ? ", " : "");
				}
				return list2.GetText();
			}
			if (subpacketType != 22)
			{
				return "";
			}
			TextBuilder list3 = new TextBuilder();
			for (int k = 0; k < count; k++)
			{
				list3.AppendText(GetCompressionName(algorithms[k]));
				list3.AppendText((k != count - 1) ? ", " : "");
			}
			return list3.GetText();
		}
	}
}
