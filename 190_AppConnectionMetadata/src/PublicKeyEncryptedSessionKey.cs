/*
 * Builds, serializes and opens a packet that holds a session key encrypted to one public key. It
 * has branches for ElGamal (id 16), for the RSAParameters keys of ids accepted by ONE.gD, and for
 * ECDH (id 18). Encrypt packs the symmetric algorithm byte, the session key and a trailer from
 * ONE.P, encrypts that block with the given public key, and stores the result in field 1 and,
 * where the algorithm has one, in field 2. Decrypt takes the reverse path with a private key and
 * refills the cipher id and session key from the recovered block. WriteBody and ParseBody move the
 * version, key id, algorithm and fields to and from the wire, and both ECDH directions go through
 * WrapOrUnwrapKey.
 */
namespace App.ConnectionMetadata
{
	internal sealed class PublicKeyEncryptedSessionKey : MpiWriter
	{
		private int m_version;

		private int pubkeyAlgorithm;

		/// <summary>
		/// Encrypt writes this as the first byte of the block it encrypts; Decrypt overwrites it
		/// directly from the recovered block, without calling I().
		/// </summary>
		private byte cipherAlgorithmUsed;

		private ByteBuffer keyID = new ByteBuffer();

		/// <summary>
		/// Per algorithm this holds ElGamal's first ciphertext value, RSA's only value (field 2 is
		/// then empty), or ECDH's public point, with field 2 holding the length-prefixed wrapped
		/// key.
		/// </summary>
		private ByteBuffer encryptedDataField1 = new ByteBuffer();

		private ByteBuffer encryptedDataField2 = new ByteBuffer();

		/// <summary>
		/// Plain session key: it is the input to Encrypt and the output of Decrypt, and WriteBody
		/// never writes it.
		/// </summary>
		private HashState encryptedSessionKey = new HashState();

		public PublicKeyEncryptedSessionKey()
		{
			v(1);
			// ParseBody rejects any version other than 3, so this default matches what it accepts.
			m_version = 3;
			pubkeyAlgorithm = 1;
			cipherAlgorithmUsed = 3;
		}

		public int GetVersion()
		{
			f();
			int result = m_version;
			return result;
		}

		public byte[] GetKeyId()
		{
			f();
			byte[] result = keyID.N();
			return result;
		}

		public void SetKeyId(byte[] data, int len)
		{
			// keyID.v and I() run only when keyID.Qx(data, len) is false, as in the other guarded
			// setters; SetField1 and SetField2 call I() without such a check.
			bool t = keyID.Qx(data, len);
			if (!t)
			{
				keyID.v(data, len);
				I();
			}
		}

		public int GetPublicKeyAlgorithm()
		{
			f();
			int result = pubkeyAlgorithm;
			return result;
		}

		public void SetPublicKeyAlgorithm(int algorithm)
		{
			bool t = pubkeyAlgorithm == algorithm;
			if (!t)
			{
				pubkeyAlgorithm = algorithm;
				I();
			}
		}

		public byte[] GetField1()
		{
			f();
			byte[] result = encryptedDataField1.N();
			return result;
		}

		public int GetField1Length()
		{
			f();
			int result = encryptedDataField1.P();
			return result;
		}

		public void SetField1(byte[] data, int len)
		{
			encryptedDataField1.v(data, len);
			I();
		}

		public byte[] GetField2()
		{
			f();
			byte[] result = encryptedDataField2.N();
			return result;
		}

		public int GetField2Length()
		{
			f();
			int result = encryptedDataField2.P();
			return result;
		}

		public void SetField2(byte[] data, int len)
		{
			encryptedDataField2.v(data, len);
			I();
		}

		/// <summary>
		/// Unlike most getters in this class, this one and the session key getters do not call f()
		/// first.
		/// </summary>
		public byte GetSymmetricAlgorithm()
		{
			byte result = cipherAlgorithmUsed;
			return result;
		}

		public void SetSymmetricAlgorithm(byte value)
		{
			bool t = cipherAlgorithmUsed == value;
			if (!t)
			{
				cipherAlgorithmUsed = value;
				I();
			}
		}

		public byte[] GetSessionKey()
		{
			byte[] result = encryptedSessionKey.Q();
			return result;
		}

		public int GetSessionKeyLength()
		{
			int result = encryptedSessionKey.P();
			return result;
		}

		public void SetSessionKey(byte[] data, int len)
		{
			bool t = encryptedSessionKey.I(data, len);
			if (!t)
			{
				encryptedSessionKey.r(data, len);
				I();
			}
		}

		/// <summary>
		/// Recovers the session key with prvKey, whose runtime type must match the packet's
		/// algorithm or PgpException 508 is thrown; fingerprint and kdfParameters are used only on
		/// the ECDH path.
		/// </summary>
		public void Decrypt(object prvKey, ByteBuffer fingerprint, ByteBuffer kdfParameters)
		{
			ByteBuffer t0 = new ByteBuffer();
			bool t = GetPublicKeyAlgorithm() == 16;
			ElGamalCipher t2;
			CfbBlockCipher t5;
			EccParameters t6;
			EccParameters t10;
			if (t)
			{
				// ElGamal is refused when ONE.y() or ElGamalPolicy.E is true, before the key type
				// is even checked.
				t = ONE.y() || ElGamalPolicy.E;
				if (t)
				{
					throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				else
				{
					t = prvKey is ElGamalParameters;
					if (!t)
					{
						throw new PgpException(508, "Mismatch key and algorithm.");
					}
					else
					{
						t2 = (ElGamalCipher)DsaKeyCodec.Om("ElGamal");
						t2.YR((ElGamalParameters)prvKey);
						// Both ElGamal ciphertext parts are passed together, and the recovered
						// block is added to t0.
						t0.I(t2.YE(new[] { GetField1(), GetField2() }));
					}
				}
			}
			else
			{
				t = ONE.gD(GetPublicKeyAlgorithm());
				if (t)
				{
					t = prvKey is System.Security.Cryptography.RSAParameters;
					if (!t)
					{
						throw new PgpException(508, "Mismatch key and algorithm.");
					}
					else
					{
						t5 = new CfbBlockCipher();
						t5.J((System.Security.Cryptography.RSAParameters)prvKey);
						// Only field 1 carries ciphertext on this path.
						t0.I(t5.m(GetField1()));
					}
				}
				else
				{
					t = GetPublicKeyAlgorithm() == 18;
					if (!t)
					{
						throw new PgpException(508, "Unsupported asymmetric algorithm.");
					}
					else
					{
						t = prvKey is EccParameters;
						if (!t)
						{
							throw new PgpException(508, "Mismatch key and algorithm.");
						}
						else
						{
							t6 = (EccParameters)prvKey;
							// Rebuilds the public key whose point Encrypt stored in field 1, on
							// the private key's curve; hD() selects how the point bytes are read,
							// matching the hD() choice Encrypt made when it wrote them.
							t10 = new EccParameters();
							t10.exg = t6.exg;
							t = t10.hD();
							if (t)
							{
								t10.exf = ONE.N(GetField1());
							}
							else
							{
								t10.Q(GetField1());
							}
							// The leading length byte of field 2 is not part of the wrapped key.
							byte[] wrappedKey = new byte[System.Math.Max(GetField2Length() - 1, 0)];
							if (wrappedKey.Length > 0)
							{
								System.Array.Copy(GetField2(), 1, wrappedKey, 0, wrappedKey.Length);
							}
							// Unwrap direction: t6 is the private side and t10 the public side,
							// the mirror of Encrypt's call.
							WrapOrUnwrapKey(t0, false, wrappedKey, t6, t10, fingerprint, kdfParameters);
						}
					}
				}
			}
			// The block is cipher id, session key, then a 2-byte trailer, so fewer than 3 bytes
			// cannot hold even an empty key.
			t = t0.P() < 3;
			if (t)
			{
				throw new PgpException(508, "Invalid session key data.");
			}
			cipherAlgorithmUsed = t0.N()[0];
			HashState t7 = new HashState();
			HashState t8 = new HashState();
			ByteBuffer t9 = new ByteBuffer();
			// Example: a 19-byte block splits into the id at index 0, key bytes 1 to 16 (t8,
			// length 19 - 3) and the trailer bytes 17 and 18 (t7).
			t7.r(t0.QA(t0.P() - 2), 2);
			t8.r(t0.QA(1), t0.P() - 3);
			// Recomputes the trailer over the key exactly as Encrypt did and requires it to equal
			// the two stored bytes.
			ONE.P(t8.Q(), t8.P(), t9);
			t = t9.Qx(t7.Q(), t7.P());
			if (!t)
			{
				throw new PgpException(130, "Invalid public key session key.");
			}
			// The session key is replaced only after the check passes, but cipherAlgorithmUsed has
			// already been updated even when the check fails.
			encryptedSessionKey.Aw(t8);
		}

		/// <summary>
		/// Encrypts the current session key for pubKey and replaces field 1 and field 2, so
		/// SetSessionKey must come first; type mismatches and unsupported algorithms throw as in
		/// Decrypt.
		/// </summary>
		public void Encrypt(object pubKey, ByteBuffer fingerprint, ByteBuffer kdfParameters)
		{
			ByteBuffer t0 = new ByteBuffer();
			// Plain block layout: one cipher id byte, the session key, then ONE.P's trailer over
			// the key; this is the layout Decrypt splits.
			t0.QE(GetSymmetricAlgorithm());
			t0.B(encryptedSessionKey.Q(), encryptedSessionKey.P());
			ONE.P(encryptedSessionKey.Q(), encryptedSessionKey.P(), t0);
			bool t = GetPublicKeyAlgorithm() == 16;
			ElGamalCipher t2;
			byte[][] t3;
			CfbBlockCipher t5;
			EccParameters t6;
			ByteBuffer t7;
			if (t)
			{
				t = ONE.y() || ElGamalPolicy.E;
				if (t)
				{
					throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				else
				{
					t = pubKey is ElGamalParameters;
					if (!t)
					{
						throw new PgpException(508, "Mismatch key and algorithm.");
					}
					else
					{
						t2 = (ElGamalCipher)DsaKeyCodec.Om("ElGamal");
						t2.YR((ElGamalParameters)pubKey);
						t3 = t2.YG(t0.N());
						SetField1(t3[0], t3[0].Length);
						SetField2(t3[1], t3[1].Length);
					}
				}
			}
			else
			{
				t = ONE.gD(GetPublicKeyAlgorithm());
				if (t)
				{
					t = pubKey is System.Security.Cryptography.RSAParameters;
					if (!t)
					{
						throw new PgpException(508, "Mismatch key and algorithm.");
					}
					else
					{
						t5 = new CfbBlockCipher();
						t5.J((System.Security.Cryptography.RSAParameters)pubKey);
						t7 = new ByteBuffer();
						t7.I(t5.e(t0.N()));
						SetField1(t7.N(), t7.P());
						// This path has a single ciphertext value, so field 2 is emptied and
						// WriteBody writes only field 1.
						SetField2(EmptyArrays.k, 0);
					}
				}
				else
				{
					t = GetPublicKeyAlgorithm() == 18;
					if (!t)
					{
						throw new PgpException(508, "Unsupported asymmetric algorithm.");
					}
					else
					{
						t = pubKey is EccParameters;
						if (!t)
						{
							throw new PgpException(508, "Mismatch key and algorithm.");
						}
						else
						{
							t6 = (EccParameters)pubKey;
							t7 = new ByteBuffer();
							// t8 is made by CfbBlockCipher.QH on the recipient's curve (t6.exg);
							// it acts as the private side of the wrap, and its public point goes
							// to field 1.
							EccParameters t8 = CfbBlockCipher.QH(t6.exg);

							WrapOrUnwrapKey(t7, true, t0.N(), t8, t6, fingerprint, kdfParameters);
							t = t8.hD();
							byte[] t9;
							if (t)
							{
								t9 = ONE.u(t8.exf);
							}
							else
							{
								t9 = t8.w(false);
							}

							SetField1(t9, t9.Length);
							// The wrap has already consumed t0's plain block, so t0 is reused for
							// field 2: a 1-byte length followed by the wrapped bytes, the form
							// ParseBody builds and Decrypt strips.
							t0.o();
							MpiWriter.J(t0, t7.P(), 1);
							t0.B(t7.N(), t7.P());
							SetField2(t0.N(), t0.P());
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes in the order ParseBody reads; an empty field 1 throws 113 only after version, key
		/// id and algorithm are already in pout.
		/// </summary>
		protected internal override void WriteBody(ByteBuffer pout)
		{
			MpiWriter.J(pout, m_version, 1);
			MpiWriter.u(pout, keyID.N(), keyID.P());
			MpiWriter.J(pout, pubkeyAlgorithm, 1);
			bool t = encryptedDataField1.P() > 0;
			if (!t)
			{
				throw new PgpException(113, ONE.gR(113));
			}
			t = ONE.gD(pubkeyAlgorithm);
			if (t)
			{
				MpiWriter.w(pout, encryptedDataField1.N(), encryptedDataField1.P());
			}
			else
			{
				t = pubkeyAlgorithm == 16;
				if (t)
				{
					MpiWriter.w(pout, encryptedDataField1.N(), encryptedDataField1.P());
					MpiWriter.w(pout, encryptedDataField2.N(), encryptedDataField2.P());
				}
				else
				{
					t = pubkeyAlgorithm == 18;
					if (t)
					{
						MpiWriter.w(pout, encryptedDataField1.N(), encryptedDataField1.P());
						// Field 2 already carries its own length byte, so it is written raw rather
						// than as an MPI.
						pout.B(encryptedDataField2.N(), encryptedDataField2.P());
					}
					else
					{
						ByteBuffer t0 = new ByteBuffer();
						t0.L("Unsupport public-key algorithms: ");
						t0.Q(ONE.Tk(pubkeyAlgorithm));
						throw new PgpException(109, t0.J());
					}
				}
			}
		}

		/// <summary>
		/// Only version 3 is accepted (108), and the fields are read back in the order WriteBody
		/// writes them.
		/// </summary>
		protected internal override void ParseBody()
		{
			m_version = base.u(1);
			bool t = m_version == 3;
			if (!t)
			{
				throw new PgpException(108, "Unsupport version of Public-Key Encrypted Session Key Packet.");
			}
			keyID.o();
			L(keyID);
			pubkeyAlgorithm = base.u(1);
			encryptedDataField1.o();
			encryptedDataField2.o();
			t = ONE.gD(pubkeyAlgorithm);
			if (t)
			{
				I(encryptedDataField1);
			}
			else
			{
				t = pubkeyAlgorithm == 16;
				if (t)
				{
					I(encryptedDataField1);
					I(encryptedDataField2);
				}
				else
				{
					t = pubkeyAlgorithm == 18;
					if (t)
					{
						I(encryptedDataField1);
						// The ECDH wrapped key is read using its own 1-byte length, not as an MPI,
						// and keeps that length byte in front, as WriteBody writes field 2 raw.
						// Algorithms not handled here leave both fields empty.
						int wrappedLength = base.u(1);
						ByteBuffer wrapped = new ByteBuffer();
						B(wrapped, wrappedLength);
						MpiWriter.J(encryptedDataField2, wrappedLength, 1);
						encryptedDataField2.B(wrapped.N(), wrapped.P());
					}
				}
			}
		}

		/// <summary>
		/// Field output follows WriteBody: ids accepted by ONE.gD show field 1 only, ElGamal and
		/// ECDH show both, and any other id prints an unsupported note.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			b.Q("\r\n\tVersion: ");
			b.o(GetVersion());
			b.Q("\r\n\tKeyId: ");
			ONE.FF(GetKeyId(), 8, b);
			b.Q("\r\n\tPublic-key algorithm: ");
			b.Q(ONE.Tk(GetPublicKeyAlgorithm()));
			b.Q("\r\n\tSymmetric algorithm: ");
			b.Q(ONE.Tc(GetSymmetricAlgorithm()));

			bool t = ONE.gD(GetPublicKeyAlgorithm());
			if (t)
			{
				b.Q("\r\n\tField1: ");
				ONE.FF(GetField1(), GetField1Length(), b);
			}
			else
			{
				t = GetPublicKeyAlgorithm() == 16 || GetPublicKeyAlgorithm() == 18;
				if (t)
				{
					b.Q("\r\n\tField1: ");
					ONE.FF(GetField1(), GetField1Length(), b);
					b.Q("\r\n\tField2: ");
					ONE.FF(GetField2(), GetField2Length(), b);
				}
				else
				{
					b.Q("\r\nUnsupported public-key algorithm");
				}
			}

			string t0 = b.J();
			return t0;
		}

		/// <summary>
		/// Shared ECDH step. It derives a key with CfbBlockCipher.d from priKey, pubKey, ONE.gW's
		/// encoding of pubKey.exg, the byte 18, kdfParameters, the fixed sender text and
		/// fingerprint, then wraps or unwraps cipherText with AesCipher into pout; errors use code
		/// 123 when wrapping and 130 when unwrapping, except for bad padding.
		/// </summary>
		public static void WrapOrUnwrapKey(ByteBuffer pout, bool wrap, byte[] cipherText, EccParameters priKey, EccParameters pubKey, ByteBuffer fingerprint,
			ByteBuffer kdfParameters)
		{
			ByteBuffer t = new ByteBuffer();
			int t0 = cipherText.Length;
			int t1 = wrap ? 123 : 130;
			// Index 2 of kdfParameters must be 8, 9 or 10 and index 3 must be 7, 8 or 9;
			// PublicKeyPacket's default {3, 1, 8, 9} passes both checks.
			int t2 = kdfParameters.QF(2);
			int t3 = kdfParameters.QF(3);
			bool valid = t3 == 7 || t3 == 8 || t3 == 9;
			if (!valid)
			{
				throw new PgpException(t1, "Unsupported KDF symmetric algorithm.");
			}
			valid = t2 == 8 || t2 == 9 || t2 == 10;
			if (!valid)
			{
				throw new PgpException(t1, "Unsupported KDF Hash algorithm.");
			}
			byte[] t4 = ONE.gW(pubKey.exg);
			MpiWriter.y(t, t4);
			byte[] t5 = new byte[] { 18 };
			byte[] t6 = ByteArrayUtilities.FB("Anonymous Sender    ");
			string t7 = ONE.gz(t2);
			ByteBuffer t8 = new ByteBuffer();
			CfbBlockCipher t9 = new CfbBlockCipher();
			t9.o(priKey);
			t8.I(t9.d(pubKey, t7, t.N(), t5, kdfParameters.N(), t6, fingerprint.N()));
			// The derived bytes are sized to ONE.gh(t3) / 8 for the chosen symmetric id.
			t8.QI(ONE.gh(t3) / 8);

			int t10, t11;
			AesCipher t12;
			ByteBuffer t13;
			if (wrap)
			{
				// Padding always adds 1 to 8 bytes, each equal to the pad count: a 19-byte block
				// gets five bytes of 5 (24 in total), and a 24-byte block gets eight bytes of 8
				// (32 in total).
				t10 = 8 - t0 % 8;
				t.v(cipherText, t0);

				for (t11 = 0; t11 < t10; t11++)
				{
					t.QQ((char)t10);
				}

				cipherText = t.N();
				t0 = t.P();
			}

			t12 = new AesCipher();
			t13 = new ByteBuffer();

			try
			{
				if (wrap)
				{
					t13.I(t12.pE(t8.N(), cipherText, 0, t0));
				}
				else
				{
					t13.I(t12.pG(t8.N(), cipherText, 0, t0));
				}
			}
			catch (System.Exception)
			{
				t.o();
				t.o("Failed to %s AES cipher", new object[] { wrap ? "wrap" : "unwrap" });
				throw new PgpException(t1, t.J());
			}

			int t15 = t13.P();
			if (!wrap)
			{
				// Unwrapped data must be longer than 8 bytes and end in a pad count of at most 16
				// and at most the data length; that many bytes are dropped, so 24 bytes ending in
				// 5 leave 19.
				valid = t15 > 8 && t13.QF(t15 - 1) <= 16 && !(t13.QF(t15 - 1) > t15);
				if (!valid)
				{
					throw new PgpException(508, "Invalid padded session key.");
				}
				else
				{
					t15 -= t13.QF(t15 - 1);
				}
			}

			// pout receives only the first t15 bytes: the whole wrapped output, or the key block
			// without its padding.
			pout.v(t13.N(), t15);
		}
	}
}
