/*
 * Encrypts or decrypts data in 16-byte blocks with a tweaked, XTS-like mode: each block is XORed
 * with a tweak, ciphered and XORed again. The key's first half drives the data cipher and the
 * second half drives the tweak cipher. The tweak starts as the encrypted counter, doubles after
 * every block and restarts from an incremented counter at each chunk boundary. This state persists
 * across calls, so input must arrive in stream order.
 */
using System;
using System.Security.Cryptography;

namespace DataProvider
{
	internal sealed class BlowfishTransform : ICryptoTransform, IDisposable
	{
		private long counter;
		private long blockPosition;
		private bool encrypting;
		private uint[] keySchedule = new uint[64];

		private int rounds = 10;

		private uint[] tweakKey = null;

		private byte[] tweak = null;

		protected byte[] WorkBlock = null;

		public int ChunkSize = 512;

		private bool disposed = false;

		internal BlowfishTransform(byte[] key, bool encrypt)
		{
			encrypting = encrypt;
			int num = key.Length / 2;
			this.tweakKey = new uint[64];
			uint[] array = new uint[64];
			WorkBlock = new byte[16];
			// KeySetup fills two schedules, and passing keySchedule first or second picks which
			// one this direction keeps; the tweak setup below always keeps the first.
			if (encrypt)
			{
				rounds = BlowfishCore.KeySetup(key, 0, num, keySchedule, array);
			}
			else
			{
				rounds = BlowfishCore.KeySetup(key, 0, num, array, keySchedule);
			}
			BlowfishCore.KeySetup(key, num, num, this.tweakKey, array);
		}

		public bool IsReusable()
		{
			return true;
		}

		public bool SupportsMultipleBlocks()
		{
			return true;
		}

		public int GetInputBlockSize()
		{
			return 16;
		}

		public int GetOutputBlockSize()
		{
			return 16;
		}

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			inputCount = inputCount / 16 * 16;
			int num = inputCount;
			TransformCore(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset, false);
			return num;
		}

		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			byte[] array = new byte[inputCount];
			TransformCore(inputBuffer, inputOffset, inputCount, array, 0, true);
			byte[] result = array;
			return result;
		}

		public void SetCounter(long value)
		{
			counter = value;
		}

		/// <summary>
		/// The value should be a positive multiple of 16, because ChunkSize / 16 is the number of
		/// blocks per counter value and anything below 16 makes that modulo divide by zero.
		/// </summary>
		public void SetChunkSize(int value)
		{
			ChunkSize = value;
		}

		private void ComputeTweak()
		{
			StringHelper.Int64ToBytes(counter, tweak, 0, 16);
			BlowfishCore.Encrypt(tweak, this.tweakKey, rounds);
		}

		/// <summary>
		/// Doubles the tweak as a 128-bit little-endian number: each byte shifts left with the
		/// previous byte's top bit carried in. A bit carried out of the last byte is folded back by
		/// XORing 135 into byte 0.
		/// </summary>
		private void MultiplyTweak()
		{
			byte b = 0;
			byte carry = 0;
			int num = 0;
			do
			{
				carry = (byte)((tweak[num] >> 7) & 1);
				tweak[num] = (byte)(((tweak[num] << 1) + b) & 0xFF);
				b = carry;
				num++;
			}
			while (num < 16);
			if (carry != 0)
			{
				tweak[0] ^= 135;
			}
		}

		private void ProcessBlock()
		{
			if (encrypting)
			{
				BlowfishCore.Encrypt(WorkBlock, keySchedule, rounds);
			}
			else
			{
				BlowfishCore.Decrypt(WorkBlock, keySchedule, rounds);
			}
		}

		private void TransformCore(byte[] input, int inputOffset, int count, byte[] output, int outputOffset, bool isFinal)
		{
			int num = 0;
			if (count == 0)
			{
				return;
			}
			if (count < 16)
			{
				throw new CryptographicException("Invalid Input.");
			}
			int num2 = count / 16;
			int num3 = count % 16;
			if (!isFinal && num3 > 0)
			{
				throw new CryptographicException("Invalid Input.");
			}
			// With a partial tail, the last full block is held back for stealing; for example, 20
			// bytes gives 1 full block, 4 tail bytes and no loop iterations.
			int num4 = ((num3 != 0) ? (num2 - 1) : num2);
			if (tweak == null)
			{
				tweak = new byte[16];
				ComputeTweak();
			}
			int num5 = count;
			int i;
			for (i = 0; i < num4 && num5 > 0; i++)
			{
				Array.Copy(input, inputOffset, WorkBlock, 0, 16);
				inputOffset += 16;
				// At the default ChunkSize of 512, every 32 blocks (counted across calls through
				// blockPosition) advance the counter and restart the tweak. The i != 0 test skips
				// a boundary that the post-loop check of the previous call already handled.
				if ((blockPosition + i) % (ChunkSize / 16) == 0 && i != 0)
				{
					counter++;
					ComputeTweak();
				}
				num = 0;
				do
				{
					WorkBlock[num] ^= tweak[num];
					num++;
				}
				while (num < 16);
				ProcessBlock();
				num = 0;
				do
				{
					WorkBlock[num] ^= tweak[num];
					num++;
				}
				while (num < 16);
				MultiplyTweak();
				Array.Copy(WorkBlock, 0, output, outputOffset, 16);
				outputOffset += 16;
				num5 -= 16;
			}
			if ((blockPosition + i) % (ChunkSize / 16) == 0 && i != 0)
			{
				counter++;
				ComputeTweak();
			}
			blockPosition += i;
			if (num3 > 0)
			{
				byte[] array = new byte[16];
				// Decryption must undo the last full block with the next tweak, so it saves the
				// current tweak for the stolen block and advances first; encryption advances
				// afterwards.
				if (!encrypting)
				{
					Array.Copy(tweak, 0, array, 0, 16);
					MultiplyTweak();
				}
				Array.Copy(input, inputOffset, WorkBlock, 0, 16);
				inputOffset += 16;
				num = 0;
				do
				{
					WorkBlock[num] ^= tweak[num];
					num++;
				}
				while (num < 16);
				ProcessBlock();
				num = 0;
				do
				{
					WorkBlock[num] ^= tweak[num];
					num++;
				}
				while (num < 16);
				if (encrypting)
				{
					MultiplyTweak();
				}
				// The first num3 processed bytes become the short final output, and the tail input
				// replaces them while the remaining stolen bytes stay in the block.
				byte[] array2 = new byte[num3];
				Array.Copy(WorkBlock, 0, array2, 0, num3);
				Array.Copy(input, inputOffset, WorkBlock, 0, num3);
				if (!encrypting)
				{
					Array.Copy(array, 0, tweak, 0, 16);
				}
				num = 0;
				do
				{
					WorkBlock[num] ^= tweak[num];
					num++;
				}
				while (num < 16);
				ProcessBlock();
				num = 0;
				do
				{
					WorkBlock[num] ^= tweak[num];
					num++;
				}
				while (num < 16);
				// The combined block is written first and the shortened block after it, which
				// swaps their order.
				Array.Copy(WorkBlock, 0, output, outputOffset, 16);
				outputOffset += 16;
				Array.Copy(array2, 0, output, outputOffset, num3);
			}
		}

		public bool CanReuseTransform
		{
			get
			{
				return IsReusable();
			}
		}

		public bool CanTransformMultipleBlocks
		{
			get
			{
				return SupportsMultipleBlocks();
			}
		}

		public int InputBlockSize
		{
			get
			{
				return GetInputBlockSize();
			}
		}

		public int OutputBlockSize
		{
			get
			{
				return GetOutputBlockSize();
			}
		}

		protected void Dispose2(bool disposing)
		{
			if (!disposed)
			{
				disposed = true;
			}
		}

		~BlowfishTransform()
		{
			Dispose2(false);
		}

		public void Dispose()
		{
			Dispose2(true);
		}
	}
}
