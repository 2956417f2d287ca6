/*
 * Defines two packet classes and a subclass: an encrypted session key packet and a public key
 * packet, plus a public subkey packet that only changes the value its constructor passes to L.
 * EncryptedSessionKeyPacket carries a symmetric session key sealed under a public key chosen by
 * algorithm id: 16 uses ElgamalKey, ids accepted by CryptoHelper2.fy use RSAParameters, and 18
 * uses EccKey with a key-wrap step in WrapOrUnwrapSessionKey. PublicKeyPacket holds the key's
 * numeric fields per algorithm id, maps them to and from key objects, and derives a cached
 * fingerprint and key id from its body. Each class reads and writes its fields in one fixed order
 * in ReadBody and WriteBody, and most getters call U() before returning a field.
 */
using System;

using Microsoft.Win32;
using System.Data.Common;
using System.Data.Odbc;
using System.Resources;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows.Forms;

namespace QueryRewriting {
	#region EncryptedSessionKeyPacket

	internal sealed class EncryptedSessionKeyPacket : PacketBase 
	{
		int version;

		int publicKeyAlgorithm;

		byte symmetricAlgorithm;

		/// <summary>
		/// Raw key id bytes. WriteBody writes them through PacketBase.S and ReadBody fills them
		/// through w().
		/// </summary>
		TextBuffer keyId = new TextBuffer();

		/// <summary>
		/// First encrypted field. It holds the RSA ciphertext, the first ElGamal value, or, for id
		/// 18, the sender's ephemeral public point.
		/// </summary>
		TextBuffer encryptedValue1 = new TextBuffer();

		/// <summary>
		/// Second encrypted field. It holds the second ElGamal value or, for id 18, a one-byte
		/// length followed by the wrapped key. EncryptSessionKey leaves it empty for the RSA
		/// branch.
		/// </summary>
		TextBuffer encryptedValue2 = new TextBuffer();

		/// <summary>
		/// Plain session key bytes, without the leading symmetric algorithm byte or the trailing
		/// two checksum bytes that travel with it inside the ciphertext.
		/// </summary>
		UploadStream sessionKey = new UploadStream();

		/// <summary>
		/// Defaults: version 3, public-key algorithm id 1 and symmetric algorithm id 3, until
		/// setters or ReadBody replace them.
		/// </summary>
		public EncryptedSessionKeyPacket()
		{
			this.L(1);

			this.version = 3;
			this.publicKeyAlgorithm = 1;
			this.symmetricAlgorithm = 3;
		}

		public int GetVersion()
		{
			this.U();

			int r = this.version;
			return r;
		}

		public byte[] GetKeyId()
		{
			this.U();

			byte[] r = this.keyId.m();
			return r;
		}

		/// <summary>
		/// DecryptSessionKey uses the same A(bytes, len) call on a buffer to compare a checksum.
		/// Here the key id is rewritten, and A() is called, only when that check fails.
		/// </summary>
		public void SetKeyId(byte[] value, int len)
		{
			if (!this.keyId.A(value, len))
			{
				this.keyId.v(value, len);
				this.A();
			}
		}

		public int GetPublicKeyAlgorithm()
		{
			this.U();

			int r = this.publicKeyAlgorithm;
			return r;
		}

		public void SetPublicKeyAlgorithm(int value)
		{
			if (this.publicKeyAlgorithm != value)
			{
				this.publicKeyAlgorithm = value;
				this.A();
			}
		}

		public byte[] GetEncryptedValue1()
		{
			this.U();

			byte[] r = this.encryptedValue1.m();
			return r;
		}

		public int GetEncryptedValue1Length()
		{
			this.U();

			int r = this.encryptedValue1.K();
			return r;
		}

		/// <summary>
		/// Unlike SetKeyId, this setter rewrites the buffer and calls A() on every call, even if
		/// the bytes are unchanged.
		/// </summary>
		public void SetEncryptedValue1(byte[] value, int len)
		{
			this.encryptedValue1.v(value, len);
			this.A();
		}

		public byte[] GetEncryptedValue2()
		{
			this.U();

			byte[] r = this.encryptedValue2.m();
			return r;
		}

		public int GetEncryptedValue2Length()
		{
			this.U();

			int r = this.encryptedValue2.K();
			return r;
		}

		public void SetEncryptedValue2(byte[] value, int len)
		{
			this.encryptedValue2.v(value, len);
			this.A();
		}

		public byte GetSymmetricAlgorithm()
		{
			byte r = this.symmetricAlgorithm;
			return r;
		}

		public void SetSymmetricAlgorithm(byte value)
		{
			if (this.symmetricAlgorithm != value)
			{
				this.symmetricAlgorithm = value;
				this.A();
			}
		}

		public byte[] GetSessionKeyData()
		{
			byte[] r = this.sessionKey.U();
			return r;
		}

		public int GetSessionKeyDataLength()
		{
			int r = this.sessionKey.c();
			return r;
		}

		/// <summary>
		/// Same pattern as SetKeyId, using the c(bytes, len) check on the stream before rewriting
		/// it with i.
		/// </summary>
		public void SetSessionKeyData(byte[] value, int lenght)
		{
			if (!this.sessionKey.c(value, lenght))
			{
				this.sessionKey.i(value, lenght);
				this.A();
			}
		}

		/// <summary>
		/// Decrypts the encrypted fields with a private key whose type must match the algorithm id.
		/// It then splits the plaintext into algorithm byte, key and checksum, checks the checksum,
		/// and stores the key. Mismatched key types and unknown ids throw 508, and a bad checksum
		/// throws 130.
		/// </summary>
		public void DecryptSessionKey(object privKey, TextBuffer pubInfo, TextBuffer identityInfo)
		{
			TextBuffer sessioKeyData = new TextBuffer();

			int version = this.GetPublicKeyAlgorithm();

			if (version == 16)
			{
				// ElGamal is refused with code 109 when either of these two flags is set, before
				// the key type is even checked.
				if (CryptoHelper2.y() || StringUtil.h)
				{
					throw new InteropException(109, "ElGamal is not a FIPS compliant algorithm.");
				}

				if (!(privKey is ElgamalKey))
				{
					throw new InteropException(508, "Mismatch key and algorithm.");
				}

				ElGamalCipher cipher = (ElGamalCipher)(object)CipherRegistry.m("ElGamal");

				cipher.YG((ElgamalKey)privKey);

				// Both ElGamal values go to YV together, in field order.
				sessioKeyData.A(cipher.YV(new byte[][]
					{
						this.GetEncryptedValue1(),
						this.GetEncryptedValue2()
					}
				));
			}
			else if (CryptoHelper2.fy(version))
			{
				if (!(privKey is System.Security.Cryptography.RSAParameters))
				{
					throw new InteropException(508, "Mismatch key and algorithm.");
				}

				// This branch uses only field 1. Field 2 is ignored.
				BlockCipher cipher = new BlockCipher();

				cipher.b((System.Security.Cryptography.RSAParameters)privKey);

				sessioKeyData.A(cipher.Q(this.GetEncryptedValue1()));
			}
			else if (version == 18)
			{
				if (!(privKey is EccKey))
				{
					throw new InteropException(508, "Mismatch key and algorithm.");
				}

				// Roles are swapped relative to EncryptSessionKey. The recipient's private key
				// goes into the ephemeralKey slot, and a key rebuilt from the sender's ephemeral
				// point in field 1 goes into the fingerKey slot, on the same curve id as the
				// private key.
				EccKey key = (EccKey)privKey;
				EccKey fingerKey = new EccKey();
				fingerKey.fkw = key.fkw;

				// The point in field 1 is decoded in one of two ways depending on Z(). This
				// mirrors how EncryptSessionKey encoded the ephemeral key, choosing
				// CryptoHelper2.S when Z() holds and g(false) otherwise.
				if (fingerKey.Z())
				{
					fingerKey.a = CryptoHelper2.y(this.GetEncryptedValue1());
				}
				else
				{
					fingerKey.c(this.GetEncryptedValue1());
				}

				// The leading length byte of the second field is not part of the wrapped key.
				byte[] wrappedKey = new byte[Math.Max(this.GetEncryptedValue2Length() - 1, 0)];
				if (wrappedKey.Length > 0)
				{
					Array.Copy(this.GetEncryptedValue2(), 1, wrappedKey, 0, wrappedKey.Length);
				}

				EncryptedSessionKeyPacket.WrapOrUnwrapSessionKey(sessioKeyData, false, wrappedKey, key, fingerKey, pubInfo, identityInfo);
			}
			else
			{
				throw new InteropException(508, "Unsupported asymmetric algorithm.");
			}

			// The plaintext must hold at least the algorithm byte and two checksum bytes. Fewer
			// than 3 bytes throws 508 before any of them are read.
			if (sessioKeyData.K() < 3)
			{
				throw new InteropException(508, "Invalid session key data.");
			}

			// Byte 0 of the plaintext sets the symmetric algorithm directly, without going through
			// SetSymmetricAlgorithm.
			this.symmetricAlgorithm = sessioKeyData.m()[0];

			UploadStream encSessionKeyData = new UploadStream();
			UploadStream sessionKeyData2 = new UploadStream();
			TextBuffer checkSum = new TextBuffer();

			// Example with 19 plaintext bytes: this passes offset 17 with length 2 as the stored
			// checksum, and the next line passes offset 1 with length 16 as the key. Byte 0
			// belongs to neither.
			encSessionKeyData.i(sessioKeyData.fO(sessioKeyData.K() - 2), 2);
			sessionKeyData2.i(sessioKeyData.fO(1), sessioKeyData.K() - 3);
			// The checksum is recomputed over the key bytes alone with the same CryptoHelper2.K
			// that EncryptSessionKey uses, and compared with the two stored bytes.
			CryptoHelper2.K(sessionKeyData2.U(), sessionKeyData2.c(), checkSum);

			if (!checkSum.A(encSessionKeyData.U(), encSessionKeyData.c()))
			{
				throw new InteropException(130, "Invalid public key session key.");
			}

			this.sessionKey.i(sessionKeyData2);
		}

		/// <summary>
		/// Builds the plaintext as algorithm byte, session key bytes, then the checksum that
		/// CryptoHelper2.K appends, and encrypts it under the public key for the current algorithm
		/// id. The result is stored in one or both encrypted fields. Setting the session key and
		/// symmetric algorithm must come before this call.
		/// </summary>
		public void EncryptSessionKey(object publicKey, TextBuffer pubInfo, TextBuffer identityInfo)
		{
			TextBuffer sessionKeyData = new TextBuffer();
			sessionKeyData.D(this.GetSymmetricAlgorithm());
			sessionKeyData.Q(this.sessionKey.U(), this.sessionKey.c());
			CryptoHelper2.K(this.sessionKey.U(), this.sessionKey.c(), sessionKeyData);

			int version = this.GetPublicKeyAlgorithm();

			if (version == 16)
			{
				if (CryptoHelper2.y() || StringUtil.h)
				{
					throw new InteropException(109, "ElGamal is not a FIPS compliant algorithm.");
				}

				if (!(publicKey is ElgamalKey))
				{
					throw new InteropException(508, "Mismatch key and algorithm.");
				}

				ElGamalCipher cipher = (ElGamalCipher)(object)CipherRegistry.m("ElGamal");

				cipher.YG((ElgamalKey)publicKey);

				// Ya returns the ciphertext as two arrays, stored in field order.
				// DecryptSessionKey hands them back to YV in that same order.
				byte[][] encDatas = cipher.Ya(sessionKeyData.m());

				this.SetEncryptedValue1(encDatas[0], encDatas[0].Length);
				this.SetEncryptedValue2(encDatas[1], encDatas[1].Length);
			}
			else if (CryptoHelper2.fy(version))
			{
				if (!(publicKey is System.Security.Cryptography.RSAParameters))
				{
					throw new InteropException(508, "Mismatch key and algorithm.");
				}

				BlockCipher cipher = new BlockCipher();

				cipher.b((System.Security.Cryptography.RSAParameters)publicKey);

				TextBuffer encData = new TextBuffer();
				encData.A(cipher.y(sessionKeyData.m()));

				this.SetEncryptedValue1(encData.m(), encData.K());
				// Field 2 is set to zero length, and WriteBody writes only field 1 for this
				// branch.
				this.SetEncryptedValue2(EmptyBytes.D, 0);
			}
			else if (version == 18)
			{
				if (!(publicKey is EccKey))
				{
					throw new InteropException(508, "Mismatch key and algorithm.");
				}

				EccKey fingerKey = (EccKey)publicKey;

				TextBuffer outputSessionKey = new TextBuffer();

				// A fresh ephemeral key is made on the recipient's curve for each encryption. It
				// fills the ephemeralKey slot, and the recipient's public key fills the fingerKey
				// slot.
				EccKey ephemeralKey = BlockCipher.hd(fingerKey.fkw);

				EncryptedSessionKeyPacket.WrapOrUnwrapSessionKey(outputSessionKey, true, sessionKeyData.m(), ephemeralKey, fingerKey, pubInfo, identityInfo);

				byte[] outputEphemeralKey;
				// Encoding follows Z() in the same way DecryptSessionKey decodes it, so both sides
				// must agree on the curve kind.
				if (ephemeralKey.Z())
				{
					outputEphemeralKey = CryptoHelper2.S(ephemeralKey.a);
				}
				else
				{
					outputEphemeralKey = ephemeralKey.g(false);
				}

				this.SetEncryptedValue1(outputEphemeralKey, outputEphemeralKey.Length);

				// sessionKeyData has already been consumed by the wrap, so it is reused to build
				// field 2. The field is one length byte and then the wrapped key, the layout
				// ReadBody stores and DecryptSessionKey skips the first byte of.
				sessionKeyData.i();
				PacketBase.A(sessionKeyData, outputSessionKey.K(), 1);
				sessionKeyData.Q(outputSessionKey.m(), outputSessionKey.K());
				this.SetEncryptedValue2(sessionKeyData.m(), sessionKeyData.K());
			}
			else
			{
				throw new InteropException(508, "Unsupported asymmetric algorithm.");
			}
		}

		/// <summary>
		/// Writes version, key id and public-key algorithm, then the encrypted fields the algorithm
		/// needs. The order must match ReadBody. An empty field 1 throws 113, and an unknown
		/// algorithm id throws 109.
		/// </summary>
		protected internal override void WriteBody(TextBuffer buf)
		{
			PacketBase.A(buf, this.version, 1);
			PacketBase.S(buf, this.keyId.m(), this.keyId.K());
			PacketBase.A(buf, this.publicKeyAlgorithm, 1);


			if (this.encryptedValue1.K() <= 0)
			{
				throw new InteropException(113, CryptoHelper2.rD(113));
			}

			if (CryptoHelper2.fy(this.publicKeyAlgorithm))
			{
				PacketBase.e(buf, this.encryptedValue1.m(), this.encryptedValue1.K());
			}
			else if (this.publicKeyAlgorithm == 16)
			{
				PacketBase.e(buf, this.encryptedValue1.m(), this.encryptedValue1.K());
				PacketBase.e(buf, this.encryptedValue2.m(), this.encryptedValue2.K());
			}
			else if (this.publicKeyAlgorithm == 18)
			{
				PacketBase.e(buf, this.encryptedValue1.m(), this.encryptedValue1.K());
				// Field 2 is written raw because for id 18 it already starts with its own length
				// byte, unlike the other fields written through PacketBase.e.
				buf.Q(this.encryptedValue2.m(), this.encryptedValue2.K());
			}
			else
			{
				TextBuffer msg = new TextBuffer();
				msg.U("Unsupport public-key algorithms: ");
				msg.L(CryptoHelper2.mi(this.publicKeyAlgorithm));
				throw new InteropException(109, msg.L());
			}
		}

		/// <summary>
		/// Reads fields in the same order WriteBody writes them. Only version 3 is accepted, and
		/// any other value throws 108. Both encrypted fields are reset before reading, so an id
		/// outside the three branches leaves them empty.
		/// </summary>
		protected internal override void ReadBody()
		{
			this.version = this.i(1);
			if (this.version != 3)
			{
				throw new InteropException(108, "Unsupport version of Public-Key Encrypted Session Key Packet.");
			}

			this.keyId.i();
			this.w(this.keyId);
			this.publicKeyAlgorithm = this.i(1);
			this.encryptedValue1.i();
			this.encryptedValue2.i();

			if (CryptoHelper2.fy(this.publicKeyAlgorithm))
			{
				this.e(this.encryptedValue1);
			}
			else if (this.publicKeyAlgorithm == 16)
			{
				this.e(this.encryptedValue1);
				this.e(this.encryptedValue2);
			}
			else if (this.publicKeyAlgorithm == 18)
			{
				this.e(this.encryptedValue1);
				// For ECC, the second field is read as a one-byte length followed by that many raw
				// bytes; the length byte is kept in front, as WriteBody writes the field raw.
				int wrappedLength = (int)this.i(1);
				TextBuffer wrapped = new TextBuffer();
				// Example: a length byte of 40 reads 40 bytes here, and field 2 ends up 41 bytes
				// long with the 40 in front.
				this.U(wrapped, wrappedLength);
				PacketBase.A(this.encryptedValue2, wrappedLength, 1);
				this.encryptedValue2.Q(wrapped.m(), wrapped.K());
			}
		}

		/// <summary>
		/// Appends labelled values to jzo after the base ToString has run, and returns its text.
		/// Field 2 is shown only for ids 16 and 18.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			jzo.L("\r\n\tVersion: ");
			jzo.i(this.GetVersion());
			jzo.L("\r\n\tKeyId: ");
			CryptoHelper2.D(this.GetKeyId(), 8, jzo);
			jzo.L("\r\n\tPublic-key algorithm: ");
			jzo.L(CryptoHelper2.mi(this.GetPublicKeyAlgorithm()));
			jzo.L("\r\n\tSymmetric algorithm: ");
			jzo.L(CryptoHelper2.mp(this.GetSymmetricAlgorithm()));

			if (CryptoHelper2.fy(this.GetPublicKeyAlgorithm()))
			{
				jzo.L("\r\n\tField1: ");
				CryptoHelper2.D(this.GetEncryptedValue1(), this.GetEncryptedValue1Length(), jzo);
			}
			else if (this.GetPublicKeyAlgorithm() == 16 || this.GetPublicKeyAlgorithm() == 18)
			{
				jzo.L("\r\n\tField1: ");
				CryptoHelper2.D(this.GetEncryptedValue1(), this.GetEncryptedValue1Length(), jzo);
				jzo.L("\r\n\tField2: ");
				CryptoHelper2.D(this.GetEncryptedValue2(), this.GetEncryptedValue2Length(), jzo);
			}
			else
			{
				jzo.L("\r\nUnsupported public-key algorithm");
			}

			return jzo.L();
		}

		/// <summary>
		/// Derives a key-encryption key from the two EccKey values and the KDF inputs, then
		/// AES-wraps or unwraps encSessionKey with it into outputSessionKey. When outputRequired is
		/// true it pads and wraps; otherwise it unwraps and strips padding. Failures use code 123
		/// when wrapping and 130 when unwrapping, except the padding check, which uses 508.
		/// </summary>
		public static void WrapOrUnwrapSessionKey(TextBuffer outputSessionKey, bool outputRequired, byte[] encSessionKey, EccKey ephemeralKey, EccKey fingerKey, TextBuffer pubInfo, TextBuffer identityInfo)
		{
			TextBuffer keyWrapCombineKey = new TextBuffer();
			int encKeyLength = encSessionKey.Length;
			int errorCode = outputRequired ? 123 : 130;

			// The KDF hash and symmetric choices are read at positions 2 and 3 of identityInfo.
			// Only hash values 8 to 10 and symmetric values 7 to 9 pass the checks below.
			int exchgParameters = (int)identityInfo.fU(2);
			int symParameters = (int)identityInfo.fU(3);

			if (symParameters != 7 && symParameters != 8 && symParameters != 9)
			{
				throw new InteropException(errorCode, "Unsupported KDF symmetric algorithm.");
			}

			if (exchgParameters != 8 && exchgParameters != 9 && exchgParameters != 10)
			{
				throw new InteropException(errorCode, "Unsupported KDF Hash algorithm.");
			}

			// The curve identifier comes from fingerKey, and its bytes in keyWrapCombineKey are an
			// input to the derivation below. That call must read them before the buffer is reused
			// for the padded key.
			byte[] exchgParaCurveOIDS = CryptoHelper2.fK(fingerKey.fkw);
			PacketBase.j(keyWrapCombineKey, exchgParaCurveOIDS);

			byte[] protocolType = new byte[1];
			// The same value 18 used as the public-key algorithm id for this branch is passed as a
			// KDF input.
			protocolType[0] = 18;

			byte[] userKeyingMaterial = StringHelper2.iX("Anonymous Sender    ");

			string hashAlgm = CryptoHelper2.mm(exchgParameters);

			TextBuffer kek = new TextBuffer();

			BlockCipher ellipticEC = new BlockCipher();
			// The ephemeralKey slot is loaded into the agreement object, and fingerKey is the
			// other party. The caller decides which one is private, as EncryptSessionKey and
			// DecryptSessionKey do in opposite ways.
			ellipticEC.hU(ephemeralKey);

			kek.A(ellipticEC.m(fingerKey, hashAlgm, keyWrapCombineKey.m(), protocolType, identityInfo.m(), userKeyingMaterial, pubInfo.m()));
			// The derived bytes are cut to the symmetric key size. Dividing by 8 treats the fL
			// result as bits, so 256 would give 32 bytes.
			kek.fA(CryptoHelper2.fL(symParameters) / 8);

			if (outputRequired)
			{
				// There is always at least one pad byte. For 19 bytes, 8 - 3 = 5 pad bytes of
				// value 5 give 24. For 16 bytes, a whole block of eight 8s gives 24.
				int paddingLength = 8 - encKeyLength % 8;

				keyWrapCombineKey.v(encSessionKey, encKeyLength);

				for (int i = 0; i < paddingLength; i++)
				{
					keyWrapCombineKey.S((char)paddingLength);
				}

				encSessionKey = keyWrapCombineKey.m();
				encKeyLength = keyWrapCombineKey.K();
			}

			AesKeyUnwrapper cipher = new AesKeyUnwrapper();
			TextBuffer sk = new TextBuffer();

			try
			{
				if (outputRequired)
				{
					sk.A(cipher.m(kek.m(), encSessionKey, 0, encKeyLength));
				}
				else
				{
					sk.A(cipher.j(kek.m(), encSessionKey, 0, encKeyLength));
				}
			}
			catch (Exception)
			{
				keyWrapCombineKey.i();
				keyWrapCombineKey.e("Failed to %s AES cipher", new object[] { outputRequired ? "wrap" : "unwrap" });

				throw new InteropException(errorCode, keyWrapCombineKey.L());
			}

			int skLength = sk.K();

			if (!outputRequired)
			{
				// PKCS#7 
				if (skLength > 8 && sk.fU(skLength - 1) <= 16 && sk.fU(skLength - 1) <= skLength)
				{
					skLength -= (int)sk.fU(skLength - 1);
				}
				else
				{
					throw new InteropException(508, "Invalid padded session key.");
				}
			}

			outputSessionKey.v(sk.m(), skLength);
		}
	}
	#endregion 
	#region PublicKeyPacket

	/// <summary>
	/// Public key packet body: version, creation time, expire days for versions 2 and 3, algorithm
	/// id, then that algorithm's fields. Only the fields for the current Algorithm are written or
	/// read. The fingerprint is computed from the body on demand and cached.
	/// </summary>
	class PublicKeyPacket : PacketBase
	{
		int version;

		long creationTime;

		/// <summary>
		/// Written and read only for versions 2 and 3, and zero otherwise.
		/// </summary>
		int expireDays = 0;

		protected internal TextBuffer Modulus = new TextBuffer();

		protected internal TextBuffer Exponent = new TextBuffer();

		protected internal TextBuffer PrimeP = new TextBuffer();

		protected internal TextBuffer PrimeQ = new TextBuffer();

		protected internal TextBuffer Generator = new TextBuffer();

		protected internal TextBuffer PublicValue = new TextBuffer();

		/// <summary>
		/// Algorithm id selecting which fields are used. Ids 1 to 3 use Modulus and Exponent, 17
		/// uses P, Q, G and Y, 16 uses P, G and Y, and 18, 19 and 22 use CurveId and EcPoint.
		/// </summary>
		protected internal byte Algorithm = (byte)1;

		/// <summary>
		/// Set from the curve identifier in ReadBody or SetKeyMaterial. It stays -1 for non-EC
		/// keys.
		/// </summary>
		protected internal int CurveId = -1;

		protected internal TextBuffer EcPoint = new TextBuffer();

		/// <summary>
		/// Only used with algorithm 18. It holds four bytes including the leading length byte, and
		/// WriteBody writes them raw.
		/// </summary>
		protected internal TextBuffer KdfParams = new TextBuffer();

		/// <summary>
		/// Cached fingerprint bytes. WriteFingerprint fills them lazily, and AssignFrom and
		/// CopyFieldsFrom copy them over.
		/// </summary>
		UploadStream fingerprint = new UploadStream();

		/// <summary>
		/// Defaults to version 4 with the creation time from CryptoHelper2.D and algorithm 1.
		/// </summary>
		public PublicKeyPacket()
		{
			this.L(6);
			this.version = 4;
			this.creationTime = CryptoHelper2.D();
		}

		public int GetVersion()
		{
			this.U();

			int r = this.version;
			return r;
		}

		public long GetCreationTime()
		{
			this.U();

			long r = this.creationTime;
			return r;
		}

		public int GetExpireDays()
		{
			this.U();

			int r = this.expireDays;
			return r;
		}

		public byte GetAlgorithm()
		{
			this.U();

			byte r = this.Algorithm;
			return r;
		}

		public void SetAlgorithm(byte value)
		{
			if (this.Algorithm != value)
			{
				this.Algorithm = value;
				this.A();
			}
		}

		public byte[] GetModulus()
		{
			this.U();

			byte[] r = this.Modulus.m();
			return r;
		}

		public int GetModulusLength()
		{
			this.U();

			int r = this.Modulus.K();
			return r;
		}

		public void SetModulus(byte[] value, int len)
		{
			this.Modulus.v(value, len);
			this.A();
		}

		public byte[] GetExponent()
		{
			this.U();

			byte[] r = this.Exponent.m();
			return r;
		}

		public int GetExponentLength()
		{
			this.U();

			int r = this.Exponent.K();
			return r;
		}

		public void SetExponent(byte[] value, int len)
		{
			this.Exponent.v(value, len);
			this.A();
		}

		public byte[] GetPrimeP()
		{
			this.U();

			byte[] r = this.PrimeP.m();
			return r;
		}

		public int GetPrimePLength()
		{
			this.U();

			int r = this.PrimeP.K();
			return r;
		}

		public void SetPrimeP(byte[] value, int len)
		{
			this.PrimeP.v(value, len);
			this.A();
		}

		public byte[] GetPrimeQ()
		{
			this.U();

			byte[] r = this.PrimeQ.m();
			return r;
		}

		public int GetPrimeQLength()
		{
			this.U();

			int r = this.PrimeQ.K();
			return r;
		}

		public void SetPrimeQ(byte[] value, int len)
		{
			this.PrimeQ.v(value, len);
			this.A();
		}

		public byte[] GetGenerator()
		{
			this.U();

			byte[] r = this.Generator.m();
			return r;
		}

		public int GetGeneratorLength()
		{
			this.U();

			int r = this.Generator.K();
			return r;
		}

		public void SetGenerator(byte[] value, int len)
		{
			this.Generator.v(value, len);
			this.A();
		}

		public byte[] GetPublicValue()
		{
			this.U();

			byte[] r = this.PublicValue.m();
			return r;
		}

		public int GetPublicValueLength()
		{
			this.U();

			int r = this.PublicValue.K();
			return r;
		}

		public void SetPublicValue(byte[] value, int len)
		{
			this.PublicValue.v(value, len);
			this.A();
		}

		public int GetCurveId()
		{
			this.U();

			int r = this.CurveId;
			return r;
		}

		public void SetCurveId(int value)
		{
			this.CurveId = value;
			this.A();
		}

		public byte[] GetEcPoint()
		{
			this.U();

			byte[] r = this.EcPoint.m();
			return r;
		}

		public int GetEcPointLength()
		{
			this.U();

			int r = this.EcPoint.K();
			return r;
		}

		public void SetEcPoint(byte[] value, int len)
		{
			this.EcPoint.v(value, len);
			this.A();
		}

		public byte[] GetKdfParams()
		{
			this.U();

			byte[] r = this.KdfParams.m();
			return r;
		}

		public int GetKdfParamsLength()
		{
			this.U();

			int r = this.KdfParams.K();
			return r;
		}

		/// <summary>
		/// The fingerprint hashes this many body bytes for version 4. Overrides change what is
		/// hashed.
		/// </summary>
		public virtual int GetBodyLength()
		{
			int r = base.m();
			return r;
		}

		/// <summary>
		/// Builds a key object from the stored fields by algorithm id. RSA ids give RSAParameters
		/// with only modulus and exponent, and the EC ids give an EccKey on CurveId. Versions other
		/// than 2 to 4 throw 108, unknown ids throw 109, and ElGamal throws 109 when StringUtil.h
		/// is set.
		/// </summary>
		public object GetKeyMaterial()
		{
			this.ValidateVersion(this.GetVersion());

			object r;

			switch (this.GetAlgorithm())
			{
				case 1:
				case 2:
				case 3:
					r = new System.Security.Cryptography.RSAParameters() { Modulus = this.GetModulus(), Exponent = this.GetExponent() };

					break;
				case 17:
					r = new System.Security.Cryptography.DSAParameters() { Y = this.GetPublicValue(), P = this.GetPrimeP(), G = this.GetGenerator(), Q = this.GetPrimeQ() };

					break;
				case 16:
					if (StringUtil.h)
					{
						throw new InteropException(109, "ElGamal is not a FIPS compliant algorithm.");
					}

					ElgamalKey elgamalKey = new ElgamalKey();

					elgamalKey.a = this.GetPrimeP();
					elgamalKey.h = this.GetGenerator();
					elgamalKey.y = this.GetPublicValue();

					r = elgamalKey;

					break;
				case 18:
				case 19:
				case 22:
					EccKey ecKey = new EccKey();

					ecKey.fkw = this.GetCurveId();

					// The point is decoded one of two ways depending on WO() for the curve. This
					// matches the two encodings SetKeyMaterial chooses between.
					if (ecKey.WO())
					{
						ecKey.a = CryptoHelper2.y(this.GetEcPoint());
					}
					else
					{
						ecKey.c(this.GetEcPoint());
					}

					r = ecKey;
					break;
				default:
					TextBuffer msg = new TextBuffer();
					msg.U("Unsupport public-key algorithms: ");
					msg.L(CryptoHelper2.mi(this.GetAlgorithm()));

					throw new InteropException(109, msg.L());
			}

			return r;
		}

		/// <summary>
		/// Stores a key object's public fields and sets Algorithm from the key's type. RSA keys
		/// always get id 1, even if the packet was read with 2 or 3. An unrecognized key type
		/// throws 109, with a message naming the current Algorithm rather than the key.
		/// </summary>
		public virtual void SetKeyMaterial(object key)
		{
			if (key is System.Security.Cryptography.RSAParameters)
			{
				System.Security.Cryptography.RSAParameters rsaKey = (System.Security.Cryptography.RSAParameters)key;

				// Leading zero bytes are removed one at a time: {0x00, 0xC3, ...} becomes {0xC3,
				// ...}. RSAParameters is a struct, so only the local copy's Modulus is replaced
				// and the caller's value keeps its array.
				while (rsaKey.Modulus[0] == 0)
				{
					byte[] newN = new byte[rsaKey.Modulus.Length - 1];
					ArrayHelper.L(rsaKey.Modulus, 1, newN, 0, newN.Length);

					rsaKey.Modulus = newN;
				}

				this.SetModulus(rsaKey.Modulus, rsaKey.Modulus.Length);
				this.SetExponent(rsaKey.Exponent, rsaKey.Exponent.Length);
				this.SetAlgorithm((byte)1);
			}
			else if (key is System.Security.Cryptography.DSAParameters)
			{
				System.Security.Cryptography.DSAParameters dsaKey = (System.Security.Cryptography.DSAParameters)key;

				this.SetPublicValue(dsaKey.Y, dsaKey.Y.Length);
				this.SetPrimeP(dsaKey.P, dsaKey.P.Length);
				this.SetGenerator(dsaKey.G, dsaKey.G.Length);
				this.SetPrimeQ(dsaKey.Q, dsaKey.Q.Length);

				this.SetAlgorithm((byte)17);
			}
			else if (key is ElgamalKey)
			{
				if (StringUtil.h)
				{
					throw new InteropException(109, "ElGamal is not a FIPS compliant algorithm.");
				}

				ElgamalKey elgamalKey = (ElgamalKey)key;

				this.SetPrimeP(elgamalKey.a, elgamalKey.a.Length);
				this.SetGenerator(elgamalKey.h, elgamalKey.h.Length);
				this.SetPublicValue(elgamalKey.y, elgamalKey.y.Length);

				this.SetAlgorithm((byte)16);
			}
			else if (key is EccKey)
			{
				EccKey ecKey = (EccKey)key;

				// Keys where Wb() or Z() holds are stored through S(a) and get algorithm id 18 or
				// 22, while the others store a curve id and an encoded point under id 19. Both
				// branches store the curve id.
				if (ecKey.Wb() || ecKey.Z())
				{
					this.SetCurveId(ecKey.fkw);
					byte[] encQ = CryptoHelper2.S(ecKey.a);
					this.SetEcPoint(encQ, encQ.Length);
					this.SetAlgorithm(ecKey.Z() ? (byte)18 : (byte)22);
				}
				else
				{
					this.SetCurveId(ecKey.fkw);
					byte[] encQ = ecKey.g(false);
					this.SetEcPoint(encQ, encQ.Length);
					this.SetAlgorithm((byte)19);
				}
			}
			else
			{
				TextBuffer msg = new TextBuffer();
				msg.U("Unsupport public-key algorithms: ");
				msg.L(CryptoHelper2.mi(this.GetAlgorithm()));

				throw new InteropException(109, msg.L());
			}
		}

		/// <summary>
		/// Writes an 8-byte key id. For version 4 these 8 bytes are taken from the fingerprint,
		/// with first.K() - 8 passed to fy before them. For versions 2 and 3 they are the modulus's
		/// final 8 bytes, starting at its length minus 8.
		/// </summary>
		public void WriteKeyId(TextBuffer buf)
		{
			this.ValidateVersion(this.GetVersion());

			if (this.GetVersion() == 4)
			{
				TextBuffer first = new TextBuffer();

				this.WriteFingerprint(first);
				first.fy(first.K() - 8);

				buf.Q(first.m(), 8);
			}
			else
			{
				this.U();
				buf.Q(this.Modulus.fO(this.Modulus.K() - 8), 8);
			}
		}

		/// <summary>
		/// Writes the key object to a buffer and hands alias, the key data with ".key" appended and
		/// vValue to CryptoHelper2.O.
		/// </summary>
		public void WriteKeyFile(string alias, TextBuffer vValue)
		{
			TextBuffer file = new TextBuffer();
			this.WriteKeyData(file);
			file.L(".key");

			CryptoHelper2.O(alias, file.L(), vValue);
		}

		public void WriteKeyData(TextBuffer stream)
		{
			object key = this.GetKeyMaterial();
			KeyWriter.P(key, stream);
		}

		/// <summary>
		/// Appends the fingerprint to vValue. It is recomputed only when the cache is empty or
		/// base.D() is true; otherwise the cached bytes are reused. Version 4 hashes 0x99, a 2-byte
		/// body length and the body. Versions 2 and 3 hash modulus then exponent, with a different
		/// digest chosen by CryptoHelper2.w.
		/// </summary>
		public void WriteFingerprint(TextBuffer vValue)
		{
			this.ValidateVersion(this.GetVersion());

			if (this.fingerprint.c() <= 0 || base.D())
			{
				TextBuffer fingerPrintStr = new TextBuffer();

				if (this.GetVersion() == 4)
				{
					fingerPrintStr.D(0x99);
					PacketBase.A(fingerPrintStr, this.GetBodyLength(), 2);
				}

				BlockCipher finger = CryptoHelper2.w(this.GetVersion() == 4 ? 2 : 1);

				try
				{
					if (this.GetVersion() == 4)
					{
						fingerPrintStr.Q(base.L(), this.GetBodyLength());
					}
					else if (this.GetVersion() == 2 || this.GetVersion() == 3)
					{
						fingerPrintStr.Q(this.GetModulus(), this.GetModulusLength());
						fingerPrintStr.Q(this.GetExponent(), this.GetExponentLength());
					}

					CryptoHelper2.m(finger, fingerPrintStr.m(), fingerPrintStr.K());
					CryptoHelper2.e(finger, this.fingerprint);
				}
				catch (System.Security.Cryptography.CryptographicException x)
				{
					throw new InteropException(x);
				}
			}
			vValue.Q(this.fingerprint.U(), this.fingerprint.c());
		}

		/// <summary>
		/// Versions 2, 3 and 4 are the only ones allowed. Any other throws 108 with the version in
		/// the message.
		/// </summary>
		void ValidateVersion(int ver)
		{
			if (ver != 2 && ver != 3 && ver != 4)
			{
				TextBuffer msg = new TextBuffer();
				msg.U("Do not support version ");
				msg.i(ver);
				msg.L(" public key or public-subkey packet");

				throw new InteropException(108, msg.L());
			}
		}

		/// <summary>
		/// Field order per algorithm must match ReadBody exactly: P, Q, G, Y for 17, and P, G, Y
		/// for 16. An unknown Algorithm throws 109 here, although ReadBody accepts it silently.
		/// </summary>
		protected internal override void WriteBody(TextBuffer buf)
		{
			this.ValidateVersion(this.version);

			PacketBase.A(buf, this.version, 1);
			PacketBase.T(buf, this.creationTime);

			if (this.version == 2 || this.version == 3)
			{
				// Versions 2 and 3 write the expire-days field, matching what ReadBody reads
				// for those versions.
				PacketBase.A(buf, this.expireDays, 2);
			}

			PacketBase.A(buf, (int)this.Algorithm, 1);

			switch (this.Algorithm)
			{
				case 1:
				case 2:
				case 3:
					PacketBase.e(buf, this.Modulus.m(), this.Modulus.K());
					PacketBase.e(buf, this.Exponent.m(), this.Exponent.K());
					break;
				case 17:
					PacketBase.e(buf, this.PrimeP.m(), this.PrimeP.K());
					PacketBase.e(buf, this.PrimeQ.m(), this.PrimeQ.K());
					PacketBase.e(buf, this.Generator.m(), this.Generator.K());
					PacketBase.e(buf, this.PublicValue.m(), this.PublicValue.K());
					break;
				case 16:
					PacketBase.e(buf, this.PrimeP.m(), this.PrimeP.K());
					PacketBase.e(buf, this.Generator.m(), this.Generator.K());
					PacketBase.e(buf, this.PublicValue.m(), this.PublicValue.K());
					break;
				case 18:
				case 19:
				case 22:
					byte[] exchParam = CryptoHelper2.fK(this.GetCurveId());

					PacketBase.j(buf, exchParam);

					PacketBase.e(buf, this.EcPoint.m(), this.EcPoint.K());

					// For id 18 the four KDF bytes follow the point. If KdfParams is not exactly 4
					// bytes long, a fixed four-byte default is written in its place.
					if (this.Algorithm == 18)
					{
						if (this.KdfParams.K() == 4)
						{
							buf.Q(this.KdfParams.m(), 4);
						}
						else
						{
							buf.Q(new byte[4]
							{
								3,
								1,
								8,
								9
							}, 4);
						}
					}

					break;
				default:
					TextBuffer msg = new TextBuffer();
					msg.L("Unsupport public-key algorithms: ");
					msg.L(CryptoHelper2.mi(this.Algorithm));
					throw new InteropException(109, msg.L());
			}
		}

		/// <summary>
		/// Mirrors WriteBody. The version is checked before anything else is read. An unknown
		/// algorithm id reads no key fields and leaves the previous ones in place.
		/// </summary>
		protected internal override void ReadBody()
		{
			this.version = this.i(1);
			this.ValidateVersion(this.version);
			this.creationTime = this.re();

			if (this.version == 2 || this.version == 3)
			{
				this.expireDays = this.i(2);
			}

			this.Algorithm = (byte)(this.i(1));

			switch (this.Algorithm)
			{
				case 1:
				case 2:
				case 3:

					this.Modulus.i();
					this.Exponent.i();
					this.e(this.Modulus);
					this.e(this.Exponent);
					break;
				case 17:
					this.PrimeP.i();
					this.PrimeQ.i();
					this.Generator.i();
					this.PublicValue.i();
					this.e(this.PrimeP);
					this.e(this.PrimeQ);
					this.e(this.Generator);
					this.e(this.PublicValue);
					break;
				case 16:
					this.PrimeP.i();
					this.Generator.i();
					this.PublicValue.i();
					this.e(this.PrimeP);
					this.e(this.Generator);
					this.e(this.PublicValue);
					break;
				case 18:
				case 19:
				case 22:
					TextBuffer param1 = new TextBuffer();

					this.EcPoint.i();

					// The curve identifier is read into param1 before the point, matching the
					// write order, and is then turned into CurveId.
					base.K(param1);
					this.e(this.EcPoint);

					this.CurveId = CryptoHelper2.fi(param1.m());

					if (this.Algorithm == 18)
					{
						// The length byte is kept as the first byte of KdfParams, so only a length
						// of 3 passes the 4-byte check: 1 + 3 = 4.
						int len = this.i(1);

						this.KdfParams.i();
						this.KdfParams.S((char)len);

						this.U(this.KdfParams, len);

						if (this.KdfParams.K() != 4)
						{
							throw new InteropException(145, "Invalid KDF parameters.");
						}
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Computes the key id and fingerprint while building the text, so a key with an
		/// unsupported version throws here through ValidateVersion.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			jzo.L("\r\n\tKeyId: ");

			TextBuffer k = new TextBuffer();

			this.WriteKeyId(k);
			CryptoHelper2.D(k.m(), k.K(), jzo);
			jzo.L("\r\n\tFingerPrint: ");

			k.i();

			this.WriteFingerprint(k);
			CryptoHelper2.D(k.m(), k.K(), jzo);
			jzo.L("\r\n\tVersion: ");
			jzo.i(this.GetVersion());
			jzo.L("\r\n\tCreated Time: ");
			CryptoHelper2.S(this.GetCreationTime(), "dd-MMM-yyyy HH:mm:ss", jzo);

			if (this.GetVersion() == 2 || this.GetVersion() == 3)
			{
				jzo.L("\r\n\tExpire Days: ");
				jzo.i(this.GetExpireDays());
			}

			jzo.L("\r\n\tAlgorithm: ");
			jzo.L(CryptoHelper2.mi(this.GetAlgorithm()));

			switch (this.GetAlgorithm())
			{
				case 1:
				case 2:
				case 3:
					jzo.L("\r\n\tn: ");
					CryptoHelper2.D(this.GetModulus(), this.GetModulusLength(), jzo);
					jzo.L("\r\n\te: ");
					CryptoHelper2.D(this.GetExponent(), this.GetExponentLength(), jzo);
					break;
				case 17:
					jzo.L("\r\n\tp: ");
					CryptoHelper2.D(this.GetPrimeP(), this.GetPrimePLength(), jzo);
					jzo.L("\r\n\tq: ");
					CryptoHelper2.D(this.GetPrimeQ(), this.GetPrimeQLength(), jzo);
					jzo.L("\r\n\tg: ");
					CryptoHelper2.D(this.GetGenerator(), this.GetGeneratorLength(), jzo);
					jzo.L("\r\n\ty: ");
					CryptoHelper2.D(this.GetPublicValue(), this.GetPublicValueLength(), jzo);
					break;
				case 16:
					jzo.L("\r\n\tp: ");
					CryptoHelper2.D(this.GetPrimeP(), this.GetPrimePLength(), jzo);
					jzo.L("\r\n\tg: ");
					CryptoHelper2.D(this.GetGenerator(), this.GetGeneratorLength(), jzo);
					jzo.L("\r\n\ty: ");
					CryptoHelper2.D(this.GetPublicValue(), this.GetPublicValueLength(), jzo);
					break;
				case 18:
				case 19:
				case 22:
					jzo.L("\r\n\tCurve name: ");
					jzo.L(CryptoHelper2.fD(this.GetCurveId()));
					jzo.L("\r\n\tEC point: ");
					CryptoHelper2.D(this.GetEcPoint(), this.GetEcPointLength(), jzo);
					break;
				default:
					jzo.L("\r\n\tUnsupported public-key algorithm");
					break;
			}

			string r = jzo.L();

			return r;
		}

		/// <summary>
		/// Copies every field, including the cached fingerprint, from another packet after calling
		/// n. When vValue.K() is 7 or 5, n receives vValue's body length; otherwise it receives -1.
		/// </summary>
		public void AssignFrom(PublicKeyPacket vValue)
		{
			if (vValue.K() == 7 || vValue.K() == 5)
			{
				this.n(vValue, vValue.GetBodyLength());
			}
			else
			{
				this.n(vValue, -1);
			}

			this.version = vValue.version;
			this.creationTime = vValue.creationTime;
			this.expireDays = vValue.expireDays;
			this.Algorithm = vValue.Algorithm;

			this.fingerprint.i(vValue.fingerprint);
			this.Modulus.rD(vValue.Modulus);
			this.Exponent.rD(vValue.Exponent);
			this.PrimeP.rD(vValue.PrimeP);
			this.PrimeQ.rD(vValue.PrimeQ);
			this.Generator.rD(vValue.Generator);
			this.PublicValue.rD(vValue.PublicValue);
			this.CurveId = vValue.CurveId;
			this.EcPoint.rD(vValue.EcPoint);
			this.KdfParams.rD(vValue.KdfParams);
		}

		/// <summary>
		/// Copies the same field set as AssignFrom, but calls y(vValue) first instead of n.
		/// </summary>
		public virtual void CopyFieldsFrom(PublicKeyPacket vValue)
		{
			this.y(vValue);

			this.version = vValue.version;
			this.creationTime = vValue.creationTime;
			this.expireDays = vValue.expireDays;
			this.Algorithm = vValue.Algorithm;

			this.fingerprint.i(vValue.fingerprint);
			this.Modulus.rD(vValue.Modulus);
			this.Exponent.rD(vValue.Exponent);
			this.PrimeP.rD(vValue.PrimeP);
			this.PrimeQ.rD(vValue.PrimeQ);
			this.Generator.rD(vValue.Generator);
			this.PublicValue.rD(vValue.PublicValue);
			this.CurveId = vValue.CurveId;
			this.EcPoint.rD(vValue.EcPoint);
			this.KdfParams.rD(vValue.KdfParams);
		}
	}
	#endregion 
	#region PublicSubkeyPacket

	internal sealed class PublicSubkeyPacket : PublicKeyPacket 
	{
		/// <summary>
		/// Runs after the PublicKeyPacket constructor, which has already called L(6) and set
		/// version 4 and the creation time. This call to L passes 14 afterwards.
		/// </summary>
		public PublicSubkeyPacket()
		{
			base.L(14);
		}
	}
	#endregion 
}
