/*
 * Serializes a findAndModify command. It holds the target name from Server.E(), a query built from
 * the ReadPreference expression, an update built from the Batch columns and the upsert flag from
 * Options. Write concern fields are added only when Options.UseReplicaSet is set, and
 * AppendDatabase comes last before the document closes.
 */
namespace ApiScript.Translation {
    internal sealed class FindAndModifyOperation : OperationBase {

        public FindAndModifyOperation(DatabaseSession session, ConnectionSettings settings) : base(session, settings, new PathBuilder()) {
        }

        protected internal override byte[] GetRequestBytes() {
            BsonWriter writer = new BsonWriter(null);
            writer.BeginDocument();
            writer.BeginSimpleElement("findAndModify", 2);
            writer.SetValue(Server.E());
            writer.EndElement();
            writer.BeginSimpleElement("query", 3);
            AppendFilter(writer, ReadPreference);
            writer.EndElement();
            writer.BeginSimpleElement("update", 3);
            AppendUpdates(writer, Batch);
            writer.EndElement();
            writer.BeginSimpleElement("upsert", 8);
            writer.SetValue(Options.Upsert);
            writer.EndElement();
            if (Options.UseReplicaSet) {
                AppendWriteConcern(writer, Options.WriteConcern, Options.WriteConcernJournaled, Options.WriteConcernTimeout);
            }
            AppendDatabase(writer);
            writer.EndDocument();
            byte[] bytes = writer.ToByteArray();
            return bytes;
        }
    }
}
