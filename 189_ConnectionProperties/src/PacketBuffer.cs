using System;

namespace ConnectionProperties
{

	/// <summary>
	/// Contains the implementation of a protocol packet.
	/// </summary>
	internal sealed class PacketBuffer
	{


		protected internal static System.Security.Cryptography.RandomNumberGenerator RandomSource = null;

		public static int CombineBytes(byte b, byte c)
		{
			int d = (((b & (0XFF)) << 8) | (c & (0XFF)));
			return d;
		}



		static PacketBuffer()
		{
			RandomSource = null;
			try
			{
				RandomSource = CipherFactory.p();
			}
			catch (Exception)
			{
			}
		}
		// The contents of the packet.
		protected internal byte[] Data = EmptyBytes.f;

		// The number of bytes of content.
		protected internal int Used = 0;

		// The position of the current write pointer.
		protected internal int Position = 0;

		/// <summary>
		/// Creates a new packet.
		/// </summary>
		internal PacketBuffer(bool b)
		{
			if (b)
			{
				this.WriteAll((new byte[4]));
			}
			else
			{
				Data = EmptyBytes.f;
			}
		}

		/// <summary>
		/// Returns the content contained in the packet.
		/// </summary>
		public byte[] GetBuffer()
		{
			byte[] b = Data;
			return b;
		}

		/// <summary>
		/// Returns the length of the content contained in the packet.
		/// </summary>
		public int PayloadLength()
		{
			int b = Used - 4;
			return b;
		}

		/// <summary>
		/// Returns the content contained in the packet including the command
		/// byte and the length bytes.
		/// </summary>
		public byte[] ToTrimmedArray()
		{
			byte[] b;

			if (Used == Data.Length)
			{
				b = Data;
			}
			else
			{
				b = StringUtil.V(Data, 0, Used);
			}
			return b;
		}

		/// <summary>
		/// Writes the packet header: a flag byte followed by the
		/// three-byte length of the buffer.
		/// </summary>
		public void WriteLengthHeader()
		{
			byte[] b = (new byte[] {0X10, (byte)((Data.Length & 0XFF0000) >> 16), (byte)((Data.Length & 65280) >> 8), (byte)(Data.Length & 255)});

			for (int c = 0; c < b.Length; c++)
			{
				Data[c] = b[c];
			}
		}

		/*
		* Inflates the packet so that it can hold at least the given
		* number of additional bytes.
		*/
		protected internal void EnsureCapacity(int b)
		{
			int c = Used + b - Data.Length;

			if (c > 0)
			{
				byte[] d = new byte[Used + c];
				ArrayUtil.xL(Data, 0, d, 0, Used);
				Data = d;
			}
			return;
		}


		/*
		* Writes content to the packet.
		*/
		public void WriteAll(byte[] b)
		{
			Write(b, 0, b.Length);
		}

		/*
		* Writes content to the packet.
		*/
		public void Write(byte[] b, int c, int d)
		{
			EnsureCapacity(d);
			ArrayUtil.xL(b, c, Data, Position, d);
			Position += d;
			Used += d;
		}


		/*
		* Writes a string to the packet.
		*/
		public void WriteString(string b)
		{
			byte[] c = StringUtil.kI(b);
			EnsureCapacity(c.Length);
			this.WriteAll(c);
		}

		/*
		* Writes a fixed-length string of a given length to a packet.
		*/
		public void WriteFixedString(string b, int c, string d)
		{
			if (b.Length > c)
			{
				string e = d + " is too long.  Must be no larger than " + c + " characters.";
				throw new EdiException(202, e);
			}
			while (b.Length < c)
			{
				b += " ";
			}
			WriteString(b);
		}

		/*
		* Writes a number to a packet, right-justified and zero-filled.
		*/
		public void WriteFixedNumber(long b, int c, string d)
		{
			string e = System.Convert.ToString(b);
			if (e.Length > c)
			{
				throw new EdiException(202, d + " value is too large.");
			}

			while (e.Length < c)
			{
				e = "0" + e;
			}

			WriteString(e);
		}


		/*
		* Writes a single byte to the packet.
		*/
		public void WriteByteValue(int b)
		{
			this.WriteByte((byte) b);
		}

		/*
		* Writes a single byte to the packet.
		*/
		public void WriteByte(byte b)
		{
			EnsureCapacity(1);
			Data[Position++] = b;
			Used++;
		}

		/*
		* Writes a byte-count prefix to a packet.
		*/
		public void WriteInt32(int b)
		{
			WriteNumber(b, 4);
		}
		/*
		* Writes an integer to the packet.
		*/
		private void WriteNumber(long b, int c)
		{
			EnsureCapacity(c);
			EncodeBigEndian(b, Data, Position, c);
			Position += c;
			Used += c;
		}

		public static void EncodeBigEndian(long b, byte[] c, int d, int f)
		{
			for (int g = d + f - 1; g >= d; g--)
			{
				c[g] = (byte)(b & 255);
				b >>= 8;
			}
		}


		/*
		* Writes bytes to the packet, with a byte-count prefix.
		*/
		public void WriteLengthPrefixedBytes(byte[] b)
		{
			this.WriteLengthPrefixedRange(b, 0, b.Length);
		}

		/*
		* Writes bytes to the packet, with a 4-byte integer prefix.
		*/
		public void WriteLengthPrefixedRange(byte[] b, int c, int d)
		{
			EnsureCapacity(d + 4);
			WriteInt32(d);
			Write(b, c, d);
		}



		/*
		* Ensures the packet has x bytes available to be read.
		*/
		protected internal void EnsureReadable(int b)
		{
			if ((Position + b) > Used)
			{
				throw new EdiException(0, "Packet too short.");
			}
		}

		/*
		* Reads a byte array from the packet.
		*/
		public byte[] ReadBytes(int b)
		{
			EnsureReadable(b);
			byte[] c = new byte[b];
			this.ReadInto(c, 0, b);
			byte[] d = c;
			return d;
		}

		/*
		* Reads bytes from the packet into an array.
		*/
		public int ReadInto(byte[] b, int c, int d)
		{
			d = System.Math.Min(Used - Position, d);
			ArrayUtil.xL(Data, Position, b, c, d);
			Position += d;
			int f = d;
			return f;
		}

		/*
		* Reads an integer of a given length from the packet.
		*/
		private long ReadNumber(int b)
		{
			EnsureReadable(b);
			long c = StringUtil.X(Data, Position, b);
			Position += b;
			long d = c;
			return d;
		}

		public int ReadInt32()
		{
			int b = (int) this.ReadNumber(4);
			return b;
		}

		/*
		* Reads a byte-count prefixed byte array from the packet.
		*/
		public byte[] ReadLengthPrefixedBytes()
		{
			byte[] b = this.ReadBytes(ReadInt32());
			return b;
		}
	}
}
