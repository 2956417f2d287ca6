/*
 * Decodes Base64 text held in a byte array into raw bytes, and can resume across calls. A static
 * table maps each ASCII byte to its 6-bit value, to a negative value for bytes to skip, or to 99
 * as a pad marker. DecodeBase64 gathers four accepted values at a time and emits one to three
 * bytes per group. The partly filled group lives in instance fields, so a group split over two
 * calls is finished by the next call on the same instance, and one instance should serve only one
 * stream.
 */
namespace QueryEngine {
	internal sealed class Base64Decoder {
		/// <summary>
		/// Translates the specified byte array of Base64 text back into a byte array.
		/// </summary>
		/// <param name="input">byte array of base64 text</param>
		/// <param name="offset">The offset of where in the input to start decoding base64</param>
		/// <param name="length">The length to decode base64</param>
		/// <returns>decoded base64 in a byte array</returns>
		public byte[] DecodeBase64(byte[] input,
									int offset,
									int length) {
			int currOffset = offset;
			// inLength is the exclusive end index; for example, offset 10 and length 20 scan
			// indexes 10 to 29.
			int inLength = length + offset;
			ByteBuffer buf = new ByteBuffer();
			while (currOffset < inLength) {
				while (currOffset < inLength && quadCount < 4) {
					// Bytes of 128 or more fall outside the table, and bytes with a negative entry
					// are dropped, so any byte without a value is skipped rather than rejected.
					if (input[currOffset] < 128 && DecodeTable[input[currOffset]] >= 0) {
						quad[quadCount++] = DecodeTable[input[currOffset]];
					}
					currOffset ++;
				}

				// Input ran out in the middle of a group. quad and quadCount are not reset, so the
				// next call continues filling this group.
				if (quadCount < 4) {
					return buf.ToArray();
				}
				// The pad marker 99 sets how many bytes the group yields: 99 in quad[2] and
				// quad[3] gives 1, 99 only in quad[3] gives 2, and no marker gives 3.
				int i = (quad[3] == 99 ? (quad[2] == 99 ? 1: 2): 3);
				switch (i) {
					case 1 :
						buf.AppendByte((byte) (((quad[0] << 2) | ((int) ((uint)(byte) quad[1] >> 4))) & 0xff));
						break;
					case 2 :
						buf.AppendByte((byte) (((quad[0] << 2) | ((int) ((uint)(byte) quad[1] >> 4))) & 0xff));
						buf.AppendByte((byte) (((quad[1] << 4) | ((int) ((uint)(byte) quad[2] >> 2))) & 0xff));
						break;
					case 3 :
						// Worked example with values 19, 22, 5, 46: (19<<2)|(22>>4) = 77;
						// ((22<<4)|(5>>2)) & 0xff = 353 & 0xff = 97; ((5<<6)|46) & 0xff = 366 &
						// 0xff = 110.
						buf.AppendByte((byte) (((quad[0] << 2) | ((int)((uint)(byte) quad[1] >> 4))) & 0xff));
						buf.AppendByte((byte) (((quad[1] << 4) | ((int)((uint)(byte) quad[2] >> 2))) & 0xff));
						buf.AppendByte((byte) (((quad[2] << 6) | (byte) quad[3]) & 0xff));
						break;
				}
				// The group is reset only after it has been emitted, so decoding continues with
				// the next four values, even after a pad marker.
				quadCount = 0;
			}
			return buf.ToArray();
		}

		/// <summary>
		/// The table is filled by position through i++, so inserting or removing one line shifts
		/// every entry after it.
		/// </summary>
		static Base64Decoder() {
			DecodeTable = new sbyte[128];
			DecodeTableLength = DecodeTable.Length;
			var i = 0;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = 62;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = 63;
			DecodeTable[i++] = 52;
			DecodeTable[i++] = 53;
			DecodeTable[i++] = 54;
			DecodeTable[i++] = 55;
			DecodeTable[i++] = 56;
			DecodeTable[i++] = 57;
			DecodeTable[i++] = 58;
			DecodeTable[i++] = 59;
			DecodeTable[i++] = 60;
			DecodeTable[i++] = 61;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = 99;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = 0;
			DecodeTable[i++] = 1;
			DecodeTable[i++] = 2;
			DecodeTable[i++] = 3;
			DecodeTable[i++] = 4;
			DecodeTable[i++] = 5;
			DecodeTable[i++] = 6;
			DecodeTable[i++] = 7;
			DecodeTable[i++] = 8;
			DecodeTable[i++] = 9;
			DecodeTable[i++] = 10;
			DecodeTable[i++] = 11;
			DecodeTable[i++] = 12;
			DecodeTable[i++] = 13;
			DecodeTable[i++] = 14;
			DecodeTable[i++] = 15;
			DecodeTable[i++] = 16;
			DecodeTable[i++] = 17;
			DecodeTable[i++] = 18;
			DecodeTable[i++] = 19;
			DecodeTable[i++] = 20;
			DecodeTable[i++] = 21;
			DecodeTable[i++] = 22;
			DecodeTable[i++] = 23;
			DecodeTable[i++] = 24;
			DecodeTable[i++] = 25;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = 26;
			DecodeTable[i++] = 27;
			DecodeTable[i++] = 28;
			DecodeTable[i++] = 29;
			DecodeTable[i++] = 30;
			DecodeTable[i++] = 31;
			DecodeTable[i++] = 32;
			DecodeTable[i++] = 33;
			DecodeTable[i++] = 34;
			DecodeTable[i++] = 35;
			DecodeTable[i++] = 36;
			DecodeTable[i++] = 37;
			DecodeTable[i++] = 38;
			DecodeTable[i++] = 39;
			DecodeTable[i++] = 40;
			DecodeTable[i++] = 41;
			DecodeTable[i++] = 42;
			DecodeTable[i++] = 43;
			DecodeTable[i++] = 44;
			DecodeTable[i++] = 45;
			DecodeTable[i++] = 46;
			DecodeTable[i++] = 47;
			DecodeTable[i++] = 48;
			DecodeTable[i++] = 49;
			DecodeTable[i++] = 50;
			DecodeTable[i] = 51;
		}

		/// <summary>
		/// Holds up to four table values between calls; quadCount is how many are filled.
		/// </summary>
		private sbyte[] quad = new sbyte[4];
		private int quadCount = 0;
		private static sbyte[] DecodeTable;

		/// <summary>
		/// Length of the decoding table.
		/// </summary>
		private static int DecodeTableLength;
		/// <summary>
		/// Default constructor.
		/// </summary>
		public Base64Decoder() {
		}


	}
}
