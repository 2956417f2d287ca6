/*
 * Builds an update command. With batch items, each item becomes one update element filtered on
 * _id, reusing placeholder literals that are refilled for each item. Without items, a single
 * element uses Batch as the updates and the ReadPreference expression as the filter.
 */
using System;

namespace ApiScript.Translation {
    internal sealed class UpdateOperation : OperationBase {
        private readonly BatchItem[] batchItems;
        private bool upsert;

        public UpdateOperation(DatabaseSession session, ConnectionSettings settings, BatchItem[] items, bool upsert) : base(session, settings, new PathBuilder()) {
            batchItems = items;
            this.upsert = upsert;
        }

        protected internal override byte[] GetRequestBytes() {
            BsonWriter writer = new BsonWriter(null);
            writer.BeginDocument();
            writer.BeginSimpleElement("update", 2);
            writer.SetValue(Server.E());
            writer.EndElement();
            writer.BeginSimpleElement("updates", 4);
            // A null or empty batchItems array takes the single-element path below.
            if (batchItems != null && batchItems.Length > 0) {
                string tableName = SharedHelpers.ResolveName(Server, Options);
                Cursor columns = CursorFactory2.m(Cluster, null, tableName, Server.E());
                LiteralExpression idValue = null;
                DocumentList<Document> updates = new DocumentList<Document>();
                for (int index = 0; index < Batch.j(); index++) {
                    Document column = Batch.c(index);
                    // Every column gets a new placeholder literal. The _id column's literal
                    // becomes the filter value, and the others are wrapped as column references
                    // with definitions looked up by name.
                    LiteralExpression value = new LiteralExpression(TypedValue.b());
                    if (StringHelper.SY("_id", column.K())) {
                        idValue = value;
                    } else {
                        Document reference = new ColumnReference(column.K(), value);
                        reference.o(new ValueWrapper(columns.n(column.K())));
                        updates.Add(reference);
                    }
                }
                // A Batch without an _id column leaves idValue null, and RequireNotNull receives
                // it under the name _id before the filter is built.
                SharedHelpers.RequireNotNull<LiteralExpression>(idValue, "_id");
                BinaryExpression filter = new BinaryExpression(new ColumnReference("_id"), ExpressionOperator.Equal, idValue);
                ((Document) filter.U()).o(new ValueWrapper(columns.n("_id")));
                // The same literals are overwritten for each item, so WriteUpdate must serialize
                // each element before the next item's values go in; e.g. two items give elements
                // "0" and "1", each with its own values.
                for (int index = 0; index < batchItems.Length; index++) {
                    using (ElementEnumerator<Document> enumerator = updates.P()) {
                        while (enumerator.MoveNext()) {
                            Document update = enumerator.Current;
                            string text = batchItems[index].NZ(update.K());
                            LiteralExpression literal = (LiteralExpression) update.RM();
                            // In this loop, values are written as strings whatever the column
                            // definition; blank text becomes TypedValue.b().
                            if (FilterTranslator.IsBlank(text)) {
                                literal.o(TypedValue.b());
                            } else {
                                literal.o(new TypedValue(ValueKind.String, text));
                            }
                        }
                    }
                    string id = batchItems[index].NZ("_id");
                    if (FilterTranslator.IsBlank(id)) {
                        idValue.o(TypedValue.b());
                    } else {
                        idValue.o(new TypedValue(ValueKind.String, id));
                    }
                    WriteUpdate(writer, index, updates, filter, upsert);
                }
            } else {
                WriteUpdate(writer, 0, Batch, ReadPreference, upsert);
            }
            writer.EndElement();
            if (Options.UseReplicaSet) {
                AppendWriteConcern(writer, Options.WriteConcern, Options.WriteConcernJournaled, Options.WriteConcernTimeout);
            }
            AppendDatabase(writer);
            writer.EndDocument();
            byte[] bytes = writer.ToByteArray();
            return bytes;
        }

        /// <summary>
        /// upsert comes from the constructor flag and multi from Options.MultiUpdate, both written
        /// as the text of a bool, e.g. true gives "True".
        /// </summary>
        private void WriteUpdate(BsonWriter writer, int index, DocumentList<Document> updates, Expression filter, bool upsert) {
            writer.BeginSimpleElement("" + index, 3);
            writer.BeginSimpleElement("q", 3);
            AppendFilter(writer, filter);
            writer.EndElement();
            writer.BeginSimpleElement("u", 3);
            AppendUpdates(writer, updates);
            writer.EndElement();
            writer.BeginSimpleElement("multi", 8);
            writer.SetValue("" + Options.MultiUpdate);
            writer.EndElement();
            writer.BeginSimpleElement("upsert", 8);
            writer.SetValue("" + upsert);
            writer.EndElement();
            writer.EndElement();
        }
    }
}
