using System;
using System.Threading;
namespace bj220M
{
  /// <summary>
  /// A Iterator that retrieves cached results from a pageresult table.
  /// </summary>
  sealed class QtK : Qtl
  {
    /// <summary>
    /// The event listener that acts on the events fired when each row of data is loaded.
    /// </summary>
    private QFF listener = null;

    /// <summary>
    /// The page.
    /// </summary>
    private Jlw page = null;

    /// <summary>
    /// Holds the statement timeout value from the connection, if any.
    /// </summary>
    private string timeout = null;

    /// <summary>
    /// The iterator's key, used to reserve an IRowCache instance in the applicable connection object.
    /// </summary>
    private int iteratorKey;

    /// <summary>
    /// The semaphore the iterator's key was taken from; only this one is released.
    /// </summary>
    private Semaphore iteratorSemaphore;

    /// <summary>
    /// Initializes a new instance of the <see cref="QtK"/> class.
    /// </summary>
    /// <param name="connection">
    /// The handle to the RDB connection.
    /// </param>
    /// <param name="tables">
    /// The known RDB table names.
    /// </param>
    /// <param name="args">
    /// The rselect arguments.
    /// </param>
    /// <param name="fetchWindow">
    /// <see cref="JyJ"/> instance holding the fetch window and source to the desired row data.
    /// </param>
    /// <param name="requestConnection">
    /// The connection, e.g. a _request connection.
    /// </param>
    /// <param name="eventListener">
    /// The event listener that acts on the events fired when each row of data is loaded.
    /// </param>
    public QtK(ae connection, Jns tables, object args, JyJ fetchWindow, QKi requestConnection, QFF eventListener) : base(connection,tables,args,fetchWindow)
    {
      listener = eventListener;
      if(null != requestConnection)
      {
        timeout = requestConnection.k();
      }
      else
      {
        timeout = "";
      }
    }
    
    /// <summary>
    /// Query the data source and prepare for iterating over the results.
    /// </summary>
    public override void To()
    {
      // The key is taken before any query runs and is given back in TH, or here if To fails, so every
      // successful call to To must be followed by a call to TH or the semaphore slot and tracker position stay held.
      iteratorKey = AcquireKey((bK)W, timeout, out iteratorSemaphore);
      try
      {
      aM query = null;
      JyJ fetchWindow = null;
      if(A is string)
      {
        query = y.R((string)A);
      }
      if(null != query || A is uz)
      {
        fetchWindow = d;
        if(null == fetchWindow)
        {
          fetchWindow = new JyJ();
        }
        // The reserved tracker position travels with the fetch window as "iterator@key", which
        // ties the fetched rows to the cache slot this iterator holds.
        fetchWindow.f("iterator@key", "" + iteratorKey);
      }

      if(A is uz)
      {
        // Query
        page = y.P(i, (uz)A, fetchWindow, listener);
      }
      else if(null != query)
      {
        page = y.h(i, query, fetchWindow, listener);
      }
      if(null != page)
      {
        // Page size falls back to 5000 rows when the connection gives no PageSize setting.
        page.l(this.h().Gr(Qap.PageSize, 5000));
        page.S(1);
        page.w(-1);
        if(listener is QFs)
        {
          page.Y((QFs)(object)listener);
        }
      }
      }
      catch
      {
        ReleaseKey((bK)W, timeout, iteratorKey, iteratorSemaphore);
        throw;
      }
    }
    
    /// <summary>
    /// Get the paged objects.
    /// </summary>
    /// <returns>
    /// The list of paged objects.
    /// </returns>
    public override QOa<JlX> TH()
    {
      try
      {
        QOa<JlX> rows = new QOa<JlX>();
        if(null == page)
        {
          return rows;
        }
        // Reads until the page reports its end or k(-1) yields no further row, so one call drains
        // the whole result.
        while(false == page.N() && page.k(-1))
        {
          rows.Add(page.V());
        }
        return rows;
      }
      finally
      {
        // Runs on every exit, including an empty page or a failed fetch, so the semaphore is
        // released and the position marked free exactly once per TH call.
        ReleaseKey((bK)W, timeout, iteratorKey, iteratorSemaphore);
      }
    }

    /// <summary>
    /// Get the list of free pool keys for the given RDB connection.
    /// </summary>
    /// <param name="connection">
    /// The handle to the RDB connection.
    /// </param>
    /// <returns>
    /// The list of pool keys.
    /// </returns>
    public static QOa<string> h(bK connection)
    {
      string userConnection = connection.eM("_userconnection");
      if(hh.gz(userConnection))
      {
        throw ac.h("CoreException", "Unknown connection: _userconnection is not defined");
      }
      lock(trackers)
      {
        if(trackers.ContainsKey(userConnection))
        {
          return trackers.P(userConnection).b();
        }
      }
      return new QOa<string>();
    }

    /// <summary>
    /// Get the max size of the iterator pool.
    /// </summary>
    /// <param name="connection">
    /// The RDB connection.
    /// </param>
    /// <returns>
    /// The max size.
    /// </returns>
    private static int GetMaxThreads(bK connection)
    {
        // Defaults to 5 when the setting is absent or cannot be parsed.
        int maxThreads = 5;
        string value = connection.eM("MaxThreads");
        try
        {
          maxThreads = hh.UP(value, 5);
        }
        catch(Fs)
        {
          maxThreads = 5;
        }
        return maxThreads;
    }
    
    /// <summary>
    /// Acquire a key for the given item in the pagedresult cache in the given connection.
    /// </summary>
    /// <param name="connection">
    /// The RDB connection.
    /// </param>
    /// <param name="key">
    /// The iterator key.
    /// </param>
    /// <returns>
    /// The cache key.
    /// </returns>
    private static int AcquireKey(bK connection, string key, out Semaphore semaphore)
    {
      int cacheKey = 0;
      semaphore = null;
      string userConnection = connection.eM("_userconnection");
      if(hh.gz(userConnection))
      {
        throw ac.h("mirorel:pageresult:acquire page", "Unknown connection: _userconnection is not defined");
      }
      // Semaphores are kept per user connection and timeout value, so iterators with different
      // timeouts on one connection each get their own pool of MaxThreads slots.
      string semaphoreKey = userConnection + ":" + key;
      lock(semaphores)
      {
        if(false == semaphores.ContainsKey(semaphoreKey))
        {
          int maxThreads = GetMaxThreads(connection);
          // Starts fully available: with MaxThreads 5, five iterators may hold keys at once and a
          // sixth waits.
          semaphore = new Semaphore(maxThreads, maxThreads);
          semaphores.xH(semaphoreKey, semaphore);
        }
        else
        {
          semaphore = semaphores.P(semaphoreKey);
        }
      }

      Qty tracker = null;
      lock(trackers)
      {
        if(false == trackers.ContainsKey(userConnection))
        {
          tracker = new Qty();
          trackers.xH(userConnection, tracker);
        }
        else
        {
          tracker = trackers.P(userConnection);
        }
      }
 
      try
      {
        // Waits at most 120000 ms, two minutes, before giving up with a timeout error.
        if(false == semaphore.WaitOne(120000))
        {
          throw ac.h("mirorel:iterator", "Timeout when acquiring iterator semaphore.");
        }
      }
      catch(System.Exception ex)
      {
        // This also catches the timeout thrown just above, so that error reaches the caller
        // wrapped as a failed acquisition.
        throw ac.h("mirorel:iterator", "Failed to acquire iterator semaphore.", ex);
      }

      // A position is reserved only once a semaphore slot is held, so reserved positions cannot
      // outnumber the slots held.
      cacheKey = tracker.w();
      return cacheKey;
    }

    /// <summary>
    /// Release a key for the given item in the pagedresult cache in the given connection.
    /// </summary>
    /// <param name="connection">
    /// The RDB connection.
    /// </param>
    /// <param name="key">
    /// The iterator key.
    /// </param>
    /// <param name="cacheKey">
    /// The cache key.
    /// </param>
    private static void ReleaseKey(bK connection, string key, int cacheKey, Semaphore acquired)
    {
      Semaphore semaphore = null;
      string userConnection = connection.eM("_userconnection");
      string semaphoreKey = userConnection + ":" + key;
      Qty tracker;

      lock(semaphores)
      {
        // Only the semaphore this iterator took is released, never a newer one made after R or S.
        if(semaphores.ContainsKey(semaphoreKey) && semaphores.P(semaphoreKey) == acquired)
        {
          semaphore = acquired;
        }
      }

      lock(trackers)
      {
        if(trackers.ContainsKey(userConnection))
        {
          tracker = trackers.P(userConnection);
          tracker.h(cacheKey);
        }
      }
        
      // If the semaphore was removed or replaced by R or S in the meantime, nothing is released; a later
      // AcquireKey creates a fresh, full semaphore.
      if(null != semaphore)
      {
        semaphore.Release(1);
      }
    }
    
    /// <summary>
    /// Clear the pagedresult cache for the given connection.
    /// </summary>
    /// <param name="connection">
    /// The RDB connection.
    /// </param>
    public static void R(bK connection)
    {
      string userConnection = connection.eM("_userconnection");
      JKy keys;
      string key;
      lock(semaphores)
      {
        for(keys = semaphores.k();keys.Do();)
        {
          key = (string)keys.DD();
          // The trailing colon keeps a connection named "ab" from matching keys of a connection
          // named "abc".
          if(key.StartsWith(userConnection + ":"))
          {
            semaphores.t(key);
          }
        }
      }


      Qty tracker;
      lock(trackers)
      {
        // Empty the reserved item list.
        for(keys = trackers.k();keys.Do();)
        {
          key = (string)keys.DD();
          // Trackers are stored under the bare user connection name, so only that exact name
          // matches.
          if(key == userConnection)
          {
            tracker = trackers.P(key);
            tracker.h();
          }
        }
      }
    }
    
    /// <summary>
    /// Clear the pagedresult cache for the given iterator key.
    /// </summary>
    /// <param name="connection">
    /// The RDB connection.
    /// </param>
    /// <param name="key">
    /// The iterator key.
    /// </param>
    public static void S(bK connection, string key)
    {
      string userConnection = connection.eM("_userconnection");
      string semaphoreKey = userConnection + ":" + key;
      lock(semaphores)
      {
        if(semaphores.ContainsKey(semaphoreKey))
        {
          semaphores.t(semaphoreKey);
        }
      }


      lock(trackers)
      {
        if(trackers.ContainsKey(userConnection))
        {
          // Returns only the positions handed out by h(bK) to the free state; positions in use
          // stay reserved.
          trackers.P(userConnection).d();
        }
      }
    }
    
    /// <summary>
    /// Holds the pool trackers per connection.
    /// </summary>
    static Jtu<string,Qty> trackers = new Jtu<string,Qty>();

    /// <summary>
    /// Holds the semaphores for the pool of iterators.
    /// </summary>
    static Jtu<string,Semaphore> semaphores = new Jtu<string,Semaphore>();
  }
}
