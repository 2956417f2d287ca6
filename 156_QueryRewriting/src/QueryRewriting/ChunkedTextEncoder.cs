/*
 * Turns strings or character ranges into bytes with one reusable Encoder and passes each filled
 * byte buffer to an IByteSink. The constructors work out the encoding, either from a charset name
 * or given directly, and set the byte buffer size. EncodeChars keeps calling Encoder.Convert until
 * all input is consumed. Because flush is false, encoder state carries over between calls, and
 * Reset clears it.
 */
using System;
using System.Text;

namespace QueryRewriting
{
    internal sealed class ChunkedTextEncoder {
        private const int DEFAULT_STREAM_BUFFER_SIZE = 4096;

        private const int DEFAULT_CHAR_BUFFER_SIZE = 256;

        public ChunkedTextEncoder(String str, IByteSink sink)
            : this(DEFAULT_STREAM_BUFFER_SIZE, str, sink) {
        }

        public ChunkedTextEncoder(int bufferSize, String str, IByteSink sink)
            : this(bufferSize, GetEncoding(str), sink) {
        }

        public ChunkedTextEncoder(int bufferSize, Encoding encoding, IByteSink sink) {
            encodedBytesBuffer = new byte[bufferSize];

            encoder = encoding.GetEncoder();

            this.sink = sink;

            this.encodedCharsBuffer = new char[DEFAULT_CHAR_BUFFER_SIZE];
        }

        public void Encode(String str) {
            EncodeChars(str.ToCharArray(), 0, str.Length);
        }

        public void EncodeChars(char[] buffer, int offset, int count) {
            int leftCount = count;
            bool completed = false;

            // Three passes are needed for 10000 chars in a single-byte encoding with a 4096-byte
            // buffer: 4096, 4096, then 1808.
            while (!completed) {
                int charsConsumed;
                int encodedCount;
                // A trailing high surrogate stays inside the encoder for the next call instead of
                // being written, because flush is false.
                encoder.Convert(buffer, offset, leftCount, encodedBytesBuffer,
                    0, encodedBytesBuffer.Length, false,
                    out charsConsumed, out encodedCount, out completed);
                offset += charsConsumed;
                leftCount -= charsConsumed;

                WriteEncodedBytes(encodedCount);
            }
        }

        public void ResetEncoder() {
            encoder.Reset();
        }

        public void Reset() {
            ResetEncoder();
        }

        private void WriteEncodedBytes(int length) {
            // A pass can yield zero bytes. With a null sink the output is dropped.
            if ((this.sink != null) && (length > 0)) {
                this.sink.WriteByteRange(encodedBytesBuffer, 0, length);
            }
        }

        private static Encoding GetEncoding(string charset) {
            Encoding encoding =
                Encoding.GetEncoding(StringUtil2.Nr(charset));
            return encoding;
        }

        private IByteSink sink;

        private Encoder encoder;

        private byte[] encodedBytesBuffer;

        private char[] encodedCharsBuffer;
    }
}
