/*
 * Keeps a process-wide table of SQL dialect handlers keyed by upper-cased provider name; the
 * static constructor fills it once, and GetAdapterForProvider hands entries out. Each handler
 * instance can also locate an ADO.NET connection for its provider name. CreateConnection calls
 * LocateConnection, which tries a comma-separated type and library name, a special-cased SQLite
 * class, DbProviderFactories and then reflection, before moving on to the fallback paths in order.
 * A successful step writes its name back into providerName, which ResolveProviderName and
 * OpenConnection report. The remaining virtual members supply default quoting, parameter, decimal
 * type and capability answers for dialects to override.
 */
namespace QueryEngine {
  using System;
  using System.Data;
  using System.Data.Common;
  using System.Reflection;
  using System.IO;

  /// <summary>
  ///  A data source specific handler.
  /// </summary>
  abstract class DataProviderBase {
    /// <summary>
    /// Shared registry; every key is upper-cased both when inserted and when looked up.
    /// </summary>
    private static SynchronizedTable<string, DataProviderBase> Handlers;
    /// <summary>
    /// Registered instances are shared: GetAdapterForProvider passes the stored object to
    /// ResolveAdapter. Instance state such as providerName and cached quote options therefore lives
    /// in that one object unless ResolveAdapter returns another.
    /// </summary>
    internal static SqlServerDialect2 SqlServerAdapter;
    internal static SqliteDialect4 SqliteCsharpAdapter;
    internal static SqlServerDialect2 MicrosoftSqlAdapter;
    internal static SqliteAdoDialect SqliteAdapter;
    internal static MySqlDialect2 MySqlAdapter;
    internal static MySqlCDataDialect CDataMySqlAdapter;
    internal static OracleDialect2 OracleDataAccessAdapter;
    internal static OracleDialect2 OracleClientAdapter;
    internal static OracleDialect2 OracleManagedAdapter;
    internal static OracleClientDialect OracleClientLegacyAdapter;
    internal static AccessOleDbDialect AceOleDbAdapter;
    internal static PostgresDialect NpgsqlAdapter;
    internal static Db2Dialect Db2Adapter;
    internal static MariaDbJdbcDialect MariaDbJdbcAdapter;
    internal static MariaDbCDataDialect CDataMariaDbAdapter;
    internal static OracleOciDialect OracleOciAdapter;
    internal static SingleStoreDialect2 SingleStoreAdapter;
    private static JetOledbDialect JetOleDbAdapter;

    /// <summary>
    /// Cached by GetQuoteOptions; null means it is built on the next call.
    /// </summary>
    private ReplacementTemplate quoteOptions;
    /// <summary>
    /// Provider or connector name. When empty, GetDefaultConnectionName is used, and successful
    /// lookups overwrite it with the name that worked.
    /// </summary>
    private string providerName;

    public abstract string GetDefaultConnectionName();
    public abstract string GetDriverClassName();
    public abstract string GetDatabaseTypeName();
    public abstract string GetDefaultSchemaName();
    public abstract string GetPrimaryKeyPrefix();
    public abstract string GetConnectionKeyword();
    protected internal abstract int GetMaxPrecision();
    public abstract string GetDefaultDecimalScale();
    public abstract string GetIdentifierQuote();
    public abstract string GetCatalogSeparator();
    public abstract string FormatConstant(bool value, int kind);
    public abstract bool SupportsIdentityInsert();
    public abstract bool SupportsQuotedNames();
    public abstract bool SupportsNamedParameters();
    public abstract string BuildQualifiedName(string first, string second);

    static DataProviderBase() {
      DataProviderBase.Handlers = new SynchronizedTable<string, DataProviderBase>();

      //see https://www.connectionstrings.com/
      DataProviderBase.SqlServerAdapter = new SqlServerDialect2();
      DataProviderBase.SqliteCsharpAdapter = new SqliteDialect4 ();
      DataProviderBase.MicrosoftSqlAdapter = new SqlServerClientDialect ();
      DataProviderBase.SqliteAdapter = new SqliteAdoDialect ();
      DataProviderBase.MySqlAdapter = new MySqlDialect2 ();
      DataProviderBase.CDataMySqlAdapter = new MySqlCDataDialect ();
      DataProviderBase.OracleDataAccessAdapter = new OracleDialect2 ();
      DataProviderBase.OracleClientAdapter = new OracleDialect2 ("System.Data.OracleClient");
      DataProviderBase.OracleManagedAdapter = new OracleDialect2 ("Oracle.ManagedDataAccess.Client");
      DataProviderBase.OracleClientLegacyAdapter = new OracleClientDialect ();
      DataProviderBase.AceOleDbAdapter = new AccessOleDbDialect ();
      DataProviderBase.NpgsqlAdapter = new PostgresDialect ();
      DataProviderBase.Db2Adapter = new Db2Dialect ();
      DataProviderBase.MariaDbJdbcAdapter = new MariaDbJdbcDialect ();
      DataProviderBase.CDataMariaDbAdapter = new MariaDbCDataDialect ();
      DataProviderBase.OracleOciAdapter = new OracleOciDialect ();
      DataProviderBase.SingleStoreAdapter = new SingleStoreDialect2 ();
      
      DataProviderBase.JetOleDbAdapter = new JetOledbDialect();

      // Keys are upper-cased to match the ToUpper lookup in GetAdapterForProvider. Some keys get a
      // fresh instance here rather than one of the shared static fields.
      DataProviderBase.Handlers.Swap("redshift".ToUpper(), new NpgsqlDialect());
      DataProviderBase.Handlers.Swap("System.Data.CData.Redshift".ToUpper(), new RedshiftDialect ());
      DataProviderBase.Handlers.Swap("System.Data.SqlClient".ToUpper(), DataProviderBase.SqlServerAdapter );
      DataProviderBase.Handlers.Swap ("Community.CsharpSqlite.SQLiteClient.SqliteConnection".ToUpper(), DataProviderBase.SqliteCsharpAdapter);
      DataProviderBase.Handlers.Swap ("Microsoft.Data.SqlClient".ToUpper(), DataProviderBase.MicrosoftSqlAdapter);
      DataProviderBase.Handlers.Swap ("System.Data.SQLite".ToUpper(), DataProviderBase.SqliteAdapter);
      DataProviderBase.Handlers.Swap ("MySql.Data.MySqlClient".ToUpper(), DataProviderBase.MySqlAdapter);
      DataProviderBase.Handlers.Swap ("System.Data.CData.MySQL".ToUpper(), DataProviderBase.CDataMySqlAdapter);
      DataProviderBase.Handlers.Swap ("Oracle.DataAccess.Client".ToUpper(), DataProviderBase.OracleDataAccessAdapter);
      DataProviderBase.Handlers.Swap ("System.Data.OracleClient".ToUpper(), DataProviderBase.OracleClientAdapter);
      DataProviderBase.Handlers.Swap ("Oracle.ManagedDataAccess.Client".ToUpper(), DataProviderBase.OracleManagedAdapter);
      DataProviderBase.Handlers.Swap ("System.Data.OracleClient".ToUpper(), DataProviderBase.OracleClientLegacyAdapter);
      DataProviderBase.Handlers.Swap ("Microsoft.ACE.OLEDB.12.0".ToUpper(), DataProviderBase.AceOleDbAdapter);
      DataProviderBase.Handlers.Swap ("Microsoft.Jet.OLEDB.4.0".ToUpper(), DataProviderBase.JetOleDbAdapter);
      DataProviderBase.Handlers.Swap ("Npgsql".ToUpper(), DataProviderBase.NpgsqlAdapter );
      DataProviderBase.Handlers.Swap ("IBM.Data.DB2".ToUpper(), DataProviderBase.Db2Adapter);
      DataProviderBase.Handlers.Swap ("org.mariadb.jdbc.Driver".ToUpper(), DataProviderBase.MariaDbJdbcAdapter);
      DataProviderBase.Handlers.Swap ("System.Data.CData.PostgreSQL".ToUpper(), new PostgresCDataDialect ());
      DataProviderBase.Handlers.Swap ("System.Data.CData.MariaDB".ToUpper(), DataProviderBase.CDataMariaDbAdapter);
      DataProviderBase.Handlers.Swap ("System.Data.CData.DB2".ToUpper(), new Db2CDataDialect ());
      DataProviderBase.Handlers.Swap ("System.Data.CData.SingleStore".ToUpper(), new SingleStoreDialect2 ());
      DataProviderBase.Handlers.Swap ("System.Data.CData.OracleOci".ToUpper(), new OracleOciDialect ());
      DataProviderBase.Handlers.Swap ("System.Data.CData.Databricks".ToUpper(), new DatabricksDialect ());
      DataProviderBase.Handlers.Swap ("System.Data.CData.SQL".ToUpper(), new SqlCDataDialect ());
    }

    /// <summary>
    /// Builds but does not open the connection. A null result becomes a ConnectionException
    /// carrying the provider name and failure text; the name comes from ResolveProviderName, which
    /// may run the fallback lookup again. Otherwise the connection string is assigned and the
    /// connection returned.
    /// </summary>
    public virtual DbConnection OpenConnection(string c_s) {
      string failure;
      System.Data.Common.DbConnection connection = this.CreateConnection(out failure);

      if(connection == null) {
        throw ErrorFactory.Create("ConnectionException"
                  , "Unable to establish a connection using provider [{0}]. Details: {1}"
                  , new object[]{this.ResolveProviderName(), failure});
        }

      connection.ConnectionString = c_s;
      return connection;
    }

    /// <summary>
    /// Returns a native connector name which has been located.
    /// </summary>
    public string ResolveProviderName() { //library, connector name
      // An empty name falls back to GetDefaultConnectionName.
      if (this.providerName == null || this.providerName.Length == 0) {
        //Factory to get the factory and create a connection (For .NET Framework Data Provider that
        //includes native code). Declare and instantiate a new DbConnection
        this.providerName = this.GetDefaultConnectionName();
      }

      // With fallback paths set, a throwaway connection is created only for its side effect: the
      // lookup writes the located name into providerName. The connection is disposed in finally
      // even if creation throws.
      if (this.fallbackProviders.Length > 0) {
        DbConnection conn = null;
        try {
          conn = this.TryCreateConnection (); //Test to find the native library
        } finally {
          if (conn != null) {
            conn.Dispose ();
          }
        }
      }
      return this.providerName;
    }

    public void SetProviderName(string connectorName) {
      this.providerName = connectorName;
    }

    /// <summary>
    /// A null argument leaves the previous list in place, so fallbackProviders is never null.
    /// </summary>
    public void SetFallbackProviders(string[] pNLibraryPaths) {
      if (pNLibraryPaths != null) {
        this.fallbackProviders = pNLibraryPaths;
      }
    }
    
    /// <summary>
    /// GetAdapterForProvider calls this on the registered instance and returns its result to
    /// callers.
    /// </summary>
    protected internal abstract DataProviderBase ResolveAdapter(); //implicit interface

    private DbConnection TryCreateConnection() {
      string failure;
      // The failure text is discarded; the caller only learns whether a connection came back.
      System.Data.Common.DbConnection connection = CreateConnection(out failure);
      
      return connection;
    }

    private DbConnection CreateConnection(out string failure) {
      failure = "";
      
      if(string.IsNullOrEmpty(this.providerName)) {
        //Factory to get the factory and create a connection.
        //Declare and instantiate a new DbConnection
        this.providerName = this.GetDefaultConnectionName();
      }
      
      // The provider name serves as both the lookup name and the reflection type name for this
      // first attempt.
      DbConnection connection = (LocateConnection(this.providerName, this.providerName, out failure));

      // Fallback entries are tried in order and the first non-null connection wins. Their failure
      // messages are not kept, so failure describes the first attempt only.
      if (connection == null && this.fallbackProviders.Length > 0) {
        foreach (var path in this.fallbackProviders) {
          connection = (this.CreateConnectionFromPath (this.providerName, path));
          if (connection != null) {
            break;
          }
        }
      }

      return connection;
    }

    /// <summary>
    /// Keeps name for the factory lookup but passes path as the type name used by the reflection
    /// step in LocateConnection.
    /// </summary>
    private DbConnection CreateConnectionFromPath(string name, string path) {
      string failure;
      DbConnection conn = LocateConnection(name, path, out failure);
      return conn;
    }

    private DbConnection LocateConnection (string pConName, string typeName, out string df) {
      // An empty name stops the chain with a message before DbProviderFactories is reached.
      if (string.IsNullOrEmpty(pConName)) {
        df = "The cache provider cannot be empty.";
        return null;
      }

      df = "";
      // A comma marks a type name followed by a library name. Such names are handled only by
      // LoadFromAssemblyName, and none of the later steps run for them.
      if (pConName.IndexOf (',') > -1) {
        return LoadFromAssemblyName(pConName);
      }

      DbConnection connection = null;
      if(string.Compare(pConName
                       , "Community.CsharpSqlite.SQLiteClient.SqliteConnection"
                       , true) == 0) { //case insensitive comparison

        //It does not support the DbProviderFactories, so need to copy conn.csharpsqlite.dll to target install directory.
        connection = ConnectionFactories.CsharpSqliteFactory.CreateConnection ();
        this.providerName = pConName;
      }
      
      // If either or both the libraries are
      // not present in the path then the line below fails
      if (connection == null && (connection = CreateFromFactory (pConName, out df)) != null) {
        this.providerName = pConName;
      }
      
      // Last step, a reflection lookup of typeName. providerName is set to pConName after this
      // step whether or not a connection was found.
      if(connection == null) {
        connection = this.CreateFromAssembly (System.Reflection.Assembly.GetExecutingAssembly(), typeName, pConName); //System.Data.Common.DbConnection
          this.providerName = pConName; //The native library is located.
        }
      return connection;
      }

    private DbConnection LoadFromAssemblyName (string dv) {
      string nm = "";
      string libname = "";

      // Splits on commas and drops empty parts: Lib.Conn, Lib gives type Lib.Conn and library Lib,
      // and parts after the second are ignored. With fewer than two parts libname stays empty, and
      // null is returned.
      if (dv.IndexOf (',') > -1) {
        string[] names = dv.Split (new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        if (names.Length > 1) {
          nm = names [0].Trim ();
          libname = names [1].Trim ();
    }
      }
      System.Data.Common.DbConnection connection = null;

      if (connection == null && !string.IsNullOrEmpty (libname)) {
        try {
          System.Reflection.Assembly executingAssm = null;

          try {
            // First tries libname.dll in the executing assembly's directory; load errors are
            // caught and ignored so the next strategy runs.
            string filepath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), libname + ".dll");
            AssemblyName testAssemblyname = AssemblyName.GetAssemblyName(filepath);
            executingAssm = Assembly.Load (testAssemblyname);
          } catch (Exception e) {
            e.ToString ();
          }

          if (executingAssm == null) {
            try {
              // Next asks the runtime to load the library by partial name, again ignoring errors.
              executingAssm = Assembly.LoadWithPartialName (libname);
            }catch(Exception e) {
              e.ToString ();
      }
          }
      
          if (executingAssm != null) {
            Type t = executingAssm.GetType (nm);
            if (t != null) {
              System.Object con = null;
              try {
                // A public parameterless constructor is tried first. If that throws, a one-row
                // table holding the type's AssemblyQualifiedName is passed to
                // DbProviderFactories.GetFactory(DataRow) to get a factory instead.
                con = System.Activator.CreateInstance(t);
              } catch(Exception e) {
                e.ToString (); 
                //Irregular code for CData connector
                System.Data.DataTable tempTable = new System.Data.DataTable ();
                tempTable.Columns.Add ("AssemblyQualifiedName");
                System.Data.DataRow row = tempTable.NewRow ();
                row ["AssemblyQualifiedName"] = t.AssemblyQualifiedName;

                con = DbProviderFactories.GetFactory (row);
              }

              // The object may be a factory or a connection, and either way providerName becomes
              // the full comma-separated string. Any other object leaves connection null.
              if (con is DbProviderFactory) {
                connection = ((DbProviderFactory)con).CreateConnection ();
                this.providerName = dv;
              } else if (con is DbConnection) {
                connection = (DbConnection)con;
                this.providerName = dv;
              }
            }
          }
        } catch (Exception e) {
          // Any other failure is swallowed, and null is returned.
          e.ToString ();
        }
      }
      return connection;
    }

    private DbConnection CreateFromAssembly (Assembly assembly, string typeName, string datasource) {
      DbConnection con = null;
      // Searches the executing assembly first, then Type.GetType, which needs an
      // assembly-qualified name for types outside the calling assembly and mscorlib.
      Type type = assembly.GetType (typeName);
      if (type == null) {
        type = Type.GetType (typeName);
      }
      if (type != null) {
        object con1 = null;
        try {
          // true allows a non-public parameterless constructor. On failure, the same DataRow route
          // to a factory is used as in LoadFromAssemblyName.
          con1 = System.Activator.CreateInstance(type, true);
        } catch(Exception) {
          System.Data.DataTable tempTable = new System.Data.DataTable ();
          tempTable.Columns.Add ("AssemblyQualifiedName");
          System.Data.DataRow row = tempTable.NewRow ();
          row ["AssemblyQualifiedName"] = type.AssemblyQualifiedName;

          con1 = DbProviderFactories.GetFactory (row);
        }
        if (con1 is DbProviderFactory) {
          con = ((DbProviderFactory)con1).CreateConnection ();
          this.providerName = datasource;
        } else if (con1 is DbConnection) {
          con = (DbConnection)con1;
          this.providerName = datasource;
        }
      }
      return con;
    }
    
    private DbConnection CreateFromFactory (string pNLibraryPath, out string df) {
      df = "";
      try {
        // GetFactory throws for an unregistered invariant name; its message becomes df, and null
        // is returned.
        var dbProv = DbProviderFactories.GetFactory (pNLibraryPath);
        if(dbProv != null) {
          return dbProv.CreateConnection ();
        }
      } catch (Exception e) {
        df = e.Message;
      }
      return null;
    }
    
    //The Datatype Configuration

    public virtual string GetQuoteFormat () {
      // Double-quote format used by FormatQuotedName and GetQuoteOptions, e.g. Orders becomes
      // Orders wrapped in double quotes.
      return "\"{0}\"";
    }

    /// <summary>
    /// Convert date time from database specific handler to native value.
    /// </summary>
    public virtual object ConvertParameterValue (object value, System.Data.DbType targetType) {
      return value;
    }

    /// <summary>
    /// Convert the max length of byte to DbType.
    /// </summary>
    public virtual DbType MapParameterType(DbType type) {
      return type;
    }
    
    public virtual SqlDialect2 GetSqlDialectOptions () {
      return null;
    }

    public virtual string GetDecimalTypeName(int precision, int scale) {
      // Clamps in order: precision to 1..GetMaxPrecision, scale to 0..GetMaxScale, then scale to
      // at most precision. With both maxima at 18, (25, 20) gives decimal(18, 18) and (0, -3)
      // gives decimal(1, 0).
      if (precision < 1) precision = 1;
      if (precision > this.GetMaxPrecision()) precision = this.GetMaxPrecision();
      if (scale < 0) scale = 0;
      if (scale > this.GetMaxScale()) scale = this.GetMaxScale();
      if (scale > precision) scale = precision;

      return "decimal(" + precision + ", " + scale + ")";
    }

    public virtual String GetAutoIncrementSyntax () {
      return " INTEGER Primary Key AUTOINCREMENT ";
    }

    /// <summary>
    /// Defaults to the maximum precision, so the scale limit in GetDecimalTypeName equals the
    /// precision limit unless overridden.
    /// </summary>
    protected internal virtual int GetMaxScale () { //Because it can be increased from some code, use property method.
      return this.GetMaxPrecision ();
    }

    public virtual String GetQuotedIdentifier () {
      return this.GetIdentifierQuote ();
    }
    
    public virtual bool SupportsTransactions () {
      return true;
    }

    public virtual bool SupportsBatchUpdates () {
      return true;
    }

    public virtual bool SupportsOutputParameters () {
      return true;
    }

    public virtual bool SupportsReturningKeys () {
      return false;
    }

    public virtual bool SupportsUnicodeStrings () {
      return false;
    }

    public virtual ReplacementTemplate GetQuoteOptions () {
      // Built once from the overridable format and capability methods, then reused.
      // SetQuoteOptions replaces it, and passing null makes the next call rebuild.
      if(quoteOptions == null) {
        quoteOptions = new ReplacementTemplate(this.GetQuoteFormat(), this.GetParameterFormat(), this.SupportsIdentityInsert(), this.SupportsQuotedNames(), this.SupportsNamedParameters(), this.SupportsReturningKeys(), this.SupportsUnicodeStrings(), false);
      }
      return quoteOptions;
    }

    public virtual bool SupportsBulkOperations () {
      return true;
    }

    public void SetQuoteOptions (ReplacementTemplate pJ) {
      quoteOptions = pJ;
    }

    public virtual string GetParameterFormat () {
      return "@{0}";
    }

    public bool IsConnected () {
      return this.isConnected;
    }

    /// <summary>
    /// Identifies and returns a corresponding handler class instance.
    /// </summary>
    public static DataProviderBase GetAdapterForProvider(string handler) {
      // handler must not be null, since ToUpper is called on it. The lookup ignores letter case
      // through upper-casing, but the prefix test below is case-sensitive.
      DataProviderBase ahx = Handlers.GetItem(handler.ToUpper ());

      if (ahx != null) {
        // A registered instance comes back through ResolveAdapter. Unknown names get a new handler
        // on each call: a configured one for the prefix, a standard SQL one otherwise.
        ahx = ahx.ResolveAdapter();
      } else if (handler.StartsWith ("System.Data.CData.")) {
        ahx = new ConfiguredDialect (handler);
      } else {
        ahx = new SqlStandardDialect2 (handler);
  }
      return ahx;
    }

    /// <summary>
    /// Returns a create query statement.
    /// </summary>
    public virtual String RenderCommand(SqlText q) {
      FormulaPrinter s;
      // Without dialect options, which the base never supplies, the printer falls back to the
      // Sqlite dialect; quote options are applied before printing.
      if (this.GetSqlDialectOptions () == null) {
        s = FormulaPrinter.ForName ("Sqlite");
      } else {
        s = FormulaPrinter.ForDialect (this.GetSqlDialectOptions ());
      }

      s.SetOptions (this.GetQuoteOptions ());
      return s.Print (q.GetQueryNode ());
    }

    public string FormatIdentifier(string identifier) {
      // Upper-cases the whole quoted result only for OracleDialect2 and its subclasses, e.g.
      // orders becomes ORDERS inside that dialect's quotes.
      return this is OracleDialect2 ? this.FormatQuotedName(identifier).ToUpper() : this.FormatQuotedName(identifier);
        }
    
    /// <summary>
    /// The base returns null; a dialect with its own bulk update statement overrides this.
    /// </summary>
    public virtual string BuildBulkUpdate (string tn, string tcn, TypedList<string> keys, int[] pks) {
      return null;
    }

    public virtual string GetEscapeSequence() {
      return null;
    }
    
    /// <summary>
    ///  Returns the fully qualified name.
    /// </summary>
    public virtual string FormatQuotedName(string o) {
      // The name is inserted into the quote format unchanged, e.g. format [{0}] and Orders give
      // [Orders].
      return string.Format (this.GetQuoteFormat (), o);
    }

    private bool isConnected = false;
    /// <summary>
    /// Starts as an empty array rather than null, so the Length checks in ResolveProviderName and
    /// CreateConnection need no null test.
    /// </summary>
    private string[] fallbackProviders = new string[0];
  }
}
