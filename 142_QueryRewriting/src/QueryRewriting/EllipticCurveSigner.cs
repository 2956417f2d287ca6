/*
 * Holds one mutable EccKey and uses it for signing, verifying and key agreement, picking between
 * two families of curve code by flags the key reports. When key.Wb() is false, SignData and
 * VerifyData hash with DefaultHashAlgorithm and go through SignHash and VerifyHash to an
 * ECDSA-style routine. That routine is built on DIV big-number calls and PrimeFieldOps point
 * arithmetic. Otherwise SignWithKey and VerifyWithKey route to the Ed25519-named and Ed448-named
 * routines, each with plain, context and prehash forms. DeriveTlsKey and DeriveConcatKey get a raw
 * shared value from DerivePublicKey, then pass it through a TLS-style PRF, a concatenation KDF,
 * CipherRegistry.X, or nothing. The key and the format and validation flags are instance state
 * shared by all operations, so setters and imports must run before the calls they should affect.
 */
using System;
using System.Security.Cryptography;

namespace QueryRewriting
{
	internal sealed class EllipticCurveSigner : AsymmetricAlgorithm
	{
		/// <summary>
		/// The working key. ImportKeyParameters fills this object in place through j, but
		/// ExportKeyParameters may swap in a new object from EccKey.gg. A reference taken earlier
		/// from GetKeyParameters stops tracking the signer after such a swap.
		/// </summary>
		private EccKey key = new EccKey();
		/// <summary>
		/// Read only by SignEcdsa. 0 selects raw r followed by s, and any other value selects
		/// CipherRegistry.Ah. The value 1 together with reduceHash selects reducing the digest by
		/// the order instead of shifting it. Set through SetContextFlag.
		/// </summary>
		private int signatureFormat = 0;
		/// <summary>
		/// Passed to key.D by ImportKeyParameters and by ValidateKey.
		/// </summary>
		private bool strictValidation = false;
		/// <summary>
		/// When true, the digest may be taken modulo the order instead of being right-shifted.
		/// SignEcdsa also requires signatureFormat 1 for that; VerifyEcdsa also requires a
		/// signature that CipherRegistry.AA failed to parse.
		/// </summary>
		private bool reduceHash = false;

        public EllipticCurveSigner()
		{
		}

        /// <summary>
        /// Stores the value without checking it; see signatureFormat for the values SignEcdsa tells
        /// apart.
        /// </summary>
        public void SetContextFlag(int value)
		{
			signatureFormat = value;
		}

        /// <summary>
        /// Writes key.fkw on the current key object. ExportKeyParameters passes that value to
        /// EccKey.gg when it has to replace the key, so set it before exporting.
        /// </summary>
        public void SetCurveKind(int value)
		{
			key.fkw = value;
		}

        public override void FromXmlString(string xmlString)
		{
		}

        public override string ToXmlString(bool includePrivateParameters)
		{
			string result = "";
			return result;
		}

        /// <summary>
        /// Returns the live key object, not a copy, so changes made through it reach this signer
        /// directly.
        /// </summary>
        public EccKey GetKeyParameters()
		{
			EccKey result = key;
			return result;
		}

		/// <summary>
		/// Produces a new EccKey copied from the current one through j, with private parts only
		/// when includePrivate is true. When key.b() is false, the current key is first replaced by
		/// EccKey.gg(key.fkw), and that replacement stays as the signer's key for later calls.
		/// </summary>
		public EccKey ExportKeyParameters(bool includePrivate)
		{
			EccKey copy, result;
			bool hasKey = key.b();
			if ( !hasKey )
			{
				key = EccKey.gg(key.fkw);
			}
			copy = new EccKey();
			copy.j(key, includePrivate);
			result = copy;
			return result;
		}

        /// <summary>
        /// Checks the incoming parameters with D before anything is copied, so an invalid set
        /// throws and leaves the current key unchanged. On success, j copies into the existing key
        /// object with the flag true.
        /// </summary>
        public void ImportKeyParameters(EccKey parameters)
		{
			bool valid = parameters.D(strictValidation);
			if ( !valid )
			{
				throw new CryptographicException("Specified ECC parameters are invalid.");
			}
			key.j(parameters, true);
		}

        /// <summary>
        /// When key.Wb() is true, the raw data goes straight to SignWithKey, unhashed and with an
        /// empty context. Otherwise the data is hashed with DefaultHashAlgorithm and the digest is
        /// signed by SignHash, which applies its own checks.
        /// </summary>
        public byte[] SignData(byte[] data)
		{
			HashAlgorithm hash;
			byte[] result;
			bool notEdwards = !key.Wb();
			if ( !notEdwards )
			{
				result = SignWithKey(data, false, EmptyBytes);
			}
			else
			{
				hash = new DefaultHashAlgorithm();
				result = SignHash(hash.ComputeHash(data));
			}
			return result;
		}

        /// <summary>
        /// Mirrors SignData: the same key.Wb() test chooses between VerifyWithKey on the raw data
        /// with an empty context and VerifyHash on a DefaultHashAlgorithm digest. A signature
        /// therefore verifies only through the same route that made it.
        /// </summary>
        public bool VerifyData(byte[] data, byte[] signature)
		{
			HashAlgorithm hash;
			bool result;
			bool notEdwards = !key.Wb();
			if ( !notEdwards )
			{
				result = VerifyWithKey(data, signature, false, EmptyBytes);
			}
			else
			{
				hash = new DefaultHashAlgorithm();
				result = VerifyHash(hash.ComputeHash(data), signature);
			}
			return result;
		}

        /// <summary>
        /// When key.Wb() is true, the hash goes to SignWithKey flagged as prehashed, which ends in
        /// the Ph routines; those throw for any hash that is not 64 bytes. Otherwise the checks
        /// below run in order, each throwing before SignEcdsa runs: a null hash, a missing key.fkv
        /// or key.d, then a missing key.fku.
        /// </summary>
        public byte[] SignHash(byte[] rgbHash)
		{
			byte[] result;
			bool check = !key.Wb();
			if ( !check )
			{
				result = SignWithKey(rgbHash, true, EmptyBytes);
			}
			else
			{
				check = !( rgbHash == null );
				if ( !check )
				{
					throw new ArgumentNullException("rgbHash");
				}
				check = key.fkv != null && key.d != null;
				if ( !check )
				{
					throw new CryptographicException("Specified ECC parameters are invalid.");
				}
				check = !( key.fku == null );
				if ( !check )
				{
					throw new CryptographicException("Cannot sign without a private key.");
				}
				result = SignEcdsa(rgbHash);
			}
			return result;
		}

		/// <summary>
		/// Same split as SignHash. In the key.Wb() route, a signature of the wrong length gives
		/// false. In the other route, null arguments and a missing key.fkv or key.d throw, while
		/// out-of-range r or s values are left for VerifyEcdsa to reject with false.
		/// </summary>
		public bool VerifyHash(byte[] rgbHash, byte[] rgbSignature)
		{
			bool result;
			bool check = !key.Wb();
			if ( !check )
			{
				result = VerifyWithKey(rgbHash, rgbSignature, true, EmptyBytes);
			}
			else
			{
				check = !( rgbHash == null );
				if ( !check )
				{
					throw new ArgumentNullException("rgbHash");
				}
				check = !( rgbSignature == null );
				if ( !check )
				{
					throw new ArgumentNullException("rgbSignature");
				}
				check = key.fkv != null && key.d != null;
				if ( !check )
				{
					throw new CryptographicException("Specified ECC parameters are invalid.");
				}
				result = VerifyEcdsa(rgbHash, rgbSignature);
			}
			return result;
		}

        /// <summary>
        /// Thin public entry to DeriveSharedKey. kdf selects the post-processing there, and label
        /// and seed are required only for kdf 12.
        /// </summary>
        public byte[] DeriveTlsKey(EccKey otherKey, int kdf, byte[] label, byte[] seed, byte[] extra)
		{
			byte[] result = DeriveSharedKey(otherKey, kdf, label, seed, extra);
			return result;
		}

		/// <summary>
		/// A null or empty hashName falls back to SHA256 before DeriveConcatKeyCore resolves it
		/// through CipherRegistry.T; the remaining arguments are checked there.
		/// </summary>
		public byte[] DeriveConcatKey(EccKey otherKey, string hashName, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo)
		{
			byte[] result;
			bool check = hashName != null && hashName.Length != 0;
			if ( !check )
			{
				hashName = "SHA256";
			}
			result = DeriveConcatKeyCore(otherKey, hashName, algorithmId, partyUInfo, partyVInfo, suppPubInfo, suppPrivInfo);
			return result;
		}

		#region Properties

		/// <summary>
		/// Reports a fixed name whichever curve family the key uses.
		/// </summary>
		public override string SignatureAlgorithm
		{
			get
			{
				string result = "ECDsa";
				return result;
			}
		}

		public override string KeyExchangeAlgorithm
		{
			get
			{
				string result = null;
				return result;
			}
		}

		#endregion

        ~EllipticCurveSigner()
		{
		}

        protected override void Dispose(bool disposing)
		{
		}

        /// <summary>
        /// Runs before any arithmetic in SignEcdsa, VerifyEcdsa and both derivation paths. key.P()
        /// must exist and pass zd(), and then the key must pass D with strictValidation. The curve
        /// check comes first, so a missing curve reports as invalid curve parameters rather than an
        /// invalid key.
        /// </summary>
        private void ValidateKey()
		{
			bool check = key.P() != null && key.P().zd();
			if ( !check )
			{
				throw new CryptographicException("Invalid curve parameters");
			}
			check = key.D(strictValidation);
			if ( !check )
			{
				throw new CryptographicException("The key is invalid");
			}
		}

		/// <summary>
		/// Computes an ECDSA-style signature over an already hashed value. It fits the digest to
		/// the order's size and draws a nonce. r is the x result of multiplying the base point by
		/// the nonce, and s is formed from the nonce inverse, the private value, r and the digest.
		/// Base coordinates and curve coefficients go through CurveParameters.A against the prime,
		/// while the order, digest and private value are read raw.
		/// </summary>
		byte[] SignEcdsa(byte[] hash)
		{
			CurveParameters curve = key.P();
			byte[] orderData = curve.I;
			byte[] primeData = curve.flj;
			byte[] privateData = key.fku;
			byte[] aData = curve.c;
			byte[] bData = curve.L;
			byte[] gxData = curve.U;
			byte[] gyData = curve.flk;
			int fieldParam = curve.fln;
			int fieldType = curve.J;
			DIV digest, baseX, baseY, curveA, curveB, order, prime, privateValue, sigR, sigS, pointX, pointY, nonce, nonceInverse, temp;
			int orderBytes, shift;
			byte[] rBytes, sBytes, signature, result;
			// Every curve field and the private data must be non-null and non-empty. This runs
			// before ValidateKey, so missing material reports as bad key material.
			bool check = orderData != null && orderData.Length != 0 && primeData != null && primeData.Length != 0 && privateData != null && privateData.Length != 0 && aData != null && aData.Length != 0 && bData != null && bData.Length != 0 && gxData != null && gxData.Length != 0 && gyData != null && gyData.Length != 0;
			if ( !check )
			{
				throw new CryptographicException("Bad key material.");
			}
			ValidateKey();
			digest = new DIV();
			baseX = new DIV();
			baseY = new DIV();
			curveA = new DIV();
			curveB = new DIV();
			order = new DIV();
			prime = new DIV();
			privateValue = new DIV();
			sigR = new DIV();
			sigS = new DIV();
			pointX = new DIV();
			pointY = new DIV();
			nonce = new DIV();
			nonceInverse = new DIV();
			temp = new DIV();
			DIV.ReadBytes(primeData, 0, primeData.Length, prime);
			DIV.ReadBytes(orderData, 0, orderData.Length, order);
			CurveParameters.A(gxData, prime, ref baseX);
			CurveParameters.A(gyData, prime, ref baseY);
			CurveParameters.A(aData, prime, ref curveA);
			CurveParameters.A(bData, prime, ref curveB);
			// Byte width of the order, with bits rounded up: a 256-bit order gives (256 + 7) >> 3
			// = 32, and a 521-bit order gives 66. Both signature halves are padded to this width.
			orderBytes = ( DIV.BitLength(order) + 7 ) >> 3;
			DIV.ReadBytes(hash, 0, hash.Length, digest);
			DIV.ReadBytes(privateData, 0, privateData.Length, privateValue);
			// Chooses how the digest is fitted to the order. Only signatureFormat 1 with
			// reduceHash set takes the modulo path, which reduces a digest that IsGreater reports
			// above the order. Every other combination keeps the leading bits by shifting.
			check = signatureFormat != 1 || !reduceHash;
			if ( !check )
			{
				check = !DIV.IsGreater(digest, order);
				if ( !check )
				{
					DIV.Modulo(digest, order, ref temp);
					DIV.CopyFrom(ref digest, temp);
				}
			}
			else
			{
				// Counts the surplus digest bits. A 64-byte hash against a 256-bit order gives 512
				// - 256 = 256, so the digest is shifted right by 256. A 32-byte hash against the
				// same order gives 0, and a 384-bit order gives a negative value; neither is
				// shifted.
				shift = ( hash.Length << 3 ) - DIV.BitLength(order);
				check = shift <= 0;
				if ( !check )
				{
					DIV.ShiftRight(digest, shift);
				}
			}
			// Repeats with a fresh nonce until r is non-zero. With r zero, the private value would
			// drop out of the s formula below.
			do
			{
				// Draws ((orderBytes + 3) >> 2) + 2 words of randomness, 64 bits beyond the order.
				// For a 32-byte order that is 10, then reduced below n.
				DIV.Randomize(nonce, ( ( orderBytes + 3 ) >> 2 ) + 2);
				// A remainder of zero is replaced by AddSmall(temp, 1), so the nonce is never
				// zero; any other remainder becomes the nonce.
				DIV.Modulo(nonce, order, ref temp);
				check = !DIV.IsZero(temp);
				if ( !check )
				{
					DIV.AddSmall(temp, 1, nonce);
				}
				else
				{
					DIV.CopyFrom(ref nonce, temp);
				}
				// Field type 24577 routes the point multiplication to ModExpWindow and 24578
				// routes it to ComputeSplitChain, each starting from the base coordinates; any
				// other value throws. VerifyEcdsa and DerivePublicKey use the same dispatch.
				check = !( fieldType == 24577 );
				if ( !check )
				{
					PrimeFieldOps.ModExpWindow(baseX, baseY, prime, curveA, nonce, fieldParam, ref pointX, ref pointY);
				}
				else
				{
					check = !( fieldType == 24578 );
					if ( !check )
					{
						PrimeFieldOps.ComputeSplitChain(baseX, baseY, curveA, curveB, prime, nonce, fieldParam, ref pointX, ref pointY);
					}
					else
					{
						throw new CryptographicException("Unsupported field");
					}
				}
				// r is the x result of the multiplication reduced modulo the order.
				DIV.Modulo(pointX, order, ref sigR);
				check = DIV.IsZero(sigR);
			} while ( check );
			// nonceInverse comes from ExtendedGcd of the nonce and the order. pointX and pointY
			// are no longer needed as coordinates and serve below as scratch for s = (privateValue
			// * r + digest) * nonceInverse mod order.
			DIV.ExtendedGcd(nonce, order, ref temp, ref nonceInverse);
			DIV.Multiply(privateValue, sigR, ref pointY);
			DIV.Add(pointY, digest, pointX);
			DIV.Multiply(pointX, nonceInverse, ref pointY);
			DIV.Modulo(pointY, order, ref sigS);
			// Both values are written at orderBytes width so the raw layout has a fixed size. With
			// a 32-byte order the concatenated signature is 64 bytes: r in the first 32, s in the
			// last 32.
			rBytes = PrimeFieldOps.ToFixedSizeBytes(sigR, orderBytes);
			sBytes = PrimeFieldOps.ToFixedSizeBytes(sigS, orderBytes);
			// signatureFormat 0 gives the raw concatenation; any other value hands r and s to
			// CipherRegistry.Ah for its encoding.
			check = !( signatureFormat == 0 );
			if ( !check )
			{
				signature = new byte[rBytes.Length + sBytes.Length];
				Array.Copy((Array)rBytes, 0, (Array)signature, 0, rBytes.Length);
				Array.Copy((Array)sBytes, 0, (Array)signature, rBytes.Length, sBytes.Length);
			}
			else
			{
				signature = CipherRegistry.Ah(rBytes, sBytes);
			}
			result = signature;
			return result;
		}

		/// <summary>
		/// Computes u1 = s^-1 * digest and u2 = s^-1 * r modulo the order. It multiplies the base
		/// point by u1 and the public point by u2, combines the two, and accepts when the resulting
		/// x modulo the order equals r. Malformed input gives false; missing key material or an
		/// unknown field type throws.
		/// </summary>
		private bool VerifyEcdsa(byte[] hash, byte[] signature)
		{
			CurveParameters curve = key.P();
			ValidateKey();
			SignatureComponents components = new SignatureComponents();
			// The signature is first offered to CipherRegistry.AA for parsing into components. The
			// parsed flag also steers the digest adjustment further down.
			bool parsed = CipherRegistry.AA(signature, components);
			int half, rest;
			byte[] orderData, primeData, aData, bData, gxData, gyData, pubXData, pubYData;
			int fieldParam, fieldType;
			DIV digest, baseX, baseY, curveA, curveB, order, prime, pubX, pubY, sigR, sigS, sInverse,
				pointX, pointY, point2X, point2Y, u1, u2, temp;
			int primeBytes, shift;
			bool result;
			bool check = parsed;
			// If parsing fails, the bytes are read as raw r followed by s, split at half the
			// length: 64 bytes give 32 and 32, and 65 bytes give 32 and 33, so s takes the odd
			// byte. An empty signature leaves rest at 0 and returns false.
			if ( !check )
			{
				half = signature.Length >> 1;
				rest = signature.Length - half;
				check = rest > 0;
				if ( !check )
				{
					return false;
				}
				components.K = new byte[half];
				components.I = new byte[rest];
				Array.Copy((Array)signature, 0, (Array)components.K, 0, half);
				Array.Copy((Array)signature, half, (Array)components.I, 0, rest);
			}
			orderData = curve.I;
			primeData = curve.flj;
			aData = curve.c;
			bData = curve.L;
			gxData = curve.U;
			gyData = curve.flk;
			pubXData = key.fkv;
			pubYData = key.d;
			fieldParam = curve.fln;
			fieldType = curve.J;
			// Unlike in SignEcdsa, this check needs key.fkv and key.d but not the private data,
			// and it runs after ValidateKey.
			check = orderData != null && orderData.Length != 0 && primeData != null && primeData.Length != 0 && aData != null && aData.Length != 0 && bData != null && bData.Length != 0 && gxData != null && gxData.Length != 0 && gyData != null && gyData.Length != 0 && pubXData != null && pubXData.Length != 0 && pubYData != null && pubYData.Length != 0;
			if ( !check )
			{
				throw new CryptographicException("Bad key material.");
			}
			digest = new DIV();
			baseX = new DIV();
			baseY = new DIV();
			curveA = new DIV();
			curveB = new DIV();
			order = new DIV();
			prime = new DIV();
			pubX = new DIV();
			pubY = new DIV();
			sigR = new DIV();
			sigS = new DIV();
			sInverse = new DIV();
			pointX = new DIV();
			pointY = new DIV();
			point2X = new DIV();
			point2Y = new DIV();
			u1 = new DIV();
			u2 = new DIV();
			temp = new DIV();
			DIV.ReadBytes(primeData, 0, primeData.Length, prime);
			DIV.ReadBytes(orderData, 0, orderData.Length, order);
			CurveParameters.A(gxData, prime, ref baseX);
			CurveParameters.A(gyData, prime, ref baseY);
			CurveParameters.A(aData, prime, ref curveA);
			CurveParameters.A(bData, prime, ref curveB);
			// Byte width of the prime. A key.fkv or key.d longer than this gives false before it
			// reaches CurveParameters.A.
			primeBytes = ( DIV.BitLength(prime) + 7 ) >> 3;
			check = pubXData.Length <= primeBytes && !( pubYData.Length > primeBytes );
			if ( !check )
			{
				result = false;
			}
			else
			{
				CurveParameters.A(pubXData, prime, ref pubX);
				CurveParameters.A(pubYData, prime, ref pubY);
				DIV.ReadBytes(hash, 0, hash.Length, digest);
				DIV.ReadBytes(components.K, 0, components.K.Length, sigR);
				DIV.ReadBytes(components.I, 0, components.I.Length, sigS);
				// The modulo path is taken only when the signature did not parse and reduceHash is
				// set. Otherwise the digest is shifted exactly as in SignEcdsa, so signer and
				// verifier fit the same hash to the same order.
				check = parsed || !reduceHash;
				if ( !check )
				{
					check = !DIV.IsGreater(digest, order);
					if ( !check )
					{
						DIV.Modulo(digest, order, ref temp);
						DIV.CopyFrom(ref digest, temp);
					}
				}
				else
				{
					shift = ( hash.Length << 3 ) - DIV.BitLength(order);
					check = shift <= 0;
					if ( !check )
					{
						DIV.ShiftRight(digest, shift);
					}
				}
				// r and s must be non-zero and must not be reported by IsGreater as above the
				// order. Anything else returns false before any inversion.
				check = !DIV.IsGreater(sigR, order) && !DIV.IsGreater(sigS, order) && !DIV.IsZero(sigR) && !DIV.IsZero(sigS);
				if ( !check )
				{
					result = false;
				}
				else
				{
					// sInverse comes from ExtendedGcd of s and the order. temp serves as scratch
					// for both products before each is reduced into u1 and u2.
					DIV.ExtendedGcd(sigS, order, ref temp, ref sInverse);
					DIV.Multiply(sInverse, digest, ref temp);
					DIV.Modulo(temp, order, ref u1);
					DIV.Multiply(sInverse, sigR, ref temp);
					DIV.Modulo(temp, order, ref u2);
					// Each branch multiplies the base point by u1 and the public point by u2 with
					// the routine for that field type. It then combines the two results into baseX
					// and baseY, which are reused to hold the sum.
					check = !( fieldType == 24577 );
					if ( !check )
					{
						PrimeFieldOps.ModExpWindow(baseX, baseY, prime, curveA, u1, fieldParam, ref pointX, ref pointY);
						PrimeFieldOps.ModExpWindow(pubX, pubY, prime, curveA, u2, fieldParam, ref point2X, ref point2Y);
						PrimeFieldOps.GcdStyleStep(pointX, pointY, point2X, point2Y, prime, curveA, fieldParam, ref baseX, ref baseY);
					}
					else
					{
						check = !( fieldType == 24578 );
						if ( !check )
						{
							PrimeFieldOps.ComputeSplitChain(baseX, baseY, curveA, curveB, prime, u1, fieldParam, ref pointX, ref pointY);
							PrimeFieldOps.ComputeSplitChain(pubX, pubY, curveA, curveB, prime, u2, fieldParam, ref point2X, ref point2Y);
							PrimeFieldOps.ComputeRatio(pointX, pointY, point2X, point2Y, curveA, prime, fieldParam, ref baseX, ref baseY);
						}
						else
						{
							throw new CryptographicException("Unsupported field");
						}
					}
					// An empty x from the combining step gives false. Otherwise x reduced modulo
					// the order must equal r.
					check = !( baseX.Length == 0 );
					if ( !check )
					{
						result = false;
					}
					else
					{
						DIV.Modulo(baseX, order, ref temp);
						result = DIV.AreEqual(temp, sigR);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// For kdf 12 this first requires a non-empty label and a seed of exactly 64 bytes. It then
		/// validates the key, calls key.O with the peer key, and computes the raw shared value with
		/// DerivePublicKey using key.T() as the scalar and no cofactor. The chosen post-processing
		/// comes last.
		/// </summary>
		private byte[] DeriveSharedKey(EccKey otherKey, int kdf, byte[] label, byte[] seed, byte[] extra)
		{
			byte[] secret, derived, result;
			bool check = !( kdf == 12 );
			if ( !check )
			{
				check = label != null && seed != null && seed.Length != 0 && label.Length != 0;
				if ( !check )
				{
					throw new CryptographicException("TLSSeed and TLSLabel must be set.");
				}
				// The seed length is fixed at 64 bytes for this mode; a 32-byte seed throws here.
				check = seed.Length == 64;
				if ( !check )
				{
					throw new CryptographicException("TLSSeed must be 64 bytes long.");
				}
				check = label != null && label.Length > 0;
				if ( !check )
				{
					throw new CryptographicException("TLSLabel must be specified.");
				}
			}
			ValidateKey();
			key.O(otherKey);
			secret = DerivePublicKey(key.T(), otherKey, false);
			// kdf 12 feeds the shared value to TlsPrf for 48 bytes of output, and kdf 99 returns
			// it unchanged. Any other value passes it with all the inputs to CipherRegistry.X.
			check = !( kdf == 12 );
			if ( !check )
			{
				derived = TlsPrf(secret, label, seed, 48);
			}
			else
			{
				check = !( kdf == 99 );
				if ( !check )
				{
					derived = secret;
				}
				else
				{
					derived = CipherRegistry.X(kdf, label, secret, seed, extra);
				}
			}
			result = derived;
			return result;
		}

		/// <summary>
		/// ValidateKey and key.O run before the argument checks, so a bad key throws first.
		/// algorithmId, partyUInfo and partyVInfo must be non-empty, while suppPubInfo and
		/// suppPrivInfo go to EccKey.U as given.
		/// </summary>
		private byte[] DeriveConcatKeyCore(EccKey otherKey, string hashName, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo)
		{
			ValidateKey();
			key.O(otherKey);
			byte[] secret, otherInfo;
			HashAlgorithm hash;
			int keyLength;
			byte[] result;
			bool check = algorithmId != null && algorithmId.Length > 0;
			if ( !check )
			{
				throw new CryptographicException("AlgorithmID must be specified.");
			}
			check = partyUInfo != null && partyUInfo.Length > 0;
			if ( !check )
			{
				throw new CryptographicException("PartyUInfo must be specified.");
			}
			check = partyVInfo != null && partyVInfo.Length > 0;
			if ( !check )
			{
				throw new CryptographicException("PartyVInfo  must be specified.");
			}
			secret = DerivePublicKey(key.T(), otherKey, false);
			otherInfo = EccKey.U(algorithmId, partyUInfo, partyVInfo, suppPubInfo, suppPrivInfo);
			hash = CipherRegistry.T(hashName);
			// keyLength is CipherRegistry.Q(hash) / 8, which is how ConcatKdf computes its hash
			// length too. blocks is therefore 1, and a single block fills the output.
			keyLength = CipherRegistry.Q(hash) / 8;
			result = ConcatKdf(secret, hash, keyLength, otherInfo);
			return result;
		}

        /// <summary>
        /// Shared zero-length array. It is the default context for SignData and VerifyData and the
        /// fallback otherInfo in ConcatKdf.
        /// </summary>
        private static byte[] EmptyBytes = new byte[0];

		/// <summary>
		/// Builds the output block by block. Block i is the hash of the bytes StringHelper2.i gives
		/// for counter i, then the secret, then otherInfo, and it lands at offset (i - 1) *
		/// hashLength. The counter starts at 1, and blocks is raised to 1 when length is below one
		/// hash length.
		/// </summary>
		private static byte[] ConcatKdf(byte[] secret, HashAlgorithm hash, int length, byte[] otherInfo)
		{
			int hashLength = CipherRegistry.Q(hash) / 8;
			int blocks = length / hashLength;
			byte[] output;
			int counter;
			byte[] counterBytes, block, result;
			bool check = blocks >= 1;
			if ( !check )
			{
				blocks = 1;
			}
			output = new byte[length];
			check = !( otherInfo == null );
			if ( !check )
			{
				otherInfo = EmptyBytes;
			}
			counter = 1;
		    while ( counter <= blocks )
		    {
		        counterBytes = StringHelper2.i(counter, 4);
		        // Initialize is needed because the same hash object serves every block, as well as
		        // any use before this call.
		        hash.Initialize();
		        hash.TransformBlock(counterBytes, 0, counterBytes.Length, counterBytes, 0);
		        hash.TransformBlock(secret, 0, secret.Length, secret, 0);
		        hash.TransformFinalBlock(otherInfo, 0, otherInfo.Length);
		        block = CipherRegistry.R(hash);
		        Array.Copy((Array)block, 0, (Array)output, ( counter - 1 ) * hashLength, hashLength);
		        counter++;
		    }
			result = output;
			return result;
		}

        /// <summary>
        /// When label is non-empty, the PRF input is label followed by seed; a 13-byte label and a
        /// 64-byte seed give a 77-byte buffer. A null or empty label leaves the seed to be used
        /// alone. HmacHelper.i then receives the secret, that buffer and length.
        /// </summary>
        private static byte[] TlsPrf(byte[] secret, byte[] label, byte[] seed, int length)
		{
			byte[] labelSeed = seed;
			byte[] result;
			bool check = label == null || !( label.Length > 0 );
			if ( !check )
			{
				labelSeed = new byte[seed.Length + label.Length];
				Array.Copy((Array)label, 0, (Array)labelSeed, 0, label.Length);
				Array.Copy((Array)seed, 0, (Array)labelSeed, label.Length, seed.Length);
			}
			result = HmacHelper.i(secret, labelSeed, length);
			return result;
		}

		/// <summary>
		/// When otherKey.Z() is true, EdwardsHelpers.h fills a 32-byte result from scalar and
		/// otherKey.a. Otherwise, when otherKey.Wn() is true, EdwardsHelpers.Eh fills 56 bytes.
		/// Otherwise scalar multiplies the point read from otherKey.fkv and otherKey.d, and the x
		/// result is sized to the field.
		/// </summary>
		public static byte[] DerivePublicKey(byte[] scalar, EccKey otherKey, bool useCofactor)
		{
			byte[] output;
			CurveParameters curve;
			byte[] pubXData, pubYData, scalarData, orderData, primeData, aData, bData;
			int fieldParam, fieldType;
			DIV pubX, pubY, curveA, curveB, order, prime, multiplier, pointX, pointY, original;
			int index, byteCount;
			byte[] sharedBytes;
			int fieldBytes;
			byte[] result;
			bool check = !otherKey.Z();
			if ( !check )
			{
				output = new byte[32];
				EdwardsHelpers.h(scalar, otherKey.a, output);
				result = output;
			}
			else
			{
				check = !otherKey.Wn();
				if ( !check )
				{
					output = new byte[56];
					EdwardsHelpers.Eh(scalar, otherKey.a, output);
					result = output;
				}
				else
				{
					curve = otherKey.P();
					pubXData = otherKey.fkv;
					pubYData = otherKey.d;
					scalarData = scalar;
					orderData = curve.I;
					primeData = curve.flj;
					aData = curve.c;
					bData = curve.L;
					fieldParam = curve.fln;
					fieldType = curve.J;
					pubX = new DIV();
					pubY = new DIV();
					curveA = new DIV();
					curveB = new DIV();
					order = new DIV();
					prime = new DIV();
					multiplier = new DIV();
					pointX = new DIV();
					pointY = new DIV();
					// Here the coordinates and curve coefficients are read raw with ReadBytes,
					// unlike SignEcdsa and VerifyEcdsa, which pass them through CurveParameters.A.
					DIV.ReadBytes(pubXData, 0, pubXData.Length, pubX);
					DIV.ReadBytes(pubYData, 0, pubYData.Length, pubY);
					DIV.ReadBytes(orderData, 0, orderData.Length, order);
					DIV.ReadBytes(scalarData, 0, scalarData.Length, multiplier);
					DIV.ReadBytes(primeData, 0, primeData.Length, prime);
					DIV.ReadBytes(aData, 0, aData.Length, curveA);
					DIV.ReadBytes(bData, 0, bData.Length, curveB);
					// With useCofactor and fll above 1, the loop adds the original scalar once for
					// each index from 2 up to fll.
					check = !useCofactor || !( curve.fll > 1 );
					if ( !check )
					{
						// With fll equal to 4, the loop runs for indexes 2, 3 and 4 and adds the
						// original three times, leaving four times the scalar.
						original = new DIV();
						DIV.CopyFrom(ref original, multiplier);
						index = 2;
					    while ( index <= curve.fll )
					    {
					        DIV.Add(multiplier, original, multiplier);
					        index++;
					    }
					}
					check = !( fieldType == 24577 );
					if ( !check )
					{
						PrimeFieldOps.ModExpWindow(pubX, pubY, prime, curveA, multiplier, fieldParam, ref pointX, ref pointY);
					}
					else
					{
						check = !( fieldType == 24578 );
						if ( !check )
						{
							PrimeFieldOps.ComputeSplitChain(pubX, pubY, curveA, curveB, prime, multiplier, fieldParam, ref pointX, ref pointY);
						}
						else
						{
							throw new CryptographicException("Unsupported field");
						}
					}
					// sharedBytes holds pointX at four bytes per unit of its Length. fieldBytes is
					// curve.zq() rounded up to whole bytes: 255 gives 32 and 521 gives 66.
					byteCount = pointX.Length * 4;
					sharedBytes = PrimeFieldOps.ToFixedSizeBytes(pointX, byteCount);
					fieldBytes = curve.zq();
					fieldBytes = ( fieldBytes + 7 ) >> 3;
					// A shorter x is left-padded with zeros, so the secret always has the field
					// size.
					check = sharedBytes.Length <= fieldBytes;
					// A longer buffer keeps only its trailing fieldBytes bytes: with 36 bytes and
					// a 32-byte field, bytes 4 through 35 are copied.
					if ( !check )
					{
						output = new byte[fieldBytes];
						Array.Copy((Array)sharedBytes, sharedBytes.Length - fieldBytes, (Array)output, 0, fieldBytes);
						result = output;
					}
					else
					{
						output = new byte[fieldBytes];
						Array.Copy((Array)sharedBytes, 0, (Array)output, fieldBytes - sharedBytes.Length, sharedBytes.Length);
						result = output;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Picks the Edwards routine from the key: key.WR() gives a 64-byte result from the Ed25519
		/// routines and key.WT() a 114-byte result from the Ed448 routines. A key with neither flag
		/// throws. key.E and key.a must be non-null and of equal length; the routines themselves
		/// check the exact lengths.
		/// </summary>
		public byte[] SignWithKey(byte[] data, bool preHashed, byte[] context)
		{
			byte[] signature, result;
			bool check = key.E != null && key.a != null && key.E.Length == key.a.Length;
			if ( !check )
			{
				throw new CryptographicException("Bad key material.");
			}
			check = !key.WR();
			if ( !check )
			{
				signature = new byte[64];
				// preHashed selects the Ph routine, which in this mode demands exactly 64 bytes of
				// input. Otherwise a null or empty context selects the plain routine, and a
				// non-empty one selects the context routine.
				check = !preHashed;
				if ( !check )
				{
					SignEd25519Ph(data, 0, data.Length, true, context, key.a, key.E, signature);
				}
				else
				{
					check = context != null && context.Length != 0;
					if ( !check )
					{
						SignEd25519(data, 0, data.Length, key.a, key.E, signature);
					}
					else
					{
						SignEd25519Ctx(data, 0, data.Length, context, key.a, key.E, signature);
					}
				}
			}
			else
			{
				check = !key.WT();
				if ( !check )
				{
					signature = new byte[114];
					check = !preHashed;
					if ( !check )
					{
						SignEd448Ph(data, 0, data.Length, true, context, key.a, key.E, signature);
					}
					else
					{
						// Unlike the Ed25519 branch, the non-prehashed Ed448 route always uses
						// SignEd448 and passes the context as given, empty included.
						SignEd448(data, 0, data.Length, context, key.a, key.E, signature);
					}
				}
				else
				{
					throw new CryptographicException("Bad key material.");
				}
			}
			result = signature;
			return result;
		}

		/// <summary>
		/// Returns false instead of throwing in three cases: key.a is missing or its length differs
		/// from key.v(); the signature length is not the routine's 64 or 114; or the key has
		/// neither flag. The verify routines can still throw, for instance for a context over 255
		/// bytes.
		/// </summary>
		public bool VerifyWithKey(byte[] data, byte[] signature, bool preHashed, byte[] context)
		{
			bool result;
			bool check = key.a != null && key.a.Length == key.v();
			if ( !check )
			{
				result = false;
			}
			else
			{
				check = !key.WR();
				if ( !check )
				{
					check = signature.Length == 64;
					if ( !check )
					{
						result = false;
					}
					else
					{
						check = !preHashed;
						if ( !check )
						{
							result = VerifyEd25519Ph(data, 0, data.Length, true, context, key.a, signature);
						}
						else
						{
							check = context != null && context.Length != 0;
							if ( !check )
							{
								result = VerifyEd25519(data, 0, data.Length, key.a, signature);
							}
							else
							{
								result = VerifyEd25519Ctx(data, 0, data.Length, context, key.a, signature);
							}
						}
					}
				}
				else
				{
					check = !key.WT();
					if ( !check )
					{
						check = signature.Length == 114;
						if ( !check )
						{
							result = false;
						}
						else
						{
							check = !preHashed;
							if ( !check )
							{
								result = VerifyEd448Ph(data, 0, data.Length, true, context, key.a, signature);
							}
							else
							{
								result = VerifyEd448(data, 0, data.Length, context, key.a, signature);
							}
						}
					}
					else
					{
						result = false;
					}
				}
			}
			return result;
		}

        /// <summary>
        /// Signs with 32-byte keys. SHA512 of privateKey gives a clamped first half and a second
        /// half used as nonce input. The nonce hash of that second half and the message goes
        /// through D and cT to a point, whose encoding m writes into the first 32 signature bytes.
        /// The challenge hash over those bytes, the public key and the message then feeds O, which
        /// writes from offset 32.
        /// </summary>
        private static void SignEd25519(byte[] message, int offset, int count, byte[] publicKey, byte[] privateKey, byte[] signature)
		{
			EdwardsPoint point;
			byte[] expanded, nonce, challenge;
			HashAlgorithm hash;
			bool check = privateKey.Length == 32 && publicKey.Length == 32;
			if ( !check )
			{
				throw new CryptographicException("Bad key parameter length");
			}
			check = signature.Length >= 64;
			if ( !check )
			{
				throw new CryptographicException("Bad signature parameter length");
			}
			point = new EdwardsPoint();
			hash = CipherRegistry.T("SHA512");
			expanded = hash.ComputeHash(privateKey, 0, privateKey.Length);
			// Clamps the first half: byte 0 loses its three lowest bits (& 248), and byte 31 loses
			// its top bit and gains bit 6 ((& 63) | 64).
			expanded[0] = (byte)( expanded[0] & 248 );
			expanded[31] = (byte)( ( expanded[31] & 63 ) | 64 );
			// The same SHA512 instance is reused, so it is reset before each new hash.
			hash.Initialize();
			hash.TransformBlock(expanded, 32, 32, expanded, 32);
			hash.TransformFinalBlock(message, offset, count);
			nonce = CipherRegistry.R(hash);
			EdwardsHelpers.D(nonce);
			EdwardsHelpers.cT(ref point, nonce);
			// m must fill the first 32 signature bytes before the challenge hash, which reads
			// those same bytes.
			EdwardsHelpers.m(signature, point);
			hash.Initialize();
			hash.TransformBlock(signature, 0, 32, signature, 0);
			hash.TransformBlock(publicKey, 0, 32, publicKey, 0);
			hash.TransformFinalBlock(message, offset, count);
			challenge = CipherRegistry.R(hash);
			EdwardsHelpers.D(challenge);
			EdwardsHelpers.O(signature, 32, challenge, expanded, nonce);
		}

		/// <summary>
		/// Same as SignEd25519, except that both hashes start with Ed25519CtxPrefix, the
		/// contextLength bytes and the context, which must be 1 to 255 bytes long.
		/// </summary>
		private static void SignEd25519Ctx(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature)
		{
			EdwardsPoint point;
			byte[] expanded, nonce, challenge, contextLength;
			HashAlgorithm hash;
			bool check = privateKey.Length == 32 && publicKey.Length == 32;
			if ( !check )
			{
				throw new CryptographicException("Bad key parameter length");
			}
			check = context.Length != 0 && !( context.Length > 255 );
			if ( !check )
			{
				throw new CryptographicException("Bad context parameter length");
			}
			check = signature.Length >= 64;
			if ( !check )
			{
				throw new CryptographicException("Bad signature parameter length");
			}
			point = new EdwardsPoint();
			hash = CipherRegistry.T("SHA512");
			expanded = hash.ComputeHash(privateKey);
			expanded[0] = (byte)( expanded[0] & 248 );
			expanded[31] = (byte)( ( expanded[31] & 63 ) | 64 );
			hash.Initialize();
			hash.TransformBlock(Ed25519CtxPrefix, 0, Ed25519CtxPrefix.Length, Ed25519CtxPrefix, 0);
			// contextLength is computed once and reused in both hashes, so the nonce and challenge
			// inputs carry identical context bytes.
			contextLength = StringHelper2.ii(context.Length);
			hash.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			hash.TransformBlock(context, 0, context.Length, context, 0);
			hash.TransformBlock(expanded, 32, 32, expanded, 32);
			hash.TransformFinalBlock(message, offset, count);
			nonce = CipherRegistry.R(hash);
			EdwardsHelpers.D(nonce);
			EdwardsHelpers.cT(ref point, nonce);
			EdwardsHelpers.m(signature, point);
			hash.Initialize();
			hash.TransformBlock(Ed25519CtxPrefix, 0, Ed25519CtxPrefix.Length, Ed25519CtxPrefix, 0);
			hash.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			hash.TransformBlock(context, 0, context.Length, context, 0);
			hash.TransformBlock(signature, 0, 32, signature, 0);
			hash.TransformBlock(publicKey, 0, 32, publicKey, 0);
			hash.TransformFinalBlock(message, offset, count);
			challenge = CipherRegistry.R(hash);
			EdwardsHelpers.D(challenge);
			EdwardsHelpers.O(signature, 32, challenge, expanded, nonce);
		}

		/// <summary>
		/// Like SignEd25519Ctx, but with Ed25519PhPrefix and a 64-byte digest in place of the
		/// message in both hashes. Here the context may be empty, up to 255 bytes.
		/// </summary>
		private static void SignEd25519Ph(byte[] message, int offset, int count, bool preHashed, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature)
		{
			EdwardsPoint point;
			byte[] expanded, nonce, challenge, contextLength, digest;
			HashAlgorithm hash;
			bool check = privateKey.Length == 32 && publicKey.Length == 32;
			if ( !check )
			{
				throw new CryptographicException("Bad key parameter length");
			}
			check = context.Length <= 255;
			if ( !check )
			{
				throw new CryptographicException("Bad context parameter length");
			}
			check = signature.Length >= 64;
			if ( !check )
			{
				throw new CryptographicException("Bad signature parameter length");
			}
			point = new EdwardsPoint();
			hash = CipherRegistry.T("SHA512");
			// With preHashed, the input must already be exactly 64 bytes and is copied as the
			// digest. Otherwise it is hashed with SHA512 and the instance is reset.
			check = !preHashed;
			if ( !check )
			{
				check = count == 64;
				if ( !check )
				{
					throw new CryptographicException("Bad message hash length");
				}
				digest = new byte[count];
				Array.Copy((Array)message, offset, (Array)digest, 0, count);
			}
			else
			{
				digest = hash.ComputeHash(message, offset, count);
				hash.Initialize();
			}
			expanded = hash.ComputeHash(privateKey, 0, privateKey.Length);
			expanded[0] = (byte)( expanded[0] & 248 );
			expanded[31] = (byte)( ( expanded[31] & 63 ) | 64 );
			hash.Initialize();
			hash.TransformBlock(Ed25519PhPrefix, 0, Ed25519PhPrefix.Length, Ed25519PhPrefix, 0);
			contextLength = StringHelper2.ii(context.Length);
			hash.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			hash.TransformBlock(context, 0, context.Length, context, 0);
			hash.TransformBlock(expanded, 32, 32, expanded, 32);
			hash.TransformFinalBlock(digest, 0, digest.Length);
			nonce = CipherRegistry.R(hash);
			EdwardsHelpers.D(nonce);
			EdwardsHelpers.cT(ref point, nonce);
			EdwardsHelpers.m(signature, point);
			hash.Initialize();
			hash.TransformBlock(Ed25519PhPrefix, 0, Ed25519PhPrefix.Length, Ed25519PhPrefix, 0);
			hash.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			hash.TransformBlock(context, 0, context.Length, context, 0);
			hash.TransformBlock(signature, 0, 32, signature, 0);
			hash.TransformBlock(publicKey, 0, 32, publicKey, 0);
			hash.TransformFinalBlock(digest, 0, digest.Length);
			challenge = CipherRegistry.R(hash);
			EdwardsHelpers.D(challenge);
			EdwardsHelpers.O(signature, 32, challenge, expanded, nonce);
		}

		/// <summary>
		/// Verifies by recomputation. The public key is decoded with cK, and the challenge is
		/// SHA512 of the first 32 signature bytes, the public key and the message, passed through
		/// D. v combines it with the decoded point and the second signature half, and b encodes the
		/// result, which must equal the first 32 signature bytes.
		/// </summary>
		private static bool VerifyEd25519(byte[] message, int offset, int count, byte[] publicKey, byte[] signature)
		{
			EdwardsPoint point;
			ProjectivePoint projected;
			byte[] scalarS, encodedR, challenge;
			HashAlgorithm hash;
			int index;
			bool result;
			bool check = publicKey.Length == 32;
			if ( !check )
			{
				throw new CryptographicException("Bad public key parameter length");
			}
			check = signature.Length == 64;
			if ( !check )
			{
				throw new CryptographicException("Bad signature parameter length");
			}
			point = new EdwardsPoint();
			projected = new ProjectivePoint();
			hash = CipherRegistry.T("SHA512");
			// The top three bits of byte 63 must be clear (& 224) and the public key must decode.
			// Either failure returns false, while the wrong lengths checked above throw.
			check = ( signature[63] & 224 ) == 0 && EdwardsHelpers.cK(ref point, publicKey);
			if ( !check )
			{
				result = false;
			}
			else
			{
				scalarS = new byte[32];
				Array.Copy((Array)signature, 32, (Array)scalarS, 0, 32);
				hash.TransformBlock(signature, 0, 32, signature, 0);
				hash.TransformBlock(publicKey, 0, 32, publicKey, 0);
				hash.TransformFinalBlock(message, offset, count);
				challenge = CipherRegistry.R(hash);
				EdwardsHelpers.D(challenge);
				EdwardsHelpers.v(ref projected, challenge, point, scalarS);
				encodedR = new byte[32];
				EdwardsHelpers.b(encodedR, projected);
				result = true;
				index = 0;
			    // Stops at the first differing byte; all 32 must match for true.
			    while ( index < 32 )
			    {
			        check = encodedR[index] == signature[index];
			        if ( !check )
			        {
			            result = false;
			            break;
			        }
			        index++;
			    }
			}
			return result;
		}

        /// <summary>
        /// Context form of VerifyEd25519. The challenge hash starts with Ed25519CtxPrefix,
        /// contextLength and the context, which must be 1 to 255 bytes, as in SignEd25519Ctx.
        /// </summary>
        private static bool VerifyEd25519Ctx(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] signature)
		{
			EdwardsPoint point;
			ProjectivePoint projected;
			byte[] scalarS, encodedR, challenge;
			HashAlgorithm hash;
			byte[] contextLength;
			int index;
			bool result;
			bool check = publicKey.Length == 32;
			if ( !check )
			{
				throw new CryptographicException("Bad public key parameter length");
			}
			check = signature.Length == 64;
			if ( !check )
			{
				throw new CryptographicException("Bad signature parameter length");
			}
			check = context.Length != 0 && !( context.Length > 255 );
			if ( !check )
			{
				throw new CryptographicException("Bad context parameter length");
			}
			point = new EdwardsPoint();
			projected = new ProjectivePoint();
			hash = CipherRegistry.T("SHA512");
			check = ( signature[63] & 224 ) == 0 && EdwardsHelpers.cK(ref point, publicKey);
			if ( !check )
			{
				result = false;
			}
			else
			{
				scalarS = new byte[32];
				Array.Copy((Array)signature, 32, (Array)scalarS, 0, 32);
				contextLength = StringHelper2.ii(context.Length);
				hash.TransformBlock(Ed25519CtxPrefix, 0, Ed25519CtxPrefix.Length, Ed25519CtxPrefix, 0);
				hash.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
				hash.TransformBlock(context, 0, context.Length, context, 0);
				hash.TransformBlock(signature, 0, 32, signature, 0);
				hash.TransformBlock(publicKey, 0, 32, publicKey, 0);
				hash.TransformFinalBlock(message, offset, count);
				challenge = CipherRegistry.R(hash);
				EdwardsHelpers.D(challenge);
				EdwardsHelpers.v(ref projected, challenge, point, scalarS);
				encodedR = new byte[32];
				EdwardsHelpers.b(encodedR, projected);
				result = true;
				index = 0;
			    while ( index < 32 )
			    {
			        check = encodedR[index] == signature[index];
			        if ( !check )
			        {
			            result = false;
			            break;
			        }
			        index++;
			    }
			}
			return result;
		}

        /// <summary>
        /// Prehash form. It hashes Ed25519PhPrefix, contextLength, the context, the first 32
        /// signature bytes, the public key and the 64-byte digest, and the context may be empty.
        /// The SHA512 instance is fetched only after the point checks pass.
        /// </summary>
        private static bool VerifyEd25519Ph(byte[] message, int offset, int count, bool preHashed, byte[] context, byte[] publicKey, byte[] signature)
		{
			EdwardsPoint point;
			ProjectivePoint projected;
			byte[] scalarS, encodedR, challenge, digest;
			HashAlgorithm hash;
			byte[] contextLength;
			int index;
			bool result;
			bool check = publicKey.Length == 32;
			if ( !check )
			{
				throw new CryptographicException("Bad public key parameter length");
			}
			check = signature.Length == 64;
			if ( !check )
			{
				throw new CryptographicException("Bad signature parameter length");
			}
			check = context.Length <= 255;
			if ( !check )
			{
				throw new CryptographicException("Bad context parameter length");
			}
			point = new EdwardsPoint();
			projected = new ProjectivePoint();
			check = ( signature[63] & 224 ) == 0 && EdwardsHelpers.cK(ref point, publicKey);
			if ( !check )
			{
				result = false;
			}
			else
			{
				hash = CipherRegistry.T("SHA512");
				check = !preHashed;
				if ( !check )
				{
					// A supplied digest must be 64 bytes and throws otherwise, although the
					// earlier point failures in this method return false.
					check = count == 64;
					if ( !check )
					{
						throw new CryptographicException("Bad message hash length");
					}
					digest = new byte[count];
					Array.Copy((Array)message, offset, (Array)digest, 0, count);
				}
				else
				{
					digest = hash.ComputeHash(message, offset, count);
					hash.Initialize();
				}
				scalarS = new byte[32];
				Array.Copy((Array)signature, 32, (Array)scalarS, 0, 32);
				contextLength = StringHelper2.ii(context.Length);
				hash.TransformBlock(Ed25519PhPrefix, 0, Ed25519PhPrefix.Length, Ed25519PhPrefix, 0);
				hash.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
				hash.TransformBlock(context, 0, context.Length, context, 0);
				hash.TransformBlock(signature, 0, 32, signature, 0);
				hash.TransformBlock(publicKey, 0, 32, publicKey, 0);
				hash.TransformFinalBlock(digest, 0, digest.Length);
				challenge = CipherRegistry.R(hash);
				EdwardsHelpers.D(challenge);
				EdwardsHelpers.v(ref projected, challenge, point, scalarS);
				encodedR = new byte[32];
				EdwardsHelpers.b(encodedR, projected);
				result = true;
				index = 0;
			    while ( index < 32 )
			    {
			        check = encodedR[index] == signature[index];
			        if ( !check )
			        {
			            result = false;
			            break;
			        }
			        index++;
			    }
			}
			return result;
		}

		/// <summary>
		/// Signs with 57-byte keys into a 114-byte signature. A SHAKE expansion of privateKey is
		/// clamped and read into secretScalar. A second hash over Ed448Prefix, contextLength, the
		/// context, the expansion from offset 57 and the message gives the nonce scalar and R. A
		/// third hash over the same prefix data, R, the public key and the message gives the
		/// challenge, which s combines into the final scalar.
		/// </summary>
		private static void SignEd448(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature)
		{
			uint[] secretScalar, challengeScalar, nonceScalar;
			FieldPoint point;
			byte[] expanded, nonce, challenge, sBytes, contextLength;
			Shake256Hash shake;
			bool check = privateKey.Length == 57 && publicKey.Length == 57;
			if ( !check )
			{
				throw new CryptographicException("Bad key parameter length");
			}
			check = context.Length <= 255;
			if ( !check )
			{
				throw new CryptographicException("Bad context parameter length");
			}
			check = signature.Length == 114;
			if ( !check )
			{
				throw new CryptographicException("Bad signature parameter length");
			}
			point = new FieldPoint();
			shake = new Shake256Hash();
			// shake.O(912) follows every Initialize in this method, so all three hashes run with
			// the same setting.
			shake.O(912);
			expanded = shake.ComputeHash(privateKey, 0, 57);
			// Byte 0 loses its two lowest bits (& 252) and byte 55 gains its top bit (| 128)
			// before Kh reads the value into secretScalar.
			expanded[0] = (byte)( expanded[0] & 252 );
			expanded[55] = (byte)( expanded[55] | 128 );
			secretScalar = new uint[14];
			EdwardsHelpers.Kh(ref secretScalar, expanded);
			shake.Initialize();
			shake.O(912);
			shake.TransformBlock(Ed448Prefix, 0, Ed448Prefix.Length, Ed448Prefix, 0);
			contextLength = StringHelper2.ii(context.Length);
			shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);
			shake.TransformBlock(expanded, 57, 57, expanded, 57);
			shake.TransformFinalBlock(message, offset, count);
			nonce = CipherRegistry.R(shake);
			nonceScalar = new uint[14];
			EdwardsHelpers.ER(ref nonceScalar, nonce, nonce.Length);
			EdwardsHelpers.KL(point, nonceScalar);
			// cm writes the encoded R at the start of signature before the challenge hash reads
			// its first 57 bytes.
			EdwardsHelpers.cm(signature, point);
			shake.Initialize();
			shake.O(912);
			shake.TransformBlock(Ed448Prefix, 0, Ed448Prefix.Length, Ed448Prefix, 0);
			shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);
			shake.TransformBlock(signature, 0, 57, signature, 0);
			shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
			shake.TransformFinalBlock(message, offset, count);
			challenge = CipherRegistry.R(shake);
			challengeScalar = new uint[14];
			EdwardsHelpers.ER(ref challengeScalar, challenge, challenge.Length);
			// EdwardsHelpers.s updates nonceScalar from the challenge and secret scalars, all 14
			// words wide. Ej writes 56 bytes of the result into signature bytes 57 to 112, and
			// byte 113 is set to 0, which both Ed448 verifiers require.
			EdwardsHelpers.s(ref nonceScalar, 14, challengeScalar, 14, secretScalar, 14, -1);
			sBytes = new byte[56];
			EdwardsHelpers.Ej(ref sBytes, nonceScalar, 56);
			Array.Copy((Array)sBytes, 0, (Array)signature, 57, 56);
			signature[113] = 0;
		}

		/// <summary>
		/// Prehash form of SignEd448, using Ed448PhPrefix and a 64-byte digest in place of the
		/// message. With preHashed the input must already be 64 bytes; otherwise a SHAKE hash taken
		/// after shake.O(512) produces the digest.
		/// </summary>
		private static void SignEd448Ph(byte[] message, int offset, int count, bool preHashed, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature)
		{
			uint[] secretScalar, challengeScalar, nonceScalar;
			FieldPoint point;
			byte[] expanded, nonce, challenge, sBytes, contextLength, digest;
			Shake256Hash shake;
			bool check = privateKey.Length == 57 && publicKey.Length == 57;
			if ( !check )
			{
				throw new CryptographicException("Bad key parameter length");
			}
			check = context.Length <= 255;
			if ( !check )
			{
				throw new CryptographicException("Bad context parameter length");
			}
			check = signature.Length == 114;
			if ( !check )
			{
				throw new CryptographicException("Bad signature parameter length");
			}
			point = new FieldPoint();
			shake = new Shake256Hash();
			check = !preHashed;
			if ( !check )
			{
				check = count == 64;
				if ( !check )
				{
					throw new CryptographicException("Bad message hash length");
				}
				digest = new byte[count];
				Array.Copy((Array)message, offset, (Array)digest, 0, count);
			}
			else
			{
				shake.O(512);
				digest = shake.ComputeHash(message, offset, count);
			}
			// The instance is reset and set back with O(912) after the digest step, so the key
			// expansion starts from the same state whichever branch ran.
			shake.Initialize();
			shake.O(912);
			expanded = shake.ComputeHash(privateKey, 0, 57);
			expanded[0] = (byte)( expanded[0] & 252 );
			expanded[55] = (byte)( expanded[55] | 128 );
			secretScalar = new uint[14];
			EdwardsHelpers.Kh(ref secretScalar, expanded);
			shake.Initialize();
			shake.O(912);
			shake.TransformBlock(Ed448PhPrefix, 0, Ed448PhPrefix.Length, Ed448PhPrefix, 0);
			contextLength = StringHelper2.ii(context.Length);
			shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);
			shake.TransformBlock(expanded, 57, 57, expanded, 57);
			shake.TransformFinalBlock(digest, 0, digest.Length);
			nonce = CipherRegistry.R(shake);
			nonceScalar = new uint[14];
			EdwardsHelpers.ER(ref nonceScalar, nonce, nonce.Length);
			EdwardsHelpers.KL(point, nonceScalar);
			EdwardsHelpers.cm(signature, point);
			shake.Initialize();
			shake.O(912);
			shake.TransformBlock(Ed448PhPrefix, 0, Ed448PhPrefix.Length, Ed448PhPrefix, 0);
			shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);
			shake.TransformBlock(signature, 0, 57, signature, 0);
			shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
			shake.TransformFinalBlock(digest, 0, digest.Length);
			challenge = CipherRegistry.R(shake);
			challengeScalar = new uint[14];
			EdwardsHelpers.ER(ref challengeScalar, challenge, challenge.Length);
			EdwardsHelpers.s(ref nonceScalar, 14, challengeScalar, 14, secretScalar, 14, -1);
			sBytes = new byte[56];
			EdwardsHelpers.Ej(ref sBytes, nonceScalar, 56);
			Array.Copy((Array)sBytes, 0, (Array)signature, 57, 56);
			signature[113] = 0;
		}

		/// <summary>
		/// Byte 113 must be zero, and both the public key and the R part must decode with cQ. The s
		/// half read through Kh must not give 0. The challenge hash over Ed448Prefix,
		/// contextLength, the context, R, the public key and the message is combined with the
		/// decoded points and compared with the s multiple through Ka.
		/// </summary>
		private static bool VerifyEd448(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] signature)
		{
			FieldElement combined, rElement, sMultiple;
			ReducedScalar rReduced;
			FieldPoint publicPoint, rPoint;
			uint[] encodedScalar, challengeScalar, sScalar;
			byte[] sBytes, challenge, contextLength;
			Shake256Hash shake;
			bool result;
			bool check = publicKey.Length == 57;
			if ( !check )
			{
				throw new CryptographicException("Bad public key parameter length");
			}
			check = signature.Length == 114;
			if ( !check )
			{
				throw new CryptographicException("Bad signature parameter length");
			}
			check = context.Length <= 255;
			if ( !check )
			{
				throw new CryptographicException("Bad context parameter length");
			}
			combined = new FieldElement();
			rElement = new FieldElement();
			sMultiple = new FieldElement();
			rReduced = new ReducedScalar();
			publicPoint = new FieldPoint();
			rPoint = new FieldPoint();
			check = signature[113] == 0 && EdwardsHelpers.cQ(ref publicPoint, publicKey) && EdwardsHelpers.cQ(ref rPoint, signature);
			if ( !check )
			{
				result = false;
			}
			else
			{
				sBytes = new byte[57];
				sScalar = new uint[14];
				Array.Copy((Array)signature, 57, (Array)sBytes, 0, 57);
				// Kh returning 0 for the 57 s bytes, the last of which is the zero byte 113, makes
				// the method return false.
				check = !( EdwardsHelpers.Kh(ref sScalar, sBytes) == 0 );
				if ( !check )
				{
					result = false;
				}
				else
				{
					shake = new Shake256Hash();
					shake.O(912);
					shake.TransformBlock(Ed448Prefix, 0, Ed448Prefix.Length, Ed448Prefix, 0);
					contextLength = StringHelper2.ii(context.Length);
					shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
					shake.TransformBlock(context, 0, context.Length, context, 0);
					shake.TransformBlock(signature, 0, 57, signature, 0);
					shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
					shake.TransformFinalBlock(message, offset, count);
					challenge = CipherRegistry.R(shake);
					challengeScalar = new uint[14];
					EdwardsHelpers.ER(ref challengeScalar, challenge, challenge.Length);
					encodedScalar = new uint[14];
					EdwardsHelpers.Kh(ref encodedScalar, signature);
					// sMultiple comes from sScalar through EF. combined starts from the public
					// point through Ke, KS applies the challenge scalar to it, and cZ folds in R
					// after Ke and KK. Mn is applied to both before Ka compares them.
					EdwardsHelpers.EF(ref sMultiple, sScalar, 448);
					EdwardsHelpers.Ke(ref combined, publicPoint);
					EdwardsHelpers.KS(ref combined, challengeScalar);
					EdwardsHelpers.Ke(ref rElement, rPoint);
					EdwardsHelpers.KK(ref rReduced, rElement);
					EdwardsHelpers.cZ(ref combined, rReduced);
					EdwardsHelpers.Mn(sMultiple);
					EdwardsHelpers.Mn(combined);
					result = EdwardsHelpers.Ka(combined, sMultiple);
				}
			}
			return result;
		}

		/// <summary>
		/// Prehash form of VerifyEd448 using Ed448PhPrefix and a 64-byte digest. The digest is
		/// formed only after the decoding and s checks pass, and a supplied digest of any other
		/// length throws.
		/// </summary>
		private static bool VerifyEd448Ph(byte[] message, int offset, int count, bool preHashed, byte[] context, byte[] publicKey, byte[] signature)
		{
			FieldElement combined, rElement, sMultiple;
			ReducedScalar rReduced;
			FieldPoint publicPoint, rPoint;
			uint[] encodedScalar, challengeScalar, sScalar;
			byte[] sBytes, challenge, contextLength, digest;
			Shake256Hash shake;
			bool result;
			bool check = publicKey.Length == 57;
			if ( !check )
			{
				throw new CryptographicException("Bad public key parameter length");
			}
			check = signature.Length == 114;
			if ( !check )
			{
				throw new CryptographicException("Bad signature parameter length");
			}
			check = context.Length <= 255;
			if ( !check )
			{
				throw new CryptographicException("Bad context parameter length");
			}
			combined = new FieldElement();
			rElement = new FieldElement();
			sMultiple = new FieldElement();
			rReduced = new ReducedScalar();
			publicPoint = new FieldPoint();
			rPoint = new FieldPoint();
			check = signature[113] == 0 && EdwardsHelpers.cQ(ref publicPoint, publicKey) && EdwardsHelpers.cQ(ref rPoint, signature);
			if ( !check )
			{
				result = false;
			}
			else
			{
				sBytes = new byte[57];
				sScalar = new uint[14];
				Array.Copy((Array)signature, 57, (Array)sBytes, 0, 57);
				check = !( EdwardsHelpers.Kh(ref sScalar, sBytes) == 0 );
				if ( !check )
				{
					result = false;
				}
				else
				{
					shake = new Shake256Hash();
					check = !preHashed;
					if ( !check )
					{
						check = count == 64;
						if ( !check )
						{
							throw new CryptographicException("Bad message hash length");
						}
						digest = new byte[count];
						Array.Copy((Array)message, offset, (Array)digest, 0, count);
					}
					else
					{
						shake.O(512);
						digest = shake.ComputeHash(message, offset, count);
					}
					shake.Initialize();
					shake.O(912);
					shake.TransformBlock(Ed448PhPrefix, 0, Ed448PhPrefix.Length, Ed448PhPrefix, 0);
					contextLength = StringHelper2.ii(context.Length);
					shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
					shake.TransformBlock(context, 0, context.Length, context, 0);
					shake.TransformBlock(signature, 0, 57, signature, 0);
					shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
					shake.TransformFinalBlock(digest, 0, digest.Length);
					challenge = CipherRegistry.R(shake);
					challengeScalar = new uint[14];
					encodedScalar = new uint[14];
					EdwardsHelpers.ER(ref challengeScalar, challenge, challenge.Length);
					EdwardsHelpers.Kh(ref encodedScalar, signature);
					EdwardsHelpers.EF(ref sMultiple, sScalar, 448);
					EdwardsHelpers.Ke(ref combined, publicPoint);
					EdwardsHelpers.KS(ref combined, challengeScalar);
					EdwardsHelpers.Ke(ref rElement, rPoint);
					EdwardsHelpers.KK(ref rReduced, rElement);
					EdwardsHelpers.cZ(ref combined, rReduced);
					EdwardsHelpers.Mn(sMultiple);
					EdwardsHelpers.Mn(combined);
					result = EdwardsHelpers.Ka(combined, sMultiple);
				}
			}
			return result;
		}

        /// <summary>
        /// Hashed first, ahead of contextLength and the context, in both hashes of the Ed25519
        /// context sign and verify routines.
        /// </summary>
        private static byte[] Ed25519CtxPrefix = new byte[] {
			83, 105, 103, 69, 100, 50, 53, 53,
			49, 57, 32, 110, 111, 32, 69, 100,
			50, 53, 53, 49, 57, 32, 99, 111,
			108, 108, 105, 115, 105, 111, 110, 115, 0 };

        /// <summary>
        /// Same bytes as Ed25519CtxPrefix except the last one. It opens both hashes of the Ed25519
        /// prehash routines, so those hashes start differently from the context mode's.
        /// </summary>
        private static byte[] Ed25519PhPrefix = new byte[] {
			83, 105, 103, 69, 100, 50, 53, 53,
			49, 57, 32, 110, 111, 32, 69, 100,
			50, 53, 53, 49, 57, 32, 99, 111,
			108, 108, 105, 115, 105, 111, 110, 115, 1 };

        /// <summary>
        /// Opens the nonce and challenge hashes in SignEd448 and the challenge hash in VerifyEd448,
        /// even when the context is empty.
        /// </summary>
        private static byte[] Ed448Prefix = new byte[] { 83, 105, 103, 69, 100, 52, 52, 56, 0 };

        /// <summary>
        /// Differs from Ed448Prefix only in its last byte, and opens the hashes of the Ed448
        /// prehash routines.
        /// </summary>
        private static byte[] Ed448PhPrefix = new byte[] { 83, 105, 103, 69, 100, 52, 52, 56, 1 };
	}
}
