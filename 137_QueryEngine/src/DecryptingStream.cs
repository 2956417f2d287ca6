/*
 * Reads an encrypted input stream forward only, passing it to the cipher in 8192-byte chunks and
 * handing the returned bytes out across Read calls. FillBuffer, DecryptBuffer and Read share the
 * buffered count, the current output array and its read offset. The end-of-stream flag tells the
 * cipher which chunk is the last. Seeking, length, position and writing all throw
 * NotSupportedException.
 */
using System;
using System.IO;

namespace QueryEngine
{
	internal sealed class DecryptingStream : Stream
	{
		public DecryptingStream(Stream input, byte[] key)
		{
			this.input = input;
			// The cipher gets the same CBC, PKCS7 and IncludeIV=true strings that EncryptingStream
			// sets, plus the given key.
			this.cipher = new KeyedHasher();
			this.cipher.e("CBC");
			this.cipher.x("PKCS7");
			this.cipher.B(key);
			this.cipher.T("IncludeIV=true");
			this.buffer = new byte[8192];
		}

		private void FillBuffer()
		{
			this.bufferedCount = 0;
			// Keeps reading until the buffer is full or the input ends, so every chunk but the
			// last is exactly 8192 bytes. If the input ends exactly on a chunk boundary, the next
			// call yields zero bytes with endOfStream set.
			while (this.bufferedCount < this.buffer.Length)
			{
				int num = this.input.Read(this.buffer, this.bufferedCount, this.buffer.Length - this.bufferedCount);
				if (num <= 0)
				{
					this.endOfStream = true;
					break;
				}
				this.bufferedCount += num;
			}
		}

		private void DecryptBuffer()
		{
			// A short final chunk is copied into an array of exactly bufferedCount bytes, since
			// the cipher receives whole arrays.
			if (this.bufferedCount < this.buffer.Length)
			{
				byte[] array = new byte[this.bufferedCount];
				ByteCopy.x(this.buffer, 0, array, 0, this.bufferedCount);
				this.decrypted = this.cipher.R(array, this.endOfStream);
			}
			else
			{
				this.decrypted = this.cipher.R(this.buffer, this.endOfStream);
			}
			this.readOffset = 0;
		}

		public override int Read(byte[] buffer, int offset, int bufferLength)
		{
			int result;
			if (bufferLength == 0)
			{
				result = 0;
			}
			else if (this.endOfStream && this.readOffset == this.decrypted.Length)
			{
				result = 0;
			}
			else
			{
				int num = 0;
				// Bytes left over from the previous chunk are handed out first.
				if (this.decrypted != null && this.readOffset < this.decrypted.Length)
				{
					num = Math.Min(this.decrypted.Length - this.readOffset, bufferLength - num);
					ByteCopy.x(this.decrypted, this.readOffset, buffer, offset, num);
					this.readOffset += num;
				}
				while (num < bufferLength && !this.endOfStream)
				{
					this.FillBuffer();
					this.DecryptBuffer();
					int num2 = Math.Min(this.decrypted.Length, bufferLength - num);
					ByteCopy.x(this.decrypted, 0, buffer, offset + num, num2);
					// When the request ends inside this chunk, readOffset marks where the next
					// Read resumes.
					this.readOffset = num2;
					num += num2;
				}
				result = num;
			}
			return result;
		}

		public override void Close()
		{
			this.input.Close();
			base.Close();
		}

		public override bool CanRead
		{
			get
			{
				return true;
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
				return false;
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

		public override void Write(byte[] buffer, int index, int count)
		{
			throw new NotSupportedException();
		}

		public override void Flush()
		{
		}

		private KeyedHasher cipher;

		private Stream input;

		private bool endOfStream;

		private byte[] buffer;

		private byte[] decrypted;

		private int bufferedCount;

		private int readOffset;
	}
}
