/*
 * Holds built-in XML script texts, each under an upper-case file name, grouped by an upper-cased
 * provider key, and hands out per-provider views of them; it also declares an abstract DbCommand
 * base whose disposal goes through an overridable Close. The static constructor fills two static
 * maps once, before ConnectionScripts is first used: one from provider key to a KeyValueMap of
 * script name to script text, and one from provider key to a list of string-array rows. Open and
 * GetDefault build an instance whose fields point at that provider's shared objects, and
 * GetScript, HasScript, ReadValues and GetRows read through those fields. Because instances hold
 * the same objects rather than copies, a change made through one instance's map or row list is
 * seen by every other instance for that provider.
 */
using System;
using System.Collections;
using System.Data.Common;

namespace App.Counters
{
    /// <summary>
    /// A per-provider view over the static script and row tables. The constructor is private, so
    /// instances come only from Open or GetDefault, and every instance for a known provider points
    /// at the same shared map and list.
    /// </summary>
    internal class ConnectionScripts
    {
        /// <summary>
        /// Outer key is the provider name after ToUpper; the inner map goes from script file name
        /// to the full XML script text. It is filled once in the static constructor and shared by
        /// every instance Open returns for that provider.
        /// </summary>
        private static KeyValueMap<string, KeyValueMap<string, string>> scriptsByProvider;
        /// <summary>
        /// Outer key is the upper-cased provider name, matching scriptsByProvider; the list object
        /// stored here is the same one each instance's rows field points at.
        /// </summary>
        private static KeyValueMap<string, System.Collections.Generic.List<string[]>> rowsByProvider;
        /// <summary>
        /// Starts as a new, instance-owned map. Open replaces it with the shared map when the
        /// provider is known; otherwise this map stays in place, so lookups on an unknown provider
        /// find nothing instead of failing on null.
        /// </summary>
        private KeyValueMap<string, string> scripts = new KeyValueMap<string, string>();
        /// <summary>
        /// Same pattern as scripts: an instance-owned list that Open swaps for the shared provider
        /// list when the provider key exists.
        /// </summary>
        private System.Collections.Generic.List<string[]> rows = new ItemList<string[]>();
        /// <summary>
        /// Private, so a caller cannot get an instance whose fields were never matched against a
        /// provider; Open is the only way in.
        /// </summary>
        private ConnectionScripts() {
        }

        /// <summary>
        /// Runs once before any static or instance member is used, so scriptsByProvider and
        /// rowsByProvider are ready by the time Open, Exists or GetDefault read them. Both outer
        /// maps are created before InitializeRows runs, because InitializeRows writes into
        /// rowsByProvider.
        /// </summary>
        static ConnectionScripts()
        {
            scriptsByProvider = new KeyValueMap<string, KeyValueMap<string, string>>();
            rowsByProvider = new KeyValueMap<string, System.Collections.Generic.List<string[]>>();
            InitializeRows();
            // The inner map a is handed to scriptsByProvider.g before any of its own g calls, so
            // every later call below acts on the same object the outer map was given.
            KeyValueMap<string, string> a = new KeyValueMap<string, string>();
            // The provider name goes through the same culture-sensitive ToUpper that Open and
            // Exists use on their argument, so the key built here and the key a caller's name
            // produces always match for the same input.
            scriptsByProvider.g("Couchbase".ToUpper(), a);
            // Every script name here is an upper-case literal with an .RSD or .RSB suffix;
            // GetScript upper-cases its argument, so a request for "sys_connect.rsd" finds this
            // entry.
            a.g("SYS_CONNECT.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"Sys_Connect\" desc=\"This is a system table that allows you to test a connection.\"></api:info><api:call op=\"couchbaseadoTestConnection\"><api:push /></api:call></api:script>");
            a.g("SYS_DATA.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"Sys_Data\" desc=\"This is a system table that provides data from Couchbase. Normally you do not use this table directly. It is used when you access data from Couchbase tables.\"><input name=\"*\" desc=\"Input varies depending on the table.\" /></api:info><api:push op=\"couchbaseadoExecuteRequest\" input=\"_input\" /></api:script>");
            a.g("SYS_INDEXES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\"><attr name=\"IndexName\" desc=\"The name of the index.\" /><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"CatalogName\" desc=\"The name of the catalog.\" /><attr name=\"SchemaName\" desc=\"The name of the schema.\" /><attr name=\"TableName\" desc=\"The name of the table.\" /><attr name=\"IsUnique\" xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\" /><attr name=\"IsPrimary\" xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\" /><attr name=\"Type\" desc=\"The type of the column.\" /><attr name=\"SortOrder\" desc=\"The order used in the collation of the index.\" /><input name=\"TableName\" desc=\"The name of the table to list indexes for.\" /></rsb:info><rsb:push op=\"coreListIndexes\" /></rsb:script>");
            a.g("SYS_TABLECOLUMNS.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"Sys_TableColumns\" desc=\"This is a system table that provides data from Couchbase. Normally you do not use this table directly. It is used when you list columns from Couchbase.\"><input name=\"*\" desc=\"Input varies depending on the table.\" /><input name=\"TableName\" desc=\"The name of the table.\" /></api:info><api:push op=\"couchbaseadoListColumns\" input=\"_input\" /></api:script>");
            // This script branches on the request method: GET lists tables, POST sets mode to
            // statement before pushing the create-table op, and DELETE pushes the drop-table op,
            // so one script name serves three actions.
            a.g("SYS_TABLES.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"Sys_Tables\" desc=\"This is a system table that provides data from Couchbase. Normally you do not use this table directly. It is used when you list tables from Couchbase.\"><input name=\"*\" desc=\"Input varies depending on the table.\" /></api:info><api:script method=\"GET\"><api:push op=\"couchbaseadoListTables\" input=\"_input\" /></api:script><api:script method=\"POST\"><api:set attr=\"mode\" value=\"statement\" /><api:push op=\"couchbaseadoCreateTable\" /></api:script><api:script method=\"DELETE\"><api:push op=\"couchbaseadoDropTable\" /></api:script></api:script>");
            a.g("SYS_TRANSACTION.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_transaction\" description=\"This is a system table that implements transaction support.\"><input name=\"Verb\" desc=\"The transaction action to execute.\" /><input name=\"IsolationLevel\" desc=\"The isolation level to write.\" /><attr name=\"AutoCommit\" desc=\"The autocommit value to read or write.\" /></rsb:info><rsb:push op=\"couchbaseadoExecuteTransaction\" /></rsb:script>");
            // Like most .RSB entries below, this sets the operationname attribute and then calls
            // one shared execute-operation op, pushing its toout result; the operationname value
            // is the only thing that tells these operations apart, so it must stay in step with
            // the title.
            a.g("ADDDOCUMENT.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"AddDocument\" desc=\"Upsert entire JSON documents to Couchbase as-is.\"><input name=\"BucketName\" required=\"true\" desc=\"The bucket to insert the document into.\" /><input name=\"SourceTable\" desc=\"The name of the temp table containing ID and Document columns. Required if no ID is specified.\" /><input name=\"ID\" desc=\"The primary key to insert the document under. Required if no SourceTable is specified.\" /><input name=\"Document\" desc=\"The JSON text of the document to insert. Required if not SourceTable is specified.\" /><output name=\"RowsAffected\" desc=\"The number of rows successfully updated\" /></api:info><api:set attr=\"operationname\" value=\"AddDocument\" /><api:call op=\"couchbaseadoExecuteOperation\" out=\"toout\"><api:push item=\"toout\" /></api:call></api:script>");
            a.g("CREATEBUCKET.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"CreateBucket\" desc=\"Creates a new bucket in CouchBase.\"><input name=\"name\" required=\"true\" desc=\"The name of the bucket to create.\" /><input name=\"authType\" required=\"true\" desc=\"The type of authentication to use can be sasl or none.\" /><input name=\"bucketType\" required=\"true\" desc=\"The type of the bucket, can be memcached or couchbase.\" /><input name=\"evictionPolicy\" required=\"false\" desc=\"What to evict from the cache if the bucket is full, can be fullEviction or valueOnly \" /><input name=\"flushEnabled\" required=\"false\" desc=\"Enables or disables flush all support, can be 0 or 1.\" /><input name=\"parallelDBAndViewCompaction\" required=\"false\" desc=\"Enables simultaneous compactions of the database and the views, can be true or false.\" /><input name=\"proxyPort\" required=\"false\" desc=\"The proxy port, must be unused, required if authorization is not SASL.\" /><input name=\"ramQuotaMB\" required=\"true\" desc=\"The amount of RAM to allocate to the bucket, in megabytes.\" /><input name=\"replicaIndex\" required=\"false\" desc=\"Enables or disables replicate indexes, can be 1 or 0.\" /><input name=\"replicaNumber\" required=\"false\" desc=\"A number between 0 and 3, specifies number of replicas.\" /><input name=\"saslPassword\" required=\"false\" desc=\"SASL password, may be provided if the authentication type is SASL.\" /><input name=\"threadsNumber\" required=\"false\" desc=\"A number between 2 and 8, specifies number of concurrent readers/writers.\" /><input name=\"compressionMode\" required=\"false\" desc=\"Either Off (no compression), Passive (documents inserted compressed stay comressed) or Active (server can compress any document). On Couchbase Enterprise, Passive is the default.\" /><input name=\"conflictResolutionType\" required=\"false\" desc=\"How the server will resolve conflicts between cluster nodes. Either lww (timestamp-based resolution) or seqno (revision ID-based resolution). Defaults to seqno on Couchbase Enterprise.\" /><output name=\"Success\" desc=\"Whether or not the bucket was successfully created.\" /></api:info><api:set attr=\"operationname\" value=\"CreateBucket\" /><api:call op=\"couchbaseadoExecuteOperation\" out=\"toout\"><api:push item=\"toout\" /></api:call></api:script>");
            a.g("CREATECOLLECTION.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"CreateCollection\" desc=\"Creates a collection under an existing scope\"><input name=\"bucket\" required=\"true\" desc=\"The name of the bucket containing the collection.\" /><input name=\"scope\" required=\"true\" desc=\"The name of the scope containing the collection.\" /><input name=\"name\" required=\"true\" desc=\"The name of the collection to create.\" /><output name=\"Success\" xs:type=\"bool\" desc=\"Whether or not the collection was successfully created.\" /></api:info><api:set attr=\"operationname\" value=\"CreateCollection\" /><api:call op=\"couchbaseadoExecuteOperation\" out=\"toout\"><api:push item=\"toout\" /></api:call></api:script>");
            a.g("CREATESCHEMA.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"CreateSchema\" desc=\"Creates a schema definition of a table in Couchbase. Results may change depending of the value of FlattenObjects, FlattenArrays, and TypeDetectionScheme.\"><input name=\"TableName\" required=\"true\" desc=\"The name of the table.\" /><input name=\"FileName\" desc=\"The full file path and name of the schema to generate. Ex : 'C:\\\\Users\\\\User\\\\Desktop\\\\Couchbase\\\\sheet.rsd'\" /><input name=\"Overwrite\" desc=\"Will delete any existing schema file for this table.\" /><input name=\"FileStream\" streamoutput=\"true\" desc=\"Stream to write the schema to. Only used if FileName is not provided.\" /><output name=\"Result\" desc=\"Whether or not the schema was successfully built.\" /><output name=\"FileData\" desc=\"The content of the schema encoded as base64. Only returned if the FileName and FileStream are not provided.\" /></api:info><api:call op=\"couchbaseadoCreateSchema\"><api:push /></api:call></api:script>");
            a.g("CREATESCOPE.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"CreateScope\" desc=\"Creates a scope under an existing bucket\"><input name=\"bucket\" required=\"true\" desc=\"The name of the bucket containing the scope.\" /><input name=\"name\" required=\"true\" desc=\"The name of the scope to create.\" /><output name=\"Success\" xs:type=\"bool\" desc=\"Whether or not the scope was successfully created.\" /></api:info><api:set attr=\"operationname\" value=\"CreateScope\" /><api:call op=\"couchbaseadoExecuteOperation\" out=\"toout\"><api:push item=\"toout\" /></api:call></api:script>");
            a.g("CREATESEARCHINDEX.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"CreateSearchIndex\" desc=\"Creates a search index with the Search Service API in Couchbase.\"><input name=\"SearchIndexName\" required=\"true\" desc=\"The Name of the search Index.\" /><input name=\"SearchIndex\" required=\"true\" desc=\"The JSON text of the document to insert. Required if not SourceTable is specified.\" /><output name=\"Success\" desc=\"Whether or not the index was successfully created or dropped.\" /></api:info><api:set attr=\"operationname\" value=\"CreateSearchIndex\" /><api:call op=\"couchbaseadoExecuteOperation\" out=\"toout\"><api:push item=\"toout\" /></api:call></api:script>");
            // Pushes the same create-table op as the POST branch of SYS_TABLES.RSD but sets mode
            // to attrs instead of statement, so that op is reached in two modes depending on which
            // script is used.
            a.g("CREATEUSERTABLE.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"CreateUserTable\" desc=\"An internal operation used when GenerateSchemaFiles=OnCreate\"><input name=\"CreateNotExist\" desc=\"Whether an existing table is an error or not\" /><input name=\"TableName\" desc=\"The name of the table to create\" /><input name=\"ColumnNames#\" desc=\"For each column, its name\" /><input name=\"ColumnDataTypes#\" desc=\"For each column, its type\" /><input name=\"ColumnSizes#\" desc=\"For each column, its size (ignored)\" /><input name=\"ColumnScales#\" desc=\"For each column, its scale (ignored)\" /><input name=\"ColumnIsNulls#\" desc=\"For each column, whether it allows NULLs (ignored)\" /><input name=\"ColumnDefaults#\" desc=\"For each column, its default value (ignored)\" /><input name=\"Location\" desc=\"Where the schema file is generated\" /><output name=\"AffectedTables\" desc=\"The number of tables created, either 0 or 1\" /></api:info><api:set attr=\"mode\" value=\"attrs\" /><api:push op=\"couchbaseadoCreateTable\" /></api:script>");
            a.g("DELETEBUCKET.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"DeleteBucket\" desc=\"Deletes a bucket (and all its collections and scopes, where supported)\"><input name=\"name\" required=\"true\" desc=\"The name of the bucket to delete.\" /><output name=\"Success\" xs:type=\"bool\" desc=\"Whether or not the bucket was successfully deleted.\" /></api:info><api:set attr=\"operationname\" value=\"DeleteBucket\" /><api:call op=\"couchbaseadoExecuteOperation\" out=\"toout\"><api:push item=\"toout\" /></api:call></api:script>");
            a.g("DELETECOLLECTION.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"DeleteCollection\" desc=\"Deletes a collection (Couchbase 7 and up)\"><input name=\"bucket\" required=\"true\" desc=\"The name of the bucket containing the collection.\" /><input name=\"scope\" required=\"true\" desc=\"The name of the scope containing the collection.\" /><input name=\"name\" required=\"true\" desc=\"The name of the collection to delete.\" /><output name=\"Success\" xs:type=\"bool\" desc=\"Whether or not the collection was successfully deleted.\" /></api:info><api:set attr=\"operationname\" value=\"DeleteCollection\" /><api:call op=\"couchbaseadoExecuteOperation\" out=\"toout\"><api:push item=\"toout\" /></api:call></api:script>");
            a.g("DELETESCOPE.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"DeleteScope\" desc=\"Deletes a scope and all its collections (Couchbase 7 and up)\"><input name=\"bucket\" required=\"true\" desc=\"The name of the bucket containing the scope.\" /><input name=\"name\" required=\"true\" desc=\"The name of the scope to delete.\" /><output name=\"Success\" xs:type=\"bool\" desc=\"Whether or not the scope was successfully deleted.\" /></api:info><api:set attr=\"operationname\" value=\"DeleteScope\" /><api:call op=\"couchbaseadoExecuteOperation\" out=\"toout\"><api:push item=\"toout\" /></api:call></api:script>");
            a.g("EXECUTESEARCHINDEX.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"ExecuteSearchIndex\" desc=\"Execute a search on an index using the Search Service API in Couchbase.\"><input name=\"SearchIndexName\" required=\"true\" desc=\"The Name of the search Index.\" /><input name=\"QueryRequest\" required=\"true\" desc=\"The JSON text of the document to insert. Required if not SourceTable is specified.\" /><output name=\"Success\" desc=\"Whether or not the index was successfully created or dropped.\" /></api:info><api:set attr=\"operationname\" value=\"ExecuteSearchIndex\" /><api:call op=\"couchbaseadoExecuteOperation\" out=\"toout\"><api:push item=\"toout\" /></api:call></api:script>");
            a.g("FLUSHBUCKET.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"FlushBucket\" desc=\"Removes all documents from a bucket in Couchbase.\"><input name=\"name\" required=\"true\" desc=\"The name of the bucket to delete. Flush must be enabled on this bucket.\" /><output name=\"Success\" xs:type=\"bool\" desc=\"Whether or not the bucket was successfully flushed.\" /></api:info><api:set attr=\"operationname\" value=\"FlushBucket\" /><api:call op=\"couchbaseadoExecuteOperation\" out=\"toout\"><api:push item=\"toout\" /></api:call></api:script>");
            // Unlike its neighbours, this pushes the shared execute-operation op directly instead
            // of calling it with out and pushing the toout item.
            a.g("LISTINDICES.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"ListIndices\" desc=\"Lists all indices available in Couchbase\"><output name=\"id\" desc=\"The unique index ID\" /><output name=\"datastore_id\" desc=\"The server hosting the indexed bucket\" /><output name=\"namespace_id\" desc=\"The pool hosting the indexed bucket\" /><output name=\"bucket_id\" desc=\"The bucket the index applies to if the index applies to a collection (Couchbase 7 and up). NULL otherwise.\" /><output name=\"scope_id\" desc=\"The scope the index applies to if the index applies to a collection (Couchbase 7 and up). NULL otherwise.\" /><output name=\"keyspace_id\" desc=\"The collection the index applies to, if the index applis to a collection (Couchbase 7 and up). The bucket the index applies to otherwise.\" /><output name=\"index_key\" desc=\"A list of keys participating in the index\" /><output name=\"condition\" desc=\"The N1QL filter that the index applies to\" /><output name=\"is_primary\" desc=\"Whether the index is on the primary key\" /><output name=\"name\" desc=\"The name of the index\" /><output name=\"state\" desc=\"Whether the index is available\" /><output name=\"using\" desc=\"Whether the index is backed by GSI or a view\" /></api:info><api:set attr=\"operationname\" value=\"ListIndices\" /><api:push op=\"couchbaseadoExecuteOperation\" /></api:script>");
            a.g("MANAGEINDICES.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"ManageIndices\" desc=\"Creates/Drops an index in a target bucket in Couchbase.\"><input name=\"BucketName\" required=\"true\" desc=\"The target bucket to create or drop the the index from.\" /><input name=\"ScopeName\" required=\"false\" desc=\"The target scope to create or drop the index from (Couchbase 7 and up)\" /><input name=\"CollectionName\" required=\"false\" desc=\"The target collection to create or drop the index from (Couchbase 7 and up)\" /><input name=\"Action\" required=\"true\" desc=\"Specifies which action to perform on the index, can be Create or Drop.\" /><input name=\"Expressions\" required=\"false\" desc=\"A list of expressions or functions, encoded as JSON, that the index will be based off of. At least one is required if IsPrimary is set to false and the action is Create.\" /><input name=\"Name\" required=\"false\" desc=\"The name of the index to create or drop, required if IsPrimary is set to false.\" /><input name=\"IsPrimary\" required=\"false\" desc=\"Specifies wether the index should be a primary index.\" default=\"true\" /><input name=\"Filters\" required=\"false\" desc=\"A list of filters, encoded as JSON, to apply on the index.\" /><input name=\"IndexType\" required=\"false\" desc=\"The type of index to create, can be GSI or View, only used if the action is Create.\" default=\"GSI\" /><input name=\"ViewName\" required=\"false\" desc=\"Deprecated, included for compatibility only. Does nothing.\" /><input name=\"Nodes\" required=\"false\" desc=\"A list, encoded as JSON, of nodes to contain the index, must contain the port. Only used if the action is Create.\" /><input name=\"NumReplica\" required=\"false\" desc=\"How many replicas to create among the index nodes in the cluster.\" /><output name=\"Success\" desc=\"Whether or not the index was successfully created or dropped.\" /></api:info><api:set attr=\"operationname\" value=\"ManageIndices\" /><api:call op=\"couchbaseadoExecuteOperation\" out=\"toout\"><api:push item=\"toout\" /></api:call></api:script>");
            // This entry and the next two carry an ishidden attribute in their info block and push
            // core ops rather than the shared execute-operation op used by the named operations
            // above.
            a.g("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
            a.g("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>");
            a.g("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
            // Has an info block marked internal and one attribute, but no push or call, so it
            // describes a column rather than running an op.
            a.g("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>");
        }
        /// <summary>
        /// Returns the stored script text, or null when the name is null, empty or not present.
        /// Example: "sys_tables.rsd" becomes "SYS_TABLES.RSD", which matches a key set in the
        /// static constructor, so its XML is returned.
        /// </summary>
        public string GetScript(string a)
        {
            string d = null;
            if (string.IsNullOrEmpty(a)) return d;
            // Uses ToUpperInvariant while Open and Exists use the culture-sensitive ToUpper; this
            // does not matter for the plain ASCII names stored here.
            string i = a.ToUpperInvariant();
            // Only reads r after ContainsKey has confirmed the key, so a missing name leaves d as
            // null instead of going through r.
            if (scripts.ContainsKey(i)) d = scripts.r(i);
            return d;
        }
        /// <summary>
        /// Hands back the instance's list object itself, so a caller that changes it changes the
        /// list held in rowsByProvider for every instance of the same provider.
        /// </summary>
        public System.Collections.Generic.List<string[]> GetRows()
        {
            System.Collections.Generic.List<string[]> i = rows;
            return i;
        }
        /// <summary>
        /// True only when GetScript gives non-null text, so a null or empty name, or one not in the
        /// map, counts as absent.
        /// </summary>
        public bool HasScript(string a) => (GetScript(a) != null);
        /// <summary>
        /// Builds an array sized by scripts.F() and fills it in whatever order the enumerator from
        /// scripts.S() produces while UM returns true, casting each Ub result to string. The index
        /// i grows once per step, so the array is fully written only when the enumerator yields
        /// exactly F() items.
        /// </summary>
        public string[] ReadValues()
        {
            KeyEnumerator a = scripts.S();
            string[] d = new string[scripts.F()];
            int i = 0;
            while (a.UM()) d[i++] = (string)a.Ub();
            return d;
        }
        /// <summary>
        /// Opens the one provider the static constructor sets up, passing the same literal name;
        /// Open upper-cases it, so it lands on the key stored there.
        /// </summary>
        public static ConnectionScripts GetDefault()
        {
            ConnectionScripts d = Open("Couchbase");
            return d;
        }
        /// <summary>
        /// Upper-cases with ToUpper like Open, so Exists answers true exactly when Open would
        /// attach the shared tables. A null argument throws a NullReferenceException at the ToUpper
        /// call.
        /// </summary>
        public static bool Exists(string a)
        {
            string d = a.ToUpper();
            return scriptsByProvider.ContainsKey(d);
        }
        /// <summary>
        /// Never returns null: an unknown provider still yields a new instance whose own empty map
        /// and list stay in place, so GetScript gives null and GetRows gives an empty list. A null
        /// argument throws at ToUpper, as in Exists.
        /// </summary>
        public static ConnectionScripts Open(string a)
        {
            string d = a.ToUpper();
            ConnectionScripts i = new ConnectionScripts();
            // Both fields are replaced together only when the script map has the key; this relies
            // on InitializeRows having stored a row list under the same upper-cased key, since the
            // static constructor fills both for the same provider.
            if (scriptsByProvider.ContainsKey(d))
            {
                i.scripts = scriptsByProvider.r(d);
                i.rows = rowsByProvider.r(d);
            }
            return i;
        }
        /// <summary>
        /// Stores the new list under the upper-cased provider key before passing it to AddRows, so
        /// whatever AddRows puts into it shows up through rowsByProvider, because the same list
        /// object is used in both places.
        /// </summary>
        private static void InitializeRows()
        {
            System.Collections.Generic.List<string[]> a = new ItemList<string[]>();
            rowsByProvider.g("Couchbase".ToUpper(), a);
            AddRows(a);
        }

        private static void AddRows(System.Collections.Generic.List<string[]> a)
        {
        }
    }

    /// <summary>
    /// Base command type for the provider, built on DbCommand. Subclasses supply the abstract hooks
    /// below, and the sealed Dispose makes Close the one place a subclass adds its own cleanup.
    /// </summary>
    public abstract class EvdeFenCommand : DbCommand
    {
        /// <summary>
        /// Internal so other types in the assembly can read or set it; nothing in this class
        /// assigns it or closes it during Dispose.
        /// </summary>
        internal DbDataReader reader;
        /// <summary>
        /// Each concrete command must supply these four hooks; they are internal, so only types in
        /// the same assembly can call or override them.
        /// </summary>
        internal abstract IParameterSource DeriveParameters();
        internal abstract SqlParser GetSqlParser(string sql);
        internal abstract EvdeFenStatement GetEvdeFenStatement();
        internal abstract Hashtable GetContextVariables();
        /// <summary>
        /// The finalizer routes through the sealed Dispose with false, which skips Close. It catches
        /// everything so that an exception never escapes on the finalizer thread, where it would
        /// end the process.
        /// </summary>
        ~EvdeFenCommand() { try { Dispose(false); } catch { } }
        /// <summary>
        /// Close runs first on an explicit Dispose, and any exception it throws is swallowed so
        /// base.Dispose and SuppressFinalize still run. The finalizer passes false, so Close and
        /// managed cleanup are skipped there.
        /// </summary>
        protected sealed override void Dispose(bool disposing) { try { if (disposing) Close(); } catch { } base.Dispose(disposing); GC.SuppressFinalize(this); }
        /// <summary>
        /// The default does nothing, so an explicit Dispose only reaches base.Dispose. An override
        /// is called only on an explicit Dispose, not from the finalizer, and anything it throws is
        /// swallowed, so a failure there is never reported to the caller.
        /// </summary>
        protected virtual void Close() { }
    }
}
