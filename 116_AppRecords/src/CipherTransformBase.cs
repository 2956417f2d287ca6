/*
 * Drives block cipher transforms that subclasses complete. TransformBlock checks bounds and, where
 * the mode needs it, trims input to whole blocks, then TransformData dispatches to the per-mode
 * methods. In CTS mode, input is released only in whole blocks, and the tail stays in
 * pendingBuffer between calls. isEncrypting chooses between the Full and plain variants of OFB and
 * CFB. The constructor fixes the block sizes, copies the IV and allocates the working buffers.
 */
namespace App.Records
{
	internal abstract class CipherTransformBase : System.Security.Cryptography.ICryptoTransform, System.IDisposable
	{


		protected bool reusable = false;
		protected bool multiBlock = false;
		protected int inputBlockSize = 0;
		protected int outputBlockSize = 0;
		protected byte[] blockBuffer = null;
		protected byte[] initVector = null;
		protected System.Security.Cryptography.CipherMode cipherMode = System.Security.Cryptography.CipherMode.ECB;
		protected System.Security.Cryptography.PaddingMode paddingMode = System.Security.Cryptography.PaddingMode.None;
		protected bool useBypass = false;
		/// <summary>
		/// Holds CTS input that has not been released yet. It is sized to two blocks, and
		/// ProcessCts never lets pendingCount exceed that.
		/// </summary>
		protected byte[] pendingBuffer = null;
		protected int pendingCount = 0;
		/// <summary>
		/// In TransformData this selects ProcessOfbFull and ProcessCfbFull over ProcessOfb and
		/// ProcessCfb; the constructor starts it as true.
		/// </summary>
		protected bool isEncrypting = true;
		private bool disposed = false;

		protected CipherTransformBase(byte[] iv, int inputSize, int outputSize, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding)
		{
			inputBlockSize = inputSize;
			outputBlockSize = outputSize;
			cipherMode = mode;
			paddingMode = padding;

			// The IV is copied so the caller can reuse its array; a null IV stays null.
			initVector = (iv != null ? (byte[])iv.Clone() : null);
			blockBuffer = new byte[inputBlockSize];

			pendingBuffer = new byte[inputBlockSize * 2];
			pendingCount = 0;
			isEncrypting = true;
		}

		public virtual bool IsReusable()
		{
			return reusable;
		}

		public virtual bool IsMultiBlock()
		{
			return multiBlock;
		}

		public virtual int GetInputBlockSize()
		{
			return inputBlockSize;
		}

		public virtual int GetOutputBlockSize()
		{
			return outputBlockSize;
		}

		public virtual bool CanReuseTransform
		{
			get
			{
				return IsReusable();
			}
		}

		public virtual bool CanTransformMultipleBlocks
		{
			get
			{
				return IsMultiBlock();
			}
		}

		public virtual int InputBlockSize
		{
			get
			{
				return GetInputBlockSize();
			}
		}

		public virtual int OutputBlockSize
		{
			get
			{
				return GetOutputBlockSize();
			}
		}

		protected virtual void DisposeCore(bool disposing)
		{
			if (!disposed)
			{
				disposed = true;
			}
		}

		~CipherTransformBase()
		{
			DisposeCore(false);
		}

		public void Dispose()
		{
			DisposeCore(true);
		}

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			int written;
			// Both checks compare against inputCount, so the output must have at least inputCount
			// bytes free from outputOffset. A failed check throws a plain System.Exception.
			if (!(inputOffset + inputCount <= inputBuffer.Length))
			{
				throw new System.Exception("Input offset and length combination goes beyond bounds of array.");
			}
			if (!(outputOffset + inputCount <= outputBuffer.Length))
			{
				throw new System.Exception("Output offset and length combination goes beyond bounds of array.");
			}
			if (useBypass)
			{
				ProcessBypass(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				written = inputCount;
			} else
			{
				if (!(cipherMode == System.Security.Cryptography.CipherMode.CFB || cipherMode == System.Security.Cryptography.CipherMode.OFB))
				{
					// Modes other than CFB and OFB work on whole blocks only, so the count is
					// rounded down. For example, 40 bytes with a 16-byte block become 32, and the
					// remaining 8 bytes are neither processed nor counted in the result.
					inputCount = (inputCount / inputBlockSize) * inputBlockSize;
				}

				written = TransformData(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}

			return written;
		}

		/// <summary>
		/// Unlike TransformBlock, this entry point does no bounds check and no rounding.
		/// </summary>
		public int TransformData(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			int written;
			if (cipherMode == System.Security.Cryptography.CipherMode.ECB)
			{
				ProcessEcb(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			} else if (cipherMode == System.Security.Cryptography.CipherMode.CBC)
			{
				ProcessCbc(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			} else if (cipherMode == System.Security.Cryptography.CipherMode.OFB)
			{
				if (isEncrypting)
				{
					ProcessOfbFull(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				} else
				{
					ProcessOfb(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				}
			} else if (cipherMode == System.Security.Cryptography.CipherMode.CFB)
			{
				if (isEncrypting)
				{
					this.ProcessCfbFull(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				} else
				{
					ProcessCfb(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				}
			} else if (cipherMode == System.Security.Cryptography.CipherMode.CTS)
			{
				// CTS reports only the bytes it released, which can be fewer than inputCount
				// because the tail is held back.
				written = ProcessCts(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);

				return written;
			}

			written = inputCount;
			return written;
		}

		protected int ProcessCts(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// Releases whole blocks only while more than two blocks would remain, so pending data
			// never exceeds two blocks. With a 16-byte block, nothing pending and 40 bytes in,
			// processed is 16 and pendingCount is 24; a further 16 bytes again gives processed 16
			// and pendingCount 24.
			int processed = 0;
			while (pendingCount + inputCount - processed > 2 * inputBlockSize)
			{
				processed += inputBlockSize;
			}
			if (processed > 0)
			{
				// Pending bytes go first so the CBC chain sees the data in stream order, and the
				// unreleased tail is copied back to the start of pendingBuffer.
				byte[] combined = new byte[pendingCount + inputCount];
				System.Buffer.BlockCopy(pendingBuffer, 0, combined, 0, pendingCount);
				System.Buffer.BlockCopy(inputBuffer, inputOffset, combined, pendingCount, inputCount);
				ProcessCbc(combined, 0, processed, outputBuffer, outputOffset);
				pendingCount = combined.Length - processed;
				System.Buffer.BlockCopy(combined, processed, pendingBuffer, 0, pendingCount);
			} else
			{
				// When nothing is released, pendingCount + inputCount is at most two blocks, so
				// the append fits in pendingBuffer.
				System.Buffer.BlockCopy(inputBuffer, inputOffset, pendingBuffer, pendingCount, inputCount);
				pendingCount += inputCount;
			}

			return processed;
		}

		/// <summary>
		/// Subclasses supply the block cipher itself: one method per mode, plus the bypass path and
		/// the final-block handling.
		/// </summary>
		public abstract byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);
		protected abstract void ProcessEcb(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
		protected abstract void ProcessCbc(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
		protected abstract void ProcessOfbFull(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
		protected abstract void ProcessOfb(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
		protected abstract void ProcessCfbFull(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
		protected abstract void ProcessCfb(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
		protected abstract void ProcessBypass(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
		protected abstract byte[] TransformFinalBlockCore(byte[] inputBuffer, int inputOffset, int inputCount);
	}
}
