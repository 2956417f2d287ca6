/*
 * Wraps signing, verification, hashing, MAC and key-derivation routines behind small stateful
 * classes. CertificateSigner picks a signing route for each key, overriding the caller's hash name
 * for one key kind. It then signs either through a native handle taken from the certificate or
 * through the key's own material in a BlockCipher engine, and its verify methods report every
 * failure as false. The DSA, elliptic-curve and RSA adapters each hold one algorithm object that
 * import replaces and that their other calls forward to. HashAlgorithmSelector and HmacService
 * pick an implementation by name and store a result only when a final block arrives, while
 * Pbkdf2Deriver and Poly1305Mac compute their outputs right here.
 */
using System;
using System.Security.Cryptography;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;

namespace QueryRewriting {
	using Microsoft.Win32;
	using System.Web;

	#region Cryptographic Engine
	/// <summary>
	/// Static entry points that choose, from the tests on the key object, which BlockCipher call
	/// produces or checks a signature.
	/// </summary>
	sealed class CertificateSigner {
		/// <summary>
		/// Signs with usePss false and format 0.
		/// </summary>
		public static byte[] SignData(Certificate certificate, byte[] data, string hashAlgorithm) {
			byte[] signature = SignDataCore(certificate, data, hashAlgorithm, false, 0);
			return signature;
		}

		/// <summary>
		/// Signs through the certificate's native handle when that route applies, otherwise hands
		/// off to SignWithKey.
		/// </summary>
		public static byte[] SignDataCore(Certificate certificate, byte[] data, string hashAlgorithm, bool usePss, int format) {
			// Checked before the key is fetched, so a certificate failing FA() never reaches
			// either signing route.
			if (!certificate.FA()) {
				throw new InteropException("Signing Error: Cannot get the private key from the certificate.");
			}

			SigningPrivateKey key = certificate.A().ii();
			// When key.K() holds, fxh.fkw overrides the caller's hash name: 0 gives SHA256, 1
			// SHA384, 2 SHA512. Any other value keeps the caller's name, so passing "SHA1" with
			// fkw 1 hashes with SHA384.
			if (key.K()) {
				if (key.fxh.fkw == 0) {
					hashAlgorithm = "SHA256";
				} else if (key.fxh.fkw == 1) {
					hashAlgorithm = "SHA384";
				} else if (key.fxh.fkw == 2) {
					hashAlgorithm = "SHA512";
				}
			}

			// The native route is taken only when key.L() is false, StringUtil.JG() is true and
			// the certificate yields a non-zero handle. A key failing L() that misses this route
			// makes SignWithKey throw.
			if (!key.L() && StringUtil.JG() && certificate.jW() != IntPtr.Zero) {
				byte[] signature;
				BlockCipher engine = new BlockCipher();
				if (key.m()) {
					engine.O(certificate.jW());
					// The data is hashed with the possibly overridden name before signing, so the
					// engine receives a digest, not the raw data.
					byte[] hash = BlockCipher.h(hashAlgorithm, data);
					signature = engine.m(hash, hashAlgorithm, usePss, hashAlgorithm, -1);
				} else if (key.K()) {
					engine.Z(certificate.jW());
					byte[] hash = BlockCipher.h(hashAlgorithm, data);
					signature = engine.hh(hash);
				} else {
					throw new InteropException("Unsupported non-exportable private key algorithm.");
				}
				return signature;
			}

			return SignWithKey(key, data, hashAlgorithm, usePss, format);
		}

		/// <summary>
		/// Tests m, i, K and e in that order, and the first that holds picks the branch. The key
		/// must be non-null and pass L().
		/// </summary>
		public static byte[] SignWithKey(SigningPrivateKey key, byte[] data, string hashAlgorithm, bool usePss, int format) {
			if (key == null || !key.L()) {
				throw new InteropException("Signing Error: Cannot get the private key from the certificate.");
			}

			if (key.K()) {
				if (key.fxh.fkw == 0) {
					hashAlgorithm = "SHA256";
				} else if (key.fxh.fkw == 1) {
					hashAlgorithm = "SHA384";
				} else if (key.fxh.fkw == 2) {
					hashAlgorithm = "SHA512";
				}
			}

			BlockCipher engine = new BlockCipher();
			try {
				byte[] hash, signature;
				if (key.m()) {
					engine.b(key.fxf);
					hash = BlockCipher.h(hashAlgorithm, data);
					signature = engine.m(hash, hashAlgorithm, usePss, hashAlgorithm, -1);
				} else if (key.i()) {
					engine.m(key.fxg);
					hash = BlockCipher.h(hashAlgorithm, data);
					// This branch uses format but ignores usePss.
					signature = engine.L(hash, hashAlgorithm, format);
				} else if (key.K()) {
					engine.hU(key.fxh);
					hash = BlockCipher.h(hashAlgorithm, data);
					signature = engine.hI(hash, format);
				} else if (key.e()) {
					engine.hU(key.r);
					signature = engine.hK(data);
				} else {
					throw new InteropException("Unsupported private key algorithm.");
				}

				return signature;
			} catch (CryptographicException ex) {
				throw new InteropException(ex);
			}
		}

		public static bool VerifyData(Certificate certificate, byte[] signature, byte[] data, string hashAlgorithm) {
			bool valid = VerifyDataCore(certificate, signature, data, hashAlgorithm, false);
			return valid;
		}

		/// <summary>
		/// Any exception, including one raised while fetching the key from the certificate, yields
		/// false instead of propagating.
		/// </summary>
		public static bool VerifyDataCore(Certificate certificate, byte[] signature, byte[] data, string hashAlgorithm, bool usePss) {
			try {
				SigningPrivateKey key = certificate.A().ii();
				bool valid = VerifyWithKey(key, signature, data, hashAlgorithm, usePss);
				return valid;
			} catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// The key is dereferenced before the try block, so a null key throws here. Only
		/// VerifyDataCore's catch turns that into false.
		/// </summary>
		public static bool VerifyWithKey(SigningPrivateKey key, byte[] signature, byte[] data, string hashAlgorithm, bool usePss) {
			if (key.K()) {
				if (key.fxh.fkw == 0) {
					hashAlgorithm = "SHA256";
				} else if (key.fxh.fkw == 1) {
					hashAlgorithm = "SHA384";
				} else if (key.fxh.fkw == 2) {
					hashAlgorithm = "SHA512";
				}
			}

			BlockCipher engine = new BlockCipher();
			try {
				bool valid;
				if (key.m()) {
					engine.b(key.fxf);
					byte[] hash = BlockCipher.h(hashAlgorithm, data);
					valid = engine.L(signature, hash, hashAlgorithm, usePss, hashAlgorithm, -1, true); 
				} else if (key.i()) {
					engine.m(key.fxg);
					byte[] hash = BlockCipher.h(hashAlgorithm, data);
					valid = engine.U(signature, hash, hashAlgorithm); 
				} else if (key.K()) {
					byte[] hash = BlockCipher.h(hashAlgorithm, data);
					engine.hU(key.fxh);
					valid = engine.hR(hash, signature);
				} else if (key.e()) {
					engine.hU(key.r);
					valid = engine.hK(data, signature);
				} else {
					// A key matching none of the tests counts as not verified.
					return false;
				}
				return valid;
			} catch (Exception) {
			}

			// Reached when any verification step threw, because the catch above swallows every
			// exception.
			return false;
		}
	} // class CertificateSigner
	/// <summary>
	/// Holds one DsaAlgorithm instance; import swaps in a new one, while generation, reset, signing
	/// and verification act on the current one.
	/// </summary>
	sealed class DsaSigner : DsaBaseAlgorithm {
		/// <summary>
		/// Creates a fresh algorithm object, so earlier settings such as KeySize or the last format
		/// are dropped, and caches the parameters for ExportParameters.
		/// </summary>
		public void ImportParameters(DSAParameters parameters) {
			dsa = new DsaAlgorithm();
			dsa.YN(parameters);
			dsaParameters = parameters;
		}

		/// <summary>
		/// Returns the parameters cached by the last ImportParameters, or an empty DSAParameters
		/// before any import. GenerateKey does not update this cache.
		/// </summary>
		public DSAParameters ExportParameters() {
			DSAParameters parameters = dsaParameters;
			return parameters;
		}

		public DSAParameters GenerateKey(int keySize) {
			dsa.KeySize = keySize;
			DSAParameters parameters = dsa.w(true, false);
			return parameters;
		}

		public void ResetState() {
			dsa.D();
		}

		/// <summary>
		/// dsa.c(format) runs before every signature, so each call chooses its own format rather
		/// than inheriting the previous one.
		/// </summary>
		public byte[] CreateSignature(byte[] data, string hashAlgorithm, int format) {
			dsa.c(format);
			byte[] signature = dsa.g(data, hashAlgorithm);
			return signature;
		}

		public bool VerifySignature(byte[] data, byte[] signature, string hashAlgorithm) {
			bool valid = dsa.b(signature, hashAlgorithm, data);
			return valid;
		}

		DsaAlgorithm dsa = new DsaAlgorithm();
		DSAParameters dsaParameters = new DSAParameters();
	} // class DsaSigner
	/// <summary>
	/// Forwards every call to one EllipticCurveSigner, which ImportKey replaces.
	/// </summary>
	sealed class AsymmetricKeyAdapter : AsymmetricBase {
		public void ImportKey(EccKey key) {
			signer = new EllipticCurveSigner();
			signer.ImportKeyParameters(key);
		}
		public void ResetKeyState() {
			signer.GetKeyParameters().n();
		}

		public EccKey ExportKey() {
			EccKey key = signer.GetKeyParameters();
			return key;
		}

		public EccKey GenerateKey(int curve) {
			signer.SetCurveKind(curve);
			EccKey key = signer.ExportKeyParameters(true);
			return key;
		}

		public void SetKeySize(int value) {
			signer.SetContextFlag(value);
		}

		/// <summary>
		/// Despite its name, this returns the output of signer.SignHash over data.
		/// </summary>
		public byte[] EncryptData(byte[] data) {
			byte[] result = signer.SignHash(data);
			return result;
		}

		public bool VerifyHash(byte[] hash, byte[] signature) {
			bool valid = signer.VerifyHash(hash, signature);
			return valid;
		}
		/// <summary>
		/// Passes flag and context unchanged to the signer; VerifySignatureWithOptions must receive
		/// the same values to match.
		/// </summary>
		public byte[] CreateSignature(byte[] data, bool flag, byte[] context) {
			byte[] signature = signer.SignWithKey(data, flag, context);
			return signature;
		}

		public bool VerifySignatureWithOptions(byte[] data, byte[] signature, bool flag, byte[] context) {
			bool valid = signer.VerifyWithKey(data, signature, flag, context);
			return valid;
		}
		/// <summary>
		/// Returns the signer's DeriveTlsKey output computed against otherKey.
		/// </summary>
		public byte[] EncryptWithKey(EccKey otherKey, int length, byte[] label, byte[] seed, byte[] secret) {
			byte[] result = signer.DeriveTlsKey(otherKey, length, label, seed, secret);
			return result;
		}
		/// <summary>
		/// Returns the signer's DeriveConcatKey output; the five byte arrays are passed in the
		/// order given.
		/// </summary>
		public byte[] EncryptWithParameters(EccKey otherKey, string hashAlgorithm, byte[] first, byte[] second, byte[] third, byte[] fourth, byte[] fifth) {
			byte[] result = signer.DeriveConcatKey(otherKey, hashAlgorithm, first, second, third, fourth, fifth);
			return result;
		}

		EllipticCurveSigner signer = new EllipticCurveSigner();
	} // class AsymmetricKeyAdapter
	/// <summary>
	/// Selects a HashAlgorithm by name and feeds it data incrementally; a result is available only
	/// after a final block.
	/// </summary>
	sealed class HashAlgorithmSelector : HashAlgorithmBase {
		public void SetAlgorithm(string name) {
			// Lowercasing with the invariant culture makes matching case-insensitive under any
			// current culture, so "SHA-256" and "sha256" pick the same class.
			string lowered = name.ToLower(CultureInfo.InvariantCulture);
			if (lowered.Equals("sha1") || lowered.Equals("sha-1")) {
				hash = new DefaultHashAlgorithm();
			} else if (lowered.Equals("md2")) {
				hash = new Md2Hash();
			} else if (lowered.Equals("md4")) {
				hash = new Md4Hash();
			} else if (lowered.Equals("md5")) {
				hash = new Md5Hash();
			} else if (lowered.Equals("md5sha1")) {
				hash = new Md5Sha1Hash();
			} else if (lowered.Equals("sha224") || lowered.Equals("sha-224")) {
				hash = new Sha224Hash();
			} else if (lowered.Equals("sha256") || lowered.Equals("sha-256")) {
				hash = new Sha256Hash();
			} else if (lowered.Equals("sha384") || lowered.Equals("sha-384")) {
				hash = new Sha384Hash();
			} else if (lowered.Equals("sha512") || lowered.Equals("sha-512")) {
				hash = new Sha512Hash();
			} else if (lowered.Equals("sha512/224") || lowered.Equals("sha-512/224")) {
				hash = new Sha512_224Hash();
			} else if (lowered.Equals("sha512/256") || lowered.Equals("sha-512/256")) {
				hash = new Sha512_256Hash();
			} else if (lowered.Equals("ripemd160") || lowered.Equals("ripemd-160") || lowered.Equals("md160")) {
				hash = new RipeMd160Hash();
			} else if (lowered.Equals("sha3_224") || lowered.Equals("sha3-224")) {
				hash = new Sha3_224Hash();
			} else if (lowered.Equals("sha3_256") || lowered.Equals("sha3-256")) {
				hash = new Sha3_256Hash();
			} else if (lowered.Equals("sha3_384") || lowered.Equals("sha3-384")) {
				hash = new Sha3_384Hash();
			} else if (lowered.Equals("sha3_512") || lowered.Equals("sha3-512")) {
				hash = new Sha3_512Hash();
			} else if (lowered.Equals("keccak224")) {
				// The Keccak names reuse the SHA-3 classes with L(true) called on them.
				hash = new Sha3_224Hash();
				((Sha3_224Hash)hash).L(true);
			} else if (lowered.Equals("keccak256")) {
				hash = new Sha3_256Hash();
				((Sha3_256Hash)hash).L(true);
			} else if (lowered.Equals("keccak384")) {
				hash = new Sha3_384Hash();
				((Sha3_384Hash)hash).L(true);
			} else if (lowered.Equals("keccak512")) {
				hash = new Sha3_512Hash();
				((Sha3_512Hash)hash).L(true);
			} else if (lowered.Equals("shake256")) {
				hash = new Shake256Hash();
			} else if (lowered.Equals("shake128")) {
				hash = new Shake128Hash();
			} else if (lowered.Equals("blake2b")) {
				hash = new Blake2bHash();
			} else {
				// On an unknown name the exception leaves the previously selected algorithm in
				// place.
				throw new CryptographicException("Could not create hash algorithm: \"" + name + "\" not supported.");
			}

			hash.Initialize();
		}

		/// <summary>
		/// SetAlgorithm must run first. Non-final chunks pass a null output buffer, so nothing is
		/// copied out, and only the final chunk stores the digest in hashValue.
		/// </summary>
		public void AppendData(byte[] data, int offset, int count, bool isFinal) {
			if (isFinal) {
				hash.TransformFinalBlock(data, offset, count);
				hashValue = hash.Hash;
			} else {
				hash.TransformBlock(data, offset, count, null, 0);
			}
		}

		/// <summary>
		/// Restarts the current algorithm and clears the stored value, so GetHashValue returns an
		/// empty array until the next final block.
		/// </summary>
		public void ResetHash() {
			hash.Initialize();
			hashValue = new byte[0];
		}

		public byte[] GetHashValue() {
			byte[] value = hashValue;
			return value;
		}

		/// <summary>
		/// Copying is supported only for the MD5, SHA-1 default, SHA-256, SHA-512 and RIPEMD-160
		/// classes. The InteropException raised for any other type is caught below and wrapped in
		/// another InteropException.
		/// </summary>
		public HashAlgorithmBase CloneHash() {
			HashAlgorithmBase result;
			HashAlgorithmSelector copy = new HashAlgorithmSelector();
			try {
				if (hash is Md5Hash) {
					copy.hash = (HashAlgorithm)((Md5Hash)hash).K();
				} else if (hash is DefaultHashAlgorithm) {
					copy.hash = (HashAlgorithm)((DefaultHashAlgorithm)hash).S();
				} else if (hash is Sha256Hash) {
					copy.hash = (HashAlgorithm)((Sha256Hash)hash).zV();
				} else if (hash is Sha512Hash) {
					copy.hash = (HashAlgorithm)((Sha512Hash)hash).za();
				} else if (hash is RipeMd160Hash) {
					copy.hash = (HashAlgorithm)((RipeMd160Hash)hash).S();
				} else {
					throw new InteropException("Cannot create hash algorithm.");
				}
			} catch (Exception ex) {
				throw new InteropException(ex);
			}

			result = copy;
			return result;
		}

		private HashAlgorithm hash;
		private byte[] hashValue = new byte[0];
	} // class HashAlgorithmSelector
	/// <summary>
	/// Same incremental pattern as HashAlgorithmSelector, but for keyed hashes built with the given
	/// key.
	/// </summary>
	sealed class HmacService : KeyedHashBase {
		/// <summary>
		/// Only the exact names listed match after lowercasing; dashed forms such as "hmac-sha256"
		/// are rejected.
		/// </summary>
		public void SetAlgorithm(string name, byte[] key) {
			string lowered = name.ToLower(CultureInfo.InvariantCulture);
			if (lowered.Equals("hmacsha1")) {
				mac = new HmacSha1(key);
			} else if (lowered.Equals("hmacmd5")) {
				mac = new HmacMd5(key);
			} else if (lowered.Equals("hmacsha256")) {
				mac = new HmacSha256(key);
			} else if (lowered.Equals("hmacsha224")) {
				mac = new HmacSha224(key);
			} else if (lowered.Equals("hmacsha384")) {
				mac = new HmacSha384(key);
			} else if (lowered.Equals("hmacsha512")) {
				mac = new HmacSha512(key);
			} else if (lowered.Equals("hmacripemd160")) {
				mac = new HmacRipeMd160(key);
			} else {
				throw new CryptographicException("Could not create keyed hash algorithm: \"" + name + "\" not supported.");
			}
			mac.Initialize();
		}

		public void AppendData(byte[] data, int offset, int count, bool isFinal) {
			if (isFinal) {
				mac.TransformFinalBlock(data, offset, count);
				macValue = mac.Hash;
			} else {
				mac.TransformBlock(data, offset, count, null, 0);
			}
		}

		public void ResetMac() {
			mac.Initialize();
			macValue = new byte[0];
		}

		public byte[] GetMac() {
			byte[] value = macValue;
			return value;
		}

		KeyedHashAlgorithm mac;
		byte[] macValue = new byte[0];
	} // class HmacService

	/// <summary>
	/// Holds settings for a password-based derivation. Defaults are HMACSHA1, an empty password and
	/// an empty salt, while iterations and key length start at 0, which yields an empty key until
	/// they are set.
	/// </summary>
	sealed class Pbkdf2Deriver {
		public string GetHashName() {
			string name = hashName;
			return name;
		}
		public void SetHashName(string name) {
			hashName = name;
		}

		public byte[] GetPassword() {
			byte[] value = password;
			return value;
		}
		public void SetPassword(byte[] value) {
			password = value;
		}
		public byte[] GetSalt() {
			byte[] value = salt;
			return value;
		}
		public void SetSalt(byte[] value) {
			salt = value;
		}

		public int GetIterations() {
			int value = iterations;
			return value;
		}
		public void SetIterations(int value) {
			iterations = value;
		}
		public int GetKeyLength() {
			int value = keyLength;
			return value;
		}
		public void SetKeyLength(int value) {
			keyLength = value;
		}

		string hashName = "HMACSHA1";
		byte[] password = new byte[0];
		byte[] salt = new byte[0];
		int iterations;
		int keyLength;
		static byte[] emptyBytes = new byte[0];

		/// <summary>
		/// Resolves the stored hash name through CipherRegistry.i, then derives with the stored
		/// settings.
		/// </summary>
		public byte[] DeriveKey() {
			byte[] key = DeriveKeyBytes(CipherRegistry.i(GetHashName()), GetPassword(), GetSalt(), GetIterations(), GetKeyLength());
			return key;
		}

		/// <summary>
		/// keyBits is a bit count converted to bytes here. With keyBits 256 and hashLength 20, 32
		/// bytes are needed, so two 20-byte blocks (40 bytes) are computed and the first 32 are
		/// returned.
		/// </summary>
		public byte[] DeriveKeyBytes(KeyedHashAlgorithm hmac, byte[] passwordBytes, byte[] saltBytes, int iterationCount, int keyBits) {
			keyBits = keyBits / 8;
			int hashLength = CipherRegistry.Q(hmac) / 8;
			derivedKey = new byte[keyBits];
			// The output may be at most (2^32 - 1) blocks, because the block counter appended in
			// ComputeBlock is 32 bits wide.
			if (keyBits > (Math.Pow(2.0, 32.0) - 1) * hashLength) {
				throw new InteropException(200, "derived key too long");
			}

			// Null password or salt is treated as empty instead of failing.
			if (passwordBytes == null) {
				passwordBytes = emptyBytes;
			}

			if (saltBytes == null) {
				saltBytes = emptyBytes;
			}

			int blockCount = BlockCount(keyBits, hashLength);
			byte[] output = new byte[blockCount * hashLength];

			int outputOffset = 0, blockIndex = 0;
			while (blockIndex < blockCount) {
				ComputeBlock(hmac, passwordBytes, saltBytes, iterationCount, blockIndex, output, outputOffset);
				outputOffset += hashLength;
				blockIndex++;
			}
			// Trims the block-aligned output down to the requested byte count.
			Buffer.BlockCopy(output, 0, derivedKey, 0, keyBits);
			byte[] result = derivedKey;
			return result;
		}

		/// <summary>
		/// Computes one output block as the XOR of a chain of keyed-hash results, in the manner of
		/// PBKDF2's block function.
		/// </summary>
		static void ComputeBlock(KeyedHashAlgorithm hmac, byte[] passwordBytes, byte[] saltBytes, int iterationCount, int blockIndex, byte[] output, int outputOffset) {
			// The counter is 1-based and appended big-endian after the salt, so blockIndex 0
			// appends bytes 00 00 00 01.
			blockIndex++;
			byte[] message = new byte[saltBytes.Length+ 4];
			Buffer.BlockCopy(saltBytes, 0, message, 0, saltBytes.Length);
			message[saltBytes.Length] = (byte)((blockIndex & 0xFF000000L) >> 24);
			message[saltBytes.Length + 1] = (byte)((blockIndex & 0xFF0000) >> 16);
			message[saltBytes.Length + 2] = (byte)((blockIndex & 0xFF00) >> 8);
			message[saltBytes.Length + 3] = (byte)(blockIndex & 0xFF);

			byte[] block = new byte[CipherRegistry.Q(hmac) / 8];
			int iteration = 0;
			// Each round hashes the previous round's result, starting from salt plus counter, and
			// XORs it into block. With iterationCount 0 the block stays all zeros.
			while (iteration < iterationCount) {
				hmac.Initialize();
				CipherRegistry.P(hmac, passwordBytes);
				hmac.TransformFinalBlock(message, 0, message.Length);
				message = CipherRegistry.R(hmac);
				XorInto(block, message);
				iteration++;
			}
			Buffer.BlockCopy(block, 0, output, outputOffset, block.Length);
		}

		static void XorInto(byte[] target, byte[] source) {
			int index = 0;
			while (index < target.Length) {
				target[index] ^= source[index];
				index++;
			}
		}

		/// <summary>
		/// Ceiling division: length 32 with blockSize 20 gives 1 + 1 = 2.
		/// </summary>
		int BlockCount(int length, int blockSize) {
			int count = length / blockSize + ((length % blockSize) > 0 ? 1 : 0);
			return count;
		}

		byte[] derivedKey;
	} // class Pbkdf2Deriver

	/// <summary>
	/// Computes a 16-byte Poly1305 tag: a 130-bit accumulator is multiplied by the clamped key
	/// modulo 2^130 - 5, and the pad is added at the end.
	/// </summary>
	sealed class Poly1305Mac {
		/// <summary>
		/// Second half of the 32-byte key, added to the accumulator only in FinishCore.
		/// </summary>
		uint[] pad = new uint[4];
		/// <summary>
		/// Multiplier taken from the first 16 key bytes and clamped by ClampKey.
		/// </summary>
		uint[] key = new uint[4];
		/// <summary>
		/// Five 32-bit limbs; acc[4] holds bits 128 and up of the 130-bit accumulator.
		/// </summary>
		uint[] acc = new uint[5];
		int bufferLength = 0;
		/// <summary>
		/// Holds a partial block of fewer than 16 bytes between Update calls; bufferLength counts
		/// its valid bytes.
		/// </summary>
		byte[] buffer = new byte[16];
		byte[] tag = new byte[0];

		public Poly1305Mac() {
			Reset();
		}

		/// <summary>
		/// Clears the key and pad as well as the accumulator, so InitializeKey must run again after
		/// Reset or Restart.
		/// </summary>
		public void Reset() {
			bufferLength = 0;
			int index;
			for (index = 0; index < 16; index++) {
				buffer[index] = 0;
			}
			for (index = 0; index < 4; index++) {
				pad[index] = key[index] = 0;
			}
			for (index = 0; index < 5; index++) {
				acc[index] = 0;
			}
			tag = new byte[0];
		}

		public void Restart() {
			Reset();
		}

		/// <summary>
		/// Reads 32 bytes: bytes 0-15 become key and bytes 16-31 become pad. Always returns 0.
		/// </summary>
		public int InitializeKey(byte[] keyBytes) {
			LoadWords(keyBytes, 0, 16, key);
			LoadWords(keyBytes, 16, 16, pad);
			ClampKey();
			int result = 0;
			return result;
		}

		public void Update(byte[] data, int offset, int count) {
			UpdateCore(data, offset, count, this);
		}

		public void Finish() {
			tag = FinishCore(this);
		}

		public byte[] GetTag() {
			byte[] result = tag;
			return result;
		}

		/// <summary>
		/// Tops up a pending partial block first. With bufferLength 10 and count 20, 6 bytes
		/// complete and process the buffered block, the next 14 bytes are whole-block-free, so they
		/// go into the buffer and bufferLength becomes 14.
		/// </summary>
		void UpdateCore(byte[] data, int offset, int count, Poly1305Mac mac) {
			if (data == null) {
				throw new ArgumentNullException("data");
			}
			if (count == 0) {
				return;
			}
			if (mac.bufferLength > 0) {
				int needed = 16 - mac.bufferLength;
				if (count >= needed) {
					Buffer.BlockCopy(data, offset, mac.buffer, mac.bufferLength, needed);
					ProcessBlocks(mac.buffer, 16, 0, 1, mac);
					offset += needed;
					count -= needed;
				}
				else {
					Buffer.BlockCopy(data, offset, mac.buffer, mac.bufferLength, count);
					mac.bufferLength += count;
					return;
				}
			}
			// Whole 16-byte blocks are processed straight from the input; only the remainder is
			// copied into the buffer.
			int remainder = count % 16;
			count -= remainder;
			if (count >= 16) {
				ProcessBlocks(data, count, offset, 1, mac);
				offset += count;
			}
			if (remainder > 0) {
				Buffer.BlockCopy(data, offset, mac.buffer, 0, remainder);
			}
			mac.bufferLength = remainder;
		}

		/// <summary>
		/// Finishes a pending partial block, reduces the accumulator fully modulo 2^130 - 5, adds
		/// the pad and serializes the tag. With no data at all the tag equals the pad.
		/// </summary>
		byte[] FinishCore(Poly1305Mac mac) {
			uint[] reduced = new uint[5];
			if (mac.bufferLength > 0) {
				// A partial block is padded with one 0x01 byte and zeros and processed with hibit
				// 0, since its marker bit is already inside the block.
				mac.buffer[mac.bufferLength++] = 1;
				int index;
				for (index = mac.bufferLength; index < 16; index++) {
					mac.buffer[index] = 0;
				}
				ProcessBlocks(mac.buffer, 16, 0, 0, mac);
			}
			ulong sum;
			// Computes acc + 5 into reduced. If that sum reaches bit 130, acc was at least 2^130 -
			// 5 and the reduced value is the correct result.
			reduced[0] = (uint)(sum = (mac.acc[0] & 0xffffffffUL) + 5);
			reduced[1] = (uint)(sum = (mac.acc[1] & 0xffffffffUL) + (sum >> 32));
			reduced[2] = (uint)(sum = (mac.acc[2] & 0xffffffffUL) + (sum >> 32));
			reduced[3] = (uint)(sum = (mac.acc[3] & 0xffffffffUL) + (sum >> 32));
			reduced[4] = mac.acc[4] + (uint)(sum >> 32);

			// The mask becomes all ones when bit 130 of acc + 5 is set and zero otherwise,
			// choosing between reduced and acc without branching.
			uint mask = (uint)(0 - (reduced[4] >> 2));
			reduced[0] &= mask;
			reduced[1] &= mask;
			reduced[2] &= mask;
			reduced[3] &= mask;
			mask = ~mask;

			mac.acc[0] = (mac.acc[0] & mask) | reduced[0];
			mac.acc[1] = (mac.acc[1] & mask) | reduced[1];
			mac.acc[2] = (mac.acc[2] & mask) | reduced[2];
			mac.acc[3] = (mac.acc[3] & mask) | reduced[3];

			// Adds the pad modulo 2^128: the carry out of limb 3 and acc[4] are dropped.
			mac.acc[0] = (uint)(sum = (mac.acc[0] & 0xffffffffUL) + (mac.pad[0] & 0xffffffffUL));
			mac.acc[1] = (uint)(sum = (mac.acc[1] & 0xffffffffUL) + (sum >> 32) + (mac.pad[1] & 0xffffffffUL));
			mac.acc[2] = (uint)(sum = (mac.acc[2] & 0xffffffffUL) + (sum >> 32) + (mac.pad[2] & 0xffffffffUL));
			mac.acc[3] = (uint)(sum = (mac.acc[3] & 0xffffffffUL) + (sum >> 32) + (mac.pad[3] & 0xffffffffUL));

			mac.tag = ToBytes(mac.acc);
			byte[] result = mac.tag;
			return result;
		}

		/// <summary>
		/// Serializes the first four limbs as 16 little-endian bytes.
		/// </summary>
		byte[] ToBytes(uint[] words) {
			uint word, index;
			byte[] bytes = new byte[16];
			word = 0u;
			index = 0u;
			while (index < 16u) {
				bytes[index++] = (byte)((words[word]) & 0xff);
				bytes[index++] = (byte)((words[word] >> 8) & 0xff);
				bytes[index++] = (byte)((words[word] >> 16) & 0xff);
				bytes[index++] = (byte)((words[word] >> 24) & 0xff);
				word++;
			}
			byte[] result = bytes;
			return result;
		}

		/// <summary>
		/// Reads count bytes as little-endian 32-bit words; count must be a multiple of 4.
		/// </summary>
		void LoadWords(byte[] data, int offset, int count, uint[] words) {
			count += offset;
			int wordIndex = 0;
			for (int position = offset; position < count; ) {
				words[wordIndex] = ((uint)data[position++] & 0xffu);
				words[wordIndex] |= (((uint)data[position++] << 8) & 0xff00u);
				words[wordIndex] |= (((uint)data[position++] << 16) & 0xff0000u);
				words[wordIndex] |= (((uint)data[position++] << 24) & 0xff000000u);
				wordIndex++;
			}
		}

		/// <summary>
		/// Clears the top four bits of each key word and the low two bits of words 1-3. Those zero
		/// low bits let ProcessBlocks use key + key/4 as five quarters of each word.
		/// </summary>
		void ClampKey() {
			key[0] &= 0xfffffff;
			key[1] &= 0xffffffc;
			key[2] &= 0xffffffc;
			key[3] &= 0xffffffc;
		}

		/// <summary>
		/// hibit is 1 for full blocks, adding 2^128 to each 16-byte block, and 0 for the padded
		/// final block.
		/// </summary>
		void ProcessBlocks(byte[] data, int length, int offset, uint hibit, Poly1305Mac mac) {
			// key[i] + key[i] >> 2 equals 5 * key[i] / 4, which folds partial products at or above
			// 2^130 back in as 5 times their value, because 2^130 is congruent to 5.
			uint s1 = (uint)(mac.key[1] + (mac.key[1] >> 2));
			uint s2 = (uint)(mac.key[2] + (mac.key[2] >> 2));
			uint s3 = (uint)(mac.key[3] + (mac.key[3] >> 2));

			while (length >= 16) {
				// Adds the block, read as little-endian words, to the accumulator with carries
				// propagated across the limbs.
				uint word = (uint)(data[offset++] & 0xff | data[offset++] << 8 & 0xff00 | data[offset++] << 16 & 0xff0000) | (uint)data[offset++] << 24 & 0xff000000u;
				ulong d0;
				mac.acc[0] = (uint)(d0 = (mac.acc[0] & 0xffffffffUL) + (word & 0xffffffffUL));

				word = (uint)(data[offset++] & 0xff | data[offset++] << 8 & 0xff00 | data[offset++] << 16 & 0xff0000) | (uint)data[offset++] << 24 & 0xff000000u;
				ulong d1;
				mac.acc[1] = (uint)(d1 = (mac.acc[1] & 0xffffffffUL) + (d0 >> 32) + (word & 0xffffffffUL));

				word = (uint)(data[offset++] & 0xff | data[offset++] << 8 & 0xff00 | data[offset++] << 16 & 0xff0000) | (uint)data[offset++] << 24 & 0xff000000u;
				ulong d2;
				mac.acc[2] = (uint)(d2 = (mac.acc[2] & 0xffffffffUL) + (d1 >> 32) + (word & 0xffffffffUL));

				word = (uint)(data[offset++] & 0xff | data[offset++] << 8 & 0xff00 | data[offset++] << 16 & 0xff0000) | (uint)data[offset++] << 24 & 0xff000000u;
				ulong d3;
				mac.acc[3] = (uint)(d3 = (mac.acc[3] & 0xffffffffUL) + (d2 >> 32) + (word & 0xffffffffUL));

				mac.acc[4] += (uint)(d3 >> 32) + hibit;

				// Schoolbook multiplication of the accumulator by key, with the wrapped-around
				// terms already multiplied through s1-s3.
				d0  = (mac.acc[0] & 0xffffffffUL) * mac.key[0];
				d0 += (mac.acc[1] & 0xffffffffUL) * s3;
				d0 += (mac.acc[2] & 0xffffffffUL) * s2;
				d0 += (mac.acc[3] & 0xffffffffUL) * s1;

				d1  = (mac.acc[0] & 0xffffffffUL) * mac.key[1];
				d1 += (mac.acc[1] & 0xffffffffUL) * mac.key[0];
				d1 += (mac.acc[2] & 0xffffffffUL) * s3;
				d1 += (mac.acc[3] & 0xffffffffUL) * s2;
				d1 += ((ulong)mac.acc[4] * s1);

				d2  = (mac.acc[0] & 0xffffffffUL) * mac.key[2];
				d2 += (mac.acc[1] & 0xffffffffUL) * mac.key[1];
				d2 += (mac.acc[2] & 0xffffffffUL) * mac.key[0];
				d2 += (mac.acc[3] & 0xffffffffUL) * s3;
				d2 += ((ulong)mac.acc[4] * s2);

				d3  = (mac.acc[0] & 0xffffffffUL) * mac.key[3];
				d3 += (mac.acc[1] & 0xffffffffUL) * mac.key[2];
				d3 += (mac.acc[2] & 0xffffffffUL) * mac.key[1];
				d3 += (mac.acc[3] & 0xffffffffUL) * mac.key[0];
				d3 += ((ulong)mac.acc[4] * s3);

				mac.acc[4] *= mac.key[0];

				mac.acc[0] = (uint)(d0);
				mac.acc[1] = (uint)(d1 += d0 >> 32);
				mac.acc[2] = (uint)(d2 += d1 >> 32);
				mac.acc[3] = (uint)(d3 += d2 >> 32);
				mac.acc[4] += (uint)(d3 >> 32);

				// Bits of acc[4] above bit 1 are worth 2^130 each; (acc4 >> 2) + (acc4 & ~3)
				// equals 5 * (acc4 >> 2), which is added back into acc[0] so that acc[4] keeps
				// only two bits.
				uint carry = (mac.acc[4] >> 2) + (uint)(mac.acc[4] & ~3UL);
				mac.acc[4] &= 3;
				mac.acc[0] += carry;
				// Branch-free test of whether the previous addition wrapped: the expression's top
				// bit is set exactly when the sum is below the added carry, and that bit is passed
				// to the next limb.
				carry = (uint)(((mac.acc[0] ^ (mac.acc[0] ^ carry | mac.acc[0] - carry ^ carry)) >> 31));
				mac.acc[1] += carry;
				carry = (uint)(((mac.acc[1] ^ (mac.acc[1] ^ carry | mac.acc[1] - carry ^ carry)) >> 31));
				mac.acc[2] += carry;
				carry = (uint)(((mac.acc[2] ^ (mac.acc[2] ^ carry | mac.acc[2] - carry ^ carry)) >> 31));
				mac.acc[3] += carry;
				carry = (uint)(((mac.acc[3] ^ (mac.acc[3] ^ carry | mac.acc[3] - carry ^ carry)) >> 31));
				mac.acc[4] += carry;

				length -= 16;
			}
		}
	} // class Poly1305Mac

	/// <summary>
	/// Holds one RsaAlgorithm; import replaces it and caches the parameters, in the same way as
	/// DsaSigner.
	/// </summary>
	sealed class RsaAdapter : RsaBase {
		public void ImportParameters(RSAParameters parameters) {
			rsa = new RsaAlgorithm();
			rsa.ImportParameters(parameters);
			rsaParameters = parameters;
		}

		/// <summary>
		/// Returns the parameters from the last import only; keys made by GenerateKey are not
		/// cached here.
		/// </summary>
		public RSAParameters ExportParameters() {
			RSAParameters parameters = rsaParameters;
			return parameters;
		}

		public RSAParameters GenerateKey(int keySize) {
			rsa.KeySize = keySize;
			RSAParameters parameters = rsa.O(true, false);
			return parameters;
		}

		public void ResetState() {
			rsa.O();
		}

		public byte[] Encrypt(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string mgfHashAlgorithm) {
			byte[] result = rsa.EB(data, useOaep, label, hashAlgorithm, mgfHashAlgorithm);
			return result;
		}

		public byte[] Decrypt(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string mgfHashAlgorithm) {
			byte[] result = rsa.EW(data, useOaep, label, hashAlgorithm, mgfHashAlgorithm);
			return result;
		}

		public byte[] SignHash(byte[] hash, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, int saltLength) {
			byte[] signature = rsa.El(hash, hashAlgorithm, usePss, mgfHashAlgorithm, saltLength);
			return signature;
		}

		/// <summary>
		/// rsa.A takes the hash before the signature, so the arguments are reordered from this
		/// method's signature.
		/// </summary>
		public bool VerifyHash(byte[] signature, byte[] hash, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, int saltLength, bool strict) {
			bool valid = rsa.A(hash, hashAlgorithm, signature, usePss, mgfHashAlgorithm, saltLength, strict);
			return valid;
		}

		RsaAlgorithm rsa = new RsaAlgorithm();
		RSAParameters rsaParameters = new RSAParameters();
	} // class RsaAdapter
	#endregion

}
