/*
 * Turns bytes arriving in chunks into characters of a named encoding and passes each decoded run
 * to a character sink. The Decoder keeps partial multi-byte sequences between Write calls. Any
 * bytes the loop leaves unconsumed are stored and fed in first on the next Write.
 */
using System;
using System.Text;

namespace QueryEngine {
	internal sealed class StreamingTextDecoder {
		private ICharSink sink;
		private Decoder decoder;
		private byte[] pending;
		private char[] buffer;
		private char replacementChar;

		public StreamingTextDecoder(int bufferSize, string encoding, string replacement, ICharSink sink) {
			this.sink = sink;
			// Without a replacement string, invalid bytes throw DecoderFallbackException; with
			// one, they decode to that string.
			if (string.IsNullOrEmpty(replacement)) {
				decoder = Encoding.GetEncoding(StringUtil.xc(encoding), new EncoderExceptionFallback(), new DecoderExceptionFallback()).GetDecoder();
			} else {
				decoder = Encoding.GetEncoding(StringUtil.xc(encoding), new EncoderExceptionFallback(), new DecoderReplacementFallback(replacement)).GetDecoder();
			}

			buffer = new char[bufferSize];
			// For UTF-8 with a replacement, its first character is also kept so that Emit can swap
			// any U+FFFD in the output for it.
			if (StringUtil.Ql(encoding, "utf-8") && !string.IsNullOrEmpty(replacement)) {
				replacementChar = replacement[0];
			}
		}

		public void Write(byte[] byteArray, int index, int count) {
			if (pending != null) {
				DecodePending();
			}

			int num = count;
			bool completed = false;
			while (!completed && num > 0) {
				decoder.Convert(byteArray, index, num, buffer, 0, buffer.Length, false, out var bytesUsed, out var charsUsed, out completed);
				index += bytesUsed;
				num -= bytesUsed;
				Emit(charsUsed);
			}

			if (num > 0) {
				pending = new byte[num];
				Array.Copy(byteArray, index, pending, 0, num);
			} else {
				pending = null;
			}
		}

		private bool HasReplacementChar() {
			return replacementChar != 0;
		}

		private void DecodePending() {
			int bytesUsed = default(int);
			int charsUsed = default(int);
			bool completed = default(bool);
			decoder.Convert(pending, 0, pending.Length, buffer, 0, buffer.Length, false, out bytesUsed, out charsUsed, out completed);
			Emit(charsUsed);
		}

		private void Emit(int count) {
			if (sink == null || count <= 0) {
				return;
			}

			// Each decoded run fills the shared buffer; the sink receives that buffer, and the
			// next Convert overwrites it.
			for (int i = 0; i < count && HasReplacementChar(); i++) {
				if (buffer[i] == '\ufffd') {
					buffer[i] = replacementChar;
				}
			}

			sink.TD(buffer, 0, count);
		}
	}
}
