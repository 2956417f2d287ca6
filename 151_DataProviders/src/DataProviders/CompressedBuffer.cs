/*
 * Collects compressed output for TransferTask in one ContentSource. WriteHeader passes each byte
 * array to that buffer, and ToBuffer returns the same buffer. WriteBody and WriteField ignore
 * their input.
 */
namespace DataProviders {
    internal sealed class CompressedBuffer : IBlockWriter2 {

        private ContentSource buffer;

        private IErrorHandler errorHandler;

        internal static int[] sizeHints;

        public CompressedBuffer(IErrorHandler a) {
            buffer = new ContentSource();
            this.errorHandler = a;
        }

        public ContentSource ToBuffer() {
            ContentSource a = buffer;
            return a;
        }

        public void WriteHeader(byte[] a) {
            try {
                buffer.N(a);
            } catch (NotSupportedException2 b) {
                if ((this.errorHandler != null)) {
                    IErrorHandler g = this.errorHandler;
                    int i = 2;
                    LogLevel k = LogLevel.rC;
                    string l = "Compress failed. Error: {0}";
                    string[] e = new string[] {
                            KeywordValidator.hJ(b)};
                    g.ReportError(i, k, KeywordValidator.YZ(l, e), new object[0]);
                }
            }
        }

        public void WriteBody(byte[] a) {
        }

        public void WriteField(int a, string b) {
        }
    }
}
