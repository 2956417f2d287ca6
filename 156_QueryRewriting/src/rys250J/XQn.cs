/*
 * Models an OpenPGP Public-Key Encrypted Session Key packet. It holds the recipient's identity,
 * the public-key algorithm and two algorithm-specific fields, and converts a symmetric session key
 * to and from those fields. c encrypts the stored session key and fills field1 and field2, and
 * k(object, hXc, hXc) reverses this to recover the key. naK writes the packet body and nEC reads
 * it, so their field layouts must match what c produces and k expects. Algorithm 16 and those
 * accepted by Xih.Vj use one-step encryption, algorithm 18 goes through the static r, and 25 and
 * 26 go through the static d.
 */
using System;

namespace rys250J
{
	internal sealed class XQn : XBk
	{
		/// <summary>
		/// Packet version, only 3 or 6 after nEC. It chooses between the key ID and fingerprint
		/// layouts and decides whether a cipher byte precedes the wrapped key for 25 and 26.
		/// </summary>
		private int version;

		private int publicKeyAlgorithm;

		/// <summary>
		/// In version 6 packets, a value of 4 means a 20-byte fingerprint and any other value means
		/// 32 bytes; reading a version 3 packet resets it to 4.
		/// </summary>
		private int keyVersion;

		private byte symmetricAlgorithm;

		private hXc keyId = new hXc();

		/// <summary>
		/// Holds the first ciphertext part for 16 or Xih.Vj algorithms, or the ephemeral public key
		/// for 18, 25 and 26.
		/// </summary>
		private hXc field1 = new hXc();

		/// <summary>
		/// Holds the second ElGamal part, or nothing for Xih.Vj algorithms. For 18 it is a length
		/// byte plus the wrapped block; for 25 and 26 it is the wrapped key, led by the cipher byte
		/// in version 3.
		/// </summary>
		private hXc field2 = new hXc();

		private XYZ fingerprint = new XYZ();

		/// <summary>
		/// Plain session key bytes, with no cipher byte or checksum attached.
		/// </summary>
		private XYZ sessionKey = new XYZ();

		public XQn()
		{
			base.l(1);
			version = 3;
			keyVersion = 4;
			publicKeyAlgorithm = 1;
			symmetricAlgorithm = 3;
		}

		public int i()
		{
			l();
			int result = version;
			return result;
		}

		/// <summary>
		/// Setters compare first and call F only on a real change, while V and N call it
		/// unconditionally.
		/// </summary>
		public void l(int value)
		{
			bool flag = version == value;
			if (!flag)
			{
				version = value;
				F();
			}
		}

		public int U()
		{
			int result = keyVersion;
			return result;
		}

		public void G(int value)
		{
			bool flag = keyVersion == value;
			if (!flag)
			{
				keyVersion = value;
				F();
			}
		}

		public byte[] k()
		{
			l();
			byte[] result = keyId.s();
			return result;
		}

		public void d(byte[] value, int length)
		{
			bool flag = keyId.z(value, length);
			if (!flag)
			{
				keyId.d(value, length);
				F();
			}
		}

		public byte[] r()
		{
			l();
			byte[] result = fingerprint.j();
			return result;
		}

		public void k(byte[] value, int length)
		{
			bool flag = fingerprint.P(value, length);
			if (!flag)
			{
				fingerprint.s(value, length);
				F();
			}
		}

		public int X()
		{
			l();
			int result = publicKeyAlgorithm;
			return result;
		}

		public void s(int value)
		{
			bool flag = publicKeyAlgorithm == value;
			if (!flag)
			{
				publicKeyAlgorithm = value;
				F();
			}
		}

		public byte[] h()
		{
			l();
			byte[] result = field1.s();
			return result;
		}

		public int T()
		{
			l();
			int result = field1.q();
			return result;
		}

		public void V(byte[] value, int length)
		{
			field1.d(value, length);
			F();
		}

		public byte[] O()
		{
			l();
			byte[] result = field2.s();
			return result;
		}

		public int P()
		{
			l();
			int result = field2.q();
			return result;
		}

		public void N(byte[] value, int length)
		{
			field2.d(value, length);
			F();
		}

		public byte z()
		{
			byte result = symmetricAlgorithm;
			return result;
		}

		public void e(byte value)
		{
			bool flag = symmetricAlgorithm == value;
			if (!flag)
			{
				symmetricAlgorithm = value;
				F();
			}
		}

		public byte[] Qi()
		{
			byte[] result = sessionKey.j();
			return result;
		}

		public int QU()
		{
			int result = sessionKey.A();
			return result;
		}

		public void T(byte[] value, int length)
		{
			bool flag = sessionKey.P(value, length);
			if (!flag)
			{
				sessionKey.s(value, length);
				F();
			}
		}

		/// <summary>
		/// The key type must match the algorithm, or error 508 is raised: ePY for 16, RSAParameters
		/// for Xih.Vj algorithms, eXk for 18, 25 and 26. Only the 18 path uses fingerprintData and
		/// kdfParameters.
		/// </summary>
		public void k(object key, hXc fingerprintData, hXc kdfParameters)
		{
			hXc decoded = new hXc();
			int algorithm = X();
			bool flag = algorithm == 16;
			if (flag)
			{
				flag = Xih.W() || eBg.D;
				if (flag)
				{
					throw new htc(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				flag = !(key is ePY);
				if (flag)
				{
					throw new htc(508, "Mismatch key and algorithm.");
				}
				ePj elGamal = (ePj)eXh.O("ElGamal");
				elGamal.nDR((ePY)key);
				decoded.y(elGamal.nDo(new byte[2][] { h(), O() }));
			}
			else
			{
				flag = Xih.Vj(algorithm);
				if (flag)
				{
					flag = !(key is System.Security.Cryptography.RSAParameters);
					if (flag)
					{
						throw new htc(508, "Mismatch key and algorithm.");
					}
					edS rsa = new edS();
					rsa.uT((System.Security.Cryptography.RSAParameters)key);
					decoded.y(rsa.uW(h()));
				}
				else
				{
					flag = algorithm == 18;
					if (flag)
					{
						flag = !(key is eXk);
						if (flag)
						{
							throw new htc(508, "Mismatch key and algorithm.");
						}
						// The ephemeral key is rebuilt on the recipient's B from field1, decoded
						// by Xih.U when F() holds and by r otherwise, mirroring the encoding
						// chosen in c.
						eXk recipientKey = (eXk)key;
						eXk ephemeralKey = new eXk();
						ephemeralKey.B = recipientKey.B;
						flag = ephemeralKey.F();
						if (flag)
						{
							ephemeralKey.fsj = Xih.U(h());
						}
						else
						{
							ephemeralKey.r(h());
						}
						// The leading length byte of field2 is not part of the wrapped key.
						byte[] wrappedKey = new byte[Math.Max(P() - 1, 0)];
						// A 41-byte field2, for example, yields a 40-byte wrapped key; a field2 of
						// 0 or 1 bytes yields an empty array and no copy.
						if (wrappedKey.Length > 0)
						{
							Array.Copy(O(), 1, wrappedKey, 0, wrappedKey.Length);
						}
						// The recipient is passed as own key and the ephemeral key as peer, the
						// reverse of the roles in c.
						r(decoded, false, wrappedKey, recipientKey, ephemeralKey, fingerprintData, kdfParameters);
					}
					else
					{
						flag = algorithm == 25 || algorithm == 26;
						if (!flag)
						{
							throw new htc(508, "Unsupported asymmetric algorithm.");
						}
						flag = !(key is eXk);
						if (flag)
						{
							throw new htc(508, "Mismatch key and algorithm.");
						}
						byte[] wrappedKey;
						// Version 3 stores the cipher byte at offset 0 ahead of the wrapped key;
						// version 6 wraps the whole of field2.
						if (version == 3)
						{
							symmetricAlgorithm = (byte)field2.Gi(0);
							wrappedKey = field2.GV(1);
						}
						else
						{
							wrappedKey = field2.s();
						}
						eXk recipientKey = (eXk)key;
						eXk ephemeralKey = new eXk();
						ephemeralKey.B = recipientKey.B;
						ephemeralKey.fsj = field1.s();
						// This path stores the raw unwrapped key and returns early, skipping the
						// checksum check below, because c wraps the bare session key for 25 and
						// 26.
						byte[] unwrapped = d(recipientKey, ephemeralKey, wrappedKey, false);
						sessionKey.s(unwrapped, unwrapped.Length);
						return;
					}
				}
			}
			// The decoded block is a cipher byte, the key bytes, then a two-byte checksum. A
			// 19-byte block, for example, gives a 16-byte key at offsets 1 to 16 and the checksum
			// at 17 and 18.
			if (decoded.q() < 3)
			{
				throw new htc(508, "Invalid session key data.");
			}
			XYZ checksum = new XYZ();
			XYZ keyData = new XYZ();
			hXc computedChecksum = new hXc();
			checksum.s(decoded.GV(decoded.q() - 2), 2);
			symmetricAlgorithm = decoded.s()[0];
			keyData.s(decoded.GV(1), decoded.q() - 3);
			// The checksum is recomputed over the key bytes alone; a mismatch with the stored two
			// bytes raises error 130.
			Xih.W(keyData.j(), keyData.A(), computedChecksum);
			flag = !computedChecksum.z(checksum.j(), checksum.A());
			if (flag)
			{
				throw new htc(130, "Invalid public key session key.");
			}
			sessionKey.l(keyData);
		}

		/// <summary>
		/// For 16, Xih.Vj algorithms and 18, the encrypted block is the cipher byte from z(), the
		/// key, and the Xih.W checksum, the same layout k(object, hXc, hXc) parses.
		/// </summary>
		public void c(object key, hXc fingerprintData, hXc kdfParameters)
		{
			hXc plain = new hXc();
			plain.j(z());
			plain.k(sessionKey.j(), sessionKey.A());
			Xih.W(sessionKey.j(), sessionKey.A(), plain);
			int algorithm = X();
			bool flag = algorithm == 16;
			if (flag)
			{
				flag = Xih.W() || eBg.D;
				if (flag)
				{
					throw new htc(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				flag = !(key is ePY);
				if (flag)
				{
					throw new htc(508, "Mismatch key and algorithm.");
				}
				ePj elGamal = (ePj)eXh.O("ElGamal");
				elGamal.nDR((ePY)key);
				byte[][] encrypted = elGamal.nDY(plain.s());
				V(encrypted[0], encrypted[0].Length);
				N(encrypted[1], encrypted[1].Length);
			}
			else
			{
				flag = Xih.Vj(algorithm);
				if (flag)
				{
					flag = !(key is System.Security.Cryptography.RSAParameters);
					if (flag)
					{
						throw new htc(508, "Mismatch key and algorithm.");
					}
					edS rsa = new edS();
					rsa.uT((System.Security.Cryptography.RSAParameters)key);
					hXc encrypted = new hXc();
					encrypted.y(rsa.uN(plain.s()));
					V(encrypted.s(), encrypted.q());
					// Xih.Vj algorithms produce a single ciphertext, so field2 is set to zero
					// length.
					N(eet.C, 0);
				}
				else
				{
					flag = algorithm == 18;
					if (flag)
					{
						flag = !(key is eXk);
						if (flag)
						{
							throw new htc(508, "Mismatch key and algorithm.");
						}
						eXk recipientKey = (eXk)key;
						hXc wrapped = new hXc();
						// A fresh ephemeral key on the recipient's B acts as own key, so the
						// recipient can repeat the agreement using field1.
						eXk ephemeralKey = edS.Tv(recipientKey.B);
						r(wrapped, true, plain.s(), ephemeralKey, recipientKey, fingerprintData, kdfParameters);
						byte[] ephemeralPublic = ephemeralKey.F() ? Xih.y(ephemeralKey.fsj) : ephemeralKey.V(false);
						V(ephemeralPublic, ephemeralPublic.Length);
						// plain is reset and reused to build field2 as one length byte followed by
						// the wrapped block.
						plain.c();
						XBk.k(plain, wrapped.q(), 1);
						plain.k(wrapped.s(), wrapped.q());
						N(plain.s(), plain.q());
					}
					else
					{
						flag = algorithm == 25 || algorithm == 26;
						if (!flag)
						{
							throw new htc(508, "Unsupported asymmetric algorithm.");
						}
						flag = !(key is eXk);
						if (flag)
						{
							throw new htc(508, "Mismatch key and algorithm.");
						}
						int cipher = z();
						// Version 3 requires the cipher byte to be 7, 8 or 9; version 6 writes no
						// cipher byte and skips this check.
						flag = version == 3 && cipher != 7 && cipher != 8 && cipher != 9;
						if (flag)
						{
							throw new htc(123, "The symmetric algorithm used MUST be AES-128, AES-192 or AES-256.");
						}
						eXk recipientKey = (eXk)key;
						eXk ephemeralKey = edS.Tv(recipientKey.B);
						// Only the raw session key is wrapped here, not the checksummed block held
						// in plain.
						byte[] wrappedKey = d(ephemeralKey, recipientKey, sessionKey.j(), true);
						V(ephemeralKey.fsj, ephemeralKey.fsj.Length);
						plain.c();
						flag = version == 3;
						if (flag)
						{
							XBk.k(plain, cipher, 1);
						}
						plain.k(wrappedKey, wrappedKey.Length);
						N(plain.s(), plain.q());
					}
				}
			}
		}

		protected internal override void naK(hXc output)
		{
			XBk.k(output, version, 1);
			bool flag = version == 6;
			if (flag)
			{
				// The length byte counts the key-version byte plus the fingerprint, so a 20-byte
				// fingerprint is written as 21.
				XBk.k(output, fingerprint.A() + 1, 1);
				XBk.k(output, keyVersion, 1);
				output.k(fingerprint.j(), fingerprint.A());
			}
			else
			{
				XBk.T(output, keyId.s(), keyId.q());
			}
			XBk.k(output, publicKeyAlgorithm, 1);
			flag = field1.q() <= 0;
			if (flag)
			{
				// Raised after the version, identity and algorithm bytes have already been
				// appended to output.
				throw new htc(113, Xih.VG(113));
			}
			flag = Xih.Vj(publicKeyAlgorithm);
			if (flag)
			{
				XBk.O(output, field1.s(), field1.q());
			}
			else
			{
				flag = publicKeyAlgorithm == 16;
				if (flag)
				{
					XBk.O(output, field1.s(), field1.q());
					XBk.O(output, field2.s(), field2.q());
				}
				else
				{
					flag = publicKeyAlgorithm == 18;
					if (flag)
					{
						XBk.O(output, field1.s(), field1.q());
						output.k(field2.s(), field2.q());
					}
					else
					{
						flag = publicKeyAlgorithm == 25 || publicKeyAlgorithm == 26;
						if (flag)
						{
							// field1 is written without length framing because nEC reads it at a
							// fixed 32 or 56 bytes; field2 gets an explicit one-byte length.
							output.k(field1.s(), field1.q());
							XBk.k(output, field2.q(), 1);
							output.k(field2.s(), field2.q());
						}
						else
						{
							hXc message = new hXc();
							message.c("Unsupport public-key algorithms: ");
							message.G(Xih.rQ(publicKeyAlgorithm));
							throw new htc(109, message.V());
						}
					}
				}
			}
		}

		protected internal override void nEC()
		{
			version = base.s(1);
			bool flag = version != 3 && version != 6;
			if (flag)
			{
				throw new htc(108, "Unsupport version of Public-Key Encrypted Session Key Packet.");
			}
			flag = version == 6;
			if (flag)
			{
				int fingerprintLength = base.s(1);
				flag = fingerprintLength > 0;
				if (flag)
				{
					keyVersion = base.s(1);
					fingerprint.s();
					// The fingerprint size depends only on the key version, not on the length byte
					// read just before it.
					int length = ((keyVersion == 4) ? 20 : 32);
					A(fingerprint, length);
				}
				// Key version 6 takes the key ID from the first 8 fingerprint bytes and other
				// versions from the last 8; a zero length byte leaves the key ID empty.
				flag = fingerprintLength > 0 && keyVersion == 6;
				if (flag)
				{
					keyId.d(fingerprint.j(), 8);
				}
				else if (fingerprintLength > 0)
				{
					keyId.d(fingerprint.y(fingerprint.A() - 8), 8);
				}
				else
				{
					keyId.c();
				}
			}
			else
			{
				keyId.c();
				P(keyId);
				keyVersion = 4;
			}
			publicKeyAlgorithm = base.s(1);
			field1.c();
			field2.c();
			// An algorithm matching none of these branches leaves both fields empty without
			// raising an error.
			bool flag2 = Xih.Vj(publicKeyAlgorithm);
			if (flag2)
			{
				c(field1);
			}
			else
			{
				flag2 = publicKeyAlgorithm == 16;
				if (flag2)
				{
					c(field1);
					c(field2);
				}
				else
				{
					flag2 = publicKeyAlgorithm == 18;
					if (flag2)
					{
						c(field1);
						// The length byte is kept in front of the wrapped key, as the writer
						// writes field2 raw.
						int wrappedLength = base.s(1);
						hXc wrapped = new hXc();
						y(wrapped, wrappedLength);
						XBk.k(field2, wrappedLength, 1);
						field2.k(wrapped.s(), wrapped.q());
					}
					else
					{
						flag2 = publicKeyAlgorithm == 25;
						if (flag2)
						{
							y(field1, 32);
							int length = base.s(1);
							y(field2, length);
						}
						else
						{
							flag2 = publicKeyAlgorithm == 26;
							if (flag2)
							{
								y(field1, 56);
								int length = base.s(1);
								y(field2, length);
							}
						}
					}
				}
			}
		}

		public override string ToString()
		{
			base.ToString();
			base.U.G("\r\n\tVersion: ");
			base.U.i(i());
			// Version 3 shows the key ID and symmetric algorithm; other versions show the key
			// version and fingerprint instead.
			bool flag = i() == 3;
			if (flag)
			{
				base.U.G("\r\n\tKeyId: ");
				Xih.HH(k(), 8, base.U);
			}
			else
			{
				base.U.G("\r\n\tKeyVersion: ");
				base.U.i(keyVersion);
				base.U.G("\r\n\tKeyFingerprint: ");
				Xih.HH(fingerprint.j(), fingerprint.A(), base.U);
			}
			base.U.G("\r\n\tPublic-key algorithm: ");
			base.U.G(Xih.rQ(X()));
			flag = version == 3;
			if (flag)
			{
				base.U.G("\r\n\tSymmetric algorithm: ");
				base.U.G(Xih.rG(z()));
			}
			flag = Xih.Vj(X());
			if (flag)
			{
				base.U.G("\r\n\tField1: ");
				Xih.HH(h(), T(), base.U);
			}
			else
			{
				flag = X() == 16 || X() == 18 || X() == 25 || X() == 26;
				if (flag)
				{
					base.U.G("\r\n\tField1: ");
					Xih.HH(h(), T(), base.U);
					base.U.G("\r\n\tField2: ");
					Xih.HH(O(), P(), base.U);
				}
				else
				{
					base.U.G("\r\nUnsupported public-key algorithm");
				}
			}
			return base.U.V();
		}

		/// <summary>
		/// kdfParameters byte 2 selects the hash (8, 9 or 10) and byte 3 the wrap cipher (7, 8 or
		/// 9). Failures use error 123 when wrapping and 130 when unwrapping.
		/// </summary>
		public static void r(hXc output, bool wrap, byte[] data, eXk ownKey, eXk peerKey, hXc fingerprintData, hXc kdfParameters)
		{
			hXc buffer = new hXc();
			int length = data.Length;
			int errorCode = (wrap ? 123 : 130);
			int hashAlgorithm = kdfParameters.Gi(2);
			int wrapAlgorithm = kdfParameters.Gi(3);
			bool flag = wrapAlgorithm == 7 || wrapAlgorithm == 8 || wrapAlgorithm == 9;
			if (!flag)
			{
				throw new htc(errorCode, "Unsupported KDF symmetric algorithm.");
			}
			flag = hashAlgorithm == 8 || hashAlgorithm == 9 || hashAlgorithm == 10;
			if (!flag)
			{
				throw new htc(errorCode, "Unsupported KDF Hash algorithm.");
			}
			byte[] curveOid = Xih.Vt(peerKey.B);
			// The peer curve's OID, written through XBk.W, is one KDF input to J, alongside
			// algorithm id 18, the raw kdfParameters, a fixed sender label and fingerprintData.
			XBk.W(buffer, curveOid);
			byte[] algorithmId = new byte[1] { 18 };
			byte[] senderLabel = XYn.nHC("Anonymous Sender    ");
			string hashName = Xih.rn(hashAlgorithm);
			hXc kek = new hXc();
			edS ecdh = new edS();
			ecdh.TT(ownKey);
			kek.y(ecdh.J(peerKey, hashName, buffer.s(), algorithmId, kdfParameters.s(), senderLabel, fingerprintData.s()));
			// The derived key is cut to Xih.VE(wrapAlgorithm) / 8 bytes.
			kek.Gt(Xih.VE(wrapAlgorithm) / 8);
			flag = wrap;
			if (flag)
			{
				// Padding always adds 1 to 8 bytes, each holding the pad count: 19 bytes get five
				// bytes of value 5 to reach 24, and 16 bytes get a full 8.
				int padding = 8 - length % 8;
				buffer.d(data, length);
				for (int index = 0; index < padding; index++)
				{
					buffer.r((char)padding);
				}
				data = buffer.s();
				length = buffer.q();
			}
			ehV keyWrap = new ehV();
			hXc result = new hXc();
			try
			{
				result.y(wrap ? keyWrap.e(kek.s(), data, 0, length) : keyWrap.V(kek.s(), data, 0, length));
			}
			catch (Exception)
			{
				buffer.c();
				buffer.j("Failed to %s AES cipher", new object[] { wrap ? "wrap" : "unwrap" });
				throw new htc(errorCode, buffer.V());
			}
			int resultLength = result.q();
			flag = !wrap;
			if (flag)
			{
				// For example, a 24-byte result ending in 5 passes these checks and is trimmed to
				// 19 bytes.
				flag = resultLength <= 8 || result.Gi(resultLength - 1) > 16 || result.Gi(resultLength - 1) > resultLength;
				if (flag)
				{
					throw new htc(508, "Invalid padded session key.");
				}
				resultLength -= result.Gi(resultLength - 1);
			}
			output.d(result.s(), resultLength);
		}

		internal static byte[] d(eXk ownKey, eXk peerKey, byte[] data, bool encrypt)
		{
			edS agreement = new edS();
			agreement.TT(ownKey);
			byte[] sharedSecret = agreement.l(peerKey, 99, eBg.elh, eBg.elh, eBg.elh);
			byte[] info;
			int hashId;
			int keyLength;
			// The peer's F() selects the X25519 info string and a 16-byte key; otherwise the X448
			// string and a 32-byte key are used.
			if (peerKey.F())
			{
				info = XYn.nHC("OpenPGP X25519");
				hashId = 3;
				keyLength = 16;
			}
			else
			{
				info = XYn.nHC("OpenPGP X448");
				hashId = 5;
				keyLength = 32;
			}
			XYZ keyMaterial = new XYZ();
			// Both sides hash the ephemeral public key, then the recipient public key, then the
			// shared secret. The own and peer roles swap between encrypting and decrypting, so the
			// order swaps too.
			if (encrypt)
			{
				keyMaterial.j(ownKey.fsj);
				keyMaterial.j(peerKey.fsj);
			}
			else
			{
				keyMaterial.j(peerKey.fsj);
				keyMaterial.j(ownKey.fsj);
			}
			keyMaterial.j(sharedSecret);
			ehV keyWrap = new ehV();
			byte[] result;
			try
			{
				byte[] kek = Xih.h(hashId, info, eBg.elh, keyMaterial.j(), keyLength);
				result = (encrypt ? keyWrap.e(kek, data, 0, data.Length) : keyWrap.V(kek, data, 0, data.Length));
			}
			catch (Exception ex)
			{
				// The cause is appended through htc.T.
				throw encrypt ? new htc(123, "Failed to encrypt session key. " + htc.T(ex)) : new htc(130, "Failed to decrypt session key. " + htc.T(ex));
			}
			return result;
		}
	}
}
