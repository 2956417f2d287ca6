/*
 * Decodes Base64 text to bytes across successive calls. Decode maps each input byte through the
 * static table and collects the resulting sextets in a four-slot group held by the instance. Each
 * full group gives one to three bytes, depending on '=' padding. Bytes of 128 or above, and bytes
 * the table marks -1 such as spaces and line breaks, are skipped. A group still partly filled when
 * the input ends waits for the next call.
 */
namespace DataProvider {
	/*
	*
	* Incremental Base64 decoder. Characters that are not part of the
	* alphabet are skipped; an incomplete group is kept for the next call.
	*
	*/
	internal sealed class Base64Decoder {
		/// <summary>
		/// Sextets of the current group and how many are filled; both are kept between Decode calls
		/// so that a group split across two inputs still decodes.
		/// </summary>
		private sbyte[] quartet = new sbyte[4];
		private int quartetCount = 0;

		/*
		* Decoding table
		* value -1: invalid character
		* value 99: '=' padding
		*/
		private static sbyte[] DecodeTable;
		private static int tableSize;
		private const sbyte PaddingValue = 99;
		static Base64Decoder() {
			DecodeTable = new sbyte[] {
				-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
				-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
				-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 62, -1, -1, -1, 63,
				52, 53, 54, 55, 56, 57, 58, 59, 60, 61, -1, -1, -1, 99, -1, -1,
				-1, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14,
				15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, -1, -1, -1, -1, -1,
				-1, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40,
				41, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 0, 0, 0, 0, 0
			};
			tableSize = DecodeTable.Length;
		}
		public Base64Decoder() {}
		/*
		*
		* Decode Base64 data into octets
		* @return A byte array containing the decoded data
		*
		*/
		public byte[] Decode(byte[] data, int offset, int count) {
			int end = count + offset;
			ByteBuffer output = new ByteBuffer();
			int index = offset;
			while (index < end) {
				while (quartetCount < 4) {
					if (index >= end) {
						return output.ToArray();
					}
					if (data[index] < tableSize && DecodeTable[data[index]] >= 0) {
						quartet[quartetCount++] = DecodeTable[data[index]];
					}
					index++;
				}
				// Padding in the last slot gives 2 bytes, padding in the last two slots gives 1,
				// and no padding gives 3. For example, "QQ==" gives sextets 16,16,99,99, so one
				// byte (16<<2 | 16>>4) = 65.
				int outputBytes = quartet[3] == PaddingValue ? quartet[2] == PaddingValue ? 1 : 2 : 3;
				switch (outputBytes) {
				case 1:
					output.AppendByte((byte) ((quartet[0] << 2 | quartet[1] >> 4) & 255));
					break;
				case 2:
					output.AppendByte((byte) ((quartet[0] << 2 | quartet[1] >> 4) & 255));
					output.AppendByte((byte) ((quartet[1] << 4 | quartet[2] >> 2) & 255));
					break;
				case 3:
					output.AppendByte((byte) ((quartet[0] << 2 | quartet[1] >> 4) & 255));
					output.AppendByte((byte) ((quartet[1] << 4 | quartet[2] >> 2) & 255));
					output.AppendByte((byte) ((quartet[2] << 6 | (byte) quartet[3]) & 255));
					break;
				}
				quartetCount = 0;
			}
			return output.ToArray();
		}
	}
}
