using System;
namespace DataProvider
{
	internal partial class ConnectionContext : IDatabaseEx, IDatabase, IOptionWriter
	{
		internal sealed partial class ComponentFactory
		{
			/// <summary>
			/// Returns null when the FormatProviderType setting holds no type. Otherwise it creates
			/// the type through Activator.CreateInstance, which needs a public parameterless
			/// constructor, and calls SetContext with the owning connection before handing the
			/// instance out. The cast throws InvalidCastException if the type does not implement
			/// IFormatProvider2.
			/// </summary>
			private IFormatProvider2 CreateComponent()
			{
				Type providerType = (Type)connection.GetSettingValue(ConnectionOption.FormatProviderType);
				IFormatProvider2 component = providerType == null ? null : (IFormatProvider2)Activator.CreateInstance(providerType);
				if (providerType != null)
				{
					component.SetContext(connection);
				}

				return component;
			}

			/// <summary>
			/// Each value is a distinct power of two, so several flags can be combined in one long
			/// with bitwise OR.
			/// </summary>
			private static long FlagReadOnly = 2L;
			private static long FlagNoCache = 4L;
			private static long FlagSecure = 8L;
			public static long FlagVerbose = 16L;
		}

		/// <summary>
		/// Cached view of the connection's schema and logging options. Nullable fields stay null
		/// when an option is absent or cannot be parsed, so callers can tell "not set" apart from a
		/// real value.
		/// </summary>
		protected internal sealed class SchemaLoader2
		{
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
			internal int? ReturnTypeNames;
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
			/// <summary>
			/// Set only after every field has been read, so a reader that sees true also sees a
			/// complete load.
			/// </summary>
			private bool isLoaded;
			public SchemaLoader2()
			{
				isLoaded = false;
			}

			public void Load(ConnectionContext connection)
			{
				// The check runs once before the lock to avoid locking after the first load, and
				// again inside the lock so two threads racing here load only once.
				if (isLoaded)
				{
					return;
				}

				lock (this)
				{
					if (isLoaded)
					{
						return;
					}

					DefaultColumnSize = ReadInt(connection, "defaultcolumnsize");
					DefaultDecimalPrecision = ReadInt(connection, "defaultdecimalprecision");
					DefaultDecimalScale = ReadInt(connection, "defaultdecimalscale");
					DefaultTimestampScale = ReadInt(connection, "defaulttimestampscale");
					BooleanColumnSize = ReadInt(connection, "booleancolumnsize");
					DateTimeColumnSize = ReadInt(connection, "datetimecolumnsize");
					DateColumnSize = ReadInt(connection, "datecolumnsize");
					TimeColumnSize = ReadInt(connection, "timecolumnsize");
					LogFile = ReadLogFile(connection);
					LogModules = ReadLogModules(connection);
					MaxPrecision = ReadInt(connection, "maxprecision");
					MaxKeyColumnSize = ReadInt(connection, "MaxKeyColumnSize");
					Offline = ReadBool(connection, "offline");
					QueryPassthrough = ReadBool(connection, OperationRegistry.QuoteFormatter.r(ConnectionOption.QueryPassthrough, "QueryPassthrough"));
					DisableTelemetry = ReadBool(connection, "DisableTelemetry");
					// The connection option wins. The environment variable of the same name is
					// consulted only when the option is missing or fails to parse.
					if (!DisableTelemetry.HasValue)
					{
						DisableTelemetry = ReadEnvironmentBool("DisableTelemetry");
					}

					// These options read as plain bools with defaults: ReturnCatalog and
					// ReturnSchema default to true, and the others here default to false.
					ReturnCatalog = connection.GetBoolValue("ReturnCatalog", true);
					ReturnSchema = connection.GetBoolValue("ReturnSchema", true);
					ReturnViewsAsTables = connection.GetBoolValue("ReturnViewsAsTables", false);
					MapResultColumnsAsOutParameters = connection.GetBoolValue("MapResultColumnsAsOutParameters", false);
					BrowsableSchemas = connection.GetConnectionOption("BrowsAbleSchemas");
					Tables = connection.GetConnectionOption("Tables");
					Views = connection.GetConnectionOption("Views");
					UpperCaseIdentifiers = connection.GetBoolValue("UpperCaseIdentifiers", false);
					ConvertDateTimeToGmt = connection.GetBoolValue("convertdatetimetogmt", false);
					isLoaded = true;
				}
			}

			/// <summary>
			/// Only clears the flag. The fields keep their old values until the next Load
			/// overwrites them all.
			/// </summary>
			public void Reset()
			{
				isLoaded = false;
			}

			private string ReadLogModules(ConnectionContext connection)
			{
				string modules = connection.GetConnectionOption("Logmodules");

				return modules;
			}

			/// <summary>
			/// The EVDEFEN_LOG_FILE environment variable takes precedence over the Logfile
			/// connection option.
			/// </summary>
			private string ReadLogFile(ConnectionContext connection)
			{
				string path = ConnectionHelper.GetEnvironmentValue("EVDEFEN_LOG_FILE", null, null);
				if (StringUtil.vO(path))
				{
					path = connection.GetConnectionOption("Logfile");
				}

				// A non-empty path that contains no "://" and is not accepted by StringUtil.SA is
				// combined with the connection's base directory. If that throws, the path is kept
				// unchanged.
				if (path != null && path.Length > 0 && !StringUtil.SA(path) && path.IndexOf("://") < 0)
				{
					try
					{
						path = StringUtil.F(connection.GetBaseDirectory(), path);
					}
					catch (Exception)
					{
					}
				}

				return path;
			}

			/// <summary>
			/// Returns null both when StringUtil.vO accepts the raw text and when StringUtil.tk
			/// throws, so bad input reads the same as a missing option.
			/// </summary>
			private int? ReadInt(ConnectionContext connection, string name)
			{
				string value = connection.GetConnectionOption(name);
				if (!StringUtil.vO(value))
				{
					try
					{
						return StringUtil.tk(value, 0);
					}
					catch (Exception)
					{
					}
				}

				return null;
			}

			private bool? ReadBool(ConnectionContext connection, string name)
			{
				string value = connection.GetConnectionOption(name);
				if (!StringUtil.vO(value))
				{
					try
					{
						return StringUtil.tX(value, false);
					}
					catch (Exception)
					{
					}
				}

				return null;
			}

			/// <summary>
			/// Same parsing as ReadBool, but the text comes from the process environment instead of
			/// the connection options.
			/// </summary>
			private bool? ReadEnvironmentBool(string name)
			{
				string value = Environment.GetEnvironmentVariable(name);
				if (!StringUtil.vO(value))
				{
					try
					{
						return StringUtil.tX(value, false);
					}
					catch (Exception)
					{
					}
				}

				return null;
			}
		}

		internal sealed class ServiceFactories
		{
			public ISchemaLoader PrimaryHandler;
			public IColumnMapper SecondaryHandler;
			public INodeFactory Resolver;
			public IColumnList Transport;
			public ITextLookup Reader;
			public IStringSource Writer;
			public IBlockLoader Logger;
			public IBlockReader Monitor;
		}

		/// <summary>
		/// Serializes a property map into connection-string text through ConnectionStringWriter.
		/// Which keys appear, and whether their values are masked, depends on the bits in Flags.
		/// </summary>
		internal sealed class ConnectionStringBuilder
		{
			private ConnectionContext Owner;
			private ConnectionProperties<string, object> Properties;
			private RecordList2<string> Filters;
			private int Flags;
			/// <summary>
			/// Works on the owner's own connectionProperties map rather than a copy, so it reflects
			/// the connection's current properties.
			/// </summary>
			public ConnectionStringBuilder(ConnectionContext owner)
			{
				this.Owner = owner;
				Properties = owner.connectionProperties;
			}

			/// <summary>
			/// Parses the given string into a fresh map. If parsing fails partway, the pairs read
			/// up to that point are kept.
			/// </summary>
			public ConnectionStringBuilder(ConnectionContext owner, string connectionString)
			{
				this.Owner = owner;
				Properties = ParseProperties(connectionString);
			}

			/// <summary>
			/// Used for nested values so that the rebuilt inner string obeys the same Flags.
			/// Filters are not carried over.
			/// </summary>
			private ConnectionStringBuilder(ConnectionContext owner, ConnectionProperties<string, object> properties, int flags)
			{
				this.Owner = owner;
				Properties = properties;
				Flags = flags;
			}

			public void SetFlags(int flags)
			{
				Flags = flags;
			}

			public void AddFilter(string filter)
			{
				if (Filters == null)
				{
					Filters = new RecordList2<string>();
				}

				Filters.Add(filter);
			}

			/// <summary>
			/// Key names are collected into a list first so they can be sorted when bit 1 is set.
			/// Each key is then written unless one of the exclusion bits 256–4096 applies. For
			/// example, Flags = 1 | 1024 writes the keys sorted and leaves out every key for which
			/// IsSensitiveProperty is true.
			/// </summary>
			public string Build()
			{
				ConnectionStringWriter writer = new ConnectionStringWriter();
				TypeMappingList keys = new TypeMappingList();
				ConnectionStringEnumerator keyEnumerator = Properties.Y();
				while (keyEnumerator.ie())
				{
					string name = (string)keyEnumerator.ib();
					keys.Add((object)name);
				}

				if ((Flags & 1) > 0)
				{
					keys.Sort();
				}

				for (int index = 0; index < keys.U(); index++)
				{
					string key = (string)keys.U(index);
					// Each filter for which StringUtil.tA matches the key writes that key once
					// more. This happens on its own, before and independent of the exclusion
					// checks below.
					if (Filters != null)
					{
						ItemEnumerator<string> filterEnumerator = Filters.CreateEnumerator();
						try
						{
							while (filterEnumerator.MoveNext())
							{
								string filter = filterEnumerator.Current;
								if (StringUtil.tA(filter, key))
								{
									AppendKey(writer, key);
								}
							}
						}
						finally
						{
							if (filterEnumerator != null)
							{
								((IDisposable)filterEnumerator).Dispose();
							}
						}
					}

					// Each bit drops keys for which the matching owner predicate returns true. The
					// order of the checks does not change the outcome, because any single match
					// skips the key.
					if ((Flags & 256) > 0 && this.Owner.IsPublicProperty(key))
					{
						continue;
					}

					if ((Flags & 512) > 0 && this.Owner.IsReservedProperty2(key))
					{
						continue;
					}

					if ((Flags & 1024) > 0 && this.Owner.IsSensitiveProperty(key))
					{
						continue;
					}

					if ((Flags & 2048) > 0 && this.Owner.IsOptionalConnectionProperty(key))
					{
						continue;
					}

					if ((Flags & 4096) > 0 && this.Owner.IsHiddenProperty(key))
					{
						continue;
					}

					AppendKey(writer, key);
				}

				return writer.BuildString();
			}

			private void AppendKey(ConnectionStringWriter writer, string key)
			{
				// The "connectionobject" entry is never written out.
				if (key.Equals("connectionobject"))
				{
					return;
				}

				object value = Properties.j(key);
				string text;
				// String values are written as they are. Any other value is written as its hash
				// code, or skipped entirely when bit 8192 is set.
				if (value is string)
				{
					text = (string)value;
				}
				else
				{
					if ((Flags & 8192) > 0)
					{
						return;
					}

					text = "" + value.GetHashCode();
				}

				if (value is string && !StringUtil.vO((string)value))
				{
					if ((Flags & 16) > 0)
					{
						if (this.Owner.IsReservedProperty(key))
						{
							text = "*****";
						}
						else if (this.Owner.F(key, text))
						{
							text = "externalToken://*****";
						}
					}

					if ((Flags & 32) > 0 && this.Owner.IsRequiredConnectionProperty(key))
					{
						text = "*****";
					}
				}

				// These four keys hold connection strings of their own. Their text is parsed and
				// rebuilt recursively, so the inner keys are filtered and masked by the same
				// Flags.
				if (StringUtil.tA("cacheconnection", key) || StringUtil.tA("other", key) || StringUtil.tA("profilesettings", key) || StringUtil.tA("ssoproperties", key))
				{
					text = new ConnectionContext.ConnectionStringBuilder(this.Owner, ParseProperties(text), Flags).Build();
				}

				writer.AppendPair(key, text);
			}

			private ConnectionProperties<string, object> ParseProperties(string connectionString)
			{
				ConnectionProperties<string, object> properties = new ConnectionProperties<string, object>();
				try
				{
					// Any exception from the parser is swallowed. The map is returned holding
					// whatever pairs were read before the failure.
					ConnectionStringParser parser = new ConnectionStringParser(connectionString);
					SettingEntry entry;
					while ((entry = parser.ReadPair()) != null)
					{
						properties.I(entry.Value, entry.Label);
					}
				}
				catch (Exception)
				{
				}

				return properties;
			}
		}

		/// <summary>
		/// Resolves the columns named in a select item against a map from table name to
		/// ColumnInfoCollection. Each resolved descriptor is gathered into Matches.
		/// </summary>
		private sealed class ColumnMapper : QueryRewriterBase
		{
			private readonly ConnectionProperties<string, ColumnInfoCollection> lookups;
			private ColumnInfoCollection Matches = new ColumnInfoCollection();
			public ColumnMapper(ConnectionProperties<string, ColumnInfoCollection> tableColumns)
			{
				lookups = tableColumns;
			}

			protected override SqlNode RewriteSelectItem(SqlNode node)
			{
				ColumnExpression column = node as ColumnExpression;
				if (column != null)
				{
					QualifiedName table = column.Gk();
					if (table != null && table.GetDisplayName() != null)
					{
						// Lookup keys are matched in lower case, so the map must be keyed by
						// lower-case table names for a qualified column to hit directly.
						string tableKey = table.GetDisplayName().ToLower();
						if (lookups.ContainsKey(tableKey))
						{
							ColumnInfoCollection columns = lookups.j(tableKey);
							int ordinal = columns.FindOrdinal(column.q(), column.l());
							// A hit in the qualifying table records a single descriptor and stops.
							// A qualified column that is not found there falls through to the scan
							// of all tables below.
							if (ordinal > -1)
							{
								Matches.r(columns.I(ordinal));
								return node;
							}
						}
					}

					// Every table is searched, so an unqualified column name present in several
					// tables adds one descriptor per table.
					ConnectionStringEnumerator keyEnumerator = lookups.Y();
					while (keyEnumerator.ie())
					{
						string key = keyEnumerator.ib().ToString();
						ColumnInfoCollection candidates = lookups.j(key);
						int ordinal = candidates.FindOrdinal(column.q(), column.l());
						if (ordinal > -1)
						{
							Matches.r(candidates.I(ordinal));
						}
					}

					return node;
				}

				ColumnItem item = node as ColumnItem;
				if (item != null)
				{
					// The wrapped node is resolved for its side effect on Matches. The wrapper
					// itself is returned unchanged.
					RewriteSelectItem(item.GetItem());
					return node;
				}

				return base.RewriteSelectItem(node);
			}

			public ColumnInfoCollection Collect(SqlNode node)
			{
				try
				{
					// Matches is replaced on every call, so results never carry over between
					// calls. An exception ends the walk, and the matches gathered so far are
					// returned.
					Matches = new ColumnInfoCollection();
					RewriteSelectItem(node);
				}
				catch (Exception)
				{
				}

				return Matches;
			}
		}

		internal sealed class CertificateHelper : IHeaderSink, IJournalWriter
		{
			private static bool useEc2Role = false;
			private IDatabase Source;
			private LegacyStorageClient downloader;
			private Logger logger;
			public CertificateHelper(IDatabase source)
			{
				this.Source = source;
			}

			public byte[] Download(string url)
			{
				try
				{
					// The client is built on the first download and reused afterwards.
					if (downloader == null)
					{
						InitializeDownloader();
					}

					ConnectionContext.S3Url s3Url = ConnectionContext.S3Url.Parse(url);
					downloader.SetSecretKey(s3Url.GetBucket());
					string region;
					try
					{
						// If reading the status fails, the client is switched with "IMDSVersion=1"
						// and the read is retried once. A second failure goes to the outer catch.
						region = downloader.GetStatus();
					}
					catch (Exception)
					{
						downloader.SendCommand("IMDSVersion=1");
						region = downloader.GetStatus();
					}

					downloader.SetRegion(region);
					downloader.SetNonce(s3Url.GetKey());
					return downloader.GetPayload();
				}
				catch (Exception ex)
				{
					// The error is logged only when a logger was obtained from Source. It is
					// always rethrown wrapped in a DetailedException tagged "S3Downloader".
					if (this.logger != null)
					{
						this.logger.bV(0, LogEntry.AuthLog, ex);
					}

					throw new DetailedException("S3Downloader", StringUtil.xB(ex), ex);
				}
			}

			public bool IsS3Url(string url)
			{
				if (StringUtil.vO(url))
				{
					return false;
				}

				return ConnectionContext.S3Url.IsS3Prefix(url, ConnectionContext.S3Url.S3Prefixes);
			}

			private void InitializeDownloader()
			{
				// The client is assigned before configuration, so it exists even if a later step
				// throws, and it will not be rebuilt on the next download.
				downloader = new LegacyStorageClient((IHeaderSink)this);
				downloader.SetFlag(true);
				ConfigureCredentials();
				// Without a Source there is no logger and no option is applied; only the provider
				// type and credential commands set just above remain.
				if (this.Source == null)
				{
					return;
				}

				this.logger = this.Source.GetEventLog();
				string firewallServer = this.Source.GetConnectionOption("FirewallServer");
				// Each option below is applied only when it is non-empty, so an unset option
				// leaves the client's own default in place.
				if (firewallServer != null && firewallServer.Length > 0)
				{
					downloader.SetFirewallHost(firewallServer);
				}

				string firewallType = this.Source.GetConnectionOption("FirewallType");
				// The value "NONE" is treated the same as an unset firewall type.
				if (firewallType != null && firewallType.Length > 0 && !firewallType.Equals("NONE"))
				{
					downloader.SetProxyKindName(firewallType);
				}

				string firewallUser = this.Source.GetConnectionOption("FirewallUser");
				if (firewallUser != null && firewallUser.Length > 0)
				{
					downloader.SetFirewallUser(firewallUser);
				}

				string firewallPassword = this.Source.GetConnectionOption("FirewallPassword");
				if (firewallPassword != null && firewallPassword.Length > 0)
				{
					downloader.SetFirewallPassword(firewallPassword);
				}

				string firewallPort = this.Source.GetConnectionOption("FirewallPort");
				if (firewallPort != null && firewallPort.Length > 0)
				{
					try
					{
						downloader.SetFirewallPort(StringUtil.tk(firewallPort, 0));
					}
					catch (DetailedException ex)
					{
						if (this.logger != null)
						{
							this.logger.bV(0, LogEntry.AuthLog, ex);
						}
					}
				}

				string proxyAutoDetect = this.Source.GetConnectionOption("ProxyAutoDetect");
				if (proxyAutoDetect != null && proxyAutoDetect.Length > 0)
				{
					try
					{
						downloader.SetRaiseReadErrors(StringUtil.tX(proxyAutoDetect, false));
					}
					catch (DetailedException ex)
					{
						if (this.logger != null)
						{
							this.logger.bV(0, LogEntry.AuthLog, ex);
						}
					}
				}

				string proxyAuthScheme = this.Source.GetConnectionOption("ProxyAuthScheme");
				if (proxyAuthScheme != null && proxyAuthScheme.Length > 0)
				{
					downloader.SetProxyScheme(proxyAuthScheme);
				}

				string proxySslType = this.Source.GetConnectionOption("ProxySSLType");
				if (proxySslType != null && proxySslType.Length > 0)
				{
					// "AUTO" is passed on as "AUTOMATIC". Any other value is passed through as it
					// is.
					if (proxySslType.Equals("AUTO"))
					{
						downloader.SetCredentialsModeName("AUTOMATIC");
					}
					else
					{
						downloader.SetCredentialsModeName(proxySslType);
					}
				}

				string proxyServer = this.Source.GetConnectionOption("ProxyServer");
				if (proxyServer != null && proxyServer.Length > 0)
				{
					downloader.SetAuthRealm(proxyServer);
				}

				string proxyUser = this.Source.GetConnectionOption("ProxyUser");
				if (proxyUser != null && proxyUser.Length > 0)
				{
					downloader.SetProxyUser(proxyUser);
				}

				string proxyPassword = this.Source.GetConnectionOption("ProxyPassword");
				if (proxyPassword != null && proxyPassword.Length > 0)
				{
					downloader.SetProxyPassword(proxyPassword);
				}

				string proxyPort = this.Source.GetConnectionOption("ProxyPort");
				if (proxyPort != null && proxyPort.Length > 0)
				{
					try
					{
						downloader.SetAuthLevel(StringUtil.tk(proxyPort, 0));
					}
					catch (DetailedException ex)
					{
						if (this.logger != null)
						{
							this.logger.bV(0, LogEntry.AuthLog, ex);
						}
					}
				}

				string timeout = this.Source.GetConnectionOption("Timeout");
				if (timeout != null && timeout.Length > 0)
				{
					try
					{
						// The option is read in seconds and converted, so "30" becomes 30000.
						downloader.SetIdleTimeout(StringUtil.tk(timeout, 0) * 1000);
					}
					catch (DetailedException ex)
					{
						if (this.logger != null)
						{
							this.logger.bV(0, LogEntry.AuthLog, ex);
						}
					}
				}
			}

			private void ConfigureCredentials()
			{
				downloader.SetProviderTypeName("AMAZON_S3");
				if (useEc2Role)
				{
					downloader.SendCommand("UseEC2RoleCreds=true");
					downloader.SendCommand("UseFirewallForEC2CredsRetrieval=true");
				}
				else
				{
					downloader.SendCommand("UseEC2RoleCreds=true");
				}
			}

			public void OnHeader(string field, string value, string extra, string detail)
			{
			}

			public void OnStep(int step)
			{
			}

			/// <summary>
			/// Forwarded at level 0, while WriteTriple and LogConnectionMessage log at level 5. The
			/// code argument is ignored.
			/// </summary>
			public void RecordMessage(int code, string message)
			{
				if (this.logger != null)
				{
					this.logger.a(0, LogEntry.AuthLog, message, new object[0]);
				}
			}

			public void OnChunkFlags(int index, int count, bool[] flags)
			{
			}

			public void OnStatusUpdate(string status, string detail)
			{
			}

			public void WriteTriple(int level, string message, string detail)
			{
				if (this.logger != null)
				{
					this.logger.a(5, LogEntry.AuthLog, message, new object[0]);
				}
			}

			public void OnInfo(string name, string value)
			{
			}

			public void OnRequestDetails(string name, string path, string type, long size, string modified, string owner, string tag, string storageClass, string version, bool isLatest, bool isDeleted)
			{
			}

			public void OnResponseDetails(int code, string name, string path, long size, string modified, string tag, string type)
			{
			}

			public void OnMessage(string name, string message)
			{
			}

			public void OnProgress(int direction, long bytesTransferred, long total, int percent)
			{
			}

			public void HandleSslData(byte[] certificate, string subject, string issuer, string status, bool[] accept)
			{
			}

			public void LogConnectionMessage(string message)
			{
				if (this.logger != null)
				{
					this.logger.a(5, LogEntry.AuthLog, message, new object[0]);
				}
			}

			public void OnProgress(int percent)
			{
			}

			public void OnData(int direction, long offset, int length, byte[] data)
			{
			}
		}

		internal sealed class S3Url
		{
			public static readonly string[] S3Prefixes = new string[]{"s3://"};
			private readonly string bucket;
			private readonly string key;
			private S3Url(string bucketName, string objectKey)
			{
				bucket = bucketName;
				key = objectKey;
			}

			/// <summary>
			/// The prefix is searched for anywhere in the StringUtil.vM form of the URL, but
			/// slicing is done on the original url. The text after the prefix is split at its first
			/// '/' into bucket and key.
			/// </summary>
			public static ConnectionContext.S3Url Parse(string url)
			{
				string lowered = StringUtil.vM(url);
				int start = -1;
				for (int index = 0; index < S3Prefixes.Length; index++)
				{
					int position = lowered.IndexOf(StringUtil.vM(S3Prefixes[index]));
					if (position != -1)
					{
						start = position + S3Prefixes[index].Length;
						break;
					}
				}

				// Throws a DetailedException when no known prefix occurs in the URL.
				if (start == -1)
				{
					throw new DetailedException("S3Url", "Invalid S3 Url: " + url);
				}

				string path = StringSlicer.j(url, start);
				int slash = path.IndexOf('/');
				if (slash == -1)
				{
					return new ConnectionContext.S3Url(path, "");
				}

				return new ConnectionContext.S3Url(StringSlicer.g(path, 0, slash), StringSlicer.j(path, slash + 1));
			}

			public string GetBucket()
			{
				return this.bucket;
			}

			public string GetKey()
			{
				return this.key;
			}

			public static bool IsS3Prefix(string url, string[] prefixes)
			{
				for (int index = 0; index < prefixes.Length; index++)
				{
					string value = StringUtil.vM(url);
					string prefix = StringUtil.vM(prefixes[index]);
					if (value.StartsWith(prefix) && value.Length > prefix.Length)
					{
						return true;
					}
				}

				return false;
			}
		}
	}
}
