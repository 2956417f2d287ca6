/*
 * Supplies the data provider's connection pooling, connection-setting access and SQL function
 * support. ConnectionPool.OpenConnection parses a connection string, then reuses an idle
 * PooledConnection with a matching key, opens a new pooled one, or opens an unpooled one.
 * PooledConnection.Release hands a connection back through ReleaseConnection. Opens, releases and
 * a shared timer sweep idle connections that are past their expiration, and the static pool list
 * and timer are guarded by one SyncRoot lock. ConnectionProperties exposes a connection's settings
 * by key, and DelegatingConnection forwards a Database's calls to an inner session. The
 * FunctionBase and FunctionDefinition hierarchies supply CASE, CAST, SCOPE_IDENTITY and aggregates
 * with parameter bounds and result-type inference.
 */
using System;
using System.Threading;

namespace DataProvider {

  ////////////////////////////////////////////////
  // Connection properties
  ////////////////////////////////////////////////
  internal class ConnectionProperties : IStringResolver
  {
    /// <summary>
    /// The wrapped connection that every lookup and update goes through; the constructor stores it
    /// as given, with no null check.
    /// </summary>
    internal MongoConnection connection;

    public ConnectionProperties(MongoConnection conn)
    {
      this.connection = conn;
    }

    /// <summary>
    /// Resolves keyName in a fixed order: "_hashcode", then a name accepted by
    /// ColumnDefinitionBuilder.W with "connectionobject", then "_defaultlocation", and finally any
    /// other name as a plain setting. A null keyName throws at the first Equals call.
    /// </summary>
    public String GetProperty(String keyName)
    {
      String returnValue = null;

      if (keyName.Equals("_hashcode"))
      {
        returnValue = connection.GetNameToken();
      }
      else if (ColumnDefinitionBuilder.W(keyName, "connectionobject"))
      {
        returnValue = connection.ToConnectionString(false);
      }
      else if (keyName.Equals("_defaultlocation"))
      {
        // A configured Location setting wins; the fallback below runs only when it is null or
        // empty.
        returnValue = connection.GetSetting("Location");

        if (returnValue == null || returnValue.Length == 0)
        {
          // Falls back to a value derived from the cache metadata; any exception is swallowed, so
          // the null or empty setting stays the result.
          try { returnValue = new TVg(connection.GetCacheMetadata()).I(); }
          catch (Exception) { }
        }
      }
      else
      {
        returnValue = connection.GetSetting(keyName);
      }

      return(returnValue);
    }

    /// <summary>
    /// Only underscore-prefixed names are writable. "_hashcode" is excluded because GetProperty
    /// answers it from the connection's name token rather than from settings. A rejected name
    /// returns null and an accepted one returns keyValue, so callers can tell the two apart.
    /// </summary>
    public String SetProperty(String keyName, String keyValue)
    {
      if (!keyName.StartsWith("_") || keyName.Equals("_hashcode"))
      {
        return null;
      }
      connection.SetSetting(keyName, keyValue);
      return(keyValue);
    }

    public String[] GetPropertyNames()
    {
      ItemList<String> keyNames = connection.GetPropertyNames();

      // Lists "connectionobject" alongside the connection's own property names, even though
      // GetProperty computes it instead of reading a setting.
      keyNames.Add("connectionobject");

      String[] keys = keyNames.M(typeof(String));
      return(keys);
    }

    public String GetConnectionKeyName()
    {
      return("_connection");
    }

  }


  ////////////////////////////////////////////////
  // Pooled connection
  ////////////////////////////////////////////////
  internal class PooledConnection : MongoConnection, IFlushable
  {
    /// <summary>
    /// State codes held in state. A new PooledConnection starts Idle because state is initialised
    /// to 0. OpenConnection sets InUse, ReleaseConnection sets Idle and Close sets Expired, and
    /// nothing here moves a connection out of Expired.
    /// </summary>
    public static readonly int Idle = 0;
    public static readonly int InUse = 1;
    public static readonly int Expired = 2;

    private int state = 0;
    /// <summary>
    /// Clock.u() reading after which an Idle connection may be swept; it is set to the idle timeout
    /// plus the current reading on each hand-out and release.
    /// </summary>
    private long expiration = 0L;
    /// <summary>
    /// Pool key from getConnectionKey. It stays null for connections opened without pooling, which
    /// is how Release knows to close them instead of pooling them.
    /// </summary>
    private String connectionHash = null;

    public PooledConnection(String providerName) : base(providerName) {}

    public override IQueryBuilder CreateSessionCommand()
    {
      return(new CommandFactory());
    }

    /// <summary>
    /// Returns the state code (Idle, InUse or Expired) whatever its name suggests; pool code
    /// compares the result with those constants.
    /// </summary>
    public int GetSettings()
    {
      return(state);
    }

    public long GetExpiration()
    {
      return(expiration);
    }

    /// <summary>
    /// Returns the pool key set by SetConnectionHash, or null for an unpooled connection;
    /// OpenConnection matches it against the requested key.
    /// </summary>
    public String IsReadyState()
    {
      return(connectionHash);
    }

    public void SetState(int newState)
    {
      state = newState;
    }

    public void SetExpiration(long time)
    {
      expiration = time;
    }

    public void SetConnectionHash(String hash)
    {
      connectionHash = hash;
    }

    /// <summary>
    /// A pooled connection is handed back to the pool's idle set without being closed. A connection
    /// opened without pooling has no pool key, so it is closed instead.
    /// </summary>
    public void Release()
    {
      // An expired connection has already been closed, so releasing it again does nothing.
      if (state == Expired)
      {
        return;
      }

      // For an unpooled connection, Close marks it Expired, so the ReleaseConnection call below
      // returns at its Expired check without touching the pool.
      if (connectionHash == null)
      {
        Close();
      }

      try
      {
        // Instance stays null until Initialize runs; without it a pooled connection is left in its
        // current state.
        if (ConnectionPool.Instance != null)
        {
          ConnectionPool.Instance.ReleaseConnection(this);
        }
      }
      catch (Exception ex)
      {
        // Any failure while returning the connection surfaces as a DataAccessException built from
        // the caught exception.
        throw new DataAccessException("CoreException", NameUtil.Ag(ex));
      }
    }

    /// <summary>
    /// Marking Expired before closing the base connection makes Release and ReleaseConnection
    /// ignore this connection from then on, and the sweeps, which select only Idle entries, never
    /// pick it.
    /// </summary>
    public override void Close()
    {
      state = Expired;
      base.Close();
    }
  }


  ////////////////////////////////////////////////
  // Connection pool
  ////////////////////////////////////////////////
  internal class ConnectionPool : ISessionStore
  {
    /// <summary>
    /// Process-wide pool used by PooledConnection.Release; created once by Initialize.
    /// </summary>
    public static ISessionStore Instance;

    // Class Variables
    private String providerName;
    /// <summary>
    /// Idle timeout, used for the timer schedule and added to Clock.u() for expirations. Every
    /// pooled OpenConnection overwrites it and ReleaseConnection reuses it, so the latest
    /// connection string's timeout applies to later releases.
    /// </summary>
    private int defPoolCheckIdleTime = 0;

    ///////////////////////////////////////////////////
    // Connection string keys
    ///////////////////////////////////////////////////
    private static readonly object SyncRoot = new object();
    /// <summary>
    /// Connection-string keys that control pooling; getConnectionKey leaves them out of the pool
    /// key so they do not split the pool.
    /// </summary>
    public static readonly String UsePoolingKey = "useconnectionpooling";
    protected internal static readonly String PoolMaxSizeKey = "poolmaxsize";
    protected internal static readonly String PoolWaitTimeKey = "poolwaittime";
    protected internal static readonly String PoolIdleTimeoutKey = "poolidletimeout";

    // Class Static Variables
    private static ObjectPool<PooledConnection> poolChain = new ObjectPool<PooledConnection>();
    /// <summary>
    /// Single timer shared by all pools. It is created on the first pooled open and disposed once a
    /// sweep leaves the pool empty, so a later pooled open creates it again.
    /// </summary>
    private static System.Threading.Timer poolCleaner = null;

    public ConnectionPool()
    {
      providerName = "Data Provider";
    }

    public ConnectionPool(String providerName)
    {
      this.providerName = providerName;
    }

    /// <summary>
    /// Creates the shared instance only on the first call; later calls keep the original provider
    /// name.
    /// </summary>
    public static void Initialize(String providerName) 
    {
      if (Instance == null) 
      {
        ConnectionPool.Instance =
          new ConnectionPool(providerName);
      }
    }

    /// <summary>
    /// Returns an opened connection for connString. With pooling on, the search, creation and wait
    /// all run under SyncRoot, so only one caller at a time scans or grows the pool. Without
    /// pooling, each call opens a fresh connection with no pool key, and Release later closes it.
    /// </summary>
    public IDataSource OpenConnection(String connString)
    {
      // Create a Parameter Collection for given connection string
      ColumnConverter connStringParam =
        BulkInserter.X(connString);

      // Check whether to use Connection Pooling 
      if (NameUtil.TT((String)connStringParam.C(ConnectionPool.UsePoolingKey), false))
      {
        // Missing values fall back to a limit of 100 connections, no wait deadline and an idle
        // timeout of 60; the wait and timeout values are multiplied by 1000.
        int maxPoolSize =
          NameUtil.l((String)connStringParam.C(ConnectionPool.PoolMaxSizeKey), 100);

        // Example: poolwaittime=5 gives 5000. A value of 0 leaves poolWaitTime at 0, which the
        // loop below treats as waiting with no deadline.
        long poolWaitTime =
          NameUtil.l((String)connStringParam.C(ConnectionPool.PoolWaitTimeKey), 0) * 1000;

        // Example: poolidletimeout=30 gives 30000, used as the timer's due time and period and as
        // the offset added to each connection's expiration.
        defPoolCheckIdleTime =
          NameUtil.l((String)connStringParam.C(ConnectionPool.PoolIdleTimeoutKey), 60) * 1000;

        String connectionKey =
          getConnectionKey(connStringParam);

        lock(ConnectionPool.SyncRoot)
        {
          // The timer's schedule comes from the open that creates it; later opens with a different
          // timeout do not change it.
          if (poolCleaner == null)
          {
            poolCleaner = new System.Threading.Timer(cleanUpIdleConnectionPool, null, defPoolCheckIdleTime, defPoolCheckIdleTime);
          }

          if (poolWaitTime > 0)
          {
            // Turns the relative wait into an absolute deadline on the Clock.u() scale; with
            // poolWaitTime 0 it stays 0 and the loop has no deadline.
            poolWaitTime += Clock.u();
          }

          // Each pass reuses an idle connection with the same key if one exists. Otherwise it
          // grows the pool while below maxPoolSize, and failing that it sweeps and waits before
          // trying again.
          while (poolWaitTime <= 0 || (Clock.u() < poolWaitTime))
          {
            for (int z = 0; z < poolChain.C(); z++)
            {
              PooledConnection pooledConn = poolChain.u(z);
              // Only Idle connections whose pool key equals this request's key are reused, so
              // connections opened with different settings never mix.
              if ((pooledConn.GetSettings() == PooledConnection.Idle)
                  && (connectionKey.Equals(pooledConn.IsReadyState())))
              {
                // Setting InUse before returning keeps the sweeps, which remove only Idle
                // connections, from closing it while the caller holds it.
                pooledConn.SetExpiration(defPoolCheckIdleTime + Clock.u());
                pooledConn.SetState(PooledConnection.InUse);

                return(pooledConn);
              }
            }

            // A maxPoolSize of 0 or less disables the limit, so a new connection is created
            // whenever no idle match exists. Example: with maxPoolSize 2 and two in-use
            // connections, the caller sweeps and waits instead.
            if (maxPoolSize > 0 && !(poolChain.C() < maxPoolSize))
            {
              cleanUpIdleConnectionPool(null);
              // Waits on the same SyncRoot that ReleaseConnection passes to PoolWaiter.M after
              // returning a connection.
              PoolWaiter.j(SyncRoot, 20);
            }
            else
            {
              PooledConnection pooledConn = new PooledConnection(providerName);
              pooledConn.SetExpiration(defPoolCheckIdleTime + Clock.u());
              pooledConn.SetState(PooledConnection.InUse);
              pooledConn.SetConnectionHash(connectionKey);

              // Options are applied before Open, so the connection opens with every
              // connection-string setting, including the pooling keys.
              configureConnection(pooledConn, connStringParam);

              pooledConn.Open();

              // The connection is added only after Open succeeds, so a failed open throws out of
              // the lock without leaving an entry in the pool.
              poolChain.Add(pooledConn);

              return(pooledConn);
            }
          }

          // Reached only when a deadline was set and Clock.u() passed it while the pool stayed
          // full.
          throw new DataAccessException("EvdeFenPooledConnection", "Timeout exceeded when opening pooled connection.");
        }
      }

      // When Connection Pooling option is not selected, just create a new connection
      cleanUpIdleConnectionPool(null);

      // Unpooled connections never join poolChain and never get a pool key; a sweep of expired
      // idle pooled connections still runs first.
      PooledConnection conn = new PooledConnection(providerName);
      configureConnection(conn, connStringParam);

      conn.Open();

      return(conn);
    }

    /// <summary>
    /// Returns a pooled connection to the Idle state. The cast throws if conn is not a
    /// PooledConnection, and a null or already expired connection is ignored.
    /// </summary>
    public void ReleaseConnection(IDataSource conn)
    {
      PooledConnection pooledConn =
        (PooledConnection)conn;

      if ((pooledConn == null) 
        || pooledConn.GetSettings() == PooledConnection.Expired)
      {
        return;
      }

      lock(ConnectionPool.SyncRoot)
      {
        // Releasing restarts the idle countdown: the connection can be swept once Clock.u()
        // reaches the current reading plus defPoolCheckIdleTime.
        pooledConn.SetExpiration(defPoolCheckIdleTime + Clock.u());
        pooledConn.SetState(PooledConnection.Idle);

        // The driver's state is reset before the connection can be handed to another caller.
        pooledConn.GetDriver().ResetState();
        
        PoolWaiter.M(SyncRoot);
      }

      // This sweep runs after the lock is released, but cleanUpIdleConnectionPool takes SyncRoot
      // again itself.
      cleanUpIdleConnectionPool(null);
    }

    /// <summary>
    /// Removes and closes Idle connections whose expiration has passed, as
    /// cleanUpIdleConnectionPool does, but never disposes the timer; close failures are ignored.
    /// </summary>
    public void RemoveExpired() 
    {
      lock(ConnectionPool.SyncRoot)
      {
        for (int z = 0; z < poolChain.C(); z++)
        {
          PooledConnection pooledConn = poolChain.u(z);
          if (pooledConn.GetSettings() == PooledConnection.Idle
              && pooledConn.GetExpiration() <= Clock.u())
          {
            // z is stepped back after poolChain.A(z), so the same index is examined again on the
            // next pass.
            poolChain.A(z);
            z--;

            try { pooledConn.Close(); }
            catch (Exception) { }
          }
        }
      }
    }

    /// <summary>
    /// The timer callback and the explicit sweeps share this method, and state is unused. It holds
    /// SyncRoot, so it serialises with opens and releases; calling it from inside OpenConnection's
    /// lock works because C# lock is re-entrant for the owning thread.
    /// </summary>
    private static void cleanUpIdleConnectionPool(Object state)
    {
      lock (ConnectionPool.SyncRoot)
      {
        // Close idle connections that have expired
        for (int z = 0; z < poolChain.C(); z++)
        {
          PooledConnection pooledConn = poolChain.u(z);
          if (pooledConn.GetSettings() == PooledConnection.Idle 
              && pooledConn.GetExpiration() <= Clock.u())
          {
            poolChain.A(z);
            z--;

            // Marking Expired makes any later Release or ReleaseConnection on this instance return
            // without acting.
            pooledConn.SetState(PooledConnection.Expired);
            try { pooledConn.Close(); }
            catch (Exception) { }
          }
        }

        // Dispose cleaning timer if there is no connection to use
        if (poolChain.C() == 0 && poolCleaner != null)
        {
          // Once no connections remain, the timer is disposed and cleared, so the next pooled
          // OpenConnection starts a new one.
          poolCleaner.Dispose();
          poolCleaner = null;
        }
      }
    }

    // Generate Connection Key to do Connection Pooling effectively
    private static String getConnectionKey(ColumnConverter connStringParam)
    {
      // Builds the pool key from the connection-string entries sorted by name, so the same
      // settings given in a different order map to the same key.
      ConnectionStringWriter connKey = new ConnectionStringWriter();

      // Sort the Connection String alphabetically and
      // Don't include 'UseConnectionPooling', 'MaxPoolSize', 'PoolWaitTime', 'PoolIdleTimeOut', 
      // custom connection attributes
      NodeList t =
        new NodeList();

      ItemEnumerator e =
        connStringParam.l();

      while (e.PR())
      {
        String key = (String)e.Pa();
        t.Add(key);
      }

      // Sorting fixes the order of entries in the key. Example: entries b and a, given in either
      // order, are both written a then b.
      t.Sort();

      // Generate key
      for (int z = 0; z < t.W(); z++)
      {

        String key = (String)t.T(z);
        object objectValue = connStringParam.C(key);
        // Entries whose value is not a String are left out of the key.
        if (!(objectValue is String))
        {
          continue;
        }

        String _value = (String)objectValue;

        // Pool-control keys and underscore-prefixed keys are excluded, so two strings that differ
        // only in those still share idle connections.
        if (NameUtil.TF(key, ConnectionPool.UsePoolingKey)
            || NameUtil.TF(key, ConnectionPool.PoolMaxSizeKey)
            || NameUtil.TF(key, ConnectionPool.PoolWaitTimeKey)
            || NameUtil.TF(key, ConnectionPool.PoolIdleTimeoutKey)
            || key.StartsWith("_"))
        {
          // Do nothing
        }
        else
        {
          connKey.Y(key, _value);
        }
      }

      // Return connection Key
      return(connKey.Y());
    }

    
    // Copy all the Connection String attributes to Pooled Connection Properties
    private void configureConnection(MongoConnection destConn, ColumnConverter connStringParam)
    {
      // Copies every connection-string entry onto the connection via SetOption, with no filtering;
      // a value that is not a String fails the cast.
      ItemEnumerator destEnumeration =
        connStringParam.l();

      while (destEnumeration.PR())
      {
        String key = (String)destEnumeration.Pa();
        String value = (String)connStringParam.C(key);

        destConn.SetOption(key, value);
      }
     
    }
  }

}
namespace DataProvider {

  /// <summary>
  /// Builds plain System.Exception instances whose messages come from a fixed table of numeric
  /// error codes.
  /// </summary>
  internal sealed class ExceptionFactory
  {

    internal static System.Exception CreateException(int errCode) 
    {
      System.Exception ex = 
          new System.Exception(GetErrorMessage(errCode));

      return(ex);
    }

    /// <summary>
    /// Appends the detail after a colon. Example: code 201 with "x" gives "Cannot execute a command
    /// on a closed connection.:x".
    /// </summary>
    internal static System.Exception CreateExceptionWithDetail(int errCode, String s) 
    {
      System.Exception ex =
          new System.Exception((GetErrorMessage(errCode) + ":" + s));

      return (ex);
    }

    /// <summary>
    /// Unknown codes map to an empty string, so CreateException then produces an exception with an
    /// empty message.
    /// </summary>
    internal static String GetErrorMessage(int errCode)
    {
      Object errMessage = null;

      switch (errCode)
      {
        case 101:
          errMessage = "The command could not be executed within the specified timeout.";
          break;
        case 240:
          errMessage = "You must specify a connection object before executing the command.";
          break;
        case 201:
          errMessage = "Cannot execute a command on a closed connection.";
          break;
        case 200:
          errMessage = "The connection is already open.";
          break;
        case 301:
          errMessage = "Cannot access values on result set without calling Read() at least once.";
          break;
        case 300:
          errMessage = "Cannot read a closed data reader.";
          break;
        case 302:
          errMessage = "Cannot read past the last record in the result set.";
          break;
        case 450:
          errMessage = "The specified command cannot be executed when offline.";
          break;
        case 401:
          errMessage = "Unable to resolve the function name.";
          break;
        case 402:
          errMessage = "Cannot execute the command. SQL join is not supported.";
          break;
        case 403:
          errMessage = "SQL Server requires OrderBy clause to be set when Limit is used.";
          break;
        case 404:
          errMessage = "The cache database selected does not support for renaming a table.";
          break;
        case 405:
          errMessage = "The primary key must be specified to make changes.";
          break;
        case 406:
          errMessage = "The auto-increment field must be a primary key.";
          break;
        case 407:
          errMessage = "The table can only have one auto-increment field.";
          break;
        case 408:
          errMessage = "The auto-increment field must be an integer.";
          break;
        case 409:
          errMessage = "The table can only have one primary key when there is a auto-increment field.";
          break;
        default:
          errMessage = "";
          break;

      } // End of switch

      return((String)errMessage);
    }

    /// <summary>
    /// Returns the same exception instance; the cast neither wraps nor copies it.
    /// </summary>
    internal static Exception Wrap(Exception ex) 
    {
      Exception newException = 
          (Exception)ex;

      return(newException);
    }
    
  } // End of ExceptionFactory

} // End of DataProvider namespace
namespace DataProvider {

  /// <summary>
  /// SCOPE_IDENTITY reads a value from the last command's first result row and picks the column
  /// from the connection's column specs.
  /// </summary>
  internal sealed class ScopeIdentityFunction : FunctionDefinition
  {
    public ScopeIdentityFunction() : base("SCOPE_IDENTITY", 16, 0, 0) {}

    public override object Evaluate(object[] funcParams)
    {
      // Index 0 is used as the connection, and at least one parameter is required before
      // anything is looked up.
      if (funcParams == null || funcParams.Length < 1)
      {
        return(null);
      }

      // A non-null first parameter that is not an Oh makes this cast throw, outside the try block.
      Oh conn = 
          (Oh)funcParams[0];

      if (conn != null)
      {
        MongoConnection sConn =
          (MongoConnection)conn.j();

        if (sConn != null)
        {
          // The event sink is taken as the last command context; when there is none, the function
          // yields null.
          CommandContext lastCmd =
            (CommandContext)sConn.GetEventSink();

          if (lastCmd != null)
          {
            try
            {
              // The column specs come from the last command's catalog, schema and server names.
              // Any exception in this lookup or below is swallowed and the function returns null.
              ScriptText row =
                sConn.GetColumnSpecs(lastCmd.GetCatalogName(), lastCmd.GetSchemaName(), lastCmd.GetServerName());

              // The first column for which row.tg(i) holds decides the result; columns failing
              // that test are skipped.
              for (int i = 0; i < row.s(); i++)
              {
                if (!row.tg(i))
                {
                  continue;
                }

                String colName = 
                  (String)row.p(i);

                ItemList<IPropertyBag> colInfo =
                  lastCmd.GetLastResults();

                if (colInfo != null && colInfo.G() > 0 && colName != null)
                {
                  // The column name is lowercased before the lookup in the first result bag. The
                  // value is returned even when null, and later columns are not tried.
                  Object result =
                    colInfo.iJ(0).cg(colName.ToLower());

                  return(result);
                }
              }
            }
            catch (Exception) {}
          }
        }
      }

      return(null);
    }
  } // End of ScopeIdentityFunction

} // End of DataProvider namespace
namespace DataProvider {

  /// <summary>
  /// Base for functions whose parameter counts ValidateParameters checks against fixed bounds; in
  /// the range case a negative bound means unbounded.
  /// </summary>
  internal abstract class FunctionBase : IRowStatus
  {

    ////////////////////////////////////////////////
    // Class Variables
    ////////////////////////////////////////////////
    private readonly String fName;
    private readonly int fDataType;
    private readonly int fMin;
    private readonly int fMax;

    ////////////////////////////////////////////////
    // Protected static fields
    ////////////////////////////////////////////////
    protected static TTc Converter = new TTc();

    ////////////////////////////////////////////////
    // Constructors
    ////////////////////////////////////////////////
    public FunctionBase(String functionName, int fDataType, int feMin, int feMax)
    {
      this.fName = functionName;
      this.fDataType = fDataType;
      this.fMin = feMin;
      this.fMax = feMax;
    }

    ////////////////////////////////////////////////
    // Protected functions
    ////////////////////////////////////////////////
    protected void ValidateParameters(Object[] funcParams)
    {
      // A null parameter array counts as zero parameters.
      int paramLen = (funcParams == null) ? 0 : funcParams.Length;

      // Equal bounds demand exactly that many parameters, with a fixed message for 0 to 5, 7 and
      // 8. Any other equal bound matches no branch, so no count is rejected.
      if (fMin == fMax)
      {
        if (fMin == 0 && paramLen != 0)
        {
          throw SqlErrors.r("Function", SqlErrors.W("No parameters are accepted."));
        }
        else if (fMin == 1 && paramLen != 1)
        {
          throw SqlErrors.r("Function", SqlErrors.W("You must set one parameter."));
        }
        else if (fMin == 2 && paramLen != 2)
        {
          throw SqlErrors.r("Function", SqlErrors.W("Two parameters are required."));
        }
        else if (fMin == 3 && paramLen != 3)
        {
          throw SqlErrors.r("Function", SqlErrors.W("You must set three parameters."));
        }
        else if (fMin == 4 && paramLen != 4)
        {
          throw SqlErrors.r("Function", SqlErrors.W("You must set four parameters."));
        }
        else if (fMin == 5 && paramLen != 5)
        {
          throw SqlErrors.r("Function", SqlErrors.W("You must set five parameters."));
        } else if (fMin == 7 && paramLen != 7) 
        {
          throw SqlErrors.r("Function", SqlErrors.W("You must set seven parameters."));
        } else if (fMin == 8 && paramLen != 8) 
        {
          throw SqlErrors.r("Function", SqlErrors.W("Eight parameters are required."));
        }
      }
      else
      {
        // Unequal bounds are checked separately, and a negative bound skips its check. Example:
        // CASE uses 1 to 255, so 0 or 256 parameters throw while 255 passes.
        if (fMin > -1 && paramLen < fMin)
        {
          throw SqlErrors.r("Function", SqlErrors.W("You must set {0} to {1} parameters.", fMin, fMax));
        }
        if (fMax > -1 && paramLen > fMax)
        {
          throw SqlErrors.r("Function", SqlErrors.W("You must set {0} to {1} parameters.", fMin, fMax));
        }
      }
    }

    ////////////////////////////////////////////////
    // Public functions
    ////////////////////////////////////////////////
    abstract public object Evaluate(object[] funcParams);

    public String GetName()
    {
      return(fName);
    }

    public int GetTypeCode()
    {
      return(fDataType);
    }

    /// <summary>
    /// False here; AggregateFunctionBase overrides it to return true.
    /// </summary>
    public virtual bool IsAggregate()
    {
      return(false);
    }

    public int GetMaxParameters()
    {
      return(fMax);
    }

    public int GetMinParameters()
    {
      return(fMin);
    }

    /// <summary>
    /// Defaults to row-independent; ResultTypeFunction is the only class here that reports true.
    /// </summary>
    public virtual Boolean IsRowDependent()
    {
      Boolean isAggregatingFunction =
        false;

      return(isAggregatingFunction);
    }

  } // End of FunctionBase

  /// <summary>
  /// Parallel base carrying the same name, type code and bounds as FunctionBase, but without
  /// parameter validation, the shared Converter or IsAggregate.
  /// </summary>
  internal abstract class FunctionDefinition : IRowStatus
  {
    private readonly String fName;
    private readonly int fDataType;
    private readonly int fMin;
    private readonly int fMax;

    public FunctionDefinition(String functionName, int fDataType, int feMin, int feMax)
    {
      this.fName = functionName;
      this.fDataType = fDataType;
      this.fMin = feMin;
      this.fMax = feMax;
    }

    abstract public object Evaluate(object[] funcParams);

    public String GetName()
    {
      return(fName);
    }

    public int GetTypeCode()
    {
      return(fDataType);
    }

    public int GetMaxParameters()
    {
      return(fMax);
    }

    public int GetMinParameters()
    {
      return(fMin);
    }

    public virtual Boolean IsRowDependent()
    {
      return(false);
    }

  } // End of FunctionDefinition

  /// <summary>
  /// Its Evaluate always yields null and it reports itself row-dependent; its work is done by
  /// GetResultType, which infers a result type for an expression.
  /// </summary>
  internal sealed class ResultTypeFunction : FunctionDefinition
  {
    public ResultTypeFunction(String fName, int fDataType, int fMin, int fMax) : base(fName, fDataType, fMin, fMax) {}
    public override object Evaluate(object[] funcParams)
    {
      Object result = null;

      return(result);
    }
    public override bool IsRowDependent()
    {
      bool result = true;
      return (result);
    }
    /// <summary>
    /// Resolves the type in this order: an explicit type on expr; the literal's type for a
    /// BindingExpression; the column's type for a SourceMapping or ColumnExpression2, widened for
    /// SUM; and finally the function's own type code. -99 marks an unset type.
    /// </summary>
    public int GetResultType(ColumnExpression2 expr, TableSource dbObj)
    {
      ColumnRef exprObj = ((ColumnDefinition)expr).X();

      int sqlResultType = 
        (exprObj != null && exprObj.W() != null) ? 
          exprObj.W().p() : -99;

      if (sqlResultType != -99)
      {
        return(sqlResultType);
      }

      if (dbObj is BindingExpression)
      {
        SqlValue dColumn =
            ((BindingExpression)dbObj).im();

        return(dColumn.GetTypeCode());
      }

      if (dbObj is SourceMapping || dbObj is ColumnExpression2)
      {
        exprObj = ((ColumnDefinition)dbObj).X();

        if (exprObj != null && exprObj.W() != null)
        {
          // SUM widens its input: type 2 becomes 11, types 10 and 11 become 12, and other types
          // pass through. Example: SUM over a column typed 10 reports 12.
          if (NameUtil.TF(GetName(), "SUM"))
          {
            int currentSqlType = exprObj.W().p();

            switch (currentSqlType)
            {
              case 2:
                return(11);
              case 10:
              case 11:
                return(12);
              default:
                return(currentSqlType);
            }
          }
          else
          {
            // Other functions use their declared type code even when the argument has a type.
            return GetTypeCode();
          }
        }
      }

      return(GetTypeCode());
    }

  } // End of ResultTypeFunction

} // End of DataProvider namespace
namespace DataProvider {

  /// <summary>
  /// Forwards each Database call to innerSession. With no inner session, commands do nothing and
  /// queries return defaults: IsOpen reports true, GetTransactionCount 0, metadata lookups empty
  /// arrays and readers null.
  /// </summary>
  internal abstract class DelegatingConnection  : Database, IMetaDataListener
  {

    /// <summary>
    /// Wrapped session; may be null, and each forwarding method checks that before calling it.
    /// </summary>
    protected Database innerSession = null;
    /// <summary>
    /// Only stored and returned by SetListener and GetListener; no forwarding method here consults
    /// it.
    /// </summary>
    protected IMetaDataListener listener = null;

    public DelegatingConnection(Database conn) 
    {
      innerSession = conn;
    }

    public virtual ProviderOptions2 GetQueryResult()
    {
      if (innerSession != null)
      {
        return (innerSession.GetQueryResult());
      }
      return null;
    }

    public virtual void SetQueryResult(IDataSource p)
    {
      if (innerSession != null) 
      {
        innerSession.SetQueryResult(p);
      }
    }

    public virtual bool IsOpen()
    {
      if (innerSession != null) 
      {
        return (innerSession.IsOpen());
      } 
      else 
      {
        return (true);
      }
    }

    public virtual void SetAutoCommit(bool p) 
    {
      if (innerSession != null) 
      {
        innerSession.SetAutoCommit(p);
      }
    }

    public virtual void BeginTransaction() 
    {
      if (innerSession != null) 
      {
        innerSession.BeginTransaction();
      }
    }

    public virtual void CommitTransaction()
    {
      if (innerSession != null) 
      {
        innerSession.CommitTransaction();
      }
    }

    public virtual void RollbackTransaction() 
    {
      if (innerSession != null) 
      {
        innerSession.RollbackTransaction();
      }
    }

    public virtual int GetTransactionCount()
    {
      if (innerSession != null) 
      {
        return (innerSession.GetTransactionCount());
      } 
      else 
      {
        return (0);
      }
    }

    public virtual void SetTimeout(int p)
    {
      if (innerSession != null) 
      {
        innerSession.SetTimeout(p);
      }
    }

    /// <summary>
    /// Does nothing and, unlike the other methods, does not forward to innerSession; it is virtual,
    /// so a subclass can supply a reset.
    /// </summary>
    public virtual void ResetState() 
    {
    }

    public virtual String[] GetTableNames()
    {
      if (innerSession != null) 
      {
        return (innerSession.GetTableNames());
      } 
      else 
      {
        return (new String[0]);
      }
    }

    public virtual SchemaInfo[] GetColumns(String p)
    {
      if (innerSession != null) 
      {
        return (innerSession.GetColumns(p));
      } 
      else 
      {
        return (new SchemaInfo[0]);
      }
    }

    public virtual TableInfo[] GetIndexes(String p, String p2, String p3) 
    {
      if (innerSession != null) 
      {
        return (innerSession.GetIndexes(p, p2, p3));
      }
      return (new TableInfo[0]);
    }

    public virtual TableInfo[] GetProcedures(String p, String p2, String p3) {
      if (innerSession != null) 
      {
        return (innerSession.GetProcedures(p, p2, p3));
      }
      return (new TableInfo[0]);
    }

    public virtual ColumnInfo[] GetForeignKeys(String p, String p2, String p3) 
    {
      if (innerSession != null) 
      {
        return (innerSession.GetForeignKeys(p, p2, p3));
      }
      return (new ColumnInfo[0]);
    }

    public virtual IndexInfo[] GetViews(String p, String p2, String p3) 
    {
      if (innerSession != null) 
      {
        return (innerSession.GetViews(p, p2, p3));
      }
      return (new IndexInfo[0]);
    }

    public virtual ProcedureInfo[] GetTriggers(String p, String p2, String p3) 
    {
      if (innerSession != null) 
      {
        return (innerSession.GetTriggers(p, p2, p3));
      }
      return (new ProcedureInfo[0]);
    }

    public virtual ParameterInfo2[] GetSequences(String p, String p2, String p3) 
    {
      if (innerSession != null) 
      {
        return (innerSession.GetSequences(p, p2, p3));
      }
      return (new ParameterInfo2[0]);
    }

    public virtual IRecordCursor ExecuteReader(CommandRequest p)
    {
      if (innerSession != null) 
      {
        return (innerSession.ExecuteReader(p));
      } 
      else 
      {
        return (null);
      }
    }

    public virtual IRecordCursor ExecuteScalar(CommandRequest p, QueryParameters p2, int p3) 
    {
      if (innerSession != null) 
      {
        return (innerSession.ExecuteScalar(p, p2, p3));
      }
      return (null);
    }

    public virtual void Open()
    {
      if (innerSession != null) 
      {
        innerSession.Open();
      }
    }

    public virtual void Close()
    {
      if (innerSession != null)
      {
        innerSession.Close();
      }
    }

    public virtual void Dispose2() 
    {
      if (innerSession != null) 
      {
        innerSession.Dispose2();
      }
    }

    public virtual Database GetInnerSession()
    {
      return innerSession;
    }

    public virtual void SetListener(IMetaDataListener value) 
    {
      listener = value;
    }

    public virtual IMetaDataListener GetListener()
    {
      return listener;
    }
  }
}
namespace DataProvider {

  /// <summary>
  /// CASE over a flat parameter list: element 0 is the input expression or null, followed by
  /// when/then pairs and, for an even-length list, a trailing default.
  /// </summary>
  internal sealed class CaseFunction : FunctionBase
  {
    public CaseFunction() : base("CASE", -99, 1, 255) {}

    public override object Evaluate(object[] funcParams)
    {
      if (funcParams.Length > 0)
      {
        // An even length means a trailing default value. Example: [input, w1, r1, w2, r2, d] has
        // length 6, so endIndex is 4 and the loop tests w1 and w2 at indexes 1 and 3.
        Boolean isSimpleCase = funcParams.Length % 2 == 0;
        int endIndex = isSimpleCase ? funcParams.Length - 2 : funcParams.Length - 1;

        // A null input selects the searched form, where a when element matches only if it is a
        // Boolean true. A simple CASE whose input evaluates to null is therefore handled the same
        // way.
        if(funcParams[0] == null)
        {
          for (int i = 1; i <= endIndex; i += 2)
          {
            if (funcParams[i] is Boolean && ((Boolean)funcParams[i]))
            {
              return(funcParams[i + 1]);
            }
          }
        }
        else
        {
          Object inputExpr = funcParams[0];

          for (int i = 1; i <= endIndex; i += 2)
          {
            // The simple form compares the input with each when value through the shared comparer
            // using OperatorKind.Equal.
            Boolean exprResult =
              comparer.N(inputExpr, funcParams[i], OperatorKind.Equal);
            if (exprResult)
            {
              return (funcParams[i + 1]);
            }
          }
        }
        
        // With no match, the default is returned for even lengths; odd lengths have no default and
        // give null.
        return (isSimpleCase ? funcParams[funcParams.Length - 1] : null);
      }

      return(null);
    }

    public override bool IsRowDependent()
    {
      Boolean result = false;
      return (result);
    }

    // This function resolves the datatype of a case statement
    static public int InferCaseType(ColumnExpression2 exprObj, TypedHashtable<String, ScriptText> userDefinedTypes, ScriptText defaultType)
    {
      // An explicit type on the expression takes priority over inference.
      ColumnRef exprVal = ((ColumnDefinition)exprObj).X();

      if (exprVal != null && exprVal.W() != null)
      {
        return (exprVal.W().p());
      }

      // Only CASE expressions are inferred from their branches; any other expression without an
      // explicit type is reported as 16.
      if (NameUtil.TF("CASE", exprObj.A()))
      {
        Collection<TableSource> paramList =
          exprObj.j();

        Boolean isSimpleCase =
          paramList.B() % 2 == 0;

        int endIndex =
          isSimpleCase ? paramList.B() - 2 : paramList.B() - 1;

        // -99 is the unset seed, which CombineTypes replaces with the first combined branch's
        // type.
        int caseReturnType = -99;

        // Visits the result elements at list position i + 1 for i = 1, 3 and so on, then the
        // default. Example: with 6 parameters endIndex is 4, so positions 2, 4 and then 5 are read
        // before i passes 4.
        int i = 1;

        // loop start at 2nd argument
        while (i <= endIndex)
        {

          TableSource argument =
            paramList.X(i + 1);

          if (argument is BindingExpression)
          {

            SqlValue dColumn =
                ((BindingExpression)argument).im();

            // Literal branches are combined with the running result, so mixed numeric literals
            // widen the result rather than overwrite it.
            caseReturnType = CombineTypes(caseReturnType, dColumn.GetTypeCode());

          }
          else if (argument is SourceMapping)
          {

            SourceMapping attribute =
                (SourceMapping)argument;

            String typeName =
                (attribute.iJ() == null) ? null : attribute.iJ().M();

            // With no type name, defaultType is used; otherwise the user-defined type is looked up
            // by lowercase name, and a failed lookup gives null.
            ScriptText type =
                (NameUtil.qp(typeName)) ? defaultType : userDefinedTypes.Lookup(typeName.ToLower());

            // Attribute might not belong to a table; e.g - column alias
            if (type != null)
            {
              // The type of a column is combined with the running result, like a literal's.
              caseReturnType = CombineTypes(caseReturnType, type.td(attribute.A()));
            }
            else
            {
              // An attribute with no resolvable type sets the result to 16, replacing whatever
              // earlier branches combined.
              caseReturnType = 16;
            }

          }
          else if (argument is BinaryExpression2)
          {

            // Binary expressions are not combined: concatenation sets 16 and any other operator
            // sets 8, replacing the running result.
            if (((BinaryExpression2)argument).Y() == Operator.Concat)
            {
              caseReturnType = 16;
            }
            else
            {
              caseReturnType = 8;
            }

          }
          else if (argument is ColumnExpression2)
          {

            // A nested CASE or other column expression is inferred recursively, and its type
            // replaces the running result.
            caseReturnType =
                InferCaseType((ColumnExpression2)argument, userDefinedTypes, defaultType);

          }
          else
          {

            caseReturnType = 16;

          }

          // In the even-length form the last step moves by one, so the default at endIndex + 1 is
          // read; otherwise steps of two move between then-values.
          if (isSimpleCase && i + 2 > endIndex)
          {
            i = i + 1;
          }
          else
          {
            i = i + 2;
          }

        }

        return (caseReturnType);
      }

      return (16);
    }

    // This function resolves what datatype could evaluation of two case statement
    // argument's datatype will be
    private static int CombineTypes(int arg1_SQLType, int arg2_SQLType)
    {

      // Gives a type that can hold both inputs. An unset first type or identical types give the
      // second; codes 2, 10, 11 and 12 stay in their group; mixing with 7, 8 or 15 gives 8;
      // anything else gives 16. Example: 10 with 12 gives 12, 12 with 7 gives 8, and 8 with 16
      // gives 16.
      if (arg1_SQLType == -99)
      { //unset init type returns arg2 type
        return(arg2_SQLType);
      }

      if (arg1_SQLType == arg2_SQLType)
      { //same type returns these items type
        return(arg2_SQLType);
      }

      if (arg1_SQLType == 12)
      {
        switch (arg2_SQLType)
        {
          case 2:
          case 10:
          case 11:
          case 12:
            return (12);
          case 7:
          case 8:
          case 15:
            return (8);
          default:
            return (16);
        }
      }

      // Codes 11, 10 and 2 combine with each other to 11 and with 12 to 12.
      if (arg1_SQLType == 11 || arg1_SQLType == 10 || arg1_SQLType == 2)
      {
        switch (arg2_SQLType)
        {
          case 12:
            return (12);
          case 2:
          case 10:
          case 11:
            return (11);
          case 7:
          case 8:
          case 15:
            return (8);
          default:
            return (16);
        }
      }

      if (arg1_SQLType == 8 || arg1_SQLType == 15 || arg1_SQLType == 7)
      {
        switch (arg2_SQLType)
        {
          case 2:
          case 7:
          case 8:
          case 10:
          case 11:
          case 12:
          case 15:
            return (8);
          default:
            return (16);
        }
      }

      return (16);

    }

    /// <summary>
    /// Comparer shared by every CaseFunction for simple-form matching.
    /// </summary>
    private static VN comparer = new VN();

  } // End of CASE

  /// <summary>
  /// CAST's Evaluate passes the value through unchanged; the target type and its size come from the
  /// static helpers below.
  /// </summary>
  internal sealed class CastFunction : FunctionBase
  {
    public CastFunction() : base("CAST", -99, 2, 255)
    {
    }
    public override object Evaluate(object[] funcParams)
    {
      if (funcParams != null && funcParams.Length > 0)
      {
        return(funcParams[0]);
      }

      return(null);
    }

    public override bool IsRowDependent()
    {
      Boolean result = false;
      return (result);
    }

    // This function finds what is the destination datatype in 
    // CAST function.
    public static int MapDataTypeName(Object[] funcParams)
    {
      // The target type name is lowercased first, so "VARCHAR" and "varchar" match alike; a
      // missing or non-string second parameter throws.
      String dstType =
          (((String)funcParams[1]).ToLower());

      String typeStr;

      if (dstType.Equals("varchar") || dstType.Equals("string") || dstType.Equals("nvarchar") || dstType.Equals("nchar"))
      {
        typeStr = "string";
      }
      else if (dstType.StartsWith("short"))
      {
        typeStr = "short";
      }
      else if (dstType.StartsWith("int"))
      {
        // Prefix matches accept longer spellings. Example: "integer" maps to int.
        typeStr = "int";
      }
      else if (dstType.Equals("long") || dstType.Equals("bigint"))
      {
        typeStr = "long";
      }
      else if (dstType.Equals("float"))
      {
        typeStr = "float";
      }
      else if (dstType.Equals("double") || dstType.Equals("real"))
      {
        typeStr = "double";
      }
      else if (dstType.Equals("decimal"))
      {
        typeStr = "decimal";
      }
      else if (dstType.Equals("bool") || dstType.Equals("boolean"))
      {
        typeStr = "boolean";
      }
      else if (dstType.StartsWith("datetime") || dstType.Equals("timestamp"))
      {
        // datetime is tested before date, so names starting with datetime do not fall into the
        // date branch. Example: "datetime2" maps to datetime and "date" to date.
        typeStr = "datetime";
      }
      else if (dstType.StartsWith("date"))
      {
        typeStr = "date";
      }
      else if (dstType.Equals("time"))
      {
        typeStr = "time";
      }
      else
      {
        // Any name not listed raises an error naming the unknown type.
        throw (CacheErrors.W("sql:function", "Unknown datatype: {0}.", new String[] { dstType }));
      }

      return (ResultMapper2.f(typeStr));
    }

    // Get 3rd param of cast operation
    // If there isn't one, return -1
    public static int GetPrecision(Object[] funcParams)
    {
      try
      {
        // Precision is the third parameter when present; -1 is passed as the conversion fallback
        // and is also returned when the parameter is absent.
        if (funcParams.Length >= 3)
        {
          return (FunctionBase.Converter.X(funcParams[2], -1));
        }
        else
        {
          return -1;
        }
      }

      catch (Exception e)
      {
        // Failures are rethrown as a plain Exception with the message from ErrorMessages2.Y, so
        // the original exception type is not kept.
        throw (new Exception(ErrorMessages2.Y(e)));
      }
    }

    // Get 4th param of cast operation
    // If there isn't one, return -1
    public static int GetScale(Object[] funcParams)
    {
      try
      {
        // Scale is the fourth parameter, with the same -1 default and error handling as
        // GetPrecision.
        if (funcParams.Length >= 4)
        {
          return (FunctionBase.Converter.X(funcParams[3], -1));
        }
        else
        {
          return -1;
        }
      }

      catch (Exception e)
      {
        throw (new Exception(ErrorMessages2.Y(e)));
      }
    }

  } // End of CAST

  /// <summary>
  /// Aggregates take exactly one parameter, report IsAggregate as true and infer their result type
  /// from the argument.
  /// </summary>
  internal abstract class AggregateFunctionBase : FunctionBase
  {

    public AggregateFunctionBase(String fName, int fDataType) : base(fName, fDataType, 1, 1) {}
    abstract public override object Evaluate(object[] funcParams);

    public override bool IsAggregate() 
    {
      return(true);
    }

    /// <summary>
    /// Resolves in this order: an explicit type on expr, a literal's type, a SourceMapping column's
    /// type, then the declared type code. Unlike GetResultType, it never examines a
    /// ColumnExpression2 argument and never widens for SUM.
    /// </summary>
    public virtual int InferResultType(ColumnExpression2 expr, TableSource dbObj)
    {
      ColumnRef exprObj = ((ColumnDefinition)expr).X();

      int sqlResultType =
        (exprObj != null && exprObj.W() != null) ? 
          exprObj.W().p() : -99;
      if (sqlResultType != -99)
      {
        return (sqlResultType);
      }

      if (dbObj is BindingExpression)
      {
        SqlValue dColumn =
            ((BindingExpression)dbObj).im();

        return (dColumn.GetTypeCode());
      }

      if (dbObj is SourceMapping)
      {
        exprObj = ((SourceMapping)dbObj).X();

        if (exprObj != null && exprObj.W() != null)
        {
          return(exprObj.W().p());
        }
      }

      return(GetTypeCode());
    }

  } // End of AggregateFunctionBase

  internal sealed class CountFunction : AggregateFunctionBase
  {
    public CountFunction() : base("COUNT", 11){}

    public override object Evaluate(object[] funcParams)
    {
      // Each row's evaluation yields 1; the declared type is 11.
      Object result =
        1;

      return(result);
    }

    public override bool IsRowDependent()
    {
      bool result =
        false;

      return (result);
    }
  } // End of Count

  internal sealed class CountBigFunction : AggregateFunctionBase
  {
    public CountBigFunction() : base("COUNT_BIG", 12) {}

    public override object Evaluate(object[] funcParams)
    {
      // Yields 1, as COUNT does, but with declared type 12 instead of 11.
      Object result =
          1;

      return(result);
    }

    public override bool IsRowDependent()
    {
      bool result =
        false;

      return (result);
    }

  } // End of CountBig

  internal sealed class SumFunction : AggregateFunctionBase
  {
    /// <summary>
    /// Declared type -99 leaves the result type to the argument; Evaluate passes the row's value
    /// through, as MIN and MAX do.
    /// </summary>
    public SumFunction() : base("SUM", -99) {}

    public override object Evaluate(object[] funcParams)
    {
      if (funcParams != null && funcParams.Length > 0)
      {
        return(funcParams[0]);
      }

      return(null);
    }

    public override bool IsRowDependent()
    {
      bool result = false;
      return (result);
    }

  } // End of Sum

  internal sealed class AverageFunction : AggregateFunctionBase
  {
    public AverageFunction() : base("AVG", -99) {}
    
    public override object Evaluate(object[] funcParams)
    {
      if (funcParams != null && funcParams.Length > 0)
      {
        // Converts the argument through the shared Converter with 0d as the fallback; with no
        // argument, the result is the integer 0 rather than a double.
        return(FunctionBase.Converter.j(funcParams[0], 0d));
      }

      return(0);
    }

    public override bool IsRowDependent()
    {
      bool result =
        false;

      return (result);
    }

    public override int InferResultType(ColumnExpression2 expr, TableSource dbObj)
    {
      int result = base.InferResultType(expr, dbObj);

      // Type 7 is kept as it is; every other inferred type, including -99, becomes 8.
      switch (result)
      {
        case 7:
          break;
        default:
          result = 8;
          break;
      }

      return (result);
    }

  } // End of Avg

  internal sealed class MinFunction : AggregateFunctionBase
  {
    public MinFunction() : base("MIN", -99) {}
    
    public override object Evaluate(object[] funcParams)
    {
      if (funcParams != null && funcParams.Length > 0)
      {
        // With no argument the result is null.
        return(funcParams[0]);
      }

      return(null);
    }

    public override bool IsRowDependent()
    {
      bool result = false;

      return (result);
    }
  } // End of Min

  internal sealed class MaxFunction : AggregateFunctionBase
  {
    public MaxFunction() : base("MAX", -99) {}

    public override object Evaluate(object[] funcParams)
    {
      if (funcParams != null && funcParams.Length > 0)
      {
        // With no argument the result is null, as with MIN.
        return (funcParams[0]);
      }

      return(null);
    }

    public override bool IsRowDependent()
    {
      Boolean result = false;
      return (result);
    }

  } // End of Max

} // End of DataProvider namespace
