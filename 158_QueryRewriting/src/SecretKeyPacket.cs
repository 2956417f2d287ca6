/*
 * Holds a secret key packet: cleartext secret values in separate buffers, and their protected form
 * in encryptedData, which starts with an IV or nonce. Unlock and DecryptV3 turn encryptedData back
 * into cleartext values. EncryptSecretData and EncryptV3 do the reverse, and WriteBody and
 * ReadBody move the packet body to and from bytes. A key can also come in as text through
 * StartEncryption; it then stays in importedKey and takes the imported path in Unlock, Encrypt,
 * Decrypt and SerializeSecret. Setters call Y() only when a stored value actually changes.
 */
namespace QueryRewriting
{
    using QueryRewriting;
    using System;
    using System.Security.Cryptography;

    internal class SecretKeyPacket : PublicKeyPacket
	{
		/// <summary>
		/// Protection mode byte. The code treats 0 as unprotected, 254 and 255 as S2K-derived keys,
		/// and 253 as AEAD. Any other value is read as the symmetric cipher id itself (see ReadBody
		/// and EncryptV3).
		/// </summary>
		private int s2kUsage;

		private int symmetricAlgorithm;

		private int aeadAlgorithm;

		/// <summary>
		/// Position in the serialized body where the public part ends. WriteBody and ReadBody set
		/// it, and GetFingerprintLength returns it.
		/// </summary>
		private int publicBodyLength;

		/// <summary>
		/// Non-null only after StartEncryption or a copy from an imported packet. IsImported tests
		/// this field, and that choice sends Unlock, Encrypt, Decrypt and SerializeSecret to the
		/// codec path.
		/// </summary>
		private PrivateKeyCodec importedKey;

		private StringToKeySpecifier s2k = new StringToKeySpecifier();

		/// <summary>
		/// Protected secret bytes: IV or nonce first, then ciphertext, with any trailing checksum
		/// inside it. Its layout must match what Unlock, DecryptV3 and SerializeSecret slice apart.
		/// </summary>
		private TextBuffer encryptedData = new TextBuffer();

		private TextBuffer rsaD = new TextBuffer();

		private TextBuffer rsaU = new TextBuffer();

		private TextBuffer secretX = new TextBuffer();

		private TextBuffer secretEcKey = new TextBuffer();

		/// <summary>
		/// Filled by Decrypt and later used by SerializeSecret to protect the exported key. It
		/// stays empty if Decrypt was never called.
		/// </summary>
		private TextBuffer passphrase = new TextBuffer();

		public SecretKeyPacket()
		{
			// The subkey class passes 7 here instead. CopyFromValidated accepts a source only when
			// its G() is 5 or 7.
			this.k(5);
			this.s2kUsage = 254;
			this.symmetricAlgorithm = 3;
			this.aeadAlgorithm = 0;
			this.publicBodyLength = 0;
			this.importedKey = null;
		}

		public int GetS2kUsage()
		{
			this.k();
			int num = this.s2kUsage;
			return num;
		}

		public void SetS2kUsage(int value)
		{
			// An unchanged value returns early, so Y() runs only on a real change. The other
			// setters follow the same pattern.
			bool flag = this.s2kUsage == value;
			if (!flag)
			{
				this.s2kUsage = value;
				base.Y();
			}
		}

		public int GetAlgorithm()
		{
			this.k();
			int num = this.symmetricAlgorithm;
			return num;
		}

		public void SetSymmetricAlgorithm(int value)
		{
			bool flag = this.symmetricAlgorithm == value;
			if (!flag)
			{
				this.symmetricAlgorithm = value;
				base.Y();
			}
		}

		public int GetRsaExponentLength()
		{
			this.k();
			int num = this.aeadAlgorithm;
			return num;
		}

		public void SetAeadAlgorithm(int value)
		{
			bool flag = this.aeadAlgorithm == value;
			if (!flag)
			{
				this.aeadAlgorithm = value;
				base.Y();
			}
		}

		public StringToKeySpecifier GetVersion()
		{
			this.k();
			StringToKeySpecifier result = this.s2k;
			return result;
		}

		public byte[] GetGenerator()
		{
			this.k();
			byte[] result = this.rsaD.M();
			return result;
		}

		public int GetRsaModulusLength()
		{
			this.k();
			int num = this.rsaD.q();
			return num;
		}

		public void SetRsaModulus(byte[] data, int length)
		{
			this.rsaD.k(data, length);
			base.Y();
		}

		public byte[] GetPrimeP()
		{
			this.k();
			byte[] result = this.rsaU.M();
			return result;
		}

		public int GetKeyBits()
		{
			this.k();
			int num = this.rsaU.q();
			return num;
		}

		public void SetRsaExponent(byte[] data, int length)
		{
			this.rsaU.k(data, length);
			base.Y();
		}

		public byte[] GetSecretX()
		{
			this.k();
			byte[] result = this.secretX.M();
			return result;
		}

		public int GetPrimePLength()
		{
			this.k();
			int num = this.secretX.q();
			return num;
		}

		public void SetPrimeP(byte[] data, int length)
		{
			this.secretX.k(data, length);
			base.Y();
		}

		public byte[] GetRsaExponent()
		{
			this.k();
			byte[] result = this.secretEcKey.M();
			return result;
		}

		public int GetSecretEcKeyLength()
		{
			this.k();
			int num = this.secretEcKey.q();
			return num;
		}

		public void SetSubgroupQ(byte[] data, int length)
		{
			this.secretEcKey.k(data, length);
			base.Y();
		}

		public override int GetFingerprintLength()
		{
			((Failure)this).r();
			this.k();
			int num = this.publicBodyLength;
			return num;
		}

		public override void CopyFrom(PublicKeyPacket source)
		{
			// The source's value is read before base.CopyFrom runs and is stored afterwards, so
			// this packet reports the source's public-body length.
			int num = source.GetFingerprintLength();
			base.CopyFrom(source);
			this.publicBodyLength = num;
		}

		public bool HasSecretMaterial()
		{
			// The first group needs both rsaD and rsaU to be non-empty; a single value is enough
			// for secretX or secretEcKey. For example, rsaD holding 256 bytes with rsaU empty
			// gives false, unless one of the other two buffers is filled.
			bool result = (this.GetRsaModulusLength() > 0 && this.GetKeyBits() > 0) || this.GetPrimePLength() > 0 || this.GetSecretEcKeyLength() > 0;
			return result;
		}

		/// <summary>
		/// Returns the base key parameters with the secret parts filled in. If no cleartext values
		/// are held yet, it first unlocks them with the password. The result is RSAParameters,
		/// DSAParameters, ElGamalKey or EcKeyParameters, depending on the algorithm id.
		/// </summary>
		public object DecryptParameters(string password)
		{
			bool flag = !this.HasSecretMaterial();
			if (flag)
			{
				this.Unlock(password);
			}
			object parameters = this.GetKeyParameters();
			this.CheckVersion(base.GetVersion());
			switch (base.GetAlgorithm())
			{
			case 1:
			case 2:
			case 3:
			{
				RSAParameters rsaParameters = (RSAParameters)parameters;
				rsaParameters.D = this.GetGenerator();
				rsaParameters.P = base.GetPrimeP();
				rsaParameters.Q = this.GetSubgroupQ();
				return rsaParameters;
			}
			case 17:
			{
				DSAParameters dsaParameters = (DSAParameters)parameters;
				dsaParameters.X = this.GetSecretX();
				return dsaParameters;
			}
			case 16:
			{
				flag = EmptyArrays.isFipsEnabled;
				if (flag)
				{
					throw new As4Exception(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				ElGamalKey elGamalKey = (ElGamalKey)parameters;
				elGamalKey.y = this.GetSecretX();
				return elGamalKey;
			}
			case 18:
			{
				EcKeyParameters ecKey = (EcKeyParameters)parameters;
				flag = ecKey.W();
				// When W() holds, the stored bytes go through StringHelper.u and Xq into e.
				// Otherwise they go unchanged into fgy. SetKeyParameters applies the same
				// transform in the other direction, so both sides must change together.
				if (flag)
				{
					ecKey.e = StringHelper.u(this.GetRsaExponent());
					StringHelper.Xq(ecKey.e);
				}
				else
				{
					ecKey.fgy = this.GetRsaExponent();
				}
				return ecKey;
			}
			case 19:
			{
				EcKeyParameters ecKey2 = (EcKeyParameters)parameters;
				ecKey2.fgy = this.GetRsaExponent();
				return ecKey2;
			}
			case 22:
			case 25:
			case 26:
			case 27:
			case 28:
			{
				EcKeyParameters ecKey3 = (EcKeyParameters)parameters;
				ecKey3.e = this.GetRsaExponent();
				return ecKey3;
			}
			}
			TextBuffer message = new TextBuffer();
			message.k("Unsupport public-key algorithms: ");
			message.B(CryptoUtil.NG(base.GetAlgorithm()));
			throw new As4Exception(109, message.L());
		}

		public override void SetKeyParameters(int algorithm, object parameters)
		{
			// The base call runs first, so the public part is already stored by the time an
			// unsupported algorithm reaches the exception at the end.
			base.SetKeyParameters(algorithm, parameters);
			bool flag = algorithm == 1;
			if (flag)
			{
				RSAParameters rsaParameters = (RSAParameters)parameters;
				TextBuffer coefficient = new TextBuffer();
				this.SetRsaModulus(rsaParameters.D, rsaParameters.D.Length);
				base.SetPrimeP(rsaParameters.P, rsaParameters.P.Length);
				base.SetSubgroupQ(rsaParameters.Q, rsaParameters.Q.Length);
				// The fourth RSA value is not taken from the input. ComputeModInverse derives it
				// from PrimeP and SubgroupQ, which were just set.
				this.ComputeModInverse(this.PrimeP, this.SubgroupQ, coefficient);
				this.SetRsaExponent(coefficient.M(), coefficient.q());
			}
			else
			{
				flag = algorithm == 17;
				if (flag)
				{
					DSAParameters dsaParameters = (DSAParameters)parameters;
					this.SetPrimeP(dsaParameters.X, dsaParameters.X.Length);
				}
				else
				{
					flag = algorithm == 16;
					if (flag)
					{
						flag = EmptyArrays.isFipsEnabled;
						if (flag)
						{
							throw new As4Exception(109, "ElGamal is not a FIPS compliant algorithm.");
						}
						ElGamalKey elGamalKey = (ElGamalKey)parameters;
						this.SetPrimeP(elGamalKey.y, elGamalKey.y.Length);
					}
					else
					{
						flag = algorithm == 22 || algorithm == 18 || algorithm == 19;
						if (flag)
						{
							EcKeyParameters ecKey = (EcKeyParameters)parameters;
							// Three encodings: when Kr() holds, e is stored as is. When only W()
							// holds, e is transformed through u and Xq. Otherwise fgy is stored.
							flag = ecKey.Kr();
							if (flag)
							{
								this.SetSubgroupQ(ecKey.e, ecKey.e.Length);
							}
							else
							{
								flag = ecKey.W();
								if (flag)
								{
									byte[] array = StringHelper.u(ecKey.e);
									StringHelper.Xq(array);
									this.SetSubgroupQ(array, array.Length);
								}
								else
								{
									this.SetSubgroupQ(ecKey.fgy, ecKey.fgy.Length);
								}
							}
						}
						else
						{
							flag = algorithm == 25 || algorithm == 26 || algorithm == 27 || algorithm == 28;
							if (flag)
							{
								EcKeyParameters ecKey2 = (EcKeyParameters)parameters;
								this.SetSubgroupQ(ecKey2.e, ecKey2.e.Length);
							}
							else
							{
								TextBuffer message = new TextBuffer();
								message.k("Unsupport public-key algorithms: ");
								message.B(CryptoUtil.NG(base.GetAlgorithm()));
								throw new As4Exception(109, message.L());
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Needs cleartext secret values; without them it throws 508. It remembers the password for
		/// SerializeSecret and then re-protects the key, through the codec if imported or through
		/// EncryptSecretData otherwise.
		/// </summary>
		public void Decrypt(string password)
		{
			this.CheckVersion(base.GetVersion());
			bool flag = !this.HasSecretMaterial();
			if (flag)
			{
				throw new As4Exception(508, "Have not decrypted.");
			}
			this.passphrase.k(password);
			bool flag2 = this.IsImported();
			if (flag2)
			{
				this.EncryptImported(password);
			}
			else
			{
				this.EncryptSecretData(password);
			}
		}

		private void EncryptSecretData(string password)
		{
			// Version 3 keys go through EncryptV3. It refuses an iH password while the usage is
			// non-zero, because that path has no unprotected form.
			bool flag = base.GetVersion() == 3;
			if (flag)
			{
				bool flag2 = CryptoUtil.iH(password) && this.GetS2kUsage() != 0;
				if (flag2)
				{
					throw new As4Exception(122, CryptoUtil.iK(122));
				}
				this.EncryptV3(password);
			}
			else
			{
				// Reconciles usage with the password. An iH password forces usage 0. Any other
				// password turns usage 0 into 254, so a non-empty password is never written in the
				// clear.
				bool flag3 = CryptoUtil.iH(password);
				if (flag3)
				{
					this.SetS2kUsage(0);
				}
				else
				{
					flag = this.GetS2kUsage() == 0;
					if (flag)
					{
						this.SetS2kUsage(254);
					}
				}
				TextBuffer plain = new TextBuffer();
				try
				{
					switch (base.GetAlgorithm())
					{
					case 1:
					case 2:
					case 3:
					{
						Failure.u(plain, this.GetGenerator(), this.GetRsaModulusLength());
						// The RSA values are written as d, smaller prime, larger prime,
						// coefficient. When p is not below q, the primes are swapped and the
						// coefficient is recomputed for the swapped order, instead of reusing
						// rsaU.
						bool flag2 = this.IsPrimePLessThanQ();
						if (flag2)
						{
							Failure.u(plain, base.GetPrimeP(), base.GetPrimePLength());
							Failure.u(plain, this.GetSubgroupQ(), this.GetSubgroupQLength());
							Failure.u(plain, this.GetPrimeP(), this.GetKeyBits());
						}
						else
						{
							TextBuffer coefficient = new TextBuffer();
							Failure.u(plain, this.GetSubgroupQ(), this.GetSubgroupQLength());
							Failure.u(plain, base.GetPrimeP(), base.GetPrimePLength());
							this.ComputeModInverse(this.SubgroupQ, this.PrimeP, coefficient);
							Failure.u(plain, coefficient.M(), coefficient.q());
						}
						break;
					}
					case 16:
					case 17:
						Failure.u(plain, this.GetSecretX(), this.GetPrimePLength());
						break;
					case 18:
					case 19:
					case 22:
						Failure.u(plain, this.GetRsaExponent(), this.GetSecretEcKeyLength());
						break;
					case 25:
					case 26:
					case 27:
					case 28:
						// These algorithms append the raw secret bytes with F rather than through
						// Failure.u. Unlock copies them back as one block for the same reason.
						plain.F(this.GetRsaExponent(), this.GetSecretEcKeyLength());
						break;
					default:
					{
						TextBuffer message = new TextBuffer();
						message.k("Unsupport public-key algorithms: ");
						message.B(CryptoUtil.NG(base.GetAlgorithm()));
						throw new As4Exception(109, message.L());
					}
					}
					// Integrity data: usage 254 appends a Y(2) digest of the plaintext. Other
					// usages append the CryptoUtil.Y value, except 253 and version 6 with usage 0,
					// where nothing is appended.
					flag = this.GetS2kUsage() == 254;
					if (flag)
					{
						Platform hash = CryptoUtil.Y(2);
						CryptoUtil.N(hash, plain.M(), plain.q());
						CryptoUtil.j(hash, plain);
					}
					else
					{
						bool flag2 = this.GetS2kUsage() == 253 || (base.GetVersion() == 6 && this.GetS2kUsage() == 0);
						if (!flag2)
						{
							CryptoUtil.Y(plain.M(), plain.q(), plain);
						}
					}
					flag = this.GetS2kUsage() != 0;
					if (flag)
					{
						bool flag2 = this.GetS2kUsage() == 253;
						if (flag2)
						{
							ByteBuffer derived = new ByteBuffer();
							this.s2k.SetS2kType(4);
							this.s2k.ResetSalt();
							int keyLength = CryptoUtil.ic(this.GetAlgorithm());
							this.s2k.DeriveKey(derived, password, keyLength);
							byte[] aeadKey = this.DeriveAeadKey(derived.u(), keyLength);
							ByteBuffer nonce = new ByteBuffer();
							int nonceLength = CryptoUtil.ip(this.aeadAlgorithm);
							CryptoUtil.x(nonce, nonceLength);
							byte[] sealedData = this.RunAead(aeadKey, nonce.u(), plain.M(), false);
							plain.v();
							plain.F(nonce.u(), nonce.D());
							plain.F(sealedData, sealedData.Length);
						}
						else
						{
							ByteBuffer key = new ByteBuffer();
							// Usages 254 and 255 derive the key through the S2K specifier, which
							// GetVersion returns. Any other non-zero usage keys the cipher with a
							// Y(1) digest of the password bytes.
							flag2 = this.GetS2kUsage() == 254 || this.GetS2kUsage() == 255;
							if (flag2)
							{
								this.GetVersion().DeriveKey(key, password, CryptoUtil.ic(this.GetAlgorithm()));
							}
							else
							{
								ByteBuffer passwordBytes = new ByteBuffer();
								CryptoUtil.iD(passwordBytes, password);
								Platform digest = CryptoUtil.Y(1);
								CryptoUtil.N(digest, passwordBytes.u(), passwordBytes.D());
								CryptoUtil.G(digest, key);
							}
							ByteBuffer iv = new ByteBuffer();
							// The IV is random and G(alg)/8 bytes long, one cipher block; for
							// example 128 bits gives 16 bytes. It is stored in front of the CFB
							// ciphertext so the reader can take it back from the same offset.
							CryptoUtil.x(iv, CryptoUtil.G(this.GetAlgorithm()) / 8);
							Platform cipher = CryptoUtil.N(this.GetAlgorithm(), key.u(), iv.u(), false, CipherMode.CFB, PaddingMode.None);
							TextBuffer encrypted = new TextBuffer();
							encrypted.E(cipher.t(plain.M(), 0, plain.q(), true));
							plain.v();
							plain.F(iv.u(), iv.D());
							plain.F(encrypted.M(), encrypted.q());
						}
					}
					// plain now holds either the cleartext values plus checksum (usage 0) or
					// IV/nonce plus ciphertext. Any failure above is rethrown as code 123.
					this.encryptedData.k(plain.M(), plain.q());
					base.Y();
				}
				catch (Exception ex)
				{
					throw new As4Exception(ex, 123, CryptoUtil.it(123, As4Exception.t(ex)));
				}
			}
		}

		/// <summary>
		/// Reverses EncryptSecretData and fills the cleartext buffers. Imported keys are decrypted
		/// by the codec instead. For usage 254 or 255 with an Argon2 specifier, it returns without
		/// changing anything.
		/// </summary>
		public void Unlock(string password)
		{
			this.CheckVersion(base.GetVersion());
			bool flag = this.IsImported();
			if (flag)
			{
				this.ImportPrivateKey(password, false);
			}
			else
			{
				int usage = this.GetS2kUsage();
				StringToKeySpecifier specifier = this.GetVersion();
				flag = (usage == 255 || usage == 254) && specifier.IsArgon2();
				if (flag)
				{
					return;
				}
				flag = this.encryptedData.q() <= 0;
				if (flag)
				{
					throw new As4Exception(508, "No secret key data.");
				}
				flag = base.GetVersion() == 3;
				if (flag)
				{
					this.DecryptV3(password);
				}
				else
				{
					TextBuffer plain = new TextBuffer();
					try
					{
						flag = usage == 253;
						if (flag)
						{
							int keyLength = CryptoUtil.ic(this.symmetricAlgorithm);
							ByteBuffer derived = new ByteBuffer();
							specifier.DeriveKey(derived, password, keyLength);
							byte[] aeadKey = this.DeriveAeadKey(derived.u(), keyLength);
							int nonceLength = CryptoUtil.ip(this.aeadAlgorithm);
							// The first ip(aeadAlgorithm) bytes are the nonce written by
							// EncryptSecretData. JW(nonceLength) supplies the rest, the sealed
							// data, to open.
							byte[] nonce = StringHelper.L(this.encryptedData.M(), 0, nonceLength);
							byte[] opened = this.RunAead(aeadKey, nonce, this.encryptedData.JW(nonceLength), true);
							plain.k(opened, opened.Length);
						}
						else
						{
							PrivateKeyCodec.DecodeCfbPacket(base.GetVersion(), this.GetAlgorithm(), usage, password, specifier, this.encryptedData.M(), this.encryptedData.q(), plain);
						}
						Failure reader = new Failure();
						reader.B(plain.M(), plain.q());
						// Values are read back in the order EncryptSecretData wrote them: d,
						// PrimeP, SubgroupQ and rsaU for RSA. Each target is cleared first, so
						// nothing from an earlier unlock is left behind.
						switch (base.GetAlgorithm())
						{
						case 1:
						case 2:
						case 3:
							this.rsaD.v();
							this.PrimeP.v();
							this.SubgroupQ.v();
							this.rsaU.v();
							reader.t(this.rsaD);
							reader.t(this.PrimeP);
							reader.t(this.SubgroupQ);
							reader.t(this.rsaU);
							break;
						case 16:
						case 17:
							this.secretX.v();
							reader.t(this.secretX);
							break;
						case 18:
						case 19:
						case 22:
							this.secretEcKey.v();
							reader.t(this.secretEcKey);
							break;
						case 25:
						case 26:
						case 27:
						case 28:
							this.secretEcKey.k(plain.M(), plain.q());
							break;
						default:
						{
							TextBuffer message = new TextBuffer();
							message.k("Unsupport public-key algorithms: ");
							message.B(CryptoUtil.NG(base.GetAlgorithm()));
							throw new As4Exception(109, message.L());
						}
						}
					}
					catch (Exception ex)
					{
						// Every failure, including a wrong password, ends here as code 122, with
						// the original exception kept as inner.
						throw new As4Exception(ex, 122, CryptoUtil.iK(122));
					}
				}
			}
		}

		/// <summary>
		/// Parses the text into a new codec. From then on IsImported is true, and Unlock, Encrypt
		/// and Decrypt work through importedKey.
		/// </summary>
		public void StartEncryption(string text)
		{
			this.importedKey = new PrivateKeyCodec();
			this.importedKey.ImportFromText(text);
			((Failure)this).N();
		}

		/// <summary>
		/// Works only for imported keys. It decrypts the codec, loads its values into this packet
		/// and protects them with EncryptSecretData. For other keys it does nothing.
		/// </summary>
		public void Encrypt(string password)
		{
			bool flag = this.IsImported();
			if (flag)
			{
				this.ImportPrivateKey(password, true);
				base.Y();
			}
		}

		/// <summary>
		/// Writes the key through PrivateKeyCodec to the file at path. While still protected, the
		/// IV, ciphertext and checksum are sliced out of encryptedData and passed on without
		/// decryption. A cleartext key is re-protected with the stored passphrase instead.
		/// </summary>
		public void SerializeSecret(string path, int protectionMode)
		{
			ByteBuffer output = new ByteBuffer();
			bool flag = !this.HasSecretMaterial();
			if (flag)
			{
				object parameters = this.GetKeyParameters();
				TextBuffer iv = new TextBuffer();
				TextBuffer encrypted = new TextBuffer();
				TextBuffer checksum = new TextBuffer();
				int version = base.GetVersion();
				int usage = this.GetS2kUsage();
				int algorithm = this.GetAlgorithm();
				flag = version == 3;
				if (flag)
				{
					// Version 3 takes only the leading block-size IV, plus the last 2 bytes as
					// checksum when usage is 0. encrypted stays empty in this branch.
					int length = CryptoUtil.G(algorithm) / 8;
					iv.k(this.encryptedData.M(), length);
					flag = usage == 0;
					if (flag)
					{
						checksum.k(this.encryptedData.JW(this.encryptedData.q() - 2), 2);
					}
				}
				else
				{
					flag = version == 4;
					if (flag)
					{
						flag = usage == 0 && this.encryptedData.q() >= 2;
						if (flag)
						{
							checksum.k(this.encryptedData.JW(this.encryptedData.q() - 2), 2);
						}
						else
						{
							flag = usage == 253;
							if (flag)
							{
								int length = CryptoUtil.ip(this.aeadAlgorithm);
								iv.k(this.encryptedData.M(), length);
								encrypted.E(this.encryptedData.JW(length));
							}
							else
							{
								int length = CryptoUtil.G(algorithm) / 8;
								iv.k(this.encryptedData.M(), length);
								encrypted.E(this.encryptedData.JW(length));
							}
						}
					}
					else
					{
						// Version 6 protected data is refused here with code 112.
						throw new As4Exception(112, "Convert v6 key is not supported yet.");
					}
				}
				PrivateKeyCodec codec = new PrivateKeyCodec();
				codec.SetCreationTime(this.GetCreationTime());
				codec.LoadOpenPgpNativeFields(version, (int)base.GetAlgorithm(), parameters, checksum.M(), usage, algorithm, iv.M(), this.s2k, encrypted.M());
				codec.WriteSexpKey(output);
			}
			else
			{
				flag = this.IsImported();
				if (flag)
				{
					this.importedKey.WriteSexpKey(output);
				}
				else
				{
					PrivateKeyCodec codec = new PrivateKeyCodec();
					// An empty password is safe to pass here because this branch runs only when
					// cleartext values exist, so DecryptParameters skips Unlock.
					object keyObject = this.DecryptParameters("");
					flag = keyObject is RSAParameters;
					if (flag)
					{
						RSAParameters rsaParameters = (RSAParameters)keyObject;
						flag = this.IsPrimePLessThanQ();
						if (flag)
						{
							// The codec's InverseQ gets rsaU when p < q. Otherwise P and Q are
							// swapped and a new coefficient is computed for that order, the same
							// way EncryptSecretData does.
							rsaParameters.InverseQ = this.GetPrimeP();
						}
						else
						{
							rsaParameters.P = ((RSAParameters)keyObject).Q;
							rsaParameters.Q = ((RSAParameters)keyObject).P;
							TextBuffer coefficient = new TextBuffer();
							this.ComputeModInverse(this.SubgroupQ, this.PrimeP, coefficient);
							rsaParameters.InverseQ = coefficient.M();
						}
						keyObject = rsaParameters;
					}
					codec.ImportKeyObject(keyObject);
					codec.SetProtectionMode(protectionMode);
					codec.EncryptProtectedKey(this.passphrase.L());
					codec.WriteSexpKey(output);
				}
			}
			CryptoUtil.A(path, output.u(), output.D());
		}

		/// <summary>
		/// Parses version 3 data as IV, body and a 2-byte trailing checksum. For example, with a
		/// 64-bit cipher and 300 bytes, that is 8 bytes of IV, 290 of body and 2 of checksum. The
		/// body holds four values; each one is decrypted in CFB mode with a new cipher.
		/// </summary>
		private void DecryptV3(string password)
		{
			bool flag = base.GetAlgorithm() != 1;
			if (flag)
			{
				throw new As4Exception(109, "Version 3 key packet only support RSA public-key algorithm.");
			}
			try
			{
				TextBuffer iv = new TextBuffer();
				TextBuffer body = new TextBuffer();
				TextBuffer checksum = new TextBuffer();
				iv.k(this.encryptedData.M(), CryptoUtil.G(this.GetAlgorithm()) / 8);
				body.k(this.encryptedData.JW(iv.q()), this.encryptedData.q() - iv.q() - 2);
				checksum.k(this.encryptedData.JW(iv.q() + body.q()), 2);
				Failure reader = new Failure();
				reader.B(body.M(), body.q());
				TextBuffer exponentD = new TextBuffer();
				TextBuffer primeP = new TextBuffer();
				TextBuffer primeQ = new TextBuffer();
				TextBuffer coefficientU = new TextBuffer();
				TextBuffer plain = new TextBuffer();
				reader.G(exponentD, false);
				reader.G(primeP, false);
				reader.G(primeQ, false);
				reader.G(coefficientU, false);
				ByteBuffer key = new ByteBuffer();
				ByteBuffer passwordBytes = new ByteBuffer();
				CryptoUtil.iD(passwordBytes, password);
				Platform digest = CryptoUtil.Y(1);
				CryptoUtil.N(digest, passwordBytes.u(), passwordBytes.D());
				CryptoUtil.G(digest, key);
				Platform cipher = CryptoUtil.N(this.GetAlgorithm(), key.u(), iv.M(), true, CipherMode.CFB, PaddingMode.None);
				plain.v();
				plain.E(cipher.G(exponentD.M(), 0, exponentD.q(), true));
				// The next IV is the last block-size bytes of this value's ciphertext. It must be
				// taken before IE overwrites exponentD with the plaintext. The last value needs no
				// successor IV.
				iv.k(exponentD.JW(exponentD.q() - iv.q()), iv.q());
				exponentD.IE(plain);
				cipher = CryptoUtil.N(this.GetAlgorithm(), key.u(), iv.M(), true, CipherMode.CFB, PaddingMode.None);
				plain.v();
				plain.E(cipher.G(primeP.M(), 0, primeP.q(), true));
				iv.k(primeP.JW(primeP.q() - iv.q()), iv.q());
				primeP.IE(plain);
				cipher = CryptoUtil.N(this.GetAlgorithm(), key.u(), iv.M(), true, CipherMode.CFB, PaddingMode.None);
				plain.v();
				plain.E(cipher.G(primeQ.M(), 0, primeQ.q(), true));
				iv.k(primeQ.JW(primeQ.q() - iv.q()), iv.q());
				primeQ.IE(plain);
				cipher = CryptoUtil.N(this.GetAlgorithm(), key.u(), iv.M(), true, CipherMode.CFB, PaddingMode.None);
				plain.v();
				plain.E(cipher.G(coefficientU.M(), 0, coefficientU.q(), true));
				coefficientU.IE(plain);
				body.v();
				Failure.u(body, exponentD.M(), exponentD.q());
				Failure.u(body, primeP.M(), primeP.q());
				Failure.u(body, primeQ.M(), primeQ.q());
				Failure.u(body, coefficientU.M(), coefficientU.q());
				TextBuffer computed = new TextBuffer();
				CryptoUtil.Y(body.M(), body.q(), computed);
				// A checksum mismatch is still accepted when d's length is not a multiple of 8 and
				// d passes the RSA round trip. In that case only d is kept and p, q and u are
				// cleared.
				flag = !checksum.E(computed.M(), computed.q());
				if (flag)
				{
					flag = exponentD.q() % 8 != 0 && this.CheckRsaPrivateExponent(exponentD.M());
					if (flag)
					{
						primeP.v();
						primeQ.v();
						coefficientU.v();
					}
					else
					{
						throw new As4Exception(122, CryptoUtil.iK(122));
					}
				}
				this.PrimeP.IE(primeP);
				this.SubgroupQ.IE(primeQ);
				this.rsaU.IE(coefficientU);
				this.rsaD.IE(exponentD);
			}
			catch (Exception ex)
			{
				throw new As4Exception(ex, 122, CryptoUtil.iK(122));
			}
		}

		private void EncryptImported(string password)
		{
			this.importedKey.EncryptProtectedKey(password);
		}

		private void ImportPrivateKey(string password, bool encrypt)
		{
			this.importedKey.DecryptProtectedKey(password);
			// Maps the codec's key kind to an algorithm id: 1 to 1 (RSA), 2 to 17 (DSA), 3 to this
			// packet's own algorithm (EC), 4 to 16 (ElGamal). Any other kind loads nothing.
			int kind = this.importedKey.GetKeyKind();
			bool flag = kind == 1;
			if (flag)
			{
				RSAParameters rsaParameters = default(RSAParameters);
				this.importedKey.ExportRsaParameters(ref rsaParameters);
				CipherFactory.xN(ref rsaParameters);
				this.SetKeyParameters(1, rsaParameters);
			}
			else
			{
				flag = kind == 2;
				if (flag)
				{
					DSAParameters dsaParameters = default(DSAParameters);
					this.importedKey.ExportDsaParameters(ref dsaParameters);
					CipherFactory.xF(ref dsaParameters);
					this.SetKeyParameters(17, dsaParameters);
				}
				else
				{
					flag = kind == 3;
					if (flag)
					{
						byte algorithm = base.GetAlgorithm();
						EcKeyParameters ecKey = new EcKeyParameters();
						this.importedKey.ExportEccKey(ref ecKey);
						this.SetKeyParameters((int)algorithm, ecKey);
					}
					else
					{
						flag = kind == 4;
						if (flag)
						{
							flag = EmptyArrays.isFipsEnabled;
							if (flag)
							{
								throw new As4Exception(109, "ElGamal is not a FIPS compliant algorithm.");
							}
							ElGamalKey elGamalKey = new ElGamalKey();
							this.importedKey.ExportElGamalKey(ref elGamalKey);
							this.SetKeyParameters(16, elGamalKey);
						}
					}
				}
			}
			flag = encrypt;
			if (flag)
			{
				this.EncryptSecretData(password);
			}
		}

		/// <summary>
		/// Checks d by building an RSA key from d, the packet's exponent and the modulus. It
		/// encrypts a fixed sample and decrypts it again. The check returns true only if the round
		/// trip returns the sample; a CryptographicException counts as false.
		/// </summary>
		private bool CheckRsaPrivateExponent(byte[] exponent)
		{
			bool result;
			try
			{
				Platform rsa = new Platform();
				RSAParameters parameters;
				parameters = default(RSAParameters);
				parameters.D = exponent;
				parameters.Exponent = base.GetRsaExponent();
				parameters.Modulus = this.GetRsaModulus();
				rsa.s(parameters);
				TextBuffer sample = new TextBuffer();
				sample.k("Hello Kitty");
				byte[] encrypted = rsa.N(sample.M());
				byte[] decrypted = rsa.E(encrypted);
				bool flag = sample.IN(decrypted);
				result = flag;
			}
			catch (CryptographicException)
			{
				result = false;
			}
			return result;
		}

		private void EncryptV3(string password)
		{
			bool flag = base.GetAlgorithm() != 1;
			if (flag)
			{
				throw new As4Exception(109, "Version 3 key packet only support RSA public-key algorithm.");
			}
			// In version 3 the usage byte carries the cipher id itself. ReadBody relies on that
			// when it maps such a usage back to symmetricAlgorithm.
			this.SetS2kUsage(this.GetAlgorithm());
			try
			{
				ByteBuffer key = new ByteBuffer();
				ByteBuffer passwordBytes = new ByteBuffer();
				CryptoUtil.iD(passwordBytes, password);
				Platform digest = CryptoUtil.Y(1);
				CryptoUtil.N(digest, passwordBytes.u(), passwordBytes.D());
				CryptoUtil.G(digest, key);
				TextBuffer iv = new TextBuffer();
				TextBuffer chainIv = new TextBuffer();
				// The key is a Y(1) digest of the password, as in DecryptV3. The random IV is one
				// block long, and each value's ciphertext supplies the next IV from its last
				// iv.q() bytes, the same chaining DecryptV3 undoes.
				CryptoUtil.A(iv, CryptoUtil.G(this.GetAlgorithm()) / 8);
				Platform cipher = CryptoUtil.N(this.GetAlgorithm(), key.u(), iv.M(), false, CipherMode.CFB, PaddingMode.None);
				TextBuffer encryptedD = new TextBuffer();
				encryptedD.E(cipher.t(this.GetGenerator(), 0, this.GetRsaModulusLength(), true));
				chainIv.k(encryptedD.JW(encryptedD.q() - iv.q()), iv.q());
				TextBuffer encryptedP = new TextBuffer();
				cipher = CryptoUtil.N(this.GetAlgorithm(), key.u(), chainIv.M(), false, CipherMode.CFB, PaddingMode.None);
				encryptedP.E(cipher.t(base.GetPrimeP(), 0, base.GetPrimePLength(), true));
				chainIv.k(encryptedP.JW(encryptedP.q() - iv.q()), iv.q());
				TextBuffer encryptedQ = new TextBuffer();
				cipher = CryptoUtil.N(this.GetAlgorithm(), key.u(), chainIv.M(), false, CipherMode.CFB, PaddingMode.None);
				encryptedQ.E(cipher.t(this.GetSubgroupQ(), 0, this.GetSubgroupQLength(), true));
				chainIv.k(encryptedQ.JW(encryptedQ.q() - iv.q()), iv.q());
				TextBuffer encryptedU = new TextBuffer();
				cipher = CryptoUtil.N(this.GetAlgorithm(), key.u(), chainIv.M(), false, CipherMode.CFB, PaddingMode.None);
				encryptedU.E(cipher.t(this.GetPrimeP(), 0, this.GetKeyBits(), true));
				this.encryptedData.v();
				this.encryptedData.F(iv.M(), iv.q());
				// Layout: IV, then for each value the Failure.x output of the cleartext value
				// followed by its ciphertext, then the CryptoUtil.Y value of the cleartext values
				// in the order d, p, q, u.
				Failure.x(this.encryptedData, this.GetGenerator(), this.GetRsaModulusLength());
				this.encryptedData.F(encryptedD.M(), encryptedD.q());
				Failure.x(this.encryptedData, base.GetPrimeP(), base.GetPrimePLength());
				this.encryptedData.F(encryptedP.M(), encryptedP.q());
				Failure.x(this.encryptedData, this.GetSubgroupQ(), this.GetSubgroupQLength());
				this.encryptedData.F(encryptedQ.M(), encryptedQ.q());
				Failure.x(this.encryptedData, this.GetPrimeP(), this.GetKeyBits());
				this.encryptedData.F(encryptedU.M(), encryptedU.q());
				TextBuffer plain = new TextBuffer();
				Failure.u(plain, this.GetGenerator(), this.GetRsaModulusLength());
				Failure.u(plain, base.GetPrimeP(), base.GetPrimePLength());
				Failure.u(plain, this.GetSubgroupQ(), this.GetSubgroupQLength());
				Failure.u(plain, this.GetPrimeP(), this.GetKeyBits());
				CryptoUtil.Y(plain.M(), plain.q(), this.encryptedData);
				base.Y();
			}
			catch (Exception ex)
			{
				throw new As4Exception(ex, 123, CryptoUtil.iK(123));
			}
		}

		private void CheckVersion(int version)
		{
			// Only versions 3, 4 and 6 pass; any other version throws code 108.
			bool flag = version != 3 && version != 4 && version != 6;
			if (flag)
			{
				TextBuffer message = new TextBuffer();
				message.k("Do not support version ");
				message.N(version);
				message.B(" secret key or secret-subkey packet");
				throw new As4Exception(108, message.L());
			}
		}

		private bool IsPrimePLessThanQ()
		{
			// Both buffers are read as positive big-endian-independent magnitudes through
			// SessionContext with sign 1. The result decides the prime order used by
			// EncryptSecretData and SerializeSecret.
			SessionContext primeP = new SessionContext(1, this.PrimeP.M());
			SessionContext primeQ = new SessionContext(1, this.SubgroupQ.M());
			bool result = primeP.iG(primeQ) < 0;
			return result;
		}

		private void ComputeModInverse(TextBuffer value, TextBuffer modulus, TextBuffer output)
		{
			output.E(CryptoUtil.x(new SessionContext(1, value.M()).ii(new SessionContext(1, modulus.M()))));
		}

		/// <summary>
		/// Expands the S2K output into the AEAD key. The 4-byte info is the packet header byte (G()
		/// | 192), the version, the cipher id and the AEAD id. (keyLength + 7) / 8 turns bits into
		/// bytes, so 256 gives 32 and 128 gives 16.
		/// </summary>
		private byte[] DeriveAeadKey(byte[] key, int keyLength)
		{
			byte[] info = new byte[4];
			info[0] = (byte)(((Failure)this).G() | 192);
			info[1] = (byte)base.GetVersion();
			info[2] = (byte)this.GetAlgorithm();
			info[3] = (byte)this.aeadAlgorithm;
			byte[] result = CryptoUtil.i(3, info, EmptyArrays.edg, key, (keyLength + 7) / 8);
			return result;
		}

		private byte[] RunAead(byte[] key, byte[] nonce, byte[] data, bool decrypt)
		{
			TextBuffer associatedData = new TextBuffer();
			// The associated data is the header byte plus the public body. Any change to either
			// makes existing AEAD-protected keys fail to open.
			associatedData.M((byte)(((Failure)this).G() | 192));
			base.WriteBody(associatedData);
			Platform cipher = CryptoUtil.i(this.symmetricAlgorithm, this.aeadAlgorithm, key, nonce, associatedData.M(), CryptoUtil.iO(this.aeadAlgorithm), decrypt);
			byte[] result;
			if (decrypt)
			{
				result = cipher.C(data, 0, data.Length, true);
			}
			else
			{
				result = cipher.r(data, 0, data.Length, true);
			}
			return result;
		}

		protected internal override void WriteBody(TextBuffer output)
		{
			base.WriteBody(output);
			// Records where the public part ends; ReadBody records the same offset on input.
			this.publicBodyLength = output.q();
			int countOffset = 0;
			bool flag = this.s2kUsage == 0;
			if (flag)
			{
				Failure.v(output, this.s2kUsage, 1);
			}
			else
			{
				flag = this.s2kUsage == 254 || this.s2kUsage == 255 || this.s2kUsage == 253;
				if (flag)
				{
					Failure.v(output, this.s2kUsage, 1);
					flag = base.GetVersion() == 6;
					if (flag)
					{
						Failure.v(output, 0, 1);
						countOffset = output.q() - 1;
					}
					Failure.v(output, this.symmetricAlgorithm, 1);
					flag = this.s2kUsage == 253;
					if (flag)
					{
						Failure.v(output, this.aeadAlgorithm, 1);
					}
					int s2kOffset = 0;
					flag = base.GetVersion() == 6 && (this.s2kUsage == 254 || this.s2kUsage == 253);
					if (flag)
					{
						// For version 6 with usage 254 or 253, a one-byte S2K length is reserved
						// and then overwritten with the written S2K size.
						s2kOffset = output.q();
						Failure.v(output, 0, 1);
					}
					Failure.F(output, this.s2k);
					flag = s2kOffset > 0;
					if (flag)
					{
						Failure.v(output, s2kOffset, output.q() - s2kOffset - 1, 1);
					}
				}
				else
				{
					Failure.v(output, this.symmetricAlgorithm, 1);
					flag = base.GetVersion() == 6;
					if (flag)
					{
						Failure.v(output, 0, 1);
						countOffset = output.q() - 1;
					}
				}
			}
			flag = this.encryptedData.q() <= 0 && !this.IsImported();
			if (flag)
			{
				// Code 113: a non-imported packet needs protected bytes before it can be
				// serialized.
				throw new As4Exception(113, CryptoUtil.iK(113));
			}
			flag = base.GetVersion() == 6 && countOffset > 0;
			if (flag)
			{
				// Patch example: version 6, usage 254, a 16-byte IV and a 20-byte S2K. The count
				// covers the cipher byte, the S2K length byte, the S2K and the IV: 1 + 1 + 20 + 16
				// = 38.
				int ivLength = (this.s2kUsage == 253) ? CryptoUtil.ip(this.aeadAlgorithm) : (CryptoUtil.G(this.symmetricAlgorithm) / 8);
				flag = this.encryptedData.q() >= ivLength;
				if (flag)
				{
					output.F(this.encryptedData.M(), ivLength);
				}
				Failure.v(output, countOffset, output.q() - countOffset - 1, 1);
				int remaining = this.encryptedData.q() - ivLength;
				flag = remaining > 0;
				if (flag)
				{
					output.F(this.encryptedData.JW(ivLength), remaining);
				}
			}
			else
			{
				output.F(this.encryptedData.M(), this.encryptedData.q());
			}
		}

		protected internal override void ReadBody()
		{
			base.ReadBody();
			this.publicBodyLength = this.fr();
			this.s2kUsage = base.F(1);
			TextBuffer iv = new TextBuffer();
			int ivEnd = -1;
			// Version 6 with protection stores a count of the following fields. ivEnd marks where
			// those fields, IV included, stop.
			bool flag = this.Version == 6 && this.s2kUsage != 0;
			if (flag)
			{
				int fieldsLength = base.F(1);
				ivEnd = this.fr() + fieldsLength;
			}
			flag = this.s2kUsage == 0;
			if (flag)
			{
				this.symmetricAlgorithm = 0;
			}
			else
			{
				flag = this.s2kUsage == 254 || this.s2kUsage == 255 || this.s2kUsage == 253;
				if (flag)
				{
					this.symmetricAlgorithm = base.F(1);
					flag = this.s2kUsage == 253;
					if (flag)
					{
						this.aeadAlgorithm = base.F(1);
					}
					flag = this.Version == 6 && (this.s2kUsage == 254 || this.s2kUsage == 253);
					if (flag)
					{
						int s2kLength = base.F(1);
					}
					this.u(this.s2k);
				}
				else
				{
					// Any usage outside 0, 253, 254 and 255 is taken as the cipher id.
					this.symmetricAlgorithm = this.s2kUsage;
				}
			}
			flag = ivEnd >= 0;
			if (flag)
			{
				// The bytes between the current position and ivEnd are read as the IV only when
				// their count matches the expected IV or nonce length. Otherwise they stay in the
				// stream and go into encryptedData with everything else.
				int ivLength = ivEnd - this.fr();
				flag = this.IsValidIvLength(ivLength);
				if (flag)
				{
					this.s(iv, ivLength);
				}
			}
			// encryptedData is rebuilt as IV followed by the rest of the body, the same layout
			// EncryptSecretData produces.
			this.encryptedData.v();
			this.encryptedData.F(iv.M(), iv.q());
			this.s(this.encryptedData, -1);
		}

		private bool IsValidIvLength(int length)
		{
			bool result;
			bool flag = length >= 0;
			if (flag)
			{
				// Expects the AEAD nonce length for usage 253 and the cipher block size in bytes
				// otherwise. A negative length never matches.
				int expected = (this.s2kUsage == 253) ? CryptoUtil.ip(this.aeadAlgorithm) : (CryptoUtil.G(this.symmetricAlgorithm) / 8);
				result = length == expected;
			}
			else
			{
				result = false;
			}
			return result;
		}

		private bool IsImported()
		{
			bool result = this.importedKey != null;
			return result;
		}

		public override string ToString()
		{
			base.ToString();
			((Failure)this).M.B("\r\n\tS2K Usage: ");
			int usage = this.GetS2kUsage();
			((Failure)this).M.N(usage);
			bool flag = usage == 0;
			if (flag)
			{
				((Failure)this).M.B(" (Unencrypted)");
			}
			else
			{
				flag = usage == 254;
				if (flag)
				{
					((Failure)this).M.B(" (SHA1)");
				}
				else
				{
					flag = usage == 255;
					if (flag)
					{
						((Failure)this).M.B(" (Checksum)");
					}
					else
					{
						flag = usage == 253;
						if (flag)
						{
							((Failure)this).M.B(" (AEAD)");
						}
					}
				}
			}
			((Failure)this).M.B("\r\n\tSecret-Key Encryption: ");
			flag = usage == 0;
			if (flag)
			{
				((Failure)this).M.B("Unencrypted");
			}
			else
			{
				flag = usage == 254 || usage == 255 || usage == 253;
				if (flag)
				{
					((Failure)this).M.B("\r\n\t\tSymmetric Alg: ");
					((Failure)this).M.B(CryptoUtil.NK(this.GetAlgorithm()));
					flag = usage == 253;
					if (flag)
					{
						((Failure)this).M.B("\r\n\t\tAEAD Alg: ");
						((Failure)this).M.B(CryptoUtil.NO(this.aeadAlgorithm));
					}
					((Failure)this).M.B("\r\n\t\tS2K: ");
					((Failure)this).M.B(this.s2k.ToString());
				}
				else
				{
					((Failure)this).M.B("\r\n\t\tSymmetric Alg: ");
					((Failure)this).M.B(CryptoUtil.NK(this.GetAlgorithm()));
				}
			}
			// Without cleartext values, only the length of the protected data is shown, not the
			// values.
			flag = this.GetRsaModulusLength() <= 0 && this.GetPrimePLength() <= 0 && this.GetSecretEcKeyLength() <= 0;
			if (flag)
			{
				((Failure)this).M.B("\r\n\t[Encrypted Data] len: ");
				((Failure)this).M.N(this.encryptedData.q());
			}
			else
			{
				switch (base.GetAlgorithm())
				{
				case 1:
				case 2:
				case 3:
					((Failure)this).M.B("\r\n\td: ");
					CryptoUtil.iS(this.GetGenerator(), this.GetRsaModulusLength(), ((Failure)this).M);
					((Failure)this).M.B("\r\n\tp: ");
					CryptoUtil.iS(base.GetPrimeP(), base.GetPrimePLength(), ((Failure)this).M);
					((Failure)this).M.B("\r\n\tq: ");
					CryptoUtil.iS(this.GetSubgroupQ(), this.GetSubgroupQLength(), ((Failure)this).M);
					((Failure)this).M.B("\r\n\tu: ");
					CryptoUtil.iS(this.GetPrimeP(), this.GetKeyBits(), ((Failure)this).M);
					break;
				case 16:
				case 17:
					((Failure)this).M.B("\r\n\tx: ");
					CryptoUtil.iS(this.GetSecretX(), this.GetPrimePLength(), ((Failure)this).M);
					break;
				case 18:
				case 19:
				case 22:
				case 25:
				case 26:
				case 27:
				case 28:
					((Failure)this).M.B("\r\n\tsk: ");
					CryptoUtil.iS(this.GetRsaExponent(), this.GetSecretEcKeyLength(), ((Failure)this).M);
					break;
				default:
					((Failure)this).M.B("\r\n\tUnsupported public-key algorithm");
					break;
				}
			}
			return ((Failure)this).M.L();
		}

		public override void CopyFromValidated(PublicKeyPacket source)
		{
			base.CopyFromValidated(source);
			// The secret fields are copied only when the source's G() is 7 or 5, which are the
			// values the two secret packet constructors pass to k(). Other sources leave them
			// unchanged.
			bool flag = ((Failure)source).G() == 7 || ((Failure)source).G() == 5;
			if (flag)
			{
				SecretKeyPacket other = (SecretKeyPacket)source;
				this.s2kUsage = other.s2kUsage;
				this.symmetricAlgorithm = other.symmetricAlgorithm;
				this.aeadAlgorithm = other.aeadAlgorithm;
				this.s2k.CopyFrom(other.s2k);
				this.encryptedData.IE(other.encryptedData);
				this.rsaD.IE(other.rsaD);
				this.rsaU.IE(other.rsaU);
				this.secretX.IE(other.secretX);
				this.secretEcKey.IE(other.secretEcKey);
				this.publicBodyLength = other.publicBodyLength;
				this.passphrase.IE(other.passphrase);
				flag = other.importedKey != null;
				if (flag)
				{
					// The imported key is copied into a new codec, so later codec calls on either
					// packet do not share one instance.
					this.importedKey = new PrivateKeyCodec();
					this.importedKey.CopyFrom(other.importedKey);
				}
				else
				{
					this.importedKey = null;
				}
			}
		}
	}
}
