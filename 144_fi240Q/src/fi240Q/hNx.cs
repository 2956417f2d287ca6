/*
 * Encodes and decodes messages in a compact binary format over dlo. Integers are zigzag varints,
 * field headers are a delta from the previous field id packed with a 4-bit type, and booleans are
 * folded into their field header. Writer and reader both keep the last field id in c and push it
 * onto dlx for each nested struct, so struct begin and end calls must pair up.
 */
using fi240Q;
namespace fi240Q {
	internal partial class hNx : hNN {
		private void WriteRawByte(byte value) {
			O[0] = value;
			dlo.n(O);
		}

		private void WriteIntAsByte(int value) {
			WriteRawByte((byte)value);
		}

		/// <summary>
		/// Seven bits per byte, low bits first, with the high bit set on all but the last; 300
		/// becomes 0xAC 0x02. dly must hold up to five bytes.
		/// </summary>
		private void WriteVarint32(uint value) {
			int length = 0;
			while (true) {
				if ((value & ~127u) == 0u) {
					dly[length++] = (byte)value;
					break;
				}
				dly[length++] = (byte)(value & 127u | 128u);
				value >>= 7;
			}
			dlo.dl(dly, 0, length);
		}

		public override void Hb(hYh message) {
			// Protocol id byte, then version 1 in the low five bits with the message type in the
			// top three (type 1 gives 0x21), then the sequence id as a plain varint, then the
			// name.
			WriteRawByte(130);
			WriteRawByte((byte)(1 | (int)message.y() << 5 & 224));
			WriteVarint32((uint)message.w());
			HN(message.k());
		}

		public override void Ht(hYP structHeader) {
			// Saves the enclosing struct's last field id so field deltas in the nested struct
			// start from 0.
			dlx.Push(c);
			c = 0;
		}

		public override void KU() {
			c = dlx.Pop();
		}

		public override void HY(hNZ field) {
			// A bool field's header waits in X until HO knows the value, which then takes the type
			// nibble.
			if (field.F() == (hYW)2) {
				X = field;
			}
			else {
				WriteFieldHeader(field, 255);
			}
		}

		private void WriteFieldHeader(hNZ field, byte typeOverride) {
			// 255 means derive the type from the field; any other value is written in its place.
			byte type = typeOverride == 255 ? ToCompactType(field.F()) : typeOverride;
			// Ids rising by 1 to 15 fit one byte as delta << 4 | type: after field 3, field 5 of
			// compact type 8 is 0x28. Anything else writes the type byte and then a zigzag id.
			if (field.h() > c && field.h() - c <= 15) {
				WriteIntAsByte(field.h() - c << 4 | type);
			}
			else {
				WriteRawByte(type);
				HH(field.h());
			}
			c = field.h();
		}

		public override void KX() {
			WriteRawByte(0);
		}

		public override void HV(hYF map) {
			// An empty map is a single 0 byte with no key/value type byte, which KK relies on.
			if (map.B() == 0) {
				WriteIntAsByte(0);
			}
			else {
				WriteVarint32((uint)map.B());
				WriteIntAsByte(ToCompactType(map.x()) << 4 | ToCompactType(map.n()));
			}
		}

		public override void HS(hYO list) {
			this.F(list.I(), list.w());
		}

		public override void HR(hYV set) {
			this.F(set.ab(), set.at());
		}

		/// <summary>
		/// Inside a struct the value becomes the pending field's type nibble, 1 for true and 2 for
		/// false; in collections it is a standalone byte.
		/// </summary>
		public override void HO(bool value) {
			if (X.HasValue) {
				WriteFieldHeader(X.Value, value ? (byte)1 : (byte)2);
				X = null;
			}
			else {
				WriteRawByte(value ? (byte)1 : (byte)2);
			}
		}

		public override void HG(sbyte value) {
			WriteRawByte((byte)value);
		}

		public override void HH(short value) {
			WriteVarint32(IntToZigZag(value));
		}

		public override void HK(int value) {
			WriteVarint32(IntToZigZag(value));
		}

		public override void Ha(long value) {
			WriteVarint64(LongToZigZag(value));
		}

		public override void Hi(double value) {
			byte[] buffer = new byte[8];
			FixedLongToBytes(System.BitConverter.DoubleToInt64Bits(value), buffer, 0);
			dlo.n(buffer);
		}

		public override void HN(string value) {
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(value);
			WriteBinaryRange(bytes, 0, bytes.Length);
		}

		public override void HZ(byte[] value) {
			WriteBinaryRange(value, 0, value.Length);
		}

		private void WriteBinaryRange(byte[] buffer, int offset, int length) {
			WriteVarint32((uint)length);
			dlo.dl(buffer, offset, length);
		}

		public override void KP() {
		}

		public override void Kb() {
		}

		public override void Kt() {
		}

		public override void KY() {
		}

		public override void Kf() {
		}

		protected void F(hYW elementType, int size) {
			// Sizes up to 14 share the header byte with the element type (3 elements of type 5
			// give 0x35); larger sizes use 0xF0 | type followed by a varint.
			if (size <= 14) {
				WriteIntAsByte(size << 4 | ToCompactType(elementType));
			}
			else {
				WriteIntAsByte(240 | ToCompactType(elementType));
				WriteVarint32((uint)size);
			}
		}

		private void WriteVarint64(ulong value) {
			int length = 0;
			while (true) {
				if ((value & ~127ul) == 0ul) {
					dlz[length++] = (byte)value;
					break;
				}
				dlz[length++] = (byte)(value & 127ul | 128ul);
				value >>= 7;
			}
			dlo.dl(dlz, 0, length);
		}

		private ulong LongToZigZag(long value) {
			// Zigzag keeps small magnitudes short: 0, -1, 1, -2 map to 0, 1, 2, 3.
			return (ulong)(value << 1 ^ value >> 63);
		}

		private uint IntToZigZag(int value) {
			return (uint)(value << 1 ^ value >> 31);
		}

		private void FixedLongToBytes(long value, byte[] buffer, int offset) {
			buffer[offset] = (byte)(value & 255L);
			buffer[offset + 1] = (byte)(value >> 8 & 255L);
			buffer[offset + 2] = (byte)(value >> 16 & 255L);
			buffer[offset + 3] = (byte)(value >> 24 & 255L);
			buffer[offset + 4] = (byte)(value >> 32 & 255L);
			buffer[offset + 5] = (byte)(value >> 40 & 255L);
			buffer[offset + 6] = (byte)(value >> 48 & 255L);
			buffer[offset + 7] = (byte)(value >> 56 & 255L);
		}

		public override hYh KV() {
			byte protocolId = (byte)aJ();
			// Rejects any stream that does not start with the same id and version 1 that Hb
			// writes.
			if (protocolId != 130) {
				byte expectedId = 130;
				throw new hYG(string.Concat("Expected protocol id ", expectedId.ToString("X"), " but got ", protocolId.ToString("X")));
			}
			byte versionAndType = (byte)aJ();
			byte version = (byte)(versionAndType & 31);
			if (version != 1) {
				throw new hYG(string.Concat("Expected version ", (byte)1, " but got ", version));
			}
			byte messageType = (byte)(versionAndType >> 5 & 7);
			int sequenceId = (int)ReadVarint32();
			string name = al();
			return new hYh(name, (hYC)messageType, sequenceId);
		}

		public override hYP KR() {
			dlx.Push(c);
			c = 0;
			return dlv;
		}

		public override void KO() {
			c = dlx.Pop();
		}

		public override hNZ KG() {
			byte header = (byte)aJ();
			// A 0 byte ends the struct and yields the shared stop field l.
			if (header == 0) {
				return l;
			}
			short delta = (short)((header & 240) >> 4);
			short fieldId;
			// A zero delta means the full id follows as a zigzag varint.
			if (delta == 0) {
				fieldId = aq();
			}
			else {
				fieldId = (short)(c + delta);
			}
			hNZ field = new hNZ("", ToFieldType((byte)(header & 15)), fieldId);
			// For bools the nibble is the value, 1 for true; aM returns it from j without reading
			// again.
			if (IsBoolType(header)) {
				j = (byte)(header & 15) == 1;
			}
			c = field.h();
			return field;
		}

		public override hYF KK() {
			int size = (int)ReadVarint32();
			if (size < 0) {
				throw new hYG(string.Concat("Negative map size: ", size));
			}
			byte types = size == 0 ? (byte)0 : (byte)aJ();
			return new hYF(ToFieldType((byte)(types >> 4)), ToFieldType((byte)(types & 15)), size);
		}

		public override hYO Ki() {
			byte header = (byte)aJ();
			int size = header >> 4 & 15;
			// A size nibble of 15 means the real size follows as a varint.
			if (size == 15) {
				size = (int)ReadVarint32();
			}
			if (size < 0) {
				throw new hYG(string.Concat("Negative collection size: ", size));
			}
			hYW elementType = ToFieldType(header);
			return new hYO(elementType, size);
		}

		public override hYV KZ() {
			return new hYV(Ki());
		}

		public override bool aM() {
			// A value cached by KG is used once and cleared; otherwise the bool is a collection
			// element byte.
			if (j.HasValue) {
				bool value = j.Value;
				j = null;
				return value;
			}
			return aJ() == 1;
		}

		public override sbyte aJ() {
			dlo.I(C, 0, 1);
			return (sbyte)C[0];
		}

		public override short aq() {
			return (short)ZigZagToInt(ReadVarint32());
		}

		public override int aW() {
			return ZigZagToInt(ReadVarint32());
		}

		public override long ad() {
			return ZigZagToLong(ReadVarint64());
		}

		public override double aE() {
			byte[] buffer = new byte[8];
			dlo.I(buffer, 0, 8);
			return System.BitConverter.Int64BitsToDouble(BytesToLong(buffer));
		}

		public override string al() {
			int length = (int)ReadVarint32();
			if (length == 0) {
				return "";
			}
			return System.Text.Encoding.UTF8.GetString(ReadBytes(length));
		}

		public override byte[] aP() {
			int length = (int)ReadVarint32();
			return ReadBytes(length);
		}

		private byte[] ReadBytes(int length) {
			if (length < 0) {
				throw new hYG(string.Concat("Negative length: ", length));
			}
			if (length == 0) {
				return new byte[0];
			}
			const int chunkSize = 65536;
			if (length <= chunkSize) {
				byte[] buffer = new byte[length];
				dlo.I(buffer, 0, length);
				return buffer;
			}
			// Lengths above 64 KiB are read in 64 KiB pieces into a growing stream, so memory
			// grows with the data actually read rather than with the declared length.
			byte[] chunk = new byte[chunkSize];
			using (System.IO.MemoryStream stream = new System.IO.MemoryStream(chunkSize)) {
				int remaining = length;
				while (remaining > 0) {
					int count = System.Math.Min(remaining, chunkSize);
					dlo.I(chunk, 0, count);
					stream.Write(chunk, 0, count);
					remaining -= count;
				}
				return stream.ToArray();
			}
		}

		public override void KS() {
		}

		public override void KH() {
		}

		public override void Ka() {
		}

		public override void KN() {
		}

		public override void ac() {
		}

		private uint ReadVarint32() {
			uint result = 0u;
			int shift = 0;
			while (true) {
				byte current = (byte)aJ();
				result |= (current & 127u) << shift;
				if ((current & 128) != 128) {
					break;
				}
				shift += 7;
			}
			return result;
		}

		private ulong ReadVarint64() {
			int shift = 0;
			ulong result = 0ul;
			while (true) {
				byte current = (byte)aJ();
				result |= (ulong)(current & 127) << shift;
				if ((current & 128) != 128) {
					break;
				}
				shift += 7;
			}
			return result;
		}

		private int ZigZagToInt(uint value) {
			// Undoes zigzag: 3 becomes 1 ^ -1 = -2.
			return (int)(value >> 1) ^ -(int)(value & 1u);
		}

		private long ZigZagToLong(ulong value) {
			return (long)(value >> 1) ^ -(long)(value & 1ul);
		}

		private long BytesToLong(byte[] buffer) {
			return (buffer[7] & 255L) << 56 | (buffer[6] & 255L) << 48 | (buffer[5] & 255L) << 40 | (buffer[4] & 255L) << 32 | (buffer[3] & 255L) << 24 | (buffer[2] & 255L) << 16 | (buffer[1] & 255L) << 8 | buffer[0] & 255L;
		}

		private bool IsBoolType(byte header) {
			int type = header & 15;
			return type == 1 || type == 2;
		}

		private static hYW ToFieldType(byte type) {
			// Compact types 1 and 2 both map to (hYW)2, the type HY treats as bool, since the
			// nibble itself carries the value.
			switch ((byte)(type & 15)) {
				case 0:
					return (hYW)0;
				case 1:
				case 2:
					return (hYW)2;
				case 3:
					return (hYW)3;
				case 4:
					return (hYW)6;
				case 5:
					return (hYW)8;
				case 6:
					return (hYW)10;
				case 7:
					return (hYW)4;
				case 8:
					return (hYW)11;
				case 9:
					return (hYW)15;
				case 10:
					return (hYW)14;
				case 11:
					return (hYW)13;
				case 12:
					return (hYW)12;
				default:
					throw new hYG(string.Concat("don't know what type: ", (byte)(type & 15)));
			}
		}

		private byte ToCompactType(hYW type) {
			return dlw[(byte)type];
		}

		static hNx() {
			dlv = new hYP("");
			l = new hNZ("", (hYW)0, 0);
			dlw = new byte[16];
			// Inverts ToFieldType into dlw. Counting down means compact type 1 is stored last for
			// (hYW)2, so writers emit 1 unless HO overrides it. Unmapped hYW values stay 0.
			for (byte compactType = 12; compactType > 0; compactType--) {
				dlw[(byte)ToFieldType(compactType)] = compactType;
			}
		}
	}
}
