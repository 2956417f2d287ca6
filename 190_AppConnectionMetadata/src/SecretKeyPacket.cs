/*
 * Holds the secret part of an OpenPGP key packet on top of the public-key fields. ParseBody and
 * WriteBody move the S2K usage byte, symmetric algorithm id, S2K specifier and the raw secret
 * block between the wire form and secretData, while the unpacked private values sit in separate
 * buffers per algorithm family. EncryptWithPassphrase unpacks secretData, or parsed key material,
 * into those buffers with a passphrase; GetKeyParameters and SetKeyParameters convert between the
 * buffers and parameter objects; EncryptSecretData packs the buffers back into secretData. Version
 * 3 packets use their own per-value CFB routines. Getters call EnsureParsed first and setters call
 * MarkModified so the packet is re-encoded.
 */
using System;
using System.Security.Cryptography;

namespace App.ConnectionMetadata
{
	internal class SecretKeyPacket : PublicKeyPacket
	{
		public SecretKeyPacket()
		{
			// Defaults: usage 254 with symmetric algorithm id 3, no key material and no recorded
			// body offset until the packet is parsed or written.
			base.SetTag(5);
			this.s2kUsage = 254;
			this.symmetricAlgorithm = 3;
			this.bodyOffset = 0;
			this.keyMaterial = null;
		}

		public int GetS2kUsage()
		{
			base.EnsureParsed();
			int result = this.s2kUsage;
			return result;
		}

		/// <summary>
		/// Marks the packet modified only when the value actually changes, so setting the same
		/// usage again does not force a re-encode.
		/// </summary>
		public void SetS2kUsage(int usage)
		{
			if (this.s2kUsage != usage)
			{
				this.s2kUsage = usage;
				base.MarkModified();
			}
		}

		/// <summary>
		/// Despite the name, returns the symmetric algorithm id that protects the secret data.
		/// </summary>
		public new int GetExponentLength()
		{
			base.EnsureParsed();
			int result = this.symmetricAlgorithm;
			return result;
		}

		public StringToKeySpecifier GetS2k()
		{
			base.EnsureParsed();
			StringToKeySpecifier result = this.stringToKey;
			return result;
		}

		/// <summary>
		/// Returns the private exponent buffer, the RSA d value, which SetExponent fills and
		/// GetModulusLength measures.
		/// </summary>
		public new byte[] GetGenerator()
		{
			base.EnsureParsed();
			byte[] result = this.privateExponent.GetBytes();
			return result;
		}

		public new int GetModulusLength()
		{
			base.EnsureParsed();
			int result = this.privateExponent.GetLength();
			return result;
		}

		public new void SetExponent(byte[] data, int length)
		{
			this.privateExponent.SetBytes(data, length);
			base.MarkModified();
		}

		public byte[] GetInverseU()
		{
			base.EnsureParsed();
			byte[] result = this.inverseU.GetBytes();
			return result;
		}

		public int GetInverseULength()
		{
			base.EnsureParsed();
			int result = this.inverseU.GetLength();
			return result;
		}

		/// <summary>
		/// Writes into the inverseU buffer, the RSA u value that GetInverseU and GetInverseULength
		/// read.
		/// </summary>
		public new void SetModulus(byte[] data, int length)
		{
			this.inverseU.SetBytes(data, length);
			base.MarkModified();
		}

		/// <summary>
		/// Returns the privateX buffer used by DSA and ElGamal, which SetGenerator fills.
		/// </summary>
		public new byte[] GetPrime()
		{
			base.EnsureParsed();
			byte[] result = this.privateX.GetBytes();
			return result;
		}

		public int GetPrivateScalarXLength()
		{
			base.EnsureParsed();
			int result = this.privateX.GetLength();
			return result;
		}

		public new void SetGenerator(byte[] data, int length)
		{
			this.privateX.SetBytes(data, length);
			base.MarkModified();
		}

		public byte[] GetEccSecret()
		{
			base.EnsureParsed();
			byte[] result = this.eccSecret.GetBytes();
			return result;
		}

		public int GetEccSecretLength()
		{
			base.EnsureParsed();
			int result = this.eccSecret.GetLength();
			return result;
		}

		public void SetEccSecret(byte[] data, int length)
		{
			this.eccSecret.SetBytes(data, length);
			base.MarkModified();
		}

		/// <summary>
		/// Encodes first so bodyOffset is current, then returns it: the output length recorded
		/// right after the public-key fields were written, not the full body length.
		/// </summary>
		public override int GetBodyLength()
		{
			base.EnsureEncoded();
			base.EnsureParsed();
			int result = this.bodyOffset;
			return result;
		}

		/// <summary>
		/// With C# precedence this is (d present and u present) or x present or ECC secret present,
		/// so an RSA key counts only when both d and u hold bytes.
		/// </summary>
		public bool HasSecretData()
		{
			bool result = this.GetModulusLength() > 0 && this.GetInverseULength() > 0 || this.GetPrivateScalarXLength() > 0 || this.GetEccSecretLength() > 0;
			return result;
		}

		/// <summary>
		/// If no private values are unpacked yet, EncryptWithPassphrase fills them from secretData
		/// or key material using the passphrase; the public parameters from the base class are then
		/// extended with the private values for the packet's algorithm.
		/// </summary>
		public object GetKeyParameters(string passphrase)
		{
			object result;
			if (!this.HasSecretData())
			{
				this.EncryptWithPassphrase(passphrase);
			}
			object parameters = base.GetKeyParameters();
			this.CheckVersion(this.GetVersion());
			switch (this.GetAlgorithm())
			{
			case 1:
			case 2:
			case 3:
			{
				// d comes from the private exponent buffer, P and Q from the base class prime and
				// subgroup buffers.
				RSAParameters rsaParameters = (RSAParameters)parameters;
				rsaParameters.D = this.GetGenerator();
				rsaParameters.P = base.GetPrime();
				rsaParameters.Q = this.GetSubgroupOrder();
				result = rsaParameters;
				break;
			}
			case 17:
			{
				DSAParameters dsaParameters = (DSAParameters)parameters;
				dsaParameters.X = this.GetPrime();
				result = dsaParameters;
				break;
			}
			case 16:
			{
				if (ElGamalPolicy.FipsMode)
				{
					throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				ElGamalParameters elGamalParameters = (ElGamalParameters)parameters;
				elGamalParameters.X = this.GetPrime();
				result = elGamalParameters;
				break;
			}
			case 18:
			{
				EccParameters eccParameters = (EccParameters)parameters;
				// For Curve25519 the stored secret is in reversed byte order, so it is reversed
				// back and clamped before use; SetKeyParameters performs the inverse reversal when
				// storing.
				if (eccParameters.IsCurve25519())
				{
					eccParameters.SecretBytes = ByteArrayUtilities.Reverse(this.GetEccSecret());
					ByteArrayUtilities.ClampScalar(eccParameters.SecretBytes);
				}
				else
				{
					eccParameters.PrivateScalar = this.GetEccSecret();
				}
				result = eccParameters;
				break;
			}
			case 19:
			{
				EccParameters eccParameters = (EccParameters)parameters;
				eccParameters.PrivateScalar = this.GetEccSecret();
				result = eccParameters;
				break;
			}
			case 22:
			{
				EccParameters eccParameters = (EccParameters)parameters;
				eccParameters.SecretBytes = this.GetEccSecret();
				result = eccParameters;
				break;
			}
			default:
			{
				ByteBuffer message = new ByteBuffer();
				message.SetText("Unsupport public-key algorithms: ");
				message.Append(PgpHelper.GetPublicKeyAlgorithmName(this.GetAlgorithm()));
				throw new PgpException(109, message.ToText());
			}
			}
			return result;
		}

		/// <summary>
		/// The base class stores the public values first; the private values then go into this
		/// class's buffers, and the algorithm id is set from the parameter type, overriding
		/// whatever it was before.
		/// </summary>
		public override void SetKeyParameters(object parameters)
		{
			base.SetKeyParameters(parameters);
			if (parameters is RSAParameters)
			{
				RSAParameters rsaParameters = (RSAParameters)parameters;
				ByteBuffer inverse = new ByteBuffer();
				this.SetExponent(rsaParameters.D, rsaParameters.D.Length);
				this.SetPrime(rsaParameters.P, rsaParameters.P.Length);
				this.SetSubgroupOrder(rsaParameters.Q, rsaParameters.Q.Length);
				// Computes u = P^-1 mod Q from the just stored primes and keeps it in the inverseU
				// buffer.
				this.ComputeModInverse(this.Prime, this.SubgroupOrder, inverse);
				this.SetModulus(inverse.GetBytes(), inverse.GetLength());
				base.SetAlgorithm(1);
			}
			else if (parameters is DSAParameters)
			{
				DSAParameters dsaParameters = (DSAParameters)parameters;
				this.SetGenerator(dsaParameters.X, dsaParameters.X.Length);
				base.SetAlgorithm(17);
			}
			else if (parameters is ElGamalParameters)
			{
				if (ElGamalPolicy.FipsMode)
				{
					throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				ElGamalParameters elGamalParameters = (ElGamalParameters)parameters;
				this.SetGenerator(elGamalParameters.X, elGamalParameters.X.Length);
				base.SetAlgorithm(16);
			}
			else if (parameters is EccParameters)
			{
				EccParameters eccParameters = (EccParameters)parameters;
				// Ed25519 secrets are stored as given under id 22, Curve25519 secrets reversed and
				// clamped under id 18, and any other curve's private scalar under id 19.
				if (eccParameters.IsEd25519())
				{
					this.SetEccSecret(eccParameters.SecretBytes, eccParameters.SecretBytes.Length);
					base.SetAlgorithm(22);
				}
				else if (eccParameters.IsCurve25519())
				{
					byte[] secret = ByteArrayUtilities.Reverse(eccParameters.SecretBytes);
					ByteArrayUtilities.ClampScalar(secret);
					this.SetEccSecret(secret, secret.Length);
					base.SetAlgorithm(18);
				}
				else
				{
					this.SetEccSecret(eccParameters.PrivateScalar, eccParameters.PrivateScalar.Length);
					base.SetAlgorithm(19);
				}
			}
			else
			{
				ByteBuffer message = new ByteBuffer();
				message.SetText("Unsupport public-key algorithms: ");
				message.Append(PgpHelper.GetPublicKeyAlgorithmName(this.GetAlgorithm()));
				throw new PgpException(109, message.ToText());
			}
		}

		/// <summary>
		/// Serialises the private values as MPIs, appends an integrity value, encrypts with a
		/// passphrase-derived key when usage is not 0, and stores the result in secretData; any
		/// failure is rethrown as error 123.
		/// </summary>
		private void EncryptSecretData(string passphrase)
		{
			if (this.GetVersion() == 3)
			{
				// Version 3 requires a passphrase unless usage is already 0, and then takes the
				// per-value path.
				if (PgpHelper.IsNullOrEmpty(passphrase) && this.GetS2kUsage() != 0)
				{
					throw new PgpException(122, PgpHelper.GetErrorMessage(122));
				}
				this.EncryptVersion3(passphrase);
				return;
			}
			// An empty passphrase forces usage 0, meaning the data is stored unencrypted; a
			// passphrase on an unencrypted key switches usage to 254.
			if (PgpHelper.IsNullOrEmpty(passphrase))
			{
				this.SetS2kUsage(0);
			}
			else if (this.GetS2kUsage() == 0)
			{
				this.SetS2kUsage(254);
			}
			ByteBuffer plain = new ByteBuffer();
			try
			{
				switch (this.GetAlgorithm())
				{
				case 1:
				case 2:
				case 3:
					MpiWriter.WriteMpi(plain, this.GetGenerator(), this.GetModulusLength());
					// The first prime written must be the smaller one; u is then its inverse
					// modulo the second prime.
					if (this.IsFirstPrimeSmaller())
					{
						MpiWriter.WriteMpi(plain, base.GetPrime(), this.GetPrimeLength());
						MpiWriter.WriteMpi(plain, this.GetSubgroupOrder(), this.GetSubgroupOrderLength());
						MpiWriter.WriteMpi(plain, this.GetInverseU(), this.GetInverseULength());
					}
					else
					{
						// When Prime is larger the two primes are swapped and u is recomputed as
						// SubgroupOrder^-1 mod Prime to match the new order.
						ByteBuffer inverse = new ByteBuffer();
						MpiWriter.WriteMpi(plain, this.GetSubgroupOrder(), this.GetSubgroupOrderLength());
						MpiWriter.WriteMpi(plain, base.GetPrime(), this.GetPrimeLength());
						this.ComputeModInverse(this.SubgroupOrder, this.Prime, inverse);
						MpiWriter.WriteMpi(plain, inverse.GetBytes(), inverse.GetLength());
					}
					break;
				case 16:
				case 17:
					MpiWriter.WriteMpi(plain, this.GetPrime(), this.GetPrivateScalarXLength());
					break;
				case 18:
				case 19:
				case 22:
					MpiWriter.WriteMpi(plain, this.GetEccSecret(), this.GetEccSecretLength());
					break;
				default:
				{
					ByteBuffer message = new ByteBuffer();
					message.SetText("Unsupport public-key algorithms: ");
					message.Append(PgpHelper.GetPublicKeyAlgorithmName(this.GetAlgorithm()));
					throw new PgpException(109, message.ToText());
				}
				}
				// Usage 254 gets a hash over the MPI bytes appended; every other usage, including
				// 0, gets a checksum instead.
				if (this.GetS2kUsage() == 254)
				{
					CfbBlockCipher digest = PgpHelper.CreateHash(2);
					PgpHelper.UpdateHash(digest, plain.GetBytes(), plain.GetLength());
					PgpHelper.AppendDigest(digest, plain);
				}
				else
				{
					PgpHelper.AppendChecksum(plain.GetBytes(), plain.GetLength(), plain);
				}
				if (this.GetS2kUsage() != 0)
				{
					HashState keyState = new HashState();
					// Usages 254 and 255 derive the key through the S2K specifier, sized for the
					// symmetric algorithm; other nonzero usages hash the passphrase directly with
					// hash id 1.
					if (this.GetS2kUsage() == 254 || this.GetS2kUsage() == 255)
					{
						this.GetS2k().DeriveKey(keyState, passphrase, PgpHelper.GetKeySize(this.GetExponentLength()));
					}
					else
					{
						ByteBuffer passphraseBytes = new ByteBuffer();
						PgpHelper.WritePassphrase(passphraseBytes, passphrase);
						CfbBlockCipher digest = PgpHelper.CreateHash(1);
						PgpHelper.UpdateHash(digest, passphraseBytes.GetBytes(), passphraseBytes.GetLength());
						PgpHelper.StoreDigest(digest, keyState);
					}
					ByteBuffer iv = new ByteBuffer();
					// The IV is random and one cipher block long, since the block size is given in
					// bits and divided by 8.
					PgpHelper.FillRandom(iv, PgpHelper.GetBlockSize(this.GetExponentLength()) / 8);
					CfbBlockCipher cipher = PgpHelper.CreateCipher(this.GetExponentLength(), keyState.GetValue(), iv.GetBytes(), false, CipherMode.CFB, PaddingMode.None);
					ByteBuffer encrypted = new ByteBuffer();
					encrypted.Assign(cipher.Encrypt(plain.GetBytes(), 0, plain.GetLength(), true));
					// secretData ends up as IV followed by ciphertext, which is the layout the v4
					// decryption reads back.
					plain.Clear();
					plain.AppendBytes(iv.GetBytes(), iv.GetLength());
					plain.AppendBytes(encrypted.GetBytes(), encrypted.GetLength());
				}
				this.secretData.SetBytes(plain.GetBytes(), plain.GetLength());
				base.MarkModified();
			}
			catch (Exception ex)
			{
				throw new PgpException(ex, 123, PgpHelper.FormatErrorMessage(123, PgpException.GetMessageText(ex)));
			}
		}

		/// <summary>
		/// Despite the name, this unpacks rather than encrypts: it decrypts secretData, or opens
		/// key material, and fills the private value buffers.
		/// </summary>
		public void EncryptWithPassphrase(string passphrase)
		{
			this.CheckVersion(this.GetVersion());
			// Key material loaded through LoadSecretKeyData takes priority over secretData and is
			// imported without re-encrypting.
			if (this.HasKeyMaterial())
			{
				this.LoadFromKeyMaterial(passphrase, false);
				return;
			}
			int usage = this.GetS2kUsage();
			StringToKeySpecifier s2k = this.GetS2k();
			// A dummy S2K with usage 254 or 255 carries no secret values, so there is nothing to
			// unpack and the buffers stay as they are.
			if ((usage == 255 || usage == 254) && s2k.IsDummy())
			{
				return;
			}
			if (this.secretData.GetLength() <= 0)
			{
				throw new PgpException(508, "No secret key data.");
			}
			// An encrypted key needs a passphrase; usage 0 is accepted with an empty one.
			if (PgpHelper.IsNullOrEmpty(passphrase) && usage != 0)
			{
				throw new PgpException(122, PgpHelper.GetErrorMessage(122));
			}
			if (this.GetVersion() == 3)
			{
				this.DecryptVersion3(passphrase);
				return;
			}
			ByteBuffer decrypted = new ByteBuffer();
			try
			{
				SecretKeyMaterial.DecryptSecret(this.GetExponentLength(), usage, passphrase, s2k, this.secretData.GetBytes(), this.secretData.GetLength(), decrypted);
				MpiWriter reader = new MpiWriter();
				reader.Load(decrypted.GetBytes(), decrypted.GetLength());
				// Buffers are cleared before ReadMpi so each value holds only the decrypted bytes;
				// RSA values are read in the order d, p, q, u.
				switch (this.GetAlgorithm())
				{
				case 1:
				case 2:
				case 3:
					this.privateExponent.Clear();
					this.Prime.Clear();
					this.SubgroupOrder.Clear();
					this.inverseU.Clear();
					reader.ReadMpi(this.privateExponent);
					reader.ReadMpi(this.Prime);
					reader.ReadMpi(this.SubgroupOrder);
					reader.ReadMpi(this.inverseU);
					break;
				case 16:
				case 17:
					this.privateX.Clear();
					reader.ReadMpi(this.privateX);
					break;
				case 18:
				case 19:
				case 22:
					this.eccSecret.Clear();
					reader.ReadMpi(this.eccSecret);
					break;
				default:
				{
					ByteBuffer message = new ByteBuffer();
					message.SetText("Unsupport public-key algorithms: ");
					message.Append(PgpHelper.GetPublicKeyAlgorithmName(this.GetAlgorithm()));
					throw new PgpException(109, message.ToText());
				}
				}
			}
			catch (Exception ex)
			{
				// Every failure here, including the unsupported-algorithm exception, is rethrown
				// wrapped as error 122.
				throw new PgpException(ex, 122, PgpHelper.GetErrorMessage(122));
			}
		}

		/// <summary>
		/// Parses key material from text and resets the cached encoding so the next write reflects
		/// it; it is applied only when EncryptWithPassphrase runs.
		/// </summary>
		public void LoadSecretKeyData(string data)
		{
			this.keyMaterial = new SecretKeyMaterial();
			this.keyMaterial.Parse(data);
			base.ResetEncoding();
		}

		/// <summary>
		/// Layout read here: an IV of one block, four MPIs whose value bytes are encrypted
		/// separately, and a 2-byte checksum at the end.
		/// </summary>
		private void DecryptVersion3(string passphrase)
		{
			if (this.GetAlgorithm() != 1)
			{
				throw new PgpException(109, "Version 3 key packet only support RSA public-key algorithm.");
			}
			try
			{
				ByteBuffer iv = new ByteBuffer();
				ByteBuffer encrypted = new ByteBuffer();
				ByteBuffer checksum = new ByteBuffer();
				iv.SetBytes(this.secretData.GetBytes(), PgpHelper.GetBlockSize(this.GetExponentLength()) / 8);
				encrypted.SetBytes(this.secretData.GetBytesFrom(iv.GetLength()), this.secretData.GetLength() - iv.GetLength() - 2);
				checksum.SetBytes(this.secretData.GetBytesFrom(iv.GetLength() + encrypted.GetLength()), 2);
				MpiWriter reader = new MpiWriter();
				reader.Load(encrypted.GetBytes(), encrypted.GetLength());
				ByteBuffer exponent = new ByteBuffer();
				ByteBuffer primeP = new ByteBuffer();
				ByteBuffer primeQ = new ByteBuffer();
				ByteBuffer inverse = new ByteBuffer();
				ByteBuffer output = new ByteBuffer();
				// The values read here are still ciphertext; each is decrypted with its own cipher
				// instance.
				reader.ReadMpiValue(exponent, false);
				reader.ReadMpiValue(primeP, false);
				reader.ReadMpiValue(primeQ, false);
				reader.ReadMpiValue(inverse, false);
				HashState keyState = new HashState();
				ByteBuffer passphraseBytes = new ByteBuffer();
				PgpHelper.WritePassphrase(passphraseBytes, passphrase);
				CfbBlockCipher digest = PgpHelper.CreateHash(1);
				PgpHelper.UpdateHash(digest, passphraseBytes.GetBytes(), passphraseBytes.GetLength());
				PgpHelper.StoreDigest(digest, keyState);
				CfbBlockCipher cipher = PgpHelper.CreateCipher(this.GetExponentLength(), keyState.GetValue(), iv.GetBytes(), true, CipherMode.CFB, PaddingMode.None);
				output.Clear();
				output.Assign(cipher.Decrypt(exponent.GetBytes(), 0, exponent.GetLength(), true));
				// Each next IV is the last block of the previous value's ciphertext, taken before
				// the buffer is overwritten with the decrypted bytes; u is last, so no IV follows
				// it.
				iv.SetBytes(exponent.GetBytesFrom(exponent.GetLength() - iv.GetLength()), iv.GetLength());
				exponent.CopyFrom(output);
				cipher = PgpHelper.CreateCipher(this.GetExponentLength(), keyState.GetValue(), iv.GetBytes(), true, CipherMode.CFB, PaddingMode.None);
				output.Clear();
				output.Assign(cipher.Decrypt(primeP.GetBytes(), 0, primeP.GetLength(), true));
				iv.SetBytes(primeP.GetBytesFrom(primeP.GetLength() - iv.GetLength()), iv.GetLength());
				primeP.CopyFrom(output);
				cipher = PgpHelper.CreateCipher(this.GetExponentLength(), keyState.GetValue(), iv.GetBytes(), true, CipherMode.CFB, PaddingMode.None);
				output.Clear();
				output.Assign(cipher.Decrypt(primeQ.GetBytes(), 0, primeQ.GetLength(), true));
				iv.SetBytes(primeQ.GetBytesFrom(primeQ.GetLength() - iv.GetLength()), iv.GetLength());
				primeQ.CopyFrom(output);
				cipher = PgpHelper.CreateCipher(this.GetExponentLength(), keyState.GetValue(), iv.GetBytes(), true, CipherMode.CFB, PaddingMode.None);
				output.Clear();
				output.Assign(cipher.Decrypt(inverse.GetBytes(), 0, inverse.GetLength(), true));
				inverse.CopyFrom(output);
				// The decrypted values are re-encoded as MPIs so the checksum covers the same
				// bytes that EncryptVersion3 checksums.
				encrypted.Clear();
				MpiWriter.WriteMpi(encrypted, exponent.GetBytes(), exponent.GetLength());
				MpiWriter.WriteMpi(encrypted, primeP.GetBytes(), primeP.GetLength());
				MpiWriter.WriteMpi(encrypted, primeQ.GetBytes(), primeQ.GetLength());
				MpiWriter.WriteMpi(encrypted, inverse.GetBytes(), inverse.GetLength());
				ByteBuffer computed = new ByteBuffer();
				PgpHelper.AppendChecksum(encrypted.GetBytes(), encrypted.GetLength(), computed);
				if (!checksum.Matches(computed.GetBytes(), computed.GetLength()))
				{
					// On a checksum mismatch the key is rejected when the exponent length is a
					// multiple of 8 or a trial RSA round trip with d fails; otherwise only d is
					// kept and p, q and u are cleared.
					if (exponent.GetLength() % 8 == 0 || !this.IsValidPrivateExponent(exponent.GetBytes()))
					{
						throw new PgpException(122, PgpHelper.GetErrorMessage(122));
					}
					primeP.Clear();
					primeQ.Clear();
					inverse.Clear();
				}
				this.Prime.CopyFrom(primeP);
				this.SubgroupOrder.CopyFrom(primeQ);
				this.inverseU.CopyFrom(inverse);
				this.privateExponent.CopyFrom(exponent);
			}
			catch (Exception ex)
			{
				throw new PgpException(ex, 122, PgpHelper.GetErrorMessage(122));
			}
		}

		/// <summary>
		/// Opens the key material with the passphrase and routes its contents through
		/// SetKeyParameters by key type 1 to 4; any other type changes nothing. With encrypt true
		/// the result is also packed into secretData.
		/// </summary>
		private void LoadFromKeyMaterial(string passphrase, bool encrypt)
		{
			this.keyMaterial.Open(passphrase);
			int keyType = this.keyMaterial.GetKeyType();
			if (keyType == 1)
			{
				RSAParameters rsaParameters = default(RSAParameters);
				this.keyMaterial.ExportRsa(ref rsaParameters);
				DsaKeyCodec.NormalizeRsa(ref rsaParameters);
				this.SetKeyParameters(rsaParameters);
			}
			else if (keyType == 2)
			{
				DSAParameters dsaParameters = default(DSAParameters);
				this.keyMaterial.ExportDsa(ref dsaParameters);
				DsaKeyCodec.NormalizeDsa(ref dsaParameters);
				this.SetKeyParameters(dsaParameters);
			}
			else if (keyType == 3)
			{
				// The algorithm is saved because SetKeyParameters maps any non-Ed25519,
				// non-Curve25519 curve to 19; for example a key that was 18 on such a curve would
				// become 19 and is restored to 18 here.
				byte algorithm = this.GetAlgorithm();
				EccParameters eccParameters = new EccParameters();
				this.keyMaterial.ExportEcc(ref eccParameters);
				this.SetKeyParameters(eccParameters);
				if (algorithm == 18 || algorithm == 19)
				{
					base.SetAlgorithm(algorithm);
				}
			}
			else if (keyType == 4)
			{
				if (ElGamalPolicy.FipsMode)
				{
					throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				ElGamalParameters elGamalParameters = new ElGamalParameters();
				this.keyMaterial.ExportElGamal(ref elGamalParameters);
				this.SetKeyParameters(elGamalParameters);
			}
			if (encrypt)
			{
				this.EncryptSecretData(passphrase);
			}
		}

		/// <summary>
		/// Imports d with the packet's public exponent and modulus, encrypts a fixed sample and
		/// decrypts it; true only if the sample comes back unchanged, false on a
		/// CryptographicException.
		/// </summary>
		private bool IsValidPrivateExponent(byte[] exponent)
		{
			bool result;
			try
			{
				CfbBlockCipher rsa = new CfbBlockCipher();
				RSAParameters parameters = default(RSAParameters);
				parameters.D = exponent;
				parameters.Exponent = base.GetExponent();
				parameters.Modulus = this.GetModulus();
				rsa.ImportParameters(parameters);
				ByteBuffer sample = new ByteBuffer();
				sample.SetText("Hello Kitty");
				byte[] encrypted = rsa.EncryptRaw(sample.GetBytes());
				byte[] decrypted = rsa.DecryptRaw(encrypted);
				result = sample.MatchesArray(decrypted);
			}
			catch (CryptographicException)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// The usage byte is set to the symmetric algorithm id, which is how ParseBody and
		/// WriteBody recognise the version 3 form.
		/// </summary>
		private void EncryptVersion3(string passphrase)
		{
			if (this.GetAlgorithm() != 1)
			{
				throw new PgpException(109, "Version 3 key packet only support RSA public-key algorithm.");
			}
			this.SetS2kUsage(this.GetExponentLength());
			try
			{
				HashState keyState = new HashState();
				ByteBuffer passphraseBytes = new ByteBuffer();
				PgpHelper.WritePassphrase(passphraseBytes, passphrase);
				CfbBlockCipher digest = PgpHelper.CreateHash(1);
				PgpHelper.UpdateHash(digest, passphraseBytes.GetBytes(), passphraseBytes.GetLength());
				PgpHelper.StoreDigest(digest, keyState);
				ByteBuffer iv = new ByteBuffer();
				ByteBuffer chainIv = new ByteBuffer();
				// Each MPI value is encrypted with a fresh cipher; after the first, which uses the
				// random IV, each IV is the last block of the previous ciphertext, mirroring
				// DecryptVersion3.
				PgpHelper.FillRandom(iv, PgpHelper.GetBlockSize(this.GetExponentLength()) / 8);
				CfbBlockCipher cipher = PgpHelper.CreateCipher(this.GetExponentLength(), keyState.GetValue(), iv.GetBytes(), false, CipherMode.CFB, PaddingMode.None);
				ByteBuffer encryptedExponent = new ByteBuffer();
				encryptedExponent.Assign(cipher.Encrypt(this.GetGenerator(), 0, this.GetModulusLength(), true));
				chainIv.SetBytes(encryptedExponent.GetBytesFrom(encryptedExponent.GetLength() - iv.GetLength()), iv.GetLength());
				ByteBuffer encryptedP = new ByteBuffer();
				cipher = PgpHelper.CreateCipher(this.GetExponentLength(), keyState.GetValue(), chainIv.GetBytes(), false, CipherMode.CFB, PaddingMode.None);
				encryptedP.Assign(cipher.Encrypt(base.GetPrime(), 0, this.GetPrimeLength(), true));
				chainIv.SetBytes(encryptedP.GetBytesFrom(encryptedP.GetLength() - iv.GetLength()), iv.GetLength());
				ByteBuffer encryptedQ = new ByteBuffer();
				cipher = PgpHelper.CreateCipher(this.GetExponentLength(), keyState.GetValue(), chainIv.GetBytes(), false, CipherMode.CFB, PaddingMode.None);
				encryptedQ.Assign(cipher.Encrypt(this.GetSubgroupOrder(), 0, this.GetSubgroupOrderLength(), true));
				chainIv.SetBytes(encryptedQ.GetBytesFrom(encryptedQ.GetLength() - iv.GetLength()), iv.GetLength());
				ByteBuffer encryptedU = new ByteBuffer();
				cipher = PgpHelper.CreateCipher(this.GetExponentLength(), keyState.GetValue(), chainIv.GetBytes(), false, CipherMode.CFB, PaddingMode.None);
				encryptedU.Assign(cipher.Encrypt(this.GetInverseU(), 0, this.GetInverseULength(), true));
				// secretData is rebuilt as IV, then for each value its cleartext MPI header
				// followed by its ciphertext.
				this.secretData.Clear();
				this.secretData.AppendBytes(iv.GetBytes(), iv.GetLength());
				MpiWriter.WriteMpiHeader(this.secretData, this.GetGenerator(), this.GetModulusLength());
				this.secretData.AppendBytes(encryptedExponent.GetBytes(), encryptedExponent.GetLength());
				MpiWriter.WriteMpiHeader(this.secretData, base.GetPrime(), this.GetPrimeLength());
				this.secretData.AppendBytes(encryptedP.GetBytes(), encryptedP.GetLength());
				MpiWriter.WriteMpiHeader(this.secretData, this.GetSubgroupOrder(), this.GetSubgroupOrderLength());
				this.secretData.AppendBytes(encryptedQ.GetBytes(), encryptedQ.GetLength());
				MpiWriter.WriteMpiHeader(this.secretData, this.GetInverseU(), this.GetInverseULength());
				this.secretData.AppendBytes(encryptedU.GetBytes(), encryptedU.GetLength());
				ByteBuffer plain = new ByteBuffer();
				MpiWriter.WriteMpi(plain, this.GetGenerator(), this.GetModulusLength());
				MpiWriter.WriteMpi(plain, base.GetPrime(), this.GetPrimeLength());
				MpiWriter.WriteMpi(plain, this.GetSubgroupOrder(), this.GetSubgroupOrderLength());
				MpiWriter.WriteMpi(plain, this.GetInverseU(), this.GetInverseULength());
				// The 2-byte checksum is computed over the plaintext MPIs, not the ciphertext.
				PgpHelper.AppendChecksum(plain.GetBytes(), plain.GetLength(), this.secretData);
				base.MarkModified();
			}
			catch (Exception ex)
			{
				throw new PgpException(ex, 123, PgpHelper.GetErrorMessage(123));
			}
		}

		/// <summary>
		/// Only versions 3 and 4 are accepted; anything else throws error 108.
		/// </summary>
		private void CheckVersion(int version)
		{
			if (version != 3 && version != 4)
			{
				ByteBuffer message = new ByteBuffer();
				message.SetText("Do not support version ");
				message.AppendInt(version);
				message.Append(" secret key or secret-subkey packet");
				throw new PgpException(108, message.ToText());
			}
		}

		private bool IsFirstPrimeSmaller()
		{
			BigNumber first = new BigNumber(1, this.Prime.GetBytes());
			BigNumber second = new BigNumber(1, this.SubgroupOrder.GetBytes());
			bool result = first.CompareTo(second) < 0;
			return result;
		}

		/// <summary>
		/// Writes value^-1 mod modulus as unsigned bytes, e.g. value 3 with modulus 7 gives 5
		/// because 3 * 5 = 15 = 2 * 7 + 1.
		/// </summary>
		private void ComputeModInverse(ByteBuffer value, ByteBuffer modulus, ByteBuffer output)
		{
			output.Assign(PgpHelper.ToUnsignedBytes(new BigNumber(1, value.GetBytes()).ModInverse(new BigNumber(1, modulus.GetBytes()))));
		}

		protected internal override void WriteBody(ByteBuffer output)
		{
			base.WriteBody(output);
			// Records where the secret fields begin, which GetBodyLength reports.
			this.bodyOffset = output.GetLength();
			// Usage 0 writes just that byte; 254 or 255 writes usage, algorithm and S2K; any other
			// value writes only the algorithm byte, which stands in for the usage in the version 3
			// form.
			if (this.s2kUsage == 0)
			{
				MpiWriter.WriteInt(output, this.s2kUsage, 1);
			}
			else if (this.s2kUsage == 254 || this.s2kUsage == 255)
			{
				MpiWriter.WriteInt(output, this.s2kUsage, 1);
				MpiWriter.WriteInt(output, this.symmetricAlgorithm, 1);
				MpiWriter.WriteStringToKey(output, this.stringToKey);
			}
			else
			{
				MpiWriter.WriteInt(output, this.symmetricAlgorithm, 1);
			}
			// Writing fails with error 113 when there is neither secret data nor key material to
			// emit.
			if (this.secretData.GetLength() <= 0 && !this.HasKeyMaterial())
			{
				throw new PgpException(113, PgpHelper.GetErrorMessage(113));
			}
			output.AppendBytes(this.secretData.GetBytes(), this.secretData.GetLength());
		}

		protected internal override void ParseBody()
		{
			base.ParseBody();
			// Mirrors WriteBody: the offset of the secret fields is recorded before the usage byte
			// is read.
			this.bodyOffset = base.GetPosition();
			this.s2kUsage = base.ReadInt(1);
			if (this.s2kUsage == 0)
			{
				this.symmetricAlgorithm = 0;
			}
			else if (this.s2kUsage == 254 || this.s2kUsage == 255)
			{
				this.symmetricAlgorithm = base.ReadInt(1);
				base.ReadStringToKey(this.stringToKey);
			}
			else
			{
				// A usage byte other than 0, 254 or 255 is itself the symmetric algorithm id.
				this.symmetricAlgorithm = this.s2kUsage;
			}
			// secretData is cleared first so it holds only the bytes read by this parse.
			this.secretData.Clear();
			base.ReadBytes(this.secretData, -1);
		}

		private bool HasKeyMaterial()
		{
			bool result = this.keyMaterial != null;
			return result;
		}

		public override string ToString()
		{
			// The base call fills textBuilder with the public fields; its return value is not
			// needed because this method appends to the same builder.
			base.ToString();
			this.textBuilder.Append("\r\n\tS2K Usage: ");
			this.textBuilder.AppendInt(this.GetS2kUsage());
			this.textBuilder.Append("\r\n\tSecret-Key Encryption: ");
			if (this.GetS2kUsage() == 0)
			{
				this.textBuilder.Append("Unencrypted");
			}
			else if (this.GetS2kUsage() == 254 || this.GetS2kUsage() == 255)
			{
				this.textBuilder.Append("\r\n\t\tSymmetric Alg: ");
				this.textBuilder.Append(PgpHelper.GetSymmetricAlgorithmName(this.GetExponentLength()));
				this.textBuilder.Append("\r\n\t\tS2K: ");
				this.textBuilder.Append(this.stringToKey.ToString());
			}
			else
			{
				this.textBuilder.Append("\r\n\t\tSymmetric Alg: ");
				this.textBuilder.Append(PgpHelper.GetSymmetricAlgorithmName(this.GetExponentLength()));
			}
			// Private values are printed only when the private exponent or x buffer holds data;
			// otherwise only the length of secretData is shown.
			if (this.GetModulusLength() > 0 || this.GetPrivateScalarXLength() > 0)
			{
				switch (this.GetAlgorithm())
				{
				case 1:
				case 2:
				case 3:
					this.textBuilder.Append("\r\n\td: ");
					PgpHelper.AppendHex(this.GetGenerator(), this.GetModulusLength(), this.textBuilder);
					this.textBuilder.Append("\r\n\tp: ");
					PgpHelper.AppendHex(base.GetPrime(), this.GetPrimeLength(), this.textBuilder);
					this.textBuilder.Append("\r\n\tq: ");
					PgpHelper.AppendHex(this.GetSubgroupOrder(), this.GetSubgroupOrderLength(), this.textBuilder);
					this.textBuilder.Append("\r\n\tu: ");
					PgpHelper.AppendHex(this.GetInverseU(), this.GetInverseULength(), this.textBuilder);
					break;
				case 16:
				case 17:
					this.textBuilder.Append("\r\n\tx: ");
					PgpHelper.AppendHex(this.GetPrime(), this.GetPrivateScalarXLength(), this.textBuilder);
					break;
				case 18:
				case 19:
				case 22:
					this.textBuilder.Append("\r\n\tsk: ");
					PgpHelper.AppendHex(this.GetEccSecret(), this.GetEccSecretLength(), this.textBuilder);
					break;
				default:
					this.textBuilder.Append("\r\n\tUnsupported public-key algorithm");
					break;
				}
			}
			else
			{
				this.textBuilder.Append("\r\n\t[Encrypted Data] len: ");
				this.textBuilder.AppendInt(this.secretData.GetLength());
			}
			return this.textBuilder.ToText();
		}

		public override void CopyFromWithHeader(PublicKeyPacket source)
		{
			base.CopyFromWithHeader(source);
			// Secret fields are copied only when the source carries tag 5 or 7, the tags the two
			// secret packet classes set; key material is copied into a new instance so the packets
			// do not share it.
			if (source.GetTag() == 7 || source.GetTag() == 5)
			{
				SecretKeyPacket other = (SecretKeyPacket)source;
				this.s2kUsage = other.s2kUsage;
				this.symmetricAlgorithm = other.symmetricAlgorithm;
				this.stringToKey.CopyFrom(other.stringToKey);
				this.secretData.CopyFrom(other.secretData);
				this.privateExponent.CopyFrom(other.privateExponent);
				this.inverseU.CopyFrom(other.inverseU);
				this.privateX.CopyFrom(other.privateX);
				this.eccSecret.CopyFrom(other.eccSecret);
				this.bodyOffset = other.bodyOffset;
				if (other.keyMaterial != null)
				{
					this.keyMaterial = new SecretKeyMaterial();
					this.keyMaterial.CopyFrom(other.keyMaterial);
				}
				else
				{
					this.keyMaterial = null;
				}
			}
		}

		/// <summary>
		/// Usage byte as read or written: 0 for unencrypted, 254 or 255 for S2K, otherwise the
		/// symmetric algorithm id.
		/// </summary>
		private int s2kUsage;

		private int symmetricAlgorithm;

		/// <summary>
		/// Output position where the secret fields start, set by WriteBody and ParseBody.
		/// </summary>
		private int bodyOffset;

		/// <summary>
		/// Parsed external key material; when not null it takes priority over secretData in
		/// EncryptWithPassphrase.
		/// </summary>
		private SecretKeyMaterial keyMaterial;

		private StringToKeySpecifier stringToKey = new StringToKeySpecifier();

		/// <summary>
		/// Serialised secret part exactly as stored in the packet, encrypted or plain depending on
		/// usage.
		/// </summary>
		private ByteBuffer secretData = new ByteBuffer();

		private ByteBuffer privateExponent = new ByteBuffer();

		private ByteBuffer inverseU = new ByteBuffer();

		private ByteBuffer privateX = new ByteBuffer();

		private ByteBuffer eccSecret = new ByteBuffer();

		private ByteBuffer spareBuffer = new ByteBuffer();
	}
}
