/*
 * Writes numbers and strings as bytes. Each integer writer fills the shared 8-byte scratch array
 * and passes a slice of it to gI. gI appends to the nDR stream and turns any failure into an
 * IOException. yu, yI, yH, yk and yT write 1, 2, 3, 4 and 8 bytes high byte first, while yA, yW,
 * yD and yn write 2, 3, 4 and 8 bytes low byte first. ry returns nDR.f() and rF calls nDR.m(). UlR
 * overrides all three to use its own array.
 */
using System;
using System.Text;

namespace ruo220N
{
	internal class USz : USM
	{
		/// <summary>
		/// Reused by every integer writer, so gI must consume the slice before the next write
		/// overwrites it.
		/// </summary>
		private byte[] scratch = new byte[8];
		private nDR stream;

		public USz()
		{
			this.stream = new nDR();
		}

		public void yu(int value)
		{
			this.scratch[0] = (byte)(0xFF & value);
			this.gI(this.scratch, 0, 1);
		}

		public void yI(int value)
		{
			// High byte first. For 0x1234, scratch[0] becomes 0x12 and scratch[1] becomes 0x34.
			this.scratch[1] = (byte)(0xFF & value);
			this.scratch[0] = (byte)(0xFF & (value >> 8));
			this.gI(this.scratch, 0, 2);
		}

		public void yH(int value)
		{
			// Only the low 24 bits are written; higher bits are dropped.
			this.scratch[2] = (byte)(0xFF & value);
			this.scratch[1] = (byte)(0xFF & (value >> 8));
			this.scratch[0] = (byte)(0xFF & (value >> 16));
			this.gI(this.scratch, 0, 3);
		}

		public void yk(int value)
		{
			this.scratch[3] = (byte)(0xFF & value);
			this.scratch[2] = (byte)(0xFF & (value >> 8));
			this.scratch[1] = (byte)(0xFF & (value >> 16));
			this.scratch[0] = (byte)(0xFF & (value >> 24));
			this.gI(this.scratch, 0, 4);
		}

		public void yT(long value)
		{
			this.scratch[7] = (byte)(0xFF & value);
			this.scratch[6] = (byte)(0xFF & (value >> 8));
			this.scratch[5] = (byte)(0xFF & (value >> 16));
			this.scratch[4] = (byte)(0xFF & (value >> 24));
			this.scratch[3] = (byte)(0xFF & (value >> 32));
			this.scratch[2] = (byte)(0xFF & (value >> 40));
			this.scratch[1] = (byte)(0xFF & (value >> 48));
			this.scratch[0] = (byte)(0xFF & (value >> 56));
			this.gI(this.scratch, 0, 8);
		}

		public void yy(float value)
		{
		}

		public void yF(double value)
		{
		}

		public void yA(int value)
		{
			// Low byte first. For 0x1234, the bytes 0x34 and then 0x12 are written.
			this.scratch[0] = (byte)(0xFF & value);
			this.scratch[1] = (byte)(0xFF & (value >> 8));
			this.gI(this.scratch, 0, 2);
		}

		public void yW(int value)
		{
			this.scratch[0] = (byte)(0xFF & value);
			this.scratch[1] = (byte)(0xFF & (value >> 8));
			this.scratch[2] = (byte)(0xFF & (value >> 16));
			this.gI(this.scratch, 0, 3);
		}

		public void yD(int value)
		{
			this.scratch[0] = (byte)(0xFF & value);
			this.scratch[1] = (byte)(0xFF & (value >> 8));
			this.scratch[2] = (byte)(0xFF & (value >> 16));
			this.scratch[3] = (byte)(0xFF & (value >> 24));
			this.gI(this.scratch, 0, 4);
		}

		public void yn(long value)
		{
			this.scratch[0] = (byte)(0xFF & value);
			this.scratch[1] = (byte)(0xFF & (value >> 8));
			this.scratch[2] = (byte)(0xFF & (value >> 16));
			this.scratch[3] = (byte)(0xFF & (value >> 24));
			this.scratch[4] = (byte)(0xFF & (value >> 32));
			this.scratch[5] = (byte)(0xFF & (value >> 40));
			this.scratch[6] = (byte)(0xFF & (value >> 48));
			this.scratch[7] = (byte)(0xFF & (value >> 56));
			this.gI(this.scratch, 0, 8);
		}

		public void yS(float value)
		{
			this.Y(value);
		}

		public void yb(double value)
		{
			this.U(value);
		}

		public void yr(byte[] buffer)
		{
			this.gI(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Returns the number of bytes written, which is the encoded length and not the character
		/// count.
		/// </summary>
		public int DF(string text, Encoding encoding)
		{
			byte[] b = d(text, encoding);
			this.yr(b);
			int t = b.Length;
			return t;
		}

		public virtual void gI(byte[] buffer, int offset, int count)
		{
			try
			{
				// Any exception here reaches the caller as an IOException that keeps only the
				// message.
				stream.Y(buffer, offset, count);
			}
			catch (Exception ex)
			{
				ThrowIOException(ex);
			}
		}

		public void K(string text)
		{
			byte[] t = d(text, unicodeEncoding);
			this.yr(t);
		}

		public void Y(float value)
		{
			// BitConverter uses the machine's byte order, which is little-endian on common
			// platforms. The bytes are copied as they are.
			byte[] t_internal = BitConverter.GetBytes(value);
			byte[] t = new byte[4];
			t[0] = t_internal[0];
			t[1] = t_internal[1];
			t[2] = t_internal[2];
			t[3] = t_internal[3];
			this.yr(t);
		}

		public void U(double value)
		{
			byte[] t_internal = BitConverter.GetBytes(value);
			byte[] t = new byte[8];
			t[0] = t_internal[0];
			t[1] = t_internal[1];
			t[2] = t_internal[2];
			t[3] = t_internal[3];
			t[4] = t_internal[4];
			t[5] = t_internal[5];
			t[6] = t_internal[6];
			t[7] = t_internal[7];
			this.yr(t);
		}

		public virtual byte[] ry()
		{
			byte[] a = stream.f();
			return a;
		}

		public virtual void rF()
		{
			this.stream.m();
		}

		private void ThrowIOException(Exception error)
		{
			// A null error falls back to the text ErrorMessages.RR.
			if (error != null)
			{
				String t = "";
				t = error.Message;
				throw new System.IO.IOException(t);
			}
			else
			{
				throw new System.IO.IOException(ErrorMessages.RR);
			}
		}
		private static Encoding asciiEncoding = Encoding.ASCII;

		/// UTF-16LE - for most things						
		private static Encoding unicodeEncoding = Encoding.Unicode;

		/// <summary>
		/// Null text returns null. Encoding errors become an IOException with the text from nDa.L.
		/// </summary>
		public static byte[] d(string text, Encoding encoding)
		{
			byte[] t;
			if (text == null)
			{
				t = null;
			}
			else
			{
				try
				{
					t = encoding.GetBytes(text);
				}
				catch (Exception ex)
				{
					throw new System.IO.IOException(nDa.L(ex));
				}
			}
			return t;
		}
	}
}
