/*
 * A schema source that asks the server for collection and result schemas through SQL commands and
 * turns the returned JSON schema into ColumnDefinition arrays. Table and view lists come from a
 * StandardCollectionCatalog set up with this builder's CollectionName, the database and the
 * connection. ReadSampleColumns sends sqlgetschema, and ReadResultColumns sends SqlGetResultSchema
 * with the serialized statement. Both require ok to equal 1 and a schema node to exist. Both then
 * feed the schema text through a JsonWriter into SampleSchemaGenerator.CollectProperties and
 * BuildColumnsFromCollection. The path tables are built once in the static constructor and read by
 * position.
 */
using System;
namespace ApiScript.Translation {
   using System;
   internal sealed class SchemaQueryBuilder : CollectionSchemaBase {
         /// <summary>
         /// Positions: 0 is ok, 1 is metadata.description and 2 is schema.
         /// </summary>
         private static readonly FieldPathNode[] SchemaPaths;
         /// <summary>
         /// Positions: 0 is ok and 1 is schema.jsonSchema.properties.
         /// </summary>
         private static readonly FieldPathNode[] ResultSchemaPaths;
         public SchemaQueryBuilder(MongoConnection connection, string catalog) : base(connection, catalog) {
         }
         public override CollectionInfo[] RunSchemaQuery(string database) {
               StandardCollectionCatalog catalog = new StandardCollectionCatalog();
               catalog.SetLabel(CollectionName);
               catalog.SetCollectionName(database);
               catalog.SetOwner(Connection);
               CollectionInfo[] tables = catalog.GetTables();
               return tables;
         }
         protected internal override ColumnDefinition[] ReadSampleColumns(string database, string collection) {
               CommandClient client = new CommandClient(Connection);
               string command = "sqlgetschema";
               object[] args = new object[2];
               args[0] = database;
               args[1] = collection;
               BsonDocumentWriter reply = client.SendCommand(command, args);
               BsonTypeRegistry registry = new BsonTypeRegistry(collection);
               // The ok node must equal 1, and the label names the failed check.
               SharedHelpers.RequireEqual<object>(DocumentValueReader.FindNode(reply.GetDocument().xp(0), SchemaPaths[0]).Value, (object)1, "sqlGetSchema.ok");
               JsonWriter writer = new JsonWriter();
               ((JsonWriterBase)writer).r("");
               // The schema node is checked for null before its string is read, so a reply without
               // it fails with the sqlGetSchema.schema label.
               SharedHelpers.RequireNotNull<BsonNode>(DocumentValueReader.FindNode(reply.GetDocument().xp(0), SchemaPaths[2]), "sqlGetSchema.schema");
               string schemaJson = DocumentValueReader.ReadStringElement(DocumentValueReader.FindNode(reply.GetDocument().xp(0), SchemaPaths[2]), this.Options);
               writer.w(schemaJson);
               SampleSchemaGenerator.CollectProperties(registry, writer.t());
               // The columns are built under CollectionName, not the collection argument, with the
               // registry filled from the schema.
               ChunkList<ColumnDefinition> columns = this.BuildColumnsFromCollection(registry, CollectionName, database);
               return columns.L(typeof(ColumnDefinition));
         }
         protected internal override CollectionInfo[] GetFallbackFields(string database) {
               StandardCollectionCatalog catalog = new StandardCollectionCatalog();
               catalog.SetLabel(CollectionName);
               catalog.SetCollectionName(database);
               catalog.SetOwner(Connection);
               CollectionInfo[] views = catalog.GetViews();
               return views;
         }
         protected internal override ColumnDefinition[] ReadResultColumns(string database, object request) {
               FindRequest statement = (FindRequest)request;
               JsonSerializer serializer = JsonSerializer.E();
               // Uses the same identifier format as AggregateCommandWriter, so the schema is
               // requested for the statement text that is executed.
               serializer.z(MongoSqlConnection.identifierFormat);
               CommandClient client = new CommandClient(Connection);
               string command = "SqlGetResultSchema";
               object[] args = new object[2];
               args[0] = database;
               args[1] = serializer.fr(statement);
               BsonDocumentWriter reply = client.SendCommand(command, args);
               SharedHelpers.RequireEqual<object>(DocumentValueReader.FindNode(reply.GetDocument().xp(0), ResultSchemaPaths[0]).Value, (object)1, "sqlGetResultSchema.ok");
               SharedHelpers.RequireNotNull<BsonNode>(DocumentValueReader.FindNode(reply.GetDocument().xp(0), ResultSchemaPaths[1]), "schema.jsonSchema.properties");
               string properties = DocumentValueReader.ReadStringElement(DocumentValueReader.FindNode(reply.GetDocument().xp(0), ResultSchemaPaths[1]), this.Options);
               // The positions of the first ':' and the last '}' bound the part of the properties
               // text that is wrapped as the $jsonSchema value.
               int position = properties.IndexOf(":");
               properties = StringUtility.A(properties, position + 1);
               position = properties.LastIndexOf("}");
               properties = StringUtility.f(properties, 0, position);
               JsonWriter writer = new JsonWriter();
               ((JsonWriterBase)writer).r("");
               writer.w(string.Concat("{\"$jsonSchema\": ", properties, "}"));
               BsonTypeRegistry registry = new BsonTypeRegistry(statement.c());
               ElementEnumerator<Document> fields = statement.RW().P();
               try {
                     while (fields.MoveNext()) {
                           Document field = fields.Current;
                           // Each selected field's n() is registered in select-list order before
                           // the schema properties are collected.
                           registry.Histograms.Add(new BsonTypeStatistics(field.n(), false));
                     }
               } finally {
                     if (fields != null) {
                           ((System.IDisposable)fields).Dispose();
                     }
               }
               SampleSchemaGenerator.CollectProperties(registry, writer.t());
               ChunkList<ColumnDefinition> columns = this.BuildColumnsFromCollection(registry, CollectionName, database);
               ChunkList<ColumnDefinition> result = new ChunkList<ColumnDefinition>();
               NodeEnumerator<ColumnDefinition> enumerator = columns.h();
               try {
                     while (enumerator.MoveNext()) {
                           ColumnDefinition column = enumerator.Current;
                           // Each built column is re-created through ColumnDefinition2.K, with the
                           // original passed as the last argument.
                           ColumnDefinition2 converted = ColumnDefinition2.K(column.c(), column.t(), column.t(), column.U(), column.U(), column);
                           result.Add(converted);
                     }
               } finally {
                     if (enumerator != null) {
                           ((System.IDisposable)enumerator).Dispose();
                     }
               }
               return result.L(typeof(ColumnDefinition));
         }
         /// <summary>
         /// Key and name arrays are identical, so each path is addressed by the same text it is
         /// read from.
         /// </summary>
         static SchemaQueryBuilder() {
               string[] schemaKeys = new string[] { "ok", "metadata.description", "schema" };
               string[] schemaNames = new string[] { "ok", "metadata.description", "schema" };
               SchemaPaths = FieldPathNode.ParseNodeArray(schemaKeys, schemaNames);
               string[] resultKeys = new string[] { "ok", "schema.jsonSchema.properties" };
               string[] resultNames = new string[] { "ok", "schema.jsonSchema.properties" };
               ResultSchemaPaths = FieldPathNode.ParseNodeArray(resultKeys, resultNames);
         }
   }
}
