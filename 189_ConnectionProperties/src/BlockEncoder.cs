/*
 * Adapts an LzEncoder to the CoderBase staging scheme. Encode builds the encoder lazily, feeds it
 * every pending input byte through k, and at stage 1 calls its V method once and moves to stage 2.
 * The encoder writes its output back through WriteData, which forwards it to the sink set by
 * SetSink and counts it in ProcessedBytes.
 */
using System;

namespace ConnectionProperties
{
	internal sealed class BlockEncoder : CoderBase, IEncoder, IArchiveWriter
	{
		private int level = 16;

		private LzEncoder encoder = null;

		public BlockEncoder(int level)
		{
			this.level = level;
			Stage = 0;
			BitBuffer = new BitOutputBuffer();
			Reset();
		}

		public override int Encode(byte[] buffer, int offset, int length)
		{
			int value;
			int result;
			try
			{
				int stage = Stage;
				if (stage == 0)
				{
					Stage = 3;
					// A non-positive length falls back to 4096, and the local stage becomes 3 so
					// that this same call also consumes the input.
					encoder = new LzEncoder((ByteStream)null, level, (IArchiveWriter)this, (length > 0 ? length : 4096));
					stage = 3;
				}
				if (stage == 3)
				{
					bool empty = IsInputEmpty();
					if (!empty)
					{
						value = ReadInputByte();
						while (value != -1)
						{
							encoder.k(value);
							value = ReadInputByte();
						}
					}
					result = 0;
				}
				else if (stage == 1)
				{
					bool created = !(encoder == null);
					if (!created)
					{
						encoder = new LzEncoder((ByteStream)null, level, (IArchiveWriter)this, length);
					}
					encoder.V();
					Stage = 2;
					result = 0;
				}
				else
				{
					result = 0;
				}
			}
			catch (System.Exception)
			{
				throw new EdiException(104, "Error encoding data.");
			}
			return result;
		}

		public void SetSink(IArchiveWriter sink)
		{
			this.sink = sink;
		}

		public void WriteData(byte[] data, int offset, int count)
		{
			bool missing = sink == null;
			if (!missing)
			{
				try
				{
					sink.WriteData(data, offset, count);
				}
				catch (System.Exception)
				{
					throw;
				}
			}
			// Counted even when no sink is set.
			ProcessedBytes += count;
		}

		private IArchiveWriter sink = null;
	}
}
