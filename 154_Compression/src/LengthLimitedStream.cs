using System.IO;

namespace Compression
{
	/// <summary>Reads a segment of limited length from an underlying stream,
	/// starting at a given position.
	/// </summary>
	internal sealed class LengthLimitedStream : ByteStream
	{
		private System.IO.IOException pendingError = null;

		private bool closeSource = true;

		private ByteStream source;

		private long remaining;

		/// <summary>Save reference to the underlying stream and seek to the segment.
		/// </summary>
		/// <param name="fpos">Position to read from
		/// </param>
		/// <param name="flen">Length of segment to read, or -1 for no limit
		/// </param>
		/// <param name="closeSource">Whether closing this stream closes the underlying one
		/// </param>
		internal LengthLimitedStream(ByteStream source,
					 long fpos,
					 long flen,
					 bool closeSource)
		{
			this.source = source;
			try
			{
				// A seek that lands elsewhere is recorded as an error and thrown on the first read
				// rather than here.
				bool flag = source.LH(fpos) != fpos;
				if (flag)
				{
					this.pendingError =
						new System.IO.IOException();
				}
			}
			catch (System.IO.IOException ex)
			{
				this.pendingError = ex;
			}
			// -1 disables the limit; any other value counts down one per byte read.
			this.remaining = flen;
			this.closeSource = closeSource;
		}

		public override int Cq(byte[] target,
							   int start,
							   int length)
		{
			bool flag = start + length > target.Length;
			if (flag)
			{
				// Clamps the request to the room left in target, so the copy never writes past its
				// end.
				length = target.Length - start;
			}
			int i = 0;
			while (i < length)
			{
				int num = this.ZL();
				bool flag2 = num == -1;
				if (flag2)
				{
					// Returns the bytes copied so far, which is 0 rather than -1 at end of data.
					break;
				}
				target[start++] = (byte)num;
				i++;
			}
			int result = i;
			return result;
		}

		/// <summary>Returns text by the byte, adhering to length set at
		/// construction.
		/// </summary>
		public override int ZL()
		{
			int result;
			bool flag = this.pendingError != null;
			if (flag)
			{
				throw this.pendingError;
			}
			bool flag2 = this.remaining == -1L;
			if (flag2)
			{
				result = this.source.ZL();
			}
			else
			{
				bool flag3 = this.remaining > 0L;
				if (flag3)
				{
					this.remaining -= 1L;
					result = this.source.ZL();
				}
				else
				{
					result = -1;
				}
			}
			return result;
		}

		public override void ZA()
		{
			// Leaves the source open when it was shared at construction.
			bool flag = this.closeSource;
			if (flag)
			{
				this.source.ZA();
			}
		}
	}
}
