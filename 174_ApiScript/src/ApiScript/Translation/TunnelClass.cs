/*
 * Holds the connection and schema layer for a MongoDB-backed SQL provider. MongoConnection builds
 * transport options from ConnectionSettings, opens the link, reads the server version, checks
 * compression support and authenticates databases on demand, remembering which ones already
 * succeeded. MongoDataProvider takes one MongoConnection per user connection from a
 * ClusterConnections registry and uses it to answer catalog, schema, table, column and index
 * queries through several schema reader classes. It also turns query descriptors into translator
 * plans or parsed shell commands, and routes batched inserts, updates and deletes to one writer
 * per batch. LoadSchemas must run before the batch methods, because it creates the writers and the
 * caches they use.
 */
using System;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Threading;
using System.IO;
using System.Security.Authentication;

namespace ApiScript.Translation {
    /// <summary>
    /// Keeps message arrays in a ChunkList in the order they were appended. Append always returns
    /// false, whatever the list holds. GetMessage and GetCount hand the index or the request
    /// straight to the list's xp and Fx, and ClearMessages empties it.
    /// </summary>
    internal sealed class MessageBuffer : IMessageBuffer {
		// Fields
		private readonly ChunkList<object[]> messages;

		// Constructors
		public MessageBuffer() {
			this.messages = new ChunkList<object[]>();
		}

		// Methods
		public bool Append(object[] message) {
			this.messages.Add(message);
			bool b = false;
			return b;
		}

		public object[] GetMessage(int index) {
			object[] b = this.messages.xp(index);
			return b;
		}

		public int GetCount() {
			int b = this.messages.Fx();
			return b;
		}

		public void ClearMessages() {
			this.messages.Clear();
		}
	}

	/// <summary>
	/// Holds four timeout values that are fixed at construction and exposed only through getters.
	/// Nothing in this class checks their range or units.
	/// </summary>
	internal class TimeoutSettings {
		// Fields
		private int connectTimeout;
		private int readTimeout;
		private int writeTimeout;
		private int waitTimeout;

		// Constructors
		public TimeoutSettings(int connectTimeout, int readTimeout, int writeTimeout, int waitTimeout) {
			this.connectTimeout = connectTimeout;
			this.readTimeout = readTimeout;
			this.writeTimeout = writeTimeout;
			this.waitTimeout = waitTimeout;
		}

		// Methods
		public int GetConnectTimeout() {
			int b = this.connectTimeout;
			return b;
		}

		public int GetReadTimeout() {
			int b = this.readTimeout;
			return b;
		}

		public int GetWriteTimeout() {
			int b = this.writeTimeout;
			return b;
		}

		public int GetWaitTimeout() {
			int b = this.waitTimeout;
			return b;
		}
	}

	/// <summary>
	/// Owns a single server link described by ConnectionSettings. The caller must call Open before
	/// sending, because SendMessage throws while the link is down. Authenticate may be called on
	/// every request, since each database that succeeds is recorded and not authenticated again.
	/// </summary>
	internal sealed class MongoConnection : ErrorHandler, ByteStreamOwner {
		// Fields
		private ChunkList<string> authenticatedDatabases;
		/// <summary>
		/// Built afresh by ConfigureOptions on every Open, so it stays null until the first Open.
		/// Close and IsOpen rely on it.
		/// </summary>
		private ConnectionOptions options;
		private ILogger logger;
		/// <summary>
		/// Next request id to hand out. NextRequestId wraps it back to 0 before it can reach
		/// int.MaxValue.
		/// </summary>
		private int requestId;
		/// <summary>
		/// Passed to the options object during Open and handed out by GetSessionState. It is
		/// readonly and lives as long as the connection.
		/// </summary>
		private readonly ReplyReassembler reassembler;
		private readonly ConnectionSettings settings;
		private readonly string connectionName;
		private DatabaseSession session;

		// Constructors
		public MongoConnection(DatabaseSession session, ILogger logger, ConnectionSettings settings, string connectionName) {
			this.settings = settings;
			this.authenticatedDatabases = new ChunkList<string>();
			this.requestId = 0;
			this.reassembler = new ReplyReassembler();
			this.connectionName = connectionName;
			this.logger = logger;
			this.session = session;
		}

		// Methods
		private void ConfigureOptions() {
			// Copies settings onto a new options object in a fixed order: SSH, the parent session,
			// SSL mode, firewall, and finally the connection name and logger. When UseSsh is
			// false, every SSH setting is skipped.
			this.options = new ConnectionOptions(this.settings.Server, this.settings.Port);
			string text;
			if (this.settings.UseSsh) {
				this.options.s(true);
				this.options.U(this.settings.SshServer);
				this.options.A(this.settings.SshPort);
				this.options.t(this.settings.SshUser);
				// The SSH password is applied when SshAuthMode passes the JJ test or matches
				// "Password" through SY, so password auth is what an unset mode falls back to.
				if (StringHelper.JJ(this.settings.SshAuthMode) || StringHelper.SY("Password", this.settings.SshAuthMode)) {
					this.options.o(this.settings.SshPassword);
				}
				this.options.h(this.settings.SshServerFingerprint);
				// A Verbosity of 5 or more triggers the extra K() call. The SSL branch applies the
				// same threshold to w().
				if (this.settings.Verbosity >= 5) {
					this.options.K();
				}
				// A client certificate is applied only when SshClientCert is set and the mode is
				// "PUBLIC_KEY". A certificate paired with any other mode is ignored.
				if (!StringHelper.JJ(this.settings.SshClientCert) && StringHelper.SY("PUBLIC_KEY", this.settings.SshAuthMode)) {
					this.options.P(this.settings.SshClientCertType, this.settings.SshClientCert, this.settings.SshClientCertPassword, this.settings.SshClientCertSubject);
				}
				if (!StringHelper.JJ(this.settings.SshAuthMode)) {
					this.options.E(this.settings.SshAuthMode);
				}
			}
			if (this.session != null) {
				this.options.d(this.session);
			}
			if (!this.settings.UseSsh) {
				// This option string is added only for connections without SSH.
				this.options.K("ReduceMemoryAllocation=true");
			}
			this.options.j(false);
			this.options.r(this.settings.Timeout);
			// With UseSsl the mode passed to b() is "IMPLICIT" and the server cert is always
			// applied, while the client cert is optional. Without UseSsl the mode is "NONE".
			if (this.settings.UseSsl) {
				if (!StringHelper.JJ(this.settings.SslClientCert)) {
					this.options.i(this.settings.SslClientCertType, this.settings.SslClientCert, this.settings.SslClientCertPassword, this.settings.SslClientCertSubject);
				}
				this.options.P(this.settings.SslServerCert);
				if (this.settings.Verbosity >= 5) {
					this.options.w();
				}
				this.options.b("IMPLICIT");
			}
			else {
				this.options.b("NONE");
			}

			// The firewall block runs only when FirewallServer passes the JJ check negatively.
			// Credentials are set only when FirewallUser is likewise present.
			if (!StringHelper.JJ(this.settings.FirewallServer)) {
				this.options.c(this.settings.FirewallServer);
				this.options.z(this.settings.FirewallPort);
				if (!StringHelper.JJ(this.settings.FirewallUser)) {
					this.options.gd(this.settings.FirewallUser);
					this.options.gs(this.settings.FirewallPassword);
				}
				text = this.settings.FirewallType;
				// FirewallType maps to a code as follows: "none" gives 0, "tunnel" gives 1,
				// "socks4" gives 2 and "socks5" gives 3. Any other text leaves gU uncalled.
				if (StringUtility.L(text, "none")) {
					this.options.gU(0);
				}
				else if (StringUtility.L(text, "tunnel")) {
					this.options.gU(1);
				}
				else if (StringUtility.L(text, "socks4")) {
					this.options.gU(2);
				}
				else if (StringUtility.L(text, "socks5")) {
					this.options.gU(3);
				}
			}
			this.options.y(this.connectionName);
			this.options.f(this.logger);
		}

		/// <summary>
		/// Rebuilds the options and then checks c(), the same test IsOpen returns. When that test
		/// fails, it retries after gA(true) plus j(), adding G() when both SSH and SSL are on, and
		/// throws if the test still fails.
		/// </summary>
		public void Open() {
			this.ConfigureOptions();
			if (!this.options.c()) {
				this.options.gA(true);
				if (this.settings.UseSsh && this.settings.UseSsl) {
					this.options.j();
					this.options.G();
				}
				else if (this.settings.UseSsh && !this.settings.UseSsl) {
					this.options.j();
				}

				if (!this.options.c()) {
					throw ErrorMessages.CreateException("open", "The connection fails.", new object[0]);
				}
			}
			// The reassembler must be attached before ReadServerVersion, because that method is
			// the first to send a command and read a reply.
			this.options.Q(this.reassembler);
			try {
				// The version is read first so that MinServerVersion is set, and a compression
				// request on a server older than 5.1 fails with a clear message before the
				// compression handshake is tried.
				this.ReadServerVersion();
				this.CheckCompression();
			}
			catch (ServerVersionException ex) {
				// A ServerVersionException whose t() matches "readHeader" under SZ is rethrown
				// with a hint to set UseSSL=True. Other ServerVersionExceptions propagate
				// unchanged.
				if (StringHelper.SZ("readHeader", ex.t())) {
					throw ErrorMessages.CreateException(null, "{0} Please try enabling SSL by setting UseSSL=True.",
						new object[] { ex.s() });
				}
				throw;
			}
		}

		/// <summary>
		/// Safe to call before Open or more than once, because it acts only when options exist and
		/// the c() test passes.
		/// </summary>
		public void Close() {
			if (this.options != null && this.options.c()) {
				this.options.b();
			}
		}

		public void Log(string message, int level) {
			if (this.logger != null) {
				this.logger.F(level, ErrorCodes.Cn, message, new object[0]);
			}
		}

		/// <summary>
		/// Returns the current id and then increments it. For example, with requestId at 2147483646
		/// the call returns 2147483646, the field becomes 2147483647 and is reset to 0, so
		/// int.MaxValue itself is never returned.
		/// </summary>
		public int NextRequestId() {
			int num = this.requestId++;
			if (this.requestId == 2147483647) {
				this.requestId = 0;
			}
			int i = num;
			return i;
		}

		/// <summary>
		/// Requires an open link and throws otherwise. It does not reopen the connection.
		/// </summary>
		public void SendMessage(byte[] message) {
			if (this.options.c()) {
				this.options.L(message);
			}
			else {
				throw ErrorMessages.CreateException("sendMessage", "The connection is not opened.", new object[0]);
			}
		}

		public ReplyReassembler GetSessionState() {
			ReplyReassembler b = this.reassembler;
			return b;
		}

		/// <summary>
		/// Runs only when compression is configured. Snappy maps to "snappy" and Zlib to "zlib";
		/// any other kind leaves text null in the request.
		/// </summary>
		private void CheckCompression() {
			if (this.settings.Compression == CompressionKind.NoCompressor) {
				return;
			}

			BsonDocumentWriter writer = null;
			string text = null;
			switch (this.settings.Compression) {
				case CompressionKind.Snappy:
					text = "snappy";
					break;
				case CompressionKind.Zlib:
					text = "zlib";
					break;
			}

			try {
				CommandClient client = new CommandClient(this);
				writer = client.SendIsMasterCompression(new string[] { text });
			} catch (Exception ex) {
				throw new ServerVersionException(null, StringHelper.sY(ex), ex);
			}

			BsonNode document = writer.GetDocument().xp(0);
			BsonNode compression = DocumentValueReader.FindNode(document, FieldPathNode.ParsePaths(new string[] { "compression" }, new string[] { "compression" }));
			// The server confirms a compressor by echoing a "compression" field in the first reply
			// document. When that field is missing, the requested type counts as unsupported.
			if (compression == null) {
				throw new ServerVersionException(null, ErrorMessages.Format("Server does not support this compression type [{0}].",
					new object[] { text }));
			}
		}

		private void ReadServerVersion() {
			string text;
			// The command targets AuthDatabase, or Database when AuthDatabase fails the JJ test,
			// or ProtocolConstants.AdminDatabase when both do.
			if (StringHelper.JJ(this.settings.AuthDatabase)) {
				text = this.settings.Database;
			} else {
				text = this.settings.AuthDatabase;
			}

			if (StringHelper.JJ(text)) {
				text = ProtocolConstants.AdminDatabase;
			}

			BsonDocumentWriter writer = null;

			try {
				CommandClient client = new CommandClient(this);
				writer = client.SendCommand("buildinfo", new object[] { text });
			} catch (Exception ex) {
				throw new ServerVersionException(null, StringHelper.sY(ex), ex);
			}

			BsonNode document = writer.GetDocument().xp(0);
			// The reply must contain a "version" field. RequireNotNull rejects it when it is
			// missing, and its value is cast straight to string.
			string text2 = (string)SharedHelpers.RequireNotNull<BsonNode>(DocumentValueReader.FindNode(document, FieldPathNode.ParsePaths(new string[] { "version" }, new string[] { "version" })), "version").Value;
			// For the LOCAL service kind, the reported version is ignored and MinServerVersion is
			// set to 5.1. That means the compression check below can never reject a LOCAL server.
			if (this.settings.ServiceKind == ServerType.LOCAL) {
				this.settings.MinServerVersion = ServerVersion.Version5_1;
			}
			else {
				this.settings.MinServerVersion = new ServerVersion(text2);
			}

			if (this.settings.MinServerVersion.CompareTo(ServerVersion.Version5_1) < 0 && this.settings.Compression != CompressionKind.NoCompressor) {
				throw new ServerVersionException(null, ErrorMessages.Format("Compression feature is only available for servers whose version is later than 5.1.0.", new object[0]));
			}

			this.Log(ErrorMessages.Format("The MongoDB server version is {0}.", new object[] { text2 }), 2);
		}

		/// <summary>
		/// Does a linear scan of the recorded names, comparing each one through SY. It returns on
		/// the first match.
		/// </summary>
		private bool IsAuthenticated(string database) {
			bool flag = false;
			int i = 0;
			while (i < this.authenticatedDatabases.Fx()) {
				if (StringHelper.SY(this.authenticatedDatabases.xp(i), database)) {
					flag = true;
					break;
				}
				i++;
			}
			bool b = flag;
			return b;
		}

		public ServerVersion GetServerInfo() {
			ServerVersion b = this.settings.MinServerVersion;
			return b;
		}

		/// <summary>
		/// Nothing happens when User fails the JJ test and EmptyKey is not "X509", which lets X509
		/// authenticate without a user name. When AuthDatabase is set, that database is
		/// authenticated and recorded instead of the requested one. For example, with AuthDatabase
		/// "admin", Authenticate("sales") records "admin", and a later Authenticate("inventory")
		/// returns early.
		/// </summary>
		public void Authenticate(string database) {
			if (StringHelper.JJ(this.settings.User) && !StringHelper.SY("X509", this.settings.EmptyKey)) {
				return;
			}

			if (this.IsAuthenticated(database)) {
				return;
			}

			string text;
			if (StringHelper.JJ(this.settings.AuthDatabase)) {
				text = database;
			} else {
				text = this.settings.AuthDatabase;
				if (this.IsAuthenticated(text)) {
					return;
				}
			}

			Authenticator authenticator = Authenticator.CreateFor(this, this.settings.EmptyKey);
			PathBuilder message = new PathBuilder();
			// The authenticator writes its failure text into message. That text is logged at level
			// 1 and included in the thrown error, which names the requested database rather than
			// the auth database.
			bool flag = authenticator.Authenticate(text, message);
			if (flag) {
				this.authenticatedDatabases.Add(text);
			} else {
				this.Log(message.ToString(), 1);
				throw ErrorMessages.CreateException("authDatabase", "Failed to authenticate database '{0}', {1}.",
					new object[] { database, message.ToString() });
			}
		}

		public ConnectionSettings GetSettings() {
			ConnectionSettings b = this.settings;
			return b;
		}

		public DatabaseSession GetParentConnection() {
			DatabaseSession b = this.session;
			return b;
		}

		/// <summary>
		/// Each of the three log helpers below builds one line of comma-separated fields and writes
		/// it at level 3, and only when a logger was supplied.
		/// </summary>
		public void LogQueryRequest(int requestId, string database, string collection, bool slaveOk, int numberToSkip, int numberToReturn) {
			PathBuilder message = new PathBuilder();
			message.MN("Query Request: ").MN("RequestID: " + requestId + ", ").MN("DataBase: " + database + ", ").MN("Collection: " + collection + ", ").MN("SlaveOK: " + slaveOk + ", ").MN("NumberToSkip: " + numberToSkip + ", ").MN("numberToReturn: " + numberToReturn);
			this.Log(message.ToString(), 3);
		}

		public void LogQueryMoreRequest(int requestId, string database, string collection, long cursorId, int numberToReturn) {
			PathBuilder message = new PathBuilder();
			message.MN("Query Request More: ").MN("RequestID: " + requestId + ", ").MN("DataBase: " + database + ", ").MN("Collection: " + collection + ", ").MN("CursorID: " + cursorId + ", ").MN("NumberToReturn: " + numberToReturn);
			this.Log(message.ToString(), 3);
		}

		public void LogQueryResponse(int requestId, int responseId, long cursorId, int numberReturned) {
			PathBuilder message = new PathBuilder();
			message.MN("Query Response: ").MN("RequestId: " + requestId + ", ").MN("ResponseID: " + responseId + ", ").MN("CursorID: " + cursorId + ", ").MN("NumberReturned: " + numberReturned);
			this.Log(message.ToString(), 3);
		}

		public bool IsOpen() {
			bool b = this.options.c();
			return b;
		}
	}

	/// <summary>
	/// Answers metadata and query calls for one user connection, resolving its MongoConnection from
	/// the cluster on each call. It also implements IUpdateWriter by forwarding batch work to
	/// whichever of its three writers the current batch chose.
	/// </summary>
	internal class MongoDataProvider : SchemaProviderBase, IUpdateWriter {
		private DatabaseSession session;
		private ConnectionSettings settings;
		private string userConnection;
		private IUpdateWriter insertOperation = null;
		private IUpdateWriter updateOperation = null;
		private IUpdateWriter deleteOperation = null;
		/// <summary>
		/// The writer the current batch is using. It stays set after ExecuteBatch so results can be
		/// read, and StartNextBatch clears it when the next batch begins.
		/// </summary>
		private IUpdateWriter currentOperation = null;
		/// <summary>
		/// Set by ExecuteBatch and consumed by StartNextBatch, so the next Add or Append starts a
		/// fresh batch.
		/// </summary>
		private bool batchExecuted = false;
		private FileFinder fileFinder;
		/// <summary>
		/// Caches, per ".rsd" file name, whether fileFinder found the file, so each name is looked
		/// up only once. It is created in LoadSchemas.
		/// </summary>
		private ColumnMap<string, bool> schemaFileCache;
		private ColumnMap<string, CacheEntry> entryCache;
		private bool supportEnhancedSql = true;
		private readonly ClusterConnections cluster = new ClusterConnections();

		public MongoDataProvider(DatabaseSession session) : base(session) {
			this.session = session;
			// The "_userconnection" value keys this session in the cluster. Every later call looks
			// up its connection by this key.
			this.userConnection = this.session.IS("_userconnection");
			this.cluster.AddMember(this.userConnection, session);
			ClusterMember member = this.cluster.FindMember(this.userConnection);
			if (member != null) {
				this.settings = member.Address;
			}

			// When reading or converting "SupportEnhancedSQL" throws, the exception is swallowed
			// and the field keeps its default of true.
			try {
				this.supportEnhancedSql = StringHelper.SM(this.session.IS("SupportEnhancedSQL"), true);
			}
			catch (Exception) { }
		}

		public override CatalogInfo[] GetCatalogs() {
			CatalogInfo[] array = ((DataSession)(object)this.session).IS();
			return array;
		}

		public override DatabaseInfo[] GetSchemas(string catalog) {
			if (catalog == null) {
				catalog = this.session.CZ();
			}

			DatabaseInfo[] result;
			// When BrowsAbleSchemas is set, the schema list comes only from its comma-separated
			// pieces and the server is not contacted.
			if (!StringHelper.JJ(this.session.IS("BrowsAbleSchemas"))) {
				string[] array = StringHelper.kq(this.session.IS("BrowsAbleSchemas"), ",");
				ArrayBuilder builder = new ArrayBuilder();
				string[] array2 = array;
				for (int i = 0; i < array2.Length; i++) {
					string text = array2[i];
					builder.G(new DatabaseInfo(catalog, text, null));
				}

				result = builder.c();
			}
			else {
				MongoConnection connection = this.cluster.GetConnection(this.userConnection);
				try {
					// Listing databases needs admin rights. If authenticating against admin fails
					// but a Database is configured, that single database is returned; with no
					// Database configured, the error is rethrown.
					connection.Authenticate(ProtocolConstants.AdminDatabase);
				}
				catch (Exception) {
					if (StringHelper.JJ(this.settings.Database)) {
						throw;
					}

					return new DatabaseInfo[] {
						new DatabaseInfo(catalog, this.settings.Database, null)
					};
				}

				CollectionSchemaBase schema = new SampleSchemaGenerator(connection, catalog);
				result = schema.ListDatabases();
			}

			return result;
		}

		public override CollectionInfo[] GetColumns(string catalog, string schema, string table, string[] types) {
			// A null types array means both tables and views. Each entry adds collections for
			// "TABLE" and views for "VIEW", matched through SY.
			if (types == null) {
				types = new string[] {
					"TABLE", "VIEW"
				};
			}

			CollectionHandle collected = new CollectionHandle();
			string[] array = types;
			for (int i = 0; i < array.Length; i++) {
				string strA = array[i];
				if (StringHelper.SY("TABLE", strA)) {
					this.AddCollections(catalog, schema, collected);
				}

				if (StringHelper.SY("VIEW", strA)) {
					this.AddViews(catalog, schema, collected);
				}
			}

			CollectionInfo[] result = collected.y();
			return result;
		}

		private void AddCollections(string catalog, string schema, CollectionHandle collected) {
			if (catalog == null) {
				catalog = this.session.CZ();
			}

			// The schema falls back to the configured Database. If that is empty as well, every
			// database from GetSchemas is scanned, and a failure in one database is logged at
			// level 1 and skipped so the rest are still listed.
			if (StringHelper.JJ(schema)) {
				schema = this.settings.Database;
			}

			MongoConnection connection = this.cluster.GetConnection(this.userConnection);
			CollectionSchemaBase schemaReader = new SampleSchemaGenerator(connection, catalog);
			if (StringHelper.JJ(schema)) {
				DatabaseInfo[] array = this.GetSchemas(catalog);
				DatabaseInfo[] array2 = array;
				for (int i = 0; i < array2.Length; i++) {
					DatabaseInfo database = array2[i];
					try {
						this.AddDatabaseCollections(connection, database.o(), schemaReader, collected);
					}
					catch (Exception ex) {
						connection.Log(StringHelper.sY(ex), 1);
					}
				}
			}
			else {
				this.AddDatabaseCollections(connection, schema, schemaReader, collected);
			}
		}

		/// <summary>
		/// Authenticates before reading, because the schema query runs against that database.
		/// </summary>
		private void AddDatabaseCollections(MongoConnection connection, string database, CollectionSchemaBase schemaReader, CollectionHandle collected) {
			connection.Authenticate(database);
			collected.E(schemaReader.RunSchemaQuery(database));
		}

		private void AddViews(string catalog, string schema, CollectionHandle collected) {
			if (catalog == null) {
				catalog = this.session.CZ();
			}

			if (StringHelper.JJ(schema)) {
				schema = this.settings.Database;
			}

			MongoConnection connection = this.cluster.GetConnection(this.userConnection);
			// Same scan as AddCollections, but the ViewAwareSchemaProvider reader is used and its
			// GetFallbackFields result is collected.
			CollectionSchemaBase schemaReader = new ViewAwareSchemaProvider(connection, catalog);
			if (StringHelper.JJ(schema)) {
				DatabaseInfo[] array = this.GetSchemas(catalog);
				DatabaseInfo[] array2 = array;
				for (int i = 0; i < array2.Length; i++) {
					DatabaseInfo database = array2[i];
					try {
						this.AddDatabaseViews(database.o(), connection, schemaReader, collected);
					}
					catch (Exception ex) {
						connection.Log(StringHelper.sY(ex), 1);
					}
				}
			}
			else {
				this.AddDatabaseViews(schema, connection, schemaReader, collected);
			}
		}

		private void AddDatabaseViews(string database, MongoConnection connection, CollectionSchemaBase schemaReader, CollectionHandle collected) {
			connection.Authenticate(database);
			collected.E(schemaReader.GetFallbackFields(database));
		}

		public override ColumnDefinition[] GetTables(string catalog, string schema, string table, string column) {
			if (catalog == null) {
				catalog = this.session.CZ();
			}

			if (StringHelper.JJ(schema)) {
				schema = this.settings.Database;
			}

			// Unlike the collection and view listings, column lookup needs a single database and
			// fails when neither the argument nor the settings supply one.
			if (StringHelper.JJ(schema)) {
				throw ErrorMessages.CreateException(null, "The Database can't be empty.", new object[0]);
			}

			MongoConnection connection = this.cluster.GetConnection(this.userConnection);
			connection.Authenticate(schema);
			CollectionKind kind = SharedHelpers.GetCollectionKind(this.session, schema, table);
			// An Unknown kind is treated as a View only when the table name, split on "," and the
			// first PeriodsSeparator character, yields a first node that has children. Otherwise
			// the collection or view is reported as missing.
			if (kind == CollectionKind.Unknown) {
				ConnectionSettings connectionSettings = ConnectionSettings.FromSettings(this.session);
				FieldPathNode root = FieldPathNode.ParseNodes(new string[] { table }, new string[] { table }, ",",
					connectionSettings.PeriodsSeparator[0]);
				FieldPathNode node = root.children.xp(0);
				if (node.children == null || node.children.Fx() == 0) {
					throw ErrorMessages.CreateException(null, "The collection or view '{0}' doesn't exist.",
						new object[] { table });
				}

				kind = CollectionKind.View;
			}

			CollectionSchemaBase schemaReader;
			// Reader selection works by kind: Collection uses ViewAwareSchemaProvider and View
			// uses ColumnSchemaProvider. Any remaining kind uses ViewAwareSchemaProvider when
			// UseFindApi is set, and SampleSchemaGenerator otherwise.
			if (kind == CollectionKind.Collection) {
				schemaReader = new ViewAwareSchemaProvider(connection, catalog);
			}
			else if (kind == CollectionKind.View) {
				schemaReader = new ColumnSchemaProvider(connection, catalog);
			}
			else if (this.settings.UseFindApi) {
				schemaReader = new ViewAwareSchemaProvider(connection, catalog);
			}
			else {
				schemaReader = new SampleSchemaGenerator(connection, catalog);
			}

			ColumnDefinition[] result = schemaReader.ReadSampleColumns(schema, table);
			// The label passed on depends on the kind: View passes "ArrayObject", Collection
			// passes "View", and any other kind passes "Collection".
			if (kind == CollectionKind.View) {
				this.LoadSchemaGuarded(catalog, schema, table, column, "ArrayObject");
			}
			else if (kind == CollectionKind.Collection) {
				this.LoadSchemaGuarded(catalog, schema, table, column, "View");
			}
			else {
				this.LoadSchemaGuarded(catalog, schema, table, column, "Collection");
			}
			return result;
		}

		public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table) {
			ForeignKeyInfo[] result = CursorFactory2.h((DataSession)(object)this.session, catalog, schema, table);
			return result;
		}

		/// <summary>
		/// Authenticates against the schema and returns the reader's GetIndexes result for that
		/// database. The procedure argument plays no part.
		/// </summary>
		public override ColumnInfo[] GetProcedures(string catalog, string schema, string procedure) {
			if (catalog == null) {
				catalog = this.session.CZ();
			}

			if (StringHelper.JJ(schema)) {
				schema = this.settings.Database;
			}

			MongoConnection connection = this.cluster.GetConnection(this.userConnection);
			connection.Authenticate(schema);
			CollectionSchemaBase schemaReader = new SampleSchemaGenerator(connection, catalog);
			ColumnInfo[] result = schemaReader.GetIndexes(schema);
			return result;
		}

		public override IndexInfo[] GetIndexes(string catalog, string schema, string table) {
			if (catalog == null) {
				catalog = this.session.CZ();
			}

			if (StringHelper.JJ(schema)) {
				schema = this.settings.Database;
			}

			MongoConnection connection = this.cluster.GetConnection(this.userConnection);
			connection.Authenticate(schema);
			CollectionSchemaBase schemaReader = new SampleSchemaGenerator(connection, catalog);
			IndexInfo[] result = schemaReader.GetDocumentTypes(schema, table);
			return result;
		}

		/// <summary>
		/// This method and GetConstraints always return empty arrays and never contact the server.
		/// </summary>
		public override ColumnInfo[] GetReferencedKeys(string catalog, string schema, string table) {
			ColumnInfo[] result = new ColumnInfo[0];
			return result;
		}

		public override IndexInfo[] GetConstraints(string catalog, string schema, string table) {
			IndexInfo[] result = new IndexInfo[0];
			return result;
		}

		public override ExecutionRequest BuildQuery(QueryDescriptor descriptor) {
			ExecutionRequest result = new MongoCommand(this.session, descriptor);
			return result;
		}

		public override MongoDataReader ExecuteQuery(ExecutionRequest request) {
			MongoDataReader result = null;
			return result;
		}

		/// <summary>
		/// Resolves the target database, picks a connection, authenticates, and then builds a plan
		/// through one of three paths. These are script info, a parsed query shape, or a raw shell
		/// command parsed from entry.E().
		/// </summary>
		public override CommandResult ExecuteCommand(ExecutionRequest request, ParameterList parameters, int flags) {
			QueryDescriptor descriptor = request.OO();
			CacheEntry entry = descriptor.b();
			QueryShape shape = entry.n() != null ? entry.n().RF() : null;
			string text;
			// The database comes from the query shape when it names one, and from the configured
			// Database otherwise.
			if (shape != null && shape.n() != null) {
				text = shape.n();
			}
			else {
				text = this.settings.Database;
			}

			MongoConnection connection = null;
			// Copy, Group and MapReduce requests go to a server chosen by SelectServer in LOCAL
			// mode. All other requests use the user connection's default connection.
			if (descriptor.b().G() == NodeKind.Copy || descriptor.b().G() == NodeKind.Group || descriptor.b().G() == NodeKind.MapReduce) {
				connection = this.cluster.SelectServer(this.userConnection, ConnectionMode.LOCAL, null);
			}
			else {
				connection = this.cluster.GetConnection(this.userConnection);
			}

			connection.Authenticate(text);
			if (this.supportEnhancedSql && descriptor.b().n() != null && descriptor.b().n().RR() != null) {
				CacheEntry copy = new CacheEntry(descriptor.b().n());
				RequestBuilder transformer = new ArrayNodeUnwrapper();
				transformer.Cl(copy);
				transformer = new ArrayTypeTransformer();
				transformer.Cl(copy);
			}

			QueryPlanBase plan = null;
			// Requests that carry "@scriptinfo" are built by TableTranslatorFactory. Inserts on
			// that path are wrapped in a ProjectedCursor that uses the entry's RW() value.
			if (descriptor.o() != null && descriptor.o().ContainsKey("@scriptinfo") && entry.n() != null) {
				plan = new TableTranslatorFactory(this.session, connection, descriptor, parameters).Create();
				if (descriptor.b().G() == NodeKind.Insert) {
					return new ProjectedCursor(plan.BuildResult(), descriptor.b().n().RW());
				}

				return plan.BuildResult();
			}

			if (descriptor.b().G() == NodeKind.Insert) {
				if (descriptor.b().b().RF().nn()) {
					new BsonPathFieldTransformer(CursorFactory2.m(this.session, null, text, shape.E())).Cl(descriptor.b());
				}

				if (descriptor.b().b().Rp()) {
					descriptor.b().b().Fa(new CollectionResolver(this.session, text, shape.E()));
				}
			}

			CursorQueryRunner factory;
			// With a shape present, a TableReference match selects FilteredTranslatorFactory.
			// Otherwise TranslatorFactory is used, with its last argument true only when flags
			// equals exactly 16.
			if (shape != null) {
				TableReference tableReference = TableReference.Find(shape, this.session);
				if (tableReference != null) {
					factory = new FilteredTranslatorFactory(this.session, connection, entry.n(), parameters);
				}
				else {
					factory = new TranslatorFactory(this.session, connection, entry.n(), parameters, flags == 16);
				}

				plan = factory.Create();
				// A null plan is not an error: the query text is logged at level 0 and an empty
				// cursor is returned.
				if (plan == null) {
					connection.Log(ErrorMessages.Format("The query '{0}' is not supported.", new object[] { entry.E() }), 0);
					return new EmptyCursor();
				}

				return plan.BuildResult();
			}

			// With no shape, the entry text is parsed as a shell command. A parse failure is
			// rethrown with both the command and the cause in the message.
			ShellCommandParser parser = new ShellCommandParser(entry.E());
			try {
				parser.Parse();
			}
			catch (Exception ex) {
				throw ErrorMessages.CreateException("executeQuery", "Unable to parse the shell command, {0}, {1}.",
					new object[] { entry.E(), StringHelper.sY(ex) });
			}

			// When Fx() of the parsed d() exceeds 1, FilteredTranslatorFactory is used; otherwise
			// TranslatorFactory is used with flag false. Neither path passes parameters.
			if (parser.GetParsed().d().Fx() > 1) {
				factory = new FilteredTranslatorFactory(this.session, connection, parser.GetParsed(), null);
			}
			else {
				factory = new TranslatorFactory(this.session, connection, parser.GetParsed(), null, false);
			}

			plan = factory.Create();
			if (null != plan) {
				return plan.BuildResult();
			}

			connection.Log(ErrorMessages.Format("The query '{0}' is not supported.", new object[] { entry.E() }), 0);
			return new EmptyCursor();
		}

		/// <summary>
		/// Acts as a connection test by authenticating against the configured Database when one is
		/// set. A ServerVersionException is reported as a test-connection failure that points to
		/// the credentials or the Database.
		/// </summary>
		public override void BeginTransaction() {
			MongoConnection connection = this.cluster.GetConnection(this.userConnection);
			try {
				if (!StringHelper.JJ(this.settings.Database)) {
					connection.Authenticate(this.settings.Database);
				}
			}
			catch (ServerVersionException ex) {
				throw ErrorMessages.CreateException("executeQuery", "Test connection failed with error: {0}. This could be caused by incorrect credentials or an invalid Database in the connection settings.",
					new object[] { StringHelper.sY(ex) });
			}
		}

		public override void LoadSchemas() {
			// Settings are reloaded from the session here, replacing the value taken from the
			// cluster member in the constructor.
			this.settings = ConnectionSettings.FromSettings(this.session);
			this.settings.ValidateReadPreference();
			MongoConnection connection = this.cluster.GetConnection(this.userConnection);
			if (this.session is DataSession) {
				base.LoadSchemas();
			}

			// When CmkLocation is set, the master key is fetched through the connection and stored
			// in the settings' SslCertBytes.
			if (!StringHelper.JJ(connection.GetSettings().CmkLocation)) {
				CredentialKeyProviderBase keyProvider = new EncryptionKeyProvider(new CommandExecutor(this.session, connection), connection.GetSettings().CmkLocation);
				connection.GetSettings().SslCertBytes = keyProvider.GetMasterKey();
			}

			// The writers, fileFinder and both caches are created here. The batch methods depend
			// on them, so they can only be used after this method has run.
			this.insertOperation = new InsertOperation2(this.session, connection);
			this.updateOperation = new UpdateCommandBuilder(this.session, connection);
			this.deleteOperation = new DeleteOperation(this.session, connection);
			if (this.session is DataSession) {
				this.fileFinder = new FileFinder((DataSession)(object)this.session, null);
			}

			this.schemaFileCache = new ColumnMap<string, bool>();
			this.entryCache = new ColumnMap<string, CacheEntry>();
		}

		/// <summary>
		/// Removes this user connection's member from the cluster.
		/// </summary>
		public override void CommitTransaction() {
			this.cluster.RemoveMember(this.userConnection);
		}

		public override ConnectionWrapper GetInnerEngine() {
			ConnectionWrapper result = null;
			return result;
		}

		/// <summary>
		/// The first of z(), nn() and v() that is not null picks the insert, update or delete
		/// writer. If none is set, nothing is queued and currentOperation stays as it was.
		/// </summary>
		public void AddBatchCommand(ExecutionRequest request, CacheEntry entry) {
			this.StartNextBatch();
			if (entry.z() != null) {
				this.insertOperation.AddBatchCommand(request, entry);
				this.currentOperation = this.insertOperation;
			}
			else if (entry.nn() != null) {
				this.updateOperation.AddBatchCommand(request, entry);
				this.currentOperation = this.updateOperation;
			}
			else if (entry.v() != null) {
				this.deleteOperation.AddBatchCommand(request, entry);
				this.currentOperation = this.deleteOperation;
			}
		}

		private void StartNextBatch() {
			if (this.batchExecuted) {
				this.currentOperation = null;
				this.batchExecuted = false;
			}
		}

		public void AppendBatchCommand(ExecutionRequest request, CacheEntry entry, ParameterList parameters) {
			this.StartNextBatch();
			if (this.currentOperation == null) {
				// Runs only for the first command of a batch. The key is c() plus ".rsd", so c()
				// "orders" gives "orders.rsd", and whether fileFinder finds that file is cached in
				// schemaFileCache.
				string key = entry.n().c() + ".rsd";
				bool flag = false;
				if (this.schemaFileCache.ContainsKey(key)) {
					flag = this.schemaFileCache.U(key);
				}
				else {
					flag = (this.fileFinder.i(key) != null);
					this.schemaFileCache.j(key, flag);
				}

				// When the file exists and entryCache holds an entry for this command text, that
				// cached entry replaces the one passed in.
				if (flag && this.entryCache.ContainsKey(entry.E())) {
					entry = this.entryCache.U(entry.E());
				}
			}

			if (entry.z() != null) {
				this.insertOperation.AppendBatchCommand(request, entry, parameters);
				this.currentOperation = this.insertOperation;
			}
			else if (entry.nn() != null) {
				this.updateOperation.AppendBatchCommand(request, entry, parameters);
				this.currentOperation = this.updateOperation;
			}
			else if (entry.v() != null) {
				this.deleteOperation.AppendBatchCommand(request, entry, parameters);
				this.currentOperation = this.deleteOperation;
			}

			// An entry that matches no writer, with no earlier command in the batch, ends up here
			// with an ArgumentException.
			if (this.currentOperation == null) {
				throw new ArgumentException(ErrorMessages.Format("Invalid batch operation.", new object[0]));
			}
		}

		/// <summary>
		/// Requires a prior Add or Append in the current batch.
		/// </summary>
		public void ExecuteBatch() {
			if (this.currentOperation == null) {
				throw new ArgumentException(ErrorMessages.Format("Invalid batch operation.", new object[0]));
			}

			this.currentOperation.ExecuteBatch();
			// The current operation stays available for GetBatchUpdateCounts and the other
			// getters, and is cleared when the next batch starts.
			this.batchExecuted = true;
		}

		/// <summary>
		/// This getter and the three below require a chosen writer and throw ArgumentException
		/// otherwise. After ExecuteBatch they report on that batch until the next Add or Append
		/// clears it.
		/// </summary>
		public int[] GetBatchUpdateCounts() {
			if (this.currentOperation == null) {
				throw new ArgumentException(ErrorMessages.Format("Invalid batch operation.", new object[0]));
			}

			int[] result = this.currentOperation.GetBatchUpdateCounts();
			return result;
		}

		public int GetBatchRecordCount(int index) {
			if (this.currentOperation == null) {
				throw new ArgumentException(ErrorMessages.Format("Invalid batch operation.", new object[0]));
			}

			int result = this.currentOperation.GetBatchRecordCount(index);
			return result;
		}

		public System.Exception GetBatchError(int index) {
			if (this.currentOperation == null) {
				throw new ArgumentException(ErrorMessages.Format("Invalid batch operation.", new object[0]));
			}

			System.Exception result = this.currentOperation.GetBatchError(index);
			return result;
		}

		public int GetBatchSize() {
			if (this.currentOperation == null) {
				throw new ArgumentException(ErrorMessages.Format("Invalid batch operation.", new object[0]));
			}

			int result = this.currentOperation.GetBatchSize();
			return result;
		}

		/// <summary>
		/// Every option name and value is accepted and ignored.
		/// </summary>
		public void ApplyOption(string name, string value) { }
	}
}
