/*
 * Runs the CFB layer of a tag 9 packet in both directions. Decrypt or PrepareStream first sets
 * blockSize, the decrypting flag and a cipher, then checks or builds the blockSize+2 prefix, then
 * rebuilds the cipher with an IV taken from the ciphertext at offset 2. FillBuffer, FlushBuffer
 * and FinishChunk then push stream data through that same cipher and pick decrypt or encrypt by
 * the flag, so one of the setup methods has to run before them. Bodies that are not streamed sit
 * in encryptedData, which ParseBody fills and WriteBody emits.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace QueryRewriting
{
	internal sealed class EncryptedDataPacket : BufferedPacketStream
	{
		/// <summary>
		/// Block length in bytes, from GetCipherBlockSize divided by 8: a result of 128 gives 16.
		/// </summary>
		private int blockSize;

		/// <summary>
		/// Set true by Decrypt and false by PrepareStream; it picks DecryptAead or EncryptAead in
		/// the three streaming overrides.
		/// </summary>
		private bool decrypting;

		/// <summary>
		/// Built twice during setup: first with a zero IV for the prefix, then with the IV taken
		/// from the ciphertext for all later data.
		/// </summary>
		private CryptoEngine cipher;

		private TextBuilder2 prefix = new TextBuilder2();

		/// <summary>
		/// Input read by FillBuffer that has not yet been through the cipher; until the final call,
		/// only whole blocks of it are processed.
		/// </summary>
		private TextBuilder2 pending = new TextBuilder2();

		/// <summary>
		/// Body of a packet that is not streamed: filled by ParseBody, by PrepareStream with the
		/// encrypted prefix and by UpdateStream with the payload.
		/// </summary>
		private TextBuilder2 encryptedData = new TextBuilder2();

		public EncryptedDataPacket()
		{
			SetTag(9);
		}

		public override int GetPacketLength()
		{
			return 0;
		}

		public void Decrypt(byte[] bytes, int off, int size)
		{
			try
			{
				decrypting = true;
				blockSize = PgpHelpers.GetCipherBlockSize(size) / 8;
				cipher = PgpHelpers.CreateSymmetricCipher(size, bytes, new byte[blockSize], true, CipherMode.CFB, PaddingMode.None);
				// num is the prefix length, one block plus two check bytes. num2 reads two blocks,
				// so the IV bytes at offset 2 are present: for a 16-byte block these are 18 and
				// 32.
				int num = blockSize + 2;
				int num2 = blockSize * 2;
				byte[] bytes2 = new byte[num2];
				// In streaming mode ReadInner runs again while base.Parse() is true and the last
				// read returned data, stopping at num2 bytes or on a count of zero or less.
				if (StartReading())
				{
					int num3 = 0;
					num3 = ReadInner(bytes2, num2);
					if (num3 < num2 && base.Parse())
					{
						int total = num3;
						byte[] more = new byte[num2];
						while (total < num2 && base.Parse() && num3 > 0)
						{
							num3 = ReadInner(more, num2 - total);
							if (num3 <= 0)
							{
								break;
							}
							PgpHelpers.CopyBytes(more, 0, bytes2, total, num3);
							total += num3;
						}
						num3 = total;
					}
					num2 = PgpHelpers.Min(num2, num3);
				}
				else
				{
					// With a stored body, at most num2 bytes are taken from the packet's own
					// bytes.
					num2 = PgpHelpers.Min(num2, GetLength());
					PgpHelpers.CopyBytes(((Packet)this).GetBytes(), 0, bytes2, 0, num2);
				}
				// Too little data to hold the prefix, e.g. 17 bytes with a 16-byte block.
				if (num2 < num)
				{
					throw new PgpException(130, "Not enough data.");
				}
				TextBuilder2 check = new TextBuilder2();
				byte[] array = cipher.DecryptAead(bytes2, 0, num2, false);
				check.S(array);
				// Compares positions num-3 with num-1 and num-4 with num-2 of the decrypted data;
				// with num 18 that is 15/17 and 14/16, the same pairs PrepareStream sets.
				if (check.RB(num - 3) != check.RB(num - 1) || check.RB(num - 4) != check.RB(num - 2))
				{
					throw new PgpException(130, "The key is invalid.");
				}
				// Same key, new IV from bytes2 starting at offset 2 and blockSize long, which
				// matches the IV PrepareStream uses.
				cipher = PgpHelpers.CreateSymmetricCipher(size, bytes, StringHelper2.W(bytes2, 2, blockSize), true, CipherMode.CFB, PaddingMode.None);
				prefix.t(bytes2, num2);
				prefix.RL(num);
				// In streaming mode ReadInner has already consumed up to two blocks, so the
				// content of prefix is passed to pending for FillBuffer.
				if (StartReading())
				{
					pending.ym(prefix);
					prefix.c();
				}
			}
			catch (Exception innerException)
			{
				// Every failure, including the two PgpExceptions thrown above, reaches the caller
				// as code 130 with the original as inner exception.
				throw new PgpException(innerException, 130, PgpHelpers.GetErrorText(130));
			}
		}

		public void DecryptTo(byte[] bytes, int off, int size, ByteBuffer3 startOff)
		{
			try
			{
				Decrypt(bytes, off, size);
				// Decrypts the stored body after the prefix as the final segment; with a 16-byte
				// block this skips 18 bytes.
				startOff.b(cipher.DecryptAead(((Packet)this).GetBytes(), blockSize + 2, GetLength() - blockSize - 2, true));
			}
			catch (Exception innerException)
			{
				throw new PgpException(innerException, 130, PgpHelpers.GetErrorText(130));
			}
		}

		public void PrepareStream(byte[] bytes, int off, int size)
		{
			try
			{
				decrypting = false;
				blockSize = PgpHelpers.GetCipherBlockSize(size) / 8;
				TextBuilder2 header = new TextBuilder2();
				// AppendCurveOid is given blockSize+2. The next two calls pair S()-1 with S()-3
				// and S()-2 with S()-4, the pairs Decrypt compares.
				PgpHelpers.AppendCurveOid(header, blockSize + 2);
				header.b(header.S() - 1, header.RB(header.S() - 3));
				header.b(header.S() - 2, header.RB(header.S() - 4));
				prefix.ym(header);
				// The prefix is encrypted under a zero IV. The cipher is then rebuilt with the IV
				// from encryptedData at offset 2, in the same way as Decrypt.
				cipher = PgpHelpers.CreateSymmetricCipher(size, bytes, new byte[blockSize], false, CipherMode.CFB, PaddingMode.None);
				encryptedData.S(cipher.EncryptAead(prefix.Y(), 0, prefix.S(), true));
				cipher = PgpHelpers.CreateSymmetricCipher(size, bytes, StringHelper2.W(encryptedData.Y(), 2, blockSize), false, CipherMode.CFB, PaddingMode.None);
			}
			catch (Exception innerException)
			{
				throw new PgpException(innerException, 130, PgpHelpers.GetErrorText(130));
			}
		}

		public void UpdateStream(byte[] bytes, int off, int size, byte[] byteBuf, int byteBufSize)
		{
			try
			{
				PrepareStream(bytes, off, size);
				// PrepareStream runs first, so the payload is encrypted with the rebuilt cipher in
				// one final call after the prefix.
				encryptedData.U(cipher.EncryptAead(byteBuf, 0, byteBufSize, true));
			}
			catch (Exception innerException)
			{
				throw new PgpException(innerException, 130, PgpHelpers.GetErrorText(130));
			}
		}

		protected internal override void FillBuffer()
		{
			readOffset = 0;
			bufferCount = 0;
			// Reads at most 131072 bytes per call. flag means end of input: Parse() is false, or
			// IsCritical() returns 0.
			byte[] array = new byte[131072];
			bool flag = !Parse();
			int num = 0;
			num = ReadInner(array, 131072);
			if (!flag && IsCritical() == 0)
			{
				flag = true;
			}
			if (num > 0)
			{
				pending.R(array, num);
			}
			if (pending.S() <= 0)
			{
				return;
			}
			try
			{
				// Rounds pending down to whole blocks: 37 bytes with a 16-byte block give 32.
				int num2 = pending.S() / blockSize * blockSize;
				TextBuilder2 result = new TextBuilder2();
				// At end of input all pending bytes, partial block included, go through in one
				// final call. Otherwise only num2 bytes are processed, and the 5-byte tail from
				// the example waits for the next call.
				if (flag && num2 + bufferCount < 131072)
				{
					if (decrypting)
					{
						result.S(cipher.DecryptAead(pending.Y(), 0, pending.S(), true));
					}
					else
					{
						result.S(cipher.EncryptAead(pending.Y(), 0, pending.S(), true));
					}
					pending.c();
					PgpHelpers.CopyBytes(result.Y(), 0, buffer, bufferCount, result.S());
					bufferCount += result.S();
				}
				else
				{
					if (decrypting)
					{
						result.S(cipher.DecryptAead(pending.Y(), 0, num2, false));
					}
					else
					{
						result.S(cipher.EncryptAead(pending.Y(), 0, num2, false));
					}
					pending.RL(num2);
					PgpHelpers.CopyBytes(result.Y(), 0, buffer, bufferCount, result.S());
					bufferCount += num2;
				}
			}
			catch (Exception innerException)
			{
				throw new PgpException(innerException, 130, PgpHelpers.GetErrorText(130));
			}
		}

		protected internal override void FlushBuffer()
		{
			if (prefix.S() > 0)
			{
				prefix.c();
			}
			// Writes only whole blocks: 40 buffered bytes with a 16-byte block write 32, and the 8
			// left over are moved to the front of buffer.
			int num = bufferCount / blockSize * blockSize;
			if (num > 0)
			{
				byte[] bytes;
				try
				{
					if (decrypting)
					{
						bytes = cipher.DecryptAead(buffer, 0, num, false);
					}
					else
					{
						bytes = cipher.EncryptAead(buffer, 0, num, false);
					}
				}
				catch (Exception innerException)
				{
					throw new PgpException(innerException, 123, PgpHelpers.GetErrorText(123));
				}
				WriteChunked(bytes, num);
			}
			bufferCount -= num;
			PgpHelpers.CopyBytes(buffer, num, buffer, 0, bufferCount);
		}

		protected internal override void FinishChunk()
		{
			// Last segment: the remaining buffered bytes, even fewer than a block, go through with
			// the final flag; the cipher is called even when bufferCount is 0.
			TextBuilder2 result = new TextBuilder2();
			try
			{
				TextBuilder2 remaining = new TextBuilder2();
				if (bufferCount > 0)
				{
					remaining.R(buffer, bufferCount);
				}
				if (decrypting)
				{
					result.S(cipher.DecryptAead(remaining.Y(), 0, remaining.S(), true));
				}
				else
				{
					result.S(cipher.EncryptAead(remaining.Y(), 0, remaining.S(), true));
				}
			}
			catch (Exception innerException)
			{
				throw new PgpException(innerException, 123, PgpHelpers.GetErrorText(123));
			}
			WriteChunked(result.Y(), result.S());
		}

		protected internal override void WriteBody(TextBuilder2 buf)
		{
			// Throws code 113 when encryptedData has nothing to write and ResetState() is false.
			if (!ResetState() && encryptedData.S() <= 0)
			{
				throw new PgpException(113, PgpHelpers.GetErrorText(113));
			}
			buf.R(encryptedData.Y(), encryptedData.S());
		}

		protected internal override void ParseBody()
		{
			encryptedData.c();
			// Reads the body into encryptedData with length -1, the form the other packets use for
			// their last field.
			ReadFixedBytes(encryptedData, -1);
		}

		public override string ToString()
		{
			base.ToString();
			descriptionBuffer.R("\r\n\tEncrypted Data: ");
			// Streamed or ResetState() bodies have no stored bytes to dump, so only a marker is
			// printed; streaming also prints IsCritical() as len.
			if (StartReading() || ResetState())
			{
				descriptionBuffer.R("[Dynamic Data]");
				if (StartReading())
				{
					descriptionBuffer.R(", len = ");
					descriptionBuffer.O(IsCritical());
				}
			}
			else
			{
				PgpHelpers.AppendEncodedBytes(((Packet)this).GetBytes(), GetLength(), descriptionBuffer);
			}
			return descriptionBuffer.b();
		}
	}
}
