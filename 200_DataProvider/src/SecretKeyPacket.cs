using System;
using System.Security.Cryptography;

namespace DataProvider
{
	/// <summary>
	/// Secret-Key packet (Tag 5):
	/// The Secret Key and Secret Subkey packets contain all the data of
	/// the Public Key and Public Subkey packets, with additional
	/// algorithm-specific secret key data appended, usually in encrypted
	/// form.
	/// 
	/// The packet contains:
	/// A Public Key or Public Subkey packet, as described above.
	///
	///	One octet indicating string-to-key usage conventions.  Zero
	///	indicates that the secret key data is not encrypted.  254 or 255
	///	indicates that a string-to-key specifier is being given. Any other
	///	value is a symmetric-key encryption algorithm identifier.
	///
	///	[Optional] If string-to-key usage octet was 254 or 255, a one-octet
	///	symmetric encryption algorithm.
	///
	///	[Optional] If string-to-key usage octet was 254 or 255, a string-to-key
	///	specifier.  The length of the string-to-key specifier is
	///	implied by its type.
	///
	///	[Optional] If secret data is encrypted (string-to-key usage octet
	///	not zero), an Initial Vector (IV) of the same length as the cipher's
	///	block size.
	///
	///	A series of values comprising the secret key, followed by a checksum.
	/// </summary>
	internal class SecretKeyPacket : PublicKeyPacket
	{
			
		/// <summary>
		/// s2k usage value
		/// </summary>
		private int s2kUsage;
		/// <summary>
		/// symmetric algorithm ID type
		/// </summary>
		private int symmetricAlgorithm;
		
		/// <summary>
		/// Length of the public key part of this packet.
		/// </summary>
		private int headerLength;
		
		/// <summary>
		/// Secret key loaded from a separate key file, if any.
		/// </summary>
		private SecretKeyParser legacyKey;
		
		/// <summary>
		/// String to key instance
		/// </summary>
		private S2kKeyDeriver s2kSpecifier = new S2kKeyDeriver();
		
		/// <summary>
		/// For possible encrypted secret key
		/// </summary>
		private TextBuilder encryptedData = new TextBuilder();
		
		/// <summary>
		/// RSA secret exponent d
		/// </summary>
		private TextBuilder privateExponent = new TextBuilder();
		
		/// <summary>
		/// RSA multiplicative inverse u
		/// </summary>
		private TextBuilder coefficient = new TextBuilder();
		
		/// <summary>
		/// DSA or ElGamal secret exponent x
		/// </summary>
		private TextBuilder secretExponent = new TextBuilder();
		
		/// <summary>
		/// ECC secret key
		/// </summary>
		private TextBuilder eccSecret = new TextBuilder();
		
		/// <summary>
		/// Default secret key constructor.
		/// </summary>
		public SecretKeyPacket() : base()
		{
			// Tag 5 marks a Secret-Key packet; SecretSubkeyPacket replaces it with 7 afterwards.
			base.SetTag(5);
			// Usage 254 means a string-to-key specifier follows and the key material is protected
			// by a SHA-1 hash rather than the 16-bit checksum.
			this.s2kUsage = 0xFE;
			this.symmetricAlgorithm = 3;
			this.headerLength = 0;
			// A null legacyKey means the key material comes from this packet's own encrypted data,
			// not from a separate key file.
			this.legacyKey = null;
		}
		
		/// <summary>
		/// A S2K usage value for getter/setter.
		/// </summary>
		/// <returns>The s2k usage.</returns>
		public int IsCritical()
		{
			base.CompletePacket();
			int result = this.s2kUsage;
			return result;
		}
		
		/// <summary>
		/// This overload hides the base SetTag and sets the S2K usage value, not the packet tag.
		/// Callers that need the real tag must cast to PacketBase, as SecretSubkeyPacket does.
		/// </summary>
		public void SetTag(int b)
		{	
			// The packet is marked for rewriting only when the value actually changes.
			if (this.s2kUsage != b)
			{
				this.s2kUsage = b;
				((PacketBase)this).BeginWrite();
			}
		}
		
		public int GetSymmetricAlgorithm()
		{
			base.CompletePacket();
			int result = this.symmetricAlgorithm;
			return result;
		}

		public S2kKeyDeriver GetPath()
		{
			base.CompletePacket();
			S2kKeyDeriver result = this.s2kSpecifier;
			return result;
		}
		
		public byte[] IsEnabled()
		{
			base.CompletePacket();
			byte[] result = this.privateExponent.GetBytes();
			return result;
		}
		
		public int IsSubpacket()
		{
			base.CompletePacket();
			int result = this.privateExponent.GetLength();
			return result;
		}
		
		/// <summary>
		/// Each setter stores the bytes and then marks the packet for re-encoding, so the next
		/// write reflects the new material.
		/// </summary>
		public void SetPrivateExponent(byte[] input, int length)
		{
			this.privateExponent.SetBytes(input, length);
			((PacketBase)this).BeginWrite();
		}

		public byte[] GetCoefficient()
		{
			base.CompletePacket();
			byte[] result = this.coefficient.GetBytes();
			return result;
		}

		public int Reset()
		{
			base.CompletePacket();
			int result = this.coefficient.GetLength();
			return result;
		}
		
		public void SetCoefficient(byte[] input, int length)
		{
			this.coefficient.SetBytes(input, length);
			((PacketBase)this).BeginWrite();
		}

		public byte[] GetSubgroupOrder()
		{
			base.CompletePacket();
			byte[] result = this.secretExponent.GetBytes();
			return result;
		}

		public int GetText()
		{
			base.CompletePacket();
			int result = this.secretExponent.GetLength();
			return result;
		}
		
		/// <summary>
		/// Despite its name, this stores the DSA or ElGamal secret exponent x.
		/// </summary>
		public void SetEcPoint(byte[] input, int length)
		{
			this.secretExponent.SetBytes(input, length);
			((PacketBase)this).BeginWrite();
		}
		
		public byte[] CompletePacket()
		{
			base.CompletePacket();
			byte[] result = this.eccSecret.GetBytes();
			return result;
		}

		public int BeginWrite()
		{
			base.CompletePacket();
			int result = this.eccSecret.GetLength();
			return result;
		}
		
		public void SetEccSecret(byte[] input, int length)
		{
			this.eccSecret.SetBytes(input, length);
			((PacketBase)this).BeginWrite();
		}
		
		/// <summary>
		/// Building the bytes first makes sure WriteBody has run and headerLength is current. Its
		/// result is the offset where the secret part begins.
		/// </summary>
		public override int GetHeaderLength()
		{
			((PacketBase)this).BuildBytes();
			base.CompletePacket();
			int result = this.headerLength;
			return result;
		}
		
		/// <summary>
		/// Check the deciphered secret key material in this packet is exist or not
		/// in the memory.
		/// </summary>
		/// <returns>True if the key material is deciphered,otherwise return false.</returns>
		public bool IsReading()
		{
			// && binds tighter than ||, so this reads as (d and u present) or x present or the ECC
			// secret present. RSA counts as deciphered only when both d and u are non-empty.
			return this.IsSubpacket() > 0 && this.Reset() > 0 || this.GetText() > 0 || this.BeginWrite() > 0;
		}
		
		/// <summary>
		/// Get a object from this packet.
		/// The object contains the deciphered key material in this packet.
		/// </summary>
		/// <param name="passPhrase">
		/// Pass phrase to decipher the private key material in this packet.
		/// </param>
		/// <returns>A object (boxed key parameters) which contains the deciphered key material.</returns>
		public object ExportKeyParameters(string passPhrase)
		{
			object result = null;
			// If have not decipher the key material in this packet, decipher it firstly.
			if (!this.IsReading())
			{
				// Material that is already deciphered, either by an earlier call or set directly,
				// is reused without needing the pass phrase.
				this.UnprotectSecretKey(passPhrase);
			}
			
			// The public parameters are built first and then have the private fields filled in, so
			// the returned object carries both halves.
			object parameters = this.CreatePublicKeyParameters();
			this.CheckVersion(this.GetVersion());		
			switch(this.BuildBytes())
			{
				case 1:
				case 2:
				case 3:
					// Only D, P and Q are filled in. The stored coefficient u is not passed on
					// here.
					System.Security.Cryptography.RSAParameters param = (System.Security.Cryptography.RSAParameters)parameters;
					param.D = this.IsEnabled();
					param.P = this.IsComplete();
					param.Q = base.GetSubgroupOrder();
					result = param;
				break;
				case 17:
					System.Security.Cryptography.DSAParameters dsaparam = (System.Security.Cryptography.DSAParameters)parameters;
					dsaparam.X = this.GetSubgroupOrder();
					result = dsaparam;
				break;
				case 16:
					// Under FIPS mode ElGamal is refused both here and when key material is set or
					// imported.
					if (ByteConstants.FipsEnabled)
					{
						throw new ArchiveException(109, "ElGamal is not a FIPS compliant algorithm.");
					}
					ElGamalKeyParameters dhparam = (ElGamalKeyParameters)parameters;
					dhparam.X = this.GetSubgroupOrder();
					result = dhparam;
				break;
				case 18:
					EccKeyBlob ecdh = (EccKeyBlob)parameters;
					// Curve25519 secrets are stored in reverse byte order. Reversing here gives
					// back the seed order that SetPublicKeyParameters received.
					if (ecdh.IsCurve25519())
					{
						ecdh.PrivateSeed = StringHelper.CopyBytes(this.CompletePacket());
						StringHelper.ReverseBytes(ecdh.PrivateSeed);
					}
					else
					{
						ecdh.PrivateScalar = this.CompletePacket();
					}
					result = ecdh;
				break;
				case 19:
					EccKeyBlob ecdsa = (EccKeyBlob)parameters;
					ecdsa.PrivateScalar = this.CompletePacket();
					result = ecdsa;
				break;
				case 22:
					EccKeyBlob eddsa = (EccKeyBlob)parameters;
					eddsa.PrivateSeed = this.CompletePacket();
					result = eddsa;
				break;
				default:
					TextBuilder error = new TextBuilder();
					error.SetText("Unsupport public-key algorithms: ");
					error.AppendText(PgpUtility.GetPublicKeyName(this.BuildBytes()));
					throw new ArchiveException(109, error.GetText());
			}
			return result;
		}
		
		/// <summary>
		/// Sets the secret key material of this packet from the specified key parameters.
		/// </summary>
		/// <param name="parameters">Object of keys</param>
		public override void SetPublicKeyParameters(object parameters)
		{
			// The public half is set first, and the algorithm id is set last in each branch below,
			// overriding whatever the base chose.
			base.SetPublicKeyParameters(parameters);
			if (parameters is System.Security.Cryptography.RSAParameters)
			{
				System.Security.Cryptography.RSAParameters param = (System.Security.Cryptography.RSAParameters)parameters;
				TextBuilder buffer = new TextBuilder();
				this.SetPrivateExponent(param.D, param.D.Length);
				this.SetPrime(param.P, param.P.Length);
				this.SetSubgroupOrder(param.Q, param.Q.Length);
				// u is computed as the inverse of p mod q rather than taken from the parameters.
				// For example, p = 3 and q = 11 give u = 4, because 3 * 4 = 12, which is 1 mod 11.
				this.ComputeInverse(this.Prime, this.SubgroupOrder, buffer);
				
				this.SetCoefficient(buffer.GetBytes(), buffer.GetLength());
				
				this.SetAlgorithm(1);
			}
			else if (parameters is System.Security.Cryptography.DSAParameters)
			{
				System.Security.Cryptography.DSAParameters param = (System.Security.Cryptography.DSAParameters)parameters;	

				this.SetEcPoint(param.X, param.X.Length);
				
				this.SetAlgorithm(17);
			}
			else if (parameters is ElGamalKeyParameters)
			{
				if (ByteConstants.FipsEnabled)
				{
					throw new ArchiveException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				ElGamalKeyParameters param = (ElGamalKeyParameters)parameters;

				// Sets ElGamal exponent to "this".
				this.SetEcPoint(param.X, param.X.Length);
				this.SetAlgorithm(16);
			}
			else if (parameters is EccKeyBlob)
			{
				EccKeyBlob param = (EccKeyBlob)parameters;
				if (param.IsEd25519())
				{
					this.SetEccSecret(param.PrivateSeed, param.PrivateSeed.Length);
					this.SetAlgorithm(22);
				}
				else if (param.IsCurve25519())
				{
					// The reversal is applied to a copy, and the stored order is the reverse of
					// PrivateSeed. ExportKeyParameters reverses it back.
					byte[] encodedQ = StringHelper.CopyBytes(param.PrivateSeed);
					StringHelper.ReverseBytes(encodedQ);
					this.SetEccSecret(encodedQ, encodedQ.Length);
					this.SetAlgorithm(18);				
				}
				else
				{
					this.SetEccSecret(param.PrivateScalar, param.PrivateScalar.Length);
					this.SetAlgorithm(19);
				}
			}
			else
			{
				TextBuilder error = new TextBuilder();
				error.SetText("Unsupport public-key algorithms: ");
				error.AppendText(PgpUtility.GetPublicKeyName(this.BuildBytes()));
				throw new ArchiveException(109, error.GetText());
			}
		}
		
		/// <summary>
		/// Encipher the key material in this packet.
		/// </summary>
		/// <param name="passPhrase">Pass phrase to encipher the key material in this packet.</param>
		private void ProtectSecretKey(string passPhrase)
		{
			// Version 3 packets use their own per-value encryption and accept only RSA. A blank
			// pass phrase is rejected there unless the usage value is 0.
			if (this.GetVersion() == 3)
			{
				if (PgpUtility.IsBlank(passPhrase) && this.IsCritical() != 0)
				{
					throw new ArchiveException(122, PgpUtility.GetErrorMessage(122));
				}
				this.EncryptV3SecretKey(passPhrase);
			}
			else
			{
				// Without a pass phrase the key material stays unencrypted.
				if (PgpUtility.IsBlank(passPhrase))
				{
					// With a blank pass phrase the usage becomes 0, so the material is stored with
					// a plain checksum and no encryption.
					this.SetTag(0x0);
				}
				else if (this.IsCritical() != 0xFE && this.IsCritical() != 0xFF)
				{
					// Any other non-zero usage is raised to 254, so version 4 output always uses a
					// string-to-key specifier when encrypted.
					this.SetTag(0xFE);
				}
				TextBuilder temp = new TextBuilder();
				try
				{
					switch (this.BuildBytes())
					{
						case 1:
						case 2:
						case 3:
							PacketBase.WriteMpiBytes(temp, this.IsEnabled(), this.IsSubpacket());
							// The material is written so that the p in the output is always the
							// smaller prime. When p > q, the primes are swapped and u is
							// recomputed as the inverse of the new p (q) mod the new q (p).
							if (this.IsPrimeSmaller())
							{
								PacketBase.WriteMpiBytes(temp, this.IsComplete(), base.IsReading());
								PacketBase.WriteMpiBytes(temp, base.GetSubgroupOrder(), this.BeginRead());
								PacketBase.WriteMpiBytes(temp, this.GetCoefficient(), this.Reset());
							}
							else
							{
								TextBuilder uInv = new TextBuilder();
								PacketBase.WriteMpiBytes(temp, base.GetSubgroupOrder(), this.BeginRead());
								PacketBase.WriteMpiBytes(temp, this.IsComplete(), base.IsReading());
								// The stored coefficient belongs to the unswapped order, so it
								// cannot be reused after the swap.
								this.ComputeInverse(this.SubgroupOrder, this.Prime, uInv);
								PacketBase.WriteMpiBytes(temp, uInv.GetBytes(), uInv.GetLength());
							}
						break;
						case 16:
						case 17:
							PacketBase.WriteMpiBytes(temp, this.GetSubgroupOrder(), this.GetText());
						break;
						case 18:
						case 19:
						case 22:
							PacketBase.WriteMpiBytes(temp, this.CompletePacket(), this.BeginWrite());
						break;
						default:
							TextBuilder error = new TextBuilder();
							error.SetText("Unsupport public-key algorithms: ");
							error.AppendText(PgpUtility.GetPublicKeyName(this.BuildBytes()));
							throw new ArchiveException(109, error.GetText());
					}
					// When S2K usage value is 254, a SHA-1 hash of the key material is appended.
					if (this.IsCritical() == 0xFE)
					{
						// Hash provider id 2 computes the SHA-1 value that usage 254 requires. Its
						// digest is appended after the MPIs and is encrypted together with them.
						CryptoFacade ski = PgpUtility.CreateHashProvider(0x2);
						PgpUtility.FinishCrypto(ski, temp.GetBytes(), temp.GetLength());
						PgpUtility.CopyCryptoResult(ski, temp);
					}
					else
					{
						//Checksum i. e. Simple sum of all octets, mod 65536.
						PgpUtility.AppendChecksum(temp.GetBytes(), temp.GetLength(), temp);
					}
				
					// Encryption if neccessary
					if(this.IsCritical() != 0)
					{
						TextBuffer ide = new TextBuffer();
								
						// The derived key length follows the symmetric algorithm, so changing
						// symmetricAlgorithm after this point would desynchronise the key and the
						// cipher.
						this.GetPath().DeriveKey(ide, passPhrase, PgpUtility.GetSymmetricKeySize(this.GetSymmetricAlgorithm()));
						TextBuilder orginIv = new TextBuilder();
						// The IV is one cipher block of fresh random bytes. For example, a 128-bit
						// block size gives 16 bytes.
						PgpUtility.AppendRandomBytes(orginIv, PgpUtility.GetKeySize(this.GetSymmetricAlgorithm()) / 0x8);
						// Encrypt the secret portition of this packet to save, and store the result in this.encryptedData.
						CryptoFacade encipherSk = PgpUtility.CreateCipher(this.GetSymmetricAlgorithm(), ide.GetBytes(), orginIv.GetBytes(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
						TextBuilder cipherText = new TextBuilder();
						cipherText.AppendBytes(encipherSk.EncryptSymmetricBlocks(temp.GetBytes(), 0x0, temp.GetLength(), true));
					
						// Stores the IV and the encrypted data.
						temp.Clear();
						// The stored layout is the IV followed by the ciphertext, which is what
						// DecryptSecretData reads back.
						temp.AppendBytes(orginIv.GetBytes(), orginIv.GetLength());
						temp.AppendBytes(cipherText.GetBytes(), cipherText.GetLength());
					}
					
					this.encryptedData.SetBytes(temp.GetBytes(), temp.GetLength());
					((PacketBase)this).BeginWrite();
				}
				catch (System.Exception e)
				{
					// Every failure, including an unsupported algorithm, surfaces as error 123
					// with the inner exception attached.
					throw new ArchiveException(e, 123, PgpUtility.FormatErrorMessage(123, ArchiveException.GetMessage(e)));
				}
			}
		}

		/// <summary>
		/// Decipher the key material in this packet.
		/// </summary>
		/// <param name="passPhrase">Pass phrase to decipher the key material in this packet.</param>
		public void UnprotectSecretKey(string passPhrase)
		{
			this.CheckVersion(this.GetVersion());
			
            if (this.HasLegacyKey())
            {
              // Key material from a separate key file takes priority over this packet's own
              // encrypted data and is not re-encrypted here.
              this.ApplyLegacyKey(passPhrase, false);
            }
            else
            {
                int symmetricIdType = this.IsCritical();
                S2kKeyDeriver s2k = this.GetPath();
                // encryptedData is empty in a stripped key
                if ((symmetricIdType == 0xFF ||
                     symmetricIdType == 0xFE) &&
                    s2k.IsDummy())
                {
                    return;
                }
                if (this.encryptedData.GetLength() <= 0)
                {
                    throw new ArchiveException(508, "No secret key data.");
                }
				// Unencrypted material (usage 0) may be read with a blank pass phrase. Encrypted
				// material may not.
				if (PgpUtility.IsBlank(passPhrase) && symmetricIdType != 0)
				{
					throw new ArchiveException(122, PgpUtility.GetErrorMessage(122));
				}
				if (this.GetVersion() == 3)
				{
					this.DecryptV3SecretKey(passPhrase);
				}
				else
				{
					TextBuilder decipherMaterial = new TextBuilder();
                    try
					{
	                    SecretKeyParser.DecryptSecretData(this.GetSymmetricAlgorithm(), symmetricIdType, passPhrase, s2k, this.encryptedData.GetBytes(), this.encryptedData.GetLength(),
						decipherMaterial);
						PacketBase material = new PacketBase();
						material.AppendBytes(decipherMaterial.GetBytes(), decipherMaterial.GetLength());
						switch (this.BuildBytes())
						{
							case 1:
							case 2:
							case 3:
								// The fields are cleared before reading, so a failed read cannot
								// leave a mix of old and new values.
								this.privateExponent.Clear();
								this.Prime.Clear();
								this.SubgroupOrder.Clear();
								this.coefficient.Clear();
								material.ReadMpi(this.privateExponent);
								material.ReadMpi(this.Prime);
								material.ReadMpi(this.SubgroupOrder);
								material.ReadMpi(this.coefficient);
							break;
							case 16:
							case 17:
								this.secretExponent.Clear();
								material.ReadMpi(this.secretExponent);
							break;
							case 18:
							case 19:
							case 22:
								this.eccSecret.Clear();
								material.ReadMpi(this.eccSecret);
							break;
							default:
								TextBuilder error = new TextBuilder();
								error.SetText("Unsupport public-key algorithms: ");
								error.AppendText(PgpUtility.GetPublicKeyName(this.BuildBytes()));
								throw new ArchiveException(109, error.GetText());
						}
					}
					catch(System.Exception e)
					{
	                    // A wrong pass phrase, corrupt data and an unsupported algorithm all
	                    // surface as error 122 here.
	                    throw new ArchiveException(e, 122, PgpUtility.GetErrorMessage(122));
					}
				}
            }
		}

		/// <summary>
		/// Sets the key material in this packet from the specified secret key file.
		/// </summary>
		/// <param name="secretKeyFile">The file path of the secret key file</param>
		public void LoadFromString(string secretKeyFile)
		{
			this.legacyKey = new SecretKeyParser();
			this.legacyKey.ParseFile(secretKeyFile);
			((PacketBase)this).ResetState();
		}

		/// <summary>
		/// Decipher the secret key data which is in a V3 packet.
		/// Each of d, p, q and u is encrypted separately; the IV of each value
		/// is the last block of the previous cipher text.
		/// </summary>
		/// <param name="passPhrase">The pass phrase for secret key.</param>
		private void DecryptV3SecretKey(string passPhrase)
		{
			if (this.BuildBytes() != 1)
			{
				throw new ArchiveException(109, "Version 3 key packet only support RSA public-key algorithm.");
			}

			try
			{
				TextBuilder orginIv = new TextBuilder();
				TextBuilder decipherMaterial = new TextBuilder();
				TextBuilder integerLen = new TextBuilder();

				// The layout is the IV, then four MPIs (a bit length followed by encrypted bytes),
				// then a 2-byte checksum. For example, an 8-byte IV and 300 bytes of data leave
				// 290 bytes of MPIs and a checksum at bytes 298-299.
				orginIv.SetBytes(this.encryptedData.GetBytes(), PgpUtility.GetKeySize(this.GetSymmetricAlgorithm()) / 0x8);
				decipherMaterial.SetBytes(this.encryptedData.GetBytesFrom(orginIv.GetLength()),
						this.encryptedData.GetLength() - orginIv.GetLength() - 0x2);
				integerLen.SetBytes(this.encryptedData.GetBytesFrom(orginIv.GetLength() + decipherMaterial.GetLength()), 0x2);
				PacketBase integer = new PacketBase();
				integer.AppendBytes(decipherMaterial.GetBytes(), decipherMaterial.GetLength());
				TextBuilder d = new TextBuilder();
				TextBuilder p = new TextBuilder();
				TextBuilder q = new TextBuilder();
				TextBuilder u = new TextBuilder();
				TextBuilder plain = new TextBuilder();
				// With false, the MPI bodies are read without decrypting. Their bit lengths are
				// stored in clear, which is why they can be split up before decryption.
				integer.ReadMpiInto(d, false);
				integer.ReadMpiInto(p, false);
				integer.ReadMpiInto(q, false);
				integer.ReadMpiInto(u, false);

				TextBuffer ide = new TextBuffer();
				TextBuilder buffer = new TextBuilder();
				PgpUtility.AppendStringBytes(buffer, passPhrase);
				// The key is a single hash (provider id 1) of the pass phrase, with no salt or
				// specifier, as version 3 requires.
				CryptoFacade s2k = PgpUtility.CreateHashProvider(0x1);
				PgpUtility.FinishCrypto(s2k, buffer.GetBytes(), buffer.GetLength());
				PgpUtility.CopyCryptoBytes(s2k, ide);
				CryptoFacade decipher = PgpUtility.CreateCipher(this.GetSymmetricAlgorithm(), ide.GetBytes(), orginIv.GetBytes(), true, CipherMode.CFB, PaddingMode.None);
				plain.Clear();
				plain.AppendBytes(decipher.DecryptSymmetricBlocks(d.GetBytes(), 0x0, d.GetLength(), true));
				// The next IV is the last block of this value's ciphertext. It must be taken
				// before d is overwritten with its plaintext.
				orginIv.SetBytes(d.GetBytesFrom(d.GetLength() - orginIv.GetLength()), orginIv.GetLength());
				d.CopyFrom(plain);
				decipher = PgpUtility.CreateCipher(this.GetSymmetricAlgorithm(), ide.GetBytes(), orginIv.GetBytes(), true, CipherMode.CFB, PaddingMode.None);
				plain.Clear();
				plain.AppendBytes(decipher.DecryptSymmetricBlocks(p.GetBytes(), 0x0, p.GetLength(), true));
				orginIv.SetBytes(p.GetBytesFrom(p.GetLength() - orginIv.GetLength()), orginIv.GetLength());
				p.CopyFrom(plain);
				decipher = PgpUtility.CreateCipher(this.GetSymmetricAlgorithm(), ide.GetBytes(), orginIv.GetBytes(), true, CipherMode.CFB, PaddingMode.None);
				plain.Clear();
				plain.AppendBytes(decipher.DecryptSymmetricBlocks(q.GetBytes(), 0x0, q.GetLength(), true));
				orginIv.SetBytes(q.GetBytesFrom(q.GetLength() - orginIv.GetLength()), orginIv.GetLength());
				q.CopyFrom(plain);
				decipher = PgpUtility.CreateCipher(this.GetSymmetricAlgorithm(), ide.GetBytes(), orginIv.GetBytes(), true, CipherMode.CFB, PaddingMode.None);
				plain.Clear();
				plain.AppendBytes(decipher.DecryptSymmetricBlocks(u.GetBytes(), 0x0, u.GetLength(), true));
				u.CopyFrom(plain);

				decipherMaterial.Clear();
				PacketBase.WriteMpiBytes(decipherMaterial, d.GetBytes(), d.GetLength());
				PacketBase.WriteMpiBytes(decipherMaterial, p.GetBytes(), p.GetLength());
				PacketBase.WriteMpiBytes(decipherMaterial, q.GetBytes(), q.GetLength());
				PacketBase.WriteMpiBytes(decipherMaterial, u.GetBytes(), u.GetLength());

				// The checksum is taken over the plaintext MPIs, including their length prefixes,
				// and compared with the 2 stored octets.
				TextBuilder checkRealsum = new TextBuilder();
				PgpUtility.AppendChecksum(decipherMaterial.GetBytes(), decipherMaterial.GetLength(), checkRealsum);
				bool res = integerLen.EqualsBytes(checkRealsum.GetBytes(), checkRealsum.GetLength());
				if (!res)
				{
					// On a checksum mismatch, a d whose length is not a multiple of 8 is still
					// accepted if it works with the public key. In that case only d is kept, and
					// p, q and u are dropped.
					if ((d.GetLength() % 0x8 != 0) && this.CheckRsaExponent(d.GetBytes()))
					{
						p.Clear();
						q.Clear();
						u.Clear();
					}
					else
					{
						throw new ArchiveException(122,
						PgpUtility.GetErrorMessage(122));
					}
				}

				// Stores them in correct place.
				this.Prime.CopyFrom(p);
				this.SubgroupOrder.CopyFrom(q);
				this.coefficient.CopyFrom(u);
				this.privateExponent.CopyFrom(d);
			}
			catch(System.Exception ex)
			{
				throw new ArchiveException(ex, 122, PgpUtility.GetErrorMessage(122));
			}
		}
		
		/// <summary>
		/// Unlocks the secret key loaded from a key file and takes over its key material.
		/// </summary>
		/// <param name="passPhrase">Pass phrase.</param>
		/// <param name="protect">Whether the key material is enciphered again afterwards.</param>
		private void ApplyLegacyKey(string passPhrase, bool protect)
		{
			// UnlockKey runs first, so a wrong pass phrase fails before any of this packet's
			// material is changed.
			this.legacyKey.UnlockKey(passPhrase);
			
			int type = this.legacyKey.GetKeyType();
			if (type == 1)
			{
				System.Security.Cryptography.RSAParameters param = new System.Security.Cryptography.RSAParameters();
				this.legacyKey.CopyRsaKey(ref param);
				ArrayUtil.NormalizeRsa(ref param);
				this.SetPublicKeyParameters(param);
			}
			else if (type == 2)
			{
				System.Security.Cryptography.DSAParameters param = new System.Security.Cryptography.DSAParameters();
				this.legacyKey.CopyDsaKey(ref param);
				ArrayUtil.NormalizeDsa(ref param);
				this.SetPublicKeyParameters(param);
			}
			else if (type == 3)
			{
				// The current algorithm id is read before SetPublicKeyParameters overwrites it, so
				// that an existing id of 18 or 19 can be put back.
				byte symmetricValue = this.BuildBytes();
				EccKeyBlob param = new EccKeyBlob();
				this.legacyKey.CopyEccKey(ref param);
				this.SetPublicKeyParameters(param);
				if (symmetricValue == 0x12 || symmetricValue == 0x13)
				{
					this.SetAlgorithm(symmetricValue);
				}
			}
			else if (type == 4)
			{
				if (ByteConstants.FipsEnabled)
				{
					throw new ArchiveException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				ElGamalKeyParameters param = new ElGamalKeyParameters();
				this.legacyKey.CopyElGamalKey(ref param);
				this.SetPublicKeyParameters(param);
			}
			// When protect is true, the imported material is re-encrypted with the same pass
			// phrase, replacing encryptedData.
			if (protect)
			{
				this.ProtectSecretKey(passPhrase);
			}
		}
		
		/// <summary>
		/// Checks whether the given value works as RSA private exponent for the public key of this packet.
		/// </summary>
		/// <param name="cipherUnits">The candidate private exponent.</param>
		private bool CheckRsaExponent(byte[] cipherUnits)
		{
			try
			{
				// The candidate d is tested by a round trip of a fixed text through the public
				// modulus and exponent. Only CryptographicException counts as a failed check;
				// other exceptions propagate.
				CryptoFacade rsacipher = new CryptoFacade();
				System.Security.Cryptography.RSAParameters rsaParam = new System.Security.Cryptography.RSAParameters();
				rsaParam.D = cipherUnits;
				rsaParam.Exponent = base.GetPath();
				rsaParam.Modulus = base.BeginWrite();
				rsacipher.ImportRsaParameters(rsaParam);
				TextBuilder orginal = new TextBuilder();
				orginal.SetText("Hello Kitty");
				byte[] signData = rsacipher.RsaEncrypt(orginal.GetBytes());
				byte[] encodedHash = rsacipher.RsaDecrypt(signData);
				return orginal.EqualsBytes(encodedHash);
			}
			catch (CryptographicException)
			{
				return false;
			}
		}
		
		/// <summary>
		/// Encipher the RSA secret key data of a V3 packet.
		/// Each of d, p, q and u is encrypted separately behind its bit length;
		/// the IV of each value is the last block of the previous cipher text.
		/// </summary>
		/// <param name="passPhrase">Pass phrase for encipher the secret key data.</param>
		private void EncryptV3SecretKey(string passPhrase)
		{
			if (this.BuildBytes() != 1)
			{
				throw new ArchiveException(109, "Version 3 key packet only support RSA public-key algorithm.");
			}
			
			// The usage value is set to the cipher id itself, so WriteBody emits only the
			// algorithm octet and no S2K specifier, as version 3 requires.
			this.SetTag(this.GetSymmetricAlgorithm());
			
			try
			{
				TextBuffer ide = new TextBuffer();
				TextBuilder p = new TextBuilder();
				PgpUtility.AppendStringBytes(p, passPhrase);
				CryptoFacade s2k = PgpUtility.CreateHashProvider(1);
				PgpUtility.FinishCrypto(s2k, p.GetBytes(), p.GetLength());
				PgpUtility.CopyCryptoBytes(s2k, ide);
				TextBuilder orginIv = new TextBuilder();
				TextBuilder iv = new TextBuilder();
				PgpUtility.AppendRandomBytes(orginIv, PgpUtility.GetKeySize(this.GetSymmetricAlgorithm()) / 8);
				CryptoFacade cipher = PgpUtility.CreateCipher(this.GetSymmetricAlgorithm(), ide.GetBytes(), orginIv.GetBytes(), false, CipherMode.CFB, PaddingMode.None);
				
				TextBuilder de = new TextBuilder();
				de.AppendBytes(cipher.EncryptSymmetricBlocks(this.IsEnabled(), 0x0, this.IsSubpacket(), true));
				// Each value's IV is the last block of the previous value's ciphertext, matching
				// what DecryptV3SecretKey expects.
				iv.SetBytes(de.GetBytesFrom(de.GetLength() - orginIv.GetLength()), orginIv.GetLength());
				
				TextBuilder dp = new TextBuilder();
				cipher = PgpUtility.CreateCipher(this.GetSymmetricAlgorithm(), ide.GetBytes(), iv.GetBytes(), false, CipherMode.CFB, PaddingMode.None);
				dp.AppendBytes(cipher.EncryptSymmetricBlocks(this.IsComplete(), 0x0, base.IsReading(), true));
				iv.SetBytes(dp.GetBytesFrom(dp.GetLength() - orginIv.GetLength()), orginIv.GetLength());
				
				TextBuilder dq = new TextBuilder();
				cipher = PgpUtility.CreateCipher(this.GetSymmetricAlgorithm(), ide.GetBytes(), iv.GetBytes(), false, CipherMode.CFB, PaddingMode.None);
				dq.AppendBytes(cipher.EncryptSymmetricBlocks(base.GetSubgroupOrder(), 0x0, this.BeginRead(), true));
				iv.SetBytes(dq.GetBytesFrom(dq.GetLength() - orginIv.GetLength()), orginIv.GetLength());
				
				TextBuilder du = new TextBuilder();
				cipher = PgpUtility.CreateCipher(this.GetSymmetricAlgorithm(), ide.GetBytes(), iv.GetBytes(), false, CipherMode.CFB, PaddingMode.None);
				du.AppendBytes(cipher.EncryptSymmetricBlocks(this.GetCoefficient(), 0x0, this.Reset(), true));
				
				// Stores the results to the secret key field.
				this.encryptedData.Clear();
				this.encryptedData.AppendBytes(orginIv.GetBytes(), orginIv.GetLength());
				PacketBase.WriteBitLength(this.encryptedData, this.IsEnabled(), this.IsSubpacket());
				this.encryptedData.AppendBytes(de.GetBytes(), de.GetLength());
				PacketBase.WriteBitLength(this.encryptedData, this.IsComplete(), base.IsReading());
				this.encryptedData.AppendBytes(dp.GetBytes(), dp.GetLength());
				PacketBase.WriteBitLength(this.encryptedData, base.GetSubgroupOrder(), this.BeginRead());
				this.encryptedData.AppendBytes(dq.GetBytes(), dq.GetLength());
				PacketBase.WriteBitLength(this.encryptedData, this.GetCoefficient(), this.Reset());
				this.encryptedData.AppendBytes(du.GetBytes(), du.GetLength());
				
				TextBuilder checkSum = new TextBuilder();
				PacketBase.WriteMpiBytes(checkSum, this.IsEnabled(), this.IsSubpacket());
				PacketBase.WriteMpiBytes(checkSum, this.IsComplete(), base.IsReading());
				PacketBase.WriteMpiBytes(checkSum, base.GetSubgroupOrder(), this.BeginRead());
				PacketBase.WriteMpiBytes(checkSum, this.GetCoefficient(), this.Reset());
				PgpUtility.AppendChecksum(checkSum.GetBytes(), checkSum.GetLength(), this.encryptedData);
				((PacketBase)this).BeginWrite();
			}
			catch(System.Exception e)	
			{
				// Failures surface as error 123, the same code the version 4 path uses.
				throw new ArchiveException(e, 123, PgpUtility.GetErrorMessage(123));
			}
			
		}
		
		
		/// <summary>
		/// Checks that the packet version is 3 or 4.
		/// </summary>
		/// <param name="packetVersion">The packet version.</param>
		private void CheckVersion(int packetVersion)
		{
			if (packetVersion != 0x3 && packetVersion != 0x4)
			{
				TextBuilder error = new TextBuilder();
				error.SetText("Do not support version ");
				error.AppendInt(packetVersion);
				error.AppendText(" secret key or secret-subkey packet");
				throw new ArchiveException(108, error.GetText());
			}
		}
		
		/// <summary>
		/// Compares RSA parameter p with RSA parameter q.
		/// </summary>
		/// <returns>True if p is less than q, otherwise return false.</returns>
		private bool IsPrimeSmaller()
		{
			// Both primes are read as non-negative (sign 1) big-endian values.
			BigNumber2 p = new BigNumber2(1, this.Prime.GetBytes());
			BigNumber2 q = new BigNumber2(1, this.SubgroupOrder.GetBytes());
			bool res = p.CompareTo(q) < 0;
			return res;
		}

		/// <summary>
		/// Generates u for RSA,
		/// which is the modular multiplicative inverse of p modulo q.
		/// </summary>
		private void ComputeInverse(TextBuilder p, TextBuilder q, TextBuilder res)
		{
			BigNumber2 pp = new BigNumber2(1, p.GetBytes());
			BigNumber2 lModulus = new BigNumber2(1, q.GetBytes());
			res.AppendBytes(PgpUtility.EncodeKey(pp.ModInverse(lModulus)));	
		}

		/// <summary>
		/// Encodes the secret key or secret subkey packet for output.
		/// </summary>
		/// <param name="output">The buffer the packet body is written to.</param>
		protected internal override void WriteBody(TextBuilder output)
		{
			base.WriteBody(output);
			// headerLength records where the public part ends, which is the offset of the first
			// secret-part octet.
			this.headerLength = output.GetLength();
			// Usage 0 writes only that octet. Usage 254 or 255 writes the usage, the cipher id and
			// the specifier. Any other usage is itself the cipher id and is written once.
			if (this.s2kUsage == 0)
			{
				PacketBase.WriteNumber(output, this.s2kUsage, 0x1);
			}
			else if (this.s2kUsage == 0xFE || this.s2kUsage == 0xFF)
			{
				PacketBase.WriteNumber(output, this.s2kUsage, 0x1);
				PacketBase.WriteNumber(output, this.symmetricAlgorithm, 0x1);
				PacketBase.WriteTo(output, this.s2kSpecifier);
			}
			else
			{
				PacketBase.WriteNumber(output, this.symmetricAlgorithm, 0x1);
			}
			// Writing fails when there is no secret data, unless the material comes from a legacy
			// key file.
			if (this.encryptedData.GetLength() <= 0 && !this.HasLegacyKey())
			{
				throw new ArchiveException(113, PgpUtility.GetErrorMessage(113));
			}
			output.AppendBytes(this.encryptedData.GetBytes(), this.encryptedData.GetLength());
		}
		
		/// <summary>
		/// Decodes the secret key packet or secret subkey packet from input stream.
		/// </summary>
		protected internal override void OnBodyComplete()
		{
			base.OnBodyComplete();
			this.headerLength = this.GetIsDirectory();
			// This mirrors WriteBody: a usage other than 0, 254 or 255 is taken as the symmetric
			// algorithm id.
			this.s2kUsage = this.ReadNumber(1);
			if (this.s2kUsage == 0)
			{
				this.symmetricAlgorithm = 0;
			}
			else if (this.s2kUsage == 0xFE || this.s2kUsage == 0xFF)
			{
				this.symmetricAlgorithm = this.ReadNumber(1);
				base.ReadFrom(this.s2kSpecifier);
			}
			else
			{
				this.symmetricAlgorithm = this.s2kUsage;
			}
			// Reads the encrypted secret key material.
			this.encryptedData.Clear();
			// -1 copies all remaining body bytes as the still-encrypted secret part. Decryption
			// waits until a pass phrase is supplied.
			this.CopyBytesTo(this.encryptedData, -1);
		}
		
		/// <summary>
		/// Checks whether the key material comes from a separate secret key file.
		/// </summary>
		/// <returns>True if a secret key file was loaded, otherwise return false.</returns>
		private bool HasLegacyKey()
		{
			return this.legacyKey != null;
		}
		
		/// <summary>
		/// A human read-able string descripted this secret key packet. This
		/// string contains information about this secret key packet such as the
		/// S2K usage value, symmetric cipher id value, S2K specifier, and whether
		/// the secret key material is encrypted or not.
		/// </summary>
		/// <returns>A human read-able string describes this packet.</returns>
		public override string ToString()
		{
			// base.ToString fills descriptionBuffer, and the lines below are appended to it.
			base.ToString();
			this.descriptionBuffer.AppendText("\r\n\tS2K Usage: ");
			this.descriptionBuffer.AppendInt(this.IsCritical());
			this.descriptionBuffer.AppendText("\r\n\tSecret-Key Encryption: ");
			if (this.IsCritical() == 0)
			{
				this.descriptionBuffer.AppendText("Unencrypted");
			}
			else if (this.IsCritical() == 0xFE || this.IsCritical() == 0xFF)
			{
				this.descriptionBuffer.AppendText("\r\n\t\tSymmetric Alg: ");
				this.descriptionBuffer.AppendText(PgpUtility.GetSymmetricName(this.GetSymmetricAlgorithm()));
				this.descriptionBuffer.AppendText("\r\n\t\tS2K: ");
				this.descriptionBuffer.AppendText(this.s2kSpecifier.ToString());
			}
			else
			{
				this.descriptionBuffer.AppendText("\r\n\t\tSymmetric Alg: ");
				this.descriptionBuffer.AppendText(PgpUtility.GetSymmetricName(this.GetSymmetricAlgorithm()));
			}
			// Only d or x is checked here, so a packet holding only ECC material is described by
			// its encrypted data length.
			if (this.IsSubpacket() > 0 || this.GetText() > 0)
			{
				switch(this.BuildBytes())
				{
					case 1:
					case 2:
					case 3:
						this.descriptionBuffer.AppendText("\r\n\td: ");
						PgpUtility.AppendEncodedBytes(this.IsEnabled(), this.IsSubpacket(), this.descriptionBuffer);
						this.descriptionBuffer.AppendText("\r\n\tp: ");
						PgpUtility.AppendEncodedBytes(this.IsComplete(), base.IsReading(), this.descriptionBuffer);
						this.descriptionBuffer.AppendText("\r\n\tq: ");
						PgpUtility.AppendEncodedBytes(base.GetSubgroupOrder(), this.BeginRead(), this.descriptionBuffer);
						this.descriptionBuffer.AppendText("\r\n\tu: ");
						PgpUtility.AppendEncodedBytes(this.GetCoefficient(), this.Reset(), this.descriptionBuffer);
					break;
					case 16:
					case 17:
						this.descriptionBuffer.AppendText("\r\n\tx: ");
						PgpUtility.AppendEncodedBytes(this.GetSubgroupOrder(), this.GetText(), this.descriptionBuffer);
					break;
					case 18:
					case 19:
					case 22:
						this.descriptionBuffer.AppendText("\r\n\tsk: ");
						PgpUtility.AppendEncodedBytes(this.CompletePacket(), this.BeginWrite(), this.descriptionBuffer);
					break;
					default:
						this.descriptionBuffer.AppendText("\r\n\tUnsupported public-key algorithm");
					break;
				}
			}
			else
			{
				this.descriptionBuffer.AppendText("\r\n\t[Encrypted Data] len: ");
				this.descriptionBuffer.AppendInt(this.encryptedData.GetLength());
			}
			string result = this.descriptionBuffer.GetText();
			return result;
		}
		
		/// <summary>
		/// Sets the values of "this" to the values of the object p.
		/// </summary>
		/// <param name="p">The object to copy the values from.</param>
		public override void CopyFromCore(PublicKeyPacket p)
		{
			base.CopyFromCore(p);
			// Declaration.
			SecretKeyPacket source;
			// Private fields are copied only when the source is a secret key (tag 5) or secret
			// subkey (tag 7). Otherwise only the public part is taken over.
			if (p.GetText() == 7 || p.GetText() == 5)
			{
				source = (SecretKeyPacket)p;
				this.s2kUsage = source.s2kUsage;
				this.symmetricAlgorithm = source.symmetricAlgorithm;
				this.s2kSpecifier.CopyFrom(source.s2kSpecifier);
				this.encryptedData.CopyFrom(source.encryptedData);
				this.privateExponent.CopyFrom(source.privateExponent);
				this.coefficient.CopyFrom(source.coefficient);
				this.secretExponent.CopyFrom(source.secretExponent);
				this.eccSecret.CopyFrom(source.eccSecret);
				this.headerLength = source.headerLength;
				if (source.legacyKey != null)
				{
					// A new parser is filled from the source, so the two packets do not share one
					// legacyKey instance.
					this.legacyKey = new SecretKeyParser();
					this.legacyKey.CopyFrom(source.legacyKey);
				}
				else
				{
					this.legacyKey = null;
				}
			}
		}
	
	}
}
