/*
 * Captures the whole response body as text instead of parsing rows, then emits it as a single
 * attribute of one output row when Finish runs. The encoding option and the attribute name come
 * from context properties in the constructor; every chunk from WriteChars is appended to one
 * buffer.
 */
namespace ConnectionProperties {
    internal partial class RawResponseOperation : RowParserBase {
        public RawResponseOperation(ContextHandle b) : base(b) {
            responseEncoding = ParseEncoding(b.GetProperty("RawResponseDialect_Encoding_Option"));
            // An empty or missing option falls back to DefaultResponseAttr, "response".
            responseAttr = PropertyNameValidator.IsNullOrEmpty(b.GetProperty("RawResponseDialect_Response_Attr_Option")) ? DefaultResponseAttr : b.GetProperty("RawResponseDialect_Response_Attr_Option");
        }

        public static string DefaultResponseAttr = "response";
        protected internal StringBuffer Buffer = new StringBuffer();
        private bool emitResponse = true;
        private readonly RawResponseOperation.ResponseEncoding responseEncoding;
        private readonly string responseAttr;
        public override void AppendText(string b) {
            // do nothing
        }

        public override void Configure(ContextHandle b) {
            // do nothing
        }

        public override void WriteObject(object b) {
            // do nothing
        }

        public override void Start() {
            // do nothing
        }

        public override void WriteChars(char[] b, int c, int g) {
            // Text is appended in arrival order, so the buffer grows to hold the full body.
            Buffer.Append(new string(b, c, g));
        }

        public override void Finish() {
            if (emitResponse) {
                // The output item is made writable before the attribute is set.
                Context.GetOutput().SetWritable(true);
                Context.SetOutputAttr(responseAttr, GetResponseText());
                Context.PushOutput();
            }
        }

        private string GetResponseText() {
            // Base64 mode encodes the whole buffered text at once.
            var ret = responseEncoding == ResponseEncoding.Base64 ? PropertyNameValidator.ToBase64(Buffer.GetText()) : Buffer.GetText();
            return ret;
        }

        private ResponseEncoding ParseEncoding(string b) {
            ResponseEncoding ret;
            // Only a value equal to "Base64" by EqualsIgnoreCase selects Base64; anything else,
            // including no value, leaves the text unchanged.
            if (PropertyNameValidator.EqualsIgnoreCase(b, "Base64")) {
                ret = ResponseEncoding.Base64;
            }
            else {
                ret = ResponseEncoding.None;
            }

            return ret;
        }
    }
}
