/*
 * A read-only Stream that pulls its data from an IPgpEvents channel. FillBuffer passes the pending
 * TextBuffer to channel.qCR when pending holds nothing. It then copies at most 131072 bytes into
 * readBuffer and calls pending.gf with that count. ReadByte and Read take bytes from readBuffer
 * between position and available, refilling it on demand. A refill that leaves available at 0
 * marks end of data. Seeking, writing and flushing throw, and Length and Position report 0.
 */
using System.IO;

namespace Compression
{
	internal sealed class PullInputStream : Stream
	{
		private int position;

		private int available;

		private IPgpEvents channel;

		private TextBuffer pending;

		private byte[] readBuffer;

		internal PullInputStream(IPgpEvents source)
		{
			position = 0;
			available = 0;
			pending = new TextBuffer();
			readBuffer = new byte[131072];
			channel = source;
		}

		public int ReadByte()
		{
			int result = -1;
			if (position >= available)
			{
				FillBuffer();
				if (available == 0)
				{
					return result;
				}
			}
			result = readBuffer[position++] & 255;
			return result;
		}

		/// <summary>
		/// Reads the first byte through ReadByte, so an exhausted channel returns 0 here rather
		/// than -1.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{
			int length = ReadByte();
			if (length != -1)
			{
				buffer[offset] = (byte)length;
				length = 1;
				count--;
				while (count > 0)
				{
					if (position >= available)
					{
						FillBuffer();
						if (available == 0)
						{
							break;
						}
					}
					// Copies the smaller of the bytes still requested and the bytes left in
					// readBuffer. For example, with 10 requested and 4 left, it copies 4, then
					// refills.
					int chunk = (count < available - position ? count : available - position);
					ERR.y(readBuffer, position, buffer, length + offset, chunk);
					count = count - chunk;
					position = position + chunk;
					length = length + chunk;
				}
			}
			return (length == -1) ? 0 : length;
		}

		public int ComputeLength()
		{
			int result = 0;
			return result;
		}

		public override void Flush()
		{
			throw new PgpException(508, "Not implemented");
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new PgpException(508, "Not implemented");
		}

		public override void SetLength(long value)
		{
			throw new PgpException(508, "Not implemented");
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new PgpException(508, "Not implemented");
		}

		public override bool CanRead
		{
			get
			{
				bool result = true;
				return result;
			}
		}

		public override bool CanSeek
		{
			get
			{
				bool result = false;
				return result;
			}
		}

		public override bool CanWrite
		{
			get
			{
				bool result = false;
				return result;
			}
		}

		public override long Length
		{
			get
			{
				long result = (long)ComputeLength();
				return result;
			}
		}

		public override long Position
		{
			get
			{
				long result = (long)0;
				return result;
			}
			set
			{
			}
		}

		internal void FillBuffer()
		{
			// Both indexes are reset first, so a channel that supplies nothing leaves the buffer
			// empty, and callers treat that as end of data.
			position = 0;
			available = 0;
			if (pending.a() <= 0)
			{
				channel.qCR(pending);
			}
			if (pending.a() > 0)
			{
				available = pending.a();
				// Caps the copy at the size of readBuffer. Any excess is left for later refills.
				if (available >= 131072)
				{
					available = 131072;
				}
				ERR.y(pending.w(), 0, readBuffer, 0, available);
				pending.gf(available);
			}
		}
	}
}
