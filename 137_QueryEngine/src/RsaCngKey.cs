/*
 * Holds an RSA key both as a native handle (keyHandle) and as an RSAParameters value (parameters),
 * and encrypts, decrypts, signs and verifies through CngNativeMethods. A key reaches keyHandle in
 * one of three ways: ImportKey2 packs parameters into a blob whose layout depends on which private
 * parts are present, ImportKeyHandle converts an externally acquired handle, and CreateKey
 * generates a new one. ReadKeyBlob refreshes parameters from the handle by parsing the exported
 * blob in the same field order ImportKey2 writes. Encrypt, Decrypt, Sign and Verify each refuse to
 * run while keyHandle is zero, and nonzero native statuses become CertificateException through
 * CheckStatus, except in Verify, which returns false.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace QueryEngine {
	sealed class RsaCngKey : AsymmetricAlgorithm, ICryptoProvider {
		public void ImportKey (RSAParameters rsaParameters) {
			ImportKey2 (rsaParameters);
		}
		/// <summary>
		/// Returns parameters as last stored by ImportKey2 or read by ReadKeyBlob; nothing is read
		/// from keyHandle here, so use ExportKey(int, bool) to reflect the handle.
		/// </summary>
		public RSAParameters ExportKey () {
			RSAParameters result = parameters;
			return result;
		}
		/// <summary>
		/// Generates a key of keySize bits only when none is held; with an existing handle keySize
		/// is ignored and that key's full private parameters are returned.
		/// </summary>
		public RSAParameters GenerateKey (int keySize) {
			RSAParameters result = ExportKey (keySize, true);
			return result;
		}
		/// <summary>
		/// Clears both the handle and every parameter field, leaving the same state as a newly
		/// constructed object.
		/// </summary>
		public void ResetKey () {
			if (keyHandle != IntPtr.Zero) {
				CngNativeMethods.U (ref keyHandle);
				keyHandle = IntPtr.Zero;
			}
			parameters.D = null;
			parameters.DP = null;
			parameters.DQ = null;
			parameters.Exponent = null;
			parameters.InverseQ = null;
			parameters.Modulus = null;
			parameters.P = null;
			parameters.Q = null;
			return;
		}
		/// <summary>
		/// Stores the parameters and normalizes them in place with
		/// CryptoHelper.NormalizeRsaParameters, so the blob is built from the normalized values.
		/// Any held keyHandle goes to U first; Modulus and Exponent must be non-null since their
		/// lengths are read unconditionally.
		/// </summary>
		public void ImportKey2 (RSAParameters rsaParameters) {
			uint status = 0;
			parameters = rsaParameters;
			CryptoHelper.NormalizeRsaParameters (ref parameters);
			System.IntPtr providerHandle = System.IntPtr.Zero;
			if (keyHandle != IntPtr.Zero) {
				CngNativeMethods.U (ref keyHandle);
				keyHandle = IntPtr.Zero;
			}
			status = CngNativeMethods.J (out providerHandle, CngNativeMethods.auc, 0);
			if (status != 0) {
				CheckStatus (status);
			}
			Byte[] magic;
			string blobType;
			// The blob kind depends on what is present: P and Q plus non-empty DP, DQ, InverseQ
			// and D choose atm; P and Q alone choose atl; a missing or empty P or Q chooses atk,
			// and then the other private fields are never read.
			if (parameters.P != null && parameters.P.Length > 0 && parameters.Q != null && parameters.Q.Length > 0) {
				if (parameters.DP != null && parameters.DP.Length > 0 && parameters.DQ != null && parameters.DQ.Length > 0 && parameters.InverseQ != null && parameters.InverseQ.Length > 0 && parameters.D != null && parameters.D.Length > 0) {
					magic = RsaCngConstants.atm;
					blobType = RsaCngConstants.l;
				}
				else {
					magic = RsaCngConstants.atl;
					blobType = RsaCngConstants.N;
				}
			}
			else {
				magic = RsaCngConstants.atk;
				blobType = RsaCngConstants.ats;
			}
			// The bit length comes from the modulus byte count: a 256-byte modulus gives 2048.
			int bitLength = parameters.Modulus.Length * 8;
			// Field order: magic, bit length, exponent length, modulus length, P length, Q length,
			// then exponent, modulus, P, Q and, for atm only, DP, DQ, InverseQ and D.
			ByteBuffer blob = new ByteBuffer ();
			blob.AppendBytes (magic);
			blob.AppendBytes (ByteStringHelper.Ck (bitLength, 0x4));
			blob.AppendBytes (ByteStringHelper.Ck (parameters.Exponent.Length, 0x4));
			blob.AppendBytes (ByteStringHelper.Ck (parameters.Modulus.Length, 0x4));
			if (magic == RsaCngConstants.atl || magic == RsaCngConstants.atm) {
				blob.AppendBytes (ByteStringHelper.Ck (parameters.P.Length, 0x4));
				blob.AppendBytes (ByteStringHelper.Ck (parameters.Q.Length, 0x4));
			}
			else {
				// Two 4-byte zero fields take the place of the prime lengths, matching the 8 bytes
				// ReadKeyBlob skips for blobs without primes.
				blob.AppendBytes (new byte[4]);
				blob.AppendBytes (new byte[4]);
			}
			blob.AppendBytes (parameters.Exponent);
			blob.AppendBytes (parameters.Modulus);
			if (magic == RsaCngConstants.atl || magic == RsaCngConstants.atm) {
				blob.AppendBytes (parameters.P);
				blob.AppendBytes (parameters.Q);
				if (magic == RsaCngConstants.atm) {
					blob.AppendBytes (parameters.DP);
					blob.AppendBytes (parameters.DQ);
					blob.AppendBytes (parameters.InverseQ);
					blob.AppendBytes (parameters.D);
				}
			}
			try {
				// The finally passes providerHandle to U whether or not the import status was
				// zero.
				status = CngNativeMethods.B (providerHandle, IntPtr.Zero, blobType, IntPtr.Zero, out keyHandle, blob.ToArray (), blob.Length (), 0);
				if (status != 0) {
					CheckStatus (status);
				}
			}
			finally {
				CngNativeMethods.U (ref providerHandle);
			}
			return;
		}
		/// <summary>
		/// Replaces keyHandle with a key obtained from handle through KeyHandleHelper.C, then
		/// reloads parameters from it. keySpec -1 makes the acquired handle keyHandle directly; 1
		/// and 2 are converted through CngNativeMethods.j; any other value throws.
		/// </summary>
		public void ImportKeyHandle (IntPtr handle, string propertyValue) {
			IntPtr acquiredHandle = IntPtr.Zero;
			IntPtr providerHandle = IntPtr.Zero;
			int keySpec = 0;
			bool callerFree = false;
			uint status = 0;
			if (keyHandle != IntPtr.Zero) {
				CngNativeMethods.U (ref keyHandle);
				keyHandle = IntPtr.Zero;
			}
			bool acquired = KeyHandleHelper.C (handle, 65536, IntPtr.Zero, ref acquiredHandle, ref keySpec, ref callerFree);
			if (!acquired) {
				throw new CertificateException ("Inner Error: Cannot acquire this non-exportable privite key");
			}
			if (keySpec == -1) {
				keyHandle = acquiredHandle;
			}
			else {
				if (keySpec == 2 || keySpec == 1) {
					status = CngNativeMethods.j (ref providerHandle, ref keyHandle, acquiredHandle, IntPtr.Zero, keySpec, 0);
					if (status != 0) {
						CheckStatus (status);
					}
					// When callerFree is set, the acquired handle is handed to the two-argument
					// KeyHandleHelper.C after conversion; in the -1 case it is kept as keyHandle
					// instead.
					if (callerFree) {
						KeyHandleHelper.C (acquiredHandle, 0);
					}
				}
				else {
					throw new CertificateException ("Inner Error: Unsupported privite key handle");
				}
			}
			// propertyValue must be non-null; an empty string skips the property. Otherwise it is
			// sent as UTF-16 with a trailing NUL, so "ab" becomes 6 bytes.
			if (propertyValue.Length > 0) {
				Byte[] valueBytes = System.Text.Encoding.Unicode.GetBytes (propertyValue + '\0');
				status = CngNativeMethods.F (keyHandle, CngNativeMethods.W, valueBytes, valueBytes.Length, 0);
				if (status != 0) {
					CheckStatus (status);
				}
			}
			// The private blob is tried first; if reading it throws CertificateException, the
			// public blob is read instead, and only a second failure propagates. parameters can
			// therefore end up public-only for a key whose private part cannot be exported.
			try {
				ReadKeyBlob (true, ref parameters);
			}
			catch (CertificateException) {
				try {
					ReadKeyBlob (false, ref parameters);
				}
				catch (CertificateException error) {
					throw error;
				}
			}
			return;
		}
		/// <summary>
		/// Creates a key of keySize only when none is held, then overwrites parameters with what
		/// the handle exports and returns that value.
		/// </summary>
		public RSAParameters ExportKey (int keySize, bool includePrivate) {
			if (keyHandle == IntPtr.Zero) {
				CreateKey (keySize);
			}
			ReadKeyBlob (includePrivate, ref parameters);
			RSAParameters result = parameters;
			return result;
		}
		/// <summary>
		/// Fetches the blob with a length query and then a fill, and identifies its kind from the
		/// first 4 bytes; an unrecognised magic leaves blobType empty, so only exponent and modulus
		/// are read. For a full private 2048-bit key with a 3-byte exponent and 128-byte primes,
		/// the exponent starts at 24, modulus at 27, P at 283, Q at 411, DP at 539, DQ at 667,
		/// InverseQ at 795 and D at 923, ending at 1179.
		/// </summary>
		void ReadKeyBlob (bool includePrivate, ref RSAParameters result) {
			uint status = 0;
			int length = 0;
			string blobKind = includePrivate ? @"RSAFULLPRIVATEBLOB" : @"RSAPUBLICBLOB";
			status = CngNativeMethods.O (keyHandle, IntPtr.Zero, blobKind, IntPtr.Zero, null, 0, out length, 0);
			if (status != 0) {
				CheckStatus (status);
			}
			Byte[] blob = new byte[length];
			status = CngNativeMethods.O (keyHandle, IntPtr.Zero, blobKind, IntPtr.Zero, blob, blob.Length, out length, 0);
			if (status != 0) {
				CheckStatus (status);
			}
			result = new RSAParameters ();
			string blobType = @"";
			int offset = 0;
			if (ByteBuffer.RangeEquals (blob, 0, RsaCngConstants.atm, offset, 4)) {
				blobType = RsaCngConstants.l;
			}
			else {
				if (ByteBuffer.RangeEquals (blob, 0, RsaCngConstants.atl, offset, 4)) {
					blobType = RsaCngConstants.N;
				}
				else {
					if (ByteBuffer.RangeEquals (blob, 0, RsaCngConstants.atk, offset, 4)) {
						blobType = RsaCngConstants.ats;
					}
				}
			}
			offset += 4;
			// The header holds five 4-byte fields after the magic; the prime lengths are read only
			// from private blobs and are skipped otherwise.
			int bitLength = (int)ByteStringHelper.qw (blob, offset, 0x4);
			offset += 4;
			int exponentLength = (int)ByteStringHelper.qw (blob, offset, 0x4);
			offset += 4;
			int modulusLength = (int)ByteStringHelper.qw (blob, offset, 0x4);
			offset += 4;
			int prime1Length = 0;
			int prime2Length = 0;
			if (blobType == RsaCngConstants.l || blobType == RsaCngConstants.N) {
				prime1Length = (int)ByteStringHelper.qw (blob, offset, 0x4);
				offset += 4;
				prime2Length = (int)ByteStringHelper.qw (blob, offset, 0x4);
				offset += 4;
			}
			else {
				offset += 8;
			}
			result.Exponent = new byte[exponentLength];
			Array.Copy (blob, offset, result.Exponent, 0, exponentLength);
			offset += exponentLength;
			result.Modulus = new byte[modulusLength];
			Array.Copy (blob, offset, result.Modulus, 0, modulusLength);
			offset += modulusLength;
			if (blobType == RsaCngConstants.l || blobType == RsaCngConstants.N) {
				result.P = new byte[prime1Length];
				Array.Copy (blob, offset, result.P, 0, prime1Length);
				offset += prime1Length;
				result.Q = new byte[prime2Length];
				Array.Copy (blob, offset, result.Q, 0, prime2Length);
				offset += prime2Length;
				// Full private blobs add DP and InverseQ sized like P, DQ sized like Q, and D
				// sized like the modulus.
				if (blobType == RsaCngConstants.l) {
					result.DP = new byte[prime1Length];
					Array.Copy (blob, offset, result.DP, 0, prime1Length);
					offset += prime1Length;
					result.DQ = new byte[prime2Length];
					Array.Copy (blob, offset, result.DQ, 0, prime2Length);
					offset += prime2Length;
					result.InverseQ = new byte[prime1Length];
					Array.Copy (blob, offset, result.InverseQ, 0, prime1Length);
					offset += prime1Length;
					result.D = new byte[modulusLength];
					Array.Copy (blob, offset, result.D, 0, modulusLength);
				}
			}
		}
		/// <summary>
		/// Any existing keyHandle goes to U first. The export policy is always set, and the Length
		/// property only when keySize is positive, so zero or a negative size leaves the length
		/// unset before the two-argument U call on keyHandle.
		/// </summary>
		public void CreateKey (int keySize) {
			uint status = 0;
			IntPtr providerHandle = IntPtr.Zero;
			if (keyHandle != IntPtr.Zero) {
				CngNativeMethods.U (ref keyHandle);
			}
			try {
				status = CngNativeMethods.J (out providerHandle, CngNativeMethods.auc, 0);
				if (status != 0) {
					CheckStatus (status);
				}
				string algorithm = AlgorithmName;
				status = CngNativeMethods.f (providerHandle, out keyHandle, algorithm, null, 0, 0);
				if (status != 0) {
					CheckStatus (status);
				}
				Byte[] exportPolicy = BitConverter.GetBytes (CngNativeMethods.aud);
				status = CngNativeMethods.F (keyHandle, @"Export Policy", exportPolicy, exportPolicy.Length, 0x80000000);
				if (status != 0) {
					CheckStatus (status);
				}
				if (keySize > 0) {
					Byte[] sizeBytes = BitConverter.GetBytes (keySize);
					status = CngNativeMethods.F (keyHandle, @"Length", sizeBytes, sizeBytes.Length, 0);
					if (status != 0) {
						CheckStatus (status);
					}
				}
				status = CngNativeMethods.U (keyHandle, 0);
				if (status != 0) {
					CheckStatus (status);
				}
				return;
			}
			finally {
				CngNativeMethods.U (ref providerHandle);
			}
		}
		/// <summary>
		/// The OAEP path maps hashName through GetHashAlgorithmName and requires a non-null label,
		/// since its length is read; the other path passes no padding info. Both ask once for the
		/// output length and then fill a buffer of that size.
		/// </summary>
		public Byte[] Encrypt (Byte[] data, bool useOaep, byte[] label, string hashName, string options) {
			Byte[] result = null;
			int length = 0;
			uint status = 0;
			if (keyHandle == IntPtr.Zero) {
				throw new CertificateException (@"Specified RSA keys are invalid.");
			}
			if (useOaep) {
				RsaCngConstants.OaepPaddingInfo padding = new RsaCngConstants.OaepPaddingInfo ();
				padding.C = GetHashAlgorithmName (hashName);
				padding.aub = label;
				padding.E = label.Length;
				status = CngNativeMethods.U (keyHandle, data, data.Length, ref padding, null, 0, out length, CngNativeMethods.auf);
				if (status != 0) {
					CheckStatus (status);
				}
				result = new byte[length];
				status = CngNativeMethods.U (keyHandle, data, data.Length, ref padding, result, result.Length, out length, CngNativeMethods.auf);
				if (status != 0) {
					CheckStatus (status);
				}
			}
			else {
				status = CngNativeMethods.C (keyHandle, data, data.Length, IntPtr.Zero, null, 0, out length, CngNativeMethods.h);
				if (status != 0) {
					CheckStatus (status);
				}
				result = new byte[length];
				status = CngNativeMethods.C (keyHandle, data, data.Length, IntPtr.Zero, result, result.Length, out length, CngNativeMethods.h);
				if (status != 0) {
					CheckStatus (status);
				}
			}
			return result;
		}
		/// <summary>
		/// Same shape as Encrypt, except the result is trimmed to the length the second call
		/// reports.
		/// </summary>
		public Byte[] Decrypt (Byte[] data, bool useOaep, byte[] label, string hashName, string options) {
			Byte[] result = null;
			int length = 0;
			uint status = 0;
			if (keyHandle == IntPtr.Zero) {
				throw new CertificateException (@"Specified RSA keys are invalid.");
			}
			if (useOaep) {
				RsaCngConstants.OaepPaddingInfo padding = new RsaCngConstants.OaepPaddingInfo ();
				padding.C = GetHashAlgorithmName (hashName);
				padding.aub = label;
				padding.E = label.Length;
				status = CngNativeMethods.a (keyHandle, data, data.Length, ref padding, null, 0, out length, CngNativeMethods.auf);
				if (status != 0) {
					CheckStatus (status);
				}
				result = new byte[length];
				status = CngNativeMethods.a (keyHandle, data, data.Length, ref padding, result, result.Length, out length, CngNativeMethods.auf);
				if (status != 0) {
					CheckStatus (status);
				}
			}
			else {
				status = CngNativeMethods.D (keyHandle, data, data.Length, IntPtr.Zero, null, 0, out length, CngNativeMethods.h);
				if (status != 0) {
					CheckStatus (status);
				}
				result = new byte[length];
				status = CngNativeMethods.D (keyHandle, data, data.Length, IntPtr.Zero, result, result.Length, out length, CngNativeMethods.h);
				if (status != 0) {
					CheckStatus (status);
				}
			}
			// The second call may report fewer bytes than the first gave for allocation; the
			// buffer is then shrunk, for example from 256 to the 32 bytes actually written.
			if (length < result.Length) {
				Array.Resize (ref result, length);
			}
			return result;
		}
		/// <summary>
		/// A saltLength of -1 takes the hash length: a 32-byte SHA-256 hash gives a 32-byte salt.
		/// The PSS and PKCS#1 paths each use a length query followed by a fill.
		/// </summary>
		public Byte[] Sign (byte[] hash, string hashName, bool usePss, string options, int saltLength) {
			Byte[] result = null;
			uint status = 0;
			int length = 0;
			if (keyHandle == IntPtr.Zero) {
				throw new CertificateException (@"Specified RSA keys are invalid.");
			}
			if (usePss) {
				RsaCngConstants.PssPaddingInfo pssPadding = new RsaCngConstants.PssPaddingInfo ();
				if (saltLength == -1) {
					saltLength = hash.Length;
				}
				pssPadding.aua = saltLength;
				pssPadding.C = GetHashAlgorithmName (hashName);
				status = CngNativeMethods.S (keyHandle, ref pssPadding, hash, hash.Length, null, 0, out length, CngNativeMethods.M);
				if (status != 0) {
					CheckStatus (status);
				}
				result = new byte[length];
				status = CngNativeMethods.S (keyHandle, ref pssPadding, hash, hash.Length, result, result.Length, out length, CngNativeMethods.M);
				if (status != 0) {
					CheckStatus (status);
				}
			}
			else {
				RsaCngConstants.Pkcs1PaddingInfo pkcs1Padding = new RsaCngConstants.Pkcs1PaddingInfo ();
				pkcs1Padding.F = GetHashAlgorithmName (hashName);
				status = CngNativeMethods.F (keyHandle, ref pkcs1Padding, hash, hash.Length, null, 0, out length, CngNativeMethods.h);
				if (status != 0) {
					CheckStatus (status);
				}
				result = new byte[length];
				status = CngNativeMethods.F (keyHandle, ref pkcs1Padding, hash, hash.Length, result, result.Length, out length, CngNativeMethods.h);
				if (status != 0) {
					CheckStatus (status);
				}
			}
			return result;
		}
		/// <summary>
		/// Any nonzero status, whatever its cause, returns false; nothing is passed to CheckStatus.
		/// The -1 salt default matches Sign, so signatures made with -1 verify with -1.
		/// </summary>
		public bool Verify (byte[] signature, byte[] hash, string hashName, bool usePss, string options, int saltLength, bool strict) {
			if (keyHandle == IntPtr.Zero) {
				throw new CertificateException (@"Specified ECC keys are invalid.");
			}
			uint status = 0;
			if (usePss) {
				RsaCngConstants.PssPaddingInfo pssPadding = new RsaCngConstants.PssPaddingInfo ();
				if (saltLength == -1) {
					saltLength = hash.Length;
				}
				pssPadding.aua = saltLength;
				pssPadding.C = GetHashAlgorithmName (hashName);
				status = CngNativeMethods.n (keyHandle, ref pssPadding, hash, hash.Length, signature, signature.Length, CngNativeMethods.M);
			}
			else {
				RsaCngConstants.Pkcs1PaddingInfo pkcs1Padding = new RsaCngConstants.Pkcs1PaddingInfo ();
				pkcs1Padding.F = GetHashAlgorithmName (hashName);
				status = CngNativeMethods.A (keyHandle, ref pkcs1Padding, hash, hash.Length, signature, signature.Length, CngNativeMethods.h);
			}
			bool valid = status == 0;
			return valid;
		}
		/// <summary>
		/// Matching is case-insensitive through ToUpper, so "sha256" gives "SHA256". When
		/// ByteStringHelper.AN(name) is true, SHA1 is returned; "RAW" and any unlisted name give an
		/// empty string.
		/// </summary>
		public string GetHashAlgorithmName (string name) {
			if (ByteStringHelper.AN (name)) {
				return @"SHA1";
			}
			name = name.ToUpper ();
			if (name.Equals (@"SHA1")) {
				return @"SHA1";
			}
			if (name.Equals (@"SHA256")) {
				return @"SHA256";
			}
			if (name.Equals (@"SHA384")) {
				return @"SHA384";
			}
			if (name.Equals (@"SHA512")) {
				return @"SHA512";
			}
			if (name.Equals (@"RAW")) {
				return @"";
			}
			if (name.Equals (@"MD2")) {
				return @"MD2";
			}
			if (name.Equals (@"MD4")) {
				return @"MD4";
			}
			if (name.Equals (@"MD5")) {
				return @"MD5";
			}
			return @"";
		}
		/// <summary>
		/// Same mapping as in EcdsaCngKey: the four recognised codes get fixed messages and any
		/// other nonzero code appears in lowercase hex.
		/// </summary>
		void CheckStatus (uint status) {
			if (status == 0) {
				return;
			}
			else {
				if (status == 0x80090026) {
					throw new CertificateException ("Inner Error: The supplied handle is invalid.");
				}
				else {
					if (status == 0x80090028) {
						throw new CertificateException (@"Inner Error: The buffer supplied to a function was too small.");
					}
					else {
						if (status == 0x80090029) {
							throw new CertificateException (@"Inner Error: The requested operation is not supported.");
						}
						else {
							if (status == 0x80090027) {
								throw new CertificateException ("Inner Error: The parameter is incorrect.");
							}
							else {
								throw new CertificateException ("Inner Error: 0x" + Convert.ToString (status, 16));
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// keyHandle is zeroed after U, so a second Dispose does nothing.
		/// </summary>
		protected override void Dispose (bool disposing) {
			if (keyHandle != IntPtr.Zero) {
				CngNativeMethods.U (ref keyHandle);
				keyHandle = IntPtr.Zero;
			}
			return;
		}
		public override string SignatureAlgorithm {
			get {
				string name = @"RSA";
				return name;
			}
		}
		public override string KeyExchangeAlgorithm {
			get {
				string name = null;
				return name;
			}
		}
		public override void FromXmlString (String xml) {
			return;
		}
		public override String ToXmlString (bool includePrivateParameters) {
			string xml = @"";
			return xml;
		}
		/// <summary>
		/// Zero means no native key; Encrypt, Decrypt, Sign and Verify throw until ImportKey2,
		/// ImportKeyHandle or CreateKey sets it.
		/// </summary>
		private System.IntPtr keyHandle = System.IntPtr.Zero;
		/// <summary>
		/// Filled by ImportKey2 with normalized values and by ReadKeyBlob, and cleared by ResetKey;
		/// otherwise it does not follow keyHandle.
		/// </summary>
		private System.Security.Cryptography.RSAParameters parameters = new System.Security.Cryptography.RSAParameters ();
		private static string AlgorithmName = @"RSA";
	}
}
