/*
 * Serializes values into the in-memory buffer clz and can wrap that buffer into a framed packet.
 * Integers are written low byte first at fixed widths of 1, 2, 3, 4 or 8 bytes, K writes a
 * variable-length integer or a 251 marker, and the string writers encode through XSe with a length
 * prefix, a charset terminator or nothing. Every write goes through the virtual RM, so a subclass
 * can intercept output, and failures surface as IOException from Fail.
 */
using System;
using System.Text;
using System.IO;

namespace rno150J
{
	internal class pWG
	{
		protected internal XOX clz;

		public pWG()
		{
			this.clz = new XOX();
		}

		/// <summary>
		/// Negative values throw. Below 251 one byte is written; below 65535 marker 252 plus two
		/// bytes; below 16777215 marker 253 plus three; otherwise 254 plus eight. E.g. 300 writes
		/// 252, 0x2C, 0x01, and 65535 takes the three-byte form because the bounds are strict.
		/// </summary>
		public void K(long value)
		{
			if (value < 0L)
			{
				this.ThrowWriteError();
			}
			if (value < 251L)
			{
				this.p((int)value);
				return;
			}
			if (value < 65535L)
			{
				this.p(252);
				this.E((int)value);
				return;
			}
			if (value < 16777215L)
			{
				this.p(253);
				this.v((int)value);
				return;
			}
			this.p(254);
			this.N(value);
		}

		/// <summary>
		/// Writes the single byte 251, which K(long) never emits as a value's first byte.
		/// </summary>
		public void K()
		{
			try
			{
				this.p(251);
			}
			catch (System.Exception ex)
			{
				this.Fail(ex);
			}
		}

		public void o(string text, int charset)
		{
			try
			{
				byte[] bytes = XSe.p(text, charset);
				if (bytes == null)
				{
					this.ThrowWriteError();
				}
				this.K((long)bytes.Length);
				this.RM(bytes);
			}
			catch (System.Exception ex)
			{
				this.Fail(ex);
			}
		}

		/// <summary>
		/// Writes the text followed by the terminator bytes XSe.y returns for the charset.
		/// </summary>
		public void f(string text, int charset)
		{
			try
			{
				byte[] bytes = XSe.p(text, charset);
				if (bytes == null)
				{
					this.ThrowWriteError();
				}
				this.RM(bytes);
				this.RM(XSe.y(charset));
			}
			catch (System.Exception ex)
			{
				this.Fail(ex);
			}
		}

		public void Q(string text, int charset)
		{
			try
			{
				byte[] bytes = XSe.p(text, charset);
				if (bytes == null)
				{
					this.ThrowWriteError();
				}
				this.RM(bytes);
			}
			catch (System.Exception ex)
			{
				this.Fail(ex);
			}
		}

		public void p(int value)
		{
			byte[] array = new byte[1];
			array[0] = (byte)(255 & value);
			this.RM(array);
		}

		public void E(int value)
		{
			byte[] array = new byte[2];
			array[0] = (byte)(255 & value);
			array[1] = (byte)(255 & value >> 8);
			this.RM(array);
		}

		public void v(int value)
		{
			byte[] array = new byte[3];
			array[0] = (byte)(255 & value);
			array[1] = (byte)(255 & value >> 8);
			array[2] = (byte)(255 & value >> 16);
			this.RM(array);
		}

		public void G(int value)
		{
			byte[] array = new byte[4];
			array[0] = (byte)(255 & value);
			array[1] = (byte)(255 & value >> 8);
			array[2] = (byte)(255 & value >> 16);
			array[3] = (byte)(255 & value >> 24);
			this.RM(array);
		}

		public void N(long value)
		{
			byte[] array = new byte[8];
			array[0] = (byte)(255L & value);
			array[1] = (byte)(255L & value >> 8);
			array[2] = (byte)(255L & value >> 16);
			array[3] = (byte)(255L & value >> 24);
			array[4] = (byte)(255L & value >> 32);
			array[5] = (byte)(255L & value >> 40);
			array[6] = (byte)(255L & value >> 48);
			array[7] = (byte)(255L & value >> 56);
			this.RM(array);
		}

		/// <summary>
		/// BitConverter follows the machine's byte order, unlike the explicit low-byte-first
		/// integer writers.
		/// </summary>
		public void f(float value)
		{
			byte[] bytes = System.BitConverter.GetBytes(value);
			this.RM(bytes);
		}

		public void w(double value)
		{
			byte[] bytes = System.BitConverter.GetBytes(value);
			this.RM(bytes);
		}

		public virtual void RM(byte[] data)
		{
			try
			{
				this.clz.BF(data);
			}
			catch (System.IO.IOException ex)
			{
				this.Fail(ex);
			}
		}

		/// <summary>
		/// The frame header is the buffered length in three bytes, low first, then the sequence
		/// byte; only the low 24 bits of the length fit.
		/// </summary>
		public virtual byte[] Rk(byte sequence)
		{
			int length = (int)this.clz.X();
			byte[] array = new byte[4];
			array[0] = (byte)(255 & length);
			array[1] = (byte)(255 & length >> 8);
			array[2] = (byte)(255 & length >> 16);
			array[3] = sequence;
			XOX packet = new XOX();
			try
			{
				packet.BF(array);
				packet.BF(this.clz.m());
			}
			catch (System.IO.IOException)
			{
			}
			byte[] result = packet.m();
			return result;
		}

		public byte[] p()
		{
			byte[] result = this.clz.m();
			return result;
		}

		private void ThrowWriteError()
		{
			this.Fail(null);
		}

		/// <summary>
		/// Always throws: a caught error keeps its message, and a null error yields the generic
		/// write-failure text.
		/// </summary>
		private void Fail(System.Exception error)
		{
			string text;
			if (error != null)
			{
				text = error.Message;
				throw new System.IO.IOException(text);
			}
			throw new System.IO.IOException(XSY.p("Cannot write bytes to the stream.", new object[0]));
		}
	}
}
