/*
 * Shared core of the MIC and Wrap tokens. A sending token is created with a length; j computes its
 * checksum J and encrypted sequence number h, and p writes the framing header, token header, h and
 * J. The byte constructor parses a received token in that same order, and f later checks J and
 * decrypts the sequence number. The checksum covers the token header bytes, an optional
 * confounder, the data and optional padding, using MD5 or the rc4-hmac variant chosen by the
 * header's algorithm. Derived classes supply their payload size through Hb, which p adds to Y()
 * when sizing the framing header.
 */
using System;

namespace dgp220H
{
	/// <summary>Base class of the GSS-API MIC and Wrap tokens.</summary>
	internal abstract class lgO
	{
		/// <summary>Eight zero bytes.</summary>
		public static byte[] A = new byte[8];

		/// <summary>Framing header of the token.</summary>
		public lgi W;

		/// <summary>Token header holding the algorithms.</summary>
		public lgu l;

		/// <summary>Encrypt information</summary>
		public GssMessageProperties E;

		/// <summary>Gets the length of the fields specific to the derived token.</summary>
		/// <returns> the total length of the data needed to encode the specific fields of the object which extends this abstract class to be passed as a GSS-API MIC token to the server in an wire format</returns>
		protected abstract int Hb();

		/// <summary>Length of the token data.</summary>
		public int w = 0;

		/// <summary>Checksum of the token.</summary>
		public byte[] J = null;

		/// <summary>Encrypted sequence number.</summary>
		public byte[] h = null;

		/// <summary>Sequence number.</summary>
		public byte[] dmj = null;

		/// <summary>The GSSAPI mechanism.</summary>
		public lgs dmi;

		/// <summary>
		/// Sequence number taken from the mechanism; j writes it into dmj.
		/// </summary>
		protected int dmk;

		/// <summary>
		/// Mechanism object that encrypts and decrypts the sequence number and, in derived tokens,
		/// the payload.
		/// </summary>
		protected lgZ S;

		/// <summary>Flag indicating whether the server requires encryption.</summary>
		private bool encryptionRequired = true;

		/// <summary>Initializes this class.</summary>
		/// <param name="length">the length of the data needed to encode the specific fields of the object which extends this abstract class to be passed as a GSS-API MIC token in an wire format.</param>
		/// <param name="mechanism">the GSSAPI mechanism.</param>
		/// <param name="encryption">Encrypt information.</param>
		protected lgO(int length, lgs mechanism, GssMessageProperties encryption)
		{
			this.w = length;
			E = encryption;
			dmi = mechanism;
			encryptionRequired = mechanism.m();
			S = mechanism.j();
			dmk = mechanism.v();
		}

		/// <summary>Initializes this class.</summary>
		/// <param name="token">Wire protocol format of GSS-API MIC token to parse.</param>
		/// <param name="mechanism">the GSSAPI mechanism.</param>
		/// <param name="encryption">Encrypt information.</param>
		protected lgO(byte[] token, lgs mechanism, GssMessageProperties encryption)
		{
			E = encryption;
			encryptionRequired = mechanism.m();
			S = mechanism.j();
			lyO reader = new lyO(token);
			W = new lgi(reader);
			// Encryption is switched off before the token header is parsed, since lgu receives the
			// properties.
			if (!encryptionRequired)
			{
				encryption.w(false);
			}
			this.l = new lgu(reader, encryption);
			// After the headers come the 8-byte encrypted sequence number and a checksum whose
			// size depends on the etype.
			h = reader.yV(8);
			J = reader.yV(lgZ.G(mechanism.L()));
		}

		/// <summary>Writes the framing header, the token header, the encrypted sequence number and the checksum.</summary>
		/// <param name="encoder">the encoder to write to.</param>
		public void p(lyc encoder)
		{
			lgi header = new lgi(Y() + Hb());
			// The token header is rebuilt with 513, the same value j used, so the written header
			// matches the bytes the checksum was computed over.
			this.l = new lgu(513, E, S);
			header.v(encoder);
			this.l.Y(encoder);
			encoder.yt(h);
			encoder.yt(J);
		}

		/// <summary>Gets the length of the token header and checksum.</summary>
		protected int Y()
		{
			// 16 fixed bytes plus the etype's checksum size from lgZ.G.
			int length = 16 + lgZ.G(dmi.L());
			return length;
		}

		/// <summary>Gets the sequence number.</summary>
		public int L()
		{
			int sequenceNumber;
			// The byte order of the stored sequence number depends on the etype, matching how j
			// wrote it.
			if (dmi.L() == 23)
			{
				sequenceNumber = lyu.S(dmj, 0);
			}
			else
			{
				sequenceNumber = lyu.D(dmj, 0);
			}
			return sequenceNumber;
		}

		/// <summary>Verifies the checksum and decrypts the sequence number.</summary>
		/// <returns>true if the upper bytes of the sequence number are all 0xFF.</returns>
		protected bool f(byte[] confounder, byte[] data, int offset, int length, byte[] padding)
		{
			byte[] checksum = ComputeChecksum(confounder, data, offset, length, padding);
			// A mismatch throws rather than returning false; false only means the sequence number
			// check failed.
			if (!lgZ.h(checksum, J))
			{
				throw new ArgumentException("GSS Checksum verify failed.");
			}
			// The sequence number is decrypted with the computed checksum, so it only means
			// anything once the checksum has matched.
			dmj = S.a(checksum, h, 0, 8);
			byte marker = 255;
			bool result = dmj[4] == marker && dmj[5] == marker && dmj[6] == marker && dmj[7] == marker;
			return result;
		}

		/// <summary>Calculates a MIC for the specified confounder and the specified data.</summary>
		/// <param name="confounder">the confounder bytes.</param>
		/// <param name="data">the data which should be wrapped.</param>
		/// <param name="offset">the offset of the data.</param>
		/// <param name="length">the length of the data.</param>
		/// <param name="padding">the padding bytes.</param>
		protected void j(byte[] confounder, byte[] data, int offset, int length, byte[] padding)
		{
			// Resets the properties with U(0) and, if the mechanism needs no encryption, turns
			// encryption off before the header is built from them.
			E.U(0);
			if (!encryptionRequired)
			{
				E.w(false);
			}
			this.l = new lgu(513, E, S);
			// The checksum must exist before the sequence number is encrypted, because S.S takes J
			// for that.
			J = ComputeChecksum(confounder, data, offset, length, padding);
			dmj = new byte[8];
			// When L() is 23 the sequence number is written with lyF.B, otherwise with lyF.Y; L()
			// reads it back with the matching lyu call.
			if (dmi.L() == 23)
			{
				lyF.B(dmj, 0, dmk);
			}
			else
			{
				lyF.Y(dmj, 0, dmk);
			}
			h = S.S(J, dmj, 0, 8);
		}

		private byte[] ComputeChecksum(byte[] confounder, byte[] data, int offset, int length, byte[] padding)
		{
			byte[] header = this.l.R;
			byte[] prefix = header;
			// The confounder is appended after the token header bytes R; without one, the header
			// alone is the prefix.
			if (confounder != null)
			{
				prefix = new byte[header.Length + confounder.Length];
				aPy.V(header, 0, prefix, 0, header.Length);
				aPy.V(confounder, 0, prefix, header.Length, confounder.Length);
			}
			// The algorithm and message type come from the token header l, so l must be built by
			// j, p or parsing before this call.
			byte[] checksum = ComputeChecksumForAlgorithm(this.l.p, prefix, padding, data, offset, length, this.l.q);
			return checksum;
		}

		/// <summary>Calculates the checksum of the token data with the given signing algorithm.</summary>
		/// <param name="algorithm">the signing algorithm.</param>
		/// <param name="header">the bytes placed before the data.</param>
		/// <param name="padding">the bytes placed after the data.</param>
		/// <param name="data">the data to calculate the checksum on.</param>
		/// <param name="offset">the offset of the data.</param>
		/// <param name="length">the length of the data.</param>
		/// <param name="messageType">the token message type.</param>
		private byte[] ComputeChecksumForAlgorithm(int algorithm, byte[] header, byte[] padding, byte[] data, int offset, int length, int messageType)
		{
			switch (algorithm)
			{
			// Algorithm 0: MD5 over the prefix, the data and the padding.
			case 0:
			{
				lyc encoder = new lyc();
				encoder.yt(header);
				encoder.Ou(data, offset, length);
				if (padding != null)
				{
					encoder.yt(padding);
				}
				byte[] digest = re.n("MD5", encoder.cJ());
				return digest;
			}
			case 4352:
			{
				int total;
				int start;
				byte[] buffer;
				// With neither prefix nor padding, the caller's array is hashed in place;
				// otherwise the parts are joined into one new buffer.
				if (header == null && padding == null)
				{
					buffer = data;
					total = length;
					start = offset;
				}
				else
				{
					total = ((header != null) ? header.Length : 0) + length + ((padding != null) ? padding.Length : 0);
					buffer = new byte[total];
					int position = 0;
					if (header != null)
					{
						aPy.V(header, 0, buffer, 0, header.Length);
						position = header.Length;
					}
					aPy.V(data, offset, buffer, position, length);
					position += length;
					if (padding != null)
					{
						aPy.V(padding, 0, buffer, position, padding.Length);
					}
					start = 0;
				}
				// The usage is 15 for message type 257 and 23 otherwise; GetUsageBytes then maps
				// 23 to 13.
				int usage = 23;
				if (messageType == 257)
				{
					usage = 15;
				}
				byte[] fullChecksum = ComputeRc4HmacChecksum(dmi.D(), usage, buffer, start, total);
				// Only the first 8 bytes of the 16-byte checksum are kept.
				byte[] checksum = new byte[8];
				aPy.V(fullChecksum, 0, checksum, 0, checksum.Length);
				return checksum;
			}
			case 512:
			// Algorithms 512 and 1024 are rejected; the error shows the algorithm bytes written by
			// yx.
			case 1024:
			{
				lyc encoder = new lyc();
				encoder.yx(algorithm);
				throw new ArgumentException("Deprecate encrypt type. (SGN ALG [" + yh.wP(encoder.cJ()) + "])");
			}
			default:
			{
				lyc encoder = new lyc();
				encoder.yx(algorithm);
				throw new ArgumentException("Unsupported signing algorithm. (SGN ALG [" + yh.wP(encoder.cJ()) + "])");
			}
			}
		}

		/// <summary>Calculates a Kerberos V checksum using the rc4-hmac encoding type.</summary>
		/// <param name="sessionKey">the Kerberos V session key.</param>
		/// <param name="messageType">the GSS-API token message usage type (see RFC 4121).</param>
		/// <param name="checksumData">the token data.</param>
		/// <param name="offset">the offset within checksumData where the data begins.</param>
		/// <param name="length">the length of the data within checksumData.</param>
		private byte[] ComputeRc4HmacChecksum(byte[] sessionKey, int messageType, byte[] checksumData, int offset, int length)
		{
			byte[] signatureKey = null;
			try
			{
				// The key derivation input is the text signaturekey with one extra zero byte at
				// the end, which comes from the array's default value.
				byte[] bytes = yh.FT("signaturekey");
				byte[] terminated = new byte[bytes.Length + 1];
				aPy.V(bytes, 0, terminated, 0, bytes.Length);
				signatureKey = DT.n("HMACMD5", sessionKey, terminated);
			}
			catch (Exception x)
			{
				ArgumentException result = new ArgumentException("Calculate rc4hmac Checkum Failed!", x);
				throw result;
			}
			// The message is the 4-byte little-endian usage number followed by the data. It is
			// hashed with MD5, and the digest is then passed to DT.n with HMACMD5 and the derived
			// key.
			byte[] usageBytes = GetUsageBytes(messageType);
			lyc encoder = new lyc();
			encoder.yt(usageBytes);
			encoder.Ou(checksumData, offset, length);
			byte[] data = encoder.cJ();
			byte[] digest = re.n("MD5", data);
			byte[] checksum = DT.n("HMACMD5", signatureKey, digest);
			// A result of exactly 16 bytes is returned as it is, a shorter one throws, and a
			// longer one is cut to 16.
			if (checksum.Length == 16)
			{
				return checksum;
			}
			if (checksum.Length <= 16)
			{
				throw new ArgumentException("rc4hmac: checksum size too short: " + checksum.Length + "; expecting : 16");
			}
			byte[] truncated = new byte[16];
			aPy.V(checksum, 0, truncated, 0, truncated.Length);
			return truncated;
		}

		/// <summary>When calculating the Checksum for GSS-API packet, then the Usage Number is different depending on the acceptor or initiator, and depending whether its MIC or Wrap.</summary>
		/// <param name="usage">the MIC or Wrap usage number</param>
		private byte[] GetUsageBytes(int usage)
		{
			// Example: usage 23 maps to 13 and becomes the bytes 13, 0, 0, 0; usage 15 passes
			// through as 15, 0, 0, 0.
			int number = ToAcceptorUsage(usage);
			byte[] bytes = new byte[]
			{
				(byte)(number & 255),
				(byte)(number >> 8 & 255),
				(byte)(number >> 16 & 255),
				(byte)(number >> 24 & 255)
			};
			return bytes;
		}

		/// <summary>Converts the initiator usage number to the acceptor usage number if needed.</summary>
		/// <param name="usage">the MIC or Wrap usage number</param>
		private int ToAcceptorUsage(int usage)
		{
			int result;
			switch (usage)
			{
			// 3 and 9 both become 8, 23 becomes 13, and every other number is left unchanged.
			case 3:
				result = 8;
				break;
			case 9:
				result = 8;
				break;
			case 23:
				result = 13;
				break;
			default:
				result = usage;
				break;
			}

			return result;
		}
	}

}
