/*
 * Reads integers, floats and strings from a raw byte source supplied by the subclass through nd.
 * TS, Tf, Tg, Td, Tn and Tr assemble bytes little-endian first, while TP, Ty, TA, TV, Te and TX
 * read big-endian first. Every typed read gets its bytes from p, which returns a shared 128-byte
 * buffer for short reads. Each result must therefore be used before the next read overwrites it.
 */
using System;
using System.IO;
using System.Text;

namespace ehp200V
{
	/**
	 * Provides higher-level data reading in both byte orders on top of a raw byte reader.
	 */
	abstract class SlZ : Sle
	{

		/// <summary>
		/// Shared scratch space for p; each read of 128 bytes or fewer overwrites its front, and
		/// bytes past the requested length are stale.
		/// </summary>
		private byte[] smallBuffer;

		private readonly int SmallBufferSize = 128;

		public abstract void Ti();

		public abstract void TW();

		public abstract void OQ(int value);

		public abstract int TH();

		public abstract bool bu();

		public abstract void Ou(int value);

		public abstract int nd(byte[] buffer, int offset, int length);

		protected SlZ()
		{
			// Prepare a small buffer for byte reading
			smallBuffer = new byte[SmallBufferSize];
		}

		public int N(byte[] buffer, int length)
		{
			// Always fills from index 0 and passes back nd's count unchanged.
			int read = nd(buffer, 0, length);
			return read;
		}

		public virtual int bz()
		{
			byte[] bytes = p(1);
			int value = (255 & bytes[0]);
			return value;
		}

		public int TS()
		{
			byte[] bytes = p(2);
			// Byte 0 is the low byte: 0x34, 0x12 gives 0x1234 (4660).
			int value = (65280 & (bytes[1] << 8)) | (255 & bytes[0]);
			return value;
		}

		public int Tf()
		{
			byte[] bytes = p(3);
			int value = (16711680 & (bytes[2] << 16)) | (65280 & (bytes[1] << 8)) | (255 & bytes[0]);
			return value;
		}

		public int Tg()
		{
			byte[] bytes = p(4);
			// Casting the masked high byte back to int makes it the sign bit, so bytes[3] of 0x80
			// or more gives a negative result.
			int value = ((int) (4278190080L & (bytes[3] << 24))) | (16711680 & (bytes[2] << 16)) | (65280 & (bytes[1] << 8))
				| (255 & bytes[0]);
			return value;
		}

		public long Td()
		{
			byte[] bytes = p(8);
			// Bytes 4–7 build the high half in a ulong and bytes 0–3 the low half in a uint. Their
			// OR is the 64-bit value, negative when bytes[7] is 0x80 or more.
			ulong nMost = (18374686479671623680ul & ((ulong) bytes[7] << 56))
				 | (71776119061217280ul & ((ulong) bytes[6] << 48))
				 | (280375465082880ul & ((ulong) bytes[5] << 40))
				 | (1095216660480ul & ((ulong) bytes[4] << 32));
			uint nLeast = (uint)((4278190080u & (uint)(bytes[3] << 24))
				 | (16711680u & (uint)(bytes[2] << 16))
				 | (65280u & (uint)(bytes[1] << 8))
				 | (255u & (uint)bytes[0]));
			long value = ((long)nMost) | (4294967295L & ((long)nLeast));
			return value;
		}

		public float Tn()
		{
			byte[] bytes = p(4);
			// BitConverter uses the host's byte order, so this is a little-endian read only on
			// little-endian machines.
			float value = F(bytes, 0);
			return value;
		}

		public double Tr()
		{
			byte[] bytes = p(8);
			double value = x(bytes, 0);
			return value;
		}

		public int TP()
		{
			byte[] bytes = p(2);
			// Byte 0 is the high byte here: 0x12, 0x34 gives 0x1234.
			int value = (65280 & (bytes[0] << 8)) | (255 & bytes[1]);
			return value;
		}

		public int Ty()
		{
			byte[] bytes = p(3);
			int value = (16711680 & (bytes[0] << 16)) | (65280 & (bytes[1] << 8)) | (255 & bytes[2]);
			return value;
		}

		public int TA()
		{
			byte[] bytes = p(4);
			int value = ((int) (4278190080L & (bytes[0] << 24))) | (16711680 & (bytes[1] << 16))
				 | (65280 & (bytes[2] << 8)) | (255 & bytes[3]);
			return value;
		}

		public long TV()
		{
			byte[] bytes = p(8);
			ulong nMost = (18374686479671623680ul & ((ulong) bytes[0] << 56))
				 | (71776119061217280ul & ((ulong) bytes[1] << 48))
				 | (280375465082880ul & ((ulong) bytes[2] << 40))
				 | (1095216660480ul & ((ulong) bytes[3] << 32));
			uint nLeast = (uint)((4278190080u & (uint)(bytes[4] << 24))
				 | (16711680u & (uint)(bytes[5] << 16))
				 | (65280u & (uint)(bytes[6] << 8))
				 | (255u & (uint)bytes[7]));
			long value = ((long)nMost) | (4294967295L & ((long)nLeast));
			return value;
		}

		public float Te()
		{
			byte[] bytes = p(4);
			// Copies exactly four bytes because p may return the whole 128-byte buffer, and v
			// reverses the entire array it is given.
			float value = a(new byte[] { bytes[0], bytes[1], bytes[2], bytes[3] }, 0);
			return value;
		}

		public double TX()
		{
			byte[] bytes = p(8);
			double value = o(new byte[] { bytes[0], bytes[1], bytes[2], bytes[3], bytes[4], bytes[5], bytes[6], bytes[7] }, 0);
			return value;
		}

		public byte[] Ol(int length)
		{
			byte[] bytes = new byte[length];
			N(bytes, length);
			byte[] result = bytes;
			return result;
		}

		public virtual string AP(int length, Encoding encoding)
		{
			byte[] bytes = p(length);
			// Decodes only the first length bytes, so stale bytes later in the shared buffer are
			// ignored.
			string value = v(bytes, 0, length, encoding);
			return value;
		}

		public static float F(byte[] bytes, int offset)
		{
			float value = BitConverter.ToSingle(bytes, offset);
			return value;
		}

		public static float a(byte[] bytes, int offset)
		{
			bytes = v(bytes, offset);
			float value = BitConverter.ToSingle(bytes, 0);
			return value;
		}

		public static double x(byte[] bytes, int offset)
		{
			double value = BitConverter.ToDouble(bytes, offset);
			return value;
		}

		public static double o(byte[] bytes, int offset)
		{
			bytes = v(bytes, offset);
			double value = BitConverter.ToDouble(bytes, 0);
			return value;
		}

		public static string v(byte[] bytes, int offset, int length, Encoding encoding)
		{
			if (bytes == null)
			{
				return null;
			}

			try
			{
				return encoding.GetString(bytes, offset, length);
			}
			catch (Exception e)
			{
				// Any decoding failure surfaces as an IOException carrying the original error as
				// its inner exception.
				throw new IOException(null, e);
			}
		}

		public static byte[] v(byte[] bytes, int offset)
		{
			int length = bytes.Length;
			byte[] reversed = new byte[length];

			for (int i = 0; i < length; i++)
			{
				// With offset 0 this mirrors the array: {1,2,3,4} becomes {4,3,2,1}.
				reversed[i] = bytes[length - i - 1 + offset];
			}
			return reversed;
		}

		protected byte[] p(int length)
		{
			// The returned array can be longer than length, so callers index only the first length
			// bytes.
			if (length <= SmallBufferSize)
			{
				N(smallBuffer, length);
				return smallBuffer;
			}
			return Ol(length);
		}
	}
}
