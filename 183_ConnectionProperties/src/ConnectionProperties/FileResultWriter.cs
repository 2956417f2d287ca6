/*
 * A row writer that sends the raw response characters straight to a file instead of parsing rows.
 * The constructor opens the file, WriteChars streams text into it, and Finish flushes and closes
 * it; the other writer callbacks do nothing.
 */
namespace ConnectionProperties {
    using System.IO;

    internal class FileResultWriter : RowParserBase {
        public FileResultWriter(ContextHandle a, string b, bool c) : base(a) {
            try {
                // Appending keeps existing content; otherwise FileMode.Create truncates an
                // existing file or makes a new one.
                if (c) {
                    stream = new FileStream(b, System.IO.FileMode.Append);
                }
                else {
                    stream = new FileStream(b, System.IO.FileMode.Create);
                }

                // Field initializers run before this body, so the writer is created with the
                // encoding field's initial "utf-8".
                writer = new StreamTextWriter(stream, encoding);
            }
            catch (IOException ex) {
                // An open failure surfaces as OperationFailure rather than a raw IOException.
                throw new OperationFailure(ex);
            }
        }

        private string encoding = "utf-8";
        public void SetEncoding(string a) {
            encoding = a;
        }

        private StreamTextWriter writer;
        private FileStream stream;
        public override void AppendText(string a) {
        }

        public override void Configure(ContextHandle a) {
        }

        public override void WriteObject(object a) {
        }

        public override void Start() {
        }

        public override void WriteChars(char[] a, int b, int c) {
            writer.Write(a, b, c);
        }

        public override void Finish() {
            try {
                // Flushing before closing the stream pushes buffered text to the file; an
                // IOException here becomes a "500" QueueException.
                writer.Flush();
                stream.Close();
            }
            catch (IOException e) {
                throw new QueueException("500", PropertyNameValidator.GetMessage(e), e);
            }
        }
    }
}
