/*
 * Builds and parses protocol packets in a growable byte array. Writers append fixed-width text,
 * zero-padded numbers, raw bytes and big-endian integers, advancing both Position and Length,
 * while readers advance only Position and refuse to pass Length. The true constructor writes four
 * placeholder bytes that WriteLengthHeader later overwrites, which is why GetPayloadLength
 * subtracts four.
 */
using System;
using System.Security.Cryptography;
#pragma warning disable 0219

namespace DataProvider
{
	/// <summary>
	/// Represents a low-level protocol packet that is sent to and received from a remote host.
	/// </summary>
	internal sealed class PacketBuffer2
	{
		protected internal static RandomNumberGenerator RandomSource;

		/// <summary>
		/// Joins two bytes high byte first into a value from 0 to 65535; for example 0x01 and 0x2C
		/// give 300.
		/// </summary>
		public static int MakeWord(byte a, byte f)
		{
			int g = ((a & 0xFF) << 8) | (f & 0xFF);
			return g;
		}

		/// <summary>
		/// RandomSource stays null if ArrayUtil.U throws, because the exception is swallowed here.
		/// </summary>
		static PacketBuffer2()
		{
			RandomSource = null;
			try
			{
				RandomSource = ArrayUtil.U();
			}
			catch (Exception)
			{
			}
		}

		protected internal byte[] Buffer = ByteConstants.DefaultKey;
		protected internal int Length = 0;
		/// <summary>
		/// Length counts bytes written so far; Position is a single cursor shared by writes and
		/// reads.
		/// </summary>
		protected internal int Position = 0;

		internal PacketBuffer2(bool a)
		{
			if (a)
			{
				WriteBytes(new byte[4]);
			}
			else
			{
				Buffer = ByteConstants.DefaultKey;
			}
		}

		public byte[] GetBuffer()
		{
			byte[] a = Buffer;
			return a;
		}

		public int GetPayloadLength()
		{
			int a = Length - 4;
			return a;
		}

		public byte[] ToArray()
		{
			byte[] a;
			if (Length == Buffer.Length)
			{
				a = Buffer;
			}
			else
			{
				a = StringHelper.yV(Buffer, 0, Length);
			}
			return a;
		}

		/// <summary>
		/// Overwrites the first four bytes with 16 followed by the low 24 bits of Buffer.Length,
		/// big-endian; a 300-byte buffer yields 16, 0, 1, 44.
		/// </summary>
		public void WriteLengthHeader()
		{
			byte[] a;
			int f;

			byte[] g = new byte[4];
			g[0] = (byte)(16);
			g[1] = (byte)(((Buffer.Length & 16711680) >> 16));
			g[2] = (byte)(((Buffer.Length & 65280) >> 8));
			g[3] = (byte)((Buffer.Length & 255));
			a = g;
			for (f = 0; f < a.Length; f++)
			{
				Buffer[f] = a[f];
			}
		}

		/// <summary>
		/// With Length 10, a full 10-byte array and a request of 5, f is 5 and a 15-byte array
		/// replaces Buffer.
		/// </summary>
		protected internal void EnsureCapacity(int a)
		{
			int f = (Length + a) - Buffer.Length;
			if (f > 0)
			{
				byte[] g = new byte[Length + f];
				IoUtil.CopyRange(Buffer, 0, g, 0, Length);
				Buffer = g;
			}
		}

		public void WriteBytes(byte[] a)
		{
			WriteRange(a, 0, a.Length);
		}

		public void WriteRange(byte[] a, int f, int g)
		{
			EnsureCapacity(g);
			IoUtil.CopyRange(a, f, Buffer, Position, g);
			Position += g;
			Length += g;
		}

		public void WriteString(string a)
		{
			byte[] f = StringHelper.rZ(a);
			EnsureCapacity(f.Length);
			WriteBytes(f);
		}

		/// <summary>
		/// Right-pads with spaces to exactly f characters, so "AB" at width 5 becomes "AB   ";
		/// longer input throws code 202 naming the field g.
		/// </summary>
		public void WriteFixedString(string a, int f, string g)
		{
			if (a.Length > f)
			{
				throw new ArchiveException(202, g + " is too long.  Must be no larger than " + f + " characters.");
			}
			for (; a.Length < f; )
			{
				a += " ";
			}
			WriteString(a);
		}

		/// <summary>
		/// Left-pads the decimal digits with zeros, so 42 at width 5 becomes "00042"; more digits
		/// than f throws code 202.
		/// </summary>
		public void WriteNumericField(long a, int f, string g)
		{
			string i;
			i = a + "";
			if (i.Length > f)
			{
				throw new ArchiveException(202, g + " value is too large.");
			}
			for (; i.Length < f; )
			{
				i = "0" + i;
			}
			WriteString(i);
		}

		public void WriteLowByte(int a)
		{
			WriteByte((byte)(a));
		}

		public void WriteByte(byte a)
		{
			EnsureCapacity(1);
			Buffer[Position++] = a;
			Length++;
		}

		public void WriteInt32(int a)
		{
			WriteBigEndian(a, 4);
		}

		private void WriteBigEndian(long a, int f)
		{
			EnsureCapacity(f);
			PutBigEndian(a, Buffer, Position, f);
			Position += f;
			Length += f;
		}

		/// <summary>
		/// Fills i bytes from the last index backwards, taking the low byte each time, so 0x0102
		/// with i 2 writes 0x01, 0x02; higher bits are dropped.
		/// </summary>
		public static void PutBigEndian(long a, byte[] f, int g, int i)
		{
			int o;
			for (o = ((g + i) - 1); (o >= g); )
			{
				f[o] = ((byte)((a & 255L)));
				o--;
				a >>= 8;
			}
		}

		public void WriteLengthPrefixed(byte[] a)
		{
			WriteLengthPrefixed(a, 0, a.Length);
		}

		public void WriteLengthPrefixed(byte[] a, int f, int g)
		{
			EnsureCapacity(g + 4);
			WriteInt32(g);
			WriteRange(a, f, g);
		}

		protected internal void RequireAvailable(int a)
		{
			if (((Position + a) > Length))
			{
				throw new ArchiveException(0, "Packet too short.");
			}
		}

		public byte[] ReadBytes(int a)
		{
			byte[] u;
			RequireAvailable(a);

			byte[] f = new byte[a];
			ReadInto(f, 0, a);
			byte[] g = f;
			u = g;
			return u;
		}

		/// <summary>
		/// Copies at most the bytes left before Length and returns that count instead of throwing;
		/// ReadBytes checks availability first.
		/// </summary>
		public int ReadInto(byte[] a, int f, int g)
		{
			g = System.Math.Min(Length - Position, g);
			IoUtil.CopyRange(Buffer, Position, a, f, g);
			Position += g;
			int i;
			i = g;
			return i;
		}

		private long ReadBigEndian(int a)
		{
			long u;
			RequireAvailable(a);

			long f = StringHelper.yG(Buffer, Position, a);
			Position += a;
			long g = f;
			u = g;
			return u;
		}

		public int ReadInt32()
		{
			int a = (int)(ReadBigEndian(4));
			return a;
		}

		public byte[] ReadLengthPrefixed()
		{
			byte[] a = ReadBytes(ReadInt32());
			return a;
		}
	}
}
