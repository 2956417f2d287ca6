/*
 * Buffers an inner byte stream in 4 KiB reads and, in ASCII mode, rewrites each bare LF as CRLF
 * while filling the buffer. Prepend pushes bytes back in front of the unread data.
 */
using System.IO;

namespace ConnectionProperties;

internal sealed class CrlfNormalizingStream : ByteStream
{
	private byte[] readBuffer = new byte[4096];

	private int position = 0;

	private int length = 0;

	private ByteStream innerStream = null;

	private bool asciiMode = false;

	public CrlfNormalizingStream(ByteStream fis)
	{
		innerStream = fis;
	}

	public CrlfNormalizingStream(ByteStream fis, bool asciiIn)
		: this(fis)
	{
		asciiMode = asciiIn;
	}

	public override int Available()
	{
		int num = length - position + innerStream.Available();
		int result = ((num <= 0) ? 0 : num);
		return result;
	}

	public override int Read(byte[] buffer, int offset, int count)
	{
		int total = 0;
		while (total < count)
		{
			if (position >= length)
			{
				FillBuffer();
				// At end of data, Read returns -1 when nothing was copied and the partial count
				// otherwise; ReadByte throws IOException instead.
				if (length == 0)
				{
					int result2 = ((total == 0) ? (-1) : total);
					return result2;
				}
			}
			int chunk = count - total;
			if (length - position < chunk)
			{
				chunk = length - position;
			}
			ArrayUtil.xL(readBuffer, position, buffer, offset, chunk);
			position += chunk;
			offset += chunk;
			total += chunk;
		}
		int result = total;
		return result;
	}

	public override int Read(byte[] buffer)
	{
		int result = Read(buffer, 0, buffer.Length);
		return result;
	}

	public override int ReadByte()
	{
		if (position >= length)
		{
			FillBuffer();
			if (length == 0)
			{
				throw new IOException("No more data.");
			}
		}
		byte[] data = readBuffer;
		int result;
		position = (result = position) + 1;
		result = data[result] & 0xFF;
		return result;
	}

	public override void Close()
	{
		innerStream.Close();
	}

	public void Prepend(byte[] data)
	{
		// The new buffer holds the given bytes followed by the unread remainder. It is at least
		// 4096 bytes, so later 4096-byte fills in non-ASCII mode fit.
		int num = data.Length + length - position;
		byte[] array = new byte[(num > 4096) ? num : 4096];
		ArrayUtil.xL(data, 0, array, 0, data.Length);
		ArrayUtil.xL(readBuffer, position, array, data.Length, length - position);
		readBuffer = array;
		position = 0;
		length = num;
	}

	private void FillBuffer()
	{
		if (asciiMode)
		{
			position = (length = 0);
			// Reads at most 4095 bytes to leave one free slot. If the last byte is CR, one more
			// byte is read, so a CR LF pair is not split between fills and its LF is not treated
			// as bare.
			length = innerStream.Read(readBuffer, position, 4095);
			if (length < 0)
			{
				length = 0;
			}
			if (length > 0)
			{
				if (readBuffer[length - 1] == 13 && innerStream.Read(readBuffer, length, 1) == 1)
				{
					length++;
				}
				ByteBuffer2 converted = new ByteBuffer2(length);
				int start = 0;
				for (int i = 0; i < length; i++)
				{
					// An LF counts as bare at the start of the buffer or when the byte before it
					// is not CR. For example, 'a' LF 'b' becomes 'a' CR LF 'b'.
					if (readBuffer[i] == 10 && (i == 0 || (i > 0 && readBuffer[i - 1] != 13)))
					{
						converted.V(readBuffer, start, i);
						converted.B("\r\n");
						start = i + 1;
					}
				}
				if (start < length)
				{
					converted.V(readBuffer, start, length);
				}
				// Expanded output longer than 4096 bytes replaces readBuffer instead of being
				// copied into it.
				if (converted.V() <= 4096)
				{
					ArrayUtil.xL(converted.X(), 0, readBuffer, 0, converted.V());
				}
				else
				{
					readBuffer = converted.X();
				}
				length = converted.V();
			}
		}
		else
		{
			position = (length = 0);
			length = innerStream.Read(readBuffer, position, 4096);
			if (length < 0)
			{
				length = 0;
			}
		}
	}
}
