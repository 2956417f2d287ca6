/*
 * Wraps the inner provider with server selection and retry. The constructor reads the Server
 * setting and takes one of three paths: it turns a comma-separated list into a rotation, resolves
 * a cloud address to one query node through DnsSrvLookup and a KvSession bootstrap, or leaves a
 * single server alone. Setup failures are kept in initError and thrown by every overridden call
 * rather than by the constructor. GetTables, GetColumns and ExecuteQuery share the rotation state
 * in lastGoodServer and currentServer: in list mode, a tolerable failure makes them walk the other
 * servers once, testing each with EnsureOpen before retrying.
 */
using System;
using System.Threading;

namespace App.Counters
{
    class FailoverConnection :
        DataProviderBase
    {
        ConnectionSettings2 settings;
        bool isAnalytics;
        bool allowJsonParameters;
        bool validateJsonParameters;
        /// <summary>
        /// True when the Server setting contains a comma. Only then do failures start the failover
        /// loop; otherwise they are rethrown unchanged.
        /// </summary>
        bool hasMultipleServers;
        String[] servers;
        /// <summary>
        /// Index of the last server that completed a call. The failover loop stops when rotation
        /// comes back to it, so that server is not retried within the same call.
        /// </summary>
        int lastGoodServer;
        /// <summary>
        /// Index of the server currently being addressed; every wrapped error message names
        /// servers[currentServer].
        /// </summary>
        int currentServer;
        /// <summary>
        /// Message from the latest tolerable failure in TryConnectionTest, copied into the combined
        /// error text.
        /// </summary>
        String lastTestError;
        /// <summary>
        /// Setup failure held back from the constructor; while it is non-null, every overridden
        /// call throws it first.
        /// </summary>
        System.Exception initError;

        public FailoverConnection(ConnectionSettings2 settings, IDataProvider inner)
            : base(settings, inner)
        {
            this.settings = settings;

            initError = null;

            String server = StringHelper.tQ(settings.hi("Server"), "");
            try
            {
                allowJsonParameters = StringHelper.tG(settings.hi("AllowJSONParameters"), false);
                validateJsonParameters = StringHelper.tG(settings.hi("ValidateJSONParameters"), false);
                isAnalytics = StringHelper.tw(settings.hi("CouchbaseService"), "Analytics");

                // A single comma is enough to switch to list mode, e.g. "hostA,hostB" takes this
                // path while "hostA" does not.
                hasMultipleServers = server.Contains(",");
                bool cloud = StringHelper.tw(settings.hi("ConnectionMode"), "cloud");

                // Cloud mode resolves exactly one address, so a list is recorded as an error
                // instead of being thrown here.
                if(cloud && hasMultipleServers)
                {
                    initError = new CouchbaseException("Couchbase", "Multiple servers cannot be used with Cloud connections");
                }
                else if(hasMultipleServers)
                {
                    servers = StringHelper.xJ(server, ',');
                    // Both indexes start at 0, so the first tolerable failure moves the rotation
                    // to 1 and the loop runs until it wraps back to 0.
                    lastGoodServer = 0;
                    currentServer = 0;
                    settings.Pa("_activeServer", servers[0]);
                }
                else if(cloud)
                {
                    try
                    {
                        // Resolution failures are wrapped with a cloud-specific message and kept
                        // in initError rather than thrown.
                        ResolveCloudServer(server);
                    }
                    catch(System.Exception e2)
                    {
                        initError = new CouchbaseException("Couchbase", "Failed to get cloud connection: " + StringHelper.Mq(e2), e2);
                    }
                }
            }
            catch(System.Exception e3)
            {
                // Any other exception raised while reading settings is stored as-is.
                initError = e3;
            }

            // The setup error is logged at construction time when a logger is configured; it is
            // thrown later, on first use.
            if(!(initError == null))
            {
                ILogger log = this.settings.hi();
                if (!(log == null))
                {
                    log.Ol(1, LogCategory.k, initError);
                }
            }
        }

        private void ResolveCloudServer(string address)
        {
            bool ssl = StringHelper.tG(this.settings.hi("UseSSL"), false);
            if(address.StartsWith("https://"))
            {
                address = FamilyRules.r(address, 8);
                ssl = true;
            }
            else if(address.StartsWith("http://"))
            {
                address = FamilyRules.r(address, 7);
            }

            String dns = this.settings.hi("DNSServer");
            if(StringHelper.ji(dns))
            {
                throw new CouchbaseException("Couchbase", "A DNSServer must be provided when making a Cloud connection");
            }
            ItemList<string> bootstrap = null;
            try
            {
                bootstrap = DnsSrvLookup.LookupSrv(this.settings.hi(), address, ssl, dns);
            }
            catch(System.Exception e)
            {
                // Lookup failures are rethrown with the original exception kept as the inner
                // exception.
                throw new CouchbaseException("Couchbase", StringHelper.Mq(e), e);
            }

            // An empty bootstrap list ends resolution at once with its own message, before any
            // session is opened.
            if(bootstrap.GetCount() == 0)
            {
                throw new CouchbaseException("Couchbase", "Could not find any cloud nodes. Please check your Server setting.");
            }

            // query cloud services from each server in bootstrap
            string activeServer = null;
            string activePort = null;

            String pw = ((ConnectionHandle)(object)this.settings).FK();
            ILogger log = this.settings.hi();
            // Reason to report if no bootstrap node yields a query node. It is cleared once a
            // node's Open succeeds, so a later failure is reported for that node. A failed Open
            // keeps any reason already recorded and only sets one when none exists.
            System.Exception why = null;

            ItemEnumerator<string> bootstrapNodes = bootstrap.GetIterator();
            try
            {
                while(bootstrapNodes.MoveNext())
                {
                    string server = bootstrapNodes.Current;
                    KvSession cloudInfo = null;
                    if(!(log == null))
                    {
                        log.w(2, LogCategory.k, "Resolving services from bootstrap node {0}", server);
                    }
                    // bootstrapHostPort[0] is opened as the host, and bootstrapHostPort[1]
                    // supplies the port through StringHelper.ty.
                    string[] bootstrapHostPort = StringHelper.xJ(server, ':');
                    try
                    {
                        cloudInfo = new KvSession(pw, log);
                        cloudInfo.Open(bootstrapHostPort[0], StringHelper.ty(bootstrapHostPort[1], -1), ssl, this.settings);
                        why = null;
                        cloudInfo.Authenticate(this.settings);
                        ItemList<ClusterNode> cloudServices = cloudInfo.FetchClusterNodes();
                        // once the cloud nodes have identified their services
                        // return the server/port of one of the nodes that can get queries
                        // to and we are done
                        string[] getQueryNode = SelectQueryNode(cloudServices, ssl);
                        // The session is told to quit before the result is checked. The finally
                        // block closes it whether or not a node was found.
                        cloudInfo.Quit();
                        if(!(getQueryNode == null))
                        {
                            activeServer = getQueryNode[0];
                            activePort = getQueryNode[1];
                            // The first node offering the service wins, and the remaining
                            // bootstrap entries are never contacted.
                            break;
                        }
                        else
                        {
                            why = new CouchbaseException("Couchbase", "Could not find any nodes configured for " + (isAnalytics ? "Analytics" : "N1QL"));
                        }
                    }
                    catch(System.Exception e)
                    {
                        if(!(log == null))
                        {
                            log.Ol(1, LogCategory.k, e);
                        }
                        if(why == null)
                        {
                            why = e;
                        }
                    }
                    finally
                    {
                        if(!(cloudInfo == null))
                        {
                            cloudInfo.Close();
                        }
                    }
                }
            }
            finally
            {
                if(!(bootstrapNodes == null))
                {
                    ((IDisposable)bootstrapNodes).Dispose();
                }
            }
            if(!(StringHelper.ji(activeServer)))
            {
                string protocol = ssl ? "https://" : "http://";
                if(!(log == null))
                {
                    log.w(2, LogCategory.k, "Selected active server {0}{1}:{2}", protocol, activeServer, activePort);
                }
                this.settings.Pa("_activeServer", protocol + activeServer);
                this.settings.Pa("_activePort", activePort);
            }
            else
            {
                // we checked every server in the bootstrap list
                // and none of the bootstrap nodes provide N1QL/ANALYTICS
                // services
                if(!(why == null))
                {
                    // Rethrows the recorded reason, which the constructor's catch then wraps into
                    // initError.
                    throw why;
                }
                else
                {
                    throw new CouchbaseException("Couchbase", "Could not retrieve cloud connection information for unknown reason");
                }
            }
        }

        /// <summary>
        /// Scans nodes in list order and returns {Hostname, endpoint} for the first node whose
        /// endpoint for the selected service passes the StringHelper.ji check. Which field is read
        /// depends on isAnalytics and ssl; null means no node qualified.
        /// </summary>
        private string[] SelectQueryNode(ItemList<ClusterNode> cloudInfoList, bool ssl)
        {
            ItemEnumerator<ClusterNode> nodes = cloudInfoList.GetIterator();
            try
            {
                while(nodes.MoveNext())
                {
                    ClusterNode cloudInfo = nodes.Current;
                    string servicePort = null;
                    if(isAnalytics)
                    {
                        if(ssl)
                        {
                            servicePort = cloudInfo.AnalyticsSslEndpoint;
                        }
                        else
                        {
                            servicePort = cloudInfo.AnalyticsEndpoint;
                        }
                    }
                    else
                    {
                        if(ssl)
                        {
                            servicePort = cloudInfo.N1qlSslEndpoint;
                        }
                        else
                        {
                            servicePort = cloudInfo.ViewEndpoint;
                        }
                    }
                    if(!(StringHelper.ji(servicePort)))
                    {
                        string[] hostport = {cloudInfo.Hostname, servicePort};
                        return(hostport);
                    }
                }
            }
            finally
            {
                if(!(nodes == null))
                {
                    ((IDisposable)nodes).Dispose();
                }
            }
            return null;
        }



        /// <summary>
        /// Decides whether a failure is worth retrying on another server, using only the text from
        /// StringHelper.Mq(exp). Connection refusals, timeouts, dropped or closed connections,
        /// invalid JSON and HTTP 502, 504 and 418 errors qualify; everything else is fatal. The
        /// checks use Contains, one exact Equals and StartsWith, so for the StartsWith cases the
        /// fragment must open the message.
        /// </summary>
        private bool IsTolerableError(System.Exception exp)
        {
            string msg = StringHelper.Mq(exp);

            if(msg.Contains("Timeout."))
            {
                return(true);
            }
            else if(msg.Contains("No connection could be made because the target machine actively refused it"))
            {
                return(true);
            }
            else if(msg.Contains("Invalid JSON markup"))
            {
                return(true);
            }
            else if(msg.Equals("Action impossible while not connected."))
            {
                return(true);
            }
            else if(msg.StartsWith("Connection failed: A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond"))
            {
                return(true);
            }
            else if(msg.StartsWith("Connection failed: An existing connection was forcibly closed"))
            {
                return(true);
            }
            else if(msg.StartsWith("Connection Closed"))
            {
                return(true);
            }
            else if(msg.StartsWith("HTTP protocol error. 504"))
            {
                return(true);
            }
            else if(msg.StartsWith("HTTP protocol error. 502"))
            {
                return(true);
            }
            else if(msg.StartsWith("HTTP protocol error. 418"))
            {
                return(true);
            }
            else
            {
                return(false);
            }
        }

        /// <summary>
        /// Probes whichever server _activeServer currently names with the base EnsureOpen, which
        /// skips this class's initError check. A tolerable failure returns false and leaves its
        /// text in lastTestError; any other failure escapes the failover loop.
        /// </summary>
        private bool TryConnectionTest()
        {
            try
            {
                base.EnsureOpen();
                return(true);
            }
            catch(System.Exception exp)
            {
                bool tolerateError = IsTolerableError(exp);
                if(!tolerateError)
                {
                    throw;
                }
                lastTestError = StringHelper.Mq(exp);
                return(false);
            }
        }

        /// <summary>
        /// Starts rotation at the server after lastGoodServer and wraps with modulo, e.g. with 3
        /// servers and lastGoodServer 2 it picks 0. It also blanks the value stored under
        /// ServerSupportsPrettyKey, so the value is not carried over to the next server.
        /// </summary>
        private void AdvanceServer()
        {
            this.currentServer = (this.lastGoodServer + 1) % this.servers.Length;
            this.settings.Pa(CouchbaseContext.ServerSupportsPrettyKey, "");
        }

        /// <summary>
        /// Prefixes the message with the server being tried and keeps the original as the inner
        /// exception.
        /// </summary>
        private System.Exception WrapServerError(System.Exception orig)
        {
            return(new Exception("When connected to server " + this.servers[this.currentServer] + ": " + StringHelper.Mq(orig), orig));
        }

        public override TableInfo2[] GetTables(String catalog, String schema, String tableName, String[] tableTypes)
        {
            // Fails fast with the stored setup error before any server is contacted.
            if(!(this.initError == null))
            {
                throw(this.initError);
            }
            try
            {
                return(base.GetTables(catalog, schema, tableName, tableTypes));
            }
            catch(System.Exception exp)
            {
                // With a single server or a cloud address there is nothing to rotate to, so the
                // original exception propagates unchanged.
                if(!(hasMultipleServers))
                {
                    throw;
                }
                // Non-tolerable errors are never retried elsewhere; they only gain the server
                // name.
                if(!(IsTolerableError(exp)))
                {
                    throw(new System.Exception("When connected to server " + this.servers[this.currentServer] + ": " + StringHelper.Mq(exp), exp));
                }

                // Collects one line per failed server, starting with the one that failed first,
                // for the final message.
                SqlBuilder error = new SqlBuilder();
                error.Ti("\n").Ti(this.servers[this.currentServer]).Ti(": ").Ti(StringHelper.Mq(exp));
                this.AdvanceServer();
                // Trace with 3 servers and lastGoodServer 0: servers 1 and 2 are tried, then
                // currentServer wraps to 0 and the loop ends. Each other server gets one attempt
                // per call.
                while(!(this.currentServer == this.lastGoodServer))
                {
                    // The candidate is selected before the connection test, so both EnsureOpen and
                    // the retried call address it.
                    this.settings.Pa("_activeServer", this.servers[this.currentServer]);
                    if(this.TryConnectionTest())
                    {
                        try
                        {
                            TableInfo2[] result3 = base.GetTables(catalog, schema, tableName, tableTypes);
                            // A success makes this server the anchor for the next call's rotation.
                            this.lastGoodServer = this.currentServer;
                            return(result3);
                        }
                        catch(System.Exception exp3)
                        {
                            if(!(IsTolerableError(exp3)))
                            {
                                throw(this.WrapServerError(exp3));
                            }
                            error.Ti("\n").Ti(this.servers[this.currentServer]).Ti(": ").Ti(StringHelper.Mq(exp3));
                        }
                    }
                    else
                    {
                        error.Ti("\n").Ti(this.servers[this.currentServer]).Ti(": In connection test: ").Ti(lastTestError);
                    }
                    // Moves past the candidate whether its connection test or its retried call
                    // failed.
                    this.currentServer = (this.currentServer + 1) % this.servers.Length;
                }
                // Reached only when every other server failed with a tolerable error. The first
                // exception stays as the inner exception, and each server's message is listed.
                throw(new CouchbaseException("Couchbase", "Could not get tables, all servers failed: " + error.ToString(), exp));
            }
        }

        /// <summary>
        /// Same failover pattern as GetTables, with base.GetColumns as the retried call.
        /// </summary>
        public override ColumnDefinition[] GetColumns(String catalog, String schema, String tableName, String columnName)
        {
            if(!(this.initError == null))
            {
                throw(this.initError);
            }
            try
            {
                return(base.GetColumns(catalog, schema, tableName, columnName));
            }
            catch(System.Exception exp)
            {
                if(!(hasMultipleServers))
                {
                    throw;
                }
                if(!(IsTolerableError(exp)))
                {
                    throw(new System.Exception("When connected to server " + this.servers[this.currentServer] + ": " + StringHelper.Mq(exp), exp));
                }

                SqlBuilder error = new SqlBuilder();
                error.Ti("\n").Ti(this.servers[this.currentServer]).Ti(": ").Ti(StringHelper.Mq(exp));
                this.AdvanceServer();
                while(!(this.currentServer == this.lastGoodServer))
                {
                    this.settings.Pa("_activeServer", this.servers[this.currentServer]);
                    if(this.TryConnectionTest())
                    {
                        try
                        {
                            ColumnDefinition[] result3 = base.GetColumns(catalog, schema, tableName, columnName);
                            this.lastGoodServer = this.currentServer;
                            return(result3);
                        }
                        catch(System.Exception exp3)
                        {
                            if(!(IsTolerableError(exp3)))
                            {
                                throw(this.WrapServerError(exp3));
                            }
                            error.Ti("\n").Ti(this.servers[this.currentServer]).Ti(": ").Ti(StringHelper.Mq(exp3));
                        }
                    }
                    else
                    {
                        error.Ti("\n").Ti(this.servers[this.currentServer]).Ti(": In connection test: ").Ti(lastTestError);
                    }
                    this.currentServer = (this.currentServer + 1) % this.servers.Length;
                }
                throw(new CouchbaseException("Couchbase", "Could not get columns, all servers failed: " + error.ToString(), exp));
            }
        }

        /// <summary>
        /// Same failover pattern as GetTables, preceded by a one-time rewrite of the statement.
        /// </summary>
        public override QueryResult ExecuteQuery(QueryRequest request, IParameterSource parameters, int mode)
        {
            if(!(this.initError == null))
            {
                throw(this.initError);
            }

            QueryStatement oldCmd = request.dd();
            // When request.dh() is true, the statement text is rebuilt by PassthroughQueryParser
            // from the caller's parameters. It is then reparsed and wrapped in a new
            // QueryStatement that keeps oldCmd's other parts, and that statement is passed to
            // request.hf. The rewrite sits outside the try, so retries on other servers reuse it
            // and it is never built twice.
            if(request.dh())
            {
                String oldBody = oldCmd.j().D();
                PassthroughQueryParser impl = new PassthroughQueryParser(oldBody, parameters);
                impl.SetQuoteValues(this.allowJsonParameters);
                impl.SetValidateJson(this.validateJsonParameters);
                // Backslash escaping follows isAnalytics, so only the Analytics service setting
                // turns it on.
                impl.SetBackslashEscapes(this.isAnalytics);
                String newBody = impl.BuildStatement();
                QueryFilter schemaXsd = new QueryFilter(new NameTokenizer(newBody), null);
                SqlParser newExtProps = new SqlParser(newBody, schemaXsd, QueryFlags.None);
                oldCmd = new QueryStatement(newExtProps, oldCmd.v(), oldCmd.L(), oldCmd.H());
                request.hf(oldCmd);
            }

            try
            {
                return(base.ExecuteQuery(request, parameters, mode));
            }
            catch(System.Exception exp)
            {
                if(!(hasMultipleServers))
                {
                    throw;
                }
                if(!(IsTolerableError(exp)))
                {
                    throw(new System.Exception("When connected to server " + this.servers[this.currentServer] + ": " + StringHelper.Mq(exp), exp));
                }
                
                SqlBuilder error = new SqlBuilder();
                error.Ti("\n").Ti(this.servers[this.currentServer]).Ti(": ").Ti(StringHelper.Mq(exp));
                this.AdvanceServer();
                while(!(this.currentServer == this.lastGoodServer))
                {
                    this.settings.Pa("_activeServer", this.servers[this.currentServer]);
                    if(this.TryConnectionTest())
                    {
                        try
                        {
                            QueryResult result3 = base.ExecuteQuery(request, parameters, mode);
                            this.lastGoodServer = this.currentServer;
                            return(result3);
                        }
                        catch(System.Exception exp3)
                        {
                            if(!(IsTolerableError(exp3)))
                            {
                                throw(this.WrapServerError(exp3));
                            }
                            error.Ti("\n").Ti(this.servers[this.currentServer]).Ti(": ").Ti(StringHelper.Mq(exp3));
                        }
                    }
                    else
                    {
                        error.Ti("\n").Ti(this.servers[this.currentServer]).Ti(": In connection test: ").Ti(lastTestError);
                    }
                    this.currentServer = (this.currentServer + 1) % this.servers.Length;
                }
                throw(new CouchbaseException("Couchbase", "Could not execute query, all servers failed: " + error.ToString(), exp));
            }
        }

        public override void EnsureOpen()
        {
            // Rejects use after a failed setup before the base open runs.
            if(!(this.initError == null))
            {
                throw(this.initError);
            }
            base.EnsureOpen();
        }
    }
}
