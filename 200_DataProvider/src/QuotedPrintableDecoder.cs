/*
 * Decodes quoted-printable bytes chunk by chunk. Each call prepends the bytes kept from the
 * previous call, decodes escapes and soft line breaks, and keeps any escape cut off at the chunk's
 * end for the next call.
 */
using DataProvider;

namespace DataProvider
{
	internal sealed class QuotedPrintableDecoder
	{
		internal byte[] pending = new byte[0];

		public QuotedPrintableDecoder()
		{
		}

		public byte[] DecodeQuotedPrintable(byte[] input, int offset, int count)
		{
			byte[] single = new byte[1];
			byte[] data = new byte[pending.Length + count];
			IoUtil.CopyRange(pending, 0, data, 0, pending.Length);
			IoUtil.CopyRange(input, offset, data, pending.Length, count);
			var output = new ByteBuffer();
			int value;
			int i = 0, next;
			byte[] hex = new byte[2];
			while (i < data.Length)
			{
				next = i;
				int ch = data[next++];
				if (ch == '=')
				{
					if (next >= data.Length)
					{
						// Breaking here leaves i on the '=', so the unfinished escape is retried
						// on the next call instead of being lost.
						break;
					}
					int second = data[next++];
					// A second '=' must be followed by CR LF, and the byte after them becomes the
					// first hex digit, so an escape split by a soft break is joined back together.
					if (second == '=')
					{
						if (next + 2 >= data.Length)
						{
							break;
						}
						if (data[next++] == 0x0d && data[next++] == 0x0a)
						{
							second = data[next++];
						}
						else
						{
							throw new ArchiveException(1, "Protocol error.");
						}
					}
					hex[0] = (byte)second;
					if (next >= data.Length)
					{
						break;
					}
					hex[1] = data[next++];
					if (hex[0] == 0x0d && hex[1] == 0x0a)
					{
						i = next;
						continue;
					}
					bool valid = ((hex[0] >= '0' && hex[0] <= '9') || (hex[0] >= 'A' && hex[0] <= 'F') || (hex[0] >= 'a' && hex[0] <= 'f'))
						&& ((hex[1] >= '0' && hex[1] <= '9') || (hex[1] >= 'A' && hex[1] <= 'F') || (hex[1] >= 'a' && hex[1] <= 'f'));
					if (!valid)
					{
						throw new ArchiveException(1, "Protocol error.");
					}
					// Lowercase letters lose 87, uppercase letters 55 and digits 48; for "=3D",
					// '3' gives 3 and 'D' gives 13, so the output byte is 0x3D.
					value = (byte)((hex[0] - (hex[0] > '`' ? 87 : (hex[0] > '@' ? 55 : 48)) << 4) & 0xF0);
					value |= (byte)((hex[1] - (hex[1] > '`' ? 87 : (hex[1] > '@' ? 55 : 48))) & 0x0F);
					single[0] = (byte)(value & 0xFF);
					output.AppendRange(single, 0, 1);
				}
				else
				{
					output.AppendInt(ch);
				}
				i = next;
			}
			// Bytes from i onward are either the unfinished escape or nothing.
			pending = StringHelper.yV(data, i, data.Length - i);
			return output.ToArray();
		}
	}
}
