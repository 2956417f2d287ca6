/*
 * Builds the request bytes of a drop command: the name from Server.E() goes under "drop", and
 * AppendDatabase adds the database before the document is closed and serialized.
 */
namespace ApiScript.Translation {
    internal sealed class DropOperation : OperationBase {

        protected internal DropOperation(DatabaseSession session, ConnectionSettings settings) : base(session, settings, new PathBuilder()) {
        }

        protected internal override byte[] GetRequestBytes() {
            BsonWriter writer = new BsonWriter(null);
            writer.BeginDocument();
            writer.BeginSimpleElement("drop", 2);
            writer.SetValue(Server.E());
            writer.EndElement();
            AppendDatabase(writer);
            writer.EndDocument();
            byte[] bytes = writer.ToByteArray();
            return bytes;
        }
    }
}
