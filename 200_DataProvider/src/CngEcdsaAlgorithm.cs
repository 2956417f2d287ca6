/*
 * Wraps a native CNG elliptic-curve key for signing, verifying and key agreement. The key is held
 * two ways at once: as a handle in keyHandle and as material in keyBlob. LoadKey, ImportPrivateKey
 * and the generation branch of BuildKeyBlob each leave both fields describing the same key.
 * Signing and verifying use keyHandle directly. Each key agreement instead re-imports keyBlob and
 * the peer blob into temporary handles through CreateSecretAgreement, then runs a named KDF in
 * DeriveSecret or DeriveConcatKeyCore. Failing native statuses are routed through CheckStatus,
 * which turns them into ArchiveException; VerifyNative is the one place that reports a failing
 * status as false instead.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;

namespace DataProvider {
	internal sealed class CngEcdsaAlgorithm : AsymmetricAlgorithm, IKeyWrapper{
		/// <summary>
		/// Zero means no key is loaded, and SignNative and VerifyNative throw in that case. Every
		/// method that drops or replaces this handle first passes the old one to NCryptNative.r.
		/// </summary>
		private IntPtr keyHandle = IntPtr.Zero;
		/// <summary>
		/// Its fkl field carries the curve number set by SetCurve and ExportKeyForCurve and read by
		/// GetAlgorithmName, GetCurveName and VerifyNative.
		/// </summary>
		private EccKeyBlob keyBlob = new EccKeyBlob();
		private bool extendedValidation = false;
		/// <summary>
		/// A value of 1 makes SignNative pass the native signature through EccKeyBlob.FU; any other
		/// value returns the signature exactly as the native call produced it.
		/// </summary>
		private int encodingFormat = 0;

		public CngEcdsaAlgorithm() {}

		public void ImportKeyBlob(EccKeyBlob blob){
			LoadKey(blob);
			return;
		}

		public void ResetKey() {
			if (keyHandle != IntPtr.Zero)
				NCryptNative.r(ref keyHandle);
			keyBlob.n();
			return;
		}

		public EccKeyBlob GetKeyBlob() {
			EccKeyBlob current = keyBlob;
			return current;
		}

		/// <summary>
		/// The curve is set before BuildKeyBlob so that GenerateKey picks the algorithm for it if a
		/// key has to be made. When keyBlob.v() already holds, no new key is generated.
		/// </summary>
		public EccKeyBlob ExportKeyForCurve(int curve) {
			keyBlob.fkl = curve;

			EccKeyBlob exported = this.BuildKeyBlob(true);
			return exported;
		}

		public byte[] SignHash(byte[] hash) {
			byte[] signature = this.SignHashCore(hash);
			return signature;
		}

		public bool VerifyHash(byte[] hash, byte[] signature)
		{
			bool valid = this.VerifyHashCore(hash, signature);
			return valid;
		}

        /// <summary>
        /// Both EdDSA methods always throw CryptographicException, whatever their arguments.
        /// </summary>
        public byte[] SignEdDsa(byte[] hash, bool prehashed, byte[] context)
        {
            throw new CryptographicException("EdDSA CNG Unsupported");
        }

        public bool VerifyEdDsa(byte[] hash, byte[] signature, bool prehashed, byte[] context)
        {
            throw new CryptographicException("EdDSA CNG Unsupported");
        }
         
        public void SetEncodingFormat(int format) {
			encodingFormat = format;
		}

		public void SetCurve(int curve) {
			keyBlob.fkl = curve;
		}

		/// <summary>
		/// Returns a new EccKeyBlob filled by s from keyBlob, with private parts only when
		/// includePrivate is set. When keyBlob.v() is false, a key is made only if keyBlob.DC()
		/// allows it. In that case GenerateKey creates a native key for the current curve, and
		/// ExportKey writes its private blob back into keyBlob. Otherwise ArchiveException is
		/// thrown.
		/// </summary>
		public EccKeyBlob BuildKeyBlob(bool includePrivate) {

			bool check = keyBlob.v();

			if (!check) {
				check = keyBlob.DC();
				if (check)
				{
					GenerateKey();
					ExportKey(true, keyHandle, ref keyBlob);
				}
				else
				{
					throw new ArchiveException("Cannot create key with CNG.");
				}
			}

			EccKeyBlob result = new EccKeyBlob();
			result.s(keyBlob, includePrivate);
			return result;
		}

		/// <summary>
		/// Binds this object to the private key behind a certificate context and fills keyBlob from
		/// it. Any existing handle is released first. The keySpec from BCryptKeyNative.U picks the
		/// route: -1 keeps the returned handle as keyHandle, 1 or 2 go through NCryptNative.T, and
		/// any other value throws. The pin must not be null because its Length is read.
		/// </summary>
		public void ImportPrivateKey(IntPtr certContext, string pin) {

			IntPtr acquiredHandle = IntPtr.Zero;
			IntPtr providerHandle = IntPtr.Zero;
			Int32 keySpec = 0;
			bool callerFree = false;
			uint status = 0;

			if (keyHandle != IntPtr.Zero) {
				NCryptNative.r(ref keyHandle);
				keyHandle = IntPtr.Zero;
			}

			bool check = BCryptKeyNative.U(certContext, 65536, IntPtr.Zero, ref acquiredHandle, ref keySpec, ref callerFree);

			if (!check) {
				throw new ArchiveException("Inner Error: Cannot acquire this non-exportable private key");
			}

			if (keySpec == -1) {
				keyHandle = acquiredHandle;
			}
			else if (keySpec == 2 || keySpec == 1)
			{
				// Converts the older provider handle into a native key handle, then releases the
				// acquired handle when the caller owns it, since only the translated key is kept.
				status = NCryptNative.T(ref providerHandle, ref keyHandle, acquiredHandle, IntPtr.Zero, keySpec, 0);

				check = status == 0;

				if (!check) {
					CheckStatus(status);
				}

				if (callerFree) {
					BCryptKeyNative.q(acquiredHandle, 0);
				}
			}
			else
			{
				throw new ArchiveException("Inner Error: Unsupported private key handle");
			}

			// A non-empty pin is encoded as UTF-16 with a trailing NUL and set under
			// NCryptNative.fpw before any export is tried. For example, "1234" becomes 5
			// characters, which is 10 bytes.
			if (pin.Length > 0)
			{
				Byte[] pinBytes = System.Text.Encoding.Unicode.GetBytes(pin + "\0");

				status = NCryptNative.A(keyHandle, NCryptNative.fpw, pinBytes, pinBytes.Length, 0);

				check = status == 0;
				if (!check) {
					CheckStatus(status);
				}
			}
			
			// The private blob is tried first. If that export throws ArchiveException, the public
			// blob is exported instead, so keyBlob still gets the public part. Only a failure of
			// the second export reaches the caller.
			try {
				ExportKey(true, keyHandle, ref keyBlob);
			}
			catch (ArchiveException) {
				try
				{
					ExportKey(false, keyHandle, ref keyBlob);
				}
				catch (ArchiveException ex)
				{
					throw ex;
				}
			}
			return;
		}

		/// <summary>
		/// Rejects parameters that blob.C refuses, copies the blob with its private parts into
		/// keyBlob, then imports it into keyHandle. blob.F() decides whether the private or the
		/// public blob type is imported. The provider opened for the import is not kept; it goes to
		/// NCryptNative.r right after.
		/// </summary>
		public void LoadKey(EccKeyBlob blob) {
			bool check = blob.C(extendedValidation);

			if (!check) {
				throw new CryptographicException("Specified ECC parameters are invalid.");
			}

			keyBlob.s(blob, true);

			IntPtr providerHandle = IntPtr.Zero;
			ImportKeyHandle(keyBlob, blob.F(), false, ref keyHandle, ref providerHandle);
			NCryptNative.r(ref providerHandle);
			return;
		}

		/// <summary>
		/// The checks run in this order: keyBlob.DF() must be false, hash must be non-null, and
		/// keyBlob.b and keyBlob.fkh must both be set. They read only keyBlob, so a missing
		/// keyHandle is caught separately in SignNative.
		/// </summary>
		public byte[] SignHashCore(byte[] hash) {

			bool check = !keyBlob.DF();
			
			if (!check) {
				throw new ArchiveException("EdDSA is not available in CNG.");
			}

			check = !(hash == null);

			if (!check) {
				throw new ArgumentNullException("rgbHash");
			}

		
			check = keyBlob.b != null && keyBlob.fkh != null;

			if (!check) {
				throw new CryptographicException("Specified ECC parameters are invalid.");
			}

			byte[] signature = SignNative(hash);
			return signature;
		}

		/// <summary>
		/// Uses the same guards as SignHashCore plus a null-signature check. The result comes from
		/// VerifyNative, which reports any failing native status as false instead of throwing.
		/// </summary>
		public bool VerifyHashCore(byte[] hash, byte[] signature) {
			
			bool check = !keyBlob.DF();
			if (!check) {
				throw new ArchiveException("EdDSA is not available in CNG.");
			}

			check = !(hash == null);
			if (!check) {
				throw new ArgumentNullException("rgbHash");
			}

			check = !(signature == null);
			if (!check) {
				throw new ArgumentNullException("rgbSignature");
			}

			check = keyBlob.b != null && keyBlob.fkh != null;

			if (!check) {
				throw new CryptographicException("Specified ECC parameters are invalid.");
			}

			bool valid = this.VerifyNative(hash, signature);
			return valid;
		}

		/// <summary>
		/// Throws first when keyBlob.Dn or keyBlob.Dm is true. Otherwise kdfMode picks the KDF: 7
		/// to 11 give HMAC, 12 gives TLS_PRF, 99 gives TRUNCATE, and every other value gives HASH.
		/// For example, kdfMode 8 selects HMAC, and DeriveSecret later maps the same 8 to SHA256;
		/// kdfMode 1 selects HASH with SHA256.
		/// </summary>
		public byte[] DeriveKeyMaterial(EccKeyBlob otherKey, int kdfMode, byte[] prepend, byte[] append, byte[] hmacKey) {
			bool check = !keyBlob.Dn() && !keyBlob.Dm();

			if (!check) {
				throw new CryptographicException("X25519/X448 is not supported by CNG.");
			}

			string kdf = Hash;

			check = kdfMode >= 7 && kdfMode <= 11;
			if (check) {
				kdf = Hmac;
			} else if (kdfMode == 12) {
				kdf = TlsPrf;
			} else if (kdfMode == 99) {
				kdf = Truncate;
			}

			byte[] secret = DeriveSecret(otherKey, kdf, kdfMode, prepend, append, hmacKey);
			return secret;
		}

		public byte[] DeriveConcatKey(EccKeyBlob otherKey, string hashName, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo) {
			byte[] secret = DeriveConcatKeyCore(otherKey, algorithmId, partyUInfo, partyVInfo, suppPubInfo, suppPrivInfo);
			return secret;
		}

		/// <summary>
		/// Uses a two-call pattern. The first NCryptNative.o call passes no output buffer and
		/// returns the length, which sizes the array; the second call writes the signature into it.
		/// A zero keyHandle throws before any native call.
		/// </summary>
		private byte[] SignNative(byte[] hash) {
			byte[] signature = null;
			uint status = 0;
			int signatureLength = 0;
		
			bool check = !(keyHandle == IntPtr.Zero);
			if (!check) {
				throw new ArchiveException("Specified ECC keys are invalid.");
			}

			status = NCryptNative.o(keyHandle, IntPtr.Zero, hash, hash.Length, null, 0, out signatureLength, 0);

			check = status == 0;
			if (!check) {
				CheckStatus(status);
			}

			signature = new byte[signatureLength];
			status = NCryptNative.o(keyHandle, IntPtr.Zero, hash, hash.Length, signature, signature.Length, out signatureLength, 0);

			check = status == 0;
			if (!check) {
				CheckStatus(status);
			}

			check = encodingFormat == 1;

			if (check) {
				signature = EccKeyBlob.FU(signature);
			}

			byte[] result = signature;
			return result;
		}

		/// <summary>
		/// The signature is replaced by the result of EccKeyBlob.A for the curve in keyBlob.fkl,
		/// and only that result goes to the native call. Any nonzero status yields false, and none
		/// of them reach CheckStatus.
		/// </summary>
		private bool VerifyNative(byte[] hash, byte[] signature) {
		
			bool check = !(keyHandle == IntPtr.Zero);
			if (!check) {
				throw new ArchiveException("Specified ECC keys are invalid.");
			}

			signature = EccKeyBlob.A(signature, keyBlob.fkl);

			uint status = NCryptNative.r(keyHandle, IntPtr.Zero, hash, hash.Length, signature, signature.Length, 0);
			bool valid = (status == 0);
			
			return valid;
		}

		/// <summary>
		/// Builds the parameter list for the chosen KDF, runs the agreement and the KDF, and frees
		/// every unmanaged buffer in finally, even when a native call throws. keyBlob.K(otherKey)
		/// runs before any native handle is made. TLS_PRF needs prepend and append both non-empty,
		/// with append exactly 64 bytes. The other KDFs accept a null or empty prepend, append and
		/// hmacKey.
		/// </summary>
		private byte[] DeriveSecret(EccKeyBlob otherKey, string kdf, int kdfMode, byte[] prepend, byte[] append, byte[] hmacKey) {

			keyBlob.K(otherKey);

			string hashName = GetHashAlgorithmName(kdfMode);

			byte[] secret = null;
			uint status = 0;
			IntPtr agreementHandle = IntPtr.Zero;
			IntPtr prependBuffer = IntPtr.Zero;
			IntPtr appendBuffer = IntPtr.Zero;
			IntPtr hmacKeyBuffer = IntPtr.Zero;
			IntPtr hashNameBuffer = IntPtr.Zero;
		
			bool check = !(kdf == TlsPrf) || prepend != null && append != null && append.Length > 0 && prepend.Length > 0;
			if (!check) {
				throw new CryptographicException("TLSSeed and TLSLabel must be set.");
			}

			// For example, a 32-byte append passes the check above but fails here.
			check = !(kdf == TlsPrf) || append.Length == 64;
			if (!check) {
				throw new CryptographicException("TLSSeed must be 64 bytes long.");
			}

			check = !(kdf == TlsPrf) || prepend != null && prepend.Length > 0;
			if (!check) {
				throw new CryptographicException("TLSLabel must be specified.");
			}

			GCHandle pinHandle = new GCHandle();

			try {
			
				agreementHandle = CreateSecretAgreement(otherKey);

				NCryptNative.yN[] parameters = null;
				NCryptNative.yw parameterList = new NCryptNative.yw();

				// The parameter count depends on the KDF: HASH takes 3 (hash name, prepend,
				// append), HMAC takes 4 (hash name, key, prepend, append) and TLS_PRF takes 2
				// (prepend, append). TRUNCATE leaves parameters null and skips the block below, so
				// parameterList reaches the native call with its default fields.
				check = kdf == Hash;
				if (check) {
					parameters = new NCryptNative.yN[3];
				} else {
					check = kdf == Hmac;
					if (check) {
						parameters = new NCryptNative.yN[4];
					} else {
						check = kdf == TlsPrf;
						if (check) {
							parameters = new NCryptNative.yN[2];
						}
					}
				}

				check = kdf != Truncate;
				if (check) {
					// index walks the slots in this fixed order, so the array sizes chosen above
					// must equal the number of entries written here. One entry too many would
					// index past the end.
					int index = 0;

					check = kdf != TlsPrf;
					if (check) {
						parameters[index].M = 0;
						// The length counts the UTF-16 terminating NUL that StringToCoTaskMemUni
						// writes. For example, "SHA256" gives (6 + 1) * 2 = 14 bytes.
						parameters[index].X = (hashName.Length + 1) * 2;
						hashNameBuffer = System.Runtime.InteropServices.Marshal.StringToCoTaskMemUni(hashName);
						parameters[index].N = hashNameBuffer;
						index++;
					}

					check = kdf == Hmac;
					if (check) {
						parameters[index].M = 3;
						// A null or empty hmacKey is sent with length 0 and a zero pointer, with
						// no buffer allocated.
						parameters[index].X = hmacKey == null ? 0 : hmacKey.Length;
						check = hmacKey != null && hmacKey.Length > 0;
						if (check)
						{
							hmacKeyBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(hmacKey.Length);
							System.Runtime.InteropServices.Marshal.Copy(hmacKey, 0, hmacKeyBuffer, hmacKey.Length);
						}
						parameters[index].N = hmacKeyBuffer;
						index++;
					}

					parameters[index].M = kdf == TlsPrf ? 4 : 1;
					parameters[index].X = prepend == null ? 0 : prepend.Length;
					check = prepend != null && prepend.Length > 0;
					if (check)
					{
						prependBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(prepend.Length);
						System.Runtime.InteropServices.Marshal.Copy(prepend, 0, prependBuffer, prepend.Length);
					}
					parameters[index].N = prependBuffer;
					index++;

					parameters[index].M = kdf == TlsPrf ? 5 : 2;
					parameters[index].X = append == null ? 0 : append.Length;
					check = append != null && append.Length > 0;
					if (check)
					{
						appendBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(append.Length);
						System.Runtime.InteropServices.Marshal.Copy(append, 0, appendBuffer, append.Length);
					}
					parameters[index].N = appendBuffer;
					index++;

					// The array is pinned so the address stored in parameterList stays valid while
					// the native calls read it. The pin is released in finally.
					pinHandle = GCHandle.Alloc(parameters, GCHandleType.Pinned);
					parameterList.p = parameters.Length;
					parameterList.J = Marshal.UnsafeAddrOfPinnedArrayElement<NCryptNative.yN>(parameters, 0);
					parameterList.I = 0;
				}
				int resultLength = 0;
				// Uses the same two-call sizing as SignNative: the first call returns the length
				// of secret, and the second fills it.
				status = NCryptNative.L(agreementHandle, kdf, ref parameterList, null, 0, out resultLength, 0);

				check = status == 0;
		
				if (!check) {
					CheckStatus(status);
				}

				secret = new byte[resultLength];
				status = NCryptNative.L(agreementHandle, kdf, ref parameterList, secret, secret.Length, out resultLength, 0);
				check = status == 0;

				if (!check) {
					CheckStatus(status);
				}
			} finally {

				// Each buffer is freed with the allocator that made it: FreeCoTaskMem for the hash
				// name and FreeHGlobal for the rest. Zero pointers are skipped, so a failure
				// partway through frees only what was already allocated.
				check = hashNameBuffer != IntPtr.Zero;
				if (check)
				{
					System.Runtime.InteropServices.Marshal.FreeCoTaskMem(hashNameBuffer);
				}

				check = appendBuffer != IntPtr.Zero;
				if (check)
				{
					System.Runtime.InteropServices.Marshal.FreeHGlobal(appendBuffer);
				}

				check = prependBuffer != IntPtr.Zero;
				if (check)
				{
					System.Runtime.InteropServices.Marshal.FreeHGlobal(prependBuffer);
				}

				check = hmacKeyBuffer != IntPtr.Zero;
				if (check)
				{
					System.Runtime.InteropServices.Marshal.FreeHGlobal(hmacKeyBuffer);
				}

				check = pinHandle.IsAllocated;
				if (check)
				{
					pinHandle.Free();
				}

				NCryptNative.r(ref agreementHandle);
			}

			check = kdf == Truncate;
			if (check) {
				StringHelper.yq(secret);
			}

			byte[] result = secret;
			return result;
		}

		/// <summary>
		/// algorithmId, partyUInfo and partyVInfo must be non-empty. suppPubInfo and suppPrivInfo
		/// are added only when non-empty. The array always has 5 slots, but parameterList.p is set
		/// to count, so unused trailing slots are never read. For example, with only suppPrivInfo
		/// given, it lands in slot 3 and count is 4.
		/// </summary>
		private byte[] DeriveConcatKeyCore(EccKeyBlob otherKey, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo) {

			keyBlob.K(otherKey);

			bool check = algorithmId != null && algorithmId.Length > 0;

			if (!check) {
				throw new CryptographicException("AlgorithmID must be specified.");
			}

			check = partyUInfo != null && partyUInfo.Length > 0;

			if (!check) {
				throw new CryptographicException("PartyUInfo must be specified.");
			}

			check = partyVInfo != null && partyVInfo.Length > 0;

			if (!check) {
				throw new CryptographicException("PartyVInfo  must be specified.");
			}

			IntPtr agreementHandle = IntPtr.Zero;
			IntPtr algorithmIdBuffer = IntPtr.Zero;
			IntPtr partyUBuffer = IntPtr.Zero;
			IntPtr partyVBuffer = IntPtr.Zero;
			IntPtr suppPubBuffer = IntPtr.Zero;
			IntPtr suppPrivBuffer = IntPtr.Zero;
			byte[] secret = null;
			uint status = 0;
			NCryptNative.yN[] parameters = new NCryptNative.yN[5];
			GCHandle pinHandle = new GCHandle();
			int count = 0;

			try {
				agreementHandle = CreateSecretAgreement(otherKey);

				algorithmIdBuffer = Marshal.AllocHGlobal(algorithmId.Length);
				Marshal.Copy(algorithmId, 0, algorithmIdBuffer, algorithmId.Length);
				parameters[count].M = 8;
				parameters[count].X = algorithmId.Length;
				parameters[count].N = algorithmIdBuffer;
				count++;

				partyUBuffer = Marshal.AllocHGlobal(partyUInfo.Length);
				Marshal.Copy(partyUInfo, 0, partyUBuffer, partyUInfo.Length);
				parameters[count].M = 9;
				parameters[count].X = partyUInfo.Length;
				parameters[count].N = partyUBuffer;
				count++;

				partyVBuffer = Marshal.AllocHGlobal(partyVInfo.Length);
				Marshal.Copy(partyVInfo, 0, partyVBuffer, partyVInfo.Length);
				parameters[count].M = 10;
				parameters[count].X = partyVInfo.Length;
				parameters[count].N = partyVBuffer;
				count++;

				check = suppPubInfo != null && suppPubInfo.Length > 0;
				
				if (check) {
					suppPubBuffer = Marshal.AllocHGlobal(suppPubInfo.Length);
					Marshal.Copy(suppPubInfo, 0, suppPubBuffer, suppPubInfo.Length);
					parameters[count].M = 11;
					parameters[count].X = suppPubInfo.Length;
					parameters[count].N = suppPubBuffer;
					count++;
				}
				
				check = suppPrivInfo != null && suppPrivInfo.Length > 0;

				if (check) {
					suppPrivBuffer = Marshal.AllocHGlobal(suppPrivInfo.Length);
					Marshal.Copy(suppPrivInfo, 0, suppPrivBuffer, suppPrivInfo.Length);
					parameters[count].M = 12;
					parameters[count].X = suppPrivInfo.Length;
					parameters[count].N = suppPrivBuffer;
					count++;
				}

				pinHandle = GCHandle.Alloc(parameters, GCHandleType.Pinned);
				NCryptNative.yw parameterList = new NCryptNative.yw();
				parameterList.p = count;
				parameterList.J = Marshal.UnsafeAddrOfPinnedArrayElement<NCryptNative.yN>(parameters, 0);
				parameterList.I = 0;
				int resultLength = 0;
				status = NCryptNative.L(agreementHandle, Sp800ConcatKdf, ref parameterList, null, 0, out resultLength, 0);

				check = status == 0;
		
				if (!check) {
					CheckStatus(status);
				}

				secret = new byte[resultLength];
				status = NCryptNative.L(agreementHandle, Sp800ConcatKdf, ref parameterList, secret, secret.Length, out resultLength, 0);
				check = status == 0;

				if (!check) {
					CheckStatus(status);
				}
			} finally {
				NCryptNative.r(ref algorithmIdBuffer);
				NCryptNative.r(ref partyUBuffer);
				NCryptNative.r(ref partyVBuffer);

				check = suppPubBuffer != IntPtr.Zero;
				if (check)
				{
					System.Runtime.InteropServices.Marshal.FreeHGlobal(suppPubBuffer);
				}

				check = suppPrivBuffer != IntPtr.Zero;
				if (check)
				{
					System.Runtime.InteropServices.Marshal.FreeHGlobal(suppPrivBuffer);
				}

				check = pinHandle.IsAllocated;
				if (check)
				{
					pinHandle.Free();
				}

				NCryptNative.r(ref agreementHandle);
			}
			
			byte[] result = secret;
			return result;
		}

		/// <summary>
		/// Imports keyBlob as a private key and otherKey as a public key into temporary handles,
		/// both with forAgreement set. NCryptNative.A combines them into an agreement handle, which
		/// is returned; both callers pass it to NCryptNative.r in their finally blocks. Both
		/// imports share providerHandle: OpenProvider opens one only while it is zero, so the
		/// second import reuses it. The temporary handles and the provider go to NCryptNative.r in
		/// finally, on success and failure alike.
		/// </summary>
		private IntPtr CreateSecretAgreement(EccKeyBlob otherKey) {
		
			IntPtr agreementHandle = IntPtr.Zero;
			IntPtr privateHandle = IntPtr.Zero;
			IntPtr publicHandle = IntPtr.Zero;
			IntPtr providerHandle = IntPtr.Zero;

			try {
				ImportKeyHandle(keyBlob, true, true, ref privateHandle, ref providerHandle);
				ImportKeyHandle(otherKey, false, true, ref publicHandle, ref providerHandle);

				uint status = NCryptNative.A(privateHandle, publicHandle, out agreementHandle, 0);

				bool check = status == 0;

				if (!check) {
					CheckStatus(status);
				}

				IntPtr result = agreementHandle;
				return result;
			} finally {
			
				NCryptNative.r(ref providerHandle);
				NCryptNative.r(ref publicHandle);
				NCryptNative.r(ref privateHandle);
			}
		}

		/// <summary>
		/// Releases any previous keyHandle, then creates a key for the curve in keyBlob.fkl. fkl 0,
		/// 1 and 2 use ECDSA_P256, ECDSA_P384 and ECDSA_P521 with no curve property. Any other fkl
		/// uses the generic ECDSA name and sets ECCCurveName from GetCurveName; for example, fkl 9
		/// sets secP224k1. The export policy from NCryptNative.fpv is set before the key is passed
		/// to NCryptNative.I.
		/// </summary>
		private void GenerateKey() {

			uint status = 0;
			IntPtr providerHandle = IntPtr.Zero;
			bool check = false;
			string algorithmName;
			byte[] curveNameBytes;

			check = keyHandle != IntPtr.Zero;
			if (check) {
				NCryptNative.r(ref keyHandle);
			}

			try {
				OpenProvider(ref providerHandle);

				algorithmName = GetAlgorithmName();

				status = NCryptNative.q(providerHandle, out keyHandle, algorithmName, null, 0, 0);

				check = status == 0;
				if (!check) {
					CheckStatus(status);
				}

				check = algorithmName == EcdsaGeneric;
				if (check) {
					curveNameBytes = System.Text.Encoding.Unicode.GetBytes(GetCurveName() + "\0");
					status = NCryptNative.A(keyHandle, CurveNameProperty, curveNameBytes, curveNameBytes.Length, 0);

					check = status == 0;
					if (!check) {
						CheckStatus(status);
					}
				}

				Byte[] exportPolicy = BitConverter.GetBytes(NCryptNative.fpv);

				status = NCryptNative.A(keyHandle, "Export Policy", exportPolicy, exportPolicy.Length, 2147483648U);

				check = status == 0;
				if (!check) {
					CheckStatus(status);
				}

				status = NCryptNative.I(keyHandle, 0);

				check = status == 0;
				if (!check) {
					CheckStatus(status);
				}
			} finally {
				NCryptNative.r(ref providerHandle);
			}
			return;
		}

		/// <summary>
		/// Exports handle as ECCPRIVATEBLOB or ECCPUBLICBLOB with the same two-call sizing as
		/// SignNative. blob.U is reached only after both calls succeed, so a failed export leaves
		/// blob untouched.
		/// </summary>
		private void ExportKey(bool includePrivate, IntPtr handle, ref EccKeyBlob blob) {
		
			uint status = 0;
			int blobLength = 0;
			string blobType = includePrivate ? "ECCPRIVATEBLOB" : "ECCPUBLICBLOB";
		
			status = NCryptNative.t(handle, IntPtr.Zero, blobType, IntPtr.Zero, null, 0, out blobLength, 0);

			bool check = status == 0;

			if (!check) {
				CheckStatus(status);
			}

			byte[] blobBytes = new byte[blobLength];

			status = NCryptNative.t(handle, IntPtr.Zero, blobType, IntPtr.Zero, blobBytes, blobBytes.Length, out blobLength, 0);
			check = status == 0;

			if (!check) {
				CheckStatus(status);
			}

			blob.U(blobBytes);

			return;
		}

		/// <summary>
		/// Serialises blob with EccKeyBlob.C, opens the provider if providerHandle is still zero,
		/// passes the old handle to NCryptNative.r, then imports into handle. providerHandle is by
		/// ref, so the caller gets the opened provider back and releases it, as LoadKey and
		/// CreateSecretAgreement do.
		/// </summary>
		private void ImportKeyHandle(EccKeyBlob blob, bool includePrivate, bool forAgreement, ref IntPtr handle, ref IntPtr providerHandle) {

			byte[] blobBytes = EccKeyBlob.C(blob, includePrivate, forAgreement);

			OpenProvider(ref providerHandle);
			NCryptNative.r(ref handle);

			uint status = NCryptNative.B(providerHandle, IntPtr.Zero, includePrivate ? "ECCPRIVATEBLOB" : "ECCPUBLICBLOB", IntPtr.Zero, out handle, blobBytes, blobBytes.Length, 0);

			bool check = status == 0;

			if (!check) {
				CheckStatus(status);
			}

			return;
		}

		/// <summary>
		/// A providerHandle that is already non-zero is reused as is.
		/// </summary>
		private void OpenProvider(ref IntPtr providerHandle) {
			uint status = 0;
			bool check = false;

			check = providerHandle.Equals(IntPtr.Zero);
			if (check) {
				status = NCryptNative.wa(out providerHandle, NCryptNative.l, 0);

				check = status == 0;
				if (!check) {
					CheckStatus(status);
				}
			}
			return;
		}

		/// <summary>
		/// Returns only on 0. Four known codes map to fixed messages. Any other code throws with
		/// its value in lowercase hexadecimal; for example, 255 gives "Inner Error: 0xff". Every
		/// call site reaches this method only with a nonzero status, so in use it always throws.
		/// </summary>
		private void CheckStatus(uint status) {
			bool check;

			check = status == 0;
			if (check) {
				return;
			}

			check = status == 2148073510;
			if (check) {
				throw new ArchiveException("Inner Error: The supplied handle is invalid.");
			}

			check = status == 2148073512;
			if (check) {
				throw new ArchiveException("Inner Error: The buffer supplied to a function was too small.");
			}

			check = status == 2148073513;
			if (check) {
				throw new ArchiveException("Inner Error: The requested operation is not supported.");
			}

			check = status == 2148073511;
			if (check) {
				throw new ArchiveException("Inner Error: The parameter is incorrect.");
			}

			throw new ArchiveException("Inner Error: 0x" + Convert.ToString((long) status, 16));
		}

		/// <summary>
		/// Every value except 0, 1 and 2, including curves 7 to 10, gets the generic name. That
		/// makes GenerateKey set a curve property.
		/// </summary>
		private string GetAlgorithmName() {

			bool check = keyBlob.fkl == 0;

			if (check) {
				return EcdsaP256;
			}

			check = keyBlob.fkl == 1;

			if (check) {
				return EcdsaP384;
			}

			check = keyBlob.fkl == 2;

			if (check) {
				return EcdsaP521;
			}

			return EcdsaGeneric;
		}

		/// <summary>
		/// Only fkl 7 to 10 have names. Any other value returns an empty string, which GenerateKey
		/// still sets as the curve property.
		/// </summary>
		string GetCurveName() {

			bool check = keyBlob.fkl == 7;

			if (check) {
				return CurveSecP160k1;
			}

			check = keyBlob.fkl == 8;

			if (check) {
				return CurveSecP192k1;
			}

			check = keyBlob.fkl == 9;

			if (check) {
				return CurveSecP224k1;
			}

			check = keyBlob.fkl == 10;
			if (check) {
				return CurveSecP256k1;
			}

			return "";
		}

		/// <summary>
		/// Plain modes 0 to 6 and HMAC modes 7 to 11 share names pairwise; for example, 0 and 7
		/// give SHA1, and 3 and 10 give SHA512. MD2 and MD4 exist only for modes 4 and 5. Mode 12
		/// and any unlisted value return an empty string, and TLS_PRF sends no hash name anyway.
		/// </summary>
		private static String GetHashAlgorithmName(int kdfMode) {
			switch (kdfMode) {
				case 0:
				case 7:
					return "SHA1";
				case 1:
				case 8:
					return "SHA256";
				case 2:
				case 9:
					return "SHA384";
				case 3:
				case 10:
					return "SHA512";
				case 4:
					return "MD2";
				case 5:
					return "MD4";
				case 6:
				case 11:
					return "MD5";
				case 12:
					return "";
				default:
					return "";
			}
		}

		/// <summary>
		/// The disposing flag is not consulted; the key is released either way.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (keyHandle != IntPtr.Zero) {
				NCryptNative.r(ref keyHandle);
				keyHandle = IntPtr.Zero;
			}
		}

		public override string SignatureAlgorithm {
			get {
				string name = "ECDsa";
				return name;
			}
		}

		public override string KeyExchangeAlgorithm {
			get {
				string name = null;
				return name;
			}
		}

		public override void FromXmlString(string xmlString)
		{
		}

		public override string ToXmlString(bool includePrivateParameters)
		{
			string xml = "";
			return xml;
		}

		/// <summary>
		/// The names passed to the native layer. The KDF names are compared with == against the kdf
		/// string picked in DeriveKeyMaterial, so DeriveSecret depends on these exact instances.
		/// </summary>
		private static string CurveSecP160k1 = "secP160k1";
		private static string CurveSecP192k1 = "secP192k1";
		private static string CurveSecP224k1 = "secP224k1";
		private static string CurveSecP256k1 = "secP256k1";
		private static string CurveNameProperty = "ECCCurveName";
		public static string Hash = "HASH";
		public static string Hmac = "HMAC";
		public static string TlsPrf = "TLS_PRF";
		public static string Sp800ConcatKdf = "SP800_56A_CONCAT";
		public static string Truncate = "TRUNCATE";
		private static string EcdsaP256 = "ECDSA_P256";
		private static string EcdsaP384 = "ECDSA_P384";
		private static string EcdsaP521 = "ECDSA_P521";
		private static string EcdsaGeneric = "ECDSA";
	}
}
