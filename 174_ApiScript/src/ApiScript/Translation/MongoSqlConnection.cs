/*
 * A connection that serves catalog metadata and runs SQL queries through a registered cluster
 * connection. The constructor registers the session in ClusterConnections under the value
 * session.IS returns for "_userconnection", and takes settings from the member's Address.
 * OpenConnection replaces those settings with ones built from the session, and CloseConnection
 * removes the member. Metadata calls authenticate on a database before querying it through
 * SchemaQueryBuilder or ViewAwareSchemaProvider, and fall back to settings.Database when no schema
 * is given. BuildResultSet runs queries through AggregateQueryPlan. Several interface members are
 * empty or return empty arrays.
 */
using System;
namespace ApiScript.Translation {
   using System;
   internal class MongoSqlConnection : ConnectionWrapper {
         private DatabaseSession session;
         private ConnectionSettings settings;
         private string connectionKey;
         /// <summary>
         /// Holds the member registered under connectionKey, and every method needing a
         /// MongoConnection fetches it by that key.
         /// </summary>
         private readonly ClusterConnections connections = new ClusterConnections();
         public MongoSqlConnection(DatabaseSession session) {
               this.session = session;
               connectionKey = this.session.IS("_userconnection");
               connections.AddMember(connectionKey, session);
               ClusterMember member = connections.FindMember(connectionKey);
               if (member != null) {
                     // settings stays null when no member is found. Methods that read
                     // settings.Database then depend on OpenConnection having run.
                     settings = member.Address;
               }
         }
         public CatalogInfo[] GetDatabaseList() {
               CatalogInfo[] catalogs = ((DataSession)session).IS();
               return catalogs;
         }
         public DatabaseInfo[] GetSchemaNames(string catalog) {
               if (catalog == null) {
                     // A null catalog is replaced by session.CZ(), and the metadata methods below
                     // do the same.
                     catalog = session.CZ();
               }
               MongoConnection connection = connections.GetConnection(connectionKey);
               try {
                     // The connection authenticates against the admin database before the database
                     // list is read.
                     connection.Authenticate(ProtocolConstants.AdminDatabase);
               } catch (System.Exception) {
                     // If admin authentication fails, the error is rethrown when JJ holds for the
                     // configured Database. Otherwise a single entry for the configured Database
                     // is returned, so listing still yields it.
                     if (StringHelper.JJ(settings.Database)) {
                           throw;
                     }
                     DatabaseInfo[] fallback = new DatabaseInfo[1];
                     fallback[0] = new DatabaseInfo(catalog, settings.Database, null);
                     return fallback;
               }
               SchemaQueryBuilder builder = new SchemaQueryBuilder(connection, catalog);
               return builder.ListDatabases();
         }
         public CollectionInfo[] GetTableMetadata(string catalog, string schema, string tableName, string[] types) {
               if (types == null) {
                     // Null types means both TABLE and VIEW are collected.
                     types = new string[] { "TABLE", "VIEW" };
               }
               CollectionHandle collector = new CollectionHandle();
               foreach (string type in types) {
                     // Each entry of types is checked on its own, so a repeated TABLE or VIEW
                     // entry queries that kind again.
                     if (StringHelper.SY("TABLE", type)) {
                           AddTables(catalog, schema, collector);
                     }
                     if (StringHelper.SY("VIEW", type)) {
                           AddViews(catalog, schema, collector);
                     }
               }
               return collector.y();
         }
         private void AddTables(string catalog, string schema, CollectionHandle collector) {
               if (catalog == null) {
                     catalog = session.CZ();
               }
               if (StringHelper.JJ(schema)) {
                     // An empty schema falls back to the configured Database. Only when JJ also
                     // holds for that are all databases from GetSchemaNames scanned.
                     schema = settings.Database;
               }
               MongoConnection connection = connections.GetConnection(connectionKey);
               SchemaQueryBuilder builder = new SchemaQueryBuilder(connection, catalog);
               if (StringHelper.JJ(schema)) {
                     foreach (DatabaseInfo database in GetSchemaNames(catalog)) {
                           try {
                                 AddTablesForDatabase(connection, database.o(), builder, collector);
                           } catch (System.Exception ex) {
                                 // A failure for one database is logged and skipped, so the
                                 // remaining databases are still listed.
                                 connection.Log(StringHelper.sY(ex), 1);
                           }
                     }
               } else {
                     AddTablesForDatabase(connection, schema, builder, collector);
               }
         }
         private static void AddTablesForDatabase(MongoConnection connection, string database, CollectionSchemaBase schemaSource, CollectionHandle collector) {
               // Authentication happens per database, immediately before that database's tables
               // are queried.
               connection.Authenticate(database);
               collector.E(schemaSource.RunSchemaQuery(database));
         }
         private void AddViews(string catalog, string schema, CollectionHandle collector) {
               if (catalog == null) {
                     catalog = session.CZ();
               }
               if (StringHelper.JJ(schema)) {
                     schema = settings.Database;
               }
               MongoConnection connection = connections.GetConnection(connectionKey);
               // Views use ViewAwareSchemaProvider, and AddViewsForDatabase calls its
               // GetFallbackFields.
               CollectionSchemaBase provider = new ViewAwareSchemaProvider(connection, catalog);
               if (StringHelper.JJ(schema)) {
                     foreach (DatabaseInfo database in GetSchemaNames(catalog)) {
                           try {
                                 AddViewsForDatabase(database.o(), connection, provider, collector);
                           } catch (System.Exception ex) {
                                 connection.Log(StringHelper.sY(ex), 1);
                           }
                     }
               } else {
                     AddViewsForDatabase(schema, connection, provider, collector);
               }
         }
         private static void AddViewsForDatabase(string database, MongoConnection connection, CollectionSchemaBase schemaSource, CollectionHandle collector) {
               connection.Authenticate(database);
               collector.E(schemaSource.GetFallbackFields(database));
         }
         public ColumnDefinition[] GetColumns(string catalog, string schema, string table, string column) {
               if (catalog == null) {
                     catalog = session.CZ();
               }
               if (StringHelper.JJ(schema)) {
                     schema = settings.Database;
               }
               // Column lookups need a database, so when JJ holds for both the schema and the
               // configured Database, an error is thrown instead of scanning.
               if (StringHelper.JJ(schema)) {
                     throw ErrorMessages.CreateException(null, "The Database can't be empty.", new object[0]);
               }
               MongoConnection connection = connections.GetConnection(connectionKey);
               connection.Authenticate(schema);
               SchemaQueryBuilder builder = new SchemaQueryBuilder(connection, catalog);
               // ReadSampleColumns sends a schema command for this database and table and builds
               // the columns from the reply.
               return builder.ReadSampleColumns(schema, table);
         }
         public ForeignKeyInfo2[] GetIndexes(string catalog, string schema, string table) {
               return new ForeignKeyInfo2[0];
         }
         public ColumnMetadata[] GetProcedureParameters(string catalog, string schema, string procedure, int mode) {
               return new ColumnMetadata[0];
         }
         public ForeignKeyInfo[] GetTypeInfo(string catalog, string schema, string table) {
               ForeignKeyInfo[] keys = CursorFactory2.h((DataSession)session, catalog, schema, table);
               return keys;
         }
         public ColumnInfo[] GetProcedureColumns(string catalog, string schema, string procedure) {
               return new ColumnInfo[0];
         }
         public IndexInfo[] GetSuperTables(string catalog, string schema, string table) {
               return new IndexInfo[0];
         }
         public ColumnInfo[] GetSuperTypes(string catalog, string schema, string table) {
               return new ColumnInfo[0];
         }
         public IndexInfo[] GetPseudoColumns(string catalog, string schema, string table) {
               return new IndexInfo[0];
         }
         public ExecutionRequest CreateQueryExecution(QueryDescriptor query) {
               ExecutionRequest request = new MongoCommand(session, query);
               return request;
         }
         public MongoDataReader PrepareCursor(ExecutionRequest request) {
               return null;
         }
         public CommandResult BuildResultSet(ExecutionRequest request, ParameterList parameters, int maxRows) {
               QueryDescriptor query = request.OO();
               CacheEntry entry = query.b();
               QueryShape shape = entry.n() != null ? entry.n().RF() : null;
               string database;
               // The target database is shape.n() when entry.n() has a shape with a non-null n(),
               // and otherwise the configured Database, which is authenticated before the plan
               // runs.
               if (shape == null || shape.n() == null) {
                     database = settings.Database;
               } else {
                     database = shape.n();
               }
               MongoConnection connection = connections.GetConnection(connectionKey);
               connection.Authenticate(database);
               AggregateQueryPlan plan = new AggregateQueryPlan(session, connection, entry.n(), parameters);
               return plan.BuildResult();
         }
         public void TestConnection() {
               MongoConnection connection = connections.GetConnection(connectionKey);
               try {
                     // Authentication is attempted only when JJ is false for the configured
                     // Database. Otherwise the test passes without authenticating.
                     if (!StringHelper.JJ(settings.Database)) {
                           connection.Authenticate(settings.Database);
                     }
               } catch (ServerVersionException ex) {
                     string source = "executeQuery";
                     string message = "Test connection failed with error: {0}. This could be caused by incorrect credentials or an invalid Database in the connection settings.";
                     object[] args = new object[1];
                     args[0] = StringHelper.sY(ex);
                     throw ErrorMessages.CreateException(source, message, args);
               }
         }
         public void OpenConnection() {
               // This overwrites any settings taken from the cluster member in the constructor,
               // then validates the read preference.
               settings = ConnectionSettings.FromSettings(session);
               settings.ValidateReadPreference();
         }
         public void CloseConnection() {
               connections.RemoveMember(connectionKey);
         }
         public void Reset() {
         }
         public void SetAutoCommit(bool autoCommit) {
         }
         public void Commit() {
         }
         public void Rollback() {
         }
         public void Dispose() {
         }
         public void SetTimeout(int timeout) {
         }
         public void CancelRequest(ExecutionRequest request) {
         }
         public ConnectionWrapper GetWrappedConnection() {
               return null;
         }
         public int GetTransactionIsolation() {
               return 0;
         }
         public bool IsClosed() {
               return false;
         }
         /// <summary>
         /// Shared by AggregateCommandWriter and SchemaQueryBuilder, so statements sent for
         /// execution and for result schemas are serialized the same way. Its first pattern puts
         /// {0} in double quotes.
         /// </summary>
         public static IdentifierFormat identifierFormat = new IdentifierFormat("\"{0}\"", "@{0}", true, false, false, false, false);
   }
}
