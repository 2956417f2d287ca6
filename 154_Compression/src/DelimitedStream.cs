using System;
using System.IO;

namespace Compression
{
	/// <summary>Reads from an underlying stream up to a boundary marker.
	/// When the boundary is reached, a read returns -2 and the stream
	/// moves past the boundary.  Once the underlying stream is exhausted,
	/// the remaining buffered bytes are returned without boundary checks.
	/// </summary>
	internal sealed class DelimitedStream : ByteStream
	{
		private const int DefaultBufferSize = 20000;

		private bool boundaryReached = false;

		/// <summary>
		/// False once a fill from the source returns -1; from then on reads hand out the buffered
		/// bytes with no boundary search.
		/// </summary>
		private bool moreInput = true;

		private int bufferSize = DefaultBufferSize;

		private int totalRead = 0;

		private int position = 0;

		/// <summary>
		/// Any index past bufferEnd means no boundary is in the buffer, so the position can never
		/// equal it while data remains.
		/// </summary>
		private int boundaryIndex = DefaultBufferSize + 1;

		/// <summary>
		/// Last position from which a whole boundary could still start in the buffered data;
		/// reaching it triggers a refill so a boundary split across fills is still found.
		/// </summary>
		private int refillLimit = 0;

		private int bufferEnd = 0;

		private byte[] buffer = new byte[DefaultBufferSize];

		internal System.IO.IOException PendingError = null;

		private bool strictBoundary = false;

		private ByteStream source;

		private byte[] boundary;

		internal DelimitedStream(ByteStream source, byte[] boundary)
		{
			this.source = source;
			this.boundary = boundary;
		}

		/// <summary>Searches the buffer for the next boundary.</summary>
		private void FindBoundary()
		{
			// Example: with 100 bytes buffered and a 10-byte boundary, a match can start at index
			// 90 at most, so the limit is 91.
			this.refillLimit = this.bufferEnd - this.boundary.Length + 1;
			int index = this.position;
			while (true)
			{
				index = ResultBuffer.m(this.buffer, this.boundary, index, this.bufferEnd);
				// In strict mode a match is skipped unless the byte after it is a dash, CR, LF,
				// space or tab, and the search resumes after that match.
				if (this.strictBoundary && index != -1 && this.bufferEnd > index + this.boundary.Length)
				{
					byte next = this.buffer[index + this.boundary.Length];
					if (next != 45 && next != 13 && next != 10 && next != 32 && next != 9)
					{
						index += this.boundary.Length;
						continue;
					}
				}
				break;
			}
			this.boundaryIndex = ((index != -1) ? index : (this.bufferEnd + 1));
		}

		/// <summary>If <code>strict</code> is true, a boundary only counts
		/// when it is followed by a dash, line break or whitespace.
		/// </summary>
		/// <param name="strict">Whether to check the byte after the boundary</param>
		public void SetStrictBoundary(bool strict)
		{
			this.strictBoundary = strict;
		}

		/// <summary>Replaces the boundary and searches for it again.
		/// </summary>
		public void SetDelimiter(byte[] newBoundary)
		{
			this.boundaryReached = false;
			this.boundary = newBoundary;
			// A longer boundary may not fit in the bytes left, so refill before searching.
			if (this.position + newBoundary.Length > this.bufferEnd)
			{
				this.Refill();
			}
			this.FindBoundary();
		}

		/// <summary>Moves the unread bytes to the front of the buffer and
		/// fills the rest from the underlying stream.
		/// </summary>
		private void Refill()
		{
			int length = this.bufferEnd - this.position;
			ArrayCopier.m(this.buffer, this.position,
				  this.buffer, 0, length);
			// Keeps the limit relative to the shifted data; FindBoundary recomputes it right after
			// each refill anyway.
			this.refillLimit -= this.position;
			this.position = 0;
			try
			{
				int num = this.source.Cq(this.buffer,
									length,
									this.bufferSize - length);
				bool flag;
				// A -1 from the source ends boundary checking for good; the bytes already moved to
				// the front stay readable.
				this.moreInput = (flag = (num != -1));
				if (!flag)
				{
					num = 0;
				}
				this.bufferEnd = length + num;
				this.totalRead += num;
			}
			catch (System.IO.IOException ex)
			{
				// The error is kept and thrown by the next read instead of here.
				this.PendingError = ex;
			}
		}

		/// <summary>The buffer has to be expanded when a read asks for more
		/// bytes than it holds.
		/// </summary>
		private void ExpandBuffer(int newSize)
		{
			int length = this.bufferEnd - this.position;
			byte[] array = this.buffer;
			// The new size also becomes the size used by later refills.
			this.buffer = new byte[this.bufferSize = newSize];
			ArrayCopier.m(array, this.position,
				  this.buffer, 0, length);
			this.position = 0;
			try
			{
				int num = this.source.Cq(this.buffer,
									length,
									newSize - length);
				bool flag;
				this.moreInput = (flag = (num != -1));
				if (!flag)
				{
					num = 0;
				}
				this.bufferEnd = length + num;
				this.totalRead += num;
			}
			catch (System.IO.IOException ex)
			{
				this.PendingError = ex;
			}
		}

		/// <summary>Reads a single byte.  If the boundary is at the current
		/// position, it is skipped and -2 is returned.  When the end of the
		/// buffered data is near, the buffer is refilled and searched again.
		/// </summary>
		public override int ZL()
		{
			int result = 0;
			bool flag = this.PendingError != null;
			if (flag)
			{
				// An error stored by an earlier fill is thrown again on every read.
				throw this.PendingError;
			}
			bool flag2 = !this.moreInput;
			if (flag2)
			{
				if (this.position >= this.bufferEnd)
				{
					result = -1;
				}
				else
				{
					byte[] array = this.buffer;
					int num = this.position;
					this.position = num + 1;
					result = array[num];
				}
			}
			else
			{
				bool flag3 = this.position == this.boundaryIndex;
				if (flag3)
				{
					// The boundary bytes are consumed and -2 is reported; the next call returns
					// data after the boundary.
					this.position += this.boundary.Length;
					this.FindBoundary();
					this.boundaryReached = true;
					result = -2;
				}
				else
				{
					bool flag4 = this.position >= this.refillLimit;
					if (flag4)
					{
						this.Refill();
						this.FindBoundary();
						// Retried after the refill so the new data is checked against the boundary
						// first.
						result = this.ZL();
					}
					else
					{
						byte[] array = this.buffer;
						int num = this.position;
						this.position = num + 1;
						result = array[num];
					}
				}
			}
			return result;
		}

		/// <summary>This method implements the searching algorithm only
		/// more efficiently than the single byte read.  This method should
		/// be used to perform reads whenever possible.
		/// </summary>
		public override int Cq(byte[] target,
							   int offset,
							   int count)
		{
			int num;
			int num2;
			int num3;
			bool flag = this.PendingError != null;
			if (flag)
			{
				throw this.PendingError;
			}
			bool flag2 = !this.moreInput;
			if (flag2)
			{
				num = ((count < this.bufferEnd - this.position) ? count : (this.bufferEnd - this.position));
				bool flag3 = num == 0;
				if (flag3)
				{
					num3 = -1;
				}
				else
				{
					ArrayCopier.m(this.buffer, this.position,
						   target, offset, num);
					this.position += num;
					num3 = num;
				}
			}
			else
			{
				bool flag4 = this.position == this.boundaryIndex;
				if (flag4)
				{
					this.position += this.boundary.Length;
					this.FindBoundary();
					this.boundaryReached = true;
					num3 = -2;
				}
				else
				{
					// A boundary inside the requested range cuts the read short at the boundary,
					// so fewer than count bytes can be returned.
					bool flag5 = this.position + count < this.boundaryIndex || !(this.boundaryIndex < this.bufferEnd);
					if (!flag5)
					{
						// Example: position 10 and boundary at 25 copies 15 bytes, and the next
						// call returns -2.
						num2 = this.boundaryIndex - this.position;
						ArrayCopier.m(this.buffer, this.position,
							   target, offset, num2);
						this.position = this.boundaryIndex;
						num3 = num2;
					}
					else
					{
						bool flag6 = this.position + count + this.boundary.Length > this.bufferEnd;
						if (flag6)
						{
							// Grows the buffer so the whole request plus a possible boundary fits;
							// the buffer never shrinks afterwards.
							this.ExpandBuffer(count + this.boundary.Length);
							this.FindBoundary();
							num3 = this.Cq(target, offset, count);
						}
						else
						{
							// Copying past refillLimit could hand out the start of a boundary that
							// is only partly buffered.
							bool flag7 = this.position + count > this.refillLimit;
							if (flag7)
							{
								this.Refill();
								this.FindBoundary();
								num3 = this.Cq(target, offset, count);
							}
							else
							{
								ArrayCopier.m(this.buffer, this.position,
									   target, offset,
									   count);
								this.position += count;
								num3 = count;
							}
						}
					}
				}
			}
			return num3;
		}

		/// <summary>Reads the bytes up to the boundary and decodes them
		/// as text.
		/// </summary>
		public String ReadAllText(ibX decoder)
		{
			byte[] array = new byte[DefaultBufferSize];
			ResultBuffer output = new ResultBuffer();
			String result;
			try
			{
				int count;
				// Both -1 (end of source) and -2 (boundary) stop the loop; zero-length reads are
				// appended and the loop goes on.
				while ((count = this.Lt(array)) >= 0)
				{
					output.G(array, 0, count);
				}
				result = decoder.o(output.G());
			}
			catch (System.IO.IOException e)
			{
				throw new PgpException(e);
			}
			return result;
		}

		/// <summary>Returns a binary 8 bit (byte) array of the bytes up to
		/// the boundary.
		/// </summary>
		public byte[] ReadAllBytes()
		{
			byte[] array = new byte[DefaultBufferSize];
			ResultBuffer output = new ResultBuffer();
			byte[] result;
			try
			{
				int count;
				while ((count = this.Lt(array)) >= 0)
				{
					output.G(array, 0, count);
				}
				result = output.G();
			}
			catch (System.IO.IOException e)
			{
				throw new PgpException(e);
			}
			return result;
		}

		/// <summary>This doesn't actually find the length of the file.  What it
		/// does is give the current number of bytes extracted from the
		/// boundary filter.
		/// </summary>
		internal long Position()
		{
			// Bytes fetched minus those still buffered and unread, which is how far the caller has
			// read.
			long fetched = (long)(this.totalRead - (this.bufferEnd - this.position));
			return fetched;
		}

		/// <summary>Returns the total number of bytes read from the underlying stream.
		/// </summary>
		/// <returns>Total number of bytes read from the underlying stream.</returns>
		internal long BytesFetched()
		{
			long fetched = (long)this.totalRead;
			return fetched;
		}

		/// <summary>Skips the remaining bytes and tells whether reading
		/// stopped at a boundary rather than at the end of the stream.</summary>
		internal bool SkipToBoundary()
		{
			byte[] array = new byte[DefaultBufferSize];
			int count;
			bool result;
			try
			{
				while ((count = this.Lt(array)) >= 0)
					;
			}
			catch (System.IO.IOException)
			{
				throw new PgpException(305, "Could not read file.");
			}
			// True only when the loop stopped on -2; -1 means the source ran out first.
			result = (count == -2);
			return result;
		}

		public override void ZA()
		{
			this.source.ZA();
		}
	}
}
