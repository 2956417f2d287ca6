/*
 * Holds a token with an id, a payload m and, when unencrypted, a trailing checksum U. The sending
 * constructor only records the id, the mechanism and the sequence number; derived classes then
 * call K to build the header dmm and the checksum. The parsing constructor reads the header, the
 * payload length and the payload, undoes the rotation and, without encryption, splits off the
 * checksum and checks its size. Checksums are computed over the data followed by the header bytes,
 * with key usage Q, for etypes 17 and 18 only.
 */
using System;

namespace dgp220H
{
	/// <summary>GSSAPI Initial context token</summary>
	internal class lgP
	{
		/// <summary>The GSSAPI mechanism.</summary>
		public lgs s;

		/// <summary>Gets the top level Mechanism's (de)encryption class (Encode/Decode).</summary>
		public lgZ O;

		/// <summary>The token id.</summary>
		public int dmn;

		/// <summary>The sequence number taken from the mechanism.</summary>
		public int w;

		/// <summary>Gets the GSSAPI packet payload.</summary>
		public byte[] m;

		/// <summary>The length of the payload.</summary>
		public int dmo;

		/// <summary>The checksum of the token.</summary>
		public byte[] U;

		/// <summary>Encryption information.</summary>
		public GssMessageProperties V = null;

		/// <summary>The token header.</summary>
		protected lgc dmm = null;

		/// <summary>
		/// Key usage number used for the checksum.
		/// </summary>
		public int Q = 0;

		/// <summary>Gets the adjusted EC (extra count) for some send.</summary>
		public int dmp = 0;

		/// <summary>The right rotation count of the payload.</summary>
		public int H = 0;

		/// <summary>Initializes this class.</summary>
		public lgP(int tokenId, lgs mechanism, GssMessageProperties encryption)
		{
			dmn = tokenId;
			s = mechanism;
			V = encryption;
			O = mechanism.j();
			w = mechanism.v();
		}

		/// <summary>Initializes this class.</summary>
		public lgP(byte[] token, lgs mechanism, GssMessageProperties encryption)
		{
			s = mechanism;
			V = encryption;
			O = mechanism.j();
			lyO reader = new lyO(token);
			dmm = new lgc(reader, this);
			dmn = dmm.p;

			// Only token id 1284 is accepted, and it uses key usage 22 for checksums.
			if (dmn == 1284)
			{
				Q = 22;
			}
			else
			{
				throw new ArgumentException("Unsupported Token (" + dmn + ").");
			}
			dmo = reader.ci();
			m = reader.yV(dmo);
			// The rotation must be undone before the checksum is taken from the tail.
			Unrotate();

			if (!encryption.Y())
			{
				// The checksum is the last ec bytes of the payload, and ec must equal dmp or the
				// token is rejected.
				int ec = lgZ.G(mechanism.L());
				U = new byte[ec];
				aPy.V(m, dmo - ec, U, 0, ec);
				if (ec != dmp)
				{
					throw new ArgumentException(lgs.j(dmn) + " : EC incorrect!");
				}
			}
		}

		/// <summary>
		/// Undoes the right rotation of the payload.
		/// </summary>
		private void Unrotate()
		{
			// Example: dmo 10 and H 3 copy m[3..9] to the front and m[0..2] to the end; an H that
			// is a multiple of dmo leaves m unchanged.
			if (H % dmo != 0)
			{
				H %= dmo;
				byte[] array = new byte[dmo];
				aPy.V(m, H, array, 0, dmo - H);
				aPy.V(m, 0, array, dmo - H, H);
				m = array;
			}
		}

		/// <summary>Verifies the checksum in the GSS-API wrap token.</summary>
		/// <param name="data">The data to calculate the checksum on.</param>
		/// <param name="offset">The offset within data</param>
		/// <param name="length">The length of data.</param>
		protected bool X(byte[] data, int offset, int length)
		{
			byte[] checksum = GetChecksum(data, offset, length);
			return lgZ.h(checksum, U);
		}

		/// <summary>
		/// Calculate an integrity checksum in case encryption does not apply.
		/// </summary>
		/// <param name="data">the data to calculate the checksum over.</param>
		/// <param name="offset">the offset within data where the the actual data
		/// begins.</param>
		/// <param name="length">the length of the data following offset.</param>
		/// <param name="encryption">Encryption information.</param>
		protected void K(byte[] data, int offset, int length, GssMessageProperties encryption)
		{
			V.U(0);
			dmm = new lgc(dmn, encryption.Y(), this);
			// Tokens built here use key usage 24 for checksums, against 22 for received ones.
			Q = 24;

			if (!encryption.Y())
			{
				U = GetChecksum(data, offset, length);
				// Once computed, the checksum length is stored big-endian in header bytes 4 and 5;
				// a length of 12 gives 0 and 12.
				dmm.N[4] = (byte)(U.Length >> 8);
				dmm.N[5] = (byte)(U.Length);
			}
		}

		private byte[] GetChecksum(byte[] data, int offset, int length)
		{
			byte[] checksum;

			// For token 1284 with bit 0x02 of header byte 2 clear, header bytes 4 to 7 are zeroed
			// first, so the checksum is taken over a header with those bytes zero.
			if (((dmm.N[2] & 0x02) == 0) && (dmn == 1284))
			{
				dmm.N[4] = 0;
				dmm.N[5] = 0;
				dmm.N[6] = 0;
				dmm.N[7] = 0;
			}
			checksum = CalculateChecksum(dmm.N, data, offset, length, Q);
			return checksum;
		}

		/// <summary>Calculates the checksum over the data followed by the header, using the
		/// 	key of the mechanism.</summary>
		/// <param name="header">the token header appended after the data.</param>
		/// <param name="data">the data to calculate the checksum over.</param>
		/// <param name="offset">the offset within data.</param>
		/// <param name="length">the length of the data.</param>
		/// <param name="usage">the key usage number.</param>
		private byte[] CalculateChecksum(byte[] header, byte[] data, int offset, int length, int usage)
		{
			// The header goes after the data, not before it.
			int total = ((header != null) ? header.Length : 0) + length;
			byte[] buffer = new byte[total];
			aPy.V(data, offset, buffer, 0, length);
			if (header != null)
			{
				aPy.V(header, 0, buffer, length, header.Length);
			}
			byte[] result;
			// Only etypes 17 and 18 are handled, with the key from s.D().
			switch (s.L())
			{
			case 17:
			case 18:
				result = O.h(s.D(), usage, buffer, 0, total);
				break;
			default:
				throw new ArgumentException("Unsupported etype: " + s.L());
			}
			return result;
		}
	}
}
