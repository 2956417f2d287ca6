/*
 * Parses, writes and processes a chunked AEAD encrypted data packet. ReadBody takes the four
 * header bytes and the IV. InitializeKey sizes the chunk buffer and stores the session key, and
 * ProcessInput or FinalizeOutput then feed bytes through ProcessChunks. Each chunk gets its own
 * cipher: its nonce is the IV with the chunk index XORed into the last 8 bytes, and its associated
 * data carries the header plus that index. chunkBuffer, chunkLength, chunkIndex and processedBytes
 * persist across calls, so one chunk may span several inputs. After the last chunk, a final tag
 * covering the total byte count is checked against the trailing tag-length bytes of the stream.
 */
using QueryRewriting;
using System;

namespace QueryRewriting
{
	internal sealed class AeadEncryptedDataPacket : EncryptedDataPacket
	{
		private byte cipherAlgorithm;

		private byte aeadAlgorithm;

		/// <summary>
		/// Chunk size is 1 &lt;&lt; (exponent + 6); ReadBody accepts exponents from 0 to 16.
		/// </summary>
		private int chunkSizeExponent;

		private byte[] iv;

		private byte[] encryptedData;

		/// <summary>
		/// Set by InitializeKey; FinalizeOutput only runs ProcessChunks when this is true and
		/// otherwise writes an empty block.
		/// </summary>
		private bool keyInitialized;

		/// <summary>
		/// Staging area of 256 KiB for bytes read in ProcessInput; it is emptied after every
		/// ProcessChunks call because a partial chunk is carried in chunkBuffer instead.
		/// </summary>
		private byte[] inputBuffer;

		private int inputLength;

		/// <summary>
		/// Holds one chunk plus its tag; between calls it may be partly filled, as chunkLength
		/// records.
		/// </summary>
		private byte[] chunkBuffer;

		private int chunkLength;

		/// <summary>
		/// Running total of bytes produced by the chunk transforms; it is bound into the associated
		/// data of the final tag.
		/// </summary>
		private long processedBytes;

		/// <summary>
		/// Index of the current chunk; it enters both the nonce and the associated data and is
		/// bumped after each chunk, so after the last chunk it equals the chunk count.
		/// </summary>
		private long chunkIndex;

		private byte[] sessionKey;

		/// <summary>
		/// Cipher for the current chunk; it is rebuilt whenever chunkLength returns to zero and
		/// replaced again by ComputeFinalTag.
		/// </summary>
		private Platform cipher;

		public AeadEncryptedDataPacket()
			: base()
		{
			// Defaults for a new packet; ReadBody overwrites the cipher id, the AEAD id and the
			// exponent.
			this.SetTag(20);
			this.cipherAlgorithm = 9;
			this.aeadAlgorithm = 2;
			this.chunkSizeExponent = 6;
			this.chunkIndex = 0L;
			this.inputLength = 0;
			this.chunkLength = 0;
			this.processedBytes = 0L;
			this.inputBuffer = new byte[262144];
		}

		public void InitializeKey(byte[] key, int length)
		{
			this.EnsureParsed();
			this.keyInitialized = true;
			// EnsureParsed runs first so chunkSizeExponent comes from the packet. Example:
			// exponent 6 gives 1 << 12 = 4096 bytes, and the buffer adds the tag length on top.
			int num = 1 << this.chunkSizeExponent + 6;
			this.chunkBuffer = new byte[num + CryptoUtil.GetAeadTagLength(this.aeadAlgorithm)];
			this.chunkLength = 0;
			this.processedBytes = 0L;
			// Only the first length bytes of key are kept as the session key.
			this.sessionKey = StringHelper.CopyOfRange(key, 0, length);
		}

		protected internal override void WriteBody(TextBuffer output)
		{
			// The IV is required, and the body must either be held in encryptedData or be streamed
			// through an output stream.
			bool flag = this.iv == null || (!this.HasOutputStream() && this.encryptedData == null);
			if (flag)
			{
				throw new As4Exception(113, CryptoUtil.GetErrorMessage(113));
			}
			// These four one-byte fields are the 4 bytes that GetHeaderOverhead reports.
			Failure.WriteInt(output, 1, 1);
			Failure.WriteInt(output, (int)this.cipherAlgorithm, 1);
			Failure.WriteInt(output, (int)this.aeadAlgorithm, 1);
			Failure.WriteInt(output, this.chunkSizeExponent, 1);
			output.AppendBytes(this.iv, this.iv.Length);
			flag = (this.encryptedData != null);
			if (flag)
			{
				output.AppendBytes(this.encryptedData, this.encryptedData.Length);
			}
		}

		protected internal override void ReadBody()
		{
			int version = this.ReadInt(1);
			bool flag = version != 1;
			if (flag)
			{
				throw new As4Exception(108, "Do not support version " + version + " AEAD Encrypted Data Packet.");
			}
			this.cipherAlgorithm = (byte)this.ReadInt(1);
			this.aeadAlgorithm = (byte)this.ReadInt(1);
			// The IV length is taken before the AEAD check; since only id 2 passes that check, the
			// IV is always 15 bytes.
			byte ivLength = (byte)this.GetIvLength(this.aeadAlgorithm);
			flag = (this.aeadAlgorithm != 2);
			if (flag)
			{
				string message = "Do not support AEAD Algorithm ID " + this.aeadAlgorithm;
				throw new As4Exception(108, message);
			}
			this.chunkSizeExponent = this.ReadInt(1);
			flag = (this.chunkSizeExponent < 0 || this.chunkSizeExponent > 16);
			if (flag)
			{
				throw new As4Exception(108, "Do not support chunk size " + this.chunkSizeExponent + " in AEAD Encrypted Data Packet.");
			}
			// With an input stream only the IV is read here, and the ciphertext is left for
			// ProcessInput; otherwise the rest of the body is read into encryptedData.
			flag = base.HasInputStream();
			if (flag)
			{
				this.iv = new byte[(int)ivLength];
				base.ReadInput(this.iv, (int)ivLength);
				this.encryptedData = null;
			}
			else
			{
				this.iv = this.ReadBodyBytes((int)ivLength);
				this.encryptedData = this.ReadBodyBytes(-1);
			}
		}

		public override string ToString()
		{
			this.EnsureParsed();
			base.ToString();
			this.Output.Append("\r\n\tVersion: 1");
			this.Output.Append("\r\n\tCipher Algorithm: ");
			this.Output.Append(CryptoUtil.GetCipherName(this.cipherAlgorithm));
			this.Output.Append("\r\n\tAEAD Algorithm: ");
			this.Output.Append(CryptoUtil.GetAeadAlgorithmName(this.aeadAlgorithm));
			this.Output.Append("\r\n\tChunk Size: ");
			this.Output.AppendInt(this.chunkSizeExponent);
			this.Output.Append("\r\n\tIV: ");
			bool flag = this.iv != null;
			if (flag)
			{
				CryptoUtil.AppendHex(this.iv, this.iv.Length, this.Output);
			}
			this.Output.Append("\r\n\tEncrypted Data: ");
			flag = (base.HasInputStream() || this.HasOutputStream());
			if (flag)
			{
				this.Output.Append("[Dynamic Data]");
				flag = base.HasInputStream();
				if (flag)
				{
					this.Output.Append(", len = ");
					this.Output.AppendLong(this.GetDataLength());
				}
			}
			return this.Output.GetText();
		}

		public override int GetHeaderOverhead()
		{
			return 4;
		}

		protected internal override void ProcessInput()
		{
			base.InputOffset = 0;
			base.OutputLength = 0;
			byte[] array = new byte[131072];
			// Non-chunked input counts as final from the start; chunked input turns final once
			// GetDataLength reports zero left.
			bool flag = !this.IsChunkedInput();
			int num;
			do
			{
				num = base.ReadInput(array, 131072);
				bool flag2 = flag || this.GetDataLength() != 0L;
				if (!flag2)
				{
					flag = true;
				}
				flag2 = (num > 0);
				if (flag2)
				{
					CryptoUtil.CopyBytes(array, 0, this.inputBuffer, this.inputLength, num);
					this.inputLength += num;
				}
				flag2 = (this.inputLength > 0);
				if (flag2)
				{
					try
					{
						byte[] array2 = this.ProcessChunks(this.inputBuffer, 0, this.inputLength, flag);
						// ProcessChunks has either emitted every byte or kept it in chunkBuffer,
						// so the staging area can be reset.
						this.inputLength = 0;
						flag2 = (array2 != null && array2.Length > 0);
						if (flag2)
						{
							// OutputData grows to fit exactly the existing output plus the new
							// block.
							flag2 = (array2.Length + base.OutputLength > this.OutputData.Length);
							if (flag2)
							{
								byte[] array3 = new byte[array2.Length + base.OutputLength];
								ArrayCopier.Copy(this.OutputData, 0, array3, 0, base.OutputLength);
								this.OutputData = array3;
							}
							ArrayCopier.Copy(array2, 0, this.OutputData, base.OutputLength, array2.Length);
							base.OutputLength += array2.Length;
							// The loop stops after the first pass that yields output; otherwise it
							// runs until the input is final or a read returns nothing.
							break;
						}
					}
					catch (System.Exception innerException)
					{
						// Any failure inside chunk processing, including a final tag mismatch,
						// surfaces as error 130.
						throw new As4Exception(innerException, 130, CryptoUtil.GetErrorMessage(130));
					}
				}
			}
			while (!flag && num > 0);
		}

		protected internal override void ThrowNotSupported()
		{
			throw new As4Exception(123, CryptoUtil.GetErrorMessage(112));
		}

		protected internal override void FinalizeOutput()
		{
			try
			{
				// Without a key an empty block is written, and the buffered output is dropped when
				// OutputLength is reset.
				byte[] data = EmptyArrays.Bytes;
				bool flag = this.keyInitialized;
				if (flag)
				{
					// The buffered output is pushed through as the final piece, so the closing tag
					// gets checked.
					data = this.ProcessChunks(this.OutputData, 0, base.OutputLength, true);
				}
				this.WriteOutput(data, data.Length);
				base.OutputLength = 0;
			}
			catch (System.Exception innerException)
			{
				throw new As4Exception(innerException, 130, CryptoUtil.GetErrorMessage(130));
			}
		}

		private byte[] BuildAssociatedData()
		{
			byte[] data = new byte[13];
			// Byte 0 is the tag with the top two bits set. Bytes 1 to 4 repeat the header fields,
			// and bytes 5 to 12 hold chunkIndex, so the associated data differs for every chunk.
			data[0] = (byte)(this.GetTag() | 192);
			data[1] = 1;
			data[2] = this.cipherAlgorithm;
			data[3] = this.aeadAlgorithm;
			data[4] = (byte)this.chunkSizeExponent;
			StringHelper.WriteBigEndian(this.chunkIndex, data, 5, 8);
			return data;
		}

		private byte[] ProcessChunks(byte[] data, int offset, int length, bool isFinal)
		{
			BufferUtils output = new BufferUtils();
			int num = length;
			// Capacity is the chunk size plus the tag length, since each stored chunk carries its
			// own tag.
			int num2 = this.chunkBuffer.Length;
			int num3 = CryptoUtil.GetAeadTagLength(this.aeadAlgorithm);
			int num4 = 0;
			while (num4 < num)
			{
				bool flag = this.chunkLength == 0;
				// A fresh cipher is created at the start of each chunk, using a nonce and
				// associated data derived from the current chunkIndex.
				if (flag)
				{
					byte[] array = this.BuildAssociatedData();
					byte[] array2 = new byte[this.iv.Length];
					this.ComputeNonce(array2);
					this.cipher = CryptoUtil.CreateAeadCipher((int)this.cipherAlgorithm, (int)this.aeadAlgorithm, this.sessionKey, array2, array, num3, true);
				}
				int num5 = num - num4;
				flag = (this.chunkLength < num2);
				if (flag)
				{
					int num6 = num2 - this.chunkLength;
					// Copy as much as still fits in the chunk buffer.
					int num7 = (num6 > num5) ? num5 : num6;
					ArrayCopier.Copy(data, offset + num4, this.chunkBuffer, this.chunkLength, num7);
					this.chunkLength += num7;
					num4 += num7;
					num5 -= num7;
				}
				// On the final call, if fewer than tag-length input bytes remain after filling,
				// the trailing tag-length bytes of the stream form the final tag and are split
				// off. Example with a 16-byte tag and 100 final bytes: all 100 go into chunkBuffer
				// and 0 remain, so 16 are moved out and 84 are transformed.
				bool flag2 = isFinal && this.chunkLength <= num2 && num5 < num3;
				flag = (this.chunkLength == num2 || flag2);
				if (flag)
				{
					byte[] array3 = new byte[num3];
					flag = flag2;
					if (flag)
					{
						// Take num8 bytes from the end of chunkBuffer and the rest from the unread
						// input.
						int num8 = num3 - num5;
						this.chunkLength -= num8;
						ArrayCopier.Copy(this.chunkBuffer, this.chunkLength, array3, 0, num8);
						ArrayCopier.Copy(data, offset + num4, array3, num8, num5);
					}
					flag = (this.chunkLength > 0);
					if (flag)
					{
						// Each chunk, tag included, goes through its own cipher in a single call.
						byte[] array4 = this.cipher.Transform(this.chunkBuffer, 0, this.chunkLength, true);
						this.processedBytes += (long)array4.Length;
						output.Append(array4);
						this.chunkLength = 0;
						this.chunkIndex += 1L;
					}
					flag = flag2;
					if (flag)
					{
						// After the last chunk the final tag is recomputed, and it must match the
						// split-off bytes exactly.
						byte[] finalTag = this.ComputeFinalTag();
						flag = !StringHelper.AreEqual(finalTag, array3);
						if (!flag)
						{
							break;
						}
						throw new As4Exception(130, "Invalid final AEAD authentication tag.");
					}
				}
			}
			return output.ToArray();
		}

		private byte[] ComputeFinalTag()
		{
			int num = CryptoUtil.GetAeadTagLength(this.aeadAlgorithm);
			byte[] array = this.BuildAssociatedData();
			// The array is 21 bytes: the 13-byte associated data followed by processedBytes in
			// bytes 13 to 20. The cipher runs over empty input, so only a tag results.
			byte[] array2 = new byte[21];
			ArrayCopier.Copy(array, 0, array2, 0, array.Length);
			StringHelper.WriteBigEndian(this.processedBytes, array2, 13, 8);
			byte[] array3 = new byte[this.iv.Length];
			this.ComputeNonce(array3);
			this.cipher = CryptoUtil.CreateAeadCipher((int)this.cipherAlgorithm, (int)this.aeadAlgorithm, this.sessionKey, array3, array2, num, false);
			return this.cipher.TransformFinal(EmptyArrays.Bytes, 0, 0, true);
		}

		private int GetIvLength(int algorithm)
		{
			int result;
			bool flag = algorithm == 2;
			if (flag)
			{
				// IV length is 15 for AEAD id 2 and 16 for any other id.
				result = 15;
			}
			else
			{
				result = 16;
			}
			return result;
		}

		private void ComputeNonce(byte[] nonce)
		{
			CryptoUtil.CopyBytes(this.iv, 0, nonce, 0, nonce.Length);
			// chunkIndex is XORed into the last 8 nonce bytes, least significant byte last.
			// Example: a 15-byte IV with chunkIndex 1 flips only the low bit of nonce[14].
			int num = nonce.Length - 8;
			long num2 = this.chunkIndex;
			int num3 = 7;
			while (num3 >= 0)
			{
				nonce[num + num3] ^= (byte)(num2 & 255L);
				num2 >>= 8;
				num3--;
			}
		}
	}
}
