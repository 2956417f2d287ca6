/*
 * Reads, writes and processes a packet that carries a symmetric session key encrypted to one
 * recipient's public key, for public-key algorithm values 16 (ElGamal), 18, 25, 26 and those
 * accepted by CryptoUtil.NN. ParseBody fills the header and the two algorithm-specific fields, and
 * WriteBody writes them back. DecryptSessionKey turns those fields into sessionKey, and
 * EncryptSessionKey does the reverse, filling field1 and field2. For algorithm 18,
 * AesWrapSessionKey does the key agreement and the AES wrap or unwrap. For 25 and 26,
 * DeriveSharedSecret does the same work. The version value decides both the header layout (key id
 * for 3, fingerprint for 6) and whether a symmetric algorithm byte travels in field2.
 */
using QueryRewriting;
using System;
using System.Security.Cryptography;
namespace QueryRewriting
{
	internal sealed class PublicKeyEncryptedSessionPacket : Failure
	{
		private int version;
		private int publicKeyAlgorithm;
		private int keyVersion;
		private byte symmetricAlgorithm;
		private TextBuffer keyId = new TextBuffer();
		/// <summary>
		/// The bytes in field1 and field2 depend on the public-key algorithm: one value for RSA,
		/// two for ElGamal, and for 18, 25 and 26 the ephemeral point and the wrapped key.
		/// </summary>
		private TextBuffer field1 = new TextBuffer();
		private TextBuffer field2 = new TextBuffer();
		private ByteBuffer fingerprint = new ByteBuffer();
		/// <summary>
		/// Holds the plain session key only, with no algorithm byte or checksum; DecryptSessionKey
		/// fills it and EncryptSessionKey reads it.
		/// </summary>
		private ByteBuffer sessionKey = new ByteBuffer();
		
		public PublicKeyEncryptedSessionPacket()
		{
			k(1);
			version = 3;
			keyVersion = 4;
			publicKeyAlgorithm = 1;
			symmetricAlgorithm = 3;
		}
		
		public int GetVersion()
		{
			k();
			return version;
		}
		
		public void SetVersion(int value)
		{
			if (version != value)
			{
				version = value;
				base.Y();
			}
		}
		
		public int GetKeyVersion()
		{
			return keyVersion;
		}
		
		public void SetKeyVersion(int value)
		{
			if (keyVersion != value)
			{
				keyVersion = value;
				base.Y();
			}
		}
		
		public byte[] GetKeyId()
		{
			k();
			return keyId.M();
		}
		
		public void SetKeyId(byte[] data, int length)
		{
			if (!keyId.E(data, length))
			{
				keyId.k(data, length);
				base.Y();
			}
		}
		
		public byte[] GetFingerprint()
		{
			k();
			return fingerprint.u();
		}
		
		public void SetFingerprint(byte[] data, int length)
		{
			if (!fingerprint.i(data, length))
			{
				fingerprint.G(data, length);
				base.Y();
			}
		}
		
		public int GetPublicKeyAlgorithm()
		{
			k();
			return publicKeyAlgorithm;
		}
		
		public void SetPublicKeyAlgorithm(int value)
		{
			if (publicKeyAlgorithm != value)
			{
				publicKeyAlgorithm = value;
				base.Y();
			}
		}
		
		public byte[] GetField1()
		{
			k();
			return field1.M();
		}
		
		public int GetField1Length()
		{
			k();
			return field1.q();
		}
		
		public void SetField1(byte[] data, int length)
		{
			// Unlike the other setters, this has no equality check, so base.Y runs on every call.
			field1.k(data, length);
			base.Y();
		}
		
		public byte[] GetField2()
		{
			k();
			return field2.M();
		}
		
		public int GetField2Length()
		{
			k();
			return field2.q();
		}
		
		public void SetField2(byte[] data, int length)
		{
			field2.k(data, length);
			base.Y();
		}
		
		public byte GetSymmetricAlgorithm()
		{
			return this.symmetricAlgorithm;
		}
		
		public void SetSymmetricAlgorithm(byte value)
		{
			if (this.symmetricAlgorithm != value)
			{
				this.symmetricAlgorithm = value;
				base.Y();
			}
		}
		
		public byte[] GetEncryptedSessionKey()
		{
			return sessionKey.u();
		}
		
		public int GetEncryptedSessionKeyLength()
		{
			return sessionKey.D();
		}
		
		public void SetEncryptedSessionKey(byte[] data, int length)
		{
			if (!sessionKey.i(data, length))
			{
				sessionKey.G(data, length);
				base.Y();
			}
		}
		
		public void DecryptSessionKey(object key, TextBuffer recipientFingerprint, TextBuffer kdfParameters)
		{
			TextBuffer decoded = new TextBuffer();
			int algorithm = GetPublicKeyAlgorithm();
			// Each branch checks that the key object's runtime type matches the algorithm before
			// casting; a mismatch throws 508 rather than an invalid cast.
			if (algorithm == 16)
			{
				if (CryptoUtil.iN() || EmptyArrays.isFipsEnabled)
				{
					throw new As4Exception(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				if (!(key is ElGamalKey))
				{
					throw new As4Exception(508, "Mismatch key and algorithm.");
				}
				AsymmetricCipher elGamal = (AsymmetricCipher) CipherFactory.Y("ElGamal");
				elGamal.VdX((ElGamalKey) key);
				// ElGamal decryption needs both values, field1 and field2, passed as a pair.
				decoded.E(elGamal.Vdm(new[]{GetField1(), GetField2()}));
			}
			else if (CryptoUtil.NN(algorithm))
			{
				if (!(key is RSAParameters))
				{
					throw new As4Exception(508, "Mismatch key and algorithm.");
				}
				Platform rsa = new Platform();
				rsa.s((RSAParameters) key);
				decoded.E(rsa.E(GetField1()));
			}
			else if (algorithm == 18)
			{
				if (!(key is EcKeyParameters))
				{
					throw new As4Exception(508, "Mismatch key and algorithm.");
				}
				EcKeyParameters privateKey = (EcKeyParameters) key;
				EcKeyParameters ephemeralKey = new EcKeyParameters();
				ephemeralKey.fha = privateKey.fha;
				// The ephemeral point in field1 is decoded in one of two ways depending on W();
				// the encrypt path uses the matching encoding, so the two branches must stay
				// paired.
				if (ephemeralKey.W())
				{
					ephemeralKey.p = CryptoUtil.A(GetField1());
				}
				else
				{
					ephemeralKey.v(GetField1());
				}
				// The leading length byte of field2 is not part of the wrapped key.
				byte[] wrappedKey = new byte[Math.Max(GetField2Length() - 1, 0)];
				if (wrappedKey.Length > 0)
				{
					Array.Copy(GetField2(), 1, wrappedKey, 0, wrappedKey.Length);
				}
				AesWrapSessionKey(decoded, false, wrappedKey, privateKey, ephemeralKey, recipientFingerprint, kdfParameters);
			}
			else if (algorithm == 25 || algorithm == 26)
			{
				if (!(key is EcKeyParameters))
				{
					throw new As4Exception(508, "Mismatch key and algorithm.");
				}
				byte[] wrappedKey;
				// Only in version 3 does field2 start with a symmetric algorithm byte that is not
				// encrypted. In version 6 the whole of field2 is the wrapped key.
				if (version == 3)
				{
					symmetricAlgorithm = (byte) field2.JN(0);
					wrappedKey = field2.JW(1);
				}
				else
				{
					wrappedKey = field2.M();
				}
				EcKeyParameters privateKey = (EcKeyParameters) key;
				EcKeyParameters ephemeralKey = new EcKeyParameters();
				ephemeralKey.fha = privateKey.fha;
				ephemeralKey.p = field1.M();
				byte[] unwrappedKey = DeriveSharedSecret(privateKey, ephemeralKey, wrappedKey, false);
				// No checksum exists on this path, so the early return skips the checksum check
				// below.
				sessionKey.G(unwrappedKey, unwrappedKey.Length);
				return;
			}
			else
			{
				throw new As4Exception(508, "Unsupported asymmetric algorithm.");
			}
			// From here the decoded data is treated as one algorithm byte, then the key, then a
			// two-byte checksum, so fewer than 3 bytes cannot be valid. For example, 35 bytes give
			// algorithm byte 0, a 32-byte key at 1..32 and a checksum at 33..34.
			if (decoded.q() < 3)
			{
				throw new As4Exception(508, "Invalid session key data.");
			}
			ByteBuffer checksum = new ByteBuffer();
			checksum.G(decoded.JW(decoded.q() - 2), 2);
			symmetricAlgorithm = decoded.M()[0];
			ByteBuffer keyData = new ByteBuffer();
			keyData.G(decoded.JW(1), decoded.q() - 3);
			TextBuffer computedChecksum = new TextBuffer();
			// The checksum is recomputed over the key bytes only and must equal the stored two
			// bytes; otherwise error 130 is thrown and sessionKey is left unchanged.
			CryptoUtil.Y(keyData.u(), keyData.D(), computedChecksum);
			if (!computedChecksum.E(checksum.u(), checksum.D()))
			{
				throw new As4Exception(130, "Invalid public key session key.");
			}
			sessionKey.B(keyData);
		}
		
		public void EncryptSessionKey(object key, TextBuffer recipientFingerprint, TextBuffer kdfParameters)
		{
			// The plaintext is the algorithm byte, then the key, then the checksum CryptoUtil.Y
			// appends, which is the layout DecryptSessionKey takes apart. The 25/26 branch
			// discards this buffer.
			TextBuffer plain = new TextBuffer();
			plain.M(GetSymmetricAlgorithm());
			plain.F(sessionKey.u(), sessionKey.D());
			CryptoUtil.Y(sessionKey.u(), sessionKey.D(), plain);
			int algorithm = GetPublicKeyAlgorithm();
			if (algorithm == 16)
			{
				if (CryptoUtil.iN() || EmptyArrays.isFipsEnabled)
				{
					throw new As4Exception(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				if (!(key is ElGamalKey))
				{
					throw new As4Exception(508, "Mismatch key and algorithm.");
				}
				AsymmetricCipher elGamal = (AsymmetricCipher) CipherFactory.Y("ElGamal");
				elGamal.VdX((ElGamalKey) key);
				byte[][] encrypted = elGamal.Vda(plain.M());
				SetField1(encrypted[0], encrypted[0].Length);
				SetField2(encrypted[1], encrypted[1].Length);
			}
			else if (CryptoUtil.NN(algorithm))
			{
				if (!(key is RSAParameters))
				{
					throw new As4Exception(508, "Mismatch key and algorithm.");
				}
				Platform rsa = new Platform();
				rsa.s((RSAParameters) key);
				TextBuffer encrypted = new TextBuffer();
				encrypted.E(rsa.N(plain.M()));
				SetField1(encrypted.M(), encrypted.q());
				// RSA uses only field1, so field2 is set to zero length; WriteBody writes only
				// field1 for this case.
				SetField2(PlatformInfo.j, 0);
			}
			else if (algorithm == 18)
			{
				if (!(key is EcKeyParameters))
				{
					throw new As4Exception(508, "Mismatch key and algorithm.");
				}
				EcKeyParameters recipientKey = (EcKeyParameters) key;
				TextBuffer wrapped = new TextBuffer();
				// A new ephemeral key pair on the recipient's curve is made for each call. The
				// recipient needs only its public point, in field1, to redo the agreement.
				EcKeyParameters ephemeralKey = Platform.fz(recipientKey.fha);
				// plain.M() is consumed here before plain is reset below and reused to build
				// field2.
				AesWrapSessionKey(wrapped, true, plain.M(), ephemeralKey, recipientKey, recipientFingerprint, kdfParameters);
				byte[] ephemeralPoint;
				if (ephemeralKey.W())
				{
					ephemeralPoint = CryptoUtil.B(ephemeralKey.p);
				}
				else
				{
					ephemeralPoint = ephemeralKey.t(false);
				}
				SetField1(ephemeralPoint, ephemeralPoint.Length);
				plain.v();
				// field2 is the wrapped-key length as one byte followed by the wrapped key, the
				// same shape ParseBody builds and DecryptSessionKey skips past.
				Failure.v(plain, wrapped.q(), 1);
				plain.F(wrapped.M(), wrapped.q());
				SetField2(plain.M(), plain.q());
			}
			else if (algorithm == 25 || algorithm == 26)
			{
				if (!(key is EcKeyParameters))
				{
					throw new As4Exception(508, "Mismatch key and algorithm.");
				}
				int cipherAlgorithm = GetSymmetricAlgorithm();
				// The AES-only rule applies only to version 3, because only there is the algorithm
				// byte written into field2.
				if (version == 3 && cipherAlgorithm != 7 && cipherAlgorithm != 8 && cipherAlgorithm != 9)
				{
					throw new As4Exception(123, "The symmetric algorithm used MUST be AES-128, AES-192 or AES-256.");
				}
				EcKeyParameters recipientKey = (EcKeyParameters) key;
				EcKeyParameters ephemeralKey = Platform.fz(recipientKey.fha);
				// The session key is wrapped directly, with no algorithm byte or checksum.
				byte[] wrappedKey = DeriveSharedSecret(ephemeralKey, recipientKey, sessionKey.u(), true);
				SetField1(ephemeralKey.p, ephemeralKey.p.Length);
				plain.v();
				if (version == 3)
				{
					Failure.v(plain, GetSymmetricAlgorithm(), 1);
				}
				plain.F(wrappedKey, wrappedKey.Length);
				SetField2(plain.M(), plain.q());
			}
			else
			{
				throw new As4Exception(508, "Unsupported asymmetric algorithm.");
			}
		}
		
		protected internal override void WriteBody(TextBuffer output)
		{
			// Version 6 writes the fingerprint length plus one (21 for a 20-byte fingerprint,
			// counting the key-version byte), then the key version and fingerprint. Other versions
			// write the key id instead.
			Failure.v(output, version, 1);
			TextBuffer message;
			if (version == 6)
			{
				Failure.v(output, this.fingerprint.D() + 1, 1);
				Failure.v(output, keyVersion, 1);
				output.F(this.fingerprint.u(), this.fingerprint.D());
			}
			else
			{
				Failure.N(output, keyId.M(), keyId.q());
			}
			Failure.v(output, publicKeyAlgorithm, 1);
			// An empty field1 means no encryption or parse has filled the packet, so writing stops
			// with error 113 before any algorithm-specific output.
			if (this.field1.q() <= 0)
			{
				throw new As4Exception(113, CryptoUtil.iK(113));
			}
			if (CryptoUtil.NN(publicKeyAlgorithm))
			{
				Failure.u(output, this.field1.M(), this.field1.q());
			}
			else if (publicKeyAlgorithm == 16)
			{
				Failure.u(output, this.field1.M(), this.field1.q());
				Failure.u(output, field2.M(), field2.q());
			}
			else if (publicKeyAlgorithm == 18)
			{
				Failure.u(output, this.field1.M(), this.field1.q());
				output.F(field2.M(), field2.q());
			}
			else if (publicKeyAlgorithm == 25 || publicKeyAlgorithm == 26)
			{
				// Here field1 is written raw because ParseBody reads it at a fixed size (32 or 56
				// bytes), while field2 gets its own one-byte length.
				output.F(this.field1.M(), this.field1.q());
				Failure.v(output, field2.q(), 1);
				output.F(field2.M(), field2.q());
			}
			else
			{
				message = new TextBuffer();
				message.k("Unsupport public-key algorithms: ");
				message.B(CryptoUtil.NG(publicKeyAlgorithm));
				throw new As4Exception(109, message.L());
			}
		}
		
		protected internal override void ParseBody()
		{
			// Only versions 3 and 6 are accepted; any other value throws 108 before more bytes are
			// read.
			version = F(1);
			if (version != 3 && version != 6)
			{
				throw new As4Exception(108, "Unsupport version of Public-Key Encrypted Session Key Packet.");
			}
			int fingerprintMarker, fingerprintLength, length;
			if (version == 6)
			{
				fingerprintMarker = F(1);
				// A zero marker means no fingerprint follows, and keyId is then cleared. Otherwise
				// the fingerprint is 20 bytes for key version 4 and 32 bytes for any other key
				// version.
				if (fingerprintMarker > 0)
				{
					keyVersion = F(1);
					fingerprint.G();
					fingerprintLength = keyVersion == 4 ? 20 : 32;
					r(fingerprint, fingerprintLength);
				}
				if (fingerprintMarker > 0 && keyVersion == 6)
				{
					keyId.k(fingerprint.u(), 8);
				}
				else if (fingerprintMarker > 0)
				{
					// For a version-4 key the key id is the 8 bytes at offset D()-8, which is
					// offset 12 for a 20-byte fingerprint. For a version-6 key it is the first 8
					// bytes.
					keyId.k(fingerprint.Y(fingerprint.D() - 8), 8);
				}
				else
				{
					keyId.v();
				}
			}
			else
			{
				keyId.v();
				j(keyId);
				// Version 3 carries no key version, so 4 is assumed.
				keyVersion = 4;
			}
			publicKeyAlgorithm = F(1);
			field1.v();
			field2.v();
			if (CryptoUtil.NN(publicKeyAlgorithm))
			{
				t(field1);
			}
			else if (publicKeyAlgorithm == 16)
			{
				t(field1);
				t(field2);
			}
			else if (publicKeyAlgorithm == 18)
			{
				t(field1);
				// The length byte is kept in front of the wrapped key, as the writer writes
				// field2 raw.
				length = F(1);
				TextBuffer wrapped = new TextBuffer();
				s(wrapped, length);
				Failure.v(field2, length, 1);
				field2.F(wrapped.M(), wrapped.q());
			}
			else if (publicKeyAlgorithm == 25)
			{
				s(field1, 32);
				length = F(1);
				s(field2, length);
			}
			else if (publicKeyAlgorithm == 26)
			{
				// Algorithm 25 has a 32-byte field1 and 26 a 56-byte one. In both cases field2 is
				// prefixed by its one-byte length, which is not kept.
				s(field1, 56);
				length = F(1);
				s(field2, length);
			}
		}
		
		public override string ToString()
		{
			base.ToString();
			base.M.B("\r\n\tVersion: ");
			base.M.N(GetVersion());
			// Version 3 shows the key id and symmetric algorithm, and other versions show the key
			// version and fingerprint, matching what each version carries on the wire.
			if (GetVersion() == 3)
			{
				base.M.B("\r\n\tKeyId: ");
				CryptoUtil.iS(GetKeyId(), 8, base.M);
			}
			else
			{
				base.M.B("\r\n\tKeyVersion: ");
				base.M.N(keyVersion);
				base.M.B("\r\n\tKeyFingerprint: ");
				CryptoUtil.iS(fingerprint.u(), fingerprint.D(), base.M);
			}
			base.M.B("\r\n\tPublic-key algorithm: ");
			base.M.B(CryptoUtil.NG(GetPublicKeyAlgorithm()));
			if (version == 3)
			{
				base.M.B("\r\n\tSymmetric algorithm: ");
				base.M.B(CryptoUtil.NK(GetSymmetricAlgorithm()));
			}
			if (CryptoUtil.NN(GetPublicKeyAlgorithm()))
			{
				base.M.B("\r\n\tField1: ");
				CryptoUtil.iS(GetField1(), GetField1Length(), base.M);
			}
			else if (GetPublicKeyAlgorithm() == 16 || GetPublicKeyAlgorithm() == 18 || GetPublicKeyAlgorithm() == 25 || GetPublicKeyAlgorithm() == 26)
			{
				base.M.B("\r\n\tField1: ");
				CryptoUtil.iS(GetField1(), GetField1Length(), base.M);
				base.M.B("\r\n\tField2: ");
				CryptoUtil.iS(GetField2(), GetField2Length(), base.M);
			}
			else
			{
				base.M.B("\r\nUnsupported public-key algorithm");
			}
			return base.M.L();
		}
			
		/// <summary>
		/// Wraps with wrap true and unwraps with wrap false; error codes are 123 for wrap and 130
		/// for unwrap. The KDF hash and cipher are the values read at positions 2 and 3 of
		/// kdfParameters. Only ciphers 7, 8 and 9 and hashes 8, 9 and 10 pass.
		/// </summary>
		public static void AesWrapSessionKey(TextBuffer output, bool wrap, byte[] data, EcKeyParameters ownKey, EcKeyParameters peerKey, TextBuffer recipientFingerprint, TextBuffer kdfParameters)
		{
			TextBuffer buffer = new TextBuffer();
			int length = data.Length;
			int errorCode = wrap ? 123 : 130;
			int hashAlgorithm = kdfParameters.JN(2);
			int cipherAlgorithm = kdfParameters.JN(3);
			if (cipherAlgorithm != 7 && cipherAlgorithm != 8 && cipherAlgorithm != 9)
			{
				throw new As4Exception(errorCode, "Unsupported KDF symmetric algorithm.");
			}
			if (hashAlgorithm != 8 && hashAlgorithm != 9 && hashAlgorithm != 10)
			{
				throw new As4Exception(errorCode, "Unsupported KDF Hash algorithm.");
			}
			// The KDF input is built from the peer's curve OID, the algorithm id 18,
			// kdfParameters, a fixed sender label and the recipient fingerprint. Both sides must
			// supply identical values or the keys will differ.
			byte[] curveOid = CryptoUtil.iU(peerKey.fha);
			Failure.t(buffer, curveOid);
			byte[] algorithmId = new byte[1];
			algorithmId[0] = 18;
			byte[] senderLabel = StringHelper.qI("Anonymous Sender    ");
			string hashName = CryptoUtil.NV(hashAlgorithm);
			TextBuffer keyEncryptionKey = new TextBuffer();
			Platform agreement = new Platform();
			agreement.fk(ownKey);
			keyEncryptionKey.E(agreement.j(peerKey, hashName, buffer.M(), algorithmId, kdfParameters.M(), senderLabel, recipientFingerprint.M()));
			keyEncryptionKey.JF(CryptoUtil.ic(cipherAlgorithm) / 8);
			if (wrap)
			{
				// The padding is always 1 to 8 bytes, each equal to the pad count. For example, 35
				// bytes get 5 bytes of value 5 to reach 40, and 40 bytes get a full 8 to reach 48.
				int padding = 8 - length % 8;
				buffer.k(data, length);
				for (int index = 0; index < padding; index++)
				{
					buffer.D((char) padding);
				}
				data = buffer.M();
				length = buffer.q();
			}
			AesCipher aes = new AesCipher();
			TextBuffer result = new TextBuffer();
			try
			{
				if (wrap)
				{
					result.E(aes.r(keyEncryptionKey.M(), data, 0, length));
				}
				else
				{
					result.E(aes.u(keyEncryptionKey.M(), data, 0, length));
				}
			}
			catch (System.Exception)
			{
				// Any cipher exception is replaced with an As4Exception carrying errorCode, so
				// callers see one exception type.
				buffer.v();
				buffer.s("Failed to %s AES cipher", wrap ? "wrap" : "unwrap");
				throw new As4Exception(errorCode, buffer.L());
			}
			int resultLength = result.q();
			if (!wrap)
			{
				// After unwrap, the last byte is the pad count. A result of 8 bytes or fewer, or a
				// pad count over 16 or over the result length, is rejected before the padding is
				// removed. For example, 40 bytes ending in 5 leave 35.
				if (resultLength <= 8 || result.JN(resultLength - 1) > 16 || result.JN(resultLength - 1) > resultLength)
				{
					throw new As4Exception(508, "Invalid padded session key.");
				}
				resultLength -= result.JN(resultLength - 1);
			}
			output.k(result.M(), resultLength);
		}
		
		/// <summary>
		/// Both sides must put the ephemeral public point first. When encrypting, own is the
		/// ephemeral key; when decrypting, peer is. The swapped order below keeps the key material
		/// identical in both directions.
		/// </summary>
		internal static byte[] DeriveSharedSecret(EcKeyParameters ownKey, EcKeyParameters peerKey, byte[] data, bool encrypt)
		{
			Platform agreement = new Platform();
			agreement.fk(ownKey);
			byte[] sharedSecret = agreement.N(peerKey, 99, EmptyArrays.edg, EmptyArrays.edg, EmptyArrays.edg);
			byte[] info;
			int hashAlgorithm, keyLength;
			// The choice follows the peer key's W() and not the algorithm number. The W() branch
			// uses hash 3 and a 16-byte key-encryption key, and the other uses hash 5 and 32
			// bytes.
			if (peerKey.W())
			{
				info = StringHelper.qI("OpenPGP X25519");
				hashAlgorithm = 3;
				keyLength = 16;
			}
			else
			{
				info = StringHelper.qI("OpenPGP X448");
				hashAlgorithm = 5;
				keyLength = 32;
			}
			ByteBuffer keyMaterial = new ByteBuffer();
			if (encrypt)
			{
				keyMaterial.t(ownKey.p);
				keyMaterial.t(peerKey.p);
			}
			else
			{
				keyMaterial.t(peerKey.p);
				keyMaterial.t(ownKey.p);
			}
			keyMaterial.t(sharedSecret);
			AesCipher aes = new AesCipher();
			byte[] keyEncryptionKey;
			try
			{
				keyEncryptionKey = CryptoUtil.i(hashAlgorithm, info, EmptyArrays.edg, keyMaterial.u(), keyLength);
				if (encrypt)
				{
					return aes.r(keyEncryptionKey, data, 0, data.Length);
				}
				return aes.u(keyEncryptionKey, data, 0, data.Length);
			}
			catch (System.Exception ex)
			{
				// Failures during key derivation or the AES step become 123 for encryption and 130
				// for decryption, with the inner exception's text appended.
				if (encrypt)
				{
					throw new As4Exception(123, "Failed to encrypt session key. " + As4Exception.t(ex));
				}
				throw new As4Exception(130, "Failed to decrypt session key. " + As4Exception.t(ex));
			}
		}
	}
}
