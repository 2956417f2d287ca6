using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Threading;

using EvdeFen.Cluster;

namespace EvdeFen.D365 {
  /// <summary>
  /// Runs a parsed query or a PageResult page by page while holding one slot of a per-connection,
  /// per-cache-key semaphore and one page key from that connection's InternalIteratorStorage.
  /// </summary>
  internal sealed class D365SelectQueryExecution : D365QueryExecution {
    private EvdeFen.Cluster.ICommand execPlan;
    private EvdeFen.Cluster.IObjectIterator it;
    private string cacheKey_;
    private int pageId;
    private Semaphore pageSemaphore;

    /// <summary>
    /// Both tables are static, so they are shared by every instance in the process; each is guarded
    /// by locking the table itself.
    /// </summary>
    private static Hashtable userConnectionIterators_ = new Hashtable();
    private static Hashtable iteratorSemaphores_ = new Hashtable();

    public D365SelectQueryExecution(EvdeFen.AdoNetServices.ConnectionSettingsBase connObj, EvdeFen.AdoNetServices.Command command, object provider, EvdeFen.Collections.Map properties, EvdeFen.Cluster.CommandParserPlan plan, EvdeFen.Cluster.ICommand execPlan) : base(connObj, command, provider, properties) {
      this.execPlan = execPlan;
      if (plan != null) {
        cacheKey_ = plan.CacheKey();
      } else {
        cacheKey_ = "";
      }
    }

    public override void PrepareExecution() {
      // Must run before the iterator is built, because the acquired page key is passed to it as
      // "iterator@key". This may block for up to two minutes.
      pageId = AcquirePage(ProviderConfig, cacheKey_, out pageSemaphore);
      try {

      EvdeFen.Cluster.QueryPlan queryPlan = null;
      EvdeFen.Collections.Map additionalProps = null;
      if (this.cmd is string) {
        queryPlan = ClusterProvider.ParseQueryPlan((string)this.cmd);
      }
      if (queryPlan != null || this.cmd is EvdeFen.Cluster.PageResult) {
        // The caller's props map is written into directly, so "iterator@key" stays in it after
        // this call.
        additionalProps = props;
        if (additionalProps == null) {
          additionalProps = new EvdeFen.Collections.Map();
        }
        additionalProps.Put("iterator@key", (pageId+""));
      }
      if (this.cmd is EvdeFen.Cluster.PageResult) {
        it = ClusterProvider.CreateIterator(this.connSettings, (EvdeFen.Cluster.PageResult)this.cmd, additionalProps, (EvdeFen.Cluster.ICommand)execPlan);
      } else if (queryPlan != null) {
        it = ClusterProvider.CreateIterator(this.connSettings, queryPlan, additionalProps, (EvdeFen.Cluster.ICommand)execPlan);
      }

      if (it != null) {
        // The request timeout defaults to 5000 when the connection has no override.
        it.OverrideRequestTimeout(Connection.ConnectionOverrides.GetOverrideOrDefault(EvdeFen.AdoNetServices.CommandType.RequestTimeout, 5000));
        it.PageSize(1);
        it.MaximumPages(-1);
        if (execPlan is EvdeFen.Cluster.Processor) {
          it.Throttler((EvdeFen.Cluster.Processor)execPlan);
        }
      }
      }
      catch {
        ReleasePage(ProviderConfig, cacheKey_, pageId, pageSemaphore);
        throw;
      }
    }

    public override EvdeFen.Collections.List<IResultSet> Execute() {
      try {
        EvdeFen.Collections.List<IResultSet> ret = new EvdeFen.Collections.List<IResultSet>();
        if (it == null) {
          return ret;
        }

        while (!it.IsDone() && it.NextPage(-1)) {
          ret.Add(it.Result());
        }
        return ret;
      }
      finally {
        // Runs even when iteration throws, so the semaphore slot and the page key are always
        // handed back. It also runs when the iterator is null, because PrepareExecution acquired
        // the page in every case.
        ReleasePage(ProviderConfig, cacheKey_, pageId, pageSemaphore);
      }
    }

    /// <summary>
    /// Returns the keys of released pages and marks them USED in the same step, so a second call
    /// will not list them again.
    /// </summary>
    public static EvdeFen.Collections.List<string> GetInUsePages(EvdeFen.AdoNetServices.ProviderConfiguration config) {
      string clientId = config.GetConfigurationItem("_userconnection");
      if (EvdeFen.Sys.Convert.IsNullOrEmpty(clientId)) {
        throw EvdeFen.Sys.Error.Create("CoreException", "Unknown connection: _userconnection is not defined");
      }

      lock(userConnectionIterators_) {
        if (userConnectionIterators_.ContainsKey(clientId)) {
          return ((InternalIteratorStorage)userConnectionIterators_[clientId]).GetAll();
        }
      }
      return new EvdeFen.Collections.List<string>();
    }

    /// <summary>
    /// Falls back to 5 when MaxThreads is missing or cannot be parsed.
    /// </summary>
    private static int GetMaxThreads(EvdeFen.AdoNetServices.ProviderConfiguration config) {
      int ret = 5;
      string thr = config.GetConfigurationItem("MaxThreads");
      try {
        ret = EvdeFen.Sys.Convert.ToIntPrimitive(thr, 5);
      } catch (EvdeFen.Sys.NumberFormatException) {
        ret = 5;
      }
      return ret;
    }

    private static int AcquirePage(EvdeFen.AdoNetServices.ProviderConfiguration config, string cacheKey, out Semaphore semaphore) {
      int iteratorKey = 0;
      semaphore = null;

      string clientId = config.GetConfigurationItem("_userconnection");
      if (EvdeFen.Sys.Convert.IsNullOrEmpty(clientId)) {
        throw EvdeFen.Sys.Error.Create("rsb:pageresult:acquire page", "Unknown connection: _userconnection is not defined");
      }
      // The semaphore key is "clientId:cacheKey". An empty cache key gives "clientId:", which all
      // executions without a plan share.
      string key = clientId + ":" + cacheKey;
      lock(iteratorSemaphores_) {
        if (!iteratorSemaphores_.ContainsKey(key)) {
          int maxThr = GetMaxThreads(config);
          // The initial count equals the maximum, so up to maxThr executions can hold a slot at
          // once before the next one waits.
          semaphore = new Semaphore(maxThr, maxThr);
          iteratorSemaphores_.Add(key, semaphore);
        }
        else {
          semaphore = (Semaphore)iteratorSemaphores_[key];
        }
      }
      InternalIteratorStorage tmp = null;
      lock(userConnectionIterators_) {
        if (!userConnectionIterators_.ContainsKey(clientId)) {
          tmp = new InternalIteratorStorage();
          userConnectionIterators_.Add(clientId, tmp);
        }
        else {
          tmp = (InternalIteratorStorage)userConnectionIterators_[clientId];
        }
      }

      try {
        if (!semaphore.WaitOne(120000)) {
          throw EvdeFen.Sys.Error.Create("rsb:iterator", "Timeout when acquiring iterator semaphore.");
        }
      }
      catch (Exception e) {
        // Every failure is rethrown here, including the timeout raised just above, so callers see
        // the wait failure wrapped in this error.
        throw EvdeFen.Sys.Error.Create("rsb:iterator", "Failed to acquire iterator semaphore.", e);
      }

      // The key is taken only after a slot is held, so the number of keys in AVAILABLE state stays
      // at or below the semaphore limit.
      iteratorKey = tmp.AcquireKey();
      return iteratorKey;
    }

    private static void ReleasePage(EvdeFen.AdoNetServices.ProviderConfiguration config, string cacheKey, int acquiredPageId, Semaphore acquired) {
      Semaphore semaphore = null;

      string clientId = config.GetConfigurationItem("_userconnection");
      // The key is built the same way as in AcquirePage. If the semaphore was removed or replaced in the
      // meantime, no slot is released.
      string key = clientId + ":" + cacheKey;
      lock(iteratorSemaphores_) {
        // Only the semaphore this execution took is released, never a newer one made after a clear.
        if(iteratorSemaphores_.ContainsKey(key) && iteratorSemaphores_[key] == acquired) {
          semaphore = acquired;
        }
      }
      lock(userConnectionIterators_) {
        if (userConnectionIterators_.ContainsKey(clientId)) {
          InternalIteratorStorage it = (InternalIteratorStorage)userConnectionIterators_[clientId];
          it.ReleaseKey(acquiredPageId);
        }
      }
      if (semaphore != null) {
        semaphore.Release(1);
      }
    }

    public static void ClearIterators(EvdeFen.AdoNetServices.ProviderConfiguration config) {
      string clientId = config.GetConfigurationItem("_userconnection");
      lock(iteratorSemaphores_) {
        IEnumerator en = new ArrayList(iteratorSemaphores_.Keys).GetEnumerator();
        while(en.MoveNext()) {
          string key = (string)en.Current;
          // Only keys with the "clientId:" prefix are removed. Executions that still hold those
          // semaphores will find them missing on release.
          if (key.StartsWith(clientId + ":")) {
            iteratorSemaphores_.Remove(key);
          }
        }
      }
      lock(userConnectionIterators_) {
        // The storage table is keyed by the bare clientId, so only that exact key matches.
        IEnumerator en = new ArrayList(userConnectionIterators_.Keys).GetEnumerator();
        while(en.MoveNext()) {
          string key = (string)en.Current;
          if (key == clientId) {
            InternalIteratorStorage storage = (InternalIteratorStorage)userConnectionIterators_[key];
            storage.Clear();
          }
        }
      }
    }

    public static void DisposeIteratorIfExists(EvdeFen.AdoNetServices.ProviderConfiguration config, string cacheKey) {
      string clientId = config.GetConfigurationItem("_userconnection");
      string key = clientId + ":" + cacheKey;
      lock(iteratorSemaphores_) {
        if (iteratorSemaphores_.ContainsKey(key)) {
          iteratorSemaphores_.Remove(key);
        }
      }
      lock(userConnectionIterators_) {
        if (userConnectionIterators_.ContainsKey(clientId)) {
          InternalIteratorStorage it = (InternalIteratorStorage)userConnectionIterators_[clientId];
          // Marks every USED key of the connection as CLOSED, for all cache keys, not just the one
          // passed in.
          it.Dispose();
        }
      }
    }
  }

  /// <summary>
  /// Tracks page keys by list index: AVAILABLE while in use, CLOSED after release, and USED once
  /// listed by GetAll. CLOSED slots are reused first. For example, if keys 0 and 1 exist and 0 is
  /// released, the next AcquireKey returns 0 again.
  /// </summary>
  internal sealed class InternalIteratorStorage {
    private static int AVAILABLE = 1;
    private static int USED = 2;
    private static int CLOSED = 3;
    private EvdeFen.Collections.List<int> stats;
    private object syncLock = new object();

    public InternalIteratorStorage() {
      stats = new EvdeFen.Collections.List<int>();
    }

    public EvdeFen.Collections.List<string> GetAll() {
      lock(syncLock) {
        EvdeFen.Collections.List<string> ret = new EvdeFen.Collections.List<string>();
        for(int i = 0; i < stats.Count; i++) {
          if (stats.Get(i) == CLOSED) {
            ret.Add(EvdeFen.Sys.Convert.ToStringValue(i));
            stats.Set(i, USED);
          }
        }
        return ret;
      }
    }

    public int AcquireKey() {
      lock(syncLock) {
        int index = -1;
        for(int i = 0; i < stats.Count; i++) {
          if (stats.Get(i) == CLOSED) {
            index = i;
            break;
          }
        }
        if (index < 0) {
          stats.Add(AVAILABLE);
          index = stats.Count - 1;
        }
        else {
          stats.Set(index, AVAILABLE);
        }
        return index;
      }
    }

    public void ReleaseKey(int key) {
      lock(syncLock) {
        // A key outside the list throws instead of growing the list.
        if (key < 0 || key >= stats.Count) {
          throw EvdeFen.Sys.Error.Create("RSBIterator", "Should not happen.");
        }
        stats.Set(key, CLOSED);
      }
    }
    
    public void Dispose() {
      lock(syncLock) {
        for(int i = 0; i < stats.Count; i++) {
          if (stats.Get(i) == USED) {
            stats.Set(i, CLOSED);
          }
        }
      }
    }

    public void Clear() {
      lock(syncLock) {
        // Keys still in use keep their numbers until released, so a later ReleaseKey of an old
        // number cannot free a key handed out after the clear.
        EvdeFen.Collections.List<int> old = stats;
        int last = -1;
        for(int i = 0; i < old.Count; i++) {
          if (old.Get(i) == AVAILABLE) {
            last = i;
          }
        }
        stats = new EvdeFen.Collections.List<int>();
        for(int i = 0; i <= last; i++) {
          stats.Add(old.Get(i) == AVAILABLE ? AVAILABLE : CLOSED);
        }
      }
    }
  }

  internal class D365Exception : System.Exception {
    private string creator_;
    private string msg;

    public D365Exception(string creator, string message) : base(message) {
      this.creator_ = creator;
      this.msg = (creator == null ? "" : creator) + " -- " + message;
    }

    public D365Exception(string creator, string message, System.Exception innerException) : base(message, innerException) {
      this.creator_ = creator;
      this.msg = (creator == null ? "" : creator) + " -- " + message;
    }
  }

  internal sealed class D365NoMoreChannelsException : D365Exception {
    public D365NoMoreChannelsException(System.Exception innerException) : base("Cluster", "No more channels.", innerException) {
    }
  }

  internal sealed class D365SortProvider : EvdeFen.Collections.SortProvider<string> {
    private Hashtable colMaps = null;
    /// <summary>
    /// The keys are the columnMap keys, and they are ordered by the integer each one maps to.
    /// </summary>
    public D365SortProvider(Hashtable columnMap) : base(new string[]{}) {
      foreach(string k in columnMap.Keys) {
        this.keys.Add(k);
      }
      colMaps = columnMap;
    }

    public override int CompareKeys(string key1, string key2) {
      int key1Index = (int)colMaps[key1];
      int key2Index = (int)colMaps[key2];
      if (key1Index > key2Index) {
        return 1;
      }
      else if (key1Index < key2Index) {
        return -1;
      }
      else {
        return 0;
      }
    }

    protected internal override string SwapKey(string key) {
      return null;
    }
  }
}
