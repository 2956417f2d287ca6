/*
 * Passes bytes from Write calls to Read calls through one shared array, with syncLock guarding
 * totalBytes and a notify waking a blocked reader. Read keeps the index of the last consumed byte
 * in position, so the next unread byte is at position + 1.
 */
namespace DataProvider
{
	/// <summary>
	/// A class used for simulating a piped OutputStream and InputStream.
	/// </summary>
	internal sealed class BufferStream : BufferedChannel
	{
		/// <summary>
		/// The backing array.
		/// </summary>
		private byte[] buffer;

		/// <summary>
		/// Default Constructor.
		/// </summary>
		public BufferStream()
		{
			buffer = new byte[0];
		}

		public override int Write(byte[] b)
		{
			int count;

			if (0 == this.buffer.Length)
			{
				// The array is allocated on the first write with readLimit bytes. Later writes
				// append at totalBytes into that same array.
				this.buffer = new byte[this.readLimit];
			}
			lock (syncLock)
			{
				Clock.ArrayCopy(b, 0, this.buffer, this.totalBytes, b.Length);
				this.totalBytes += b.Length;
				BufferedChannel.NotifyAll(syncLock);
			}
			count = b.Length;
			return count;
		}

		public override int Read(byte[] b)
		{
			int count;
			int available;
			int result;

			if (position + 1 >= this.buffer.Length && totalBytes > 0)
			{
				result = -1;
			}
			else
			{
				lock (syncLock)
				{
					// With nothing unread, the reader waits once on syncLock for a notify or the
					// 10000 timeout. It then recounts, and if still zero it returns -1.
					if (totalBytes - position - 1 <= 0)
					{
						BufferedChannel.WaitOn(syncLock, 10000);
					}
					available = totalBytes - position - 1;
				}
				if (0 == available)
				{
					result = -1;
				}
				else
				{
					// Copies the smaller of the unread count and b.Length. For example, totalBytes
					// 10, position -1 and a 4-byte b copy bytes 0..3 and leave position at 3.
					if (available > b.Length)
					{
						count = b.Length;
					}
					else
					{
						count = available;
					}
					Clock.ArrayCopy(this.buffer, position + 1, b, 0, count);
					position += count;

					result = count;
				}
			}
			return result;
		}
	}


}
