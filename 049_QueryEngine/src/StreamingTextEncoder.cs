/*
 * Encodes characters into bytes of a chosen encoding through a reusable byte buffer, 4096 bytes by
 * default, and hands each filled part to a byte sink. The Encoder keeps state across WriteChars
 * calls, so a high surrogate at the end of one call pairs with a low surrogate at the start of the
 * next.
 */
using System;
using System.Text;

namespace QueryEngine {
	internal sealed class StreamingTextEncoder {
		private IByteSink sink;
		private Encoder encoder;
		private byte[] buffer;
		private char[] charBuffer;

		public StreamingTextEncoder(string s, IByteSink sink) : this(4096, s, sink) {
		}

		public StreamingTextEncoder(int bufferSize, string s, IByteSink sink) : this(bufferSize, getEncoding(s), sink) {
		}

		public StreamingTextEncoder(int bufferSize, Encoding encoding, IByteSink sink) {
			buffer = new byte[bufferSize];
			encoder = encoding.GetEncoder();
			this.sink = sink;
			charBuffer = new char[256];
		}

		public void WriteString(string value) {
			WriteChars(value.ToCharArray(), 0, value.Length);
		}

		public void WriteChars(char[] chars, int index, int count) {
			int num = count;
			bool completed = false;
			// Convert stops when the byte buffer is full, so the loop repeats until Convert
			// reports that all input is consumed.
			while (!completed) {
				int charsUsed = 0;
				int bytesUsed = 0;
				encoder.Convert(chars, index, num, buffer, 0, buffer.Length, false, out charsUsed, out bytesUsed, out completed);
				index += charsUsed;
				num -= charsUsed;
				Emit(bytesUsed);
			}
		}

		public void Reset() {
			encoder.Reset();
		}

		/// <summary>
		/// Flush does exactly what Reset does: it clears the encoder state and sends nothing to the
		/// sink.
		/// </summary>
		public void Flush() {
			Reset();
		}

		private void Emit(int len) {
			if (sink != null && len > 0) {
				sink.Tc(buffer, 0, len);
			}
		}

		private static Encoding getEncoding(string s) {
			return Encoding.GetEncoding(StringUtil.xc(s));
		}
	}
}
