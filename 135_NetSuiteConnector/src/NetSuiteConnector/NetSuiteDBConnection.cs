/*
 * Supports a connection by resolving its settings, rebuilding its connection string and reaching
 * outside resources. Settings come from connection properties or environment variables, and a
 * missing or unparsable value comes back as null. ConnectionStringBuilder walks a property table,
 * skips or masks entries according to a bit mask of flags, and rebuilds nested connection-string
 * values with the same flags. ColumnMapper collects the column entries that an expression refers
 * to, and CertificateHelper downloads S3 objects through a client it configures from the
 * connection's firewall, proxy and timeout properties. DelegatingConnectionWrapper forwards calls
 * to an optional inner handler, DataConnectionImpl tracks open/closed state and a property
 * snapshot, and ConnectionPropertyProvider maps special underscore names onto the connection.
 */
using System;
using System.Collections;

namespace NetSuiteConnector {
	internal partial class DataConnection : IConnectable, Connection, ILogSink {
		protected internal sealed partial class ConnectionSettings {
			/// <summary>
			/// The EVDEFEN_LOG_FILE environment value wins over the Logfile property. A non-empty
			/// value that is neither absolute nor contains "://" is joined to the connection's temp
			/// directory; if joining throws, the relative value is returned unchanged. A null or
			/// empty value is returned as is.
			/// </summary>
			private string ResolveLogFile(DataConnection c) {
				string j = TypeMapper.GetEnvironmentValue("EVDEFEN_LOG_FILE", null, null);
				bool aa = !StringUtil.IsNullOrEmpty(j);
				if(!aa) {
					j = c.GetStringProperty("Logfile");
				}
				aa = j == null || !(j.Length > 0);
				if(!aa) {
					aa = StringUtil.IsAbsolutePath(j) || !(j.IndexOf("://") < 0);
					if(!aa) {
						try {
							j = StringUtil.CombinePath(c.GetTempDirectory(), j);
						} catch(Exception) {
						}
					}
				}
				return j;
			}
			/// <summary>
			/// Returns null when the property is empty or when parsing throws, so callers can tell
			/// an unset value from a parsed one.
			/// </summary>
			private int? ReadIntSetting(DataConnection c, string j) {
				string n = c.GetStringProperty(j);
				bool ab = StringUtil.IsNullOrEmpty(n);
				if(!ab) {
					try {
						return StringUtil.ParseInt(n, 0);
					} catch(Exception) {
					}
				}
				return null;
			}
			/// <summary>
			/// Same contract as ReadIntSetting: null means the property is empty or its text could
			/// not be parsed as a boolean.
			/// </summary>
			private bool? ReadBoolSetting(DataConnection c, string j) {
				string n = c.GetStringProperty(j);
				bool ab = StringUtil.IsNullOrEmpty(n);
				if(!ab) {
					try {
						return StringUtil.ParseBool(n, false);
					} catch(Exception) {
					}
				}
				return null;
			}
			/// <summary>
			/// Reads the process environment directly, unlike ResolveLogFile, which goes through
			/// TypeMapper.
			/// </summary>
			private bool? ReadEnvironmentBool(string c) {
				string j = Environment.GetEnvironmentVariable(c);
				bool aa = StringUtil.IsNullOrEmpty(j);
				if(!aa) {
					try {
						return StringUtil.ParseBool(j, false);
					} catch(Exception) {
					}
				}
				return null;
			}
		}

		internal sealed class ComponentSet {
			public ProxyConfig proxyConfig;
			public FileLogger fileLogger;
			public HttpFactory httpFactory;
			public ClockSource clock;
			public ThreadPool tokenCache;
			public TokenCache settings;
			public Registry registry;
			public Encryptor encryptor;
		}

		/// <summary>
		/// Properties come from the owner's Parameters table, from a parsed connection string, or,
		/// through the private constructor, from a nested value that reuses the parent's flags.
		/// </summary>
		internal sealed class ConnectionStringBuilder {
			private DataConnection owner;
			private LookupTable<string, object> properties;
			private ItemList<string> filters;
			/// <summary>
			/// Flag bits: 1 sorts keys; 16 masks operation values and external token files; 32
			/// masks auth keys; 256, 512, 1024, 2048 and 4096 each drop keys that match one owner
			/// predicate; 8192 writes non-string values as their hash code.
			/// </summary>
			private int flags;

			public ConnectionStringBuilder(DataConnection a) {
				owner = a;
				properties = a.Parameters;
			}

			public ConnectionStringBuilder(DataConnection a, string c) {
				owner = a;
				properties = ParseProperties(c);
			}

			private ConnectionStringBuilder(DataConnection a, LookupTable<string, object> c, int f) {
				owner = a;
				properties = c;
				flags = f;
			}

			public void SetFlags(int a) {
				flags = a;
			}

			/// <summary>
			/// The list is created on the first call. Names are later compared to keys without
			/// regard to case.
			/// </summary>
			public void AddFilter(string a) {
				bool c = (filters == null);
				if(c) {
					filters = new ItemList<string>();
				}
				filters.Add(a);
			}

			public string BuildConnectionString() {
				ConnectionStringWriter a = new ConnectionStringWriter();
				ObjectList2 c = new ObjectList2();
				ConnectionStringCursor f = properties.GetKeys();
				// Keys are copied into a list first so that flag 1 can sort them before anything
				// is written.
				while(f.MoveNext()) {
					string j = (string)f.GetCurrent();
					c.Add(j);
				}
				bool z = (flags & 1) > 0;
				if(z) {
					c.Sort();
				}
				for(int aa = 0; aa < c.Size(); aa++) {
					string j = (string)c.GetItem(aa);
					// A key that matches a filter is written here once for each matching filter
					// entry. It then still goes through the exclusion checks below, where it can
					// be written again.
					z = (filters != null);
					if(z) {
						foreach(string ac in filters) {
							z = StringUtil.EqualsIgnoreCase(ac, j);
							if(z) {
								AppendEntry(a, j);
							}
						}
					}
					// Each set exclusion bit whose owner predicate matches the key skips it. Only
					// keys that pass every enabled check reach AppendEntry.
					z = ((flags & 256) > 0 && owner.IsPublicName(j));
					if(z) continue;
					z = ((flags & 512) > 0 && owner.IsReservedProperty(j));
					if(z) continue;
					z = ((flags & 1024) > 0 && owner.IsRestrictedKey(j));
					if(z) continue;
					z = ((flags & 2048) > 0 && owner.IsInDefaultKeys(j));
					if(z) continue;
					z = ((flags & 4096) > 0 && owner.IsHiddenProperty(j));
					if(z) continue;
					AppendEntry(a, j);
				}
				string ab = a.Build();
				return ab;
			}

			/// <summary>
			/// Writes one key with its value masked as the flags require. "connectionobject" is
			/// never written, and that comparison is case-sensitive. A non-string value is dropped
			/// unless flag 8192 is set.
			/// </summary>
			private void AppendEntry(ConnectionStringWriter a, string c) {
				string f;
				object j;
				bool z = (c.Equals("connectionobject"));
				if(z) {
					return;
				}
				j = properties.Get(c);
				z = (j is string);
				if(!z) {
					z = ((flags & 8192) > 0);
					if(!z) {
						return;
					}
					f = (j.GetHashCode() + "");
				} else {
					f = (string)j;
				}
				z = ((j is string) && !StringUtil.IsNullOrEmpty((string)j));
				if(z) {
					z = ((flags & 16) > 0);
					if(z) {
						z = (owner.IsSupportedOperation(c));
						if(z) {
							f = ("*****");
						} else {
							z = (owner.IsExternalTokenFile(c, f));
							if(z) {
								f = ("externalToken://*****");
							}
						}
					}
					z = ((flags & 32) > 0 && owner.IsInAuthKeys(c));
					if(z) {
						f = ("*****");
					}
				}
				// These four keys hold whole connection strings. Each is reparsed and rebuilt with
				// the same flags but no filters, so keys inside it are masked too, e.g.
				// Other="Password=x" is rebuilt as its own nested string.
				z = (StringUtil.EqualsIgnoreCase("cacheconnection", c) || StringUtil.EqualsIgnoreCase("other", c) || StringUtil.EqualsIgnoreCase("profilesettings", c) || StringUtil.EqualsIgnoreCase("ssoproperties", c));
				if(z) {
					f = (new ConnectionStringBuilder(owner, ParseProperties(f), flags).BuildConnectionString());
				}
				a.Append(c, f);
			}

			/// <summary>
			/// Parse errors are swallowed, so the pairs read before a failure are kept and bad
			/// input yields a partial or empty table.
			/// </summary>
			private LookupTable<string, object> ParseProperties(string a) {
				LookupTable<string, object> c = new LookupTable<string, object>();
				try {
					ConnectionStringNavigator f = new ConnectionStringNavigator(a);
					ConnectionStringNode j;
					while((j = f.Next()) != null) {
						c.Put(j.Key, j.Value);
					}
				} catch(Exception) {
				}
				LookupTable<string, object> aa = c;
				return aa;
			}
		}

		/// <summary>
		/// Looks up the columns an expression refers to in valueMap, whose keys are lowercase
		/// table-source names. Found entries pile up in resultValue, which Translate resets.
		/// </summary>
		private sealed class ColumnMapper : ExpressionVisitor {
			private readonly LookupTable<string, ColumnList> valueMap;
			private ColumnList resultValue = new ColumnList();

			public ColumnMapper(LookupTable<string, ColumnList> a) {
				this.valueMap = a;
			}

			protected override Expression RewriteNode(Expression a) {
				bool aj = (a is ColumnReference);
				if(aj) {
					ColumnReference c = (ColumnReference)a;
					TableSource j = c.GetTableSource();
					// Fast path: if the reference's table source has a name that is a key in the
					// map and the column is in that list, only that one entry is added.
					aj = (j == null || j.GetName() == null);
					if(!aj) {
						string n = j.GetName().ToLower();
						aj = (!valueMap.ContainsKey(n));
						if(!aj) {
							ColumnList z = valueMap.Get(n);
							int aa = z.IndexOf(c.GetTableName(), c.GetColumnName());
							aj = (aa <= -1);
							if(!aj) {
								resultValue.AddItem(z.ItemAt(aa));
								return a;
							}
						}
					}
					// Otherwise every list is searched and every match is added, so a column such
					// as "id" listed under both tables "a" and "b" yields two entries.
					ConnectionStringCursor ab = valueMap.GetKeys();
					while(ab.MoveNext()) {
						string ae = ab.GetCurrent().ToString();
						ColumnList ag = valueMap.Get(ae);
						int ac = ag.IndexOf(c.GetTableName(), c.GetColumnName());
						aj = (ac <= -1);
						if(!aj) {
							resultValue.AddItem(ag.ItemAt(ac));
						}
					}
					return a;
				}
				aj = (a is SubqueryExpression);
				if(aj) {
					// The subquery is visited for its column references only; the subquery node
					// itself is returned unchanged.
					RewriteNode(a.GetSubquery());
					return a;
				}
				return base.RewriteNode(a);
			}

			/// <summary>
			/// Clears earlier results. Any exception during the walk is swallowed, so the columns
			/// collected before it are still returned.
			/// </summary>
			public ColumnList Translate(Expression a) {
				try {
					resultValue = new ColumnList();
					this.RewriteNode(a);
				} catch(Exception) {
				}
				ColumnList j = resultValue;
				return j;
			}
		}

		/// <summary>
		/// Fetches S3 objects as bytes. The client is built on the first download and reused after
		/// that. Of the client events, only messages, debug text and warnings are logged.
		/// </summary>
		internal sealed class CertificateHelper : IS3Transport, IS3Events {
			private Connection connection;
			private S3Client client;
			private ErrorLogger reporter;

			public CertificateHelper(Connection a) {
				this.connection = a;
			}

			/// <summary>
			/// Takes the bucket and key from the URL, then asks for the bucket's location to set
			/// the region. If that lookup throws, it retries once after setting IMDSVersion=1. Any
			/// failure is logged when a reporter exists and rethrown as SuiteQlException.
			/// </summary>
			public byte[] DownloadObject(string a) {
				byte[] n;
				try {
					bool z = (client == null);
					if(z) {
						ConfigureClient();
					}
					S3Location c = S3Location.ParseUrl(a);
					client.SetBucket(c.GetBucket());
					string f;
					try {
						f = client.GetBucketLocation();
					} catch(Exception aa) {
						Exception j = aa;
						client.Config("IMDSVersion=1");
						f = client.GetBucketLocation();
					}
					client.SetRegion(f);
					client.SetObjectKey(c.GetKey());
					n = client.DownloadBytes();
				} catch(Exception ab) {
					Exception j = ab;
					bool z = (reporter != null);
					if(z) {
						reporter.LogException(0, LogCategory.Network, j);
					}
					throw new SuiteQlException("S3Downloader", StringUtil.GetMessage(j), j);
				}
				return n;
			}

			public bool IsS3Url(string a) {
				bool c;
				bool f = (!StringUtil.IsNullOrEmpty(a));
				if(!f) {
					c = false;
				} else {
					c = (S3Location.HasPrefix(a, S3Location.S3Prefixes));
				}
				return c;
			}

			/// <summary>
			/// Auth is set up before the connection check, so with no connection the client still
			/// uses EC2 role credentials but gets no firewall or proxy settings. Each property is
			/// applied only when non-empty.
			/// </summary>
			private void ConfigureClient() {
				client = new S3Client(this);
				client.SetOverwrite(true);
				ConfigureAuth();
				bool al = (!(this.connection == null));
				if(!al) {
					return;
				}
				reporter = this.connection.GetRequestContext();
				string a = this.connection.GetStringProperty("FirewallServer");
				al = (a == null || !(a.Length > 0));
				if(!al) {
					client.SetFirewallHost(a);
				}
				string c = this.connection.GetStringProperty("FirewallType");
				// "NONE" counts as no firewall type and leaves the client default.
				al = (c == null || c.Length <= 0 || c.Equals("NONE"));
				if(!al) {
					client.SetFirewallType(c);
				}
				string f = this.connection.GetStringProperty("FirewallUser");
				al = (f == null || !(f.Length > 0));
				if(!al) {
					client.SetFirewallUser(f);
				}
				string j = this.connection.GetStringProperty("FirewallPassword");
				al = (j == null || !(j.Length > 0));
				if(!al) {
					client.SetFirewallPassword(j);
				}
				string n = this.connection.GetStringProperty("FirewallPort");
				al = (n == null || !(n.Length > 0));
				if(!al) {
					try {
						client.SetFirewallPort(StringUtil.ParseInt(n, 0));
					} catch(SuiteQlException ar) {
						SuiteQlException z = ar;
						al = (reporter != null);
						if(al) {
							reporter.LogException(0, LogCategory.Network, z);
						}
					}
				}
				string aa = this.connection.GetStringProperty("ProxyAutoDetect");
				al = (aa == null || !(aa.Length > 0));
				if(!al) {
					try {
						client.SetProxyAutoDetect(StringUtil.ParseBool(aa, false));
					} catch(SuiteQlException at) {
						SuiteQlException z = at;
						al = (reporter != null);
						if(al) {
							reporter.LogException(0, LogCategory.Network, z);
						}
					}
				}
				string ab = this.connection.GetStringProperty("ProxyAuthScheme");
				al = (ab == null || !(ab.Length > 0));
				if(!al) {
					client.SetProxyAuthScheme(ab);
				}
				string ac = this.connection.GetStringProperty("ProxySSLType");
				al = (ac == null || !(ac.Length > 0));
				if(!al) {
					// The property value "AUTO" is passed to the client as "AUTOMATIC"; any other
					// value is passed through unchanged.
					al = (!ac.Equals("AUTO"));
					if(!al) {
						client.SetProxySslType("AUTOMATIC");
					} else {
						client.SetProxySslType(ac);
					}
				}
				string ae = this.connection.GetStringProperty("ProxyServer");
				al = (ae == null || !(ae.Length > 0));
				if(!al) {
					client.SetProxyServer(ae);
				}
				string ag = this.connection.GetStringProperty("ProxyUser");
				al = (ag == null || !(ag.Length > 0));
				if(!al) {
					client.SetProxyUser(ag);
				}
				string ah = this.connection.GetStringProperty("ProxyPassword");
				al = (ah == null || !(ah.Length > 0));
				if(!al) {
					client.SetProxyPassword(ah);
				}
				string aj = this.connection.GetStringProperty("ProxyPort");
				al = (aj == null || !(aj.Length > 0));
				if(!al) {
					try {
						client.SetProxyPort(StringUtil.ParseInt(aj, 0));
					} catch(SuiteQlException bd) {
						SuiteQlException z = bd;
						al = (reporter != null);
						if(al) {
							reporter.LogException(0, LogCategory.Network, z);
						}
					}
				}
				string ak = this.connection.GetStringProperty("Timeout");
				al = (ak == null || !(ak.Length > 0));
				if(!al) {
					try {
						// Timeout is read in seconds and passed in milliseconds: "30" becomes
						// 30000.
						client.SetTimeout(StringUtil.ParseInt(ak, 0) * 1000);
					} catch(SuiteQlException bg) {
						SuiteQlException z = bg;
						al = (reporter != null);
						if(al) {
							reporter.LogException(0, LogCategory.Network, z);
						}
					}
				}
			}

			/// <summary>
			/// Both branches turn on EC2 role credentials. The static flag additionally routes
			/// their retrieval through the firewall.
			/// </summary>
			private void ConfigureAuth() {
				client.SetServiceProvider("AMAZON_S3");
				bool a = (!firewallForEc2Creds);
				if(!a) {
					client.Config("UseEC2RoleCreds=true");
					client.Config("UseFirewallForEC2CredsRetrieval=true");
				} else {
					client.Config("UseEC2RoleCreds=true");
				}
			}

			public void OnStatus(string a, string c, string f, string j) {
			}

			public void OnFileCount(int a) {
			}

			/// <summary>
			/// Client messages are logged at level 0, while debug and warning text use level 5. The
			/// other event handlers ignore their events.
			/// </summary>
			public void OnMessage(int a, string c) {
				bool f = (reporter != null);
				if(f) {
					reporter.Log(0, LogCategory.Network, c);
				}
			}

			public void OnMatchResult(int a, int c, bool[] f) {
			}

			public void OnVerbose(string a, string c) {
			}

			public void OnDebug(int a, string c, string f) {
				bool j = (reporter != null);
				if(j) {
					reporter.Log(5, LogCategory.Network, c);
				}
			}

			public void OnTrace(string a, string c) {
			}

			public void OnTransferDetails(string a, string c, string f, long j, string n, string z, string aa, string ab, string ac, bool ae, bool ag) {
			}

			public void OnTransferStarted(int a, string c, string f, long j, string n, string z, string aa) {
			}

			public void OnRetry(string a, string c) {
			}

			public void OnTransferProgress(int a, long c, long f, int j) {
			}

			public void OnData(byte[] a, string c, string f, string j, bool[] n) {
			}

			public void OnWarningText(string a) {
				bool c = (reporter != null);
				if(c) {
					reporter.Log(5, LogCategory.Network, a);
				}
			}

			public void OnCode(int a) {
			}

			public void OnBlock(int a, long c, int f, byte[] j) {
			}

			/// <summary>
			/// Shared by all instances and read by ConfigureAuth.
			/// </summary>
			private static bool firewallForEc2Creds = false;
		}

		internal sealed class S3Location {
			private readonly string bucket;
			private readonly string key;

			private S3Location(string a, string c) {
				bucket = a;
				key = c;
			}

			public static S3Location ParseUrl(string a) {
				string c = StringUtil.ToLower(a);
				int j = -1;
				for(int z = 0; z < S3Prefixes.Length; z++) {
					int aa = c.IndexOf(StringUtil.ToLower(S3Prefixes[z]));
					bool ae = (aa == -1);
					if(!ae) {
						j = (aa + S3Prefixes[z].Length);
						break;
					}
				}
				bool ac = (j == -1);
				if(ac) {
					throw new SuiteQlException("S3Url", "Invalid S3 Url: " + a);
				}
				string ab = TextSlicer.Substring(a, j);
				j = ab.IndexOf('/');
				ac = (j == -1);
				if(ac) {
					return new S3Location(ab, "");
				}
				return new S3Location(TextSlicer.Substring(ab, 0, j), TextSlicer.Substring(ab, (j + 1)));
			}

			public string GetBucket() {
				string a = bucket;
				return a;
			}

			public string GetKey() {
				string a = key;
				return a;
			}

			/// <summary>
			/// Each candidate must be a prefix, ignoring case, and strictly shorter than the text.
			/// Null text is handled only by callers such as IsS3Url.
			/// </summary>
			public static bool HasPrefix(string a, string[] c) {
				for(int j = 0; j < c.Length; j++) {
					string z = StringUtil.ToLower(a);
					string aa = StringUtil.ToLower(c[j]);
					bool ac = (!z.StartsWith(aa) || !(z.Length > aa.Length));
					if(!ac) {
						return true;
					}
				}
				return false;
			}

			public static readonly string[] S3Prefixes = {
				"s3://"
			};
		}
	}

	/// <summary>
	/// Forwards each call to innerHandler when one is set. Without one it returns defaults: IsAlive
	/// true, timeout 0, empty arrays for most metadata, null for indexes, procedures and statement
	/// results, and no-ops for void calls.
	/// </summary>
	internal abstract class DelegatingConnectionWrapper : WarningNode, IMethodForwarder {
		protected Connection connectionHost;
		protected WarningNode innerHandler = null;

		public DelegatingConnectionWrapper(Connection a, WarningNode b) {
			connectionHost = a;
			innerHandler = b;
		}

		public virtual bool IsAlive() {
			bool a;
			bool b = (innerHandler != null);
			if(!b) {
				a = true;
			} else {
				a = innerHandler.IsAlive();
			}
			return a;
		}

		public virtual void SetReadOnly(bool a) {
			bool b = (innerHandler != null);
			if(b) {
				innerHandler.SetReadOnly(a);
			}
		}

		public virtual void BeginTransaction() {
			bool a = (innerHandler != null);
			if(a) {
				innerHandler.BeginTransaction();
			}
		}

		public virtual void Flush() {
			bool a = (innerHandler != null);
			if(a) {
				innerHandler.Flush();
			}
		}

		public virtual void Commit() {
			bool a = (innerHandler != null);
			if(a) {
				innerHandler.Commit();
			}
		}

		public virtual int GetTimeout() {
			int a;
			bool b = (innerHandler != null);
			if(!b) {
				a = 0;
			} else {
				a = innerHandler.GetTimeout();
			}
			return a;
		}

		public virtual void SetTimeout(int a) {
			bool b = (innerHandler != null);
			if(b) {
				innerHandler.SetTimeout(a);
			}
		}

		/// <summary>
		/// Not forwarded: releasing the wrapper leaves the inner handler untouched.
		/// </summary>
		public virtual void Release() {
		}

		public virtual CatalogInfo[] GetCatalogs() {
			CatalogInfo[] a;
			bool b = (innerHandler != null);
			if(!b) {
				a = new CatalogInfo[0];
			} else {
				a = innerHandler.GetCatalogs();
			}
			return a;
		}

		public virtual SchemaInfo[] GetSchemas(string a) {
			SchemaInfo[] b;
			bool c = (innerHandler != null);
			if(!c) {
				b = new SchemaInfo[0];
			} else {
				b = innerHandler.GetSchemas(a);
			}
			return b;
		}

		public virtual RecordMetadata[] GetTables(string a, string b, string c, string[] d) {
			RecordMetadata[] e;
			bool f = (innerHandler != null);
			if(!f) {
				e = new RecordMetadata[0];
			} else {
				e = innerHandler.GetTables(a, b, c, d);
			}
			return e;
		}

		public virtual ColumnDescriptor[] GetColumns(string a, string b, string c, string d) {
			ColumnDescriptor[] e;
			bool f = (innerHandler != null);
			if(!f) {
				e = new ColumnDescriptor[0];
			} else {
				e = innerHandler.GetColumns(a, b, c, d);
			}
			return e;
		}

		public virtual IndexInfo2[] GetPrimaryKeys(string a, string b, string c) {
			IndexInfo2[] d;
			bool e = (innerHandler != null);
			if(!e) {
				d = new IndexInfo2[0];
			} else {
				d = innerHandler.GetPrimaryKeys(a, b, c);
			}
			return d;
		}

		/// <summary>
		/// Unlike most metadata calls, this returns null rather than an empty array when there is
		/// no inner handler; GetProcedures does the same.
		/// </summary>
		public virtual IndexInfo[] GetIndexes(string a, string b, string c) {
			IndexInfo[] d;
			bool e = (innerHandler != null);
			if(!e) {
				d = null;
			} else {
				d = innerHandler.GetIndexes(a, b, c);
			}
			return d;
		}

		public virtual ProcedureInfo[] GetProcedures(string a, string b, string c, int d) {
			ProcedureInfo[] e;
			bool f = (innerHandler != null);
			if(!f) {
				e = null;
			} else {
				e = innerHandler.GetProcedures(a, b, c, d);
			}
			return e;
		}

		public virtual ProcedureInfo2[] GetForeignKeys(string a, string b, string c) {
			ProcedureInfo2[] d;
			bool e = (innerHandler != null);
			if(!e) {
				d = new ProcedureInfo2[0];
			} else {
				d = innerHandler.GetForeignKeys(a, b, c);
			}
			return d;
		}

		public virtual ParameterInfo2[] GetProcedureColumns(string a, string b, string c) {
			ParameterInfo2[] d;
			bool e = (innerHandler != null);
			if(!e) {
				d = new ParameterInfo2[0];
			} else {
				d = innerHandler.GetProcedureColumns(a, b, c);
			}
			return d;
		}

		public virtual ProcedureInfo2[] GetTypeInfo(string a, string b, string c) {
			ProcedureInfo2[] d;
			bool e = (innerHandler != null);
			if(!e) {
				d = new ProcedureInfo2[0];
			} else {
				d = innerHandler.GetTypeInfo(a, b, c);
			}
			return d;
		}

		public virtual ParameterInfo2[] GetFunctions(string a, string b, string c) {
			ParameterInfo2[] d;
			bool e = (innerHandler != null);
			if(!e) {
				d = new ParameterInfo2[0];
			} else {
				d = innerHandler.GetFunctions(a, b, c);
			}
			return d;
		}

		public virtual ValidationContext CreateStatement(IQuery a) {
			ValidationContext b;
			bool c = (innerHandler != null);
			if(!c) {
				b = null;
			} else {
				b = innerHandler.CreateStatement(a);
			}
			return b;
		}

		public virtual IResultSet GetResultSet(ValidationContext a) {
			IResultSet b;
			bool c = (innerHandler != null);
			if(!c) {
				b = null;
			} else {
				b = innerHandler.GetResultSet(a);
			}
			return b;
		}

		public virtual RawResultSet ExecuteStatement(ValidationContext a, ParameterCache b, int c) {
			RawResultSet d;
			bool e = (innerHandler != null);
			if(!e) {
				d = null;
			} else {
				d = innerHandler.ExecuteStatement(a, b, c);
			}
			return d;
		}

		public virtual void Rollback() {
			bool a = (innerHandler != null);
			if(a) {
				innerHandler.Rollback();
			}
		}

		public virtual void Savepoint() {
			bool a = (innerHandler != null);
			if(a) {
				innerHandler.Savepoint();
			}
		}

		public virtual void CancelStatement() {
			bool a = (innerHandler != null);
			if(a) {
				innerHandler.CancelStatement();
			}
		}

		public virtual WarningNode GetInnerHandler() {
			WarningNode a = innerHandler;
			return a;
		}

		public virtual void CloseStatement(ValidationContext a) {
			bool b = (innerHandler != null);
			if(b) {
				innerHandler.CloseStatement(a);
			}
		}

		/// <summary>
		/// Forwarded only when the inner handler is itself a forwarder; otherwise it is a no-op.
		/// </summary>
		public virtual void Refresh() {
			bool a = (innerHandler is IMethodForwarder);
			if(a) {
				((IMethodForwarder)innerHandler).Refresh();
			}
		}
	}

	/// <summary>
	/// State runs from StateNone or StateReady to StateDone, which Close2 sets. Reconcile uses the
	/// state and the handler to raise the modified flag.
	/// </summary>
	internal class DataConnectionImpl : DataConnection, IStatefulHandler {
		private ConnectionStringResult handler;
		private int state = 0;
		private long bytesRead = 0;
		private long startTime = 0;
		private bool modified = false;

		public DataConnectionImpl(string a) : base(a) {
			startTime = Clock.CurrentTimeMillis();
		}

		public override StatementFactory CreateSessionState() {
			StatementFactory a = new DefaultSettings();
			return a;
		}

		public int GetState() {
			int a = state;
			return a;
		}

		public bool IsModified() {
			bool a = modified;
			return a;
		}

		public long GetBytesRead() {
			long a = bytesRead;
			return a;
		}

		public long GetStartTime() {
			long a = startTime;
			return a;
		}

		public void SetState(int a) {
			state = a;
		}

		public void SetBytesRead(long a) {
			bytesRead = a;
		}

		internal ConnectionStringResult GetHandler() {
			ConnectionStringResult a = handler;
			return a;
		}

		/// <summary>
		/// Copies the current parameters into a new dictionary. Later additions to or removals from
		/// Parameters do not show up in it.
		/// </summary>
		public ConnectionStringDictionary Open() {
			ConnectionStringDictionary a = new ConnectionStringDictionary();
			ConnectionStringCursor c = Parameters.GetKeys();
			while(c.MoveNext()) {
				string f = (string)c.GetCurrent();
				a.Put(f, Parameters.Get(f));
			}
			ConnectionStringDictionary n;
			return n = a;
		}

		/// <summary>
		/// Clears first, so keys missing from the given dictionary are removed rather than kept.
		/// </summary>
		public void ApplyProperties(ConnectionStringDictionary a) {
			Parameters.Clear();
			ConnectionStringCursor c = a.GetKeys();
			while(c.MoveNext()) {
				string f = (string)c.GetCurrent();
				Parameters.Put(f, a.Get(f));
			}
		}

		internal void SetHandler(ConnectionStringResult a) {
			handler = a;
		}

		/// <summary>
		/// Does nothing once done. The state is captured before a pooled connection is closed, so a
		/// Ready connection with a handler ends Done and marked modified.
		/// </summary>
		public void Reconcile() {
			int a = state;
			bool c = (a == StateDone);
			if(!c) {
				c = (this.IsPooled());
				if(c) {
					Close2();
				}
				c = (handler != null && (a == StateNone || a == StateReady));
				if(c) {
					modified = true;
				}
			}
		}

		public override void Close2() {
			state = StateDone;
			base.Close2();
		}

		/// <summary>
		/// Values held in state, read by Reconcile and set by Close2 (Done) and SetState.
		/// </summary>
		public static readonly int StateNone = 0;
		public static readonly int StateReady = 1;
		public static readonly int StateDone = 2;
	}

	internal class ConnectionPropertyProvider : IPropertyProvider {
		internal DataConnection owner;

		public ConnectionPropertyProvider(DataConnection a) {
			this.owner = a;
		}

		public ArrayList GetPropertyValues(string a) {
			string b = null;
			bool f = (a.Equals("_hashcode"));
			if(f) {
				b = (this.owner.GetCurrentView());
			} else if(TextSlicer.EqualsIgnoreCase(a, "connectionobject")) {
				b = (this.owner.BuildLogString());
			} else if(a.Equals("_defaultlocation")) {
				b = (this.owner.GetStringProperty("Location"));
				f = (b != null && b.Length > 0);
				if(!f) {
					try {
						b = new PathHelper(this.owner.GetProtocolName()).GetDirectory();
					} catch(Exception) {
					}
				} else if(b.StartsWith("file://")) {
					b = StringUtil.FileUrlToPath(b);
				}
			} else {
				b = (this.owner.GetStringProperty(a));
			}
			f = (null == b);
			if(f) {
				return null;
			}
			ObjectList2 d = new ObjectList2();
			d.Add(b);
			return d;
		}

		/// <summary>
		/// Writes only names that start with "_" other than "_hashcode" and returns the value: "_x"
		/// is stored, while "Location" returns null and changes nothing.
		/// </summary>
		public string SetPropertyValue(string a, string b) {
			string c;
			bool d = a.StartsWith("_") && !a.Equals("_hashcode");
			if(!d) {
				c = null;
			} else {
				this.owner.SetParameter(a, b);
				c = b;
			}
			return c;
		}

		/// <summary>
		/// Adds "connectionobject" so that the name GetPropertyValues resolves is listed with the
		/// real parameters.
		/// </summary>
		public string[] GetPropertyNames() {
			ItemList<string> a = this.owner.GetParameterNames();
			a.Add("connectionobject");
			string[] b = (string[])a.ToArray(typeof(string));
			return b;
		}

		public string GetConnectionPropertyName() {
			string a = "_connection";
			return a;
		}
	}
}
