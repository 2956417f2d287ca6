/*
 * Signs and verifies hashes with an elliptic-curve key and derives shared key material from it,
 * all through CngNativeMethods calls. State lives in two fields kept in step: ecKey holds the
 * curve id and key parameters, and keyHandle holds the native key built from them.
 * ImportParameters validates and copies a caller's EcKey and builds keyHandle from its blob, while
 * CreateKeyParameters generates a key for Weierstrass curves when ecKey has no public key and
 * reads the private blob back into ecKey. Signing and verifying use keyHandle; derivation builds
 * fresh private and peer handles from ecKey on each call. Nonzero native statuses become
 * CertificateException through CheckStatus, except in verification, where a nonzero status returns
 * false.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace QueryEngine {
	sealed class EcdsaCngKey : AsymmetricAlgorithm, IEccKey {
		public EcdsaCngKey () {}
		public void LoadParameters (EcKey key) {
			ImportParameters (key);
		}
		/// <summary>
		/// Returns ecKey as held, including any private parts, without the CopyFrom filtering that
		/// CreateKeyParameters applies.
		/// </summary>
		public EcKey GetParameters () {
			EcKey result = ecKey;
			return result;
		}
		/// <summary>
		/// Only the curve id is set before CreateKeyParameters, which generates a key only when
		/// ecKey reports no public key; if ecKey still reports one, no new key is made and the held
		/// parameters are copied out.
		/// </summary>
		public EcKey CreateKeyForCurve (int curveId) {
			ecKey.CurveId = curveId;
			EcKey result = CreateKeyParameters (true);
			return result;
		}
		public Byte[] SignHash (byte[] hash) {
			Byte[] signature = ComputeSignature (hash);
			return signature;
		}
		public bool VerifySignature (byte[] hash, byte[] signature) {
			bool valid = VerifyHash (hash, signature);
			return valid;
		}
		/// <summary>
		/// Format 1 makes SignCore convert the produced signature with EcKey.RawSignatureToDer; any
		/// other value, including the default 0, returns it as produced. VerifyCore converts every
		/// incoming signature with DerSignatureToRaw whatever this setting is.
		/// </summary>
		public void SetSignatureFormat (int format) {
			signatureFormat = format;
		}
		public void SetCurveId (int curveId) {
			ecKey.CurveId = curveId;
		}
		/// <summary>
		/// includePrivate is handed to CopyFrom, so the caller gets a fresh EcKey while ecKey keeps
		/// the full key. A missing public key on a non-Weierstrass curve throws, since generation
		/// here covers Weierstrass curves only.
		/// </summary>
		public EcKey CreateKeyParameters (bool includePrivate) {
			if (!ecKey.HasPublicKey ()) {
				if (ecKey.IsWeierstrassCurve ()) {
					GenerateNewKey ();
					// Reads the private blob of the new handle back into ecKey, so the public
					// coordinates that ComputeSignature and VerifyHash check are filled in.
					ExportKeyBlob (true, keyHandle, ref ecKey);
				}
				else {
					throw new CertificateException ("Cannot create key with CNG.");
				}
			}
			EcKey result = new EcKey ();
			result.CopyFrom (ecKey, includePrivate);
			return result;
		}
		public void ImportParameters (EcKey key) {
			IntPtr providerHandle;
			// Validation runs before anything is copied, so a rejected key leaves ecKey and
			// keyHandle unchanged.
			if (!key.ValidateKey (strictValidation)) {
				throw new CryptographicException ("Specified ECC parameters are invalid.");
			}
			ecKey.CopyFrom (key, true);
			// Starting at zero makes ImportKeyHandle open a new provider, which is passed to U
			// once the import returns.
			providerHandle = IntPtr.Zero;
			// A private blob is imported when the key carries a private part, a public one
			// otherwise; forAgreement is false because this handle serves signing and verifying,
			// while derivation builds its own handles.
			ImportKeyHandle (ecKey, key.HasPrivateKey (), false, ref keyHandle, ref providerHandle);
			CngNativeMethods.U (ref providerHandle);
		}
		/// <summary>
		/// Checks run in a fixed order: Edwards curves are refused first, then a null hash, then
		/// missing public coordinates; SignCore further requires keyHandle to be nonzero.
		/// </summary>
		public Byte[] ComputeSignature (byte[] hash) {
			Byte[] signature;
			if (ecKey.IsEdwardsCurve ()) {
				throw new CertificateException ("EdDSA is not available in CNG.");
			}
			if (hash == null) {
				throw new ArgumentNullException ("rgbHash");
			}
			if (ecKey.PublicX == null || ecKey.PublicY == null) {
				throw new CryptographicException ("Specified ECC parameters are invalid.");
			}
			signature = SignCore (hash);
			return signature;
		}
		/// <summary>
		/// Same checks as ComputeSignature plus a null signature; a well-formed but non-matching
		/// signature returns false rather than throwing.
		/// </summary>
		public bool VerifyHash (byte[] hash, byte[] signature) {
			bool valid;
			if (ecKey.IsEdwardsCurve ()) {
				throw new CertificateException ("EdDSA is not available in CNG.");
			}
			if (hash == null) {
				throw new ArgumentNullException ("rgbHash");
			}
			if (signature == null) {
				throw new ArgumentNullException ("rgbSignature");
			}
			if (ecKey.PublicX == null || ecKey.PublicY == null) {
				throw new CryptographicException ("Specified ECC parameters are invalid.");
			}
			valid = VerifyCore (hash, signature);
			return valid;
		}
		/// <summary>
		/// Picks the derivation kind from hashId and passes the id on so DeriveKeyCore can look up
		/// the hash name. For example, hashId 1 gives HASH with SHA256, hashId 8 gives HMAC with
		/// SHA256, 12 gives TLS_PRF, 99 gives TRUNCATE, and any other id, such as 50, falls back to
		/// HASH with an empty hash name.
		/// </summary>
		public byte[] DeriveKeyMaterial (EcKey peerKey, int hashId, byte[] label, byte[] seed, byte[] hmacKey) {
			string kdf;
			byte[] result;
			if (ecKey.IsX25519 () || ecKey.IsX448 ()) {
				throw new CryptographicException ("X25519/X448 is not supported by CNG.");
			}
			kdf = HashKind;
			if (hashId >= 7 && hashId <= 11) {
				kdf = HmacKind;
			}
			else {
				if (hashId == 12) {
					kdf = TlsPrfKind;
				}
				else {
					if (hashId == 99) {
						kdf = TruncateKind;
					}
				}
			}
			result = DeriveKeyCore (peerKey, kdf, hashId, label, seed, hmacKey);
			return result;
		}
		/// <summary>
		/// The first native call passes a null buffer and receives length, the second fills a
		/// buffer of that length; each status goes through CheckStatus.
		/// </summary>
		private Byte[] SignCore (byte[] hash) {
			Byte[] signature = null;
			uint status = 0;
			int length = 0;
			if (keyHandle == IntPtr.Zero) {
				throw new CertificateException ("Specified ECC keys are invalid.");
			}
			status = CngNativeMethods.X (keyHandle, IntPtr.Zero, hash, hash.Length, null, 0, out length, 0);
			if (status != 0) {
				CheckStatus (status);
			}
			signature = new byte[length];
			status = CngNativeMethods.X (keyHandle, IntPtr.Zero, hash, hash.Length, signature, signature.Length, out length, 0);
			if (status != 0) {
				CheckStatus (status);
			}
			if (signatureFormat == 1) {
				signature = EcKey.RawSignatureToDer (signature);
			}
			return signature;
		}
		private bool VerifyCore (byte[] hash, byte[] signature) {
			uint status;
			bool valid;
			if (keyHandle == IntPtr.Zero) {
				throw new CertificateException ("Specified ECC keys are invalid.");
			}
			signature = EcKey.DerSignatureToRaw (signature, ecKey.CurveId);
			status = CngNativeMethods.G (keyHandle, IntPtr.Zero, hash, hash.Length, signature, signature.Length, 0);
			// Any nonzero status, not only a mismatch, yields false here; nothing is passed to
			// CheckStatus.
			valid = status == 0;
			return valid;
		}
		private byte[] DeriveKeyCore (EcKey peerKey, string kdf, int hashId, byte[] label, byte[] seed, byte[] hmacKey) {
			// The peer key is validated against ecKey before the TLS_PRF checks or any native
			// work. For TLS_PRF the seed must be exactly 64 bytes and the label non-empty; a null
			// seed or label is caught by the first check before seed.Length is read.
			ecKey.ValidateAgreementPeer (peerKey);
			if (kdf == TlsPrfKind && (label == null || seed == null || seed.Length == 0 || label.Length == 0)) {
				throw new CryptographicException ("TLSSeed and TLSLabel must be set.");
			}
			if (kdf == TlsPrfKind && seed.Length != 64) {
				throw new CryptographicException ("TLSSeed must be 64 bytes long.");
			}
			if (kdf == TlsPrfKind && (label == null || label.Length <= 0)) {
				throw new CryptographicException ("TLSLabel must be specified.");
			}
			string hashName = GetHashAlgorithmName (hashId);
			byte[] result = null;
			uint status = 0;
			IntPtr secretHandle = IntPtr.Zero;
			IntPtr labelPtr = IntPtr.Zero;
			IntPtr seedPtr = IntPtr.Zero;
			IntPtr hmacKeyPtr = IntPtr.Zero;
			IntPtr hashNamePtr = IntPtr.Zero;
			GCHandle buffersHandle = new GCHandle ();
			try {
				secretHandle = CreateAgreement (peerKey);
				CngNativeMethods.CngBuffer[] buffers = null;
				CngNativeMethods.CngBufferSet bufferSet = new CngNativeMethods.CngBufferSet ();
				// The buffer count follows the kind: HASH needs 3 entries (hash name, label,
				// seed), HMAC 4 (hash name, HMAC key, label, seed), TLS_PRF 2 (label, seed).
				// TRUNCATE gets no array and passes the default, empty bufferSet.
				if (kdf == HashKind) {
					buffers = new CngNativeMethods.CngBuffer[3];
				}
				else {
					if (kdf == HmacKind) {
						buffers = new CngNativeMethods.CngBuffer[4];
					}
					else {
						if (kdf == TlsPrfKind) {
							buffers = new CngNativeMethods.CngBuffer[2];
						}
					}
				}
				if (kdf != TruncateKind) {
					int index = 0;
					if (kdf != TlsPrfKind) {
						buffers[index].e = 0;
						// The length counts UTF-16 bytes including the terminating NUL that
						// StringToCoTaskMemUni writes: "SHA256" gives (6 + 1) * 2 = 14.
						buffers[index].g = (hashName.Length + 1) * 2;
						hashNamePtr = Marshal.StringToCoTaskMemUni (hashName);
						buffers[index].aug = hashNamePtr;
						index++;
					}
					if (kdf == HmacKind) {
						buffers[index].e = 3;
						// A null or empty HMAC key, label or seed still gets its entry, with
						// length 0 and a zero pointer.
						buffers[index].g = hmacKey == null ? 0 : hmacKey.Length;
						if (hmacKey != null && hmacKey.Length > 0) {
							hmacKeyPtr = Marshal.AllocHGlobal (hmacKey.Length);
							Marshal.Copy (hmacKey, 0, hmacKeyPtr, hmacKey.Length);
						}
						buffers[index].aug = hmacKeyPtr;
						index++;
					}
					// TLS_PRF marks its label and seed with different type values than HASH and
					// HMAC do.
					buffers[index].e = (kdf == TlsPrfKind) ? 4 : 1;
					buffers[index].g = label == null ? 0 : label.Length;
					if (label != null && label.Length > 0) {
						labelPtr = Marshal.AllocHGlobal (label.Length);
						Marshal.Copy (label, 0, labelPtr, label.Length);
					}
					buffers[index].aug = labelPtr;
					index++;
					buffers[index].e = (kdf == TlsPrfKind) ? 5 : 2;
					buffers[index].g = seed == null ? 0 : seed.Length;
					if (seed != null && seed.Length > 0) {
						seedPtr = Marshal.AllocHGlobal (seed.Length);
						Marshal.Copy (seed, 0, seedPtr, seed.Length);
					}
					buffers[index].aug = seedPtr;
					index++;
					// Pinning keeps the array at a fixed address while the native call reads it
					// through bufferSet.auh; the pin is released in finally.
					buffersHandle = GCHandle.Alloc (buffers, GCHandleType.Pinned);
					bufferSet.e = buffers.Length;
					bufferSet.auh = Marshal.UnsafeAddrOfPinnedArrayElement (buffers, 0);
					bufferSet.g = 0;
				}
				int resultLength = 0;
				// Same two-call pattern as signing: the first call reports resultLength, the
				// second fills a buffer of that size.
				status = CngNativeMethods.o (secretHandle, kdf, ref bufferSet, null, 0, out resultLength, 0);
				if (status != 0) {
					CheckStatus (status);
				}
				result = new byte[resultLength];
				status = CngNativeMethods.o (secretHandle, kdf, ref bufferSet, result, result.Length, out resultLength, 0);
				if (status != 0) {
					CheckStatus (status);
				}
			}
			finally {
				if (hashNamePtr != IntPtr.Zero) {
					Marshal.FreeCoTaskMem (hashNamePtr);
				}
				if (seedPtr != IntPtr.Zero) {
					Marshal.FreeHGlobal (seedPtr);
				}
				if (labelPtr != IntPtr.Zero) {
					Marshal.FreeHGlobal (labelPtr);
				}
				if (hmacKeyPtr != IntPtr.Zero) {
					Marshal.FreeHGlobal (hmacKeyPtr);
				}
				if (buffersHandle.IsAllocated) {
					buffersHandle.Free ();
				}
				CngNativeMethods.U (ref secretHandle);
			}
			if (kdf == TruncateKind) {
				ByteStringHelper.AZ (result);
			}
			return result;
		}
		/// <summary>
		/// Both imports share one providerHandle: the first opens it, and OpenProvider leaves the
		/// nonzero handle alone on the second. The temporary key handles and the provider go to U
		/// in finally, while secretHandle is returned for DeriveKeyCore to pass to U.
		/// </summary>
		private IntPtr CreateAgreement (EcKey peerKey) {
			IntPtr secretHandle = IntPtr.Zero;
			IntPtr privateHandle = IntPtr.Zero;
			IntPtr publicHandle = IntPtr.Zero;
			IntPtr providerHandle = IntPtr.Zero;
			try {
				ImportKeyHandle (ecKey, true, true, ref privateHandle, ref providerHandle);
				ImportKeyHandle (peerKey, false, true, ref publicHandle, ref providerHandle);
				uint status = CngNativeMethods.o (privateHandle, publicHandle, out secretHandle, 0);
				if (status != 0) {
					CheckStatus (status);
				}
				return secretHandle;
			}
			finally {
				CngNativeMethods.U (ref providerHandle);
				CngNativeMethods.U (ref publicHandle);
				CngNativeMethods.U (ref privateHandle);
			}
		}
		/// <summary>
		/// Any existing keyHandle is passed to U before a new one is created. Curve ids 0, 1 and 2
		/// use named algorithms; every other id uses the generic ECDSA name, and only then is the
		/// ECCCurveName property set.
		/// </summary>
		private void GenerateNewKey () {
			uint status = 0;
			IntPtr providerHandle = IntPtr.Zero;
			if (keyHandle != IntPtr.Zero) {
				CngNativeMethods.U (ref keyHandle);
			}
			try {
				OpenProvider (ref providerHandle);
				string algorithm = GetAlgorithmName ();
				status = CngNativeMethods.f (providerHandle, out keyHandle, algorithm, null, 0, 0);
				if (status != 0) {
					CheckStatus (status);
				}
				if (algorithm == EcdsaGeneric) {
					// Encoded as UTF-16 with a trailing NUL: "secP256k1" is 10 characters with the
					// terminator, so 20 bytes.
					Byte[] curveName = System.Text.Encoding.Unicode.GetBytes (GetCurveName () + '\0');
					status = CngNativeMethods.F (keyHandle, CurveNameProperty, curveName, curveName.Length, 0);
					if (status != 0) {
						CheckStatus (status);
					}
				}
				Byte[] exportPolicy = BitConverter.GetBytes (CngNativeMethods.aud);
				status = CngNativeMethods.F (keyHandle, @"Export Policy", exportPolicy, exportPolicy.Length, 0x80000000);
				if (status != 0) {
					CheckStatus (status);
				}
				status = CngNativeMethods.U (keyHandle, 0);
				if (status != 0) {
					CheckStatus (status);
				}
			}
			finally {
				CngNativeMethods.U (ref providerHandle);
			}
		}
		/// <summary>
		/// includePrivate picks the private or public blob type; the blob is fetched with a length
		/// query and then a fill, and EcKey.ImportKeyBlob parses it into key.
		/// </summary>
		private void ExportKeyBlob (bool includePrivate, IntPtr handle, ref EcKey key) {
			uint status = 0;
			int length = 0;
			string blobType = includePrivate ? @"ECCPRIVATEBLOB" : @"ECCPUBLICBLOB";
			status = CngNativeMethods.O (handle, IntPtr.Zero, blobType, IntPtr.Zero, null, 0, out length, 0);
			if (status != 0) {
				CheckStatus (status);
			}
			Byte[] blob = new byte[length];
			status = CngNativeMethods.O (handle, IntPtr.Zero, blobType, IntPtr.Zero, blob, blob.Length, out length, 0);
			if (status != 0) {
				CheckStatus (status);
			}
			key.ImportKeyBlob (blob);
		}
		/// <summary>
		/// Any handle already in handle goes to U before being overwritten, and a zero
		/// providerHandle is opened on demand, so callers may pass a provider they already hold.
		/// </summary>
		private void ImportKeyHandle (EcKey key, bool isPrivate, bool forAgreement, ref IntPtr handle, ref IntPtr providerHandle) {
			Byte[] blob = EcKey.ExportCngBlob (key, isPrivate, forAgreement);
			OpenProvider (ref providerHandle);
			CngNativeMethods.U (ref handle);
			uint status = CngNativeMethods.B (providerHandle, IntPtr.Zero, isPrivate ? @"ECCPRIVATEBLOB" : @"ECCPUBLICBLOB", IntPtr.Zero, out handle, blob, blob.Length, 0);
			if (status != 0) {
				CheckStatus (status);
			}
		}
		private void OpenProvider (ref IntPtr providerHandle) {
			uint status = 0;
			if (providerHandle.Equals (IntPtr.Zero)) {
				status = CngNativeMethods.J (out providerHandle, CngNativeMethods.auc, 0);
				if (status != 0) {
					CheckStatus (status);
				}
			}
		}
		/// <summary>
		/// The four recognised codes get fixed messages; any other nonzero code is shown in
		/// lowercase hex, so 0x1234ABCD becomes "Inner Error: 0x1234abcd".
		/// </summary>
		private void CheckStatus (uint status) {
			if (status == 0) {
				return;
			}
			if (status == 0x80090026) {
				throw new CertificateException ("Inner Error: The supplied handle is invalid.");
			}
			if (status == 0x80090028) {
				throw new CertificateException (@"Inner Error: The buffer supplied to a function was too small.");
			}
			if (status == 0x80090029) {
				throw new CertificateException (@"Inner Error: The requested operation is not supported.");
			}
			if (status == 0x80090027) {
				throw new CertificateException ("Inner Error: The parameter is incorrect.");
			}
			throw new CertificateException ("Inner Error: 0x" + Convert.ToString (status, 16));
		}
		/// <summary>
		/// Curve ids 0, 1 and 2 select the P256, P384 and P521 algorithm names; any other id,
		/// including the ids 7 to 10 that GetCurveName knows, falls to the generic name.
		/// </summary>
		private string GetAlgorithmName () {
			if (ecKey.CurveId == 0) {
				return EcdsaP256;
			}
			else {
				if (ecKey.CurveId == 1) {
					return EcdsaP384;
				}
				else {
					if (ecKey.CurveId == 2) {
						return EcdsaP521;
					}
				}
			}
			return EcdsaGeneric;
		}
		private string GetCurveName () {
			if (ecKey.CurveId == 7) {
				return Secp160k1;
			}
			else {
				if (ecKey.CurveId == 8) {
					return Secp192k1;
				}
				else {
					if (ecKey.CurveId == 9) {
						return Secp224k1;
					}
					else {
						if (ecKey.CurveId == 10) {
							return Secp256k1;
						}
					}
				}
			}
			return @"";
		}
		/// <summary>
		/// Ids 0–3 and 7–10 map pairwise to the same SHA names (0 and 7 both SHA1, 3 and 10 both
		/// SHA512), and 6 and 11 give MD5. Id 12 and unknown ids give an empty name, which
		/// DeriveKeyCore places in a buffer only for HASH and HMAC.
		/// </summary>
		private static string GetHashAlgorithmName (int hashId) {
			switch (hashId) {
				case 0:
				case 7: {
					return @"SHA1";
				}
				case 1:
				case 8: {
					return @"SHA256";
				}
				case 2:
				case 9: {
					return @"SHA384";
				}
				case 3:
				case 10: {
					return @"SHA512";
				}
				case 4: {
					return @"MD2";
				}
				case 5: {
					return @"MD4";
				}
				case 6:
				case 11: {
					return @"MD5";
				}
				case 12: {
					return @"";
				}
				default: {
					return @"";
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
				return @"ECDsa";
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
		private static string Secp160k1 = @"secP160k1";
		private static string Secp192k1 = @"secP192k1";
		private static string Secp224k1 = @"secP224k1";
		private static string Secp256k1 = @"secP256k1";
		private static string CurveNameProperty = @"ECCCurveName";
		public static string HashKind = @"HASH";
		public static string HmacKind = @"HMAC";
		public static string TlsPrfKind = @"TLS_PRF";
		public static string Sp800ConcatKind = @"SP800_56A_CONCAT";
		public static string TruncateKind = @"TRUNCATE";
		private static string EcdsaP256 = @"ECDSA_P256";
		private static string EcdsaP384 = @"ECDSA_P384";
		private static string EcdsaP521 = @"ECDSA_P521";
		private static string EcdsaGeneric = @"ECDSA";
		/// <summary>
		/// Zero means no native key; SignCore and VerifyCore refuse to run until ImportParameters
		/// or CreateKeyParameters has set it.
		/// </summary>
		IntPtr keyHandle = IntPtr.Zero;
		EcKey ecKey = new EcKey ();
		bool strictValidation = false;
		int signatureFormat = 0;
	}
}
