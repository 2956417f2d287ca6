/*
 * Turns bytes pulled from a source ByteStream into Base64 text on demand. ReadByte hands out bytes
 * from the encoded buffer and calls EncodeNextBlock whenever that buffer is used up.
 * EncodeNextBlock puts the 0 to 2 bytes left over from the previous block in front of up to 196608
 * newly read bytes. It turns every whole 3-byte group into four characters and keeps the new
 * leftover for the next call. Read and ReadBuffer are loops over ReadByte.
 */
using System.IO;

namespace Compression
{
	internal sealed class Base64EncodingStream : ByteStream
	{
		/// <summary>
		/// Maps each 6-bit value to a character: 0-25 are 'A'-'Z', 26-51 are 'a'-'z', 52-61 are
		/// '0'-'9', 62 is '+' and 63 is '/'.
		/// </summary>
		private static char[] EncodeTable;

		static Base64EncodingStream()
		{
			EncodeTable = new char[64];
			int index = 0;
			for (char letter = 'A'; letter <= 'Z'; letter++)
			{
				EncodeTable[index++] = letter;
			}
			for (char letter = 'a'; letter <= 'z'; letter++)
			{
				EncodeTable[index++] = letter;
			}
			for (char digit = '0'; digit <= '9'; digit++)
			{
				EncodeTable[index++] = digit;
			}
			EncodeTable[index++] = '+';
			EncodeTable[index] = '/';
		}

		private byte[] encoded;

		private int readPosition;

		private int encodedLength;

		private int lineLength;

		private ByteStream source;

		private byte[] remainder;

		public Base64EncodingStream(ByteStream input)
		{
			readPosition = 0;
			encodedLength = 0;
			// A full block of 196608 bytes gives 65536 groups, or 262144 characters. Two separator
			// bytes follow every 19 groups, adding about 6900 bytes, so the output fits in 327680.
			encoded = new byte[327680];
			lineLength = 0;
			source = null;
			remainder = new byte[0];
			source = input;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			// Returns -1 only when not even the first byte is available. An IOException raised
			// after some bytes were copied is swallowed, and the count copied so far is returned.
			int value = ReadByte();
			if (value == -1)
			{
				value = -1;
			}
			else
			{
				buffer[offset] = (byte)value;
				int read = 1;
				try
				{
					while (read < count)
					{
						value = ReadByte();
						if (value == -1)
						{
							break;
						}
						buffer[offset + read] = (byte)value;
						read++;
					}
				}
				catch (IOException)
				{
				}
				value = read;
			}
			return value;
		}

		public override int ReadBuffer(byte[] buffer)
		{
			int read = Read(buffer, 0, buffer.Length);
			return read;
		}

		public override int ReadByte()
		{
			int value;
			if (readPosition >= encodedLength)
			{
				// Loops while a block yields no characters but leftover bytes remain, for example
				// when the source returned only one or two bytes. Once the source reports end, the
				// leftover is padded, so the loop cannot spin forever.
				do
				{
					EncodeNextBlock();
				}
				while (encodedLength == 0 && (int)remainder.Length > 0);
				if (encodedLength == 0)
				{
					value = -1;
					return value;
				}
			}
			value = encoded[readPosition++];
			return value;
		}

		public override void Close()
		{
			source.Close();
		}

		private void EncodeNextBlock()
		{
			byte[] block = new byte[196608];
			ArrayCopier.m(remainder, 0, block, 0, (int)remainder.Length);
			int read = source.Read(block, (int)remainder.Length, (int)block.Length - (int)remainder.Length);
			// A negative read counts as zero, so length covers only the carried leftover bytes.
			int length = (read < 0 ? 0 : read) + (int)remainder.Length;
			encodedLength = (readPosition = 0);
			int groups = length / 3;
			// The final length % 3 bytes are held back. For example, 2 carried bytes plus 11 read
			// bytes give length 13: that is 4 groups, and byte 12 is kept for the next call.
			remainder = new byte[length % 3];
			ArrayCopier.m(block, length - (int)remainder.Length, remainder, 0, (int)remainder.Length);
			for (int i = 0; i < groups; i++)
			{
				int start = i * 3;
				// Splits 24 bits into four 6-bit indexes. For "Man" (0x4D 0x61 0x6E) they are 19,
				// 22, 5 and 46, which give "TWFu".
				encoded[encodedLength++] = (byte)EncodeTable[(block[start] >> 2) & 63];
				encoded[encodedLength++] = (byte)EncodeTable[((block[start] << 4) & 48) + ((block[start + 1] >> 4) & 15)];
				encoded[encodedLength++] = (byte)EncodeTable[((block[start + 1] << 2) & 60) + ((block[start + 2] >> 6) & 3)];
				encoded[encodedLength++] = (byte)EncodeTable[block[start + 2] & 63];
				lineLength += 4;
				// After 19 groups the line holds 76 characters. The two bytes from ByteDefaults.i
				// and ByteDefaults.S are then appended and the count starts again.
				if (lineLength == 76)
				{
					encoded[encodedLength++] = ByteDefaults.i[0];
					encoded[encodedLength++] = ByteDefaults.S[0];
					lineLength = 0;
				}
			}
			// Padding is written only once the source reports no more bytes. One leftover byte
			// gives two characters and two padding characters. Two give three characters and one
			// padding character.
			if (read <= 0 && (int)remainder.Length > 0)
			{
				if ((int)remainder.Length == 1)
				{
					encoded[encodedLength++] = (byte)EncodeTable[(remainder[0] >> 2) & 63];
					encoded[encodedLength++] = (byte)EncodeTable[(remainder[0] << 4) & 48];
					// 61 is the ASCII code of '='.
					encoded[encodedLength++] = 61;
					encoded[encodedLength++] = 61;
				}
				else if ((int)remainder.Length == 2)
				{
					encoded[encodedLength++] = (byte)EncodeTable[(remainder[0] >> 2) & 63];
					encoded[encodedLength++] = (byte)EncodeTable[((remainder[0] << 4) & 48) + ((remainder[1] >> 4) & 15)];
					encoded[encodedLength++] = (byte)EncodeTable[(remainder[1] << 2) & 60];
					encoded[encodedLength++] = 61;
				}
				remainder = new byte[0];
				// The final padded group counts toward the line length like any other group.
				lineLength += 4;
				if (lineLength == 76)
				{
					encoded[encodedLength++] = ByteDefaults.i[0];
					encoded[encodedLength++] = ByteDefaults.S[0];
					lineLength = 0;
				}
			}
		}
	}
}
