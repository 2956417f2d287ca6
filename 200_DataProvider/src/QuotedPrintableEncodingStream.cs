/*
 * Encodes bytes from a source stream as quoted-printable on demand. Fill reads source bytes,
 * escapes them into the line buffer and calls FlushLine to move finished lines into the 16384-byte
 * output buffer, adding soft breaks where needed. ReadInto and ReadNextByte drain that buffer and
 * call Fill only once it is empty. Fill stops early when the output buffer is nearly full and
 * carries the next source byte over in pushback.
 */
using DataProvider;

namespace DataProvider
{
	internal sealed class QuotedPrintableEncodingStream : StreamWrapper
	{
		private byte[] outBuffer = new byte[16384];
		private int outPosition = 0;
		private int outCount = 0;
		/// <summary>
		/// -1 means no byte is carried over.
		/// </summary>
		private int pushback = -1;
		private byte[] line = new byte[128];
		private int lineLength = 0;
		private static byte[] HexDigits = new byte[]
		{
			(byte)'0', (byte)'1', (byte)'2', (byte)'3', (byte)'4', (byte)'5', (byte)'6', (byte)'7', (byte)'8', (byte)'9', (byte)'A', (byte)'B', (byte)'C', (byte)'D', (byte)'E', (byte)'F'
		};
		private StreamWrapper source = null;

		public QuotedPrintableEncodingStream(StreamWrapper source)
		{
			this.source = source;
		}

		public override int ReadInto(byte[] b, int offset, int count)
		{
			// outPosition is reset only when nothing is pending, because Fill appends at index
			// outCount, which is then 0.
			if (outCount == 0)
			{
				this.outPosition = 0;
				Fill();
				if (outCount == 0)
				{
					return -1;
				}
			}
			int n = outCount > count ? count : outCount;
			IoUtil.CopyRange(outBuffer, this.outPosition, b, offset, n);
			this.outPosition += n;
			outCount -= n;
			return n;
		}

		public override int ReadBuffer(byte[] target)
		{
			int r = this.ReadInto(target, 0, target.Length);
			return r;
		}

		public override int ReadNextByte()
		{
			if (outCount == 0)
			{
				this.outPosition = 0;
				Fill();
				if (outCount == 0)
				{
					return -1;
				}
			}
			outCount--;
			return outBuffer[this.outPosition++] & 0xFF;
		}

		public override void CloseStream()
		{
			this.source.CloseStream();
		}

		private void FlushLine()
		{
			// Lines over 76 bytes are cut at 75 unless an '=' sits at 73 or later, so a three-byte
			// escape is never split. For example, with an escape at 74 in a 77-byte line, 74 bytes
			// go out, then '=' and CRLF, and the escape moves to the front.
			int split = 75;
			if (lineLength > 76)
			{
				for (int j = 73; j < lineLength - 2; j++)
				{
					if (line[j] == 61)
					{
						split = j;
						break;
					}
				}
				IoUtil.CopyRange(line, 0, outBuffer, outCount, split);
				outCount += split;
				lineLength -= split;
				outBuffer[outCount++] = (byte)'=';
				IoUtil.CopyRange(line, split, line, 0, lineLength);
			}
			else if (lineLength > 0)
			{
				IoUtil.CopyRange(line, 0, outBuffer, outCount, lineLength);
				outCount += lineLength;
				lineLength = 0;
				// A line may not end in a literal space or tab, so a trailing one becomes =20 or
				// =09.
				byte last = outBuffer[outCount - 1];
				if (last == ' ' || last == 0x09)
				{
					outBuffer[outCount - 1] = (byte)'=';
					outBuffer[outCount++] = QuotedPrintableEncodingStream.HexDigits[(last >> 4) & 0xf];
					outBuffer[outCount++] = QuotedPrintableEncodingStream.HexDigits[last & 0xf];
				}
			}
			outBuffer[outCount++] = 0x0d;
			outBuffer[outCount++] = 0x0a;
		}

		private void Fill()
		{
			int current = -1, next = -1;
			if (pushback == -1)
			{
				current = source.ReadNextByte();
			}
			else
			{
				current = pushback;
				pushback = -1;
			}
			while (current != -1)
			{
				// If the CR is not followed by LF, the extra byte already read stays in next and
				// is processed on the next pass instead of reading the source again.
				if (current == 0x0d && (next = source.ReadNextByte()) == 0x0a)
				{
					this.FlushLine();
					next = -1;
					current = source.ReadNextByte();
					// The 100 bytes of headroom in outBuffer cover the longest line that one more
					// flush can add.
					if (outCount > 16284)
					{
						pushback = current;
						break;
					}
					continue;
				}
				// Bytes 0x20-0x3C, 0x3E-0x7E and tab pass through unchanged; '=' and every other
				// byte become =XX, for example 0xE9 as =E9.
				if ((current < ' ' || current > '<') && (current < '>' || current > 0x7E) && current != 0x09)
				{
					line[lineLength++] = (byte)'=';
					line[lineLength++] = QuotedPrintableEncodingStream.HexDigits[current >> 4 & 0xF];
					line[lineLength++] = QuotedPrintableEncodingStream.HexDigits[current & 0xF];
				}
				else
				{
					line[lineLength++] = (byte)current;
				}
				if (lineLength > 76)
				{
					this.FlushLine();
				}
				if (next == -1)
				{
					current = source.ReadNextByte();
				}
				else
				{
					current = next;
					next = -1;
				}
				if (outCount > 16284)
				{
					pushback = current;
					break;
				}
			}
			// The last partial line goes out with no CRLF, and only at true end of input; trailing
			// whitespace is escaped.
			if (pushback == -1 && lineLength > 0)
			{
				byte last = line[lineLength - 1];
				if (last == ' ' || last == 0x09)
				{
					line[lineLength - 1] = (byte)'=';
					line[lineLength++] = QuotedPrintableEncodingStream.HexDigits[(last >> 4) & 0xf];
					line[lineLength++] = QuotedPrintableEncodingStream.HexDigits[last & 0xf];
					if (lineLength > 76)
					{
						this.FlushLine();
					}
				}
				IoUtil.CopyRange(line, 0, outBuffer, outCount, lineLength);
				outCount += lineLength;
				lineLength = 0;
			}
		}
	}
}
