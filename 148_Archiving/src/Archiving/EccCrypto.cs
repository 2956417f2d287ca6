/*
 * Provides elliptic-curve cryptography on top of AsymmetricAlgorithm: ECDSA signing and
 * verification over prime or binary fields, Ed25519 and Ed448 signatures (plain, with context or
 * prehashed), ECDH key agreement feeding TLS and concatenation KDFs, and ECIES encryption. Every
 * operation reads the one key field, and the public sign and verify entry points send each call
 * either to the Edwards routines or to the ECDSA routines. ECIES is stateful: InitializeEncryption
 * stores the options and, when encrypting, builds the cipher through SetupCipher. The update and
 * final methods then stream data, sharing transform, mac, pendingData and ephemeralKey, so calls
 * must run in order for each message. The XOR mode (encryptionAlgorithm 2) works only as a single
 * call, through EncryptData or DecryptData.
 */
using System;
using System.Security.Cryptography;

namespace Archiving
{
	/// <summary>
	/// Elliptic curve signing, key agreement and ECIES encryption.
	/// </summary>
	internal sealed class EccCrypto : AsymmetricAlgorithm
	{
		/// <summary>
		/// Field-type tags compared with CurveParameters.F to choose which PointMath routine the
		/// ECDSA and ECDH code calls; any other F value makes those routines throw "Unsupported
		/// field".
		/// </summary>
		private const int PrimeField = 24577;
		private const int BinaryField = 24578;

		/// <summary>
		/// Shared zero-length buffer. It serves as the default Edwards context, replaces null
		/// shared info in the KDFs and MAC, and is returned when an update call produces nothing.
		/// It must stay empty because hash functions read it as input.
		/// </summary>
		static byte[] EMPTY_BYTE_ARRAY = new byte[0];

		// "SigEd25519 no Ed25519 collisions" followed by the prehash flag
		private static byte[] Dom2Context = new byte[] { 83, 105, 103, 69, 100, 50, 53, 53, 49, 57, 32, 110, 111, 32, 69, 100, 50, 53, 53, 49, 57, 32, 99, 111, 108, 108, 105, 115, 105, 111, 110, 115, 0 };
		/// <summary>
		/// Same prefix as Dom2Context with the final flag byte set to 1; the prehashed Ed25519
		/// routines hash this instead, so a prehashed signature and a context signature over the
		/// same bytes use different prefixes.
		/// </summary>
		private static byte[] Dom2Prehash = new byte[] { 83, 105, 103, 69, 100, 50, 53, 53, 49, 57, 32, 110, 111, 32, 69, 100, 50, 53, 53, 49, 57, 32, 99, 111, 108, 108, 105, 115, 105, 111, 110, 115, 1 };
		// "SigEd448" followed by the prehash flag
		private static byte[] Dom4Context = new byte[] { 83, 105, 103, 69, 100, 52, 52, 56, 0 };
		/// <summary>
		/// Ed448 counterpart of Dom2Prehash: the prehashed Ed448 routines use this prefix, and the
		/// plain Ed448 routines use Dom4Context.
		/// </summary>
		private static byte[] Dom4Prehash = new byte[] { 83, 105, 103, 69, 100, 52, 52, 56, 1 };

		/// <summary>
		/// Shared info passed to Kdf2 or Kdf2Modulo for the non-GCM ciphers; for GCM, SetupCipher
		/// passes the ephemeral public key in its place. The KDFs treat null as empty.
		/// </summary>
		private byte[] kdfSharedInfo;
		/// <summary>
		/// Extra MAC input that ComputeMac absorbs after the ciphertext, followed by its bit length
		/// while includeEphemeralKey is set.
		/// </summary>
		private byte[] macSharedInfo;
		/// <summary>
		/// CBC IV for ECIES; when null or empty, SetupCipher allocates a new array of the cipher's
		/// block size instead.
		/// </summary>
		private byte[] iv;
		/// <summary>
		/// Cipher transform created by SetupCipher. EncryptUpdate throws while it is null, and
		/// EncryptFinal and XorEncrypt reset it, so each encrypted message needs its own
		/// InitializeEncryption call.
		/// </summary>
		private ICryptoTransform transform;
		/// <summary>
		/// Keyed hash chosen in InitializeEncryption for every mode except GCM and keyed in
		/// SetupCipher; it absorbs ciphertext step by step across update calls, so those calls
		/// cannot be reordered.
		/// </summary>
		private IKeyedHash mac;
		/// <summary>
		/// When encrypting, holds the encoded ephemeral public key until it is written as the
		/// ciphertext header, then null. When decrypting, collects header bytes from the input
		/// until publicKeySize of them have arrived.
		/// </summary>
		private byte[] ephemeralKey;
		/// <summary>
		/// Bytes carried between update calls. When encrypting, this is a partial block; when
		/// decrypting, it is the held-back tail (last block plus tag) that DecryptFinal needs.
		/// </summary>
		private byte[] pendingData;
		/// <summary>
		/// Header length that decryption expects, computed in InitializeEncryption from the prime's
		/// bit length, or taken from the generated header in XorEncrypt.
		/// </summary>
		private int publicKeySize;
		/// <summary>
		/// The one key every operation reads; ImportParameters copies into it, and ExportParameters
		/// may replace it.
		/// </summary>
		private EccParameters key = new EccParameters();
		/// <summary>
		/// Signature format for SignEcdsa: 0 produces R and S concatenated at fixed width, and any
		/// other value produces the CipherSizes.MN encoding. Mode 1 also allows hash reduction when
		/// reduceHash is set.
		/// </summary>
		private int mode = 0;
		/// <summary>
		/// Passed to key.t by ImportParameters and ValidateKey.
		/// </summary>
		private bool fullValidation = false;
		/// <summary>
		/// When set, ECDSA reduces the hash modulo the order instead of truncating it, but only
		/// under the conditions in SignEcdsa and VerifyEcdsa.
		/// </summary>
		private bool reduceHash = false;
		/// <summary>
		/// ECIES KDF hash index, 0 to 4, mapped in SetupCipher to SHA1, SHA224, SHA256, SHA384 or
		/// SHA512; any other value throws.
		/// </summary>
		private int hashAlgorithm = 0;
		/// <summary>
		/// ECIES cipher: 0 is AES-CBC, 1 is 3DES-CBC, 2 is the XOR stream and 3 is AES-GCM;
		/// SetupCipher throws on any other value.
		/// </summary>
		private int encryptionAlgorithm = 0;
		/// <summary>
		/// AES key size in bits for modes 0 and 3; 3DES ignores it and uses 192.
		/// </summary>
		private int keySize = 256;
		/// <summary>
		/// MAC key size in bits; 0 lets SetupCipher use 16 bytes for GCM or the HMAC output size
		/// otherwise.
		/// </summary>
		private int macKeySize = 0;
		private PaddingMode paddingMode = PaddingMode.PKCS7;
		/// <summary>
		/// 0 starts the KDF counter at 0; any other value starts it at 1. The block count is the
		/// same either way.
		/// </summary>
		private int kdfCounterStart = 0;
		/// <summary>
		/// When set, ComputeEcdhSecret scales the private scalar by the curve's T value before
		/// point multiplication.
		/// </summary>
		private bool useCofactor = false;
		/// <summary>
		/// Starts true. It prepends the ephemeral key to the shared secret for non-GCM KDF input,
		/// makes ComputeMac append the shared-info bit length, and puts the MAC key first in the
		/// XOR split.
		/// </summary>
		private bool includeEphemeralKey = true;
		/// <summary>
		/// Selects Kdf2Modulo instead of Kdf2 for the non-GCM ciphers.
		/// </summary>
		private bool useModuloKdf = false;
		/// <summary>
		/// When set, the non-XOR ciphers keep macKey as freshly allocated instead of copying KDF
		/// output into it.
		/// </summary>
		private bool zeroMacKey = false;

		public EccCrypto()
		{
		}

		public void SetMode(int mode)
		{
			this.mode = mode;
		}

		/// <summary>
		/// The value stored in key.fcy is what ExportParameters and ECIES use when they call
		/// EccParameters.lD for a new key.
		/// </summary>
		public void SetCurve(int curve)
		{
			key.fcy = curve;
		}

		/// <summary>
		/// Ignores its argument; key material enters only through ImportParameters.
		/// </summary>
		public override void FromXmlString(string xmlString)
		{
		}

		public override string ToXmlString(bool includePrivateParameters)
		{
			String xmlstring = "";
			return xmlstring;
		}

		/// <summary>
		/// Unlike ExportParameters, this returns key as it stands and never calls EccParameters.lD.
		/// </summary>
		public EccParameters GetKeyParameters()
		{
			EccParameters key = this.key;
			return key;
		}

		/// <summary>
		/// Generates a key pair if none is set and returns a copy of the key.
		/// </summary>
		public EccParameters ExportParameters(bool includePrivateParameters)
		{
			// When key.zC() is false, key is replaced by EccParameters.lD for the same fcy value,
			// and that replacement stays on this instance after the call returns.
			bool flag = key.zC();
			if (!flag) {
				key = EccParameters.lD(key.fcy);
			}
			EccParameters o = new EccParameters();
			o.A(key, includePrivateParameters);
			EccParameters result = o;
			return result;
		}

		public void ImportParameters(EccParameters parameters)
		{
			// The check runs before anything is copied, so rejected parameters leave key
			// unchanged; how strict it is depends on fullValidation.
			bool flag = parameters.t(fullValidation);
			if (!flag) {
				throw new CryptographicException("Specified ECC parameters are invalid.");
			}
			key.A(parameters, true);
		}

		public byte[] SignData(byte[] rgbData)
		{
			HashAlgorithm hashFn;
			// When key.dmd() is true, the raw data goes to SignWithContext unhashed with an empty
			// context; otherwise it is hashed with SHA-256, whatever the curve size, and signed
			// through SignHash.
			if (key.dmd()) {
				return SignWithContext(rgbData, false, EMPTY_BYTE_ARRAY);
			} else {
				hashFn = new Sha256();
				return SignHash(hashFn.ComputeHash(rgbData));
			}
		}

		public bool VerifyData(byte[] rgbData, byte[] rgbSignature)
		{
			HashAlgorithm hashFn;
			// Mirrors SignData: the same key.dmd() test picks Edwards verification of the raw data
			// or ECDSA over its SHA-256 hash.
			if (key.dmd()) {
				return VerifyWithContext(rgbData, rgbSignature, false, EMPTY_BYTE_ARRAY);
			} else {
				hashFn = new Sha256();
				return VerifyHash(hashFn.ComputeHash(rgbData), rgbSignature);
			}
		}

		public byte[] SignHash(byte[] rgbHash)
		{
			// The dmd branch comes before the null check and passes prehashed true, so for that
			// kind of key a null hash fails inside SignWithContext, and the Ed25519 path requires
			// exactly 64 bytes.
			bool flag = key.dmd();
			if (flag) {
				return SignWithContext(rgbHash, true, EMPTY_BYTE_ARRAY);
			}

			flag = rgbHash == null;
			if (flag) {
				throw new ArgumentNullException("rgbHash");
			}

			// Both i and g must be non-null before signing, even though SignEcdsa reads W and the
			// curve data; a missing W gets its own message below.
			flag = key.i == null || key.g == null;
			if (flag) {
				throw new CryptographicException("Specified ECC parameters are invalid.");
			}

			flag = key.W == null;
			if (flag) {
				throw new CryptographicException("Cannot sign without a private key.");
			}

			return SignEcdsa(rgbHash);
		}

		public bool VerifyHash(byte[] rgbHash, byte[] rgbSignature)
		{
			// As in SignHash, the Edwards path is taken before the null checks on hash and
			// signature.
			bool flag = key.dmd();
			if (flag) {
				return VerifyWithContext(rgbHash, rgbSignature, true, EMPTY_BYTE_ARRAY);
			}

			flag = rgbHash == null;
			if (flag) {
				throw new ArgumentNullException("rgbHash");
			}

			flag = rgbSignature == null;
			if (flag) {
				throw new ArgumentNullException("rgbSignature");
			}

			flag = key.i == null || key.g == null;
			if (flag) {
				throw new CryptographicException("Specified ECC parameters are invalid.");
			}

			return VerifyEcdsa(rgbHash, rgbSignature);
		}

		public byte[] DeriveTlsKey(EccParameters publicKey, int tlsVersion, byte[] tlsLabel, byte[] tlsSeed, byte[] suppInfo)
		{
			byte[] result = this.DeriveTlsKeyCore(publicKey, tlsVersion, tlsLabel, tlsSeed, suppInfo);
			return result;
		}

		public byte[] DeriveKeyMaterial(EccParameters publicKey, string algid, byte[] algorithmId, byte[] partyu, byte[] partyv, byte[] supppubinfo, byte[] suppprivinfo)
		{
			// A null or empty algid becomes SHA256. That name picks the ConcatKdf hash and also
			// sets the output length to one digest, 32 bytes for SHA256.
			if (algid == null || algid.Length == 0) {
				algid = "SHA256";
			}
			byte[] result = DeriveConcatKey(publicKey, algid, algorithmId, partyu, partyv, supppubinfo, suppprivinfo);

			return result;
		}

		public override string SignatureAlgorithm
		{
			get {
				string name = "ECDsa";
				return name;
			}
		}

		public override string KeyExchangeAlgorithm
		{
			get {
				string name = null;
				return name;
			}
		}

		~EccCrypto()
		{
		}

		protected override void Dispose(bool disposing)
		{
		}

		private void ValidateKey()
		{
			// Two checks in order: zx() must return curve data whose V() holds, then
			// key.t(fullValidation) must hold. ECDSA and both key-derivation paths call this
			// before any arithmetic.
			bool flag = key.zx() != null && key.zx().V();
			if (!flag) {
				throw new CryptographicException("Invalid curve parameters");
			}
			flag = key.t(fullValidation);
			if (!flag) {
				throw new CryptographicException("The key is invalid");
			}
		}

		/*
		 * Signs a hash value with ECDSA.
		 */
		private byte[] SignEcdsa(byte[] rgbData)
		{
			CurveParameters eccConstant = key.zx();
			byte[] baOrder = eccConstant.a;
			byte[] baPrime = eccConstant.feb;
			byte[] baPrivateKey = key.W;
			byte[] baA = eccConstant.O;
			byte[] baB = eccConstant.x;
			byte[] baGX = eccConstant.fec;
			byte[] baGY = eccConstant.fed;
			int cbModulus = eccConstant.feg;
			int fieldType = eccConstant.F;

			// Any null or empty component throws before ValidateKey, so missing curve data is
			// reported as bad key material, not as invalid curve parameters.
			bool flag = (baOrder == null || baOrder.Length == 0) ||
				   (baPrime == null || baPrime.Length == 0) ||
				   (baPrivateKey == null || baPrivateKey.Length == 0) ||
				   (baA == null || baA.Length == 0) ||
				   (baB == null || baB.Length == 0) ||
				   (baGX == null || baGX.Length == 0) ||
				   (baGY == null || baGY.Length == 0);

			if (flag) {
				throw new CryptographicException("Bad key material.");
			}

			ValidateKey();

			FieldElement bnW = new FieldElement();
			FieldElement bnGX = new FieldElement();
			FieldElement bnGY = new FieldElement();
			FieldElement bnA = new FieldElement();
			FieldElement bnB = new FieldElement();
			FieldElement bnN = new FieldElement();
			FieldElement bnP = new FieldElement();
			FieldElement bnD = new FieldElement();
			FieldElement bnR = new FieldElement();
			FieldElement bnS = new FieldElement();
			FieldElement bnX = new FieldElement();
			FieldElement bnY = new FieldElement();
			FieldElement bnK = new FieldElement();
			FieldElement bnKInv = new FieldElement();
			FieldElement bnTmp = new FieldElement();

			// Prime and order are loaded directly, while the base point coordinates and
			// coefficients go through CurveParameters.L with the prime.
			FieldElement.V(baPrime, 0, baPrime.Length, bnP);
			FieldElement.V(baOrder, 0, baOrder.Length, bnN);
			CurveParameters.L(baGX, bnP, ref bnGX);
			CurveParameters.L(baGY, bnP, ref bnGY);
			CurveParameters.L(baA, bnP, ref bnA);
			CurveParameters.L(baB, bnP, ref bnB);

			// cbOrder is the order's byte length: (bits + 7) >> 3, so a 256-bit order gives 32 and
			// a 521-bit order gives 66. R and S are both encoded at this width.
			int cbOrder = FieldElement.e(bnN) + 7 >> 3;
			FieldElement.V(rgbData, 0, rgbData.Length, bnW);
			FieldElement.V(baPrivateKey, 0, baPrivateKey.Length, bnD);

			// Reduction needs both mode 1 and reduceHash; every other combination takes the
			// truncation branch below.
			if (mode == 1 && reduceHash) {
				// Reduce the hash modulo the order
				flag = FieldElement.s(bnW, bnN);
				if (flag) {
					FieldElement.V(bnW, bnN, ref bnTmp);
					FieldElement.G(ref bnW, bnTmp);
				}
			} else {

				// Truncate the hash to the bit length of the order
				int carryBits = (rgbData.Length << 3) - FieldElement.e(bnN);

				// carryBits is how many more bits the hash has than the order. A 64-byte hash
				// against a 256-bit order gives 512 - 256 = 256. A hash no longer than the order
				// gives carryBits of zero or less and is used unchanged.
				flag = (carryBits > 0);
				if (flag) {
					FieldElement.y(bnW, carryBits);
				}
			}

			// Repeats until r is nonzero, drawing a new nonce each time.
			do {
				// Random K in [1, N-1]
				FieldElement.f(bnK, ((cbOrder + 3) >> 2) + 2);
				// The size argument ((cbOrder + 3) >> 2) + 2 is 10 for a 32-byte order. The drawn
				// value is reduced mod n, and when L reports the remainder, k is set through q
				// with 1 instead of the remainder.
				FieldElement.V(bnK, bnN, ref bnTmp);
				flag = FieldElement.L(bnTmp);
				if (flag) {
					FieldElement.q(bnTmp, 1u, bnK);
				} else {
					FieldElement.G(ref bnK, bnTmp);
				}

				// Binary-field calls also take coefficient B; prime-field calls need only A.
				switch (fieldType) {
					case PrimeField:
						PointMath.C(bnGX, bnGY, bnP, bnA, bnK, cbModulus, ref bnX, ref bnY);
						break;
					case BinaryField:
						PointMath.k(bnGX, bnGY, bnA, bnB, bnP, bnK, cbModulus, ref bnX, ref bnY);
						break;
					default:
						throw new CryptographicException("Unsupported field");
				}

				// r is the resulting x-coordinate reduced mod n; when it tests zero the loop
				// starts again with a new k.
				FieldElement.V(bnX, bnN, ref bnR);
				flag = FieldElement.L(bnR);
			} while (flag);

			// s = k^-1 * (e + d * r) mod n
			FieldElement.H(bnK, bnN, ref bnTmp, ref bnKInv);
			// The point coordinates are no longer needed, so bnY and bnX hold the intermediate
			// products of the formula above before the final reduction into bnS.
			FieldElement.O(bnD, bnR, ref bnY);
			FieldElement.M(bnY, bnW, bnX);
			FieldElement.O(bnX, bnKInv, ref bnY);
			FieldElement.V(bnY, bnN, ref bnS);

			// Both halves use width cbOrder, so a mode 0 signature is 2 * cbOrder bytes, for
			// example 64 for a 256-bit order; VerifyEcdsa relies on that to split the raw form in
			// half.
			byte[] baR = PointMath.s(bnR, cbOrder);
			byte[] baS = PointMath.s(bnS, cbOrder);

			byte[] rgbSignature;
			// R and S concatenated
			if (mode == 0) {
				rgbSignature = new byte[baR.Length + baS.Length];
				Array.Copy(baR, 0, rgbSignature, 0, baR.Length);
				Array.Copy(baS, 0, rgbSignature, baR.Length, baS.Length);
			}
			// DER encoded
			else {
				// VerifyEcdsa recognizes this form with CipherSizes.MC.
				rgbSignature = CipherSizes.MN(baR, baS);
			}

			return rgbSignature;
		}

		/*
		 * Verifies an ECDSA signature of a hash value.
		 */
		private bool VerifyEcdsa(byte[] rgbData, byte[] rgbSignature)
		{
			CurveParameters eccConstant = key.zx();
			// ValidateKey runs before the signature is parsed, so a bad key throws even when the
			// signature is malformed.
			ValidateKey();

			SignatureParts parts = new SignatureParts();
			// When MC does not accept the input, the raw bytes are split in half and any odd byte
			// goes to the second part: 65 bytes give 32 for R and 33 for S.
			bool isDer = CipherSizes.MC(rgbSignature, parts);
			bool flag;
			if (!isDer) {
				int cbR = rgbSignature.Length >> 1;
				int cbS = rgbSignature.Length - cbR;
				// Only an empty signature returns false here; very short inputs are left to the
				// range check below.
				flag = cbS > 0;
				if (!flag) {
					return false;
				}
				parts.e = new byte[cbR];
				parts.a = new byte[cbS];
				Array.Copy(rgbSignature, 0, parts.e, 0, cbR);
				Array.Copy(rgbSignature, cbR, parts.a, 0, cbS);
			}

			byte[] baOrder = eccConstant.a;
			byte[] baPrime = eccConstant.feb;
			byte[] baA = eccConstant.O;
			byte[] baB = eccConstant.x;
			byte[] baGX = eccConstant.fec;
			byte[] baGY = eccConstant.fed;
			byte[] baPublicKeyX = key.i;
			byte[] baPublicKeyY = key.g;
			int cbModulus = eccConstant.feg;
			int fieldType = eccConstant.F;

			flag = (baOrder == null || baOrder.Length == 0) ||
				   (baPrime == null || baPrime.Length == 0) ||
				   (baA == null || baA.Length == 0) ||
				   (baB == null || baB.Length == 0) ||
				   (baGX == null || baGX.Length == 0) ||
				   (baGY == null || baGY.Length == 0) ||
				   (baPublicKeyX == null || baPublicKeyX.Length == 0) ||
				   (baPublicKeyY == null || baPublicKeyY.Length == 0);

			if (flag) {
				throw new CryptographicException("Bad key material.");
			}

			FieldElement bnW = new FieldElement();
			FieldElement bnGX = new FieldElement();
			FieldElement bnGY = new FieldElement();
			FieldElement bnA = new FieldElement();
			FieldElement bnB = new FieldElement();
			FieldElement bnN = new FieldElement();
			FieldElement bnP = new FieldElement();
			FieldElement bnPubX = new FieldElement();
			FieldElement bnPubY = new FieldElement();
			FieldElement bnR = new FieldElement();
			FieldElement bnS = new FieldElement();
			FieldElement bnSInv = new FieldElement();
			FieldElement bnX1 = new FieldElement();
			FieldElement bnY1 = new FieldElement();
			FieldElement bnX2 = new FieldElement();
			FieldElement bnY2 = new FieldElement();
			FieldElement bnU1 = new FieldElement();
			FieldElement bnU2 = new FieldElement();
			FieldElement bnTmp = new FieldElement();

			FieldElement.V(baPrime, 0, baPrime.Length, bnP);
			FieldElement.V(baOrder, 0, baOrder.Length, bnN);
			CurveParameters.L(baGX, bnP, ref bnGX);
			CurveParameters.L(baGY, bnP, ref bnGY);
			CurveParameters.L(baA, bnP, ref bnA);
			CurveParameters.L(baB, bnP, ref bnB);

			// Each public coordinate may be at most the prime's byte length, which is 32 bytes for
			// a 256-bit prime; longer ones return false before conversion.
			int cbPrime = FieldElement.e(bnP) + 7 >> 3;
			flag = baPublicKeyX.Length <= cbPrime && baPublicKeyY.Length <= cbPrime;
			if (!flag) {
				return false;
			}

			CurveParameters.L(baPublicKeyX, bnP, ref bnPubX);
			CurveParameters.L(baPublicKeyY, bnP, ref bnPubY);
			FieldElement.V(rgbData, 0, rgbData.Length, bnW);
			FieldElement.V(parts.e, 0, parts.e.Length, bnR);
			FieldElement.V(parts.a, 0, parts.a.Length, bnS);

			// Reduction applies only to raw signatures while reduceHash is set; encoded signatures
			// always take the truncation branch.
			if (!isDer && reduceHash) {
				// Reduce the hash modulo the order
				flag = FieldElement.s(bnW, bnN);
				if (flag) {
					FieldElement.V(bnW, bnN, ref bnTmp);
					FieldElement.G(ref bnW, bnTmp);
				}
			} else {

				// Truncate the hash to the bit length of the order
				int carryBits = (rgbData.Length << 3) - FieldElement.e(bnN);

				flag = (carryBits > 0);
				if (flag) {
					FieldElement.y(bnW, carryBits);
				}
			}

			// R and S must be in [1, N-1]
			flag = !FieldElement.s(bnR, bnN) && !FieldElement.s(bnS, bnN) &&
				   !FieldElement.L(bnR) && !FieldElement.L(bnS);
			if (!flag) {
				return false;
			}

			// u1 = e * s^-1 mod n, u2 = r * s^-1 mod n
			FieldElement.H(bnS, bnN, ref bnTmp, ref bnSInv);
			FieldElement.O(bnSInv, bnW, ref bnTmp);
			FieldElement.V(bnTmp, bnN, ref bnU1);
			FieldElement.O(bnSInv, bnR, ref bnTmp);
			FieldElement.V(bnTmp, bnN, ref bnU2);

			// Computes u1 times the base point and u2 times the public point, then adds the two;
			// the sum overwrites bnGX and bnGY, which are not read again.
			switch (fieldType) {
				case PrimeField:
					PointMath.C(bnGX, bnGY, bnP, bnA, bnU1, cbModulus, ref bnX1, ref bnY1);
					PointMath.C(bnPubX, bnPubY, bnP, bnA, bnU2, cbModulus, ref bnX2, ref bnY2);
					PointMath.J(bnX1, bnY1, bnX2, bnY2, bnP, bnA, cbModulus, ref bnGX, ref bnGY);
					break;
				case BinaryField:
					PointMath.k(bnGX, bnGY, bnA, bnB, bnP, bnU1, cbModulus, ref bnX1, ref bnY1);
					PointMath.k(bnPubX, bnPubY, bnA, bnB, bnP, bnU2, cbModulus, ref bnX2, ref bnY2);
					PointMath.w(bnX1, bnY1, bnX2, bnY2, bnA, bnP, cbModulus, ref bnGX, ref bnGY);
					break;
				default:
					throw new CryptographicException("Unsupported field");
			}

			// Point at infinity
			flag = bnGX.ffh == 0;
			if (flag) {
				return false;
			}

			// The signature holds only if the sum's x-coordinate reduced mod n equals r.
			FieldElement.V(bnGX, bnN, ref bnTmp);
			return FieldElement.t(bnTmp, bnR);
		}

		private byte[] DeriveTlsKeyCore(EccParameters publicKey, int tlsVersion, byte[] tlsLabel, byte[] tlsSeed, byte[] suppInfo)
		{
			// Version 12 requires a non-empty label and a seed of exactly 64 bytes; other versions
			// skip these checks.
			bool flag = tlsVersion == 12;
			if (flag) {
				flag = tlsLabel != null && tlsSeed != null && tlsSeed.Length != 0 && tlsLabel.Length != 0;
				if (!flag) {
					throw new CryptographicException("TLSSeed and TLSLabel must be set.");
				}
				flag = tlsSeed.Length == 64;
				if (!flag) {
					throw new CryptographicException("TLSSeed must be 64 bytes long.");
				}
			}

			ValidateKey();
			key.O(publicKey);
			// Cofactor scaling is off for TLS derivation. The secret's length follows the
			// ComputeEcdhSecret branch: 32 or 56 bytes for the two EdMath branches, otherwise the
			// field's byte length.
			byte[] sharedsecret = ComputeEcdhSecret(key.zE(), publicKey, false);
			byte[] keyMaterial;

			// 12 yields a 48-byte Tls12Prf output, 99 returns the raw shared secret, and any other
			// version is passed to CipherSizes.X with all inputs.
			if (tlsVersion == 12) {
				const int masterSecretSize = 48;

				keyMaterial = Tls12Prf(sharedsecret, tlsLabel, tlsSeed, masterSecretSize);

			} else if (tlsVersion == 99) {
				keyMaterial = sharedsecret;
			} else {
				keyMaterial = CipherSizes.X(tlsVersion, tlsLabel, sharedsecret, tlsSeed, suppInfo);
			}
			return keyMaterial;
		}

		// Concatenation KDF of NIST SP 800-56A
		private byte[] DeriveConcatKey(EccParameters publicKey, string algid, byte[] algorithmId, byte[] partyu, byte[] partyv, byte[] supppubinfo, byte[] suppprivinfo)
		{
			ValidateKey();
			key.O(publicKey);

			// Only algorithmId, partyu and partyv are checked for presence; the two supplementary
			// inputs go to EccParameters.G as given.
			if (algorithmId == null || algorithmId.Length <= 0) {
				throw new CryptographicException("AlgorithmID must be specified.");
			}

			if (partyu == null || partyu.Length <= 0) {
				throw new CryptographicException("PartyUInfo must be specified.");
			}

			if (partyv == null || partyv.Length <= 0) {
				throw new CryptographicException("PartyVInfo  must be specified.");
			}

			byte[] Z = ComputeEcdhSecret(key.zE(), publicKey, false);
			byte[] hashInfo = EccParameters.G(algorithmId, partyu, partyv, supppubinfo, suppprivinfo);
			HashAlgorithm hashFunction = CipherSizes.D(algid);
			// keyLength equals one hash output, so ConcatKdf runs exactly one iteration, with
			// counter 1.
			int cbHashOutput = CipherSizes.L(hashFunction) / 8;
			byte[] derivedKey = ConcatKdf(Z, hashFunction, cbHashOutput, hashInfo);

			return derivedKey;
		}

		private static byte[] ConcatKdf(byte[] Z, HashAlgorithm fun, int keyLength, byte[] otherInfo)
		{
			// Each block hashes the counter, then Z, then otherInfo, and is copied whole into key.
			// iterations is keyLength / size rounded down with a minimum of 1: 32 bytes with
			// SHA-256 gives 1.
			int size = CipherSizes.L(fun) / 8;
			int iterations = keyLength / size;
			if (iterations < 1) {
				iterations = 1;
			}

			byte[] key = new byte[keyLength];

			if (otherInfo == null) {
				otherInfo = EMPTY_BYTE_ARRAY;
			}

			for (int i = 1; i <= iterations; i++) {
				// fun is reused, so Initialize runs before every block to discard the previous
				// block's state.
				byte[] counter = ByteConverter.aR(i, 4);
				fun.Initialize();
				fun.TransformBlock(counter, 0, counter.Length, counter, 0);
				fun.TransformBlock(Z, 0, Z.Length, Z, 0);
				fun.TransformFinalBlock(otherInfo, 0, otherInfo.Length);
				byte[] hashResult = CipherSizes.O(fun);
				Array.Copy(hashResult, 0, key, (i - 1) * size, size);
			}

			return key;
		}

		// TLS 1.2 PRF over label and seed
		private static byte[] Tls12Prf(byte[] secret, byte[] label, byte[] seed, int length)
		{
			// A null or empty label leaves the seed alone; otherwise the label comes first, so a
			// 13-byte label and a 64-byte seed give 77 bytes.
			byte[] joinedseed = seed;
			if (!(label == null || label.Length <= 0)) {
				joinedseed = new byte[seed.Length + label.Length];
				Array.Copy(label, 0, joinedseed, 0, label.Length);
				Array.Copy(seed, 0, joinedseed, label.Length, seed.Length);
			}

			byte[] result = HkdfHash.D(secret, joinedseed, length);

			return result;
		}

		/// <summary>
		/// Computes the raw ECDH shared secret of a private key and a public key.
		/// </summary>
		public static byte[] ComputeEcdhSecret(byte[] privateKey, EccParameters publicKey, bool useCofactor)
		{
			byte[] secret;
			byte[] result;

			// Branch order: zp() gives a 32-byte secret from EdMath.j, zv() a 56-byte secret from
			// EdMath.Iv, and everything else uses the curve data from zx(). useCofactor only
			// affects the last path.
			bool flag = publicKey.zp();
			if (flag) {
				secret = new byte[32];
				EdMath.j(privateKey, publicKey.h, secret);
				result = secret;
			} else {
				flag = publicKey.zv();
				if (flag) {
					secret = new byte[56];
					EdMath.Iv(privateKey, publicKey.h, secret);
					result = secret;
				} else {
					CurveParameters eccConstant = publicKey.zx();
					byte[] publicKeyX = publicKey.i;
					byte[] publicKeyY = publicKey.g;
					byte[] baPrime = eccConstant.feb;
					byte[] baA = eccConstant.O;
					byte[] baB = eccConstant.x;
					int cbModulus = eccConstant.feg;
					int fieldType = eccConstant.F;

					FieldElement bnPubX = new FieldElement();
					FieldElement bnPubY = new FieldElement();
					FieldElement bnA = new FieldElement();
					FieldElement bnB = new FieldElement();
					FieldElement bnP = new FieldElement();
					FieldElement bnD = new FieldElement();
					FieldElement bnX = new FieldElement();
					FieldElement bnY = new FieldElement();

					// Unlike the ECDSA code, coordinates and coefficients here are loaded with
					// FieldElement.V directly, not through CurveParameters.L.
					FieldElement.V(publicKeyX, 0, publicKeyX.Length, bnPubX);
					FieldElement.V(publicKeyY, 0, publicKeyY.Length, bnPubY);
					FieldElement.V(privateKey, 0, privateKey.Length, bnD);
					FieldElement.V(baPrime, 0, baPrime.Length, bnP);
					FieldElement.V(baA, 0, baA.Length, bnA);
					FieldElement.V(baB, 0, baB.Length, bnB);

					// Multiply the private key by the cofactor
					flag = useCofactor && eccConstant.T > 1;
					// The loop runs T - 1 times, each time combining bnD with the saved copy bnD0
					// through FieldElement.M; with T = 4 it runs for i = 1, 2 and 3.
					if (flag) {
						FieldElement bnD0 = new FieldElement();
						FieldElement.G(ref bnD0, bnD);
						for (int i = 1; i < eccConstant.T; i++) {
							FieldElement.M(bnD, bnD0, bnD);
						}
					}

					switch (fieldType) {
						case PrimeField:
							PointMath.C(bnPubX, bnPubY, bnP, bnA, bnD, cbModulus, ref bnX, ref bnY);
							break;
						case BinaryField:
							PointMath.k(bnPubX, bnPubY, bnA, bnB, bnP, bnD, cbModulus, ref bnX, ref bnY);
							break;
						default:
							throw new CryptographicException("Unsupported field");
					}

					// The x-coordinate is fitted to cbField = (r() + 7) >> 3 bytes, which is 66
					// for a 521-bit field. Longer output keeps its last cbField bytes, and shorter
					// output is placed at the end of a new array with zero bytes in front.
					int cbX = bnX.ffh * 4;
					byte[] rgbX = PointMath.s(bnX, cbX);
					int cbField = eccConstant.r();
					cbField = cbField + 7 >> 3;
					flag = rgbX.Length > cbField;
					if (flag) {
						secret = new byte[cbField];
						Array.Copy(rgbX, rgbX.Length - cbField, secret, 0, cbField);
						result = secret;
					} else {
						secret = new byte[cbField];
						Array.Copy(rgbX, 0, secret, cbField - rgbX.Length, rgbX.Length);
						result = secret;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Sets up the parameters for ECIES encryption or decryption.
		/// </summary>
		public void InitializeEncryption(byte[] iv, int keySize, int macKeySize, int encryptionAlgorithm, int hashAlgorithm, int macAlgorithm,
			byte[] macSharedInfo, int kdfCounterStart, byte[] kdfSharedInfo, bool useCofactor, bool encrypt, bool useModuloKdf, bool zeroMacKey)
		{
			// dmi() or dmW() keys are refused first. Encrypting then needs zC() to hold and
			// decrypting needs zJ(), each checked before any state changes.
			bool flag = key.dmi() || key.dmW();
			if (flag) {
				throw new EdiException("ECIES is not supported for this algorithm.");
			}

			flag = !encrypt || key.zC();
			if (!flag) {
				throw new EdiException("ECC key not set.");
			}

			flag = encrypt || key.zJ();
			if (!flag) {
				throw new EdiException("ECC key not set.");
			}

			// Options are stored before any key work, and ephemeralKey is cleared so a header left
			// from an earlier message is not sent or reused.
			this.keySize = keySize;
			this.macKeySize = macKeySize;
			this.encryptionAlgorithm = encryptionAlgorithm;
			this.hashAlgorithm = hashAlgorithm;
			this.kdfCounterStart = kdfCounterStart;
			this.iv = iv;
			this.macSharedInfo = macSharedInfo;
			this.kdfSharedInfo = kdfSharedInfo;
			this.useCofactor = useCofactor;
			this.ephemeralKey = null;
			this.useModuloKdf = useModuloKdf;
			this.zeroMacKey = zeroMacKey;

			// GCM authenticates inside the cipher, so only the other modes get an HMAC: index 0 to
			// 5 picks SHA1, SHA224, SHA256, SHA384, SHA512 or RIPEMD160, and anything else throws.
			flag = encryptionAlgorithm != 3;
			if (flag) {
				if (macAlgorithm == 0) {
					this.mac = (IKeyedHash)CipherSizes.c("HMACSHA1");
				} else if (macAlgorithm == 1) {
					this.mac = (IKeyedHash)CipherSizes.c("HMACSHA224");
				} else if (macAlgorithm == 2) {
					this.mac = (IKeyedHash)CipherSizes.c("HMACSHA256");
				} else if (macAlgorithm == 3) {
					this.mac = (IKeyedHash)CipherSizes.c("HMACSHA384");
				} else if (macAlgorithm == 4) {
					this.mac = (IKeyedHash)CipherSizes.c("HMACSHA512");
				} else if (macAlgorithm == 5) {
					this.mac = (IKeyedHash)CipherSizes.c("HMACRIPEMD160");
				} else {
					throw new EdiException("Invalid HMAC algorithm.");
				}

				// Reset here; SetupCipher sets the key afterwards.
				this.mac.Initialize();
			}

			if (encrypt) {
				// Except for XOR, encryption creates a new pair with EccParameters.lD for key.fcy,
				// sends its X(false) encoding as the header, and passes the new pair's W and the
				// recipient key to SetupCipher. XOR waits for XorEncrypt because its key stream
				// length depends on the message.
				flag = encryptionAlgorithm == 2;
				if (!flag) {
					EccParameters copy = EccParameters.lD(key.fcy);
					ephemeralKey = copy.X(false);
					SetupCipher(copy.W, key, ephemeralKey, true, 0);
				}
			} else {
				CurveParameters eccConstant = key.zx();
				// Header size is two coordinates plus one leading byte, which DecryptUpdate
				// compares with 4. If b returns 256, the prime branch gives ((263 >> 3) << 1) + 1
				// = 65; the other branch adds 6 instead of 7, so b = 164 gives ((170 >> 3) << 1) +
				// 1 = 43.
				flag = eccConstant.F == PrimeField;
				if (flag) {
					publicKeySize = (CurveParameters.b(eccConstant.feb) + 7 >> 3 << 1) + 1;
				} else {
					publicKeySize = (CurveParameters.b(eccConstant.feb) + 7 - 1 >> 3 << 1) + 1;
				}
			}
		}

		public byte[] EncryptData(byte[] rgbData)
		{
			byte[] cipherText;
			// In single-call form a non-XOR message is one update plus the final step, and
			// ByteConverter.Fl joins their outputs: header and full blocks first, then the last
			// block and the tag.
			if (encryptionAlgorithm == 2) {
				cipherText = this.XorEncrypt(rgbData);
			} else {
				byte[] body = EncryptUpdate(rgbData, 0, rgbData.Length);
				byte[] footer = this.EncryptFinal();
				cipherText = ByteConverter.Fl(body, footer);
			}
			return cipherText;
		}

		public byte[] DecryptData(byte[] rgbData)
		{
			byte[] plainText;
			if (encryptionAlgorithm == 2) {
				plainText = this.XorDecrypt(rgbData);
			} else {
				byte[] body = DecryptUpdate(rgbData, 0, rgbData.Length);
				byte[] footer = this.DecryptFinal();
				// The final step returns nothing when all ciphertext was already consumed, in
				// which case the update output alone is the plaintext.
				if (footer != null && footer.Length != 0) {
					plainText = ByteConverter.Fl(body, footer);
				} else {
					plainText = body;
				}
			}
			return plainText;
		}

		public byte[] EncryptUpdate(byte[] rgbData, int offset, int count)
		{
			bool hasHeader = false;
			bool flag = this.transform == null;
			if (flag) {
				throw new EdiException("ECIES not initialized.");
			}

			// The header is emitted by the first update only; ephemeralKey is then set to null so
			// neither later updates nor EncryptFinal repeat it.
			if (ephemeralKey != null) {
				hasHeader = true;
			}

			// With no header to send and no data, the call returns at once and pendingData is left
			// as it was.
			flag = hasHeader || count != 0;
			if (!flag) {
				return EMPTY_BYTE_ARRAY;
			}

			bool isGcm = encryptionAlgorithm == 3;
			int cbBlock = CipherSizes.e(this.transform);
			int cbPending = pendingData == null ? 0 : pendingData.Length;
			int cbOutput;
			// Output holds only whole blocks. Without a header, pending and new bytes count
			// together: 5 pending plus 30 new with 16-byte blocks gives 32 bytes out and 3 kept.
			if (hasHeader) {
				cbOutput = ephemeralKey.Length + count / cbBlock * cbBlock;
			} else {
				cbOutput = (count + cbPending) / cbBlock * cbBlock;
			}

			byte[] output = new byte[cbOutput];
			int cbPosition = 0;
			if (hasHeader) {
				Array.Copy(ephemeralKey, 0, output, cbPosition, ephemeralKey.Length);
				cbPosition += ephemeralKey.Length;
				ephemeralKey = null;
			}

			byte[] input;
			int inOffset;
			int inLength;
			// Pending bytes are placed before the new data so block boundaries continue across
			// calls.
			if (cbPending > 0) {
				inLength = cbPending + count;
				inOffset = 0;
				input = new byte[inLength];
				Array.Copy(pendingData, 0, input, 0, cbPending);
				Array.Copy(rgbData, offset, input, cbPending, count);
				pendingData = null;
			} else {
				input = rgbData;
				inOffset = offset;
				inLength = count;
			}

			// Only whole blocks go to the cipher. Each piece of ciphertext is fed to the MAC as
			// soon as it is written, so the MAC covers ciphertext, not plaintext; GCM has no
			// separate MAC here.
			while (inLength / cbBlock > 0) {
				int cbWritten;
				try {
					cbWritten = this.transform.TransformBlock(input, inOffset, inLength / cbBlock * cbBlock, output, cbPosition);
				} catch (Exception e) {
					throw new CryptographicException(e.Message);
				}
				if (!isGcm) {
					mac.TransformBlock(output, cbPosition, cbWritten, output, cbPosition);
				}
				cbPosition += cbWritten;
				inOffset += cbWritten;
				inLength -= cbWritten;
			}

			// The remainder, shorter than a block, waits for the next update or for EncryptFinal.
			if (inLength > 0) {
				pendingData = new byte[inLength];
				Array.Copy(input, inOffset, pendingData, 0, inLength);
			}
			return output;
		}

		public byte[] EncryptFinal()
		{
			bool hasHeader = ephemeralKey != null;
			int cbBlock = CipherSizes.e(this.transform);
			int cbPending = pendingData == null ? 0 : pendingData.Length;
			bool isGcm = encryptionAlgorithm == 3;
			int cbOutput;
			// GCM needs the pending bytes plus a 16-byte tag. Other modes reserve one block for
			// the padded last block plus the MAC size: AES with HMAC-SHA256 gives 16 + 32 = 48.
			if (isGcm) {
				cbOutput = cbPending + 16;
			} else {
				cbOutput = cbBlock + CipherSizes.L((HashAlgorithm)mac) / 8;
			}
			// The header is written here only when no update has already emitted it.
			if (hasHeader) {
				cbOutput += ephemeralKey.Length;
			}

			byte[] output = new byte[cbOutput];
			int cbPosition = 0;
			if (hasHeader) {
				Array.Copy(ephemeralKey, 0, output, cbPosition, ephemeralKey.Length);
				cbPosition += ephemeralKey.Length;
			}

			if (pendingData == null) {
				pendingData = EMPTY_BYTE_ARRAY;
			}

			byte[] last;
			try {
				// With PKCS7 padding an empty pending buffer still produces a full padding block,
				// which is why one block was reserved above.
				last = this.transform.TransformFinalBlock(pendingData, 0, cbPending);
			} catch (Exception e) {
				throw new CryptographicException(e.Message);
			}
			Array.Copy(last, 0, output, cbPosition, last.Length);
			cbPosition += last.Length;

			byte[] footer;
			// GCM appends the tag returned by zh(); other modes MAC the last ciphertext block,
			// then let ComputeMac add macSharedInfo and its length before appending the result.
			if (isGcm) {
				footer = ((IGcmTransform)this.transform).zh();
				Array.Copy(footer, 0, output, cbPosition, footer.Length);
			} else {
				mac.TransformBlock(last, 0, last.Length, last, 0);
				footer = ComputeMac(mac, macSharedInfo, includeEphemeralKey);
				Array.Copy(footer, 0, output, cbPosition, footer.Length);
			}

			// Clearing transform makes any further EncryptUpdate throw until InitializeEncryption
			// runs again.
			this.transform = null;
			this.mac = null;
			this.pendingData = null;
			return output;
		}

		public byte[] DecryptUpdate(byte[] rgbData, int offset, int count)
		{
			// A zero count returns at once, leaving header collection and pendingData as they
			// were.
			if (count == 0) {
				return EMPTY_BYTE_ARRAY;
			}

			byte[] input;
			int inOffset;
			int inLength;

			// Until publicKeySize header bytes have arrived, input first completes ephemeralKey,
			// so a header split across several calls is assembled piece by piece.
			bool flag = ephemeralKey != null && ephemeralKey.Length >= publicKeySize;
			if (!flag) {
				// Collect the ephemeral public key first
				int cbHave = ephemeralKey == null ? 0 : ephemeralKey.Length;
				int cbTake = Math.Min(count, publicKeySize - cbHave);
				byte[] header = new byte[cbTake + cbHave];
				if (cbHave > 0) {
					Array.Copy(ephemeralKey, 0, header, 0, cbHave);
				}
				Array.Copy(rgbData, offset, header, cbHave, cbTake);
				offset += cbTake;
				ephemeralKey = header;

				// Once the header is complete, its first byte must be 4 and XOR mode is refused,
				// because the XOR key stream needs the whole ciphertext length. The sender key is
				// then built from the header, and the cipher is set up with key.W.
				if (publicKeySize == ephemeralKey.Length) {
					if (ephemeralKey[0] != 4) {
						throw new EdiException("Public key not found");
					}
					if (encryptionAlgorithm == 2) {
						throw new EdiException("Stream mode is not supported for XOR.");
					}
					EccParameters sender = new EccParameters();
					sender.fcy = key.fcy;
					sender.s(ephemeralKey);
					SetupCipher(key.W, sender, ephemeralKey, false, 0);
				}

				// Bytes after the header become pendingData and are processed below in the same
				// call.
				int cbRemaining = count - cbTake;
				if (cbRemaining <= 0) {
					return EMPTY_BYTE_ARRAY;
				}
				pendingData = new byte[cbRemaining];
				Array.Copy(rgbData, offset, pendingData, 0, cbRemaining);
				input = pendingData;
				inOffset = 0;
				inLength = cbRemaining;
			} else {
				int cbPending = pendingData == null ? 0 : pendingData.Length;
				if (cbPending > 0) {
					inLength = cbPending + count;
					inOffset = 0;
					input = new byte[inLength];
					Array.Copy(pendingData, 0, input, 0, cbPending);
					Array.Copy(rgbData, offset, input, cbPending, count);
				} else {
					input = rgbData;
					inOffset = offset;
					inLength = count;
				}
			}

			bool isGcm = encryptionAlgorithm == 3;
			// cbTag is 16 for GCM, or the HMAC output size otherwise, such as 32 for HMAC-SHA256.
			int cbTag = isGcm ? 16 : CipherSizes.L((HashAlgorithm)mac) / 8;
			byte[] output = EMPTY_BYTE_ARRAY;

			// Keep the tag and the last block back for the final call
			if (inLength > cbTag) {
				// One block beyond the tag is held back so DecryptFinal can check the tag and
				// remove padding. With 80 bytes, a 32-byte tag and 16-byte blocks, cbAvailable is
				// 48, blocks is 2, 32 bytes are decrypted now and 48 are kept.
				int cbAvailable = inLength - cbTag;
				int cbBlock = CipherSizes.e(this.transform);
				int blocks = cbAvailable / cbBlock - 1;
				if (blocks > 0) {
					output = new byte[blocks * cbBlock];
					int cbPosition = 0;
					if (!isGcm) {
						// The whole span is fed to the MAC as ciphertext before it is decrypted,
						// matching the order used in EncryptUpdate.
						mac.TransformBlock(input, inOffset, output.Length, input, inOffset);
					}
					while (blocks > 0) {
						int cbWritten;
						try {
							cbWritten = this.transform.TransformBlock(input, inOffset, output.Length, output, cbPosition);
						} catch (Exception e) {
							throw new CryptographicException(e.Message);
						}
						cbPosition += cbWritten;
						inOffset += cbWritten;
						inLength -= cbWritten;
						cbAvailable -= cbWritten;
						blocks = cbAvailable / cbBlock - 1;
					}
				}
			}

			// Everything not decrypted, including the held-back block and tag, replaces
			// pendingData.
			pendingData = new byte[inLength];
			Array.Copy(input, inOffset, pendingData, 0, inLength);
			return output;
		}

		public byte[] DecryptFinal()
		{
			bool isGcm = encryptionAlgorithm == 3;
			// Non-GCM modes need the MAC created by InitializeEncryption.
			bool flag = isGcm || mac != null;
			if (!flag) {
				throw new CryptographicException("Invalid cipher.");
			}

			int cbTag = isGcm ? 16 : CipherSizes.L((HashAlgorithm)mac) / 8;
			// The pending tail must hold at least a full tag; anything shorter means the
			// ciphertext was cut off.
			flag = pendingData != null && pendingData.Length >= cbTag;
			if (!flag) {
				throw new CryptographicException("Invalid cipher.");
			}

			int cbData = pendingData.Length - cbTag;
			byte[] plainText;
			// For GCM, the last 16 bytes are handed to the transform through diN before the final
			// transform runs over the rest.
			if (isGcm) {
				byte[] tag = new byte[16];
				Array.Copy(pendingData, cbData, tag, 0, 16);
				((IGcmTransform)this.transform).diN(tag);
				try {
					plainText = this.transform.TransformFinalBlock(pendingData, 0, cbData);
				} catch (Exception e) {
					throw new CryptographicException(e.Message);
				}
			} else {
				// The remaining ciphertext is MACed and the tag compared before the last block is
				// decrypted, so a mismatch throws without running the final transform.
				byte[] last = EMPTY_BYTE_ARRAY;
				if (cbData > 0) {
					mac.TransformBlock(pendingData, 0, cbData, pendingData, 0);
				}

				byte[] footer = ComputeMac(mac, macSharedInfo, includeEphemeralKey);
				// Ensure the footers are equal.
				if (!TagsEqual(footer, pendingData, cbData, footer.Length)) {
					throw new CryptographicException("Failed to decrypt.");
				}

				// When only the tag was left, an empty array is returned as the last plaintext.
				if (cbData > 0) {
					try {
						last = this.transform.TransformFinalBlock(pendingData, 0, cbData);
					} catch (Exception e) {
						throw new CryptographicException(e.Message);
					}
				}
				plainText = last;
			}
			this.pendingData = null;
			return plainText;
		}

		/*
		 * Derives the cipher key and MAC key (or GCM nonce) from the key agreement and creates the cipher.
		 * For the XOR stream the key stream is returned.
		 */
		private byte[] SetupCipher(byte[] privateKey, EccParameters publicKey, byte[] ephemeralPublicKey, bool encrypt, int streamLength)
		{
			HashAlgorithm hashFunction;
			SymmetricAlgorithm algorithm;
			int cbMacKey;
			int cbKey;

			// The KDF hash is created fresh on every setup; an index outside 0 to 4 throws before
			// any key work.
			if (hashAlgorithm == 0) {
				hashFunction = CipherSizes.D("SHA1");
			} else if (hashAlgorithm == 1) {
				hashFunction = CipherSizes.D("SHA224");
			} else if (hashAlgorithm == 2) {
				hashFunction = CipherSizes.D("SHA256");
			} else if (hashAlgorithm == 3) {
				hashFunction = CipherSizes.D("SHA384");
			} else if (hashAlgorithm == 4) {
				hashFunction = CipherSizes.D("SHA512");
			} else {
				throw new EdiException("Invalid hash algorithm.");
			}

			// 3DES always uses a 192-bit key, while AES and GCM take keySize. XOR leaves algorithm
			// null, so the size reads below skip it.
			if (encryptionAlgorithm == 1) {
				algorithm = CipherSizes.U("3DES");
				CipherSizes.G(algorithm, CipherMode.CBC);
				CipherSizes.y(algorithm, 192);
			} else if (encryptionAlgorithm == 0) {
				algorithm = CipherSizes.U("AES");
				CipherSizes.G(algorithm, CipherMode.CBC);
				CipherSizes.y(algorithm, keySize);
			} else if (encryptionAlgorithm == 3) {
				algorithm = CipherSizes.U("aes-gcm");
				CipherSizes.y(algorithm, keySize);
				((IAeadCipher)algorithm).diE(128);
			} else if (encryptionAlgorithm == 2) {
				// XOR stream, doesn't need an algorithm
				algorithm = null;
			} else {
				throw new EdiException("Unsupported encryption algorithm.");
			}

			// An explicit macKeySize (in bits) wins; otherwise GCM uses 16 bytes and the other
			// modes use the HMAC output size, such as 32 bytes for HMAC-SHA256.
			if (macKeySize > 0) {
				cbMacKey = macKeySize / 8;
			} else if (encryptionAlgorithm == 3) {
				cbMacKey = 16;
			} else {
				cbMacKey = CipherSizes.L((HashAlgorithm)mac) / 8;
			}

			// For XOR the cipher key is the key stream, sized to the message; otherwise it is the
			// algorithm's key size in bytes, such as 32 for AES-256.
			if (encryptionAlgorithm == 2) {
				cbKey = streamLength;
			} else {
				cbKey = CipherSizes.P(algorithm) / 8;
			}

			byte[] sharedSecret = ComputeEcdhSecret(privateKey, publicKey, useCofactor);
			byte[] keyMaterial;
			// GCM gives the KDF the raw secret, with the ephemeral key as shared info. Other modes
			// prepend the ephemeral key to the secret while includeEphemeralKey is set and use
			// kdfSharedInfo. Either way cbKey + cbMacKey bytes are drawn, such as 32 + 32 = 64.
			if (encryptionAlgorithm == 3) {
				keyMaterial = Kdf2(sharedSecret, ephemeralPublicKey, hashFunction, cbKey + cbMacKey, kdfCounterStart);
			} else {
				if (includeEphemeralKey) {
					byte[] joined = new byte[ephemeralPublicKey.Length + sharedSecret.Length];
					Array.Copy(ephemeralPublicKey, 0, joined, 0, ephemeralPublicKey.Length);
					Array.Copy(sharedSecret, 0, joined, ephemeralPublicKey.Length, sharedSecret.Length);
					sharedSecret = joined;
				}
				if (useModuloKdf) {
					keyMaterial = Kdf2Modulo(sharedSecret, kdfSharedInfo, hashFunction, cbKey + cbMacKey, kdfCounterStart);
				} else {
					keyMaterial = Kdf2(sharedSecret, kdfSharedInfo, hashFunction, cbKey + cbMacKey, kdfCounterStart);
				}
			}

			byte[] cipherKey = new byte[cbKey];
			byte[] macKey = new byte[cbMacKey];
			// XOR with includeEphemeralKey takes the MAC key first: for a 100-byte message and a
			// 32-byte MAC key, bytes 0 to 31 key the MAC and 32 to 131 form the stream. Without it
			// the order is reversed.
			if (encryptionAlgorithm == 2) {
				if (includeEphemeralKey) {
					Array.Copy(keyMaterial, 0, macKey, 0, cbMacKey);
					Array.Copy(keyMaterial, cbMacKey, cipherKey, 0, cbKey);
				} else {
					Array.Copy(keyMaterial, 0, cipherKey, 0, cbKey);
					Array.Copy(keyMaterial, cbKey, macKey, 0, cbMacKey);
				}
			} else {
				Array.Copy(keyMaterial, 0, cipherKey, 0, cbKey);
				if (!zeroMacKey) {
					Array.Copy(keyMaterial, cbKey, macKey, 0, cbMacKey);
				}
			}

			byte[] result;
			// GCM hands cipherKey and macKey to diS and dil. XOR keys the MAC and returns the
			// stream; the CBC modes key the MAC and build the transform, returning null.
			if (encryptionAlgorithm == 3) {
				IAeadCipher aead = (IAeadCipher)algorithm;
				aead.diS(cipherKey);
				aead.dil(macKey);
				if (encrypt) {
					this.transform = aead.CreateEncryptor();
				} else {
					this.transform = aead.CreateDecryptor();
				}
				result = null;
			} else if (encryptionAlgorithm == 2) {
				mac.L(macKey);
				result = cipherKey;
			} else {
				mac.L(macKey);
				byte[] cipherIV;
				if (iv != null && iv.Length > 0) {
					cipherIV = iv;
				} else {
					cipherIV = new byte[CipherSizes.G(algorithm) / 8];
				}
				// paddingMode starts as PKCS7 and is passed through CipherSizes.b.
				CipherSizes.b(algorithm, paddingMode);
				if (encrypt) {
					this.transform = algorithm.CreateEncryptor(cipherKey, cipherIV);
				} else {
					this.transform = algorithm.CreateDecryptor(cipherKey, cipherIV);
				}
				result = null;
			}

			return result;
		}

		private byte[] XorEncrypt(byte[] rgbData)
		{
			int cbData = rgbData.Length;
			EccParameters copy = EccParameters.lD(key.fcy); // Generate ephemeral key pair
			ephemeralKey = copy.X(false);
			// publicKeySize follows the generated header so the output layout below uses its real
			// length.
			publicKeySize = ephemeralKey.Length;

			byte[] keyStream = SetupCipher(copy.W, key, ephemeralKey, true, cbData);
			int cbParameters = CipherSizes.L((HashAlgorithm)this.mac) / 8;

			// Layout is header, body, tag: a 65-byte header, a 100-byte message and a 32-byte MAC
			// give 197 bytes.
			int cbDataOut = publicKeySize + cbData + cbParameters;
			byte[] cipherText = new byte[cbDataOut];
			int cbPosition = 0;

			Array.Copy(ephemeralKey, 0, cipherText, cbPosition, publicKeySize);
			cbPosition += publicKeySize;

			for (int i = 0; i < cbData; i++) {
				cipherText[cbPosition++] = (byte)((rgbData[i] ^ keyStream[i]) & 255);
			}

			// MAC the body of the ciphertext.
			mac.TransformBlock(cipherText, publicKeySize, cbData, cipherText, publicKeySize);

			byte[] footer = ComputeMac(mac, macSharedInfo, includeEphemeralKey);
			Array.Copy(footer, 0, cipherText, cbPosition, footer.Length);
			copy.zQ();
			// Per-message state is cleared, so the next message needs InitializeEncryption again.
			ephemeralKey = null;
			this.transform = null;
			this.mac = null;

			return cipherText;
		}

		private byte[] XorDecrypt(byte[] rgbData)
		{
			int cbParameters = CipherSizes.L((HashAlgorithm)this.mac) / 8;

			// Body length is total minus header minus tag, for example 197 - 65 - 32 = 100; a
			// negative result throws.
			int cbData = rgbData.Length - publicKeySize - cbParameters;
			if (cbData < 0) {
				throw new EdiException("Invalid cipher.");
			}

			ephemeralKey = ByteConverter.BQ(rgbData, 0, publicKeySize);
			EccParameters sender = new EccParameters();
			sender.fcy = key.fcy;
			sender.s(ephemeralKey);

			byte[] keyStream = this.SetupCipher(key.W, sender, ephemeralKey, false, cbData);
			byte[] pData = new byte[cbData];

			// Plaintext is computed before the tag check but returned only after the check passes.
			for (int i = 0; i < cbData; i++) {
				pData[i] = (byte)((keyStream[i] ^ rgbData[publicKeySize + i]) & 255);
			}

			// MAC the body of the ciphertext.
			this.mac.TransformBlock(rgbData, publicKeySize, cbData, rgbData, publicKeySize);

			byte[] hmac = ComputeMac(this.mac, macSharedInfo, includeEphemeralKey);
			// Ensure the footers are equal.
			if (!TagsEqual(hmac, rgbData, publicKeySize + cbData, cbParameters)) {
				throw new CryptographicException("Failed to decrypt.");
			}
			return pData;
		}

		// Compares a tag with bytes of a buffer in time independent of their content
		private static bool TagsEqual(byte[] tag, byte[] data, int offset, int length)
		{
			// Differences are ORed over all length bytes with no early exit; tag and data must
			// each hold at least length bytes from their start positions.
			int diff = 0;
			for (int i = 0; i < length; i++) {
				diff |= tag[i] ^ data[offset + i];
			}
			return diff == 0;
		}

		/// <summary>
		/// Signs data with Ed25519 or Ed448, optionally prehashed and with a context.
		/// </summary>
		public byte[] SignWithContext(byte[] rgbData, bool prehashed, byte[] context)
		{
			byte[] result;

			// k and h must both be set and equal in length. dmm() then picks the 64-byte signature
			// path and zz() the 114-byte one, passing h as the public key argument and k as the
			// private key argument.
			bool flag = key.k != null && key.h != null && key.k.Length == key.h.Length;
			if (!flag) {
				throw new CryptographicException("Bad key material.");
			}

			flag = key.dmm();
			if (flag) {
				result = new byte[64];
				// Order of choice: prehashed first, then a non-empty context, else the plain form.
				if (prehashed) {
					SignEd25519Prehashed(rgbData, 0, rgbData.Length, true, context, key.h, key.k, result);
				} else if (context != null && context.Length != 0) {
					SignEd25519Context(rgbData, 0, rgbData.Length, context, key.h, key.k, result);
				} else {
					SignEd25519(rgbData, 0, rgbData.Length, key.h, key.k, result);
				}
			} else {
				flag = key.zz();
				if (flag) {
					result = new byte[114];
					// The context goes to SignEd448 even when empty; both Ed448 routines read
					// context.Length, so it must not be null.
					if (prehashed) {
						SignEd448Prehashed(rgbData, 0, rgbData.Length, true, context, key.h, key.k, result);
					} else {
						SignEd448(rgbData, 0, rgbData.Length, context, key.h, key.k, result);
					}
				} else {
					throw new CryptographicException("Bad key material.");
				}
			}

			return result;
		}

		/// <summary>
		/// Verifies an Ed25519 or Ed448 signature, optionally prehashed and with a context.
		/// </summary>
		public bool VerifyWithContext(byte[] rgbData, byte[] rgbSignature, bool prehashed, byte[] context)
		{
			bool result;

			// A key of the wrong size, a signature not exactly 64 or 114 bytes, or an unknown key
			// kind returns false instead of throwing.
			bool flag = key.h != null && key.h.Length == key.zY();
			if (!flag) {
				result = false;
			} else if (key.dmm()) {
				if (rgbSignature.Length != 64) {
					result = false;
				} else if (prehashed) {
					result = VerifyEd25519Prehashed(rgbData, 0, rgbData.Length, true, context, key.h, rgbSignature);
				} else if (context != null && context.Length != 0) {
					result = VerifyEd25519Context(rgbData, 0, rgbData.Length, context, key.h, rgbSignature);
				} else {
					result = VerifyEd25519(rgbData, 0, rgbData.Length, key.h, rgbSignature);
				}
			} else if (key.zz()) {
				if (rgbSignature.Length != 114) {
					result = false;
				} else if (prehashed) {
					result = VerifyEd448Prehashed(rgbData, 0, rgbData.Length, true, context, key.h, rgbSignature);
				} else {
					result = VerifyEd448(rgbData, 0, rgbData.Length, context, key.h, rgbSignature);
				}
			} else {
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Finishes the MAC over the shared info and, if requested, its bit length.
		/// </summary>
		private static byte[] ComputeMac(IKeyedHash mac, byte[] sharedInfo, bool appendLength)
		{
			// The info is absorbed only when non-empty. When appendLength is set, eight bytes
			// follow: ByteConverter.Fk of the bit length (10 bytes of info gives 80), or eight
			// zero bytes when there is no info.
			bool hasInfo = sharedInfo != null && sharedInfo.Length > 0;
			if (hasInfo) {
				mac.TransformBlock(sharedInfo, 0, sharedInfo.Length, sharedInfo, 0);
			}

			if (appendLength) {
				byte[] i2B;
				if (hasInfo) {
					long bitLength = sharedInfo.Length * 8L;
					i2B = ByteConverter.Fk(bitLength, 8);
				} else {
					i2B = new byte[8];
				}
				mac.TransformBlock(i2B, 0, i2B.Length, i2B, 0);
			}
			// Finishing with an empty block closes the hash so CipherSizes.O can read the tag.
			mac.TransformFinalBlock(EMPTY_BYTE_ARRAY, 0, 0);
			byte[] result = CipherSizes.O((HashAlgorithm)mac);

			return result;
		}

		// KDF2 of ISO 18033-2 with a counter starting at 0 or 1
		private static byte[] Kdf2(byte[] rawKeyAgreement, byte[] kdfnonce, HashAlgorithm fun, int keyLength, int counterStart)
		{
			// iterations is keyLength divided by the hash size, rounded up: 64 bytes with SHA-256
			// gives 2 blocks, counters 1 and 2. counterStart 0 shifts them to 0 and 1.
			int size = CipherSizes.L(fun) / 8;
			int iterations = (keyLength - 1) / size + 1;
			int index;
			if (counterStart == 0) {
				index = 0;
				iterations--;
			} else {
				index = 1;
			}

			kdfnonce = kdfnonce != null ? kdfnonce : EMPTY_BYTE_ARRAY;

			// buffer sized to crop off any partial iterations
			byte[] key = new byte[keyLength];
			int position = 0;

			for (int i = index; i <= iterations; i++) {
				byte[] counter = ByteConverter.aR(i, 4);
				fun.Initialize();
				// Input order is secret, counter, nonce, unlike ConcatKdf, which puts the counter
				// first.
				fun.TransformBlock(rawKeyAgreement, 0, rawKeyAgreement.Length, rawKeyAgreement, 0);
				fun.TransformBlock(counter, 0, counter.Length, counter, 0);
				fun.TransformFinalBlock(kdfnonce, 0, kdfnonce.Length);
				byte[] hashResult = CipherSizes.O(fun);

				// The last block is cut to what remains: 48 bytes with SHA-256 takes 32 from the
				// first block and 16 from the second.
				if (i == iterations) {
					Array.Copy(hashResult, 0, key, position, keyLength - position);
				} else {
					Array.Copy(hashResult, 0, key, position, size);
				}
				position += size;
			}

			return key;
		}

		// KDF2 variant whose last block is cut to the key length modulo the hash size
		private static byte[] Kdf2Modulo(byte[] rawKeyAgreement, byte[] kdfnonce, HashAlgorithm fun, int keyLength, int counterStart)
		{
			// Same block schedule and input order as Kdf2; only the length of the last copy
			// differs.
			int size = CipherSizes.L(fun) / 8;
			int iterations = (keyLength - 1) / size + 1;
			int index;
			if (counterStart == 0) {
				index = 0;
				iterations--;
			} else {
				index = 1;
			}

			kdfnonce = kdfnonce != null ? kdfnonce : EMPTY_BYTE_ARRAY;

			byte[] key = new byte[keyLength];
			int position = 0;

			for (int i = index; i <= iterations; i++) {
				byte[] counter = ByteConverter.aR(i, 4);
				fun.Initialize();
				fun.TransformBlock(rawKeyAgreement, 0, rawKeyAgreement.Length, rawKeyAgreement, 0);
				fun.TransformBlock(counter, 0, counter.Length, counter, 0);
				fun.TransformFinalBlock(kdfnonce, 0, kdfnonce.Length);
				byte[] hashResult = CipherSizes.O(fun);

				if (i == iterations) {
					// The last block contributes keyLength % size bytes, which is 48 % 32 = 16 for
					// a 48-byte key with SHA-256.
					Array.Copy(hashResult, 0, key, position, keyLength % size);
				} else {
					Array.Copy(hashResult, 0, key, position, size);
				}
				position += size;
			}

			return key;
		}

		private static void SignEd25519(byte[] message, int offset, int length, byte[] publicKey, byte[] privateKey, byte[] signature)
		{
			// Keys must be exactly 32 bytes; the signature buffer needs at least 64.
			bool flag = privateKey.Length == 32 && publicKey.Length == 32;
			if (!flag) {
				throw new CryptographicException("Bad key parameter length");
			}
			flag = signature.Length >= 64;
			if (!flag) {
				throw new CryptographicException("Bad signature parameter length");
			}

			EdExtendedPoint point = new EdExtendedPoint();
			HashAlgorithm sha512 = CipherSizes.D("SHA512");
			byte[] expanded = sha512.ComputeHash(privateKey, 0, privateKey.Length);
			// Clears the low three bits of the first byte, then keeps the low six bits of byte 31
			// and sets bit 6.
			expanded[0] = (byte)(expanded[0] & 248);
			expanded[31] = (byte)(expanded[31] & 63 | 64);

			// The nonce hash covers the second half of the expanded key and the message. R is
			// written into the first 32 signature bytes before the next hash reads them.
			sha512.Initialize();
			sha512.TransformBlock(expanded, 32, 32, expanded, 32);
			sha512.TransformFinalBlock(message, offset, length);
			byte[] r = CipherSizes.O(sha512);
			EdMath.q(r);
			EdMath.vq(ref point, r);
			EdMath.vO(signature, point);

			// The challenge hash covers R, the public key and the message. Its result, the
			// expanded scalar and r produce the second half of the signature at offset 32.
			sha512.Initialize();
			sha512.TransformBlock(signature, 0, 32, signature, 0);
			sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
			sha512.TransformFinalBlock(message, offset, length);
			byte[] h = CipherSizes.O(sha512);
			EdMath.q(h);
			EdMath.r(signature, 32, h, expanded, r);
		}

		private static void SignEd25519Context(byte[] message, int offset, int length, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature)
		{
			bool flag = privateKey.Length == 32 && publicKey.Length == 32;
			if (!flag) {
				throw new CryptographicException("Bad key parameter length");
			}
			// The context must be 1 to 255 bytes; SignWithContext sends empty contexts to
			// SignEd25519 instead.
			flag = context.Length != 0 && context.Length <= 255;
			if (!flag) {
				throw new CryptographicException("Bad context parameter length");
			}
			flag = signature.Length >= 64;
			if (!flag) {
				throw new CryptographicException("Bad signature parameter length");
			}

			EdExtendedPoint point = new EdExtendedPoint();
			HashAlgorithm sha512 = CipherSizes.D("SHA512");
			byte[] expanded = sha512.ComputeHash(privateKey);
			expanded[0] = (byte)(expanded[0] & 248);
			expanded[31] = (byte)(expanded[31] & 63 | 64);

			sha512.Initialize();
			// Both hashes get the same prefix: Dom2Context, the encoded context length and the
			// context, ahead of the usual inputs.
			sha512.TransformBlock(Dom2Context, 0, Dom2Context.Length, Dom2Context, 0);
			byte[] len = ByteConverter.sc(context.Length);
			sha512.TransformBlock(len, 0, len.Length, len, 0);
			sha512.TransformBlock(context, 0, context.Length, context, 0);
			sha512.TransformBlock(expanded, 32, 32, expanded, 32);
			sha512.TransformFinalBlock(message, offset, length);
			byte[] r = CipherSizes.O(sha512);
			EdMath.q(r);
			EdMath.vq(ref point, r);
			EdMath.vO(signature, point);

			sha512.Initialize();
			sha512.TransformBlock(Dom2Context, 0, Dom2Context.Length, Dom2Context, 0);
			sha512.TransformBlock(len, 0, len.Length, len, 0);
			sha512.TransformBlock(context, 0, context.Length, context, 0);
			sha512.TransformBlock(signature, 0, 32, signature, 0);
			sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
			sha512.TransformFinalBlock(message, offset, length);
			byte[] h = CipherSizes.O(sha512);
			EdMath.q(h);
			EdMath.r(signature, 32, h, expanded, r);
		}

		private static void SignEd25519Prehashed(byte[] message, int offset, int length, bool prehashed, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature)
		{
			bool flag = privateKey.Length == 32 && publicKey.Length == 32;
			if (!flag) {
				throw new CryptographicException("Bad key parameter length");
			}
			// Unlike the context variant, an empty context is allowed here.
			flag = context.Length <= 255;
			if (!flag) {
				throw new CryptographicException("Bad context parameter length");
			}
			flag = signature.Length >= 64;
			if (!flag) {
				throw new CryptographicException("Bad signature parameter length");
			}

			EdExtendedPoint point = new EdExtendedPoint();
			HashAlgorithm sha512 = CipherSizes.D("SHA512");
			byte[] digest;
			// A prehashed input must be exactly 64 bytes; otherwise it is hashed here with SHA-512
			// and the hash is reset for reuse. SignWithContext passes true.
			if (prehashed) {
				if (length != 64) {
					throw new CryptographicException("Bad message hash length");
				}
				digest = new byte[length];
				Array.Copy(message, offset, digest, 0, length);
			} else {
				digest = sha512.ComputeHash(message, offset, length);
				sha512.Initialize();
			}

			byte[] expanded = sha512.ComputeHash(privateKey, 0, privateKey.Length);
			expanded[0] = (byte)(expanded[0] & 248);
			expanded[31] = (byte)(expanded[31] & 63 | 64);

			sha512.Initialize();
			// Dom2Prehash replaces Dom2Context, and the digest replaces the message in both
			// hashes.
			sha512.TransformBlock(Dom2Prehash, 0, Dom2Prehash.Length, Dom2Prehash, 0);
			byte[] len = ByteConverter.sc(context.Length);
			sha512.TransformBlock(len, 0, len.Length, len, 0);
			sha512.TransformBlock(context, 0, context.Length, context, 0);
			sha512.TransformBlock(expanded, 32, 32, expanded, 32);
			sha512.TransformFinalBlock(digest, 0, digest.Length);
			byte[] r = CipherSizes.O(sha512);
			EdMath.q(r);
			EdMath.vq(ref point, r);
			EdMath.vO(signature, point);

			sha512.Initialize();
			sha512.TransformBlock(Dom2Prehash, 0, Dom2Prehash.Length, Dom2Prehash, 0);
			sha512.TransformBlock(len, 0, len.Length, len, 0);
			sha512.TransformBlock(context, 0, context.Length, context, 0);
			sha512.TransformBlock(signature, 0, 32, signature, 0);
			sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
			sha512.TransformFinalBlock(digest, 0, digest.Length);
			byte[] h = CipherSizes.O(sha512);
			EdMath.q(h);
			EdMath.r(signature, 32, h, expanded, r);
		}

		private static bool VerifyEd25519(byte[] message, int offset, int length, byte[] publicKey, byte[] signature)
		{
			bool flag = publicKey.Length == 32;
			if (!flag) {
				throw new CryptographicException("Bad public key parameter length");
			}
			flag = signature.Length == 64;
			if (!flag) {
				throw new CryptographicException("Bad signature parameter length");
			}

			EdExtendedPoint publicPoint = new EdExtendedPoint();
			EdProjectivePoint check = new EdProjectivePoint();
			HashAlgorithm sha512 = CipherSizes.D("SHA512");

			// The top three bits of the last signature byte must be clear, and EdMath.vx must
			// accept the public key; either failure returns false.
			flag = (signature[63] & 224) == 0 && EdMath.vx(ref publicPoint, publicKey);
			if (!flag) {
				return false;
			}

			byte[] s = new byte[32];
			Array.Copy(signature, 32, s, 0, 32);
			sha512.TransformBlock(signature, 0, 32, signature, 0);
			sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
			sha512.TransformFinalBlock(message, offset, length);
			byte[] h = CipherSizes.O(sha512);
			EdMath.q(h);
			// The check value comes from h, the public point and S, and is encoded to 32 bytes.
			EdMath.q(ref check, h, publicPoint, s);

			byte[] encoded = new byte[32];
			EdMath.Z(encoded, check);
			// The encoding must equal R, the first 32 signature bytes.
			for (int i = 0; i < 32; i++) {
				if (encoded[i] != signature[i]) {
					return false;
				}
			}
			return true;
		}

		private static bool VerifyEd25519Context(byte[] message, int offset, int length, byte[] context, byte[] publicKey, byte[] signature)
		{
			bool flag = publicKey.Length == 32;
			if (!flag) {
				throw new CryptographicException("Bad public key parameter length");
			}
			flag = signature.Length == 64;
			if (!flag) {
				throw new CryptographicException("Bad signature parameter length");
			}
			// Here a bad context length throws, while a bad signature encoding returns false.
			flag = context.Length != 0 && context.Length <= 255;
			if (!flag) {
				throw new CryptographicException("Bad context parameter length");
			}

			EdExtendedPoint publicPoint = new EdExtendedPoint();
			EdProjectivePoint check = new EdProjectivePoint();
			HashAlgorithm sha512 = CipherSizes.D("SHA512");

			flag = (signature[63] & 224) == 0 && EdMath.vx(ref publicPoint, publicKey);
			if (!flag) {
				return false;
			}

			byte[] s = new byte[32];
			Array.Copy(signature, 32, s, 0, 32);
			byte[] len = ByteConverter.sc(context.Length);
			sha512.TransformBlock(Dom2Context, 0, Dom2Context.Length, Dom2Context, 0);
			sha512.TransformBlock(len, 0, len.Length, len, 0);
			sha512.TransformBlock(context, 0, context.Length, context, 0);
			sha512.TransformBlock(signature, 0, 32, signature, 0);
			sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
			sha512.TransformFinalBlock(message, offset, length);
			byte[] h = CipherSizes.O(sha512);
			EdMath.q(h);
			EdMath.q(ref check, h, publicPoint, s);

			byte[] encoded = new byte[32];
			EdMath.Z(encoded, check);
			for (int i = 0; i < 32; i++) {
				if (encoded[i] != signature[i]) {
					return false;
				}
			}
			return true;
		}

		private static bool VerifyEd25519Prehashed(byte[] message, int offset, int length, bool prehashed, byte[] context, byte[] publicKey, byte[] signature)
		{
			bool flag = publicKey.Length == 32;
			if (!flag) {
				throw new CryptographicException("Bad public key parameter length");
			}
			flag = signature.Length == 64;
			if (!flag) {
				throw new CryptographicException("Bad signature parameter length");
			}
			flag = context.Length <= 255;
			if (!flag) {
				throw new CryptographicException("Bad context parameter length");
			}

			EdExtendedPoint publicPoint = new EdExtendedPoint();
			EdProjectivePoint check = new EdProjectivePoint();

			flag = (signature[63] & 224) == 0 && EdMath.vx(ref publicPoint, publicKey);
			if (!flag) {
				return false;
			}

			HashAlgorithm sha512 = CipherSizes.D("SHA512");
			byte[] digest;
			// Same digest rule as SignEd25519Prehashed: exactly 64 bytes when prehashed, otherwise
			// SHA-512 of the message.
			if (prehashed) {
				if (length != 64) {
					throw new CryptographicException("Bad message hash length");
				}
				digest = new byte[length];
				Array.Copy(message, offset, digest, 0, length);
			} else {
				digest = sha512.ComputeHash(message, offset, length);
				sha512.Initialize();
			}

			byte[] s = new byte[32];
			Array.Copy(signature, 32, s, 0, 32);
			byte[] len = ByteConverter.sc(context.Length);
			sha512.TransformBlock(Dom2Prehash, 0, Dom2Prehash.Length, Dom2Prehash, 0);
			sha512.TransformBlock(len, 0, len.Length, len, 0);
			sha512.TransformBlock(context, 0, context.Length, context, 0);
			sha512.TransformBlock(signature, 0, 32, signature, 0);
			sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
			sha512.TransformFinalBlock(digest, 0, digest.Length);
			byte[] h = CipherSizes.O(sha512);
			EdMath.q(h);
			EdMath.q(ref check, h, publicPoint, s);

			byte[] encoded = new byte[32];
			EdMath.Z(encoded, check);
			for (int i = 0; i < 32; i++) {
				if (encoded[i] != signature[i]) {
					return false;
				}
			}
			return true;
		}

		private static void SignEd448(byte[] message, int offset, int length, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature)
		{
			// Keys must be 57 bytes and the signature buffer exactly 114, unlike the Ed25519 path,
			// which accepts larger buffers.
			bool flag = privateKey.Length == 57 && publicKey.Length == 57;
			if (!flag) {
				throw new CryptographicException("Bad key parameter length");
			}
			flag = context.Length <= 255;
			if (!flag) {
				throw new CryptographicException("Bad context parameter length");
			}
			flag = signature.Length == 114;
			if (!flag) {
				throw new CryptographicException("Bad signature parameter length");
			}

			Ed448Point point = new Ed448Point();
			Shake256 shake = new Shake256();
			shake.G(912);
			byte[] expanded = shake.ComputeHash(privateKey, 0, 57);
			// Clears the low two bits of the first byte and sets the top bit of byte 55 before the
			// scalar is loaded.
			expanded[0] = (byte)(expanded[0] & 252);
			expanded[55] = (byte)(expanded[55] | 128);
			uint[] scalar = new uint[14];
			EdMath.HC(ref scalar, expanded);

			shake.Initialize();
			shake.G(912);
			shake.TransformBlock(Dom4Context, 0, Dom4Context.Length, Dom4Context, 0);
			byte[] len = ByteConverter.sc(context.Length);
			shake.TransformBlock(len, 0, len.Length, len, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);
			// The nonce hash reads 57 bytes at offset 57 of expanded, so the shake output must be
			// at least 114 bytes.
			shake.TransformBlock(expanded, 57, 57, expanded, 57);
			shake.TransformFinalBlock(message, offset, length);
			byte[] rHash = CipherSizes.O(shake);
			uint[] r = new uint[14];
			EdMath.Iw(ref r, rHash, rHash.Length);
			EdMath.HM(point, r);
			EdMath.HO(signature, point);

			shake.Initialize();
			shake.G(912);
			shake.TransformBlock(Dom4Context, 0, Dom4Context.Length, Dom4Context, 0);
			shake.TransformBlock(len, 0, len.Length, len, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);
			shake.TransformBlock(signature, 0, 57, signature, 0);
			shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
			shake.TransformFinalBlock(message, offset, length);
			byte[] kHash = CipherSizes.O(shake);
			uint[] k = new uint[14];
			EdMath.Iw(ref k, kHash, kHash.Length);

			// s = r + k * a
			EdMath.C(ref r, 14, k, 14, scalar, 14, -1);
			// S is 56 bytes placed at offsets 57 to 112, and byte 113 is zeroed, so each half of
			// the signature is 57 bytes.
			byte[] s = new byte[56];
			EdMath.Ip(ref s, r, 56);
			Array.Copy(s, 0, signature, 57, 56);
			signature[113] = 0;
		}

		private static void SignEd448Prehashed(byte[] message, int offset, int length, bool prehashed, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature)
		{
			bool flag = privateKey.Length == 57 && publicKey.Length == 57;
			if (!flag) {
				throw new CryptographicException("Bad key parameter length");
			}
			flag = context.Length <= 255;
			if (!flag) {
				throw new CryptographicException("Bad context parameter length");
			}
			flag = signature.Length == 114;
			if (!flag) {
				throw new CryptographicException("Bad signature parameter length");
			}

			Ed448Point point = new Ed448Point();
			Shake256 shake = new Shake256();
			byte[] digest;
			// A prehashed input must be exactly 64 bytes; otherwise shake with G(512) produces the
			// digest. It is reinitialized before the key is expanded.
			if (prehashed) {
				if (length != 64) {
					throw new CryptographicException("Bad message hash length");
				}
				digest = new byte[length];
				Array.Copy(message, offset, digest, 0, length);
			} else {
				shake.G(512);
				digest = shake.ComputeHash(message, offset, length);
			}

			shake.Initialize();
			shake.G(912);
			byte[] expanded = shake.ComputeHash(privateKey, 0, 57);
			expanded[0] = (byte)(expanded[0] & 252);
			expanded[55] = (byte)(expanded[55] | 128);
			uint[] scalar = new uint[14];
			EdMath.HC(ref scalar, expanded);

			shake.Initialize();
			shake.G(912);
			shake.TransformBlock(Dom4Prehash, 0, Dom4Prehash.Length, Dom4Prehash, 0);
			byte[] len = ByteConverter.sc(context.Length);
			shake.TransformBlock(len, 0, len.Length, len, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);
			shake.TransformBlock(expanded, 57, 57, expanded, 57);
			shake.TransformFinalBlock(digest, 0, digest.Length);
			byte[] rHash = CipherSizes.O(shake);
			uint[] r = new uint[14];
			EdMath.Iw(ref r, rHash, rHash.Length);
			EdMath.HM(point, r);
			EdMath.HO(signature, point);

			shake.Initialize();
			shake.G(912);
			shake.TransformBlock(Dom4Prehash, 0, Dom4Prehash.Length, Dom4Prehash, 0);
			shake.TransformBlock(len, 0, len.Length, len, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);
			shake.TransformBlock(signature, 0, 57, signature, 0);
			shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
			shake.TransformFinalBlock(digest, 0, digest.Length);
			byte[] kHash = CipherSizes.O(shake);
			uint[] k = new uint[14];
			EdMath.Iw(ref k, kHash, kHash.Length);

			// s = r + k * a
			EdMath.C(ref r, 14, k, 14, scalar, 14, -1);
			byte[] s = new byte[56];
			EdMath.Ip(ref s, r, 56);
			Array.Copy(s, 0, signature, 57, 56);
			signature[113] = 0;
		}

		private static bool VerifyEd448(byte[] message, int offset, int length, byte[] context, byte[] publicKey, byte[] signature)
		{
			bool flag = publicKey.Length == 57;
			if (!flag) {
				throw new CryptographicException("Bad public key parameter length");
			}
			flag = signature.Length == 114;
			if (!flag) {
				throw new CryptographicException("Bad signature parameter length");
			}
			flag = context.Length <= 255;
			if (!flag) {
				throw new CryptographicException("Bad context parameter length");
			}

			Ed448Field left = new Ed448Field();
			Ed448Field rField = new Ed448Field();
			Ed448Field right = new Ed448Field();
			Ed448Projective rProjective = new Ed448Projective();
			Ed448Point publicPoint = new Ed448Point();
			Ed448Point rPoint = new Ed448Point();

			// The last signature byte must be zero, and EdMath.Hv must accept both the public key
			// and the signature; otherwise the result is false without hashing.
			flag = signature[113] == 0 && EdMath.Hv(ref publicPoint, publicKey) && EdMath.Hv(ref rPoint, signature);
			if (!flag) {
				return false;
			}

			byte[] s = new byte[57];
			uint[] sScalar = new uint[14];
			Array.Copy(signature, 57, s, 0, 57);
			// The second 57 bytes are loaded as the S scalar, and a zero return from HC rejects
			// the signature.
			flag = EdMath.HC(ref sScalar, s) != 0u;
			if (!flag) {
				return false;
			}

			Shake256 shake = new Shake256();
			shake.G(912);
			shake.TransformBlock(Dom4Context, 0, Dom4Context.Length, Dom4Context, 0);
			byte[] len = ByteConverter.sc(context.Length);
			shake.TransformBlock(len, 0, len.Length, len, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);
			shake.TransformBlock(signature, 0, 57, signature, 0);
			shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
			shake.TransformFinalBlock(message, offset, length);
			byte[] kHash = CipherSizes.O(shake);
			uint[] k = new uint[14];
			EdMath.Iw(ref k, kHash, kHash.Length);

			// s * B == R + k * A
			EdMath.IG(ref right, sScalar, 448);
			// Following the equation above, left is built from the public point, k and R, and
			// right from the S scalar. Both pass through EdMath.xI before EdMath.Ht compares them.
			EdMath.HU(ref left, publicPoint);
			EdMath.HA(ref left, k);
			EdMath.HU(ref rField, rPoint);
			EdMath.Hx(ref rProjective, rField);
			EdMath.HW(ref left, rProjective);
			EdMath.xI(right);
			EdMath.xI(left);
			return EdMath.Ht(left, right);
		}

		private static bool VerifyEd448Prehashed(byte[] message, int offset, int length, bool prehashed, byte[] context, byte[] publicKey, byte[] signature)
		{
			bool flag = publicKey.Length == 57;
			if (!flag) {
				throw new CryptographicException("Bad public key parameter length");
			}
			flag = signature.Length == 114;
			if (!flag) {
				throw new CryptographicException("Bad signature parameter length");
			}
			flag = context.Length <= 255;
			if (!flag) {
				throw new CryptographicException("Bad context parameter length");
			}

			Ed448Field left = new Ed448Field();
			Ed448Field rField = new Ed448Field();
			Ed448Field right = new Ed448Field();
			Ed448Projective rProjective = new Ed448Projective();
			Ed448Point publicPoint = new Ed448Point();
			Ed448Point rPoint = new Ed448Point();

			flag = signature[113] == 0 && EdMath.Hv(ref publicPoint, publicKey) && EdMath.Hv(ref rPoint, signature);
			if (!flag) {
				return false;
			}

			byte[] s = new byte[57];
			uint[] sScalar = new uint[14];
			Array.Copy(signature, 57, s, 0, 57);
			flag = EdMath.HC(ref sScalar, s) != 0u;
			if (!flag) {
				return false;
			}

			Shake256 shake = new Shake256();
			byte[] digest;
			// Same digest rule as SignEd448Prehashed; the shake is then reinitialized and
			// Dom4Prehash replaces Dom4Context in the challenge hash.
			if (prehashed) {
				if (length != 64) {
					throw new CryptographicException("Bad message hash length");
				}
				digest = new byte[length];
				Array.Copy(message, offset, digest, 0, length);
			} else {
				shake.G(512);
				digest = shake.ComputeHash(message, offset, length);
			}

			shake.Initialize();
			shake.G(912);
			shake.TransformBlock(Dom4Prehash, 0, Dom4Prehash.Length, Dom4Prehash, 0);
			byte[] len = ByteConverter.sc(context.Length);
			shake.TransformBlock(len, 0, len.Length, len, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);
			shake.TransformBlock(signature, 0, 57, signature, 0);
			shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
			shake.TransformFinalBlock(digest, 0, digest.Length);
			byte[] kHash = CipherSizes.O(shake);
			uint[] k = new uint[14];
			EdMath.Iw(ref k, kHash, kHash.Length);

			// s * B == R + k * A
			EdMath.IG(ref right, sScalar, 448);
			EdMath.HU(ref left, publicPoint);
			EdMath.HA(ref left, k);
			EdMath.HU(ref rField, rPoint);
			EdMath.Hx(ref rProjective, rField);
			EdMath.HW(ref left, rProjective);
			EdMath.xI(right);
			EdMath.xI(left);
			return EdMath.Ht(left, right);
		}
	}
}
