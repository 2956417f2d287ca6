using System;

namespace Archiving
{
	internal sealed class QuotedPrintableDecoder
	{
		internal byte[] PendingBytes = new byte[0];

		public QuotedPrintableDecoder()
		{
			return ;
		}
		//
		//  Summary:
		//      Decodes quoted-printable data.
		//
		//  Parameters:
		//
		//    buffer:
		//      A buffer containing the encoded data.
		//
		//    offset:
		//      The offset in the buffer where the operation is to begin.
		//
		//    count:
		//      The number of bytes to be decoded.
		//
		//  Returns:
		//      The decoded bytes.  Bytes of an incomplete escape sequence
		//      are kept and decoded with the next call.
		public byte[] Decode(byte[] buffer, int offset, int count)
		{
			// One-byte scratch buffer reused for each decoded escape byte.
			byte[] buf = new byte[1];

			//
			//  Create a new buffer with the pending and the new data.
			byte[] data = new byte[this.PendingBytes.Length + count];
			// Bytes held back from the previous call come first, so an escape split across calls
			// is joined here.
			Tab.H(this.PendingBytes, 0, data, 0, this.PendingBytes.Length);
			Tab.H(buffer, offset, data, this.PendingBytes.Length, count);

			//
			//  Create a working array.
			ArrayComparer working = new ArrayComparer();

			//
			//  Initialize the index counter
			int i = 0;

			int next;
			int chr;
			byte value;

			//
			//  The two characters of an escape sequence.
			byte[] escape = new byte[2];
			// Every break below leaves i at the start of an incomplete sequence, so those bytes
			// become PendingBytes.
			while (i < data.Length)
			{
				next = i;
				chr = data[next++];
				if (chr == '=')
				{
					if (next >= data.Length)
						break;

					//
					//  Read next char
					chr = data[next++];

					//
					//  A second '=' must be followed by a line break.
					if (chr == '=')
					{
						// "==" needs CR, LF and one more byte after it; with fewer than three the
						// sequence waits for more data.
						if (next + 2 >= data.Length)
							break;

						if (data[next++] == (char) 13 && data[next++] == (char) 10)
						{
							chr = data[next++];
						}
						else
						{
							// "==" followed by anything but CRLF is rejected.
							throw (new EdiException(1, "Protocol error."));
						}
					}

					//
					//  Store the escape sequence.
					escape[0] = (byte) chr;

					if (next >= data.Length)
						break;

					escape[1] = data[next++];

					// "=" followed by CRLF is a soft line break and produces no output.
					if (escape[0] == (char) 13 && escape[1] == (char) 10)
					{
						i = next;
						continue;
					}

					//
					//  Validate both data elements in the escape sequence
					//  are HEX characters.
					if (((escape[0] >= (char) 48 && escape[0] <= (char) 57) || (escape[0] >= (char) 65 && escape[0] <= (char) 70) || (escape[0] >= (char) 97 && escape[0] <= (char) 102))
						 && ((escape[1] >= (char) 48 && escape[1] <= (char) 57) || (escape[1] >= (char) 65 && escape[1] <= (char) 70) || (escape[1] >= (char) 97 && escape[1] <= (char) 102)))
					{
						//
						//  Convert the 2 bytes of the escape sequence
						//  into a single byte and write it to the
						//  output array.
						value = (byte) ((escape[0] - (escape[0] > (char) 96 ? 87 : escape[0] > (char) 64 ? 55 : 48)) << 4 & 240);
						// Letters are folded by subtracting 87 ('a' to 10) or 55 ('A' to 10),
						// digits by 48; for example "=3D" gives 0x30 | 0x0D = 0x3D.
						value |= (byte) ((escape[1] - (escape[1] > (char) 96 ? 87 : escape[1] > (char) 64 ? 55 : 48)) & 15);
						buf[0] = (byte) (value & 255);

						//
						//  Write it to the working buffer.
						working.s(buf, 0, 1);
					}
					else
					{
						throw (new EdiException(1, "Protocol error."));
					}
				}
				else
				{
					working.n(chr);
				}
				i = next;
			}

			//
			//  Save off the remaining bytes.
			this.PendingBytes = ByteConverter.BQ(data, i, data.Length - i);

			//
			//  Return the decoded data.
			return working.V();
		}
	}
}
