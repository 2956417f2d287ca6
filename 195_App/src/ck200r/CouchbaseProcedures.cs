/*
 * Turns one named Couchbase administrative operation into key/value pairs passed to K.SE, plus a
 * fresh nf object that the request then runs. IB calls e with the request, lowercases
 * operationname and dispatches to one private builder. Each builder checks values obtained from
 * J.EJ, throws fD when a value or a combination is rejected, and forwards what it accepts under
 * fixed keys. Bucket, scope and collection operations mostly forward their inputs unchanged.
 * ManageIndices, ListIndices and AddDocument instead assemble a N1QL statement and set
 * CouchbaseService to N1QL.
 */
namespace ck200r {
    internal class CouchbaseProcedures : ppK, nf {
        /// <summary>
        /// Always returns an empty string. Nothing in this class calls it.
        /// </summary>
        public string IY() {
            string result = "";
            return result;
        }

        /// <summary>
        /// Returns the entry from allowed that Vb.UN pairs with the input, not the raw input, so
        /// callers always receive one of the exact spellings listed in allowed. The first match in
        /// array order wins. When Vb.hA flags the value or nothing matches, it never returns and
        /// throws fD instead.
        /// </summary>
        private string RequireOneOf(string inputName, string[] allowed) {
            string value = this.J.EJ(inputName);
            if (!Vb.hA(value)) {
                foreach (string option in allowed) {
                    if (Vb.UN(value, option)) {
                        return option;
                    }
                }
            }
            // Builds the error text from operationname, the input name and the allowed list. For
            // CreateBucket with authType it reads "CreateBucket requires authType to be one of:
            // sasl, none".
            RJI message = new RJI();
            message.DA(this.J.EJ("operationname"));
            message.DA(" requires ");
            message.DA(inputName);
            message.DA(" to be one of: ");
            for (int n = 0; n < allowed.Length; n++) {
                if (n > 0) {
                    message.DA(", ");
                }
                message.DA(allowed[n]);
            }
            throw new fD("Couchbase", message.ToString());
        }

        private void PassInput(string name) {
            K.SE(name, this.J.EJ(name));
        }

        /// <summary>
        /// Checks three required settings first: name through q, then authType and bucketType
        /// through RequireOneOf. All optional settings are handled afterwards, so a bad required
        /// value is reported before any optional one.
        /// </summary>
        private nf CreateBucket() {
            q("CreateBucket", "name");
            string name = this.J.EJ("name");
            string authType = this.RequireOneOf("authType", new string[] { "sasl", "none" });
            string bucketType = this.RequireOneOf("bucketType", new string[] { "couchbase", "memcached" });
            string ramQuota = this.J.EJ("ramQuotaMB");
            // The value is rejected with a single message in two cases: when Vb.UH returns less
            // than 100, and when Vb.UH throws. For example, 100 is accepted and 99 is not.
            try {
                if (Vb.UH(ramQuota, -1) < 100) {
                    ramQuota = null;
                }
            } catch (System.Exception) {
                ramQuota = null;
            }
            if (ramQuota == null) {
                throw new fD("Couchbase", "CreateBucket requires RAMQuotaMB to be an integer of at least 100");
            }
            // Nothing reaches K.SE until every required check above has passed. A failed
            // CreateBucket therefore forwards none of these four values.
            K.SE("authType", authType);
            K.SE("bucketType", bucketType);
            K.SE("name", name);
            K.SE("ramQuotaMB", ramQuota);
            // saslPassword and ProxyPort are tied to authType in opposite directions. With sasl, a
            // non-empty ProxyPort throws. With none, a non-empty saslPassword throws.
            if (authType.Equals("sasl")) {
                if (!Vb.hA(this.J.EJ("saslPassword"))) {
                    K.SE("saslPassword", this.J.EJ("saslPassword"));
                }
                if (!Vb.hA(this.J.EJ("ProxyPort"))) {
                    throw new fD("Couchbase", "CreateBucket can only accept ProxyPort when AuthType is 'none'");
                }
            } else {
                // The port is forwarded under the key bucketProxyPort, not ProxyPort. A value
                // within 0..65535 is passed on as given. If Vb.UH throws, the exception is
                // swallowed and bucketProxyPort is never set.
                string proxyPort = this.J.EJ("ProxyPort");
                if (!Vb.hA(proxyPort)) {
                    try {
                        int port = Vb.UH(proxyPort, -1);
                        if (port < 0 || port > 65535) {
                            proxyPort = null;
                        }
                        K.SE("bucketProxyPort", proxyPort);
                    } catch (System.Exception) {
                    }
                }
                if (!Vb.hA(this.J.EJ("saslPassword"))) {
                    throw new fD("Couchbase", "CreateBucket can only accept SASLPassword when AuthType is 'sasl'");
                }
            }
            // Every optional setting from here on follows the same pattern: the Vb.hA check runs
            // first, so RequireOneOf only sees inputs that pass it. Settings that fail that check
            // add nothing to K.
            if (!Vb.hA(this.J.EJ("evictionPolicy"))) {
                string evictionPolicy = this.RequireOneOf("evictionPolicy", new string[] { "fullEviction", "valueOnly" });
                K.SE("evictionPolicy", evictionPolicy);
            }
            if (!Vb.hA(this.J.EJ("flushEnabled"))) {
                string flushEnabled = this.RequireOneOf("flushEnabled", new string[] { "0", "1" });
                K.SE("flushEnabled", flushEnabled);
            }
            if (!Vb.hA(this.J.EJ("parallelDBAndViewCompaction"))) {
                string parallelCompaction = this.RequireOneOf("parallelDBAndViewCompaction", new string[] { "false", "true" });
                K.SE("parallelDBAndViewCompaction", parallelCompaction);
            }
            if (!Vb.hA(this.J.EJ("replicaIndex"))) {
                string replicaIndex = this.RequireOneOf("replicaIndex", new string[] { "0", "1" });
                K.SE("replicaIndex", replicaIndex);
            }
            if (!Vb.hA(this.J.EJ("replicaNumber"))) {
                string replicaNumber = this.RequireOneOf("replicaNumber", new string[] { "0", "1", "2", "3" });
                K.SE("replicaNumber", replicaNumber);
            }
            if (!Vb.hA(this.J.EJ("threadsNumber"))) {
                string threadsNumber = this.RequireOneOf("threadsNumber", new string[] { "2", "3", "4", "5", "6", "7", "8" });
                K.SE("threadsNumber", threadsNumber);
            }
            if (!Vb.hA(this.J.EJ("compressionMode"))) {
                string compressionMode = this.RequireOneOf("compressionMode", new string[] { "Off", "Passive", "Active" });
                K.SE("compressionMode", compressionMode);
            }
            if (!Vb.hA(this.J.EJ("conflictResolutionType"))) {
                string conflictResolution = this.RequireOneOf("conflictResolutionType", new string[] { "lww", "seqno" });
                K.SE("conflictResolutionType", conflictResolution);
            }
            return new pfD();
        }

        /// <summary>
        /// The dft check comes before the q checks. When dft is false, the version message is
        /// raised even if bucket or name are also at fault.
        /// </summary>
        private nf CreateScope() {
            if (!dft) {
                throw new fD("CreateScope", "This procedure requires Couchbase 7 or later");
            }
            q("CreateScope", "bucket");
            q("CreateScope", "name");
            PassInput("bucket");
            PassInput("name");
            return new pfM();
        }

        /// <summary>
        /// Same pattern as CreateScope, with scope added between bucket and name.
        /// </summary>
        private nf CreateCollection() {
            if (!dft) {
                throw new fD("CreateCollection", "This procedure requires Couchbase 7 or later");
            }
            q("CreateCollection", "bucket");
            q("CreateCollection", "scope");
            q("CreateCollection", "name");
            PassInput("bucket");
            PassInput("scope");
            PassInput("name");
            return new pfX();
        }

        /// <summary>
        /// Needs no dft check, unlike the scope and collection procedures, and forwards only name.
        /// </summary>
        private nf DeleteBucket() {
            q("DeleteBucket", "name");
            PassInput("name");
            return new pfO();
        }

        /// <summary>
        /// Mirrors CreateScope but returns pfI.
        /// </summary>
        private nf DeleteScope() {
            if (!dft) {
                throw new fD("DeleteScope", "This procedure requires Couchbase 7 or later");
            }
            q("DeleteScope", "bucket");
            q("DeleteScope", "name");
            PassInput("bucket");
            PassInput("name");
            return new pfI();
        }

        /// <summary>
        /// Mirrors CreateCollection but returns pft.
        /// </summary>
        private nf DeleteCollection() {
            if (!dft) {
                throw new fD("DeleteCollection", "This procedure requires Couchbase 7 or later");
            }
            q("DeleteCollection", "bucket");
            q("DeleteCollection", "scope");
            q("DeleteCollection", "name");
            PassInput("bucket");
            PassInput("scope");
            PassInput("name");
            return new pft();
        }

        /// <summary>
        /// Forwards only name. Unlike the other bucket procedures, IB passes nL.E rather than nL.V
        /// to g before calling it.
        /// </summary>
        private nf FlushBucket() {
            q("FlushBucket", "name");
            PassInput("name");
            return new pfK();
        }

        /// <summary>
        /// Builds one CREATE or DROP INDEX statement and sends it as a N1QL data query with
        /// pushsuccess set. Checks run in this order: Action, the dft check for scope or
        /// collection, scope and collection pairing, IndexType, BucketName, Name, and finally
        /// Expression.
        /// </summary>
        private nf ManageIndices() {
            RJI query = new RJI();
            hab<string> expressions = new hab<string>();
            hab<string> filters = new hab<string>();
            hab<string> nodes = new hab<string>();
            string bucketName = Vb.Ue(this.J.EJ("BucketName"), null);
            string scopeName = Vb.Ue(this.J.EJ("ScopeName"), null);
            string collectionName = Vb.Ue(this.J.EJ("CollectionName"), null);
            string indexName = Vb.Ue(this.J.EJ("Name"), null);
            // Action must be create or drop. The branches below compare against these exact
            // returned spellings.
            string action = this.RequireOneOf("Action", new string[] { "create", "drop" });
            bool isPrimary = Vb.UM(this.J.EJ("IsPrimary"), true);
            int numReplica = Vb.UH(this.J.EJ("NumReplica"), 0);
            bool hasScope = !Vb.hA(scopeName);
            bool hasCollection = !Vb.hA(collectionName);
            // Supplying either ScopeName or CollectionName triggers the dft check before the
            // pairing check below runs.
            if ((hasScope || hasCollection) && !dft) {
                throw new fD("ManageIndices", "ScopeName and CollectionName require Couchbase 7 or later");
            }
            // Scope and collection must come as a pair, so the keyspace is either bucket alone or
            // bucket.scope.collection. It is never bucket.scope.
            if (hasScope != hasCollection) {
                throw new fD("ManageIndices", "ScopeName and CollectionName must be provided together");
            }
            // Each multi-valued input is copied in index order. Expression and Filter values later
            // go into the statement unchanged, while Nodes values go through Vb.pd.
            for (int n = 0; n < this.J.EU("Expression"); n++) {
                expressions.Add(Vb.Ue(this.J.GT("Expression", n), null));
            }
            for (int n = 0; n < this.J.EU("Filter"); n++) {
                filters.Add(Vb.Ue(this.J.GT("Filter", n), null));
            }
            for (int n = 0; n < this.J.EU("Nodes"); n++) {
                nodes.Add(Vb.Ue(this.J.GT("Nodes", n), null));
            }
            // Defaults to GSI. RequireOneOf only runs when IndexType is supplied.
            string indexType = "GSI";
            if (!Vb.hA(this.J.EJ("IndexType"))) {
                indexType = this.RequireOneOf("IndexType", new string[] { "GSI", "VIEW" });
            }
            if (Vb.hA(bucketName)) {
                throw new fD("Couchbase", "ManageIndices requires a BucketName");
            }
            if (!isPrimary && Vb.hA(indexName)) {
                throw new fD("Couchbase", "ManageIndices requires a Name when IsPrimary = false");
            }
            // Dropping a secondary index needs only a Name. Creating one also needs at least one
            // Expression.
            if (!isPrimary && expressions.QX() == 0 && action.Equals("create")) {
                throw new fD("Couchbase", "ManageIndices requires an Expression when Action = 'CREATE' and IsPrimary = false");
            }
            // The keyspace is W(bucket), optionally followed by "." + W(scope) + "." +
            // W(collection). For bucket b, scope s and collection c this gives W(b).W(s).W(c).
            string keyspace = ppK.W(bucketName);
            if (hasScope) {
                keyspace = keyspace + "." + ppK.W(scopeName);
            }
            if (hasCollection) {
                keyspace = keyspace + "." + ppK.W(collectionName);
            }
            if (action.Equals("drop")) {
                query.DA("DROP");
                // There are three shapes. With IsPrimary true and no Name: DROP PRIMARY INDEX ON
                // keyspace. Without a collection: DROP INDEX keyspace.W(Name). With a collection:
                // DROP INDEX default:keyspace.W(Name). Each ends with USING plus the index type.
                if (isPrimary && Vb.hA(indexName)) {
                    query.DA(" PRIMARY INDEX ON ");
                    query.DA(keyspace);
                } else if (Vb.hA(collectionName)) {
                    query.DA(" INDEX ");
                    query.DA(keyspace);
                    query.DA(".");
                    query.DA(ppK.W(indexName));
                } else {
                    query.DA(" INDEX default:");
                    query.DA(keyspace);
                    query.DA(".");
                    query.DA(ppK.W(indexName));
                }
                query.DA(" USING ").DA(indexType);
            } else if (action.Equals("create")) {
                // Produces CREATE [PRIMARY] INDEX [W(Name)] ON keyspace, then the key list and
                // filters for non-primary indexes, then USING type. A primary index may omit its
                // name here, because only a null indexName skips it.
                query.DA("CREATE");
                if (isPrimary) {
                    query.DA(" PRIMARY");
                }
                query.DA(" INDEX");
                if (indexName != null) {
                    query.DA(" ").DA(ppK.W(indexName));
                }
                query.DA(" ON ");
                query.DA(keyspace);
                // Expressions are joined with ", " inside parentheses. For example, a and b give
                // (a, b).
                if (!isPrimary) {
                    bool first = true;
                    query.DA("(");
                    using (RJh<string> expressionEnumerator = expressions.b()) {
                        while (expressionEnumerator.MoveNext()) {
                            string expression = expressionEnumerator.Current;
                            if (!first) {
                                query.DA(", ");
                            }
                            first = false;
                            query.DA(expression);
                        }
                    }
                    query.DA(")");
                    // first is reset so the first filter opens with WHERE and later ones join with
                    // AND. For example, x and y give WHERE x AND y. With no filters, no WHERE is
                    // added.
                    first = true;
                    using (RJh<string> filterEnumerator = filters.b()) {
                        while (filterEnumerator.MoveNext()) {
                            string filter = filterEnumerator.Current;
                            if (first) {
                                query.DA(" WHERE ");
                            } else {
                                query.DA(" AND ");
                            }
                            first = false;
                            query.DA(filter);
                        }
                    }
                }
                query.DA(" USING ").DA(indexType);
                // The WITH object is added only for non-primary indexes that have a positive
                // NumReplica or at least one node. For example, NumReplica 2 with nodes n1 and n2
                // gives WITH {"num_replica": 2, "nodes": [Vb.pd(n1), Vb.pd(n2)]}.
                if (!isPrimary && (numReplica > 0 || nodes.QX() > 0)) {
                    query.DA(" WITH {");
                    bool hasReplica = false;
                    if (numReplica > 0) {
                        hasReplica = true;
                        query.DA("\"num_replica\": " + numReplica);
                    }
                    if (nodes.QX() > 0) {
                        if (hasReplica) {
                            query.DA(", ");
                        }
                        query.DA("\"nodes\": [");
                        bool first = true;
                        using (RJh<string> nodeEnumerator = nodes.b()) {
                            while (nodeEnumerator.MoveNext()) {
                                string node = nodeEnumerator.Current;
                                if (!first) {
                                    query.DA(", ");
                                }
                                first = false;
                                query.DA(Vb.pd(node));
                            }
                        }
                        query.DA("]");
                    }
                    query.DA("}");
                }
            }
            // These keys are set only after the whole statement is built, so a validation failure
            // leaves K without a query.
            K.SE("CouchbaseService", "N1QL");
            K.SE("mode", "data");
            K.SE("query", query.ToString());
            K.SE("pushsuccess", "true");
            return new pfu();
        }

        /// <summary>
        /// Needs no inputs. It always sends the same N1QL query over system:indexes.
        /// </summary>
        private nf ListIndices() {
            K.SE("CouchbaseService", "N1QL");
            K.SE("mode", "data");
            // IFMISSINGORNULL and IFMISSING give every row the same columns. A missing bucket_id,
            // scope_id or condition comes back as NULL, a missing index_key as [], and a missing
            // is_primary as false.
            K.SE("query", "SELECT `id`, `datastore_id`, `namespace_id`, IFMISSINGORNULL(`bucket_id`, NULL) AS `bucket_id`, IFMISSINGORNULL(`scope_id`, NULL) AS `scope_id`, `keyspace_id`, IFMISSINGORNULL(`index_key`, []) AS `index_key`, IFMISSING(`condition`, null) AS `condition`, IFMISSINGORNULL(`is_primary`, false) AS `is_primary`, `name`, `state`, `using` FROM system:indexes");
            K.SE("FlattenObjects", "false");
            K.SE("FlattenArrays", "0");
            return new pfu();
        }

        /// <summary>
        /// Builds a single UPSERT that writes every ID/Document pair in one statement. Each ID goes
        /// through Vb.pd, while each Document is inserted exactly as given.
        /// </summary>
        private nf AddDocument() {
            q("AddDocument", "BucketName");
            string bucketName = Vb.Ue(this.J.EJ("BucketName"), null);
            int count = this.J.EU("ID");
            // IDs and Documents are paired by position, so their counts must match before any pair
            // is read.
            if (count != this.J.EU("Document")) {
                throw new fD("Couchbase", "ID and Document inputs must have the same number of values");
            }
            RJI query = new RJI();
            query.DA("UPSERT INTO ");
            query.DA(ppK.W(bucketName));
            query.DA("(KEY, VALUE) VALUES ");
            // For two pairs the statement becomes UPSERT INTO W(bucket)(KEY, VALUE) VALUES
            // (Vb.pd(id1), doc1), (Vb.pd(id2), doc2) RETURNING META().id;. A pair that fails a
            // check throws before any settings are passed to K.
            for (int n = 0; n < count; n++) {
                string id = this.J.GT("ID", n);
                string document = this.J.GT("Document", n);
                if (Vb.hA(id)) {
                    throw new fD("Couchbase", "AddDocument requires an ID");
                }
                if (Vb.hA(document)) {
                    throw new fD("Couchbase", "AddDocument requires a Document");
                }
                if (n > 0) {
                    query.DA(", ");
                }
                query.DA("(");
                query.DA(Vb.pd(id));
                query.DA(", ");
                query.DA(document);
                query.DA(")");
            }
            // The RETURNING clause produces the rows that IB counts for RowsAffected.
            query.DA(" RETURNING META().id;");
            K.SE("CouchbaseService", "N1QL");
            K.SE("mode", "data");
            K.SE("query", query.ToString());
            return new pfu();
        }

        /// <summary>
        /// Runs e with the request first, then picks a builder, then executes the returned nf
        /// together with K. Every builder except ListIndices is preceded by a g call that names it.
        /// </summary>
        public void IB(ROO request) {
            this.e(request);
            nf procedure;
            // Lowercasing makes the operation name case-insensitive, so CreateBucket and
            // createbucket both match. An unrecognised name throws fD and nothing is executed.
            string operation = request.EJ("operationname").ToLower();
            if (operation.Equals("createbucket")) {
                g("CreateBucket", nL.V);
                procedure = CreateBucket();
            } else if (operation.Equals("createscope")) {
                g("CreateScope", nL.V);
                procedure = CreateScope();
            } else if (operation.Equals("createcollection")) {
                g("CreateCollection", nL.V);
                procedure = CreateCollection();
            } else if (operation.Equals("deletebucket")) {
                g("DeleteBucket", nL.V);
                procedure = DeleteBucket();
            } else if (operation.Equals("deletescope")) {
                g("DeleteScope", nL.V);
                procedure = DeleteScope();
            } else if (operation.Equals("deletecollection")) {
                g("DeleteCollection", nL.V);
                procedure = DeleteCollection();
            } else if (operation.Equals("flushbucket")) {
                g("FlushBucket", nL.E);
                procedure = FlushBucket();
            } else if (operation.Equals("manageindices")) {
                g("ManageIndices", nL.V);
                procedure = ManageIndices();
            } else if (operation.Equals("listindices")) {
                procedure = ListIndices();
            } else if (operation.Equals("adddocument")) {
                g("AddDocument", nL.h);
                procedure = AddDocument();
            } else {
                throw new fD("Couchbase", "Operation " + operation + " is not supported");
            }
            // AddDocument runs through GK and reports the number of returned rows as RowsAffected
            // before calling DT. Every other operation goes through GF instead.
            if (operation.Equals("adddocument")) {
                RIJ[] rows = request.GK(procedure, K);
                request.GX("RowsAffected", rows.Length.ToString());
                request.DT();
            } else {
                request.GF(procedure, K);
            }
        }

        public CouchbaseProcedures() {
        }
    }
}
