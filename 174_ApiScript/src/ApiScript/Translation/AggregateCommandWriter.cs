/*
 * Builds the byte payload of an aggregate command whose pipeline holds one SQL stage.
 * GetRequestBytes writes the top-level document in a fixed order: the aggregate marker, the
 * pipeline, the cursor options, the disk-use flag, the database, and a read preference only when
 * StringHelper.JJ is false for it. The statement text comes from serializing Context with
 * MongoSqlConnection.identifierFormat, the same format SchemaQueryBuilder uses for result-schema
 * requests. In AggregateQueryPlan, ApplyContext runs before GetRequestBytes.
 */
namespace ApiScript.Translation {
   internal sealed class AggregateCommandWriter : OperationBase {
         public AggregateCommandWriter(DatabaseSession session, ConnectionSettings settings, PathBuilder paths) : base(session, settings, paths) {
         }
         protected internal override byte[] GetRequestBytes() {
               BsonWriter writer = new BsonWriter(null);
               writer.BeginDocument();
               writer.BeginSimpleElement("aggregate", 16);
               writer.SetValue((object)1);
               writer.EndElement();
               AppendPipeline(writer);
               AppendCursor(writer, Options.PageSize);
               this.AppendAllowDiskUse(writer);
               AppendDatabase(writer);
               if (!StringHelper.JJ(Options.ReadPreference)) {
                     OperationBase.AppendReadPreference(writer, Options.ReadPreference, Options.ReadPreferenceTags);
               }
               writer.EndDocument();
               return writer.ToByteArray();
         }
         private void AppendCursor(BsonWriter writer, int batchSize) {
               writer.BeginSimpleElement("cursor", 3);
               // A page size of zero or less writes an empty cursor sub-document with no batchSize
               // element.
               if (batchSize > 0) {
                     writer.BeginSimpleElement("batchSize", 16);
                     writer.SetValue((object)batchSize);
                     writer.EndElement();
               }
               writer.EndElement();
         }
         private void AppendPipeline(BsonWriter writer) {
               writer.BeginSimpleElement("pipeline", 4);
               AppendSqlStage(0, writer);
               writer.EndElement();
         }
         private void AppendSqlStage(int index, BsonWriter writer) {
               // Each pipeline stage is written under its array index as the element name, and
               // this pipeline only ever has index 0.
               writer.BeginSimpleElement(index.ToString(), 3);
               writer.BeginSimpleElement("$sql", 3);
               writer.BeginSimpleElement("statement", 2);
               JsonSerializer serializer = JsonSerializer.E();
               serializer.z(MongoSqlConnection.identifierFormat);
               writer.SetValue(serializer.fr(this.Context));
               writer.EndElement();
               writer.BeginSimpleElement("format", 2);
               writer.SetValue("jdbc");
               writer.EndElement();
               writer.BeginSimpleElement("formatVersion", 16);
               writer.SetValue((object)1);
               writer.EndElement();
               writer.BeginSimpleElement("dialect", 2);
               writer.SetValue("mongosql");
               writer.EndElement();
               // These two closing calls end the $sql sub-document and then the stage document,
               // matching the Begin calls in reverse order.
               writer.EndElement();
               writer.EndElement();
         }
   }
}
