/*
 * Provides the shared frame for block-cipher transforms that plug into .NET's ICryptoTransform. It
 * holds the block size, output size, mode, padding, a private copy of the IV and a two-block
 * pending buffer. TransformBlock checks the buffer bounds and then dispatches to abstract per-mode
 * hooks that subclasses implement. CTS input instead goes through TransformPadded, which holds
 * back the trailing bytes for the final call. Two small static helpers set a certificate's private
 * key and a ToolStripItem's text.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace Ciphers
{
	internal abstract class SymmetricTransformBase : ICryptoTransform, IDisposable {
		// Member variables
		protected bool ReuseEnabled;
		/// <summary>
		/// These two flags start false in the constructor and are what CanReuseTransform and
		/// CanTransformMultipleBlocks report unless a subclass overrides the readers.
		/// </summary>
		protected bool MultiBlockEnabled;
		protected int BlockBytes;
		protected int OutputLength;
		protected byte[] InputBuffer;
		protected byte[] IV;
		protected CipherMode Mode;
		protected PaddingMode Padding;
		/// <summary>
		/// When true, TransformBlock sends all input to ProcessPcbc whatever Mode says.
		/// </summary>
		protected bool IsFinalized;

		// Internal leftover storage
		protected byte[] PendingBuffer;

		// Amount of data stored as leftovers
		protected int PendingCount;

		/// <summary>
		/// Selects ProcessCts over ProcessCtr in CFB mode, and gates ProcessCfb for modes outside
		/// the explicitly listed ones. The constructor sets it true.
		/// </summary>
		protected bool Initialized;

		private TokenEnumerator.FlagState disposeState;

		public abstract byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);

		#region Abstract methods
		protected abstract void ProcessEcb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
		protected abstract void ProcessCbc(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
		protected abstract void ProcessCfb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
		protected abstract void ProcessOfb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
		protected abstract void ProcessCts(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
		protected abstract void ProcessCtr(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
		protected abstract void ProcessPcbc(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
		protected abstract byte[] FinalizeBlock(byte[] input, int inputOffset, int count);
		#endregion

		/// <summary>
		/// Every field is first reset to a default and then assigned from the arguments, so
		/// blockBytes and outputLength end up as the sizes the interface reports.
		/// </summary>
		protected SymmetricTransformBase(byte[] iv, int blockBytes, int outputLength, CipherMode mode, PaddingMode padding) {
			disposeState = new TokenEnumerator.FlagState();
			ReuseEnabled = false;
			MultiBlockEnabled = false;
			BlockBytes = 0;
			OutputLength = 0;
			InputBuffer = null;
			IV = null;
			Mode = CipherMode.ECB;
			Padding = PaddingMode.None;
			IsFinalized = false;

			this.PendingBuffer = null;
			this.PendingCount = 0;
			this.Initialized = true;
			this.disposeState.IsSet = false;
			this.BlockBytes = blockBytes;
			this.OutputLength = outputLength;
			this.Mode = mode;
			this.Padding = padding;
			// The IV is cloned rather than referenced, so later changes to the caller's array do
			// not reach the transform.
			this.IV = (iv == null ? null : (byte[])MarshalHelper.CloneValue<Array>(iv, 407, 'ǰ'));
			this.InputBuffer = new byte[this.BlockBytes];
			// Two blocks is the most TransformPadded ever keeps back, so the pending bytes always
			// fit in this buffer.
			PendingBuffer = new byte[this.BlockBytes * 2];
			this.PendingCount = 0;
			this.Initialized = true;
		}

		public virtual bool ReadReuseFlag() {
			return ReuseEnabled;
		}

		public virtual bool ReadMultiBlockFlag() {
			return MultiBlockEnabled;
		}

		public virtual int GetInputBlockSize() {
			return BlockBytes;
		}

		public virtual int GetOutputBlockSize() {
			return this.OutputLength;
		}

		/// <summary>
		/// The interface properties go through the virtual Read/Get methods, so a subclass can
		/// override either layer.
		/// </summary>
		public virtual bool CanReuseTransform {
			get { return ReadReuseFlag(); }
		}

		public virtual bool CanTransformMultipleBlocks {
			get { return ReadMultiBlockFlag(); }
		}

		public virtual int InputBlockSize {
			get { return GetInputBlockSize(); }
		}

		public virtual int OutputBlockSize {
			get { return GetOutputBlockSize(); }
		}

		/// <summary>
		/// This only marks the dispose state as set, once. Dispose and the finalizer both route
		/// through here.
		/// </summary>
		protected virtual void Dispose2(bool disposing) {
			if (!this.disposeState.IsSet) {
				this.disposeState.IsSet = true;
			}
		}

		~SymmetricTransformBase() {
			Dispose2(false);
		}

		public void Dispose() {
			Dispose2(true);
		}

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
			int processed;

			// Both checks use the caller's inputCount, before any CFB/OFB rounding, so the output
			// buffer must hold the full input length.
			if (inputOffset + inputCount > inputBuffer.Length)
				throw new Exception(StringTable.DecodeString(1115147866, 5, null));
			if (outputOffset + inputCount > outputBuffer.Length)
				throw new Exception(StringResolver.DecodeString(null, 2, null, 985239767));

			if (IsFinalized) {
				ProcessPcbc(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				processed = inputCount;
			}
			else {
				// CFB and OFB take only whole blocks, which requires BlockBytes to be non-zero.
				// With 16-byte blocks, 40 bytes become 32, and the returned count tells the caller
				// that 8 bytes were not consumed.
				if ((Mode == CipherMode.CFB) || (Mode == CipherMode.OFB))
					inputCount = (inputCount / BlockBytes) * BlockBytes;
				processed = TransformCore(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}

			return processed;
		}

		public int TransformCore(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
			int processed = inputCount;

			if (Mode == CipherMode.ECB) {
				ProcessEcb(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			else if (Mode == CipherMode.CBC) {
				ProcessCbc(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			else if (Mode == CipherMode.OFB) {
				ProcessOfb(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			else if (Mode == CipherMode.CFB) {
				// CFB does not call ProcessCfb here. It goes to ProcessCts or ProcessCtr depending
				// on Initialized.
				if (Initialized)
					ProcessCts(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				else
					ProcessCtr(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			else if (Mode == CipherMode.CTS) {
				// Only CTS can return a count other than inputCount, because TransformPadded may
				// hold the input back.
				processed = TransformPadded(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			else if (Initialized) {
				ProcessCfb(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}

			return processed;
		}

		/// <summary>
		/// For CTS, everything past the last two blocks goes through ProcessCbc (which encrypts in
		/// BlockCipherTransform and decrypts in SymmetricTransformBase2), and up to two blocks stay in
		/// PendingBuffer for the final call. With 16-byte blocks, 10 pending and
		/// 40 new bytes (50 total), 32 bytes are processed and 18 are kept.
		/// </summary>
		protected int TransformPadded(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
			// The loop counts whole blocks while more than two blocks' worth would remain.
			int processed = 0;
			// Keep up to two blocks back for the final transformation
			while (PendingCount + inputCount - processed > 2 * BlockBytes)
				processed += BlockBytes;

			// For example, with 16-byte blocks, 10 pending plus 20 new bytes makes 30, which is
			// not over 32. The bytes are just appended and 0 is returned.
			if (processed <= 0) {
				// Nothing to transform yet, just store the input
				GeneralHelpers.CopyArray(inputBuffer, inputOffset, PendingBuffer, PendingCount, inputCount);
				PendingCount += inputCount;
				return processed;
			}

			// Pending bytes come first in temp so the processed blocks keep their input order.
			byte[] temp = new byte[PendingCount + inputCount];
			GeneralHelpers.CopyArray(PendingBuffer, 0, temp, 0, PendingCount);
			GeneralHelpers.CopyArray(inputBuffer, inputOffset, temp, PendingCount, inputCount);

			ProcessCbc(temp, 0, processed, outputBuffer, outputOffset);
			// The remainder (18 in the summary example) becomes the new pending data, starting at
			// index 0.
			PendingCount = temp.Length - processed;
			GeneralHelpers.CopyArray(temp, processed, PendingBuffer, 0, PendingCount);
			return processed;
		}

		[SecuritySafeCritical]
		internal static void AssignPrivateKey<T0,T1>(T0 certificate, T1 key, int e, char h)
			where T0 : System.Security.Cryptography.X509Certificates.X509Certificate2
			where T1 : System.Security.Cryptography.AsymmetricAlgorithm
		{
			// This is a thin typed setter. The extra parameters do not affect the assignment.
			certificate.PrivateKey = key;
		}

		[SecuritySafeCritical]
		internal static void AssignText<T0, T1>(T0 b, T1 c, short e, char h)
			where T0 : ToolStripItem
			where T1 : class
		{
			// A value that is not a string becomes null through the as cast, so the item's Text is
			// set to null.
			b.Text = c as string;
		}
	}
}
