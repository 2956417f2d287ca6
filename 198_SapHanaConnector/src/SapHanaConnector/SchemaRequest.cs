/*
 * Writes a kind-3 part whose body is only the given string, with ByteCount set to the bytes
 * written. Nothing is read back.
 */
namespace SapHanaConnector {
    internal sealed class SchemaRequest : MessagePart {
        private readonly string name;
        public SchemaRequest(PacketBuffer stream, string name) : base(3, stream) {
            this.name = name;
        }
        public override void WriteBody() {
            ArgumentCount = 1;
            int written = BsonConverter.WriteString(Stream, name);
            ByteCount = written;
        }
        public override void ReadBody() {
        }
    }
}
