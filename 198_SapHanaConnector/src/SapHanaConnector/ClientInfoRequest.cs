/*
 * Writes a kind-67 part that holds the client name, and reads back arguments with ids 1 to 4 into
 * clientName, clientVersion, dataStart and secure, which the getters expose.
 */
namespace SapHanaConnector {
    internal sealed class ClientInfoRequest : MessagePart {
        private string clientName;
        private string clientVersion;
        private int dataStart;
        private bool secure;
        public ClientInfoRequest(string clientName, PacketBuffer stream) : base(67, stream) {
            this.clientName = clientName;
        }
        public ClientInfoRequest(ValueReader input) : base(67, input) {
        }
        public override void WriteBody() {
            ArgumentCount = 1;
            WriteHelpers.WriteByte(Stream, 1);
            WriteHelpers.WriteByte(Stream, 29);
            // ByteCount is the string's written size plus the two single bytes before it. It is
            // assigned here, not added to.
            int written = BsonConverter.WriteStringElement(Stream, clientName);
            ByteCount = written + 2;
        }
        public override void ReadBody() {
            // Arguments are matched by id, and unknown ids are read and dropped. A value whose
            // type differs from the cast throws InvalidCastException.
            for (int i = 0; i < ArgumentCount; i++) {
                MessagePart.Argument argument = ReadArgument();
                if (argument.Id == 1) {
                    clientName = (string)argument.Value;
                } else if (argument.Id == 2) {
                    clientVersion = (string)argument.Value;
                } else if (argument.Id == 3) {
                    dataStart = (int)argument.Value;
                } else if (argument.Id == 4) {
                    secure = (bool)argument.Value;
                }
            }
            this.SkipPadding();
        }
        public bool IsSecure() {
            return secure;
        }
        public string GetClientVersion() {
            return clientVersion;
        }
        public int GetDataStart() {
            return dataStart;
        }
        public string GetClientName() {
            return clientName;
        }
    }
}
