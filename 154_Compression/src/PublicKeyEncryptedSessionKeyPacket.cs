using System;
using System.Security.Cryptography;

namespace Compression
{
	/// <summary>
	/// Packet tag 1 holding a version 3 body: key id, public-key algorithm and one or two encrypted
	/// fields whose layout depends on the algorithm. The symmetric algorithm and the plain session
	/// key are not part of the body written here.
	/// </summary>
	sealed class PublicKeyEncryptedSessionKeyPacket : Packet
	{
		private int version;
		private int publicKeyAlgorithm;
		private byte symmetricAlgorithm;
		private TextBuffer keyId = new TextBuffer();
		private TextBuffer field1 = new TextBuffer();
		private TextBuffer field2 = new TextBuffer();
		private ByteBuffer2 sessionKey = new ByteBuffer2();
		public PublicKeyEncryptedSessionKeyPacket()
		{
			// New packets default to tag 1, version 3, algorithm 1 (an RSA id by the switch in
			// PublicKeyPacket) and symmetric algorithm 3.
			this.SetTag(1);
			this.version = 3;
			this.publicKeyAlgorithm = 1;
			symmetricAlgorithm = 3;
		}

		/// <summary>
		/// Export version of 'Public-Key Encrypted Session Key Packet'.
		/// </summary>
		/// <returns>Version of 'Public-Key Encrypted Session Key Packet'.</returns>
		public int GetVersion()
		{
			ParseIfPending();
			int d = version;
			return d;
		}

		/// <summary>
		/// Export key-id of 'Public-Key Encrypted Session Key Packet'.
		/// </summary>
		/// <returns>Key-id of 'Public-Key Encrypted Session Key Packet'.</returns>
		public byte[] IsBuffering()
		{
			ParseIfPending();
			byte[] d = keyId.w();
			return d;
		}

		/// <summary>
		/// Import key-id to 'Public-Key Encrypted Session Key Packet'.
		/// </summary>
		/// <param name="d">Byte array to import.</param>
		/// <param name="p">Count of bytes, to import.</param>
		public void SetKeyId(byte[] d, int p)
		{
			// The packet is only marked for re-buffering when the key id really changes, so
			// setting an equal value keeps any buffered bytes.
			bool x = this.keyId.c(d, p);
			if (!x)
			{
				this.keyId.v(d, p);
				this.BeginBuffering();
			}
		}

		/// <summary>
		/// Export key-encryption algorithm identifier of 'Public-Key Encrypted Session Key Packet'.
		/// </summary>
		/// <returns>Key-encryption algorithm identifier of 'Public-Key Encrypted Session Key Packet'.</returns>
		public int IsNewFormat()
		{
			ParseIfPending();
			int d = publicKeyAlgorithm;
			return d;
		}

		/// <summary>
		/// Import key-encryption algorithm identifier to 'Public-Key Encrypted Session Key Packet'.
		/// </summary>
		/// <param name="d">Integer value to import.</param>
		public void SetPublicKeyAlgorithm(int d)
		{
			bool p = this.publicKeyAlgorithm == d;
			if (!p)
			{
				publicKeyAlgorithm = d;
				this.BeginBuffering();
			}
		}

		/// <summary>
		/// Export byte array of key-encryption ('Field1') of 'Public-Key Encrypted Session Key Packet'.
		/// </summary>
		/// <returns>Array of key-encryption ('Field1') of 'Public-Key Encrypted Session Key Packet'.</returns>
		public byte[] GetLength()
		{
			ParseIfPending();
			byte[] d = field1.w();
			return d;
		}

		/// <summary>
		/// Export length of key-encryption ('Field1') of 'Public-Key Encrypted Session Key Packet'.
		/// </summary>
		/// <returns>Length of 'Field1' of 'Public-Key Encrypted Session Key Packet'.</returns>
		public int GetField1Length()
		{
			ParseIfPending();
			int d = field1.a();
			return d;
		}

		/// <summary>
		/// Import byte array of key-encryption('Field1') to 'Public-Key Encrypted Session Key Packet'.
		/// </summary>
		/// <param name="d">Byte array of key-encryption.</param>
		/// <param name="p">Length of byte array of key-encryption.</param>
		public void SetField1(byte[] d, int p)
		{
			// Field setters always mark the packet for re-buffering, even when the bytes are
			// unchanged.
			field1.v(d, p);
			this.BeginBuffering();
		}

		/// <summary>
		/// Export byte array of key-encryption ('Field2') of 'Public-Key Encrypted Session Key Packet'.
		/// </summary>
		/// <returns>Array of key-encryption ('Field2') of 'Public-Key Encrypted Session Key Packet'.</returns>
		public byte[] GetField2()
		{
			ParseIfPending();
			byte[] d = field2.w();
			return d;
		}

		/// <summary>
		/// Export length of key-encryption ('Field2') of 'Public-Key Encrypted Session Key Packet'.
		/// </summary>
		/// <returns>Length of 'Field2' of 'Public-Key Encrypted Session Key Packet'.</returns>
		public int IsCritical()
		{
			ParseIfPending();
			int d = field2.a();
			return d;
		}

		/// <summary>
		/// Import byte array of key-encryption('Field2') to 'Public-Key Encrypted Session Key Packet'.
		/// </summary>
		/// <param name="d">Byte array of key-encryption.</param>
		/// <param name="p">Length of byte array of key-encryption.</param>
		public void SetField2(byte[] d, int p)
		{
			field2.v(d, p);
			this.BeginBuffering();
		}

		/// <summary>
		/// Export the algorithm to key-encryption data of  'Public-Key Encrypted Session Key Packet'.
		/// </summary>
		/// <returns>The algorithm to key-encryption data of 'Public-Key Encrypted Session Key Packet'.</returns>
		public byte Reset()
		{
			// This getter does not call ParseIfPending, because the symmetric algorithm is not
			// read from the body and is only set by a setter or by EncryptSessionKey.
			byte d = symmetricAlgorithm;
			return d;
		}

		/// <summary>
		/// Import algorithm of key-encryption data of 'Public-Key Encrypted Session Key Packet'.
		/// </summary>
		/// <param name="d">The value to algorithm of key-encryption data of 'Public-Key Encrypted Session Key Packet'.</param>
		public void SetSymmetricAlgorithm(byte d)
		{
			bool p = symmetricAlgorithm == d;
			if (!p)
			{
				symmetricAlgorithm = d;
				this.BeginBuffering();
			}
		}

		/// <summary>
		/// Export session encryption key of  'Public-Key Encrypted Session Key Packet'.
		/// </summary>
		/// <returns>Session encryption key of 'Public-Key Encrypted Session Key Packet'.</returns>
		public byte[] GetEncryptedSessionKey()
		{
			// Holds the plain session key, without the leading algorithm byte and the trailing
			// checksum; it is not parsed from the body.
			byte[] d = sessionKey.v();
			return d;
		}

		/// <summary>
		/// Export length of session encryption key of  'Public-Key Encrypted Session Key Packet'.
		/// </summary>
		/// <returns>Length of session encryption key of 'Public-Key Encrypted Session Key Packet'.</returns>
		public int GetEncryptedSessionKeyLength()
		{
			int d = sessionKey.f();
			return d;
		}

		/// <summary>
		/// Import byte array of session encryption key of 'Public-Key Encrypted Session Key Packet'.
		/// </summary>
		/// <param name="d">Byte array of session key.</param>
		/// <param name="p">Length of byte array to import.</param>
		public void SetEncryptedSessionKey(byte[] d, int p)
		{
			bool x = sessionKey.v(d, p);
			if (!x)
			{
				sessionKey.G(d, p);
				this.BeginBuffering();
			}
		}

		/// <summary>
		/// Recover the session key from the encrypted fields with the given private key and verify its checksum.
		/// </summary>
		/// <param name="d">The private key to decrypt with.</param>
		/// <param name="p">Data passed to the key derivation of elliptic-curve keys.</param>
		/// <param name="x">The KDF parameters of elliptic-curve keys.</param>
		public void EncryptSessionKey(object d, TextBuffer p, TextBuffer x)
		{
			TextBuffer aa = new TextBuffer();
			AsymmetricCipher ad;
			CfbCipher ae;
			EcKeyParameters ag, ah;
			ByteBuffer2 ai, ao;
			TextBuffer ap;
			bool aq = !(this.IsNewFormat() == 16);
			if (!aq)
			{
				// ElGamal (16) is refused when either FIPS flag is set, before the key type is
				// checked.
				aq = !ERR.i() && !ByteDefaults.ekm;
				if (!aq)
				{
					throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
				}

				aq = d is ElGamalKey;
				if (!aq)
				{
					throw new PgpException(508, "Mismatch key and algorithm.");
				}

				ad = (AsymmetricCipher)CipherFactory.HX("ElGamal");
				ad.LF((ElGamalKey)d);
				// ElGamal decryption takes both stored values, field1 and field2.
				aa.j(ad.LK(new byte[][] { GetLength(), GetField2() }));
			}
			else
			{
				aq = !ERR.Rs(this.IsNewFormat());
				if (!aq)
				{
					aq = d is RSAParameters;
					if (!aq)
					{
						throw new PgpException(508, "Mismatch key and algorithm.");
					}

					ae = new CfbCipher();
					ae.T((RSAParameters)d);
					// RSA keys carry a single encrypted value in field1.
					aa.j(ae.o(GetLength()));
				}
				else
				{
					aq = !(this.IsNewFormat() == 18);
					if (!aq)
					{
						aq = d is EcKeyParameters;
						if (!aq)
						{
							throw new PgpException(508, "Mismatch key and algorithm.");
						}

						ag = (EcKeyParameters)d;
						ah = new EcKeyParameters();
						ah.fmc = ag.fmc;
						// The ephemeral key of the sender is rebuilt on the recipient's curve from
						// field1; the two branches load the point in the two forms the curve may
						// use.
						aq = !ah.m();
						if (!aq)
						{
							ah.fma = ERR.i(GetLength());
						}
						else
						{
							ah.D(GetLength());
						}

						// Unwrapping (false) with the private key and the sender's ephemeral key;
						// the leading length byte of field2 is not part of the wrapped key.
						byte[] af = new byte[Math.Max(IsCritical() - 1, 0)];
						if (af.Length > 0)
						{
							Array.Copy(GetField2(), 1, af, 0, af.Length);
						}

						ProcessSessionKey(aa, false, af, ag, ah, p, x);
					}
					else
					{
						throw new PgpException(508, "Unsupported asymmetric algorithm.");
					}
				}
			}

			// Fewer than 3 bytes cannot hold an algorithm byte plus the 2-byte checksum, and the
			// slicing below would go negative.
			aq = aa.a() >= 3;
			if (!aq)
			{
				throw new PgpException(508, "Invalid session key data.");
			}

			// The first byte of the recovered block replaces the stored symmetric algorithm.
			symmetricAlgorithm = aa.w()[0];
			ai = new ByteBuffer2();
			ao = new ByteBuffer2();
			ap = new TextBuffer();
			// The last two bytes are the checksum; the key is everything between the first byte
			// and them, length a() - 3.
			ai.G(aa.gc(aa.a() - 2), 2);
			ao.G(aa.gc(1), aa.a() - 3);
			ERR.o(ao.v(), ao.f(), ap);
			// The checksum is recomputed over the key alone and compared with the stored two
			// bytes; a mismatch most likely means a wrong private key.
			aq = ap.c(ai.v(), ai.f());
			if (!aq)
			{
				throw new PgpException(130, "Invalid public key session key.");
			}

			// The session key is stored only after the checksum matches, so a failed check leaves
			// the old value in place.
			sessionKey.c(ao);
		}

		/// <summary>
		/// Execute encryption of public-key session key.
		/// </summary>
		/// <param name="d">The public key to encrypt with.</param>
		/// <param name="p">Data passed to the key derivation of elliptic-curve keys.</param>
		/// <param name="x">The KDF parameters of elliptic-curve keys.</param>
		public void DecryptSessionKey(object d, TextBuffer p, TextBuffer x)
		{
			TextBuffer aa = new TextBuffer();
			// The plain block is built in the same order EncryptSessionKey expects: algorithm
			// byte, key, then a 2-byte checksum over the key.
			aa.s(Reset());
			aa.e(sessionKey.v(), sessionKey.f());
			ERR.o(sessionKey.v(), sessionKey.f(), aa);
			AsymmetricCipher ad;
			byte[][] ae;
			CfbCipher ag;
			TextBuffer ah;
			EcKeyParameters ai, ao;
			TextBuffer ap;
			byte[] aq;
			bool @as = !(this.IsNewFormat() == 16);
			if (!@as)
			{
				@as = !ERR.i() && !ByteDefaults.ekm;
				if (!@as)
				{
					throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
				}

				@as = d is ElGamalKey;
				if (!@as)
				{
					throw new PgpException(508, "Mismatch key and algorithm.");
				}

				ad = (AsymmetricCipher)CipherFactory.HX("ElGamal");
				ad.LF((ElGamalKey)d);
				ae = ad.LV(aa.w());
				SetField1(ae[0], ae[0].Length);
				this.SetField2(ae[1], ae[1].Length);
			}
			else
			{
				@as = !ERR.Rs(this.IsNewFormat());
				if (!@as)
				{
					@as = d is RSAParameters;
					if (!@as)
					{
						throw new PgpException(508, "Mismatch key and algorithm.");
					}

					ag = new CfbCipher();
					ag.T((RSAParameters)d);
					ah = new TextBuffer();
					ah.j(ag.j(aa.w()));
					SetField1(ah.w(), ah.a());
					// RSA writes no second field, so field2 is cleared to length zero.
					this.SetField2(DefaultBytes.W, 0);
				}
				else
				{
					@as = !(this.IsNewFormat() == 18);
					if (!@as)
					{
						@as = d is EcKeyParameters;
						if (!@as)
						{
							throw new PgpException(508, "Mismatch key and algorithm.");
						}

						ai = (EcKeyParameters)d;
						ap = new TextBuffer();
						ao = CfbCipher.CT(ai.fmc);
						// A fresh ephemeral key on the recipient's curve is produced, and the
						// wrapped key goes into ap.
						ProcessSessionKey(ap, true, aa.w(), ao, ai, p, x);
						@as = !ao.m();
						if (!@as)
						{
							aq = ERR.c(ao.fma);
						}
						else
						{
							aq = ao.e(false);
						}

						// Field1 takes the ephemeral public point in the form its curve uses.
						SetField1(aq, aq.Length);
						// aa is reused: field2 becomes one length byte followed by the wrapped
						// key, which OnBodyParsed reads back with ReadLengthOctets(1) and
						// CopyBytes.
						aa.D();
						Packet.WriteOctets(aa, ap.a(), 1);
						aa.e(ap.w(), ap.a());
						this.SetField2(aa.w(), aa.a());
					}
					else
					{
						throw new PgpException(508, "Unsupported asymmetric algorithm.");
					}
				}
			}
		}

		/// <summary>
		/// Export 'Public-Key Encrypted Session Key Packet'.
		/// </summary>
		/// <param name="d">Result of export.</param>
		protected internal override void WriteBody(TextBuffer d)
		{
			Packet.WriteOctets(d, version, 1);
			Packet.WriteKeyId(d, keyId.w(), keyId.a());
			Packet.WriteOctets(d, publicKeyAlgorithm, 1);
			TextBuffer p;
			// Writing is refused while field1 is empty, so a packet must be encrypted or filled
			// before it is written.
			bool x = field1.a() > 0;
			if (!x)
			{
				throw new PgpException(113, ERR.xQ(113));
			}

			x = !ERR.Rs(publicKeyAlgorithm);
			if (!x)
			{
				Packet.WriteMpiBytes(d, field1.w(), field1.a());
			}
			else
			{
				x = !(publicKeyAlgorithm == 16);
				if (!x)
				{
					Packet.WriteMpiBytes(d, field1.w(), field1.a());
					Packet.WriteMpiBytes(d, field2.w(), field2.a());
				}
				else
				{
					x = !(publicKeyAlgorithm == 18);
					if (!x)
					{
						Packet.WriteMpiBytes(d, field1.w(), field1.a());
						// For algorithm 18, field2 already holds its own length byte, so it is
						// written raw, not as an MPI.
						d.e(field2.w(), field2.a());
					}
					else
					{
						p = new TextBuffer();
						p.o("Unsupport public-key algorithms: ");
						p.w(ERR.Rc(publicKeyAlgorithm));
						throw new PgpException(109, p.e());
					}
				}
			}
		}

		/// <summary>
		/// Parse 'Public-Key Encrypted Session Key Packet'.
		/// </summary>
		protected internal override void OnBodyParsed()
		{
			version = ReadLengthOctets(1);
			bool d = version == 3;
			if (!d)
			{
				throw new PgpException(108, "Unsupport version of Public-Key Encrypted Session Key Packet.");
			}

			keyId.D();
			CopyKeyId(keyId);
			publicKeyAlgorithm = ReadLengthOctets(1);
			field1.D();
			field2.D();
			d = !ERR.Rs(publicKeyAlgorithm);
			if (!d)
			{
				ReadMpi(field1);
			}
			else
			{
				d = !(publicKeyAlgorithm == 16);
				if (!d)
				{
					ReadMpi(field1);
					ReadMpi(field2);
				}
				else
				{
					d = !(publicKeyAlgorithm == 18);
					if (!d)
					{
						ReadMpi(field1);
						// For algorithm 18 field2 is a one-byte length and that many bytes, kept
						// together; other unknown algorithm ids leave both fields empty without an
						// error.
						int n = ReadLengthOctets(1);
						Packet.WriteOctets(field2, n, 1);
						base.CopyBytes(field2, n);
					}
				}
			}
		}

		/// <summary>
		/// Stringify the 'Public-Key Encrypted Session Key Packet'.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			Output.w("\r\n\tVersion: ");
			Output.B(GetVersion());
			Output.w("\r\n\tKeyId: ");
			ERR.e(IsBuffering(), 8, Output);
			Output.w("\r\n\tPublic-key algorithm: ");
			Output.w(ERR.Rc(IsNewFormat()));
			Output.w("\r\n\tSymmetric algorithm: ");
			Output.w(ERR.Rj(Reset()));
			string d;
			bool p = !ERR.Rs(IsNewFormat());
			if (!p)
			{
				Output.w("\r\n\tField1: ");
				ERR.e(GetLength(), GetField1Length(), Output);
			}
			else
			{
				// Algorithms 16 and 18 print both fields; any id other than these and the RSA ids
				// is reported as unsupported.
				p = IsNewFormat() != 16 && !(IsNewFormat() == 18);
				if (!p)
				{
					Output.w("\r\n\tField1: ");
					ERR.e(GetLength(), GetField1Length(), Output);
					Output.w("\r\n\tField2: ");
					ERR.e(GetField2(), IsCritical(), Output);
				}
				else
				{
					Output.w("\r\nUnsupported public-key algorithm");
				}
			}

			d = Output.e();
			return d;
		}

		/// <summary>
		/// Static function to wrap/unwrap a session key with an AES key derived from an elliptic-curve key agreement.
		/// </summary>
		/// <param name="d">Receives the wrapped/unwrapped session key.</param>
		/// <param name="p">True to wrap, false to unwrap.</param>
		/// <param name="x">The data to be wrapped/unwrapped.</param>
		/// <param name="aa">Key used for the key agreement.</param>
		/// <param name="ad">Key passed to the key agreement, whose curve is used in the key derivation.</param>
		/// <param name="ae">Data passed to the key derivation.</param>
		/// <param name="ag">The KDF parameters holding the hash and symmetric algorithms.</param>
		public static void ProcessSessionKey(TextBuffer d, bool p, byte[] x, EcKeyParameters aa, EcKeyParameters ad, TextBuffer ae, TextBuffer ag)
		{
			TextBuffer ah = new TextBuffer();
			int ai = x.Length;
			// Error code 123 is raised on the wrapping path and 130 on the unwrapping path.
			int ao = p ? 123 : 130;
			int ap = ag.gu(2);
			int aq = ag.gu(3);
			byte[] @as, at, av;
			string aw;
			TextBuffer ax;
			CfbCipher ay;
			int az, ba;
			AesKeyWrapper bd;
			TextBuffer be;
			int bo;
			// Only KDF symmetric ids 7, 8 and 9 and hash ids 8, 9 and 10 are accepted; the checks
			// run before any key agreement.
			bool bp = aq == 7 || aq == 8 || aq == 9;
			if (!bp)
			{
				throw new PgpException(ao, "Unsupported KDF symmetric algorithm.");
			}

			bp = ap == 8 || ap == 9 || ap == 10;
			if (!bp)
			{
				throw new PgpException(ao, "Unsupported KDF Hash algorithm.");
			}

			@as = ERR.xm(ad.fmc);
			// The KDF input starts with the curve oid prefixed by its length, then the algorithm
			// id 18, the KDF parameters, a fixed 20-byte sender string and the caller's data.
			Packet.WriteLengthPrefixed(ah, @as);
			at = new byte[] { 18 };
			av = ArrayUtilities.iU("Anonymous Sender    ");
			aw = ERR.Ri(ap);
			ax = new TextBuffer();
			ay = new CfbCipher();
			ay.CP(aa);
			ax.j(ay.i(ad, aw, ah.w(), at, ag.w(), av, ae.w()));
			// The derived key is cut to the key size of the KDF symmetric algorithm, given in
			// bits, so 256 becomes 32 bytes.
			ax.gQ(ERR.xi(aq) / 8);
			bp = !p;
			if (!bp)
			{
				// Wrapping pads to a multiple of 8 bytes, and always adds at least one byte: 19
				// bytes get 5 bytes of value 5, while 16 bytes get 8 bytes of value 8.
				az = 8 - ai % 8;
				ah.v(x, ai);
				for (ba = 0; ba < az; ba++)
				{
					ah.i((char)az);
				}

				x = ah.w();
				ai = ah.a();
			}

			bd = new AesKeyWrapper();
			be = new TextBuffer();
			try
			{
				bp = !p;
				if (!bp)
				{
					be.j(bd.X(ax.w(), x, 0, ai));
				}
				else
				{
					be.j(bd.P(ax.w(), x, 0, ai));
				}
			}
			catch (System.Exception)
			{
				ah.D();
				ah.G("Failed to %s AES cipher", new object[] { p ? "wrap" : "unwrap" });
				throw new PgpException(ao, ah.e());
			}

			bo = be.a();
			bp = p;
			if (!bp)
			{
				// After unwrapping, the last byte is the pad length; it must be at most 16 and no
				// larger than the data, and the data must be longer than 8 bytes, before it is
				// stripped.
				bp = bo > 8 && be.gu(bo - 1) <= 16 && !(be.gu(bo - 1) > bo);
				if (!bp)
				{
					throw new PgpException(508, "Invalid padded session key.");
				}

				bo -= be.gu(bo - 1);
			}

			d.v(be.w(), bo);
		}
	}
}
