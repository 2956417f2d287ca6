/*
 * Encodes integers, floats and strings into bytes and sends every encoded array through WriteBytes
 * to the abstract WriteRaw. A subclass directs WriteRaw to its storage and also supplies
 * GetLength, ToArray and Reset. Each integer writer keeps only the low bits that fit its width,
 * and the big-endian and little-endian forms differ only in byte order. Floats become bytes
 * through BitConverter, and those bytes are reversed for big-endian output.
 */
using System;
using System.IO;
using System.Text;

namespace App.Keyed
{
	internal abstract class BinaryWriterBase : DataWriterBase
	{
		public static byte[] SingleToBytes(float a)
		{
			byte[] b = BitConverter.GetBytes((float) a);
			byte[] result = b;

			return result;
		}

		public static byte[] DoubleToBytes(double a)
		{
			byte[] b = BitConverter.GetBytes((double) a);
			byte[] result = b;

			return result;
		}

		public static byte[] StringToBytes(string a, Encoding b)
		{
			byte[] d;

			bool f = !(a == null);

			if (!f)
			{
				d = null;
			}
			else
			{
				try
				{
					// Encoding failures are rethrown as an IOException that carries only the inner
					// message.
					d = b.GetBytes(a);
				}
				catch (Exception c)
				{
					throw new IOException(RemotingMessages.GetExceptionMessage(c));
				}
			}
			byte[] result = d;

			return result;
		}

		/// <summary>
		/// This always throws an IOException, using the given exception's message, or a fixed text
		/// when the argument is null.
		/// </summary>
		protected void ThrowWriteError(Exception a)
		{
			bool c = a == null;

			if (!c)
			{

				string b = "";
				b = a.Message;

				throw new IOException(b);

			}
			else
			{
				throw new IOException("Cannot write bytes to the stream.");
			}

		}

		/// <summary>
		/// Builds a new array in reverse order and leaves the input unchanged: 01 02 03 04 gives 04
		/// 03 02 01.
		/// </summary>
		public static byte[] ReverseBytes(byte[] a)
		{
			byte[] b = new byte[a.Length];
			int c = a.Length - 1;
			byte d;
			byte[] h = a;
			int i = 0;

			while (i < h.Length)
			{
				d = h[i];
				b[c--] = d;
				i++;
			}
			byte[] result = b;

			return result;
		}

		protected BinaryWriterBase()
		{
		}

		public void WriteByte(int a)
		{
			byte[] b = new byte[1];
			// Only the low 8 bits are written, so 0x1FF writes FF.
			b[0] = (byte) (255 & a);
			this.WriteBytes(b);
		}

		/// <summary>
		/// Bits above 16 are dropped: 0x12345 writes 23 45.
		/// </summary>
		public void WriteInt16BE(int a)
		{
			byte[] b = new byte[2];
			b[1] = (byte) (255 & a);
			b[0] = (byte) (255 & a >> 8);
			this.WriteBytes(b);
		}

		public void WriteInt24BE(int a)
		{
			byte[] b = new byte[3];
			b[2] = (byte) (255 & a);
			b[1] = (byte) (255 & a >> 8);
			b[0] = (byte) (255 & a >> 16);
			this.WriteBytes(b);
		}

		/// <summary>
		/// The high byte comes first: 0x01020304 writes 01 02 03 04. A negative value writes its
		/// two's-complement bytes, so -1 writes FF FF FF FF.
		/// </summary>
		public void WriteInt32BE(int a)
		{
			byte[] b = new byte[4];
			b[3] = (byte) (255 & a);
			b[2] = (byte) (255 & a >> 8);
			b[1] = (byte) (255 & a >> 16);
			b[0] = (byte) (255 & a >> 24);
			this.WriteBytes(b);
		}

		/// <summary>
		/// The shift on a long keeps the sign, but each byte is masked to 8 bits, so -1L writes
		/// eight FF bytes.
		/// </summary>
		public void WriteInt64BE(long a)
		{
			byte[] b = new byte[8];
			b[7] = (byte) (255L & a);
			b[6] = (byte) (255L & a >> 8);
			b[5] = (byte) (255L & a >> 16);
			b[4] = (byte) (255L & a >> 24);
			b[3] = (byte) (255L & a >> 32);
			b[2] = (byte) (255L & a >> 40);
			b[1] = (byte) (255L & a >> 48);
			b[0] = (byte) (255L & a >> 56);
			this.WriteBytes(b);
		}

		public void WriteInt16LE(int a)
		{
			byte[] b = new byte[2];
			b[0] = (byte) (255 & a);
			b[1] = (byte) (255 & a >> 8);
			this.WriteBytes(b);
		}

		public void WriteInt24LE(int a)
		{
			byte[] b = new byte[3];
			b[0] = (byte) (255 & a);
			b[1] = (byte) (255 & a >> 8);
			b[2] = (byte) (255 & a >> 16);
			this.WriteBytes(b);
		}

		/// <summary>
		/// The low byte comes first: 0x01020304 writes 04 03 02 01, the reverse of WriteInt32BE.
		/// </summary>
		public void WriteInt32LE(int a)
		{
			byte[] b = new byte[4];
			b[0] = (byte) (255 & a);
			b[1] = (byte) (255 & a >> 8);
			b[2] = (byte) (255 & a >> 16);
			b[3] = (byte) (255 & a >> 24);
			this.WriteBytes(b);
		}

		public void WriteInt64LE(long a)
		{
			byte[] b = new byte[8];
			b[0] = (byte) (255L & a);
			b[1] = (byte) (255L & a >> 8);
			b[2] = (byte) (255L & a >> 16);
			b[3] = (byte) (255L & a >> 24);
			b[4] = (byte) (255L & a >> 32);
			b[5] = (byte) (255L & a >> 40);
			b[6] = (byte) (255L & a >> 48);
			b[7] = (byte) (255L & a >> 56);
			this.WriteBytes(b);
		}

		public void WriteBytes(byte[] a)
		{
			// Every writer above funnels through here and writes the whole array from offset 0; a
			// null array fails on a.Length before WriteRaw runs.
			this.WriteRaw(a, 0, a.Length);
		}

		public void WriteString(string a, Encoding b)
		{
			// The string is encoded whole, with no length prefix or terminator, so a reader must
			// learn its byte count some other way.
			byte[] c = BinaryWriterBase.StringToBytes(a, b);
			this.WriteBytes(c);
		}

		public void WriteSingleBE(float a)
		{
			// BitConverter gives the host's byte order; reversing it gives big-endian output on a
			// little-endian host.
			byte[] b = BinaryWriterBase.SingleToBytes(a);
			b = BinaryWriterBase.ReverseBytes(b);
			this.WriteBytes(b);
		}

		public void WriteSingleLE(float a)
		{
			byte[] b = BinaryWriterBase.SingleToBytes(a);
			this.WriteBytes(b);
		}

		public void WriteDoubleBE(double a)
		{
			byte[] b = BinaryWriterBase.DoubleToBytes(a);
			b = BinaryWriterBase.ReverseBytes(b);
			this.WriteBytes(b);
		}

		public void WriteDoubleLE(double a)
		{
			byte[] b = BinaryWriterBase.DoubleToBytes(a);
			this.WriteBytes(b);
		}

		public abstract void WriteRaw(byte[] p0, int p1, int p2);

		public abstract int GetLength();

		public abstract byte[] ToArray();

		public abstract void Reset();
	}
}
