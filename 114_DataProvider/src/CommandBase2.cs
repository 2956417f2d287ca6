using System;
using System.Collections;
using System.Threading;

#pragma warning disable 1591

namespace DataProvider
{
  /// <summary>
  /// Adaptor is an implementation independent adaptor class.
  /// </summary>
  internal abstract class CommandBase2 : IColumnSource
  {
    protected internal IDataSession session;
    protected internal DialectFactory resolver;
    protected internal StatementBase statement;
    protected internal MongoConnection context;
    protected internal ProviderBase2 dataAccess;
    protected internal object queryId;
    protected internal int behavior;
    protected internal CommandRequest queryInfo;
    protected internal ColumnConverter httpHeaders;
    protected internal QueryParameters parameters;
    internal IIdentity cachedResult;
    protected internal int httpMethod;
    protected internal ExecutionMode executionMode;

    /// <summary>
    /// Executes the adaptor.
    /// </summary>
    public abstract void ExecuteWithRetry();

    /// <summary>
    /// Results of the provided query.
    /// </summary>
    /// <returns>the results</returns>
    public abstract ItemList<IPropertyBag> ExecuteReader();

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="httpMethod">the request type selecting the HTTP method hint</param>
    public CommandBase2(IDataSession statements, MongoConnection connection, StatementBase statement, DialectFactory translate, CommandRequest behaviorSetter, QueryParameters parameters, int executionFlags, object queryExpression, int httpMethod, ExecutionMode runAs, ColumnConverter queryOptions, ProviderBase2 nativeDataAccess)
    {
      this.session = statements;
      this.context = connection;
      this.statement = statement;
      this.resolver = translate;
      this.queryInfo = behaviorSetter;
      this.parameters = parameters;
      this.behavior = executionFlags;
      this.queryId = queryExpression;
      this.httpMethod = httpMethod;
      this.executionMode = runAs;
      this.httpHeaders = queryOptions;
      this.dataAccess = nativeDataAccess;
    }


    public MongoConnection GetContext()
    {
      return context;
    }

    /// <summary>
    /// Clears first so a result from an earlier run is not reused when the id is no longer
    /// registered.
    /// </summary>
    protected internal void LoadCachedResult()
    {
      cachedResult = null;
      if (!(ProviderBootstrap.FallbackTypes == null || !ProviderBootstrap.FallbackTypes.ContainsKey(queryId)))
      {
        cachedResult = (IIdentity)PoolWaiter.A(ProviderBootstrap.FallbackTypes.Lookup((string)queryId));
      }
    }

    protected internal void ApplyRequest(CommandRequest divergender, QueryParameters parameters, CommandText query, int behavior, ColumnConverter miscOptions, int row, ResultBuffer queryResult)
    {
      // A null request yields an empty query id, not null.
      SetCommonData(context, query, parameters, behavior, divergender == null ? "" : divergender.v());

      if (queryResult != null)
      {
        this.session.W(queryResult);
      }
      // Only request types 0 to 4 set a method hint; any other value leaves the options unchanged.
      switch (row)
      {
        case 0:
          miscOptions.f("@x-http-method", "GET");
          break;
        case 1:
          miscOptions.f("@x-http-method", "POST");
          break;
        case 2:
          miscOptions.f("@x-http-method", "MERGE");
          break;
        case 3:
          miscOptions.f("@x-http-method", "DELETE");
          break;
        case 4:
          miscOptions.f("@x-http-method", "GETDELETED");
          break;
        default:
          break;
      }
      this.session.N((Hashtable)miscOptions);
    }

    /// <summary>
    /// Sets some common data used by the session
    /// </summary>
    /// <param name="request">request</param>
    /// <param name="query">query</param>
    /// <param name="parameters">parameters.</param>
    /// <param name="behavior">the behavior flags</param>
    /// <param name="queryid">queryid.</param>
    private void SetCommonData(MongoConnection request, CommandText query, QueryParameters parameters, int behavior, string queryid)
    {
      ((ISessionState)this.session.X()).l().Response.k = true;
      ((ISessionState)this.session.X()).l().Response.C = true;
      this.session.X().Lb("query", query);
      this.session.X().Lb("parameters", parameters);
      this.session.X().Lb("behavior", behavior);
      this.session.X().Lb("connection", request);
      this.session.X().Lb("queryid", queryid);
      this.session.X().Lb("dataaccess", dataAccess);
      this.session.X().Lb("logger", request.GetConfiguration());
      this.session.v(new IStringResolver[] { new ConnectionProperties(request), new QueryArgument(query, parameters, behavior) });
      if (this.statement != null)
      {
        this.session.X().Lb("statement", this.statement);
      }
    }
  }

  /// <summary>
  /// Adaptor that runs the query directly and collects its results in a result buffer.
  /// </summary>
  internal sealed class DirectCommand : CommandBase2
  {
    /// <summary>
    /// Created by ExecuteWithRetry; ExecuteReader before that dereferences null.
    /// </summary>
    ResultBuffer queryResult;

    public DirectCommand(IDataSession statements, MongoConnection connection, StatementBase statement, DialectFactory translate, CommandRequest behaviorSetter, QueryParameters parameters, int executionFlags, object queryExpression, int httpMethod, ExecutionMode runAs, ColumnConverter queryOptions, ProviderBase2 nativeDataAccess) : base(statements, connection, statement, translate, behaviorSetter, parameters, executionFlags, queryExpression, httpMethod, runAs, queryOptions, nativeDataAccess)
    {
    }

    /// <summary>
    /// Executes the given provided query.
    /// </summary>
    public override void ExecuteWithRetry()
    {
      LoadCachedResult();

      // A shared empty option set is created on demand because ApplyRequest writes the method hint
      // into it.
      if (this.httpHeaders == null)
      {
        this.httpHeaders = new ColumnConverter();
      }
      queryResult = new ResultBuffer();
      CommandText query = this.queryInfo == null ? null : this.queryInfo.j();

      ApplyRequest(this.queryInfo, this.parameters, query, this.behavior, this.httpHeaders, this.httpMethod, queryResult);

      if (this.cachedResult != null)
      {
        this.session.M(this.cachedResult);
      }
      else
      {
        string tablename = this.context.C(this.context.GetSchemaLocation(), false);
        string nobject = NameUtil.T(this.session.X(), (string)this.queryId);
        string wobject = NameUtil.s(this.session.X(), (string)this.queryId);
        string grammar = NameUtil.Y(tablename, nobject);

        // A composed grammar found for the object takes precedence over resolving it through the
        // dialect.
        if (NameUtil.o(grammar))
        {
          this.InvokeOdata(grammar);
          return;
        }
        string tablename_ = this.resolver.j(nobject);
        // An unresolved name is only logged, not thrown, so the reader then returns no rows. The
        // message prefixes the schema setting when one is present.
        if (NameUtil.qp(tablename_))
        {
          string aggregate = wobject;
          string catalogName = this.context.GetSchemaSetting();
          if (catalogName != null && catalogName.Length > 0)
          {
            aggregate = catalogName + "." + aggregate;
          }
          this.context.Log(MessageFormatter.j("Invalid object name '{0}'.", new object[] { aggregate }), 2);
          return;
        }

        this.InvokeCompose(tablename_, nobject, tablename);
      }
    }

    /// <summary>
    /// Produces the sets of the packet results.
    /// </summary>
    /// <returns>sets of the packered results</returns>
    public override ItemList<IPropertyBag> ExecuteReader()
    {
      ItemList<IPropertyBag> results = queryResult.A();

      // An empty list is returned in place of null so callers can iterate without checks.
      return (results == null ? new ItemList<IPropertyBag>() : results);
    }

    // Invoke a composed grammar
    private void InvokeOdata(string resource)
    {
      IDocumentModel document = this.session.X();
      ((ISessionState)document).cP(resource);
    }

    // Invoke a compose of the resolved table
    private void InvokeCompose(string tablename, string itemName, string catalogName)
    {
      IDocumentModel document = this.session.X();
      ExecutionContext executionContext = ((ISessionState)document).l();
      ScriptCommand compose = new ScriptCommand((string)null);
      executionContext.GetResponse().l = true;
      executionContext.GetResponse().E = this.context.GetLocation();
      compose.j(catalogName, itemName, tablename, (string)null, (string)null);
      compose.cQ(executionContext);
    }
  }

  /// <summary>
  /// Adaptor that reads results through an iterator, throttling concurrent readers per connection.
  /// </summary>
  internal sealed class ThrottledIteratorCommand : CommandBase2
  {
    private IAsyncHandler handler;
    private IResultIterator iterator;
    private string requestId;
    private int slot;

    public ThrottledIteratorCommand(IDataSession statements, MongoConnection connection, StatementBase statement, DialectFactory translate, CommandRequest behaviorSetter, QueryParameters parameters, int executionFlags, object queryExpression, int httpMethod, ExecutionMode runAs, ColumnConverter queryOptions, IAsyncHandler providerRecord, ProviderBase2 nativeDataAccess) : base(statements, connection, statement, translate, behaviorSetter, parameters, executionFlags, queryExpression, httpMethod, runAs, queryOptions, nativeDataAccess)
    {
      this.handler = providerRecord;
      if (behaviorSetter != null)
        this.requestId = behaviorSetter.v();
      else
        this.requestId = "";
    }

    /// <summary>
    /// Prepares the request and opens the result iterator.
    /// </summary>
    public override void ExecuteWithRetry()
    {
      if (this.httpHeaders == null)
      {
        this.httpHeaders = new ColumnConverter();
      }
      // The slot is acquired before anything else, which can block up to two minutes when all
      // readers of this connection and request are busy. If a later step fails, the slot is
      // released in the catch below.
      this.slot = GetPaqAlloc(this.context, this.requestId, this.httpHeaders);
      try
      {
      LoadCachedResult();
      CommandText query = this.queryInfo == null ? null : this.queryInfo.j();

      ApplyRequest(this.queryInfo, this.parameters, query, this.behavior, this.httpHeaders, this.httpMethod, null);

      if (this.cachedResult != null)
      {
        this.iterator = CreateIterator(this.cachedResult, this.httpHeaders, this.handler);
      }
      else
      {
        string expression = (string)this.queryId;
        // Default mode and grammar expressions go to the iterator as they are; other modes resolve
        // the object name first.
        if (this.executionMode == ExecutionMode.Default || NameUtil.o(expression))
        {
          this.iterator = CreateIterator(expression, this.httpHeaders, this.handler);
        }
        else
        {
          string tablename = this.context.C(this.context.GetSchemaLocation(), false);
          string nobject = NameUtil.T(this.session.X(), expression);
          string wobject = NameUtil.s(this.session.X(), expression);
          string grammar = NameUtil.Y(tablename, nobject);

          if (NameUtil.o(grammar))
          {
            this.iterator = this.ExecuteSea(grammar, this.httpHeaders);
          }
          else
          {
            string tablename_ = this.resolver.j(nobject);
            if (NameUtil.qp(tablename_))
            {
              string aggregate = wobject;
              string catalogName = this.context.GetSchemaSetting();
              if (catalogName != null && catalogName.Length > 0)
              {
                aggregate = catalogName + "." + aggregate;
              }
              this.context.Log(MessageFormatter.j("Invalid object name '{0}'.", new object[] { aggregate }), 2);
              // Returns with the slot still held and a null iterator; ExecuteReader then returns
              // an empty list and releases the slot.
              return;
            }
            this.iterator = this.ExecuteCompose(tablename_, nobject, tablename, this.httpHeaders, this.handler);
          }
        }
      }

      if (this.iterator != null)
      {
        this.iterator.E(1);
        this.iterator.T(-1);
        if (this.handler is IIteratorOptions)
        {
          this.iterator.l((IIteratorOptions)this.handler);
        }
      }
      }
      catch
      {
        FreePaq(this.context, this.requestId, this.slot);
        throw;
      }
    }

    /// <summary>
    /// Reads all rows of the iterator and releases the reader slot.
    /// </summary>
    /// <returns>the rows read</returns>
    public override ItemList<IPropertyBag> ExecuteReader()
    {
      try
      {
        ItemList<IPropertyBag> results = new ItemList<IPropertyBag>();
        if (this.iterator == null)
        {
          return results;
        }
        // Reads until the iterator reports its end or the fetch fails.
        while (!this.iterator.v() && this.iterator.Y(-1))
        {
          results.Add(this.iterator.Y());
        }
        return results;
      }
      finally
      {
        // Runs even when reading throws, so the slot and semaphore count go back to the pool.
        FreePaq(this.context, this.requestId, this.slot);
      }
    }

    /// <summary>
    /// Opens an iterator over the given statement composition grammar
    /// </summary>
    /// <param name="resource">the grammar</param>
    /// <param name="options">the request options</param>
    private IResultIterator ExecuteSea(string resource, ColumnConverter options)
    {
      ISessionState state = (ISessionState)this.session.X();
      ExecutionContext executionContext = state.l();
      ScriptCommand compose = new ScriptCommand(resource);
      executionContext.GetResponse().l = true;
      executionContext.GetResponse().E = this.context.GetLocation();
      compose.f();
      return IResultIterator.l(state, (object)compose, (IPropertyBag)null, options, (IAsyncHandler)null, true);
    }

    /// <summary>
    /// Opens an iterator over the given query
    /// </summary>
    private IResultIterator CreateIterator(object query, ColumnConverter options, IAsyncHandler asyncHandler)
    {
      ISessionState state = (ISessionState)this.session.X();
      return IResultIterator.l(state, query, (IPropertyBag)null, options, asyncHandler, true);
    }

    /// <summary>
    /// Opens an iterator over the given statement composition
    /// </summary>
    /// <param name="schema">the resolved object being accessed</param>
    /// <param name="itemname">the resource within the object accessed</param>
    /// <param name="tablename">the table being accessed</param>
    private IResultIterator ExecuteCompose(string schema, string itemname, string tablename, ColumnConverter options, IAsyncHandler asyncHandler)
    {
      ISessionState state = (ISessionState)this.session.X();
      ExecutionContext executionContext = state.l();
      ScriptCommand compose = new ScriptCommand((string)null);
      executionContext.GetResponse().l = true;
      executionContext.GetResponse().E = this.context.GetLocation();
      compose.j(tablename, itemname, schema, (string)null, (string)null);
      return IResultIterator.l(state, (object)compose, (IPropertyBag)null, options, asyncHandler, true);
    }

    private static int NormalMaxThreads(IDataSource connection)
    {
      // Five readers are allowed when the setting is missing or unreadable.
      int maxthreads = 5;
      string arch = connection.GetSetting("MaxThreads");
      try
      {
        maxthreads = NameUtil.l(arch, 5);
      }
      catch (DataAccessException)
      {
        maxthreads = 5;
      }
      return maxthreads;
    }

    private static int GetPaqAlloc(IDataSource connection, string round, ColumnConverter queryOptions)
    {
      int result = 0;
      Semaphore semaphore = null;
      string s = connection.GetSetting("_userconnection");
      if (NameUtil.qp(s))
      {
        // Pools are keyed by the connection setting, so a connection without it cannot be
        // throttled.
        throw new DataAccessException("rsb:pageresult:acquire page", "Unknown connection.  Shouldn't happen!");
      }
      lock (semaphores)
      {
        // The semaphore key combines connection and request id, for example "c1:q7", so each
        // request of a connection has its own limit.
        if (!semaphores.ContainsKey(s + ":" + round))
        {
          int maxthreads = NormalMaxThreads(connection);
          semaphore = new Semaphore(maxthreads, maxthreads);
          semaphores.Replace(s + ":" + round, semaphore);
        }
        else
        {
          semaphore = semaphores.Lookup(s + ":" + round);
        }
      }
      SlotPool pool = null;
      lock (slotPools)
      {
        // Slot pools are keyed by connection alone and shared across its request ids.
        if (!slotPools.ContainsKey(s))
        {
          int maxthreads = NormalMaxThreads(connection);
          pool = new SlotPool(maxthreads);
          slotPools.Replace(s, pool);
        }
        else
        {
          pool = slotPools.Lookup(s);
        }
      }
      // Acquire can block until a slot of this connection is free, so it runs outside the
      // slotPools lock.
      result = pool.Acquire();
      queryOptions.f("iterator@key", result + "");
      try
      {
        // Waits up to 120000 ms, two minutes. The timeout exception is caught by the handler below
        // and reported as an acquire failure, and the slot taken above is returned.
        if (!semaphore.WaitOne(120000))
        {
          throw new DataAccessException("rsb:iterator", "Timeout.");
        }
      }
      catch (Exception)
      {
        pool.Release(result);
        throw new DataAccessException("rsb:iterator", "semaphore acquire failed.");
      }
      lock (heldSemaphores)
      {
        heldSemaphores.Replace(s + ":" + result, semaphore);
      }
      return result;
    }

    private static void FreePaq(IDataSource connection, string round, int hash)
    {
      Semaphore semaphore = null;
      string s = connection.GetSetting("_userconnection");
      lock (heldSemaphores)
      {
        if (heldSemaphores.ContainsKey(s + ":" + hash))
        {
          semaphore = heldSemaphores.Lookup(s + ":" + hash);
          heldSemaphores.RemoveKey(s + ":" + hash);
        }
      }
      // Reads the slot pools without a lock; a key removed by a reset is skipped here.
      if (slotPools.ContainsKey(s))
      {
        SlotPool pw = slotPools.Lookup(s);
        pw.Release(hash);
      }
      if (semaphore != null)
      {
        // Releasing a semaphore beyond its maximum count throws SemaphoreFullException.
        semaphore.Release(1);
      }
    }

    /// <summary>
    /// Releases all the pooled resources held by iterators for a connection.
    /// </summary>
    /// <param name="connection">the connection to release the iterators for</param>
    public static void ResetConnection(IDataSource connection)
    {
      string s = connection.GetSetting("_userconnection");
      lock (semaphores)
      {
        ItemEnumerator keys = semaphores.KeyList();
        while (keys.PR())
        {
          string key = (string)keys.Pa();
          if (key.StartsWith(s + ":"))
          {
            // The whole collection is read with KeyList before any key is removed.
            semaphores.RemoveKey(key);
          }
        }
      }
      lock (slotPools)
      {
        if (slotPools.ContainsKey(s))
        {
          SlotPool pw = slotPools.Lookup(s);
          pw.ResetAll();
        }
      }
    }


    /// <summary>
    /// Releases all the pooled resources held by an iterator for a connection and iterator id.
    /// </summary>
    /// <param name="connection">the connection to release the iterators for</param>
    /// <param name="iteratorId">the iterator ids to release resources for</param>
    public static void ResetConnectionQuery(IDataSource connection, string iteratorId)
    {
      string s = connection.GetSetting("_userconnection");
      lock (semaphores)
      {
        if (semaphores.ContainsKey(s + ":" + iteratorId))
        {
          semaphores.RemoveKey(s + ":" + iteratorId);
        }
      }
      lock (slotPools)
      {
        if (slotPools.ContainsKey(s))
        {
          SlotPool pw = slotPools.Lookup(s);
          // Clears every slot of the connection, including slots held by other request ids still
          // reading.
          pw.ResetAll();
        }
      }
    }

    private static TypedHashtable<string, SlotPool> slotPools = new TypedHashtable<string, SlotPool>();
    private static TypedHashtable<string, Semaphore> semaphores = new TypedHashtable<string, Semaphore>();
    private static TypedHashtable<string, Semaphore> heldSemaphores = new TypedHashtable<string, Semaphore>();
  }

  /// <summary>
  /// Shared allocation of slots for outstanding readers.
  /// </summary>
  internal sealed class SlotPool
  {
    private bool[] slots = null;

    /// <summary>
    /// Initializes a new instance of the <see cref="SlotPool"/> class.
    /// </summary>
    /// <param name="limit">Limit of outstanding reads</param>
    public SlotPool(int limit)
    {
      slots = new bool[limit];
    }

    /// <summary>
    /// Gets allocation of a new area for fetching (reader)
    /// </summary>
    /// <returns>The allocation area value (blocks if all responses are in process).</returns>
    public int Acquire()
    {
      int mine = -1;
      lock (SyncRoot)
      {
        while (!HasFreeSlot())
        {
          if (mine < 0)
          {
            // Waits in steps of 20 and re-checks, since Release pulses only one waiter.
            PoolWaiter.j(SyncRoot, 20);
          }
        }
        mine = FindFreeSlot();
        slots[mine] = true;
      }
      return mine;
    }

    /// <summary>
    /// Releases an allocated response area by its identity
    /// </summary>
    /// <param name="mine">the response identity area</param>
    public void Release(int mine)
    {
      lock (SyncRoot)
      {
        // The modulo keeps an out-of-range id inside the array; for example with 5 slots id 7
        // clears slot 2.
        int bin = mine % slots.Length;
        slots[bin] = false;
        Monitor.Pulse(SyncRoot);
      }
    }

    /// <summary>
    /// Frees the allocations of all response areas
    /// </summary>
    public void ResetAll()
    {
      lock (SyncRoot)
      {
        for (int mine = 0; mine < slots.Length; mine++)
        {
          slots[mine] = false;
        }
      }
    }

    private int FindFreeSlot()
    {
      int bin = -1;

      for (int i = 0; i < slots.Length; i++)
      {
        if (!slots[i])
        {
          bin = i;
          break;
        }
      }
      return bin;
    }

    private bool HasFreeSlot()
    {
      for (int i = 0; i < slots.Length; i++)
      {
        if (!slots[i])
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Static, so all pools share one lock and one wait queue.
    /// </summary>
    private static object SyncRoot = new object();
  }

  /// <summary>
  /// Orders keys by the integer values held for them in a hashtable.
  /// </summary>
  internal sealed class HashtableValueComparer : ComparerBase<string>
  {
    private Hashtable values = null;

    /// <summary>
    /// Initializes a new instance of the <see cref="HashtableValueComparer"/> class.
    /// </summary>
    /// <param name="hints">the keys and their order values.</param>
    public HashtableValueComparer(Hashtable hints) : base(new string[0])
    {
      foreach (object o in (hints).Keys)
      {
        // Keys are copied into the base list; every key must be a string.
        k.Add((string)o);
      }
      values = hints;
    }

    /// <summary>
    /// Compares two keys by their order values
    /// </summary>
    /// <param name="first">the first entry to compare</param>
    /// <param name="second">the second entry to compare</param>
    /// <returns>item</returns>
    public override int Compare(string first, string second)
    {
      // Both keys must have int values in the table; a missing key or non-int value throws on
      // unboxing.
      int A = (int)values[first];
      int B = (int)values[second];
      return ((A > B) ? 1 : ((A < B) ? -1 : 0));
    }

    /// <summary>
    /// Provides the name of the entry
    /// </summary>
    /// <returns>the name of the entry</returns>
    /// <param name="item">item</param>
    protected internal override string NormalizeKey(string item)
    {
      return null;
    }
  }
}
