/*
 * Reads Avro binary values one after another from an attached byte array, keeping a single cursor
 * that every read advances. Attach sets the array and the cursor. Length-prefixed reads first
 * decode a zig-zag varint through ReadLong, so calls must follow the order in which the values
 * were written.
 */
namespace BigQueryConnector {
	/// <summary>
	///     This is the main class used to retrive Avro binary values out of a byte array.
	/// </summary>
	internal class BinaryDecoder {
		///    
		///     <summary>
		///       Bytes to read from.
		///     </summary>
		private byte[] data;

		///    
		///     <summary>
		///       How far along we are in the byte array.
		///     </summary>
		private int position;

		///    
		///     <summary>
		///       reused for byte values of the same length
		///     </summary>
		private readonly byte[] scratch = new byte[16];

		public void Attach(byte[] b) {
			Attach(b, 0);
		}

		public void Attach(byte[] b, int d) {
			data = b;
			position = d;
		}

		public void Skip(int b) {
			position += b;
		}

		public int Position() {
			int r = position;
			return r;
		}

		public byte[] GetBuffer() {
			byte[] r = data;
			return r;
		}

		/// <summary>
		/// Reads a zig-zag length then that many bytes into a new array.
		/// </summary>
		public byte[] ReadBytes() {
			long length = this.ReadLong();
			// The length must fit in what is left after the cursor. With 20 bytes and the cursor
			// at 15, a length of 5 is read and a length of 6 throws.
			bool invalid = length < 0 || length > data.Length - position;
			if (invalid){
				throw new BigQueryException("", "Invalid bytes length " + length);
			}
			byte[] r = new byte[(int)length];
			ReadInto(r);
			byte[] f = r;
			return f;
		}

		public void ReadInto(byte[] b) {
			Clock.W(data, position, b, 0, b.Length);
			position += b.Length;
		}

		public bool ReadBoolean() {
			byte[] k = data;
			bool v;
			int i;
			// Consumes one byte; only the value 1 reads as true.
			position = (i = position) + 1;
			v = k[i] == 1;
			return v;
		}

		public float ReadFloat() {
			try {
				float v = LittleEndianReader.I(data, position);
				position += 4;
				return v;
			} catch (System.IO.IOException k) {
				throw new BigQueryException("", StringUtils.sA(k), (System.Exception)k);
			}
		}

		public double ReadDouble() {
			try {
				double v = LittleEndianReader.E(data, position);
				position += 8;
				return v;
			} catch (System.IO.IOException k) {
				throw new BigQueryException("", StringUtils.sA(k), (System.Exception)k);
			}
		}

		public long ReadLong() {
			// Each byte carries seven bits, and a set high bit means more bytes follow. XOR joins
			// the groups because their bits never overlap, so bytes 0xAC 0x02 give 300. Zig-zag
			// decoding then maps 300 to 150 and 3 to -2.
			int v = data[position++] & 255;
			int n = v & 127;
			long value;
			if (v > 127) {
				v = data[position++] & 255;
				n ^= (v & 127) << 7;
				if (v > 127) {
					v = data[position++] & 255;
					n ^= (v & 127) << 14;
					if (v > 127) {
						v = data[position++] & 255;
						n ^= (v & 127) << 21;
					}
				}
			}
			if (v > 127) {
				value = ReadLongTail(n);
			} else {
				value = n;
			}
			ulong j = (ulong)value;
			j >>= 1;
			long j2 = (long)j ^ -(value & 1L);
			return j2;
		}

		private long ReadLongTail(long b) {
			int i = 1;
			// Continues from bit 28 at the fifth byte, allowing ten bytes in all. The cursor moves
			// only after the last byte, and a continuation bit on the tenth byte throws.
			int v = data[position] & 255;

			b ^= (v & 127L) << 28;
			if (v > 127) {
				v = data[position + i++] & 255;
				b ^= (v & 127L) << 35;

				if (v > 127) {
					v = data[position + i++] & 255;
					b ^= (v & 127L) << 42;

					if (v > 127) {
						v = data[position + i++] & 255;
						b ^= (v & 127L) << 49;

						if (v > 127) {
							v = data[position + i++] & 255;
							b ^= (v & 127L) << 56;

							if (v > 127) {
								v = data[position + i++] & 255;
								b ^= (v & 127L) << 63;

								if (v > 127) {
									throw new BigQueryException("", "Invalid long encoding");
								}
							}
						}
					}
				}
			}
			position += i;
			long s = b;
			return s;
		}

		public string ReadString() {
			long length = this.ReadLong();
			// Negative lengths and lengths above 2147483639 throw before anything is read.
			bool invalid = length > 2147483639 || length < 0;
			if (invalid){
				throw new BigQueryException("", "Invalid String length " + length);
			}
			string o = StringUtils.e(data, position, (int)length, StringUtils.aus);
			position += (int)length;
			string o2 = o;
			return o2;
		}
	}
}
