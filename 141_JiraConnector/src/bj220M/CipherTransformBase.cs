using System;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace bj220M {
	internal abstract class CipherTransformBase : ICryptoTransform, IDisposable {
		protected bool djg = false;

		protected bool djh = false;

		protected int dji = 0;

		protected int djj = 0;

		protected int djk = 0;

		protected byte[] djl = null;

		protected byte[] djm = null;

		protected CipherMode djn = CipherMode.ECB;

		protected PaddingMode djo = PaddingMode.None;

		protected bool djp = false;

		protected byte[] djq = null;

		protected int djr = 0;

		protected int djs = 0;

		private bool disposed = false;

		protected CipherTransformBase(byte[] key, int inputBlockSize, int outputBlockSize, CipherMode mode, PaddingMode padding, int feedbackSize) {
			dji = inputBlockSize;
			djj = outputBlockSize;
			djk = feedbackSize;
			djn = mode;
			djo = padding;
			djm = key != null ? (byte[])key.Clone() : null;
			djl = new byte[dji];
			djq = new byte[dji * 2];
			djr = 0;
			djs = 0;
		}

		public virtual bool O() {
			bool result = djg;
			return result;
		}

		public virtual bool R() {
			bool result = djh;
			return result;
		}

		public virtual int l() {
			int result = dji;
			return result;
		}

		public virtual int S() {
			int result = djj;
			return result;
		}

		public virtual bool CanReuseTransform {
			get {
				bool result = this.O();
				return result;
			}
		}

		public virtual bool CanTransformMultipleBlocks {
			get {
				bool result = R();
				return result;
			}
		}

		public virtual int InputBlockSize {
			get {
				int result = l();
				return result;
			}
		}

		public virtual int OutputBlockSize {
			get {
				int result = S();
				return result;
			}
		}

		protected virtual void h(bool disposing) {
			if (!disposed) {
				disposed = true;
			}
		}

		~CipherTransformBase() {
			h(false);
		}

		public void Dispose() {
			h(true);
		}

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
			int written;
			if (inputOffset + inputCount > inputBuffer.Length) {
				throw new Exception("Input offset and length combination goes beyond bounds of array.");
			}
			if (outputOffset + inputCount > outputBuffer.Length) {
				throw new Exception("Output offset and length combination goes beyond bounds of array.");
			}
			if (djp) {
				this.cJ(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				written = inputCount;
			} else {
				bool streamMode = djn == CipherMode.CFB || djn == CipherMode.OFB || (djn == (CipherMode)6 && djo == PaddingMode.None);
				if (!streamMode) {
					inputCount = inputCount / dji * dji;
				}
				written = a(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			return written;
		}

		public abstract byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);

		public int a(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
			if (djn == CipherMode.ECB) {
				Q(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			} else if (djn == CipherMode.CBC) {
				this.y(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			} else if (djn == CipherMode.OFB) {
				if (djk == 8) {
					this.K(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				} else {
					v(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				}
			} else if (djn == CipherMode.CFB) {
				if (djk == 8) {
					Z(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				} else {
					W(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				}
			} else if (djn == CipherMode.CTS) {
				return R(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			} else if (djn == (CipherMode)6) {
				this.cc(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			return inputCount;
		}

		protected int R(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
			int processed = 0;
			while (djr + inputCount - processed > 2 * dji) {
				processed += dji;
			}
			if (processed > 0) {
				byte[] combined = new byte[djr + inputCount];
				Array.Copy((Array)djq, 0, (Array)combined, 0, djr);
				Array.Copy((Array)inputBuffer, inputOffset, (Array)combined, djr, inputCount);
				this.y(combined, 0, processed, outputBuffer, outputOffset);
				djr = combined.Length - processed;
				Array.Copy((Array)combined, processed, (Array)djq, 0, djr);
			} else {
				Array.Copy((Array)inputBuffer, inputOffset, (Array)djq, djr, inputCount);
				djr += inputCount;
			}
			return processed;
		}

		protected abstract void Q(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void y(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void v(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void K(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void W(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void Z(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void cJ(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract byte[] FD(byte[] inputBuffer, int inputOffset, int inputCount);

		protected abstract void cc(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected void S(byte[] counter) {
			int index = counter.Length - 1;
			while (index >= 0) {
				counter[index] = (byte)(counter[index] + 1 & 255);
				if (counter[index] != 0) {
					break;
				}
				index--;
			}
		}
	}
}
