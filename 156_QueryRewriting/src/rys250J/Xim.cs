/*
 * Holds one segment of a sequenced, acknowledged datagram protocol as a byte buffer in an eAS. The
 * buffer holds a flag byte, header length, sequence number, acknowledgement number and data
 * length, then the payload. A segment is either built field by field and finished by uW, which
 * writes the data length, or parsed from received bytes, with only sequence and acknowledgement
 * numbers cached. The lbk and lbl links serve the Xik queue, which keeps segments in ascending
 * sequence order and uses an instance from the no-argument constructor as its head.
 */
using System;

namespace rys250J
{
	sealed class Xim : Xio {
		// Header and payload buffer.
		private eAS lenAtom = new eAS();
		// Sequence number.
		private long seq = -1L;
		// Acknowledged number.
		private long ack = -1L;
		public double Y = 0D;
		// Retransmit count.
		public int lbj = 0;
		// Previous segment in queue.
		public Xim lbk = null;
		// Next segment in queue.
		public Xim lbl = null;

		internal Xim() {

		}

		/// <summary>
		/// Header fields go at offsets 0, 1, 3, 7 and 11, with the lengths left as 0 until uN and
		/// uW. The flag byte always has bit 6 set; for example, flag 2 (ACK) gives 0x42.
		/// </summary>
		public Xim(int flag, int val, int src_id, long seq, long ack) {
			byte flags = (byte)(((1 << 6) | flag) & 0xFF);
			this.lenAtom.nww(flags);
			this.lenAtom.nwE(0);
			this.lenAtom.nwt(seq);
			this.lenAtom.nwt(ack);
			this.lenAtom.nwE(0);
			this.seq = seq;
			this.ack = ack;
		}

		/// <summary>
		/// Flags and lengths are read from the buffer on each call, while sequence and
		/// acknowledgement numbers come from offsets 3 and 7 once here.
		/// </summary>
		public Xim(byte[] msgin) {
			lenAtom.nuH(msgin);
			parse_header();

			this.seq = lenAtom.nuY(3);
			this.ack = lenAtom.nuY(7);
		}

		// Header length.
		public int T() {
			int ver = lenAtom.nuI(1);
			return ver;
		}

		// Data length, big-endian.
		public int N() {
			int data_length = lenAtom.nuI(11) & 0xFFFF;
			return data_length;
		}

		public override int nEp() {
			int rs = lenAtom.q();
			return rs;
		}

		public long W() {
			long rs = this.seq;
			return rs;
		}

		public long X() {
			long rs = this.ack;
			return rs;
		}

		// SYN flag.
		public bool G() {
			bool rs = (lenAtom.nug(0) & 1) == 1;
			return rs;
		}

		// ACK flag.
		public bool q() {
			bool rs = (lenAtom.nug(0) & 2) == 2;
			return rs;
		}

		// EACK flag.
		public bool M() {
			bool rs = (lenAtom.nug(0) & 4) == 4;
			return rs;
		}

		// RST flag.
		public bool e() {
			bool rs = (lenAtom.nug(0) & 8) == 8;
			return rs;
		}

		// NUL flag.
		public bool z() {
			bool rs = (lenAtom.nug(0) & 16) == 16;
			return rs;
		}

		// Sequence numbers acknowledged by EACK.
		public long[] uT() {
			// EACK entries are 4-byte sequence numbers after the 13-byte base header; for example,
			// header length 21 gives two entries read at offsets 13 and 17.
			int count = (T() - 13) / 4;
			long[] eack = new long[count];
			for (int i = 0; i < count; i++) {
				eack[i] = this.W(13 + i * 4);
			}
			return eack;
		}

		/// <summary>
		/// k, c, O and G append to the buffer, so header extras must come before uN fixes the
		/// header length and the payload after it.
		/// </summary>
		public void k(int value) {
			lenAtom.nwE(value);
		}

		public void c(long val)
		{
			lenAtom.nwt(val);
		}

		public void O(byte[] content)	{
			lenAtom.nwf(content);
		}

		public void G(byte[] data, int ofs, int len) {
			lenAtom.s(data, ofs, len);
		}

		/// <summary>
		/// Example: the base header plus two EACK numbers make a 21-byte buffer, so 21 is written
		/// as the header length.
		/// </summary>
		public void uN() {
			lenAtom.j(1, lenAtom.q());
		}

		/**
		 * <summary>Output segment byte array.</summary>
		 * @returns array
		 */
		public byte[] uW() {
			// Example: a 21-byte header followed by 5 payload bytes makes a 26-byte buffer, so 5
			// is written at offset 11 before the bytes are returned.
			set_data_length();
			finish_header();

			byte[] rs = lenAtom.T();
			return rs;
		}

		// Payload of the segment.
		public byte[] uX() {
			int data_length = N();
			byte[] rs;
			if (data_length == 0) {
				// With no payload the shared static empty array F is returned, so every such
				// caller gets the same array.
				rs = F;
			} else {
				rs = lenAtom.N(T(), data_length);
			}
			return rs;
		}

		public int T(int offset) {
			int qB = lenAtom.nuI(offset);
			return qB;
		}

		public long W(int offset) {
			long qB = lenAtom.nuY(offset);
			return qB;
		}

		// Data length is the buffer length without the header.
		private void set_data_length() {
			lenAtom.j(11, lenAtom.q() - T());
		}

		private void finish_header() {

		}

		private void parse_header()
		{ 

		}

		public String P(Boolean output)
		{
			String io = (output ? "SEND: " : "RECV: ");
			String rs = describe(io);
			return rs;
		}

		/// <summary>
		/// A comma is added only once the builder has grown past the prefix, so the first flag name
		/// has none. SYN segments also show the values at offsets 13, 15 and 17, and EACK segments
		/// list their acknowledged numbers.
		/// </summary>
		private String describe(String sb) {
			sb += "[";
			hXc bytewritter = new hXc();
			bytewritter.c(sb);

			//append bit information.
			if (G()) {
				bytewritter.G("SYN");
			}
			if (this.q()) {
				if (bytewritter.q() > sb.Length) {
					bytewritter.G(",");
				}
				bytewritter.G("ACK");
			}
			if (this.M()) {
				if (bytewritter.q() > sb.Length) {
					bytewritter.G(",");
				}
				bytewritter.G("EACK");
			}
			if (this.z()) {
				if (bytewritter.q() > sb.Length) {
					bytewritter.G(",");
				}
				bytewritter.G("NUL");
			}
			if (this.e()) {
				if (bytewritter.q() > sb.Length) {
					bytewritter.G(",");
				}
				bytewritter.G("RST");
			}
			if (N() > 0) {
				if (bytewritter.q() > sb.Length) {
					bytewritter.G(",");
				}
				bytewritter.G("DATA");
			}

			bytewritter.G("] Seq=");
			bytewritter.e(W());
			bytewritter.G(", Ack=");
			bytewritter.e(this.X());

			if (this.G()) {
				bytewritter.G(", MaxOutstandingSegments=");
				bytewritter.i(this.T(13));
				bytewritter.G(", MaxSegmentSize=");
				bytewritter.i(this.T(15));
				bytewritter.G(", Options=");
				bytewritter.P(this.T(17));
			}
			if (this.M()) {
				long[] eack = this.uT();
				for (int i = 0; i < eack.Length; i++) {
					if (i > 0) {
						bytewritter.G(",");
					} else {
						bytewritter.G(", EACK=");
					}
					bytewritter.e(eack[i]);
				}
			}

			bytewritter.G(", DataLen=");
			bytewritter.i(this.N());

			String rs = bytewritter.V();
			return rs;
		}

		/// <summary>
		/// True when the big-endian header length in bytes 1–2 plus the data length in bytes 11–12
		/// equals the array length, for example 13 + 5 for an 18-byte array; arrays under 13 bytes
		/// throw IndexOutOfRangeException.
		/// </summary>
		public static bool r(byte[] data)
		{
			int headerLen = (data[1] & 0xFF) << 8 | data[2] & 0xFF;
			int pyloadLen = (data[11] & 0xFF) << 8 | data[12] & 0xFF;
			bool rs = headerLen + pyloadLen == data.Length;
			return rs;
		}

		/// <summary>
		/// Tests the SYN bit of the first raw byte, the same bit G() reads from a built segment.
		/// </summary>
		public static bool e(byte[] val)
		{
			bool rs = (val[0] & 1) == 1;
			return rs;
		}

		public override String ToString() {
			// Adds the Xio timing fields and the retransmit count lbj to the flag description.
			string rs = base.ToString() + " " + describe("") + " RetransmitCount:" + lbj;
			return rs;
		}

		public static byte[] F = new byte[0];
	}
}
