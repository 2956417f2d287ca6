/*
 * Compresses one buffer at a time through a reused archiver and output buffer, while decompression
 * waits for Flush. Write only records the target writer and appends the bytes to an input buffer.
 * Flush decompresses the whole buffer in one pass with an archiver built with this object, and
 * OnChunkReceived copies each chunk it receives to the recorded writers. Writers must therefore be
 * set by Write before Flush, which clears them, the input and the first-chunk flag afterwards.
 */
using System;

namespace ApiScript.Translation
{
	internal sealed class ZipCodec : ZipSinkBase, ICompressionCodec
	{
		private bool isFirstChunk = true;

		private ZipArchiver compressor;

		private ZipArchiver decompressor;

		private MemoryStreamBuffer outputBuffer;

		private MemoryStreamBuffer inputBuffer;

		private BsonDocumentWriter documentWriter;

		private ValueWriterBase valueWriter;

		public byte[] CompressBytes(byte[] c, int d, int e)
		{
			bool flag = this.compressor == null;
			if (flag)
			{
				this.compressor = new ZipArchiver(this);
				this.compressor.c("CloseStreamAfterCompress=false");
				this.compressor.c("WriteToProgressEvent=false");
			}
			bool flag2 = this.outputBuffer == null;
			if (flag2)
			{
				this.outputBuffer = new MemoryStreamBuffer();
			}
			else
			{
				// The reused buffer is emptied with t() before each call, so every call writes
				// into a cleared buffer.
				this.outputBuffer.t();
			}
			this.compressor.K(c, d, e);
			this.compressor.X(this.outputBuffer);
			this.compressor.f();
			return this.outputBuffer.c();
		}

        public void Write(byte[] c, int d, int e, BsonDocumentWriter g)
		{
			this.documentWriter = g;
            this.AppendInput(c, d, e);
		}

        public void Write(byte[] c, int d, int e, ValueWriterBase g)
		{
			this.valueWriter = g;
            this.AppendInput(c, d, e);
		}

        private void AppendInput(byte[] c, int d, int e)
		{
			bool flag = this.inputBuffer == null;
			if (flag)
			{
				this.inputBuffer = new MemoryStreamBuffer();
			}
			this.inputBuffer.E(c, d, e);
		}

		public void Flush()
		{
			bool flag = this.decompressor == null;
			if (flag)
			{
				this.decompressor = new ZipArchiver(this);
				this.decompressor.c("WriteToProgressEvent=true");
			}
			ZipStreamReader reader = new ZipStreamReader(this.inputBuffer.c());
			this.decompressor.v(reader);
			this.decompressor.m();
			this.decompressor.A();
			this.inputBuffer.t();
			this.isFirstChunk = true;
			this.documentWriter = null;
			this.valueWriter = null;
		}

		public void OnEntryStart(int c, bool[] d)
		{
		}

		public void OnEntryEnd(int c)
		{
		}

		public void OnNamedEntry(string c, int d, int e, string g, bool[] h)
		{
		}

		public void OnEntryList(string[] c, bool[] d)
		{
		}

        public void OnChunkReceived(byte[] c, string d, long e, int g)
		{
			// Null chunks are ignored and do not use up the first-chunk skip; the first non-null
			// chunk after construction or Flush loses its first five bytes.
			bool flag = c == null;
			if (!flag)
			{
				int num = 0;
				bool flag2 = this.isFirstChunk;
				if (flag2)
				{
					num = 5;
					this.isFirstChunk = false;
				}
				try
				{
					bool flag3 = this.valueWriter != null;
					if (flag3)
					{
						this.valueWriter.WriteBuffer(c, num, c.Length - num);
					}
					bool flag4 = this.documentWriter != null;
					if (flag4)
					{
						this.documentWriter.WriteBytes(c, num, c.Length - num);
					}
				}
				catch (Exception ex)
				{
					throw new Exception("decompress", ex);
				}
			}
		}
	}
}
