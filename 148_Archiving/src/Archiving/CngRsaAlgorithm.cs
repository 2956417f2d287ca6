/*
 * Wraps an RSA key held as a native handle and runs import, export, key creation, encryption,
 * decryption, signing and verification against it through the ICngNativeMethods calls. Every
 * operation works on the shared keyHandle field, and keyParameters mirrors the last parameters
 * imported or read back from that handle. ImportKeyBlob packs RSAParameters into a length-prefixed
 * blob that ReadKeyBlob unpacks in the same field order, so the two must change together. A
 * nonzero native status normally goes to CheckStatus, which throws an EdiException;
 * VerifyHashWithPss instead turns any nonzero status into false.
 */
using System;
using System.Resources;
using System.Security.Cryptography;
using System.Text;

namespace Archiving
{
    /// <summary>
    /// Derives from AsymmetricAlgorithm but carries out its RSA work through its own methods; the
    /// XML and algorithm-name overrides at the end return fixed values or do nothing.
    /// </summary>
    sealed internal class CngRsaAlgorithm : AsymmetricAlgorithm , ICngKeyBlob
	{
		#region Constants

		const string AlgorithmName = "RSA";

		#endregion
		
		#region Key operations

		/// <summary>
		/// Delegates to ImportKeyBlob, so it replaces any existing key handle and overwrites the
		/// cached parameters.
		/// </summary>
		public void ImportParameters(RSAParameters parameters)
		{
			ImportKeyBlob(parameters);
		}

		/// <summary>
		/// Returns the cached struct without touching the native key; before any import or export
		/// it is default(RSAParameters) with all arrays null. Because RSAParameters is a struct
		/// holding array references, the caller's copy shares those arrays with the cache.
		/// </summary>
		public RSAParameters GetCachedParameters ()
		{
			var cached = keyParameters;
			return cached;
		}	

		/// <summary>
		/// Always asks for the private parts; if no key handle exists yet, ExportKeyBlob first
		/// creates a new key of keySize bits.
		/// </summary>
		public RSAParameters ExportKey (int keySize)
		{
			var exported = ExportKeyBlob(keySize, true);
			return exported;
		}

        /// <summary>
        /// Passes the handle to ICngNativeMethods.X and zeroes the field, then drops every array
        /// reference in the cache; copies handed out earlier by GetCachedParameters or
        /// ExportKeyBlob keep their own references to the arrays.
        /// </summary>
        public void ClearKeyData()
		{
			if (keyHandle != IntPtr.Zero)
			{
				ICngNativeMethods.X(ref keyHandle);
				keyHandle = IntPtr.Zero;
			}
			keyParameters.D = null;
			keyParameters.DP = null;
			keyParameters.DQ = null;
			keyParameters.Exponent = null;
			keyParameters.InverseQ = null;
			keyParameters.Modulus = null;
			keyParameters.P = null;
			keyParameters.Q = null;
		}


		/// <summary>
		/// Builds a key blob from the parameters and imports it on a newly opened provider,
		/// replacing any current handle. Modulus and Exponent must be non-null because their
		/// lengths are always read.
		/// </summary>
		public void ImportKeyBlob (RSAParameters parameters)
		{
			uint status = 0;
			// The cache is updated before the native import, so if the import then throws, the new
			// parameters stay cached.
			keyParameters = parameters;
			CipherSizes.mq(ref keyParameters);

			IntPtr provider = IntPtr.Zero;

			// The previous handle is released and zeroed before anything else, so the old key does
			// not survive a call to this method, even a failing one.
			if (keyHandle != IntPtr.Zero)
			{
				ICngNativeMethods.X(ref keyHandle);
				keyHandle = IntPtr.Zero;
			}

			status = ICngNativeMethods.b(out provider, ICngNativeMethods.fii, 0);
			if (status != 0)
				CheckStatus(status);

			// One of three blob kinds is chosen by which fields are present: the Q/L pair by
			// default, the J/fhx pair when P, Q, DP, DQ, InverseQ and D are all non-empty, and the
			// T/fhy pair when P and Q are non-empty but any of the other four is null or empty.
			byte[] blobMagic = BCryptNative.Q;
			string blobType = BCryptNative.L;
			if (keyParameters.P != null && keyParameters.P.Length > 0 &&
				keyParameters.Q != null && keyParameters.Q.Length > 0)
			{
				if (keyParameters.DP != null && keyParameters.DP.Length > 0 &&
					keyParameters.DQ != null && keyParameters.DQ.Length > 0 &&
					keyParameters.InverseQ != null && keyParameters.InverseQ.Length > 0 &&
					keyParameters.D != null && keyParameters.D.Length > 0)
				{
					blobMagic = BCryptNative.J;
					blobType = BCryptNative.fhx;
				}
				else
				{
					blobMagic = BCryptNative.T;
					blobType = BCryptNative.fhy;
				}
			}

			// The bit length comes from the modulus byte count, e.g. a 256-byte modulus gives 256
			// << 3 = 2048; a leading zero byte in Modulus is counted as eight more bits.
			int bitLength = keyParameters.Modulus.Length << 3;
			var blob = new ArrayComparer();
			// The header order is magic, bit length, exponent length, modulus length and the two
			// prime lengths; ReadKeyBlob reads these fields in the same order at four-byte steps.
			blob.e(blobMagic);
			blob.e(ByteConverter.FR(bitLength, 4));
			blob.e(ByteConverter.FR(keyParameters.Exponent.Length, 4));
			blob.e(ByteConverter.FR(keyParameters.Modulus.Length, 4));
			if (blobMagic == BCryptNative.J || blobMagic == BCryptNative.T)
			{
				blob.e(ByteConverter.FR(keyParameters.P.Length, 4));
				blob.e(ByteConverter.FR(keyParameters.Q.Length, 4));
			}
			else
			{
				// For the Q/L kind the two prime-length slots are filled with four zero bytes
				// each, so the header keeps the same size for every kind.
				blob.e(new byte[4]);
				blob.e(new byte[4]);
			}
			// After the header come exponent and modulus in every kind, then P and Q for both J
			// and T, then DP, DQ, InverseQ and D only for J, matching the read order in
			// ReadKeyBlob.
			blob.e(keyParameters.Exponent);
			blob.e(keyParameters.Modulus);
			if (blobMagic == BCryptNative.J || blobMagic == BCryptNative.T)
			{
				blob.e(keyParameters.P);
				blob.e(keyParameters.Q);
				if (blobMagic == BCryptNative.J)
				{
					blob.e(keyParameters.DP);
					blob.e(keyParameters.DQ);
					blob.e(keyParameters.InverseQ);
					blob.e(keyParameters.D);
				}
			}

			// The provider handle is passed to ICngNativeMethods.X in the finally block whether or
			// not the import succeeds; keyHandle is filled through the out argument of
			// ICngNativeMethods.O.
			try
			{
				status = ICngNativeMethods.O(provider, IntPtr.Zero, 
					blobType, IntPtr.Zero,
					out keyHandle, 
					blob.V(), blob.w(), 
					0);
				if (status != 0)
					CheckStatus(status);
			}
			finally
			{
				ICngNativeMethods.X(ref provider);
			}
		}

		/// <summary>
		/// Loads the private key tied to certificateKey, optionally sets a PIN on it, then fills
		/// the cache by reading the key back. pin must be non-null since its Length is read, and an
		/// empty pin skips the PIN step.
		/// </summary>
		public void ImportKeyHandle (nint certificateKey, string pin)
		{
			nint acquiredKey = IntPtr.Zero;
			nint provider = IntPtr.Zero;
			int keySpec = 0;
			bool callerFree = false;
			uint status = 0;

			if (keyHandle != IntPtr.Zero)
			{
				ICngNativeMethods.X(ref keyHandle);
				keyHandle = IntPtr.Zero;
			}

			// A false return throws before the PIN step or the cache is touched.
			if (ICngKeyNativeMethods.C(certificateKey, 0x10000, IntPtr.Zero, ref acquiredKey, ref keySpec, ref callerFree) == false)
				throw new EdiException ("Inner Error: Cannot acquire this non-exportable private key");
			// keySpec chooses the path: -1 takes the acquired handle as keyHandle directly, 1 or 2
			// hand it to ICngNativeMethods.e, which fills keyHandle, and any other value throws.
			if (keySpec == -1)
				keyHandle = acquiredKey;
			else if (keySpec == 2 || keySpec == 1)
			{
				//pre-CAPI 2.0 keys...
				status = ICngNativeMethods.e(ref provider, ref keyHandle, acquiredKey, IntPtr.Zero, keySpec, 0);
				if (status != 0)
					CheckStatus(status);
				// Only when callerFree is set is the acquired handle passed to
				// ICngKeyNativeMethods.Bv after the conversion; in the -1 path it has become
				// keyHandle and is kept.
				if (callerFree)
					ICngKeyNativeMethods.Bv(acquiredKey, 0);
			}
			else
				throw new EdiException("Inner Error: Unsupported private key handle");

			if (pin.Length > 0)
			{
				// The PIN is sent as UTF-16 with a trailing null character counted in the length,
				// e.g. "1234" becomes 10 bytes.
				var pinBytes = Encoding.Unicode.GetBytes(pin + '\0');
				status = ICngNativeMethods.O(keyHandle, ICngNativeMethods.fik, pinBytes, pinBytes.Length, 0);
				if (status != 0)
					CheckStatus(status);
			}

			// The private blob is tried first; if that throws an EdiException, the public blob is
			// read instead, and only a failure of that second read reaches the caller.
			try
			{
				ReadKeyBlob(true, ref keyParameters);
			}
			catch (EdiException)
			{
				try
				{
					ReadKeyBlob(false, ref keyParameters);
				}
				catch (EdiException publicError)
				{
					throw publicError;
				}
			}
		}

		/// <summary>
		/// Creates a key of keySize bits when no handle exists, then re-reads the blob, so after
		/// this call the cache reflects the handle. The returned struct shares its arrays with the
		/// cache.
		/// </summary>
		public RSAParameters ExportKeyBlob(int keySize, bool includePrivate)
		{
			var exported = default(RSAParameters);

			if (keyHandle == IntPtr.Zero)
				CreatePersistedKey(keySize);

			ReadKeyBlob(includePrivate, ref keyParameters);
			exported = keyParameters;

			return exported;
		}

		/// <summary>
		/// Reads the key in two native calls: the first, with a null buffer, only reports the
		/// needed length, and the second fills a buffer of that size. The result replaces
		/// parameters entirely, so fields the blob lacks come back null.
		/// </summary>
		void ReadKeyBlob (bool includePrivate, ref RSAParameters parameters)
		{
			uint status = 0;
			int blobLength = 0;

			string blobName = (includePrivate ? "RSAFULLPRIVATEBLOB" : "RSAPUBLICBLOB");

			status = ICngNativeMethods.p(keyHandle, IntPtr.Zero, blobName, IntPtr.Zero, null, 0, out blobLength, 0);
			if (status != 0)
				CheckStatus(status);
			var blobData = new byte[blobLength];
			status = ICngNativeMethods.p(keyHandle, IntPtr.Zero, blobName, IntPtr.Zero, blobData, blobData.Length, out blobLength, 0);
			if (status != 0)
				CheckStatus(status);

			parameters = new RSAParameters();

			// If the first four bytes match none of the three magics, blobType stays empty and
			// only exponent and modulus are copied.
			var blobType = "";
			int offset = 0;
			if (ArrayComparer.O(blobData, 0, BCryptNative.J, offset, 4))
				blobType = BCryptNative.fhx;
			else if (ArrayComparer.O(blobData, 0, BCryptNative.T, offset, 4))
				blobType = BCryptNative.fhy;
			else if (ArrayComparer.O(blobData, 0, BCryptNative.Q, offset, 4))
				blobType = BCryptNative.L;
			offset += 4;
			int bitLength = (int)ByteConverter.Nk(blobData, offset, 4);
			offset += 4;
			int exponentLength = (int)ByteConverter.Nk(blobData, offset, 4);
			offset += 4;
			int modulusLength = (int)ByteConverter.Nk(blobData, offset, 4);
			offset += 4;

			// Both prime lengths are always read so the offset lands on the body, but they are
			// used only when blobType is fhx or fhy.
			int primeLength1 = (int)ByteConverter.Nk(blobData, offset, 4);
			offset += 4;
			int primeLength2 = (int)ByteConverter.Nk(blobData, offset, 4);
			offset += 4;

			parameters.Exponent = new byte[exponentLength];
			Array.Copy(blobData, offset, parameters.Exponent, 0, exponentLength);
			offset += exponentLength;
			parameters.Modulus = new byte[modulusLength];
			Array.Copy(blobData, offset, parameters.Modulus, 0, modulusLength);
			offset += modulusLength;
			if (blobType == BCryptNative.fhx || blobType == BCryptNative.fhy)
			{
				parameters.P = new byte[primeLength1];
				Array.Copy(blobData, offset, parameters.P, 0, primeLength1);
				offset += primeLength1;
				parameters.Q = new byte[primeLength2];
				Array.Copy(blobData, offset, parameters.Q, 0, primeLength2);
				offset += primeLength2;
				if (blobType == BCryptNative.fhx)
				{
					// DP and InverseQ take the first prime length, DQ the second, and D the
					// modulus length; e.g. a 2048-bit key with 128-byte primes gives 128-byte DP,
					// DQ and InverseQ and a 256-byte D.
					parameters.DP = new byte[primeLength1];
					Array.Copy(blobData, offset, parameters.DP, 0, primeLength1);
					offset += primeLength1;
					parameters.DQ = new byte[primeLength2];
					Array.Copy(blobData, offset, parameters.DQ, 0, primeLength2);
					offset += primeLength2;
					parameters.InverseQ = new byte[primeLength1];
					Array.Copy(blobData, offset, parameters.InverseQ, 0, primeLength1);
					offset += primeLength1;
					parameters.D = new byte[modulusLength];
					Array.Copy(blobData, offset, parameters.D, 0, modulusLength);
				}
			}
		}

		/// <summary>
		/// Creates a new RSA key on a freshly opened provider with ICngNativeMethods.G, sets its
		/// Export Policy and, when keySize is positive, its Length, then passes it to
		/// ICngNativeMethods.r. The old handle is released but not zeroed first; G writes the new
		/// handle over it.
		/// </summary>
		public void CreatePersistedKey (int keySize)
		{
			uint status = 0;
			IntPtr provider = IntPtr.Zero;

			if (keyHandle != IntPtr.Zero)
				ICngNativeMethods.X(ref keyHandle);
			try
			{
				status = ICngNativeMethods.b(out provider, ICngNativeMethods.fii, 0);
				if (status != 0)
					CheckStatus(status);

				string algorithm = AlgorithmName;
				status = ICngNativeMethods.G(provider, out keyHandle, algorithm, null, 0, 0);
				if (status != 0)
					CheckStatus(status);

				var exportPolicy = BitConverter.GetBytes(ICngNativeMethods.fij);
				status = ICngNativeMethods.O(keyHandle, "Export Policy", exportPolicy, exportPolicy.Length, 0x80000000u);
				if (status != 0)
					CheckStatus(status);

				// A keySize of 0 or less leaves the Length property unset.
				if (keySize > 0)
				{
					var lengthBytes = BitConverter.GetBytes(keySize);
					status = ICngNativeMethods.O(keyHandle, "Length", lengthBytes, lengthBytes.Length, 0);
					if (status != 0)
						CheckStatus(status);
				}

				status = ICngNativeMethods.r(keyHandle, 0);
				if (status != 0)
					CheckStatus(status);
			}
			finally
			{
				ICngNativeMethods.X(ref provider);
			}
		}

		/// <summary>
		/// Encrypts data with OAEP padding built from label and hashAlgorithm when useOaep is set,
		/// and with PKCS#1 v1.5 otherwise. Each branch calls the native routine twice, first with a
		/// null buffer to learn the output size, then to fill the allocated array; label must be
		/// non-null in the OAEP branch.
		/// </summary>
		public byte[] EncryptWithOaep (byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string options)
		{
			byte[] result = null;
			int resultLength = 0;
			uint status = 0;

			if (keyHandle == IntPtr.Zero)
				throw new EdiException("Specified RSA keys are invalid.");

			if (useOaep)
			{
				//pkcs#1 v2.0 (OAEP) ...
				var paddingInfo = default(BCryptNative.oB);
				// The hash name is normalized first, so a lower-case name still maps to the listed
				// upper-case form.
				paddingInfo.Y = NormalizeHashAlgorithm(hashAlgorithm);
				paddingInfo.R = label;
				paddingInfo.u = label.Length;
				status = ICngNativeMethods.G(keyHandle, data, data.Length, ref paddingInfo, null, 0, out resultLength, ICngNativeMethods.I);
				if (status != 0)
					CheckStatus(status);
				result = new byte[resultLength];
				status = ICngNativeMethods.G(keyHandle, data, data.Length, ref paddingInfo, result, result.Length, out resultLength, ICngNativeMethods.I);
				if (status != 0)
					CheckStatus(status);
			}
			else
			{
				//pkcs#1 v1.5 ...
				status = ICngNativeMethods.x(keyHandle, data, data.Length, IntPtr.Zero, null, 0, out resultLength, ICngNativeMethods.H);
				if (status != 0)
					CheckStatus(status);
				result = new byte[resultLength];
				status = ICngNativeMethods.x(keyHandle, data, data.Length, IntPtr.Zero, result, result.Length, out resultLength, ICngNativeMethods.H);
				if (status != 0)
					CheckStatus(status);
			}

			return result;
		}

		/// <summary>
		/// Follows the same branches and sizing-then-filling call pairs as EncryptWithOaep, using
		/// the routines M and r, and trims the output afterwards.
		/// </summary>
		public byte[] DecryptWithOaep (byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string options)
		{
			byte[] result = null;
			int resultLength = 0;
			uint status = 0;

			if (keyHandle == IntPtr.Zero)
				throw new EdiException("Specified RSA keys are invalid.");

			if (useOaep)
			{
				//pkcs#1 v2.0 (OAEP) ...
				var paddingInfo = default(BCryptNative.oB);
				paddingInfo.Y = NormalizeHashAlgorithm(hashAlgorithm);
				paddingInfo.R = label;
				paddingInfo.u = label.Length;
				status = ICngNativeMethods.M(keyHandle, data, data.Length, ref paddingInfo, null, 0, out resultLength, ICngNativeMethods.I);
				if (status != 0)
					CheckStatus(status);
				result = new byte[resultLength];
				status = ICngNativeMethods.M(keyHandle, data, data.Length, ref paddingInfo, result, result.Length, out resultLength, ICngNativeMethods.I);
				if (status != 0)
					CheckStatus(status);
			}
			else
			{
				//pkcs#1 v1.5 ...
				status = ICngNativeMethods.r(keyHandle, data, data.Length, IntPtr.Zero, null, 0, out resultLength, ICngNativeMethods.H);
				if (status != 0)
					CheckStatus(status);
				result = new byte[resultLength];
				status = ICngNativeMethods.r(keyHandle, data, data.Length, IntPtr.Zero, result, result.Length, out resultLength, ICngNativeMethods.H);
				if (status != 0)
					CheckStatus(status);
			}
			// The size from the first call can exceed what the second call writes, e.g. 256 bytes
			// allocated with resultLength coming back as 32; the array is then cut down to
			// resultLength bytes.
			if (resultLength < result.Length)
				Array.Resize(ref result, resultLength);

			return result;
		}

		/// <summary>
		/// Signs an already computed hash with PSS when usePss is set and PKCS#1 v1.5 otherwise,
		/// using the same sizing-then-filling call pair.
		/// </summary>
		public byte[] SignHashWithPss (byte[] hash, string hashAlgorithm, bool usePss, string options, int saltLength)
		{
			byte[] result = null;
			uint status = 0;
			int resultLength = 0;

			if (keyHandle == IntPtr.Zero)
				throw new EdiException("Specified RSA keys are invalid.");

			if (usePss)
			{
				//pkcs#1 v2.1 ...
				var paddingInfo = default(BCryptNative.oS);
				// A saltLength of -1 means a salt as long as the hash, e.g. 32 for a 32-byte
				// SHA-256 hash.
				if (saltLength == -1)
					saltLength = hash.Length;
				paddingInfo.v = saltLength;
				paddingInfo.N = NormalizeHashAlgorithm(hashAlgorithm);
				status = ICngNativeMethods.V(keyHandle, ref paddingInfo, hash, hash.Length, null, 0, out resultLength, ICngNativeMethods.t);
				if (status != 0)
					CheckStatus(status);
				result = new byte[resultLength];
				status = ICngNativeMethods.V(keyHandle, ref paddingInfo, hash, hash.Length, result, result.Length, out resultLength, ICngNativeMethods.t);
				if (status != 0)
					CheckStatus(status);
			}
			else
			{
				//pkcs#1 v1.5 ...
				var paddingInfo = default(BCryptNative.ol);
				paddingInfo.P = NormalizeHashAlgorithm(hashAlgorithm);
				status = ICngNativeMethods.Y(keyHandle, ref paddingInfo, hash, hash.Length, null, 0, out resultLength, ICngNativeMethods.H);
				if (status != 0)
					CheckStatus(status);
				result = new byte[resultLength];
				status = ICngNativeMethods.Y(keyHandle, ref paddingInfo, hash, hash.Length, result, result.Length, out resultLength, ICngNativeMethods.H);
				if (status != 0)
					CheckStatus(status);
			}

			return result;
		}

		/// <summary>
		/// Checks a signature against a hash with the same padding choices and salt rule as
		/// SignHashWithPss.
		/// </summary>
		public bool VerifyHashWithPss (byte[] signature, byte[] hash, string hashAlgorithm, bool usePss, string options, int saltLength, bool strict)
		{
			if (keyHandle == IntPtr.Zero)
				throw new EdiException ("Specified ECC keys are invalid.");

			uint status = 0;
			if (usePss)
			{
				//pkcs#1 v2.1 ...
				var paddingInfo = default(BCryptNative.oS);
				if (saltLength == -1)
					saltLength = hash.Length;
				paddingInfo.v = saltLength;
				paddingInfo.N = NormalizeHashAlgorithm(hashAlgorithm);
				status = ICngNativeMethods.q(keyHandle, ref paddingInfo, hash, hash.Length, signature, signature.Length, ICngNativeMethods.t);
			}
			else
			{
				//pkcs#1 v1.5 ...
				var paddingInfo = default(BCryptNative.ol);
				paddingInfo.P = NormalizeHashAlgorithm(hashAlgorithm);
				status = ICngNativeMethods.C(keyHandle, ref paddingInfo, hash, hash.Length, signature, signature.Length, ICngNativeMethods.H);
			}
			// Any nonzero status, whether a mismatch or another failure, yields false rather than
			// an exception.
			var result = (status == 0);
			return result;
		}

		/// <summary>
		/// Produces the name placed in the native padding structures, comparing case-insensitively,
		/// so "sha256" gives "SHA256". Input accepted by ByteConverter.wM gives "SHA1", while "RAW"
		/// and any unlisted name give an empty string.
		/// </summary>
		public string NormalizeHashAlgorithm (string hashAlgorithm)
		{
			if (ByteConverter.wM(hashAlgorithm))
				return "SHA1";
			hashAlgorithm = hashAlgorithm.ToUpper();
			if (hashAlgorithm.Equals("SHA1"))
				return "SHA1";
			if (hashAlgorithm.Equals("SHA256"))
				return "SHA256";
			if (hashAlgorithm.Equals("SHA384"))
				return "SHA384";
			if (hashAlgorithm.Equals("SHA512"))
				return "SHA512";
			if (hashAlgorithm.Equals("RAW"))
				return "";
			if (hashAlgorithm.Equals("MD2"))
				return "MD2";
			if (hashAlgorithm.Equals("MD4"))
				return "MD4";
			if (hashAlgorithm.Equals("MD5"))
				return "MD5";
			return "";
		}
		#endregion

		#region Error handling

        /// <summary>
        /// Returns on zero and otherwise always throws: four codes have fixed messages, and any
        /// other code is shown in lower-case hex without leading zeros, e.g. 0x8009000F gives
        /// "Inner Error: 0x8009000f".
        /// </summary>
        void CheckStatus(uint status)
		{
			if (status == 0)
				return;
			if (status == 0x80090026u)
				throw new EdiException("Inner Error: The supplied handle is invalid.");
			if (status == 0x80090028u)
				throw new EdiException("Inner Error: The buffer supplied to a function was too small.");
			if (status == 0x80090029u)
				throw new EdiException("Inner Error: The requested operation is not supported.");
			if (status == 0x80090027u)
				throw new EdiException("Inner Error: The parameter is incorrect.");
			throw new EdiException("Inner Error: 0x" + Convert.ToString((long)status, 16));
		}
		#endregion

		#region AsymmetricAlgorithm

		/// <summary>
		/// Releases the handle whatever the value of disposing; the cached parameters are left
		/// untouched.
		/// </summary>
		protected override void Dispose(Boolean disposing)
		{
			if (keyHandle != IntPtr.Zero)
			{
				ICngNativeMethods.X(ref keyHandle);
				keyHandle = IntPtr.Zero;
			}
		}

        public override string SignatureAlgorithm
        {
            get
            {
				var algorithm = "RSA";
				return algorithm;
            }
        }

        public override string KeyExchangeAlgorithm
        {
            get
            {
				// KeyExchangeAlgorithm reports null.
				var algorithm = default(string);
				return algorithm;
            }
        }

        /// <summary>
        /// Ignores its input; no XML form is parsed.
        /// </summary>
        public override void FromXmlString(string xmlString)
		{
			return;
		}

		/// <summary>
		/// Returns an empty string for either value of includePrivateParameters.
		/// </summary>
		public override string ToXmlString(bool includePrivateParameters)
		{
			var xml = "";
			return xml;
		}
		#endregion

		#region Fields

		/// <summary>
		/// IntPtr.Zero means no key: EncryptWithOaep, DecryptWithOaep, SignHashWithPss and
		/// VerifyHashWithPss throw in that state, while ExportKeyBlob creates a key instead.
		/// </summary>
		nint keyHandle = IntPtr.Zero;
		/// <summary>
		/// Last parameters imported or read back from the handle; ClearKeyData nulls every array
		/// field.
		/// </summary>
		System.Security.Cryptography.RSAParameters keyParameters;

		#endregion
	}
}
