/*
 * Read-only cursor over a Stream that tracks its own position. Reads advance that position, and
 * the two write methods do nothing. The seek and positioning methods move both the tracked
 * position and the stream's Position. GetPosition reports the bytes remaining rather than the
 * offset.
 */
using System.IO;

namespace DataProvider
{
	internal class StreamCursor : IStreamWriter
	{
		protected internal Stream stream;

		protected internal long position;

		public bool SupportsSeek()
		{
			bool canSeek = this.stream.CanSeek;
			return canSeek;
		}

		public bool SupportsRead()
		{
			bool result = true;
			return result;
		}

		public bool SupportsWrite()
		{
			bool result = false;
			return result;
		}

		public bool SupportsLength()
		{
			bool result = true;
			return result;
		}

		public bool SupportsPosition()
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// Moves the underlying stream and the tracked position; an unknown origin
		/// does nothing.
		/// </summary>
		public void SetSizeHint(long offset, StreamOrigin origin)
		{
			// A non-seekable stream raises IOException.
			bool flag = !this.SupportsSeek();
			if (!flag)
			{
				StreamOrigin streamOrigin = origin;
				switch (streamOrigin)
				{
				case StreamOrigin.Current:
					this.position = this.stream.Seek(offset, SeekOrigin.Current);
					return;
				case StreamOrigin.Begin:
					this.position = this.stream.Seek(offset, SeekOrigin.Begin);
					return;
				case StreamOrigin.End:
					this.position = this.stream.Seek(offset, SeekOrigin.End);
					return;
				default:
					return;
				}
			}
			else
			{
				throw new IOException("Seek/reset is not supported.");
			}
		}

		public int ReadAll(byte[] buffer)
		{
			int num = this.stream.Read(buffer, 0, buffer.Length);
			// The tracked position advances by the number of bytes the stream reports as read.
			this.position += ((num == -1) ? 0L : ((long)num));
			int result = num;
			return result;
		}

		public int ReadChunk(byte[] buffer, int offset, int count)
		{
			int num = this.stream.Read(buffer, offset, count);
			this.position += ((num == -1) ? 0L : ((long)num));
			int result = num;
			return result;
		}

		public void WriteAll(byte[] buffer)
		{
		}

		public void WriteRange(byte[] buffer, int offset, int count)
		{
		}

		/// <summary>
		/// Moves forward by count and applies the result to the stream. Setting Position requires a
		/// seekable stream.
		/// </summary>
		public void SetCapacity(long count)
		{
			this.position += count;
			this.stream.Position = this.position;
		}

		public void SetLimit(long count)
		{
			this.position -= count;
			this.stream.Position = this.position;
		}

		/// <summary>
		/// Moves to the absolute position value through a relative move in either direction. For
		/// example, from position 10, value 4 calls SetLimit(6) and ends at 4.
		/// </summary>
		public void SetMode(int value)
		{
			bool flag = value > this.position;
			if (flag)
			{
				this.SetCapacity((long)value - this.position);
			}
			else
			{
				this.SetLimit(this.position - (long)value);
			}
		}

		public void Flush()
		{
			// Rewinds the cursor to the start of the stream.
			this.SetMode(0);
		}

		public void Close()
		{
			this.stream.Close();
		}

		public long GetPosition()
		{
			// Reports the bytes remaining. For example, length 100 at position 30 gives 70.
			long result = this.stream.Length - this.position;
			return result;
		}
	}
}
