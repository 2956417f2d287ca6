using System;
using System.Data.Common;
using System.Threading;
using System.Collections.Generic;

namespace QueryEngine
{
  /// <summary>
  /// Represents a pool of pooled driver connections.
  /// </summary>
  internal class ConnectionPool2
  {
    /// <summary>
    /// Builds the pool and fills it with the minimum number of connections before returning, so
    /// construction can throw if a first connection fails.
    /// </summary>
    public ConnectionPool2(String dataProviderName, String connstr, String source, HeaderCollection connProps, PoolSettings options, IProducer factory)
    {
      pool = options;
      this.factory = factory;
      this.dataProviderName = dataProviderName;
      // An empty provider name falls back to "Data Provider", which is then used to construct
      // connections when no factory is given.
      if (StringUtil.yv(dataProviderName))
        this.dataProviderName = "Data Provider";
      sourceData = source;
      connectionString = connstr;

      // Copies the caller's properties, so later changes to the caller's collection are not seen
      // by the pool.
      AttributeEnumerator e = connProps.t();
      while (e.UK())
      {
        string key = (string)e.UH();
        this.connectionProperties.C(key, connProps.M(key));
      }
      
      available = 0;
      totalAvailable = 0;
      // The semaphore starts at zero and counts queued idle connections; its maximum is the pool's
      // size limit.
      permits = new Semaphore(0, options.d);
      closed = false;
      init();
    }

    // Get a connection from the pool.
    public DriverConstants GetConnection()
    {
      DriverConstants con = null;
      if (closed)
        return null;
      // Loops until a connection is obtained; a null from waitOnLock (timeout or failed
      // validation) just retries, so the timeout exception below is reached only if renew yields
      // null.
      do
      {
        lock (disposeLock)
        {
          // A new connection is created only when nothing is idle and the pool is below its limit;
          // otherwise the caller waits on the semaphore.
          if (available == 0)
          {
            if (totalAvailable < pool.d)
            {
              con = tryCreateOne();
              // tryCreateOne can return null if another thread filled the pool, which sends the
              // loop round again.
              break;
            }
          }
          con = waitOnLock(pool.p);
        }
      } while (con == null);
      // The pool may be shut down while waiting; the connection is then closed instead of handed
      // out.
      if (closed)
      {
        if (con != null)
        {
          destroy(con);
        }
        return null;
      }
      if (con != null)
      {
        // A connection in this state is replaced by a freshly opened one before being handed out.
        if (con.M() == DriverConstants.eoq)
        {
          con = renew(con);
        }
      }
      if (con == null)
      {
        throw new SinkException("EvdeFenPooledConnection", "Timeout exceeded when opening pooled connection.");
      }
      con.u(DriverConstants.Y);
      // The expiry stamp is idle timeout plus now, read later by PruneIdle.
      con.q(pool.Y + Clock.O());
      return con;
    }

    // Release a pooled connection back to the pool.
    public void ReturnConnection(DriverConstants poolCon)
    {
      // After shutdown, returned connections are always closed rather than queued.
      if(closed)
        destroy(poolCon);
      else
      {
        // When this setting is off, returned connections are closed and dropped through destroy
        // instead of being kept.
        if (pool.F)
        {
          if (poolCon.M() == DriverConstants.A)
            destroy(poolCon);
          else
          {
            // A nonzero lifetime limit closes connections older than their creation time plus that
            // limit.
            if (pool.A > 0 && poolCon.C() + pool.A < Clock.O())
              destroy(poolCon);
            else
            {
              poolCon.q(pool.Y + Clock.O());
              poolCon.u(DriverConstants.d);
              // Resets connection state before it is reused by the next caller.
              poolCon.He().rH();
              // The queue push and counter increment happen together under the queue lock, and the
              // semaphore is released only afterwards, so a woken waiter always finds an item to
              // dequeue.
              lock (waitQueue)
              {
                waitQueue.Enqueue(poolCon);
                System.Threading.Interlocked.Increment(ref available);
              }
              permits.Release();
            }
          }
        }
        else
          destroy(poolCon);
      }
    }

    // Return true when this ConnectionPool has been closed; otherwise, return false.
    public bool IsShutdown()
    {
      return closed;
    }

    // Close this pool.
    public void Shutdown()
    {
      // Only sets the flag; idle connections stay open until Clear, a return or a later get closes
      // them.
      closed = true;
    }

    // Close and remove all available connections.
    public void Clear()
    {
      // Destroys every idle connection, ignoring close errors; checked-out connections are
      // untouched. Each one also takes its semaphore permit, so the count stays matched with the
      // queue.
      lock (waitQueue)
      {
        while (waitQueue.Count > 0 && permits.WaitOne(0))
        {
          DriverConstants tmp = waitQueue.Dequeue();
          System.Threading.Interlocked.Decrement(ref available);
          try
          {
            destroy(tmp);
          }
          catch (Exception)
          {
          }
        }
      }
    }

    /// <summary>
    /// Takes each idle connection once, closes those past their expiry stamp and requeues the rest;
    /// returns the idle count left.
    /// </summary>
    public int PruneIdle()
    {
      // A non-positive idle timeout disables pruning.
      if(pool.Y <= 0)
        return 0;
      int cnt = available;
      if(pool == null || !pool.F || cnt == 0)
        return 0;
      for (int i = 0; i < cnt; i++)
      {
        if (available <= 0)
          continue;
        try
        {
          // A one-unit wait means an item taken between the count snapshot and now may simply be
          // missed.
          DriverConstants ecd = waitOnLock(1);
          if (ecd != null)
          {
            if (ecd.t() < Clock.O())
            {
              destroy(ecd);
            }
            else
            {
              // Requeued directly, so the expiry stamp set when it was returned is kept.
              lock (waitQueue)
              {
                waitQueue.Enqueue(ecd);
                System.Threading.Interlocked.Increment(ref available);
              }
              permits.Release();
            }
          }
        }
        catch (Exception)
        {
        }
      }
      return available;
    }

    // Wait for an available pooled connection.
    private DriverConstants waitOnLock(int wait)
    {
      bool success = false;
      DriverConstants poolCon = null;

      long timeout = wait + Clock.O();
      // With wait at or below zero the loop polls in 20 ms steps forever, ignoring shutdown, until
      // a permit is taken.
      while (wait <= 0 || (wait > 0 && timeout > Clock.O() && !closed))
      {
        try
        {
          if(wait <= 0)
            success = permits.WaitOne(20);
          else
            success = permits.WaitOne(wait);
          if (success)
            break;
        }
        catch (ThreadInterruptedException)
        {}
      }
      if (closed)
      {
        return null;
      }
      if(success)
      {
        lock (waitQueue)
        {
          // A permit guarantees one queued item, so the dequeue does not hit an empty queue.
          System.Threading.Interlocked.Decrement(ref this.available);
          poolCon = waitQueue.Dequeue();
        }

        // When validation is enabled, a connection whose check throws is marked and closed, and
        // null is returned so the caller retries.
        if(pool.q && poolCon!=null)
        {
          try
          {
            poolCon.E();
          }
          catch (Exception)
          {
            poolCon.u(DriverConstants.A);
            destroy(poolCon);
            poolCon = null;
          }

        }
      }
      return poolCon;
    }

    // Create a new pooled connection.
    // Return: the created pooled connection.
    private DriverConstants tryCreateOne()
    {
      DriverConstants poolCon = null;
      bool firstConnection = false;
      int totalAvail;
      lock (sync)
      {
        // Rechecked under the lock so concurrent callers cannot push the total past the limit.
        if (totalAvailable >= pool.d)
          return null;
        totalAvail = System.Threading.Interlocked.Increment(ref this.totalAvailable);
        // The first connection applies the configured properties; its resulting property set is
        // then reused by every later connection.
        if (totalAvail == 1)
        {
          firstConnection = true;
        }
        if (factory == null)
        {
          poolCon = new DriverConstants(dataProviderName);
        }
        else
        {
          poolCon = factory.Create();
        }
        sync.Add(poolCon);
      }
      try
      {
        poolCon.C(connectionString);
        poolCon.q(pool.Y + Clock.O());
        poolCon.E(this);
        poolCon.O(sourceData);
        if(firstConnection)
        {
          applyConnectionProperties(poolCon);
          connectionProperties = poolCon.n();
        }
        else
          poolCon.p(connectionProperties);
        poolCon.oy();
      }
      catch (Exception e)
      {
        // On any setup failure the slot is released through destroy before rethrowing.
        destroy(poolCon);
        throw e;
      }
      return poolCon;
    }

    // Destroy an existing pooled connection.
    private void destroy(DriverConstants poolCon)
    {
      try
      {
        poolCon.oV();
      }
      catch (Exception)
      { }
      lock (sync)
      {
        sync.Remove(poolCon);
        System.Threading.Interlocked.Decrement(ref this.totalAvailable);
      }
    }

    /// <summary>
    /// Opens a replacement with the same settings and swaps it for the original in the tracked set;
    /// the total count stays the same because destroy decrements once and the swap increments once.
    /// If the open fails, the replacement is closed and the original destroyed.
    /// </summary>
    private DriverConstants renew(DriverConstants origCon)
    {
      DriverConstants newConnection = null;
      if (factory == null)
      {
        newConnection = new DriverConstants(dataProviderName);
      }
      else
      {
        newConnection = factory.Create();
      }
      newConnection.C(connectionString);
      newConnection.q(pool.Y + Clock.O());
      newConnection.E(this);
      newConnection.O(sourceData);
      newConnection.p(connectionProperties);

      try
      {
        newConnection.oy();
      }
      catch (Exception)
      {
        try
        {
          newConnection.oV();
        }
        catch (Exception)
        { }
        destroy(origCon);
        throw;
      }

      // Remove reference to old, closed connection and replace it with the new one
      lock (sync)
      {
        destroy(origCon);
        sync.Add(newConnection);    
        System.Threading.Interlocked.Increment(ref this.totalAvailable);
      }
      return newConnection;
    }

    // Initialize the connection pools with MinPoolSize number of connections
    private void init()
    {
      // Seeds the pool; each created connection is queued through ReturnConnection so it counts as
      // idle.
      for (int i = 0; i < pool.e; i++)
      {
        DriverConstants tmp = tryCreateOne();
        if (tmp != null)
          ReturnConnection(tmp);
      }
    }

    private void applyConnectionProperties(DriverConstants poolCon)
    {
      AttributeEnumerator e = connectionProperties.t();
      while (e.UK())
      {
        string key = (string)e.UH();
        poolCon.S(key, connectionProperties.M(key));
      }
    }

    /// <summary>
    /// Only the first builder supplied is kept.
    /// </summary>
    internal void SetBuilder(DbConnectionStringBuilder connectProps)
    {
      if (connectionOptions == null)
        connectionOptions = connectProps;
    }

    /// <summary>
    /// Represents the connstr of the database.
    /// </summary>
    private String connectionString;

    /// <summary>
    /// Represents the source name passed to each pooled connection.
    /// </summary>
    private String sourceData;

    /// <summary>
    /// Represents the data provider name.
    /// </summary>
    private String dataProviderName;

    /// <summary>
    /// Signals connections that are available in the queue.
    /// </summary>
    private Semaphore permits;

    /// <summary>
    /// Represents the number of available connections in this pool.
    /// </summary>
    private int available;

    /// <summary>
    /// Represents the total number of connections owned by this pool.
    /// </summary>
    private int totalAvailable;

    /// <summary>
    /// Represents whether this pool has been closed.
    /// </summary>
    private bool closed;

    /// <summary>
    /// Represents the factory that creates pooled connections.
    /// </summary>
    private IProducer factory;

    /// <summary>
    /// Represents the pool settings.
    /// </summary>
    private PoolSettings pool = null;

    /// <summary>
    /// Represents the connection string builder.
    /// </summary>
    internal DbConnectionStringBuilder connectionOptions;

    /// <summary>
    /// Represents a queue of available pooled connections.
    /// </summary>
    private Queue<DriverConstants> waitQueue = new Queue<DriverConstants>();

    /// <summary>
    /// Represents a sync object for the connection pool.
    /// </summary>
    private Object disposeLock = new Object();

    /// <summary>
    /// Represents all created pooled connections.
    /// </summary>
    private ValueList<DriverConstants> sync = new ValueList<DriverConstants>();

    /// <summary>
    /// Represents the connection properties.
    /// </summary>
    private HeaderCollection connectionProperties = new HeaderCollection();
  }
}
