/*
 * Reads a kind-6 error part: two index values, the text length, an error code, a 5-byte SQL state
 * and the text, then skips to 8-byte alignment.
 */
namespace SapHanaConnector {
    internal sealed class ServerErrorReply : MessagePart {
        private int number;
        private int position;
        private int errorCode;
        private byte[] sqlState;
        private string errorText;
        public ServerErrorReply(ValueReader input) : base(6, input) {
        }
        public override void WriteBody() {
        }
        public override void ReadBody() {
            number = ReadHelpers.ReadIndex(Input);
            this.position = ReadHelpers.ReadIndex(Input);
            int textLength = ReadHelpers.ReadIndex(Input);
            errorCode = ReadHelpers.ReadUInt16Stream(Input);
            sqlState = Input.yA(5);
            byte[] textBytes = Input.yA(textLength);
            this.errorText = BsonConverter.DecodeUtf8(textBytes, 0, textLength);
            // If the fixed 34 bytes plus the text equal PayloadSize, padding is measured from
            // PayloadSize. Otherwise it is measured from size; for example, a 10-byte text gives
            // size 44, and 4 bytes are skipped.
            int size = 34 + textLength;
            if (size == PayloadSize) {
                this.SkipPadding();
            } else {
                int padding = (size + 7) / 8 * 8 - size;
                Input.Skip(padding);
            }
        }
        public int GetErrorCode() {
            return errorCode;
        }
        public string GetErrorText() {
            return this.errorText;
        }
    }
}
