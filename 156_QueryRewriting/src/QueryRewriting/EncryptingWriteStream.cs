/*
 * Encrypts written bytes before passing them to a wrapped stream, holding them in an 8192-byte
 * buffer that is encrypted as one piece. Write and Flush encrypt with final set to false; only
 * Close encrypts with final set to true and then closes the wrapped stream, so the output is
 * complete only after Close.
 */
namespace QueryRewriting
{
	/// <summary>
	/// An output stream that encrypts data during I/O.
	/// </summary>
	internal sealed class EncryptingWriteStream : System.IO.Stream
	{
		/// <summary> The algorithm </summary>
		private CipherEngine cipher;
		private System.IO.Stream target;
		private byte[] buffer;
		private int bufferLength;
		private bool closed;
		/// <summary>
		/// Creates an output stream from the provided output stream and crypto key.
		/// </summary>
		/// <param name="stream">Starting output stream.</param>
		/// <param name="key">Crypto key.</param>
		public EncryptingWriteStream(System.IO.Stream stream, byte[] key)
		{
			target = stream;
			cipher = new CipherEngine();
			cipher.SetMode("CBC");
			cipher.SetPadding("PKCS7");
			cipher.SetKey(key);
			cipher.Configure("IncludeIV=true");
			buffer = new byte[8192];
			bufferLength = 0;
		}

		/// <summary>
		/// A partly filled buffer is copied into an exact-size array so only the held bytes are
		/// encrypted; an empty buffer is still passed to the cipher.
		/// </summary>
		private void FlushBuffer(bool final)
		{
			byte[] toBeWritten;
			if (bufferLength < buffer.Length)
			{
				byte[] partialBuf = new byte[bufferLength];
				ArrayCopier.Copy(buffer, 0, partialBuf, 0, bufferLength);
				toBeWritten = cipher.Encrypt(partialBuf, final);
			}
			else
			{
				toBeWritten = cipher.Encrypt(buffer, final);
			}
			target.Write(toBeWritten, 0, toBeWritten.Length);
			bufferLength = 0;
		}

		public override void Write(byte[] data, int offset, int count)
		{
			int currentIndex = 0;
			while (currentIndex < count)
			{
				// A full buffer is flushed only when more data arrives, so exactly 8192 written
				// bytes stay held until the next Write, Flush or Close. Example: writing 10000
				// bytes fills 8192, flushes them, then holds 1808.
				if (bufferLength == buffer.Length)
				{
					FlushBuffer(false);
				}
				int len = System.Math.Min(buffer.Length - bufferLength, count - currentIndex);
				ArrayCopier.Copy(data, offset + currentIndex, buffer, bufferLength, len);
				bufferLength += len;
				currentIndex += len;
			}
		}

		public override void Flush()
		{
			FlushBuffer(false);
			target.Flush();
		}

		public override void Close()
		{
			// Repeated Close calls do nothing, so the final encryption and the close of the
			// wrapped stream run once.
			if (closed)
			{
				return;
			}
			closed = true;
			FlushBuffer(true);
			target.Close();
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
				throw new System.NotSupportedException();
			}
		}

		public override long Position
		{
			get
			{
				throw new System.NotSupportedException();
			}
			set
			{
				throw new System.NotSupportedException();
			}
		}

		public override long Seek(long offset, System.IO.SeekOrigin origin)
		{
			throw new System.NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new System.NotSupportedException();
		}

		public override int Read(byte[] data, int offset, int count)
		{
			throw new System.NotSupportedException();
		}
	}
}
