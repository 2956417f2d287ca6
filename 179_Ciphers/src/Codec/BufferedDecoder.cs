/*
 * Decodes a value made of successive chunks, each decoded by its own Base64Decoder from
 * CreateChunk and kept in Pending. DecodeTail feeds input to the newest unfinished chunk and
 * returns early when input runs out, so a later call resumes it. After each chunk completes, Scan
 * adds its length and decides whether the whole value is done.
 */
namespace Codec
{
	internal abstract class BufferedDecoder : Base64Decoder
	{
		public abstract override void WriteTo(BerCodec codec);

		protected internal abstract Base64Decoder CreateChunk();

		private int consumedLength = 0;

		internal MelmeTro.core.j2cs.JavaVector Pending = new MelmeTro.core.j2cs.JavaVector();

		public BufferedDecoder()
		{
			outputOffset = 49;
		}

		public void Append2(Base64Decoder b)
		{
			Pending.Add(b);
		}

		public int Count()
		{
			int b = Pending.Size();

			return b;
		}

		public Base64Decoder ChunkAt(int b)
		{
			object c = (Base64Decoder)Pending.Get(b);
			Base64Decoder h = (Base64Decoder)c;
			return h;
		}

		protected internal override int DecodeTail(byte[] b, int c)
		{
			while (!isComplete)
			{
				int h = Pending.Size();
				Base64Decoder chunk;
				// Starts a new chunk when there is none or the last one has finished; otherwise it
				// continues a chunk left partial by an earlier call.
				if (h <= 0 || ChunkAt(h - 1).isComplete)
				{
					chunk = CreateChunk();
					Pending.Add(chunk);
				}
				else
				{
					chunk = ChunkAt(h - 1);
				}

				chunk.SetEndOfInput(false);
				c = chunk.DecodeBytes(b, c);
				if (!chunk.isComplete)
				{
					return c;
				}

				chunk.CommitValue();
				// Passes the chunk's start index plus its length; for example 2 + 5 adds 7 to
				// consumedLength.
				c = Scan(chunk.savedIndex + chunk.chunkLength, b, c);
			}

			return c;
		}

		protected internal int Scan(int b, byte[] c, int e)
		{
			this.consumedLength += b;
			if (isBitAligned)
			{
				// The value ends when two zero bytes follow, and these bytes are skipped; with
				// fewer than two bytes left, isComplete stays false.
				if (c.Length > e + 1 && ReadUnsignedByte(c, e) == 0 && ReadUnsignedByte(c, e + 1) == 0)
				{
					isComplete = true;
					e += 2;
				}
			}
			else if (this.consumedLength >= chunkLength)
			{
				isComplete = true;
			}

			return e;
		}

		internal sealed class DecodeState
		{
			internal Bounds Source;

			internal BitReader Target;

			internal int Position;

			internal DecodeState()
			{
			}
		}
	}
}
