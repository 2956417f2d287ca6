/*
 * Builds an update command that adds values with $addToSet, one update element per batch item.
 * GetRequestBytes first turns the Batch columns into a filter on _id and a list of value
 * expressions, and keeps the placeholder literals in a map. Each batch item then rewrites those
 * shared literals before WriteUpdate serializes them, so every element must be written before the
 * next item's values are set.
 */
using System;

namespace ApiScript.Translation {
    internal sealed class UpdateArrayOperation : OperationBase {
        private readonly BatchItem[] batchItems;

        public UpdateArrayOperation(DatabaseSession session, ConnectionSettings settings, BatchItem[] items) : base(session, settings, new PathBuilder()) {
            batchItems = items;
        }

        protected internal override byte[] GetRequestBytes() {
            TableReference table = TableReference.Find(Server, Cluster);
            BsonWriter writer = new BsonWriter(null);
            writer.BeginDocument();
            writer.BeginSimpleElement("update", 2);
            writer.SetValue(table.Name);
            writer.EndElement();
            writer.BeginSimpleElement("updates", 4);
            string tableName = SharedHelpers.ResolveName(Server, Options);
            // Column definitions for the resolved table name; a lookup through columns.n() that
            // throws below leaves the definition null instead of failing the build.
            Cursor columns = CursorFactory2.m(Cluster, null, tableName, Server.E());
            DocumentList<Document> values = new DocumentList<Document>();
            BinaryExpression filter = null;
            ColumnMap<string, LiteralExpression> literals = new ColumnMap<string, LiteralExpression>();
            using (ElementEnumerator<Document> enumerator = Batch.P()) {
                while (enumerator.MoveNext()) {
                    Document column = enumerator.Current;
                    ColumnDefinition definition = null;
                    try {
                        definition = columns.n(column.K());
                    }
                    catch (Exception) {
                    }
                    // The "P_id" column supplies the filter: its own literal, or a new one holding
                    // TypedValue.b(), is compared for equality with _id. When several columns
                    // match, the last one decides.
                    if (StringHelper.SY("P_id", column.K())) {
                        LiteralExpression idValue = null;
                        ColumnReference idColumn = new ColumnReference("_id");
                        if (column.RM() != null) {
                            idValue = (LiteralExpression) column.RM();
                        } else {
                            idValue = new LiteralExpression(TypedValue.b());
                        }
                        if (definition != null) {
                            idColumn.o(new ValueWrapper(definition));
                        }
                        filter = new BinaryExpression(idColumn, ExpressionOperator.Equal, idValue);
                        literals.j(column.K(), idValue);
                    } else {
                        // A column with its own expression is used as it is and gets no literal in
                        // the map. A column without one becomes a reference around a new
                        // placeholder literal that the batch items refill.
                        Document target = null;
                        if (column.RM() != null) {
                            target = column;
                        } else {
                            LiteralExpression literal = new LiteralExpression(TypedValue.b());
                            target = new ColumnReference(column.K(), literal);
                            if (definition != null) {
                                target.o(new ValueWrapper(columns.n(column.K())));
                            }
                            literals.j(column.K(), literal);
                        }
                        values.Add(target);
                    }
                }
            }
            // With no batch items, one element named "0" is written with the values as they stand.
            if (batchItems.Length == 0) {
                WriteUpdate(writer, 0, filter, values, table);
            } else {
                for (int index = 0; index < batchItems.Length; index++) {
                    using (ElementEnumerator<Document> enumerator = Batch.P()) {
                        while (enumerator.MoveNext()) {
                            Document column = enumerator.Current;
                            // The item value is looked up by the Jx form of the column key, while
                            // the literal is found by the raw key.
                            string key = StringHelper.Jx(column.K());
                            string text = batchItems[index].NZ(key);
                            TypedValue value = null;
                            // Blank text gives TypedValue.b(). Otherwise a column with b() set
                            // gets a value of its X().Q() kind, and the rest get a string value.
                            if (FilterTranslator.IsBlank(text)) {
                                value = TypedValue.b();
                            } else if (column.b() != null) {
                                value = new TypedValue(column.b().X().Q(), text, TypedValue.J);
                            } else {
                                value = new TypedValue(ValueKind.String, text);
                            }
                            // Only columns with a registered literal are refilled; columns that kept
                            // their own expression have none registered and stay as they are.
                            LiteralExpression literal = literals.U(column.K());
                            if (literal != null) {
                                literal.o(value);
                            }
                        }
                    }
                    WriteUpdate(writer, index, filter, values, table);
                }
            }
            writer.EndElement();
            // Write concern is added only for replica-set options, after the updates array is
            // closed.
            if (Options.UseReplicaSet) {
                AppendWriteConcern(writer, Options.WriteConcern, Options.WriteConcernJournaled, Options.WriteConcernTimeout);
            }
            AppendDatabase(writer);
            writer.EndDocument();
            byte[] bytes = writer.ToByteArray();
            return bytes;
        }

        /// <summary>
        /// Each element is named by its index, e.g. "0" and "1", always sets upsert to true and
        /// takes multi from Options.MultiUpdate.
        /// </summary>
        private void WriteUpdate(BsonWriter writer, int index, BinaryExpression filter, DocumentList<Document> values, TableReference table) {
            writer.BeginSimpleElement("" + index, 3);
            writer.BeginSimpleElement("q", 3);
            AppendFilter(writer, filter);
            writer.EndElement();
            writer.BeginSimpleElement("u", 3);
            WriteAddToSet(writer, values, table);
            writer.EndElement();
            writer.BeginSimpleElement("multi", 8);
            writer.SetValue("" + Options.MultiUpdate);
            writer.EndElement();
            writer.BeginSimpleElement("upsert", 8);
            writer.SetValue("true");
            writer.EndElement();
            writer.EndElement();
        }

        /// <summary>
        /// Builds the $addToSet node with one child named by the table's qualified name, holding
        /// one field per value column. Array expressions go through AppendKeys with their items and
        /// all others through AppendUpdate, and the finished tree is written in one step.
        /// </summary>
        private void WriteAddToSet(BsonWriter writer, DocumentList<Document> values, TableReference table) {
            BsonNode root = new BsonNode();
            root.Type = 3;
            root.Name = "$addToSet";
            BsonNode target = new BsonNode();
            target.Name = table.GetQualifiedName();
            target.Type = 3;
            root.AddChild(target);
            using (ElementEnumerator<Document> enumerator = values.P()) {
                while (enumerator.MoveNext()) {
                    Document column = enumerator.Current;
                    if (column.RM() is ArrayExpression) {
                        AppendKeys(target, column, ((ArrayExpression) column.RM()).j());
                    } else {
                        AppendUpdate(target, column, column.RM().Rq());
                    }
                }
            }
            FilterTranslator.WriteNode(root, writer);
        }
    }
}
