/*
 * Decodes integers, floats and strings from a byte source whose cursor, seeking and raw copying
 * are left to subclasses. Every typed read goes through ReadBufferedBytes, which fills one shared
 * 128-byte buffer for small sizes or a fresh array for larger ones, by way of ReadInto and the
 * abstract ReadBytes. The little-endian and big-endian variants differ only in which byte lands in
 * the low position. Because the buffer is shared, each read decodes its bytes before returning,
 * and two interleaved reads on one instance would overwrite each other's bytes.
 */
using System;
using System.IO;
using System.Text;

namespace App.Keyed
{
	internal abstract class BinaryReaderBase : ColumnDataReader
	{
		/// <summary>
		/// Reads of up to this many bytes reuse buffer; larger reads allocate a new array.
		/// </summary>
		private readonly int bufferSize = 128;
		private byte[] buffer;

		public abstract void Mark();

		public abstract void Reset();

		public abstract void SetPosition(int p0);

		public abstract int GetRemaining();

		public abstract bool HasMore();

		public abstract void Skip(int p0);

		public abstract int ReadBytes(byte[] p0, int p1, int p2);

		protected BinaryReaderBase()
		{
			this.buffer = new byte[this.bufferSize];
		}

		public int ReadInto(byte[] a, int b)
		{
			// The count that ReadBytes returns is passed back as is; nothing here retries a short
			// read.
			int c = this.ReadBytes(a, 0, b);
			return c;
		}

		public virtual int ReadByte()
		{
			byte[] a = this.ReadBufferedBytes(1);
			// The result is always in the range 0..255.
			int b = 255 & (int) a[0];
			return b;
		}

		public int ReadInt16LE()
		{
			byte[] a = this.ReadBufferedBytes(2);
			// The result is 0..65535 with no sign extension: bytes FF 7F give 0x7FFF = 32767, and
			// bytes FF FF give 65535, not -1.
			int b = 65280 & (int) a[1] << 8 | 255 & (int) a[0];
			return b;
		}

		public int ReadInt24LE()
		{
			byte[] a = this.ReadBufferedBytes(3);
			// Bytes 01 02 03 give 0x030201 = 197121; the result never goes above 0xFFFFFF.
			int b = 16711680 & (int) a[2] << 16 | 65280 & (int) a[1] << 8 | 255 & (int) a[0];
			return b;
		}

		public int ReadInt32LE()
		{
			byte[] a = this.ReadBufferedBytes(4);
			// The top byte is shifted as a ulong and then cut back to int, so a high byte of 0x80
			// or more makes the result negative: bytes 01 00 00 80 give 0x80000001 = -2147483647.
			int b = (int) (4278190080L & (long) ((ulong) (int) a[3] << 24)) | 16711680 & (int) a[2] << 16 | 65280 & (int) a[1] << 8 | 255 & (int) a[0];
			return b;
		}

		public long ReadInt64LE()
		{
			byte[] a = this.ReadBufferedBytes(8);
			// Bytes 4..7 build the upper 32 bits here; bytes 0..3 build the lower 32 bits in c.
			ulong b = 18374686479671623680ul & (ulong) (long) a[7] << 56 | 71776119061217280uL & (ulong) (long) a[6] << 48 | 280375465082880uL & (ulong) (long) a[5] << 40 | 1095216660480uL & (ulong) (long) a[4] << 32;
			uint c = 4278190080u & (uint) a[3] << 24 | (uint) (16711680 & (int) a[2] << 16) | (uint) (65280 & (int) a[1] << 8) | (uint) a[0] & 255u;
			// The two halves are joined with OR, and the cast to long keeps the bit pattern, so a
			// byte 7 of 0x80 or more gives a negative value.
			long d = (long) ((ulong) b | 4294967295uL & (ulong) c);
			return d;
		}

		public float ReadSingle()
		{
			byte[] a = this.ReadBufferedBytes(4);
			float b = BinaryReaderBase.BytesToSingleLE(a, 0);
			return b;
		}

		public double ReadDouble()
		{
			byte[] a = this.ReadBufferedBytes(8);
			double b = BinaryReaderBase.BytesToDoubleLE(a, 0);
			return b;
		}

		public int ReadInt16BE()
		{
			byte[] a = this.ReadBufferedBytes(2);
			// The range is the same as ReadInt16LE, but the first byte is the high byte: bytes 12
			// 34 give 0x1234 = 4660.
			int b = 65280 & (int) a[0] << 8 | 255 & (int) a[1];
			return b;
		}

		public int ReadInt24BE()
		{
			byte[] a = this.ReadBufferedBytes(3);
			int b = 16711680 & (int) a[0] << 16 | 65280 & (int) a[1] << 8 | 255 & (int) a[2];
			return b;
		}

		public int ReadInt32BE()
		{
			byte[] a = this.ReadBufferedBytes(4);
			// As in ReadInt32LE, a first byte of 0x80 or more gives a negative result.
			int b = (int) (4278190080L & (long) ((ulong) (int) a[0] << 24)) | 16711680 & (int) a[1] << 16 | 65280 & (int) a[2] << 8 | 255 & (int) a[3];
			return b;
		}

		public long ReadInt64BE()
		{
			byte[] a = this.ReadBufferedBytes(8);
			ulong b = 18374686479671623680ul & (ulong) (long) a[0] << 56 | 71776119061217280uL & (ulong) (long) a[1] << 48 | 280375465082880uL & (ulong) (long) a[2] << 40 | 1095216660480uL & (ulong) (long) a[3] << 32;
			uint c = 4278190080u & (uint) a[4] << 24 | (uint) (16711680 & (int) a[5] << 16) | (uint) (65280 & (int) a[6] << 8) | (uint) a[7] & 255u;
			long d = (long) ((ulong) b | 4294967295uL & (ulong) c);
			return d;
		}

		public float ReadSingleBE()
		{
			byte[] a = this.ReadBufferedBytes(4);
			// BytesToSingleBE copies the four bytes out and reverses them before decoding.
			float b = BinaryReaderBase.BytesToSingleBE(a, 0);
			return b;
		}

		public double ReadDoubleBE()
		{
			byte[] a = this.ReadBufferedBytes(8);
			double b = BinaryReaderBase.BytesToDoubleBE(a, 0);
			return b;
		}

		/// <summary>
		/// Builds a little-endian integer from a bytes, one ReadByte call each, so a subclass
		/// override of ReadByte is used: a = 2 with bytes 34 12 gives 0x1234. An a of 0 or less
		/// returns 0 and reads nothing. The shift count wraps modulo 32, so only sizes up to 4 fit.
		/// </summary>
		public int ReadIntOfSize(int a)
		{
			int b = 0;
			int c = 0;

			while (a-- > 0)
			{
				b = b | this.ReadByte() << 8 * c++;
			}

			return b;
		}

		public byte[] ReadRawBytes(int a)
		{
			// Unlike ReadBufferedBytes, this always allocates, so the caller owns the returned
			// array.
			byte[] b = new byte[a];
			this.ReadInto(b, a);
			byte[] result = b;
			return result;
		}

		public virtual string ReadString(int a, Encoding b)
		{
			// For a up to 128 the bytes sit in the shared buffer, so they are decoded here before
			// anything else can reuse it; only the first a bytes are decoded.
			byte[] c = this.ReadBufferedBytes(a);
			string d = BinaryReaderBase.BytesToString(c, 0, a, b);
			return d;
		}

		public static float BytesToSingle(byte[] a)
		{
			float b = BinaryReaderBase.BytesToSingleLE(a, 0);
			return b;
		}

		public static float BytesToSingleLE(byte[] a, int b)
		{
			// BitConverter decodes the four bytes starting at b in the host's byte order.
			float c = BitConverter.ToSingle(a, b);
			return c;
		}

		public static float BytesToSingleBE(byte[] a, int b)
		{
			// Copying into a 4-byte array first makes ReverseBytes, which reverses a whole array,
			// reverse only this value: stored bytes 3F 80 00 00 become 00 00 80 3F, which decodes
			// as 1.0f on a little-endian host.
			byte[] d = new byte[4];
			Array.Copy(a, b, d, 0, 4);
			a = BinaryReaderBase.ReverseBytes(d, 0);
			float c = BitConverter.ToSingle(a, 0);
			return c;
		}

		public static double BytesToDouble(byte[] a)
		{
			double b = BinaryReaderBase.BytesToDoubleLE(a, 0);
			return b;
		}

		public static double BytesToDoubleLE(byte[] a, int b)
		{
			double c = BitConverter.ToDouble(a, b);
			return c;
		}

		public static double BytesToDoubleBE(byte[] a, int b)
		{
			// This uses the same copy-then-reverse steps as BytesToSingleBE, over eight bytes.
			byte[] d = new byte[8];
			Array.Copy(a, b, d, 0, 8);
			a = BinaryReaderBase.ReverseBytes(d, 0);
			double c = BitConverter.ToDouble(a, 0);
			return c;
		}

		public static string BytesToString(byte[] a, int b, int c, Encoding d)
		{
			string result;
			// A null array gives a null string. Decoder failures come back as an IOException that
			// carries only the inner message.
			bool j = !(a == null);

			if (!j)
			{
				result = null;
			}
			else
			{
				try
				{
					result = d.GetString(a, b, c);
				}
				catch (Exception f)
				{
					throw new IOException(RemotingMessages.GetExceptionMessage(f));
				}
			}

			return result;
		}

		public static byte[] ReverseBytes(byte[] a, int b)
		{
			int c = a.Length;
			byte[] d = new byte[c];
			int f = 0;

			// With offset b of 0, as both callers here pass, d[f] takes a[Length-1-f], which turns
			// 01 02 03 04 into 04 03 02 01.
			while (f < c)
			{
				d[f] = a[c - f - 1 + b];
				f++;
			}
			byte[] result = d;
			return result;
		}

		protected byte[] ReadBufferedBytes(int a)
		{
			byte[] b;

			// Sizes up to bufferSize reuse the shared buffer, so the returned array may be longer
			// than a and is overwritten by the next read. Larger sizes get a new array of exactly
			// a bytes.
			bool c = a > this.bufferSize;

			if (!c)
			{
				this.ReadInto(this.buffer, a);
				b = this.buffer;
			}
			else
			{
				b = this.ReadRawBytes(a);
			}

			return b;
		}
	}
}
