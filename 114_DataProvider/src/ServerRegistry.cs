/*
 * Registers database servers by name, finds which replica host reports itself as primary, and
 * keeps one open connection per server. It also builds and parses the wire-protocol messages used
 * to query those servers. ServerRegistry stores ServerDescription records built from an
 * IDataSource. AcquireConnection calls ResolvePrimary, which sends an isMaster command built by
 * MessageFactory to each ServerEntry, and then reuses or replaces the cached connection.
 * QueryExecutor2 asks for a document count, builds a query message, sends it on a MongoConnection2
 * and pumps the reply bytes from a BufferedChannel into a QueryTreeBuilder. The ByteWriter classes
 * encode the integers and strings those messages need, Messages supplies error text,
 * TextSearchRewriter merges SEARCH predicates, and ServerScorer caches an index chosen from its
 * counters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Data;
using System.Data.Common;


namespace DataProvider
{ // INFO:Class
    /// <summary>
    /// Holds the registered servers and hands out a cached connection to whichever replica host
    /// ResolvePrimary picks for a server name.
    /// </summary>
    internal sealed class ServerRegistry
    {
        /// <summary>
        /// Only EnsureServer adds to this list, and FindServer looks up entries by name, returning
        /// the first match in insertion order.
        /// </summary>
        private readonly ItemList<ServerDescription> servers = new ItemList<ServerDescription>();
        /// <summary>
        /// EnsureServer and the lookup phase of AcquireConnection lock this object.
        /// </summary>
        private object syncRoot = new object();

        #region ReplicaClientCache

        /// <summary>
        /// Setting Replica-Set
        /// </summary>
        public void EnsureServer(string sendAddr, IDataSource setAddr)
        {
            // The lock makes the find-then-add sequence atomic, so two callers registering the
            // same name at once cannot both add a record.
            lock (this.syncRoot)
            {
                ServerDescription description = this.FindServer(sendAddr);
                if (description != null)
                {
                    // When the name is already registered, the first registration wins and the new
                    // data source is ignored; its ReplicaSet setting is never read.
                    return;
                }
                this.servers.Add(ServerDescription.Create(sendAddr, setAddr));
            }
        }

        /// <summary>
        /// Resolves the current primary for connUri, then returns the cached connection if it
        /// already points at that host and port. Otherwise it closes the cached connection and
        /// opens a new one. An unregistered name leaves description null.
        /// </summary>
        public MongoConnection2 AcquireConnection(string connUri)
        {
            MongoConnection2 connection;
            ServerDescription description;
            HostEndpoint seedAddress;
            lock (this.syncRoot)
            {
                // ResolvePrimary may open and close a probe connection to every replica entry, and
                // all of that happens inside the lock, so concurrent callers wait for it.
                description = this.FindServer(connUri);
                seedAddress = this.ResolvePrimary(description);
            }
            if (description.ActiveConnection != null)
            {
                bool flag = false;
                // The cached connection is kept only when NameUtil.TF returns true for its server
                // and the resolved host, and the ports are equal. For example, a connection cached
                // on h1:27017 is dropped when the primary resolves to h2:27017.
                bool isSameServer = NameUtil.TF(description.ActiveConnection.GetSettings().Server, seedAddress.Host) && description.ActiveConnection.GetSettings().Port == seedAddress.Port;
                if (!isSameServer)
                {
                    flag = true;
                }
                if (flag)
                {
                    description.ActiveConnection.Close();
                    description.ActiveConnection = null;
                }
                else
                {
                    // A matching cached connection that has been closed is reopened rather than
                    // replaced.
                    bool isOpen = description.ActiveConnection.IsOpen();
                    if (!isOpen)
                    {
                        description.ActiveConnection.Open();
                    }
                    return description.ActiveConnection;
                }
            }
            // The description's base settings receive the resolved host and port before the new
            // connection is built, so the connection targets the primary.
            ConnectionSettings settings = description.Config;
            settings.Server = seedAddress.Host;
            settings.Port = seedAddress.Port;
            // connUri is passed as the third argument here, and ResolvePrimary passes
            // description.Name in the same place for its probe connections.
            connection = new MongoConnection2(description.Auth, settings, connUri);
            connection.Open();
            // Stored so the next call for the same name can reuse it if the primary has not moved.
            description.ActiveConnection = connection;
            return description.ActiveConnection;
        }

        /// <summary>
        /// Unregisters a server, clears its replica entries and closes its cached connection.
        /// Nothing happens for an unknown name.
        /// </summary>
        public void RemoveServer(string connUri)
        {
            ServerDescription description = this.FindServer(connUri);
            if (null == description)
            {
                return;
            }
            this.servers.Remove(description);
            description.Entries.Clear();
            if ((description.ActiveConnection) != null)
            {
                description.ActiveConnection.Close();
            }
        }

        /// <summary>
        /// Scans the list in order and returns the first description for which NameUtil.TF returns
        /// true against name, or null when none does. The using block disposes the cursor on both
        /// return paths.
        /// </summary>
        private ServerDescription FindServer(string name)
        {
            using (Cursor<ServerDescription> cursor = this.servers.u())
            {
                ServerDescription description;
                bool flag;
                while (cursor.MoveNext())
                {
                    description = cursor.Current;
                    flag = !NameUtil.TF(description.Name, name);
                    if (!flag)
                    {
                        return description;
                    }
                }
            }
            return null;
        }

		/// <summary>
		/// Chooses the address to connect to. With one entry it returns that entry's address
		/// without contacting it. With more entries it probes them in order with isMaster and stops
		/// at the first that answers. If none answers, it falls back to the description's base
		/// settings.
		/// </summary>
		private HostEndpoint ResolvePrimary(ServerDescription description)
		{
			HostEndpoint seedAddress = null;
			// ServerDescription.Create always adds the base entry first, so a single entry means
			// no extra hosts came from the ReplicaSet setting.
			if (1 == description.Entries.G())
			{
				return new HostEndpoint((description.Entries.iJ(0).Config).Server, (description.Entries.iJ(0).Config).Port);
			}
			for (int i = 0; i < description.Entries.G(); i++)
			{
				ServerEntry replicaAddress = description.Entries.iJ(i);
                // Each entry gets its own short-lived probe connection, built from that entry's
                // settings and closed in the finally block whatever happens.
                MongoConnection2 client = new MongoConnection2(description.Auth, replicaAddress.Config, description.Name);
                try
                {
                    client.Open();
                    // The command goes to the admin database when NameUtil.qp returns true for the
                    // configured database; otherwise it goes to the configured database.
                    string db = NameUtil.qp(replicaAddress.Config.Database) ?
                        MessageFactory.AdminDatabase : replicaAddress.Config.Database;
                    ConnectionInfo adbCommand = new ConnectionInfo(db, MessageFactory.CommandCollection, replicaAddress.Config.SlaveOk);
                    adbCommand.receivedCount = -1;
                    adbCommand.pendingBytes = MessageFactory.BuildIsMasterCommand();
                    // The reply is read into a single row with columns ismaster and primary, which
                    // is why PJ(0) and PJ(1) below are read in that order.
                    SingleRowBuilder columns = new SingleRowBuilder(replicaAddress.Config, PathNode.ParseDotted("ismaster, primary", "ismaster, primary"));
                    CommandExchange reader = new CommandExchange(client, adbCommand, columns);
                    reader.xO();
                    object obj1 = reader.PJ(0);
                    object obj2 = reader.PJ(1);
                    reader.xV();
                    // An entry whose ismaster value matches "TRUE" by NameUtil.TF is itself the
                    // primary, and its own configured host and port are used.
                    bool b2 = NameUtil.TF("TRUE", (string) obj1);
                    if (b2)
                    {
                        seedAddress = new HostEndpoint(replicaAddress.Config.Server, replicaAddress.Config.Port);
                    }
                    else
                    {
                        // Otherwise the primary field names the primary as host and port separated
                        // by ":". ary[0] becomes the host, and ary[1] and 27017 go to NameUtil.l
                        // to give the port. If the split gives a single part, indexing ary[1]
                        // throws and the catch below handles it.
                        string[] ary = NameUtil.TM((string) obj2, ":");
                        seedAddress = new HostEndpoint(ary[0], NameUtil.l(ary[1], 27017));
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, whether in connecting, the command or casting and splitting the
                    // reply, is logged on the probe client and the loop moves on to the next
                    // entry. No exception leaves this method.
                    client.Log(NameUtil.Ag(ex), (int) 0);
                }
                finally
                {
                    client.Close();
                }
                // Stops at the first entry that produced an address, so later entries are never
                // contacted.
                if (seedAddress != null)
                {
                    break;
                }
            }
			// When every probe failed, the description's base server and port are used, as if no
			// replica set were configured.
			if (null == seedAddress)
			{
				ConnectionSettings ip = description.Config;
				seedAddress = new HostEndpoint(ip.Server, ip.Port);
			}
			return seedAddress;
        }
        #endregion
    }

    /// <summary>
    /// Immutable host and port pair returned by ResolvePrimary and compared against a cached
    /// connection's settings.
    /// </summary>
    internal sealed class HostEndpoint
    {
        public readonly string Host;
        public readonly int Port;

        public HostEndpoint(string host, int port)
        {
            this.Host = host;
            this.Port = port;
        }
    }

    /// <summary>
    /// One candidate host: the settings used to build its probe connection.
    /// </summary>
    internal sealed class ServerEntry
    {
        public ConnectionSettings Config;
    }

    /// <summary>
    /// Everything the registry knows about one named server: its base settings, the object passed
    /// as the first argument of every connection, the cached connection and the candidate hosts.
    /// </summary>
    internal sealed class ServerDescription
    {
        public readonly string Name;
        /// <summary>
        /// Base settings: the fallback address in ResolvePrimary and the settings object that
        /// AcquireConnection points at the primary.
        /// </summary>
        public readonly ConnectionSettings Config;
        /// <summary>
        /// Set and replaced by AcquireConnection, and closed by ServerRegistry.RemoveServer.
        /// </summary>
        public MongoConnection2 ActiveConnection;
        public ILogger Auth;
        /// <summary>
        /// Entry 0 always carries the data source's own settings, and any ReplicaSet hosts follow
        /// it in the order they are listed.
        /// </summary>
        public readonly ItemList<ServerEntry> Entries = new ItemList<ServerEntry>();

        /// <summary>
        /// Private, so instances come only from Create, which also fills Entries.
        /// </summary>
        private ServerDescription(string sendAddr, IDataSource setAddr)
        {
            this.Name = sendAddr;
            this.Config = ConnectionSettings.Load(setAddr);
            this.Auth = setAddr.GetConfiguration();
        }

        /// <summary>
        /// Builds the description and its entry list from the data source. An empty ReplicaSet
        /// setting, as judged by NameUtil.qp, yields only the base entry. Otherwise each
        /// comma-separated item becomes an entry, with a host and an optional port after ":".
        /// </summary>
        internal static ServerDescription Create(string sendAddr, IDataSource setAddr)
        {
            ServerDescription description = new ServerDescription(sendAddr, setAddr);

            ServerEntry replicaAddress = new ServerEntry();
            // Loaded separately from Config, so the base entry holds its own result from
            // ConnectionSettings.Load.
            replicaAddress.Config = ConnectionSettings.Load(setAddr);
            description.Entries.Add(replicaAddress);

            string replicaSet = setAddr.GetSetting("ReplicaSet");
            if (NameUtil.qp(replicaSet))
            {
                return description;
            }
            // Check Each HOst
            string[] arr = NameUtil.TM(replicaSet, ",");
            foreach (string addr in arr)
            {
                string[] str = NameUtil.TM(addr, ":");
                string host = null;
                // 27017 is used when an item carries no port part.
                int port = 27017;
                if (str.Length > 1)
                {
                    host = str[0];
                    // If NameUtil.l throws for the port text, the empty catch leaves the port at
                    // 27017 and still adds the entry.
                    try
                    {
                        port = NameUtil.l(str[1], 27017);
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (str.Length > 0)
                {
                    host = str[0];
                }
                else
                {
                    // An item that splits into nothing is skipped rather than added with a null
                    // host.
                    continue;
                }
                // Each host loads its own settings and then overrides only Server and Port. For a
                // setting listing "h1:27018,h2", the entries are the base, h1 on 27018 and h2 on
                // 27017.
                ConnectionSettings newCache = ConnectionSettings.Load(setAddr);
                newCache.Server = host;
                newCache.Port = port;
                replicaAddress = new ServerEntry();
                replicaAddress.Config = newCache;
                description.Entries.Add(replicaAddress);
            }
            return description;
        }
    }

    /// <summary>
    /// Holds 256 counters filled by callers and chooses one index from them, once, caching the
    /// choice for later calls.
    /// </summary>
    internal sealed class ServerScorer
    {
        public readonly string Name;
        public readonly bool IsDefault;
        /// <summary>
        /// Callers fill these counters before the first GetBestIndex call; changes made after that
        /// have no effect on the result.
        /// </summary>
        public int[] Buckets = new int[256];
        /// <summary>
        /// -1 means no index has been chosen yet.
        /// </summary>
        private int pickedIndex = -1;

        protected internal ServerScorer(string name, bool queryable)
        {
            this.Name = name;
            this.IsDefault = queryable;
        }

        /// <summary>
        /// [V1.6] Nominates the pick node
        /// </summary>
        public int GetBestIndex()
        {
            // Once an index is chosen it is returned unchanged on every later call, whatever the
            // buckets hold by then.
            bool isPickeduCom = this.pickedIndex != -1;
            if (isPickeduCom)
            {
                return this.pickedIndex;
            }
            // The highest bucket is found first, and the preference rule may then swap it for
            // index 2.
            int thePriorPosition = ServerScorer.FindMaxIndex(this.Buckets);
            int selectedIndex = ServerScorer.ApplyPreference(this.Buckets, thePriorPosition);
            this.pickedIndex = selectedIndex;
            return selectedIndex;
        }

        # region private static method
        /// <summary>
        /// Returns the index of the largest value, starting from index 2 as the candidate. The
        /// strict comparison keeps the earlier index on ties, so index 2 wins unless some bucket is
        /// larger. For example, all zeros give 2, and with results[1]=7 and results[2]=3 the result
        /// is 1. An array shorter than three elements throws.
        /// </summary>
        private static int FindMaxIndex(int[] results)
        {
            int index = 2;
            for (int i = 0; i < results.Length; i++)
            {
                if (results[i] > results[index])
                {
                    index = i;
                }
            }
            return index;
        }

        /// <summary>
        /// Nominates and picks the priority of commands by system order
        /// </summary>
        private static int ApplyPreference(int[] results, int systemCode)
        {
            int selectedIndex = systemCode;
            bool hasSystemCommand = systemCode == 1 || systemCode == 19 || systemCode == 16 || systemCode == 18 || systemCode == 5 || systemCode == 8 || systemCode == 9 || systemCode == 10;
            if (hasSystemCommand)
            {
                if (results[2] > 0)
                {
                    selectedIndex = 2;
                }
            }
            return selectedIndex;
        }
        # endregion
    }

    /// <summary>
    /// Named list of ServerScorer objects that can be looked up by name.
    /// </summary>
    internal sealed class ServerDirectory
    {
        public readonly string Name;
        public readonly ItemList<ServerScorer> Members;
        protected internal ServerDirectory(string dbName)
        {
            this.Name = dbName;
            this.Members = new ItemList<ServerScorer>();
        }

        // Testing on the collection indicates whether it exists
        public ServerScorer FindByName(string collection)
        {
            using (Cursor<ServerScorer> cursor = this.Members.u())
            {
                while (cursor.MoveNext())
                {
                    ServerScorer cCollection = cursor.Current;
                    if (collection.Equals(cCollection.Name))
                    {
                        return cCollection;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Runs one read against database.collection on a given connection and returns the parsed reply
    /// documents.
    /// </summary>
    internal sealed class QueryExecutor2 : CommandBase
    {
        /// <summary>
        /// Scratch buffer that PumpReply reuses for every chunk read from the channel.
        /// </summary>
        protected internal readonly byte[] Buffer = new byte[4096];
        protected internal readonly string DatabaseName;
        /// <summary>
        /// Column definitions passed to the SelectStatement through queryOptions.RP when the query
        /// document is built.
        /// </summary>
        protected internal readonly Collection<ColumnDefinition> Results;
        protected internal readonly string CollectionName;
        protected internal readonly ConnectionSettings Settings;
        protected internal readonly MongoConnection2 Connection;
        protected internal readonly ReplyAssembler Session;

        /// <summary>
        /// Convenience overload that starts with an empty column collection.
        /// </summary>
        protected internal QueryExecutor2(MongoConnection2 adbManager, string dbName, string bson) : this(adbManager, dbName, bson, new Collection<ColumnDefinition>())
        {
        }

        protected internal QueryExecutor2(MongoConnection2 adbManager, string dbName, string bson, Collection<ColumnDefinition> cliFields)
        {
            Connection = adbManager;
            this.DatabaseName = dbName;
            Results = cliFields;
            CollectionName = bson;
            // Settings and the reply context are taken from the connection once here, and every
            // later read uses them.
            Settings = adbManager.GetSettings();
            Session = adbManager.GetContext();
        }

        /// <summary>
        /// Always throws. It takes "code" and "$err" from the first reply document, falling back to
        /// the child named "" when "$err" is absent. Missing fields become empty strings in the
        /// message.
        /// </summary>
        protected internal static void ThrowServerError(QueryTreeBuilder bsonHandler)
        {
            // Code of error
            QueryNode code = bsonHandler.GetChildren().iJ(0).FindChild("code");
            string errorCode = "";
            if (code != null)
            {
                errorCode = code.Text;
            }
            // Error message
            QueryNode Err = bsonHandler.GetChildren().iJ(0).FindChild("$err");
            string errorDescription = "";
            if (Err != null)
            {
                errorDescription = Err.Text;
            }
            else
            {
                QueryNode note = bsonHandler.GetChildren().iJ(0).FindChild("");
                if (note != null)
                {
                    errorDescription = note.Text;
                }
            }
            throw Messages.CreateError("SampleResultSet", "Error code: [{0}] - \"{1}\".", errorCode, errorDescription);
        }

        /// <summary>
        /// Reads chunks into bytes and feeds each positive count to the parser. It stops only when
        /// Read returns -1, so a zero-length read just loops again. A parser failure is rethrown as
        /// DataAccessException with source "feedData2Parser".
        /// </summary>
        protected internal static void PumpReply(BufferedChannel handlingBytes, QueryTreeBuilder bsonHandler, byte[] bytes)
        {
            while (true)
            {
                int workingBytes = handlingBytes.Read(bytes);
                if (workingBytes > 0)
                {
                    try
                    {
                        bsonHandler.Feed(bytes, 0, workingBytes);
                    }
                    catch (Exception ex)
                    {
                        throw new DataAccessException("feedData2Parser", NameUtil.Ag(ex));
                    }
                }
                if (-1 == workingBytes)
                {//EOF
                    break;
                }
            }
        }

        // Read the document from the MongoDB server
        private ItemList<QueryNode> ReadDocuments()
        {
            // The count decides how many documents to skip, so that only the last RowScanDepth
            // documents are returned.
            int requestIDTcp = GetPendingCount(this.Connection, this.Settings, this.DatabaseName, this.CollectionName);
            // Natural sequence
            int requestID = this.Connection.NextRequestId();
            SelectStatement queryOptions = new SelectStatement((DialectOptions)null);
            queryOptions.RP(this.Results);
            FindRequest builder = new FindRequest(null, this.Settings);
            builder.Initialize(queryOptions);
            // numberToReturn is the negated RowScanDepth. For example, with RowScanDepth 100 and a
            // count of 250, the message carries skip 150 and return -100.
            byte[] queryMessage = MessageFactory.BuildQueryMessage(requestID, this.DatabaseName, this.CollectionName, builder.GetOpeningBytes(), builder.GetClosingBytes(), requestIDTcp, -this.Settings.RowScanDepth, false);
            // Read memory
            BufferedChannel socket = BufferedChannel.Create(1);
            // The channel is handed to the session before Send, so it is in place before any reply
            // arrives.
            this.Session.C(requestID, socket);

            // Send request messages
            this.Connection.Send(queryMessage);
            // Receiving the header message
            ResponseHeader header = ResponseHeader.ReadHeader(socket, requestID);
            // Parse the received message
            QueryTreeBuilder replyMessage = new QueryTreeBuilder((BsonCallbacks)null);
            // The body is pumped before the header is checked, so an error reply is already parsed
            // when ThrowServerError reads it.
            QueryExecutor2.PumpReply(socket, replyMessage, this.Buffer);

            if (!header.IsResponse())
            {
                QueryExecutor2.ThrowServerError(replyMessage);
            }
            // The session entry is removed using the opcode from the header's source, and only on
            // the success path, because ThrowServerError throws before this line.
            this.Session.Unregister(header.GetSource().GetOpCode());
            return replyMessage.GetChildren();
        }

        /// <summary>
        /// Returns how many documents to skip, which is zero unless account.TypeDetection.M()
        /// returns true. It sends a count command for the collection and reads ok, code, errmsg and
        /// n. When the count is not ok, it logs the code and message and skips nothing.
        /// </summary>
        protected internal static int GetPendingCount(MongoConnection2 adbManager, ConnectionSettings account, string dbName, string bson)
        {
            int queryOption;
            if (!account.TypeDetection.M())
            {
                return 0;
            }
            queryOption = 0;
            ConnectionInfo adbCommand = new ConnectionInfo(dbName, MessageFactory.CommandCollection, false);
            adbCommand.receivedCount = -1;
            adbCommand.sentCount = 0;
            adbCommand.pendingBytes = MessageFactory.BuildCountCommand(bson);
            // Column positions follow this list: ok is 0, code 1 and errmsg 2, which is why IsOk
            // uses key 0 and the log uses PJ(1) and PJ(2).
            PathNode meta = PathNode.ParseDotted("ok, code, errmsg,n", "ok, code, errmsg,n");
            ResponseBuilderBase columns = new SingleRowBuilder(account, meta);
            CommandExchange reader = new CommandExchange(adbManager, adbCommand, columns);

            reader.xO();
            int reqID = 0;
            if (QueryExecutor2.IsOk(reader, 0))
            {
                reqID = NameUtil.l((string)reader.PJ(meta.IndexOf("n")), 0);
            }
            else
            {
                adbManager.Log(Messages.Format("Error code: [{0}] - \"{1}\".", reader.PJ(1), reader.PJ(2)), 0);
            }
            reader.xV();
            // Only a count above RowScanDepth leads to skipping. For example, n=250 with depth 100
            // gives 150, and n=80 gives 0.
            if (reqID > account.RowScanDepth)
            {
                queryOption = reqID - account.RowScanDepth;
            }
            return queryOption;
        }

        /// <summary>
        /// True only when NameUtil.l, given the column text and 0, yields exactly 1.
        /// </summary>
        private static bool IsOk(CommandExchange adbReader, int key)
        {
            int err = NameUtil.l((string)adbReader.PJ(key), 0);
            if (1 == err)
            {
                return true;
            }
            return false;
        }
        # region Read Document from Database
        /// <summary>
        /// Each call sends a fresh count command and a fresh query; nothing from an earlier call is
        /// cached.
        /// </summary>
        public ItemList<QueryNode> FetchResults()
        {
            ItemList<QueryNode> resultDocs = this.ReadDocuments();
            return resultDocs;
        }
        # endregion
    }

    /// <summary>
    /// Error-message catalog used by Format and CreateError through the shared Instance. Each key
    /// maps to its own text, except the 'payload' entry, whose value has no {0}, {1} placeholders.
    /// </summary>
    internal class Messages : ErrorBase
    {
        private TypedHashtable<string, string> translations = null;
        protected internal Messages()
        {
            this.translations = new TypedHashtable<string, string>();
            this.translations.Replace("This feature has not yet been implemented.", "This feature has not yet been implemented.");
            this.translations.Replace("The message header is invalid.", "The message header is invalid.");
            this.translations.Replace("The reply message is invalid.", "The reply message is invalid.");
            this.translations.Replace("The reply message can't be null.", "The reply message can't be null.");
            this.translations.Replace("The nonce is invalid key for user authentication, {0}, {1}.", "The nonce is invalid key for user authentication, {0}, {1}.");
            this.translations.Replace("The 'payload' is invalid key for user authentication, {0}, {1}.", "The 'payload' is invalid key for user authentication.");
            this.translations.Replace("The 'done' is invalid key for user authentication.", "The 'done' is invalid key for user authentication.");
            this.translations.Replace("The 'maxWireVersion' is invalid key for user authentication.", "The 'maxWireVersion' is invalid key for user authentication.");
            this.translations.Replace("The 'conversation' is invalid key for user authentication.", "The 'conversation' is invalid key for user authentication.");
            this.translations.Replace("The 's'(salt) is invalid key for user authentication.", "The 's'(salt) is invalid key for user authentication.");
            this.translations.Replace("The 'v'(verifier) is invalid key for user authentication.", "The 'v'(verifier) is invalid key for user authentication.");
            this.translations.Replace("The 'i'(iteration count) is invalid key for user authentication.", "The 'i'(iteration count) is invalid key for user authentication.");
            this.translations.Replace("The 'e'(server error) is invalid key for user authentication.", "The 'e'(server error) is invalid key for user authentication.");
            this.translations.Replace("Authentication failed, {0}, {1}.", "Authentication failed, {0}, {1}.");
            this.translations.Replace("The reply message contains no records.", "The reply message contains no records.");
            this.translations.Replace("Error code: [{0}] - \"{1}\".", "Error code: [{0}] - \"{1}\".");
            this.translations.Replace("Two different lenght byte[] occur in XOR computing.", "Two different lenght byte[] occur in XOR computing.");
            this.translations.Replace("Fast Response Handler Err: {0}.", "Fast Response Handler Err: {0}.");
            this.translations.Replace("The query '{0}' is not supported.", "The query '{0}' is not supported.");
            this.translations.Replace("The document is invalid format.", "The document is invalid format.");
            this.translations.Replace("The selector document is invalid format.", "The selector document is invalid format.");
            this.translations.Replace("The pipeline document is invalid format.", "The pipeline document is invalid format.");
            this.translations.Replace("The fields document is invalid format.", "The fields document is invalid format.");
            this.translations.Replace("The connection fails.", "The connection fails.");
            this.translations.Replace("The connection is opened.", "The connection is opened.");
            this.translations.Replace("The connection is not opened.", "The connection is not opened.");
            this.translations.Replace("The command is timeout.", "The command is timeout.");
            this.translations.Replace("The Database can't be empty.", "The Database can't be empty.");
            this.translations.Replace("Sending message fails.", "Sending message fails.");
            this.translations.Replace("Invalid read preference, acceptable values are: primary, primaryPreferred, secondary, secondaryPreferred and nearest.", "Invalid read preference, acceptable values are: primary, primaryPreferred, secondary, secondaryPreferred and nearest.");
            this.translations.Replace("Error code: [{0}] - \"{1}\".", "Error code: [{0}] - \"{1}\".");
            this.translations.Replace("Error Message: index:{0}, code:{1}, errmsg: \"{2}\".", "Error Message: index:{0}, code:{1}, errmsg: \"{2}\".");
            this.translations.Replace("The collection '{0}' doesn't exist.", "The collection '{0}' doesn't exist.");
            this.translations.Replace("Create Client Request Message Failure: {0}.", "Create Client Request Message Failure: {0}.");
            this.translations.Replace("Unable to find the requestID {0}.", "Unable to find the requestID {0}.");
            this.translations.Replace("Unable to read the header of reply message response to {0}.", "Unable to read the header of reply message response to {0}.");
            this.translations.Replace("The sasl start is invalid for user authentication, {0}, {1}.", "The sasl start is invalid for user authentication, {0}, {1}.");
            this.translations.Replace("The sasl continue is invalid for user authentication, {0}, {1}.", "The sasl continue is invalid for user authentication, {0}, {1}.");
            this.translations.Replace("The sasl server signature verification is failure, {0}, {1}.", "The sasl server signature verification is failure, {0}, {1}.");
            this.translations.Replace("Unable to parse the shell command, {0}, {1}.", "Unable to parse the shell command, {0}, {1}.");
            this.translations.Replace("Unable to parse the json input, {0}, {1}.", "Unable to parse the json input, {0}, {1}.");
            this.translations.Replace("The database '{0}' doesn't exist.", "The database '{0}' doesn't exist.");
            this.translations.Replace("Failed to authenticate database '{0}', {1}.", "Failed to authenticate database '{0}', {1}.");
        }

        /// <summary>
        /// Uses the table only when sLocale equals ErrorCatalog.N. A text missing from the table,
        /// or any other locale, returns the original unchanged, and a null locale throws.
        /// </summary>
        public string Localize(string sLocale, string sOriginal)
        {
            string sTranslated = sOriginal;
            if (sLocale.Equals(ErrorCatalog.N))
            {
                string sTmp = this.translations.Lookup(sOriginal);
                if (sTmp != null)
                {
                    sTranslated = sTmp;
                }
            }
            return sTranslated;
        }

        /// <summary>
        /// Formats through ErrorCatalog with the shared catalog instance.
        /// </summary>
        public static string Format(string b, params object[] arguments)
        {
            string sFormatted = ErrorCatalog.S(Messages.Instance, b, arguments);
            return sFormatted;
        }

        /// <summary>
        /// Builds the exception without throwing it; callers use throw on the result.
        /// </summary>
        public static DataAccessException CreateError(string source, string message, params object[] arguments)
        {
            DataAccessException error = ErrorCatalog.T(Messages.Instance, source, message, arguments);
            return error;
        }

        public static Messages Instance = new Messages();
    }

    /// <summary>
    /// Rewrites SEARCH predicates into a single TEXT function. The first qualifying expression
    /// becomes TEXT over a binding holding its last argument's value. Later ones append their value
    /// to that binding, separated by a space, and return null instead of an expression. The binding
    /// lives in the instance, so all SEARCH predicates seen by one rewriter are merged.
    /// </summary>
    internal sealed class TextSearchRewriter : TimestampFunctionRewriter
    {
        private BindingExpression searchValue = null;
        protected internal override JoinBase RewriteDateArithmetic(BinaryExpression b)
        {
            TableSource operand = b.ih();
            if (!(operand is ColumnExpression2))
            {
                return base.RewriteDateArithmetic(b);
            }
            ColumnExpression2 function = (ColumnExpression2)operand;
            // Expressions whose operand is not a ColumnExpression2, whose function name does not
            // match "SEARCH" by NameUtil.TF, or with function.j().B() at most 1 are left to the
            // base rewrite.
            if (!NameUtil.TF("SEARCH", function.A()))
            {
                return base.RewriteDateArithmetic(b);
            }
            if (function.j().B() <= 1)
            {
                return base.RewriteDateArithmetic(b);
            }
            int n = function.j().B();
            TableSource lastArgument = function.j().X(n - 1);
            if (this.searchValue != null)
            {
                SqlValue newValue = lastArgument.im();
                SqlValue currentValue = this.searchValue.im();
                // The combined value is the text of the current value, a space and the text of the
                // new value. For example, values foo and bar become "foo bar".
                SqlValue combined = new SqlValue(ValueKind.r, currentValue.GetText("") + " " + newValue.GetText(""));
                this.searchValue.I(combined);
                return null;
            }
            this.searchValue = new BindingExpression(lastArgument.im());
            Collection<TableSource> args = new Collection<TableSource>();
            args.Add(this.searchValue);
            ColumnExpression2 textFunction = new ColumnExpression2("TEXT", args);
            // The rewritten expression keeps the original's other three parts from b and only
            // swaps the operand for TEXT.
            JoinBase rewritten = new BinaryExpression(textFunction, b.dU(), b.dL(), b.iZ());
            return rewritten;
        }
    }

    /// <summary>
    /// Static builders for wire messages and BSON command documents, plus a parser for reply
    /// headers.
    /// </summary>
    internal class MessageFactory
    {
        // Class variable
        public static string ProfileCollection = "system.profile";
        public static string UsersCollection = "system.users";
        public static string JsCollection = "system.js";
        /// <summary>
        /// Commands are sent as queries on this collection name, as BuildGetMoreCommand does.
        /// </summary>
        public static string CommandCollection = "$cmd";
        public static string AdminDatabase = "admin";
        // String field of internal mongo
        private static string DbNameField = "dbname";
        private static string FullCollectionNameField = "fullCollectionName";
        public static string GetNonceCommand = "getnonce";
        private MessageFactory() { }
        /// <summary>
        /// Builds the body first, because the header's length field needs the body size. exhaust
        /// sets bit 4 in the flags word.
        /// </summary>
        public static byte[] BuildQueryMessage(int reqestID, string dbName, string bson, byte[] fields, byte[] orders, int numberToSkip, int numberToReturn, bool exhaust)
        {
            WireWriter request = new WireWriter();
            int queryOption = 0;
            if (exhaust)
            {
                queryOption |= 4;
            }
            // WireWriter with headers and body
            MessageFactory.WriteQueryBody(request, queryOption, dbName + "." + bson, numberToSkip, numberToReturn,
                fields, orders);

            WireWriter message = new WireWriter();
            try
            {
                byte[] requestBytes = request.ToBytes();
                // 16 covers the four Int32 fields that WriteHeader writes. For example, a 40-byte
                // body gives a message length of 56.
                int messageLength = 16 + requestBytes.Length;
                // The requestID is written with responseTo set to 0, since this is a request.
                MessageFactory.WriteHeader(message, 2004, reqestID, 0, messageLength);
                message.WriteBytes(requestBytes);
                byte[] requestMessage = message.ToBytes();
                return requestMessage;
            }
            catch (Exception ex)
            {
                throw Messages.CreateError("createQueryMessage", "Create Client Request Message Failure: {0}.", NameUtil.Ag(ex));
            }
        }

        /// <summary>
        /// Builds a one-element document whose count element holds the collection name, written
        /// with the type code 2.
        /// </summary>
        public static byte[] BuildCountCommand(string q)
        {
            // build
            BsonDocumentWriter adbBuilder = new BsonDocumentWriter(null);
            adbBuilder.BeginDocument();
            // start of document
            adbBuilder.BeginElement("count", 2);
            adbBuilder.SetValue(q);
            adbBuilder.EndElement();
            // end of document
            adbBuilder.EndDocument();
            byte[] message = adbBuilder.ToBytes();
            return message;
        }

        /// <summary>
        /// Writes the length, request id, responseTo and opcode in that order, each little-endian.
        /// ReadHeader reads them back in the same order. Any writer failure becomes a
        /// DataAccessException.
        /// </summary>
        private static void WriteHeader(WireWriter b, int cCRequest, int reqId, int num, int len)
        {
            try
            {
                b.WriteInt32(len);
                b.WriteInt32(reqId);
                b.WriteInt32(num);
                b.WriteInt32(cCRequest);
            }
            catch (Exception ex)
            {
                throw Messages.CreateError("writeHeader", "Create Client Request Message Failure: {0}.", NameUtil.Ag(ex));
            }
        }

        /// <summary>
        /// Writes the flags, the full "database.collection" name as a C string, the skip and return
        /// counts, and then the two BSON documents, in that order.
        /// </summary>
        private static void WriteQueryBody(WireWriter request, int queryOption,
            string collection, int numberToSkip, int numberToReturn, byte[] fields, byte[] orders)
        {
            try
            {
                // 1. Select type in Flag
                request.WriteInt32(queryOption);
                // 2. Insert Collection info(This database and table are appointed)
                request.WriteCString(collection);
                // 3. Choose number of skipping record
                request.WriteInt32(numberToSkip);
                // 4. Choose number of acquiring record
                request.WriteInt32(numberToReturn);
                // 5. Condition of conducting query
                request.WriteBytes(fields);
                request.WriteBytes(orders);
            }
            catch (Exception ex)
            {
                throw Messages.CreateError("writeQueryBody", "Create Client Request Message Failure: {0}.", NameUtil.Ag(ex));
            }
        }

        /// <summary>
        /// Single-element command document, like those built by the two methods below; only the
        /// element name and type code differ.
        /// </summary>
        public static byte[] BuildInfoCommand()
        {
            BsonDocumentWriter builder = new BsonDocumentWriter(null);
            builder.BeginDocument();
            builder.BeginElement("buildinfo", 1);
            builder.SetValue("0");
            builder.EndElement();
            builder.EndDocument();
            byte[] message = builder.ToBytes();
            return message;
        }

        public static byte[] BuildListCollectionsCommand()
        {
            BsonDocumentWriter builder = new BsonDocumentWriter(null);
            builder.BeginDocument();
            builder.BeginElement("listCollections", 1);
            builder.SetValue("1");
            builder.EndElement();
            builder.EndDocument();
            byte[] message = builder.ToBytes();
            return message;
        }

        public static byte[] BuildListDatabasesCommand()
        {
            BsonDocumentWriter builder = new BsonDocumentWriter(null);
            builder.BeginDocument();
            builder.BeginElement("listDatabases", 16);
            builder.SetValue("1");
            builder.EndElement();
            builder.EndDocument();
            byte[] message = builder.ToBytes();
            return message;
        }


        // Less than Mongo Document small "More query" Mongo order
        public static byte[] BuildGetMoreMessage(int reqID, string dbName, string bson, int NumberToReturn, long cid)
        {
            try
            {
                WireWriter body = new WireWriter();
                body.WriteInt32(0);
                body.WriteCString(dbName + "." + bson);
                body.WriteInt32(NumberToReturn);
                body.WriteInt64(cid);
                byte[] requestBytes = body.ToBytes();
                int num2 = 16 + requestBytes.Length;
                WireWriter message = new WireWriter();
                MessageFactory.WriteHeader(message, 2005, reqID, 0, num2);
                message.WriteBytes(requestBytes);
                return message.ToBytes();
            }
            catch (Exception ex)
            {
                throw Messages.CreateError("createGetMoreMessage", "Create Client Request Message Failure: {0}.", NameUtil.Ag(ex));
            }
        }

        /// <summary>
        /// Sends getMore as a command document queried on $cmd with skip 0 and return -1. The
        /// cursor id is written as its decimal text, and the collection name goes in a second
        /// element.
        /// </summary>
        public static byte[] BuildGetMoreCommand(int reqID, string dbName, string bson, long cursorID, bool exhaust)
        {
            BsonDocumentWriter builder = new BsonDocumentWriter(null);
            builder.BeginDocument();
            builder.BeginElement("getMore", 18);
            builder.SetValue(string.Concat(cursorID));
            builder.EndElement();
            builder.BeginElement("collection", 2);
            builder.SetValue(bson);
            builder.EndElement();
            builder.EndDocument();
            byte[] message = MessageFactory.BuildQueryMessage(reqID, dbName, MessageFactory.CommandCollection, builder.ToBytes(), new byte[0], 0, -1,
                exhaust);
            return message;
        }

        /// <summary>
        /// The command ResolvePrimary sends to each replica entry.
        /// </summary>
        public static byte[] BuildIsMasterCommand()
        {
            BsonDocumentWriter builder = new BsonDocumentWriter(null);
            builder.BeginDocument();
            builder.BeginElement("isMaster", 1);
            builder.SetValue("1");
            builder.EndElement();
            builder.EndDocument();
            byte[] message = builder.ToBytes();
            return message;
        }

        /// <summary>
        /// Reads 36 bytes from offset: the four Int32 header fields, then flags, the 8-byte cursor
        /// id, startingFrom and numberReturned. For offset 0, numberReturned sits at bytes 32 to
        /// 35. Any failure, such as a short buffer, is rethrown as DataAccessException.
        /// </summary>
        public static ResponseHeader ReadHeader(byte[] requestBytes, int offset)
        {
            try
            {
                int messageLength = BinaryReaderBase.ToInt32At(requestBytes, offset);
                offset += 4;
                int requestID = BinaryReaderBase.ToInt32At(requestBytes, offset);
                offset += 4;
                int responseTo = BinaryReaderBase.ToInt32At(requestBytes, offset);
                offset += 4;
                int opCode = BinaryReaderBase.ToInt32At(requestBytes, offset);
                offset += 4;
                WireHeader wireHeader = new WireHeader(messageLength, requestID, responseTo, opCode);
                int responseFlags = BinaryReaderBase.ToInt32At(requestBytes, offset);
                offset += 4;
                long cursorID = BinaryReaderBase.ToInt64At(requestBytes, offset);
                offset += 8;
                int startingFrom = BinaryReaderBase.ToInt32At(requestBytes, offset);
                offset += 4;
                int numberReturned = BinaryReaderBase.ToInt32At(requestBytes, offset);
                ResponseHeader adbrec2000 = new ResponseHeader(wireHeader, responseFlags, cursorID, startingFrom, numberReturned);
                return adbrec2000;
            }
            catch (Exception ex)
            {
                throw new DataAccessException("readHeader", NameUtil.Ag(ex));
            }
        }
    }

    /// <summary>
    /// Base writer: every helper builds a small byte array and passes it through WriteBytes to the
    /// abstract WriteSegment, so subclasses implement only storage.
    /// </summary>
    internal abstract class ByteWriter : IBinaryWriter
    {
        public abstract void WriteSegment(byte[] p0, int p1, int p2);

        public abstract int GetLength();

        public abstract byte[] ToBytes();

        public abstract void Reset();

        protected ByteWriter() { }

        /// <summary>
        /// Keeps only the low 8 bits, so 300 is written as 44.
        /// </summary>
        public void WriteByte(int i)
        {
            byte[] anArray = new byte[1];
            anArray[0] = (byte)(255 & i);
            WriteBytes(anArray);
        }
        /// <summary>
        /// In C#, &gt;&gt; binds tighter than &amp;, so each byte is 255 &amp; (i &gt;&gt; k). The
        /// most significant byte goes first, so 0x1234 is written as 12 34.
        /// </summary>
        public void WriteInt16BigEndian(int i)
        {
            byte[] anArray = new byte[2];
            anArray[1] = (byte)(255 & i);
            anArray[0] = (byte)(255 & i >> 8);
            WriteBytes(anArray);
        }

        public void WriteInt24BigEndian(int i)
        {
            byte[] anArray = new byte[3];
            anArray[2] = (byte)(255 & i);
            anArray[1] = (byte)(255 & i >> 8);
            anArray[0] = (byte)(255 & i >> 16);
            WriteBytes(anArray);
        }

        public void WriteInt32BigEndian(int i)
        {
            byte[] anArray = new byte[4];
            anArray[3] = (byte)(255 & i);
            anArray[2] = (byte)(255 & i >> 8);
            anArray[1] = (byte)(255 & i >> 16);
            anArray[0] = (byte)(255 & i >> 24);
            WriteBytes(anArray);
        }

        public void WriteInt64BigEndian(long l)
        {
            byte[] anArray = new byte[8];
            anArray[7] = (byte)(255L & l);
            anArray[6] = (byte)(255L & l >> 8);
            anArray[5] = (byte)(255L & l >> 16);
            anArray[4] = (byte)(255L & l >> 24);
            anArray[3] = (byte)(255L & l >> 32);
            anArray[2] = (byte)(255L & l >> 40);
            anArray[1] = (byte)(255L & l >> 48);
            anArray[0] = (byte)(255L & l >> 56);
            WriteBytes(anArray);
        }

        /// <summary>
        /// Little-endian variants put the least significant byte first, so 0x1234 is written as 34
        /// 12; WriteInt32 is the form the wire header uses.
        /// </summary>
        public void WriteInt16(int i)
        {
            byte[] anArray = new byte[2];
            anArray[0] = (byte)(255 & i);
            anArray[1] = (byte)(255 & i >> 8);
            WriteBytes(anArray);
        }

        public void WriteInt24(int i)
        {
            byte[] anArray = new byte[3];
            anArray[0] = (byte)(255 & i);
            anArray[1] = (byte)(255 & i >> 8);
            anArray[2] = (byte)(255 & i >> 16);
            WriteBytes(anArray);
        }

        /// <summary>
        /// For example, 56 is written as 38 00 00 00.
        /// </summary>
        public void WriteInt32(int i)
        {
            byte[] anArray = new byte[4];
            anArray[0] = (byte)(255 & i);
            anArray[1] = (byte)(255 & i >> 8);
            anArray[2] = (byte)(255 & i >> 16);
            anArray[3] = (byte)(255 & i >> 24);
            WriteBytes(anArray);
        }

        public void WriteInt64(long l)
        {
            byte[] anArray = new byte[8];
            anArray[0] = (byte)(255L & l);
            anArray[1] = (byte)(255L & l >> 8);
            anArray[2] = (byte)(255L & l >> 16);
            anArray[3] = (byte)(255L & l >> 24);
            anArray[4] = (byte)(255L & l >> 32);
            anArray[5] = (byte)(255L & l >> 40);
            anArray[6] = (byte)(255L & l >> 48);
            anArray[7] = (byte)(255L & l >> 56);
            WriteBytes(anArray);
        }

        /// <summary>
        /// A null array throws here when b.Length is read.
        /// </summary>
        public void WriteBytes(byte[] b)
        {
            WriteSegment(b, 0, b.Length);
        }

        /// <summary>
        /// A null string makes EncodeString return null, and WriteBytes then throws.
        /// </summary>
        public void WriteString(string name, System.Text.Encoding code)
        {
            byte[] bytes = EncodeString(name, code);
            WriteBytes(bytes);
        }
        /// <summary>
        /// BitConverter returns bytes in the machine's order, so the reversal yields big-endian
        /// output on little-endian machines, where BitConverter.IsLittleEndian is true.
        /// </summary>
        public void WriteSingleBigEndian(float value)
        {
            byte[] bytes = SingleToBytes(value);
            bytes = ByteWriter.ReverseBytes(bytes);
            WriteBytes(bytes);
        }

        public void WriteSingle(float value)
        {
            byte[] bytes = SingleToBytes(value);
            WriteBytes(bytes);
        }

        public void WriteDoubleBigEndian(double value)
        {
            byte[] bytes = DoubleToBytes(value);
            bytes = ByteWriter.ReverseBytes(bytes);
            WriteBytes(bytes);
        }

        public void WriteDouble(double value)
        {
            byte[] bytes = DoubleToBytes(value);
            WriteBytes(bytes);
        }

        public static byte[] SingleToBytes(float f)
        {
            byte[] convertValue = System.BitConverter.GetBytes((float)f);
            byte[] bytes = convertValue;
            return bytes;
        }

        public static byte[] DoubleToBytes(double f)
        {
            byte[] convertValue = System.BitConverter.GetBytes((double)f);
            byte[] bytes = convertValue;
            return bytes;
        }

        /// <summary>
        /// Returns null for a null value. An encoding failure is rethrown as IOException with text
        /// from ErrorText.r.
        /// </summary>
        public static byte[] EncodeString(string value, System.Text.Encoding encoding)
        {
            byte[] codeBytes;
            if (value == null)
            {
                codeBytes = null;
            }
            else
            {
                try
                {
                    codeBytes = encoding.GetBytes(value);
                }
                catch (Exception ex)
                {
                    throw new System.IO.IOException(ErrorText.r(ex));
                }
            }
            return codeBytes;
        }

        /// <summary>
        /// Always throws IOException, using the given exception's message or a fixed text when it
        /// is null.
        /// </summary>
        protected void ThrowWriteError(Exception Err)
        {
            if (Err != null)
            {
                string message = "";
                message = Err.Message;
                throw new System.IO.IOException(message);
            }
            throw new System.IO.IOException("Cannot write bytes to the stream.");
        }

        /// <summary>
        /// Returns a new reversed array and leaves the input untouched; {1,2,3} gives {3,2,1}.
        /// </summary>
        public static byte[] ReverseBytes(byte[] b)
        {
            byte[] retval = new byte[b.Length];
            int pos = b.Length - 1;
            foreach (byte c in b)
            {
                retval[pos--] = c;
            }
            return retval;
        }
    }

    /// <summary>
    /// Writer backed by a ChunkBuffer; any failure while writing is turned into an IOException by
    /// ThrowWriteError.
    /// </summary>
    internal class MemoryByteWriter : ByteWriter
    {
        private ChunkBuffer buffer;
        public MemoryByteWriter()
        {
            buffer = new ChunkBuffer();
        }

        public override void WriteSegment(byte[] b, int offset, int aux)
        {
            try
            {
                buffer.VF(b, offset, aux);
            }
            catch (Exception ex)
            {
                ThrowWriteError(ex);
            }
        }

        public override int GetLength()
        {
            int chacercteristica = (int)buffer.C();
            return chacercteristica;
        }

        public override byte[] ToBytes()
        {
            byte[] bytes = buffer.o();
            return bytes;
        }

        public override void Reset()
        {
            buffer.E();
        }
    }

    /// <summary>
    /// Wire-message writer that adds the null-terminated strings used for collection names.
    /// </summary>
    internal sealed class WireWriter : MemoryByteWriter
    {
        /// <summary>
        /// Writes the encoded bytes followed by one 0 byte as the terminator.
        /// </summary>
        public void WriteCString(string value)
        {
            byte[] bytes = WireWriter.EncodeCString(value);
            WriteBytes(bytes);
            WriteByte(0);
        }

        internal static byte[] EncodeCString(string code)
        {
            // Encodes with ColumnDefinitionBuilder.r, naming "utf-8" as the encoding.
            byte[] bytes = ColumnDefinitionBuilder.r(code, "utf-8");
            return bytes;
        }
    }

    /// <summary>
    /// Three numbers rendered as text separated by colons.
    /// </summary>
    internal class TimestampValue
    {
        private static readonly string Pattern = "{0}:{1}:{2}";
        private long ticks;
        private int high;
        private int low;
        protected internal TimestampValue(long s1, int s2, int s3)
        {
            this.ticks = s1;
            this.high = s2;
            this.low = s3;
        }

        public override string ToString()
        {
            string patientDetails = Pattern;
            string handlingTableresult;
            // The arguments are passed in the order high, low, ticks, which differs from the
            // constructor's order. new TimestampValue(5, 1, 2) passes "1", "2" and "5" with the
            // pattern.
            handlingTableresult = NameUtil.aa(patientDetails, this.high.ToString(), this.low.ToString(), this.ticks.ToString());
            return handlingTableresult;
        }
    }
}
