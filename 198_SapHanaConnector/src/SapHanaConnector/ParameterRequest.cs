/*
 * Builds a kind-33 part that offers several AuthMethods at once: the user name, then each method's
 * name and its encryption of the password bytes. ReadBody matches the reply's name/value pairs
 * back to the offered methods and hands each method its response data.
 */
namespace SapHanaConnector {
    internal sealed class ParameterRequest : MessagePart {
        private string userName;
        private string password;
        private LookupMap<string, AuthMethod> methods;
        public ParameterRequest(PacketBuffer stream, string userName, string password, LookupMap<string, AuthMethod> methods) : base(33, stream) {
            this.userName = userName;
            this.password = password;
            this.methods = methods;
        }
        public ParameterRequest(ValueReader input, LookupMap<string, AuthMethod> methods) : base(33, input) {
            this.methods = methods;
        }
        public override void WriteBody() {
            ArgumentCount = 1;
            // One field for the user name plus two per method, so three methods give 7.
            WriteHelpers.WriteInt16(Stream, methods.Y() * 2 + 1);
            ByteCount += 2;
            int size = BsonConverter.Utf8Length(userName);
            WriteLength(size);
            size = BsonConverter.WriteString(Stream, userName);
            ByteCount += size;
            foreach (AuthMethod method in methods.Values) {
                this.WriteMethod(method);
            }
        }
        private void WriteMethod(AuthMethod method) {
            int size = BsonConverter.Utf8Length(method.GetName());
            WriteLength(size);
            size = BsonConverter.WriteString(Stream, method.GetName());
            ByteCount += size;
            byte[] passwordBytes = SettingMatcher.qA(this.password, "utf-8");
            byte[] encrypted = method.Encrypt(passwordBytes);
            WriteLength(encrypted.Length);
            Stream.yD(encrypted);
            ByteCount += encrypted.Length;
        }
        public override void ReadBody() {
            int count = ReadHelpers.ReadSmallInt(Input);
            // The loop steps by 2 because each pass consumes a name and a value. Pairs with an
            // empty value or a name that was not offered are passed over. A GssAuthenticator reads
            // session info using the length, and any other method parses the input itself.
            for (int i = 0; i < count; i += 2) {
                int length = Input.BD();
                byte[] nameBytes = Input.yA(length);
                string name = BsonConverter.DecodeUtf8(nameBytes, 0, length);
                length = Input.BD();
                if (length > 0 && methods.ContainsKey(name)) {
                    AuthMethod method = methods.d(name);
                    if (method is GssAuthenticator) {
                        ((GssAuthenticator)method).ReadSessionInfo(Input, length);
                    } else {
                        method.ProcessResponse(Input);
                    }
                }
            }
            this.SkipPadding();
        }
    }
}
