/*
 * Holds one connection's option table and lifecycle, and answers metadata questions against it.
 * Options go into a property table whose keys pass through StringUtil.mE with whitespace removed.
 * Open runs OpenCore, an ordered setup: services, option expansion, location, token store,
 * dialect, permissions, logger, executor, connect and default names. Metadata methods send exact
 * filter values to layered executors that ExecutorCache builds once per layer bitmask, then apply
 * the remaining filters locally. SchemaQueryExecutor logs and reshapes results, ConnectionSettings
 * caches option reads until reset, and ConnectionStringBuilder renders the table with
 * flag-controlled skipping and masking.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading;
using EvdeFen.Raldebex;
using QueryEngine;
using dfi2300;
using drt2300;
using dtl2300;
using dtm2300;
using dtp2300;
using dts230O;
using dtt2300;
using dtu2300;
namespace QueryEngine
{
	/// <summary>
	/// One instance owns one option table and one open/close cycle. ReleaseResources replaces the
	/// table and clears most cached helpers, so a closed instance must get its options again before
	/// it reopens. Several lazily built members, such as cacheConfig, defaultNames and services,
	/// are not reset on close and carry over into the next open.
	/// </summary>
	internal class DataConnection : ISessionContext, IResultSource, IConnectionEvents
	{
		/// <summary>
		/// Static, so it is shared by every connection in the process. IsFeatureEnabled fills it
		/// once under featureLock from the provider's supported-command list and never rebuilds it.
		/// </summary>
		private static SyncHashtable<string, bool> featureSet;

		/// <summary>
		/// Created in the constructor around this connection and returned by GetConnectionInfo.
		/// CreateCacheConnection reads the cache provider name and connection string from it, and
		/// ReleaseResources closes its connections.
		/// </summary>
		protected internal CacheConnectionManager sessionContext;

		/// <summary>
		/// A lazily loaded snapshot of option values. SetConnectionProperty marks it stale for any
		/// key without a leading underscore, and the next LoadSettings call reads every option
		/// again.
		/// </summary>
		protected internal ConnectionSettings settings;

		protected internal TypeDescriptorBase statementFactory;

		/// <summary>
		/// The base executor shared by every layered executor in executorCache. GetExecutor,
		/// EnsureExecutor or ExecuteConnect create it, and ReleaseResources clears it.
		/// </summary>
		private IExecutionSource executor;

		/// <summary>
		/// Set during OpenCore. GetDriver returns this instance only while the connection is open
		/// and builds a fresh one otherwise.
		/// </summary>
		private EmptyDialect dialect;

		/// <summary>
		/// Built by InitializeLogger when a log target exists, or built lazily by GetLogger from
		/// messageSender. Close disposes an mml logger and drops the reference.
		/// </summary>
		private ILogSink2 logger;

		private IdentityLog identityLog;

		private BulkRowsTable bulkRowsTable;

		private ConnectionFactory connectionFactory;

		private IStatusListener statusListener;

		private ReplParamTemplate tracer;

		/// <summary>
		/// Bit set of allowed provider operations. The constructor and ReleaseResources set every
		/// bit, so HasProviderFlag passes any nonzero mask before Open. LoadProviderPermissions
		/// replaces it while opening.
		/// </summary>
		private uint providerFlags;

		private ConversionState cursorFactory;

		private FunctionResolver functionResolver;

		private TypeMap profileLogFactory;

		private TypeMap logFactory;

		private IFileCache fileCache;

		private ProviderServices services;

		/// <summary>
		/// Filled once by GetApiCallColumns. It stays null until the extension binding returns at
		/// least one row.
		/// </summary>
		private ColumnMetadataCollection apiCallColumns;

		private CacheConfig cacheConfig;

		/// <summary>
		/// Built once by GetDefaultNames from options 121 to 123 and kept for the life of the
		/// object.
		/// </summary>
		private Alias defaultNames;

		private string connectionTag;

		private string handlerName;

		private string connectionString;

		/// <summary>
		/// Cached by ResolveDefaultNames at the end of OpenCore and cleared on release. While null,
		/// GetCatalogName resolves the name on every call.
		/// </summary>
		private string catalogName;

		/// <summary>
		/// Same rules as catalogName: ResolveDefaultNames caches it, ReleaseResources clears it,
		/// and GetSchemaName resolves it each time while it is null.
		/// </summary>
		private string schemaName;

		/// <summary>
		/// Cached result of GetUserViewsPath. A null value is not cached, so the path is worked out
		/// again on the next call.
		/// </summary>
		private string userViewsPath;

		/// <summary>
		/// Parsed lazily from the comma-separated HideProperties option by IsHiddenProperty and
		/// cleared on release, so a new HideProperties value takes effect only after close.
		/// </summary>
		private string[] hiddenProperties;

		/// <summary>
		/// When set, OpenCore asks this factory for the token store instead of building one with
		/// CreateTokenStore.
		/// </summary>
		private static mcD tokenStoreFactory;

		private IStringSettings tokenStore;

		private global::ICommandFactory commandFactory;

		/// <summary>
		/// Holds the layered metadata and raw executors. OpenCore creates it, and
		/// GetMetadataExecutor or GetRawExecutor also create it on demand when called before Open.
		/// </summary>
		private ExecutorCache executorCache;

		public int timeout = -1;

		/// <summary>
		/// The connection's option table. Values are usually strings, but some entries such as
		/// CustomizedLog or UserDefinedViewsStore may hold objects, so readers check the type
		/// before casting.
		/// </summary>
		protected internal SyncHashtable<string, object> properties = new SyncHashtable<string, object>();

		protected internal DatabaseSettings connectionOptions = new DatabaseSettings();

		/// <summary>
		/// Unique per instance. InitializeLogger uses it to build the event-sink log target name
		/// when a listener is attached but no log file is set.
		/// </summary>
		private string instanceId = IdGenerator.NewId();

		/// <summary>
		/// Assigned from the process-wide counter in the constructor. It tags every log line and
		/// answers lookups of the "_userconnection" key.
		/// </summary>
		private string connectionId = null;

		private bool isOpen = false;

		private ILogSink logListener = null;

		private IMessageSender messageSender = null;

		private IStringSource profileSource = null;

		private mAh profileStore = null;

		/// <summary>
		/// Default mode; LoadValueModes replaces it while opening when an emptyvaluemode option is
		/// present.
		/// </summary>
		internal mse emptyValueMode = mse.ecz;

		/// <summary>
		/// Default mode; LoadValueModes replaces it while opening when a nullvaluemode option is
		/// present.
		/// </summary>
		internal mse nullValueMode = mse.S;

		private bool readOnly = false;

		/// <summary>
		/// Removes every run of whitespace from option keys, so "Cache Driver" and "CacheDriver"
		/// are stored under the same key.
		/// </summary>
		private Regex whitespaceRegex = new Regex("\\s+");

		public static object sharedLock = new object();

		/// <summary>
		/// Incremented with Interlocked by CreateInstanceId, so connection ids are unique across
		/// threads: the first connection gets "1", the next "2".
		/// </summary>
		private static long connectionCounter = 0L;

		/// <summary>
		/// Guards the one-time build of the static featureSet.
		/// </summary>
		private static object featureLock = new object();

		/// <summary>
		/// Chains to the string constructor with a null edition name.
		/// </summary>
		public DataConnection()
			: this((string)null)
		{
		}

		/// <summary>
		/// Tests the key against the provider's secret-key list with StringUtil.Ay.
		/// ConnectionStringBuilder replaces the value with "*****" when flag 16 is set and this
		/// returns true.
		/// </summary>
		public virtual bool IsOptionKeyA(string A_0)
		{
			string[] array = ProviderInfo.GetSecretKeys();
			for (int i = 0; i < array.Length; i++)
			{
				if (StringUtil.Ay(A_0, array[i]))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Tests the key against the provider's password-key list. ConnectionStringBuilder masks
		/// the value when flag 32 is set and this returns true.
		/// </summary>
		public virtual bool IsMaskedOption(string A_0)
		{
			string[] array = ProviderInfo.GetPasswordKeys();
			for (int i = 0; i < array.Length; i++)
			{
				if (StringUtil.Ay(A_0, array[i]))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Tests the key against the provider's ignored-key list. ConnectionStringBuilder drops the
		/// whole entry when flag 2048 is set and this returns true.
		/// </summary>
		public virtual bool IsExcludedOption(string A_0)
		{
			string[] array = ProviderInfo.GetIgnoredKeys();
			for (int i = 0; i < array.Length; i++)
			{
				if (StringUtil.Ay(A_0, array[i]))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// HideProperties itself is always hidden. Any other key is looked up in the comma list
		/// parsed from that option; for example, HideProperties="User,Password" hides exactly those
		/// two names.
		/// </summary>
		public virtual bool IsHiddenProperty(string A_0)
		{
			if (StringUtil.Ay("HideProperties", A_0))
			{
				return true;
			}
			// Parsed once; an empty or missing option caches an empty array so the option is not
			// read again before release.
			if (hiddenProperties == null)
			{
				string text = GetOptionString("HideProperties");
				if (!StringUtil.wF(text))
				{
					hiddenProperties = StringUtil.wo(text, ",");
				}
				else
				{
					hiddenProperties = new string[0];
				}
			}
			return StringUtil.AB(hiddenProperties, A_0) > -1;
		}

		/// <summary>
		/// Tests the key against the provider's hidden-key list; BuildOAuthConnectionString uses
		/// that same list for its masked keys.
		/// </summary>
		public virtual bool IsDisplayOption(string A_0)
		{
			string[] array = ProviderInfo.GetHiddenKeys();
			for (int i = 0; i < array.Length; i++)
			{
				if (StringUtil.Ay(A_0, array[i]))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Seven fixed logging and meta keys are always hidden, and any key in the option 15 list
		/// is hidden too. BuildConnectionString skips hidden keys, and so does
		/// ConnectionStringBuilder when flag 512 is set.
		/// </summary>
		public virtual bool IsHiddenOption(string A_0)
		{
			if (!StringUtil.Ay("Logfile", A_0) && !StringUtil.Ay("LogPrefix", A_0) && !StringUtil.Ay("Verbosity", A_0) && !StringUtil.Ay("schemacacheduration", A_0) && !StringUtil.Ay("HideProperties", A_0) && !StringUtil.Ay("CustomizedLog", A_0) && !StringUtil.Ay("Other", A_0))
			{
				string[] array = GetOptionList((ConnectionOption)15);
				if (array != null)
				{
					for (int num = 0; num < array.Length; num++)
					{
						if (StringUtil.Ay(A_0, array[num]))
						{
							return true;
						}
					}
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Only the two fixed key names match. ConnectionStringBuilder drops them when flag 1024 is
		/// set.
		/// </summary>
		public virtual bool IsOptionKeyF(string A_0)
		{
			if (!StringUtil.Ay("rtk", A_0) && !StringUtil.Ay("oemkey", A_0))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// A leading underscore marks an internal key. Such keys bypass the open-connection lock in
		/// SetOption, do not reset settings, and are left out by BuildConnectionString and by flag
		/// 256.
		/// </summary>
		public bool IsOptionKeyG(string A_0)
		{
			if (A_0 == null || A_0.Length < 1 || A_0[0] != '_')
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns 0 when the name is one of the provider's table types and 1 for anything else,
		/// including view types and unknown names. ListTablesOfTypes uses this to sort requested
		/// types into table and view groups.
		/// </summary>
		public int GetObjectKind(string A_0)
		{
			CacheConfig config = GetMetadataProvider();
			string[] array = config.GetTableTypes();
			for (int i = 0; i < array.Length; i++)
			{
				if (StringUtil.Ay(array[i], A_0))
				{
					return 0;
				}
			}
			return 1;
		}

		/// <summary>
		/// Assigns the id before anything else so every later log line can carry it. The function
		/// resolver receives this connection as its session context.
		/// </summary>
		public DataConnection(string A_0)
		{
			this.connectionId = CreateInstanceId();
			this.sessionContext = new CacheConnectionManager(this);
			this.functionResolver = new FunctionResolver((ISessionContext)this);
			this.cursorFactory = null;
			this.connectionOptions.SetName(A_0);
			this.settings = new ConnectionSettings();
			// All bits set, so permission checks pass until LoadProviderPermissions narrows the
			// set during Open.
			this.providerFlags = uint.MaxValue;
		}

		/// <summary>
		/// After Open the cached name is returned. Before Open the name is resolved on each call
		/// with the closed-state fallbacks documented on ResolveCatalogName.
		/// </summary>
		public string GetCatalogName()
		{
			if (this.catalogName != null)
			{
				return this.catalogName;
			}
			return this.ResolveCatalogName(this.isOpen);
		}

		/// <summary>
		/// After Open the cached name is returned. Before Open, ResolveSchemaName applies its
		/// default-schema fallback on each call.
		/// </summary>
		public string GetSchemaName()
		{
			if (this.schemaName != null)
			{
				return this.schemaName;
			}
			return this.ResolveSchemaName(this.isOpen);
		}

		public bool IsOpen()
		{
			return this.isOpen;
		}

		/// <summary>
		/// A failure anywhere in OpenCore logs at level 0, calls Close and rethrows, wrapping
		/// non-CdcException errors. Because OpenCore sets isOpen only as its last step, that Close
		/// skips disconnect and release, so the option table survives for a retry.
		/// </summary>
		public virtual void Open()
		{
			SqlBuilder sqlBuilder = new SqlBuilder();
			string text = this.connectionOptions.GetName();
			try
			{
				OpenCore();
			}
			catch (Exception ex)
			{
				// The failure log starts with a fixed product and version banner, plus the edition
				// name when one was given to the constructor.
				sqlBuilder.Py("Failed to open AmazonDynamoDB connection. Version: [23.0.8570.0].");
				if (!StringUtil.wF(text))
				{
					sqlBuilder.Py(" Edition: [" + text + "].");
				}
				WriteLog(sqlBuilder.ToString(), 0, "INFO", "Connec");
				// The connection string is rendered through BuildMaskedConnectionString, so the
				// HideConnectionStringInLog and masking options decide what reaches the log.
				WriteLog("Connection String: " + GetConnectionStringForLog(), 0, "INFO", "Connec");
				LogEnvironmentVariable("EVDEFEN_LOG_FILE");
				LogEnvironmentVariable("EVDEFEN_LOG_VERBOSITY");
				Close();
				// A CdcException keeps its original stack and code; anything else is wrapped with
				// the "ConnectionException" code.
				if (ex is CdcException)
				{
					throw;
				}
				throw new CdcException("ConnectionException", ExceptionFormatter.k(ex), ex);
			}
			sqlBuilder.Py(MessageFormatter.F("Opened {0} connection. Version: {1}.", new object[2]
			{
				"AmazonDynamoDB",
				"23.0.8570.0"
			}));
			if (!StringUtil.wF(text))
			{
				sqlBuilder.Py(" ").Py(MessageFormatter.F("Edition: [{0}].", new object[1]
				{
					text
				}));
			}
			WriteLog(sqlBuilder.ToString(), 1, "INFO", "Connec");
			WriteLog(MessageFormatter.F("Connection String: {0}", new object[1]
			{
				GetConnectionStringForLog()
			}), 1, "INFO", "Connec");
			LogEnvironmentVariable("EVDEFEN_LOG_FILE");
			LogEnvironmentVariable("EVDEFEN_LOG_VERBOSITY");
			// Extra environment lines from StringUtil.U(3) are logged one per line at level 1.
			string[] array = StringUtil.U(3);
			for (int num = 0; num < array.Length; num++)
			{
				WriteLog(array[num], 1, "INFO", "Connec");
			}
			// With ConnectOnOpen set, Commit is called right away on the view-aware executor.
			if (GetBoolOption("ConnectOnOpen", false))
			{
				Commit();
			}
		}

		/// <summary>
		/// Disconnect and release run only while open. Errors inside ExecuteDisconnect are logged
		/// and swallowed, so release still happens, but a failure in ReleaseResources is logged and
		/// rethrown wrapped. The "Closed" line is written before the logger is dropped, so it still
		/// reaches the current log.
		/// </summary>
		public virtual void Close()
		{
			try
			{
				if (isOpen)
				{
					ExecuteDisconnect();
					ReleaseResources();
				}
			}
			catch (Exception ex)
			{
				WriteLog("Failed to close AmazonDynamoDB connection. " + StringUtil.jE(ex), 1, "INFO", "Connec");
				throw new CdcException("ConnectionException", ExceptionFormatter.k(ex), ex);
			}
			WriteLog(MessageFormatter.F("Closed {0} connection", new object[1]
			{
				"AmazonDynamoDB"
			}), 1, "INFO", "Connec");
			if (logger != null)
			{
				// An mml logger is finished with its e call before the reference is cleared; other
				// logger types are simply dropped.
				if (logger is mml)
				{
					((mml)logger).e();
				}
				logger = null;
			}
		}

		public void Commit()
		{
			// Goes through GetExecutorWithViews, so a user-defined views wrapper, when configured,
			// takes part in the call.
			IExecutionSource source = GetExecutorWithViews();
			try
			{
				source.Commit();
			}
			catch (Exception ex)
			{
				WriteErrorLog(ex, 2);
				if (ex is CdcException)
				{
					throw;
				}
				throw new CdcException("ConnectionException", ExceptionFormatter.k(ex), ex);
			}
		}

		/// <summary>
		/// Walks inward from the base executor and calls S on the first RetryingProxy found, then
		/// stops. The loop tests a layer only while it has an inner layer, so a layer with none is
		/// never tested.
		/// </summary>
		public void CloseAllExecutors()
		{
			IExecutionSource source = GetExecutor();
			try
			{
				while (source.GetInnerLayer() != null)
				{
					if (source is RetryingProxy)
					{
						((RetryingProxy)source).S();
						break;
					}
					source = source.GetInnerLayer();
				}
			}
			catch (Exception ex)
			{
				throw new CdcException("ConnectionException", ExceptionFormatter.k(ex), ex);
			}
		}

		private bool IsExternalToken(string A_0)
		{
			if (!StringUtil.wF(A_0) && A_0.StartsWith("externalToken://"))
			{
				return true;
			}
			return false;
		}

		private string ResolveExternalToken()
		{
			string text = null;
			string text2 = null;
			string[] array = GetOptionList((ConnectionOption)37);
			if (array != null)
			{
				// The option 37 list is read in pairs: even entries are store names and odd
				// entries are property names, so the list length must be even.
				for (int num = 0; num < array.Length; num += 2)
				{
					string text3 = array[num + 1];
					// These properties are read with GetStringProperty, which skips the
					// "_defaultlocation" fallback, while the two fixed options below use
					// GetOptionString.
					string text4 = GetStringProperty(text3);
					if (IsExternalToken(text4))
					{
						if (StringUtil.wF(text2))
						{
							text = text3;
							text2 = text4;
						}
						else if (!text2.Equals(text4))
						{
							throw ErrorFactory2.g("ConnectionException", "externalToken:// properties '{0}' and '{1}' have different values", new object[2]
							{
								text,
								text3
							});
						}
					}
				}
			}
			string text7 = GetOptionString("credentialslocation");
			if (IsExternalToken(text7))
			{
				if (StringUtil.wF(text2))
				{
					text = "credentialslocation";
					text2 = text7;
				}
				else if (!text2.Equals(text7))
				{
					throw ErrorFactory2.g("ConnectionException", "externalToken:// properties '{0}' and '{1}' have different values", new object[2]
					{
						text,
						"credentialslocation"
					});
				}
			}
			string text10 = GetOptionString("OAuthSettingsLocation");
			if (IsExternalToken(text10))
			{
				if (StringUtil.wF(text2))
				{
					text = "OAuthSettingsLocation";
					text2 = text10;
				}
				else if (!text2.Equals(text10))
				{
					throw ErrorFactory2.g("ConnectionException", "externalToken:// properties '{0}' and '{1}' have different values", new object[2]
					{
						text,
						"OAuthSettingsLocation"
					});
				}
			}
			// When no property holds an external token, the result comes from StringUtil.AS(null,
			// "").
			return StringUtil.AS(text2, "");
		}

		/// <summary>
		/// Builds the local token store table. Each option 37 pair maps its store name to the value
		/// of its property, credentialslocation is stored as "credentials" and
		/// OAuthSettingsLocation as "oauth". Empty values are left out, and the table is wrapped in
		/// an mKm tied to this connection.
		/// </summary>
		private IStringSettings CreateTokenStore()
		{
			SyncHashtable<string, string> table = new SyncHashtable<string, string>();
			string[] array = GetOptionList((ConnectionOption)37);
			if (array != null)
			{
				for (int num = 0; num < array.Length; num += 2)
				{
					string text = array[num + 1];
					string text2 = GetOptionString(text);
					if (!StringUtil.wF(text2))
					{
						table.Put(array[num], text2);
					}
				}
			}
			string text3 = GetOptionString("credentialslocation");
			if (!StringUtil.wF(text3))
			{
				table.Put("credentials", text3);
			}
			string text4 = GetOptionString("OAuthSettingsLocation");
			if (!StringUtil.wF(text4))
			{
				table.Put("oauth", text4);
			}
			return new mKm(this, table);
		}

		public IStringSettings GetTokenStore()
		{
			return tokenStore;
		}

		/// <summary>
		/// A null or empty connector name falls back to "ado", and an unknown connector yields an
		/// empty array. Each row is kept only when field 8 passes StringUtil.Ao; fields 6 and 11
		/// are parsed with defaults false and 255. The result is sorted with msu.sw.
		/// </summary>
		public static msu[] ReadDataSourceList(string A_0)
		{
			if (StringUtil.wF(A_0))
			{
				A_0 = "ado";
			}
			ConnectorHandle handle = ProviderInfo.GetConnector(A_0);
			if (handle == null)
			{
				return new msu[0];
			}
			ItemList<msu> list = new ItemList<msu>();
			while (handle.O())
			{
				string text = handle.M(6);
				string text2 = handle.M(11);
				string text3 = handle.M(10);
				string text4 = handle.M(8);
				if (StringUtil.Ao(text4, false))
				{
					bool flag = false;
					if (!StringUtil.wF(text))
					{
						// Parse failures are swallowed so one bad row keeps its default instead of
						// failing the whole list.
						try
						{
							flag = StringUtil.Ax(text, false);
						}
						catch (Exception)
						{
						}
					}
					int num = 255;
					if (!StringUtil.wF(text2))
					{
						try
						{
							num = StringUtil.Aq(text2, 255);
						}
						catch (Exception)
						{
						}
					}
					int num2 = 65535;
					if (!StringUtil.wF(text3))
					{
						try
						{
							num2 = StringUtil.Aq(text3, 255);
						}
						catch (Exception)
						{
						}
					}
					list.Add(new msu(handle.M(0), handle.M(7), handle.M(1), handle.M(2), handle.M(3), handle.M(5), handle.M(4), handle.M(15), handle.M(16), handle.M(17), flag, num, num2));
				}
			}
			list.SortBy(new Comparison<msu>(msu.sw));
			return list.ToArrayOf(typeof(msu));
		}

		/// <summary>
		/// With option 145 set or a real database, catalogs come from the metadata executor.
		/// Otherwise one synthetic catalog is built from GetCatalogName, but only if ReturnCatalog
		/// is on; with it off the result is empty. User-defined view catalogs are merged in when a
		/// views path exists.
		/// </summary>
		public DataTypeEntry[] GetCatalogs()
		{
			// With either condition true the executor chain, including any cache and views layers,
			// answers the request directly.
			if (GetOptionBool((ConnectionOption)145, false) || connectionOptions.UsesRealDb())
			{
				return GetMetadataExecutor().GetDatabases();
			}
			settings.LoadSettings(this);
			if (settings.ReturnCatalog)
			{
				DataTypeEntry[] array = new DataTypeEntry[1]
				{
					new DataTypeEntry(GetCatalogName(), null)
				};
				DataTypeEntry[] array2 = array;
				DataTypeEntry[] array3 = null;
				if (!connectionOptions.UsesRealDb() && !StringUtil.wF(GetUserViewsPath()))
				{
					muX viewLoader = new muX(this, null);
					if (GetOptionValue("UserDefinedViewsStore") != null)
					{
						object obj = GetOptionValue("UserDefinedViewsStore");
						viewLoader.V((muD)new ViewNameLoader(this, obj));
					}
					viewLoader.V((muD)muO.sr(this, GetUserViewsPath()));
					if (viewLoader.W())
					{
						array3 = viewLoader.M();
					}
				}
				if (array3 != null)
				{
					Gzz merged = new Gzz(array2);
					DataTypeEntry[] array4 = array3;
					foreach (DataTypeEntry entry in array4)
					{
						// Skips view catalogs whose name is already present, so each catalog name
						// appears once.
						if (merged.W(entry.F()) == -1)
						{
							merged.Q(entry);
						}
					}
					return merged.M();
				}
				return array2;
			}
			return new DataTypeEntry[0];
		}

		/// <summary>
		/// An empty catalog argument is replaced by the connection catalog unless option 140 is
		/// set. The real path lists schemas from the executor and, if BrowsableSchemas is set,
		/// keeps only the listed names. The synthetic path returns one entry shaped by
		/// ReturnCatalog, ReturnSchema and UpperCaseIdentifiers, then adds view schemas.
		/// </summary>
		public IIndexInfo[] GetSchemas(string A_0)
		{
			string A_2 = A_0;
			if (!GetOptionFlag((ConnectionOption)140) && StringUtil.wF(A_2) && !StringUtil.wF(GetCatalogName()))
			{
				A_2 = GetCatalogName();
			}
			if (GetOptionBool((ConnectionOption)146, false) || connectionOptions.UsesRealDb())
			{
				IIndexInfo[] array = GetMetadataExecutor().GetTables(A_2);
				if (!StringUtil.wF(settings.BrowsableSchemas))
				{
					string[] array2 = StringUtil.wo(settings.BrowsableSchemas, ",");
					mDs filtered = new mDs();
					for (int num = 0; num < array.Length; num++)
					{
						IIndexInfo schema = array[num];
						// Each schema is compared with every browsable name, so a name listed
						// twice in BrowsableSchemas adds that schema twice.
						for (int num2 = 0; num2 < array2.Length; num2++)
						{
							if (StringUtil.Ay(array2[num2], schema.p()))
							{
								filtered.Q(schema);
							}
						}
					}
					return filtered.g();
				}
				return array;
			}
			settings.LoadSettings(this);
			string text = GetSchemaName();
			if (settings.UpperCaseIdentifiers)
			{
				text = StringUtil.mY(text);
			}
			IIndexInfo[] array3 = new IIndexInfo[1]
			{
				new IIndexInfo(settings.ReturnCatalog ? A_2 : null, settings.ReturnSchema ? text : null, null)
			};
			IIndexInfo[] array4 = array3;
			IIndexInfo[] array5 = null;
			if (!connectionOptions.UsesRealDb() && !StringUtil.wF(GetUserViewsPath()))
			{
				muX viewLoader = new muX(this, null);
				if (GetOptionValue("UserDefinedViewsStore") != null)
				{
					object obj = GetOptionValue("UserDefinedViewsStore");
					viewLoader.V((muD)new ViewNameLoader(this, obj));
				}
				viewLoader.V((muD)muO.sr(this, GetUserViewsPath()));
				if (viewLoader.W())
				{
					array5 = viewLoader.V();
				}
			}
			if (array5 != null)
			{
				mDs merged = new mDs(array4);
				IIndexInfo[] array6 = array5;
				foreach (IIndexInfo schema2 in array6)
				{
					// Keeps a view schema only when no entry with the same catalog and schema pair
					// exists yet.
					if (merged.x(schema2.R(), schema2.p()) == -1)
					{
						merged.Q(schema2);
					}
				}
				return merged.g();
			}
			return array4;
		}

		/// <summary>
		/// Request flag A is true, so ListTablesOfTypes adds no kind 1001 TableName filter; V and W
		/// are false, so there is no per-schema enumeration and no post step.
		/// </summary>
		public virtual ITableEntry[] GetTables(string A_0, string A_1, string A_2)
		{
			MetadataRequest request = new MetadataRequest();
			request.V = false;
			request.A = true;
			request.W = false;
			request.j = false;
			return ListTablesOfTypes(A_0, A_1, A_2, GetMetadataProvider().GetTableTypes(), request);
		}

		public virtual ITableEntry[] GetViews(string A_0, string A_1, string A_2)
		{
			MetadataRequest request = new MetadataRequest();
			request.V = false;
			request.A = true;
			request.W = false;
			request.j = false;
			return ListTablesOfTypes(A_0, A_1, A_2, GetMetadataProvider().GetViewTypes(), request);
		}

		/// <summary>
		/// Flags e and c are both true, so ListColumns adds neither its kind 1001 nor its kind 1002
		/// filter, and q false stops the per-table enumeration.
		/// </summary>
		public virtual IColumnInfo[] GetTableColumns(string A_0, string A_1, string A_2)
		{
			ColumnOptions options = new ColumnOptions();
			options.q = false;
			options.e = true;
			options.c = true;
			options.U = false;
			return ListColumns(A_0, A_1, A_2, options);
		}

		/// <summary>
		/// All four msP flags are false: no per-table enumeration, no trailing e() call, and mcv.ib
		/// gets false for its third argument.
		/// </summary>
		public virtual IIndexEntry[] GetIndexes(string A_0, string A_1, string A_2)
		{
			msP msP = new msP();
			msP.R = false;
			msP.Q = false;
			msP.g = false;
			msP.M = false;
			return ListIndexes(A_0, A_1, A_2, msP);
		}

		public virtual ColumnRef[] GetPrimaryKeys(string A_0, string A_1, string A_2)
		{
			msQ A_3 = new msQ();
			return ListPrimaryKeys(A_0, A_1, A_2, A_3);
		}

		/// <summary>
		/// X is true, so ListProcedures adds no kind 1001 filter; d and p are false, so there is no
		/// per-schema loop and no trailing e() call.
		/// </summary>
		public virtual IProcedureInfo[] GetProcedures(string A_0, string A_1, string A_2)
		{
			msA A_ = new msA();
			A_.d = false;
			A_.X = true;
			A_.p = false;
			A_.A = false;
			return ListProcedures(A_0, A_1, A_2, A_);
		}

		/// <summary>
		/// L is true, so the Direction "6" filter is not added; x true and O false are passed
		/// through to ListProcedureParameters.
		/// </summary>
		public virtual IProcedureParameter[] GetProcedureParameters(string A_0, string A_1, string A_2)
		{
			msl msl = new msl();
			msl.O = false;
			msl.x = true;
			msl.L = true;
			msl.K = false;
			return ListProcedureParameters(A_0, A_1, A_2, msl);
		}

		public virtual IProcedureParameter[] GetForeignKeys(string A_0, string A_1, string A_2)
		{
			msl msl = new msl();
			msl.O = false;
			msl.x = true;
			msl.L = false;
			msl.K = false;
			return ListProcedureParameters(A_0, A_1, A_2, msl);
		}

		/// <summary>
		/// Passes false for the fourth argument, so ListTablesOfTypes adds its kind 1001 TableName
		/// filter.
		/// </summary>
		public TableList QueryTables(string A_0, string A_1, string A_2)
		{
			return QueryTablesWithOptions(A_0, A_1, A_2, false);
		}

		/// <summary>
		/// V comes from option 52 (default true) and turns on per-schema enumeration; W comes from
		/// registry option 120 and triggers the result's e() step. Any failure is wrapped as
		/// "ConnectionException".
		/// </summary>
		public TableList QueryTablesWithOptions(string A_0, string A_1, string A_2, bool A_3)
		{
			MetadataRequest request = new MetadataRequest();
			request.V = GetOptionBool((ConnectionOption)52, true);
			request.A = A_3;
			request.W = OperationRegistry.OptionMap.I((ConnectionOption)120, true);
			try
			{
				CacheConfig config = GetMetadataProvider();
				return new TableList(ListTablesOfTypes(A_0, A_1, A_2, config.GetTableTypes(), request));
			}
			catch (Exception ex)
			{
				throw new CdcException("ConnectionException", ExceptionFormatter.k(ex), ex);
			}
		}

		public TableList QueryViews(string A_0, string A_1, string A_2)
		{
			return QueryViewsWithOptions(A_0, A_1, A_2, false);
		}

		/// <summary>
		/// Same request shape as QueryTablesWithOptions, but lists the provider's view types.
		/// </summary>
		public TableList QueryViewsWithOptions(string A_0, string A_1, string A_2, bool A_3)
		{
			MetadataRequest request = new MetadataRequest();
			request.V = GetOptionBool((ConnectionOption)52, true);
			request.A = A_3;
			request.W = OperationRegistry.OptionMap.I((ConnectionOption)120, true);
			try
			{
				CacheConfig config = GetMetadataProvider();
				return new TableList(ListTablesOfTypes(A_0, A_1, A_2, config.GetViewTypes(), request));
			}
			catch (Exception ex)
			{
				throw new CdcException("ConnectionException", ExceptionFormatter.k(ex), ex);
			}
		}

		public ParameterSchema QueryProcedures(string A_0, string A_1, string A_2)
		{
			return QueryProceduresInternal(A_0, A_1, A_2, false);
		}

		/// <summary>
		/// O true lets ListProcedureParameters enumerate procedures one by one when no exact
		/// procedure name is given; L true keeps Direction "6" parameters.
		/// </summary>
		public ParameterNameList QueryProcedureColumns(string A_0, string A_1, string A_2)
		{
			msl msl = new msl();
			msl.O = true;
			msl.x = false;
			msl.L = true;
			try
			{
				return new ParameterNameList(ListProcedureParameters(A_0, A_1, A_2, msl));
			}
			catch (Exception ex)
			{
				throw new CdcException("ConnectionException", ExceptionFormatter.k(ex), ex);
			}
		}

		/// <summary>
		/// Same as QueryProcedureColumns except L is false, which adds the Direction "6" filter
		/// when it counts as a post filter.
		/// </summary>
		public ParameterNameList QueryProcedureResults(string A_0, string A_1, string A_2)
		{
			msl msl = new msl();
			msl.O = true;
			msl.x = false;
			msl.L = false;
			try
			{
				return new ParameterNameList(ListProcedureParameters(A_0, A_1, A_2, msl));
			}
			catch (Exception ex)
			{
				throw new CdcException("ConnectionException", ExceptionFormatter.k(ex), ex);
			}
		}

		public ColumnMetadataCollection QueryColumns(string A_0, string A_1, string A_2)
		{
			return QueryColumnsWithOptions(A_0, A_1, A_2, true);
		}

		/// <summary>
		/// A non-null table name is first normalized through MetaHelper.R. q true allows per-table
		/// enumeration when no exact table value can be sent to the executor; e false adds the kind
		/// 1001 filter; A_3 decides the kind 1002 filter.
		/// </summary>
		public ColumnMetadataCollection QueryColumnsWithOptions(string A_0, string A_1, string A_2, bool A_3)
		{
			A_2 = ((A_2 != null) ? MetaHelper.R(A_2) : A_2);
			ColumnOptions options = new ColumnOptions();
			options.q = true;
			options.e = false;
			options.c = A_3;
			try
			{
				return new ColumnMetadataCollection(ListColumns(A_0, A_1, A_2, options));
			}
			catch (Exception ex)
			{
				throw new CdcException("ConnectionException", ExceptionFormatter.k(ex), ex);
			}
		}

		/// <summary>
		/// Keeps columns flagged by Xy(), the flag ListPrimaryKeys uses for key columns, and
		/// columns with non-empty reference text. Reference text must contain a dot: "Orders.Id" is
		/// accepted, while "Orders" throws.
		/// </summary>
		public mlA GetColumnReferences(string A_0, string A_1, string A_2)
		{
			ColumnMetadataCollection columns = QueryColumns(A_0, A_1, A_2);
			ItemList<IColumnInfo> list = new ItemList<IColumnInfo>();
			for (int num = 0; num < columns.g(); num++)
			{
				IColumnInfo column = columns.GetColumn(num);
				bool flag = column.Xy();
				string text = column.Xh();
				bool flag2 = !StringUtil.wF(text);
				if (flag2 && text.IndexOf('.') == -1)
				{
					throw ErrorFactory2.g("ConnectionException", "Reference [{0}] does not contain table name and column name.", new object[1]
					{
						text
					});
				}
				if (flag || flag2)
				{
					list.Add(column);
				}
			}
			return new mlA(list.ToArrayOf(typeof(IColumnInfo)));
		}

		public BulkRowsTable GetTransactionHelper()
		{
			if (bulkRowsTable == null)
			{
				return new BulkRowsTable(this);
			}
			return bulkRowsTable;
		}

		/// <summary>
		/// Requires a cache provider name and cache connection string from sessionContext and
		/// throws "CacheException" if either is empty. It copies options into a lowercase-keyed
		/// settings context, where a null value removes the key. A_0 chooses between the factory's
		/// iv and O creation methods.
		/// </summary>
		public DbSession CreateCacheConnection(bool A_0)
		{
			if (connectionFactory == null)
			{
				connectionFactory = new ConnectionFactory(this);
			}
			string text = GetConnectionInfo().GetProviderName();
			if (StringUtil.wF(text))
			{
				throw ErrorFactory2.g("CacheException", "No driver for the cache database was configured. Set this with the CacheDriver property.", new object[0]);
			}
			string text2 = GetConnectionInfo().GetConnectionString();
			if (StringUtil.wF(text2))
			{
				throw ErrorFactory2.g("CacheException", "The connection string to the cache was not configured. Set this with the CacheConnection property.", new object[0]);
			}
			ConnectionContext3 context = new ConnectionContext3();
			// Runtime values are parsed from the connection string produced with flags 8193; a
			// parse failure gives default values instead of an error.
			ulA runtimeInfo = CreateRuntimeInfo();
			SetOrRemove(context, "storegmtdatetime", string.Concat(runtimeInfo.m));
			SetOrRemove(context, "datetimestringformat", GetOptionString("DateTimeStringFormat"));
			SetOrRemove(context, "booleanasbit", GetOptionString("BooleanAsBit"));
			SetOrRemove(context, "ignoretypeerrors", GetOptionString("ignoretypeerrors"));
			SetOrRemove(context, "verbosity", GetOptionString("Verbosity"));
			SetOrRemove(context, "providername", text);
			SetOrRemove(context, "connectionstring", text2);
			SetOrRemove(context, "commandtimeout", string.Concat(runtimeInfo.ewf));
			SetOrRemove(context, "tablenamemaxsize", string.Concat(runtimeInfo.ewg));
			SetOrRemove(context, "replaceinvaliddateswithnull", string.Concat(runtimeInfo.A));
			SetOrRemove(context, "bytespercharacter", string.Concat(runtimeInfo.ewb));
			SetOrRemove(context, "userconnectionid", GetConnectionId());
			SetOrRemove(context, "storevalueascaesensitive", string.Concat(GetOptionBool((ConnectionOption)22, false)));
			// The identifier-case entries are written only when their guard flags are set in the
			// runtime info.
			if (runtimeInfo.oV)
			{
				SetOrRemove(context, "storeslowercaseidentifiers", string.Concat(runtimeInfo.y));
			}
			if (runtimeInfo.z)
			{
				SetOrRemove(context, "storesuppercaseidentifiers", string.Concat(runtimeInfo.ewm));
			}
			SetOrRemove(context, "schema", GetCachedSchema());
			if (A_0)
			{
				return connectionFactory.iv(text, context);
			}
			return connectionFactory.O(text, context);
		}

		/// <summary>
		/// A null statement gives an empty table. Otherwise CollectViewStores fills a map from
		/// lowercased table or alias key to the columns visible under that name.
		/// </summary>
		public SyncHashtable<string, ColumnMetadataCollection> GetViewStores(DbObject A_0)
		{
			if (A_0 != null)
			{
				SyncHashtable<string, ColumnMetadataCollection> table = new SyncHashtable<string, ColumnMetadataCollection>();
				CollectViewStores(A_0, table);
				return table;
			}
			return new SyncHashtable<string, ColumnMetadataCollection>();
		}

		public IdentityLog GetSchemaLoader()
		{
			if (identityLog == null)
			{
				identityLog = new IdentityLog(this);
			}
			return identityLog;
		}

		public ItemList<string> GetCachedNames()
		{
			return GetCachedNamesFiltered(null);
		}

		/// <summary>
		/// Works on a snapshot of the keys, so concurrent writes do not break the loop. A null
		/// filter returns every key; otherwise keys are kept when they are null or when
		/// StringUtil.Y matches them against the filter.
		/// </summary>
		public ItemList<string> GetCachedNamesFiltered(string A_0)
		{
			ItemList<string> list = new ItemList<string>();
			KeyEnumerator keys = properties.GetKeySnapshot();
			while (keys.NN())
			{
				string text = (string)keys.NP();
				if (A_0 == null || text == null || StringUtil.Y(text, A_0, true))
				{
					list.Add(text);
				}
			}
			return list;
		}

		/// <summary>
		/// A null key is ignored. Once open, only underscore keys are accepted, and a "_modify_"
		/// prefix is stripped, so "_modify_Timeout" changes "Timeout" on an open connection.
		/// </summary>
		public void SetOption(string A_0, string A_1)
		{
			if (A_0 == null || (IsOpen() && !A_0.StartsWith("_")))
			{
				return;
			}
			if (A_0.StartsWith("_modify_"))
			{
				A_0 = A_0.Substring("_modify_".Length);
			}
			SetConnectionProperty(A_0, (object)A_1);
		}

		/// <summary>
		/// Values stored as objects, such as a custom log object, come back as null here.
		/// </summary>
		public string GetOptionString(string A_0)
		{
			object obj = GetOptionValue(A_0);
			if (obj is string)
			{
				return (string)obj;
			}
			return null;
		}

		public string GetStringProperty(string A_0)
		{
			object obj = this.GetRawProperty(A_0);
			if (obj is string)
			{
				return (string)obj;
			}
			return null;
		}

		/// <summary>
		/// Like GetOptionValue but without the "_defaultlocation" fallback. A stored value always
		/// wins over the "_userconnection" fallback.
		/// </summary>
		public object GetRawProperty(string A_0)
		{
			string text = StringUtil.mE(A_0);
			if (properties.ContainsKey((object)text))
			{
				return properties.Get(text);
			}
			if (StringUtil.AC("_userconnection", A_0))
			{
				return connectionId;
			}
			return null;
		}

		/// <summary>
		/// Lookup order is the stored value, then "_userconnection", then "_defaultlocation"; any
		/// other missing key gives null.
		/// </summary>
		public object GetOptionValue(string A_0)
		{
			string text = StringUtil.mE(A_0);
			if (properties.ContainsKey((object)text))
			{
				return properties.Get(text);
			}
			if (StringUtil.AC("_userconnection", A_0))
			{
				return connectionId;
			}
			if (StringUtil.AC("_defaultlocation", A_0))
			{
				string text2 = GetOptionString("Location");
				// An empty Location falls back to the cache directory from GetDirectory. A failure
				// there is swallowed and the empty value is returned as is.
				if (text2 == null || text2.Length <= 0)
				{
					try
					{
						text2 = new global::ConnectionStringBuilder(GetDirectory()).B();
					}
					catch (Exception)
					{
					}
				}
				else if (text2.StartsWith("file://"))
				{
					text2 = StringUtil.I(text2);
				}
				return text2;
			}
			return null;
		}

		/// <summary>
		/// Only a CdcException from parsing is caught and turned into the default; other exception
		/// types propagate.
		/// </summary>
		public bool GetBoolOption(string A_0, bool A_1)
		{
			try
			{
				return StringUtil.Ax(GetOptionString(A_0), A_1);
			}
			catch (CdcException)
			{
			}
			return A_1;
		}

		/// <summary>
		/// Same parsing rules as GetBoolOption, with an int default.
		/// </summary>
		public int GetIntOption(string A_0, int A_1)
		{
			try
			{
				return StringUtil.Aq(GetOptionString(A_0), A_1);
			}
			catch (CdcException)
			{
			}
			return A_1;
		}

		public bool IsReadOnly()
		{
			return readOnly;
		}

		/// <summary>
		/// An existing mml logger just gains the listener. Otherwise the logger is rebuilt so an
		/// event-sink target can be created for the new listener.
		/// </summary>
		public void SetLogListener(ILogSink A_0)
		{
			logListener = A_0;
			if (logger is mml)
			{
				((mml)logger).F(A_0);
			}
			else
			{
				InitializeLogger();
			}
		}

		/// <summary>
		/// Fills a fixed template with the connection id, message and the two tags. Any logging
		/// failure is swallowed, so logging never throws, and a null logger writes nothing.
		/// </summary>
		public void WriteLog(string A_0, int A_1, string A_2, string A_3)
		{
			try
			{
				ILogSink2 sink = GetLogger();
				if (sink != null)
				{
					string[] array = new string[4];
					array[0] = connectionId;
					array[1] = A_0;
					array[2] = A_2;
					array[3] = A_3;
					sink.WriteFullList(A_1, "", "[{0}|Q-Id]\t[{2}|{3}] {1}", array, A_2, A_3);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Same as WriteLog, but with fixed tags.
		/// </summary>
		public void WriteInfoLog(string A_0, int A_1)
		{
			try
			{
				ILogSink2 sink = GetLogger();
				if (sink != null)
				{
					string[] array = new string[2];
					array[0] = connectionId;
					array[1] = A_0;
					sink.WriteList(A_1, "", "[{0}|Q-Id]\t[MDUL|SbMDUL] {1}", array);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Passes the exception object to the sink; logging failures are swallowed as in WriteLog.
		/// </summary>
		public void WriteErrorLog(Exception A_0, int A_1)
		{
			try
			{
				ILogSink2 sink = GetLogger();
				if (sink != null)
				{
					sink.WriteException(A_1, "", A_0);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// This and the transaction methods below each forward a single call to the base executor
		/// and wrap any failure as "ConnectionException".
		/// </summary>
		public bool GetAutoCommit()
		{
			IExecutionSource source = GetExecutor();
			try
			{
				return source.IsAvailable();
			}
			catch (Exception ex)
			{
				throw new CdcException("ConnectionException", ExceptionFormatter.k(ex), ex);
			}
		}

		public void SetAutoCommit(bool A_0)
		{
			IExecutionSource source = GetExecutor();
			try
			{
				source.SetEnabled(A_0);
			}
			catch (Exception ex)
			{
				throw new CdcException("ConnectionException", ExceptionFormatter.k(ex), ex);
			}
		}

		public void BeginTransaction()
		{
			IExecutionSource source = GetExecutor();
			try
			{
				source.Close();
			}
			catch (Exception ex)
			{
				throw new CdcException("ConnectionException", ExceptionFormatter.k(ex), ex);
			}
		}

		public void EndTransaction()
		{
			IExecutionSource source = GetExecutor();
			try
			{
				source.Reset();
			}
			catch (Exception ex)
			{
				throw new CdcException("ConnectionException", ExceptionFormatter.k(ex), ex);
			}
		}

		public int GetTransactionLevel()
		{
			IExecutionSource source = GetExecutor();
			try
			{
				return source.GetCommandTimeout();
			}
			catch (Exception ex)
			{
				throw new CdcException("ConnectionException", ExceptionFormatter.k(ex), ex);
			}
		}

		public void SetTransactionLevel(int A_0)
		{
			IExecutionSource source = GetExecutor();
			try
			{
				source.SetCommandTimeout(A_0);
			}
			catch (Exception ex)
			{
				throw new CdcException("ConnectionException", ExceptionFormatter.k(ex), ex);
			}
		}

		public DatabaseSettings GetConnectionOptions()
		{
			return this.connectionOptions;
		}

		/// <summary>
		/// Builds a fresh dialect on each call while closed, since the cached one is only set
		/// during OpenCore.
		/// </summary>
		public EmptyDialect GetDriver()
		{
			if (isOpen)
			{
				return dialect;
			}
			return CreateDialect();
		}

		/// <summary>
		/// A failure creating the executor is logged and rethrown.
		/// </summary>
		public virtual IExecutionSource GetExecutor()
		{
			if (executor == null)
			{
				try
				{
					executor = CreateExecutor();
				}
				catch (Exception ex)
				{
					WriteLog(StringUtil.jE(ex), 1, "INFO", "Connec");
					throw;
				}
			}
			return executor;
		}

		/// <summary>
		/// The string option "supportenhancedsql" decides when set; otherwise option 136 does,
		/// defaulting to true. True picks uGW.E and false picks uGW.a.
		/// </summary>
		public virtual IExecutionSource CreateExecutor()
		{
			return CreateExecutorOfKind(GetBoolOption("supportenhancedsql", GetOptionBool((ConnectionOption)136, true)) ? uGW.E : uGW.a);
		}

		/// <summary>
		/// Adds a new views wrapper around the shared base executor on every call, but only when
		/// the database is not real and a views path exists. The store loader, when configured, is
		/// registered before the file loader.
		/// </summary>
		public IExecutionSource GetExecutorWithViews()
		{
			IExecutionSource source = GetExecutor();
			if (!connectionOptions.UsesRealDb() && !StringUtil.wF(GetUserViewsPath()))
			{
				source = new muX(this, source);
				if (GetOptionValue("UserDefinedViewsStore") != null)
				{
					object obj = GetOptionValue("UserDefinedViewsStore");
					((muX)source).V((muD)new ViewNameLoader(this, obj));
				}
				((muX)source).V((muD)muO.sr(this, GetUserViewsPath()));
			}
			return source;
		}

		/// <summary>
		/// A configured executor type takes priority over the requested kind. Its first constructor
		/// with exactly one parameter that accepts IResultSource receives this connection;
		/// otherwise the parameterless constructor is used. With no type configured,
		/// OperationRegistry builds a pipeline for the kind.
		/// </summary>
		public IExecutionSource CreateExecutorOfKind(uGW A_0)
		{
			Type type = GetConnectionOptions().DataType();
			if (type != null)
			{
				ConstructorInfo[] constructors = type.GetConstructors();
				foreach (ConstructorInfo constructorInfo in constructors)
				{
					ParameterInfo[] parameters = constructorInfo.GetParameters();
					if (parameters.Length == 1 && typeof(IResultSource).IsAssignableFrom(parameters[0].ParameterType))
					{
						return (IExecutionSource)constructorInfo.Invoke(new object[1]
						{
							this
						});
					}
				}
				return (IExecutionSource)Activator.CreateInstance(type);
			}
			return OperationRegistry.BuildPipeline(this, A_0);
		}

		public string GetConnectionId()
		{
			return connectionId;
		}

		/// <summary>
		/// Returns a new resolver chained to the connection's own resolver, so functions registered
		/// through AddFunctionHandler remain visible.
		/// </summary>
		public FunctionResolver CreateFunctionRegistry()
		{
			return new FunctionResolver((ISessionContext)this, functionResolver);
		}

		/// <summary>
		/// A null statement gets the connection-wide resolver; otherwise a copy scoped to that
		/// statement.
		/// </summary>
		public ICommandFactory GetQueryHandler(DbObject A_0)
		{
			if (A_0 == null)
			{
				return functionResolver;
			}
			return functionResolver.WithScope(A_0);
		}

		public virtual TypeDescriptorBase GetStatementFactory()
		{
			if (statementFactory == null)
			{
				statementFactory = new DataTypeLimits(this);
			}
			return statementFactory;
		}

		/// <summary>
		/// Uses the provider's CacheConfig when services supply one and falls back to
		/// TableTypeProvider otherwise. The result is cached and is not cleared by
		/// ReleaseResources.
		/// </summary>
		public CacheConfig GetMetadataProvider()
		{
			if (cacheConfig == null)
			{
				cacheConfig = (CacheConfig)GetProvider(typeof(CacheConfig));
				if (cacheConfig == null)
				{
					cacheConfig = new TableTypeProvider();
				}
			}
			return cacheConfig;
		}

		/// <summary>
		/// Builds a logger from messageSender only when none exists yet, using the current
		/// verbosity.
		/// </summary>
		public ILogSink2 GetLogger()
		{
			if (logger == null && messageSender != null)
			{
				logger = new mmP(messageSender, GetLogVerbosity());
			}
			return logger;
		}

		/// <summary>
		/// Created once with the primary culture and the logger current at that moment; cleared on
		/// release.
		/// </summary>
		public TypeMap GetLogFactory()
		{
			if (logFactory == null)
			{
				logFactory = TypeMap.O((ISessionContext)this);
				logFactory.CD(connectionOptions.GetCulture());
				logFactory.Ca(GetLogger());
			}
			return logFactory;
		}

		/// <summary>
		/// Like GetLogFactory, but uses the fallback culture.
		/// </summary>
		public TypeMap GetProfileLogFactory()
		{
			if (profileLogFactory == null)
			{
				profileLogFactory = TypeMap.C((ISessionContext)this);
				profileLogFactory.CD(connectionOptions.GetFallbackCulture());
				profileLogFactory.Ca(GetLogger());
			}
			return profileLogFactory;
		}

		public mAh GetProfileStore()
		{
			return profileStore;
		}

		public void AddFunctionHandler(FunctionResult A_0)
		{
			functionResolver.RegisterUserFunction(A_0);
		}

		/// <summary>
		/// A type from option 94 is instantiated when configured. Otherwise registry option 72
		/// chooses QueryValidator over RestrictionValidator. Every scope gets this connection as
		/// its context.
		/// </summary>
		public ITransactionScope CreateCommandBuilder()
		{
			Type type = (Type)GetRawSetting((ConnectionOption)94);
			ITransactionScope scope = (type != null) ? ((ITransactionScope)Activator.CreateInstance(type)) : null;
			if (scope == null)
			{
				if (OperationRegistry.OptionMap.I((ConnectionOption)72, false))
				{
					scope = new QueryValidator();
				}
				else
				{
					scope = new RestrictionValidator();
				}
			}
			scope.SetContext(this);
			return scope;
		}

		public IStatusListener GetEventHandler()
		{
			return statusListener;
		}

		public void SetEventHandler(IStatusListener A_0)
		{
			statusListener = A_0;
		}

		public void SetConnectionTag(string A_0)
		{
			connectionTag = A_0;
		}

		public void RegisterHandler(string A_0)
		{
			handlerName = A_0;
		}

		/// <summary>
		/// Built once and cached until release. Empty keys, underscore keys, hidden options, URL
		/// and URI, non-string values and empty values are left out. Each kept pair is written as
		/// "key=value;", and the output of the key builder is appended at the end.
		/// </summary>
		public string BuildConnectionString()
		{
			if (StringUtil.wF(connectionString))
			{
				KeyBuilder keyBuilder = new KeyBuilder();
				SqlBuilder sqlBuilder = new SqlBuilder();
				KeyEnumerator keys = properties.GetKeySnapshot();
				try
				{
					while (keys.NN())
					{
						string text = (string)keys.NP();
						if (StringUtil.wF(text) || IsOptionKeyG(text) || IsHiddenOption(text) || StringUtil.Ay(text, "URL") || StringUtil.Ay(text, "URI"))
						{
							continue;
						}
						object obj = properties.Get(text);
						if (!(obj is string))
						{
							continue;
						}
						if (!StringUtil.wF((string)obj))
						{
							sqlBuilder.Py(text).Py("=").Py((string)obj)
								.Py(";");
							keyBuilder.H(text);
							keyBuilder.H((string)obj);
						}
					}
					connectionString = sqlBuilder.Py(keyBuilder.U()).ToString();
				}
				catch (Exception ex)
				{
					throw new CdcException("CoreException", StringUtil.jE(ex), ex);
				}
			}
			return connectionString;
		}

		public IStringSource GetProfileSource()
		{
			return profileSource;
		}

		/// <summary>
		/// Created lazily with the current logger. ReleaseResources purges its entries but keeps
		/// the instance.
		/// </summary>
		public IFileCache GetResourceManager()
		{
			if (fileCache == null)
			{
				fileCache = new SyncedEntryCache(GetLogger());
			}
			return fileCache;
		}

		public Alias GetDefaultNames()
		{
			if (defaultNames == null)
			{
				// Option 121 defaults to MarkerStyle.esk.a; options 122 and 123 default to null.
				string A_ = GetOptionTextOrDefault((ConnectionOption)121, MarkerStyle.esk.a);
				string A_2 = GetOptionTextOrDefault((ConnectionOption)122, null);
				string A_3 = GetOptionTextOrDefault((ConnectionOption)123, null);
				defaultNames = new Alias(A_, A_2, A_3);
			}
			return defaultNames;
		}

		public ParameterSet GetCursorFactory()
		{
			if (cursorFactory == null)
			{
				cursorFactory = new ConversionState(this, null, null);
			}
			return cursorFactory;
		}

		/// <summary>
		/// Option 73 must hold a string array or null; any other type makes the cast throw.
		/// </summary>
		public ColumnFilter2 GetFunctionList()
		{
			return ColumnFilter2.KX((string[])GetRawSetting((ConnectionOption)73));
		}

		public ExpressionConverterBase GetEmptyLocale()
		{
			return ExpressionConverter.Instance;
		}

		internal ConnectionSettings GetSettings()
		{
			settings.LoadSettings(this);
			return settings;
		}

		public CacheConnectionManager GetConnectionInfo()
		{
			return sessionContext;
		}

		/// <summary>
		/// Built once. When options 59 and 58 are both non-null they wrap a "{0}" placeholder as
		/// prefix and suffix; for example "[" and "]" give "[{0}]".
		/// </summary>
		internal ReplParamTemplate GetTracer()
		{
			if (tracer == null)
			{
				tracer = ReplParamTemplate.epz.U();
				string text = GetOptionTextOrDefault((ConnectionOption)59, null);
				string text2 = GetOptionTextOrDefault((ConnectionOption)58, null);
				if (text != null && text2 != null)
				{
					tracer.g(text + "{0}" + text2);
				}
			}
			return tracer;
		}

		/// <summary>
		/// Any parse failure, including a missing Timeout option, gives 15.
		/// </summary>
		internal int GetTimeout()
		{
			int result = 15;
			try
			{
				result = ConvertUtil.F(GetStringProperty("Timeout"));
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Never returns null. Locations with a "file" scheme pass through StringUtil.I, and every
		/// value then through StringUtil.Iv; a null result becomes "".
		/// </summary>
		public string GetLocation()
		{
			string text = GetOptionString("Location");
			if (!StringUtil.wF(text))
			{
				string text2 = StringUtil.Is(text);
				if (StringUtil.Ay("file", text2))
				{
					text = StringUtil.I(text);
				}
				text = StringUtil.Iv(text);
				if (text == null)
				{
					return "";
				}
				return text;
			}
			return "";
		}

		/// <summary>
		/// An explicit UserDefinedViews option wins. Otherwise the path is "UserDefinedViews.json"
		/// under Location, or null when Location is empty.
		/// </summary>
		public string GetUserViewsPath()
		{
			if (userViewsPath == null)
			{
				userViewsPath = GetOptionString("UserDefinedViews");
				if (StringUtil.wF(userViewsPath))
				{
					string text = GetLocation();
					userViewsPath = StringUtil.wF(text) ? null : StringUtil.H(text, "UserDefinedViews.json");
				}
			}
			return userViewsPath;
		}

		/// <summary>
		/// Reads QueryPassthrough from the settings snapshot; unset means false.
		/// </summary>
		public bool GetAutoCommitSetting()
		{
			settings.LoadSettings(this);
			if (!settings.QueryPassthrough.HasValue)
			{
				return false;
			}
			return settings.QueryPassthrough.Value;
		}

		/// <summary>
		/// Unset verbosity means level 1.
		/// </summary>
		public int GetLogVerbosity()
		{
			settings.LoadSettings(this);
			if (!settings.Verbosity.HasValue)
			{
				return 1;
			}
			return settings.Verbosity.Value;
		}

		public bool IsOfflineMode()
		{
			settings.LoadSettings(this);
			if (!settings.Offline.HasValue)
			{
				return false;
			}
			return settings.Offline.Value;
		}

		public mGO CreateMetadataHelper()
		{
			return new mGO(this);
		}

		/// <summary>
		/// Returns the matching service slot for the requested type, or null for unknown types and
		/// before LoadServices has run.
		/// </summary>
		public object GetProvider(Type A_0)
		{
			if (services == null)
			{
				return null;
			}
			if (A_0 == typeof(NameFormulaSource))
			{
				return services.FormulaSource;
			}
			if (A_0 == typeof(IResultProvider))
			{
				return services.ResultProvider;
			}
			if (A_0 == typeof(ICommandFactory))
			{
				return services.CommandFactory;
			}
			if (A_0 == typeof(TableSchema))
			{
				return services.TableSchema;
			}
			if (A_0 == typeof(CacheConfig))
			{
				return services.CacheConfig;
			}
			if (A_0 == typeof(SchemaReaderBase))
			{
				return services.SchemaReader;
			}
			return null;
		}

		/// <summary>
		/// Does nothing unless the metadata executor chain contains a MetadataCacheContext layer.
		/// </summary>
		public void FlushCache()
		{
			IItemWriter writer = FindCacheManager();
			if (writer != null)
			{
				writer.Flush();
			}
		}

		public void RecordCacheEntry(string A_0, string A_1, string A_2)
		{
			// Empty catalog or schema arguments default to the connection's current names before
			// the entry is written.
			string catalog = StringUtil.wF(A_0) ? GetCatalogName() : A_0;
			string schema = StringUtil.wF(A_1) ? GetSchemaName() : A_1;
			IItemWriter writer = FindCacheManager();
			if (writer != null)
			{
				writer.WriteItem(new TableInfo(catalog, schema, A_2));
			}
		}

		public IItemWriter FindCacheManager()
		{
			// Walks inward from the outermost metadata layer. This may create the executor chain
			// if it does not exist yet.
			for (IExecutionSource source = GetMetadataExecutor(); source != null; source = source.GetInnerLayer())
			{
				if (source is MetadataCacheContext)
				{
					return ((MetadataCacheContext)source).GetCache();
				}
			}
			return null;
		}

		public NameFormulaSource GetConnectionProvider()
		{
			if (services == null)
			{
				return null;
			}
			return services.FormulaSource;
		}

		public TableSchema GetTypeProvider()
		{
			if (services == null)
			{
				return null;
			}
			return services.TableSchema;
		}

		public ISplitter GetSqlProvider()
		{
			if (services == null)
			{
				return null;
			}
			return services.Splitter;
		}

		/// <summary>
		/// With option 146 set, the location is used as is. Otherwise a schema other than the
		/// built-in default name and CustomizedDefaultSchemaName is joined onto the location with
		/// StringUtil.p.
		/// </summary>
		internal string GetSchemaLocation()
		{
			if (GetOptionFlag((ConnectionOption)146))
			{
				return GetLocation();
			}
			string text = GetSchemaName();
			if (text != null && !StringUtil.Ay(text, "AmazonDynamoDB") && !StringUtil.Ay(text, GetOptionString("CustomizedDefaultSchemaName")))
			{
				return StringUtil.p(GetLocation(), text, false);
			}
			return GetLocation();
		}

		/// <summary>
		/// Returns "" unless option 4 is set. An explicit schema option wins; otherwise the profile
		/// value is used, and a ".apip" profile is reduced to its StringUtil.F form with the suffix
		/// removed. If that fails, the raw profile value is returned.
		/// </summary>
		internal string GetProfileSchema()
		{
			if (!GetOptionFlag((ConnectionOption)4))
			{
				return "";
			}
			string text = GetOptionString("schema");
			if (text == null || text.Length <= 0)
			{
				string text2 = GetOptionString("profile");
				if (StringUtil.e(text2, ".apip", true))
				{
					try
					{
						return StringUtil.Td(StringUtil.F(text2), ".apip", "");
					}
					catch (Exception)
					{
					}
				}
				return text2;
			}
			return text;
		}

		/// <summary>
		/// Unset log file reads as "", not null.
		/// </summary>
		internal string GetLogFile()
		{
			settings.LoadSettings(this);
			if (settings.LogFile == null)
			{
				return "";
			}
			return settings.LogFile;
		}

		public string GetLogPrefix()
		{
			settings.LoadSettings(this);
			if (settings.LogModules == null)
			{
				return "";
			}
			return settings.LogModules;
		}

		internal bool IsUpperCaseIdentifiers()
		{
			return GetBoolOption("UpperCaseIdentifiers", false);
		}

		/// <summary>
		/// Expands the three nested option strings in a fixed order, so for a shared key,
		/// profilesettings overrides applicationsettings, which overrides other.
		/// </summary>
		internal void LoadDefaultOptions()
		{
			if (properties.ContainsKey((object)"other"))
			{
				LoadOptionString((string)properties.Get("other"));
			}
			if (properties.ContainsKey((object)"applicationsettings"))
			{
				LoadOptionString((string)properties.Get("applicationsettings"));
			}
			if (properties.ContainsKey((object)"profilesettings"))
			{
				LoadOptionString((string)properties.Get("profilesettings"));
			}
		}

		/// <summary>
		/// Each parsed pair goes through SetConnectionProperty, so the special catalog, schema,
		/// user and password handling applies to nested options too.
		/// </summary>
		internal void LoadOptionString(string A_0)
		{
			ConnectionContext3 values = DbUtilities.ParseSettings(A_0);
			KeyEnumerator keys = values.e();
			while (keys.NN())
			{
				string text = (string)keys.NP();
				SetConnectionProperty(text, (object)(string)values.U(text));
			}
		}

		internal string GetInstanceId()
		{
			return instanceId;
		}

		/// <summary>
		/// Writes a line only when the variable is set and non-empty.
		/// </summary>
		public void LogEnvironmentVariable(string A_0)
		{
			string text = DbUtilities.GetEnvironmentOrDefault(A_0, null, null);
			if (!StringUtil.wF(text))
			{
				WriteLog(MessageFormatter.F("Environment Variable: {0}={1}", new object[2]
				{
					A_0,
					text
				}), 1, "INFO", "Connec");
			}
		}

		/// <summary>
		/// Flags 8193 set bits 1 and 8192, so keys are sorted and non-string values appear as hash
		/// codes; no key is skipped or masked.
		/// </summary>
		public string GetConnectionStringMasked()
		{
			ConnectionStringBuilder builder = new ConnectionStringBuilder(this);
			int a_ = 8193;
			builder.SetFlags(a_);
			return builder.BuildString();
		}

		public string GetConnectionStringForLog()
		{
			return BuildMaskedConnectionString(null);
		}

		/// <summary>
		/// Base flags 8449 set bits 1, 256 and 8192: sorted keys, underscore keys skipped,
		/// non-string values shown as hash codes. MaskSensitiveConnectionProperties, on by default,
		/// adds 16 and 32 to mask secret and password values, 1024 to drop rtk and oemkey, and 4096
		/// to drop hidden properties.
		/// </summary>
		public string BuildMaskedConnectionString(string A_0)
		{
			if (GetBoolOption("HideConnectionStringInLog", false))
			{
				return "***connection string masked***";
			}
			bool mask = GetBoolOption("MaskSensitiveConnectionProperties", true);
			int num = 8449;
			if (mask)
			{
				num |= 0x20;
				num |= 0x10;
				num |= 0x400;
				num |= 0x1000;
			}
			// A non-null argument renders that connection string instead of the live option table.
			ConnectionStringBuilder builder = (A_0 != null) ? new ConnectionStringBuilder(this, A_0) : new ConnectionStringBuilder(this);
			builder.SetFlags(num);
			return builder.BuildString();
		}

		/// <summary>
		/// Flags 2817 set bits 1, 256, 512 and 2048: sorted keys, with underscore, hidden and
		/// excluded keys dropped; without bit 8192, non-string values are dropped. When
		/// initiateoauth is "OFF", the provider's hidden keys are registered as masked keys.
		/// </summary>
		public string BuildOAuthConnectionString()
		{
			ConnectionStringBuilder builder = new ConnectionStringBuilder(this);
			int a_ = 2817;
			builder.SetFlags(a_);
			if (StringUtil.Ay("OFF", GetOptionString("initiateoauth")))
			{
				string[] array = ProviderInfo.GetHiddenKeys();
				foreach (string key in array)
				{
					builder.AddMaskedKey(key);
				}
			}
			return builder.BuildString();
		}

		public string GetDirectory()
		{
			return sessionContext.ResolveCacheFilePath();
		}

		/// <summary>
		/// Lists tables and then views into one list with the same request; W is false, so no
		/// trailing e() step runs.
		/// </summary>
		public TableList QueryAll(string A_0, string A_1, string A_2, bool A_3)
		{
			MetadataRequest request = new MetadataRequest();
			request.V = GetOptionBool((ConnectionOption)52, true);
			request.A = A_3;
			request.W = false;
			try
			{
				TableList list = new TableList();
				list.W(ListTables(A_0, A_1, A_2, request));
				list.W(ListViews(A_0, A_1, A_2, request));
				return list;
			}
			catch (Exception ex)
			{
				throw new CdcException("ConnectionException", ExceptionFormatter.k(ex), ex);
			}
		}

		/// <summary>
		/// When services hold a result provider, it alone answers every option, even with null. The
		/// registry option map is read only when no provider is present.
		/// </summary>
		public object GetRawSetting(ConnectionOption A_0)
		{
			if (services != null)
			{
				IResultProvider provider = services.ResultProvider;
				if (provider != null)
				{
					return provider.Resolve(A_0);
				}
			}
			return OperationRegistry.OptionMap.x(A_0);
		}

		public string GetOptionText(ConnectionOption A_0)
		{
			return GetOptionTextOrDefault(A_0, "");
		}

		/// <summary>
		/// A string array is joined with StringUtil.Tr using a comma separator; any other
		/// non-string value gives the default.
		/// </summary>
		public string GetOptionTextOrDefault(ConnectionOption A_0, string A_1)
		{
			object obj = GetRawSetting(A_0);
			if (obj is string)
			{
				return (string)obj;
			}
			if (obj is string[])
			{
				return StringUtil.Tr(",", (string[])obj, true);
			}
			return A_1;
		}

		public string[] GetOptionList(ConnectionOption A_0)
		{
			return GetOptionListOrDefault(A_0, new string[0]);
		}

		public string[] GetOptionListOrDefault(ConnectionOption A_0, string[] A_1)
		{
			object obj = GetRawSetting(A_0);
			if (!(obj is string[]))
			{
				return A_1;
			}
			return (string[])obj;
		}

		public bool GetOptionFlag(ConnectionOption A_0)
		{
			return GetOptionBool(A_0, false);
		}

		/// <summary>
		/// Only a boxed bool counts; a string such as "true" gives the default.
		/// </summary>
		public bool GetOptionBool(ConnectionOption A_0, bool A_1)
		{
			object obj = GetRawSetting(A_0);
			if (!(obj is bool))
			{
				return A_1;
			}
			return (bool)obj;
		}

		public int GetOptionInt(ConnectionOption A_0, int A_1)
		{
			object obj = GetRawSetting(A_0);
			if (!(obj is int))
			{
				return A_1;
			}
			return (int)obj;
		}

		public object GetOptionObject(ConnectionOption A_0)
		{
			return GetRawSetting(A_0);
		}

		public object GetOptionObjectOrDefault(ConnectionOption A_0, object A_1)
		{
			object obj = GetRawSetting(A_0);
			if (obj == null)
			{
				return A_1;
			}
			return obj;
		}

		/// <summary>
		/// Double-checked locking: the unlocked null test avoids the lock after the first build,
		/// and the second test stops two threads from both building. The command list is split with
		/// StringUtil.EK.
		/// </summary>
		public bool IsFeatureEnabled(string A_0)
		{
			if (featureSet == null)
			{
				bool flag = false;
				try
				{
					Monitor.Enter(featureLock, ref flag);
					if (featureSet == null)
					{
						SyncHashtable<string, bool> table = new SyncHashtable<string, bool>();
						string[] array = StringUtil.EK(ProviderInfo.GetSupportedCommands(), true, ",", true);
						if (array != null)
						{
							string[] array2 = array;
							foreach (string text in array2)
							{
								table.Put(text, true);
							}
						}
						featureSet = table;
					}
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(featureLock);
					}
				}
			}
			return featureSet.ContainsKey(A_0);
		}

		public bool IsProviderFeature(string A_0)
		{
			return StringUtil.AH(ProviderInfo.GetSqlOperators(), A_0);
		}

		public DataConnection GetSelf()
		{
			return this;
		}

		/// <summary>
		/// Throws for any statement when the readonly option is set. Option 12 equal to "General"
		/// always gives BatchCommand. Otherwise ResettableBatch is chosen only when the statement
		/// type matches its bulk option, and mDu is used for everything else.
		/// </summary>
		public IBatchExecutor CreateQueryExecutor(DbObject A_0)
		{
			if (GetBoolOption("readonly", false))
			{
				throw ErrorFactory2.g("ExecuteException", "The read-only data source supports only SELECT queries.", new object[0]);
			}
			IBatchExecutor batchExecutor;
			if (StringUtil.Ay("General", GetOptionText((ConnectionOption)12)))
			{
				batchExecutor = new BatchCommand(this);
			}
			else
			{
				string[] array = GetQueryOptions(A_0);
				bool flag = false;
				if (array != null && array.Length > 0)
				{
					// Pairs checked: InsertSelect with BULK_INSERT, DeleteStatement2 with
					// BULK_UPDATE, DeleteSelect with BULK_DELETE, UpsertSelect with BULK_UPSERT.
					if (A_0 is InsertSelect)
					{
						if (StringUtil.AH(array, "BULK_INSERT"))
						{
							flag = true;
						}
					}
					else if (A_0 is DeleteStatement2)
					{
						if (StringUtil.AH(array, "BULK_UPDATE"))
						{
							flag = true;
						}
					}
					else if (A_0 is DeleteSelect)
					{
						if (StringUtil.AH(array, "BULK_DELETE"))
						{
							flag = true;
						}
					}
					else if (A_0 is UpsertSelect && StringUtil.AH(array, "BULK_UPSERT"))
					{
						flag = true;
					}
				}
				batchExecutor = ((!flag) ? ((IBatchExecutor)new mDu(this)) : ((IBatchExecutor)new ResettableBatch(this)));
			}
			// Executors that accept sizes get sizes 1 and 2 from BatchLogger.U for this
			// connection.
			if (batchExecutor is IDimensionSetter)
			{
				((IDimensionSetter)batchExecutor).SetSize(1, BatchLogger.U(this, 1));
				((IDimensionSetter)batchExecutor).SetSize(2, BatchLogger.U(this, 2));
			}
			return batchExecutor;
		}

		/// <summary>
		/// With a splitter, the statement's table is passed to it, and a missing catalog or schema
		/// is read from the property whose name options 23 and 117 hold; a statement without a
		/// table gives null. Without a splitter, the bulk names come from the static feature set.
		/// </summary>
		public string[] GetQueryOptions(DbObject A_0)
		{
			string[] result = null;
			ISplitter splitter = GetSqlProvider();
			if (splitter != null)
			{
				if (A_0 != null && A_0.fu() != null)
				{
					TableInfo table = A_0.fu();
					string text = table.I();
					if (StringUtil.wF(text))
					{
						string text2 = GetOptionTextOrDefault((ConnectionOption)23, null);
						if (!StringUtil.wF(text2))
						{
							text = GetOptionString(text2);
						}
					}
					string text3 = table.V();
					if (StringUtil.wF(text3))
					{
						string text4 = GetOptionTextOrDefault((ConnectionOption)117, null);
						if (!StringUtil.wF(text4))
						{
							text3 = GetOptionString(text4);
						}
					}
					result = splitter.Split(text, text3, table.A());
				}
			}
			else
			{
				ItemList<string> list = new ItemList<string>();
				if (IsFeatureEnabled("bulkinsert"))
				{
					list.Add("BULK_INSERT");
				}
				if (IsFeatureEnabled("bulkupdate"))
				{
					list.Add("BULK_UPDATE");
				}
				if (IsFeatureEnabled("bulkdelete"))
				{
					list.Add("BULK_DELETE");
				}
				if (IsFeatureEnabled("bulkupsert"))
				{
					list.Add("BULK_UPSERT");
				}
				result = list.ToArray();
			}
			return result;
		}

		public uint GetProviderFlags()
		{
			return providerFlags;
		}

		/// <summary>
		/// True when any bit of the mask is allowed; a zero mask is always false.
		/// </summary>
		public bool HasProviderFlag(uint A_0)
		{
			return (providerFlags & A_0) != 0;
		}

		/// <summary>
		/// A null list checks nothing. Each comma-separated name is mapped to bits with
		/// ParseFlagValue, defaulting to ProviderFeature.G, and the first one not allowed throws,
		/// naming the operation A_1.
		/// </summary>
		public void CheckProviderPermissions(string A_0, string A_1)
		{
			if (A_0 != null)
			{
				string[] array = StringUtil.wo(A_0, ",");
				for (int i = 0; i < array.Length; i++)
				{
					uint num = DbUtilities.ParseFlagValue(array[i], ProviderFeature.G);
					if (!HasProviderFlag(num))
					{
						throw ErrorFactory2.g("CheckConstraint", "The provider does not allow the \"{0}\" operation.", new object[1]
						{
							A_1
						});
					}
				}
			}
		}

		/// <summary>
		/// Loaded only while ShowAPICallColumn is on. An empty binding result leaves the cache
		/// null, so the next call tries again.
		/// </summary>
		internal ColumnMetadataCollection GetApiCallColumns()
		{
			if (GetBoolOption("ShowAPICallColumn", false) && apiCallColumns == null)
			{
				global::ICommandFactory factory = GetCommandFactory();
				Binding binding = factory.F("sys_extensionColumns.rsd");
				if (binding != null)
				{
					ItemList<IDocumentNode> rows = factory.j(binding);
					if (rows.CountItems() > 0)
					{
						apiCallColumns = MetaHelper.B(rows, this);
					}
				}
			}
			return apiCallColumns;
		}

		/// <summary>
		/// q is fixed to false, so no per-table enumeration runs; the two booleans choose whether
		/// the kind 1001 and 1002 filters are skipped.
		/// </summary>
		internal ColumnMetadataCollection QueryColumnsInternal(string A_0, string A_1, string A_2, bool A_3, bool A_4)
		{
			ColumnOptions options = new ColumnOptions();
			options.q = false;
			options.e = A_3;
			options.c = A_4;
			try
			{
				return new ColumnMetadataCollection(ListColumns(A_0, A_1, A_2, options));
			}
			catch (Exception ex)
			{
				throw new CdcException("ConnectionException", ExceptionFormatter.k(ex), ex);
			}
		}

		/// <summary>
		/// p comes from registry option 119 and triggers the trailing e() step on the procedure
		/// list.
		/// </summary>
		internal ParameterSchema QueryProceduresInternal(string A_0, string A_1, string A_2, bool A_3)
		{
			msA msA = new msA();
			msA.d = false;
			msA.X = A_3;
			msA.p = OperationRegistry.OptionMap.I((ConnectionOption)119, true);
			try
			{
				return new ParameterSchema(ListProcedures(A_0, A_1, A_2, msA));
			}
			catch (Exception ex)
			{
				throw new CdcException("ConnectionException", ExceptionFormatter.k(ex), ex);
			}
		}

		/// <summary>
		/// An empty value reads as null.
		/// </summary>
		protected internal string GetCachedCatalog()
		{
			string text = GetOptionString("cachecatalog");
			if (!StringUtil.wF(text))
			{
				return text;
			}
			return null;
		}

		protected internal string GetCachedSchema()
		{
			string text = GetOptionString("cacheschema");
			if (!StringUtil.wF(text))
			{
				return text;
			}
			return null;
		}

		/// <summary>
		/// Releases helpers in order: the settings descriptor (when the mGO.U check fails), schema
		/// loader, session connections, file cache, connection factory, profile store and cached
		/// executors. It then resets open state and clears the option table. profileStore,
		/// services, dialect and cacheConfig keep their references.
		/// </summary>
		internal void ReleaseResources()
		{
			if (!CreateMetadataHelper().U())
			{
				SchemaDescriptor descriptor = ProviderInfo.GetDefaultSettings();
				if (descriptor != null)
				{
					descriptor.A((IResultSource)this, 3);
				}
			}
			IdentityLog log = GetSchemaLoader();
			log.B();
			sessionContext.CloseConnections();
			if (fileCache != null)
			{
				fileCache.Purge();
			}
			if (connectionFactory != null)
			{
				connectionFactory.Y();
			}
			if (profileStore != null)
			{
				profileStore.cl();
			}
			if (executorCache != null)
			{
				executorCache.ReleaseExecutors();
			}
			mXN.e(this);
			// A fresh table, so every option set before the last Open must be set again before
			// reopening.
			properties = new SyncHashtable<string, object>();
			connectionString = null;
			isOpen = false;
			executor = null;
			executorCache = null;
			logFactory = null;
			profileLogFactory = null;
			connectionFactory = null;
			providerFlags = uint.MaxValue;
			statementFactory = null;
			catalogName = null;
			schemaName = null;
			userViewsPath = null;
			hiddenProperties = null;
		}

		public virtual IQueryBuilder CreateLogSink()
		{
			return new StatementBuilder();
		}

		/// <summary>
		/// Skipped for http locations. When Location equals the product's default location and that
		/// directory is missing, StringUtil.p is called on it, and a failure clears Location. The
		/// possibly cleared value is written back, and for the default location the schema-specific
		/// path is passed to StringUtil.p as well.
		/// </summary>
		internal void ResolveLocation()
		{
			string text = GetLocation();
			string text2 = StringUtil.Is(text);
			if (!StringUtil.Ay("http", text2))
			{
				bool flag = false;
				string text3 = ProviderInfo.GetProductSetting("DefaultLocation");
				text3 = StringUtil.Iv(text3);
				if (!StringUtil.wF(text) && text.Equals(text3))
				{
					flag = true;
				}
				if (flag && !StringUtil.Q(text))
				{
					try
					{
						StringUtil.p(text3);
					}
					catch (Exception)
					{
						text = "";
					}
				}
				SetConnectionProperty("Location", (object)text);
				string text4 = GetSchemaLocation();
				// The schema location replaces the plain location only with option 4 set and when
				// StringUtil.Ar reports the two paths differ.
				bool flag2 = GetOptionFlag((ConnectionOption)4) && !StringUtil.Ar(text4, text);
				if (StringUtil.wF(text))
				{
					return;
				}
				string text5 = StringUtil.md(flag2 ? text4 : text);
				if (!StringUtil.Q(text5) && flag)
				{
					StringUtil.p(text5);
				}
			}
		}

		/// <summary>
		/// Opening fails when the views file exists and QueryPassthrough is on at the same time.
		/// </summary>
		internal void CheckUserViewsFile()
		{
			string text = GetUserViewsPath();
			if (text != null && StringUtil.Q(text) && GetAutoCommitSetting())
			{
				throw ErrorFactory2.g("UserDefinedViews", "QueryPassthrough cannot be set when the User Defined Views file exists: {0}", new object[1]
				{
					text
				});
			}
		}

		/// <summary>
		/// The order matters. Services load first because GetRawSetting reads
		/// services.ResultProvider. Nested options are expanded before anything reads them.
		/// Location is fixed before the views check, which derives its path from Location. Runtime
		/// settings come before connect defaults, which only fill missing keys. isOpen is set last,
		/// so any failure leaves the connection closed.
		/// </summary>
		private void OpenCore()
		{
			LoadServices();
			LoadDefaultOptions();
			if (GetBoolOption("EnableFIPSMode", false))
			{
				ProviderInfo.EnableFipsCompliance();
			}
			connectionOptions.SetCulture(GetClientCulture());
			connectionOptions.SetFallbackCulture(GetLocaleCulture());
			ResolveLocation();
			CheckUserViewsFile();
			LoadRuntimeSettings();
			LoadConnectDefaults();
			if (tokenStoreFactory != null)
			{
				string text = GetStringProperty("TokenStoreContext");
				if (StringUtil.wF(text))
				{
					text = ResolveExternalToken();
				}
				tokenStore = tokenStoreFactory.Y(text);
			}
			else
			{
				tokenStore = CreateTokenStore();
			}
			// ExecutorCache computes its layer keys here, so the views path and option 91 in
			// effect now decide the layering until release.
			executorCache = new ExecutorCache(this);
			sessionContext.ValidateSettings();
			functionResolver.LoadSettings();
			dialect = CreateDialect();
			LoadProviderPermissions();
			LoadValueModes();
			InitializeLogger();
			RegisterFileUtil();
			// EnsureExecutor only logs a failure; ExecuteConnect tries again and throws if it
			// still fails.
			EnsureExecutor();
			if (GetBoolOption("TransportConnectOnOpen", true))
			{
				ExecuteConnect();
			}
			// Runs after connect because default names may query catalogs and schemas through the
			// executor.
			ResolveDefaultNames();
			ApplyCustomFunctions();
			LoadProfileStore();
			isOpen = true;
		}

		/// <summary>
		/// The key is normalized and stripped of whitespace. A key equal to the property name held
		/// by option 23 or 117 is also stored as "catalog" or "schema". A null value stores nothing
		/// but still resets settings for non-underscore keys.
		/// </summary>
		public void SetConnectionProperty(string A_0, object A_1)
		{
			string text = StringUtil.mE(A_0);
			text = whitespaceRegex.Replace(text, string.Empty);
			if (A_1 != null)
			{
				string text2 = GetOptionText((ConnectionOption)23);
				string text3 = GetOptionText((ConnectionOption)117);
				if (!StringUtil.wF(text2) && StringUtil.Ay(text, text2))
				{
					properties.Put("catalog", A_1);
				}
				else if (!StringUtil.wF(text3) && StringUtil.Ay(text, text3))
				{
					properties.Put("schema", A_1);
				}
				// These user and password checks compare the raw key before normalization. Empty
				// values are ignored, and non-empty ones are stored both under the canonical name
				// and under the key as given.
				if (A_0.Equals("uid") || A_0.Equals("user"))
				{
					if (!"".Equals(A_1))
					{
						properties.Put("user", A_1);
						properties.Put(A_0, A_1);
					}
				}
				else if (A_0.Equals("pwd") || A_0.Equals("password"))
				{
					if (!"".Equals(A_1))
					{
						properties.Put("password", A_1);
						properties.Put(A_0, A_1);
					}
				}
				else
				{
					properties.Put(text, A_1);
				}
			}
			// Underscore keys are internal, so they leave the settings snapshot in place.
			if (!text.StartsWith("_"))
			{
				settings.ResetSettings();
			}
		}

		/// <summary>
		/// Fills missing catalog and schema options from the first catalog and schema listed,
		/// unless options 145 or 146 are set. isOpen is still false here, so GetCatalogName uses
		/// its closed-state fallbacks. The final names are then resolved without fallbacks and
		/// cached.
		/// </summary>
		private void ResolveDefaultNames()
		{
			if (GetOptionString("catalog") == null && !GetOptionBool((ConnectionOption)145, false))
			{
				DataTypeEntry[] array = GetCatalogs();
				if (array != null && array.Length > 0)
				{
					SetConnectionProperty("catalog", (object)array[0].F());
				}
			}
			if (GetOptionString("schema") == null && !GetOptionBool((ConnectionOption)146, false))
			{
				IIndexInfo[] array2 = GetSchemas(GetCatalogName());
				if (array2 != null && array2.Length > 0)
				{
					SetConnectionProperty("schema", (object)array2[0].p());
				}
			}
			catalogName = ResolveCatalogName(true);
			schemaName = ResolveSchemaName(true);
		}

		private void InitializeLogger()
		{
			try
			{
				logger = null;
				string text = GetLogFile();
				string text2 = GetLogPrefix();
				int verbosity = GetLogVerbosity();
				if (StringUtil.wF(text) && logListener != null)
				{
					text = "SINKEVENT://" + GetInstanceId();
				}
				object obj = GetOptionValue("CustomizedLog");
				if (obj != null && !(obj is string))
				{
					text = "CUSTOM://";
				}
				if (text != null && text.Length > 0)
				{
					// With a listener, the chosen target and a verbosity (3 when unparsable) are
					// written back into the options; this also resets the settings snapshot.
					if (logListener != null)
					{
						SetConnectionProperty("logfile", (object)text);
						int num = StringUtil.Aq(GetOptionString("Verbosity"), 3);
						SetConnectionProperty("verbosity", (object)StringUtil.mQ(num));
					}
					Grl grl = Grl.ED(text, verbosity, GetMaxLogFileSize(), GetMaxLogFileCount());
					grl.Q("AmazonDynamoDB");
					if (logListener != null)
					{
						grl.A(logListener);
					}
					if (obj != null && !(obj is string))
					{
						grl.e(new GrB(obj));
					}
					grl.O(text2);
					string text3 = GetOptionString("LogPrefix");
					if (!StringUtil.wF(text3))
					{
						grl.j(text3);
					}
					string text4 = grl.A();
					logger = new mml(text4, verbosity);
				}
				// Writes the resolved target into Logfile so later reads and connection-string
				// output show it.
				if (text != null && !text.Equals(GetOptionString("Logfile")))
				{
					SetConnectionProperty("Logfile", (object)text);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Stores the temp-file encryption setting and key under "fileutil" in the resource cache
		/// for later file helpers.
		/// </summary>
		private void RegisterFileUtil()
		{
			bool flag = GetBoolOption("EncryptTempFiles", false);
			string text = GetOptionString("OAuthEncryptKey");
			GetResourceManager().Store("fileutil", new mcK(text, flag));
		}

		private string GetWorkingDirectory()
		{
			string text = GetLocation();
			return (!StringUtil.wF(text)) ? text : Directory.GetCurrentDirectory();
		}

		/// <summary>
		/// An empty option means "Invariant".
		/// </summary>
		private CultureInfo GetClientCulture()
		{
			string text = GetOptionString("ClientCulture");
			if (StringUtil.wF(text))
			{
				text = "Invariant";
			}
			return TypeMap.Cy(text);
		}

		/// <summary>
		/// The culture option wins; otherwise the text of option 26 is used.
		/// </summary>
		private CultureInfo GetLocaleCulture()
		{
			string text = GetOptionString("culture");
			if (StringUtil.wF(text))
			{
				text = GetOptionText((ConnectionOption)26);
			}
			return TypeMap.Cw(text);
		}

		private string GetMaxLogFileSize()
		{
			return GetOptionString("maxlogfilesize");
		}

		/// <summary>
		/// -1 is the default when maxlogfilecount is unset or unparsable.
		/// </summary>
		private int GetMaxLogFileCount()
		{
			return GetIntOption("maxlogfilecount", -1);
		}

		/// <summary>
		/// A missing or empty runtimesettings option does nothing, and a path to a missing file
		/// throws. The file text is trimmed, and line breaks become semicolons; for example,
		/// "A=1\r\nB=2\n" becomes "A=1;B=2". Each pair then goes through SetConnectionProperty and
		/// overwrites existing keys.
		/// </summary>
		private void LoadRuntimeSettings()
		{
			string text = (string)properties.Get("runtimesettings");
			if (text == null || text.Length <= 0)
			{
				return;
			}
			global::ConnectionStringBuilder location = new global::ConnectionStringBuilder(text);
			if (!location.M())
			{
				throw ErrorFactory2.g("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", new object[1]
				{
					text
				});
			}
			string text4 = FileWriter.j(DbUtilities.GetFileUtilFromConnection(this), text, 2);
			int i;
			for (i = 0; i < text4.Length && char.IsWhiteSpace(text4[i]); i++)
			{
			}
			int num = text4.Length - 1;
			while (num > i && char.IsWhiteSpace(text4[num]))
			{
				num--;
			}
			text4 = LikeMatcher.R(text4, i, num + 1).Replace("\r\n", "\n").Replace("\n", ";");
			ConnectionContext3 values = DbUtilities.ParseSettings(text4);
			KeyEnumerator keys = values.e();
			while (keys.NN())
			{
				string text5 = (string)keys.NP();
				SetConnectionProperty(text5, (object)(string)values.U(text5));
			}
		}

		/// <summary>
		/// Runs only with option 56 set. Each sys_connect row name is lowercased with whitespace
		/// removed, and its default, or "" when null, is added only when the key is not already
		/// present.
		/// </summary>
		private void LoadConnectDefaults()
		{
			if (GetOptionBool((ConnectionOption)56, false))
			{
				ItemList<IDocumentNode> rows = ReadConnectRows();
				ColumnEnumerator<IDocumentNode> enumerator = rows.CreateEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						IDocumentNode current = enumerator.Current;
						string text = current.Gq("info:name");
						if (text != null)
						{
							text = StringUtil.TT(text.ToLower(), "\\s+", "");
							if (!properties.ContainsKey((object)text))
							{
								string text2 = current.Gq("info:default");
								properties.Put(text, (text2 == null) ? "" : text2);
							}
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				// The puts above bypass SetConnectionProperty, so the settings snapshot is reset
				// here by hand.
				settings.ResetSettings();
			}
		}

		/// <summary>
		/// A CdcException while resolving sys_connect.rsd gives an empty list. Rows whose type is
		/// "SUMMARY" are dropped.
		/// </summary>
		internal ItemList<IDocumentNode> ReadConnectRows()
		{
			ItemList<IDocumentNode> rows = null;
			try
			{
				ColumnResolver resolver = new ColumnResolver(this, null);
				rows = resolver.U("sys_connect.rsd", true);
			}
			catch (CdcException)
			{
			}
			ItemList<IDocumentNode> result = new ItemList<IDocumentNode>();
			if (rows != null)
			{
				ColumnEnumerator<IDocumentNode> enumerator = rows.CreateEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						IDocumentNode current = enumerator.Current;
						string text = current.Gq("info:type");
						if (!StringUtil.Ay("SUMMARY", text))
						{
							result.Add(current);
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Creates the executor if EnsureExecutor left it null, then runs its Rollback as the
		/// connect step. The elapsed value comes from two ByteCopy.R readings. A failure is logged
		/// and rethrown, and non-CdcException errors are wrapped with an empty code.
		/// </summary>
		private void ExecuteConnect()
		{
			SqlBuilder sqlBuilder = new SqlBuilder();
			sqlBuilder.Py("Executed connect: ");
			long num = ByteCopy.R();
			try
			{
				if (executor == null)
				{
					executor = CreateExecutor();
				}
				executor.Rollback();
			}
			catch (Exception ex)
			{
				sqlBuilder.Py(" Error: " + StringUtil.jE(ex));
				WriteLog(sqlBuilder.ToString(), 1, "INFO", "Connec");
				WriteErrorLog(ex, 2);
				if (ex is CdcException)
				{
					throw;
				}
				throw new CdcException("", ExceptionFormatter.k(ex), ex);
			}
			long num2 = ByteCopy.R();
			sqlBuilder.Py("Success: (" + (num2 - num) + " ms)");
			WriteLog(sqlBuilder.ToString(), 4, "INFO", "Connec");
		}

		/// <summary>
		/// Runs the executor's Flush as the disconnect step. A failure is logged and swallowed so
		/// Close can still release resources.
		/// </summary>
		private void ExecuteDisconnect()
		{
			SqlBuilder sqlBuilder = new SqlBuilder();
			sqlBuilder.Py("Executed sys_disconnect: ");
			long num = ByteCopy.R();
			try
			{
				IExecutionSource source = GetExecutor();
				source.Flush();
			}
			catch (Exception ex)
			{
				sqlBuilder.Py(" Error: " + StringUtil.jE(ex));
				WriteLog(sqlBuilder.ToString(), 1, "INFO", "Connec");
				WriteErrorLog(ex, 2);
				return;
			}
			long num2 = ByteCopy.R();
			sqlBuilder.Py("Success: (" + (num2 - num) + " ms)");
			WriteLog(sqlBuilder.ToString(), 4, "INFO", "Connec");
		}

		private void ApplyCustomFunctions()
		{
			functionResolver.SetIncludeLocalFunctions(GetBoolOption("allowcustomfunctions", false));
		}

		/// <summary>
		/// Does nothing when an executor already exists; a creation failure is logged only.
		/// </summary>
		private void EnsureExecutor()
		{
			if (executor == null)
			{
				try
				{
					executor = CreateExecutor();
				}
				catch (Exception ex)
				{
					WriteLog(StringUtil.jE(ex), 1, "INFO", "Connec");
				}
			}
		}

		/// <summary>
		/// Precedence: the dialect type from connectionOptions, then an EmptyDialect object in
		/// option 45, then mOX when option 45 holds one specific name string, and finally
		/// CommandParameter.B().
		/// </summary>
		private EmptyDialect CreateDialect()
		{
			EmptyDialect result = null;
			try
			{
				Type type = GetConnectionOptions().ValueType();
				if (type != null)
				{
					result = (EmptyDialect)Activator.CreateInstance(type);
				}
			}
			catch (Exception ex)
			{
				WriteLog(StringUtil.jE(ex), 1, "INFO", "Connec");
			}
			if (result == null)
			{
				object obj = GetOptionObject((ConnectionOption)45);
				if (obj is EmptyDialect)
				{
					result = (EmptyDialect)obj;
				}
				else if (obj is string && StringUtil.Ay("MySQL", (string)obj))
				{
					result = new mOX();
				}
			}
			if (result == null)
			{
				result = CommandParameter.B();
			}
			return result;
		}

		/// <summary>
		/// Fills a fresh service table on each open. Each slot is tried separately, and a failure
		/// is logged and leaves that slot null. The result provider is set first, so the option
		/// reads for the later slots go through it.
		/// </summary>
		private void LoadServices()
		{
			services = new ProviderServices();
			try
			{
				Type type = (Type)GetOptionObject((ConnectionOption)88);
				// Option 88 is read while services.ResultProvider is still null, so this value
				// always comes from the registry.
				IResultProvider provider = (type != null) ? ((IResultProvider)Activator.CreateInstance(type)) : null;
				if (provider != null)
				{
					AttachConnection(provider);
					provider.Release();
				}
				services.ResultProvider = provider;
			}
			catch (Exception ex)
			{
				WriteLog(StringUtil.jE(ex), 1, "INFO", "Connec");
			}
			try
			{
				Type type2 = (Type)GetOptionObject((ConnectionOption)42);
				NameFormulaSource formulaSource = (type2 != null) ? ((NameFormulaSource)Activator.CreateInstance(type2)) : null;
				if (formulaSource != null)
				{
					AttachConnection(formulaSource);
				}
				services.FormulaSource = formulaSource;
			}
			catch (Exception ex2)
			{
				WriteLog(StringUtil.jE(ex2), 1, "INFO", "Connec");
			}
			try
			{
				Type type3 = (Type)GetOptionObject((ConnectionOption)55);
				ICommandFactory factory = (type3 != null) ? ((ICommandFactory)Activator.CreateInstance(type3)) : null;
				AttachConnection(factory);
				services.CommandFactory = factory;
			}
			catch (Exception ex3)
			{
				WriteLog(StringUtil.jE(ex3), 1, "INFO", "Connec");
			}
			try
			{
				// The table-schema and splitter slots are filled only when the option holds a
				// Type; other slots cast directly, and a wrong type throws and is logged.
				object obj = GetOptionObject((ConnectionOption)51);
				if (obj is Type)
				{
					Type type4 = (Type)obj;
					TableSchema tableSchema = (type4 != null) ? ((TableSchema)Activator.CreateInstance(type4)) : null;
					AttachConnection(tableSchema);
					services.TableSchema = tableSchema;
				}
			}
			catch (Exception ex4)
			{
				WriteLog(StringUtil.jE(ex4), 1, "INFO", "Connec");
			}
			try
			{
				object obj2 = GetOptionObject((ConnectionOption)36);
				if (obj2 is Type)
				{
					Type type5 = (Type)obj2;
					ISplitter splitter = (type5 != null) ? ((ISplitter)Activator.CreateInstance(type5)) : null;
					AttachConnection(splitter);
					services.Splitter = splitter;
				}
			}
			catch (Exception ex5)
			{
				WriteLog(StringUtil.jE(ex5), 1, "INFO", "Connec");
			}
			try
			{
				Type type6 = (Type)GetOptionObject((ConnectionOption)35);
				CacheConfig config = (type6 != null) ? ((CacheConfig)Activator.CreateInstance(type6)) : null;
				if (config != null)
				{
					AttachConnection(config);
				}
				services.CacheConfig = config;
			}
			catch (Exception ex6)
			{
				WriteLog(StringUtil.jE(ex6), 1, "INFO", "Connec");
			}
			try
			{
				Type type7 = (Type)GetOptionObject((ConnectionOption)155);
				// Without a configured type, the schema reader defaults to ColumnSchemaReader.
				SchemaReaderBase reader = (type7 != null) ? ((SchemaReaderBase)Activator.CreateInstance(type7)) : new ColumnSchemaReader();
				if (reader != null)
				{
					AttachConnection(reader);
				}
				services.SchemaReader = reader;
			}
			catch (Exception ex7)
			{
				WriteLog(StringUtil.jE(ex7), 1, "INFO", "Connec");
			}
		}

		private void LoadValueModes()
		{
			if (properties.ContainsKey((object)"emptyvaluemode"))
			{
				emptyValueMode = mse.C((string)properties.Get("emptyvaluemode"));
			}
			if (properties.ContainsKey((object)"nullvaluemode"))
			{
				nullValueMode = mse.W((string)properties.Get("nullvaluemode"));
			}
		}

		/// <summary>
		/// An existing store is kept, which includes across reopen. A profile option ending in
		/// ".APIP" wins over a Location ending that way.
		/// </summary>
		private void LoadProfileStore()
		{
			if (profileStore != null)
			{
				return;
			}
			string text = GetOptionString("profile");
			if (StringUtil.e(text, ".APIP", true))
			{
				profileStore = new mli(text);
			}
			else
			{
				string text2 = GetLocation();
				if (StringUtil.e(text2, ".APIP", true))
				{
					profileStore = new mli(text2);
				}
			}
		}

		/// <summary>
		/// Starts from ProviderFeature.G. Each comma item adds its bits, or removes them when
		/// prefixed with "-"; unknown names map to 0 and change nothing. For example, "-a,b" clears
		/// a's bits and sets b's.
		/// </summary>
		private void LoadProviderPermissions()
		{
			string A_ = GetOptionString("ProviderPermissions");
			uint num = ProviderFeature.G;
			if (!StringUtil.wF(A_))
			{
				mGB parser = new mGB(A_);
				parser.k(',');
				parser.F(true);
				QualifiedObjectName item;
				while ((item = parser.U()) != null)
				{
					string text = StringUtil.mE(item.CatalogName);
					bool flag = true;
					if (text.IndexOf('-') == 0)
					{
						flag = false;
						text = LikeMatcher.F(text, 1);
					}
					uint num2 = DbUtilities.ParseFlagValue(text, 0u);
					if (flag)
					{
						num |= num2;
					}
					else
					{
						num &= ~num2;
					}
				}
			}
			providerFlags = num;
			string text2 = GetLogFile();
			// Opening fails only when bit T is missing, a log file is set, and Grl.W reports 1 for
			// it.
			if ((providerFlags & ProviderFeature.T) != 0 || StringUtil.wF(text2) || Grl.W(text2) != 1)
			{
				return;
			}
			throw ErrorFactory2.g("EvdeFenConnection", "The provider does not allow the \"{0}\" operation.", new object[1]
			{
				"Write to logfile"
			});
		}

		/// <summary>
		/// Before open, a missing catalog falls back to option 44, then to
		/// CustomizedDefaultCatalogName, then to "EvdeFen". After open, no fallback applies. Empty
		/// resolves to "".
		/// </summary>
		private string ResolveCatalogName(bool A_0)
		{
			// Option 23 may name an alternate property that holds the catalog; when it is empty,
			// the plain "catalog" property is read.
			string text = GetOptionText((ConnectionOption)23);
			string text2;
			if (StringUtil.wF(text))
			{
				text2 = GetOptionString("catalog");
			}
			else
			{
				text2 = GetOptionString(text);
			}
			if (!A_0 && text2 == null)
			{
				string text3 = GetOptionText((ConnectionOption)44);
				if (!StringUtil.wF(text3))
				{
					text2 = text3;
				}
				else if (!GetOptionBool((ConnectionOption)145, false))
				{
					string text4 = GetOptionString("CustomizedDefaultCatalogName");
					text2 = (StringUtil.wF(text4) ? "EvdeFen" : text4);
				}
			}
			if (StringUtil.wF(text2))
			{
				text2 = "";
			}
			if (IsUpperCaseIdentifiers() && text2 != null)
			{
				text2 = text2.ToUpper();
			}
			return text2;
		}

		/// <summary>
		/// The profile schema wins. Otherwise the property named by option 117, or "schema", is
		/// read. Only while closed does a null fall back to CustomizedDefaultSchemaName or the
		/// built-in default. Unlike the catalog, an empty value stays empty and an open null stays
		/// null.
		/// </summary>
		private string ResolveSchemaName(bool A_0)
		{
			string text = GetProfileSchema();
			if (text == null || text.Length == 0)
			{
				string text2 = GetOptionText((ConnectionOption)117);
				text = (StringUtil.wF(text2) ? GetOptionString("schema") : GetOptionString(text2));
			}
			if (text == null && !A_0)
			{
				string text3 = GetOptionString("CustomizedDefaultSchemaName");
				text = (StringUtil.wF(text3) ? "AmazonDynamoDB" : text3);
			}
			if (IsUpperCaseIdentifiers() && text != null)
			{
				text = text.ToUpper();
			}
			return text;
		}

		/// <summary>
		/// Combines every collection into one. A column whose mf and mu pair already exists throws
		/// "already exists", so a bare star over joined tables with clashing names fails.
		/// </summary>
		private ColumnMetadataCollection MergeColumns(SyncHashtable<string, ColumnMetadataCollection> A_0)
		{
			ColumnMetadataCollection merged = new ColumnMetadataCollection();
			KeyEnumerator keys = A_0.GetKeySnapshot();
			while (keys.NN())
			{
				string key = keys.NP().ToString();
				ColumnMetadataCollection columns = A_0.Get(key);
				for (int num = 0; num < columns.g(); num++)
				{
					IColumnInfo column = columns.GetColumn(num);
					if (merged.HasColumn(column.mf(), column.mu()))
					{
						throw new ExceptionFormatter(ErrorFactory2.x("The column name [{0}] already exists.", new object[1]
						{
							column.mf()
						}));
					}
					merged.Q(column);
				}
			}
			return merged;
		}

		/// <summary>
		/// Builds the output columns of one SELECT from the per-alias column map. A star item takes
		/// its table's columns; a bare star takes the statement table's columns, or a merge of all
		/// tables when that key is missing. A computed expression gets a descriptor from
		/// conversion. Any other item copies the matching source column under the item's output
		/// name.
		/// </summary>
		private ColumnMetadataCollection BuildProjectionColumns(DbObject A_0, SyncHashtable<string, ColumnMetadataCollection> A_1)
		{
			ColumnMetadataCollection result = new ColumnMetadataCollection();
			NodeList<Expression> items = A_0.fJ();
			IExpressionEnumerator<Expression> enumerator = items.fr();
			try
			{
				while (enumerator.MoveNext())
				{
					Expression current = enumerator.Current;
					if (current is ProjectionClause)
					{
						TableInfo table = current.fv();
						if (table == null)
						{
							string text = A_0.fu().O().ToLower();
							result = ((!A_1.ContainsKey((object)text)) ? MergeColumns(A_1) : A_1.Get(text));
						}
						else if (A_1.ContainsKey((object)table.O().ToLower()))
						{
							result = A_1.Get(table.O().ToLower());
						}
						// A star item replaces the result collected so far instead of adding to
						// it.
						continue;
					}
					if (current is ColumnExpr)
					{
						ConvertedNode node = GetEmptyLocale().Convert(current);
						ConversionState state = new ConversionState(this, null, null);
						ColumnDescriptor descriptor = node.qP(state);
						IColumnInfo column = new IColumnInfo(0, (string)null, (string)null, (string)null, current.n(), descriptor.eqf, 0, descriptor.x, descriptor.r, descriptor.m, false, false, false, false, false, false, false, (string)null, (string)null, (IList<string>)null);
						result.Q(column);
						continue;
					}
					TableInfo table2 = current.fv();
					IColumnInfo source = null;
					string text2 = current.e();
					if (table2 == null)
					{
						string text = ((A_0.fu() == null) ? null : A_0.fu().O().ToLower());
						if (text != null && A_1.ContainsKey((object)text))
						{
							ColumnMetadataCollection columns = A_1.Get(text);
							if (columns.U(text2))
							{
								source = columns.FindColumn(text2);
							}
						}
					}
					else
					{
						string text = A_0.C(table2.O()).ToLower();
						if (A_1.ContainsKey((object)text))
						{
							ColumnMetadataCollection columns = A_1.Get(text);
							if (columns.U(A_0.O(table2.A(), text2).e()))
							{
								source = columns.FindColumn(A_0.O(table2.A(), text2).e());
							}
						}
					}
					// References that match no known column are skipped, so they are absent from
					// the view's column list.
					if (source != null)
					{
						result.Q(new IColumnInfo(source.mJ(), source.mw(), source.mK(), source.mc(), current.n(), source.mm(), source.mX(), source.mr(), source.mv(), source.mG(), source.mN(), source.mZ(), source.Xa(), source.XE(), source.Xl(), source.Xy(), source.Xi(), source.Xs(), source.Xh(), ColumnMetadata.U(source)));
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// Walks a statement recursively. It visits both sides of aliased sources, then subqueries
		/// in F(), each stored under its lowercased alias. Join items and table lists are visited
		/// next, then the main table and any mBQ target table.
		/// </summary>
		private void CollectViewStores(DbObject A_0, SyncHashtable<string, ColumnMetadataCollection> A_1)
		{
			if (A_0 is IAliasedSource)
			{
				IAliasedSource source = (IAliasedSource)A_0;
				CollectViewStores((DbObject)source.I(), A_1);
				CollectViewStores((DbObject)source.U(), A_1);
			}
			if (A_0.F() != null)
			{
				IExpressionEnumerator<ColumnSpan> enumerator = A_0.F().fr();
				try
				{
					while (enumerator.MoveNext())
					{
						ColumnSpan current = enumerator.Current;
						if (current.O() != null)
						{
							CollectViewStores((DbObject)current.O(), A_1);
							A_1.Put(current.W().ToLower(), BuildProjectionColumns((DbObject)current.O(), A_1));
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			bool flag = false;
			NodeList<ProjectionItem> joins = null;
			NodeList<TableInfo> tables = null;
			if (A_0 is ColumnSet)
			{
				joins = ((ColumnSet)A_0).ms();
				if (A_0 is JoinStatement)
				{
					tables = ((JoinStatement)A_0).H();
				}
			}
			// More than one table or any join item turns on pseudo-column conversion for the
			// tables collected below.
			if ((tables != null && tables.fv() > 1) || (joins != null && joins.fv() > 0))
			{
				flag = true;
			}
			if (joins != null)
			{
				IExpressionEnumerator<ProjectionItem> enumerator2 = joins.fr();
				try
				{
					while (enumerator2.MoveNext())
					{
						ProjectionItem current2 = enumerator2.Current;
						if (current2.U() != null)
						{
							CollectTableColumns(current2.U(), A_1, flag);
						}
					}
				}
				finally
				{
					if (enumerator2 != null)
					{
						((IDisposable)enumerator2).Dispose();
					}
				}
			}
			if (tables != null)
			{
				IExpressionEnumerator<TableInfo> enumerator3 = tables.fr();
				try
				{
					while (enumerator3.MoveNext())
					{
						TableInfo current3 = enumerator3.Current;
						CollectTableColumns(current3, A_1, flag);
					}
				}
				finally
				{
					if (enumerator3 != null)
					{
						((IDisposable)enumerator3).Dispose();
					}
				}
			}
			if (A_0.fu() != null)
			{
				CollectTableColumns(A_0.fu(), A_1, flag);
			}
			if (A_0 is mBQ && ((mBQ)A_0).j() != null)
			{
				CollectTableColumns(((mBQ)A_0).j(), A_1, false);
			}
		}

		/// <summary>
		/// A derived table is resolved recursively and stored under its alias. A table with H() set
		/// delegates to it and stops there, and an R() join target is visited first. A plain named
		/// table fetches its columns once per lowercased alias key.
		/// </summary>
		private void CollectTableColumns(TableInfo A_0, SyncHashtable<string, ColumnMetadataCollection> A_1, bool A_2)
		{
			if (A_0.L() != null)
			{
				CollectViewStores((DbObject)A_0.L(), A_1);
				A_1.Put(A_0.O().ToLower(), BuildProjectionColumns((DbObject)A_0.L(), A_1));
			}
			if (A_0.H() != null)
			{
				TableInfo inner = A_0.H();
				if (inner != null)
				{
					CollectTableColumns(inner, A_1, A_2);
				}
				return;
			}
			if (A_0.R() != null)
			{
				TableInfo inner2 = A_0.R().U();
				if (inner2 != null)
				{
					CollectTableColumns(inner2, A_1, A_2);
				}
			}
			if (A_0.B() == null && !StringUtil.wF(A_0.A()))
			{
				string text = A_0.O().ToLower();
				if (!A_1.ContainsKey((object)text))
				{
					// Columns named in the PseudoColumns option are handled by FilterColumns, and
					// API call columns are requested when ShowAPICallColumn is on.
					string text2 = GetOptionString("PseudoColumns");
					ColumnOptions options = new ColumnOptions();
					options.q = true;
					options.e = false;
					options.c = true;
					if (GetBoolOption("ShowAPICallColumn", false))
					{
						options.s = true;
					}
					ColumnMetadataCollection columns = new ColumnMetadataCollection(ListColumns(A_0.I(), A_0.V(), A_0.A(), options)).FilterColumns(A_0.A(), false, text2);
					if (A_2)
					{
						columns = ToPseudoColumns(columns);
					}
					A_1.Put(text, columns);
				}
			}
		}

		/// <summary>
		/// Null and components not implementing IOwnedComponent are ignored.
		/// </summary>
		private void AttachConnection(object A_0)
		{
			if (A_0 is IOwnedComponent)
			{
				IOwnedComponent component = (IOwnedComponent)A_0;
				component.SetConnection(this);
			}
		}

		internal ITableEntry[] ListTables(string A_0, string A_1, string A_2, MetadataRequest A_3)
		{
			CacheConfig config = GetMetadataProvider();
			return ListTablesOfTypes(A_0, A_1, A_2, config.GetTableTypes(), A_3);
		}

		/// <summary>
		/// With option 140 off, the executor receives the raw arguments, once per browsable schema
		/// when the request allows it. With it on, types are split into a restricted group, listed
		/// in option 95, and an open group. Only exact (kind 1) values are sent to the executor,
		/// and the other filter kinds are applied to the combined result afterwards.
		/// </summary>
		internal ITableEntry[] ListTablesOfTypes(string A_0, string A_1, string A_2, string[] A_3, MetadataRequest A_4)
		{
			IExecutionSource source = GetMetadataExecutor();
			TableList result = new TableList();
			ItemList<mcv> filters = new ItemList<mcv>();
			mcv catalogFilter = mcv.ib(A_0, "CatalogName", A_4.j);
			mcv schemaFilter = mcv.ib(A_1, "SchemaName", A_4.j);
			mcv tableFilter = mcv.ib(A_2, "TableName", A_4.j);
			if (!GetOptionBool((ConnectionOption)140, false))
			{
				if (A_4.r && !StringUtil.wF(settings.BrowsableSchemas))
				{
					string[] array = StringUtil.wo(settings.BrowsableSchemas, ",");
					for (int i = 0; i < array.Length; i++)
					{
						result.W(source.GetIndexes(A_0, array[i], A_2, A_3));
					}
				}
				else
				{
					result.W(source.GetIndexes(A_0, A_1, A_2, A_3));
				}
			}
			else
			{
				// Option 95 names the object kinds, such as "Tables" and "Views", whose listing
				// needs all filters applied locally.
				string[] array2 = (string[])GetRawSetting((ConnectionOption)95);
				bool tablesRestricted = IndexOf(array2, "Tables") > -1;
				bool viewsRestricted = IndexOf(array2, "Views") > -1;
				ItemList<string> restrictedTypes = new ItemList<string>();
				ItemList<string> openTypes = new ItemList<string>();
				if (A_3 == null)
				{
					CacheConfig config = GetMetadataProvider();
					if (tablesRestricted)
					{
						StringUtil.wE<string>((IList<string>)restrictedTypes, config.GetTableTypes());
					}
					else
					{
						StringUtil.wE<string>((IList<string>)openTypes, config.GetTableTypes());
					}
					if (viewsRestricted)
					{
						StringUtil.wE<string>((IList<string>)restrictedTypes, config.GetViewTypes());
					}
					else
					{
						StringUtil.wE<string>((IList<string>)openTypes, config.GetViewTypes());
					}
				}
				else
				{
					for (int i = 0; i < A_3.Length; i++)
					{
						string text = A_3[i];
						switch (GetObjectKind(text))
						{
						case 0:
							if (tablesRestricted)
							{
								restrictedTypes.Add(text);
							}
							else
							{
								openTypes.Add(text);
							}
							break;
						case 1:
							if (viewsRestricted)
							{
								restrictedTypes.Add(text);
							}
							else
							{
								openTypes.Add(text);
							}
							break;
						}
					}
				}
				// Only kind 1 filters send a concrete value to the executor; for example, an exact
				// table name "Orders" is sent as "Orders", and any other kind sends null.
				string text2 = (catalogFilter.g == 1) ? catalogFilter.A : null;
				string text3 = (schemaFilter.g == 1) ? schemaFilter.A : null;
				string text4 = (tableFilter.g == 1) ? tableFilter.A : null;
				if (restrictedTypes.CountItems() > 0)
				{
					result.W(source.GetIndexes(text2, text3, text4, restrictedTypes.ToArray()));
					if (catalogFilter.g != 0)
					{
						filters.Add(catalogFilter);
					}
					if (schemaFilter.g != 0)
					{
						filters.Add(schemaFilter);
					}
					if (tableFilter.g != 0)
					{
						filters.Add(tableFilter);
					}
					if (filters.CountItems() > 0)
					{
						result.j(filters);
					}
				}
				if (openTypes.CountItems() > 0)
				{
					filters.Clear();
					ColumnFlags flags = MetadataCacheContext.BuildCacheOptions(this);
					// The table name is sent only when the metadata cache layer would be active
					// with sorted or enabled flags. Registry option 149 or option 91 restores it
					// below.
					if (!((!connectionOptions.UsesRealDb() || GetBoolOption("ForceMetadataCache", false)) && (flags.IsSorted || flags.IsEnabled)))
					{
						text4 = null;
					}
					bool flag2 = OperationRegistry.OptionMap.I((ConnectionOption)149, false);
					bool flag3 = OperationRegistry.OptionMap.x((ConnectionOption)91) != null;
					if (flag2 || flag3)
					{
						text4 = (tableFilter.g == 1) ? tableFilter.A : null;
					}
					string[] array3 = openTypes.ToArray();
					if (A_4.r && !StringUtil.wF(settings.BrowsableSchemas))
					{
						IIndexInfo[] array4 = ListSchemaInfos(A_0, A_1);
						foreach (IIndexInfo schema in array4)
						{
							result.W(source.GetIndexes(schema.R(), schema.p(), text4, array3));
						}
					}
					else if (A_4.V)
					{
						IIndexInfo[] array6 = ListSchemaInfos(A_0, A_1);
						foreach (IIndexInfo schema2 in array6)
						{
							result.W(source.GetIndexes(schema2.R(), schema2.p(), text4, array3));
						}
					}
					else
					{
						result.W(source.GetIndexes(text2, text3, text4, array3));
					}
					if (IsPostFilter(catalogFilter))
					{
						filters.Add(catalogFilter);
					}
					if (IsPostFilter(schemaFilter))
					{
						filters.Add(schemaFilter);
					}
					// The table filter is skipped locally only when option 149 is set and the
					// exact name was already sent to the executor.
					if (!flag2 || text4 == null)
					{
						filters.Add(tableFilter);
					}
					if (filters.CountItems() > 0)
					{
						result.j(filters);
					}
				}
			}
			// Unless the request sets A, a kind 1001 TableName filter runs last.
			if (!A_4.A)
			{
				filters.Clear();
				filters.Add(new mcv(1001, null, null, "TableName"));
				result.j(filters);
			}
			if (A_4.W)
			{
				result.e();
			}
			return result.ToTableArray();
		}

		internal ITableEntry[] ListViews(string A_0, string A_1, string A_2, MetadataRequest A_3)
		{
			CacheConfig config = GetMetadataProvider();
			return ListTablesOfTypes(A_0, A_1, A_2, config.GetViewTypes(), A_3);
		}

		internal IColumnInfo[] ListColumns(string A_0, string A_1, string A_2, ColumnOptions A_3)
		{
			return ListColumns(A_0, A_1, A_2, null, A_3);
		}

		/// <summary>
		/// Names that MetaHelper.e marks as system tables go to SysTableConnection. Others go to
		/// the metadata executor, either with raw arguments (option 140 off) or with exact values
		/// sent and other filters applied afterwards. A non-null table name with no columns found
		/// throws.
		/// </summary>
		internal IColumnInfo[] ListColumns(string A_0, string A_1, string A_2, string A_3, ColumnOptions A_4)
		{
			IExecutionSource source = (MetaHelper.e(A_0, A_1, A_2) ? ((IExecutionSource)new SysTableConnection(this)) : GetMetadataExecutor());
			ColumnMetadataCollection columns = new ColumnMetadataCollection();
			mcv catalogFilter = mcv.ib(A_0, "CatalogName", A_4.U);
			mcv schemaFilter = mcv.ib(A_1, "SchemaName", A_4.U);
			mcv tableFilter = mcv.ib(A_2, "TableName", A_4.U);
			mcv columnFilter = mcv.ib(A_3, "ColumnName", A_4.U);
			ItemList<mcv> filters = new ItemList<mcv>();
			if (!GetOptionBool((ConnectionOption)140, false))
			{
				columns.W(source.GetProcedures(A_0, A_1, A_2, A_3));
			}
			else if (source is SysTableConnection)
			{
				columns.W(source.GetProcedures(catalogFilter.A, schemaFilter.A, tableFilter.A, columnFilter.A));
			}
			else if (IndexOf((string[])GetRawSetting((ConnectionOption)95), "Columns") > -1)
			{
				Binding binding = null;
				if (!StringUtil.wF(A_2))
				{
					global::ICommandFactory factory = GetCommandFactory();
					binding = factory.F(A_2 + ".rsd");
					if (binding != null)
					{
						columns.W(GetRawExecutor().GetProcedures(A_0, A_1, A_2, A_3));
					}
				}
				if (binding == null)
				{
					string text = (catalogFilter.g == 1) ? catalogFilter.A : null;
					string text2 = (schemaFilter.g == 1) ? schemaFilter.A : null;
					string text3 = (tableFilter.g == 1) ? tableFilter.A : null;
					string text4 = (columnFilter.g == 1) ? columnFilter.A : null;
					columns.W(source.GetProcedures(text, text2, text3, text4));
					if (catalogFilter.g != 0)
					{
						filters.Add(catalogFilter);
					}
					if (schemaFilter.g != 0)
					{
						filters.Add(schemaFilter);
					}
					if (tableFilter.g != 0)
					{
						filters.Add(tableFilter);
					}
					if (columnFilter.g != 0)
					{
						filters.Add(columnFilter);
					}
				}
			}
			else
			{
				string text = (catalogFilter.g == 1) ? catalogFilter.A : null;
				string text2 = (schemaFilter.g == 1) ? schemaFilter.A : null;
				string text3 = (tableFilter.g == 1) ? tableFilter.A : null;
				string text4 = (columnFilter.g == 1) ? columnFilter.A : null;
				// Without an exact table name, and with q and option 52 on, tables and views are
				// listed first and their columns fetched one table at a time.
				if (text3 == null && A_4.q && GetOptionBool((ConnectionOption)52, true))
				{
					MetadataRequest request = new MetadataRequest();
					request.V = GetOptionBool((ConnectionOption)52, true);
					request.A = A_4.e;
					request.W = false;
					request.j = true;
					ITableEntry[] array = ListTables(A_0, A_1, A_2, request);
					ITableEntry[] array2 = ListViews(A_0, A_1, A_2, request);
					int num = (array == null) ? 0 : array.Length;
					int num2 = (array2 == null) ? 0 : array2.Length;
					int num4 = num + num2;
					for (int num3 = 0; num3 < num4; num3++)
					{
						ITableEntry table = ((num3 < num) ? array[num3] : array2[num3 - num]);
						columns.W(source.GetProcedures(table.M(), table.V(), table.W(), text4));
					}
					if (columnFilter.g != 0)
					{
						filters.Add(columnFilter);
					}
				}
				else
				{
					columns.W(source.GetProcedures(text, text2, text3, text4));
					if (IsPostFilter(catalogFilter))
					{
						filters.Add(catalogFilter);
					}
					if (IsPostFilter(schemaFilter))
					{
						filters.Add(schemaFilter);
					}
					if (IsPostFilter(tableFilter))
					{
						filters.Add(tableFilter);
					}
					if (columnFilter.g != 0)
					{
						filters.Add(columnFilter);
					}
				}
			}
			if (!A_4.e)
			{
				filters.Add(new mcv(1001, null, null, "TableName"));
			}
			if (!A_4.c)
			{
				filters.Add(new mcv(1002, null, null, "TableName"));
			}
			columns.j(filters);
			// Extension columns with no table, or whose table matches A_2, are appended; they take
			// the last column's catalog, schema and table and are numbered starting from its
			// ordinal.
			if (!(source is SysTableConnection) && A_4.s && columns.g() > 0)
			{
				ColumnMetadataCollection extensionColumns = GetApiCallColumns();
				if (extensionColumns != null)
				{
					IColumnInfo last = columns.GetColumn(columns.g() - 1);
					int num5 = last.mJ();
					for (int num6 = 0; num6 < extensionColumns.g(); num6++)
					{
						IColumnInfo extension = extensionColumns.GetColumn(num6);
						if (StringUtil.wF(extension.mc()) || (!StringUtil.wF(A_2) && StringUtil.Ay(A_2, extension.mc())))
						{
							columns.Q(IColumnInfo.R(extension, num5++, last.mw(), last.mK(), last.mc(), last.mq(), extension.mf(), extension.mu(), extension.mm(), extension.mX(), extension.mr(), extension.mv(), extension.mG(), extension.mN(), extension.mZ(), extension.Xa(), extension.XE(), extension.Xl(), extension.Xy(), extension.Xi(), extension.Xs(), extension.Xh()));
						}
					}
				}
			}
			if (A_2 != null && columns.g() <= 0)
			{
				throw ErrorFactory2.g("ConnectionException", "Unable to retrieve columns for table [{0}].", new object[1]
				{
					(A_2 == null) ? "<NULL>" : A_2
				});
			}
			return columns.GetAllColumns();
		}

		/// <summary>
		/// System tables have no keys. Keys come from the executor first; for each table where it
		/// returns null, they are derived from columns flagged by Xy(). A derived key is named by
		/// the column's PrimaryKeyName, or else "catalog_schema_table_PRIMARYKEY". The same name
		/// numbers its columns 1, 2, and so on; for example, two key columns of C.S.T give
		/// "C_S_T_PRIMARYKEY" with sequences 1 and 2.
		/// </summary>
		internal ColumnRef[] ListPrimaryKeys(string A_0, string A_1, string A_2, msQ A_3)
		{
			if (MetaHelper.e(A_0, A_1, A_2))
			{
				return new ColumnRef[0];
			}
			IExecutionSource source = GetMetadataExecutor();
			mfA keys = new mfA();
			ColumnMetadataCollection columns = new ColumnMetadataCollection();
			mcv catalogFilter = mcv.ib(A_0, "CatalogName", A_3.p);
			mcv schemaFilter = mcv.ib(A_1, "SchemaName", A_3.p);
			mcv tableFilter = mcv.ib(A_2, "TableName", A_3.p);
			ItemList<mcv> filters = new ItemList<mcv>();
			if (!GetOptionBool((ConnectionOption)140, false))
			{
				keys.W(source.GetForeignKeys(A_0, A_1, A_2));
			}
			else
			{
				string text = (catalogFilter.g == 1) ? catalogFilter.A : null;
				string text2 = (schemaFilter.g == 1) ? schemaFilter.A : null;
				string text3 = (tableFilter.g == 1) ? tableFilter.A : null;
				if (A_3.S && GetOptionBool((ConnectionOption)52, true))
				{
					MetadataRequest request = new MetadataRequest();
					request.V = GetOptionBool((ConnectionOption)52, true);
					request.A = A_3.h;
					request.W = false;
					request.j = true;
					ITableEntry[] array = ListTables(A_0, A_1, A_2, request);
					ITableEntry[] array2 = ListViews(A_0, A_1, A_2, request);
					int num = (array == null) ? 0 : array.Length;
					int num2 = (array2 == null) ? 0 : array2.Length;
					int num4 = num + num2;
					for (int num3 = 0; num3 < num4; num3++)
					{
						ITableEntry table = ((num3 < num) ? array[num3] : array2[num3 - num]);
						ColumnRef[] array3 = source.GetForeignKeys(table.M(), table.V(), table.W());
						if (array3 != null)
						{
							keys.W(array3);
						}
						else
						{
							ColumnOptions options = new ColumnOptions
							{
								q = A_3.S,
								U = A_3.p,
								e = A_3.h,
								c = A_3.j
							};
							columns.W(ListColumns(table.M(), table.V(), table.W(), options));
						}
					}
				}
				else
				{
					ColumnRef[] array4 = source.GetForeignKeys(text, text2, text3);
					if (array4 != null)
					{
						keys.W(array4);
					}
					else
					{
						ColumnOptions options = new ColumnOptions
						{
							q = A_3.S,
							U = A_3.p,
							e = A_3.h,
							c = A_3.j
						};
						columns.W(ListColumns(text, text2, text3, options));
					}
					if (IsPostFilter(catalogFilter))
					{
						filters.Add(catalogFilter);
					}
					if (IsPostFilter(schemaFilter))
					{
						filters.Add(schemaFilter);
					}
					if (IsPostFilter(tableFilter))
					{
						filters.Add(tableFilter);
					}
				}
			}
			if (keys != null && keys.g() > 0)
			{
				keys.j(filters);
				return keys.Y();
			}
			string text4 = GetCatalogName();
			string defaultSchema = GetSchemaName();
			SqlBuilder sqlBuilder = new SqlBuilder(30);
			SyncHashtable<string, short> sequence = new SyncHashtable<string, short>();
			for (int i = 0; i < columns.g(); i++)
			{
				IColumnInfo column = columns.S(i);
				if (!column.Xy())
				{
					continue;
				}
				string catalog = column.mw();
				if (catalog == null)
				{
					catalog = text4;
				}
				string schema = column.mK();
				if (schema == null)
				{
					schema = defaultSchema;
				}
				string text5 = column.cD("PrimaryKeyName");
				// Clears the reused builder before composing each key name.
				sqlBuilder.W(0);
				if (StringUtil.wF(text5))
				{
					if (catalog != null)
					{
						sqlBuilder.Py(catalog).Py("_");
					}
					if (schema != null)
					{
						sqlBuilder.Py(schema).Py("_");
					}
					sqlBuilder.Py(column.mc()).Py("_PRIMARYKEY");
				}
				else
				{
					sqlBuilder.Py(text5);
				}
				string text6 = sqlBuilder.ToString();
				short A_5 = sequence.ContainsKey((object)text6) ? ((short)(1 + sequence.Get(text6))) : ((short)1);
				sequence.Put(text6, A_5);
				keys.Q(new ColumnRef(A_5, text6, catalog, schema, column.mc(), column.mf(), null));
			}
			keys.j(filters);
			return keys.Y();
		}

		/// <summary>
		/// The executor's statistics win when not null. For A_3 equal to 2, the result is every
		/// reference declared by tables in the same catalog and schema whose W() equals one of this
		/// table's key column names and whose I() equals this table's name. Other values return the
		/// references declared by this table's own columns.
		/// </summary>
		internal IForeignKeyInfo[] ListForeignKeys(string A_0, string A_1, string A_2, int A_3)
		{
			IExecutionSource source = GetMetadataExecutor();
			IForeignKeyInfo[] array = source.GetStatistics(A_0, A_1, A_2, A_3);
			if (array != null)
			{
				return array;
			}
			if (2 == A_3)
			{
				IColumnInfo[] array2 = GetKeyColumns(A_0, A_1, A_2);
				ITableEntry[] array3 = GetTables(A_0, A_1, null);
				miG all = new miG();
				ITableEntry[] array4 = array3;
				foreach (ITableEntry table in array4)
				{
					all.W(GetReferenceKeys(table.M(), table.V(), table.W()));
				}
				IForeignKeyInfo[] array5 = all.g();
				miG matches = new miG();
				IColumnInfo[] array6 = array2;
				foreach (IColumnInfo column in array6)
				{
					IForeignKeyInfo[] array7 = array5;
					foreach (IForeignKeyInfo key in array7)
					{
						if (StringUtil.Ay(column.mf(), key.W()) && StringUtil.Ay(column.mc(), key.I()))
						{
							matches.Q(key);
						}
					}
				}
				return matches.g();
			}
			return GetReferenceKeys(A_0, A_1, A_2);
		}

		/// <summary>
		/// With "Procedures" in option 95, every procedure is fetched and filtered locally.
		/// Otherwise the procedure name is never sent to the executor and its filter is always
		/// applied afterwards. d enables a per-schema loop, X false adds kind 1001, and p runs e()
		/// on the result.
		/// </summary>
		internal IProcedureInfo[] ListProcedures(string A_0, string A_1, string A_2, msA A_3)
		{
			IExecutionSource source = GetMetadataExecutor();
			mcv catalogFilter = mcv.ib(A_0, "CatalogName", A_3.A);
			mcv schemaFilter = mcv.ib(A_1, "SchemaName", A_3.A);
			mcv procedureFilter = mcv.ib(A_2, "ProcedureName", A_3.A);
			ParameterSchema procedures = new ParameterSchema();
			ItemList<mcv> filters = new ItemList<mcv>();
			if (!GetOptionBool((ConnectionOption)140, false))
			{
				procedures.W(source.GetTriggers(A_0, A_1, A_2));
			}
			else if (IndexOf((string[])GetRawSetting((ConnectionOption)95), "Procedures") > -1)
			{
				procedures.W(source.GetTriggers(null, null, null));
				if (catalogFilter.g != 0)
				{
					filters.Add(catalogFilter);
				}
				if (schemaFilter.g != 0)
				{
					filters.Add(schemaFilter);
				}
				if (procedureFilter.g != 0)
				{
					filters.Add(procedureFilter);
				}
			}
			else
			{
				string text = (catalogFilter.g == 1) ? catalogFilter.A : null;
				string text2 = (schemaFilter.g == 1) ? schemaFilter.A : null;
				string text3 = null;
				if (A_3.d)
				{
					IIndexInfo[] array = ListSchemaInfos(A_0, A_1);
					foreach (IIndexInfo schema in array)
					{
						procedures.W(source.GetTriggers(schema.R(), schema.p(), text3));
					}
				}
				else
				{
					procedures.W(source.GetTriggers(text, text2, text3));
				}
				if (IsPostFilter(catalogFilter))
				{
					filters.Add(catalogFilter);
				}
				if (IsPostFilter(schemaFilter))
				{
					filters.Add(schemaFilter);
				}
				filters.Add(procedureFilter);
			}
			if (!A_3.X)
			{
				filters.Add(new mcv(1001, null, null, "ProcedureName"));
			}
			procedures.j(filters);
			if (A_3.p)
			{
				procedures.e();
			}
			return procedures.U();
		}

		/// <summary>
		/// With "SPParameters" in option 95, names accepted by MetaHelper.kk are read through the
		/// raw executor only when a "&lt;name&gt;.rsb" binding exists; other names fetch everything
		/// and filter locally. In the general path, with no exact name and O with option 52 on,
		/// parameters are gathered one procedure at a time.
		/// </summary>
		internal IProcedureParameter[] ListProcedureParameters(string A_0, string A_1, string A_2, msl A_3)
		{
			IExecutionSource source = GetMetadataExecutor();
			mcv catalogFilter = mcv.ib(A_0, "CatalogName", A_3.K);
			mcv schemaFilter = mcv.ib(A_1, "SchemaName", A_3.K);
			mcv procedureFilter = mcv.ib(A_2, "ProcedureName", A_3.K);
			ParameterNameList parameters = new ParameterNameList();
			ItemList<mcv> filters = new ItemList<mcv>();
			if (!GetOptionBool((ConnectionOption)140, false))
			{
				parameters.W(source.GetSequences(A_0, A_1, A_2));
			}
			else if (IndexOf((string[])GetRawSetting((ConnectionOption)95), "SPParameters") > -1)
			{
				if (MetaHelper.kk(A_2))
				{
					global::ICommandFactory factory = GetCommandFactory();
					Binding binding = factory.F(A_2 + ".rsb");
					if (binding != null)
					{
						parameters.W(GetRawExecutor().GetSequences(A_0, A_1, A_2));
					}
				}
				else
				{
					parameters.W(source.GetSequences(null, null, null));
					if (catalogFilter.g != 0)
					{
						filters.Add(catalogFilter);
					}
					if (schemaFilter.g != 0)
					{
						filters.Add(schemaFilter);
					}
					if (procedureFilter.g != 0)
					{
						filters.Add(procedureFilter);
					}
				}
			}
			else
			{
				string text = (catalogFilter.g == 1) ? catalogFilter.A : null;
				string text2 = (schemaFilter.g == 1) ? schemaFilter.A : null;
				string text3 = (procedureFilter.g == 1) ? procedureFilter.A : null;
				if (text3 == null && A_3.O && GetOptionBool((ConnectionOption)52, true))
				{
					msA A_4 = new msA();
					A_4.d = GetOptionBool((ConnectionOption)52, true);
					A_4.X = A_3.x;
					A_4.p = false;
					IProcedureInfo[] array = ListProcedures(text, text2, text3, A_4);
					if (array != null)
					{
						IProcedureInfo[] array2 = array;
						foreach (IProcedureInfo procedure in array2)
						{
							parameters.W(source.GetSequences(procedure.Q(), procedure.A(), procedure.e()));
						}
					}
				}
				else
				{
					parameters.W(source.GetSequences(text, text2, text3));
				}
				if (IsPostFilter(catalogFilter))
				{
					filters.Add(catalogFilter);
				}
				if (IsPostFilter(schemaFilter))
				{
					filters.Add(schemaFilter);
				}
				if (IsPostFilter(procedureFilter))
				{
					filters.Add(procedureFilter);
				}
			}
			// The Direction filter for "3" is always added, the one for "5" unless D is set, and
			// the one for "6" only when L is false and it counts as a post filter.
			if (!A_3.L)
			{
				mcv mcv4 = new mcv(6, "6", null, "Direction");
				if (IsPostFilter(mcv4))
				{
					filters.Add(mcv4);
				}
			}
			if (!A_3.D)
			{
				mcv item = new mcv(6, "5", null, "Direction");
				filters.Add(item);
			}
			mcv item2 = new mcv(6, "3", null, "Direction");
			filters.Add(item2);
			parameters.j(filters);
			return parameters.W();
		}

		/// <summary>
		/// When the executor returns null for a table, DbUtilities.GetPrimaryKeyColumns supplies
		/// the entries. Without an exact table name and with R set, tables and views are enumerated
		/// one at a time.
		/// </summary>
		internal IIndexEntry[] ListIndexes(string A_0, string A_1, string A_2, msP A_3)
		{
			mcv catalogFilter = mcv.ib(A_0, "CatalogName", A_3.M);
			mcv schemaFilter = mcv.ib(A_1, "SchemaName", A_3.M);
			mcv tableFilter = mcv.ib(A_2, "TableName", A_3.M);
			string catalog = (catalogFilter.g == 1) ? catalogFilter.A : null;
			string schema = (schemaFilter.g == 1) ? schemaFilter.A : null;
			string text = (tableFilter.g == 1) ? tableFilter.A : null;
			ColumnInfoComparer indexes = new ColumnInfoComparer();
			ItemList<mcv> filters = new ItemList<mcv>();
			IExecutionSource source = GetMetadataExecutor();
			if (!GetOptionBool((ConnectionOption)140, false))
			{
				IIndexEntry[] array = source.GetViews(A_0, A_1, A_2);
				if (array == null)
				{
					array = DbUtilities.GetPrimaryKeyColumns(this, A_0, A_1, A_2);
				}
				indexes.W(array);
			}
			else
			{
				if (text == null && A_3.R)
				{
					MetadataRequest request = new MetadataRequest();
					request.V = GetOptionBool((ConnectionOption)52, true);
					request.A = A_3.Q;
					request.W = false;
					request.j = true;
					ITableEntry[] array2 = ListTables(A_0, A_1, A_2, request);
					ITableEntry[] array3 = ListViews(A_0, A_1, A_2, request);
					int num = (array2 == null) ? 0 : array2.Length;
					int num2 = (array3 == null) ? 0 : array3.Length;
					int num4 = num + num2;
					for (int num3 = 0; num3 < num4; num3++)
					{
						ITableEntry table = ((num3 < num) ? array2[num3] : array3[num3 - num]);
						IIndexEntry[] array4 = source.GetViews(table.M(), table.V(), table.W());
						if (array4 == null)
						{
							array4 = DbUtilities.GetPrimaryKeyColumns(this, table.M(), table.V(), table.W());
						}
						indexes.W(array4);
					}
				}
				else
				{
					IIndexEntry[] array5 = source.GetViews(catalog, schema, text);
					if (array5 == null)
					{
						array5 = DbUtilities.GetPrimaryKeyColumns(this, catalog, schema, text);
					}
					indexes.W(array5);
				}
				if (IsPostFilter(catalogFilter))
				{
					filters.Add(catalogFilter);
				}
				if (IsPostFilter(schemaFilter))
				{
					filters.Add(schemaFilter);
				}
				if (IsPostFilter(tableFilter))
				{
					filters.Add(tableFilter);
				}
			}
			indexes.j(filters);
			if (A_3.g)
			{
				indexes.e();
			}
			return indexes.GetColumnInfoArray();
		}

		/// <summary>
		/// Builds catalog and schema pairs for per-schema enumeration. A missing catalog or schema
		/// is filled from options when options 145 or 146 are on, or else from the connection
		/// names. The four combinations of those options decide whether catalogs or schemas are
		/// listed or a single pair is used. View schemas are then appended, and filters apply only
		/// when the schema is still unknown.
		/// </summary>
		private IIndexInfo[] ListSchemaInfos(string A_0, string A_1)
		{
			mcv catalogFilter = mcv.ib(A_0, "CatalogName", true);
			mcv schemaFilter = mcv.ib(A_1, "SchemaName", true);
			string catalog = (catalogFilter.g == 1) ? catalogFilter.A : null;
			string schema = (schemaFilter.g == 1) ? schemaFilter.A : null;
			DataTypeEntry[] array = null;
			mDs result = new mDs();
			bool flag = GetOptionBool((ConnectionOption)145, false);
			bool aR = GetOptionBool((ConnectionOption)146, false);
			if (catalog == null)
			{
				if (flag)
				{
					if (!StringUtil.wF(GetOptionString(GetOptionText((ConnectionOption)23))))
					{
						catalog = GetOptionString(GetOptionText((ConnectionOption)23));
					}
					else if (!StringUtil.wF(GetOptionString("catalog")))
					{
						catalog = GetOptionString("catalog");
					}
				}
				else
				{
					catalog = GetCatalogName();
				}
			}
			if (schema == null)
			{
				if (aR)
				{
					if (!StringUtil.wF(GetOptionString(GetOptionText((ConnectionOption)117))))
					{
						schema = GetOptionString(GetOptionText((ConnectionOption)117));
					}
					else if (!StringUtil.wF(GetOptionString("schema")))
					{
						schema = GetOptionString("schema");
					}
				}
				else
				{
					schema = GetSchemaName();
				}
			}
			try
			{
				// With both options on and no schema known, each catalog's schemas are listed;
				// with a schema known, it is paired with every catalog.
				if (flag && aR)
				{
					if (catalog != null)
					{
						array = new DataTypeEntry[1]
						{
							new DataTypeEntry(catalog, null)
						};
					}
					else
					{
						array = GetCatalogs();
					}
					if (array != null && array.Length > 0)
					{
						if (schema == null)
						{
							DataTypeEntry[] array3 = array;
							foreach (DataTypeEntry entry in array3)
							{
								IIndexInfo[] array4 = GetSchemas(entry.F());
								if (array4 != null)
								{
									IIndexInfo[] array5 = array4;
									foreach (IIndexInfo info in array5)
									{
										result.Q(info);
									}
								}
							}
						}
						else
						{
							DataTypeEntry[] array6 = array;
							foreach (DataTypeEntry entry2 in array6)
							{
								result.Q(new IIndexInfo(entry2.F(), schema, null));
							}
						}
					}
				}
				else if (flag)
				{
					if (catalog == null)
					{
						array = GetCatalogs();
						int i = 0;
						while (array != null && i < array.Length)
						{
							result.Q(new IIndexInfo(array[i].F(), schema, null));
							i++;
						}
					}
					else
					{
						result.Q(new IIndexInfo(catalog, schema, null));
					}
				}
				else if (aR)
				{
					if (schema == null)
					{
						IIndexInfo[] array7 = GetSchemas(null);
						if (array7 != null)
						{
							IIndexInfo[] array8 = array7;
							foreach (IIndexInfo info2 in array8)
							{
								result.Q(info2);
							}
						}
					}
					else
					{
						result.Q(new IIndexInfo(catalog, schema, null));
					}
				}
				else
				{
					result.Q(new IIndexInfo(catalog, schema, null));
				}
				if (!connectionOptions.UsesRealDb() && !StringUtil.wF(GetUserViewsPath()))
				{
					muX viewLoader = new muX(this, null);
					if (GetOptionValue("UserDefinedViewsStore") != null)
					{
						object obj = GetOptionValue("UserDefinedViewsStore");
						viewLoader.V((muD)new ViewNameLoader(this, obj));
					}
					viewLoader.V((muD)muO.sr(this, GetUserViewsPath()));
					if (viewLoader.W())
					{
						IIndexInfo[] array9 = viewLoader.V();
						foreach (IIndexInfo info3 in array9)
						{
							result.Q(info3);
						}
					}
				}
				if (schema == null)
				{
					ItemList<mcv> filters = new ItemList<mcv>();
					if (catalogFilter.g != 0)
					{
						filters.Add(catalogFilter);
					}
					if (schemaFilter.g != 0)
					{
						filters.Add(schemaFilter);
					}
					if (filters.CountItems() > 0)
					{
						result.j(filters);
					}
				}
			}
			catch (Exception ex)
			{
				throw new CdcException("ConnectionException", ExceptionFormatter.k(ex), ex);
			}
			return result.g();
		}

		/// <summary>
		/// Creates the cache on demand, so metadata calls work before Open, using layer keys
		/// computed at that time.
		/// </summary>
		private IExecutionSource GetMetadataExecutor()
		{
			if (executorCache == null)
			{
				executorCache = new ExecutorCache(this);
			}
			return executorCache.GetExecutorFor(executorCache.MetadataKey);
		}

		private IExecutionSource GetRawExecutor()
		{
			if (executorCache == null)
			{
				executorCache = new ExecutorCache(this);
			}
			return executorCache.GetExecutorFor(executorCache.RawKey);
		}

		private IColumnInfo[] GetKeyColumns(string A_0, string A_1, string A_2)
		{
			ColumnMetadataCollection columns = QueryColumnsWithOptions(A_0, A_1, A_2, true);
			ColumnMetadataCollection keys = new ColumnMetadataCollection();
			IColumnInfo[] array = columns.GetAllColumns();
			foreach (IColumnInfo column in array)
			{
				if (column.Xy())
				{
					keys.Q(column);
				}
			}
			return keys.GetAllColumns();
		}

		/// <summary>
		/// Parses the reference text of every column with one shared context; a table with no
		/// references returns MetaHelper.ekp.
		/// </summary>
		private IForeignKeyInfo[] GetReferenceKeys(string A_0, string A_1, string A_2)
		{
			ColumnMetadataCollection columns = QueryColumnsWithOptions(A_0, A_1, A_2, true);
			miG keys = null;
			ConnectionContext3 context = new ConnectionContext3();
			for (int num = 0; num < columns.g(); num++)
			{
				IColumnInfo column = columns.GetColumn(num);
				if (!StringUtil.wF(column.Xh()))
				{
					if (keys == null)
					{
						keys = new miG();
					}
					keys.W(DbUtilities.ParseReferences(column, context));
				}
			}
			return keys?.g() ?? MetaHelper.ekp;
		}

		/// <summary>
		/// True when any of the eight cache flags is set, which adds the cache layer to the
		/// metadata key.
		/// </summary>
		private static bool HasCacheFlags(ColumnFlags A_0)
		{
			return A_0.IsPrimary || A_0.IsTemporary || A_0.IsExcluded || A_0.IsGrouped || A_0.IsUnique || A_0.IsNullable || A_0.IsSorted || A_0.IsEnabled;
		}

		private global::ICommandFactory GetCommandFactory()
		{
			if (commandFactory == null)
			{
				commandFactory = new global::ICommandFactory(this, null);
			}
			return commandFactory;
		}

		/// <summary>
		/// Parses runtime values from the flag-8193 connection string; any failure gives a default
		/// instance instead of an error.
		/// </summary>
		public ulA CreateRuntimeInfo()
		{
			try
			{
				return ulA.M(GetConnectionStringMasked(), null, null);
			}
			catch (Exception)
			{
				return new ulA();
			}
		}

		/// <summary>
		/// Rebuilds each column with its position as the new ordinal (0, 1, 2 and so on) and fixed
		/// flag values; a null input gives an empty collection.
		/// </summary>
		private static ColumnMetadataCollection ToPseudoColumns(ColumnMetadataCollection A_0)
		{
			ItemList<IColumnInfo> list = new ItemList<IColumnInfo>();
			if (A_0 != null)
			{
				for (int i = 0; i < A_0.g(); i++)
				{
					IColumnInfo column = A_0.S(i);
					IColumnInfo item = IColumnInfo.R(column, i, column.mw(), column.mK(), column.mc(), column.mq(), column.mf(), column.mu(), column.mm(), 0, column.mr(), column.mv(), column.mG(), false, false, false, true, false, false, false, column.Xs(), null);
					list.Add(item);
				}
			}
			return new ColumnMetadataCollection(list.ToArray());
		}

		/// <summary>
		/// The key is lowercased; a null value removes an existing entry instead of storing null.
		/// </summary>
		private static void SetOrRemove(ConnectionContext3 A_0, string A_1, string A_2)
		{
			string text = A_1.ToLower();
			if (A_2 == null)
			{
				if (A_0.ContainsKey((object)text))
				{
					A_0.Remove(text);
				}
			}
			else
			{
				A_0.R(text, A_2);
			}
		}

		internal static string CreateInstanceId()
		{
			return string.Concat(Interlocked.Increment(ref connectionCounter));
		}

		/// <summary>
		/// A null array gives -1; names are compared with StringUtil.Ay.
		/// </summary>
		private static int IndexOf(string[] A_0, string A_1)
		{
			if (A_0 != null)
			{
				for (int i = 0; i < A_0.Length; i++)
				{
					if (StringUtil.Ay(A_0[i], A_1))
					{
						return i;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Kinds 2, 3, 4 and 6 are applied after fetching; kind 1 values are sent to the executor,
		/// and kind 0 is never added to a filter list.
		/// </summary>
		private static bool IsPostFilter(mcv A_0)
		{
			return A_0.g == 4 || A_0.g == 2 || A_0.g == 3 || A_0.g == 6;
		}

		/// <summary>
		/// Wraps an executor so each metadata call is logged at level 2 before and level 1 after,
		/// with the result count and the elapsed ByteCopy.R difference. Errors are logged and
		/// rethrown unchanged. Results are rebuilt only where ReturnCatalog, ReturnSchema or
		/// UpperCaseIdentifiers require it.
		/// </summary>
		internal sealed class SchemaQueryExecutor : ForwardingBase, GvD
		{
			private DataConnection owner;

			public SchemaQueryExecutor(IExecutionSource A_0, DataConnection A_1)
				: base(A_1, A_0)
			{
				owner = A_1;
			}

			/// <summary>
			/// With ReturnCatalog off, a non-null catalog list becomes empty.
			/// </summary>
			public override DataTypeEntry[] GetDatabases()
			{
				owner.WriteLog(MessageFormatter.F("Executing catalog query", new object[0]), 2, "META", "Schema");
				long start = ByteCopy.R();
				DataTypeEntry[] result;
				try
				{
					result = GetInnerLayer().GetDatabases();
					if (result != null)
					{
						owner.settings.LoadSettings(owner);
						ConnectionSettings current = owner.settings;
						if (!current.ReturnCatalog)
						{
							result = new DataTypeEntry[0];
						}
					}
					long end = ByteCopy.R();
					owner.WriteLog(StringUtil.wn("{0}{1}{2}", new string[3]
					{
						MessageFormatter.F("Executed  catalog query", new object[0]),
						" ",
						MessageFormatter.F("Success: {0} results ({1} ms)", new object[2]
						{
							(result == null) ? 0 : result.Length,
							end - start
						})
					}), 1, "META", "Schema");
				}
				catch (Exception ex)
				{
					owner.WriteLog(StringUtil.wn("{0}{1}{2}", new string[3]
					{
						MessageFormatter.F("Executed  catalog query", new object[0]),
						" ",
						MessageFormatter.F("Error: {0}", new object[1]
						{
							StringUtil.jE(ex)
						})
					}), 1, "META", "Schema");
					throw;
				}
				return result;
			}

			public override IIndexInfo[] GetTables(string A_0)
			{
				string label = (A_0 == null) ? "<NULL>" : A_0;
				owner.WriteLog(MessageFormatter.F("Executing schema query: [{0}]", new object[1]
				{
					label
				}), 2, "META", "Schema");
				long start = ByteCopy.R();
				IIndexInfo[] result;
				try
				{
					result = GetInnerLayer().GetTables(A_0);
					if (result != null)
					{
						ConnectionSettings current = owner.GetSettings();
						// Entries are rebuilt through IIndexInfo.O only when a name was nulled or
						// uppercased; otherwise the original object is kept.
						if (current.UpperCaseIdentifiers || !current.ReturnCatalog || !current.ReturnSchema)
						{
							IIndexInfo[] converted = new IIndexInfo[result.Length];
							for (int i = 0; i < result.Length; i++)
							{
								IIndexInfo info = result[i];
								string catalog = info.R();
								string schema = info.p();
								bool changed = false;
								if (!current.ReturnCatalog && catalog != null)
								{
									catalog = null;
									changed = true;
								}
								if (!current.ReturnSchema && schema != null)
								{
									schema = null;
									changed = true;
								}
								if (current.UpperCaseIdentifiers)
								{
									catalog = StringUtil.mY(catalog);
									schema = StringUtil.mY(schema);
									changed = true;
								}
								if (changed)
								{
									converted[i] = IIndexInfo.O(info, catalog, schema);
								}
								else
								{
									converted[i] = info;
								}
							}
							result = converted;
						}
					}
					long end = ByteCopy.R();
					owner.WriteLog(StringUtil.wn("{0}{1}{2}", new string[3]
					{
						MessageFormatter.F("Executed  schema query: [{0}]", new object[1]
						{
							label
						}),
						" ",
						MessageFormatter.F("Success: {0} results ({1} ms)", new object[2]
						{
							(result == null) ? 0 : result.Length,
							end - start
						})
					}), 1, "META", "Schema");
				}
				catch (Exception ex)
				{
					owner.WriteLog(StringUtil.wn("{0}{1}{2}", new string[3]
					{
						MessageFormatter.F("Executed  schema query: [{0}]", new object[1]
						{
							label
						}),
						" ",
						MessageFormatter.F("Error: {0}", new object[1]
						{
							StringUtil.jE(ex)
						})
					}), 1, "META", "Schema");
					throw;
				}
				return result;
			}

			/// <summary>
			/// Delegates to ListTablesWithFilters so the Tables and Views options take part.
			/// </summary>
			public override ITableEntry[] GetIndexes(string A_0, string A_1, string A_2, string[] A_3)
			{
				string label = (A_2 == null) ? "<NULL>" : A_2;
				owner.WriteLog(MessageFormatter.F("Executing table schema query: [{0}]", new object[1]
				{
					label
				}), 2, "META", "Schema");
				long start = ByteCopy.R();
				ITableEntry[] result;
				try
				{
					result = ListTablesWithFilters(A_0, A_1, A_2, A_3);
					long end = ByteCopy.R();
					owner.WriteLog(StringUtil.wn("{0}{1}{2}", new string[3]
					{
						MessageFormatter.F("Executed  table schema query: Table: [{0}]", new object[1]
						{
							label
						}),
						" ",
						MessageFormatter.F("Success: {0} results ({1} ms)", new object[2]
						{
							(result == null) ? 0 : result.Length,
							end - start
						})
					}), 1, "META", "Schema");
				}
				catch (Exception ex)
				{
					owner.WriteLog(StringUtil.wn("{0}{1}{2}", new string[3]
					{
						MessageFormatter.F("Executed  table schema query: Table: [{0}]", new object[1]
						{
							label
						}),
						" ",
						MessageFormatter.F("Error: {0}", new object[1]
						{
							StringUtil.jE(ex)
						})
					}), 1, "META", "Schema");
					throw;
				}
				return result;
			}

			/// <summary>
			/// Besides name reshaping, when "Columns" is in option 95, positions are renumbered
			/// from 0 within each table. For example, positions 3 and 5 in T1 followed by 2 in T2
			/// become 0, 1 and 0.
			/// </summary>
			public override IColumnInfo[] GetProcedures(string A_0, string A_1, string A_2, string A_3)
			{
				string label = (A_2 == null) ? "<NULL>" : A_2;
				owner.WriteLog(MessageFormatter.F("Executing column schema query: [{0}]", new object[1]
				{
					label
				}), 2, "META", "Schema");
				long start = ByteCopy.R();
				IColumnInfo[] result;
				try
				{
					result = GetInnerLayer().GetProcedures(A_0, A_1, A_2, A_3);
					ConnectionSettings current = owner.GetSettings();
					bool restricted = IndexOf((string[])owner.GetRawSetting((ConnectionOption)95), "Columns") > -1;
					if (result != null && (current.UpperCaseIdentifiers || !current.ReturnCatalog || !current.ReturnSchema || restricted))
					{
						int ordinal = 0;
						for (int i = 0; i < result.Length; i++)
						{
							IColumnInfo column = result[i];
							string catalog = column.mw();
							string schema = column.mK();
							string table = column.mc();
							string name = column.mf();
							int position = column.mJ();
							bool changed = false;
							if (!current.ReturnCatalog && catalog != null)
							{
								catalog = null;
								changed = true;
							}
							if (!current.ReturnSchema && schema != null)
							{
								schema = null;
								changed = true;
							}
							if (current.UpperCaseIdentifiers)
							{
								catalog = StringUtil.mY(catalog);
								schema = StringUtil.mY(schema);
								table = StringUtil.mY(table);
								name = StringUtil.mY(name);
								changed = true;
							}
							if (restricted)
							{
								if (i > 0)
								{
									IColumnInfo previous = result[i - 1];
									if (!(StringUtil.Ay(table, previous.mc()) && StringUtil.Ay(schema, previous.mK()) && StringUtil.Ay(catalog, previous.mw())))
									{
										ordinal = 0;
									}
								}
								if (position != ordinal)
								{
									position = ordinal;
									changed = true;
								}
								ordinal++;
							}
							if (changed)
							{
								result[i] = IColumnInfo.R(column, position, catalog, schema, table, table, name, name, column.mm(), column.mX(), column.mr(), column.mv(), column.mG(), column.mN(), column.mZ(), column.Xa(), column.XE(), column.Xl(), column.Xy(), column.Xi(), column.Xs(), column.Xh());
							}
						}
					}
					long end = ByteCopy.R();
					owner.WriteLog(StringUtil.wn("{0}{1}{2}", new string[3]
					{
						MessageFormatter.F("Executed  column schema query: [{0}]", new object[1]
						{
							label
						}),
						" ",
						MessageFormatter.F("Success: {0} results ({1} ms)", new object[2]
						{
							(result == null) ? 0 : result.Length,
							end - start
						})
					}), 1, "META", "Schema");
				}
				catch (Exception ex)
				{
					owner.WriteLog(StringUtil.wn("{0}{1}{2}", new string[3]
					{
						MessageFormatter.F("Executed  column schema query: [{0}]", new object[1]
						{
							label
						}),
						" ",
						MessageFormatter.F("Error: {0}", new object[1]
						{
							StringUtil.jE(ex)
						})
					}), 1, "META", "Schema");
					throw;
				}
				return result;
			}

			public override IProcedureInfo[] GetTriggers(string A_0, string A_1, string A_2)
			{
				string label = (A_2 == null) ? "<NULL>" : A_2;
				owner.WriteLog(MessageFormatter.F("Executing procedure schema query: [{0}]", new object[1]
				{
					label
				}), 2, "META", "Schema");
				long start = ByteCopy.R();
				IProcedureInfo[] result;
				try
				{
					result = GetInnerLayer().GetTriggers(A_0, A_1, A_2);
					if (result != null)
					{
						ConnectionSettings current = owner.GetSettings();
						if (current.UpperCaseIdentifiers || !current.ReturnCatalog || !current.ReturnSchema)
						{
							int count = result.Length;
							for (int i = 0; i < count; i++)
							{
								IProcedureInfo procedure = result[i];
								string catalog = procedure.Q();
								string schema = procedure.A();
								string name = procedure.e();
								bool changed = false;
								if (!current.ReturnCatalog && catalog != null)
								{
									catalog = null;
									changed = true;
								}
								if (!current.ReturnSchema && schema != null)
								{
									schema = null;
									changed = true;
								}
								if (current.UpperCaseIdentifiers)
								{
									catalog = StringUtil.mY(catalog);
									schema = StringUtil.mY(schema);
									name = StringUtil.mY(name);
									changed = true;
								}
								if (changed)
								{
									result[i] = IProcedureInfo.U(procedure, catalog, schema, name, procedure.j(), procedure.O(), procedure.B());
								}
							}
						}
					}
					long end = ByteCopy.R();
					owner.WriteLog(StringUtil.wn("{0}{1}{2}", new string[3]
					{
						MessageFormatter.F("Executed  procedure schema query: [{0}]", new object[1]
						{
							label
						}),
						" ",
						MessageFormatter.F("Success: {0} results ({1} ms)", new object[2]
						{
							(result == null) ? 0 : result.Length,
							end - start
						})
					}), 1, "META", "Schema");
				}
				catch (Exception ex)
				{
					owner.WriteLog(StringUtil.wn("{0}{1}{2}", new string[3]
					{
						MessageFormatter.F("Executed  procedure schema query: [{0}]", new object[1]
						{
							label
						}),
						" ",
						MessageFormatter.F("Error: {0}", new object[1]
						{
							StringUtil.jE(ex)
						})
					}), 1, "META", "Schema");
					throw;
				}
				return result;
			}

			public override IProcedureParameter[] GetSequences(string A_0, string A_1, string A_2)
			{
				string label = (A_2 == null) ? "<NULL>" : A_2;
				owner.WriteLog(MessageFormatter.F("Executing procedure parameters schema query: [{0}]", new object[1]
				{
					label
				}), 2, "META", "Schema");
				long start = ByteCopy.R();
				IProcedureParameter[] result;
				try
				{
					result = GetInnerLayer().GetSequences(A_0, A_1, A_2);
					if (result != null)
					{
						ConnectionSettings current = owner.GetSettings();
						if (current.UpperCaseIdentifiers || !current.ReturnCatalog || !current.ReturnSchema)
						{
							for (int i = 0; i < result.Length; i++)
							{
								IProcedureParameter parameter = result[i];
								string catalog = parameter.C();
								string schema = parameter.e();
								string procedure = parameter.T();
								string name = parameter.d();
								bool changed = false;
								if (!current.ReturnCatalog && catalog != null)
								{
									catalog = null;
									changed = true;
								}
								if (!current.ReturnSchema && schema != null)
								{
									schema = null;
									changed = true;
								}
								if (current.UpperCaseIdentifiers)
								{
									catalog = StringUtil.mY(catalog);
									schema = StringUtil.mY(schema);
									procedure = StringUtil.mY(procedure);
									name = StringUtil.mY(name);
									changed = true;
								}
								if (changed)
								{
									result[i] = IProcedureParameter.x(parameter, parameter.U(), parameter.x(), catalog, schema, procedure, name, parameter.W(), parameter.H(), parameter.S(), parameter.B(), parameter.g(), parameter.k(), parameter.z(), parameter.xU(), parameter.xx());
								}
							}
						}
					}
					long end = ByteCopy.R();
					owner.WriteLog(StringUtil.wn("{0}{1}{2}", new string[3]
					{
						MessageFormatter.F("Executed  procedure parameters schema query: [{0}]", new object[1]
						{
							label
						}),
						" ",
						MessageFormatter.F("Success: {0} results ({1} ms)", new object[2]
						{
							(result == null) ? 0 : result.Length,
							end - start
						})
					}), 1, "META", "Schema");
				}
				catch (Exception ex)
				{
					owner.WriteLog(StringUtil.wn("{0}{1}{2}", new string[3]
					{
						MessageFormatter.F("Executed  procedure parameters schema query: [{0}]", new object[1]
						{
							label
						}),
						" ",
						MessageFormatter.F("Error: {0}", new object[1]
						{
							StringUtil.jE(ex)
						})
					}), 1, "META", "Schema");
					throw;
				}
				return result;
			}

			/// <summary>
			/// An UnsupportedException is logged as a level 2 warning instead of an error and then
			/// rethrown.
			/// </summary>
			public override IIndexEntry[] GetViews(string A_0, string A_1, string A_2)
			{
				string label = (A_2 == null) ? "<NULL>" : A_2;
				owner.WriteLog(MessageFormatter.F("Executing indexes schema query: [{0}]", new object[1]
				{
					label
				}), 2, "META", "Schema");
				long start = ByteCopy.R();
				IIndexEntry[] result;
				try
				{
					result = GetInnerLayer().GetViews(A_0, A_1, A_2);
					if (result != null)
					{
						ConnectionSettings current = owner.GetSettings();
						if (current.UpperCaseIdentifiers || !current.ReturnCatalog || !current.ReturnSchema)
						{
							for (int i = 0; i < result.Length; i++)
							{
								IIndexEntry index = result[i];
								string catalog = index.U();
								string schema = index.x();
								string table = index.C();
								string indexName = index.T();
								string column = index.e();
								bool changed = false;
								if (!current.ReturnCatalog && catalog != null)
								{
									catalog = null;
									changed = true;
								}
								if (!current.ReturnSchema && schema != null)
								{
									schema = null;
									changed = true;
								}
								if (current.UpperCaseIdentifiers)
								{
									catalog = StringUtil.mY(catalog);
									schema = StringUtil.mY(schema);
									table = StringUtil.mY(table);
									indexName = StringUtil.mY(indexName);
									column = StringUtil.mY(column);
									changed = true;
								}
								if (changed)
								{
									result[i] = IIndexEntry.O(index, catalog, schema, table, column, indexName, index.H(), index.S(), index.d(), index.W(), index.B());
								}
							}
						}
					}
					long end = ByteCopy.R();
					owner.WriteLog(StringUtil.wn("{0}{1}{2}", new string[3]
					{
						MessageFormatter.F("Executed  indexes schema query: [{0}]", new object[1]
						{
							label
						}),
						" ",
						MessageFormatter.F("Success: {0} results ({1} ms)", new object[2]
						{
							(result == null) ? 0 : result.Length,
							end - start
						})
					}), 1, "META", "Schema");
				}
				catch (UnsupportedException ex)
				{
					owner.WriteInfoLog(StringUtil.wn("{0}{1}{2}", new string[3]
					{
						MessageFormatter.F("Executed  indexes schema query: [{0}]", new object[1]
						{
							label
						}),
						" ",
						MessageFormatter.F("Warning: {0}", new object[1]
						{
							StringUtil.jE(ex)
						})
					}), 2);
					throw;
				}
				catch (Exception ex2)
				{
					owner.WriteLog(StringUtil.wn("{0}{1}{2}", new string[3]
					{
						MessageFormatter.F("Executed  indexes schema query: [{0}]", new object[1]
						{
							label
						}),
						" ",
						MessageFormatter.F("Error: {0}", new object[1]
						{
							StringUtil.jE(ex2)
						})
					}), 1, "META", "Schema");
					throw;
				}
				return result;
			}

			/// <summary>
			/// These three calls pass through only when the inner layer implements GvD; otherwise
			/// they return null or do nothing.
			/// </summary>
			public DataReader GetSchemaHandler(string A_0)
			{
				if (innerLayer is GvD)
				{
					return ((GvD)innerLayer).GetSchemaHandler(A_0);
				}
				return null;
			}

			public DataReader OpenSchemaHandler(string A_0)
			{
				if (innerLayer is GvD)
				{
					return ((GvD)innerLayer).OpenSchemaHandler(A_0);
				}
				return null;
			}

			public void CloseSchemaHandler(string A_0)
			{
				if (innerLayer is GvD)
				{
					((GvD)innerLayer).CloseSchemaHandler(A_0);
				}
			}

			/// <summary>
			/// Passes straight through with no logging or reshaping.
			/// </summary>
			public override IForeignKeyInfo[] GetStatistics(string A_0, string A_1, string A_2, int A_3)
			{
				return GetInnerLayer().GetStatistics(A_0, A_1, A_2, A_3);
			}

			/// <summary>
			/// The Tables and Views options limit the listing. With no type list both apply;
			/// otherwise each applies only when "TABLE" or "VIEW" was requested. With neither
			/// configured, the inner layer is asked directly. When ReturnViewsAsTables is on and
			/// only "TABLE" was requested, views are listed recursively and appended with type
			/// "TABLE".
			/// </summary>
			private ITableEntry[] ListTablesWithFilters(string A_0, string A_1, string A_2, string[] A_3)
			{
				owner.settings.LoadSettings(owner);
				ConnectionSettings current = owner.settings;
				string tables = null;
				string views = null;
				if (A_3 == null)
				{
					tables = current.Tables;
					views = current.Views;
				}
				else
				{
					if (StringUtil.AH(A_3, "TABLE"))
					{
						tables = current.Tables;
					}
					if (StringUtil.AH(A_3, "VIEW"))
					{
						views = current.Views;
					}
				}
				TableList result = new TableList();
				IExecutionSource inner = GetInnerLayer();
				if (!StringUtil.wF(tables) || !StringUtil.wF(views))
				{
					if (!StringUtil.wF(tables))
					{
						TableList all = new TableList(inner.GetIndexes(A_0, A_1, A_2, owner.GetMetadataProvider().GetTableTypes()));
						TableList configured = new TableList();
						// A "*" entry includes every fetched entry through result.d before the
						// configured names are merged.
						bool wildcard = AddConfiguredTables(tables, configured, true, A_0, A_1);
						if (wildcard)
						{
							result.d((ComparerBase<ITableEntry>)all);
						}
						MergeConfigured(result, all, configured, wildcard);
					}
					if (!StringUtil.wF(views))
					{
						TableList all2 = new TableList(inner.GetIndexes(A_0, A_1, A_2, owner.GetMetadataProvider().GetViewTypes()));
						TableList configured2 = new TableList();
						bool wildcard2 = AddConfiguredTables(views, configured2, false, A_0, A_1);
						if (wildcard2)
						{
							result.d((ComparerBase<ITableEntry>)all2);
						}
						MergeConfigured(result, all2, configured2, wildcard2);
					}
				}
				else
				{
					result.W(inner.GetIndexes(A_0, A_1, A_2, A_3));
				}
				if (current.UpperCaseIdentifiers || !current.ReturnCatalog || !current.ReturnSchema || current.ReturnViewsAsTables)
				{
					int count = result.g();
					for (int i = 0; i < count; i++)
					{
						ITableEntry entry = result.S(i);
						string catalog = entry.M();
						string schema = entry.V();
						string table = entry.W();
						string type = entry.B();
						bool changed = false;
						if (!current.ReturnCatalog && catalog != null)
						{
							catalog = null;
							changed = true;
						}
						if (!current.ReturnSchema && schema != null)
						{
							schema = null;
							changed = true;
						}
						if (current.UpperCaseIdentifiers)
						{
							catalog = StringUtil.mY(catalog);
							schema = StringUtil.mY(schema);
							table = StringUtil.mY(table);
							changed = true;
						}
						if (current.ReturnViewsAsTables && StringUtil.AH(owner.GetMetadataProvider().GetViewTypes(), type))
						{
							type = "TABLE";
							changed = true;
						}
						if (changed)
						{
							result.M(i, ITableEntry.w(entry, catalog, schema, table, type, entry.n(), entry.S(), entry.U()));
						}
					}
				}
				if (current.ReturnViewsAsTables && A_3 != null && A_3.Length == 1 && StringUtil.Ay("TABLE", A_3[0]))
				{
					result.W(ListTablesWithFilters(A_0, A_1, A_2, owner.GetMetadataProvider().GetViewTypes()));
				}
				return result.ToTableArray();
			}

			/// <summary>
			/// Configured names found in the fetched list are added as fetched entries unless the
			/// wildcard already added them; names not found are added as configured. For example,
			/// "Orders,Missing" against fetched [Orders, Items] adds Orders as fetched and Missing
			/// as configured.
			/// </summary>
			private static void MergeConfigured(TableList A_0, TableList A_1, TableList A_2, bool A_3)
			{
				ColumnEnumerator<ITableEntry> enumerator = A_2.B().CreateEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						ITableEntry entry = enumerator.Current;
						int index = A_1.IndexOfTable(entry.M(), entry.V(), entry.W());
						if (index > -1)
						{
							if (!A_3)
							{
								A_0.Q(A_1.S(index));
							}
						}
						else
						{
							A_0.Q(entry);
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}

			/// <summary>
			/// Splits the option on commas; "*" only sets the wildcard flag. With option 147, the
			/// parsed schema part moves into the catalog slot when catalogs are supported, or the
			/// catalog is dropped when only schemas are. A name whose qualifier differs from the
			/// active filter is skipped; missing parts take the filter values.
			/// </summary>
			private bool AddConfiguredTables(string A_0, TableList A_1, bool A_2, string A_3, string A_4)
			{
				if (StringUtil.wF(A_0))
				{
					return false;
				}
				bool flatten = owner.GetOptionBool((ConnectionOption)147, false);
				bool hasCatalog = owner.GetOptionBool((ConnectionOption)145, false);
				bool hasSchema = owner.GetOptionBool((ConnectionOption)146, false);
				string defaultCatalog = owner.GetCatalogName();
				string defaultSchema = owner.GetSchemaName();
				string catalogFilter = (hasCatalog && !StringUtil.wF(A_3)) ? A_3 : defaultCatalog;
				string schemaFilter = (hasSchema && !StringUtil.wF(A_4)) ? A_4 : defaultSchema;
				bool wildcard = false;
				string[] names = StringUtil.Y(A_0, true, ',', true, true);
				foreach (string name in names)
				{
					if (name.Equals("*"))
					{
						wildcard = true;
						continue;
					}
					TableInfo table = SqlParser.F(new SqlText(name));
					string catalog = table.I();
					string schema = table.V();
					if (flatten && hasCatalog)
					{
						catalog = schema;
						schema = null;
					}
					else if (flatten && hasSchema)
					{
						catalog = null;
					}
					// When catalogs are supported, each name must carry a catalog unless the
					// connection has one; the schema check below follows the same rule.
					if (hasCatalog && StringUtil.wF(catalog) && StringUtil.wF(owner.GetCatalogName()))
					{
						throw new mmu("Core", "The catalog needs to be specified in the TABLE or VIEW property.", null);
					}
					if (hasSchema && StringUtil.wF(schema) && StringUtil.wF(owner.GetSchemaName()))
					{
						throw new mmu("Core", "The schema needs to be specified in the TABLE or VIEW property.", null);
					}
					if ((catalog != null && !StringUtil.wF(catalogFilter) && !StringUtil.Ay(catalog, catalogFilter)) || (schema != null && !StringUtil.wF(schemaFilter) && !StringUtil.Ay(schema, schemaFilter)))
					{
						continue;
					}
					catalog = (catalog == null) ? catalogFilter : catalog;
					schema = (schema == null) ? schemaFilter : schema;
					string tableName = owner.settings.UpperCaseIdentifiers ? StringUtil.mY(table.A()) : table.A();
					A_1.Q(new ITableEntry(catalog, schema, tableName, A_2 ? "TABLE" : "VIEW", null, null, false, null));
				}
				return wildcard;
			}
		}

		/// <summary>
		/// Caches layered executors by a bitmask key: 2 logging, 4 metadata cache, 8 type filter,
		/// 16 user views. For example, with option 91 and a views path set the raw key is 26, and
		/// the metadata key becomes 30 when cache flags apply. Layers wrap in that order, so views
		/// end up outermost.
		/// </summary>
		internal sealed class ExecutorCache
		{
			public readonly long RawKey;

			public readonly long MetadataKey;

			private DataConnection connection;

			private SyncHashtable<long, IExecutionSource> executors = new SyncHashtable<long, IExecutionSource>();

			private static long SchemaLayer = 2L;

			private static long CacheLayer = 4L;

			private static long FilterLayer = 8L;

			private static long ViewsLayer = 16L;

			public ExecutorCache(DataConnection A_0)
			{
				connection = A_0;
				RawKey = ComputeRawKey();
				MetadataKey = ComputeMetadataKey();
			}

			/// <summary>
			/// Double-checked locking on the table: the unlocked read serves existing executors,
			/// and the locked second read makes sure only one executor is built per key.
			/// </summary>
			public IExecutionSource GetExecutorFor(long A_0)
			{
				IExecutionSource source = executors.Get(A_0);
				if (source == null)
				{
					lock (executors)
					{
						source = executors.Get(A_0);
						if (source == null)
						{
							source = CreateExecutor(A_0);
							executors.Put(A_0, source);
						}
					}
				}
				return source;
			}

			/// <summary>
			/// Releases the connection of each releasable executor and empties the table under the
			/// same lock that creation uses.
			/// </summary>
			public void ReleaseExecutors()
			{
				lock (executors)
				{
					KeyEnumerator keys = executors.GetKeySnapshot();
					while (keys.NN())
					{
						long key = (long)keys.NP();
						IExecutionSource source = executors.Get(key);
						if (source is IReleasable)
						{
							((IReleasable)source).ReleaseConnection();
						}
						executors.Remove(key);
					}
				}
			}

			private IExecutionSource CreateExecutor(long A_0)
			{
				// Every layered executor wraps the connection's shared base executor.
				IExecutionSource source = connection.GetExecutor();
				if ((A_0 & SchemaLayer) > 0L)
				{
					source = new SchemaQueryExecutor(source, connection);
				}
				if ((A_0 & CacheLayer) > 0L)
				{
					source = new MetadataCacheContext(connection, source);
					try
					{
						// The cache layer's Rollback runs right away; a failure is logged and
						// rethrown as a plain Exception.
						source.Rollback();
					}
					catch (Exception ex)
					{
						string message = StringUtil.jE(ex);
						connection.WriteLog(message, 1, "META", "Schema");
						throw new Exception(message, ex);
					}
				}
				if ((A_0 & FilterLayer) > 0L)
				{
					source = new FilteredMetadataProvider(connection, source, CreateTableTypeProvider());
				}
				if ((A_0 & ViewsLayer) > 0L)
				{
					source = new muX(connection, source);
					if (connection.GetOptionValue("UserDefinedViewsStore") != null)
					{
						object obj = connection.GetOptionValue("UserDefinedViewsStore");
						((muX)source).V((muD)new ViewNameLoader(connection, obj));
					}
					((muX)source).V((muD)muO.sr(connection, connection.GetUserViewsPath()));
				}
				return source;
			}

			/// <summary>
			/// Never includes the cache layer, so raw requests always reach the source.
			/// </summary>
			private long ComputeRawKey()
			{
				long key = SchemaLayer;
				Type type = (Type)connection.GetRawSetting((ConnectionOption)91);
				if (type != null)
				{
					key |= FilterLayer;
				}
				if (!StringUtil.wF(connection.GetUserViewsPath()))
				{
					key |= ViewsLayer;
				}
				return key;
			}

			/// <summary>
			/// The cache layer is added only for a non-real database or when ForceMetadataCache is
			/// on, and then only if some cache flag is set.
			/// </summary>
			private long ComputeMetadataKey()
			{
				long key = SchemaLayer;
				if (!connection.connectionOptions.UsesRealDb() || connection.GetBoolOption("ForceMetadataCache", false))
				{
					ColumnFlags flags = MetadataCacheContext.BuildCacheOptions(connection);
					if (HasCacheFlags(flags))
					{
						key |= CacheLayer;
					}
				}
				Type type = (Type)connection.GetRawSetting((ConnectionOption)91);
				if (type != null)
				{
					key |= FilterLayer;
				}
				if (!StringUtil.wF(connection.GetUserViewsPath()))
				{
					key |= ViewsLayer;
				}
				return key;
			}

			/// <summary>
			/// Instantiates the option 91 type and gives it the connection through JZ; no type
			/// gives null.
			/// </summary>
			private mAt CreateTableTypeProvider()
			{
				Type type = (Type)connection.GetRawSetting((ConnectionOption)91);
				mAt provider = (type == null) ? null : ((mAt)Activator.CreateInstance(type));
				if (type != null)
				{
					provider.JZ(connection);
				}
				return provider;
			}
		}

		/// <summary>
		/// Caches option reads. LoadSettings fills every field once under a double-checked lock;
		/// ResetSettings only marks the cache stale, and the next load reads every option again.
		/// Nullable fields stay null when the option is missing or does not parse.
		/// </summary>
		protected internal sealed class ConnectionSettings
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

			public int? Verbosity;

			public int? MaxPrecision;

			public int? MaxKeyColumnSize;

			public bool? Offline;

			public bool? QueryPassthrough;

			public bool? DisableTelemetry;

			public bool ReturnCatalog;

			public bool ReturnSchema;

			public bool ReturnViewsAsTables;

			public string BrowsableSchemas;

			public string Tables;

			public string Views;

			public bool UpperCaseIdentifiers;

			public bool ConvertDateTimeToGmt;

			private bool loaded;

			public ConnectionSettings()
			{
				loaded = false;
			}

			public void LoadSettings(DataConnection A_0)
			{
				if (loaded)
				{
					return;
				}
				lock (this)
				{
					if (loaded)
					{
						return;
					}
					DefaultColumnSize = ReadInt(A_0, "defaultcolumnsize");
					DefaultDecimalPrecision = ReadInt(A_0, "defaultdecimalprecision");
					DefaultDecimalScale = ReadInt(A_0, "defaultdecimalscale");
					DefaultTimestampScale = ReadInt(A_0, "defaulttimestampscale");
					BooleanColumnSize = ReadInt(A_0, "booleancolumnsize");
					DateTimeColumnSize = ReadInt(A_0, "datetimecolumnsize");
					DateColumnSize = ReadInt(A_0, "datecolumnsize");
					TimeColumnSize = ReadInt(A_0, "timecolumnsize");
					LogFile = ReadLogFile(A_0);
					LogModules = ReadLogModules(A_0);
					Verbosity = ReadVerbosity(A_0);
					MaxPrecision = ReadInt(A_0, "maxprecision");
					MaxKeyColumnSize = ReadInt(A_0, "MaxKeyColumnSize");
					Offline = ReadBool(A_0, "offline");
					// The passthrough option name comes from registry option 96, defaulting to
					// "QueryPassthrough".
					QueryPassthrough = ReadBool(A_0, OperationRegistry.OptionMap.T((ConnectionOption)96, "QueryPassthrough"));
					DisableTelemetry = ReadBool(A_0, "DisableTelemetry");
					// When the option is unset, an environment variable with the same name
					// decides.
					if (!DisableTelemetry.HasValue)
					{
						DisableTelemetry = ReadEnvironmentBool("DisableTelemetry");
					}
					ReturnCatalog = A_0.GetBoolOption("ReturnCatalog", true);
					ReturnSchema = A_0.GetBoolOption("ReturnSchema", true);
					ReturnViewsAsTables = A_0.GetBoolOption("ReturnViewsAsTables", false);
					BrowsableSchemas = A_0.GetOptionString("BrowsAbleSchemas");
					Tables = A_0.GetOptionString("Tables");
					Views = A_0.GetOptionString("Views");
					UpperCaseIdentifiers = A_0.GetBoolOption("UpperCaseIdentifiers", false);
					ConvertDateTimeToGmt = A_0.GetBoolOption("convertdatetimetogmt", false);
					loaded = true;
				}
			}

			public void ResetSettings()
			{
				loaded = false;
			}

			private string ReadLogModules(DataConnection A_0)
			{
				return A_0.GetOptionString("Logmodules");
			}

			/// <summary>
			/// The EVDEFEN_LOG_FILE environment variable overrides the Logfile option. A relative
			/// path without "://" is resolved against Location or, if that is empty, the current
			/// directory.
			/// </summary>
			private string ReadLogFile(DataConnection A_0)
			{
				string text = DbUtilities.GetEnvironmentOrDefault("EVDEFEN_LOG_FILE", null, null);
				if (StringUtil.wF(text))
				{
					text = A_0.GetOptionString("Logfile");
				}
				if (text != null && text.Length > 0 && !StringUtil.mo(text) && text.IndexOf("://") < 0)
				{
					try
					{
						text = StringUtil.H(A_0.GetWorkingDirectory(), text);
					}
					catch (Exception)
					{
					}
				}
				return text;
			}

			/// <summary>
			/// The EVDEFEN_LOG_VERBOSITY environment variable wins over the Verbosity option. If
			/// that variable does not parse, the option is used.
			/// </summary>
			private int? ReadVerbosity(DataConnection A_0)
			{
				string text = DbUtilities.GetEnvironmentOrDefault("EVDEFEN_LOG_VERBOSITY", null, null);
				if (!StringUtil.wF(text))
				{
					try
					{
						return StringUtil.Aq(text, 0);
					}
					catch (Exception)
					{
					}
				}
				return ReadInt(A_0, "Verbosity");
			}

			/// <summary>
			/// Unlike GetIntOption, a parse failure gives null instead of a default.
			/// </summary>
			private int? ReadInt(DataConnection A_0, string A_1)
			{
				string text = A_0.GetOptionString(A_1);
				if (!StringUtil.wF(text))
				{
					try
					{
						return StringUtil.Aq(text, 0);
					}
					catch (Exception)
					{
					}
				}
				return null;
			}

			/// <summary>
			/// A missing value or one that does not parse gives null.
			/// </summary>
			private bool? ReadBool(DataConnection A_0, string A_1)
			{
				string text = A_0.GetOptionString(A_1);
				if (!StringUtil.wF(text))
				{
					try
					{
						return StringUtil.Ax(text, false);
					}
					catch (Exception)
					{
					}
				}
				return null;
			}

			private bool? ReadEnvironmentBool(string A_0)
			{
				string text = Environment.GetEnvironmentVariable(A_0);
				if (!StringUtil.wF(text))
				{
					try
					{
						return StringUtil.Ax(text, false);
					}
					catch (Exception)
					{
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Service slots filled by LoadServices and read through GetProvider and the typed getters;
		/// any slot may be null.
		/// </summary>
		internal sealed class ProviderServices
		{
			public IResultProvider ResultProvider;

			public NameFormulaSource FormulaSource;

			public ICommandFactory CommandFactory;

			public TableSchema TableSchema;

			public ISplitter Splitter;

			public CacheConfig CacheConfig;

			public SchemaReaderBase SchemaReader;
		}

		/// <summary>
		/// Renders an option table as a connection string. The flag bits are: 1 sorts keys; 256,
		/// 512, 1024, 2048 and 4096 skip underscore, hidden, rtk/oemkey, excluded and
		/// hidden-property keys; 16 and 32 mask secret and password values; 8192 shows non-string
		/// values as hash codes.
		/// </summary>
		internal sealed class ConnectionStringBuilder
		{
			private DataConnection connection;

			private SyncHashtable<string, object> values;

			private ItemList<string> maskedKeys;

			private int flags;

			/// <summary>
			/// Reads the connection's live option table, not a copy.
			/// </summary>
			public ConnectionStringBuilder(DataConnection A_0)
			{
				connection = A_0;
				values = A_0.properties;
			}

			/// <summary>
			/// Renders a given connection string parsed by ParseValues instead of the live table.
			/// </summary>
			public ConnectionStringBuilder(DataConnection A_0, string A_1)
			{
				connection = A_0;
				values = ParseValues(A_1);
			}

			/// <summary>
			/// Used for nested values so they are rendered with the parent's flags.
			/// </summary>
			private ConnectionStringBuilder(DataConnection A_0, SyncHashtable<string, object> A_1, int A_2)
			{
				connection = A_0;
				values = A_1;
				flags = A_2;
			}

			public void SetFlags(int A_0)
			{
				flags = A_0;
			}

			public void AddMaskedKey(string A_0)
			{
				if (maskedKeys == null)
				{
					maskedKeys = new ItemList<string>();
				}
				maskedKeys.Add(A_0);
			}

			public string BuildString()
			{
				mGt builder = new mGt();
				JsonArray keys = new JsonArray();
				KeyEnumerator enumerator = values.GetKeySnapshot();
				while (enumerator.NN())
				{
					keys.Add((object)(string)enumerator.NP());
				}
				if ((flags & 1) > 0)
				{
					keys.Sort();
				}
				// A key matching a registered masked key is appended before the skip checks run,
				// so it is emitted even when a flag would skip it.
				for (int i = 0; i < keys.Y(); i++)
				{
					string key = (string)keys.M(i);
					if (maskedKeys != null)
					{
						ColumnEnumerator<string> masked = maskedKeys.CreateEnumerator();
						try
						{
							while (masked.MoveNext())
							{
								if (StringUtil.Ay(masked.Current, key))
								{
									AppendValue(builder, key);
								}
							}
						}
						finally
						{
							if (masked != null)
							{
								((IDisposable)masked).Dispose();
							}
						}
					}
					if ((flags & 256) > 0 && connection.IsOptionKeyG(key))
					{
						continue;
					}
					if ((flags & 512) > 0 && connection.IsHiddenOption(key))
					{
						continue;
					}
					if ((flags & 1024) > 0 && connection.IsOptionKeyF(key))
					{
						continue;
					}
					if ((flags & 2048) > 0 && connection.IsExcludedOption(key))
					{
						continue;
					}
					if ((flags & 4096) > 0 && connection.IsHiddenProperty(key))
					{
						continue;
					}
					AppendValue(builder, key);
				}
				return builder.d();
			}

			/// <summary>
			/// "connectionobject" is never emitted. A non-string value is dropped unless flag 8192
			/// is set, in which case its hash code is shown.
			/// </summary>
			private void AppendValue(mGt A_0, string A_1)
			{
				if (A_1.Equals("connectionobject"))
				{
					return;
				}
				object obj = values.Get(A_1);
				string text;
				if (obj is string)
				{
					text = (string)obj;
				}
				else
				{
					if ((flags & 8192) <= 0)
					{
						return;
					}
					text = string.Concat(obj.GetHashCode());
				}
				if ((flags & 16) > 0 && connection.IsOptionKeyA(A_1))
				{
					text = "*****";
				}
				if ((flags & 32) > 0 && connection.IsMaskedOption(A_1))
				{
					text = "*****";
				}
				// cacheconnection and other values are themselves connection strings, so they are
				// parsed and rendered again with the same flags; this way their secrets are masked
				// too.
				if (StringUtil.Ay("cacheconnection", A_1) || StringUtil.Ay("other", A_1))
				{
					text = new ConnectionStringBuilder(connection, ParseValues(text), flags).BuildString();
				}
				A_0.e(A_1, text);
			}

			/// <summary>
			/// Each parsed item contributes its SchemaName as key and TableName as value. A parse
			/// error stops parsing and keeps the items read so far.
			/// </summary>
			private SyncHashtable<string, object> ParseValues(string A_0)
			{
				SyncHashtable<string, object> result = new SyncHashtable<string, object>();
				try
				{
					mGB parser = new mGB(A_0);
					QualifiedObjectName item;
					while ((item = parser.U()) != null)
					{
						result.Put(item.SchemaName, item.TableName);
					}
				}
				catch (Exception)
				{
				}
				return result;
			}
		}
	}
}
