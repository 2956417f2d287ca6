/*
 * Builds and parses a kind-33 message part that carries a user name, an AuthMethod name and a
 * value the method encrypts. WriteBody appends three length-prefixed fields after the part header
 * that the base constructor wrote, and adds each field's size to ByteCount so that Finish can
 * patch the total in. ReadBody walks the name/value pairs of the reply and passes GSS session data
 * to the method.
 */
namespace SapHanaConnector {
    internal sealed class AuthenticationRequest : MessagePart {
        private int mode;
        private readonly AuthMethod method;
        private string userName;
        public AuthenticationRequest(PacketBuffer stream, string userName, string password, int mode, AuthMethod method) : base(33, stream) {
            this.userName = userName;
            this.mode = mode;
            this.method = method;
        }
        public AuthenticationRequest(ValueReader input, AuthMethod method) : base(33, input) {
            this.method = method;
        }
        public override void WriteBody() {
            ArgumentCount = 1;
            // Field count is three: user name, method name and the encrypted mode byte. The two
            // bytes of this count are added to ByteCount by hand.
            WriteHelpers.WriteInt16(Stream, 3);
            ByteCount += 2;
            int size = BsonConverter.Utf8Length(this.userName);
            WriteLength(size);
            size = BsonConverter.WriteString(Stream, this.userName);
            ByteCount += size;
            size = BsonConverter.Utf8Length(method.GetName());
            WriteLength(size);
            size = BsonConverter.WriteString(Stream, method.GetName());
            ByteCount += size;
            // The mode is cast to a byte, so only its low 8 bits reach Encrypt.
            byte[] payload = new byte[1];
            payload[0] = (byte)mode;
            byte[] encrypted = method.Encrypt(payload);
            WriteLength(encrypted.Length);
            Stream.yD(encrypted);
            ByteCount += encrypted.Length;
        }
        public override void ReadBody() {
            int count = ReadHelpers.ReadSmallInt(Input);
            for (int i = 0; i < count; i += 2) {
                int length = Input.BD();
                byte[] nameBytes = Input.yA(length);
                string name = BsonConverter.DecodeUtf8(nameBytes, 0, length);
                length = Input.BD();
                // Only a non-empty value whose name StringUtil.J matches against "GSS" is passed
                // on, and the method must then be a GssAuthenticator or the cast throws.
                if (length > 0 && StringUtil.J(name, "GSS")) {
                    ((GssAuthenticator)method).ReadSessionInfo(Input, length);
                }
            }
            this.SkipPadding();
        }
    }
}
