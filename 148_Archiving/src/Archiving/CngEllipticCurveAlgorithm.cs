/*
 * Implements the ICngKey elliptic-curve operations on top of one native key handle (hKey) and a
 * parameter object (s_KeyParams) that are kept side by side. Keys arrive through ImportParameters,
 * ImportPrivateKeyHandle or CopyKey; when CopyKey generates a key, CreateCNGKey makes it and
 * LoadCNGBlob exports it back into s_KeyParams. SignCNG, VerifyCNG and key derivation need hKey or
 * s_KeyParams to be set first. Derivation builds a temporary shared-secret handle with
 * CreateSecret, fills a pinned array of NCryptBuffer entries, and calls CNP.u twice: first for the
 * size, then for the bytes. Native status codes pass through SafeThrow, and EdDSA, X25519 and X448
 * requests throw.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Archiving {
	
	internal sealed class CngEllipticCurveAlgorithm : AsymmetricAlgorithm, ICngKey {
		#region Fields.
		/// <summary>
		/// Native key used by SignCNG and VerifyCNG, which throw while it is zero. It is passed to
		/// CNP.X before it is replaced, in ReleaseHandles and in Dispose.
		/// </summary>
		nint hKey = IntPtr.Zero;
		/// <summary>
		/// The fcy value on this object selects the algorithm and curve names, and derivation reads
		/// "our" key from it.
		/// </summary>
		EccParameters s_KeyParams = new EccParameters();
		/// <summary>
		/// Passed to EccParameters.t during import; nothing in this class assigns it after
		/// initialization.
		/// </summary>
		bool bValidateParams = false;
		/// <summary>
		/// When set to 1 by SetSignatureFormat, SignCNG passes the signature through
		/// EccParameters.lt; verification instead always converts the incoming signature with
		/// EccParameters.M.
		/// </summary>
		int iSignatureFormat = 0;
		
		/// <summary>
		/// Returned by GetCurveName for fcy values 7 to 10, and set as the ECCCurveName property
		/// when a generic ECDSA key is created.
		/// </summary>
		private static string CurveSecP160k1 = "secP160k1";
		private static string CurveSecP192k1 = "secP192k1";
		private static string CurveSecP224k1 = "secP224k1";
		private static string CurveSecP256k1 = "secP256k1";
		private static string CurveNameProperty = "ECCCurveName";
		
		/// <summary>
		/// Operation strings passed as the derivation algorithm to CNP.u; DeriveKeyMaterial picks
		/// one of the first, second, third or fifth, and DeriveCAVPKeyBytes always uses
		/// ConcatOperation.
		/// </summary>
		public static string HashOperation = "HASH";
		public static string HmacOperation = "HMAC";
		public static string TlsPrfOperation = "TLS_PRF";
		public static string ConcatOperation = "SP800_56A_CONCAT";
		public static string TruncateOperation = "TRUNCATE";
		
		/// <summary>
		/// Chosen by GetCAPITypeName from fcy; only the generic AlgorithmEcdsa name makes
		/// CreateCNGKey set a curve name property.
		/// </summary>
		private static string AlgorithmEcdsaP256 = "ECDSA_P256";
		private static string AlgorithmEcdsaP384 = "ECDSA_P384";
		private static string AlgorithmEcdsaP521 = "ECDSA_P521";
		private static string AlgorithmEcdsa = "ECDSA";
		#endregion
		
		#region Constructors.
		public CngEllipticCurveAlgorithm () {
		}
		#endregion
		
		#region Methods.
		public void ImportKey (EccParameters s_Params) // Implementation of ICngKey.ImportKey(EccParameters)
		{
			ImportParameters(s_Params);
		}
		
		/// <summary>
		/// Unlike Dispose, this also calls zQ on s_KeyParams, so both the handle and the parameter
		/// object are affected.
		/// </summary>
		public void ReleaseHandles () // Implementation of ICngKey.ReleaseHandles()
		{
			if (hKey != IntPtr.Zero) {
				CNP.X(ref hKey);
			}
			
			s_KeyParams.zQ();
		}
		
		public EccParameters GetCngKey () // Implementation of ICngKey.GetCngKey()
		{
			return s_KeyParams;
		}
		
		/// <summary>
		/// The curve is stored first, so a key that CopyKey generates uses this curve.
		/// </summary>
		public EccParameters CreateKeyForCurve (int iCurveKey) // Implementation of ICngKey.CreateKeyForCurve(int)
		{
			s_KeyParams.fcy = iCurveKey;
			
			return CopyKey(true);
		}
		
		public byte [] SignHash (byte [] rgbHash) // Implementation of ICngKey.SignHash(byte [])
		{
			return SignHashCore(rgbHash);
		}
		
		public bool VerifySignature (byte [] rgbHash, byte [] rgbSignature) // Implementation of ICngKey.VerifySignature(byte [], byte [])
		{
			return VerifySignatureCore(rgbHash, rgbSignature);
		}
		
		public byte [] SignEdDsa (byte [] rgbHash, bool bEdDSA, byte [] aContext) // Implementation of ICngKey.SignEdDsa(byte [], bool, byte [])
		{
			throw new CryptographicException("EdDSA CNG Unsupported");
		}
		
		public bool VerifyEdDsa (byte [] rgbHash, byte [] rgbSignature, bool bEdDSA, byte [] aContext) // Implementation of ICngKey.VerifyEdDsa(byte [], byte [], bool, byte [])
		{
			throw new CryptographicException("EdDSA CNG Unsupported");
		}
		
		public void SetSignatureFormat (int iCoordFormat) // Implementation of ICngKey.SetSignatureFormat(int)
		{
			iSignatureFormat = iCoordFormat;
		}
		
		/// <summary>
		/// Only records the curve; no key is generated until CopyKey runs.
		/// </summary>
		public void SetCurve (int iCurveKey)
		{
			s_KeyParams.fcy = iCurveKey;
		}
		
		public EccParameters CopyKey (bool bIncludePrivate)
		{
			// A native key is generated and its private blob loaded into s_KeyParams only when
			// zC() is false and dmg() is true; if zC() is false and dmg() is false, this throws.
			if (s_KeyParams.zC() == false) {
				if (s_KeyParams.dmg()) {
					CreateCNGKey();
					LoadCNGBlob(true, hKey, ref s_KeyParams);
				} else {
					throw new EdiException("Cannot create key with CNG.");
				}
			}
			
			// The caller gets a new EccParameters filled by A from s_KeyParams with
			// bIncludePrivate, never s_KeyParams itself.
			EccParameters s_Copy = new EccParameters();
			s_Copy.A(s_KeyParams, bIncludePrivate);
			
			return s_Copy;
		}
		
		public void ImportPrivateKeyHandle (nint hSourceKey, string sKeyID)
		{
			nint hECCKey = IntPtr.Zero;
			nint hECCTemporaryKey = IntPtr.Zero;
			int iPolicy = 0;
			bool bWasPersisted = false;
			uint i_Error = 0;
			
			// Ensure that the key is not freed when Clear or Finalize are called.
			if (hKey != IntPtr.Zero) {
				CNP.X(ref hKey);
				hKey = IntPtr.Zero;
			}
			
			// CNM.C yields a handle, a policy value and a persisted flag. A false return throws
			// before hKey is touched again, though any earlier hKey has already been passed to
			// CNP.X.
			if (CNM.C(hSourceKey, 65536, IntPtr.Zero, ref hECCKey, ref iPolicy, ref bWasPersisted) == false) {
				throw new EdiException("Inner Error: Cannot acquire this non-exportable private key");
			}
			
			// Policy -1 adopts the acquired handle as hKey directly. Policies 1 and 2 have CNP.e
			// produce hKey from it, calling CNM.Bv on the acquired handle afterwards when it was
			// persisted. Any other policy throws.
			if (iPolicy == -1) {
				// If the key is not exportable then key is created directly from the persisted handle.
				hKey = hECCKey;
			} else {
				if (iPolicy == 2 || iPolicy == 1) {
					i_Error = CNP.e(ref hECCTemporaryKey, ref hKey, hECCKey, IntPtr.Zero, iPolicy, 0);
					
					if (i_Error != 0) {
						SafeThrow(i_Error);
					}
					
					if (bWasPersisted) {
						CNM.Bv(hECCKey, 0);
					}
				} else {
					throw new EdiException("Inner Error: Unsupported private key handle");
				}
			}
			
			// A null sKeyID throws NullReferenceException here. Otherwise the id is stored as
			// null-terminated UTF-16, so "ab" becomes 6 bytes.
			if (sKeyID.Length > 0) {
				byte [] aKeyIDBytes = Encoding.Unicode.GetBytes(sKeyID + "\0");
				i_Error = CNP.O(hKey, CNP.fik, aKeyIDBytes, aKeyIDBytes.Length, 0);
				
				if (i_Error != 0) {
					SafeThrow(i_Error);
				}
			}
			
			// The private blob is tried first; if that raises EdiException, the public blob is
			// loaded instead, and a second failure propagates to the caller.
			try {
				LoadCNGBlob(true, hKey, ref s_KeyParams);
			} catch (EdiException) {
				try {
					LoadCNGBlob(false, hKey, ref s_KeyParams);
				} catch (EdiException s_E2) {
					throw s_E2;
				}
			}
		}
		
		public void ImportParameters (EccParameters s_Params)
		{
			// Parameters that fail t(bValidateParams) are rejected before s_KeyParams is
			// overwritten, so an invalid import leaves the previous parameters in place.
			if (s_Params.t(bValidateParams) == false) {
				throw new CryptographicException("Specified ECC parameters are invalid.");
			}
			
			s_KeyParams.A(s_Params, true);
			
			{
				nint hProvider = IntPtr.Zero;
				
				// zJ() decides whether a private or public blob is imported into hKey. The
				// provider opened for the import is only needed during this call, so it is passed
				// to CNP.X right away.
				ImportKeyBlob(s_KeyParams, s_Params.zJ(), false, ref hKey, ref hProvider);
				
				CNP.X(ref hProvider);
			}
		}
		
		public byte [] SignHashCore (byte [] rgbHash)
		{
			byte [] rgbResult = null;
			
			// Checks run in a fixed order: an EdDSA-style key first, then a null hash, then
			// missing i or g on the stored parameters. Only after all three pass is the native key
			// used.
			if (s_KeyParams.dmd()) {
				throw new EdiException("EdDSA is not available in CNG.");
			}
			
			if (rgbHash == null) {
				throw new ArgumentNullException("rgbHash");
			}
			
			if (s_KeyParams.i == null || s_KeyParams.g == null) {
				throw new CryptographicException("Specified ECC parameters are invalid.");
			}
			
			rgbResult = SignCNG(rgbHash);
			
			return rgbResult;
		}
		
		public bool VerifySignatureCore (byte [] rgbHash, byte [] rgbSignature)
		{
			bool bResult = false;
			
			if (s_KeyParams.dmd()) {
				throw new EdiException("EdDSA is not available in CNG.");
			}
			
			if (rgbHash == null) {
				throw new ArgumentNullException("rgbHash");
			}
			
			// Verification adds a null-signature check but otherwise rejects in the same order as
			// signing.
			if (rgbSignature == null) {
				throw new ArgumentNullException("rgbSignature");
			}
			
			if (s_KeyParams.i == null || s_KeyParams.g == null) {
				throw new CryptographicException("Specified ECC parameters are invalid.");
			}
			
			bResult = VerifyCNG(rgbHash, rgbSignature);
			
			return bResult;
		}
		
		public byte [] DeriveKeyMaterial (EccParameters s_Params, int eECKDFType, byte [] aTLSLabel, byte [] aTLSSeed, byte [] aContext) // Implementation of ICngKey.DeriveKeyMaterial(EccParameters, int, byte [], byte [], byte [])
		{
			string s_DerivationAlgorithm;
			byte [] rgbResult;
			
			if (s_KeyParams.zp() || s_KeyParams.zv()) {
				throw new CryptographicException("X25519/X448 is not supported by CNG.");
			}
			
			s_DerivationAlgorithm = HashOperation;
			
			// Type numbers 7 to 11 select HMAC, 12 selects TLS_PRF and 99 selects TRUNCATE; every
			// other value, including negatives, stays HASH. For example, 8 gives HMAC, and
			// GetStringHashAlgorithm(8) then supplies "SHA256".
			if (eECKDFType >= 7 && eECKDFType <= 11) {
				s_DerivationAlgorithm = HmacOperation;
			} else
			if (eECKDFType == 12) {
				s_DerivationAlgorithm = TlsPrfOperation;
			} else
			if (eECKDFType == 99) {
				s_DerivationAlgorithm = TruncateOperation;
			}
			
			rgbResult = DerivedKeyBytes(s_Params, s_DerivationAlgorithm, eECKDFType, aTLSLabel, aTLSSeed, aContext);
			
			return rgbResult;
		}
		
		public byte [] DeriveConcatKdf (EccParameters s_Params, string s_KDF, byte [] aAlgorithmID, byte [] aPartyUInfo, byte [] aPartyVInfo, byte [] aSuppPubInfo, byte [] aSuppPrivInfo) // Implementation of ICngKey.DeriveConcatKdf(EccParameters, string, byte [], byte [], byte [], byte [], byte [])
		{
			// The concat derivation always runs through DeriveCAVPKeyBytes with ConcatOperation.
			byte [] rgbResult = DeriveCAVPKeyBytes(s_Params, aAlgorithmID, aPartyUInfo, aPartyVInfo, aSuppPubInfo, aSuppPrivInfo);
			
			return rgbResult;
		}
		
		byte [] SignCNG (byte [] rgbHash)
		{
			byte [] rgbResult = null;
			uint i_Error = 0;
			int iSignatureLength = 0;
			
			if (hKey == IntPtr.Zero) {
				throw new EdiException("Specified ECC keys are invalid.");
			}
			
			// The first call passes a null buffer to learn the signature length; the second fills
			// a buffer of exactly that size.
			i_Error = CNP.D(hKey, IntPtr.Zero, rgbHash, rgbHash.Length, null, 0, out iSignatureLength, 0);
			
			if (i_Error != 0) {
				SafeThrow(i_Error);
			}
			
			rgbResult = new byte[iSignatureLength];
			
			i_Error = CNP.D(hKey, IntPtr.Zero, rgbHash, rgbHash.Length, rgbResult, rgbResult.Length, out iSignatureLength, 0);
			
			if (i_Error != 0) {
				SafeThrow(i_Error);
			}
			
			if (iSignatureFormat == 1) {
				rgbResult = EccParameters.lt(rgbResult);
			}
			
			return rgbResult;
		}
		
		bool VerifyCNG (byte [] rgbHash, byte [] rgbSignature)
		{
			uint i_Error;
			bool bResult;
			
			if (hKey == IntPtr.Zero) {
				throw new EdiException("Specified ECC keys are invalid.");
			}
			
			// Any nonzero status from CNP.P yields false instead of an exception, so a malformed
			// signature and a wrong signature both just fail to verify.
			rgbSignature = EccParameters.M(rgbSignature, s_KeyParams.fcy);
			
			i_Error = CNP.P(hKey, IntPtr.Zero, rgbHash, rgbHash.Length, rgbSignature, rgbSignature.Length, 0);
			
			bResult = (i_Error == 0);
			
			return bResult;
		}
		
		byte [] DerivedKeyBytes (EccParameters s_Params, string s_KDF, int eECKDFType, byte [] aTLSLabel, byte [] aTLSSeed, byte [] aContext)
		{
			// s_KeyParams.O receives the peer parameters before any input checks, so it runs even
			// when the TLS checks below throw.
			s_KeyParams.O(s_Params);
			
			if (s_KDF == TlsPrfOperation && (aTLSLabel == null || aTLSSeed == null || aTLSSeed.Length == 0 || aTLSLabel.Length == 0)) {
				throw new CryptographicException("TLSSeed and TLSLabel must be set.");
			}
			
			// TLS_PRF needs a non-empty label and a seed of exactly 64 bytes; a 32-byte seed
			// throws here.
			if (s_KDF == TlsPrfOperation && aTLSSeed.Length != 64) {
				throw new CryptographicException("TLSSeed must be 64 bytes long.");
			}
			
			if (s_KDF == TlsPrfOperation && (aTLSLabel == null || aTLSLabel.Length <= 0)) {
				throw new CryptographicException("TLSLabel must be specified.");
			}
			
			string sHashAlgo = GetStringHashAlgorithm(eECKDFType);
			byte [] rgbResult = null;
			uint i_Error = 0;
			nint hSecret = IntPtr.Zero;
			nint hLabelBuffer = IntPtr.Zero;
			nint hSeed = IntPtr.Zero;
			nint hHmacKeyBuffer = IntPtr.Zero;
			nint hHashNameBuffer = IntPtr.Zero;
			GCHandle gHandle = new GCHandle();
			
			try {
				hSecret = CreateSecret(s_Params);
				ICngNativeMethods.NCryptBuffer [] aParams = null;
				ICngNativeMethods.NCryptBufferDesc s_SD_Params = new ICngNativeMethods.NCryptBufferDesc();
				
				// The array size must equal the number of entries filled below. HASH uses 3 (hash
				// name, label, seed), HMAC uses 4 (hash name, context, label, seed) and TLS_PRF
				// uses 2 (label, seed). TRUNCATE allocates none and leaves the descriptor at its
				// default values.
				if (s_KDF == HashOperation) {
					aParams = new ICngNativeMethods.NCryptBuffer[3];
				} else
				if (s_KDF == HmacOperation) {
					aParams = new ICngNativeMethods.NCryptBuffer[4];
				} else
				if (s_KDF == TlsPrfOperation) {
					aParams = new ICngNativeMethods.NCryptBuffer[2];
				}
				
				if (s_KDF != TruncateOperation) {
					int iArrayIndex = 0;
					
					if (s_KDF != TlsPrfOperation) {
						aParams[iArrayIndex].w = 0;
						// The length counts UTF-16 bytes plus a terminator; "SHA256" gives (6 + 1)
						// * 2 = 14 bytes.
						aParams[iArrayIndex].q = (sHashAlgo.Length + 1) * 2;
						hHashNameBuffer = Marshal.StringToCoTaskMemUni(sHashAlgo);
						aParams[iArrayIndex].Y = hHashNameBuffer;
						
						iArrayIndex++;
					}
					
					if (s_KDF == HmacOperation) {
						aParams[iArrayIndex].w = 3;
						// A null or empty context is still listed, with length 0 and a zero
						// pointer; the same holds for the label and seed entries below.
						aParams[iArrayIndex].q = (aContext == null ? 0 : aContext.Length);
						
						if (aContext != null && aContext.Length > 0) {
							hHmacKeyBuffer = Marshal.AllocHGlobal(aContext.Length);
							Marshal.Copy(aContext, 0, hHmacKeyBuffer, aContext.Length);
						}
						
						aParams[iArrayIndex].Y = hHmacKeyBuffer;
						iArrayIndex++;
					}
					
					// The same two slots carry different type numbers: 4 and 5 for TLS_PRF, 1 and
					// 2 for the other modes.
					aParams[iArrayIndex].w = s_KDF == TlsPrfOperation ? 4 : 1;
					aParams[iArrayIndex].q = (aTLSLabel == null ? 0 : aTLSLabel.Length);
					
					if (aTLSLabel != null && aTLSLabel.Length > 0) {
						hLabelBuffer = Marshal.AllocHGlobal(aTLSLabel.Length);
						Marshal.Copy(aTLSLabel, 0, hLabelBuffer, aTLSLabel.Length);
					}
					
					aParams[iArrayIndex].Y = hLabelBuffer;
					iArrayIndex++;
					
					aParams[iArrayIndex].w = s_KDF == TlsPrfOperation ? 5 : 2;
					aParams[iArrayIndex].q = (aTLSSeed == null ? 0 : aTLSSeed.Length);
					
					if (aTLSSeed != null && aTLSSeed.Length > 0) {
						hSeed = Marshal.AllocHGlobal(aTLSSeed.Length);
						Marshal.Copy(aTLSSeed, 0, hSeed, aTLSSeed.Length);
					}
					
					aParams[iArrayIndex].Y = hSeed;
					iArrayIndex++;
					
					// The array is pinned so the address stored in the descriptor stays valid
					// while CNP.u reads it; the pin is released in the finally block.
					gHandle = GCHandle.Alloc(aParams, GCHandleType.Pinned);
					s_SD_Params.d = aParams.Length;
					s_SD_Params.fim = Marshal.UnsafeAddrOfPinnedArrayElement(aParams, 0);
					s_SD_Params.m = 0;
				}
				
				int iOutLength = 0;
				// The size query and the fill call must use the same descriptor, since the native
				// side reads the buffers both times.
				i_Error = CNP.u(hSecret, s_KDF, ref s_SD_Params, null, 0, out iOutLength, 0);
				
				if (i_Error != 0) {
					SafeThrow(i_Error);
				}
				
				rgbResult = new byte[iOutLength];
				i_Error = CNP.u(hSecret, s_KDF, ref s_SD_Params, rgbResult, rgbResult.Length, out iOutLength, 0);
				
				if (i_Error != 0) {
					SafeThrow(i_Error);
				}
			} finally {
				if (hHashNameBuffer != IntPtr.Zero) {
					Marshal.FreeCoTaskMem(hHashNameBuffer);
				}
				
				if (hSeed != IntPtr.Zero) {
					Marshal.FreeHGlobal(hSeed);
				}
				
				if (hLabelBuffer != IntPtr.Zero) {
					Marshal.FreeHGlobal(hLabelBuffer);
				}
				
				if (hHmacKeyBuffer != IntPtr.Zero) {
					Marshal.FreeHGlobal(hHmacKeyBuffer);
				}
				
				if (gHandle.IsAllocated) {
					gHandle.Free();
				}
				
				CNP.X(ref hSecret);
			}
			
			// Only the TRUNCATE result is passed through ByteConverter.wB before it is returned.
			if (s_KDF == TruncateOperation) {
				ByteConverter.wB(rgbResult);
			}
			
			return rgbResult;
		}
		
		byte [] DeriveCAVPKeyBytes (EccParameters s_Params, byte [] aAlgorithmID, byte [] aPartyUInfo, byte [] aPartyVInfo, byte [] aSuppPubInfo, byte [] aSuppPrivInfo)
		{
			s_KeyParams.O(s_Params);
			
			// AlgorithmID, PartyUInfo and PartyVInfo are required and non-empty; the two
			// supplementary inputs are optional.
			if (aAlgorithmID == null || aAlgorithmID.Length <= 0) {
				throw new CryptographicException("AlgorithmID must be specified.");
			}
			
			if (aPartyUInfo == null || aPartyUInfo.Length <= 0) {
				throw new CryptographicException("PartyUInfo must be specified.");
			}
			
			if (aPartyVInfo == null || aPartyVInfo.Length <= 0) {
				throw new CryptographicException("PartyVInfo  must be specified.");
			}
			nint hSecret = IntPtr.Zero;
			nint hAlgorithmID = IntPtr.Zero;
			nint hPartyUInfo = IntPtr.Zero;
			nint hPartyVInfo = IntPtr.Zero;
			nint hSuppPubInfo = IntPtr.Zero;
			nint hSuppPrivInfo = IntPtr.Zero;
			byte [] rgbResult = null;
			uint i_Error = 0;
			ICngNativeMethods.NCryptBuffer [] aParams = new ICngNativeMethods.NCryptBuffer[5];
			GCHandle gHandle = new GCHandle();
			int iArrayIndex = 0;
			
			try {
				hSecret = CreateSecret(s_Params);
				hAlgorithmID = Marshal.AllocHGlobal(aAlgorithmID.Length);
				Marshal.Copy(aAlgorithmID, 0, hAlgorithmID, aAlgorithmID.Length);
				aParams[iArrayIndex].w = 8;
				aParams[iArrayIndex].q = aAlgorithmID.Length;
				aParams[iArrayIndex].Y = hAlgorithmID;
				iArrayIndex++;
				hPartyUInfo = Marshal.AllocHGlobal(aPartyUInfo.Length);
				Marshal.Copy(aPartyUInfo, 0, hPartyUInfo, aPartyUInfo.Length);
				aParams[iArrayIndex].w = 9;
				aParams[iArrayIndex].q = aPartyUInfo.Length;
				aParams[iArrayIndex].Y = hPartyUInfo;
				iArrayIndex++;
				hPartyVInfo = Marshal.AllocHGlobal(aPartyVInfo.Length);
				Marshal.Copy(aPartyVInfo, 0, hPartyVInfo, aPartyVInfo.Length);
				aParams[iArrayIndex].w = 10;
				aParams[iArrayIndex].q = aPartyVInfo.Length;
				aParams[iArrayIndex].Y = hPartyVInfo;
				iArrayIndex++;
				
				// Optional entries are only appended when non-empty, so the descriptor count is
				// iArrayIndex (3 to 5) rather than the array length. With only SuppPubInfo given,
				// the count is 4 and the fifth slot is never read.
				if (aSuppPubInfo != null && aSuppPubInfo.Length > 0) {
					hSuppPubInfo = Marshal.AllocHGlobal(aSuppPubInfo.Length);
					Marshal.Copy(aSuppPubInfo, 0, hSuppPubInfo, aSuppPubInfo.Length);
					aParams[iArrayIndex].w = 11;
					aParams[iArrayIndex].q = aSuppPubInfo.Length;
					aParams[iArrayIndex].Y = hSuppPubInfo;
					iArrayIndex++;
				}
				
				// Supplementary private information.
				if (aSuppPrivInfo != null && aSuppPrivInfo.Length > 0) {
					hSuppPrivInfo = Marshal.AllocHGlobal(aSuppPrivInfo.Length);
					Marshal.Copy(aSuppPrivInfo, 0, hSuppPrivInfo, aSuppPrivInfo.Length);
					aParams[iArrayIndex].w = 12;
					aParams[iArrayIndex].q = aSuppPrivInfo.Length;
					aParams[iArrayIndex].Y = hSuppPrivInfo;
					iArrayIndex++;
				}
				
				gHandle = GCHandle.Alloc(aParams, GCHandleType.Pinned);
				ICngNativeMethods.NCryptBufferDesc s_SD_Params = new ICngNativeMethods.NCryptBufferDesc();
				s_SD_Params.d = iArrayIndex;
				s_SD_Params.fim = Marshal.UnsafeAddrOfPinnedArrayElement(aParams, 0);
				s_SD_Params.m = 0;
				int iOutLength = 0;
				i_Error = CNP.u(hSecret, ConcatOperation, ref s_SD_Params, null, 0, out iOutLength, 0);
				
				if (i_Error != 0) {
					SafeThrow(i_Error);
				}
				
				rgbResult = new byte[iOutLength];
				i_Error = CNP.u(hSecret, ConcatOperation, ref s_SD_Params, rgbResult, rgbResult.Length, out iOutLength, 0);
				
				if (i_Error != 0) {
					SafeThrow(i_Error);
				}
			} finally {
				// The finally block runs even when SafeThrow raises, so every buffer, the pin and
				// the secret handle are handled on both success and failure.
				CNP.X(ref hAlgorithmID);
				CNP.X(ref hPartyUInfo);
				CNP.X(ref hPartyVInfo);
				
				if (hSuppPubInfo != IntPtr.Zero) {
					Marshal.FreeHGlobal(hSuppPubInfo);
				}
				
				if (hSuppPrivInfo != IntPtr.Zero) {
					Marshal.FreeHGlobal(hSuppPrivInfo);
				}
				
				if (gHandle.IsAllocated) {
					gHandle.Free();
				}
				
				CNP.X(ref hSecret);
			}
			
			return rgbResult;
		}
		
		/// <summary>
		/// Both keys are imported with bAttachKey set. Because OpenProvider only opens a provider
		/// while the handle is zero, the second import reuses the first one's provider. The two key
		/// handles and the provider are passed to CNP.X in finally, but the agreement handle is
		/// returned, and each caller passes it to CNP.X when done.
		/// </summary>
		nint CreateSecret (EccParameters s_Params)
		{
			nint hAgreement = IntPtr.Zero;
			nint hOurKey = IntPtr.Zero;
			nint hTheirKey = IntPtr.Zero;
			nint hProvider = IntPtr.Zero;
			uint i_Error = 0;
			nint hOurECCKey = IntPtr.Zero;
			
			try {
				// Import "our" key from our key parameters.
				ImportKeyBlob(s_KeyParams, true, true, ref hOurKey, ref hProvider);
				
				// Import "their" public key.
				ImportKeyBlob(s_Params, false, true, ref hTheirKey, ref hProvider);
				
				// Create "our" secret agreement from our private key and "their" public key.
				i_Error = CNP.y(hOurKey, hTheirKey, out hAgreement, 0);
				
				if (i_Error != 0) {
					SafeThrow(i_Error);
				}
				
				hOurECCKey = hAgreement;
			} finally {
				CNP.X(ref hProvider);
				CNP.X(ref hTheirKey);
				CNP.X(ref hOurKey);
			}
			
			return hOurECCKey;
		}
		
		/// <summary>
		/// Generates a new persistent-handle key for the curve in s_KeyParams. The steps are:
		/// create with the algorithm name, set the curve name for the generic algorithm, set the
		/// export policy from CNP.fij, then call CNP.r. The provider is passed to CNP.X afterwards.
		/// </summary>
		void CreateCNGKey ()
		{
			uint i_Error = 0;
			nint hProvider = IntPtr.Zero;
			string sAlgorithmName;
			
			// Ensure that the key is not freed when Clear or Finalize are called.
			if (hKey != IntPtr.Zero) {
				CNP.X(ref hKey);
			}
			
			try {
				OpenProvider(ref hProvider);
				sAlgorithmName = GetCAPITypeName();
				i_Error = CNP.G(hProvider, out hKey, sAlgorithmName, null, 0, 0);
				
				if (i_Error != 0) {
					SafeThrow(i_Error);
				}
				
				if (sAlgorithmName == AlgorithmEcdsa) {
					byte [] aCurveNameBuffer = Encoding.Unicode.GetBytes(GetCurveName() + "\0");
					i_Error = CNP.O(hKey, CurveNameProperty, aCurveNameBuffer, aCurveNameBuffer.Length, 0);
					
					if (i_Error != 0) {
						SafeThrow(i_Error);
					}
				}
				
				byte [] aExportPolicyBuffer = BitConverter.GetBytes(CNP.fij);
				i_Error = CNP.O(hKey, "Export Policy", aExportPolicyBuffer, aExportPolicyBuffer.Length, 0x80000000);
				
				if (i_Error != 0) {
					SafeThrow(i_Error);
				}
				
				i_Error = CNP.r(hKey, 0);
				
				if (i_Error != 0) {
					SafeThrow(i_Error);
				}
			} finally {
				CNP.X(ref hProvider);
			}
		}
		
		void LoadCNGBlob (bool bPrivateKey, nint hECCKey, ref EccParameters s_Params)
		{
			uint i_Error = 0;
			int i_Bytes = 0;
			// The same two-call pattern as signing: the first export learns the blob size, the
			// second fills it, and s_Params.G then parses the blob.
			string s_Type = bPrivateKey ? "ECCPRIVATEBLOB" : "ECCPUBLICBLOB";
			
			// Get the export blob size.
			i_Error = CNP.p(hECCKey, IntPtr.Zero, s_Type, IntPtr.Zero, null, 0, out i_Bytes, 0);
			
			if (i_Error != 0) {
				SafeThrow(i_Error);
			}
			
			byte [] aBlob = new byte[i_Bytes];
			
			// Export the key blob.
			i_Error = CNP.p(hECCKey, IntPtr.Zero, s_Type, IntPtr.Zero, aBlob, aBlob.Length, out i_Bytes, 0);
			
			if (i_Error != 0) {
				SafeThrow(i_Error);
			}
			
			s_Params.G(aBlob);
		}
		
		void ImportKeyBlob (EccParameters s_Params, bool bPrivateKey, bool bAttachKey, ref nint hECCKey, ref nint hProvider)
		{
			// The blob is built from s_Params before anything else. Any handle already in hECCKey
			// is passed to CNP.X before the import overwrites it.
			byte [] aBlob = EccParameters.w(s_Params, bPrivateKey, bAttachKey);
			OpenProvider(ref hProvider);
			CNP.X(ref hECCKey);
			uint i_Error = CNP.O(hProvider, IntPtr.Zero, bPrivateKey ? "ECCPRIVATEBLOB" : "ECCPUBLICBLOB", IntPtr.Zero, out hECCKey, aBlob, aBlob.Length, 0);
			
			if (i_Error != 0) {
				SafeThrow(i_Error);
			}
		}
		
		void OpenProvider (ref nint hProvider)
		{
			uint i_Error = 0;
			
			// Opens a provider only when the ref is still zero, so callers can share one provider
			// across several imports.
			if (hProvider.Equals(IntPtr.Zero)) {
				i_Error = CNP.b(out hProvider, CNP.fii, 0);
				
				if (i_Error != 0) {
					SafeThrow(i_Error);
				}
			}
		}
		
		void SafeThrow (uint i_Error)
		{
			// Zero is treated as success. Four known codes get readable messages, and any other
			// code is reported in lowercase hex, for example 255 becomes "Inner Error: 0xff".
			if (i_Error == 0) {
				return;
			}
			
			if (i_Error == 2148073510) {
				throw new EdiException("Inner Error: The supplied handle is invalid.");
			}
			
			if (i_Error == 2148073512) {
				throw new EdiException("Inner Error: The buffer supplied to a function was too small.");
			}
			
			if (i_Error == 2148073513) {
				throw new EdiException("Inner Error: The requested operation is not supported.");
			}
			
			if (i_Error == 2148073511) {
				throw new EdiException("Inner Error: The parameter is incorrect.");
			}
			
			throw new EdiException("Inner Error: 0x" + Convert.ToString(i_Error, 16));
		}
		
		string GetCAPITypeName ()
		{
			string sAlgorithmName;
			
			// fcy values 0, 1 and 2 map to fixed-curve algorithm names; every other value falls
			// back to the generic ECDSA name, which then needs a curve name set.
			if (s_KeyParams.fcy == 0) {
				sAlgorithmName = AlgorithmEcdsaP256;
			} else
			if (s_KeyParams.fcy == 1) {
				sAlgorithmName = AlgorithmEcdsaP384;
			} else
			if (s_KeyParams.fcy == 2) {
				sAlgorithmName = AlgorithmEcdsaP521;
			} else {
				sAlgorithmName = AlgorithmEcdsa;
			}
			
			return sAlgorithmName;
		}
		
		string GetCurveName ()
		{
			string sCurveName;
			
			if (s_KeyParams.fcy == 7) {
				sCurveName = CurveSecP160k1;
			} else
			if (s_KeyParams.fcy == 8) {
				sCurveName = CurveSecP192k1;
			} else
			if (s_KeyParams.fcy == 9) {
				sCurveName = CurveSecP224k1;
			} else
			if (s_KeyParams.fcy == 10) {
				sCurveName = CurveSecP256k1;
			} else {
				sCurveName = "";
			}
			
			return sCurveName;
		}
		
		static string GetStringHashAlgorithm (int eECKDFType)
		{
			string sHashAlgo;
			
			// The HMAC type numbers sit 7 above their HASH counterparts for SHA1, SHA256, SHA384
			// and SHA512 (0 and 7, 1 and 8, and so on), while MD5 pairs 6 with 11. Type 12
			// (TLS_PRF) and all unlisted values give an empty string.
			switch (eECKDFType) {
				case 0:
				case 7:
					sHashAlgo = "SHA1";
					break;
				case 1:
				case 8:
					sHashAlgo = "SHA256";
					break;
				case 2:
				case 9:
					sHashAlgo = "SHA384";
					break;
				case 3:
				case 10:
					sHashAlgo = "SHA512";
					break;
				case 4:
					sHashAlgo = "MD2";
					break;
				case 5:
					sHashAlgo = "MD4";
					break;
				case 6:
				case 11:
					sHashAlgo = "MD5";
					break;
				case 12:
					sHashAlgo = "";
					break;
				default:
					sHashAlgo = "";
					break;
			}
			
			return sHashAlgo;
		}
		#endregion
		
		#region Overrides.
		/// <summary>
		/// Only hKey is handled here; s_KeyParams is left untouched, unlike in ReleaseHandles.
		/// </summary>
		protected override void Dispose(bool bDisposing)
		{
			if (hKey != IntPtr.Zero) {
				CNP.X(ref hKey);
				hKey = IntPtr.Zero;
			}
		}
		
		public override string SignatureAlgorithm
		{
			get { string s_Result = "ECDsa"; return s_Result; }
		}
		
		public override string KeyExchangeAlgorithm
		{
			get { string s_Result = null; return s_Result; }
		}
		
		/// <summary>
		/// XML import ignores its input, and export always returns an empty string whatever
		/// includePrivateParameters is.
		/// </summary>
		public override void FromXmlString(string xmlString) { }
		
		public override string ToXmlString(bool includePrivateParameters)
		{
			string s_Result = "";
			return s_Result;
		}
		#endregion
	}
}
