using System;

namespace QueryEngine
{
	/// <summary>
	/// Helper methods for cryptographic algorithms.
	/// </summary>
	internal sealed class CryptoHelper
	{
		/// <summary>
		/// Unsigned right shift for Integer values.
		/// </summary>
		/// <param name="num">
		///            number to be shifted. </param>
		/// <param name="n">
		///            shift bits. </param>
		/// <returns> Output value. </returns>
		public static int UnsignedShiftRight(int num, int n)
		{
			// Shifting through uint fills the vacated high bits with zeros instead of copying the
			// sign bit. Example: -8 shifted right by 28 gives 15.
			int val = (int)((uint)num >> n);
			return val;
		}

		/// <summary>
		/// Unsigned right shift for Long values.
		/// </summary>
		/// <param name="num">
		///            number to be shifted. </param>
		/// <param name="n">
		///            shift bits. </param>
		/// <returns> Output value. </returns>
		public static long UnsignedShiftRightInt64(long num, int n)
		{
			// Same zero-filling shift for 64-bit values. C# masks the shift count to its low six
			// bits.
			long val = (long)((ulong)num >> n);
			return val;
		}

		/// <summary>
		/// Sets the mode of the specified SymmetricAlgorithm algorithm to the specified value.
		/// </summary>
		public static void SetCipherMode(System.Security.Cryptography.SymmetricAlgorithm algorithm, System.Security.Cryptography.CipherMode mode)
		{
			algorithm.Mode = mode;
		}

		/// <summary>
		/// Sets the padding of the specified SymmetricAlgorithm algorithm to the specified value.
		/// </summary>
		public static void SetPaddingMode(System.Security.Cryptography.SymmetricAlgorithm algorithm, System.Security.Cryptography.PaddingMode padding)
		{
			algorithm.Padding = padding;
		}

		/// <summary>
		/// Sets the initialization vector of the specified SymmetricAlgorithm algorithm to the specified value.
		/// </summary>
		public static void SetIv(System.Security.Cryptography.SymmetricAlgorithm algorithm, byte[] iv)
		{
			// Wrapper instances take the IV through their own method instead of the IV property.
			if (algorithm is SymmetricCipherWrapper)
			{
				((SymmetricCipherWrapper)algorithm).Z(iv);
			}
			else
			{
				algorithm.IV = iv;
			}
		}

		/// <summary>
		/// Sets the key of the specified SymmetricAlgorithm algorithm to the specified value.
		/// </summary>
		public static void SetKey(System.Security.Cryptography.SymmetricAlgorithm algorithm, byte[] key)
		{
			// Wrapper instances take the key through their own method instead of the Key property.
			if (algorithm is SymmetricCipherWrapper)
			{
				((SymmetricCipherWrapper)algorithm).Ea(key);
			}
			else
			{
				algorithm.Key = key;
			}
		}

		/// <summary>
		/// Gets the key of the specified SymmetricAlgorithm algorithm.
		/// </summary>
		public static byte[] GetKey(System.Security.Cryptography.SymmetricAlgorithm algorithm)
		{
			byte[] key = algorithm.Key;
			return key;
		}

		/// <summary>
		/// Sets the key size of the specified SymmetricAlgorithm algorithm to the specified value.
		/// </summary>
		public static void SetKeySize(System.Security.Cryptography.SymmetricAlgorithm algorithm, int keySize)
		{
			algorithm.KeySize = keySize;
		}

		/// <summary>
		/// Gets the key size of the specified SymmetricAlgorithm algorithm.
		/// </summary>
		public static int GetKeySize(System.Security.Cryptography.SymmetricAlgorithm algorithm)
		{
			int keySize = algorithm.KeySize;
			return keySize;
		}

		/// <summary>
		/// Gets the block size of the specified SymmetricAlgorithm algorithm.
		/// </summary>
		public static int GetBlockSize(System.Security.Cryptography.SymmetricAlgorithm algorithm)
		{
			int blockSize = algorithm.BlockSize;
			return blockSize;
		}

		/// <summary>
		/// Resizes the key of the specified asymmetric algorithm, replacing crypto service providers with new instances of the requested size.
		/// </summary>
		public static void ResizeAsymmetricKey(ref System.Security.Cryptography.AsymmetricAlgorithm algorithm, int newSize)
		{
			// The provider types are replaced by new instances with the requested size, and any
			// key they held is lost. Other algorithm types are resized in place through KeySize.
			if (algorithm is System.Security.Cryptography.RSACryptoServiceProvider)
			{
				algorithm = new System.Security.Cryptography.RSACryptoServiceProvider(newSize);
			}
			else if (algorithm is System.Security.Cryptography.DSACryptoServiceProvider)
			{
				algorithm = new System.Security.Cryptography.DSACryptoServiceProvider(newSize);
			}
			else
			{
				algorithm.KeySize = newSize;
			}
		}

		/// <summary>
		/// Exports the parameters of the specified AsymmetricAlgorithm algorithm.
		/// </summary>
		public static object ExportAsymmetricParameters(System.Security.Cryptography.AsymmetricAlgorithm algorithm, bool includePrivatePrameters)
		{
			object returnObject;
			// The concrete type of the returned object depends on which branch matches, so callers
			// must cast it themselves.
			if (algorithm is System.Security.Cryptography.RSACryptoServiceProvider)
			{
				returnObject = ((System.Security.Cryptography.RSACryptoServiceProvider)algorithm).ExportParameters(includePrivatePrameters);
			}
			else if (algorithm is System.Security.Cryptography.DSACryptoServiceProvider)
			{
				returnObject = ((System.Security.Cryptography.DSACryptoServiceProvider)algorithm).ExportParameters(includePrivatePrameters);
			}
			else if (algorithm is EcdsaCngKey)
			{
				returnObject = ((EcdsaCngKey)algorithm).CreateKeyParameters(includePrivatePrameters);
			}
			else if (algorithm is RsaAlgorithm)
			{
				returnObject = ((RsaAlgorithm)algorithm).ExportParameters(includePrivatePrameters);
			}
			else if (algorithm is DsaAlgorithm)
			{
				returnObject = ((DsaAlgorithm)algorithm).ED(includePrivatePrameters);
			}
			else if (algorithm is EdwardsKeyExporter)
			{
				returnObject = ((EdwardsKeyExporter)algorithm).Ew(includePrivatePrameters);
			}
			else if (algorithm is CngEcAlgorithm)
			{
				returnObject = ((CngEcAlgorithm)algorithm).I(includePrivatePrameters);
			}
			else
			{
				throw new System.Security.Cryptography.CryptographicException("Invalid asymmetric algorithm");
			}
			return returnObject;
		}

		/// <summary>
		/// Gets the output block size of the specified ICryptoTransform transform.
		/// </summary>
		public static int GetOutputBlockSize(System.Security.Cryptography.ICryptoTransform transform)
		{
			int outputBlockSize = transform.OutputBlockSize;
			return outputBlockSize;
		}

		/// <summary>
		/// Gets the input block size of the specified ICryptoTransform transform.
		/// </summary>
		public static int GetInputBlockSize(System.Security.Cryptography.ICryptoTransform transform)
		{
			int inputBlockSize = transform.InputBlockSize;
			return inputBlockSize;
		}

		/// <summary>
		/// Gets the size, in bits, of the hash value for the specified HashAlgorithm algorithm.
		/// </summary>
		public static int GetHashSize(System.Security.Cryptography.HashAlgorithm algorithm)
		{
			int hashSize = algorithm.HashSize;
			return hashSize;
		}

		/// <summary>
		/// Group 1 is the cipher family name and is the only group passed to the factory. The
		/// lookbehinds allow key-size suffixes only after aes, and the -ede suffix only after des
		/// or triple des.
		/// </summary>
		private static PatternMatcher symmetricAlgorithmPattern = new PatternMatcher("((?:3|triple)?des|aes-gcm$|aes-ccm$|aes-ocb$|aes|rijndael|rc2|cast5|cast128|(?:blow|two)fish|rc4|chacha20-poly1305|chacha20|idea|salsa20|arcfour|(?:xx|x)?tea)((?<=aes)128|192|256)?((?<=arcfour)[128|256])?(?:(?<=(?:3|triple)des)-ede)?(?:-(cbc|ecb))?", 4);

		/// <summary>
		/// Gets the hash size, in bits, for a given hash algorithm name, or -1 if the name is unknown.
		/// </summary>
		public static int GetHashSizeByName(string algorithm)
		{
			// The name is matched case-insensitively using the invariant culture. A null name
			// throws.
			algorithm = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (algorithm.Equals("sha1"))
			{
				return 160;
			}
			if (algorithm.Equals("sha256") || algorithm.Equals("sha-256"))
			{
				return 256;
			}
			if (algorithm.Equals("sha224") || algorithm.Equals("sha-224"))
			{
				return 224;
			}
			if (algorithm.Equals("sha384") || algorithm.Equals("sha-384"))
			{
				return 384;
			}
			if (algorithm.Equals("sha512") || algorithm.Equals("sha-512"))
			{
				return 512;
			}
			if (algorithm.Equals("sha512_224"))
			{
				return 224;
			}
			if (algorithm.Equals("sha512_256"))
			{
				return 256;
			}
			if (algorithm.Equals("md2") || algorithm.Equals("md4") || algorithm.Equals("md5"))
			{
				return 128;
			}
			if (algorithm.Equals("ripemd160") || algorithm.Equals("hmacripemd160"))
			{
				return 160;
			}
			if (algorithm.Equals("md5sha1"))
			{
				// 288 bits is the combined size of an MD5 digest (128) and a SHA-1 digest (160).
				return 288;
			}
			if (algorithm.Equals("hmacmd5"))
			{
				return 128;
			}
			if (algorithm.Equals("hmacsha1"))
			{
				return 160;
			}
			if (algorithm.Equals("hmacsha256"))
			{
				return 256;
			}
			if (algorithm.Equals("hmacsha384"))
			{
				return 384;
			}
			if (algorithm.Equals("hmacsha512"))
			{
				return 512;
			}
			if (algorithm.Equals("hmacsha224"))
			{
				return 224;
			}
			if (algorithm.Equals("sha3_224"))
			{
				return 224;
			}
			if (algorithm.Equals("sha3_256"))
			{
				return 256;
			}
			if (algorithm.Equals("sha3_384"))
			{
				return 384;
			}
			if (algorithm.Equals("sha3_512"))
			{
				return 512;
			}
			return -1;
		}

		/// <summary>
		/// Gets the last computed hash value for the specified HashAlgorithm algorithm.
		/// </summary>
		public static byte[] GetHashValue(System.Security.Cryptography.HashAlgorithm algorithm)
		{
			byte[] hash = algorithm.Hash;
			return hash;
		}

		/// <summary>
		/// Sets the key of the specified KeyedHashAlgorithm algorithm to the specified key value.
		/// </summary>
		public static void SetHmacKey(System.Security.Cryptography.KeyedHashAlgorithm algorithm, byte[] key)
		{
			algorithm.Key = key;
		}

		/// <summary>
		/// Creates an instance of SymmetricAlgorithm algorithm with the specified name.
		/// </summary>
		public static System.Security.Cryptography.SymmetricAlgorithm CreateSymmetricAlgorithm(string algorithm)
		{
			// Only the name is used. A key-size or mode suffix in the string does not change which
			// algorithm is created.
			MatchCursor parserResults = symmetricAlgorithmPattern.Match(algorithm);
			System.Security.Cryptography.SymmetricAlgorithm symmetricAlgorithm;
			if (parserResults.HasMatches())
			{
				symmetricAlgorithm = AlgorithmFactory.A().Eo(parserResults.GetGroup(1));
			}
			else
			{
				throw new System.Security.Cryptography.CryptographicException("Symmetric algorithm \"" + algorithm + "\" is not supported.");
			}
			return symmetricAlgorithm;
		}

		/// <summary>
		/// Creates an instance of SymmetricAlgorithm algorithm with the specified name.
		/// </summary>
		public static System.Security.Cryptography.SymmetricAlgorithm CreateSymmetricAlgorithmWithKeySize(string algorithm, int mode)
		{
			MatchCursor parserResults = symmetricAlgorithmPattern.Match(algorithm);
			System.Security.Cryptography.SymmetricAlgorithm symmetricAlgorithm;
			if (parserResults.HasMatches())
			{
				symmetricAlgorithm = AlgorithmFactory.S(mode).Eo(parserResults.GetGroup(1));
			}
			else
			{
				throw new System.Security.Cryptography.CryptographicException("Symmetric algorithm \"" + algorithm + "\" is not supported.");
			}
			return symmetricAlgorithm;
		}

		/// <summary>
		/// Creates a cryptographic random number generator.
		/// </summary>
		public static System.Security.Cryptography.RandomNumberGenerator CreateRandomGenerator()
		{
			// The hash_drbg generator is chosen when the session setting equals 2, and "RNG"
			// otherwise.
			System.Security.Cryptography.RandomNumberGenerator rng = AlgorithmFactory.A().Et(SessionBase.RngAlgorithm == 2 ? "hash_drbg" : "RNG");
			return rng;
		}

		/// <summary>
		/// Creates a cryptographic random number generator, or returns null if none is available.
		/// </summary>
		public static System.Security.Cryptography.RandomNumberGenerator TryCreateRandomGenerator()
		{
			// Only CryptographicException is swallowed. Other exceptions still propagate.
			System.Security.Cryptography.RandomNumberGenerator rng = null;
			try
			{
				rng = CreateRandomGenerator();
			}
			catch (System.Security.Cryptography.CryptographicException)
			{
			}
			return rng;
		}

		/// <summary>
		/// Creates an instance of the specified implementation of HashAlgorithm algorithm.
		/// </summary>
		public static System.Security.Cryptography.HashAlgorithm CreateHashAlgorithm(string algorithmName)
		{
			System.Security.Cryptography.HashAlgorithm hashAlgorithm = AlgorithmFactory.A().Ei(algorithmName);
			return hashAlgorithm;
		}

		/// <summary>
		/// Creates an instance of the specified implementation of HashAlgorithm algorithm.
		/// </summary>
		public static System.Security.Cryptography.HashAlgorithm CreateHashAlgorithmWithSize(string algorithmName, int mode)
		{
			System.Security.Cryptography.HashAlgorithm hashAlgorithm = AlgorithmFactory.S(mode).Ei(algorithmName);
			return hashAlgorithm;
		}

		/// <summary>
		/// Creates an instance of the HashAlgorithm algorithm with the specified name.
		/// </summary>
		public static System.Security.Cryptography.HashAlgorithm CreateHashAlgorithmFromName(string algorithmName)
		{
			System.Security.Cryptography.HashAlgorithm hashAlgorithm = AlgorithmFactory.A().Es(algorithmName);
			return hashAlgorithm;
		}

		/// <summary>
		/// Computes the hash value for the specified region of the specified byte array.
		/// </summary>
		public static byte[] ComputeHashOfRange(string algorithm, byte[] buffer, int offset, int count)
		{
			byte[] hashValue = CreateHashAlgorithm(algorithm).ComputeHash(buffer, offset, count);
			return hashValue;
		}

		/// <summary>
		/// Computes the hash value for the specified byte array.
		/// </summary>
		public static byte[] ComputeHashBytes(string algorithm, byte[] input)
		{
			byte[] hashValue = ComputeHashOfRange(algorithm, input, 0, input.Length);
			return hashValue;
		}

		/// <summary>
		/// Creates an instance of the specified implementation of a keyed HashAlgorithm algorithm.
		/// </summary>
		public static System.Security.Cryptography.KeyedHashAlgorithm CreateKeyedHash(string algorithmName)
		{
			System.Security.Cryptography.KeyedHashAlgorithm mac = AlgorithmFactory.A().Eh(algorithmName);
			return mac;
		}

		/// <summary>
		/// Creates an instance of the specified implementation of a keyed HashAlgorithm algorithm.
		/// </summary>
		public static System.Security.Cryptography.KeyedHashAlgorithm CreateKeyedHashForMode(string algorithmName, bool allowFipsAlgorithm)
		{
			System.Security.Cryptography.KeyedHashAlgorithm mac = AlgorithmFactory.S(allowFipsAlgorithm ? 2 : 1).Eh(algorithmName);
			return mac;
		}

		/// <summary>
		/// Computes a keyed hash for the specified byte array using the given key.
		/// </summary>
		public static byte[] ComputeKeyedHash(string algorithm, byte[] key, byte[] input)
		{
			byte[] hash = ComputeKeyedHashRange(algorithm, key, input, 0, input.Length);
			return hash;
		}

		/// <summary>
		/// Computes a keyed hash for the specified region of the specified byte array using the specified key.
		/// </summary>
		public static byte[] ComputeKeyedHashRange(string algorithm, byte[] key, byte[] buffer, int offset, int count)
		{
			System.Security.Cryptography.KeyedHashAlgorithm mac = CreateKeyedHash(algorithm);
			SetHmacKey(mac, key);
			byte[] hash = mac.ComputeHash(buffer, offset, count);
			return hash;
		}

		/// <summary>
		/// Creates an instance of an AsymmetricAlgorithm algorithm with the specified name.
		/// </summary>
		public static System.Security.Cryptography.AsymmetricAlgorithm CreateAsymmetricAlgorithm(string algorithmName)
		{
			System.Security.Cryptography.AsymmetricAlgorithm algorithm = AlgorithmFactory.A().Ey(algorithmName);
			return algorithm;
		}

		/// <summary>
		/// Creates a byte array filled with random bytes using a cryptographically strong random sequence
		///  generator.
		/// </summary>
		public static byte[] GenerateRandomBytes(int length)
		{
			byte[] randomBytes = new byte[length];
			FillRandomRange(randomBytes, 0, length);
			byte[] result = randomBytes;
			return result;
		}

		/// <summary>
		/// Fills an array of bytes with a cryptographically strong random sequence of values.
		/// </summary>
		public static void FillRandomBytes(byte[] buffer)
		{
			FillRandomRange(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Fills the elements of a specified array of bytes with random numbers.
		/// </summary>
		public static void FillNonZeroBytes(System.Security.Cryptography.RandomNumberGenerator rng, byte[] data)
		{
			FillNonZeroRange(rng, data, 0, data.Length);
		}

		/// <summary>
		/// Fills the elements of a specified array of bytes with random numbers.
		/// </summary>
		public static void FillRandomRange(byte[] data, int offset, int length)
		{
			// If no generator can be created, TryCreateRandomGenerator returns null and the call
			// fails with NullReferenceException.
			FillNonZeroRange(TryCreateRandomGenerator(), data, offset, length);
		}

		/// <summary>
		/// Fills the elements of a specified array of bytes with non-zero random numbers.
		/// </summary>
		public static void FillNonZeroRange(System.Security.Cryptography.RandomNumberGenerator rng, byte[] data, int offset, int length)
		{
			// The length is clamped so the copy never runs past the end of data. A negative offset
			// or length still throws.
			length = System.Math.Min(length, data.Length - offset);
			byte[] randomBytes = new byte[length];
			// Bytes are taken from GetNonZeroBytes, so no filled byte is ever zero.
			rng.GetNonZeroBytes(randomBytes);
			System.Array.Copy(randomBytes, 0, data, offset, length);
		}

		/// <summary>
		/// Signs the specified data using the specified private key.
		/// </summary>
		public static byte[] SignData(object key, byte[] input, string hashAlgo)
		{
			byte[] output = SignDataWithMode(key, input, hashAlgo, false);
			return output;
		}

		/// <summary>
		/// Signs the specified data using the specified private key.
		/// </summary>
		public static byte[] SignDataWithMode(object key, byte[] input, string hashAlgo, bool allowFipsAlg)
		{
			if (key is EcKey)
			{
				EcKey privateKey = (EcKey)key;
				// An Edwards-curve key together with a hash name that passes this check signs the
				// raw input directly, and the hash step below is skipped.
				if (privateKey.IsEdwardsCurve() && StringUtil.AN(hashAlgo))
				{
					System.Security.Cryptography.AsymmetricAlgorithm asymAlg = CreateAsymmetricAlgorithm("EdDSA");
					if (asymAlg is EcdsaCngKey)
					{
						throw new CertificateException("EdDSA is not available in CNG.");
					}
					CngEcAlgorithm ed = (CngEcAlgorithm)asymAlg;
					ed.n(privateKey);
					byte[] signature = ed.d(input);
					return signature;
				}
			}
			// All other keys sign a digest of the input, computed here with the named hash.
			System.Security.Cryptography.HashAlgorithm ha = CreateHashAlgorithm(hashAlgo);
			byte[] hashValue = ha.ComputeHash(input);
			byte[] output = SignPrehashedDataWithMode(key, hashValue, hashAlgo, allowFipsAlg);
			return output;
		}

		/// <summary>
		/// Generates the signature for the specified value.
		/// </summary>
		public static byte[] SignPrehashedData(object key, byte[] inHash, string hashAlgo)
		{
			byte[] signature = SignPrehashedDataWithMode(key, inHash, hashAlgo, false);
			return signature;
		}

		/// <summary>
		/// Generates the signature for the specified value.
		/// </summary>
		public static byte[] SignPrehashedDataWithMode(object key, byte[] inHash, string hashAlgo, bool fipsCompliance)
		{
			byte[] sign = SignCore(key, inHash, hashAlgo, fipsCompliance, hashAlgo, -1, false, true);
			return sign;
		}

		/// <summary>
		/// Generates the signature for the specified value.
		/// </summary>
		public static byte[] SignWithOptions(object key, byte[] inHash, string hashAlgo, bool fipsCompliance, string mgfHashAlgo, int saltSize, bool allowFipsAlg)
		{
			byte[] sign = SignCore(key, inHash, hashAlgo, fipsCompliance, mgfHashAlgo, saltSize, allowFipsAlg, true);
			return sign;
		}

		/// <summary>
		/// Generates the signature for the specified value.
		/// </summary>
		public static byte[] SignCore(object key, byte[] inHash, string hashAlgo, bool fipsCompliance, string mgfHashAlgo, int saltSize, bool allowFipsAlg, bool rsaPKCS1)
		{
			if (key is System.Security.Cryptography.RSAParameters)
			{
				System.Security.Cryptography.AsymmetricAlgorithm asymAlg = CreateAsymmetricAlgorithm("RSA");
				if (asymAlg is System.Security.Cryptography.RSACryptoServiceProvider)
				{
					// In FIPS mode a modulus under 2048 bits is refused before any signing takes
					// place. Example: a 128-byte modulus is 1024 bits.
					if (AlgorithmFactory.Q() && ((System.Security.Cryptography.RSAParameters)key).Modulus.Length * 8 < 2048)
					{
						throw new System.Security.Cryptography.CryptographicException("Could not generate signature: FIPS mode requires that the RSA modulus size for signature generation must be 2048 bits or more, but the size is only " + (((System.Security.Cryptography.RSAParameters)key).Modulus.Length * 8) + " bits.");
					}
					System.Security.Cryptography.RSACryptoServiceProvider certProv = (System.Security.Cryptography.RSACryptoServiceProvider)asymAlg;
					System.Security.Cryptography.RSAParameters rsaKeyParams = (System.Security.Cryptography.RSAParameters)key;
					// Normalization comes before import so that the component lengths are what the
					// provider will accept.
					NormalizeRsaParameters(ref rsaKeyParams);
					certProv.ImportParameters(rsaKeyParams);
					byte[] sign = certProv.SignHash(inHash, hashAlgo);
					return sign;
				}
				else
				{
					RsaAlgorithm rsa = (RsaAlgorithm)asymAlg;
					rsa.ImportParameters((System.Security.Cryptography.RSAParameters)key);
					if (rsaPKCS1)
					{
						byte[] sign = rsa.P(inHash, hashAlgo, fipsCompliance, mgfHashAlgo, saltSize);
						return sign;
					}
					else
					{
						byte[] sign = rsa.r(inHash, fipsCompliance, mgfHashAlgo, saltSize);
						return sign;
					}
				}
			}
			else if (key is System.Security.Cryptography.DSAParameters)
			{
				System.Security.Cryptography.AsymmetricAlgorithm asymAlg = CreateAsymmetricAlgorithm("DSA");
				if (asymAlg is System.Security.Cryptography.DSACryptoServiceProvider)
				{
					System.Security.Cryptography.DSACryptoServiceProvider dsaProv = (System.Security.Cryptography.DSACryptoServiceProvider)asymAlg;
					System.Security.Cryptography.DSAParameters dsaKeyParams = (System.Security.Cryptography.DSAParameters)key;
					NormalizeDsaParameters(ref dsaKeyParams);
					dsaProv.ImportParameters(dsaKeyParams);
					byte[] sign = dsaProv.SignHash(inHash, hashAlgo);
					return sign;
				}
				else
				{
					DsaAlgorithm dsa = (DsaAlgorithm)asymAlg;
					dsa.Eq((System.Security.Cryptography.DSAParameters)key);
					if (allowFipsAlg)
					{
						dsa.n(1);
					}
					byte[] sign = dsa.F(inHash, hashAlgo);
					return sign;
				}
			}
			else if (key is EcKey)
			{
				EcKey privateKey = (EcKey)key;
				System.Security.Cryptography.AsymmetricAlgorithm asymAlg;
				if (privateKey.IsEdwardsCurve())
				{
					asymAlg = CreateAsymmetricAlgorithm("EdDSA");
				}
				else
				{
					asymAlg = CreateAsymmetricAlgorithm("ECDSA");
				}
				if (asymAlg is EcdsaCngKey)
				{
					EcdsaCngKey ec = (EcdsaCngKey)asymAlg;
					ec.ImportParameters(privateKey);
					if (allowFipsAlg)
					{
						ec.SetSignatureFormat(1);
					}
					byte[] sign = ec.ComputeSignature(inHash);
					return sign;
				}
				else
				{
					CngEcAlgorithm ec = (CngEcAlgorithm)asymAlg;
					ec.n(privateKey);
					if (allowFipsAlg)
					{
						ec.F(1);
					}
					byte[] sign = ec.H(inHash);
					return sign;
				}
			}
			else
			{
				throw new System.Security.Cryptography.CryptographicException("Cannot use \"" + key.ToString() + "\" algorithm for data signing.");
			}
		}

		/// <summary>
		/// Verifies that a digital signature is valid for the specified data.
		/// </summary>
		public static bool VerifyData(object key, byte[] signature, byte[] data, string hashAlgo)
		{
			bool isVerified = VerifyDataWithMode(key, signature, data, hashAlgo, false);
			return isVerified;
		}

		/// <summary>
		/// Verifies that a digital signature is valid for the specified data by hashing the data and
		/// comparing the result to the hash value in the signature.
		/// </summary>
		public static bool VerifyDataWithMode(object key, byte[] signature, byte[] data, string hashAlgo, bool mgfSha1)
		{
			// Any CryptographicException, including an unsupported algorithm, is reported as a
			// failed verification and never thrown to the caller.
			try
			{
				if (key is EcKey)
				{
					EcKey privateKey = (EcKey)key;
					if (privateKey.IsEdwardsCurve() && StringUtil.AN(hashAlgo))
					{
						System.Security.Cryptography.AsymmetricAlgorithm asymAlg = CreateAsymmetricAlgorithm("EdDSA");
						if (asymAlg is EcdsaCngKey)
						{
							throw new CertificateException("EdDSA is not available in CNG.");
						}
						CngEcAlgorithm ed = (CngEcAlgorithm)asymAlg;
						ed.n(privateKey);
						bool isSignatureValid = ed.A(data, signature);
						return isSignatureValid;
					}
				}
				System.Security.Cryptography.HashAlgorithm ha = CreateHashAlgorithm(hashAlgo);
				byte[] hashValue = ha.ComputeHash(data);
				bool isVerified = VerifySignatureWithOptions(key, signature, hashValue, hashAlgo, mgfSha1, hashAlgo, -1);
				return isVerified;
			}
			catch (System.Security.Cryptography.CryptographicException e)
			{
			}
			return false;
		}

		/// <summary>
		/// Verifies that a digital signature is valid by determining the hash value in the signature and
		/// comparing it to the specified hash value.
		/// </summary>
		public static bool VerifySignature(object key, byte[] signature, byte[] hash, string hashAlgo)
		{
			bool isVerified = VerifySignatureCore(key, signature, hash, hashAlgo, false, hashAlgo, -1, true);
			return isVerified;
		}

		/// <summary>
		/// Verifies that a digital signature is valid by determining the hash value in the signature and
		/// comparing it to the specified hash value.
		/// </summary>
		public static bool VerifySignatureWithOptions(object key, byte[] signature, byte[] hash, string hashAlgo, bool fipsCompliance, string mgfHashAlgo, int saltSize)
		{
			bool isVerified = VerifySignatureCore(key, signature, hash, hashAlgo, fipsCompliance, mgfHashAlgo, saltSize, true);
			return isVerified;
		}

		/// <summary>
		/// Verifies that a digital signature is valid by determining the hash value in the signature and
		/// comparing it to the specified hash value.
		/// </summary>
		public static bool VerifySignatureCore(object key, byte[] signature, byte[] hash, string hashAlgo, bool fipsCompliance, string mgfHashAlgo, int saltSize, bool rsaPKCS1)
		{
			// Failures during import or verification return false in the same way.
			try
			{
				if (key is System.Security.Cryptography.RSAParameters)
				{
					System.Security.Cryptography.AsymmetricAlgorithm asymAlg = CreateAsymmetricAlgorithm("RSA");
					if (asymAlg is System.Security.Cryptography.RSACryptoServiceProvider)
					{
						System.Security.Cryptography.RSACryptoServiceProvider rsaProv = (System.Security.Cryptography.RSACryptoServiceProvider)asymAlg;
						System.Security.Cryptography.RSAParameters rsaKeyParams = (System.Security.Cryptography.RSAParameters)key;
						NormalizeRsaParameters(ref rsaKeyParams);
						rsaProv.ImportParameters(rsaKeyParams);
						// The provider expects a signature exactly as long as the modulus, so a
						// shorter signature gets leading zeros added.
						byte[] signatureCheckBytes = PadToLength(rsaKeyParams.Modulus.Length, signature);
						bool isVerified = rsaProv.VerifyHash(hash, hashAlgo, signatureCheckBytes);
						return isVerified;
					}
					else
					{
						RsaAlgorithm rsa = (RsaAlgorithm)asymAlg;
						rsa.ImportParameters((System.Security.Cryptography.RSAParameters)key);
						bool isVerified = rsa.J(hash, hashAlgo, signature, fipsCompliance, mgfHashAlgo, saltSize, rsaPKCS1);
						return isVerified;
					}
				}
				else if (key is EcKey)
				{
					System.Security.Cryptography.AsymmetricAlgorithm asymAlg = CreateAsymmetricAlgorithm("ECDSA");
					if (asymAlg is EcdsaCngKey)
					{
						EcdsaCngKey ec = (EcdsaCngKey)asymAlg;
						ec.ImportParameters((EcKey)key);
						bool isVerified = ec.VerifyHash(hash, signature);
						return isVerified;
					}
					else
					{
						CngEcAlgorithm ec = (CngEcAlgorithm)asymAlg;
						ec.n((EcKey)key);
						bool isVerified = ec.M(hash, signature);
						return isVerified;
					}
				}
				else
				{
					System.Security.Cryptography.AsymmetricAlgorithm asymAlg = CreateAsymmetricAlgorithm("DSA");
					if (asymAlg is System.Security.Cryptography.DSACryptoServiceProvider)
					{
						System.Security.Cryptography.DSACryptoServiceProvider dsaProv = (System.Security.Cryptography.DSACryptoServiceProvider)asymAlg;
						System.Security.Cryptography.DSAParameters dsaKeyParams = (System.Security.Cryptography.DSAParameters)key;
						NormalizeDsaParameters(ref dsaKeyParams);
						dsaProv.ImportParameters(dsaKeyParams);
						// The signature is r and s laid side by side, so its fixed width is twice
						// the length of Q.
						byte[] signatureCheckBytes = PadToLength(dsaKeyParams.Q.Length * 2, signature);
						bool isVerified = dsaProv.VerifyHash(hash, hashAlgo, signatureCheckBytes);
						return isVerified;
					}
					else
					{
						DsaAlgorithm dsa = (DsaAlgorithm)asymAlg;
						dsa.Eq((System.Security.Cryptography.DSAParameters)key);
						bool isVerified = dsa.J(hash, hashAlgo, signature);
						return isVerified;
					}
				}
			}
			catch (System.Security.Cryptography.CryptographicException e)
			{
			}
			return false;
		}

		/// <summary>
		/// Encrypts the specified array using the specified RSA key and the specified value indicating
		/// whether OAEP padding is used.
		/// </summary>
		public static byte[] EncryptData(object key, byte[] input, bool fOAEP)
		{
			byte[] encrypted = EncryptWithOptions(key, input, fOAEP, null, null, null);
			return encrypted;
		}

		/// <summary>
		/// Encrypts the specified array using the specified RSA key and the specified value indicating
		/// whether OAEP padding is used.
		/// </summary>
		public static byte[] EncryptWithOptions(object key, byte[] input, bool fOAEP, byte[] label, object mgfHash, string mgfHashAlg)
		{
			string algName = "UNKNOWN";
			if (key is System.Security.Cryptography.RSAParameters)
			{
				algName = "RSA";
				System.Security.Cryptography.AsymmetricAlgorithm asymAlg = CreateAsymmetricAlgorithm(algName);
				if (asymAlg is System.Security.Cryptography.RSACryptoServiceProvider)
				{
					System.Security.Cryptography.RSACryptoServiceProvider rsaProv = (System.Security.Cryptography.RSACryptoServiceProvider)asymAlg;
					System.Security.Cryptography.RSAParameters rsaKeyParams = (System.Security.Cryptography.RSAParameters)key;
					NormalizeRsaParameters(ref rsaKeyParams);
					rsaProv.ImportParameters(rsaKeyParams);
					byte[] encrypted = rsaProv.Encrypt(input, fOAEP);
					return encrypted;
				}
				else
				{
					RsaAlgorithm rsa = (RsaAlgorithm)asymAlg;
					rsa.ImportParameters((System.Security.Cryptography.RSAParameters)key);
					byte[] encrypted = rsa.R(input, fOAEP, label, mgfHash, mgfHashAlg);
					return encrypted;
				}
			}
			else if (key is System.Security.Cryptography.DSAParameters)
			{
				algName = "DSA";
			}
			// Reached for DSA keys and for every key type other than RSA. DSA only changes the
			// name shown in the message.
			throw new System.Security.Cryptography.CryptographicException("Algorithm \"" + algName + "\" cannot be used to for public-key data encryption.");
		}

		/// <summary>
		/// Decrypts the specified array using the specified RSA key and the specified value indicating
		/// whether OAEP padding is used.
		/// </summary>
		public static byte[] DecryptData(object key, byte[] input, bool fOAEP)
		{
			byte[] decrypted = DecryptWithOptions(key, input, fOAEP, (byte[])null, (object)null, (string)null);
			return decrypted;
		}

		/// <summary>
		/// Decrypts the specified array using the specified RSA key and the specified value indicating
		/// whether OAEP padding is used with the given custom label and MGF hash algorithm.
		/// </summary>
		public static byte[] DecryptWithOptions(object key, byte[] input, bool fOAEP, byte[] label, object mgfHash, string mgfHashAlg)
		{
			string algName = "UNKNOWN";
			if (key is System.Security.Cryptography.RSAParameters)
			{
				algName = "RSA";
				System.Security.Cryptography.AsymmetricAlgorithm asymAlg = CreateAsymmetricAlgorithm(algName);
				if (asymAlg is System.Security.Cryptography.RSACryptoServiceProvider)
				{
					System.Security.Cryptography.RSACryptoServiceProvider rsaProv = (System.Security.Cryptography.RSACryptoServiceProvider)asymAlg;
					System.Security.Cryptography.RSAParameters rsaKeyParams = (System.Security.Cryptography.RSAParameters)key;
					NormalizeRsaParameters(ref rsaKeyParams);
					rsaProv.ImportParameters(rsaKeyParams);
					byte[] decrypted = rsaProv.Decrypt(input, fOAEP);
					return decrypted;
				}
				else
				{
					RsaAlgorithm rsa = (RsaAlgorithm)asymAlg;
					rsa.ImportParameters((System.Security.Cryptography.RSAParameters)key);
					byte[] decrypted = rsa.g(input, fOAEP, label, mgfHash, mgfHashAlg);
					return decrypted;
				}
			}
			else if (key is System.Security.Cryptography.DSAParameters)
			{
				algName = "DSA";
			}
			throw new System.Security.Cryptography.CryptographicException("Algorithm \"" + algName + "\" cannot be used to for public-key data decryption.");
		}

		/// <summary>
		/// Derives a key from a password using PBKDF2
		/// </summary>
		public static byte[] DeriveKeyPbkdf2(int keySize, string hashAlgorithm, byte[] password, byte[] salt, int iterations)
		{
			// In FIPS mode the derivation takes the platform path, which adds the salt-length and
			// Windows-only checks below.
			if (AlgorithmFactory.Q())
			{
				byte[] key = DeriveKeyFips(keySize, hashAlgorithm, password, salt, iterations);
				return key;
			}
			else
			{
				Pbkdf2Builder keyGen = new Pbkdf2Builder();
				keyGen.j(hashAlgorithm);
				// The iteration count passed to the builder is eight times the caller's value.
				keyGen.p(iterations * 8);
				keyGen.d(password);
				keyGen.Q(keySize);
				keyGen.W(salt);
				byte[] key = keyGen.C();
				return key;
			}
		}

		private static byte[] DeriveKeyFips(int keySize, string hashAlgorithm, byte[] password, byte[] salt, int iterations)
		{
			// FIPS mode needs a salt of at least 16 bytes. Example: a 12-byte salt throws here.
			if (salt.Length < 16)
			{
				throw new System.Security.Cryptography.CryptographicException("Salt too short. FIPS mode requires that salt must be at least 16 bytes (128 bits), but the salt is only " + salt.Length + " bytes.");
			}
			if (SessionBase.IsWindowsPlatform())
			{
			return Pbkdf2Provider.R(keySize, hashAlgorithm, password, salt, iterations);
			}
			else
			{
				throw new System.Security.Cryptography.CryptographicException("FIPS compliant PBKDF2 is supported for Windows only.");
			}
		}

		/// <summary>
		/// Exchanges secret data using another party's public key and the given private key.
		/// </summary>
		public static byte[] DeriveEcdhSecret(EcKey privateKey, EcKey pubKey)
		{
			// The private key is checked for null, but pubKey is used without a check.
			if (privateKey == null)
			{
				throw new System.Security.Cryptography.CryptographicException("Private key is missing. Should not happen.");
			}
			// Both keys must be on the same curve before any secret is derived.
			if (privateKey.CurveId != pubKey.CurveId)
			{
				throw new System.Security.Cryptography.CryptographicException("Not on the same curve. Should not happen.");
			}
			byte[] bytes;
			if (SessionBase.UseFipsCompliantApi)
			{
				EcdsaCngKey ecdh = new EcdsaCngKey();
				ecdh.ImportParameters(privateKey);
				bytes = ecdh.DeriveKeyMaterial(pubKey, 99, null, null, null);
			}
			else
			{
				bytes = CngEcAlgorithm.L(privateKey.GetPrivateKey(), pubKey, false);
			}
			return bytes;
		}

		/// <summary>
		/// Generates key for key exchange
		/// </summary>
		public static object CreateEcdhKey(int keySize)
		{
			System.Security.Cryptography.AsymmetricAlgorithm asymAlg = CreateAsymmetricAlgorithm("ecdh");
			if (asymAlg is EcdsaCngKey)
			{
				EcdsaCngKey ka = (EcdsaCngKey)asymAlg;
				ka.SetCurveId(keySize);
				object result = ka.CreateKeyParameters(true);
				return result;
			}
			else
			{
				CngEcAlgorithm ka = (CngEcAlgorithm)asymAlg;
				ka.j(keySize);
				object result = ka.I(true);
				return result;
			}
		}

		/// <summary>
		/// Gets the bytes of the specified number without a leading zero byte.
		/// </summary>
		public static byte[] GetBigNumberBytes(BigNumber z)
		{
			byte[] fi = StripLeadingZero(z.EZ());
			return fi;
		}

		/// <summary>
		/// Removes the leading byte if it is zero.
		/// </summary>
		public static byte[] StripLeadingZero(byte[] array)
		{
			// Only one leading zero byte is removed. An empty array throws
			// IndexOutOfRangeException.
			if (array[0] == 0)
			{
				byte[] ai = new byte[array.Length - 1];
				System.Array.Copy(array, 1, ai, 0, ai.Length);
				array = ai;
			}
			return array;
		}

		/// <summary>
		/// Resizes DSA dataset
		/// </summary>
		public static void NormalizeDsaParameters(ref System.Security.Cryptography.DSAParameters dsa)
		{
			// Rounds the bit length of P, plus one byte, down to a multiple of 64. Example: a
			// 129-byte P (1032 bits) gives (1032 + 8) / 64 * 64 = 1024 bits.
			int num = (dsa.P.Length * 8 + 8) / 64 * 64;
			dsa.Y = PadToLength(num / 8, dsa.Y);
			dsa.G = PadToLength(num / 8, dsa.G);
			dsa.P = PadToLength(num / 8, dsa.P);
			int num2;
			// Q and X get 160 bits below 2048-bit P. Between 2048 and 3072 bits they get 256 bits
			// when Q is already 31 to 33 bytes long, otherwise 224. From 3072 bits up they get
			// 256.
			if (num < 2048)
			{
				num2 = 160;
			}
			else if (num < 3072)
			{
				if (dsa.Q.Length <= 33 && dsa.Q.Length >= 31)
				{
					num2 = 256;
				}
				else
				{
					num2 = 224;
				}
			}
			else
			{
				num2 = 256;
			}
			dsa.Q = PadToLength(num2 / 8, dsa.Q);
			dsa.X = PadToLength(num2 / 8, dsa.X);
		}

		/// <summary>
		/// Resizes RSA dataset
		/// </summary>
		public static void NormalizeRsaParameters(ref System.Security.Cryptography.RSAParameters rsa)
		{
			// A key with no modulus is left untouched.
			if (rsa.Modulus == null)
			{
				return;
			}
			// Rounds the modulus length in bytes to a multiple of 8, going up when the remainder
			// is 4 or more. Example: a 255-byte modulus gives 256 bytes (2048 bits), and a
			// 259-byte modulus gives 256 as well.
			int num = (rsa.Modulus.Length - rsa.Modulus.Length % 8 + (rsa.Modulus.Length % 8 < 4 ? 0 : 8)) * 8;
			// PadToLength left-pads with zeros or drops leading bytes, so the modulus and D take
			// num/8 bytes and the CRT values take half that.
			rsa.Modulus = PadToLength(num / 8, rsa.Modulus);
			rsa.D = PadToLength(num / 8, rsa.D);
			rsa.P = PadToLength(num / 16, rsa.P);
			rsa.Q = PadToLength(num / 16, rsa.Q);
			rsa.DQ = PadToLength(num / 16, rsa.DQ);
			rsa.InverseQ = PadToLength(num / 16, rsa.InverseQ);
			rsa.DP = PadToLength(num / 16, rsa.DP);
		}

		public static byte[] PadToLength(int minLength, byte[] array)
		{
			byte[] result;
			// A null component stays null, so absent private parts of a public key pass through
			// unchanged.
			if (array == null)
			{
				result = null;
			}
			else
			{
				// A positive difference prepends zero bytes. A negative difference drops that many
				// leading bytes, keeping the low-order end of the big-endian value.
				int num = minLength - array.Length;
				if (num != 0)
				{
					byte[] array2 = new byte[array.Length + num];
					if (num > 0)
					{
						System.Array.Copy(array, 0, array2, num, array.Length);
					}
					else
					{
						System.Array.Copy(array, -num, array2, 0, array2.Length);
					}
					result = array2;
				}
				else
				{
					result = array;
				}
			}
			return result;
		}

		/// <summary>
		/// Gets the minimum key size allowed by algorithm.
		/// </summary>
		public static int GetKeySizeMin(System.Security.Cryptography.KeySizes keySize)
		{
			int minSize = keySize.MinSize;
			return minSize;
		}

		/// <summary>
		/// Gets the maximal key size allowed by algorithm.
		/// </summary>
		public static int GetKeySizeMax(System.Security.Cryptography.KeySizes keySize)
		{
			int maxSize = keySize.MaxSize;
			return maxSize;
		}

		/// <summary>
		/// Gets the skip size allowed by algorithm.
		/// </summary>
		public static int GetKeySizeStep(System.Security.Cryptography.KeySizes keySize)
		{
			int skipSize = keySize.SkipSize;
			return skipSize;
		}

		/// <summary>
		/// A size is valid if it falls inside any range and sits a whole number of steps above that
		/// range's minimum. Example: with a range of 128 to 256 in steps of 64, the value 192
		/// passes and 160 fails.
		/// </summary>
		public static bool IsValidKeySize(System.Security.Cryptography.KeySizes[] keySizes, int keySize)
		{
			for (int i = 0; i < keySizes.Length; ++i)
			{
				System.Security.Cryptography.KeySizes ks = keySizes[i];
				if (keySize >= GetKeySizeMin(ks) && keySize <= GetKeySizeMax(ks))
				{
					int num = keySize - GetKeySizeMin(ks);
					// A step of zero throws DivideByZeroException, and this happens even for
					// single-value ranges.
					if (num % GetKeySizeStep(ks) == 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The message combines the smallest minimum, the largest maximum and the first nonzero
		/// step across all ranges, so it may not describe any single range exactly.
		/// </summary>
		public static void ThrowInvalidKeySize(System.Security.Cryptography.KeySizes[] keySizes)
		{
			int minSize = 0;
			int maxSize = 0;
			int skipSize = 0;
			for (int i = 0; i < keySizes.Length; ++i)
			{
				System.Security.Cryptography.KeySizes ks = keySizes[i];
				if (minSize == 0 || GetKeySizeMin(ks) < minSize)
				{
					minSize = GetKeySizeMin(ks);
				}
				if (maxSize == 0 || GetKeySizeMax(ks) > maxSize)
				{
					maxSize = GetKeySizeMax(ks);
				}
				if (skipSize == 0)
				{
					skipSize = GetKeySizeStep(ks);
				}
			}
			throw new System.Security.Cryptography.CryptographicException("Invalid key size: must be a multiple of " + skipSize + " bits between " + minSize + " and " + maxSize + ".");
		}

		/// <summary>
		/// Returns null when no candidate is found. When the first division result y is nonzero, y
		/// is returned only if it lies between n and r.
		/// </summary>
		private static BigNumber SearchPrime(BigNumber n, BigNumber r, BigNumber d, BigNumber e)
		{
			BigNumber y = d.T(e);
			BigNumber two = BigNumber.g(2);
			LucasSequence mr;
			if (!y.Equals(BigNumber.asz))
			{
				if (n.eB(y) > 0 || y.eB(r) > 0)
				{
					return null;
				}
				return y;
			}
			else
			{
				if (e.eg(0))
				{
					return SearchPrime(n, r, BigNumber.asz.V(d).B(e).C(two).R(d), e.B(two));
				}
				n = d.V(n).C(e).R(n);
				if (n.eB(r) == 1)
				{
					return null;
				}
				mr = new LucasSequence(n, r, e);
				n = mr.S();
				while (n != null)
				{
					// Each candidate from the sequence must pass the primality test with parameter
					// 20 before it is returned.
					if (n.ey(20))
					{
						return n;
					}
					n = mr.S();
				}
				return null;
			}
		}

		public static BigNumber GenerateRandomPrime(BigNumber n, BigNumber r, BigNumber d, BigNumber e, System.Random random)
		{
			BigNumber y;
			int attempts = 0;
			while (true)
			{
				attempts = attempts + 1;
				// On the sixteenth attempt the search starts from n itself, and the loop continues
				// with random starts if that yields nothing.
				if (attempts == 16)
				{
					BigNumber m = n;
					y = SearchPrime(m, r, d, e);
					if (y == null)
					{
						return null;
					}
					if (SearchPrime(y, r, d, e) == null)
					{
						return y;
					}
				}
				BigNumber sqrtRange = r.V(n);
				do
				{
					// Draws candidates until one is no greater than r minus n. This is rejection
					// sampling, which keeps the distribution even over the range.
					y = new BigNumber(sqrtRange.EN(), random);
				} while (y.eB(sqrtRange) > 0);
				y = y.R(n);
				BigNumber e2 = y.R(e.B(BigNumber.g(r.EN())));
				// The upper bound for the search is capped at r.
				if (e2.eB(r) > 0)
				{
					e2 = r;
				}
				y = SearchPrime(y, e2, d, e);
				if (y != null)
				{
					return y;
				}
			}
		}

		/// <summary>
		/// Expects a DER SEQUENCE (tag 48) holding two INTEGERs (tag 2) and copies them into First
		/// and Second. It returns false on any truncation or unexpected tag, but INTEGER lengths
		/// use only the short form.
		/// </summary>
		public static bool ParseRsaKeyBlob(byte[] data, BytePair signature)
		{
			int dataLength = data == null ? 0 : data.Length;
			if (dataLength < 6)
			{
				return false;
			}
			int offset = 0;
			int numBytes = 0;
			if (data[offset++] != 48)
			{
				return false;
			}
			int length = (int)(data[offset++] & 0xff);
			// In the long form the low seven bits give how many length bytes follow. More than 4
			// is rejected so the length fits in an int.
			if ((length & 0x80) > 0)
			{
				length &= -129;
				if (length > 4)
				{
					return false;
				}
				for (int i = 0; i < length; i++)
				{
					if (offset >= dataLength)
					{
						return false;
					}
					numBytes = (numBytes << 8) | (int)(data[offset++] & 0xff);
				}
			}
			else
			{
				numBytes = length;
			}
			if (offset + numBytes > dataLength)
			{
				return false;
			}
			if (data[offset++] != 2)
			{
				return false;
			}
			int rLength = (int)(data[offset++] & 0xff);
			if (offset + rLength > dataLength)
			{
				return false;
			}
			signature.First = new byte[rLength];
			System.Array.Copy(data, offset, signature.First, 0, rLength);
			offset += rLength;
			// At least one byte must remain after r for the second INTEGER header.
			if (offset >= dataLength)
			{
				return false;
			}
			if (data[offset++] != 2)
			{
				return false;
			}
			int sLength = (int)(data[offset++] & 0xff);
			if (offset + sLength > dataLength)
			{
				return false;
			}
			signature.Second = new byte[sLength];
			System.Array.Copy(data, offset, signature.Second, 0, sLength);
			return true;
		}

		public static byte[] ToAsn1IntegerBytes(byte[] arr)
		{
			byte[] result = arr;
			int length = arr.Length;
			// A leading byte of 128 or more would read as negative, so a zero byte is prepended. A
			// single-byte input is never padded.
			bool noMSB = length > 1 && !((arr[0] & 0xff) < 128);
			if (noMSB)
			{
				result = new byte[length + 1];
				System.Array.Copy(arr, 0, result, 1, length);
				return result;
			}
			// A redundant leading zero is dropped only when the next byte is under 128 and the
			// array has more than two bytes.
			bool unnecessaryLeadingMSB = length > 2 && arr[0] == 0 && (arr[1] & 0xff) < 128;
			if (unnecessaryLeadingMSB)
			{
				result = new byte[length - 1];
				System.Array.Copy(arr, 1, result, 0, result.Length);
			}
			return result;
		}

		public static byte[] EncodeDsaSignature(byte[] r, byte[] s)
		{
			byte[] signature;
			int arrayIndex = 0;
			r = ToAsn1IntegerBytes(r);
			s = ToAsn1IntegerBytes(s);
			// The 4 covers the two INTEGER tag and length bytes. Content of 128 bytes or more uses
			// the one-byte long form 0x81, so it must stay under 256.
			int contentLength = r.Length + s.Length + 4;
			if ((contentLength & 0x80) > 0)
			{
				signature = new byte[contentLength + 3];
				signature[arrayIndex++] = 48;
				signature[arrayIndex++] = (byte)0x81;
			}
			else
			{
				signature = new byte[contentLength + 2];
				signature[arrayIndex++] = 48;
			}
			signature[arrayIndex++] = (byte)(contentLength & 0xff);
			signature[arrayIndex++] = 2;
			signature[arrayIndex++] = (byte)(r.Length & 0xff);
			System.Array.Copy(r, 0, signature, arrayIndex, r.Length);
			arrayIndex += r.Length;
			signature[arrayIndex++] = 2;
			signature[arrayIndex++] = (byte)(s.Length & 0xff);
			System.Array.Copy(s, 0, signature, arrayIndex, s.Length);
			return signature;
		}

		public static bool IsWeakDesKey(byte[] keyBytes)
		{
			bool isWeakKey = MatchesWeakDesKey(keyBytes, 0);
			return isWeakKey;
		}

		/// <summary>
		/// Compares 8 bytes starting at offset against each table entry. The buffer must have at
		/// least offset + 8 bytes, or it throws IndexOutOfRangeException.
		/// </summary>
		public static bool MatchesWeakDesKey(byte[] buf, int offset)
		{
			byte[][] weakKeys = new byte[][]
			{
				new byte[] {0x01, (byte)0xFE, 0x01, (byte)0xFE, 0x01, (byte)0xFE, 0x01, (byte)0xFE},
				new byte[] {(byte)0xFE, 0x01, (byte)0xFE, 0x01, (byte)0xFE, 0x01, (byte)0xFE, 0x01},

				new byte[] {0x1F, (byte)0xE0, 0x1F, (byte)0xE0, 0x0E, (byte)0xF1, 0x0E, (byte)0xF1},
				new byte[] {(byte)0xE0, 0x1F, (byte)0xE0, 0x1F, (byte)0xF1, 0x0E, (byte)0xF1, 0x0E},

				new byte[] {0x01, (byte)0xE0, 0x01, (byte)0xE0, 0x01, (byte)0xF1, 0x01, (byte)0xF1},
				new byte[] {(byte)0xE0, 0x01, (byte)0xE0, 0x01, (byte)0xF1, 0x01, (byte)0xF1, 0x01},

				new byte[] {0x1F, (byte)0xFE, 0x1F, (byte)0xFE, 0x0E, (byte)0xFE, 0x0E, (byte)0xFE},
				new byte[] {(byte)0xFE, 0x1F, (byte)0xFE, 0x1F, (byte)0xFE, 0x0E, (byte)0xFE, 0x0E},

				new byte[] {0x01, 0x1F, 0x01, 0x1F, 0x01, 0x0E, 0x01, 0x0E},
				new byte[] {0x1F, 0x01, 0x1F, 0x01, 0x0E, 0x01, 0x0E, 0x01},

				new byte[] {(byte)0xE0, (byte)0xFE, (byte)0xE0, (byte)0xFE, (byte)0xF1, (byte)0xFE, (byte)0xF1, (byte)0xFE},
				new byte[] {(byte)0xFE, (byte)0xE0, (byte)0xFE, (byte)0xE0, (byte)0xFE, (byte)0xF1, (byte)0xFE, (byte)0xF1}
			};
			for (int i = 0; i < weakKeys.Length; ++i)
			{
				int j;
				// The loop leaves j at 8 only when every byte matched.
				for (j = 0; j < 8; ++j)
				{
					if (weakKeys[i][j] != buf[j + offset])
					{
						break;
					}
				}
				if (j == 8)
				{
					return true;
				}
			}
			return false;
		}

		public static bool IsSemiWeakDesKey(byte[] keyBytes)
		{
			bool isSemiWeakKey = MatchesSemiWeakDesKey(keyBytes, 0);
			return isSemiWeakKey;
		}

		/// <summary>
		/// Uses the same 8-byte comparison against a separate table. The same length precondition
		/// applies.
		/// </summary>
		public static bool MatchesSemiWeakDesKey(byte[] buf, int offset)
		{
			byte[][] semiWeakKeys = new byte[][]
			{
				new byte[] {0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01},
				new byte[] {(byte)0xFE, (byte)0xFE, (byte)0xFE, (byte)0xFE, (byte)0xFE, (byte)0xFE, (byte)0xFE, (byte)0xFE},

				new byte[] {0x1F, 0x1F, 0x1F, 0x1F, 0x0E, 0x0E, 0x0E, 0x0E},
				new byte[] {(byte)0xE0, (byte)0xE0, (byte)0xE0, (byte)0xE0, (byte)0xF1, (byte)0xF1, (byte)0xF1, (byte)0xF1}
			};
			for (int i = 0; i < semiWeakKeys.Length; ++i)
			{
				int j;
				for (j = 0; j < 8; ++j)
				{
					if (semiWeakKeys[i][j] != buf[j + offset])
					{
						break;
					}
				}
				if (j == 8)
				{
					return true;
				}
			}
			return false;
		}
	}
}
