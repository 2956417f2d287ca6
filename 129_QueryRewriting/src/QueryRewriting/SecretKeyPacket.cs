/*
 * Holds the secret half of a key packet on top of PublicKeyPacket: secret values in rsaD, rsaU,
 * secretX and ecSecret, plus the s2kUsage byte, symmetric algorithm, S2K specifier and the
 * encryptedData blob that ReadBody fills and WriteBody writes out. SetPublicKeyParameters loads
 * secret values from RSA, DSA, ElGamal or EcSecretKey objects, and GetKeyParameters turns them
 * back into those objects, calling Decrypt first when no secret values are present. Decrypt parses
 * encryptedData into the fields, or, once SetPassphrase has created a KeyReader, imports the key
 * through that reader instead. Version 3 packets take a separate RSA-only path that encrypts each
 * value with its own CFB cipher.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;
namespace QueryRewriting
{
	internal class SecretKeyPacket : PublicKeyPacket
	{
		/// <summary>
		/// Returned by GetModulus; 0, 254 and 255 select different layouts in ReadBody and
		/// WriteBody, and any other value is also taken as the symmetric algorithm id.
		/// </summary>
		private int s2kUsage;

		private int symmetricAlgorithm;

		/// <summary>
		/// Set in WriteBody right after the base body is written, and from ss() in ReadBody;
		/// GetBodyLength returns it.
		/// </summary>
		private int bodyLength;

		private S2kSpecifier s2k = new S2kSpecifier();

		/// <summary>
		/// Written unchanged by WriteBody after the S2K fields; EncryptSecretData and
		/// EncryptVersion3 rebuild it from the clear secret fields.
		/// </summary>
		private ByteBuffer encryptedData = new ByteBuffer();

		/// <summary>
		/// Each algorithm family keeps its secret values in its own buffers: RSA uses rsaD and
		/// rsaU, DSA and ElGamal use secretX, and EC ids use ecSecret.
		/// </summary>
		private ByteBuffer rsaD = new ByteBuffer();

		private ByteBuffer rsaU = new ByteBuffer();

		private ByteBuffer secretX = new ByteBuffer();

		private ByteBuffer ecSecret = new ByteBuffer();

		/// <summary>
		/// Non-null only after SetPassphrase, or after ApplyFrom from a packet that had one; it
		/// sends Decrypt to ImportKey and lets WriteBody accept an empty encryptedData.
		/// </summary>
		private KeyReader keyReader;

		public SecretKeyPacket()
		{
			// 5 here and 7 in SecretSubkeyPacket are the two e() values that ApplyFrom accepts
			// before copying secret fields.
			O(5);
			// New packets start with usage 254, so WriteBody emits the usage, the symmetric
			// algorithm and the S2K specifier.
			s2kUsage = 254;
			symmetricAlgorithm = 3;
			bodyLength = 0;
			keyReader = null;
		}

		/// <summary>
		/// Returns the s2kUsage byte; the base class modulus is reached only through
		/// base.GetModulus().
		/// </summary>
		public int GetModulus()
		{
			H();
			int result = s2kUsage;
			return result;
		}

		public void SetS2kUsage(int usage)
		{
			// A() runs only on a real change, so setting the same usage again does nothing.
			if (s2kUsage != usage)
			{
				s2kUsage = usage;
				A();
			}
		}

		public int GetSymmetricAlgorithm()
		{
			H();
			int result = symmetricAlgorithm;
			return result;
		}

		public S2kSpecifier GetS2k()
		{
			H();
			S2kSpecifier result = s2k;
			return result;
		}

		public byte[] GetRsaD()
		{
			H();
			byte[] result = rsaD.O();
			return result;
		}

		public int GetRsaDLength()
		{
			H();
			int result = rsaD.e();
			return result;
		}

		/// <summary>
		/// Stores value into rsaD, the buffer GetRsaD returns as the RSA D value.
		/// </summary>
		public void SetGeneratorG(byte[] value, int length)
		{
			rsaD.c(value, length);
			A();
		}

		public byte[] GetRsaU()
		{
			H();
			byte[] result = rsaU.O();
			return result;
		}

		/// <summary>
		/// Returns rsaU.e(); callers pair it with GetRsaU() as that buffer's length.
		/// </summary>
		public int GetPrimeP()
		{
			H();
			int result = rsaU.e();
			return result;
		}

		/// <summary>
		/// Stores value into rsaU; SetPublicKeyParameters passes the ComputeModInverse result here.
		/// </summary>
		public void SetEcPoint(byte[] value, int length)
		{
			rsaU.c(value, length);
			A();
		}

		/// <summary>
		/// Returns the secretX bytes, used as DSA X and as the ElGamal p field.
		/// </summary>
		public byte[] GetExpirationDays()
		{
			H();
			byte[] result = secretX.O();
			return result;
		}

		public int GetExponentLength()
		{
			H();
			int result = secretX.e();
			return result;
		}

		public void SetDsaX(byte[] value, int length)
		{
			secretX.c(value, length);
			A();
		}

		public byte[] GetEcSecret()
		{
			H();
			byte[] result = ecSecret.O();
			return result;
		}

		public int GetEcSecretLength()
		{
			H();
			int result = ecSecret.e();
			return result;
		}

		public void SetEcSecret(byte[] value, int length)
		{
			ecSecret.c(value, length);
			A();
		}

		public override int GetBodyLength()
		{
			s();
			H();
			int result = bodyLength;
			return result;
		}

		/// <summary>
		/// &amp;&amp; binds tighter than ||, so this is true when rsaD and rsaU both have content,
		/// or secretX does, or ecSecret does; GetKeyParameters uses it to decide whether Decrypt
		/// must run.
		/// </summary>
		public bool GetSubgroupQLength()
		{
			bool result = GetRsaDLength() > 0 && GetPrimeP() > 0 || GetExponentLength() > 0 || GetEcSecretLength() > 0;
			return result;
		}

		public object GetKeyParameters(string passphrase)
		{
			bool flag = GetSubgroupQLength();
			if (!flag)
			{
				Decrypt(passphrase);
			}
			object result = CreatePublicKeyParameters();
			CheckVersion(GetPacketVersion());
			// An unknown id throws 109 here, after any Decrypt has already run.
			switch (GetAlgorithm())
			{
			case 1:
			case 2:
			case 3:
				// Ids 1 to 3 share the RSA path; only D, P and Q are added to the public
				// parameters.
				RSAParameters rsaParameters = (RSAParameters)result;
				rsaParameters.D = GetRsaD();
				rsaParameters.P = base.GetPrimeP();
				rsaParameters.Q = GetSubgroupQ();
				result = rsaParameters;
				break;
			case 17:
				DSAParameters dsaParameters = (DSAParameters)result;
				dsaParameters.X = GetExpirationDays();
				result = dsaParameters;
				break;
			case 16:
				// With FipsMode.eqy set, ElGamal is refused here, in SetPublicKeyParameters and in
				// ImportKey.
				flag = FipsMode.eqy;
				if (flag)
				{
					throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				ElGamalParameters elGamalParameters = (ElGamalParameters)result;
				elGamalParameters.p = GetExpirationDays();
				result = elGamalParameters;
				break;
			case 18:
			{
				EcSecretKey ecKey = (EcSecretKey)result;
				// When ecKey.L() holds, the secret goes through ByteUtil.W and then ByteUtil.xp,
				// the same pair SetPublicKeyParameters applies when it stores id 18.
				flag = ecKey.L();
				if (flag)
				{
					ecKey.fre = ByteUtil.W(GetEcSecret());
					ByteUtil.xp(ecKey.fre);
				}
				else
				{
					ecKey.fra = GetEcSecret();
				}
				result = ecKey;
				break;
			}
			case 19:
			{
				EcSecretKey ecKey = (EcSecretKey)result;
				ecKey.fra = GetEcSecret();
				result = ecKey;
				break;
			}
			case 22:
			{
				EcSecretKey ecKey = (EcSecretKey)result;
				ecKey.fre = GetEcSecret();
				result = ecKey;
				break;
			}
			default:
			{
				ByteBuffer message = new ByteBuffer();
				message.p("Unsupport public-key algorithms: ");
				message.k(Len.fn(GetAlgorithm()));
				throw new PgpException(109, message.s());
			}
			}
			return result;
		}

		public override void SetPublicKeyParameters(object parameters)
		{
			// Base parameters are set first, then the secret part by runtime type; each branch
			// also sets the algorithm id, so an RSA key that had id 2 or 3 becomes 1.
			base.SetPublicKeyParameters(parameters);
			bool flag = parameters is RSAParameters;
			if (flag)
			{
				RSAParameters rsaParameters = (RSAParameters)parameters;
				ByteBuffer inverse = new ByteBuffer();
				SetGeneratorG(rsaParameters.D, rsaParameters.D.Length);
				SetPrimeP(rsaParameters.P, rsaParameters.P.Length);
				SetSubgroupQ(rsaParameters.Q, rsaParameters.Q.Length);
				// Must follow SetPrimeP and SetSubgroupQ, since it reads the PrimeP and SubgroupQ
				// buffers they fill; the result is stored in rsaU.
				ComputeModInverse(PrimeP, SubgroupQ, inverse);
				SetEcPoint(inverse.O(), inverse.e());
				SetAlgorithm((byte)1);
			}
			else
			{
				flag = parameters is DSAParameters;
				if (flag)
				{
					DSAParameters dsaParameters = (DSAParameters)parameters;
					SetDsaX(dsaParameters.X, dsaParameters.X.Length);
					SetAlgorithm((byte)17);
				}
				else
				{
					flag = parameters is ElGamalParameters;
					if (flag)
					{
						flag = FipsMode.eqy;
						if (flag)
						{
							throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
						}
						ElGamalParameters elGamalParameters = (ElGamalParameters)parameters;
						SetDsaX(elGamalParameters.p, elGamalParameters.p.Length);
						SetAlgorithm((byte)16);
					}
					else
					{
						flag = parameters is EcSecretKey;
						if (flag)
						{
							EcSecretKey ecKey = (EcSecretKey)parameters;
							// pH() is checked before L(): pH() gives id 22 with fre, L() gives 18
							// with fre passed through ByteUtil.W and xp, and otherwise 19 with
							// fra.
							flag = ecKey.pH();
							if (flag)
							{
								SetEcSecret(ecKey.fre, ecKey.fre.Length);
								SetAlgorithm((byte)22);
							}
							else
							{
								flag = ecKey.L();
								if (flag)
								{
									byte[] array = ByteUtil.W(ecKey.fre);
									ByteUtil.xp(array);
									SetEcSecret(array, array.Length);
									SetAlgorithm((byte)18);
								}
								else
								{
									SetEcSecret(ecKey.fra, ecKey.fra.Length);
									SetAlgorithm((byte)19);
								}
							}
						}
						else
						{
							ByteBuffer message = new ByteBuffer();
							message.p("Unsupport public-key algorithms: ");
							// Reports GetAlgorithm(), the packet's current id, because the
							// parameter object matched none of the handled types.
							message.k(Len.fn(GetAlgorithm()));
							throw new PgpException(109, message.s());
						}
					}
				}
			}
		}

		private void EncryptSecretData(string passphrase)
		{
			// Version 3 goes to EncryptVersion3; otherwise Len.Dl(passphrase) forces usage 0, and
			// if it does not hold, a usage of 0 is raised to 254.
			bool flag = GetPacketVersion() == 3;
			if (flag)
			{
				flag = Len.Dl(passphrase) && GetModulus() != 0;
				if (flag)
				{
					throw new PgpException(122, Len.DS(122));
				}
				EncryptVersion3(passphrase);
			}
			else
			{
				flag = Len.Dl(passphrase);
				if (flag)
				{
					SetS2kUsage(0);
				}
				else
				{
					flag = GetModulus() == 0;
					if (flag)
					{
						SetS2kUsage(254);
					}
				}
				ByteBuffer data;
				try
				{
					data = new ByteBuffer();
					switch (GetAlgorithm())
					{
					case 1:
					case 2:
					case 3:
						PacketBase.n(data, GetRsaD(), GetRsaDLength());
						// If IsPrimePLessThanQ is false, q is written before p and the third value
						// is recomputed as ComputeModInverse(SubgroupQ, PrimeP) to fit the swapped
						// order; the stored rsaU is written only when no swap happens.
						flag = IsPrimePLessThanQ();
						if (flag)
						{
							PacketBase.n(data, base.GetPrimeP(), GetPrimePLength());
							PacketBase.n(data, GetSubgroupQ(), base.GetSubgroupQLength());
							PacketBase.n(data, GetRsaU(), GetPrimeP());
						}
						else
						{
							ByteBuffer inverse = new ByteBuffer();
							PacketBase.n(data, GetSubgroupQ(), base.GetSubgroupQLength());
							PacketBase.n(data, base.GetPrimeP(), GetPrimePLength());
							ComputeModInverse(SubgroupQ, PrimeP, inverse);
							PacketBase.n(data, inverse.O(), inverse.e());
						}
						break;
					case 16:
					case 17:
						PacketBase.n(data, GetExpirationDays(), GetExponentLength());
						break;
					case 18:
					case 19:
					case 22:
						PacketBase.n(data, GetEcSecret(), GetEcSecretLength());
						break;
					default:
					{
						ByteBuffer message = new ByteBuffer();
						message.p("Unsupport public-key algorithms: ");
						message.k(Len.fn(GetAlgorithm()));
						throw new PgpException(109, message.s());
					}
					}
					// Usage 254 appends the output of Len.u(2), Len.H and Len.d over the values;
					// any other usage appends the output of Len.O.
					flag = GetModulus() == 254;
					if (flag)
					{
						RsaCipher hash = Len.u(2);
						Len.H(hash, data.O(), data.e());
						Len.d(hash, data);
					}
					else
					{
						Len.O(data.O(), data.e(), data);
					}
					flag = GetModulus() != 0;
					if (flag)
					{
						// For usage 254 or 255 the key comes from the S2K specifier; other
						// non-zero usages hash the passphrase with Len.u(1).
						SymmetricCipher key = new SymmetricCipher();
						flag = GetModulus() == 254 || GetModulus() == 255;
						if (flag)
						{
							GetS2k().c(key, passphrase, Len.Di(GetSymmetricAlgorithm()));
						}
						else
						{
							ByteBuffer passphraseBytes = new ByteBuffer();
							Len.gV(passphraseBytes, passphrase);
							RsaCipher keyHash = Len.u(1);
							Len.H(keyHash, passphraseBytes.O(), passphraseBytes.e());
							Len.F(keyHash, key);
						}
						ByteBuffer iv = new ByteBuffer();
						// The IV takes Len.x(algorithm)/8 bytes and is placed ahead of the CFB
						// output, so data ends up as the IV followed by the ciphertext.
						Len.Q(iv, Len.x(GetSymmetricAlgorithm()) / 8);
						RsaCipher cipher = Len.p(GetSymmetricAlgorithm(), key.n(), iv.O(), false, CipherMode.CFB, PaddingMode.None);
						ByteBuffer encrypted = new ByteBuffer();
						encrypted.m(cipher.F(data.O(), 0, data.e(), true));
						data.x();
						data.H(iv.O(), iv.e());
						data.H(encrypted.O(), encrypted.e());
					}
					encryptedData.c(data.O(), data.e());
					A();
				}
				catch (Exception innerException)
				{
					// Any failure, including the 109 for an unknown algorithm, is rethrown as code
					// 123 with the inner exception kept.
					throw new PgpException(innerException, 123, Len.k(123, PgpException.m(innerException)));
				}
			}
		}

		public void Decrypt(string passphrase)
		{
			CheckVersion(GetPacketVersion());
			// With a KeyReader, encryptedData is not read; ImportKey gets encrypt false, so
			// encryptedData stays as it was.
			bool flag = HasKeyReader();
			if (flag)
			{
				ImportKey(passphrase, false);
			}
			else
			{
				int usage = GetModulus();
				S2kSpecifier specifier = GetS2k();
				// Returns without changing anything when usage is 254 or 255 and specifier.y()
				// holds.
				flag = (usage == 255 || usage == 254) && specifier.y();
				if (flag)
				{
					return;
				}
				flag = encryptedData.e() <= 0;
				if (flag)
				{
					throw new PgpException(508, "No secret key data.");
				}
				// When Len.Dl(passphrase) holds and usage is non-zero, the call fails with 122
				// before any decryption.
				flag = Len.Dl(passphrase) && usage != 0;
				if (flag)
				{
					throw new PgpException(122, Len.DS(122));
				}
				flag = GetPacketVersion() == 3;
				if (flag)
				{
					DecryptVersion3(passphrase);
				}
				else
				{
					ByteBuffer decrypted = new ByteBuffer();
					try
					{
						KeyReader.y(GetSymmetricAlgorithm(), usage, passphrase, specifier, encryptedData.O(), encryptedData.e(), decrypted);
						PacketBase reader = new PacketBase();
						reader.b(decrypted.O(), decrypted.e());
						switch (GetAlgorithm())
						{
						// RSA values are read in the fixed order D, PrimeP, SubgroupQ, rsaU, so a
						// body that EncryptSecretData wrote with swapped primes loads them
						// swapped, with the recomputed value in rsaU.
						case 1:
						case 2:
						case 3:
							// Each target buffer is cleared before reader.F fills it.
							rsaD.x();
							PrimeP.x();
							SubgroupQ.x();
							rsaU.x();
							reader.F(rsaD);
							reader.F(PrimeP);
							reader.F(SubgroupQ);
							reader.F(rsaU);
							break;
						case 16:
						case 17:
							secretX.x();
							reader.F(secretX);
							break;
						case 18:
						case 19:
						case 22:
							ecSecret.x();
							reader.F(ecSecret);
							break;
						default:
						{
							ByteBuffer message = new ByteBuffer();
							message.p("Unsupport public-key algorithms: ");
							message.k(Len.fn(GetAlgorithm()));
							throw new PgpException(109, message.s());
						}
						}
					}
					catch (Exception innerException)
					{
						// Every failure in this block, including an unknown algorithm id, surfaces
						// as code 122.
						throw new PgpException(innerException, 122, Len.DS(122));
					}
				}
			}
		}

		public void SetPassphrase(string passphrase)
		{
			// After this HasKeyReader is true, so Decrypt imports through keyReader and WriteBody
			// accepts an empty encryptedData.
			keyReader = new KeyReader();
			keyReader.y(passphrase);
			y();
		}

		private void DecryptVersion3(string passphrase)
		{
			bool flag = GetAlgorithm() != 1;
			if (flag)
			{
				throw new PgpException(109, "Version 3 key packet only support RSA public-key algorithm.");
			}
			try
			{
				ByteBuffer iv = new ByteBuffer();
				ByteBuffer body = new ByteBuffer();
				ByteBuffer checksum = new ByteBuffer();
				// encryptedData is split into IV, body and a 2-byte trailer: with an 8-byte IV and
				// 300 bytes in all, the body is bytes 8 to 297 and the trailer is the last 2
				// bytes.
				iv.c(encryptedData.O(), Len.x(GetSymmetricAlgorithm()) / 8);
				body.c(encryptedData.Dm(iv.e()), encryptedData.e() - iv.e() - 2);
				checksum.c(encryptedData.Dm(iv.e() + body.e()), 2);
				PacketBase reader = new PacketBase();
				reader.b(body.O(), body.e());
				ByteBuffer valueD = new ByteBuffer();
				ByteBuffer valueP = new ByteBuffer();
				ByteBuffer valueQ = new ByteBuffer();
				ByteBuffer valueU = new ByteBuffer();
				ByteBuffer decrypted = new ByteBuffer();
				// reader.G reads D, P, Q and U from the body in that order.
				reader.G(valueD, false);
				reader.G(valueP, false);
				reader.G(valueQ, false);
				reader.G(valueU, false);
				SymmetricCipher key = new SymmetricCipher();
				ByteBuffer passphraseBytes = new ByteBuffer();
				Len.gV(passphraseBytes, passphrase);
				// The key comes from hashing the passphrase with Len.u(1), as in EncryptVersion3.
				RsaCipher hash = Len.u(1);
				Len.H(hash, passphraseBytes.O(), passphraseBytes.e());
				Len.F(hash, key);
				RsaCipher cipher = Len.p(GetSymmetricAlgorithm(), key.n(), iv.O(), true, CipherMode.CFB, PaddingMode.None);
				decrypted.x();
				decrypted.m(cipher.t(valueD.O(), 0, valueD.e(), true));
				// Each value has its own CFB cipher, and the next IV is the last IV-length bytes
				// of the current ciphertext; it must be taken before DY replaces the value with
				// its plaintext.
				iv.c(valueD.Dm(valueD.e() - iv.e()), iv.e());
				valueD.DY(decrypted);
				cipher = Len.p(GetSymmetricAlgorithm(), key.n(), iv.O(), true, CipherMode.CFB, PaddingMode.None);
				decrypted.x();
				decrypted.m(cipher.t(valueP.O(), 0, valueP.e(), true));
				iv.c(valueP.Dm(valueP.e() - iv.e()), iv.e());
				valueP.DY(decrypted);
				cipher = Len.p(GetSymmetricAlgorithm(), key.n(), iv.O(), true, CipherMode.CFB, PaddingMode.None);
				decrypted.x();
				decrypted.m(cipher.t(valueQ.O(), 0, valueQ.e(), true));
				iv.c(valueQ.Dm(valueQ.e() - iv.e()), iv.e());
				valueQ.DY(decrypted);
				cipher = Len.p(GetSymmetricAlgorithm(), key.n(), iv.O(), true, CipherMode.CFB, PaddingMode.None);
				decrypted.x();
				decrypted.m(cipher.t(valueU.O(), 0, valueU.e(), true));
				valueU.DY(decrypted);
				// The plain values are re-encoded with PacketBase.n, and the result of Len.O over
				// them is compared with the trailer.
				body.x();
				PacketBase.n(body, valueD.O(), valueD.e());
				PacketBase.n(body, valueP.O(), valueP.e());
				PacketBase.n(body, valueQ.O(), valueQ.e());
				PacketBase.n(body, valueU.O(), valueU.e());
				ByteBuffer computed = new ByteBuffer();
				Len.O(body.O(), body.e(), computed);
				flag = checksum.L(computed.O(), computed.e());
				if (!flag)
				{
					// On a trailer mismatch, D alone is accepted only if valueD.e() is not a
					// multiple of 8 and VerifyRsaKey passes; P, Q and U are then cleared before
					// they are stored.
					flag = valueD.e() % 8 == 0 || !VerifyRsaKey(valueD.O());
					if (flag)
					{
						throw new PgpException(122, Len.DS(122));
					}
					valueP.x();
					valueQ.x();
					valueU.x();
				}
				// Fields are overwritten only after every step above has succeeded.
				PrimeP.DY(valueP);
				SubgroupQ.DY(valueQ);
				rsaU.DY(valueU);
				rsaD.DY(valueD);
			}
			catch (Exception innerException)
			{
				throw new PgpException(innerException, 122, Len.DS(122));
			}
		}

		private void ImportKey(string passphrase, bool encrypt)
		{
			keyReader.V(passphrase);
			// keyReader.I() picks the family (1 RSA, 2 DSA, 3 EC, 4 ElGamal); any other value sets
			// nothing and raises no error.
			int keyType = keyReader.I();
			bool flag = keyType == 1;
			if (flag)
			{
				RSAParameters rsaParameters = default(RSAParameters);
				keyReader.m(ref rsaParameters);
				DigestFactory.dQ(ref rsaParameters);
				SetPublicKeyParameters(rsaParameters);
			}
			else
			{
				flag = keyType == 2;
				if (flag)
				{
					DSAParameters dsaParameters = default(DSAParameters);
					keyReader.L(ref dsaParameters);
					DigestFactory.dW(ref dsaParameters);
					SetPublicKeyParameters(dsaParameters);
				}
				else
				{
					flag = keyType == 3;
					if (flag)
					{
						// The id is saved first because SetPublicKeyParameters chooses 18 or 19
						// from ecKey.L(); a previous 18 or 19 is put back, and any other id keeps
						// the one SetPublicKeyParameters chose.
						byte algorithm = GetAlgorithm();
						EcSecretKey ecKey = new EcSecretKey();
						keyReader.x(ref ecKey);
						SetPublicKeyParameters(ecKey);
						flag = algorithm == 18 || algorithm == 19;
						if (flag)
						{
							SetAlgorithm(algorithm);
						}
					}
					else
					{
						flag = keyType == 4;
						if (flag)
						{
							flag = FipsMode.eqy;
							if (flag)
							{
								throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
							}
							ElGamalParameters elGamalParameters = new ElGamalParameters();
							keyReader.H(ref elGamalParameters);
							SetPublicKeyParameters(elGamalParameters);
						}
					}
				}
			}
			flag = encrypt;
			if (flag)
			{
				EncryptSecretData(passphrase);
			}
		}

		/// <summary>
		/// Checks D against the base Exponent and Modulus by running cipher.J and then cipher.n on
		/// a fixed sample and comparing the result with sample.DW; a CryptographicException gives
		/// false, and other exceptions reach the caller.
		/// </summary>
		private bool VerifyRsaKey(byte[] privateExponent)
		{
			try
			{
				RsaCipher cipher = new RsaCipher();
				RSAParameters rsaParameters = default(RSAParameters);
				rsaParameters.D = privateExponent;
				rsaParameters.Exponent = GetExponent();
				rsaParameters.Modulus = base.GetModulus();
				cipher.p(rsaParameters);
				ByteBuffer sample = new ByteBuffer();
				sample.p("Hello Kitty");
				byte[] encrypted = cipher.J(sample.O());
				byte[] decrypted = cipher.n(encrypted);
				return sample.DW(decrypted);
			}
			catch (CryptographicException)
			{
				return false;
			}
		}

		private void EncryptVersion3(string passphrase)
		{
			bool flag = GetAlgorithm() != 1;
			if (flag)
			{
				throw new PgpException(109, "Version 3 key packet only support RSA public-key algorithm.");
			}
			// The usage byte becomes the symmetric algorithm id, which matches ReadBody and
			// WriteBody: they treat any usage other than 0, 254 and 255 as that id and write only
			// that byte.
			SetS2kUsage(GetSymmetricAlgorithm());
			try
			{
				SymmetricCipher key = new SymmetricCipher();
				ByteBuffer passphraseBytes = new ByteBuffer();
				Len.gV(passphraseBytes, passphrase);
				RsaCipher hash = Len.u(1);
				Len.H(hash, passphraseBytes.O(), passphraseBytes.e());
				Len.F(hash, key);
				ByteBuffer iv = new ByteBuffer();
				ByteBuffer nextIv = new ByteBuffer();
				Len.Q(iv, Len.x(GetSymmetricAlgorithm()) / 8);
				RsaCipher cipher = Len.p(GetSymmetricAlgorithm(), key.n(), iv.O(), false, CipherMode.CFB, PaddingMode.None);
				ByteBuffer encryptedD = new ByteBuffer();
				encryptedD.m(cipher.F(GetRsaD(), 0, GetRsaDLength(), true));
				// IV chaining mirrors DecryptVersion3: each following cipher starts from the last
				// IV-length bytes of the previous ciphertext.
				nextIv.c(encryptedD.Dm(encryptedD.e() - iv.e()), iv.e());
				ByteBuffer encryptedP = new ByteBuffer();
				cipher = Len.p(GetSymmetricAlgorithm(), key.n(), nextIv.O(), false, CipherMode.CFB, PaddingMode.None);
				encryptedP.m(cipher.F(base.GetPrimeP(), 0, GetPrimePLength(), true));
				nextIv.c(encryptedP.Dm(encryptedP.e() - iv.e()), iv.e());
				ByteBuffer encryptedQ = new ByteBuffer();
				cipher = Len.p(GetSymmetricAlgorithm(), key.n(), nextIv.O(), false, CipherMode.CFB, PaddingMode.None);
				encryptedQ.m(cipher.F(GetSubgroupQ(), 0, base.GetSubgroupQLength(), true));
				nextIv.c(encryptedQ.Dm(encryptedQ.e() - iv.e()), iv.e());
				ByteBuffer encryptedU = new ByteBuffer();
				cipher = Len.p(GetSymmetricAlgorithm(), key.n(), nextIv.O(), false, CipherMode.CFB, PaddingMode.None);
				encryptedU.m(cipher.F(GetRsaU(), 0, GetPrimeP(), true));
				// Layout: the IV, then for each of D, P, Q and U the PacketBase.d output and its
				// ciphertext, then Len.O over the PacketBase.n encodings of the plain values,
				// which is the trailer DecryptVersion3 checks; the primes keep their stored order
				// here.
				encryptedData.x();
				encryptedData.H(iv.O(), iv.e());
				PacketBase.d(encryptedData, GetRsaD(), GetRsaDLength());
				encryptedData.H(encryptedD.O(), encryptedD.e());
				PacketBase.d(encryptedData, base.GetPrimeP(), GetPrimePLength());
				encryptedData.H(encryptedP.O(), encryptedP.e());
				PacketBase.d(encryptedData, GetSubgroupQ(), base.GetSubgroupQLength());
				encryptedData.H(encryptedQ.O(), encryptedQ.e());
				PacketBase.d(encryptedData, GetRsaU(), GetPrimeP());
				encryptedData.H(encryptedU.O(), encryptedU.e());
				ByteBuffer plain = new ByteBuffer();
				PacketBase.n(plain, GetRsaD(), GetRsaDLength());
				PacketBase.n(plain, base.GetPrimeP(), GetPrimePLength());
				PacketBase.n(plain, GetSubgroupQ(), base.GetSubgroupQLength());
				PacketBase.n(plain, GetRsaU(), GetPrimeP());
				Len.O(plain.O(), plain.e(), encryptedData);
				A();
			}
			catch (Exception innerException)
			{
				// Failures become code 123.
				throw new PgpException(innerException, 123, Len.DS(123));
			}
		}

		private void CheckVersion(int version)
		{
			// Only versions 3 and 4 pass; anything else throws 108 naming the version.
			bool flag = version != 3 && version != 4;
			if (flag)
			{
				ByteBuffer message = new ByteBuffer();
				message.p("Do not support version ");
				message.L(version);
				message.k(" secret key or secret-subkey packet");
				throw new PgpException(108, message.s());
			}
		}

		private bool IsPrimePLessThanQ()
		{
			// Both primes become MpiValue numbers built from 1 and the buffer bytes; the result is
			// true when dg returns a negative value.
			MpiValue primeP = new MpiValue(1, PrimeP.O());
			MpiValue primeQ = new MpiValue(1, SubgroupQ.O());
			bool result = primeP.dg(primeQ) < 0;
			return result;
		}

		private void ComputeModInverse(ByteBuffer value, ByteBuffer modulus, ByteBuffer result)
		{
			// result receives Len.p of value.t(modulus); callers pass (PrimeP, SubgroupQ) to fill
			// rsaU, and (SubgroupQ, PrimeP) for the swapped version 4 layout.
			MpiValue number = new MpiValue(1, value.O());
			MpiValue divisor = new MpiValue(1, modulus.O());
			result.m(Len.p(number.t(divisor)));
		}

		protected internal override void WriteBody(ByteBuffer output)
		{
			base.WriteBody(output);
			// Recorded after the base body is written and before any secret-key byte.
			bodyLength = output.e();
			// Usage 0 writes one byte; 254 or 255 write the usage, the algorithm and the S2K
			// specifier; any other usage writes only the algorithm byte, which ReadBody reads back
			// as both usage and algorithm.
			bool flag = s2kUsage == 0;
			if (flag)
			{
				PacketBase.c(output, s2kUsage, 1);
			}
			else
			{
				flag = s2kUsage == 254 || s2kUsage == 255;
				if (flag)
				{
					PacketBase.c(output, s2kUsage, 1);
					PacketBase.c(output, symmetricAlgorithm, 1);
					PacketBase.H(output, s2k);
				}
				else
				{
					PacketBase.c(output, symmetricAlgorithm, 1);
				}
			}
			// Throws 113 when encryptedData is empty and there is no KeyReader; with a KeyReader,
			// an empty encryptedData is written as is.
			flag = encryptedData.e() <= 0 && !HasKeyReader();
			if (flag)
			{
				throw new PgpException(113, Len.DS(113));
			}
			output.H(encryptedData.O(), encryptedData.e());
		}

		protected internal override void ReadBody()
		{
			base.ReadBody();
			bodyLength = ss();
			s2kUsage = V(1);
			bool flag = s2kUsage == 0;
			if (flag)
			{
				// Usage 0 means no symmetric algorithm, so it is reset to 0.
				symmetricAlgorithm = 0;
			}
			else
			{
				flag = s2kUsage == 254 || s2kUsage == 255;
				if (flag)
				{
					symmetricAlgorithm = V(1);
					d(s2k);
				}
				else
				{
					symmetricAlgorithm = s2kUsage;
				}
			}
			// encryptedData is cleared before A(encryptedData, -1) fills it.
			encryptedData.x();
			A(encryptedData, -1);
		}

		private bool HasKeyReader()
		{
			bool result = keyReader != null;
			return result;
		}

		public override string ToString()
		{
			// The result of base.ToString() is discarded; the returned text is kuv.s() after the
			// lines below are appended to kuv.
			base.ToString();
			kuv.k("\r\n\tS2K Usage: ");
			kuv.L(GetModulus());
			kuv.k("\r\n\tSecret-Key Encryption: ");
			bool flag = GetModulus() == 0;
			if (flag)
			{
				kuv.k("Unencrypted");
			}
			else
			{
				flag = GetModulus() == 254 || GetModulus() == 255;
				if (flag)
				{
					kuv.k("\r\n\t\tSymmetric Alg: ");
					kuv.k(Len.fu(GetSymmetricAlgorithm()));
					kuv.k("\r\n\t\tS2K: ");
					kuv.k(s2k.ToString());
				}
				else
				{
					kuv.k("\r\n\t\tSymmetric Alg: ");
					kuv.k(Len.fu(GetSymmetricAlgorithm()));
				}
			}
			// Secret values are printed when rsaD or secretX has content; otherwise only
			// encryptedData.e() is shown.
			flag = GetRsaDLength() > 0 || GetExponentLength() > 0;
			if (flag)
			{
				switch (GetAlgorithm())
				{
				case 1:
				case 2:
				case 3:
					kuv.k("\r\n\td: ");
					Len.y(GetRsaD(), GetRsaDLength(), kuv);
					kuv.k("\r\n\tp: ");
					Len.y(base.GetPrimeP(), GetPrimePLength(), kuv);
					kuv.k("\r\n\tq: ");
					Len.y(GetSubgroupQ(), base.GetSubgroupQLength(), kuv);
					kuv.k("\r\n\tu: ");
					Len.y(GetRsaU(), GetPrimeP(), kuv);
					break;
				case 16:
				case 17:
					kuv.k("\r\n\tx: ");
					Len.y(GetExpirationDays(), GetExponentLength(), kuv);
					break;
				case 18:
				case 19:
				case 22:
					kuv.k("\r\n\tsk: ");
					Len.y(GetEcSecret(), GetEcSecretLength(), kuv);
					break;
				default:
					kuv.k("\r\n\tUnsupported public-key algorithm");
					break;
				}
			}
			else
			{
				kuv.k("\r\n\t[Encrypted Data] len: ");
				kuv.L(encryptedData.e());
			}
			return kuv.s();
		}

		public override void ApplyFrom(PublicKeyPacket other)
		{
			base.ApplyFrom(other);
			// Secret fields are copied only when other's e() is 5 or 7, the values the two
			// constructors pass to O; otherwise only the base fields change.
			bool flag = ((PacketBase)other).e() == 7 || ((PacketBase)other).e() == 5;
			if (flag)
			{
				SecretKeyPacket source = (SecretKeyPacket)other;
				s2kUsage = source.s2kUsage;
				symmetricAlgorithm = source.symmetricAlgorithm;
				s2k.d(source.s2k);
				encryptedData.DY(source.encryptedData);
				rsaD.DY(source.rsaD);
				rsaU.DY(source.rsaU);
				secretX.DY(source.secretX);
				ecSecret.DY(source.ecSecret);
				bodyLength = source.bodyLength;
				// A source KeyReader is copied into a new instance through t rather than shared;
				// without one, this packet's keyReader is dropped.
				flag = source.keyReader != null;
				if (flag)
				{
					keyReader = new KeyReader();
					keyReader.t(source.keyReader);
				}
				else
				{
					keyReader = null;
				}
			}
		}
	}
}
