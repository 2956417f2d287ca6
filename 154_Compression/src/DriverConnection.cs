using System;
namespace Compression {
	internal partial class DriverConnection : ExecutionRequest, ConfigurationSource, IDriverFeatures {
		internal sealed partial class ChildCollectionVisitor : IMetadataNode {
			/// <summary>
			/// Does nothing when W is null; otherwise forwards the flush to every child node in
			/// enumeration order.
			/// </summary>
			public void Flush() {
				bool empty = W == null;
				if (!empty) {
					using (ItemEnumerator<IMetadataNode> children = W.i()) {
						while (children.MoveNext()) {
							IMetadataNode child = children.Current;
							child.Flush();
						}
					}
				}
			}
			/// <summary>
			/// Forwards the column reference to every child. A null W makes this a no-op rather
			/// than an error.
			/// </summary>
			public void Accept(ColumnRef column) {
				bool empty = W == null;
				if (!empty) {
					using (ItemEnumerator<IMetadataNode> children = W.i()) {
						while (children.MoveNext()) {
							IMetadataNode child = children.Current;
							child.Accept(column);
						}
					}
				}
			}
		}
		/// <summary>
		/// Builds and caches one layered ConnectionHandle per flag combination. Flag bits combine
		/// freely. For example, a store handler type plus user views plus the metadata cache gives
		/// 2 | 4 | 8 | 16 = 30.
		/// </summary>
		internal sealed class MetadataCache {
			private static long FlagBase = 2L;
			private static long FlagMetadataCache = 4L;
			private static long FlagStoreHandler = 8L;
			public static long FlagUserViews = 16L;
			public readonly long Capabilities;
			public readonly long CacheFlags;
			private DriverConnection connection;
			private KeyValueMap<long, ConnectionHandle> handles = new KeyValueMap<long, ConnectionHandle>();
			public MetadataCache(DriverConnection connection) {
				this.connection = connection;
				this.Capabilities = ComputeCapabilities();
				CacheFlags = ComputeCacheFlags();
			}
			/// <summary>
			/// Uses double-checked locking. The first lookup runs without the lock for speed, and
			/// the lookup is repeated under the lock so two threads asking for the same flags never
			/// build two handles.
			/// </summary>
			public ConnectionHandle GetOrCreateStore(long flags) {
				ConnectionHandle handle = handles.X(flags);
				bool lockTaken;
				ConnectionHandle result;
				bool exists = !(handle == null);
				KeyValueMap<long, ConnectionHandle> syncRoot = null;
				if (!exists) {
					lockTaken = false;
					try {
						System.Threading.Monitor.Enter((object)(syncRoot = handles), ref lockTaken);
						handle = handles.X(flags);
						exists = !(handle == null);
						if (!exists) {
							handle = CreateHandle(flags);
							handles.T(flags, handle);
						}
					}
					finally {
						if (lockTaken) {
							System.Threading.Monitor.Exit((object)syncRoot);
						}
					}
				}
				result = handle;
				return result;
			}
			/// <summary>
			/// Runs entirely under the same lock as GetOrCreateStore, so no handle can be created
			/// while the map is being emptied. Each handle flushes its pending transactions before
			/// it is removed from the map.
			/// </summary>
			public void ReleaseAll() {
				KeyValueMap<long, ConnectionHandle> syncRoot = null;
				bool lockTaken;
				lockTaken = false;
				try {
					System.Threading.Monitor.Enter((object)(syncRoot = handles), ref lockTaken);
					KeyEnumerator keys = handles.B();
					while (keys.SO()) {
						long key = (long)keys.MZ();
						ConnectionHandle handle = handles.X(key);
						bool flushable = handle is IFlushable;
						if (flushable) {
							((IFlushable)handle).FlushTransactions();
						}
						handles.P(key);
					}
				}
				finally {
					if (lockTaken) {
						System.Threading.Monitor.Exit((object)(syncRoot));
					}
				}
			}
			/// <summary>
			/// Each enabled layer wraps the one built before it, so the order of these steps fixes
			/// the stack. The base handle is innermost, then VE, the metadata cache and the handler
			/// store, and user views end up outermost. Reordering the steps changes which layer
			/// sees a call first.
			/// </summary>
			private ConnectionHandle CreateHandle(long flags) {
				ConnectionHandle handle = connection.FI();
				string message;
				object viewsStore;
				ConnectionHandle result;
				bool skip = (flags & FlagBase) <= 0L;
				if (!skip) {
					handle = new DriverConnection.VE(handle, connection);
				}
				skip = (flags & FlagMetadataCache) <= 0L;
				if (!skip) {
					// Initialize runs here, so a cache that cannot be set up fails handle creation
					// at once. The failure is logged and rethrown with the same message, and the
					// half-built handle is never stored.
					handle = new CachedSchemaContext(connection, handle);
					try {
						handle.Initialize();
					}
					catch (Exception ex) {
						message = StringUtil.yF(ex);
						connection.qF(1, Diagnostics2.pU, message, new object[0]);
						throw new Exception(message, ex);
					}
				}
				skip = (flags & FlagStoreHandler) <= 0L;
				if (!skip) {
					handle = new HandlerStore(connection, handle, CreateStoreHandler());
				}
				skip = (flags & FlagUserViews) <= 0L;
				if (!skip) {
					handle = new UserViewsStore(connection, handle);
					// The user-defined views reader is attached only when that setting exists. The
					// view factory below is attached in every case.
					skip = connection.k("UserDefinedViewsStore") == null;
					if (!skip) {
						viewsStore = connection.k("UserDefinedViewsStore");
						((UserViewsStore)handle).l(new UserDefinedViewsReader(connection, viewsStore));
					}
					((UserViewsStore)handle).l(ViewFactory.m(connection, connection.tP()));
				}
				result = handle;
				return result;
			}
			/// <summary>
			/// Reports which layers this connection can support. Unlike ComputeCacheFlags it never
			/// includes the metadata cache bit.
			/// </summary>
			private long ComputeCapabilities() {
				long flags = FlagBase;
				Type handlerType = (Type)connection.FC(ColumnType.StoreHandlerType);
				long result;
				bool noHandler = !(handlerType != null);
				if (!noHandler) {
					flags |= FlagStoreHandler;
				}
				noHandler = StringUtil.Ts(connection.tP());
				if (!noHandler) {
					flags |= FlagUserViews;
				}
				result = flags;
				return result;
			}
			private long ComputeCacheFlags() {
				long flags = FlagBase;
				// The metadata cache is left out when bjr.u() is true, unless ForceMetadataCache
				// overrides it. Even when it is allowed, jy must also accept the cache settings.
				bool skip = connection.bjr.u() && !connection.VO("ForceMetadataCache", false);
				if (!skip) {
					ProbeResult settings = CachedSchemaContext.CreateSettings((ExecutionRequest)connection);
					skip = !DriverConnection.jy(settings);
					if (!skip) {
						flags |= FlagMetadataCache;
					}
				}
				Type handlerType = (Type)connection.FC(ColumnType.StoreHandlerType);
				skip = !(handlerType != null);
				if (!skip) {
					flags |= FlagStoreHandler;
				}
				skip = StringUtil.Ts(connection.tP());
				if (!skip) {
					flags |= FlagUserViews;
				}
				long result = flags;
				return result;
			}
			private IStoreHandler CreateStoreHandler() {
				Type handlerType = (Type)connection.FC(ColumnType.StoreHandlerType);
				// The handler is created with the type's parameterless constructor. It is
				// configured from the connection before it is returned, and it stays null when no
				// type is set.
				IStoreHandler handler = handlerType == null ? null : (IStoreHandler)Activator.CreateInstance(handlerType);
				IStoreHandler result;
				bool noHandler = !(handlerType != null);
				if (!noHandler) {
					handler.UI((ConfigurationSource)connection);
				}
				result = handler;
				return result;
			}
		}
		protected internal sealed class ConnectionSettings {
			public int? DefaultColumnSize;
			public int? DefaultDecimalPrecision;
			public int? DefaultDecimalScale;
			public int? DefaultTimestampScale;
			public int? BooleanColumnSize;
			public int? DateTimeColumnSize;
			public int? TimeColumnSize;
			public int? DateColumnSize;
			public string LogFile;
			public string LogModules;
			internal int? ReservedSize;
			public int? MaxPrecision;
			public int? MaxKeyColumnSize;
			public bool? Offline;
			public bool? QueryPassthrough;
			public bool? DisableTelemetry;
			public bool ReturnCatalog;
			public bool ReturnSchema;
			public bool ReturnViewsAsTables;
			public bool MapResultColumnsAsOutParameters;
			public string BrowsableSchemas;
			public string Tables;
			public string Views;
			public bool UpperCaseIdentifiers;
			public bool ConvertDateTimeToGmt;
			private bool loaded;
			public ConnectionSettings() {
				loaded = false;
			}
			/// <summary>
			/// Uses double-checked locking on this instance. loaded is set only after every value
			/// has been read, so an exception part way through leaves it false and the next call
			/// reads everything again.
			/// </summary>
			public void Load(DriverConnection connection) {
				bool lockTaken;
				bool alreadyLoaded = loaded;
				DriverConnection.ConnectionSettings syncRoot = null;
				if (!alreadyLoaded) {
					lockTaken = false;
					try {
						System.Threading.Monitor.Enter((object)(syncRoot = this), ref lockTaken);
						alreadyLoaded = loaded;
						if (alreadyLoaded) {
							return;
						}
						this.DefaultColumnSize = this.ReadInt(connection, "defaultcolumnsize");
						DefaultDecimalPrecision = this.ReadInt(connection, "defaultdecimalprecision");
						this.DefaultDecimalScale = this.ReadInt(connection, "defaultdecimalscale");
						DefaultTimestampScale = this.ReadInt(connection, "defaulttimestampscale");
						BooleanColumnSize = this.ReadInt(connection, "booleancolumnsize");
						this.DateTimeColumnSize = this.ReadInt(connection, "datetimecolumnsize");
						DateColumnSize = this.ReadInt(connection, "datecolumnsize");
						this.TimeColumnSize = this.ReadInt(connection, "timecolumnsize");
						LogFile = ResolveLogFile(connection);
						LogModules = ReadLogModules(connection);
						this.MaxPrecision = this.ReadInt(connection, "maxprecision");
						MaxKeyColumnSize = this.ReadInt(connection, "MaxKeyColumnSize");
						Offline = ReadBool(connection, "offline");
						// The key name comes from the provider settings for QueryPassthrough, with
						// the literal name as the fallback.
						QueryPassthrough = ReadBool(connection, ProcedureRegistry.ProviderSettings.N(ColumnType.QueryPassthrough, "QueryPassthrough"));
						DisableTelemetry = ReadBool(connection, "DisableTelemetry");
						bool missing = DisableTelemetry == null;
						// The environment variable is used only when the connection property is
						// missing or cannot be parsed. A value set on the connection, even false,
						// takes precedence.
						if (missing) {
							DisableTelemetry = ReadEnvironmentBool("DisableTelemetry");
						}
						ReturnCatalog = connection.VO("ReturnCatalog", true);
						ReturnSchema = connection.VO("ReturnSchema", true);
						ReturnViewsAsTables = connection.VO("ReturnViewsAsTables", false);
						MapResultColumnsAsOutParameters = connection.VO("MapResultColumnsAsOutParameters", false);
						this.BrowsableSchemas = connection.FI("BrowsAbleSchemas");
						Tables = connection.FI("Tables");
						Views = connection.FI("Views");
						UpperCaseIdentifiers = connection.VO("UpperCaseIdentifiers", false);
						ConvertDateTimeToGmt = connection.VO("convertdatetimetogmt", false);
						loaded = true;
					}
					finally {
						if (lockTaken) {
							System.Threading.Monitor.Exit((object)(syncRoot));
						}
					}
				}
			}
			/// <summary>
			/// Only clears the flag, and does so without taking the lock. The fields keep their old
			/// values until the next Load reads them again.
			/// </summary>
			public void Reset() {
				loaded = false;
			}
			private string ReadLogModules(DriverConnection connection) {
				string modules = connection.FI("Logmodules");
				return modules;
			}
			/// <summary>
			/// An environment setting overrides the Logfile property. A relative path is resolved
			/// against connection.mk(). Values that contain "://" or that StringUtil.Pc accepts are
			/// left as they are. If resolution throws, the unresolved path is kept.
			/// </summary>
			private string ResolveLogFile(DriverConnection connection) {
				string path = ConfigReader.cM("EVDEFEN_LOG_FILE", null, null);
				string result;
				bool hasValue = !StringUtil.Ts(path);
				if (!hasValue) {
					path = connection.FI("Logfile");
				}
				bool skip = path == null || !(path.Length > 0);
				if (!skip) {
					skip = StringUtil.Pc(path) || !(path.IndexOf("://") < 0);
					if (!skip) {
						try {
							path = StringUtil.j(connection.mk(), path);
						}
						catch (Exception) {
						}
					}
				}
				result = path;
				return result;
			}
			/// <summary>
			/// Returns null for a missing, empty or unparsable value, so callers can tell "not set"
			/// apart from 0.
			/// </summary>
			private int? ReadInt(DriverConnection connection, string key) {
				string value = connection.FI(key);
				bool empty = StringUtil.Ts(value);
				if (!empty) {
					try {
						return StringUtil.Hi(value, 0);
					}
					catch (Exception) {
					}
				}
				return null;
			}
			/// <summary>
			/// Returns null for a missing, empty or unparsable value, so the caller can fall back
			/// to another source.
			/// </summary>
			private bool? ReadBool(DriverConnection connection, string key) {
				string value = connection.FI(key);
				bool empty = StringUtil.Ts(value);
				if (!empty) {
					try {
						return StringUtil.HL(value, false);
					}
					catch (Exception) {
					}
				}
				return null;
			}
			private bool? ReadEnvironmentBool(string name) {
				string value = Environment.GetEnvironmentVariable(name);
				bool empty = StringUtil.Ts(value);
				if (!empty) {
					try {
						return StringUtil.HL(value, false);
					}
					catch (Exception) {
					}
				}
				return null;
			}
		}
		internal sealed class ConnectionServices {
			public ICache2 Cache;
			public IConverter Serializer;
			public IResolver Resolver;
			public IFormatter Formatter;
			public ILoader Loader;
			public IValidator Validator;
			public ITranslator Translator;
			public ITracer Tracer;
			public ConnectionServices() {
			}
		}
		/// <summary>
		/// Turns a property map back into a connection string. Behaviour is driven by flag bits: 1
		/// sorts the keys. 256, 512, 1024, 2048 and 4096 each drop keys that match one connection
		/// predicate. 16 and 32 mask secrets. 8192 drops non-string values; without it they are
		/// written as their hash code.
		/// </summary>
		internal sealed class PropertyListBuilder {
			private DriverConnection connection;
			private KeyValueMap<string, object> properties;
			private ItemList<string> excludedKeys;
			private int flags;
			public PropertyListBuilder(DriverConnection connection) {
				this.connection = connection;
				// Shares the connection's live property map rather than copying it, so Build
				// reflects later changes.
				properties = connection.bjq;
			}
			public PropertyListBuilder(DriverConnection connection, string connectionString) {
				this.connection = connection;
				properties = ParseProperties(connectionString);
			}
			private PropertyListBuilder(DriverConnection connection, KeyValueMap<string, object> properties, int flags) {
				this.connection = connection;
				this.properties = properties;
				this.flags = flags;
			}
			public void SetFlags(int flags) {
				this.flags = flags;
			}
			public void ExcludeKey(string key) {
				bool exists = !(excludedKeys == null);
				if (!exists) {
					excludedKeys = new ItemList<string>();
				}
				excludedKeys.Add(key);
			}
			public string Build() {
				ConnectionStringBuilder builder = new ConnectionStringBuilder();
				IOrderedList keys = new IOrderedList();
				KeyEnumerator enumerator = properties.B();
				while (enumerator.SO()) {
					string key = (string)enumerator.MZ();
					keys.Add((object)key);
				}
				bool skip;
				// Sorting happens only on this copied key list, so the order of the source map is
				// left untouched.
				skip = (this.flags & 1) <= 0;
				if (!skip) {
					keys.Sort();
				}
				int index;
				for (index = 0; index < keys.G(); index++) {
					string key = (string)keys.B(index);
					skip = excludedKeys == null;
					if (!skip) {
						using (ItemEnumerator<string> excluded = excludedKeys.i()) {
							while (excluded.MoveNext()) {
								string excludedKey = excluded.Current;
								skip = !StringUtil.HV(excludedKey, key);
								if (!skip) {
									this.AppendProperty(builder, key);
								}
							}
						}
					}
					skip = (this.flags & 256) <= 0 || !connection.ju(key);
					if (!skip) {
						continue;
					}
					skip = (this.flags & 512) <= 0 || !connection.jt(key);
					if (!skip) {
						continue;
					}
					skip = (this.flags & 1024) <= 0 || !connection.jQ(key);
					if (!skip) {
						continue;
					}
					skip = (this.flags & 2048) <= 0 || !connection.jN(key);
					if (!skip) {
						continue;
					}
					skip = (this.flags & 4096) <= 0 || !connection.jc(key);
					if (!skip) {
						continue;
					}
					this.AppendProperty(builder, key);
				}
				string result = builder.j();
				return result;
			}
			private void AppendProperty(ConnectionStringBuilder builder, string key) {
				bool proceed;
				// "connectionobject" is never written, whatever the flags are.
				proceed = !key.Equals("connectionobject");
				if (!proceed) {
					return;
				}
				object value = properties.X(key);
				proceed = !(value is string);
				string text;
				if (!proceed) {
					text = (string)value;
				}
				else {
					bool keepHash;
					// With bit 8192 a non-string value is dropped entirely. Without it, only the
					// value's hash code is written, never the value itself.
					keepHash = (this.flags & 8192) <= 0;
					if (!keepHash) {
						return;
					}
					text = string.Concat((object)value.GetHashCode());
				}
				// Masking is applied only to non-empty strings, so an empty secret is written as
				// empty rather than as asterisks.
				proceed = !(value is string) || StringUtil.Ts((string)value);
				if (!proceed) {
					bool unmasked;
					unmasked = (this.flags & 16) <= 0;
					if (!unmasked) {
						unmasked = !connection.ji(key);
						if (!unmasked) {
							text = "*****";
						}
						else {
							// When the key is not a plain secret but connection.u accepts the
							// value, the scheme prefix is kept and only the rest is masked.
							unmasked = !connection.u(key, text);
							if (!unmasked) {
								text = "externalToken://*****";
							}
						}
					}
					unmasked = (this.flags & 32) <= 0 || !connection.jb(key);
					if (!unmasked) {
						text = "*****";
					}
				}
				// These keys hold nested connection strings. They are parsed and rebuilt with the
				// same flags so that masking and exclusion also apply inside them.
				proceed = !StringUtil.HV("cacheconnection", key) && !StringUtil.HV("other", key) && !StringUtil.HV("profilesettings", key) && !StringUtil.HV("ssoproperties", key);
				if (!proceed) {
					text = new DriverConnection.PropertyListBuilder(connection, ParseProperties(text), this.flags).Build();
				}
				builder.c(key, text);
			}
			/// <summary>
			/// A parse error is swallowed. The entries read before the error are kept, so malformed
			/// input yields a partial map rather than an exception.
			/// </summary>
			private KeyValueMap<string, object> ParseProperties(string connectionString) {
				KeyValueMap<string, object> result = new KeyValueMap<string, object>();
				ConnectionStringReader reader;
				PropertyEntry entry;
				KeyValueMap<string, object> parsed;
				try {
					reader = new ConnectionStringReader(connectionString);
					while ((entry = reader.i()) != null) {
						result.T(entry.D, entry.j);
					}
				}
				catch (Exception) {
				}
				parsed = result;
				return parsed;
			}
		}
		/// <summary>
		/// Collects the column definitions that marker nodes refer to. Table keys in the map must
		/// be lower case, because lookups lower-case the reference's table name.
		/// </summary>
		private sealed class ColumnNameResolver : NodeRewriter {
			private readonly KeyValueMap<string, ColumnBatch> columnsByTable;
			private ColumnBatch matched = new ColumnBatch();
			public ColumnNameResolver(KeyValueMap<string, ColumnBatch> columnsByTable) {
				this.columnsByTable = columnsByTable;
			}
			protected override EntityProperty RewriteNode(EntityProperty node) {
				bool isMarker = node is EntityTypeMarker;
				if (isMarker) {
					EntityTypeMarker marker = (EntityTypeMarker)node;
					ColumnRef reference = marker.nY();
					bool noTable = reference == null || reference.c() == null;
					if (!noTable) {
						string tableName = reference.c().ToLower();
						bool known = this.columnsByTable.ContainsKey(tableName);
						if (known) {
							ColumnBatch columns = this.columnsByTable.X(tableName);
							int index = columns.Q(marker.i(), marker.w());
							// A match in the referenced table wins, and the search stops there.
							if (index > -1) {
								matched.u(columns.k(index));
								return node;
							}
						}
					}
					// The node is unqualified, or its table or column was not found. Every table
					// is searched, so an ambiguous name can add several matches.
					KeyEnumerator keys = this.columnsByTable.B();
					while (keys.SO()) {
						string key = keys.MZ().ToString();
						ColumnBatch candidates = this.columnsByTable.X(key);
						int index = candidates.Q(marker.i(), marker.w());
						if (index > -1) {
							matched.u(candidates.k(index));
						}
					}
					return node;
				}
				bool isExpression = node is ExpressionNode3;
				if (isExpression) {
					// The inner node of an expression is visited for its matches only. The
					// expression node itself is returned unchanged.
					RewriteNode(node.nd());
					return node;
				}
				return base.RewriteNode(node);
			}
			/// <summary>
			/// matched is reset on each call, so results never leak between calls. An exception
			/// during the walk is swallowed, and whatever was matched up to that point is returned.
			/// </summary>
			public ColumnBatch Resolve(EntityProperty node) {
				try {
					matched = new ColumnBatch();
					RewriteNode(node);
				}
				catch (Exception) {
				}
				ColumnBatch result = matched;
				return result;
			}
		}
		internal sealed class S3Downloader : IDownloadHost, ConnectionTarget {
			private ConfigurationSource source;
			private LegacyConnectionProxy client;
			private ILogger log;
			private static bool useFirewallForRoleCredentials = false;
			public S3Downloader(ConfigurationSource source) {
				this.source = source;
			}
			/// <summary>
			/// The client is created once and reused. Each call then points it at the bucket and
			/// key parsed from the URL. Any failure is logged when a logger exists and is rethrown
			/// as a CodedException.
			/// </summary>
			public byte[] Download(string url) {
				Exception error;
				S3Location location;
				string region;
				byte[] data;
				bool ready;
				try {
					ready = !(client == null);
					if (!ready) {
						CreateClient();
					}
					location = DriverConnection.S3Location.Parse(url);
					client.SetServerAddress(location.GetBucket());
					try {
						// When the first attempt throws, the client is switched to IMDSVersion=1
						// and the call is repeated once. A second failure reaches the outer
						// handler.
						region = client.GetVersion();
					} catch (Exception) {
						client.GetSetting("IMDSVersion=1");
						region = client.GetVersion();
					}
					client.SetRegion(region);
					client.SetCredentialsFile(location.GetKey());
					data = client.GetRawBytes();
				}
				catch (Exception ex) {
					error = ex;
					bool noLog = log == null;
					if (!noLog) {
						log.qF(0, Diagnostics2.g, error);
					}
					throw new CodedException("S3Downloader", StringUtil.yF(error), error);
				}
				return data;
			}
			/// <summary>
			/// Null or empty input returns false without consulting the prefixes.
			/// </summary>
			public bool IsS3Url(string url) {
				bool result;
				bool hasValue = !StringUtil.Ts(url);
				if (!hasValue) {
					result = false;
				}
				else {
					result = DriverConnection.S3Location.StartsWithAny(url, DriverConnection.S3Location.Prefixes);
				}
				return result;
			}
			private void CreateClient() {
				client = new LegacyConnectionProxy((IDownloadHost)this);
				client.SetUseSsl(true);
				ConfigureCredentials();
				string firewallServer, firewallType, firewallUser, firewallPassword, firewallPort;
				CodedException error;
				string proxyAutoDetect, proxyAuthScheme, proxySslType, proxyServer, proxyUser, proxyPassword, proxyPort, timeout;
				bool skip = !(this.source == null);
				if (!skip) {
					return;
				}
				log = this.source.FV();
				firewallServer = this.source.FI("FirewallServer");
				skip = firewallServer == null || !(firewallServer.Length > 0);
				if (!skip) {
					client.SetProxyUser(firewallServer);
				}
				firewallType = this.source.FI("FirewallType");
				// "NONE" is treated the same as leaving the setting unset.
				skip = firewallType == null || firewallType.Length <= 0 || firewallType.Equals("NONE");
				if (!skip) {
					client.SetProxyTypeName(firewallType);
				}
				firewallUser = this.source.FI("FirewallUser");
				skip = firewallUser == null || !(firewallUser.Length > 0);
				if (!skip) {
					client.SetProxyHost(firewallUser);
				}
				firewallPassword = this.source.FI("FirewallPassword");
				skip = firewallPassword == null || !(firewallPassword.Length > 0);
				if (!skip) {
					client.SetProxyPassword(firewallPassword);
				}
				firewallPort = this.source.FI("FirewallPort");
				skip = firewallPort == null || !(firewallPort.Length > 0);
				if (!skip) {
					// A port that cannot be parsed is logged and skipped. The remaining settings
					// are still applied.
					try {
						client.SetProxyLimit(StringUtil.Hi(firewallPort, 0));
					}
					catch (CodedException ex) {
						error = ex;
						skip = log == null;
						if (!skip) {
							log.qF(0, Diagnostics2.g, error);
						}
					}
				}
				proxyAutoDetect = this.source.FI("ProxyAutoDetect");
				skip = proxyAutoDetect == null || !(proxyAutoDetect.Length > 0);
				if (!skip) {
					try {
						client.SetAuthFlag(StringUtil.HL(proxyAutoDetect, false));
					}
					catch (CodedException ex) {
						error = ex;
						skip = log == null;
						if (!skip) {
							log.qF(0, Diagnostics2.g, error);
						}
					}
				}
				proxyAuthScheme = this.source.FI("ProxyAuthScheme");
				skip = proxyAuthScheme == null || !(proxyAuthScheme.Length > 0);
				if (!skip) {
					client.SetAuthTypeName(proxyAuthScheme);
				}
				proxySslType = this.source.FI("ProxySSLType");
				skip = proxySslType == null || !(proxySslType.Length > 0);
				if (!skip) {
					skip = !proxySslType.Equals("AUTO");
					// "AUTO" is passed on as "AUTOMATIC". Any other value is passed through
					// unchanged.
					if (!skip) {
						client.SetProxyUsageName("AUTOMATIC");
					}
					else {
						client.SetProxyUsageName(proxySslType);
					}
				}
				proxyServer = this.source.FI("ProxyServer");
				skip = proxyServer == null || !(proxyServer.Length > 0);
				if (!skip) {
					client.SetAuthSecret(proxyServer);
				}
				proxyUser = this.source.FI("ProxyUser");
				skip = proxyUser == null || !(proxyUser.Length > 0);
				if (!skip) {
					client.SetAuthDomain(proxyUser);
				}
				proxyPassword = this.source.FI("ProxyPassword");
				skip = proxyPassword == null || !(proxyPassword.Length > 0);
				if (!skip) {
					client.SetAuthUserName(proxyPassword);
				}
				proxyPort = this.source.FI("ProxyPort");
				skip = proxyPort == null || !(proxyPort.Length > 0);
				if (!skip) {
					try {
						client.SetAuthPolicy(StringUtil.Hi(proxyPort, 0));
					}
					catch (CodedException ex) {
						error = ex;
						skip = log == null;
						if (!skip) {
							log.qF(0, Diagnostics2.g, error);
						}
					}
				}
				timeout = this.source.FI("Timeout");
				skip = timeout == null || !(timeout.Length > 0);
				if (!skip) {
					try {
						// The setting is in seconds and the client takes milliseconds, so "30"
						// becomes 30000.
						client.SetTimeoutSeconds(StringUtil.Hi(timeout, 0) * 1000);
					}
					catch (CodedException ex) {
						error = ex;
						skip = log == null;
						if (!skip) {
							log.qF(0, Diagnostics2.g, error);
						}
					}
				}
			}
			/// <summary>
			/// EC2 role credentials are always requested. The firewall is used to fetch them only
			/// when the static flag is set, and nothing here sets it.
			/// </summary>
			private void ConfigureCredentials() {
				client.SetProviderTypeName("AMAZON_S3");
				bool plain = !useFirewallForRoleCredentials;
				if (!plain) {
					client.GetSetting("UseEC2RoleCreds=true");
					client.GetSetting("UseFirewallForEC2CredsRetrieval=true");
				}
				else {
					client.GetSetting("UseEC2RoleCreds=true");
				}
			}
			public void OnBeginOperation(string first, string second, string third, string fourth) {
			}
			public void OnProgress(int value) {
			}
			public void OnErrorMessage(int code, string message) {
				bool noLog = log == null;
				if (!noLog) {
					log.b(0, Diagnostics2.g, message, new object[0]);
				}
			}
			public void OnBufferReady(int first, int second, bool[] flags) {
			}
			public void OnStatement(string first, string second) {
			}
			public void OnDebugMessage(int level, string message, string details) {
				bool noLog = log == null;
				if (!noLog) {
					log.b(5, Diagnostics2.g, message, new object[0]);
				}
			}
			public void OnWarningText(string first, string second) {
			}
			public void OnRecordEvent(string first, string second, string third, long size, string fifth, string sixth, string seventh, string eighth, string ninth, bool firstFlag, bool secondFlag) {
			}
			public void OnRowEvent(int code, string first, string second, long size, string third, string fourth, string fifth) {
			}
			public void OnMessage(string first, string second) {
			}
			public void OnCounter(int code, long first, long second, int third) {
			}
			public void OnBinaryData(byte[] data, string first, string second, string third, bool[] flags) {
			}
			public void OnTrace(string message) {
				bool noLog = log == null;
				if (!noLog) {
					log.b(5, Diagnostics2.g, message, new object[0]);
				}
			}
			public void OnFinish(int code) {
			}
			public void OnBlob(int code, long offset, int length, byte[] data) {
			}
		}
		internal sealed class S3Location {
			public static readonly string[] Prefixes = new string[]{"s3://"};
			private readonly string bucket;
			private readonly string key;
			private S3Location(string bucket, string key) {
				this.bucket = bucket;
				this.key = key;
			}
			public static DriverConnection.S3Location Parse(string url) {
				string lower = StringUtil.Pv(url);
				int start = -1;
				int index = 0;
				while (index < Prefixes.Length) {
					int position = lower.IndexOf(StringUtil.Pv(Prefixes[index]));
					bool found = position != -1;
					if (found) {
						start = position + Prefixes[index].Length;
						break;
					}
					index++;
				}
				bool valid;
				valid = !(start == -1);
				if (!valid) {
					throw new CodedException("S3Url", "Invalid S3 Url: " + url);
				}
				string path = StringHelper2.l(url, start);
				start = path.IndexOf('/');
				S3Location location;
				valid = !(start == -1);
				if (!valid) {
					location = new DriverConnection.S3Location(path, "");
				}
				else {
					location = new DriverConnection.S3Location(StringHelper2.G(path, 0, start), StringHelper2.l(path, start + 1));
				}
				return location;
			}
			public string GetBucket() {
				string result = this.bucket;
				return result;
			}
			public string GetKey() {
				string result = this.key;
				return result;
			}
			public static bool StartsWithAny(string text, string[] prefixes) {
				int index = 0;
				while (index < prefixes.Length) {
					string value = StringUtil.Pv(text);
					string prefix = StringUtil.Pv(prefixes[index]);
					bool matches = value.StartsWith(prefix) && value.Length > prefix.Length;
					if (matches) {
						return true;
					}
					index++;
				}
				return false;
			}
		}
	}
	/// <summary>
	/// Passes every call to the inner handle. With no inner handle, IsDone returns true, GetTimeout
	/// returns 0, and void calls do nothing. Most metadata calls return empty arrays, but foreign
	/// keys, indexes, statements, statement info and Prepare return null, so callers must check for
	/// null.
	/// </summary>
	internal abstract class ForwardingLayer : ConnectionHandle, IFlushable {
		protected ConfigurationSource connection;
		protected ConnectionHandle inner = null;
		public ForwardingLayer(ConfigurationSource connection, ConnectionHandle inner) {
			this.connection = connection;
			this.inner = inner;
		}
		public virtual bool IsDone() {
			bool result;
			bool noInner = this.inner == null;
			if (!noInner) {
				result = this.inner.IsDone();
			}
			else {
				result = true;
			}
			return result;
		}
		public virtual void SetAutoCommit(bool autoCommit) {
			bool noInner = this.inner == null;
			if (!noInner) {
				this.inner.SetAutoCommit(autoCommit);
			}
		}
		public virtual void Commit() {
			bool noInner = this.inner == null;
			if (!noInner) {
				this.inner.Commit();
			}
		}
		public virtual void Rollback() {
			bool noInner = this.inner == null;
			if (!noInner) {
				this.inner.Rollback();
			}
		}
		public virtual void CloseCursor() {
			bool noInner = this.inner == null;
			if (!noInner) {
				this.inner.CloseCursor();
			}
		}
		public virtual int GetTimeout() {
			int result;
			bool noInner = this.inner == null;
			if (!noInner) {
				result = this.inner.GetTimeout();
			}
			else {
				result = 0;
			}
			return result;
		}
		public virtual void SetTimeout(int timeout) {
			bool noInner = this.inner == null;
			if (!noInner) {
				this.inner.SetTimeout(timeout);
			}
		}
		/// <summary>
		/// Deliberately not forwarded to the inner handle.
		/// </summary>
		public virtual void Reset() {
		}
		public virtual ColumnInfo[] GetParameters() {
			ColumnInfo[] result;
			bool noInner = this.inner == null;
			if (!noInner) {
				result = this.inner.GetParameters();
			}
			else {
				result = new ColumnInfo[0];
			}
			return result;
		}
		public virtual ProcedureColumnInfo[] GetProcedureColumns(string procedure) {
			ProcedureColumnInfo[] result;
			bool noInner = this.inner == null;
			if (!noInner) {
				result = this.inner.GetProcedureColumns(procedure);
			}
			else {
				result = new ProcedureColumnInfo[0];
			}
			return result;
		}
		public virtual TableInfo[] GetTables(string catalog, string schema, string table, string[] types) {
			TableInfo[] result;
			bool noInner = this.inner == null;
			if (!noInner) {
				result = this.inner.GetTables(catalog, schema, table, types);
			}
			else {
				result = new TableInfo[0];
			}
			return result;
		}
		public virtual ColumnInfo2[] GetColumns(string catalog, string schema, string table, string column) {
			ColumnInfo2[] result;
			bool noInner = this.inner == null;
			if (!noInner) {
				result = this.inner.GetColumns(catalog, schema, table, column);
			}
			else {
				result = new ColumnInfo2[0];
			}
			return result;
		}
		public virtual KeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
			KeyInfo[] result;
			bool noInner = this.inner == null;
			if (!noInner) {
				result = this.inner.GetPrimaryKeys(catalog, schema, table);
			}
			else {
				result = new KeyInfo[0];
			}
			return result;
		}
		public virtual ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table) {
			ForeignKeyInfo[] result;
			bool noInner = this.inner == null;
			if (!noInner) {
				result = this.inner.GetForeignKeys(catalog, schema, table);
			}
			else {
				result = null;
			}
			return result;
		}
		public virtual IndexInfo[] GetIndexes(string catalog, string schema, string table, int options) {
			IndexInfo[] result;
			bool noInner = this.inner == null;
			if (!noInner) {
				result = this.inner.GetIndexes(catalog, schema, table, options);
			}
			else {
				result = null;
			}
			return result;
		}
		public virtual ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure) {
			ProcedureInfo[] result;
			bool noInner = this.inner == null;
			if (!noInner) {
				result = this.inner.GetProcedures(catalog, schema, procedure);
			}
			else {
				result = new ProcedureInfo[0];
			}
			return result;
		}
		public virtual ParameterInfo[] GetPrivileges(string catalog, string schema, string table) {
			ParameterInfo[] result;
			bool noInner = this.inner == null;
			if (!noInner) {
				result = this.inner.GetPrivileges(catalog, schema, table);
			}
			else {
				result = new ParameterInfo[0];
			}
			return result;
		}
		public virtual ProcedureInfo[] GetSpecialColumns(string catalog, string schema, string table) {
			ProcedureInfo[] result;
			bool noInner = this.inner == null;
			if (!noInner) {
				result = this.inner.GetSpecialColumns(catalog, schema, table);
			}
			else {
				result = new ProcedureInfo[0];
			}
			return result;
		}
		public virtual ParameterInfo[] GetTablePrivileges(string catalog, string schema, string table) {
			ParameterInfo[] result;
			bool noInner = this.inner == null;
			if (!noInner) {
				result = this.inner.GetTablePrivileges(catalog, schema, table);
			}
			else {
				result = new ParameterInfo[0];
			}
			return result;
		}
		public virtual IStatement OpenStatement(IStatementOptions options) {
			IStatement result;
			bool noInner = this.inner == null;
			if (!noInner) {
				result = this.inner.OpenStatement(options);
			}
			else {
				result = null;
			}
			return result;
		}
		public virtual IStatementInfo GetStatementInfo(IStatement statement) {
			IStatementInfo result;
			bool noInner = this.inner == null;
			if (!noInner) {
				result = this.inner.GetStatementInfo(statement);
			}
			else {
				result = null;
			}
			return result;
		}
		public virtual DataSource Prepare(IStatement statement, ExecuteOptions options, int flags) {
			DataSource result;
			bool noInner = this.inner == null;
			if (!noInner) {
				result = this.inner.Prepare(statement, options, flags);
			}
			else {
				result = null;
			}
			return result;
		}
		public virtual void Connect() {
			bool noInner = this.inner == null;
			if (!noInner) {
				this.inner.Connect();
			}
		}
		public virtual void Initialize() {
			bool noInner = this.inner == null;
			if (!noInner) {
				this.inner.Initialize();
			}
		}
		public virtual void Disconnect() {
			bool noInner = this.inner == null;
			if (!noInner) {
				this.inner.Disconnect();
			}
		}
		public virtual ConnectionHandle GetInner() {
			ConnectionHandle result = this.inner;
			return result;
		}
		public virtual void Execute(IStatement statement) {
			bool noInner = this.inner == null;
			if (!noInner) {
				this.inner.Execute(statement);
			}
		}
		/// <summary>
		/// Forwards only when the inner handle supports flushing. Otherwise nothing happens.
		/// </summary>
		public virtual void FlushTransactions() {
			bool notFlushable = !(this.inner is IFlushable);
			if (!notFlushable) {
				((IFlushable)this.inner).FlushTransactions();
			}
		}
	}
	/// <summary>
	/// State moves Idle (0) to Busy (1) to Done (2). Done is terminal for UpdateState.
	/// </summary>
	internal class StatefulConnection : DriverConnection, IConnectionState {
		public static readonly int StateIdle = 0;
		public static readonly int StateBusy = 1;
		public static readonly int StateDone = 2;
		private IStateStore stateStore;
		private int state = 0;
		private long cursorPosition = 0L;
		private long createdTicks = 0L;
		private bool dirty = false;
		public StatefulConnection(string connectionString) : base(connectionString) {
			createdTicks = Clock.a();
		}
		public override IConnectionState2 CreateResult() {
			IConnectionState2 result = new ResultSet();
			return result;
		}
		public int GetState() {
			int result = state;
			return result;
		}
		public bool IsDirty() {
			bool result = dirty;
			return result;
		}
		public long GetCursorPosition() {
			long result = cursorPosition;
			return result;
		}
		public long GetCreatedTicks() {
			long result = createdTicks;
			return result;
		}
		public void SetState(int value) {
			state = value;
		}
		public void SetCursorPosition(long position) {
			cursorPosition = position;
		}
		internal IStateStore GetStateStore() {
			IStateStore result = stateStore;
			return result;
		}
		public ColumnMap ReadProperties() {
			ColumnMap map = new ColumnMap();
			KeyEnumerator keys = bjq.B();
			while (keys.SO()) {
				string key = (string)keys.MZ();
				map.m(key, bjq.X(key));
			}
			ColumnMap result;
			result = map;
			return result;
		}
		/// <summary>
		/// Replaces the properties rather than merging them. Keys that are absent from the map are
		/// removed.
		/// </summary>
		public void WriteProperties(ColumnMap map) {
			bjq.Clear();
			KeyEnumerator keys = map.e();
			while (keys.SO()) {
				string key = (string)keys.MZ();
				bjq.T(key, map.w(key));
			}
		}
		internal void SetStateStore(IStateStore store) {
			stateStore = store;
		}
		/// <summary>
		/// current is captured before ApplyState runs, so the dirty check below still sees the
		/// state from before the call. dirty is set only when a state store exists and that earlier
		/// state was Idle or Busy. Nothing in this class clears it.
		/// </summary>
		public void UpdateState() {
			int current = state;
			bool done = current == StateDone;
			if (!done) {
				bool pending = !base.m();
				if (!pending) {
					ApplyState();
				}
				bool untracked = stateStore == null || current != StateIdle && !(current == StateBusy);
				if (!untracked) {
					dirty = true;
				}
			}
		}
		/// <summary>
		/// The state is marked Done before the base class runs, so the state already reads Done
		/// while the base call is in progress.
		/// </summary>
		public override void ApplyState() {
			state = StateDone;
			base.ApplyState();
		}
	}
}
