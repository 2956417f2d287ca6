/*
 * Builds and parses a Wrap token. For sending, it pairs the caller's data with an 8-byte random
 * confounder and 1 to 8 padding bytes, has the lgO base compute the checksum and encrypted
 * sequence number, and writes everything with p. For receiving, the base constructor parses the
 * headers and v extracts and checks the user data. Both directions rely on wrapLength, the
 * confounder plus data plus padding, which the base reads through Hb to size the framing header.
 */
using System;

namespace dgp220H
{
	/// <summary>Represents a GSS-API Wrap token.</summary>
	internal class lgF : lgO
	{
		/// <summary>
		/// Padding table indexed by pad length: entry n holds n bytes of value n; the static
		/// constructor fills entries 1 to 8.
		/// </summary>
		public static byte[][] s;

		/// <summary>Received token data.</summary>
		public byte[] a = null;

		/// <summary>The user provided data.</summary>
		public byte[] dml = null;

		/// <summary>Random confounder bytes.</summary>
		public byte[] H = null;

		/// <summary>Padding bytes.</summary>
		public byte[] G = null;

		/// <summary>Message length.</summary>
		private int wrapLength = 0;

		/// <summary>Message offset.</summary>
		private int dataOffset = 0;

		/// <summary>User data length.</summary>
		private int dataLength = 0;

		/// <summary>
		/// Initializes this class.
		/// </summary>
		/// <param name="tokenLength">the length of the data needed to encode the specific fields of the object which extends this abstract class to be passed as a GSS-API MIC token in an wire format.</param>
		/// <param name="data">the user provided data.</param>
		/// <param name="offset">the offset of the user provided data.</param>
		/// <param name="length">the length of the user provided data.</param>
		/// <param name="mechanism">the GSSAPI mechanism.</param>
		/// <param name="encryption">Encrypt information.</param>
		public lgF(int tokenLength, byte[] data, int offset, int length, lgs mechanism, GssMessageProperties encryption) : base(tokenLength, mechanism, encryption)
		{
			H = re.a(8);
			G = GetPadding(length);
			// Example: 13 data bytes with 3 padding bytes give wrapLength 8 + 13 + 3 = 24, a
			// multiple of 8.
			wrapLength = H.Length + length + G.Length;
			dataOffset = offset;
			dataLength = length;
			dml = data;
			dmi = mechanism;
			E = encryption;
			// Must run last, because it computes the checksum over the confounder, data and
			// padding set above and builds the token header l that p later writes.
			j(H, dml, offset, length, G);
		}

		/// <summary>
		/// Initializes this class.
		/// </summary>
		/// <param name="token">Wire protocol format of GSS-API Wrap token to parse.</param>
		/// <param name="mechanism">the GSSAPI mechanism.</param>
		/// <param name="encryption">Encrypt information.</param>
		public lgF(byte[] token, lgs mechanism, GssMessageProperties encryption) : base(token, mechanism, encryption)
		{
			dmi = mechanism;
			E = encryption;
			this.a = token;
			// The payload length is what the framing header's K() reports minus the fixed header
			// and checksum size from Y().
			wrapLength = W.K() - Y();
		}

		/// <summary>
		/// Unwrap an encrypted response token.
		/// </summary>
		public byte[] v()
		{
			byte[] plain = new byte[wrapLength];
			// The payload starts after the framing header and the fixed header plus checksum.
			int offset = W.Y() + Y();
			H = new byte[8];
			// With encryption, S decrypts the payload into plain; otherwise the confounder, data
			// and padding are read as they stand.
			if (E.Y())
			{
				this.S.h(this, this.a, offset, wrapLength, plain, 0);
			}
			else
			{
				aPy.V(this.a, offset, H, 0, 8);
				// The last payload byte gives the padding length, and a value above 8 is reduced
				// modulo 8, so 10 becomes 2.
				int padLength = (int)this.a[offset + wrapLength - 1];
				if (padLength < 0)
				{
					padLength = 0;
				}
				if (padLength > 8)
				{
					padLength %= 8;
				}
				G = s[padLength];
				aPy.V(this.a, offset + 8, plain, 0, wrapLength - 8 - padLength);
			}
			// f throws if the checksum differs, and returns false when the upper four bytes of the
			// decrypted sequence number are not all 0xFF.
			if (!f(H, plain, 0, wrapLength - 8 - G.Length, G))
			{
				throw new ArgumentException("Corrupt checksum or sequence number in Wrap token");
			}
			// The result drops the confounder and padding: wrapLength 24 with 8 confounder and 3
			// padding bytes leaves 13 data bytes.
			byte[] result = new byte[wrapLength - H.Length - G.Length];
			aPy.V(plain, 0, result, 0, result.Length);
			return result;
		}

		/// <summary>
		/// Serializes this Wrap token.
		/// </summary>
		public byte[] Q()
		{
			lyc encoder = new lyc();
			p(encoder);
			byte[] result = encoder.cJ();
			return result;
		}

		public void p(lyc encoder)
		{
			base.p(encoder);
			// Without encryption, the confounder, the data range and the padding follow the header
			// as they stand; otherwise S writes their encrypted form.
			if (!this.E.Y())
			{
				encoder.yt(this.H);
				encoder.Ou(this.dml, this.dataOffset, this.dataLength);
				encoder.yt(this.G);
				return;
			}
			this.S.h(this, this.H, this.dml, this.dataOffset, this.dataLength, this.G, encoder);
		}

		/// <summary>
		/// Reported to the base so that the framing header length covers this payload.
		/// </summary>
		protected override int Hb()
		{
			int length = this.wrapLength;
			return length;
		}

		/// <summary>Calculates the padding to add so the length of the buffer is a multiple of 8.</summary>
		/// <param name="length">the minimum length</param>
		private byte[] GetPadding(int length)
		{
			// When the mechanism's L() is 23, the padding is always one byte. Otherwise it fills
			// up to the next multiple of 8 and is never empty: 13 bytes get 3, and 16 bytes get a
			// full 8.
			int count = 0;
			if (this.dmi.L() == 23)
			{
				count = 1;
			}
			else
			{
				count = length % 8;
				count = 8 - count;
			}
			return lgF.s[count];
		}

		static lgF()
		{
			byte[][] array = new byte[9][];
			array[1] = new byte[] { 1 };
			array[2] = new byte[] { 2, 2 };
			array[3] = new byte[] { 3, 3, 3 };
			array[4] = new byte[] { 4, 4, 4, 4 };
			array[5] = new byte[] { 5, 5, 5, 5, 5 };
			array[6] = new byte[] { 6, 6, 6, 6, 6, 6 };
			array[7] = new byte[] { 7, 7, 7, 7, 7, 7, 7 };
			array[8] = new byte[] { 8, 8, 8, 8, 8, 8, 8, 8 };
			lgF.s = array;
		}
	}

}
