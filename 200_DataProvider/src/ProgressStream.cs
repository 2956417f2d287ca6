/*
 * Wraps a stream, counts the bytes read through it and reports a percentage between start and end
 * to MimeDocument.OnProgress. It reports each time a step of bytes has passed, while holding the
 * lock object it is given.
 */
using System;
using System.Threading;

namespace DataProvider
{
	internal sealed class ProgressStream : StreamWrapper
	{
		private StreamWrapper inner;
		private long totalLength;
		private int startPercent;
		private int endPercent;
		private long reportStep;
		private long bytesRead = 0;
		private long lastReported = 0;
		private Object syncRoot;
		private MimeDocument owner;

		internal ProgressStream(StreamWrapper stream, long length, int start, int end, MimeDocument document, Object lockObject)
		{
			this.inner = stream;
			this.totalLength = length;
			this.startPercent = start;
			this.endPercent = end;
			this.owner = document;
			this.syncRoot = lockObject;
			// For length 10000 over 0 to 100, the step is 100 bytes; an empty or reversed range
			// uses a fixed step of 1000000.
			this.reportStep = end > start ? this.totalLength / (end - start) : 1000000;
		}

		private void Advance(int count)
		{
			this.bytesRead += count;

			if ((this.bytesRead - this.lastReported) > this.reportStep)
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(this.syncRoot, ref lockTaken);
					if (this.totalLength != 0)
					{
						// With start 20, end 60 and 5000 of 10000 bytes read, this reports 40; a
						// zero length reports nothing.
						this.owner.OnProgress(this.startPercent + (int)((this.bytesRead * (this.endPercent - this.startPercent)) / this.totalLength));
					}
					this.lastReported = this.bytesRead;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(this.syncRoot);
					}

				}
			}
		}

		public override int ReadNextByte()
		{
			int value = this.inner.ReadNextByte();
			this.Advance(1);
			return value;
		}

		public override int ReadBuffer(byte[] buffer)
		{
			int count = this.inner.ReadBuffer(buffer);
			this.Advance(count);
			return count;
		}

		public override int ReadInto(byte[] buffer, int offset, int length)
		{
			int count = this.inner.ReadInto(buffer, offset, length);
			this.Advance(count);
			return count;
		}

		public override long SeekRelative(long offset)
		{
			long result = this.inner.SeekRelative(offset);
			// Seeking changes the count by the offset, so a backward seek lowers it.
			this.bytesRead += offset;
			return result;
		}

		public override void CloseStream()
		{
			this.inner.CloseStream();
		}
	}
}
