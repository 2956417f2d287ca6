/*
 * Compresses buffers with a reused Deflater and decompresses streamed input for a value writer, a
 * document writer or both. Write records the target writer and feeds the bytes at once to a
 * decompressor built with this object. ProcessChunk copies each chunk it receives to whichever
 * writers are set. Flush drops the decompressor and writers and rearms the first-chunk skip, so
 * the next Write starts a new stream.
 */
using System;

namespace ApiScript.Translation
{
	internal sealed class DeflateCodec : DeflateSinkBase, ICompressionCodec
	{
		private bool isFirstChunk = true;

		private Deflater compressor;

		private Deflater decompressor;

		private BsonDocumentWriter documentWriter;

		private ValueWriterBase valueWriter;

		/// <summary>
		/// The compressor is created once and kept across calls, Flush included.
		/// </summary>
		public byte[] CompressBytes(byte[] c, int d, int e)
		{
			bool flag = this.compressor == null;
			if (flag)
			{
				this.compressor = new Deflater();
				this.compressor.HFu(1);
			}
			this.compressor.K(c, d, e);
			this.compressor.c();
			byte[] result = this.compressor.E();
			return result;
		}

        public void Write(byte[] c, int d, int e, BsonDocumentWriter g)
		{
			this.documentWriter = g;
            this.Decompress(c, d, e);
		}

        public void Write(byte[] c, int d, int e, ValueWriterBase g)
		{
			this.valueWriter = g;
            this.Decompress(c, d, e);
		}

        private void Decompress(byte[] c, int d, int e)
		{
			bool flag = this.decompressor == null;
			if (flag)
			{
				this.decompressor = new Deflater(this);
				this.decompressor.HFu(1);
			}
			this.decompressor.K(c, d, e);
			this.decompressor.s();
		}

		public void Flush()
		{
			this.decompressor = null;
			this.isFirstChunk = true;
			this.documentWriter = null;
			this.valueWriter = null;
		}

		public void OnStreamOpen(byte[] c)
		{
		}

		public void ProcessChunk(byte[] c)
		{
			int num = 0;
			// Only the first chunk after construction or Flush loses its first five bytes; later
			// chunks are written whole.
			bool flag = this.isFirstChunk;
			if (flag)
			{
				num = 5;
				this.isFirstChunk = false;
			}
			try
			{
				bool flag2 = this.valueWriter != null;
				if (flag2)
				{
					this.valueWriter.WriteBuffer(c, num, c.Length - num);
				}
				bool flag3 = this.documentWriter != null;
				if (flag3)
				{
					this.documentWriter.WriteBytes(c, num, c.Length - num);
				}
			}
			catch (Exception ex)
			{
                throw new Exception("decompress", ex);
			}
		}

		public void OnProgressEvent(int c, string d)
		{
		}
	}
}
