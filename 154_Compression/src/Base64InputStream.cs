/*
 * Reads a chunked byte stream. Each chunk starts with a header line ended by CR plus one skipped
 * byte; ArrayUtilities.@if turns the line's text into a length. That many data bytes follow, then
 * two skipped bytes. A zero length ends the stream and a negative one throws. ReadByte switches
 * between state 0 (header) and state 1 (data), and NextByte serves bytes from a prefetched array
 * before falling back to the inner stream.
 */
namespace Compression
{
	internal sealed class Base64InputStream : ByteStream
	{
		private int state = 0;

		private ByteStream inner = null;

		private long chunkSize = (long)0;

		private long chunkPosition = (long)0;

		private bool finished = false;

		private byte[] chunk = null;

		public Base64InputStream(ByteStream a)
		{
			this.inner = a;
		}

		private int NextByte()
		{
			int num;
			// Once chunkPosition passes the prefetched array, which holds at most 4096 bytes, the
			// rest of a longer chunk is read straight from the inner stream.
			if (this.chunk == null || this.chunkPosition >= (long)((int)this.chunk.Length))
			{
				this.chunk = null;
				num = this.inner.ReadByte();
				return num;
			}
			else
			{
				num = this.chunk[(int)this.chunkPosition] & 255;
				return num;
			}
		}

		public override int ReadByte()
		{
			int num;
			if (this.finished)
			{
				return -1;
			}
			while (true)
			{
				if (this.state == 0)
				{
					string str = "";
					while (true)
					{
						num = this.NextByte();
						if (num == -1)
						{
							this.finished = true;
							return -1;
						}
						if (num == 13)
						{
							this.NextByte();
							this.chunkSize = ArrayUtilities.@if(str);
							if (this.chunkSize == (long)0)
							{
								this.finished = true;
								this.chunk = null;
								return -1;
							}
							if (this.chunkSize < (long)0)
							{
								throw new System.IO.IOException("Invalid chunk size.");
							}
							this.chunkPosition = (long)0;
							// A short read trims the prefetched array, and a read of zero or less
							// drops it.
							this.chunk = new byte[(int)System.Math.Min(this.chunkSize, (long)4096)];
							int num8 = this.inner.Read(this.chunk);
							if (num8 <= 0)
							{
								this.chunk = null;
							}
							else if (num8 != (int)this.chunk.Length)
							{
								this.chunk = ArrayUtilities.Q(this.chunk, 0, num8);
							}
							this.state = 1;
							break;
						}
						// LF bytes are dropped, so they never reach the length text.
						if (num != 10)
						{
							str = string.Concat(str, (char)num);
						}
					}
				}
				else if (this.state == 1)
				{
					// The chunk is finished, so the two bytes after its data are discarded before
					// the next header is read.
					if (this.chunkPosition >= this.chunkSize)
					{
						this.chunk = null;
						this.NextByte();
						this.NextByte();
						this.state = 0;
					}
					else
					{
						num = this.NextByte();
						if (num < 0)
						{
							this.finished = true;
							return num;
						}
						this.chunkPosition = this.chunkPosition + (long)1;
						return num;
					}
				}
				else
				{
					return -1;
				}
			}
		}

		public override void Close()
		{
			this.chunk = null;
			this.inner.Close();
		}

		public override int Available()
		{
			if (this.finished)
			{
				return 0;
			}
			else
			{
				int num = this.inner.Available();
				return num;
			}
		}

		/// <summary>
		/// Fills the whole array unless the stream ends first; at the end it returns 0, not -1.
		/// </summary>
		public override int Read(byte[] a)
		{
			int num = 0;
			while (num < (int)a.Length)
			{
				int num1 = this.ReadByte();
				if (num1 < 0)
				{
					return num;
				}
				a[num] = (byte)(255 & num1);
				num++;
			}
			int length = (int)a.Length;
			return length;
		}
	}
}
