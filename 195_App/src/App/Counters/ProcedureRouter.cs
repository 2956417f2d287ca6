/*
 * Runs administrative operations chosen by the operationname setting, matched without regard to
 * case. Execute picks a Build method, which checks the host's inputs, writes what the command
 * needs into Settings, and returns the command object. Execute then runs that command with
 * Settings. Index management, index listing and document insertion build N1QL text and go through
 * ExecuteN1qlCommand. AddDocument alone is run so that its result rows can be counted into
 * RowsAffected. SplitValues and CollectJson work as a pair: a PathSplitter calls CollectJson back
 * with this instance, filling the list that SplitValues created.
 */
using System;

namespace App.Counters {
    internal class ProcedureRouter : CouchbaseContext, IProcedure, IJsonCollector {
        /// <summary>
        /// The list being filled by the current SplitValues call. It is replaced at the start of
        /// each call, so lists returned earlier are not changed by later calls.
        /// </summary>
        private ItemList<string> collectedItems;

        public string GetPreamble() {
            string preamble = "";
            return preamble;
        }

        /// <summary>
        /// Callback made while SplitValues runs; each piece is added to the list created for that
        /// call.
        /// </summary>
        public void CollectJson(ProcedureSession session) {
            this.collectedItems.Add(session.Tc().fR("json"));
            session.Tc().fs("*");
        }

        /// <summary>
        /// Returns the allowed value as spelled in allowedValues, not as the user typed it, so
        /// callers can compare with exact strings such as "sasl" or "drop". When there is no match,
        /// the error lists every option. For example, a bad compressionMode on CreateBucket gives
        /// "CreateBucket requires compressionMode to be one of: Off, Passive, Active".
        /// </summary>
        private string ChooseOption(string settingName, string[] allowedValues) {
            string value = this.Host.YG(settingName);
            if (!KeywordValidator.ji(value)) {
                string[] options = allowedValues;
                for (int i = 0; i < options.Length; i++) {
                    string option = options[i];
                    if (KeywordValidator.tw(value, option)) {
                        return option;
                    }
                }
            }
            QueryBuilder message = new QueryBuilder();
            message.Ti(this.Host.YG("operationname"));
            message.Ti(" requires ");
            message.Ti(settingName);
            message.Ti(" to be one of: ");
            for (int j = 0; j < allowedValues.Length; j++) {
                if (j > 0) {
                    message.Ti(", ");
                }
                message.Ti(allowedValues[j]);
            }
            throw new ComparisonException("Couchbase", message.ToString());
        }

        /// <summary>
        /// Copies the host value under the same name into Settings.
        /// </summary>
        private void CopySetting(string settingName) {
            this.Settings.MU(settingName, this.Host.YG(settingName));
        }

        /// <summary>
        /// Creates a fresh list before splitting, so when there is nothing to split the result is a
        /// new empty list rather than leftovers from an earlier call.
        /// </summary>
        private ItemList<string> SplitValues(string value) {
            this.collectedItems = new ItemList<string>();
            if (!KeywordValidator.ji(value)) {
                PathSplitter splitter = new PathSplitter(this.Host);
                splitter.D(this);
                splitter.B(value, "/");
            }
            return this.collectedItems;
        }

        /// <summary>
        /// Validates the bucket options, copies them into Settings, and returns a BucketCreator,
        /// which then reads them from Settings.
        /// </summary>
        private IProcedure BuildCreateBucket() {
            this.RequireSetting("CreateBucket", "name");
            string name = this.Host.YG("name");
            string authType = this.ChooseOption("authType", new string[] { "sasl", "none" });
            string bucketType = this.ChooseOption("bucketType", new string[] { "couchbase", "memcached" });
            string ramQuota = this.Host.YG("ramQuotaMB");
            try {
                // The quota must be an integer of at least 100. "256" passes, while "64", the
                // default of -1 and any value that throws are all rejected by the check below.
                int quota = KeywordValidator.ty(ramQuota, -1);
                if (quota < 100) {
                    ramQuota = null;
                }
            }
            catch (Exception) {
                ramQuota = null;
            }
            if (ramQuota == null) {
                throw new ComparisonException("Couchbase", "CreateBucket requires RAMQuotaMB to be an integer of at least 100");
            }
            this.Settings.MU("authType", authType);
            this.Settings.MU("bucketType", bucketType);
            this.Settings.MU("name", name);
            this.Settings.MU("ramQuotaMB", ramQuota);
            // The auth type decides which extra inputs are allowed: a SASL password only with
            // sasl, and ProxyPort only with none. Supplying the other one throws.
            if (authType.Equals("sasl")) {
                if (!KeywordValidator.ji(this.Host.YG("saslPassword"))) {
                    this.Settings.MU("saslPassword", this.Host.YG("saslPassword"));
                }
                if (!KeywordValidator.ji(this.Host.YG("ProxyPort"))) {
                    throw new ComparisonException("Couchbase", "CreateBucket can only accept ProxyPort when AuthType is 'none'");
                }
            }
            else {
                string proxyPort = this.Host.YG("ProxyPort");
                if (!KeywordValidator.ji(proxyPort)) {
                    try {
                        int port = KeywordValidator.ty(proxyPort, -1);
                        // A port outside 0–65535 is replaced by null, and that null is what gets
                        // written. If an exception is thrown in this block, bucketProxyPort is not
                        // set at all.
                        if (port < 0 || port > 65535) {
                            proxyPort = null;
                        }
                        this.Settings.MU("bucketProxyPort", proxyPort);
                    }
                    catch (Exception) {
                    }
                }
                if (!KeywordValidator.ji(this.Host.YG("saslPassword"))) {
                    throw new ComparisonException("Couchbase", "CreateBucket can only accept SASLPassword when AuthType is 'sasl'");
                }
            }
            // The optional settings below are checked and stored only when given. Each passes
            // through ChooseOption, so Settings receives the canonical spelling.
            if (!KeywordValidator.ji(this.Host.YG("evictionPolicy"))) {
                this.Settings.MU("evictionPolicy", this.ChooseOption("evictionPolicy", new string[] { "fullEviction", "valueOnly" }));
            }
            if (!KeywordValidator.ji(this.Host.YG("flushEnabled"))) {
                this.Settings.MU("flushEnabled", this.ChooseOption("flushEnabled", new string[] { "0", "1" }));
            }
            if (!KeywordValidator.ji(this.Host.YG("parallelDBAndViewCompaction"))) {
                this.Settings.MU("parallelDBAndViewCompaction", this.ChooseOption("parallelDBAndViewCompaction", new string[] { "false", "true" }));
            }
            if (!KeywordValidator.ji(this.Host.YG("replicaIndex"))) {
                this.Settings.MU("replicaIndex", this.ChooseOption("replicaIndex", new string[] { "0", "1" }));
            }
            if (!KeywordValidator.ji(this.Host.YG("replicaNumber"))) {
                this.Settings.MU("replicaNumber", this.ChooseOption("replicaNumber", new string[] { "0", "1", "2", "3" }));
            }
            if (!KeywordValidator.ji(this.Host.YG("threadsNumber"))) {
                this.Settings.MU("threadsNumber", this.ChooseOption("threadsNumber", new string[] { "2", "3", "4", "5", "6", "7", "8" }));
            }
            if (!KeywordValidator.ji(this.Host.YG("compressionMode"))) {
                string compressionMode = this.ChooseOption("compressionMode", new string[] { "Off", "Passive", "Active" });
                this.Settings.MU("compressionMode", compressionMode);
            }
            if (!KeywordValidator.ji(this.Host.YG("conflictResolutionType"))) {
                string conflictResolutionType = this.ChooseOption("conflictResolutionType", new string[] { "lww", "seqno" });
                this.Settings.MU("conflictResolutionType", conflictResolutionType);
            }
            BucketCreator creator = new BucketCreator();
            return creator;
        }

        /// <summary>
        /// Scope and collection operations need SupportsCollections. The required names are checked
        /// before anything is copied, so a missing one throws with Settings untouched.
        /// </summary>
        private IProcedure BuildCreateScope() {
            if (!this.SupportsCollections) {
                throw new ComparisonException("CreateScope", "This procedure requires Couchbase 7 or later");
            }
            this.RequireSetting("CreateScope", "bucket");
            this.RequireSetting("CreateScope", "name");
            this.CopySetting("bucket");
            this.CopySetting("name");
            CreateScopeCommand command = new CreateScopeCommand();
            return command;
        }

        private IProcedure BuildCreateCollection() {
            if (!this.SupportsCollections) {
                throw new ComparisonException("CreateCollection", "This procedure requires Couchbase 7 or later");
            }
            this.RequireSetting("CreateCollection", "bucket");
            this.RequireSetting("CreateCollection", "scope");
            this.RequireSetting("CreateCollection", "name");
            this.CopySetting("bucket");
            this.CopySetting("scope");
            this.CopySetting("name");
            CreateCollectionCommand command = new CreateCollectionCommand();
            return command;
        }

        /// <summary>
        /// Needs only the bucket name, which the command reads from Settings.
        /// </summary>
        private IProcedure BuildDeleteBucket() {
            this.RequireSetting("DeleteBucket", "name");
            this.CopySetting("name");
            DeleteBucketCommand command = new DeleteBucketCommand();
            return command;
        }

        private IProcedure BuildDeleteScope() {
            if (!this.SupportsCollections) {
                throw new ComparisonException("DeleteScope", "This procedure requires Couchbase 7 or later");
            }
            this.RequireSetting("DeleteScope", "bucket");
            this.RequireSetting("DeleteScope", "name");
            this.CopySetting("bucket");
            this.CopySetting("name");
            DeleteScopeCommand command = new DeleteScopeCommand();
            return command;
        }

        private IProcedure BuildDeleteCollection() {
            if (!this.SupportsCollections) {
                throw new ComparisonException("DeleteCollection", "This procedure requires Couchbase 7 or later");
            }
            this.RequireSetting("DeleteCollection", "bucket");
            this.RequireSetting("DeleteCollection", "scope");
            this.RequireSetting("DeleteCollection", "name");
            this.CopySetting("bucket");
            this.CopySetting("scope");
            this.CopySetting("name");
            DeleteCollectionCommand command = new DeleteCollectionCommand();
            return command;
        }

        private IProcedure BuildFlushBucket() {
            this.RequireSetting("FlushBucket", "name");
            this.CopySetting("name");
            FlushBucketCommand command = new FlushBucketCommand();
            return command;
        }

        /// <summary>
        /// The index definition and its name are passed on as given, with no check of their content
        /// here.
        /// </summary>
        private IProcedure BuildCreateSearchIndex() {
            this.RequireSetting("CreateSearchIndex", "SearchIndex");
            this.RequireSetting("CreateSearchIndex", "SearchIndexName");
            this.CopySetting("SearchIndex");
            this.CopySetting("SearchIndexName");
            CreateSearchIndexCommand command = new CreateSearchIndexCommand();
            return command;
        }

        /// <summary>
        /// The query request and index name are passed on as given.
        /// </summary>
        private IProcedure BuildExecuteSearchIndex() {
            this.RequireSetting("ExecuteSearchIndex", "QueryRequest");
            this.RequireSetting("ExecuteSearchIndex", "SearchIndexName");
            this.CopySetting("QueryRequest");
            this.CopySetting("SearchIndexName");
            ExecuteSearchIndexCommand command = new ExecuteSearchIndexCommand();
            return command;
        }

        /// <summary>
        /// Builds one CREATE or DROP INDEX statement from BucketName, optional ScopeName and
        /// CollectionName, Name, Action, IsPrimary, Expressions, Filters, Nodes, NumReplica and
        /// IndexType. The statement is then run through ExecuteN1qlCommand.
        /// </summary>
        private IProcedure BuildManageIndices() {
            QueryBuilder query = new QueryBuilder();
            string bucketName = KeywordValidator.tQ(this.Host.YG("BucketName"), null);
            string scopeName = KeywordValidator.tQ(this.Host.YG("ScopeName"), null);
            string collectionName = KeywordValidator.tQ(this.Host.YG("CollectionName"), null);
            string indexName = KeywordValidator.tQ(this.Host.YG("Name"), null);
            string action = this.ChooseOption("Action", new string[] { "create", "drop" });
            // IsPrimary defaults to true and NumReplica to 0, so a bare call builds a primary
            // index.
            bool isPrimary = KeywordValidator.tG(this.Host.YG("IsPrimary"), true);
            int numReplica = KeywordValidator.ty(this.Host.YG("NumReplica"), 0);
            bool hasScope = !KeywordValidator.ji(scopeName);
            bool hasCollection = !KeywordValidator.ji(collectionName);
            if ((hasScope || hasCollection) && !this.SupportsCollections) {
                throw new ComparisonException("ManageIndices", "ScopeName and CollectionName require Couchbase 7 or later");
            }
            // Scope and collection are all-or-nothing: giving only ScopeName, or only
            // CollectionName, throws.
            if (hasScope && !hasCollection || hasCollection && !hasScope) {
                throw new ComparisonException("ManageIndices", "ScopeName and CollectionName must be provided together");
            }
            ItemList<string> expressions = this.SplitValues(this.Host.YG("Expressions"));
            ItemList<string> filters = this.SplitValues(this.Host.YG("Filters"));
            ItemList<string> nodes = this.SplitValues(this.Host.YG("Nodes"));
            string indexType = "GSI";
            if (!KeywordValidator.ji(this.Host.YG("IndexType"))) {
                indexType = this.ChooseOption("IndexType", new string[] { "GSI", "VIEW" });
            }
            if (KeywordValidator.ji(bucketName)) {
                throw new ComparisonException("Couchbase", "ManageIndices requires a BucketName");
            }
            if (!isPrimary && KeywordValidator.ji(indexName)) {
                throw new ComparisonException("Couchbase", "ManageIndices requires a Name when IsPrimary = false");
            }
            // Expressions are required only for a secondary index being created; a drop needs
            // none.
            if (!isPrimary && expressions.GetCount() == 0L && action.Equals("create")) {
                throw new ComparisonException("Couchbase", "ManageIndices requires one or more Expressions when Action = 'CREATE' and IsPrimary = false");
            }
            // The keyspace is the quoted bucket, or bucket.scope.collection with each part quoted
            // on its own.
            string keyspace = CouchbaseContext.QuoteIdentifier(bucketName);
            if (hasScope) {
                keyspace = string.Concat(keyspace, ".", CouchbaseContext.QuoteIdentifier(scopeName));
            }
            if (hasCollection) {
                keyspace = string.Concat(keyspace, ".", CouchbaseContext.QuoteIdentifier(collectionName));
            }
            // A primary index with no name is dropped by keyspace alone. A named index is
            // addressed as keyspace.name, with a "default:" prefix when a collection is part of
            // the keyspace. For bucket b, scope s, collection c and index ix this gives DROP INDEX
            // default:b.s.c.ix USING GSI, with each identifier quoted.
            if (action.Equals("drop")) {
                query.Ti("DROP");
                if (isPrimary && KeywordValidator.ji(indexName)) {
                    query.Ti(" PRIMARY INDEX ON ");
                    query.Ti(keyspace);
                }
                else if (KeywordValidator.ji(collectionName)) {
                    query.Ti(" INDEX ");
                    query.Ti(keyspace);
                    query.Ti(".");
                    query.Ti(CouchbaseContext.QuoteIdentifier(indexName));
                }
                else {
                    query.Ti(" INDEX default:");
                    query.Ti(keyspace);
                    query.Ti(".");
                    query.Ti(CouchbaseContext.QuoteIdentifier(indexName));
                }
                query.Ti(" USING ").Ti(indexType);
            }
            else if (action.Equals("create")) {
                query.Ti("CREATE");
                if (isPrimary) {
                    query.Ti(" PRIMARY");
                }
                query.Ti(" INDEX");
                // The name is written only when not null, so a primary index can be created
                // without one.
                if (indexName != null) {
                    query.Ti(" ").Ti(CouchbaseContext.QuoteIdentifier(indexName));
                }
                query.Ti(" ON ");
                query.Ti(keyspace);
                // A secondary index lists its expressions in parentheses, separated by commas, and
                // joins its filters as WHERE f1 AND f2. Expressions [a, b] with filter [x > 1]
                // give ... ON keyspace(a, b) WHERE x > 1 USING GSI.
                if (!isPrimary) {
                    bool first = true;
                    query.Ti("(");
                    StringEnumerator<string> items = expressions.GetIterator();
                    try {
                        while (items.MoveNext()) {
                            string expression = items.Current;
                            if (!first) {
                                query.Ti(", ");
                            }
                            first = false;
                            query.Ti(expression);
                        }
                    }
                    finally {
                        if (items != null) {
                            ((IDisposable)items).Dispose();
                        }
                    }
                    query.Ti(")");
                    first = true;
                    items = filters.GetIterator();
                    try {
                        while (items.MoveNext()) {
                            string filter = items.Current;
                            if (first) {
                                query.Ti(" WHERE ");
                            }
                            else {
                                query.Ti(" AND ");
                            }
                            first = false;
                            query.Ti(filter);
                        }
                    }
                    finally {
                        if (items != null) {
                            ((IDisposable)items).Dispose();
                        }
                    }
                }
                query.Ti(" USING ").Ti(indexType);
                // The WITH clause appears only for a secondary index that has replicas or nodes.
                // NumReplica 2 plus one node gives WITH {"num_replica": 2, "nodes": [node]}, with
                // a comma only when both parts are present.
                if (!isPrimary && (numReplica > 0 || nodes.GetCount() > 0L)) {
                    query.Ti(" WITH {");
                    bool hasOption = false;
                    if (numReplica > 0) {
                        hasOption = true;
                        query.Ti(string.Concat("\"num_replica\": ", numReplica));
                    }
                    if (nodes.GetCount() > 0L) {
                        if (hasOption) {
                            query.Ti(", ");
                        }
                        query.Ti("\"nodes\": [");
                        bool first = true;
                        StringEnumerator<string> nodeItems = nodes.GetIterator();
                        try {
                            while (nodeItems.MoveNext()) {
                                string node = nodeItems.Current;
                                if (!first) {
                                    query.Ti(", ");
                                }
                                first = false;
                                query.Ti(KeywordValidator.tQ(KeywordValidator.jh(node), "\"\""));
                            }
                        }
                        finally {
                            if (nodeItems != null) {
                                ((IDisposable)nodeItems).Dispose();
                            }
                        }
                        query.Ti("]");
                    }
                    query.Ti("}");
                }
            }
            // pushsuccess is set only for index management.
            this.Settings.MU("CouchbaseService", "N1QL");
            this.Settings.MU("mode", "data");
            this.Settings.MU("query", query.ToString());
            this.Settings.MU("pushsuccess", "true");
            TransactionManager.AddTransactionOptions(this.Settings);
            ExecuteN1qlCommand command = new ExecuteN1qlCommand();
            return command;
        }

        private IProcedure BuildListIndices() {
            this.Settings.MU("CouchbaseService", "N1QL");
            this.Settings.MU("mode", "data");
            // IFMISSINGORNULL and IFMISSING give every row the same columns, with defaults for
            // fields that some indexes lack. The flattening settings below keep index_key as one
            // value.
            this.Settings.MU("query", "SELECT `id`, `datastore_id`, `namespace_id`, IFMISSINGORNULL(`bucket_id`, NULL) AS `bucket_id`, IFMISSINGORNULL(`scope_id`, NULL) AS `scope_id`, `keyspace_id`, IFMISSINGORNULL(`index_key`, []) AS `index_key`, IFMISSING(`condition`, null) AS `condition`, IFMISSINGORNULL(`is_primary`, false) AS `is_primary`, `name`, `state`, `using` FROM system:indexes");
            this.Settings.MU("FlattenObjects", "false");
            this.Settings.MU("FlattenArrays", "0");
            TransactionManager.AddTransactionOptions(this.Settings);
            IProcedure command = new ExecuteN1qlCommand();
            return command;
        }

        /// <summary>
        /// Accepts either an ID with its Document, or a SourceTable, but never both; supplying
        /// neither throws. Every row becomes one (KEY, VALUE) pair in a single UPSERT statement.
        /// </summary>
        private IProcedure BuildAddDocument() {
            this.RequireSetting("AddDocument", "BucketName");
            string bucketName = KeywordValidator.tQ(this.Host.YG("BucketName"), null);
            string sourceTable = this.Host.YG("SourceTable");
            string id = this.Host.YG("ID");
            string document = this.Host.YG("Document");
            bool hasId = !KeywordValidator.ji(id);
            bool hasSource = !KeywordValidator.ji(sourceTable);
            if (!hasId && !hasSource) {
                throw new ComparisonException("Couchbase", "Either a SourceTable or ID and Document must be provided");
            }
            if (hasId && hasSource) {
                throw new ComparisonException("Couchbase", "Either a SourceTable or ID and Document must be provided, not both");
            }
            QueryBuilder query = new QueryBuilder();
            query.Ti("UPSERT INTO ");
            query.Ti(CouchbaseContext.QuoteIdentifier(bucketName));
            query.Ti("(KEY, VALUE) VALUES ");
            if (hasId) {
                query.Ti("(");
                KeywordValidator.sv(id, true, query);
                query.Ti(", ");
                query.Ti(KeywordValidator.tQ(document, "{}"));
                query.Ti(")");
            }
            else {
                // The source must pass the temp-table rule, or the "#TEMP table" error is thrown.
                if (!TempTableRules.H(sourceTable)) {
                    throw new ComparisonException("Couchbase", "Source must be a #TEMP table");
                }
                DatastoreScanner scanner = ((IDatastoreProvider)this.Connection).hG();
                TableReference sourceRef = TableReference.A(sourceTable).N();
                RowCursor rows = null;
                try {
                    // ComparisonException passes through unchanged. Any other failure opening the
                    // source is wrapped with its message and kept as the inner exception.
                    rows = scanner.t(sourceRef);
                }
                catch (ComparisonException) {
                    throw;
                }
                catch (Exception exception) {
                    throw new ComparisonException("Couchbase", KeywordValidator.Mq(exception), exception);
                }
                // Both columns are found by name, and a missing one throws before any rows are
                // read.
                int idColumn = rows.dT("ID");
                int documentColumn = rows.dT("Document");
                if (idColumn == -1) {
                    throw new ComparisonException("Couchbase", "SourceTable must contain a column called ID");
                }
                if (documentColumn == -1) {
                    throw new ComparisonException("Couchbase", "SourceTable must contain a column called Document");
                }
                bool first = true;
                while (rows.dz()) {
                    if (!first) {
                        query.Ti(", ");
                    }
                    else {
                        first = false;
                    }
                    string rowId = rows.dn(idColumn);
                    string rowDocument = rows.dn(documentColumn);
                    // A row with no ID aborts the whole operation before the statement runs, so no
                    // document from the source is written.
                    if (KeywordValidator.ji(rowId)) {
                        throw new ComparisonException("Couchbase", "SourceTable may not contain NULL ID values");
                    }
                    query.Ti("(");
                    KeywordValidator.sv(rowId, true, query);
                    query.Ti(", ");
                    query.Ti(KeywordValidator.tQ(rowDocument, "{}"));
                    query.Ti(")");
                }
                // Releasing the source table is best effort; failures here are ignored.
                try {
                    scanner.Yw(sourceRef);
                }
                catch (Exception) {
                }
            }
            // RETURNING META().id yields one result row per upserted document, and Execute counts
            // these rows as RowsAffected.
            query.Ti(" RETURNING META().id;");
            this.Settings.MU("CouchbaseService", "N1QL");
            this.Settings.MU("mode", "data");
            this.Settings.MU("query", query.ToString());
            TransactionManager.AddTransactionOptions(this.Settings);
            ExecuteN1qlCommand command = new ExecuteN1qlCommand();
            return command;
        }

        public void Execute(ProcedureSession session) {
            this.Initialize(session);
            // Lower-casing lets any capitalisation of the operation name match the lowercase
            // literals below.
            string operation = session.YG("operationname").ToLower();
            IProcedure procedure = null;
            if (operation.Equals("createbucket")) {
                this.A("CreateBucket", LogLevel.N);
                procedure = this.BuildCreateBucket();
            }
            else if (operation.Equals("createscope")) {
                this.A("CreateScope", LogLevel.N);
                procedure = this.BuildCreateScope();
            }
            else if (operation.Equals("createcollection")) {
                this.A("CreateCollection", LogLevel.N);
                procedure = this.BuildCreateCollection();
            }
            else if (operation.Equals("deletebucket")) {
                this.A("DeleteBucket", LogLevel.N);
                procedure = this.BuildDeleteBucket();
            }
            else if (operation.Equals("deletescope")) {
                this.A("DeleteScope", LogLevel.N);
                procedure = this.BuildDeleteScope();
            }
            else if (operation.Equals("deletecollection")) {
                this.A("DeleteCollection", LogLevel.N);
                procedure = this.BuildDeleteCollection();
            }
            else if (operation.Equals("flushbucket")) {
                this.A("FlushBucket", LogLevel.J);
                procedure = this.BuildFlushBucket();
            }
            else if (operation.Equals("manageindices")) {
                this.A("ManageIndices", LogLevel.N);
                procedure = this.BuildManageIndices();
            }
            else if (operation.Equals("listindices")) {
                procedure = this.BuildListIndices();
            }
            else if (operation.Equals("adddocument")) {
                this.A("AddDocument", LogLevel.M);
                procedure = this.BuildAddDocument();
            }
            else if (operation.Equals("createsearchindex")) {
                this.A("CreateSearchIndex", LogLevel.N);
                procedure = this.BuildCreateSearchIndex();
            }
            else if (!operation.Equals("executesearchindex")) {
                throw new ComparisonException("Couchbase", string.Concat("Operation ", operation, " is not supported"));
            }
            else {
                this.A("ExecuteSearchIndex", LogLevel.N);
                procedure = this.BuildExecuteSearchIndex();
            }
            // Every operation except adddocument runs through bz with the shared Settings.
            // AddDocument runs through MO, and the number of rows it returns is emitted as
            // RowsAffected.
            if (!operation.Equals("adddocument")) {
                session.bz(procedure, this.Settings);
                return;
            }
            ArgumentMap[] results = session.MO(procedure, this.Settings);
            session.ba("RowsAffected", string.Concat(results.Length));
            session.Te();
        }
    }
}
