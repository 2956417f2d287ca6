/*
 * Keeps a bounded pool of ConnectionProfile objects for one key. It hands out idle ones first and
 * creates new ones while the total stays under maxConnections. A semaphore holding one permit per
 * queued idle connection lets callers block until ReturnToPool enqueues something;
 * WaitForConnection takes a permit and then dequeues under a lock on the queue. CreateConnection
 * raises totalCount and DestroyConnection lowers it, while idleCount moves with each enqueue and
 * dequeue. PruneIdle sends every idle entry through the same wait-and-return path and destroys
 * those that fail its checks.
 */
namespace QueryRewriting
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    internal sealed class ConnectionGroup
    {
        private string key;
    
        private long idleTimeout;
    
        private int maxConnections;
    
        /// <summary>
        /// Milliseconds Acquire waits for an idle connection; the constructor fixes it at 1000.
        /// </summary>
        private int acquireTimeout;
    
        /// <summary>
        /// Number of queued idle connections, changed with Interlocked next to each Enqueue and
        /// Dequeue.
        /// </summary>
        private int idleCount;
    
        /// <summary>
        /// Connections created and not yet destroyed by this group, whether idle or handed out.
        /// </summary>
        private int totalCount;
    
        /// <summary>
        /// Starts with zero permits and a ceiling of maxConnections. Each enqueue in ReturnToPool
        /// releases one permit and each successful WaitForConnection consumes one, so the permit
        /// count tracks the queue.
        /// </summary>
        private Semaphore available;
    
        private readonly Queue<ConnectionProfile> idleConnections = new Queue<ConnectionProfile>();
    
        public ConnectionGroup(string key, long idleTimeout, int maxConnections)
        {
            this.key = key;
            this.idleTimeout = idleTimeout;
            this.maxConnections = maxConnections;
            this.idleCount = 0;
            this.totalCount = 0;
            this.available = new Semaphore(0, maxConnections);
            this.acquireTimeout = 1000;
        }
    
        public string GetKey()
        {
            string result = this.key;
            return result;
        }
    
        /// <summary>
        /// Tries these steps in order. It creates a connection when nothing is idle and there is
        /// room; otherwise it waits up to acquireTimeout for an idle one. It then destroys a
        /// connection that fails HasValidSettings and makes one last create attempt if room
        /// remains. Returns null when the group is full and nothing became idle in time. Example:
        /// with maxConnections 3, totalCount 3 and an empty queue, it waits 1000 ms and returns
        /// null.
        /// </summary>
        public ConnectionProfile Acquire()
        {
            ConnectionProfile connection = null;
            if (this.idleCount == 0)
            {
                if (this.totalCount < this.maxConnections)
                {
                    connection = this.CreateConnection();
                }
            }

            if (connection == null)
            {
                connection = this.WaitForConnection(this.acquireTimeout);
            }

            // Destroying lowers totalCount, which is what lets the following block create a
            // replacement.
            if (connection != null && !connection.HasValidSettings())
            {
                this.DestroyConnection(connection);
                connection = null;
            }

            if (connection == null)
            {
                if (this.totalCount < this.maxConnections)
                {
                    connection = this.CreateConnection();
                }
            }

            ConnectionProfile result = connection;
            return result;
        }
    
        public void Release(ConnectionProfile connection)
        {
            this.ReturnToPool(connection, true);
        }
    
        public void Discard(ConnectionProfile connection)
        {
            this.DestroyConnection(connection);
        }
    
        /// <summary>
        /// Snapshotting idleCount bounds the pass. Kept connections go to the back of the queue, so
        /// with no other threads active each entry is examined once.
        /// </summary>
        public void PruneIdle()
        {
            int count = this.idleCount;
            for (int index = 0; index < count; index++)
            {
                // Other threads may have drained the queue since the snapshot; skipping avoids a
                // wait that could only time out.
                if (this.idleCount <= 0)
                {
                    continue;
                }

                try
                {
                    // A 1 ms timeout keeps the pass from blocking when no permit is available.
                    ConnectionProfile connection = this.WaitForConnection(1);
                    if (connection != null)
                    {
                        // Kept connections are re-queued with resetExpiry false, so ResetTransfer
                        // receives -1 rather than a fresh expiry.
                        if (!connection.HasValidSettings() || connection.GetTransferredBytes() < ArrayCopier.E())
                        {
                            this.DestroyConnection(connection);
                        }
                        else
                        {
                            this.ReturnToPool(connection, false);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Re-queues a connection only if it still has valid settings and its data source rebuilds
        /// to this group's key; any other connection is destroyed.
        /// </summary>
        private void ReturnToPool(ConnectionProfile connection, bool resetExpiry)
        {
            // These values are read before MarkConnected and ResetTransfer run, then written back
            // inside the lock just before the connection is queued.
            string dataSource = connection.GetDataSource();
            string database = connection.GetDatabase();
            string userName = connection.GetUserName();
            // With resetExpiry the expiry is ArrayCopier.E() plus idleTimeout (ConnectionPool
            // passes 180000); otherwise it is -1.
            long expiry = resetExpiry ? ArrayCopier.E() + this.idleTimeout : - 1;
            if (!connection.HasValidSettings())
            {
                this.DestroyConnection(connection);
            }
            else
            {
                connection.MarkConnected();
                connection.ResetTransfer(expiry);
                bool sameKey = true;
                try
                {
                    // Only the data source is passed, so the rebuilt key holds scheme, host and
                    // port but no authentication, credential, certificate or SSL parts. A data
                    // source the Uri constructor rejects throws and lands in the catch below.
                    string connectionKey = ConnectionPool.BuildKey(dataSource, null, null, null, false);
                    if (!StringUtil2.UU(this.key, connectionKey, true))
                    {
                        sameKey = false;
                    }
                }
                catch (Exception)
                {
                    sameKey = false;
                }

                if (!sameKey)
                {
                    this.DestroyConnection(connection);
                }
                else
                {
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(this.idleConnections, ref lockTaken);
                        connection.AddOption(database);
                        connection.AddFlag(userName);
                        connection.SetConnectionString(dataSource);
                        // Enqueue, counter and semaphore release all happen under the queue lock,
                        // so the entry is already queued by the time its permit becomes available.
                        this.idleConnections.Enqueue(connection);
                        Interlocked.Increment(ref this.idleCount);
                        try
                        {
                            this.available.Release();
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("[HttpUrlGroup] Failed to release semaphore, error: " + StringUtil2.xq(ex), ex);
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(this.idleConnections);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Blocks until a permit is available or the deadline passes, then dequeues one idle
        /// connection; returns null on timeout. A timeout of zero or less polls in 20 ms steps with
        /// no deadline.
        /// </summary>
        private ConnectionProfile WaitForConnection(int timeout)
        {
            bool signaled = false;
            ConnectionProfile connection = null;
            long deadline = timeout + ArrayCopier.E();
            // With a positive timeout the first WaitOne already spans the whole timeout, so the
            // loop normally runs once. It repeats after an interrupt while the deadline is still
            // ahead.
            while (timeout <= 0 || timeout > 0 && deadline > ArrayCopier.E())
            {
                try
                {
                    if (timeout <= 0)
                    {
                        signaled = this.available.WaitOne(20);
                    }
                    else
                    {
                        signaled = this.available.WaitOne(timeout);
                    }

                    if (signaled)
                    {
                        break;
                    }
                }
                catch (ThreadInterruptedException ex)
                {
                    // An interrupt is handed to DisposableGuard.Observe and the wait is retried
                    // rather than ending the call.
                    DisposableGuard.Observe(ex);
                }
            }

            if (signaled)
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.idleConnections, ref lockTaken);
                    // The permit taken above stands for one queued entry; decrement and dequeue
                    // share the lock with ReturnToPool's enqueue.
                    Interlocked.Decrement(ref this.idleCount);
                    connection = this.idleConnections.Dequeue();
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.idleConnections);
                    }
                }
            }

            ConnectionProfile result = connection;
            return result;
        }
    
        private void DestroyConnection(ConnectionProfile connection)
        {
            // The counter drops before the disconnect, so the slot is freed even if TryDisconnect
            // throws.
            Interlocked.Decrement(ref this.totalCount);
            connection.TryDisconnect();
        }
    
        private ConnectionProfile CreateConnection()
        {
            // The slot is counted before the profile is built; ids come from the pool-wide counter
            // in ConnectionPool.NextId.
            Interlocked.Increment(ref this.totalCount);
            ConnectionProfile connection = new ConnectionProfile(this.GetKey(), ConnectionPool.NextId());
            return connection;
        }
    }
}
