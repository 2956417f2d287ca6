/*
 * Handles DROP TABLE by taking the keyspace term from the parsed query; without one, it does
 * nothing. When collections are supported, SchemaRegistry maps the table name to a bucket, scope
 * and collection. A named collection is dropped on its own. Otherwise the whole bucket is dropped,
 * but unless DeleteCollectionsWithBucket is true, the drop is refused when system:keyspaces
 * returns any row for that bucket. Without collection support, the table name is used directly as
 * the bucket to delete.
 */
namespace App.Counters {
    internal class TableDropper : CouchbaseContext, IProcedure {
        internal bool DeleteCollections = false;

        public string GetPreamble() {
            string preamble = "";
            return preamble;
        }

        public void Execute(ProcedureSession session) {
            this.Initialize(session);
            this.A("DropTable", LogLevel.N);
            ParsedQuery query = (ParsedQuery)session.fJ("query");
            KeyspaceTerm keyspace = query.q();
            if (keyspace == null) {
                return;
            }
            if (this.SupportsCollections) {
                // Read fresh on every run and false when unset, so by default a bucket with
                // keyspace rows is protected.
                this.DeleteCollections = KeywordValidator.tG(this.Settings.fR("DeleteCollectionsWithBucket"), false);
                this.DropKeyspace(keyspace.Z());
                return;
            }
            this.Settings.MU("name", keyspace.Z());
            session.bz(new DeleteBucketCommand(), this.Settings);
        }

        private void DropKeyspace(string tableName) {
            SchemaRegistry registry = new SchemaRegistry(this.IsAnalyticsService, this.Connection.hi());
            registry.RegisterFromRequest(this.Host, tableName);
            string bucket = registry.GetDataverseName(tableName);
            string scope = registry.GetScopeName(tableName);
            string collection = registry.GetCollectionName(tableName);
            // When a collection is resolved, only that collection is dropped and the bucket is
            // left in place.
            if (!KeywordValidator.ji(collection)) {
                this.Settings.MU("bucket", bucket);
                this.Settings.MU("scope", scope);
                this.Settings.MU("name", collection);
                this.Host.bz(new DeleteCollectionCommand(), this.Settings);
                return;
            }
            if (!this.DeleteCollections) {
                string keyspaceQuery = string.Concat("SELECT * FROM system:keyspaces WHERE `bucket` = ", KeywordValidator.xc(bucket, true));
                this.Settings.MU("mode", "data");
                this.Settings.MU("query", keyspaceQuery);
                this.Settings.MU("CouchbaseService", "N1QL");
                TransactionManager.AddTransactionOptions(this.Settings);
                ArgumentMap[] keyspaces = this.Host.MO(new ExecuteN1qlCommand(), this.Settings);
                // Any returned row blocks the drop, and the bucket is left untouched.
                if (keyspaces.Length > 0) {
                    throw new ComparisonException("Couchbase", "Cannot delete this table because its bucket contains non-default collections");
                }
            }
            this.Settings.MU("name", bucket);
            this.Host.bz(new DeleteBucketCommand(), this.Settings);
        }
    }
}
