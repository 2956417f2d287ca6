namespace DataProvider
{
	using System;
	using System.Text;

	/// <summary>
	/// Base class for reading primitive values from a byte source.
	/// </summary>
	internal abstract class BinaryReaderBase : IBinaryReader
	{
		public abstract void Mark();
		public abstract void Reset();
		public abstract void Seek(int position);
		public abstract int Remaining();
		public abstract bool HasMore();
		public abstract void Skip(int count);
		public abstract int ReadInto(byte[] target, int start, int count);
		/// <summary>
		/// Maximum size of the array that can be saved as word.
		/// </summary>
		private readonly int maxCached = 128;
		/// <summary>
		/// A use-once cache.
		/// </summary>
		private byte[] cache;

		/// <summary>
		/// Constructor.
		/// </summary>
		protected BinaryReaderBase()
		{
			this.cache = new byte[maxCached];
		}

		public int ReadBytes(byte[] b, int e)
		{
			int readlen = this.ReadInto(b, 0, e);

			return readlen;
		}

		/// <summary>
		/// Read a byte from this buffer.
		/// </summary>
		public virtual int ReadByte()
		{
	        // Uses the shared cache; the byte must be used before the next read.
	        byte[] dest = this.Peek(1);
			int qch = 255 & dest[0];

			return qch;
		}

		/// <summary>
		/// Read a short from this buffer.
		/// </summary>
		public int ReadUInt16()
		{
	        byte[] dest = this.Peek(2);
			// Little-endian: bytes 0x34, 0x12 give 0x1234.
			int qch = 65280 & (dest[1] << 8) | (255 & dest[0]);

			return qch;
		}

		/// <summary>
		/// Read a 3 byte integer.
		/// </summary>
		public int ReadUInt24()
		{
	        byte[] dest = this.Peek(3);
			// Bytes 0x56, 0x34, 0x12 give 0x123456.
			int qch = 16711680 & (dest[2] << 16) | (65280 & (dest[1] << 8)) | (255 & dest[0]);

			return qch;
		}

		/// <summary>
		/// Read a 4 byte int.
		/// </summary>
		public int ReadInt32()
		{
	        byte[] dest = this.Peek(4);
			// The top byte is masked as a long and cast back, so a byte of 0x80 or more gives a
			// negative int.
			int value = (int)(4278190080L & (dest[3]<<24)) | (16711680 & (dest[2] << 16)) | (65280 & (dest[1] << 8)) | (255 & dest[0]);

			return value;
		}

		/// <summary>
		/// Read an 8 byte int.
		/// </summary>
		public long ReadInt64()
		{
	        byte[] dest = this.Peek(8);
			// High four bytes, 4 to 7, shifted into place as unsigned values to avoid sign
			// extension.
			ulong pref = 18374686479671623680ul & ((ulong)dest[7] << 56) | 71776119061217280ul & ((ulong)dest[6] << 48) | 280375465082880ul & ((ulong)dest[5] << 40) | 1095216660480ul & ((ulong)dest[4] << 32);
			uint suf = 4278190080u & ((uint)dest[3] << 24) | 16711680u & ((uint)dest[2] << 16) | 65280u & ((uint)dest[1] << 8) | 255u & dest[0];
		    // The low half is masked to 32 bits before the OR so it cannot fill the upper bits.
		    long value = (long)pref | 4294967295L & suf;

			return value;
		}

		/// <summary>
		/// A method to read a float.
		/// </summary>
		public float ReadSingle()
		{
	        byte[] dest = this.Peek(4);
	        // BitConverter uses the machine byte order; the little-endian reading is correct only
	        // on little-endian hosts.
	        float v1 = ToSingle(dest, 0);

		    return v1;
		}

		/// <summary>
		/// A method to read a double.
		/// </summary>
		public double ReadDouble()
		{
	        byte[] dest = this.Peek(8);
		    double v2 = ToDoubleAt(dest, 0);

		    return v2;
		}

		public int ReadUInt16BE()
		{
	        byte[] dest = this.Peek(2);
			// Big-endian: bytes 0x12, 0x34 give 0x1234.
			int qch = 65280 & dest[0] << 8 | 255 & dest[1];

			return qch;
		}

		public int ReadUInt24BE()
		{
	        byte[] dest = this.Peek(3);
			int qch = 16711680 & dest[0] << 16 | 65280 & dest[1] << 8 | 255 & dest[2];

			return qch;
		}

		public int ReadInt32BE()
		{
	        byte[] dest = this.Peek(4);
	        int v6 = (int)(4278190080L & (dest[0] << 24)) | (16711680 & (dest[1] << 16)) | (65280 & (dest[2] << 8)) | (255 & dest[3]);

		    return v6;
		}

		public long ReadInt64BE()
		{
	        byte[] dest = this.Peek(8);
			ulong pref = 18374686479671623680ul & ((ulong)dest[0] << 56) | 71776119061217280ul & ((ulong)dest[1] << 48) | 280375465082880ul & ((ulong)dest[2] << 40) | 1095216660480ul & ((ulong)dest[3] << 32);
			uint suf = 4278190080u & ((uint)dest[4] << 24) | 16711680u & ((uint)dest[5] << 16) | 65280u & ((uint)dest[6] << 8) | 255u & dest[7];
		    long value = (long)pref | 4294967295L & suf;

			return value;
		}

		/// <summary>
		/// A method to read a float.
		/// </summary>
		public float ReadSingleBE()
		{
		    byte[] dest = this.Peek(4);

			float v1 = ToSingleBigEndian(dest, 0);

		    return v1;
		}

		/// <summary>
		/// A method to read a double.
		/// </summary>
		public double ReadDoubleBE()
		{
		    byte[] dest = this.Peek(8);

		    double v2 = ToDoubleBigEndian(dest, 0);

		    return v2;
		}

		/// <summary>
		/// A method to perform buffered string reads from a byte source as an
		/// array.
		/// </summary>
		public byte[] ReadByteArray(int l)
		{
	        byte[] s1 = new byte[l];

		    // A fresh array, unlike Peek, so the caller may keep it.
		    this.ReadBytes(s1, l);

			byte[] res = s1;

		    return res;
		}

		/// <summary>
		/// A method to perform buffered string reads from from a byte source.
		/// </summary>
		public virtual string ReadString(int l, Encoding codec)
		{
			string qsb;
	        // For lengths up to 128 the bytes sit in the shared cache; they are decoded before any
	        // other read.
	        byte[] dest = this.Peek(l);

			qsb = DecodeString(dest, 0, l, codec);

			return qsb;
		}

		/// <summary>
		/// Converts bytes to a float in the machine's byte order.
		/// It is the reverse of BitConverter.GetBytes(float value).
		/// </summary>
		public static float ToSingle(byte[] b, int idx)
		{
		    float result = BitConverter.ToSingle(b, idx);

			return result;
		}

		/// <summary>
		/// Swaps the byte order of the four bytes at the given index and converts
		/// them to a float. The given array is not damaged as a result of the call.
		/// </summary>
		public static float ToSingleBigEndian(byte[] b, int idx)
		{
			byte[] part = new byte[4];
			// The bytes are copied first, so the caller's array is left as it was.
			Array.Copy(b, idx, part, 0, 4);
			b = Reverse(part, 0);
		    float result = BitConverter.ToSingle(b, 0);

			return result;
		}

		/// <summary>
		/// A method to convert an 8 byte array to a double.
		/// </summary>
		public static double ToDouble(byte[] b)
		{
		    double value = ToDoubleAt(b, 0);

		    return value;
		}

		/// <summary>
		/// Converts bytes to a double in the machine's byte order.
		/// It is the reverse of BitConverter.GetBytes(double value).
		/// </summary>
		public static double ToDoubleAt(byte[] b, int idx)
		{
		    double v3 = BitConverter.ToDouble(b, idx);

		    return v3;
		}

		/// <summary>
		/// Swaps the byte order of the eight bytes at the given index and converts
		/// them to a double. The given array is not damaged as a result of the call.
		/// </summary>
		public static double ToDoubleBigEndian(byte[] b, int idx)
		{
			byte[] part = new byte[8];
			Array.Copy(b, idx, part, 0, 8);
			b = Reverse(part, 0);
		    double v3 = BitConverter.ToDouble(b, 0);

		    return v3;
		}

		/// <summary>
		/// A method to convert four little-endian bytes to an integer.
		/// </summary>
		public static int ToInt32At(byte[] b, int idx)
		{
			int value = (int)(4278190080L & b[3 + idx] << 24) | 16711680 & b[2 + idx] << 16 | 65280 & b[1 + idx] << 8 | 255 & b[idx];

			return value;
		}

		/// <summary>
		/// A method to convert eight little-endian bytes to a long integer.
		/// </summary>
		public static long ToInt64At(byte[] b, int idx)
		{
			ulong pref = 18374686479671623680ul & ((ulong)b[7 + idx] << 56) | 71776119061217280ul & ((ulong)b[6 + idx] << 48) | 280375465082880ul & ((ulong)b[5 + idx] << 40) | 1095216660480ul & ((ulong)b[4 + idx] << 32);
			uint suf = 4278190080u & ((uint)b[3 + idx] << 24) | 16711680u & ((uint)b[2 + idx] << 16) | 65280u & ((uint)b[1 + idx] << 8) | 255u & b[idx];
		    long value = (long)pref | 4294967295L & suf;

			return value;
		}

		/// <summary>
		/// A method to convert two eight byte long ints into what is in effect an
		/// 128 bit decimal notation.
		/// </summary>
		public static decimal ToDecimal(long a, long b)
		{
			int start = 6176;
			long negmask = long.MinValue;
		    int scale;

			// When both bits are set the exponent sits two bits lower, at bit 47, instead of bit
			// 49.
			if ((b & 6917529027641081856L) == 6917529027641081856L)
			{
				scale = (int)((b & 2305807824841605120L) >> 47) - start;
			}
			else
			{
				scale = (int)((b & 9223231299366420480L) >> 49) - start;
			}
			// A negative exponent becomes a positive count of digits after the point.
			scale = -scale;
			bool neg = (b & negmask) == negmask;
			byte[] a1 = new byte[15];
			long mask = 255L;

			// a1 is a big-endian magnitude: a fills bytes 7 to 14 and b's low 48 bits fill bytes 1
			// to 6.
			for (int i = 14; i >= 7; i--)
			{
				a1[i] = (byte)((a & mask) >> (14 - i << 3));
				mask <<= 8;
			}
			mask = 255L;
			for (int i = 6; i >= 1; i--)
			{
				a1[i] = (byte)(((b) & mask) >> (6 - i << 3));
				mask <<= 8;
			}
			// Only bit 48 of b goes into byte 0, the highest coefficient bit in this layout.
			mask = 281474976710656L;
			a1[0] = (byte)((b & mask) >> 48);
			UnsignedBigInteger ubi = new UnsignedBigInteger(a1);
			string personal = ubi.ToString();
			int plen = personal.Length;

			// Example: digits "12345" with scale 2 give "123.45"; scale 5 gives "0.12345"; scale 7
			// gives "0.0012345".
			if (scale < plen)
			{
				personal = personal.Insert(plen-scale, ".");
			}
			else if (scale == plen)
			{
			   personal = personal.Insert(0, "0.");
			}
			else
			{
				for (int i = scale - plen; i > 0; i--)
				{
					personal = personal.Insert(0, "0");
				}
				personal = personal.Insert(0, "0.");
			}
			if (neg)
			{
				personal = personal.Insert(0, "-");
			}
			// Parsed with the invariant culture so the "." separator works under any locale; more
			// precision than decimal holds throws.
			decimal value = decimal.Parse(personal, System.Globalization.CultureInfo.InvariantCulture);

			return value;
		}


		/// <summary>
		/// Decodes the given byte array using the given encoding, read
		/// field offset and length of the read into a String.
		/// </summary>
		public static string DecodeString(byte[] b, int e, int f, Encoding g)
		{
			string qsb;

			// A null array gives null; otherwise decoding errors are rethrown as IOException.
			if (b == null)
			{
				qsb = null;
			}
			else
			{
			    try
			    {
				    qsb = g.GetString(b, e, f);
			    }
			    catch (Exception ioe)
			    {
				    throw new System.IO.IOException(ErrorText.GetMessage(ioe));
			    }
			}
		    

			return qsb;
		}

		/// <summary>
		/// A method to duplicate and swap the argument byte array element order.
		/// </summary>
		public static byte[] Reverse(byte[] a, int D)
		{
			int t = a.Length;
		    byte[] b = new byte[t];

		    for (int c = 0; c < t; c++)
			{
				// With a nonzero D, t bytes are read from index D, so the array must hold D + t
				// bytes.
				b[c] = a[t - c - 1 + D];
			}

		    return b;
		}

		/// <summary>
		/// A method to convert eight little-endian bytes to a long integer.
		/// </summary>
		public static long ToInt64Offset(byte[] x, int y)
		{
			ulong pref = 18374686479671623680ul & ((ulong)x[y + 7] << 56) | 71776119061217280ul & ((ulong)x[y + 6] << 48) | 280375465082880ul & ((ulong)x[y + 5] << 40) | 1095216660480ul & ((ulong)x[y + 4] << 32);
			uint suf = 4278190080u & ((uint)x[y + 3] << 24) | 16711680u & ((uint)x[y + 2] << 16) | 65280u & ((uint)x[y + 1] << 8) | 255u & x[y];
		    long value = (long)pref | 4294967295L & suf;

			return value;
		}

		/// <summary>
		/// A method to cache the bytes. If the length is greater than the maximum
		/// then just return the raw bytes.
		/// </summary>
		protected byte[] Peek(int length)
		{
			byte[] res;

			// Longer reads get a new array; shorter ones share the cache, which may hold stale
			// bytes past length.
			if (length > maxCached)
			{
				res = ReadByteArray(length);
			}
			else
			{
				this.ReadBytes(cache, length);
				res = cache;
			}

			return res;
		}
	}
}
