/*
 * Static PGP support code: it maps numeric algorithm, packet and flag ids to names and back,
 * creates hash, cipher and key-parameter objects with FIPS-style gating, signs and verifies
 * digests with DSA, ECC or RSA parameters, and normalises text and file paths. The static fields
 * are process-wide state. fipsMode, strictMode and AuthenticatorBase.eeh decide which algorithms
 * the factories accept. The session key, salt and counter buffers are seeded lazily on first read
 * and then extended by the Append* methods. Key objects from CreatePublicKeyAlgorithm feed
 * CreateSignature and VerifySignature, whose branch follows the object's runtime type. The parse
 * methods fall back to the first bytes of the same header arrays used to seed the buffers.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Archiving
{
	/// <summary>
	/// Holds only static members, so every setting and buffer below is shared by all callers. The
	/// named constants are private, so callers pass the numeric algorithm, packet and flag ids as
	/// plain ints or bytes.
	/// </summary>
	internal sealed class PgpHelpers
	{
		/// <summary>
		/// Hash algorithm ids. ParseHashAlgorithm, GetHashName and GetHashBitLength map between
		/// these, names and digest sizes, and SelectHashAlgorithm tries them in ascending digest
		/// size.
		/// </summary>
		private const int ALGO_HASH_MD5 = 1;
		private const int ALGO_HASH_SHA1 = 2;
		private const int ALGO_HASH_RIPEMD160 = 3;
		private const int ALGO_HASH_SHA256 = 8;
		private const int ALGO_HASH_SHA384 = 9;
		private const int ALGO_HASH_SHA512 = 10;
		private const int ALGO_HASH_SHA224 = 11;

		/// <summary>
		/// Digest sizes in bits, not bytes. GetHashBitLength returns these, and SelectHashAlgorithm
		/// compares them directly with its minKeySize argument.
		/// </summary>
		private const int HASH_MD5_DIGEST_LENGTH = 128;
		private const int HASH_SHA1_DIGEST_LENGTH = 160;
		private const int HASH_SHA256_DIGEST_LENGTH = 256;
		private const int HASH_SHA384_DIGEST_LENGTH = 384;
		private const int HASH_SHA512_DIGEST_LENGTH = 512;
		private const int HASH_SHA224_DIGEST_LENGTH = 224;

		/// <summary>
		/// Public-key algorithm ids. Ids 1, 2 and 3 form the RSA family tested by IsRsaAlgorithm;
		/// 255 is outside that test, so CreatePublicKeyAlgorithm rejects it.
		/// </summary>
		private const int ALGO_PUBKEY_RSA = 1;
		private const int ALGO_PUBKEY_RSA_E = 2;
		private const int ALGO_PUBKEY_RSA_S = 3;
		private const int ALGO_PUBKEY_ELGAMAL = 16;
		private const int ALGO_PUBKEY_DSA = 17;
		private const int ALGO_PUBKEY_ECDH = 18;
		private const int ALGO_PUBKEY_ECDSA = 19;
		private const int ALGO_PUBKEY_EDDSA = 22;
		private const int ALGO_PUBKEY_RSA_LEGACY = 255;

		/// <summary>
		/// Symmetric algorithm ids. The three AES sizes share one cipher name in
		/// GetSymmetricCipherName and differ only in GetSymmetricKeySizeBits and
		/// GetSymmetricAlgorithmName.
		/// </summary>
		private const int ALGO_ENCR_PLAINTEXT = 0;
		private const int ALGO_ENCR_IDEA = 1;
		private const int ALGO_ENCR_TDES = 2;
		private const int ALGO_ENCR_CAST5 = 3;
		private const int ALGO_ENCR_BLOWFISH = 4;
		private const int ALGO_ENCR_AES128 = 7;
		private const int ALGO_ENCR_AES192 = 8;
		private const int ALGO_ENCR_AES256 = 9;
		private const int ALGO_ENCR_TWOFISH = 10;

		/// <summary>
		/// Compression ids. ParseCompressionAlgorithm falls back to the first byte of
		/// ByteConstants2.K when given no name.
		/// </summary>
		private const int ALGO_COMPR_UNCOMPRESSED = 0;
		private const int ALGO_COMPR_ZIP = 1;
		private const int ALGO_COMPR_ZLIB = 2;
		private const int ALGO_COMPR_BZIP2 = 3;

		/// <summary>
		/// Curve ids shared by ParseCurveName, GetCurveName, GetEccOidBytes and the curve checks.
		/// IsValidCurveForAlgorithm also accepts ids 4 and 6, which have no constant here.
		/// </summary>
		private const int ECC_NIST256 = 0;
		private const int ECC_NIST384 = 1;
		private const int ECC_NIST521 = 2;
		private const int ECC_ED25519 = 3;
		private const int ECC_CURVE25519 = 5;
		private const int ECC_SECP256K1 = 10;
		private const int ECC_BRAINPOOLP256R1 = 14;
		private const int ECC_BRAINPOOLP384R1 = 16;
		private const int ECC_BRAINPOOLP512R1 = 17;

		/// <summary>
		/// Error codes that GetErrorText can describe. Other codes thrown in this class, such as
		/// 109, 125, 126, 134 and 144, have no text there and yield an empty prefix.
		/// </summary>
		private const int ERROR_PARSE_ARMOR = 101;
		private const int ERROR_UNKNOWN_ARMORTYPE = 102;
		private const int ERROR_ARMOR_CRC = 103;
		private const int ERROR_ARMOR_HEADER = 104;
		private const int ERROR_PARSE_PACKET = 105;
		private const int ERROR_GENERATE_PACKET = 106;
		private const int ERROR_UNKNOWN_PACKETTAG = 107;
		private const int ERROR_GENERAL = 111;
		private const int ERROR_FEATURE_NOT_SUPPORTED = 112;
		private const int ERROR_UNENCRYPTED_DATA = 113;
		private const int ERROR_NO_RECIPIENT_KEY = 114;
		private const int ERROR_READ_KEY_FILE = 115;
		private const int ERROR_CREATE_DIRECTORY = 116;
		private const int ERROR_SIGN = 120;
		private const int ERROR_BAD_USERID = 121;
		private const int ERROR_BAD_PASSPHRASE = 122;
		private const int ERROR_ENCRYPT = 123;
		private const int ERROR_SET_KEY_USAGE = 128;
		private const int ERROR_BUSY = 129;
		private const int ERROR_DECRYPT = 130;
		private const int ERROR_NOT_COMPRESSED = 131;
		private const int ERROR_NO_INPUT_DATA = 141;
		private const int ERROR_KBX = 147;

		/// <summary>
		/// Signature type codes, used only to pick a description in GetSignatureTypeName.
		/// </summary>
		private const int SIG_TYPE_BINARY = 0;
		private const int SIG_TYPE_CANONICAL_TEXT = 1;
		private const int SIG_TYPE_STANDALONE = 2;
		private const int SIG_TYPE_PKUID_GENERIC = 16;
		private const int SIG_TYPE_PKUID_PERSONA = 17;
		private const int SIG_TYPE_PKUID_CASUAL = 18;
		private const int SIG_TYPE_PKUID_POSITIVE = 19;
		private const int SIG_TYPE_SUBKEY = 24;
		private const int SIG_TYPE_PRIMKEY = 25;
		private const int SIG_TYPE_DIRECT = 31;
		private const int SIG_TYPE_KEY_REV = 32;
		private const int SIG_TYPE_SUBKEY_REV = 40;
		private const int SIG_TYPE_CERT_REV = 48;
		private const int SIG_TYPE_TIMESTAMP = 64;
		private const int SIG_TYPE_PKUID_3RPARTY_CONFIRM = 80;

		/// <summary>
		/// Packet tag values of the kind GetPacketTag extracts; GetPacketTypeName describes them.
		/// </summary>
		private const int PUBKEY_ENCRYPTED_PACKET = 1;
		private const int SIGNATURE_PACKET = 2;
		private const int SYMKEY_ENCRYPTED_PACKET = 3;
		private const int ONEPASS_SIGNATURE_PACKET = 4;
		private const int SECRETKEY_PACKET = 5;
		private const int PUBLICKEY_PACKET = 6;
		private const int SECRETSUBKEY_PACKET = 7;
		private const int COMPRESSED_DATA_PACKET = 8;
		private const int SYMENCRYPTED_DATA_PACKET = 9;
		private const int MARKER_PACKET = 10;
		private const int LITERAL_DATA_PACKET = 11;
		private const int TRUST_PACKET = 12;
		private const int USER_ID_PACKET = 13;
		private const int PUBLICSUBKEY_PACKET = 14;
		private const int USER_ATTRIBUTE_PACKET = 17;
		private const int SYMENCRYPTED_INTEGRITY_PROTECTED_DATA_PACKET = 18;
		private const int MODIFICATION_DETECTION_CODE_PACKET = 19;

		/// <summary>
		/// Signature subpacket types. Three of them (11, 21 and 22) also select the name table in
		/// FormatAlgorithmList.
		/// </summary>
		private const int SIG_SUBPACKET_SIG_CREATE_TIME = 2;
		private const int SIG_SUBPACKET_SIG_EXPIRE_TIME = 3;
		private const int SIG_SUBPACKET_EXPORTABLE_CERT = 4;
		private const int SIG_SUBPACKET_TRUST_SIG = 5;
		private const int SIG_SUBPACKET_REGEX = 6;
		private const int SIG_SUBPACKET_REVOCABLE = 7;
		private const int SIG_SUBPACKET_KEY_EXPIRATION_TIME = 9;
		private const int SIG_SUBPACKET_RESERVED = 10;
		private const int SIG_SUBPACKET_PREF_SYM_ALGO = 11;
		private const int SIG_SUBPACKET_REVOC_KEY = 12;
		private const int SIG_SUBPACKET_ISSUER_KEYID = 16;
		private const int SIG_SUBPACKET_NOTATION_DATA = 20;
		private const int SIG_SUBPACKET_PREF_HASH_ALGO = 21;
		private const int SIG_SUBPACKET_PREF_COMPR_ALGO = 22;
		private const int SIG_SUBPACKET_KEY_SERVER_PREFS = 23;
		private const int SIG_SUBPACKET_PREF_KEY_SERVER = 24;
		private const int SIG_SUBPACKET_PRIMARY_USER_ID = 25;
		private const int SIG_SUBPACKET_POLICY_URI = 26;
		private const int SIG_SUBPACKET_KEY_FLAGS = 27;
		private const int SIG_SUBPACKET_SIGNER_USER_ID = 28;
		private const int SIG_SUBPACKET_REASON_FOR_REVOCATION = 29;
		private const int SIG_SUBPACKET_FEATURES = 30;
		private const int SIG_SUBPACKET_SIGNATURE_TARGET = 31;
		private const int SIG_SUBPACKET_EMBEDDED_SIGNATURE = 32;
		private const int SIG_SUBPACKET_ISSUER_FINGERPRINT = 33;

		/// <summary>
		/// Literal data format codes, mapped to display names by GetLiteralFormatName.
		/// </summary>
		private const int LITERAL_FORMAT_BINARY = 98;
		private const int LITERAL_FORMAT_TEXT = 116;
		private const int LITERAL_FORMAT_UTF8 = 117;
		private const int LITERAL_FORMAT_LOCAL = 108;

		/// <summary>
		/// Key usage bit flags that combine by OR, so one keyFlags value can request several usages
		/// at once.
		/// </summary>
		private const int KEY_FLAG_CERTIFY = 1;
		private const int KEY_FLAG_SIGN = 2;
		private const int KEY_FLAG_TRANSPORT_ENCRYPT = 4;
		private const int KEY_FLAG_STORAGE_ENCRYPT = 8;
		/// <summary>
		/// Either encryption bit counts as encryption usage, so a test against this mask is true
		/// when at least one of them is set.
		/// </summary>
		private const int KEY_FLAG_ALL_ENCRYPTION = KEY_FLAG_TRANSPORT_ENCRYPT | KEY_FLAG_STORAGE_ENCRYPT;
		private const int KEY_FLAG_SPLIT_KEY = 16;
		private const int KEY_FLAG_AUTHENTICATION = 32;
		private const int KEY_FLAG_GROUPED = 128;

		/// <summary>
		/// Separator that AppendDirectorySeparator adds when a path does not already end in a slash
		/// or backslash.
		/// </summary>
		private static char pathSeparator = FileHelper.WM();
		/// <summary>
		/// Anchored pattern. It needs a name with no parentheses or angle brackets, then optionally
		/// whitespace and a parenthesised comment, then optionally whitespace and an
		/// angle-bracketed part holding exactly one @ with text on both sides.
		/// </summary>
		private static EndMatcher userIdRegex = new EndMatcher("^([^\\(\\)<>]{1,})(\\s+\\([^\\(\\)]+\\))?(\\s+<[^<>@]+@[^<>@]+>)?$");

		/// <summary>
		/// When set, CreateSymmetricAlgorithm passes 1 instead of 0 as its g argument for the AES
		/// ids.
		/// </summary>
		private static bool strictMode = false;
		/// <summary>
		/// Seeded by the static constructor and replaceable through SetProviderInfo.
		/// </summary>
		private static TextBuffer providerInfo = new TextBuffer();
		/// <summary>
		/// The three buffers below start empty and are seeded the first time their Get*Buffer
		/// method runs. The Append* methods add to them afterwards. Because they are static, every
		/// caller sees the same contents.
		/// </summary>
		private static TextBuffer counterData = new TextBuffer();
		private static TextBuffer saltData = new TextBuffer();
		private static TextBuffer sessionKeyData = new TextBuffer();
		/// <summary>
		/// Together with AuthenticatorBase.eeh, restricts which hash ids, cipher ids and public-key
		/// algorithms the factory methods accept.
		/// </summary>
		private static bool fipsMode = false;
		/// <summary>
		/// Public and mutable. TrimBuffer keeps at most twice this many characters, which is 8 with
		/// the default value.
		/// </summary>
		public static int maxBufferBlocks = 4;

		public static int[] crcTable = {
			0, 8801531, 9098509, 825846, 9692897, 1419802, 1651692, 10452759,
			10584377, 2608578, 2839604, 11344079, 3303384, 11807523, 12104405, 4128302,
			12930697, 4391538, 5217156, 13227903, 5679208, 13690003, 14450021, 5910942,
			6606768, 14844747, 15604413, 6837830, 16197969, 7431594, 8256604, 16494759,
			840169, 9084178, 8783076, 18463, 10434312, 1670131, 1434117, 9678590,
			11358416, 2825259, 2590173, 10602790, 4109873, 12122826, 11821884, 3289031,
			13213536, 5231515, 4409965, 12912278, 5929345, 14431610, 13675660, 5693559,
			6823513, 15618722, 14863188, 6588335, 16513208, 8238147, 7417269, 16212302,
			1680338, 10481449, 9664223, 1391140, 9061683, 788936, 36926, 8838341,
			12067563, 4091408, 3340262, 11844381, 2868234, 11372785, 10555655, 2579964,
			14478683, 5939616, 5650518, 13661357, 5180346, 13190977, 12967607, 4428364,
			8219746, 16457881, 16234863, 7468436, 15633027, 6866552, 6578062, 14816117,
			1405499, 9649856, 10463030, 1698765, 8819930, 55329, 803287, 9047340,
			11858690, 3325945, 4072975, 12086004, 2561507, 10574104, 11387118, 2853909,
			13647026, 5664841, 5958079, 14460228, 4446803, 12949160, 13176670, 5194661,
			7454091, 16249200, 16476294, 8201341, 14834538, 6559633, 6852199, 15647388,
			3360676, 11864927, 12161705, 4185682, 10527045, 2551230, 2782280, 11286707,
			9619101, 1346150, 1577872, 10379115, 73852, 8875143, 9172337, 899466,
			16124205, 7357910, 8182816, 16421083, 6680524, 14918455, 15678145, 6911546,
			5736468, 13747439, 14507289, 5968354, 12873461, 4334094, 5159928, 13170435,
			4167245, 12180150, 11879232, 3346363, 11301036, 2767959, 2532769, 10545498,
			10360692, 1596303, 1360505, 9604738, 913813, 9157998, 8856728, 92259,
			16439492, 8164415, 7343561, 16138546, 6897189, 15692510, 14936872, 6662099,
			5986813, 14488838, 13733104, 5750795, 13156124, 5174247, 4352529, 12855018,
			2810998, 11315341, 10498427, 2522496, 12124823, 4148844, 3397530, 11901793,
			9135439, 862644, 110658, 8912057, 1606574, 10407765, 9590435, 1317464,
			15706879, 6940164, 6651890, 14889737, 8145950, 16384229, 16161043, 7394792,
			5123014, 13133629, 12910283, 4370992, 14535975, 5997020, 5707818, 13718737,
			2504095, 10516836, 11329682, 2796649, 11916158, 3383173, 4130419, 12143240,
			8893606, 129117, 876971, 9121104, 1331783, 9576124, 10389322, 1625009,
			14908182, 6633453, 6925851, 15721184, 7380471, 16175372, 16402682, 8127489,
			4389423, 12891860, 13119266, 5137369, 13704398, 5722165, 6015427, 14517560
		};

		/// <summary>
		/// Runs once before the class is first used and puts the default provider text into
		/// providerInfo.
		/// </summary>
		static PgpHelpers()
		{
			providerInfo.dRo("IPWorks OpenPGP 2022");
		}

		public static string GetProviderInfo()
		{
			string ret = providerInfo.y();
			return ret;
		}

		public static void SetProviderInfo(string a)
		{
			providerInfo.dRo(a);
		}

		/// <summary>
		/// Returns the shared session key buffer and seeds it with GetSessionKeyHeader when it is
		/// empty. When AuthenticatorBase.eeh is set and dTk reports a match against
		/// ByteConstants2.P, the value GetSessionKeyHeader would now return is passed to dRp.
		/// </summary>
		public static byte[] GetSessionKeyBuffer()
		{
			byte[] ret;

			// Seeding happens on first call rather than at class load, so it picks up the eeh and
			// xH(2) state current at that moment.
			if (sessionKeyData.j() <= 0)
			{
				sessionKeyData.dRp(GetSessionKeyHeader());
			}

			if (AuthenticatorBase.eeh && sessionKeyData.dTk(ByteConstants2.P))
			{
				sessionKeyData.dRp(IntegerConverter.xH(2) ? ByteConstants2.A : ByteConstants2.Y);
			}

            ret = sessionKeyData.P();
            return ret;
		}

		/// <summary>
		/// Calls GetSessionKeyBuffer first, so an empty buffer is seeded before its length is read.
		/// </summary>
		public static int GetSessionKeyLength()
		{
			GetSessionKeyBuffer();
			int ret = sessionKeyData.j();
			return ret;
		}

		/// <summary>
		/// Passes a and d to TextBuffer.H without seeding. If this runs while the buffer is empty
		/// and adds data, a later Get call sees a non-empty buffer and skips the seeding step.
		/// </summary>
		public static void AppendSessionKey(byte[] a, int d)
		{
			sessionKeyData.H(a, d);
		}

		/// <summary>
		/// Picks the seed for the session key buffer. With AuthenticatorBase.eeh set it returns A
		/// when IntegerConverter.xH(2) is true and Y otherwise; without eeh it returns P.
		/// ParseSymmetricAlgorithm uses the first byte of this array as its default.
		/// </summary>
		public static byte[] GetSessionKeyHeader()
		{
			byte[] ret;

			if (AuthenticatorBase.eeh)
			{
				ret = IntegerConverter.xH(2) ? ByteConstants2.A : ByteConstants2.Y;
			}
			else
			{
				ret = ByteConstants2.P;
			}

			return ret;
		}

		/// <summary>
		/// Same lazy seeding as GetSessionKeyBuffer, using GetSaltHeader. When eeh is set and dTk
		/// matches ByteConstants2.s, H adds ByteConstants2.h with length 4.
		/// </summary>
		public static byte[] GetSaltBuffer()
		{
			byte[] ret;

			if (saltData.j() <= 0)
			{
				saltData.dRp(GetSaltHeader());
			}

			if (AuthenticatorBase.eeh && saltData.dTk(ByteConstants2.s))
			{
				saltData.H(ByteConstants2.h, 4);
			}

			ret = saltData.P();
			return ret;
		}

		/// <summary>
		/// Seeds through GetSaltBuffer before measuring.
		/// </summary>
		public static int GetSaltLength()
		{
			GetSaltBuffer();
			int ret = saltData.j();
			return ret;
		}

		/// <summary>
		/// Like AppendSessionKey, appending to an empty buffer means the later Get call skips
		/// seeding.
		/// </summary>
		public static void AppendSalt(byte[] a, int d)
		{
			saltData.H(a, d);
		}

		/// <summary>
		/// Returns h when eeh is set and s otherwise. Its first byte is the default hash id that
		/// ParseHashAlgorithm returns for an empty name.
		/// </summary>
		public static byte[] GetSaltHeader()
		{
			byte[] ret = AuthenticatorBase.eeh ? ByteConstants2.h : ByteConstants2.s;
			return ret;
		}

		/// <summary>
		/// Seeds the counter buffer with ByteConstants2.K and length 4 through H when it is empty.
		/// Unlike the session key and salt buffers, it has no eeh-dependent step.
		/// ParseCompressionAlgorithm's default is K[0], the same first byte.
		/// </summary>
		public static byte[] GetCounterBuffer()
		{
			byte[] ret;

			if (counterData.j() <= 0)
			{
				counterData.H(ByteConstants2.K, 4);
			}

			ret = counterData.P();
			return ret;
		}

		/// <summary>
		/// Triggers seeding before returning the length.
		/// </summary>
		public static int GetCounterLength()
		{
			GetCounterBuffer();
			int ret = counterData.j();
			return ret;
		}

		public static void AppendCounter(byte[] a, int d)
		{
			counterData.H(a, d);
		}

		/// <summary>
		/// Returns C when AuthenticatorBase.eeh is set and B otherwise. Unlike the Get*Header
		/// methods, it has no xH(2) branch.
		/// </summary>
		public static byte[] GetIvPrefix()
		{
			byte[] ret = AuthenticatorBase.eeh ? ByteConstants2.C : ByteConstants2.B;
			return ret;
		}

		public static bool IsFipsMode()
		{
			bool ret = fipsMode;
			return ret;
		}

		/// <summary>
		/// The flag is read when each factory method runs, so it affects only objects created after
		/// the change.
		/// </summary>
		public static void SetFipsMode(bool a)
		{
			fipsMode = a;
		}

		public static bool IsStrictMode()
		{
			bool ret = strictMode;
			return ret;
		}

		/// <summary>
		/// Read only by CreateSymmetricAlgorithm, at creation time.
		/// </summary>
		public static void SetStrictMode(bool a)
		{
			strictMode = a;
		}

		/// <summary>
		/// Keeps the buffer to maxBufferBlocks * 2 characters by passing the excess count to dTo.
		/// For example, with the default 4 the limit is 8, so an 11-character buffer gives dTo(3).
		/// A buffer at or under the limit is untouched.
		/// </summary>
		public static void TrimBuffer(TextBuffer h)
		{
			int keyPadSize = maxBufferBlocks * 2;
			if (h.j() > keyPadSize)
			{
				h.dTo(h.j() - keyPadSize);
			}
		}

		/// <summary>
		/// Multiplies by 86,400 in int arithmetic and casts to uint only afterwards. The result is
		/// therefore exact only while a * 86400 fits in an int, which holds for a up to 24,855. For
		/// example, 2 gives 172,800.
		/// </summary>
		public static uint DaysToSeconds(int a)
		{
			uint a1 = (uint)(a * 24 * 60 * 60);

			return a1;
		}

		/// <summary>
		/// Rounds up to whole days. 86,400 gives 1; 90,000 gives 1 plus 1 for the 3,600-second
		/// remainder, so 2; 0 gives 0. Division is unsigned, so the result is at most 49,711 and
		/// always fits an int.
		/// </summary>
		public static int SecondsToDays(uint a)
		{
			uint d1 = a / (24 * 60 * 60);
			int d2 = a % (24 * 60 * 60) == 0 ? 0 : 1;
			int days = (int)d1 + d2;

			return days;
		}

		/// <summary>
		/// Shorthand for ProcessCipherRange over bytes 0 to ptLength.
		/// </summary>
		public static void ProcessCipherBytes(IntegerConverter encipher, byte[] plaintext, int ptLength)
		{
			ProcessCipherRange(encipher, plaintext, 0, ptLength);
		}

		/// <summary>
		/// Feeds the slice from ptStart up to, but not including, ptEnd to encipher.j with false as
		/// its last argument. A null cipher, a null array, or an empty or reversed range is
		/// skipped. Example: ptStart 16 and ptEnd 48 pass offset 16 and count 32.
		/// </summary>
		public static void ProcessCipherRange(IntegerConverter encipher, byte[] plaintext, int ptStart, int ptEnd)
		{
			if (encipher != null && plaintext != null && ptEnd > ptStart)
			{
				encipher.j(plaintext, ptStart, ptEnd - ptStart, false);
			}
		}

		/// <summary>
		/// Passes true as the last argument to j, the only helper here that does. A null cipher
		/// returns without doing anything. Null plaintext is replaced by AuthenticatorBase.d with
		/// length 0, so the final call still happens with no data.
		/// </summary>
		public static void FinishCipher(IntegerConverter encipher, byte[] plaintext, int ptLength)
		{
			if (encipher == null)
			{
				return;
			}

			if (plaintext == null)
			{
				plaintext = AuthenticatorBase.d;
				ptLength = 0;
			}
			encipher.j(plaintext, 0, ptLength, true);
		}

		/// <summary>
		/// Appends the cipher's dmN() output to a TextBuffer; CopyCipherOutputStream does the same
		/// into a ByteBuffer.
		/// </summary>
		public static void CopyCipherOutput(IntegerConverter decipher, TextBuffer output)
		{
			output.dRC(decipher.dmN());
		}

		public static void CopyCipherOutputStream(IntegerConverter decipher, ByteBuffer output)
		{
			output.dCk(decipher.dmN());
		}

		/// <summary>
		/// Takes a hash id from the ALGO_HASH_* set and returns an IntegerConverter configured by w
		/// with that hash's name, plus a flag of 1 when eeh is set. In FIPS or eeh mode only SHA1,
		/// SHA224, SHA256, SHA384 and SHA512 pass; MD5, RIPEMD160 and unknown ids throw code 126
		/// naming the hash. A CryptographicException during setup is rethrown wrapped in
		/// EdiException.
		/// </summary>
		public static IntegerConverter CreateSymmetricCipher(int a)
		{
			if (fipsMode || AuthenticatorBase.eeh)
			{
				switch (a)
				{
					case ALGO_HASH_SHA1:
					case ALGO_HASH_SHA256:
					case ALGO_HASH_SHA384:
					case ALGO_HASH_SHA512:
					case ALGO_HASH_SHA224:
						break;
					default:
						TextBuffer msg = new TextBuffer();
						msg.dRo(GetHashName(a));
						msg.dRu(" is not a FIPS compliant algorithm.");
						throw new EdiException(126, msg.y());
				}
			}

			try
			{
				IntegerConverter hashObj = new IntegerConverter();
				hashObj.w(GetHashName(a), (AuthenticatorBase.eeh ? 1 : 0));
				return hashObj;
			}
			catch (CryptographicException ex)
			{
				throw new EdiException(ex);
			}
		}

		/// <summary>
		/// Copies the converter through dmQ. Any exception, not only CryptographicException, is
		/// rewrapped as EdiException.
		/// </summary>
		public static IntegerConverter CloneCipher(IntegerConverter src)
		{
			try
			{
				return src.dmQ();
			}
			catch (Exception ex)
			{
				throw new EdiException(ex);
			}
		}

		/// <summary>
		/// R_off, S_off and sdigest_off act as byte counts of R, S and sdigest. RS first holds R
		/// then S as given. The DSA and ECC branches clear it and rebuild it with leading zero
		/// padding, while the RSA branch uses it unchanged. ElGamal keys throw code 134, a
		/// CryptographicException during checking returns false, and any other key type returns
		/// false.
		/// </summary>
		public static bool VerifySignature(object aKeyObj, byte[] R, int R_off, byte[] S, int S_off, byte[] sdigest, int sdigest_off, string hashAlgo)
		{
			TextBuffer RS = new TextBuffer();
			RS.w(R, R_off);
			RS.w(S, S_off);
			bool r;
			if (aKeyObj is ElGamalKey)
			{
				throw new EdiException(134, "Could not create asymmetric algorithm: \"ElGamal\" signature not supported.");
			}

			// DSA needs a digest at least as long as Q, or code 120 is thrown. A longer digest is
			// cut through ByteConverter.BQ with start 0 and Q's length. Example: Q of 20 bytes
			// with a 32-byte digest keeps the first 20 digest bytes.
			if (aKeyObj is DSAParameters dsaKey)
			{
				if (dsaKey.Q.Length > sdigest_off)
				{
					throw new EdiException(120, "Incorrect hash size for DSA.  Requires a " + (dsaKey.Q.Length * 8) + " bit or larger hash.");
				}

				// resize large hashes		
				if (dsaKey.Q.Length < sdigest_off)
				{
					sdigest_off = dsaKey.Q.Length;
					sdigest = ByteConverter.BQ(sdigest, 0, sdigest_off);
				}

				// make the R & S the right size
				RS.D();
				// Left-pads R with zero characters to fill sdigest_off bytes, then pads S so the
				// pair spans 2 * sdigest_off. Example: with sdigest_off 20, R of 19 bytes and S of
				// 20 give one zero, then R, then S, 40 bytes in all. A component longer than its
				// target gets no padding and is appended as is.
				while (R_off + RS.j() < sdigest_off)
				{
					RS.dRz('\0');
				}

				RS.w(R, R_off);
				while (S_off + RS.j() < sdigest_off * 2)
				{
					RS.dRz('\0');
				}

				RS.w(S, S_off);
				try
				{
					IntegerConverter dsaObj = new IntegerConverter();
					dsaObj.xr(dsaKey);
					r = false;
					r = dsaObj.kJ(RS.P(), sdigest, hashAlgo);
					return r;
				}
				catch (CryptographicException ex)
				{
					return false;
				}
			}

			// For ECC keys the digest must be at least GetCurveBitLength(fcy) / 8 bytes. Curve ids
			// that method does not list throw code 144 from there, uncaught here. dmd() chooses
			// between the sc and sw checks, both of which take the digest first and the signature
			// second.
			if (aKeyObj is EccParameters ecKey)
			{
				int coordLength = (GetCurveBitLength(ecKey.fcy)) / 8;
				if (coordLength > sdigest_off)
				{
					throw new EdiException(120, "Incorrect hash size for ECDSA.  Requires a " + (coordLength * 8) + " bit or larger hash.");
				}

				// make the R & S the right size
				RS.D();
				int pointLength = ecKey.zY();
				// Same left zero padding as the DSA branch, but against zY() instead of the digest
				// length. For example, zY() of 32 with R of 31 bytes puts one zero before R.
				while (R_off + RS.j() < pointLength)
				{
					RS.dRz('\0');
				}

				RS.w(R, R_off);
				while (S_off + RS.j() < pointLength * 2)
				{
					RS.dRz('\0');
				}

				RS.w(S, S_off);
				try
				{
					IntegerConverter ecdsaObj = new IntegerConverter();
					ecdsaObj.xV(ecKey);
					r = false;
					if (ecKey.dmd())
					{
						r = ecdsaObj.sc(sdigest, RS.P());
					}
					else
					{
						r = ecdsaObj.sw(sdigest, RS.P());
					}

					return r;
				}
				catch (CryptographicException ex)
				{
					return false;
				}
			}

			// RSA checks RS exactly as first built, R followed by S with no padding, passing the
			// digest and hashAlgo to ku.
			if (aKeyObj is RSAParameters rsaKey)
			{
				try
				{
					IntegerConverter rsaObj = new IntegerConverter();
					rsaObj.f(rsaKey);
					r = false;
					r = rsaObj.ku(RS.P(), sdigest, hashAlgo);
					return r;
				}
				catch (CryptographicException ex)
				{
					return false;
				}
			}

			// Any other key object, including null, ends here.
			return false;
		}

		/// <summary>
		/// Signs an already computed hash with the key object and appends the converter's signature
		/// bytes to RS via dRC. The hash must cover the DSA Q length or the curve's coordinate
		/// length, or code 120 is thrown; a longer hash is truncated, except for ECC keys where
		/// dmd() is true. ElGamal and unknown key types throw code 134. A CryptographicException is
		/// not caught here.
		/// </summary>
		public static void CreateSignature(object aKeyObj, byte[] hash, int hashLength, string hashAlgo, TextBuffer RS)
		{
			if (aKeyObj is ElGamalKey)
			{
				throw new EdiException(134, "Could not create asymmetric algorithm: \"ElGamal\" signature not supported.");
			}

			if (aKeyObj is DSAParameters dsaKey)
			{
				if (dsaKey.Q.Length > hashLength)
				{
					TextBuffer msg = new TextBuffer();
					msg.dRo("Incorrect hash size for DSA.  Requires a ");
					msg.dRJ(dsaKey.Q.Length * 8);
					msg.dRu(" bit or larger hash.");
					throw new EdiException(120, msg.y());
				}

				// resize large hashes
				if (dsaKey.Q.Length < hashLength)
				{
					hash = ByteConverter.BQ(hash, 0, dsaKey.Q.Length);
					hashLength = dsaKey.Q.Length;
				}

				IntegerConverter dsaObj = new IntegerConverter();
				dsaObj.xr(dsaKey);
				RS.dRC(dsaObj.I(hash, hashAlgo));
			}
			else if (aKeyObj is EccParameters ecKey)
			{
				int coordLength = (GetCurveBitLength(ecKey.fcy)) / 8;
				if (coordLength > hashLength)
				{
					TextBuffer msg = new TextBuffer();
					msg.f("Incorrect hash size for ECDSA.  Requires a %d bit or larger hash.", coordLength * 8);
					throw new EdiException(120, msg.y());
				}

				// resize large hashes
				if (!ecKey.dmd() && coordLength < hashLength)
				{
					hash = ByteConverter.BQ(hash, 0, coordLength);
					hashLength = coordLength;
				}

				IntegerConverter ecdsaObj = new IntegerConverter();
				ecdsaObj.xV(ecKey);
				if (ecKey.dmd())
				{
					RS.dRC(ecdsaObj.xf(hash));
				}
				else
				{
					RS.dRC(ecdsaObj.xO(hash));
				}
			}
			else if (aKeyObj is RSAParameters rsaKey)
			{
				IntegerConverter rsaObj = new IntegerConverter();
				rsaObj.f(rsaKey);
				RS.dRC(rsaObj.H(hash, hashAlgo));
			}
			else
			{
				throw new EdiException(134, "Unsupported asymmetric algorithm.");
			}
		}

		/// <summary>
		/// The hashName argument is parsed as a public-key algorithm name. A parse failure is
		/// swallowed and leaves the value 1, the RSA id. Only DSA, ECDSA and EdDSA continue past
		/// the switch; every other result returns defaultHash unchanged. For those three,
		/// defaultHash is kept if its digest bits reach minKeySize. Otherwise the first of SHA1,
		/// SHA224, SHA256, SHA384 and SHA512 that reaches it is returned, or defaultHash again if
		/// none does.
		/// </summary>
		public static byte SelectHashAlgorithm(string hashName, int minKeySize, byte defaultHash)
		{
			byte preferredHash = 1;

			try
			{
				preferredHash = ParsePublicKeyAlgorithm(hashName);
			}
			catch (EdiException e)
			{
			}

			switch (preferredHash)
			{
				case ALGO_PUBKEY_DSA:
				case ALGO_PUBKEY_ECDSA:
				case ALGO_PUBKEY_EDDSA:
					break;
				default:
					return defaultHash;
			}

			// Example: minKeySize 256 with a SHA1 default (160 bits) skips SHA1 and SHA224 (224
			// bits) and returns SHA256. An unknown defaultHash throws here from GetHashBitLength.
			if (GetHashBitLength(defaultHash) >= minKeySize)
			{
				return defaultHash;
			}

			if (GetHashBitLength(ALGO_HASH_SHA1) >= minKeySize)
			{
				return ALGO_HASH_SHA1;
			}

			if (GetHashBitLength(ALGO_HASH_SHA224) >= minKeySize)
			{
				return ALGO_HASH_SHA224;
			}

			if (GetHashBitLength(ALGO_HASH_SHA256) >= minKeySize)
			{
				return ALGO_HASH_SHA256;
			}

			if (GetHashBitLength(ALGO_HASH_SHA384) >= minKeySize)
			{
				return ALGO_HASH_SHA384;
			}

			if (GetHashBitLength(ALGO_HASH_SHA512) >= minKeySize)
			{
				return ALGO_HASH_SHA512;
			}

			return defaultHash;
		}

		/// <summary>
		/// Builds a cipher converter by passing the cipher name for a, then b, c, d, e and f
		/// unchanged, the g flag and an empty string to k. A CryptographicException is rethrown
		/// wrapped in EdiException.
		/// </summary>
		public static IntegerConverter CreateSymmetricAlgorithm(int a, byte[] b, byte[] c, bool d, System.Security.Cryptography.CipherMode e, System.Security.Cryptography.PaddingMode f)
		{
			// Operator precedence groups the first two tests. Creation proceeds when neither
			// fipsMode nor AuthenticatorBase.eeh is set, for any AES size, or for TripleDES when
			// IntegerConverter.xH(2) is true. Everything else reaches the else branch and throws
			// code 125 naming the algorithm.
			if (!fipsMode && !AuthenticatorBase.eeh || a == ALGO_ENCR_AES128 || a == ALGO_ENCR_AES192 || a == ALGO_ENCR_AES256 || (a == ALGO_ENCR_TDES && IntegerConverter.xH(2)))
			{
				try
				{
					IntegerConverter encipher = new IntegerConverter();
					int g = 0;
					// g becomes 1 only for AES ids while strictMode is on; non-AES ciphers always
					// get 0.
					if (strictMode && (a == ALGO_ENCR_AES128 || a == ALGO_ENCR_AES192 || a == ALGO_ENCR_AES256))
					{
						g = 1;
					}

					// GetSymmetricCipherName maps all three AES sizes to "AES", so the name does
					// not carry the size.
					encipher.k(GetSymmetricCipherName(a), b, c, d, e, f, g, "");
					return encipher;
				}
				catch (CryptographicException _ex)
				{
					throw new EdiException(_ex);
				}
			}
			else
			{
				TextBuffer msg = new TextBuffer();
				msg.dRo(GetSymmetricAlgorithmName(a));
				msg.dRu(" is not a FIPS compliant algorithm.");
				throw new EdiException(125, msg.y());
			}
		}

		/// <summary>
		/// Asks IntegerConverter.GO for the block size of the cipher name. The AES sizes share one
		/// name and therefore one answer.
		/// </summary>
		public static int GetCipherBlockSize(int a)
		{
			int ret = IntegerConverter.GO(GetSymmetricCipherName(a));
			return ret;
		}

		/// <summary>
		/// Returns a boxed parameter object whose runtime type (RSAParameters, DSAParameters,
		/// ElGamalKey or EccParameters) decides the branch later taken in CreateSignature and
		/// VerifySignature. d goes to Z, xM and the ElGamal KeySize; e goes only to xt. Ids outside
		/// these cases, including 255, throw code 109.
		/// </summary>
		public static object CreatePublicKeyAlgorithm(int a, int d, int e)
		{
			object cipher = null;
			if (IsRsaAlgorithm(a))
			{
				RSAParameters rsaP = IntegerConverter.Z(d);
				cipher = rsaP;
			}
			else if (a == ALGO_PUBKEY_DSA)
			{
				DSAParameters dsaP = IntegerConverter.xM(d);
				cipher = dsaP;
			}
			else if (a == ALGO_PUBKEY_ELGAMAL)
			{
				// ElGamal is refused in FIPS or eeh mode before any generator is created.
				if (fipsMode || AuthenticatorBase.eeh)
				{
					throw new EdiException(109, "ElGamal is not a FIPS compliant algorithm.");
				}

				// The object from CipherSizes.H is cast to KeyGeneratorBase through object, so a
				// different runtime type fails with InvalidCastException rather than EdiException.
				KeyGeneratorBase elKG = (KeyGeneratorBase)(object)CipherSizes.H("ElGamal");
				elKG.KeySize = d;
				ElGamalKey elKeys = elKG.div(true);
				cipher = elKeys;
			}
			else if (a == ALGO_PUBKEY_ECDH || a == ALGO_PUBKEY_ECDSA || a == ALGO_PUBKEY_EDDSA)
			{
				EccParameters eccP = IntegerConverter.xt(e);
				cipher = eccP;
			}
			else
			{
				TextBuffer msg = new TextBuffer();
				msg.dRo("Unsupported public key algorithm: ");
				msg.dRJ(a);
				msg.dRu(".");
				throw new EdiException(109, msg.y());
			}

			return cipher;
		}

		public static byte[] GetEncodedKey(AsnInteger2 a)
		{
			byte[] key = CipherSizes.Z(a);
			return key;
		}

		/// <summary>
		/// This method and AppendInteger both write IntegerConverter.xZ(d), one to a ByteBuffer and
		/// one to a TextBuffer, so the encoding is the same either way.
		/// </summary>
		public static void WriteIntegerToStream(ByteBuffer a, int d)
		{
			a.dCk(IntegerConverter.xZ(d));
		}

		public static void AppendInteger(TextBuffer a, int d)
		{
			a.dRC(IntegerConverter.xZ(d));
		}

		/// <summary>
		/// Removes a leading 0x40 byte and returns the rest through BQ. Any other first byte throws
		/// code 109, and an empty array fails on the index. Example: a 33-byte input yields 32
		/// bytes.
		/// </summary>
		public static byte[] StripEdDsaPrefix(byte[] genXPublicKey)
		{
			if (genXPublicKey[0] != 0x40)
			{
				throw new EdiException(109, "Unsupported EdDSA point format.");
			}

			byte[] point = ByteConverter.BQ(genXPublicKey, 1, genXPublicKey.Length - 1);
			return point;
		}

		/// <summary>
		/// Inverse of StripEdDsaPrefix: copies the key one byte to the right behind a 0x40 byte, so
		/// a 32-byte key becomes 33 bytes.
		/// </summary>
		public static byte[] AddEdDsaPrefix(byte[] genPublicKey)
		{
			byte[] genXPublicKey = new byte[genPublicKey.Length + 1];
			genXPublicKey[0] = 0x40;
			Tab.H(genPublicKey, 0, genXPublicKey, 1, genPublicKey.Length);
			return genXPublicKey;
		}

		/// <summary>
		/// Converts _dt to DateTime ticks through TimeConverter.H. AppendTimestamp passes its base
		/// value plus 1000 times its offset.
		/// </summary>
		private static DateFormatter ToDate(long _dt)
		{
			DateFormatter _cal = new DateFormatter(new DateTime(TimeConverter.H(_dt)));
			return _cal;
		}

		/// <summary>
		/// Reads the current time from DateFormatter.dmz and turns its DateTime ticks into a long
		/// through TimeConverter.O.
		/// </summary>
		public static long GetCurrentUnixTime()
		{
			long ret = ToUnixTime(DateFormatter.dmz());
			return ret;
		}

		private static long ToUnixTime(DateFormatter c)
		{
			DateTime dt = c.ddm();
			long ts = TimeConverter.O(dt.Ticks);
			return ts;
		}

		/// <summary>
		/// Sums the first length bytes as unsigned values modulo 65,536 and appends the total high
		/// byte first. Example: bytes 0xFF and 0x02 sum to 257 and append 0x01 then 0x01. Null data
		/// or a nonpositive length appends two zero bytes.
		/// </summary>
		public static void AppendChecksum16(byte[] data, int length, TextBuffer ret)
		{
			int chksum = 0;
			int i = 0;
			while (data != null && i < length)
			{
				chksum += data[i] & 0xFF;
				// Reducing at every step keeps chksum below 65,536, so the int never overflows
				// however long the input is.
				chksum = chksum % 65536;
				i++;
			}

			ret.dTm((byte)((chksum & 0xff00) >> 8));
			ret.dTm((byte)(chksum & 0xff));
		}

		/// <summary>
		/// Tests the whole string against userIdRegex through n. The name part needs at least one
		/// character, and both the comment and the bracketed part are optional, so a bare name also
		/// passes.
		/// </summary>
		public static bool IsValidUserId(string aVersion)
		{
			bool ret = userIdRegex.n(aVersion);
			return ret;
		}

		public static int GetSafeLength(byte[] n)
		{
			int ret = n == null ? 0 : n.Length;
			return ret;
		}

		/// <summary>
		/// True when the top bit is clear; for example, 0x7F gives true and 0x80 gives false.
		/// </summary>
		public static bool IsOneOctetLength(byte _tag)
		{
			bool ret = (_tag & 0x80) == 0;
			return ret;
		}

		/// <summary>
		/// With bit 6 set, the tag is the low six bits; otherwise it is bits 2 to 5. Example: 0xC2
		/// gives 2, and 0x88, with bit 6 clear, gives 0x08 &gt;&gt; 2 = 2.
		/// </summary>
		public static int GetPacketTag(byte _tag)
		{
			int tagType;
			if (IsBitSet(_tag, 6))
			{
				tagType = _tag & 0x3F;
			}
			else
			{
				tagType = (_tag & 0x3C) >> 2;
			}

			return tagType;
		}

		/// <summary>
		/// Returns true for a null or empty a, and otherwise whatever FileHelper.NP() reports for
		/// it.
		/// </summary>
		public static bool IsEmptyOrDirectory(string a, string d, string e)
		{
			if (IsNullOrEmpty(a))
			{
				return true;
			}

			else
			{
				return IsDirectoryPath(a);
			}
		}

		/// <summary>
		/// Writes the chosen path into t through dRo or BuildFilePath. Empty a gives d. When a is a
		/// directory, t gets d itself if IsFullPath(d), else a joined with d. Otherwise t gets a
		/// unchanged. Example: a = "out" as a directory and d = "x.pgp" give out, the separator,
		/// then x.pgp.
		/// </summary>
		public static void ResolveFilePath(string a, string d, TextBuffer t)
		{
			if (IsNullOrEmpty(a))
			{
				t.dRo(d);
			}
			else if (IsDirectoryPath(a))
			{
				if (IsFullPath(d))
				{
					t.dRo(d);
				}
				else
				{
					BuildFilePath(a, d, t);
				}
			}
			else
			{
				t.dRo(a);
			}
		}

		/// <summary>
		/// True when dTh reports a leading \ or /, or when dTT(':') returns 1. Empty input gives
		/// false after the length check.
		/// </summary>
		public static bool IsFullPath(string s)
		{
			TextBuffer _s = new TextBuffer();
			_s.dRo(s);
			if (_s.j() == 0)
			{
				return false;
			}

			if (_s.dTh("\\") || _s.dTh("/"))
			{
				return true;
			}

			if (_s.dTT(':') == 1)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Delegates to FileHelper: NP() here, G() in IsAbsolutePath.
		/// </summary>
		public static bool IsDirectoryPath(string path)
		{
			bool isDir = new FileHelper(path).NP();
			return isDir;
		}

		public static bool IsAbsolutePath(string path)
		{
			bool ret = new FileHelper(path).G();
			return ret;
		}

		/// <summary>
		/// File.Exists returns false for null, empty or inaccessible paths, so those cases do
		/// nothing. Exceptions from File.Delete still reach the caller.
		/// </summary>
		public static void DeleteFileIfExists(string path)
		{
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}

		/// <summary>
		/// Writes path into newPath and adds pathSeparator unless the text is empty or dTg reports
		/// a trailing \ or /.
		/// </summary>
		public static void AppendDirectorySeparator(string path, TextBuffer newPath)
		{
			newPath.dRo(path);
			if (newPath.j() == 0)
			{
				return;
			}

			if (newPath.dTg("\\") || newPath.dTg("/"))
			{
				return;
			}

			newPath.dRz(pathSeparator);
		}

		/// <summary>
		/// Clears newPath with D first, so any earlier contents are replaced rather than prefixed.
		/// </summary>
		public static void BuildFilePath(string path, string name, TextBuffer newPath)
		{
			newPath.D();
			AppendDirectorySeparator(path, newPath);
			newPath.dRu(name);
		}

		/// <summary>
		/// Reads the whole file in 4,096-byte chunks and appends r bytes from each chunk, stopping
		/// when dgC returns 0 or less. An IOException becomes code 115 with the message text. A
		/// failure while closing is ignored, so it cannot replace the read result or the earlier
		/// exception.
		/// </summary>
		public static void ReadFileInto(string path, TextBuffer data)
		{
			int r = 0;
			byte[] readBuff = new byte[4096];
			ContentReader openKeyFile = null;
			try
			{
				openKeyFile = new ContentReader(path);
				while ((r = openKeyFile.dgC(readBuff)) > 0)
				{
					data.w(readBuff, r);
				}
			}
			catch (IOException e)
			{
				throw new EdiException(ERROR_READ_KEY_FILE, "Read key file error: " + EdiException.j(e));
			}
			finally
			{
				if (openKeyFile != null)
				{
					try
					{
						openKeyFile.ddm();
					}
					catch (IOException e)
					{
						// ignore
					}
				}
			}
		}

		/// <summary>
		/// Writes the first length bytes of value through kE. Unlike ReadFileInto, it does not wrap
		/// exceptions, so they reach the caller unchanged; close errors are ignored.
		/// </summary>
		public static void WriteFileBytes(string path, byte[] value, int length)
		{
			EdiWriter saveFile = null;
			try
			{
				saveFile = new EdiWriter(path);
				saveFile.kE(value, 0, length);
			}
			finally
			{
				if (saveFile != null)
				{
					try
					{
						saveFile.ddm();
					}
					catch (IOException e)
					{
						// ignore
					}
				}
			}
		}

		/// <summary>
		/// Copies by loading the entire source into memory first, so memory use grows with file
		/// size.
		/// </summary>
		public static void CopyFile(string a, string d)
		{
			TextBuffer result = new TextBuffer();
			ReadFileInto(a, result);
			WriteFileBytes(d, result.P(), result.j());
		}

		/// <summary>
		/// Acts only when FileHelper.G() is false. It creates the path from Ne() after resolving it
		/// with Path.GetFullPath, and Directory.CreateDirectory also makes any missing parents. Any
		/// failure becomes code 116 with the original path.
		/// </summary>
		public static void EnsureDirectoryExists(string path)
		{
			FileHelper file = new FileHelper(path);
			if (!file.G())
			{
				try
				{
					string filePath = new FileHelper(path).Ne();
					Directory.CreateDirectory(Path.GetFullPath(filePath));
				}
				catch (Exception e)
				{
					throw new EdiException(ERROR_CREATE_DIRECTORY, "Cannot create directory " + path);
				}
			}
		}

		/// <summary>
		/// Null and empty strings both give 0.
		/// </summary>
		public static int GetStringLength(string s)
		{
			if (IsNullOrEmpty(s))
			{
				return 0;
			}

			else
			{
				return s.Length;
			}
		}

		/// <summary>
		/// Removes CR and LF characters from both ends, one at a time: dTh with dTo(1) for the
		/// front, and dTg with e(0, length - 1) for the back. A buffer made only of line breaks
		/// ends up empty.
		/// </summary>
		public static void TrimLineEnds(TextBuffer _sb)
		{
			while (_sb.dTh("\r") || _sb.dTh("\n"))
			{
				_sb.dTo(1);
			}

			while (_sb.dTg("\r") || _sb.dTg("\n"))
			{
				_sb.e(0, _sb.j() - 1);
			}
		}

		/// <summary>
		/// Appends each byte as a char and puts a CR before any LF not already preceded by CR,
		/// including an LF at index 0. Example: "a\nb" becomes "a\r\nb", while "a\r\nb" is copied
		/// unchanged and a lone CR is left as is.
		/// </summary>
		public static void ConvertToCrLf(byte[] input, int inputLength, TextBuffer dataBuff)
		{
			char a;
			for (int x = 0; x < inputLength; x++)
			{
				a = (char)input[x];
				if (a == '\n')
				{
					if (x == 0)
					{
						dataBuff.dRz('\r');
					}
					else if (input[x - 1] != '\r')
					{
						dataBuff.dRz('\r');
					}
				}
				dataBuff.dRz(a);
			}
		}

		/// <summary>
		/// Runs SplitLines with rtrim true and no carry buffer, so trailing spaces and tabs are
		/// removed from every line, the last one included.
		/// </summary>
		public static void WrapLines(TextBuffer inputBuff, TextBuffer outputBuff)
		{
			SplitLines(inputBuff.P(), inputBuff.j(), true, outputBuff, null);
		}

		/// <summary>
		/// Copies a to dataBuff line by line, dropping the spaces and tabs that end each line.
		/// lastCr marks where the current line starts, and lastWS marks the position just after its
		/// last non-blank byte. When saveWS holds text from an earlier call, that text is placed
		/// before a, so a line split across calls is handled as one.
		/// </summary>
		public static void SplitLines(byte[] a, int d, bool rtrim, TextBuffer dataBuff, TextBuffer saveWS)
		{
			char c;
			int lastCr = 0;
			int lastWS = 0;
			byte[] temp = null;
			// d grows by the carried length, and a is rebuilt as the carried text followed by the
			// input.
			if (saveWS != null && saveWS.j() > 0)
			{
				temp = new byte[d];
				Tab.H(a, 0, temp, 0, d);
				d += saveWS.j();
				a = new byte[d];
				Tab.H(saveWS.P(), 0, a, 0, saveWS.j());
				Tab.H(temp, 0, a, saveWS.j(), temp.Length);
			}

			for (int x = 0; x < d; x++)
			{
				c = (char)a[x];
				if (c == '\r' || c == '\n')
				{
					// Writes only up to lastWS, so trailing blanks are dropped; a blank or empty
					// line writes nothing before its break. Each CR and LF is emitted on its own,
					// so a CR LF pair stays intact.
					if (lastWS > lastCr)
					{
						temp = new byte[lastWS - lastCr];
						Tab.H(a, lastCr, temp, 0, temp.Length);
						dataBuff.dRC(temp);
					}

					dataBuff.dRz(c);
					lastCr = x + 1;
				}
				else if (c != ' ' && c != '\t')
				{
					lastWS = x + 1;
				}
			}

			// Handles text after the last break. With rtrim true it is trimmed and written.
			// Otherwise it is stored in saveWS via dRp for the next call and not written now, or
			// dropped if saveWS is null. Example with rtrim: "ab  \r\ncd " gives "ab\r\ncd".
			if (lastCr < d)
			{
				temp = new byte[d - lastCr];
				Tab.H(a, lastCr, temp, 0, temp.Length);
				if (rtrim)
				{
					int p = temp.Length - 1;
					while (p >= 0 && (temp[p] == ' ' || temp[p] == '\t'))
					{
						p--;
					}

					dataBuff.w(temp, p + 1);
				}
				else if (saveWS != null)
				{
					saveWS.dRp(temp);
				}
			}
			else if (saveWS != null)
			{
				saveWS.D();
			}
		}

		public static bool IsNullOrEmpty(string a)
		{
			bool ret = a == null || a.Length <= 0;
			return ret;
		}

		/// <summary>
		/// Prefixes d with GetErrorText(a) and a space. An unlisted code gives an empty prefix, so
		/// the result starts with the space. Example: 130 and "x" give "Cannot decrypt data. x".
		/// </summary>
		public static string FormatErrorMessage(int a, string d)
		{
			string ret = GetErrorText(a) + " " + d;
			return ret;
		}

		public static string GetErrorText(int a)
		{
			switch (a)
			{
				case ERROR_PARSE_PACKET: return "Cannot decode PGP Packet.";
				case ERROR_GENERATE_PACKET: return "Cannot encode PGP Packet.";
				case ERROR_UNKNOWN_PACKETTAG: return "Unknown PGP Packet tag.";
				case ERROR_FEATURE_NOT_SUPPORTED: return "Feature not supported.";
				case ERROR_UNENCRYPTED_DATA: return "Secret data was not encrypted.";
				case ERROR_PARSE_ARMOR: return "Cannot decode ASCII Armor data.";
				case ERROR_UNKNOWN_ARMORTYPE: return "Unknown ASCII Armor data type.";
				case ERROR_ARMOR_CRC: return "Checksum failed.";
				case ERROR_ARMOR_HEADER: return "Unknown ASCII Armor header.";
				case ERROR_NO_RECIPIENT_KEY: return "Cannot find the key.";
				case ERROR_BAD_USERID: return "Invalid UserId.";
				case ERROR_BAD_PASSPHRASE: return "Invalid passphrase.";
				case ERROR_ENCRYPT: return "Data encryption failed.";
				case ERROR_SIGN: return "Cannot create signature.";
				case ERROR_SET_KEY_USAGE: return "Invalid key usage.";
				case ERROR_BUSY: return "Component is busy.";
				case ERROR_GENERAL: return "Internal error.";
				case ERROR_NOT_COMPRESSED: return "Data is not compressed.";
				case ERROR_NO_INPUT_DATA: return "No input data.";
				case ERROR_DECRYPT: return "Cannot decrypt data.";
				case ERROR_KBX: return "Cannot decode kbx keyring.";
				default: return "";
			}
		}

		/// <summary>
		/// Fills a d-byte array from a through ByteConverter.K and appends it, so d sets the width.
		/// </summary>
		public static void AppendLongBytes(TextBuffer stream, long a, int d)
		{
			byte[] val = new byte[d];
			ByteConverter.K(a, val, 0, d);
			stream.dRC(val);
		}

		public static int ReadPacketLength(byte[] a, int b, int len)
		{
			int offset = ByteConverter.BF(a, b, len);
			return offset;
		}

		public static void AppendBytesAsText(TextBuffer _sb, byte[] _b, int _start, int _end)
		{
			_sb.dRu(ByteConverter.Ng(_b, _start, _end));
		}

		public static void AppendEncodedString(TextBuffer outbuffer, string inbuffer)
		{
			outbuffer.dRC(ByteConverter.sg(inbuffer));
		}

		/// <summary>
		/// Path.GetFileName keeps only the text after the last directory separator, so a path
		/// ending in a separator yields an empty name.
		/// </summary>
		public static void AppendFileName(string fileSpec, TextBuffer result)
		{
			result.dRo(Path.GetFileName(fileSpec));
		}

		/// <summary>
		/// returns true if the bit at a certain position is 1
		/// </summary>
		/// <param name="a">integer</param>
		/// <param name="d">position</param>
		public static bool IsBitSet(byte a, int d)
		{
			// Example: IsBitSet(0x40, 6) is true and IsBitSet(0x40, 5) is false.
			bool ret = (a & (1 << d)) != 0;
			return ret;
		}

		public static void BlockCopy(byte[] src, int srcOffset, byte[] dest, int destOffset, int len)
		{
			CollectionUtil.V(src, srcOffset, dest, destOffset, len);
		}

		public static int Min(int x, int d)
		{
			return x < d ? x : d;
		}

		/// <summary>
		/// Key length in bits for each symmetric id. Plaintext and unknown ids both give 0, so 0
		/// alone does not show which case occurred.
		/// </summary>
		public static int GetSymmetricKeySizeBits(int a)
		{
			switch (a)
			{
				case ALGO_ENCR_PLAINTEXT: return 0;
				case ALGO_ENCR_IDEA: return 128;
				case ALGO_ENCR_TDES: return 192;
				case ALGO_ENCR_CAST5: return 128;
				case ALGO_ENCR_BLOWFISH: return 128;
				case ALGO_ENCR_AES128: return 128;
				case ALGO_ENCR_AES192: return 192;
				case ALGO_ENCR_AES256: return 256;
				case ALGO_ENCR_TWOFISH: return 256;
				default: return 0;
			}
		}

		/// <summary>
		/// Searches for a byte within an array of bytes.
		/// </summary>
		/// <param name="a">Byte aray to search.</param>
		/// <param name="d">byte to find.</param>
		/// <returns>True if found.</returns>
		public static bool ContainsByte(byte[] a, byte d)
		{
			if (a == null || a.Length <= 0)
			{
				return false;
			}
			int x = 0;
			while (x < a.Length)
			{
				if (a[x] == d)
				{
					return true;
				}

				x++;
			}
			return false;
		}

		/// <summary>
		/// checks if the character a is in [0-9a-zA-Z]
		/// </summary>
		public static bool IsAlphanumeric(char a)
		{
			// Only the ASCII ranges count, so accented or other non-ASCII letters return false.
			if (a >= 'a' && a <= 'z')
			{
				return true;
			}

			if (a >= 'A' && a <= 'Z')
			{
				return true;
			}

			if (a >= '0' && a <= '9')
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Compares T with each stored ByteConstants2 array through aN in a fixed order and returns
		/// the curve id of the first match. No match gives -1.
		/// </summary>
		public static int GetAlgorithmIdFromBytes(byte[] T)
		{
			if (ByteConverter.aN(ByteConstants2.W, T))
			{
				return 0;
			}

			if (ByteConverter.aN(ByteConstants2.D, T))
			{
				return 1;
			}

			if (ByteConverter.aN(ByteConstants2.f, T))
			{
				return 2;
			}

			if (ByteConverter.aN(ByteConstants2.E, T))
			{
				return 3;
			}

			if (ByteConverter.aN(ByteConstants2.M, T))
			{
				return 5;
			}

			if (ByteConverter.aN(ByteConstants2.T, T))
			{
				return 10;
			}

			if (ByteConverter.aN(ByteConstants2.R, T))
			{
				return 14;
			}

			if (ByteConverter.aN(ByteConstants2.G, T))
			{
				return 16;
			}

			if (ByteConverter.aN(ByteConstants2.l, T))
			{
				return 17;
			}

			return -1;
		}

		/// <summary>
		/// Returns the stored byte array for a curve id. Ids without an entry, such as 4 or 6,
		/// throw code 144.
		/// </summary>
		public static byte[] GetEccOidBytes(int a)
		{
			if (a == 0)
			{
				return ByteConstants2.W;
			}

			if (a == 1)
			{
				return ByteConstants2.D;
			}

			if (a == 2)
			{
				return ByteConstants2.f;
			}

			if (a == 3)
			{
				return ByteConstants2.E;
			}

			if (a == 5)
			{
				return ByteConstants2.M;
			}

			if (a == 10)
			{
				return ByteConstants2.T;
			}

			if (a == 14)
			{
				return ByteConstants2.G;
			}

			if (a == 16)
			{
				return ByteConstants2.l;
			}

			if (a == 17)
			{
				return ByteConstants2.R;
			}

			throw new EdiException(144, "Unknown ecc algorithm: " + a + ".");
		}

		/// <summary>
		/// Bit length used by the hash-size checks in CreateSignature and VerifySignature. Only ids
		/// 0, 1, 2, 3 and 10 are listed; any other id, including Curve25519 and the Brainpool ids,
		/// throws code 144.
		/// </summary>
		public static int GetCurveBitLength(int a)
		{
			if (a == 0)
			{
				return 256;
			}

			if (a == 1)
			{
				return 384;
			}

			if (a == 2)
			{
				return 512;
			}

			if (a == 3)
			{
				return 256;
			}

			if (a == 10)
			{
				return 256;
			}

			throw new EdiException(144, "Unknown algorithm: " + a + ".");
		}

		/// <summary>
		/// Unknown codes fall through to a fixed description rather than throwing, as in the other
		/// Get*Name lookups.
		/// </summary>
		public static string GetSignatureTypeName(int a)
		{
			switch (a)
			{
				case SIG_TYPE_BINARY: return "Signature of a binary document";
				case SIG_TYPE_CANONICAL_TEXT: return "Signature of a canonical text document";
				case SIG_TYPE_STANDALONE: return "Standalone signature";
				case SIG_TYPE_PKUID_GENERIC: return "Generic certification of a User ID and Public-Key packet";
				case SIG_TYPE_PKUID_PERSONA: return "Persona certification of a User ID and Public-Key packet";
				case SIG_TYPE_PKUID_CASUAL: return "Casual certification of a User ID and Public-Key packet";
				case SIG_TYPE_PKUID_POSITIVE: return "Positive certification of a User ID and Public-Key packet";
				case SIG_TYPE_SUBKEY: return "Subkey Binding Signature";
				case SIG_TYPE_PRIMKEY: return "Primary Key Binding Signature";
				case SIG_TYPE_DIRECT: return "Signature directly on a key";
				case SIG_TYPE_KEY_REV: return "Key revocation signature";
				case SIG_TYPE_SUBKEY_REV: return "Subkey revocation signature";
				case SIG_TYPE_CERT_REV: return "Certification revocation signature";
				case SIG_TYPE_TIMESTAMP: return "Timestamp signature";
				case SIG_TYPE_PKUID_3RPARTY_CONFIRM: return "Third-Party Confirmation signature";
				default: return "Unsupported Signature Type";
			}
		}

		public static string GetPacketTypeName(int a)
		{
			switch (a)
			{
				case PUBKEY_ENCRYPTED_PACKET: return "Public-Key Encrypted Session Key Packet";
				case SIGNATURE_PACKET: return "Signature Packet";
				case SYMKEY_ENCRYPTED_PACKET: return "Symmetric-Key Encrypted Session Key Packet";
				case ONEPASS_SIGNATURE_PACKET: return "One-Pass Signature Packet";
				case SECRETKEY_PACKET: return "Secret-Key Packet";
				case PUBLICKEY_PACKET: return "Public-Key Packet";
				case SECRETSUBKEY_PACKET: return "Secret-Subkey Packet";
				case COMPRESSED_DATA_PACKET: return "Compressed Data Packet";
				case SYMENCRYPTED_DATA_PACKET: return "Symmetrically Encrypted Data Packet";
				case MARKER_PACKET: return "Marker Packet (Obsolete Literal Packet)";
				case LITERAL_DATA_PACKET: return "Literal Data Packet";
				case TRUST_PACKET: return "Trust Packet";
				case USER_ID_PACKET: return "User ID Packet";
				case PUBLICSUBKEY_PACKET: return "Public-Subkey Packet";
				case USER_ATTRIBUTE_PACKET: return "User Attribute Packet";
				case SYMENCRYPTED_INTEGRITY_PROTECTED_DATA_PACKET: return "Symmetrically Encrypted Integrity Protected Data Packet";
				case MODIFICATION_DETECTION_CODE_PACKET: return "Modification Detection Code Packet";
				default: return "UNKNOWN Packet";
			}
		}

		public static string GetSubpacketTypeName(int a)
		{
			switch (a)
			{
				case SIG_SUBPACKET_SIG_CREATE_TIME: return "Signature Creation Time";
				case SIG_SUBPACKET_SIG_EXPIRE_TIME: return "Signature Expiration Time";
				case SIG_SUBPACKET_EXPORTABLE_CERT: return "Exportable Certification";
				case SIG_SUBPACKET_TRUST_SIG: return "Trust Signature";
				case SIG_SUBPACKET_REGEX: return "Regular Expression";
				case SIG_SUBPACKET_REVOCABLE: return "Revocable";
				case SIG_SUBPACKET_KEY_EXPIRATION_TIME: return "Key Expiration Time";
				case SIG_SUBPACKET_RESERVED: return "Placeholder for backward compatibility";
				case SIG_SUBPACKET_PREF_SYM_ALGO: return "Preferred Symmetric Algorithms";
				case SIG_SUBPACKET_REVOC_KEY: return "Revocation Key";
				case SIG_SUBPACKET_ISSUER_KEYID: return "Issuer";
				case SIG_SUBPACKET_NOTATION_DATA: return "Notation Data";
				case SIG_SUBPACKET_PREF_HASH_ALGO: return "Preferred Hash Algorithms";
				case SIG_SUBPACKET_PREF_COMPR_ALGO: return "Preferred Compression Algorithms";
				case SIG_SUBPACKET_KEY_SERVER_PREFS: return "Key Server Preferences";
				case SIG_SUBPACKET_PREF_KEY_SERVER: return "Preferred Key Server";
				case SIG_SUBPACKET_PRIMARY_USER_ID: return "Primary User ID";
				case SIG_SUBPACKET_POLICY_URI: return "Policy URI";
				case SIG_SUBPACKET_KEY_FLAGS: return "Key Flags";
				case SIG_SUBPACKET_SIGNER_USER_ID: return "Signer's User ID";
				case SIG_SUBPACKET_REASON_FOR_REVOCATION: return "Reason for Revocation";
				case SIG_SUBPACKET_FEATURES: return "Features";
				case SIG_SUBPACKET_SIGNATURE_TARGET: return "Signature Target";
				case SIG_SUBPACKET_EMBEDDED_SIGNATURE: return "Embedded Signature";
				case SIG_SUBPACKET_ISSUER_FINGERPRINT: return "Issuer Fingerprint";
				default: return "UNKNOWN Subpacket";
			}
		}

		/// <summary>
		/// A null or empty name returns the first byte of GetSaltHeader, so the default depends on
		/// eeh. Otherwise the text goes through w() and then dTW comparisons in a fixed order. No
		/// match throws code 126 naming the input.
		/// </summary>
		public static byte ParseHashAlgorithm(string hashName)
		{
			byte preferredHash;
			if (IsNullOrEmpty(hashName))
			{
				return GetSaltHeader()[0];
			}

			TextBuffer hashTok = new TextBuffer();
			hashTok.dRo(hashName);
			hashTok.w();
			if (hashTok.dTW("MD5"))
			{
				preferredHash = ALGO_HASH_MD5;
			}
			else if (hashTok.dTW("SHA1"))
			{
				preferredHash = ALGO_HASH_SHA1;
			}
			else if (hashTok.dTW("RIPEMD160"))
			{
				preferredHash = ALGO_HASH_RIPEMD160;
			}
			else if (hashTok.dTW("SHA256"))
			{
				preferredHash = ALGO_HASH_SHA256;
			}
			else if (hashTok.dTW("SHA384"))
			{
				preferredHash = ALGO_HASH_SHA384;
			}
			else if (hashTok.dTW("SHA512"))
			{
				preferredHash = ALGO_HASH_SHA512;
			}
			else if (hashTok.dTW("SHA224"))
			{
				preferredHash = ALGO_HASH_SHA224;
			}
			else
			{
				throw new EdiException(126, "Unknown hash: " + hashName + ".");
			}

			return preferredHash;
		}

		/// <summary>
		/// Covers only ids 1, 2 and 3; 255 is not included.
		/// </summary>
		public static bool IsRsaAlgorithm(int a)
		{
			bool ret = (a == ALGO_PUBKEY_RSA || a == ALGO_PUBKEY_RSA_E || a == ALGO_PUBKEY_RSA_S);
			return ret;
		}

		/// <summary>
		/// An empty name defaults to RSA, and unknown names throw code 109. SelectHashAlgorithm
		/// also calls this and falls back on the exception.
		/// </summary>
		public static byte ParsePublicKeyAlgorithm(string pubkeyAlgo)
		{
			byte pubkey;
			if (IsNullOrEmpty(pubkeyAlgo))
			{
				return ALGO_PUBKEY_RSA;
			}

			TextBuffer algTok = new TextBuffer();
			algTok.dRo(pubkeyAlgo);
			algTok.w();
			if (algTok.dTW("RSA"))
			{
				pubkey = ALGO_PUBKEY_RSA;
			}
			else if (algTok.dTW("RSA-LEGACY"))
			{
				pubkey = ALGO_PUBKEY_RSA_LEGACY;
			}
			else if (algTok.dTW("RSA ENCRYPT-ONLY"))
			{
				pubkey = ALGO_PUBKEY_RSA_E;
			}
			else if (algTok.dTW("RSA SIGN-ONLY"))
			{
				pubkey = ALGO_PUBKEY_RSA_S;
			}
			else if (algTok.dTW("ELGAMAL"))
			{
				pubkey = ALGO_PUBKEY_ELGAMAL;
			}
			else if (algTok.dTW("DSA"))
			{
				pubkey = ALGO_PUBKEY_DSA;
			}
			else if (algTok.dTW("ECDH"))
			{
				pubkey = ALGO_PUBKEY_ECDH;
			}
			else if (algTok.dTW("ECDSA"))
			{
				pubkey = ALGO_PUBKEY_ECDSA;
			}
			else if (algTok.dTW("EDDSA"))
			{
				pubkey = ALGO_PUBKEY_EDDSA;
			}
			else
			{
				throw new EdiException(109, "Unknown public-key algorithm: " + pubkeyAlgo + ".");
			}

			return pubkey;
		}

		/// <summary>
		/// When pubkeyAlgo is empty, chooses a subkey algorithm from keyFlags; otherwise parses
		/// pubkeyAlgo and checks it against the requested usage. Example: an ECDSA default with
		/// encryption flag 4 gives ECDH. A DSA default with only encryption gives ElGamal, or RSA
		/// when eeh is set.
		/// </summary>
		public static byte ResolveSubkeyAlgorithm(byte defaultPubkeyAlgo, string pubkeyAlgo, int keyFlags)
		{
			byte pubkey;
			bool keyFlagAuth = ((keyFlags & KEY_FLAG_AUTHENTICATION) != 0);
			bool keyFlagSigning = ((keyFlags & KEY_FLAG_SIGN) != 0);
			bool keyFlagEncryption = ((keyFlags & KEY_FLAG_ALL_ENCRYPTION) != 0);

			// Signing or authentication combined with encryption always picks RSA. A default
			// outside the handled cases falls through to ParsePublicKeyAlgorithm with the empty
			// name, which yields RSA.
			if (IsNullOrEmpty(pubkeyAlgo))
			{
				if ((keyFlagAuth || keyFlagSigning) && keyFlagEncryption)
				{
					return ALGO_PUBKEY_RSA;
				}

				if (IsRsaAlgorithm(defaultPubkeyAlgo))
				{
					return ALGO_PUBKEY_RSA;
				}

				if (defaultPubkeyAlgo == ALGO_PUBKEY_DSA)
				{
					if (keyFlagAuth || keyFlagSigning)
					{
						return ALGO_PUBKEY_DSA;
					}

					if (AuthenticatorBase.eeh)
					{
						return ALGO_PUBKEY_RSA;
					}

					return ALGO_PUBKEY_ELGAMAL;
				}

				if (defaultPubkeyAlgo == ALGO_PUBKEY_ECDSA || defaultPubkeyAlgo == ALGO_PUBKEY_EDDSA)
				{
					if (keyFlagEncryption)
					{
						return ALGO_PUBKEY_ECDH;
					}

					return defaultPubkeyAlgo;
				}
			}

			pubkey = ParsePublicKeyAlgorithm(pubkeyAlgo);
			// Passing 0 as d makes IsValidKeyUsage judge by algorithm only. The error message
			// shows keyFlags as two hex digits.
			if (!IsValidKeyUsage(pubkey, 0, keyFlagEncryption, (keyFlagAuth || keyFlagSigning)))
			{
				TextBuffer msg = new TextBuffer();
				msg.t("Provided subkey options are incompatible: Usage - 0x%02X, Algorithm - %s", keyFlags, pubkeyAlgo);
				throw new EdiException(144, msg.y());
			}

			return pubkey;
		}

		/// <summary>
		/// With d positive, d is read as key flags: encryption (e) needs bit 0x04 or 0x08, and
		/// signing (f) needs 0x02. Otherwise the algorithm a decides: sign-only algorithms fail e
		/// and encrypt-only ones fail f. Example: a = ECDH, d = 0 and f true return false.
		/// </summary>
		public static bool IsValidKeyUsage(int a, int d, bool e, bool f)
		{
			if (d > 0)
			{
				if (e && (d & 0x04) == 0 && (d & 0x08) == 0)
				{
					return false;
				}

				if (f && (d & 0x02) == 0)
				{
					return false;
				}
			}
			else
			{
				if (e && (a == ALGO_PUBKEY_RSA_S || a == ALGO_PUBKEY_DSA || a == ALGO_PUBKEY_ECDSA || a == ALGO_PUBKEY_EDDSA))
				{
					return false;
				}

				if (f && (a == ALGO_PUBKEY_RSA_E || a == ALGO_PUBKEY_ELGAMAL || a == ALGO_PUBKEY_ECDH))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Lists the curve ids each elliptic algorithm accepts; any other algorithm id returns
		/// false.
		/// </summary>
		public static bool IsValidCurveForAlgorithm(int a, int d)
		{
			if (a == ALGO_PUBKEY_ECDSA && (d == ECC_NIST256 || d == ECC_NIST384 || d == ECC_NIST521 || d == ECC_SECP256K1))
			{
				return true;
			}

			if (a == ALGO_PUBKEY_EDDSA && (d == ECC_ED25519 || d == 4))
			{
				return true;
			}

			if (a == ALGO_PUBKEY_ECDH && (d == ECC_CURVE25519 || d == 6 || d == ECC_NIST256 || d == ECC_NIST384 || d == ECC_NIST521 || d == ECC_SECP256K1))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// An explicit eccName wins, then encAlgo, then defaultECC; sigAlgo is read as a curve
		/// name. Any path that leaves r at -1 throws code 144. That covers an unknown curve name, a
		/// curve that does not fit encAlgo, and an encAlgo other than ECDSA, EdDSA or ECDH. An
		/// unknown encAlgo name throws 109 from ParsePublicKeyAlgorithm first.
		/// </summary>
		public static int ResolveCurveId(byte defaultECC, string sigAlgo, string encAlgo, string eccName)
		{
			int r = -1;

			if (!IsNullOrEmpty(eccName))
			{
				r = ParseCurveName(eccName);
				if (!IsNullOrEmpty(encAlgo) && !IsValidCurveForAlgorithm((int)ParsePublicKeyAlgorithm(encAlgo), r))
				{
					r = -1;
				}
			}
			else if (!IsNullOrEmpty(encAlgo))
			{
				byte pubkey = ParsePublicKeyAlgorithm(encAlgo);
				if (pubkey == ALGO_PUBKEY_ECDSA)
				{
					return ECC_NIST256;
				}
				else if (pubkey == ALGO_PUBKEY_EDDSA)
				{
					return ECC_ED25519;
				}
				else if (pubkey == ALGO_PUBKEY_ECDH)
				{
					if (IsNullOrEmpty(sigAlgo))
					{
						return ECC_NIST256;
					}

					r = ParseCurveName(sigAlgo);
				}
			}
			else
			{
				if (defaultECC == ALGO_PUBKEY_ECDSA)
				{
					if (IsNullOrEmpty(sigAlgo))
					{
						return ECC_NIST256;
					}

					r = ParseCurveName(sigAlgo);
				}
				else if (defaultECC == ALGO_PUBKEY_EDDSA)
				{
					if (IsNullOrEmpty(sigAlgo))
					{
						// With an EdDSA default and no sigAlgo this returns the Curve25519 id,
						// whereas ResolveCurveIdForAlgorithm returns Ed25519 for EdDSA with no
						// name.
						return ECC_CURVE25519;
					}

					r = ParseCurveName(sigAlgo);
				}
				else
				{
					// Any other default returns the NIST256 id.
					return ECC_NIST256;
				}
			}

			if (r == -1)
			{
				TextBuffer msg = new TextBuffer();
				msg.t("Provided subkey options are incompatible: Algorithm - %s, Curve - %s", encAlgo, eccName);
				throw new EdiException(144, msg.y());
			}

			return r;
		}

		/// <summary>
		/// ECDSA accepts the NIST curves, secp256k1 and the three Brainpool curves; every other
		/// algorithm accepts only Ed25519. Algorithms other than ECDSA and EdDSA leave r at -1 and
		/// always throw code 144. An empty d returns its default before the check.
		/// </summary>
		public static int ResolveCurveIdForAlgorithm(byte a, string d)
		{
			int r = -1;
			if (a == ALGO_PUBKEY_ECDSA)
			{
				if (IsNullOrEmpty(d))
				{
					return ECC_NIST256;
				}

				r = ParseCurveName(d);
			}
			else if (a == ALGO_PUBKEY_EDDSA)
			{
				if (IsNullOrEmpty(d))
				{
					return ECC_ED25519;
				}

				r = ParseCurveName(d);
			}

			bool supportedEccCurve = (a == ALGO_PUBKEY_ECDSA)
				? (r == ECC_NIST256 || r == ECC_NIST384 || r == ECC_NIST521 || r == ECC_SECP256K1 || r == ECC_BRAINPOOLP256R1 || r == ECC_BRAINPOOLP384R1 || r == ECC_BRAINPOOLP512R1)
				: (r == ECC_ED25519);
			if (!supportedEccCurve)
			{
				TextBuffer msg = new TextBuffer();
				msg.dRo("The curve '");
				msg.dRu(d);
				msg.dRu("' is unsupported for PublicKeyAlgorithm '");
				msg.dRu(GetPublicKeyAlgorithmName(a));
				msg.dRu("'.");
				throw new EdiException(144, msg.y());
			}

			return r;
		}

		/// <summary>
		/// Normalises through q() before the dTW comparisons. Unknown names return -1 instead of
		/// throwing, and the callers turn that into an error.
		/// </summary>
		public static int ParseCurveName(string curveName)
		{
			TextBuffer curve = new TextBuffer();
			curve.dRo(curveName);
			curve.q();
			if (curve.dTW("secp256r1"))
			{
				return ECC_NIST256;
			}

			if (curve.dTW("secp384r1"))
			{
				return ECC_NIST384;
			}

			if (curve.dTW("secp521r1"))
			{
				return ECC_NIST521;
			}

			if (curve.dTW("ed25519"))
			{
				return ECC_ED25519;
			}

			if (curve.dTW("curve25519"))
			{
				return ECC_CURVE25519;
			}

			if (curve.dTW("secp256k1"))
			{
				return ECC_SECP256K1;
			}

			if (curve.dTW("brainpoolp256r1"))
			{
				return ECC_BRAINPOOLP256R1;
			}

			if (curve.dTW("brainpoolp384r1"))
			{
				return ECC_BRAINPOOLP384R1;
			}

			if (curve.dTW("brainpoolp512r1"))
			{
				return ECC_BRAINPOOLP512R1;
			}
			return -1;
		}

		/// <summary>
		/// Returns display names with mixed case; unknown ids give an empty string.
		/// </summary>
		public static string GetCurveName(int a)
		{
			if (a == ECC_NIST256)
			{
				return "secp256r1";
			}

			if (a == ECC_NIST384)
			{
				return "secp384r1";
			}

			if (a == ECC_NIST521)
			{
				return "secp521r1";
			}

			if (a == ECC_ED25519)
			{
				return "Ed25519";
			}

			if (a == ECC_CURVE25519)
			{
				return "Curve25519";
			}

			if (a == ECC_SECP256K1)
			{
				return "secp256k1";
			}

			if (a == ECC_BRAINPOOLP256R1)
			{
				return "BrainpoolP256r1";
			}

			if (a == ECC_BRAINPOOLP384R1)
			{
				return "BrainpoolP384r1";
			}

			if (a == ECC_BRAINPOOLP512R1)
			{
				return "BrainpoolP512r1";
			}

			return "";
		}

		/// <summary>
		/// An empty name falls back to the first byte of GetSessionKeyHeader. TRIPLEDES and 3DES
		/// are aliases, as are CAST5 and CAST. Unknown names throw code 109.
		/// </summary>
		public static byte ParseSymmetricAlgorithm(string ialgo)
		{
			byte algo;
			if (IsNullOrEmpty(ialgo))
			{
				return GetSessionKeyHeader()[0];
			}

			TextBuffer ealgo = new TextBuffer();
			ealgo.dRo(ialgo);
			ealgo.w();
			if (ealgo.dTW("PLAINTEXT"))
			{
				algo = ALGO_ENCR_PLAINTEXT;
			}
			else if (ealgo.dTW("IDEA"))
			{
				algo = ALGO_ENCR_IDEA;
			}
			else if (ealgo.dTW("TRIPLEDES") || ealgo.dTW("3DES"))
			{
				algo = ALGO_ENCR_TDES;
			}
			else if (ealgo.dTW("CAST5") || ealgo.dTW("CAST"))
			{
				algo = ALGO_ENCR_CAST5;
			}
			else if (ealgo.dTW("BLOWFISH"))
			{
				algo = ALGO_ENCR_BLOWFISH;
			}
			else if (ealgo.dTW("AES128"))
			{
				algo = ALGO_ENCR_AES128;
			}
			else if (ealgo.dTW("AES192"))
			{
				algo = ALGO_ENCR_AES192;
			}
			else if (ealgo.dTW("AES256"))
			{
				algo = ALGO_ENCR_AES256;
			}
			else if (ealgo.dTW("TWOFISH"))
			{
				algo = ALGO_ENCR_TWOFISH;
			}
			else
			{
				throw new EdiException(109, "Unknown symmetric algorithm: " + ialgo + ".");
			}

			return algo;
		}

		/// <summary>
		/// Adds nothing when d is 0. Otherwise d is widened to long before multiplying by 1000, so
		/// the product cannot overflow uint. Example: d = 3,600 adds 3,600,000 to a before
		/// formatting.
		/// </summary>
		public static void AppendTimestamp(uint d, long a, TextBuffer r)
		{
			if (d != 0)
			{
				AppendFormattedDate(a + (d & 0xFFFFFFFFL) * 1000, "dd-MMM-yyyy HH:mm:ss", r);
			}
		}

		public static void AppendFormattedDate(long d, string format, TextBuffer buf)
		{
			buf.dRu(DateFormatter.y(ToDate(d).ddm(), format));
		}

		public static void AppendEncodedBytes(byte[] b, int a, TextBuffer r)
		{
			r.dRu(ByteConverter.sI(ByteConverter.BJ(8, b, true)));
		}

		public static void AppendDecodedString(string id, TextBuffer r)
		{
			r.dRC(ByteConverter.aW(8, ByteConverter.sQ(id)));
		}

		public static string GetLiteralFormatName(int a)
		{
			switch (a)
			{
				case LITERAL_FORMAT_BINARY: return "Binary";
				case LITERAL_FORMAT_TEXT: return "Text";
				case LITERAL_FORMAT_UTF8: return "UTF8";
				case LITERAL_FORMAT_LOCAL: return "Local";
				default: return "Unsupported Literal Format";
			}
		}

		/// <summary>
		/// Appends one phrase per set flag, each ending in ", "; transport and storage encryption
		/// share one phrase. Example: 3 yields "Certifying other Certificates, Signing Emails and
		/// Files".
		/// </summary>
		public static void AppendKeyUsageNames(int a, TextBuffer d)
		{
			int oldLength = d.j();
			if ((a & KEY_FLAG_CERTIFY) != 0)
			{
				d.dRu("Certifying other Certificates, ");
			}

			if ((a & KEY_FLAG_SIGN) != 0)
			{
				d.dRu("Signing Emails and Files, ");
			}

			if ((a & KEY_FLAG_TRANSPORT_ENCRYPT) != 0 || (a & KEY_FLAG_STORAGE_ENCRYPT) != 0)
			{
				d.dRu("Encrypting Emails and Files, ");
			}

			if ((a & KEY_FLAG_SPLIT_KEY) != 0)
			{
				d.dRu("Split Key, ");
			}

			if ((a & KEY_FLAG_AUTHENTICATION) != 0)
			{
				d.dRu("Authenticate against Servers, ");
			}

			if ((a & KEY_FLAG_GROUPED) != 0)
			{
				d.dRu("Group Key, ");
			}

			// Comparing with the starting length means only text added here is trimmed, and a
			// buffer with no matching flags is left untouched.
			if (d.j() > oldLength)
			{
				d.e(0, d.j() - 2); // strip out last ", "
			}
		}

		/// <summary>
		/// RIPEMD160 reports the 160-bit SHA1 constant. Unknown ids throw code 126 with the
		/// fallback name from GetHashName.
		/// </summary>
		public static int GetHashBitLength(int a)
		{
			switch (a)
			{
				case ALGO_HASH_MD5: return HASH_MD5_DIGEST_LENGTH;
				case ALGO_HASH_SHA1: return HASH_SHA1_DIGEST_LENGTH;
				case ALGO_HASH_RIPEMD160: return HASH_SHA1_DIGEST_LENGTH;
				case ALGO_HASH_SHA256: return HASH_SHA256_DIGEST_LENGTH;
				case ALGO_HASH_SHA384: return HASH_SHA384_DIGEST_LENGTH;
				case ALGO_HASH_SHA512: return HASH_SHA512_DIGEST_LENGTH;
				case ALGO_HASH_SHA224: return HASH_SHA224_DIGEST_LENGTH;
				default: throw new EdiException(126, "Unknown hash: " + GetHashName(a) + ".");
			}
		}

		public static string GetHashName(int a)
		{
			switch (a)
			{
				case ALGO_HASH_MD5: return "MD5";
				case ALGO_HASH_SHA1: return "SHA1";
				case ALGO_HASH_RIPEMD160: return "RIPEMD160";
				case ALGO_HASH_SHA256: return "SHA256";
				case ALGO_HASH_SHA384: return "SHA384";
				case ALGO_HASH_SHA512: return "SHA512";
				case ALGO_HASH_SHA224: return "SHA224";
				default: return "Unsupported Hash Algorithm";
			}
		}

		public static string GetPublicKeyAlgorithmName(int a)
		{
			switch (a)
			{
				case ALGO_PUBKEY_RSA: return "RSA";
				case ALGO_PUBKEY_RSA_E: return "RSA Encrypt-Only";
				case ALGO_PUBKEY_RSA_S: return "RSA Sign-Only";
				case ALGO_PUBKEY_ELGAMAL: return "ElGamal";
				case ALGO_PUBKEY_DSA: return "DSA";
				case ALGO_PUBKEY_ECDH: return "ECDH";
				case ALGO_PUBKEY_ECDSA: return "ECDSA";
				case ALGO_PUBKEY_EDDSA: return "EdDSA";
				case ALGO_PUBKEY_RSA_LEGACY: return "RSA-Legacy";
				default: return "Unsupported public-key Algorithm";
			}
		}

		/// <summary>
		/// An empty name falls back to ByteConstants2.K[0], the same first byte that seeds the
		/// counter buffer. NONE and UNCOMPRESSED both give 0.
		/// </summary>
		public static byte ParseCompressionAlgorithm(string calgo)
		{
			byte algo;
			if (IsNullOrEmpty(calgo))
			{
				return ByteConstants2.K[0];
			}

			TextBuffer cgo = new TextBuffer();
			cgo.dRo(calgo);
			cgo.w();
			if (cgo.dTW("NONE") || cgo.dTW("UNCOMPRESSED"))
			{
				algo = ALGO_COMPR_UNCOMPRESSED;
			}
			else if (cgo.dTW("ZIP"))
			{
				algo = ALGO_COMPR_ZIP;
			}
			else if (cgo.dTW("ZLIB"))
			{
				algo = ALGO_COMPR_ZLIB;
			}
			else if (cgo.dTW("BZIP2"))
			{
				algo = ALGO_COMPR_BZIP2;
			}
			else
			{
				throw new EdiException(109, "Unknown compression algorithm: " + calgo + ".");
			}

			return algo;
		}

		public static string GetCompressionName(int a)
		{
			switch (a)
			{
				case ALGO_COMPR_UNCOMPRESSED: return "Uncompressed";
				case ALGO_COMPR_ZIP: return "ZIP";
				case ALGO_COMPR_ZLIB: return "ZLIB";
				case ALGO_COMPR_BZIP2: return "BZip2";
				default: return "UNKNOWN Compression Algorithm";
			}
		}

		public static string GetSymmetricAlgorithmName(int a)
		{
			switch (a)
			{
				case ALGO_ENCR_PLAINTEXT: return "Plaintext";
				case ALGO_ENCR_IDEA: return "IDEA";
				case ALGO_ENCR_TDES: return "TripleDES";
				case ALGO_ENCR_CAST5: return "CAST5";
				case ALGO_ENCR_BLOWFISH: return "Blowfish";
				case ALGO_ENCR_AES128: return "AES128";
				case ALGO_ENCR_AES192: return "AES192";
				case ALGO_ENCR_AES256: return "AES256";
				case ALGO_ENCR_TWOFISH: return "Twofish";
				default: return "UNKNOWN Symmetric-Key Algorithm";
			}
		}

		/// <summary>
		/// Names used to build ciphers: the AES sizes collapse to "AES", and plaintext, which has
		/// no cipher, gets the unknown text.
		/// </summary>
		public static string GetSymmetricCipherName(int a)
		{
			switch (a)
			{
				case ALGO_ENCR_IDEA: return "IDEA";
				case ALGO_ENCR_TDES: return "TripleDES";
				case ALGO_ENCR_CAST5: return "CAST5";
				case ALGO_ENCR_BLOWFISH: return "Blowfish";
				case ALGO_ENCR_AES128:
				case ALGO_ENCR_AES192:
				case ALGO_ENCR_AES256: return "AES";
				case ALGO_ENCR_TWOFISH: return "Twofish";
				default: return "UNKNOWN Symmetric-Key Algorithm";
			}
		}

		/// <summary>
		/// Picks a name table by subpacket type and joins the names of the bytes in d with ", ",
		/// with no separator after the last. Example: type 11 with bytes 9 and 7 gives "AES256,
		/// AES128". Other types return an empty string, an empty d also gives empty text, and a
		/// null d fails on d.Length.
		/// </summary>
		public static string FormatAlgorithmList(int a, byte[] d)
		{
			TextBuffer prefs = new TextBuffer();
			int dLen = d.Length;
			int x;
			switch (a)
			{
				case SIG_SUBPACKET_PREF_SYM_ALGO:
					for (x = 0; x < dLen; x++)
					{
						prefs.dRu(GetSymmetricAlgorithmName(d[x]));
						prefs.dRu(x == dLen - 1 ? "" : ", ");
					}
					break;
				case SIG_SUBPACKET_PREF_HASH_ALGO:
					for (x = 0; x < dLen; x++)
					{
						prefs.dRu(GetHashName(d[x]));
						prefs.dRu(x == dLen - 1 ? "" : ", ");
					}
					break;
				case SIG_SUBPACKET_PREF_COMPR_ALGO:
					for (x = 0; x < dLen; x++)
					{
						prefs.dRu(GetCompressionName(d[x]));
						prefs.dRu(x == dLen - 1 ? "" : ", ");
					}
					break;
				default:
					return "";
			}

			return prefs.y();
		}

	} // top level class
} // namespace
