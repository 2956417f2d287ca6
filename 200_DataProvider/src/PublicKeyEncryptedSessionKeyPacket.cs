/*
 * Builds, parses and writes a packet that carries a session key encrypted to one recipient's
 * public key, which an 8-byte key id names. EncryptSessionKey packs the symmetric algorithm byte,
 * the session key and a checksum. It encrypts them with ElGamal (16), an RSA algorithm or
 * algorithm 18, and stores the output in fields A and B, which WriteBody then writes out.
 * OnBodyComplete reads the same layout back. DecryptSessionKey reverses the encryption, checks the
 * checksum and fills the session key and symmetric algorithm. For algorithm 18 both directions go
 * through AesKeyWrap, and field B holds a one-byte length followed by the wrapped key.
 */
using System;
using System.Security.Cryptography;

namespace DataProvider
{
	internal sealed class PublicKeyEncryptedSessionKeyPacket : PacketBase
	{
		private int version;
		private int publicKeyAlgorithm;
		private byte symmetricAlgorithm;
		private TextBuilder keyId = new TextBuilder();
		/// <summary>
		/// Field A holds the single RSA result, the first ElGamal value, or the ephemeral public
		/// point for algorithm 18. Field B holds the second ElGamal value, is emptied for RSA, and
		/// for algorithm 18 holds a length byte followed by the wrapped key.
		/// </summary>
		private TextBuilder encryptedDataA = new TextBuilder();
		private TextBuilder encryptedDataB = new TextBuilder();
		/// <summary>
		/// Plain session key bytes, without the algorithm byte or the checksum; SetSessionKeyData
		/// or DecryptSessionKey fills them, and EncryptSessionKey reads them.
		/// </summary>
		private TextBuffer sessionKey = new TextBuffer();

		public PublicKeyEncryptedSessionKeyPacket()
		{
			// Version 3, public-key algorithm 1 and symmetric algorithm 3 stay in place until a
			// setter or OnBodyComplete changes them.
			SetTag(1);
			version = 3;
			publicKeyAlgorithm = 1;
			symmetricAlgorithm = 3;
		}

		public int GetVersion()
		{
			CompletePacket();
			int a = version;
			return a;
		}

		/// <summary>
		/// This public BeginWrite returns the key id, so the setters reach the base method of the
		/// same name through base.BeginWrite.
		/// </summary>
		public byte[] BeginWrite()
		{
			CompletePacket();
			byte[] a = keyId.GetBytes();
			return a;
		}

		public void SetKeyId(byte[] a, int n)
		{
			// Only a different key id is stored and passed on to base.BeginWrite; setting the same
			// bytes again leaves the packet unchanged.
			bool ui_byte = keyId.BytesEqual(a,  n);
			if (!ui_byte)
			{
				keyId.SetBytes(a, n);
				base.BeginWrite();
			}
			return;
		}

		public int IsSubpacket()
		{
			CompletePacket();
			int a = publicKeyAlgorithm;
			return a;
		}

		public void SetPublicKeyAlgorithm(int a)
		{
			if (publicKeyAlgorithm != a)
			{
				publicKeyAlgorithm = a;
				base.BeginWrite();
			}
			return;
		}

		public byte[] IsWriting()
		{
			CompletePacket();
			byte[] a = encryptedDataA.GetBytes();
			return a;
		}

		public int GetText()
		{
			CompletePacket();
			int a = encryptedDataA.Length();
			return a;
		}

		public void SetEncryptedDataA(byte[] a, int n)
		{
			encryptedDataA.SetBytes(a, n);
			base.BeginWrite();
			return;
		}

		public byte[] GetEncryptedDataB()
		{
			CompletePacket();
			byte[] a = encryptedDataB.GetBytes();
			return a;
		}

		public int IsEnabled()
		{
			CompletePacket();
			int a = encryptedDataB.Length();
			return a;
		}

		public void SetEncryptedDataB(byte[] a, int n)
		{
			encryptedDataB.SetBytes(a, n);
			base.BeginWrite();
			return;
		}

		/// <summary>
		/// Unlike most getters here, this one and the session key getters read their field without
		/// calling CompletePacket first.
		/// </summary>
		public byte Reset()
		{
			byte a = symmetricAlgorithm;
			return a;
		}

		public void SetSymmetricAlgorithm(byte a)
		{
			if (symmetricAlgorithm != a)
			{
				symmetricAlgorithm = a;
				base.BeginWrite();
			}
			return;
		}

		public byte[] GetSessionKeyData()
		{
			byte[] a = sessionKey.GetBytes();
			return a;
		}

		public int GetSessionKeyLength()
		{
			int a = sessionKey.Length();
			return a;
		}

		public void SetSessionKeyData(byte[] a, int n)
		{
			// An equal key is ignored; otherwise a fresh buffer replaces the old one, so earlier
			// bytes do not linger.
			bool ui_byte = sessionKey.HasBytes(a, n);
			if (!ui_byte)
			{
				sessionKey = new TextBuffer();
				sessionKey.AppendPrefix(a, n);
				base.BeginWrite();
			}
			return;
		}

		/// <summary>
		/// a is the recipient's private key object, and its type must match the algorithm; n and t
		/// are used only for algorithm 18, where they are passed through to AesKeyWrap.
		/// </summary>
		public void DecryptSessionKey(object a, TextBuilder n, TextBuilder t)
		{
			TextBuilder w = new TextBuilder();
			// For ElGamal both fields are decrypted together; FIPS mode rejects the algorithm
			// before the key type is checked.
			if (IsSubpacket() == 16)
			{
				if (PgpUtility.IsFipsMode() || ByteConstants.FipsEnforced)
				{
					throw new ArchiveException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				if (!(a is ElGamalKeyParameters))
				{
					throw new ArchiveException(508, "Mismatch key and algorithm.");
				}
				ElGamalBase aa = (ElGamalBase)ArrayUtil.CreateAlgorithm("ElGamal");
				aa.ImportParameters((ElGamalKeyParameters)a);
				w.AppendArray(aa.DecryptData(new byte[][]{IsWriting(), GetEncryptedDataB()}));
			}
			else
			{
				if (PgpUtility.IsRsaAlgorithm(IsSubpacket()))
				{
					if (!(a is RSAParameters))
					{
						throw new ArchiveException(508, "Mismatch key and algorithm.");
					}
					CryptoFacade ab = new CryptoFacade();
					ab.ImportRsaParameters((System.Security.Cryptography.RSAParameters)a);
					w.AppendArray(ab.RsaDecrypt(IsWriting()));
				}
				else
				{
					if (IsSubpacket() == 18)
					{
						if (!(a is EccKeyBlob))
						{
							throw new ArchiveException(508, "Mismatch key and algorithm.");
						}
						EccKeyBlob ac = (EccKeyBlob)a;
						// A fresh blob on the recipient's curve takes the ephemeral point from
						// field A: decoded as an encoded point for X25519, imported as a raw point
						// otherwise.
						EccKeyBlob ae = new EccKeyBlob();
						ae.CurveId = ac.CurveId;
						if (ae.IsX25519())
						{
							ae.EdPoint = PgpUtility.DecodeEdPoint(IsWriting());
						}
						else
						{
							ae.ImportPoint(IsWriting());
						}
						// The wrapped key in field B, after its leading length byte, is unwrapped
						// with the recipient's private key and the ephemeral public point.
						byte[] wrappedKey = new byte[Math.Max(IsEnabled() - 1, 0)];
						if (wrappedKey.Length > 0)
						{
							Array.Copy(GetEncryptedDataB(), 1, wrappedKey, 0, wrappedKey.Length);
						}
						// Unwrapping uses the recipient's key as its own side and the ephemeral
						// point as the peer; EncryptSessionKey uses the reverse pairing, so both
						// sides derive the same key.
						AesKeyWrap(w, false, wrappedKey, ac, ae, n, t);
					}
					else
					{
						throw new ArchiveException(508, "Unsupported asymmetric algorithm.");
					}
				}
			}
			// The plaintext must hold at least the algorithm byte and a two-byte checksum. In a
			// 19-byte result, byte 0 is the symmetric algorithm, bytes 1 to 16 are a 16-byte key
			// and bytes 17 and 18 are the checksum.
			if (w.Length() < 3)
			{
				throw new ArchiveException(508, "Invalid session key data.");
			}
			symmetricAlgorithm = w.GetBytes()[0];
			TextBuffer af = new TextBuffer();
			TextBuffer ag = new TextBuffer();
			TextBuilder ah = new TextBuilder();
			af.AppendPrefix(w.GetBytesFrom(w.Length() - 2), 2);
			ag.AppendPrefix(w.GetBytesFrom(1), w.Length() - 3);
			// The checksum is recomputed over the key bytes alone and must equal the trailing two
			// bytes, or the key is rejected with error 130.
			PgpUtility.AppendChecksum(ag.GetBytes(), ag.Length(), ah);
			if (!ah.BytesEqual(af.GetBytes(), af.Length()))
			{
				throw new ArchiveException(130, "Invalid public key session key.");
			}
			// The key bytes reach sessionKey only after the checksum has matched.
			sessionKey.AppendBuffer(ag);
			return;
		}

		public void EncryptSessionKey(object a, TextBuilder n, TextBuilder t)
		{
			// The plaintext is the symmetric algorithm byte, then the session key, then its
			// checksum, which is the layout DecryptSessionKey splits apart.
			TextBuilder w = new TextBuilder();
			w.AppendByte(Reset());
			w.AppendBytes(sessionKey.GetBytes(), sessionKey.Length());
			PgpUtility.AppendChecksum(sessionKey.GetBytes(), sessionKey.Length(), w);

			if (IsSubpacket() == 16)
			{
				if (PgpUtility.IsFipsMode() || ByteConstants.FipsEnforced)
				{
					throw new ArchiveException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				if (!(a is ElGamalKeyParameters))
				{
					throw new ArchiveException(508, "Mismatch key and algorithm.");
				}
				ElGamalBase aa = (ElGamalBase)ArrayUtil.CreateAlgorithm("ElGamal");
				aa.ImportParameters((ElGamalKeyParameters)a);
				byte[][] ab = aa.EncryptData(w.GetBytes());
				SetEncryptedDataA(ab[0], ab[0].Length);
				SetEncryptedDataB(ab[1], ab[1].Length);
			}
			else
			{
				if (PgpUtility.IsRsaAlgorithm(IsSubpacket()))
				{
					if (!(a is RSAParameters))
					{
						throw new ArchiveException(508, "Mismatch key and algorithm.");
					}
					CryptoFacade ac = new CryptoFacade();
					ac.ImportRsaParameters((System.Security.Cryptography.RSAParameters)a);
					TextBuilder ae = new TextBuilder();
					ae.AppendArray(ac.RsaEncrypt(w.GetBytes()));
					SetEncryptedDataA(ae.GetBytes(), ae.Length());
					// RSA yields one value, so field B is emptied.
					SetEncryptedDataB(EnvironmentInfo.EmptyBytes, 0);
				}
				else
				{
					if (IsSubpacket() != 18)
					{
						throw new ArchiveException(508, "Unsupported asymmetric algorithm.");
					}
					if (!(a is EccKeyBlob))
					{
						throw new ArchiveException(508, "Mismatch key and algorithm.");
					}
					EccKeyBlob af = (EccKeyBlob)a;
					TextBuilder ah = new TextBuilder();
					// Each call generates a new key pair on the recipient's curve; its public
					// point goes into field A, so the recipient can derive the same wrapping key.
					EccKeyBlob ag = CryptoFacade.GenerateEdDsaKeyParams(af.CurveId);
					AesKeyWrap(ah, true, w.GetBytes(), ag, af, n, t);
					byte[] ai;
					if (ag.IsX25519())
					{
						ai = PgpUtility.EncodeEdPoint(ag.EdPoint);
					}
					else
					{
						ai = ag.ExportPoint(false);
					}
					SetEncryptedDataA(ai, ai.Length);
					// w is reused to build field B as a one-byte length followed by the wrapped
					// bytes; a 32-byte wrapped key gives a 33-byte field B whose first byte is 32.
					w.Clear();
					PacketBase.WriteNumber(w, ah.Length(), 1);
					w.AppendBytes(ah.GetBytes(), ah.Length());
					SetEncryptedDataB(w.GetBytes(), w.Length());
				}
			}
			return;
		}

		protected internal override void WriteBody(TextBuilder a)
		{
			// The layout is one version byte, the 8-byte key id and one algorithm byte, followed
			// by the encrypted values; an empty field A stops the write with error 113.
			PacketBase.WriteNumber(a, version, 1);
			PacketBase.WriteEightBytes(a, keyId.GetBytes(), keyId.Length());
			PacketBase.WriteNumber(a, publicKeyAlgorithm, 1);
			if (encryptedDataA.Length() <= 0)
			{
				throw new ArchiveException(113, PgpUtility.GetErrorMessage(113));
			}
			if (PgpUtility.IsRsaAlgorithm(publicKeyAlgorithm))
			{
				PacketBase.WriteMpiBytes(a, encryptedDataA.GetBytes(), encryptedDataA.Length());
			}
			else
			{
				if (publicKeyAlgorithm == 16)
				{
					PacketBase.WriteMpiBytes(a, encryptedDataA.GetBytes(), encryptedDataA.Length());
					PacketBase.WriteMpiBytes(a, encryptedDataB.GetBytes(), encryptedDataB.Length());
				}
				else
				{
					if (publicKeyAlgorithm == 18)
					{
						// Field B is written raw because it already carries its own length byte.
						PacketBase.WriteMpiBytes(a, encryptedDataA.GetBytes(), encryptedDataA.Length());
						a.AppendBytes(encryptedDataB.GetBytes(), encryptedDataB.Length());
					}
					else
					{
						TextBuilder n = new TextBuilder();
						n.SetText("Unsupport public-key algorithms: ");
						n.AppendText(PgpUtility.GetPublicKeyName(publicKeyAlgorithm));
						throw new ArchiveException(109, n.ToText());
					}
				}
			}
			return;
		}

		protected internal override void OnBodyComplete()
		{
			// Only version 3 is accepted; fields A and B are cleared before reading, so values
			// from an earlier parse do not mix in.
			version = ReadNumber(1);
			if (version != 3)
			{
				throw new ArchiveException(108, "Unsupport version of Public-Key Encrypted Session Key Packet.");
			}
			keyId.Clear();
			ReadEightBytes(keyId);
			publicKeyAlgorithm = ReadNumber(1);
			encryptedDataA.Clear();
			encryptedDataB.Clear();
			if (PgpUtility.IsRsaAlgorithm(publicKeyAlgorithm))
			{
				ReadMpi(encryptedDataA);
			}
			else
			{
				if (publicKeyAlgorithm == 16)
				{
					ReadMpi(encryptedDataA);
					ReadMpi(encryptedDataB);
				}
				else
				{
					if (publicKeyAlgorithm == 18)
					{
						ReadMpi(encryptedDataA);
						// The length byte is kept in front of field B, as EncryptSessionKey puts it
						// in and the writer writes field B raw.
						int wrappedLength = ReadNumber(1);
						TextBuilder wrapped = new TextBuilder();
						CopyBytesTo(wrapped, wrappedLength);
						PacketBase.WriteNumber(encryptedDataB, wrappedLength, 1);
						encryptedDataB.AppendBytes(wrapped.GetBytes(), wrapped.Length());
					}
				}
			}
			return;
		}

		public override string ToString()
		{
			// base.ToString is called for its effect on descriptionBuffer, which this method then
			// extends and returns.
			base.ToString();
			descriptionBuffer.AppendText("\r\n\tVersion: ");
			descriptionBuffer.AppendInt(GetVersion());
			descriptionBuffer.AppendText("\r\n\tKeyId: ");
			PgpUtility.AppendEncodedBytes(BeginWrite(), 8, descriptionBuffer);
			descriptionBuffer.AppendText("\r\n\tPublic-key algorithm: ");
			descriptionBuffer.AppendText(PgpUtility.GetPublicKeyName(IsSubpacket()));
			descriptionBuffer.AppendText("\r\n\tSymmetric algorithm: ");
			descriptionBuffer.AppendText(PgpUtility.GetSymmetricName(Reset()));
			if (PgpUtility.IsRsaAlgorithm(IsSubpacket()))
			{
				descriptionBuffer.AppendText("\r\n\tField1: ");
				PgpUtility.AppendEncodedBytes(IsWriting(), GetText(), descriptionBuffer);
			}
			else
			{
				if ((IsSubpacket() == 16) || (IsSubpacket() == 18))
				{
					descriptionBuffer.AppendText("\r\n\tField1: ");
					PgpUtility.AppendEncodedBytes(IsWriting(), GetText(), descriptionBuffer);
					descriptionBuffer.AppendText("\r\n\tField2: ");
					PgpUtility.AppendEncodedBytes(GetEncryptedDataB(), IsEnabled(), descriptionBuffer);
				}
				else
				{
					descriptionBuffer.AppendText("\r\nUnsupported public-key algorithm");
				}
			}
			string a = descriptionBuffer.ToText();
			return a;
		}

		/// <summary>
		/// Derives an AES key and wraps (n true) or unwraps (n false) t into a. w is the own-side
		/// key imported into CryptoFacade, and aa is the peer key whose curve OID is fed to the
		/// derivation. ab's bytes also go into the derivation, and ac is a parameter block whose
		/// bytes 2 and 3 select the hash and the wrap cipher.
		/// </summary>
		public static void AesKeyWrap(TextBuilder a, bool n, byte[] t, EccKeyBlob w, EccKeyBlob aa, TextBuilder ab, TextBuilder ac)
		{
			TextBuilder ae = new TextBuilder();
			int af = t.Length;
			// Errors carry code 123 when wrapping and 130 when unwrapping.
			int ag = n ? 123 : 130;
			int ah = ac.ByteAt(2);
			int ai = ac.ByteAt(3);
			if ((ai != 7) && (ai != 8) && (ai != 9))
			{
				throw new ArchiveException(ag, "Unsupported KDF symmetric algorithm.");
			}
			if ((ah != 8) && (ah != 9) && (ah != 10))
			{
				throw new ArchiveException(ag, "Unsupported KDF Hash algorithm.");
			}
			// ae first holds the size-prefixed curve OID for the derivation; the padded input
			// overwrites it only after ComputeEdDsaPrehash has used it.
			byte[] aj = (PgpUtility.GetCurveOid(aa.CurveId));
			PacketBase.WriteSizedBytes(ae, aj);
			byte[] ak;
			{
				byte[] ui_byte = new byte[1]{(byte)((byte)18)};
				ak = ui_byte;
			}
			byte[] aq = StringHelper.GetBytes("Anonymous Sender    ");
			string ar = PgpUtility.GetHashName(ah);
			TextBuilder @as = new TextBuilder();
			CryptoFacade at = new CryptoFacade();
			at.ImportEdDsaKey(w);
			@as.AppendArray(at.ComputeEdDsaPrehash(aa, ar, ae.GetBytes(), ak, ac.GetBytes(), aq, ab.GetBytes()));
			// The derived bytes are cut to the cipher's key size; GetSymmetricKeySize gives bits,
			// hence the division by 8.
			@as.SetLength(PgpUtility.GetSymmetricKeySize(ai) / 8);
			if (n)
			{
				// Padding always adds 1 to 8 bytes, each equal to the count: 19 bytes get five
				// bytes of value 5 to make 24, and 16 bytes get eight bytes of value 8.
				int au = 8 - af % 8;
				ae.SetBytes(t, af);
				for (int av = 0; av < au; av++)
				{
					ae.AppendChar((char)au);
				}
				t = ae.GetBytes();
				af = ae.Length();
			}
			AesKeyWrap aw = new AesKeyWrap();
			TextBuilder ay = new TextBuilder();
			try
			{
				if (n)
				{
					ay.AppendArray(aw.WrapKey(@as.GetBytes(), t, 0, af));
				}
				else
				{
					ay.AppendArray(aw.UnwrapKey(@as.GetBytes(), t, 0, af));
				}
			}
			catch (System.Exception)
			{
				// Any failure inside the wrap class becomes an ArchiveException that carries this
				// direction's code.
				ae.Clear();
				ae.AppendFormat("Failed to %s AES cipher", new object[]{n?"wrap":"unwrap"});
				throw new ArchiveException(ag, ae.ToText());
			}
			int bc = ay.Length();
			if (!n)
			{
				// After unwrapping, the last byte gives the pad count. More than 8 bytes must
				// remain, and the count may not exceed 16 or the length; 24 bytes ending in 5 keep
				// 19.
				if ((bc <= 8) || (ay.ByteAt(bc - 1) > 16) || (ay.ByteAt(bc - 1) > bc))
				{
					throw new ArchiveException(508, "Invalid padded session key.");
				}
				bc -= ay.ByteAt(bc - 1);
			}
			a.SetBytes(ay.GetBytes(), bc);
		}
	}
}
