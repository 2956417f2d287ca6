/*
 * Runs a short key-value exchange with one cluster node to learn the cluster's service endpoints.
 * Callers use it in order: Open connects, with optional TLS and firewall settings, and sends a
 * hello. Authenticate then negotiates PLAIN SASL, FetchClusterNodes turns the cluster map's
 * nodesExt entries into ClusterNode records, and Quit and Close end the session. Each request goes
 * out through a fresh KvPacketProcessor over requestBuffer. The reply is parsed by the processor
 * PrepareResponse sets up, which FeedBytes fills and WaitForResponse waits on.
 */
using System;

namespace App.Counters
{
    sealed class KvSession :
        IKvListener
    {
        String connectionName;
        ILogger logger;
        ClientConnection connection;
        ByteBuffer requestBuffer;
        ByteBuffer responseBuffer;
        /// <summary>
        /// Parser for the reply currently awaited; PrepareResponse replaces it before every
        /// request, and it is read after WaitForResponse.
        /// </summary>
        KvPacketProcessor response;
        /// <summary>
        /// Address given to Open, reused in FetchClusterNodes as the hostname of the entry marked
        /// thisNode.
        /// </summary>
        String host;

        public KvSession(String connectionName, ILogger logger)
        {
            this.connectionName = connectionName;
            this.logger = logger;
            requestBuffer = new ByteBuffer();
            responseBuffer = new ByteBuffer();
        }

        public void Open(String server, int port, bool useTls, ConnectionSettings2 settings)
        {
            host = server;
            String rootCert = StringHelper.tQ(settings.hi("SSLServerCert"), "");
            connection = new ClientConnection(server, port);
            connection.SetDataStream(this);
            connection.SetIntOption(10);
            connection.SetConnectionName(connectionName);
            connection.SetLogger(logger);
            connection.ApplySslOptions(settings);
            connection.SetStringOption("EXPLICIT");
            // The root certificate is applied only when TLS is requested and SSLServerCert passes
            // the StringHelper.ji check.
            if(!(!useTls || StringHelper.ji(rootCert)))
            {
                connection.SetServerCertificate(rootCert);
            }
            connection.GetOption("ReduceMemoryAllocation=1");
            String firewallServer = settings.hi("FirewallServer");
            // Firewall settings apply only when FirewallServer is set, and credentials only when
            // FirewallUser is set. FirewallType selects one of four counter values; any other text
            // leaves SetCounter uncalled.
            if(!(StringHelper.ji(firewallServer)))
            {
                String firewallPort = settings.hi("FirewallPort");
                String firewallUser = settings.hi("FirewallUser");
                connection.SetOptionText(firewallServer);
                connection.SetIntValue(StringHelper.ty(firewallPort, -1));
                if(!(StringHelper.ji(firewallUser)))
                {
                    String firewallPassword = settings.hi("FirewallPassword");
                    connection.SetTextValue(firewallUser);
                    connection.SetAuxValue(firewallPassword);
                }
                String firewallType = settings.hi("FirewallType");
                if(!(!FamilyRules.k(firewallType, "none")))
                {
                    connection.SetCounter(0);
                }
                else if(!(!FamilyRules.k(firewallType, "tunnel")))
                {
                    connection.SetCounter(1);
                }
                else if(!(!FamilyRules.k(firewallType, "socks4")))
                {
                    connection.SetCounter(2);
                }
                else if(!(!FamilyRules.k(firewallType, "socks5")))
                {
                    connection.SetCounter(3);
                }
            }
            connection.Connect(true);
            if(useTls)
            {
                connection.Shutdown();
            }
            if(logger != null)
            {
                logger.w(3, LogCategory.k, "Sending HELO request to server");
            }
            // Must run before each send so the reply goes to a new processor; the previous one is
            // already complete and would throw in Feed.
            PrepareResponse();
            KvPacketProcessor opCreateHelo = new KvPacketProcessor(requestBuffer);
            opCreateHelo.SendDataHello(connection);
            WaitForResponse(false);
            // Any non-zero hello status aborts Open and puts the status in the message.
            if(response.GetStatus() != 0)
            {
                throw new CouchbaseException("Couchbase", "Failed to connect to server: status " + response.GetStatus());
            }
        }

        /// <summary>
        /// Lists the server's mechanisms and requires an entry equal to "PLAIN", then runs the SASL
        /// exchange in a loop. The first round goes out as an auth request and later rounds as step
        /// requests, each feeding the server's reply value back into the client. The loop continues
        /// while the status is 33; any final status other than 0 counts as rejected credentials.
        /// </summary>
        public void Authenticate(ConnectionSettings2 settings)
        {
            String user = settings.hi("User");
            String password = settings.hi("Password");
            if(logger != null)
            {
                logger.w(3, LogCategory.k, "Sending SASL LISTMECHS request to server");
            }
            PrepareResponse();
            KvPacketProcessor opCreateLmech = new KvPacketProcessor(requestBuffer);
            opCreateLmech.SendListMechs(connection);
            WaitForResponse(false);
            if(response.GetStatus() != 0)
            {
                throw new CouchbaseException("Couchbase", "Failed to authenticate to server: status " + response.GetStatus());
            }
            bool plainSupported = false;
            String[] mechanisms = StringHelper.xJ(StringHelper.MC(response.GetValue()), ' ');

            foreach(String mechanism in mechanisms)
            {
                // String.Equals is exact and case-sensitive, and the first match ends the search.
                if(mechanism.Equals("PLAIN"))
                {
                    plainSupported = true;
                    break;
                }
            }
            ISaslMechanism saslAuth;
            byte[] mech;

            if(plainSupported)
            {
                saslAuth = new PlainSaslClient(user, password);
                saslAuth.SetSecurityLayer(true);
                mech = KvPacketProcessor.PlainMechanism;
            }
            else
            {
                // A server without PLAIN fails here; no other mechanism is tried.
                throw new CouchbaseException("Couchbase", "Failed to authenticate to server: no mutually supported auth mode");
            }
            bool firstStep = true;
            // Seeded with 33 so the loop body runs at least once; sdata starts empty for the first
            // challenge.
            int status = 33;
            byte[] sdata = KvPacketProcessor.EmptyBytes;

            while(status == 33)
            {
                saslAuth.ProcessChallenge(sdata);
                byte[] step = saslAuth.GetResponse();

                if(firstStep)
                {
                    if(logger != null)
                    {
                        logger.w(3, LogCategory.k, "Sending SASL AUTH request to server");
                    }
                    PrepareResponse();
                    KvPacketProcessor opCreateAuth = new KvPacketProcessor(requestBuffer);
                    opCreateAuth.SendSaslAuth(connection, mech, step);
                    WaitForResponse(false);
                    status = response.GetStatus();
                    sdata = response.GetValue();
                    firstStep = false;
                }
                else
                {
                    if(logger != null)
                    {
                        logger.w(3, LogCategory.k, "Sending SASL STEP request to server");
                    }
                    PrepareResponse();
                    KvPacketProcessor opCreateStep = new KvPacketProcessor(requestBuffer);
                    opCreateStep.SendSaslStep(connection, mech, step);
                    WaitForResponse(false);
                    status = response.GetStatus();
                    sdata = response.GetValue();
                }
            }
            if(status != 0)
            {
                throw new CouchbaseException("Couchbase", "Failed to authenticate to server: credentials rejected");
            }
        }

        /// <summary>
        /// Requests the cluster map and builds one ClusterNode for each nodesExt entry that yields
        /// an address; entries without one are skipped.
        /// </summary>
        public ItemList<ClusterNode> FetchClusterNodes()
        {
            if(logger != null)
            {
                logger.w(3, LogCategory.k, "Sending CLUSTERCONFIG request to server");
            }
            PrepareResponse();
            KvPacketProcessor opCreateConfig = new KvPacketProcessor(requestBuffer);
            opCreateConfig.SendClusterConfig(connection);
            WaitForResponse(false);
            if(response.GetStatus() != 0)
            {
                throw new CouchbaseException("Couchbase", "Failed to get cluster info: status " + response.GetStatus());
            }
            String configInfo = StringHelper.MC(response.GetValue());
            if(logger != null)
            {
                logger.w(3, LogCategory.k, "Received cluster map JSON: {0}", configInfo);
            }
            JsonNavigator configParser = new JsonNavigator();
            configParser.q(true);
            configParser.H(configInfo);
            configParser.T();
            configParser.u("/json/nodesExt");
            int nodeCount = configParser.X();
            ItemList<ClusterNode> results = new ItemList<ClusterNode>();

            // Entries are addressed 1-based, as ./[1] through ./[nodeCount].
            for(int i = 1; i <= nodeCount; ++i)
            {
                configParser.u("./[" + i + "]");
                String portsHolder = null;
                String nodeAddr = null;
                // first we need to find the hostname
                // use the alternate address if it exists
                if(configParser.r("./alternateAddresses/external/hostname"))
                {
                    configParser.u("./alternateAddresses/external/hostname");
                    nodeAddr = StringHelper.xm(configParser.U(), true);
                    configParser.u("..");
                }
                else if(configParser.r("./hostname"))
                {
                    configParser.u("./hostname");
                    nodeAddr = StringHelper.xm(configParser.U(), true);
                    configParser.u("..");
                }
                else if(configParser.r("./thisNode"))
                {
                    configParser.u("./thisNode");
                    if("true".Equals(configParser.U()))
                    {
                        nodeAddr = host;
                    }
                    configParser.u("..");
                }
                // now we need to find the proper port numbers
                // get the node ports if we have them
                if(configParser.r("./ports"))
                {
                    portsHolder = "./ports";
                }
                else if(configParser.r("./services"))
                {
                    portsHolder = "./services";
                }
                if(!(StringHelper.ji(nodeAddr)))
                {
                    ClusterNode newConnection = new ClusterNode();
                    newConnection.Hostname = nodeAddr;
                    configParser.u(portsHolder);
                    if(configParser.r(""))
                    {
                        configParser.u("");
                        newConnection.KvEndpoint = StringHelper.xm(configParser.U(), true);
                        configParser.u("..");
                    }
                    if(configParser.r(""))
                    {
                        configParser.u("");
                        newConnection.MgmtEndpoint = StringHelper.xm(configParser.U(), true);
                        configParser.u("..");
                    }
                    if(configParser.r(""))
                    {
                        configParser.u("");
                        newConnection.ViewEndpoint = StringHelper.xm(configParser.U(), true);
                        configParser.u("..");
                    }
                    // Each service endpoint is set only when its key exists, so a missing service
                    // leaves that field null.
                    if(configParser.r("./n1qlSSL"))
                    {
                        configParser.u("./n1qlSSL");
                        newConnection.N1qlSslEndpoint = StringHelper.xm(configParser.U(), true);
                        configParser.u("..");
                    }
                    if(configParser.r("./cbas"))
                    {
                        configParser.u("./cbas");
                        newConnection.AnalyticsEndpoint = StringHelper.xm(configParser.U(), true);
                        configParser.u("..");
                    }
                    if(configParser.r("./cbasSSL"))
                    {
                        configParser.u("./cbasSSL");
                        newConnection.AnalyticsSslEndpoint = StringHelper.xm(configParser.U(), true);
                        configParser.u("..");
                    }
                    results.Add(newConnection);
                }
                // The list path is passed again after every entry, so the next ./[i] is taken
                // relative to nodesExt rather than to the previous entry.
                configParser.u("/json/nodesExt");
            }
            return(results);
        }

        public void Quit()
        {
            PrepareResponse();
            KvPacketProcessor opCreateLogout = new KvPacketProcessor(requestBuffer);
            opCreateLogout.SendQuit(connection);
            // Passing true lets the server drop the connection after the quit without raising an
            // error.
            WaitForResponse(true);
        }

        public void Close()
        {
            // Does nothing when Open never created a connection, which matters because
            // FailoverConnection calls Close in a finally block after any failure.
            if(!(connection == null))
            {
                connection.Initialize();
                connection.Close();
            }
        }

        private void PrepareResponse()
        {
            responseBuffer.nJ();
            response = new KvPacketProcessor(responseBuffer);
        }

        /// <summary>
        /// Pumps connection.Flush until the reply is complete or the connection stops being ready.
        /// Unless allowDisconnect is true, a lost connection throws, even when the reply completed
        /// just before it closed.
        /// </summary>
        private void WaitForResponse(bool allowDisconnect)
        {
            while(!(response.IsComplete()) && connection.IsReady())
            {
                connection.Flush();
            }
            if(!(allowDisconnect) && !(connection.IsReady()))
            {
                throw new CouchbaseException("Couchbase", "Connection to cloud cluster was lost");
            }
        }

        /// <summary>
        /// Forwards every chunk to the current response parser and always returns true; a chunk
        /// arriving after the reply is complete makes Feed throw.
        /// </summary>
        public bool FeedBytes(byte[] data, int offset, int count)
        {
            response.Feed(data, offset, count);
            return(true);
        }
    }
}
