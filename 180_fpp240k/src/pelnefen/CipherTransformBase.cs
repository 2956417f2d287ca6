/*
 * Base class for ICryptoTransform block-cipher transforms. The constructor records the block
 * sizes, mode, padding, feedback size and a cloned key. TransformBlock checks bounds, then either
 * hands all input to kg or trims it to whole blocks and passes it to x. x picks the per-mode
 * routine that a subclass supplies. The CTS path keeps input in dlv across calls, with dlw
 * counting the held bytes, so calls must arrive in stream order.
 */
using System;
using System.Security.Cryptography;

namespace pelnefen
{
	internal abstract class CipherTransformBase : ICryptoTransform, IDisposable
	{
		protected bool dlm = false;

		protected bool dln = false;

		protected int dlo = 0;

		protected int dlp = 0;

		protected int dlq = 0;

		protected byte[] dlr = null;

		protected byte[] O = null;

		protected CipherMode dls = CipherMode.ECB;

		protected PaddingMode dlt = PaddingMode.None;

		protected bool dlu = false;

		protected byte[] dlv = null;

		protected int dlw = 0;

		protected int dlx = 0;

		private bool disposed = false;

		/// <summary>
		/// The key is cloned so later changes to the caller's array do not reach the transform; dlv
		/// holds two input blocks because E keeps up to that many bytes between calls.
		/// </summary>
		protected CipherTransformBase(byte[] key, int inputBlockSize, int outputBlockSize, CipherMode mode, PaddingMode padding, int feedbackSize)
		{
			dlo = inputBlockSize;
			dlp = outputBlockSize;
			dlq = feedbackSize;
			dls = mode;
			dlt = padding;
			O = ((key == null) ? null : ((byte[])key.Clone()));
			dlr = new byte[dlo];
			dlv = new byte[dlo * 2];
			dlw = 0;
			dlx = 0;
		}

		public virtual bool K()
		{
			return dlm;
		}

		public virtual bool E()
		{
			return dln;
		}

		public virtual int F()
		{
			return dlo;
		}

		public virtual int I()
		{
			return dlp;
		}

		public virtual bool CanReuseTransform
		{
			get
			{
				return K();
			}
		}

		public virtual bool CanTransformMultipleBlocks
		{
			get
			{
				return E();
			}
		}

		public virtual int InputBlockSize
		{
			get
			{
				return F();
			}
		}

		public virtual int OutputBlockSize
		{
			get
			{
				return I();
			}
		}

		public abstract byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);

		/// <summary>
		/// Only sets the flag; Dispose and the finalizer both route here.
		/// </summary>
		protected virtual void I(bool disposing)
		{
			if (!disposed)
			{
				disposed = true;
			}
		}

		~CipherTransformBase()
		{
			I(false);
		}

		public void Dispose()
		{
			I(true);
		}

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			int result;
			if (inputOffset + inputCount > inputBuffer.Length)
			{
				throw new Exception("Input offset and length combination goes beyond bounds of array.");
			}
			if (outputOffset + inputCount > outputBuffer.Length)
			{
				throw new Exception("Output offset and length combination goes beyond bounds of array.");
			}
			if (dlu)
			{
				kg(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				result = inputCount;
			}
			else
			{
				// Except for CFB, OFB, and mode 6 with PaddingMode.None, a partial trailing block
				// is dropped: with dlo 16 and inputCount 40, only 32 bytes are transformed and 32
				// is returned.
				if (dls != CipherMode.CFB && dls != CipherMode.OFB && (dls != (CipherMode)6 || dlt != PaddingMode.None))
				{
					inputCount = inputCount / dlo * dlo;
				}
				result = x(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			return result;
		}

		public int x(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
		{
			int result;
			if (dls == CipherMode.ECB)
			{
				kp(input, inputOffset, inputCount, output, outputOffset);
			}
			else
			{
				if (dls == CipherMode.CBC)
				{
					kO(input, inputOffset, inputCount, output, outputOffset);
				}
				else
				{
					if (dls == CipherMode.OFB)
					{
						if (dlq == 8)
						{
							ke(input, inputOffset, inputCount, output, outputOffset);
						}
						else
						{
							ky(input, inputOffset, inputCount, output, outputOffset);
						}
					}
					else
					{
						if (dls == CipherMode.CFB)
						{
							if (dlq == 8)
							{
								kM(input, inputOffset, inputCount, output, outputOffset);
							}
							else
							{
								kw(input, inputOffset, inputCount, output, outputOffset);
							}
						}
						else
						{
							if (dls == CipherMode.CTS)
							{
								// CTS returns the count E actually wrote, which can be less than
								// inputCount.
								return E(input, inputOffset, inputCount, output, outputOffset);
							}
							if (dls == (CipherMode)6)
							{
								kN(input, inputOffset, inputCount, output, outputOffset);
							}
						}
					}
				}
			}
			result = inputCount;
			return result;
		}

		protected int E(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
		{
			int result = 0;
			// Finds the largest multiple of dlo that leaves more than one block but at most two
			// held back: with dlo 16, dlw 0 and inputCount 40 the loop stops at 16, so 16 bytes go
			// to kO and 24 stay in dlv.
			for (; dlw + inputCount - result > 2 * dlo; result += dlo)
			{
			}
			if (result > 0)
			{
				// Joins the held bytes with the new input so kO sees one contiguous run; the tail
				// then moves back into dlv.
				byte[] array = new byte[dlw + inputCount];
				Array.Copy(dlv, 0, array, 0, dlw);
				Array.Copy(input, inputOffset, array, dlw, inputCount);
				kO(array, 0, result, output, outputOffset);
				dlw = array.Length - result;
				Array.Copy(array, result, dlv, 0, dlw);
			}
			else
			{
				// The total here is at most two blocks, so it fits in dlv.
				Array.Copy(input, inputOffset, dlv, dlw, inputCount);
				dlw += inputCount;
			}
			return result;
		}

		/// <summary>
		/// Increments the array as a big-endian counter with carry: {0x00, 0xFF} becomes {0x01,
		/// 0x00}, and all 0xFF bytes wrap to zeros.
		/// </summary>
		protected void H(byte[] counter)
		{
			int num = counter.Length - 1;
			while (num >= 0)
			{
				counter[num] = (byte)((counter[num] + 1) & 0xFF);
				if (counter[num] != 0)
				{
					break;
				}
				num--;
			}
		}

		/// <summary>
		/// Called by x: kp for ECB, kO for CBC and CTS bulk data, ke or ky for OFB with feedback
		/// size 8 or otherwise, kM or kw likewise for CFB.
		/// </summary>
		protected abstract void kp(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);
		protected abstract void kO(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);
		protected abstract void ky(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);
		protected abstract void ke(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);
		protected abstract void kw(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);
		protected abstract void kM(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);

		/// <summary>
		/// Handles all input when dlu is set, with no trimming.
		/// </summary>
		protected abstract void kg(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);

		protected abstract byte[] yR(byte[] input, int inputOffset, int inputCount);

		protected abstract void kN(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);
	}
}
