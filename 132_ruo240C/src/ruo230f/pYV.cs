/*
 * Collects bytes in an in-memory peo buffer and appends integers, floats, doubles and strings to
 * it as bytes. Every writer ends in pp, which forwards to the buffer and rethrows any failure as
 * IOException. The integer writers fill the shared scratch array and hand pp only its first 1 to 8
 * bytes. mT returns what has been collected, and mp forwards to the buffer's e. The static Q and k
 * helpers turn a string or a dzt stream into bytes without needing an instance.
 */
using System;
using System.IO;
using System.Text;

namespace ruo230f
{
	internal class pYV : pYp
	{
		private peo buffer;

		/// <summary>
		/// Every integer writer reuses this array and overwrites it before pp reads it; its 8 bytes
		/// fit the widest writers, qW and qf.
		/// </summary>
		private byte[] scratch = new byte[8];

		private static Encoding asciiEncoding = Encoding.ASCII;

		private static Encoding unicodeEncoding = Encoding.Unicode;

		public pYV()
		{
			this.buffer = new peo();
		}

		public void ab(int b)
		{
			this.scratch[0] = (byte)(255 & b);
			this.pp(this.scratch, 0, 1);
		}

		/// <summary>
		/// Writes big-endian and keeps only the low 16 bits: qo(0x1234) writes 0x12 then 0x34. qT,
		/// qp and qW keep the same most-significant-first order for 3, 4 and 8 bytes.
		/// </summary>
		public void qo(int b)
		{
			this.scratch[1] = (byte)(255 & b);
			this.scratch[0] = (byte)(255 & b >> 8);
			this.pp(this.scratch, 0, 2);
		}

		public void qT(int b)
		{
			this.scratch[2] = (byte)(255 & b);
			this.scratch[1] = (byte)(255 & b >> 8);
			this.scratch[0] = (byte)(255 & b >> 16);
			this.pp(this.scratch, 0, 3);
		}

		public void qp(int b)
		{
			this.scratch[3] = (byte)(255 & b);
			this.scratch[2] = (byte)(255 & b >> 8);
			this.scratch[1] = (byte)(255 & b >> 16);
			this.scratch[0] = (byte)(255 & b >> 24);
			this.pp(this.scratch, 0, 4);
		}

		public void qW(long b)
		{
			this.scratch[7] = (byte)(255L & b);
			this.scratch[6] = (byte)(255L & b >> 8);
			this.scratch[5] = (byte)(255L & b >> 16);
			this.scratch[4] = (byte)(255L & b >> 24);
			this.scratch[3] = (byte)(255L & b >> 32);
			this.scratch[2] = (byte)(255L & b >> 40);
			this.scratch[1] = (byte)(255L & b >> 48);
			this.scratch[0] = (byte)(255L & b >> 56);
			this.pp(this.scratch, 0, 8);
		}

		public void qH(float b)
		{
		}

		public void qv(double b)
		{
		}

		/// <summary>
		/// Little-endian counterpart of qo: aY(0x1234) writes 0x34 then 0x12. ar, az and qf do the
		/// same for 3, 4 and 8 bytes.
		/// </summary>
		public void aY(int b)
		{
			this.scratch[0] = (byte)(255 & b);
			this.scratch[1] = (byte)(255 & b >> 8);
			this.pp(this.scratch, 0, 2);
		}

		public void ar(int b)
		{
			this.scratch[0] = (byte)(255 & b);
			this.scratch[1] = (byte)(255 & b >> 8);
			this.scratch[2] = (byte)(255 & b >> 16);
			this.pp(this.scratch, 0, 3);
		}

		public void az(int b)
		{
			this.scratch[0] = (byte)(255 & b);
			this.scratch[1] = (byte)(255 & b >> 8);
			this.scratch[2] = (byte)(255 & b >> 16);
			this.scratch[3] = (byte)(255 & b >> 24);
			this.pp(this.scratch, 0, 4);
		}

		public void qf(long b)
		{
			this.scratch[0] = (byte)(255L & b);
			this.scratch[1] = (byte)(255L & b >> 8);
			this.scratch[2] = (byte)(255L & b >> 16);
			this.scratch[3] = (byte)(255L & b >> 24);
			this.scratch[4] = (byte)(255L & b >> 32);
			this.scratch[5] = (byte)(255L & b >> 40);
			this.scratch[6] = (byte)(255L & b >> 48);
			this.scratch[7] = (byte)(255L & b >> 56);
			this.pp(this.scratch, 0, 8);
		}

		public void qN(float b)
		{
			this.y(b);
		}

		public void qG(double b)
		{
			this.U(b);
		}

		public void qS(byte[] b)
		{
			this.pp(b, 0, b.Length);
		}

		/// <summary>
		/// Returns the encoded byte count, which can differ from the character count, e.g. 2 bytes
		/// per char under UTF-16.
		/// </summary>
		public int SY(string b, Encoding c)
		{
			byte[] bytes = pYV.Q(b, c);
			this.qS(bytes);
			int length = bytes.Length;
			return length;
		}

		public virtual void pp(byte[] b, int c, int d)
		{
			try
			{
				this.buffer.O(b, c, d);
			}
			catch (Exception ex)
			{
				this.RaiseIOException(ex);
			}
		}

		/// <summary>
		/// Encoding.Unicode is UTF-16 little-endian, and GetBytes adds no byte-order mark, so "ab"
		/// becomes 4 bytes.
		/// </summary>
		public void A(string b)
		{
			byte[] bytes = pYV.Q(b, pYV.unicodeEncoding);
			this.qS(bytes);
		}

		/// <summary>
		/// BitConverter uses the machine's byte order, so here the order follows the platform
		/// rather than a fixed one as in the integer writers.
		/// </summary>
		public void y(float b)
		{
			byte[] source = BitConverter.GetBytes(b);
			byte[] bytes = new byte[4];
			bytes[0] = source[0];
			bytes[1] = source[1];
			bytes[2] = source[2];
			bytes[3] = source[3];
			this.qS(bytes);
		}

		public void U(double b)
		{
			byte[] source = BitConverter.GetBytes(b);
			byte[] bytes = new byte[8];
			bytes[0] = source[0];
			bytes[1] = source[1];
			bytes[2] = source[2];
			bytes[3] = source[3];
			bytes[4] = source[4];
			bytes[5] = source[5];
			bytes[6] = source[6];
			bytes[7] = source[7];
			this.qS(bytes);
		}

		public virtual byte[] mT()
		{
			byte[] result = this.buffer.Q();
			return result;
		}

		public virtual void mp()
		{
			this.buffer.e();
		}

		private void RaiseIOException(Exception b)
		{
			if (b != null)
			{
				string message = b.Message;
				throw new IOException(message);
			}
			throw new IOException(prr.cc);
		}

		/// <summary>
		/// A null string yields null rather than an empty array, and encoder failures become
		/// IOException.
		/// </summary>
		public static byte[] Q(string b, Encoding c)
		{
			byte[] result;
			if (b == null)
			{
				result = null;
			}
			else
			{
				try
				{
					result = c.GetBytes(b);
				}
				catch (Exception e)
				{
					throw new IOException(pKN.F(e));
				}
			}
			return result;
		}

		/// <summary>
		/// Asks for up to 1024 bytes per call and appends exactly the count returned, stopping only
		/// when t returns -1.
		/// </summary>
		public static byte[] k(dzt b)
		{
			byte[] chunk = new byte[1024];
			peo output = new peo();
			int read;
			while ((read = b.t(chunk, 0, chunk.Length)) != -1)
			{
				output.O(chunk, 0, read);
			}
			byte[] result = output.Q();
			return result;
		}
	}
}
