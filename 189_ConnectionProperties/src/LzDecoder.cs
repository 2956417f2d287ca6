/*
 * Decompresses an LZ element stream from a ByteStream into a SlidingWindow and serves the result
 * through Read. ReadUncompressedSize must be called first: it reads a varint size and sets the
 * window's write limit, and until then every write fails. Input is read in 1 MiB blocks, and each
 * DecodeElement call handles one literal run or one back-reference. When fewer than 5 bytes
 * remain, EnsureTag moves them into the 5-byte tagBuffer so the next tag and its trailing bytes
 * can be read from input.
 */
using System;
using System.IO;

namespace ConnectionProperties
{
	internal sealed class LzDecoder : ByteStream
	{
		private byte[] input = null;

		private byte[] tagBuffer = new byte[5];

		private int inputPosition = 0;

		private int tagPosition;

		private int inputEnd;

		private bool endOfInput;

		private SlidingWindow window = new SlidingWindow();

		private ByteStream source = null;

		private bool ownsSource = false;

		private long uncompressedSize = 0L;

		public LzDecoder(ByteStream source)
		{
			this.source = source;
			tagPosition = 0;
			inputEnd = 0;
			endOfInput = false;
		}

		public override void Close()
		{
			bool keepOpen = !ownsSource;
			if (!keepOpen)
			{
				try
				{
					source.Close();
				}
				catch (System.IO.IOException ex)
				{
					throw new EdiException(ex);
				}
			}
		}

		public override int ReadByte()
		{
			throw new EdiException("not implemented read()");
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			int result;
			// Keeps decoding until the window holds count unread bytes, the input ends or an
			// element fails. ReadOut may therefore return fewer bytes than asked, even 0.
			bool more = window.AvailableBytes() < count;
			while (more)
			{
				if (endOfInput)
				{
					break;
				}
				if (!DecodeElement())
				{
					break;
				}
				more = window.AvailableBytes() < count;
			}
			result = window.ReadOut(buffer, offset, count);
			return result;
		}

		private bool DecodeElement()
		{
			int tag;
			int length;
			int lengthBytes;
			int available;
			int entry;
			int offset;
			int copyLength;
			int offsetHigh;
			bool enough = inputEnd - inputPosition >= 5;
			if (!enough)
			{
				tagPosition = inputPosition;
				if (!EnsureTag())
				{
					return false;
				}
				inputPosition = tagPosition;
			}
			tag = input[inputPosition++] & 255;
			// A tag whose low two bits are 00 starts a literal of length (tag >> 2) + 1; for
			// example, tag 8 gives 3. Any other tag is a back-reference described by TagTable.
			bool isCopy = !((tag & 3) == 0);
			if (!isCopy)
			{
				length = (tag >> 2) + 1;
				if (window.TryCopyBlock(input, inputPosition, inputEnd - inputPosition, length))
				{
					inputPosition += length;
					return true;
				}
				// Lengths 61 to 64 mean that 1 to 4 following bytes hold length - 1,
				// little-endian. Example: tag 240 gives 61, so one byte follows, and a byte value
				// of 99 yields length 100.
				bool shortLength = length < 61;
				if (!shortLength)
				{
					lengthBytes = length - 60;
					length = (int)((ReadUInt32LE(input, inputPosition) & Masks[lengthBytes]) + 1L);
					inputPosition += lengthBytes;
				}
				available = inputEnd - inputPosition;
				// A literal running past the current block is written piecewise: the part at hand
				// goes to the window, then a new 1 MiB block is read, and the call fails if the
				// source yields nothing.
				while (available < length)
				{
					if (!window.TryWrite(input, inputPosition, available))
					{
						return false;
					}
					length -= available;
					input = new byte[1048576];
					available = source.Zs();
					available = System.Math.Min(available, input.Length);
					if (available == 0)
					{
						return false;
					}
					available = source.Read(input, 0, input.Length);
					if (available <= 0)
					{
						return false;
					}
					inputPosition = 0;
					inputEnd = inputPosition + available;
				}
				if (!window.TryWrite(input, inputPosition, length))
				{
					return false;
				}
				inputPosition += length;
				enough = inputEnd - inputPosition >= 5;
				if (!enough)
				{
					tagPosition = inputPosition;
					if (!EnsureTag())
					{
						return false;
					}
					inputPosition = tagPosition;
				}
			}
			else
			{
				entry = TagTable[tag];
				// The entry's bits from 11 up give how many bytes follow the tag and select a mask
				// in Masks. Its low 8 bits give the copy length, and bits 8 to 10 supply high
				// offset bits that are added to the value read from those bytes.
				offset = (int)(ReadUInt32LE(input, inputPosition) & Masks[entry >> 11]);
				copyLength = entry & 255;
				inputPosition += entry >> 11;
				offsetHigh = entry & 1792;
				if (!window.TryCopyMatch(offsetHigh + offset, copyLength))
				{
					return false;
				}
				enough = inputEnd - inputPosition >= 5;
				if (!enough)
				{
					tagPosition = inputPosition;
					if (!EnsureTag())
					{
						return false;
					}
					inputPosition = tagPosition;
				}
			}
			return true;
		}

		public void ReadUncompressedSize()
		{
			try
			{
				uncompressedSize = ReadVarint();
				window.SetWriteLimit(uncompressedSize);
			}
			catch (System.IO.IOException ex)
			{
				throw new EdiException(ex);
			}
		}

		public long GetUncompressedSize()
		{
			long size = uncompressedSize;
			return size;
		}

		/// <summary>
		/// Little-endian base-128: each byte adds its low 7 bits at the next shift, and a byte
		/// below 128 ends the value. Example: 150 then 1 gives 22 + 128 = 150. At most five bytes
		/// are read, and reading stops early when source.Zs() returns 0.
		/// </summary>
		private long ReadVarint()
		{
			long value = 0L;
			int shift = 0;
			long pending;
			long current;
			while (shift < 32)
			{
				pending = source.Zs();
				if (pending == 0L)
				{
					break;
				}
				current = source.ReadByte();
				value |= (current & 127L) << shift;
				if (current < 128L)
				{
					break;
				}
				shift += 7;
			}
			return value;
		}

		/// <summary>
		/// Called with tagPosition at the current position and fewer than 5 bytes left. Returns
		/// false when the needed bytes cannot be had, and sets endOfInput only when the block was
		/// used up and the source yielded nothing more.
		/// </summary>
		private bool EnsureTag()
		{
			int start = tagPosition;
			int read;
			int tag;
			int entry;
			int needed;
			int have;
			int pending;
			int take;
			byte[] extra;
			bool hasData = !(start == inputEnd);
			if (!hasData)
			{
				input = new byte[1048576];
				read = source.Read(input, 0, input.Length);
				if (read <= 0)
				{
					endOfInput = true;
					return false;
				}
				start = 0;
				inputEnd = start + read;
			}
			tag = input[start] & 255;
			entry = TagTable[tag];
			needed = (entry >> 11) + 1;
			have = inputEnd - start;
			bool complete = have >= needed;
			if (!complete)
			{
				// Too few bytes for this element, so the tail is moved to tagBuffer and topped up
				// from the source, and input becomes tagBuffer until the next block is read.
				ArrayUtil.xL(input, start, tagBuffer, 0, have);
				while (have < needed)
				{
					pending = source.Zs();
					if (pending <= 0)
					{
						return false;
					}
					take = System.Math.Min(needed - have, pending);
					extra = new byte[take];
					source.Read(extra, 0, extra.Length);
					ArrayUtil.xL(extra, 0, tagBuffer, have, take);
					have += take;
				}
				tagPosition = 0;
				input = tagBuffer;
				inputEnd = needed;
			}
			else
			{
				// There are enough bytes but fewer than 5, so shifting them into tagBuffer keeps
				// ReadUInt32LE in bounds, and Masks drops the stale bytes past inputEnd. The roomy
				// branch is reached only after a fresh block was read, where start is 0.
				bool roomy = have >= 5;
				if (!roomy)
				{
					ArrayUtil.xL(input, start, tagBuffer, 0, have);
					input = tagBuffer;
					tagPosition = 0;
					inputEnd = have;
				}
				else
				{
					tagPosition = 0;
				}
			}
			return true;
		}

		private static long ReadUInt32LE(byte[] data, int offset)
		{
			// Reads four bytes little-endian, widened to long and masked to 32 bits, so a top byte
			// of 128 or more does not make the value negative.
			long value = (data[offset] & 255 | (data[offset + 1] & 255) << 8 | (data[offset + 2] & 255) << 16 | (data[offset + 3] & 255) << 24) & 4294967295L;
			return value;
		}

		private static int[] TagTable = new int[]
		{
			1,
			2052,
			4097,
			8193,
			2,
			2053,
			4098,
			8194,
			3,
			2054,
			4099,
			8195,
			4,
			2055,
			4100,
			8196,
			5,
			2056,
			4101,
			8197,
			6,
			2057,
			4102,
			8198,
			7,
			2058,
			4103,
			8199,
			8,
			2059,
			4104,
			8200,
			9,
			2308,
			4105,
			8201,
			10,
			2309,
			4106,
			8202,
			11,
			2310,
			4107,
			8203,
			12,
			2311,
			4108,
			8204,
			13,
			2312,
			4109,
			8205,
			14,
			2313,
			4110,
			8206,
			15,
			2314,
			4111,
			8207,
			16,
			2315,
			4112,
			8208,
			17,
			2564,
			4113,
			8209,
			18,
			2565,
			4114,
			8210,
			19,
			2566,
			4115,
			8211,
			20,
			2567,
			4116,
			8212,
			21,
			2568,
			4117,
			8213,
			22,
			2569,
			4118,
			8214,
			23,
			2570,
			4119,
			8215,
			24,
			2571,
			4120,
			8216,
			25,
			2820,
			4121,
			8217,
			26,
			2821,
			4122,
			8218,
			27,
			2822,
			4123,
			8219,
			28,
			2823,
			4124,
			8220,
			29,
			2824,
			4125,
			8221,
			30,
			2825,
			4126,
			8222,
			31,
			2826,
			4127,
			8223,
			32,
			2827,
			4128,
			8224,
			33,
			3076,
			4129,
			8225,
			34,
			3077,
			4130,
			8226,
			35,
			3078,
			4131,
			8227,
			36,
			3079,
			4132,
			8228,
			37,
			3080,
			4133,
			8229,
			38,
			3081,
			4134,
			8230,
			39,
			3082,
			4135,
			8231,
			40,
			3083,
			4136,
			8232,
			41,
			3332,
			4137,
			8233,
			42,
			3333,
			4138,
			8234,
			43,
			3334,
			4139,
			8235,
			44,
			3335,
			4140,
			8236,
			45,
			3336,
			4141,
			8237,
			46,
			3337,
			4142,
			8238,
			47,
			3338,
			4143,
			8239,
			48,
			3339,
			4144,
			8240,
			49,
			3588,
			4145,
			8241,
			50,
			3589,
			4146,
			8242,
			51,
			3590,
			4147,
			8243,
			52,
			3591,
			4148,
			8244,
			53,
			3592,
			4149,
			8245,
			54,
			3593,
			4150,
			8246,
			55,
			3594,
			4151,
			8247,
			56,
			3595,
			4152,
			8248,
			57,
			3844,
			4153,
			8249,
			58,
			3845,
			4154,
			8250,
			59,
			3846,
			4155,
			8251,
			60,
			3847,
			4156,
			8252,
			2049,
			3848,
			4157,
			8253,
			4097,
			3849,
			4158,
			8254,
			6145,
			3850,
			4159,
			8255,
			8193,
			3851,
			4160,
			8256
		};

		/// <summary>
		/// Keeps the low 0 to 4 bytes of a 32-bit read.
		/// </summary>
		private static long[] Masks = new long[]
		{
			0L,
			255L,
			65535L,
			16777215L,
			4294967295L
		};
	}
}
