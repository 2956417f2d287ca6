/*
 * Implements a connection object that holds a property bag, opens and closes an underlying store
 * connection with logging, and answers catalog, schema, table, view, column, key and procedure
 * metadata requests. Connect calls OpenConnection, logs the outcome, and opens the store chain
 * afterwards only when ConnectOnOpen is true. Every store operation goes through GetStore, which
 * builds the ConnectionCore once through CreateStore and InstantiateStore and keeps it in the
 * Connection field. Metadata methods fill option objects and hand them to the short-named query
 * helpers. Catalog and schema listings add user-defined views from a configured path when the
 * settings do not describe a real database. Property reads also answer the pseudo-keys
 * _userconnection and _defaultlocation.
 */
using System;
using System.Data;
using Archiving;
using System.Text.RegularExpressions;
using System.Drawing.Design;
namespace Archiving
{
  #region EvdeFenConnection
  internal partial class EvdeFenConnection : ConnectionBase2, DbConnection2, IConnectionSource
  {
    /// <summary>
    /// Chains to the string constructor with null, so SetName receives null; Connect then treats
    /// the blank name as "no edition suffix".
    /// </summary>
    public EvdeFenConnection() : this((string)null)
    {
    }
    private static KeyedStore<string, bool> ResultCache;
    protected internal sU Context;
    protected internal ConnectionHandle Handle;
    public int ConnectionIndex = -1;
    /// <summary>
    /// Property bag read by GetRawProperty and GetProperty. The requested key is passed through
    /// StringUtil.li before the lookup, but enumeration in RemoveMatchingProperties and
    /// GetPropertyNamesFiltered sees the stored keys.
    /// </summary>
    protected internal KeyedStore<string, object> properties = new KeyedStore<string, object>();
    protected internal ITypeMapping ConnectionEvents;
    /// <summary>
    /// Created on first use by GetStore and reused by every transaction, autocommit, timeout and
    /// update call.
    /// </summary>
    private ConnectionCore Connection;
    protected internal DataSettings connectionSettings = new DataSettings();
    private StatementContext connectionHandle;
    /// <summary>
    /// A new hex id is generated for each instance when it is constructed.
    /// </summary>
    private string versionTag = UniqueIdGenerator.CreateHexId();
    /// <summary>
    /// Attached as the session value to every log entry that WriteLog enriches; SetLogFileTag
    /// replaces it.
    /// </summary>
    private string logFileTag = "Q-Id";
    /// <summary>
    /// Set in the constructor from lf(). It answers the _userconnection pseudo-property, is passed
    /// to the cache database as userconnectionid, and is stamped on log entries as the node.
    /// </summary>
    private string userConnectionId = null;
    /// <summary>
    /// Read by Disconnect to decide whether teardown runs, by GetConnectionHandle to pick a handle,
    /// by SetCacheDatabase, and passed to NJ and Nx when no catalog or schema override is set.
    /// </summary>
    private bool isOpen = false;
    private ProfileConfig profile = null;
    private MessageSink2 transport = null;
    private ISchemaLister rowFetcher = null;
    private ProfileSettings operationFilter = null;
    internal ValueMode emptyValueMode = ValueMode.v;
    internal ValueMode columnMapper = ValueMode.O;
    private ConnectionLogger Logger;
    private string Label;
    private string cachedLocation;
    private ResultSet Tracer;
    private global::ConnectionState schemaReader;
    private bl cacheDriver;
    private IQueryRewriter handler;
    private MetadataCache Cache;
    private ConnectionSettings Properties;
    private uint allowedOperations;
    private bool suppressErrors = false;
    private CommandCursor metadata;
    private FunctionRegistry commands;
    private DataValue readCache;
    private DataValue writeCache;
    private DataValue emptyCache;
    private CacheBase translator;
    private ServiceRegistry serviceRegistry;
    private ColumnCollection extensionColumns;
    private TableListBase versionProvider;
    private Settings connectionInfo;
    private string applicationName;
    private string databaseName;
    private string extraConnectionString;
    private string catalogOverride;
    private string defaultSchema;
    private string configPath;
    private string[] hiddenProperties;
    /// <summary>
    /// Static, so a factory set through SetDefaultStoreFactory is shared by every instance in the
    /// process.
    /// </summary>
    private static TokenStoreFactory tokenStoreFactory;
    private TokenStore tokenStore;
    /// <summary>
    /// Static and shared across instances; GetLogWriter hands it out only when
    /// usesExternalRefresher is true.
    /// </summary>
    private static RefresherFactory refresherFactory;
    private bool usesExternalRefresher;
    private Session2 session;
    private MetadataStore metadataStore;
    private ConnectionState connectionState;
    private global::ColumnFilter pseudoColumnSet;
    /// <summary>
    /// Matches any run of one or more whitespace characters.
    /// </summary>
    private System.Text.RegularExpressions.Regex keyCleanupPattern = new System.Text.RegularExpressions.Regex("\\s+");
    private IConnectionSource logger;
    private CertificateHelper certificateHelper;
    /// <summary>
    /// Fields are set in order: the user connection id first, then the objects that receive this
    /// (Context, commands), then the settings name and handle. allowedOperations gets every bit
    /// set, and the logger comes from LogFactory.f.
    /// </summary>
    public EvdeFenConnection(string a)
    {
      this.userConnectionId = lf();
      Context = new sU(this);
      this.commands = new FunctionRegistry((ConnectionBase2)this);
      this.metadata = null;
      connectionSettings.SetName(a);
      Handle = new ConnectionHandle();
      this.allowedOperations = uint.MaxValue;
      this.pseudoColumnSet = null;
      this.Logger = LogFactory.f();
      session = new Session2();
    }
    public string GetCatalog()
    {
      // A non-null catalogOverride wins, even when it is empty; otherwise NJ is asked, with the
      // current open state.
      return catalogOverride != null ? catalogOverride : NJ(this.isOpen);
    }
    public string GetSchema()
    {
      // Same rule as GetCatalog: a non-null defaultSchema wins, otherwise Nx is called with
      // isOpen.
      return defaultSchema != null ? defaultSchema : Nx(this.isOpen);
    }
    public bool IsOpen()
    {
      return this.isOpen;
    }
    protected internal void RemoveMatchingProperties(string a)
    {
      // A blank prefix removes every key. Otherwise only keys that begin with the prefix, checked
      // with string.StartsWith, are removed. For example, the prefix "_modify_" removes
      // "_modify_user" but keeps "user".
      ParamEnumerator e = properties.G();
      while (e.aT())
      {
        string b = (string)e.aR();
        if (StringUtil.IsBlank(a) || b.StartsWith(a))
        {
          properties.b(b);
        }
      }
    }
    public virtual void Connect()
    {
      // The statement named ProductInfo.x + ".connect" wraps the whole open-and-log sequence and
      // is disposed in the finally block, whether the open succeeds or fails.
      MetadataStatement a = global::ServiceRegistry.m.G(ProductInfo.x + ".connect");
      bool c3;
      try
      {
        a.A();
        string c = "";
        // With a settings name such as "Pro", the suffix becomes " Edition: [Pro]." and is
        // appended to both the failure and the success log lines. A blank name leaves it empty.
        c3 = StringUtil.IsBlank(connectionSettings.GetName());
        if (!(c3))
        {
          c = " " + MessageTemplates.Format("Edition: [{0}].", connectionSettings.GetName());
        }
        try
        {
          // On failure, the masked connection string and two environment variables are logged at
          // level 0, Disconnect is called, and the error is rethrown wrapped as ConnectionError.
          // OpenStore below is then never reached.
          OpenConnection(this.GetSettings().GetFlag());
        }
        catch (Exception b)
        {
          int d = 0;
          LogEntry e = LogEntry.InfoConnection;
          string f = "Failed to open {0} connection. Version: [{1}].{2}";
          WriteLog(d, e, f, "MySQL", "24.0.9337.0", c);
          int g = 0;
          LogEntry h = LogEntry.InfoConnection;
          string i = "Connection String: {0}";
          WriteLog(g, h, i, GetDefaultMaskedString());
          LogEnvironmentVariable("EVDEFEN_LOG_FILE");
          LogEnvironmentVariable("EVDEFEN_LOG_VERBOSITY");
          Disconnect();
          throw ExceptionFactory.WrapWithOption(b, ErrorCode.ConnectionError);
        }
        // The success messages use level 1, where the failure path used level 0.
        int j = 1;
        LogEntry k = LogEntry.InfoConnection;
        string l = "Opened {0} connection. Version: {1}. Git: {2}.";
        WriteLog(j, k, MessageTemplates.Format(l, "MySQL", "24.0.9337.0", "cb5756f52fe9b73a614cef9c600bcbeb4cefc462") + c);
        int m = 1;
        LogEntry n = LogEntry.InfoConnection;
        string o = "Connection String: {0}";
        WriteLog(m, n, MessageTemplates.Format(o, GetDefaultMaskedString()));
        LogEnvironmentVariable("EVDEFEN_LOG_FILE");
        LogEnvironmentVariable("EVDEFEN_LOG_VERBOSITY");
        // Each string returned by StringUtil.Rz(3) is written as its own level-1 log line.
        string[] p = StringUtil.Rz(3);
        foreach (string q in p)
        {
          WriteLog(1, LogEntry.InfoConnection, q);
        }
      }
      finally
      {
        c3 = a == null;
        if (!c3)
        {
          ((IDisposable)a).Dispose();
        }
      }
      // Runs only after the connect statement has been disposed, and only when the ConnectOnOpen
      // setting parses as true. Its default is false.
      c3 = !this.GetBoolSetting("ConnectOnOpen", false);
      if (!c3)
      {
        OpenStore();
      }
    }
    /// <summary>
    /// Teardown (ll, then Reset) runs only when the connection is open. The "Closed" line and the
    /// logger replacement run whether or not the connection was open.
    /// </summary>
    public virtual void Disconnect()
    {
      using (MetadataStatement a = global::ServiceRegistry.m.G(ProductInfo.x + ".disconnect"))
      {
        bool e;
        try
        {
          e = !this.isOpen;
          if (!(e))
          {
            ll();
            Reset();
          }
        }
        catch (Exception b)
        {
          // A teardown failure is logged with its exception message and rethrown as
          // ConnectionError, so the logger below is not replaced in that case.
          int c = 1;
          LogEntry d = LogEntry.InfoConnection;
          string f = "Failed to close {0} connection. {1}";
          WriteLog(c, d, f, "MySQL", StringUtil.GetExceptionMessage(b));
          throw ExceptionFactory.WrapWithOption(b, ErrorCode.ConnectionError);
        }
        WriteLog(1, LogEntry.InfoConnection, MessageTemplates.Format("Closed {0} connection", "MySQL"));
        // A logger that is a MessageSource is detached first. Any non-null logger is then swapped
        // for a fresh one from LogFactory.f, so later WriteLog calls do not reach the old logger.
        e = Logger == null;
        if (!(e))
        {
          e = !(this.Logger is MessageSource);
          if (!(e))
          {
            ((MessageSource)this.Logger).Detach();
          }
          Logger = LogFactory.f();
        }
      }
    }
    /// <summary>
    /// Opens the outermost link of the chain built by CreateStoreChain. A failure is logged at
    /// level 2 straight to Logger, not through WriteLog, and is then rethrown as ConnectionError.
    /// </summary>
    public virtual void OpenStore()
    {
      ConnectionCore a = this.CreateStoreChain();
      try
      {
        a.Open();
      }
      catch (Exception b)
      {
        Logger.LogError(2, LogEntry.InfoGeneral, b);
        throw ExceptionFactory.WrapWithOption(b, ErrorCode.ConnectionError);
      }
    }
    /// <summary>
    /// Walks the GetInner links from the store and calls G on the first RetryingConnection it
    /// meets, then stops. Only nodes that still have an inner connection are tested, and nothing is
    /// called if none matches.
    /// </summary>
    public void CloseAllStores()
    {
      ConnectionCore a = GetStore();
      try
      {
        while (a.GetInner() != null)
        {
          if (a is RetryingConnection)
          {
            ((RetryingConnection)a).G();
            break;
          }
          a = a.GetInner();
        }
      }
      catch (Exception b)
      {
        throw ExceptionFactory.WrapWithOption(b, ErrorCode.ConnectionError);
      }
    }
    private bool IsExternalToken(string a)
    {
      return !StringUtil.IsBlank(a) && StringUtil.da(a, "externalToken://", true);
    }
    private string GetExternalTokenSource()
    {
      string a = null, b = null;
      string[] c = this.GetStringArraySetting(ContextKey.OAuthSettingKeys);
      bool d;
      if (c != null)
      {
        for (int e = 0; e < c.Length; e += 2)
        {
          string g = c[e + 1];
          // This loop reads through GetStringProperty, the raw lookup, while the two named
          // settings below go through GetStringSetting, which also answers pseudo-keys.
          string h = this.GetStringProperty(g);
          d = IsExternalToken(h);
          if (d)
          {
            d = StringUtil.IsBlank(b);
            if (d)
            {
              a = g;
              b = h;
            }
            else
            {
              d = b.Equals(h);
              if (!(d))
              {
                throw ErrorFactory3.q(ErrorCode.ConnectionError, 327683, "externalToken:// properties '{0}' and '{1}' have different values", a, g);
              }
            }
          }
        }
      }
      string j = this.GetStringSetting("credentialslocation");
      d = IsExternalToken(j);
      if (d)
      {
        d = StringUtil.IsBlank(b);
        if (d)
        {
          a = "credentialslocation";
          b = j;
        }
        else
        {
          d = b.Equals(j);
          if (!(d))
          {
            throw ErrorFactory3.q(ErrorCode.ConnectionError, 327683, "externalToken:// properties '{0}' and '{1}' have different values", a, "credentialslocation");
          }
        }
      }
      string k = this.GetStringSetting("OAuthSettingsLocation");
      d = IsExternalToken(k);
      if (d)
      {
        d = StringUtil.IsBlank(b);
        if (d)
        {
          a = "OAuthSettingsLocation";
          b = k;
        }
        else
        {
          d = b.Equals(k);
          if (!(d))
          {
            throw ErrorFactory3.q(ErrorCode.ConnectionError, 327683, "externalToken:// properties '{0}' and '{1}' have different values", a, "OAuthSettingsLocation");
          }
        }
      }
      // The remembered value, or null when none was found, is passed to StringUtil.No with an
      // empty-string fallback.
      return StringUtil.No(b, "");
    }
    /// <summary>
    /// Builds a map from the even entries of OAuthSettingKeys to the values of the settings named
    /// by the odd entries, skipping blank values. For example, the pair ["clientid",
    /// "OAuthClientId"] with OAuthClientId="abc" adds clientid→abc. Non-blank credentialslocation
    /// and OAuthSettingsLocation are added under "credentials" and "oauth".
    /// </summary>
    private TokenStore CreateTokenStore()
    {
      KeyedStore<string, string> a = new KeyedStore<string, string>();
      string[] b = GetStringArraySetting(ContextKey.OAuthSettingKeys);
      if (b != null)
      {
        for (int e = 0; e < b.Length; e += 2)
        {
          string g = b[e + 1];
          string h = this.GetStringSetting(g);
          bool c = StringUtil.IsBlank(h);
          if (!(c))
          {
            a.e(b[e], h);
          }
        }
      }
      string d = this.GetStringSetting("credentialslocation");
      bool f = StringUtil.IsBlank(d);
      if (!(f))
      {
        a.e("credentials", d);
      }
      string i = this.GetStringSetting("OAuthSettingsLocation");
      f = StringUtil.IsBlank(i);
      if (!(f))
      {
        a.e("oauth", i);
      }
      TokenStore j = new iTT(this, a);
      return j;
    }
    public TokenStore GetTokenStore()
    {
      TokenStore a = tokenStore;
      return a;
    }
    public AuthenticationBase GetLogWriter()
    {
      // Returns the shared static refresherFactory when usesExternalRefresher is set, otherwise
      // null.
      AuthenticationBase a = this.usesExternalRefresher ? refresherFactory : null;
      return a;
    }
    public static void SetDefaultStoreFactory(TokenStoreFactory a)
    {
      tokenStoreFactory = a;
    }
    public static void SetDefaultLogFactory(RefresherFactory a)
    {
      refresherFactory = a;
    }
    /// <summary>
    /// A blank product name falls back to "ado", and a null product handle yields an empty array.
    /// Each row is skipped unless StringUtil.NG(column 8, false) is true. Columns 6, 11 and 10 are
    /// parsed with the defaults false, 255 and 65535 when blank, and parse exceptions are swallowed
    /// so the defaults stay. The result is sorted with sO.j.
    /// </summary>
    public static sO[] LoadProviderSettings(string a)
    {
      if (StringUtil.IsBlank(a))
      {
        a = "ado";
      }
      ColumnReader b = DriverSettings.GetProductHandle(a);
      bool c = !(b == null);
      sO[] g;
      if (!(c))
      {
        g = new sO[0];
      }
      else
      {
        ItemList2<sO> d = new ItemList2<sO>();
        while (b.MoveNext())
        {
          string e = b.GetValue(6);
          string f = b.GetValue(11);
          string h = b.GetValue(10);
          string i = b.GetValue(8);
          c = StringUtil.NG(i, false);
          if (!c)
          {
            continue;
          }
          bool j = false;
          c = StringUtil.IsBlank(e);
          if (!(c))
          {
            try
            {
              j = StringUtil.ParseBool(e, false);
            }
            catch (Exception)
            {
            }
          }
          int l = 255;
          c = StringUtil.IsBlank(f);
          if (!(c))
          {
            try
            {
              l = StringUtil.Nc(f, 255);
            }
            catch (Exception)
            {
            }
          }
          int n = 65535;
          c = StringUtil.IsBlank(h);
          if (!(c))
          {
            try
            {
              n = StringUtil.Nc(h, 255);
            }
            catch (Exception)
            {
            }
          }
          d.Add(new sO(b.GetValue(0), b.GetValue(7), b.GetValue(1), b.GetValue(2), b.GetValue(3), b.GetValue(5), b.GetValue(4), b.GetValue(15), b.GetValue(16), b.GetValue(17), j, l, n));
        }
        d.Sort(new Comparison<sO>(sO.j));
        g = d.ToTypedArray(typeof(sO));
      }
      return g;
    }
    /// <summary>
    /// When QueryCatalogs is set, or the settings describe a real database, the answer comes
    /// straight from lP().GetSchemas(). Otherwise Handle.BT(this) is called first, and Handle.X
    /// decides between a one-entry list and an empty array.
    /// </summary>
    public NamedValueSet[] GetUserViews()
    {
      NamedValueSet[] g;
      if (this.GetBoolSettingOr(ContextKey.QueryCatalogs, false) || connectionSettings.IsRealDb())
      {
        g = this.lP().GetSchemas();
      }
      else
      {
        this.Handle.BT(this);
        bool h = this.Handle.X;
        if (h)
        {
          NamedValueSet[] a = new NamedValueSet[1];
          a[0] = new NamedValueSet(this.GetCatalog(), null);
          NamedValueSet[] i = null;
          // User-defined views are consulted only when the settings are not a real database and a
          // views path is set. A store given in the UserDefinedViewsStore property is added before
          // the JSON source, and the same order is used in GetFilteredViews and CreateStoreChain.
          bool bni = connectionSettings.IsRealDb() || StringUtil.IsBlank(this.GetUserViewsPath());
          if (!(bni))
          {
            qM j = new qM(this, null);
            bool d = this.GetProperty("UserDefinedViewsStore") != null;
            if (d)
            {
              object r = this.GetProperty("UserDefinedViewsStore");
              j.e(new ServiceViewSource(this, r));
            }
            j.e(JsonViewSource.GetInstance(this, this.GetUserViewsPath()));
            d = j.Ti();
            if (d)
            {
              i = j.Td();
            }
          }
          if (!(i == null))
          {
            idl l = new idl(a);
            foreach (NamedValueSet m in i)
            {
              // Entries are compared by name and only unseen names are added, so the
              // current-catalog entry placed first wins over a user-view entry with the same name.
              bool d = l.y(m.GetName()) == -1;
              if (d)
              {
                l.e(m);
              }
            }
            g = l.Su();
          }
          else
          {
            g = a;
          }
        }
        else
        {
          g = new NamedValueSet[0];
        }
      }
      return g;
    }
    /// <summary>
    /// Unless NoDefaultCatalog is set, a blank catalog argument is replaced by the current catalog
    /// when one exists. For example, a=null with catalog "sales" queries "sales", while a="hr" is
    /// kept as given.
    /// </summary>
    public RoutineInfo[] GetFilteredViews(string a)
    {
      string g = a;
      RoutineInfo[] h;
      RoutineInfo[] result;
      if (!(GetBoolSetting(ContextKey.NoDefaultCatalog)))
      {
        bool c = !(StringUtil.IsBlank(g)) || StringUtil.IsBlank(this.GetCatalog());
        if (!(c))
        {
          g = this.GetCatalog();
        }
      }
      if (this.GetBoolSettingOr(ContextKey.QuerySchemas, false) || connectionSettings.IsRealDb())
      {
        h = this.lP().GetTableNames(g);
        // When Handle.biy holds a comma-separated list, a table is kept only when
        // StringUtil.ContainsItem matches one of the list items against the table's QQ() value. An
        // empty list returns the tables unfiltered.
        bool i = !(StringUtil.IsBlank(this.Handle.biy));
        if (!(i))
        {
          result = h;
        }
        else
        {
          string[] j = StringUtil.WI(this.Handle.biy, ",");
          SchemaCollection k = new SchemaCollection();
          foreach (RoutineInfo l in h)
          {
            for (int m = 0; m < j.Length; m++)
            {
              if (StringUtil.ContainsItem(j[m], l.QQ()))
              {
                k.e(l);
              }
            }
          }
          result = k.GetAllSchemas();
        }
      }
      else
      {
        Handle.BT(this);
        string n = this.GetSchema();
        // When Handle.u is set, the schema name is passed through StringUtil.lW before use.
        n = Handle.u ? StringUtil.lW(n) : n;
        RoutineInfo[] o = new RoutineInfo[1];
        // Builds a single placeholder entry. The catalog is included only when Handle.X is set and
        // the schema only when Handle.biw is set; otherwise each is null.
        o[0] = new RoutineInfo(this.Handle.X ? g : null, this.Handle.biw ? n : null, null);
        h = o;
        RoutineInfo[] p = null;
        bool bni = connectionSettings.IsRealDb() || StringUtil.IsBlank(this.GetUserViewsPath());
        if (!(bni))
        {
          qM q = new qM(this, null);
          bool d = this.GetProperty("UserDefinedViewsStore") != null;
          if (d)
          {
            object r = this.GetProperty("UserDefinedViewsStore");
            q.e(new ServiceViewSource(this, r));
          }
          q.e(JsonViewSource.GetInstance(this, this.GetUserViewsPath()));
          d = q.Ti();
          if (d)
          {
            p = q.TW();
          }
        }
        if (!(p == null))
        {
          SchemaCollection s = new SchemaCollection(h);
          foreach (RoutineInfo t in p)
          {
            // A user view is added only when no entry already has the same QN() and QQ() pair, so
            // the placeholder and earlier entries take priority.
            bool d = s.FindSchemaIndex(t.QN(), t.QQ()) == -1;
            if (d)
            {
              s.e(t);
            }
          }
          result = s.GetAllSchemas();
        }
        else
        {
          result = h;
        }
      }
      return result;
    }
    /// <summary>
    /// Queries the types returned by GetTableTypes, with descriptions off and flag w on. The three
    /// strings go to G unchanged.
    /// </summary>
    public virtual TableInfo[] GetViewsByLookup(string a, string b, string c)
    {
      TableOptions e = new TableOptions();
      e.A = false;
      e.w = true;
      e.m = false;
      e.k = false;
      TableListBase f = this.GetVersionProvider();
      TableInfo[] g = this.G(a, b, c, f.GetTableTypes(), e);
      return g;
    }
    public virtual TableInfo[] GetTablesByLookup(string a, string b, string c)
    {
      TableOptions e = new TableOptions();
      e.A = false;
      e.w = true;
      e.m = false;
      e.k = false;
      TableListBase f = this.GetVersionProvider();
      TableInfo[] g = this.G(a, b, c, f.GetViewTypes(), e);
      return g;
    }
    /// <summary>
    /// Passes null as the type list and turns every option flag off.
    /// </summary>
    public virtual TableInfo[] GetTableInfos(string a, string b, string c)
    {
      TableOptions d = new TableOptions();
      d.A = false;
      d.w = false;
      d.m = false;
      d.k = false;
      TableInfo[] e = this.G(a, b, c, null, d);
      return e;
    }
    public virtual ColumnDefinition[] GetColumns(string a, string b, string c)
    {
      ColumnOptions d = new ColumnOptions();
      d.a = false;
      d.g = true;
      d.K = true;
      d.S = false;
      ColumnDefinition[] e = this.w(a, b, c, d);
      return e;
    }
    public virtual TableSchema[] GetTableSchemas(string a, string b, string c)
    {
      sq d = new sq();
      d.r = false;
      d.y = false;
      d.A = false;
      d.x = false;
      TableSchema[] e = this.nn(a, b, c, d);
      return e;
    }
    public virtual KeyInfo[] GetPrimaryKeys(string a, string b, string c)
    {
      KeyOptions d = new KeyOptions();
      KeyInfo[] e = this.P(a, b, c, d);
      return e;
    }
    public virtual ProcedureInfo[] GetKeys(string a, string b, string c)
    {
      ProcedureOptions d = new ProcedureOptions();
      d.O = false;
      d.v = true;
      d.H = false;
      d.G = false;
      ProcedureInfo[] e = this.f(a, b, c, d);
      return e;
    }
    public virtual ParameterInfo2[] GetProcedureColumns(string a, string b, string c)
    {
      sx d = new sx();
      d.g = false;
      d.S = true;
      d.d = true;
      d.i = false;
      ParameterInfo2[] e = this.j(a, b, c, d);
      return e;
    }
    public virtual ParameterInfo2[] GetProcedureParameters(string a, string b, string c)
    {
      sx d = new sx();
      d.g = false;
      d.S = true;
      d.d = false;
      d.i = false;
      ParameterInfo2[] e = this.j(a, b, c, d);
      return e;
    }
    public virtual ProcedureInfo[] GetRelations(string a, string b, string c)
    {
      RoutineOptions d = new RoutineOptions();
      d.q = false;
      d.f = true;
      d.Y = false;
      ProcedureInfo[] e = this.b(a, b, c, d);
      return e;
    }
    public virtual ParameterInfo2[] GetFunctionParameters(string a, string b, string c)
    {
      sl d = new sl();
      d.B = false;
      d.I = true;
      d.K = false;
      ParameterInfo2[] e = this.nV(a, b, c, d);
      return e;
    }
    /// <summary>
    /// Same as GetTableCollection with the flag w set to false.
    /// </summary>
    public TableCollection GetRecords(string a, string b, string c)
    {
      TableCollection d = this.GetTableCollection(a, b, c, false);
      return d;
    }
    public TableCollection GetTableCollection(string a, string b, string c, bool d)
    {
      TableOptions e = new TableOptions();
      // Descriptions default to on for this connection, but the ShowTableTypes flag is read from
      // the global ConnectorSetup.DefaultSettings, not from this connection's properties. Any
      // failure is rethrown as ArgumentException.
      e.A = this.GetBoolSettingOr(ContextKey.IncludeDescriptions, true);
      e.w = d;
      e.m = ConnectorSetup.DefaultSettings.n(ContextKey.ShowTableTypes, true);
      try
      {
        TableListBase f = this.GetVersionProvider();
        return new TableCollection(this.G(a, b, c, f.GetTableTypes(), e));
      }
      catch (Exception g)
      {
        throw ExceptionFactory.WrapWithOption(g, ErrorCode.ArgumentException);
      }
    }
    public TableCollection GetViewCollection(string a, string b, string c)
    {
      TableCollection d = this.GetViewCollection(a, b, c, false);
      return d;
    }
    public TableCollection GetViewCollection(string a, string b, string c, bool d)
    {
      TableOptions e = new TableOptions();
      e.A = this.GetBoolSettingOr(ContextKey.IncludeDescriptions, true);
      e.w = d;
      e.m = ConnectorSetup.DefaultSettings.n(ContextKey.ShowTableTypes, true);
      try
      {
        TableListBase f = this.GetVersionProvider();
        return new TableCollection(this.G(a, b, c, f.GetViewTypes(), e));
      }
      catch (Exception g)
      {
        throw ExceptionFactory.WrapWithOption(g, ErrorCode.ArgumentException);
      }
    }
    public ProcedureCollection GetProcedureCollection(string a, string b, string c)
    {
      ProcedureCollection d = this.CreateRowSet(a, b, c, false);
      return d;
    }
    /// <summary>
    /// The two parameter-collection methods differ only in flag d: true here, false in
    /// GetProcedureParameterCollection.
    /// </summary>
    public ParameterCollection2 GetProcedureColumnCollection(string a, string b, string c)
    {
      sx d = new sx();
      d.g = true;
      d.S = false;
      d.d = true;
      try
      {
        return new ParameterCollection2(j(a, b, c, d));
      }
      catch (Exception e)
      {
        throw ExceptionFactory.WrapWithOption(e, ErrorCode.ArgumentException);
      }
    }
    public ParameterCollection2 GetProcedureParameterCollection(string a, string b, string c)
    {
      sx d = new sx();
      d.g = true;
      d.S = false;
      d.d = false;
      try
      {
        return new ParameterCollection2(j(a, b, c, d));
      }
      catch (Exception e)
      {
        throw ExceptionFactory.WrapWithOption(e, ErrorCode.ArgumentException);
      }
    }
    public ColumnCollection GetColumnCollection(string a, string b, string c)
    {
      ColumnCollection d = this.GetColumnCollection(a, b, c, true);
      return d;
    }
    public ColumnCollection GetColumnCollection(string a, string b, string c, bool d)
    {
      // A non-null table name has its suffix stripped by MetadataHelpers.StripTableSuffix before
      // the column query; null passes through unchanged.
      c = c != null ? MetadataHelpers.StripTableSuffix(c) : c;
      ColumnOptions e = new ColumnOptions();
      e.a = true;
      e.g = false;
      e.K = d;
      try
      {
        return new ColumnCollection(w(a, b, c, e));
      }
      catch (Exception f)
      {
        throw ExceptionFactory.WrapWithOption(f, ErrorCode.ArgumentException);
      }
    }
    /// <summary>
    /// Keeps columns that are read-only or have non-blank remarks. A non-blank remark must contain
    /// a '.', or an ArgumentException is thrown. For example, "orders.id" is kept, "orders" throws,
    /// and a writable column with no remark is dropped.
    /// </summary>
    public FilteredColumnCollection GetReferencedColumns(string a, string b, string c)
    {
      ColumnCollection d = this.GetColumnCollection(a, b, c);
      ItemList2<ColumnDefinition> g = new ItemList2<ColumnDefinition>();
      for (int h = 0; h < d.G(); h++)
      {
        ColumnDefinition e = d.GetColumnAt(h);
        bool i = e.IsReadOnly();
        string f = e.Remarks();
        bool j = !StringUtil.IsBlank(f);
        if (j)
        {
          if (f.IndexOf('.') == -1)
          {
            throw ErrorFactory3.I(ErrorCode.ArgumentException, "Reference [{0}] does not contain table name and column name.", f);
          }
        }
        if (i || j)
        {
          g.Add(e);
        }
      }
      FilteredColumnCollection k = new FilteredColumnCollection(g.ToTypedArray(typeof(ColumnDefinition)));
      return k;
    }
    public global::ConnectionState GetSchemaReader()
    {
      global::ConnectionState a = this.schemaReader == null ? new global::ConnectionState(this) : this.schemaReader;
      return a;
    }
    /// <summary>
    /// The bl driver is created on the first call and then reused. The cache provider name (Rg) and
    /// connection string (Rh) must both be non-blank, or ConnectionError is thrown before any
    /// settings are built.
    /// </summary>
    public CacheSession CreateCacheDatabase(bool a)
    {
      if (this.cacheDriver == null)
      {
        this.cacheDriver = new bl(this);
      }
      string b = this.GetSessionState().Rg();
      bool c = !StringUtil.IsBlank(b);
      if (!(c))
      {
        throw ErrorFactory3.q(ErrorCode.ConnectionError, 327683, "No driver for the cache database was configured. Set this with the CacheDriver property.", new object[0]);
      }
      string d = this.GetSessionState().Rh();
      bool e = !StringUtil.IsBlank(d);
      if (!(e))
      {
        throw ErrorFactory3.q(ErrorCode.ConnectionError, 327683, "The connection string to the cache was not configured. Set this with the CacheConnection property.", new object[0]);
      }
      ConnectionSettings f = new ConnectionSettings();
      Frx g = this.lC();
      L(f, "storegmtdatetime", g.a + string.Empty);
      L(f, "datetimestringformat", GetStringSetting("DateTimeStringFormat"));
      L(f, "booleanasbit", GetStringSetting("BooleanAsBit"));
      L(f, "ignoretypeerrors", GetStringSetting("ignoretypeerrors"));
      L(f, "verbosity", GetStringSetting("Verbosity"));
      L(f, "providername", b);
      L(f, "connectionstring", d);
      // Numeric and boolean values from lC() are turned into strings by concatenating
      // string.Empty.
      L(f, "commandtimeout", g.chy + string.Empty);
      L(f, "tablenamemaxsize", g.A + string.Empty);
      L(f, "replaceinvaliddateswithnull", g.N + string.Empty);
      L(f, "bytespercharacter", g.e + string.Empty);
      L(f, "userconnectionid", GetUserConnectionId());
      L(f, "storevalueascaesensitive", GetBoolSettingOr(ContextKey.StoreValueAsCaseSensitive, false) + string.Empty);
      // The lower- and upper-case identifier keys are added only when their matching dg or di
      // flags are set.
      if (g.dg)
      {
        L(f, "storeslowercaseidentifiers", g.cif + string.Empty);
      }
      if (g.di)
      {
        L(f, "storesuppercaseidentifiers", g.cie + string.Empty);
      }
      L(f, "schema", this.GetCacheSchema());
      CacheSession h;
      // The flag chooses between cacheDriver.iu and cacheDriver.A; both receive the provider name
      // and the settings built above.
      if (a)
      {
        h = cacheDriver.iu(b, f);
      }
      else
      {
        h = cacheDriver.A(b, f);
      }
      return h;
    }
    public KeyedStore<string, ColumnCollection> GetReferenceMap(SqlStatement2 a)
    {
      KeyedStore<string, ColumnCollection> b = this.GetReferenceMap(a, this.GetPseudoColumnSet());
      return b;
    }
    public KeyedStore<string, ColumnCollection> GetReferenceMap(SqlStatement2 a, global::ColumnFilter b)
    {
      // A null statement yields an empty map. Otherwise K fills the new map, starting with a null
      // prefix and the given column filter.
      if (a != null)
      {
        KeyedStore<string, ColumnCollection> c = new KeyedStore<string, ColumnCollection>();
        K(a, c, (string)null, b);
        return c;
      }
      else
      {
        return new KeyedStore<string, ColumnCollection>();
      }
    }
    public ResultSet GetMetadataCache()
    {
      // Created on the first call and cached in Tracer for later calls.
      ResultSet a = this.Tracer == null ? (this.Tracer = new ResultSet(this)) : this.Tracer;
      return a;
    }
    public ItemList2<string> GetPropertyNames()
    {
      ItemList2<string> a = this.GetPropertyNamesFiltered(null);
      return a;
    }
    /// <summary>
    /// A null filter returns every key. A null key is always included. Other keys are kept when
    /// StringUtil.da(key, filter, true) is true.
    /// </summary>
    public ItemList2<string> GetPropertyNamesFiltered(string a)
    {
      ItemList2<string> b = new ItemList2<string>();
      ParamEnumerator f = this.properties.G();
      while (f.aT())
      {
        string c = (string)f.aR();
        bool e = a == null || c == null;
        if (!(e))
        {
          e = StringUtil.da(c, a, true);
          if (!(e))
          {
            continue;
          }
        }
        b.Add(c);
      }
      return b;
    }
    /// <summary>
    /// Applies only while closed, or, while open, only to names that start with "_". A "_modify_"
    /// prefix is stripped, so "_modify_Timeout" becomes SetProperty("Timeout", b). An open
    /// connection silently ignores other names.
    /// </summary>
    public void SetModifiedProperty(string a, string b)
    {
      bool c = !this.IsOpen() || a == null || a.StartsWith("_");
      if (c)
      {
        c = a.StartsWith("_modify_");
        if (c)
        {
          a = a.Substring("_modify_".Length);
        }
        SetProperty(a, b);
      }
    }
    /// <summary>
    /// Non-string values, including absent keys, come back as null. It goes through GetProperty, so
    /// the pseudo-keys are answered too.
    /// </summary>
    public string GetStringSetting(string a)
    {
      object b = this.GetProperty(a);
      string c;
      bool d = b is string;
      if (d)
      {
        c = (string)b;
      }
      else
      {
        c = null;
      }
      return c;
    }
    public string GetStringProperty(string a)
    {
      object b = this.GetRawProperty(a);
      string c;
      bool d = b is string;
      if (d)
      {
        c = (string)b;
      }
      else
      {
        c = null;
      }
      return c;
    }
    public object GetRawProperty(string a)
    {
      // The property bag is checked first, so a stored _userconnection entry hides the connection
      // id. No other pseudo-keys are answered here.
      string b = StringUtil.li(a);
      bool c = properties.ContainsKey(b);
      if (c)
      {
        return properties.e(b);
      }
      c = StringUtil.NS("_userconnection", a);
      if (c)
      {
        return this.userConnectionId;
      }
      return null;
    }
    public object GetProperty(string a)
    {
      string b = StringUtil.li(a);
      bool c = properties.ContainsKey(b);
      string d;
      object e;
      if (c)
      {
        return properties.e(b);
      }
      c = StringUtil.NS("_userconnection", a);
      if (c)
      {
        return this.userConnectionId;
      }
      c = StringUtil.NS("_defaultlocation", a);
      if (c)
      {
        d = GetStringSetting("Location");
        c = d != null && d.Length > 0;
        if (!(c))
        {
          try
          {
            d = new ContentDetector(dt()).j();
          }
          catch (Exception)
          {
          }
        }
        else
        {
          c = d.StartsWith("file://");
          if (c)
          {
            d = StringUtil.Ra(d);
          }
        }
        e = d;
        return e;
      }
      return null;
    }
    /// <summary>
    /// Only a LogException falls back to the default; any other exception from parsing propagates.
    /// </summary>
    public bool GetBoolSetting(string a, bool b)
    {
      try
      {
        return StringUtil.ParseBool(GetStringSetting(a), b);
      }
      catch (LogException)
      {
        return b;
      }
    }
    public int GetIntSetting(string a, int b)
    {
      try
      {
        return StringUtil.Nc(GetStringSetting(a), b);
      }
      catch (LogException)
      {
        return b;
      }
    }
    public void SetSuppressErrors(bool a)
    {
      suppressErrors = a;
    }
    public bool GetSuppressErrors()
    {
      bool a = suppressErrors;
      return a;
    }
    /// <summary>
    /// The profile is always stored. A MessageSource logger receives it through Publish; otherwise
    /// iO is called, but only when the connection is open.
    /// </summary>
    public void SetCacheDatabase(ProfileConfig a)
    {
      profile = a;
      bool c = !(this.Logger is MessageSource);
      if (!(c))
      {
        ((MessageSource)this.Logger).Publish(a);
      }
      else
      {
        c = !this.isOpen;
        if (!(c))
        {
          this.iO();
        }
      }
    }
    /// <summary>
    /// Every exception is swallowed, so logging can never fail the caller. An entry is written only
    /// when a tracer exists and is enabled for the level and entry, and non-null entries are
    /// stamped with the connection id, thread id and log file tag.
    /// </summary>
    public void WriteLog(int a, CertificateInfo b, string c, params object[] d)
    {
      try
      {
        ConnectionLogger e = this.GetTracer();
        bool g = e == null;
        if (!(g))
        {
          g = !e.IsEnabled(a, b);
          if (!(g))
          {
            g = b == null;
            if (!(g))
            {
              b = b.WithNode(userConnectionId).WithThreadId(StringUtil.Wl()).WithSession(logFileTag);
            }
            e.Log(a, b, c, d);
          }
        }
      }
      catch (Exception)
      {
      }
    }
    public string GetLogFileTag()
    {
      string a = this.logFileTag;
      return a;
    }
    public void SetLogFileTag(string a)
    {
      this.logFileTag = a;
    }
    /// <summary>
    /// Each store method from here on gets the store through GetStore, which may create it on first
    /// use, and rethrows any failure wrapped as ConnectionError.
    /// </summary>
    public bool GetStoreFlag()
    {
      ConnectionCore a = GetStore();
      try
      {
        return a.Connect2();
      }
      catch (Exception b)
      {
        throw ExceptionFactory.WrapWithOption(b, ErrorCode.ConnectionError);
      }
    }
    public void SetStoreFlag(bool a)
    {
      ConnectionCore b = this.GetStore();
      try
      {
        b.SetAutoCommit(a);
      }
      catch (Exception c)
      {
        throw ExceptionFactory.WrapWithOption(c, ErrorCode.ConnectionError);
      }
    }
    public void BeginTransaction()
    {
      ConnectionCore a = this.GetStore();
      try
      {
        a.Begin();
      }
      catch (Exception b)
      {
        throw ExceptionFactory.WrapWithOption(b, ErrorCode.ConnectionError);
      }
    }
    public void FlushStore()
    {
      ConnectionCore a = this.GetStore();
      try
      {
        a.Commit();
      }
      catch (Exception b)
      {
        throw ExceptionFactory.WrapWithOption(b, ErrorCode.ConnectionError);
      }
    }
    public void CommitStore()
    {
      ConnectionCore a = this.GetStore();
      try
      {
        a.Rollback();
      }
      catch (Exception b)
      {
        throw ExceptionFactory.WrapWithOption(b, ErrorCode.ConnectionError);
      }
    }
    public int ExecuteUpdate()
    {
      ConnectionCore a = this.GetStore();
      try
      {
        return a.ExecuteUpdate();
      }
      catch (Exception b)
      {
        throw ExceptionFactory.WrapWithOption(b, ErrorCode.ConnectionError);
      }
    }
    public void SetStoreLevel(int a)
    {
      ConnectionCore b = this.GetStore();
      try
      {
        b.SetTimeout(a);
      }
      catch (Exception c)
      {
        throw ExceptionFactory.WrapWithOption(c, ErrorCode.ConnectionError);
      }
    }
    public DataSettings GetSettings()
    {
      DataSettings a = connectionSettings;
      return a;
    }
    public StatementContext GetConnectionHandle()
    {
      // When open, the stored connectionHandle is returned; otherwise lO() supplies one.
      StatementContext a = this.isOpen ? this.connectionHandle : this.lO();
      return a;
    }
    public virtual ConnectionCore GetStore()
    {
      // Created lazily. If creation throws, the error is logged and rethrown.
      bool c = this.Connection == null;
      if (c)
      {
        try
        {
          this.Connection = CreateStore();
        }
        catch (Exception b)
        {
          WriteLog(1, LogEntry.InfoConnection, StringUtil.GetExceptionMessage(b));
          // The bare throw keeps the original exception and stack trace after the message is
          // logged.
          throw;
        }
      }
      ConnectionCore a = this.Connection;
      return a;
    }
    public virtual ConnectionCore CreateStore()
    {
      // The lowercase "supportenhancedsql" string setting wins. The SupportEnhancedSql context
      // value, default true, is the fallback passed in. True maps to ValueKind.Known.
      ValueKind a = this.GetBoolSetting("supportenhancedsql", GetBoolSettingOr(ContextKey.SupportEnhancedSql, true)) ? ValueKind.Known : ValueKind.Unknown;
      ConnectionCore b = this.InstantiateStore(a);
      return b;
    }
    public virtual ConnectionCore CreateStoreChain()
    {
      ConnectionCore a = this.GetStore();
      bool bni = connectionSettings.IsRealDb() || StringUtil.IsBlank(this.GetUserViewsPath());
      if (!(bni))
      {
        // The store is wrapped in qM only when user-defined views apply; otherwise the store
        // itself is the whole chain.
        a = new qM(this, a);
        bool d = this.GetProperty("UserDefinedViewsStore") != null;
        if (d)
        {
          object c = this.GetProperty("UserDefinedViewsStore");
          ((qM)a).e(new ServiceViewSource(this, c));
        }
        ((qM)a).e(JsonViewSource.GetInstance(this, this.GetUserViewsPath()));
      }
      ConnectionCore b = a;
      return b;
    }
    public ConnectionCore InstantiateStore(ValueKind a)
    {
      // When the settings name a source type, the first public constructor taking one
      // DbConnection2-compatible parameter is invoked with this. Without such a constructor the
      // parameterless one is used through Activator, and the ValueKind argument is then not used.
      // GetConstructors gives no fixed order.
      Type b = this.GetSettings().GetSourceType();
      bool c = !(b != null);
      ConnectionCore g;
      if (!(c))
      {
        foreach (System.Reflection.ConstructorInfo d in b.GetConstructors())
        {
          System.Reflection.ParameterInfo[] e = d.GetParameters();
          if (e.Length == 1 && typeof(DbConnection2).IsAssignableFrom(e[0].ParameterType))
          {
            g = (ConnectionCore)d.Invoke(new Object[] {this});
            return g;
          }
        }
        g = (ConnectionCore)Activator.CreateInstance(b);
        return g;
      }
      // Without a configured source type, ConnectorSetup.CreateCredentialProvider builds the store
      // from this connection and the ValueKind.
      return ConnectorSetup.CreateCredentialProvider(this, a);
    }
    public string GetUserConnectionId()
    {
      string a = this.userConnectionId;
      return a;
    }
    public FunctionRegistry CloneReferences()
    {
      // The new registry is built from this connection and the existing commands registry.
      FunctionRegistry a = new FunctionRegistry((ConnectionBase2)this, this.commands);
      return a;
    }
    public ICacheStore GetReferences(SqlStatement2 a)
    {
      ICacheStore b;
      bool c = !(a == null);
      if (!(c))
      {
        // A null statement returns the shared commands registry itself, not a derived one.
        b = commands;
      }
      else
      {
        b = commands.j(a);
      }
      return b;
    }
    public virtual ITypeMapping GetEventSink()
    {
      // Created on the first call and kept in ConnectionEvents.
      ITypeMapping a = this.ConnectionEvents == null ? (this.ConnectionEvents = new TypeMapper(this)) : this.ConnectionEvents;
      return a;
    }
    public TableListBase GetVersionProvider()
    {
      bool e = this.versionProvider == null;
      if (e)
      {
        // The service lookup runs first, and a TableListProvider is the fallback. The field is
        // never left null, so the lookup happens at most once per instance.
        this.versionProvider = (TableListBase)this.GetServiceByType(typeof(TableListBase));
        e = this.versionProvider == null;
        if (e)
        {
          this.versionProvider = new TableListProvider();
        }
      }
      TableListBase a = this.versionProvider;
      return a;
    }
  }
  #endregion
}
