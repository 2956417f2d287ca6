/*
 * Creates a keyspace in steps: the bucket, then a scope and collection when a collection name was
 * given, then a primary index on the result. Each create treats an "already exists" error as
 * success but leaves its created flag false. Rollback can therefore drop only what this instance
 * made. All steps write their keys into the one shared options map before calling the session, so
 * a later step overwrites keys such as "name" set by an earlier one. The second constructor
 * targets a bare bucket and also lets an existing index be accepted.
 */
using System;
using System.Threading;

namespace App.Counters {
    internal sealed class KeyspaceProvisioner {
        private ProcedureSession session;
        /// <summary>
        /// Shared and changed in place by every step, so call order decides which values are in it
        /// when each command runs.
        /// </summary>
        private ArgumentMap options;
        private bool ifNotExists;
        private string bucketName;
        private string scopeName;
        private string collectionName;
        private bool ignoreExistingIndex = false;
        /// <summary>
        /// Set only after the matching command returns without an exception; Rollback reads these
        /// flags.
        /// </summary>
        private bool createdBucket = false;
        private bool createdScope = false;
        private bool createdCollection = false;

        public KeyspaceProvisioner(ProcedureSession session, ArgumentMap options, string bucket, string scope, string collection, bool ifNotExists) {
            this.session = session;
            this.options = options;
            this.bucketName = bucket;
            this.scopeName = scope;
            this.collectionName = collection;
            this.ifNotExists = ifNotExists;
        }

        /// <summary>
        /// Bucket-only form: with scope and collection left null, Provision skips those steps and
        /// the index is built on the bucket alone.
        /// </summary>
        public KeyspaceProvisioner(ProcedureSession session, ArgumentMap options, string bucket, bool ignoreExistingIndex, bool ifNotExists) {
            this.session = session;
            this.options = options;
            this.bucketName = bucket;
            this.scopeName = null;
            this.collectionName = null;
            this.ignoreExistingIndex = ignoreExistingIndex;
            this.ifNotExists = ifNotExists;
        }

        private void CreateBucket() {
            try {
                this.options.MU("name", this.bucketName);
                this.options.MU("authType", "NONE");
                this.options.MU("bucketType", "couchbase");
                // The RAM quota comes from the CreateTableRamQuota setting already in the same
                // map.
                this.options.MU("ramQuotaMB", this.options.fR("CreateTableRamQuota"));
                this.session.bz(new BucketCreator(), this.options);
                this.createdBucket = true;
            }
            catch (ComparisonException e) {
                string message = KeywordValidator.Mq(e);
                bool exists = message.Contains("already exists");
                if (!exists) {
                    throw;
                }
            }
        }

        private void DropBucket() {
            this.options.MU("name", this.bucketName);
            this.session.bz(new DeleteBucketCommand(), this.options);
        }

        private void CreateScope() {
            try {
                this.options.MU("bucket", this.bucketName);
                this.options.MU("name", this.scopeName);
                this.session.bz(new CreateScopeCommand(), this.options);
                this.createdScope = true;
            }
            catch (ComparisonException e) {
                string message = KeywordValidator.Mq(e);
                bool exists = message.Contains("already exists");
                if (!exists) {
                    throw;
                }
            }
        }

        private void DropScope() {
            this.options.MU("bucket", this.bucketName);
            this.options.MU("name", this.scopeName);
            this.session.bz(new DeleteScopeCommand(), this.options);
        }

        private void CreateCollection() {
            try {
                this.options.MU("bucket", this.bucketName);
                this.options.MU("scope", this.scopeName);
                this.options.MU("name", this.collectionName);
                this.session.bz(new CreateCollectionCommand(), this.options);
                this.createdCollection = true;
            }
            catch (ComparisonException e) {
                string message = KeywordValidator.Mq(e);
                bool exists = message.Contains("already exists");
                if (!exists) {
                    throw;
                }
            }
        }

        private void DropCollection() {
            this.options.MU("bucket", this.bucketName);
            this.options.MU("scope", this.scopeName);
            this.options.MU("name", this.collectionName);
            this.session.bz(new DeleteCollectionCommand(), this.options);
        }

        private void CreatePrimaryIndex() {
            this.options.MU("operationname", "ManageIndices");
            this.options.MU("BucketName", this.bucketName);
            if (this.scopeName != null) {
                this.options.MU("ScopeName", this.scopeName);
            }
            if (this.collectionName != null) {
                this.options.MU("CollectionName", this.collectionName);
            }
            this.options.MU("Action", "create");
            this.options.MU("IsPrimary", "true");
            this.options.MU("name", "");
            // The pause between index attempts defaults to 5000 ms.
            int delay = KeywordValidator.ty(this.options.fR("CreateTableSynchronizeDelay"), 5000);
            int attempts = 5;
            // Up to 5 attempts. Each of the first four failures sleeps and retries whatever the
            // message, so the worst wait is 4 × 5000 = 20 s. On the fifth failure, "already
            // exists" counts as success when ifNotExists or ignoreExistingIndex is set. A
            // "Keyspace not found" message falls through to the synchronize error below, and
            // anything else is rethrown.
            for (int attempt = 0; attempt < attempts; attempt++) {
                try {
                    this.session.bz(new ProcedureRouter(), this.options);
                    return;
                }
                catch (ComparisonException ex) {
                    if (attempt < attempts - 1) {
                        Thread.Sleep(delay);
                        continue;
                    }
                    string message = KeywordValidator.Mq(ex);
                    if ((this.ifNotExists || this.ignoreExistingIndex) && message.Contains("already exists")) {
                        return;
                    }
                    if (!message.Contains("Keyspace not found in CB datastore")) {
                        throw;
                    }
                }
            }
            // Reached only when the final attempt failed with the keyspace-not-found message and
            // was not accepted as an existing index.
            throw new ComparisonException("Couchbase", "Could not create index for " + CouchbaseContext.QuoteIdentifier(this.bucketName) + (this.scopeName != null ? "." + CouchbaseContext.QuoteIdentifier(this.scopeName) : "") + (this.collectionName != null ? "." + CouchbaseContext.QuoteIdentifier(this.collectionName) : "") + ". Indexer did not synchronize bucket within retry interval.");
        }

        /// <summary>
        /// Order matters: a scope needs its bucket and a collection needs its scope, and the index
        /// needs the finished keyspace.
        /// </summary>
        public void Provision() {
            this.CreateBucket();
            if (this.collectionName != null) {
                this.CreateScope();
                this.CreateCollection();
            }
            this.CreatePrimaryIndex();
        }

        /// <summary>
        /// With a collection target, only the outermost object this instance created is dropped,
        /// since dropping a bucket or scope removes what it contains. In both branches, drop
        /// failures are ignored so that rollback never throws ComparisonException.
        /// </summary>
        public void Rollback() {
            if (this.collectionName != null) {
                try {
                    if (this.createdBucket) {
                        this.DropBucket();
                    }
                    else if (this.createdScope) {
                        this.DropScope();
                    }
                    else if (this.createdCollection) {
                        this.DropCollection();
                        return;
                    }
                    return;
                }
                catch (ComparisonException) {
                    return;
                }
            }
            // In the bucket-only form, the bucket is the only thing that could have been created.
            try {
                if (this.createdBucket) {
                    this.DropBucket();
                }
            }
            catch (ComparisonException) {
            }
        }
    }
}
