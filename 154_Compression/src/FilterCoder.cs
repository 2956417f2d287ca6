/*
 * Runs a BCJ x86 filter (method id 50528515) or a delta filter (method id 3) over the first input
 * stream and writes the result to the first output stream. Execute builds the filter, applying
 * stored properties only when decoding, then calls Process. Process cycles a 128 KiB buffer: it
 * reads after the unfinished tail, runs the filter, writes the finished prefix and moves the tail
 * to the front.
 */
namespace Compression
{
	/// <summary>
	/// Runs a BCJ or delta filter over the input stream.
	/// </summary>
	internal sealed class FilterCoder : CoderBase
	{
		private byte[] buffer;

		private bool hasLimit;

		private long limit;

		private long written;

		private byte[] properties = new byte[0];

		private FilterBase filter = null;

		private bool encoder = false;

		public FilterCoder(bool encoder, long methodId) : this(encoder, CoderInfo.FromMethodId(methodId))
		{
		}

		public FilterCoder(bool encoder, CoderInfo info) : base(info)
		{
			this.buffer = new byte[131072];
			this.encoder = encoder;
		}

		private void Reset()
		{
			this.written = 0L;
			this.hasLimit = false;
			this.filter.qUU();
		}

		private void CreateFilter()
		{
			long methodId = base.GetInfo().MethodId;
			if (methodId == 50528515L)
			{
				this.filter = new BcjX86Filter();
			}
			else if (methodId == 3L)
			{
				this.filter = new DeltaFilter();
			}
			if (!this.encoder && this.filter != null)
			{
				this.filter.qUH(this.properties);
			}
		}

		public override void Execute()
		{
			this.CreateFilter();
			this.Process(0L);
		}

		private void WriteLimited(OutStream output, int count)
		{
			if (this.hasLimit)
			{
				long remaining = this.limit - this.written;
				if (count > remaining)
				{
					count = (int)remaining;
				}
			}
			this.WriteBlock(output, this.buffer, 0, count);
			this.written += count;
		}

		private void WriteBlock(OutStream output, byte[] buffer, int index, int count)
		{
			output.Write(buffer, index, count);
		}

		private void Process(long size)
		{
			this.Reset();
			int pending = 0;
			// A size of 0 means no limit; otherwise WriteLimited stops output at limit bytes.
			this.hasLimit = (size != 0L);
			if (this.hasLimit)
			{
				this.limit = size;
			}
			while (!this.hasLimit || this.written < this.limit)
			{
				int free = 131072 - pending;
				InStream input = this.InputStreams.a(0);
				int read = input.Read(this.buffer, pending, free);
				if (read < 0)
				{
					read = 0;
				}
				int end = pending + read;
				pending = this.filter.bL(this.buffer, end, this.encoder);
				// A result past end means the filter needs more bytes than it has, so the gap is
				// zero-filled and the filter runs again.
				if (pending > end)
				{
					while (end < pending)
					{
						this.buffer[end] = 0;
						end++;
					}
					pending = this.filter.bL(this.buffer, end, this.encoder);
				}
				OutStream output = this.OutputStreams.G(0);
				// A result of 0 ends processing, and the bytes still buffered are written
				// unfiltered; for the BCJ filter at end of input these are its last 4 bytes or
				// fewer.
				if (pending == 0)
				{
					if (end != 0)
					{
						this.WriteLimited(output, end);
					}
					break;
				}
				this.WriteLimited(output, pending);
				int moved = 0;
				while (pending < end)
				{
					this.buffer[moved++] = this.buffer[pending++];
				}
				pending = moved;
			}
		}

		public override byte[] GetProperties()
		{
			byte[] result;
			if (this.filter != null)
			{
				result = this.filter.qUp();
			}
			else
			{
				result = this.properties;
			}
			return result;
		}

		public override void SetProperties(byte[] properties)
		{
			this.properties = properties;
		}
	}
}
