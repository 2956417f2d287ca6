/*
 * Buffers written bytes into 8192-byte chunks and passes each full chunk to the cipher, writing
 * the returned bytes to the output. Close sends the last partial chunk with the final flag and
 * then closes the output. Reading, seeking, length and position throw NotSupportedException.
 */
using System;
using System.IO;

namespace QueryEngine
{
	internal sealed class EncryptingStream : Stream
	{
		public EncryptingStream(Stream output, byte[] key)
		{
			this.output = output;
			this.cipher = new KeyedHasher();
			this.cipher.e("CBC");
			this.cipher.x("PKCS7");
			this.cipher.B(key);
			this.cipher.T("IncludeIV=true");
			this.buffer = new byte[8192];
			this.count = 0;
		}

		private void FlushBuffer(bool isFinal)
		{
			byte[] array;
			if (this.count < this.buffer.Length)
			{
				byte[] array2 = new byte[this.count];
				ByteCopy.x(this.buffer, 0, array2, 0, this.count);
				array = this.cipher.n(array2, isFinal);
			}
			else
			{
				array = this.cipher.n(this.buffer, isFinal);
			}
			this.output.Write(array, 0, array.Length);
			this.count = 0;
		}

		public override void Write(byte[] buffer, int index, int count)
		{
			int num = 0;
			while (num < count)
			{
				// A full buffer is flushed only when more bytes arrive, so the last chunk always
				// waits for Close. Writing 20000 bytes, for example, flushes two chunks of 8192
				// and leaves 3616 buffered.
				if (this.count == this.buffer.Length)
				{
					this.FlushBuffer(false);
				}
				int num2 = Math.Min(this.buffer.Length - this.count, count - num);
				ByteCopy.x(buffer, index + num, this.buffer, this.count, num2);
				this.count += num2;
				num += num2;
			}
		}

		public override void Flush()
		{
			// Passes false, so the final flag reaches the cipher only from Close.
			this.FlushBuffer(false);
			this.output.Flush();
		}

		public override void Close()
		{
			// The closed flag keeps a second Close from sending another final chunk.
			if (this.closed)
			{
				return;
			}
			this.closed = true;
			this.FlushBuffer(true);
			this.output.Close();
			base.Close();
		}

		public override bool CanRead
		{
			get
			{
				return false;
			}
		}

		public override bool CanSeek
		{
			get
			{
				return false;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return true;
			}
		}

		public override long Length
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public override long Position
		{
			get
			{
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public override long Seek(long offset, SeekOrigin seekOrigin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override int Read(byte[] buffer, int index, int count)
		{
			throw new NotSupportedException();
		}

		private KeyedHasher cipher;

		private Stream output;

		private byte[] buffer;

		private int count;

		private bool closed;
	}
}
