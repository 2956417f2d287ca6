/*
 * Builds a kind-33 part with the user name, the AuthMethod name and the method's hash of the
 * password. It parses a reply of length-prefixed fields, keeping the first as a decoded name and
 * the second as raw bytes.
 */
namespace SapHanaConnector {
    internal sealed class ExecuteRequest : MessagePart {
        private string userName;
        private string password;
        private readonly AuthMethod method;
        private string responseName;
        private byte[] responseData;
        public ExecuteRequest(PacketBuffer stream, string userName, string password, AuthMethod method) : base(33, stream) {
            this.userName = userName;
            this.password = password;
            this.method = method;
        }
        public ExecuteRequest(ValueReader input, AuthMethod method) : base(33, input) {
            this.method = method;
        }
        public override void WriteBody() {
            ArgumentCount = 1;
            // Three fields follow. The two bytes of this count are added to ByteCount by hand.
            WriteHelpers.WriteInt16(Stream, 3);
            ByteCount += 2;
            int size = BsonConverter.Utf8Length(userName);
            WriteLength(size);
            size = BsonConverter.WriteString(Stream, userName);
            ByteCount += size;
            size = BsonConverter.Utf8Length(method.GetName());
            WriteLength(size);
            size = BsonConverter.WriteString(Stream, method.GetName());
            ByteCount += size;
            byte[] hash = method.ComputeHash(this.password);
            WriteLength(hash.Length);
            Stream.yD(hash);
            ByteCount += hash.Length;
        }
        public override void ReadBody() {
            int count = ReadHelpers.ReadSmallInt(Input);
            // Every field is read so the input stays in step, but fields after the second are
            // dropped. With fewer than two fields, responseData stays null.
            for (int i = 0; i < count; i++) {
                int length = Input.BD();
                byte[] data = Input.yA(length);
                if (i == 0) {
                    responseName = BsonConverter.DecodeUtf8(data, 0, length);
                }
                if (i == 1) {
                    responseData = data;
                }
            }
            this.SkipPadding();
        }
    }
}
