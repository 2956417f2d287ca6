/*
 * Decodes quoted-printable bytes incrementally. Each call prepends whatever the previous call left
 * undecoded, copies plain bytes, turns '=' plus two hex digits into one byte and drops soft line
 * breaks. An escape cut off at the end of the input is saved for the next call.
 */
namespace ConnectionProperties {
	internal sealed class QuotedPrintableDecoder{
		internal byte[] decodedRemainder=new byte[0];
		public QuotedPrintableDecoder() {
		}
		public byte[] Decode(byte[] data, int offset, int count) {
			byte[] single=new byte[1];
			byte[] input=new byte[decodedRemainder.Length + count];
			ArrayUtil.xL(this.decodedRemainder, 0, input, 0, this.decodedRemainder.Length);
			ArrayUtil.xL(data, offset, input, this.decodedRemainder.Length, count);
			ByteBuffer2 output = new ByteBuffer2();
			int current;
			int position=0;
			byte[] hex=new byte[2];
			for (; position < input.Length; ) {
				int next=position;
				current=((int)input[next++]);
				// 61 is '='. A truncated escape breaks out with position still on the '=', so the
				// whole escape is kept in decodedRemainder.
				if (current == 61) {
					if (next >= input.Length) {
						break;
					}
					int first = (int)input[next++];
					// A doubled '=' must be followed by CR LF, and the byte after them becomes the
					// first hex digit; anything else throws.
					if (first == 61) {
						if (next + 2 >= input.Length) {
							break;
						}
						if (input[next++] == 13 && input[next++] == 10) {
							first=((int)input[next++]);
						} else {
							throw new EdiException(1, "Protocol error.");
						}
					}
					hex[0]=((byte)first);
					if (next >= input.Length) {
						break;
					}
					hex[1]=((byte)input[next++]);
					if (hex[0] == 13 && hex[1] == 10) {
						position=next;
					} else {
						if (((hex[0] >= 48 && hex[0] <= 57) || ((hex[0] >= 65 && hex[0] <= 70) || (hex[0] >= 97 && hex[0] <= 102))) && (((hex[1] >= 48 && hex[1] <= 57) || ((hex[1] >= 65 && hex[1] <= 70) || (hex[1] >= 97 && hex[1] <= 102))))) {
							// Each ASCII hex digit maps to 0–15 by subtracting 87, 55 or 48. For
							// example, "=3D" gives 3<<4 | 13 = 0x3D.
							int value = (int)((byte)((((int)hex[0]) - ((hex[0] > 96) ? 87 : ((hex[0] > 64) ? 55 : 48)) << 4) & 240));
							value=value | ((int)((byte)(((int)hex[1]) - ((hex[1] > 96) ? 87 : ((hex[1] > 64) ? 55 : 48)) & 15)));
							single[0]=((byte)(value & 255));
							output.V(single, 0, 1);
						} else {
							throw new EdiException(1, "Protocol error.");
						}
					}
				} else {
					output.N(current);
				}
				position=next;
			}
			this.decodedRemainder=StringUtil.V(input, position, input.Length - position);
			byte[] result=output.X();
			return result;
		}
	}
}
