namespace QueryRewriting
{
	/// <summary>
	/// This class provides a stream which decrypts a data stream.
	/// </summary>
	internal sealed class DecryptingReadStream : ReadOnlyStream
	{
		/// <summary> Algorithm class </summary>
		protected internal CipherEngine cipher;
		private System.IO.Stream source;
		private bool endOfStream;
		private byte[] rawBuffer;
		private byte[] processed;
		private int rawLength;
		private int processedOffset;
		/// <summary>
		/// Create a symmetric decryption input stream.
		/// </summary>
		/// <param name="stream">The input stream.</param>
		/// <param name="key">The crypto key.</param>
		public DecryptingReadStream(System.IO.Stream stream, byte[] key)
		{
			source = stream;
			cipher = new CipherEngine();
			cipher.SetMode("CBC");
			cipher.SetPadding("PKCS7");
			cipher.SetKey(key);
			cipher.Configure("IncludeIV=true");
			// Cipher text is read in 8192-byte chunks, and each chunk is decrypted as it is read.
			rawBuffer = new byte[8192];
		}

		/// <summary>
		/// Read raw bytes from the wrapped input stream.
		/// </summary>
		private void FillBuffer()
		{
			// The buffer is filled completely unless the source ends, so each chunk passed to
			// Decrypt is full except the last one.
			rawLength = 0;
			while (rawLength < rawBuffer.Length)
			{
				int read = source.Read(rawBuffer, rawLength, rawBuffer.Length - rawLength);
				if (read <= 0)
				{
					endOfStream = true;
					return;
				}
				rawLength += read;
			}
		}

		/// <summary>
		/// Perform a decryption on the raw byte array.
		/// </summary>
		private void ProcessBuffer()
		{
			byte[] toBeProcessed;
			if (rawLength < rawBuffer.Length)
			{
				toBeProcessed = new byte[rawLength];
				ArrayCopier.Copy(rawBuffer, 0, toBeProcessed, 0, rawLength);
				// Only the last, short chunk can be marked final, so padding is checked only at
				// the end of the stream.
				processed = cipher.Decrypt(toBeProcessed, endOfStream);
			}
			else
			{
				processed = cipher.Decrypt(rawBuffer, endOfStream);
			}
			processedOffset = 0;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if ((count == 0))
			{
				return 0;
			}
			// processed is non-null here because endOfStream is only set during a read, which also
			// assigns processed.
			if ((endOfStream 
						&& (processedOffset == processed.Length)))
			{
				return 0;
			}
			int index = 0;
			if (processed != null
				&& (processedOffset < processed.Length))
			{
				// Decrypted bytes left over from the last call are handed out first.
				index = System.Math.Min(processed.Length - processedOffset, count - index);
				ArrayCopier.Copy(processed, processedOffset, buffer, offset, index);
				processedOffset += index;
			}
			while (((index < count) 
						&& (endOfStream == false)))
			{
				FillBuffer();
				ProcessBuffer();
				int copy = System.Math.Min(processed.Length, count - index);
				ArrayCopier.Copy(processed, 0, buffer, offset + index, copy);
				// A chunk larger than the request leaves its remainder in processed for the next
				// Read.
				processedOffset = copy;
				index += copy;
			}
			return index;
		}
	}
}
