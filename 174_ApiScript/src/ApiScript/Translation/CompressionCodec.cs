/*
 * Picks a codec by number, 1 for ZipCodec and 2 for DeflateCodec, and forwards every call to it;
 * any other number throws ArgumentException here. Compress works on one buffer, the Feed methods
 * pass data for a writer, and Finish calls the codec's Flush to end that run.
 */
using System;

namespace ApiScript.Translation
{
	internal sealed class CompressionCodec
	{
		private readonly ICompressionCodec codec;

        public CompressionCodec(int d)
		{
			bool flag = d == 1;
			if (flag)
			{
				this.codec = new ZipCodec();
			}
			else
			{
				bool flag2 = d == 2;
				if (flag2)
				{
					this.codec = new DeflateCodec();
				}
				else
				{
					throw new ArgumentException(ErrorMessages.Format("Invalid compression type [{0}].", new object[]
					{
						d
					}));
				}
			}
		}

        public byte[] Compress(byte[] d, int e, int g)
		{
			byte[] result = this.codec.CompressBytes(d, e, g);
			return result;
		}

        public void FeedToSink(byte[] d, int e, int g, ValueWriterBase h)
		{
			this.codec.Write(d, e, g, h);
		}

        public void FeedToStream(byte[] d, int e, int g, BsonDocumentWriter h)
		{
			this.codec.Write(d, e, g, h);
		}

		public void Finish()
		{
			this.codec.Flush();
		}
	}
}
