/*
 * Hashes the text that the last processor in the pipe emits, using SHA1, SHA256 or SHA512, and
 * counts its bytes. Calls for earlier processors go to the base class. When the last one finishes,
 * the digest is closed and its value is written to d. dkv logs each processor's input and the last
 * processor's output.
 */
using System;

namespace Archiving {
	/// <summary>
	/// Computes the digest of the output of the last processor.
	/// </summary>
	internal sealed class DigestPipe : C14nBase {
		DigestEngine digest;
		long bytesProcessed = 0;

		TextBuffer digestMethod = new TextBuffer();
		TextBuffer output = new TextBuffer();

		public DigestPipe() {
			digest = new DigestEngine(null, new object());
			digest.K(false);
		}

		public void SetDigestMethod(string algorithm) {
			digestMethod.dRo(algorithm);

			// Any other algorithm throws error 602 with the given name in the message.
			if (digestMethod.dTi("SHA1")) {
				digest.G(0);
			}
			else if (digestMethod.dTi("SHA256")) {
				digest.G(2);
			}
			else if (digestMethod.dTi("SHA512")) {
				digest.G(4);
			}
			else {
				TextBuffer message = new TextBuffer();
				message.dRo("The hash algorithm '{0}' is not supported.");
				message.JA("{0}", algorithm);
				throw new EdiException(602, message.y());
			}
		}

		public void SetBytesProcessed(long count) {
			bytesProcessed = count;
		}

		public long GetBytesProcessed() {
			return bytesProcessed;
		}

		public override void Jk(int index, string text) {
			// Only index f() - 1 counts. With f() at 3, text from index 2 is traced, counted and
			// hashed, while indexes 0 and 1 go to base.Jk.
			if (index == f() - 1) {
				TraceOutput(text);
				byte[] bytes = ByteConverter.sg(text);
				bytesProcessed += bytes.Length;
				digest.A(bytes, false);
			}
			else
				base.Jk(index, text);
		}

		public override void dNu(int index) {
			if (index == f() - 1) {
				// The empty, final call closes the hash before its value is read into d.
				digest.A(new byte[] {}, true);
				d.dRo(ByteConverter.sk(ByteConverter.H(digest.dkz())));
			}
			else
				base.dNu(index);
		}

		protected internal override void dkv() {
			if (V() == null) {
				return;
			}

			e(ee("The digest method of the pipe is {0}.", digestMethod.y()));
			e(eq("There are {0} XML processors.", this.Q.Count));
			for (int i = 0; i < this.Q.Count; ++i) {
				XmlTransformerBase processor = (XmlTransformerBase) Q[i];

				e(eq("Input for processor {0}:", i));
				e(processor.I());
				processor.w("");
			}

			A("Output for the last processor:");
			A(output.y());
			e("The digest value of the pipe:");
			e(d.y());
			
			output.D();
		}

		private void TraceOutput(string text) {
			if (V() != null && V().dgo() == 3) {
				output.dRu(text);
			}
		}
	}
}
