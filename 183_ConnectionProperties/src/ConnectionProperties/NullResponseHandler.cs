/*
 * An HTTP response handler that ignores every event except body bytes and decoded characters.
 * OnBytesReceived passes bytes to a character decoder and OnCharacters forwards decoded text to a
 * text sink; the first decoding failure is stored and stops further decoding.
 */
namespace ConnectionProperties {
    internal class NullResponseHandler : IHttpEventHandler, IHttpContentHandler, ICharacterHandler {
        public void OnProgress(int a, string b) {
        }

        public void OnWarning(string a, int b, string c) {
        }

        public void OnNotice(int a, string b) {
        }

        public void OnComplete(int a) {
        }

        public void OnMessageText(int a, string b) {
        }

        public void OnResponseHeader(string a, string b) {
        }

        public void OnAlert(int a, string b, string c) {
        }

        public void OnColumnInfo(string a, bool[] b) {
        }

        public void OnRowInfo(string a, string b, string c, string d, string md, bool v) {
        }

        // Content
        public void OnBinaryData(byte[] a, string b, string c, string d, bool[] e) {
        }

        public void OnText(string a) {
        }

        public void OnFlush(int a) {
        }


        public void OnDataBlock(string a, int b, string c) {
        }

        private ITextSink sink;
        private CharDecoder decoder;
        private QueueException error;
        public void OnBytesReceived(int a, long b, int c, byte[] d) {
            // Only event kind 1 is decoded, and once an error is stored later chunks are dropped.
            if (a == 1 && error == null) {
                try {
                    decoder.Write(d, 0, d.Length);
                }
                catch (System.Exception e) {
                    // A QueueException is kept as is; any other exception is wrapped in
                    // OperationFailure.
                    error = e is QueueException ? (QueueException)e : new OperationFailure(e);
                }
            }
        }

        public void OnCharacters(char[] a, int b, int c) {
            // Characters pass to the sink with the same offset and count.
            sink.Write(a, b, c);
        }
    }
}
