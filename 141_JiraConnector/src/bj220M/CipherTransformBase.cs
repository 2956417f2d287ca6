/*
 * Base for block-cipher transforms behind the ICryptoTransform interface. TransformBlock checks
 * bounds and then takes one of two paths. It either hands the whole range to DirectBlocks, or
 * trims it to whole blocks (except in stream-like modes) and sends it through ProcessBlocks.
 * ProcessBlocks picks the subclass routine for the chaining mode and feedback size. Subclasses
 * supply every per-mode routine and TransformFinalBlock. The constructor sizes the shared buffers,
 * and pendingInput carries unprocessed bytes between calls in CTS mode, so the calls for one
 * message must arrive in order.
 */
using System;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace bj220M {
	internal abstract class CipherTransformBase : ICryptoTransform, IDisposable {
		/// <summary>
		/// These flags and sizes are reported through the ICryptoTransform properties; reusable and
		/// multiBlock stay false unless a subclass sets them.
		/// </summary>
		protected bool reusable = false;

		protected bool multiBlock = false;

		protected int blockBytes = 0;

		protected int outputBlockBytes = 0;

		protected int feedbackBits = 0;

		protected byte[] chainBuffer = null;

		protected byte[] initialIv = null;

		protected CipherMode chainMode = CipherMode.ECB;

		protected PaddingMode paddingMode = PaddingMode.None;

		protected bool directMode = false;

		protected byte[] pendingInput = null;

		protected int pendingLength = 0;

		protected int partialLength = 0;

		private bool disposed = false;

		/// <summary>
		/// blockBytes must be positive before any non-direct transform, because TransformBlock
		/// divides by it; it also sizes chainBuffer (one block) and pendingInput (two blocks).
		/// </summary>
		protected CipherTransformBase(byte[] key, int inputBlockSize, int outputBlockSize, CipherMode mode, PaddingMode padding, int feedbackSize) {
			blockBytes = inputBlockSize;
			outputBlockBytes = outputBlockSize;
			feedbackBits = feedbackSize;
			chainMode = mode;
			paddingMode = padding;
			// A copy is kept, so later changes to the caller's array don't alter it; a null
			// argument leaves initialIv null.
			initialIv = key != null ? (byte[])key.Clone() : null;
			chainBuffer = new byte[blockBytes];
			// Two blocks, because BufferAndTransform holds back at most 2 * blockBytes bytes
			// between calls.
			pendingInput = new byte[blockBytes * 2];
			pendingLength = 0;
			partialLength = 0;
		}

		public virtual bool IsReusable() {
			return reusable;
		}

		public virtual bool AllowsMultipleBlocks() {
			return multiBlock;
		}

		public virtual int GetInputBlockSize() {
			return blockBytes;
		}

		public virtual int GetOutputBlockSize() {
			return outputBlockBytes;
		}

		/// <summary>
		/// The four properties delegate to virtual methods, so a subclass can override either the
		/// property or the method.
		/// </summary>
		public virtual bool CanReuseTransform {
			get {
				return this.IsReusable();
			}
		}

		public virtual bool CanTransformMultipleBlocks {
			get {
				return AllowsMultipleBlocks();
			}
		}

		public virtual int InputBlockSize {
			get {
				return GetInputBlockSize();
			}
		}

		public virtual int OutputBlockSize {
			get {
				return GetOutputBlockSize();
			}
		}

		/// <summary>
		/// Only records that disposal happened; the flag makes repeated calls harmless at this
		/// level.
		/// </summary>
		protected virtual void DisposeResources(bool disposing) {
			if (!disposed) {
				disposed = true;
			}
		}

		/// <summary>
		/// Runs the same cleanup with disposing set to false when the object is finalized without
		/// Dispose.
		/// </summary>
		~CipherTransformBase() {
			DisposeResources(false);
		}

		public void Dispose() {
			DisposeResources(true);
		}

		/// <summary>
		/// Returns the number of input bytes consumed, which is not always inputCount: non-stream
		/// modes round down to whole blocks and CTS may hold bytes back.
		/// </summary>
		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
			int written;
			if (inputOffset + inputCount > inputBuffer.Length) {
				throw new Exception("Input offset and length combination goes beyond bounds of array.");
			}
			if (outputOffset + inputCount > outputBuffer.Length) {
				throw new Exception("Output offset and length combination goes beyond bounds of array.");
			}
			// In direct mode the whole range, including any partial block, goes to DirectBlocks
			// and is reported as fully consumed.
			if (directMode) {
				this.DirectBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				written = inputCount;
			} else {
				// CFB, OFB, and mode value 6 only when padding is None, keep their full count; all
				// other modes are trimmed to whole blocks.
				bool streamMode = chainMode == CipherMode.CFB || chainMode == CipherMode.OFB || (chainMode == (CipherMode)6 && paddingMode == PaddingMode.None);
				if (!streamMode) {
					// Integer division rounds down: with 16-byte blocks, 40 input bytes become 32,
					// and the return value of 32 leaves the last 8 unconsumed by this call.
					inputCount = inputCount / blockBytes * blockBytes;
				}
				written = ProcessBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			return written;
		}

		public abstract byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);

		/// <summary>
		/// When feedbackBits is 8, OFB and CFB use the byte-wise routines; any other feedback size
		/// uses the block routines. A mode matching no branch does nothing but still reports
		/// inputCount as consumed.
		/// </summary>
		public int ProcessBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
			if (chainMode == CipherMode.ECB) {
				EcbBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			} else if (chainMode == CipherMode.CBC) {
				this.CbcBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			} else if (chainMode == CipherMode.OFB) {
				if (feedbackBits == 8) {
					this.Ofb8Blocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				} else {
					OfbBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				}
			} else if (chainMode == CipherMode.CFB) {
				if (feedbackBits == 8) {
					Cfb8Blocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				} else {
					CfbBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				}
			} else if (chainMode == CipherMode.CTS) {
				// CTS is the only mode here that may consume fewer bytes than it was given, so its
				// own count is returned.
				return BufferAndTransform(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			} else if (chainMode == (CipherMode)6) {
				this.StreamPartialBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			return inputCount;
		}

		/// <summary>
		/// Keeps up to 2 * blockBytes of the newest bytes in pendingInput and CBC-processes only
		/// the whole blocks in front of them. Example with 16-byte blocks: pendingLength 0 plus 40
		/// new bytes gives processed 16, since 40 - 16 = 24 is not above 32. So 16 bytes are output
		/// and 24 stay pending. Adding 8 more bytes then gives 32, which is not above 32, so those
		/// bytes are only appended.
		/// </summary>
		protected int BufferAndTransform(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
			int processed = 0;
			// Each step moves one block from the held-back part to the processed part until no
			// more than two blocks remain held back.
			while (pendingLength + inputCount - processed > 2 * blockBytes) {
				processed += blockBytes;
			}
			if (processed > 0) {
				// Pending and new bytes are joined so that processing starts at the oldest pending
				// byte.
				byte[] combined = new byte[pendingLength + inputCount];
				Array.Copy(pendingInput, 0, combined, 0, pendingLength);
				Array.Copy(inputBuffer, inputOffset, combined, pendingLength, inputCount);
				this.CbcBlocks(combined, 0, processed, outputBuffer, outputOffset);
				pendingLength = combined.Length - processed;
				Array.Copy(combined, processed, pendingInput, 0, pendingLength);
			} else {
				// The loop condition ensures pendingLength + inputCount is at most 2 * blockBytes
				// here, so the copy fits in pendingInput.
				Array.Copy(inputBuffer, inputOffset, pendingInput, pendingLength, inputCount);
				pendingLength += inputCount;
			}
			return processed;
		}

		protected abstract void EcbBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void CbcBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void OfbBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void Ofb8Blocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void CfbBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void Cfb8Blocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void DirectBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract byte[] CtsFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);

		protected abstract void StreamPartialBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		/// <summary>
		/// Treats the array as a big-endian number and adds one, carrying leftward: {0x00, 0xFF}
		/// becomes {0x01, 0x00}, and an array of all 0xFF bytes wraps to all zeros.
		/// </summary>
		protected void IncrementCounter(byte[] counter) {
			int index = counter.Length - 1;
			while (index >= 0) {
				// + binds tighter than &, so 255 wraps to 0; a nonzero result means no carry
				// remains and the loop stops.
				counter[index] = (byte)(counter[index] + 1 & 255);
				if (counter[index] != 0) {
					break;
				}
				index--;
			}
		}
	}
}
