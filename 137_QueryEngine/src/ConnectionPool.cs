/*
 * Keeps a bounded set of open PooledConnection objects for one connection string. Idle connections
 * sit in a queue paired one-for-one with Semaphore permits: a taker acquires a permit before it
 * dequeues, and a returner enqueues before it releases a permit. openCount counts every connection
 * created and not yet destroyed; in GetConnection, openCount and MaxSize decide whether to wait
 * for an idle connection or open a new one. The first connection opened receives the pool's
 * properties, and the settings it exports are then imported into later ones. Shutdown only sets a
 * flag, after which gets return null and returned connections are destroyed.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;

namespace QueryEngine
{
	internal class ConnectionPool
	{
		private string providerName;

		private string connectionTag;

		private string connectionString;

		private PoolSettings settings;

		/// <summary>
		/// Starts as a copy of the constructor options. After the first connection opens, it is
		/// replaced by that connection's exported settings.
		/// </summary>
		private ConnectionContext3 properties = new ConnectionContext3();

		private JsonColumnList<PooledConnection> connections = new JsonColumnList<PooledConnection>();

		/// <summary>
		/// Guarded by locking the queue itself, and idleCount is changed inside that same lock.
		/// </summary>
		private Queue<PooledConnection> idleConnections = new Queue<PooledConnection>();

		/// <summary>
		/// Starts with zero permits and a maximum of MaxSize, so a release beyond MaxSize
		/// outstanding permits throws SemaphoreFullException.
		/// </summary>
		private Semaphore available;

		/// <summary>
		/// Tracks the queue length, with one permit released for each enqueued entry.
		/// </summary>
		private int idleCount;

		/// <summary>
		/// Counts connections created and not yet destroyed, whether idle or handed out, and is
		/// changed under the connections lock.
		/// </summary>
		private int openCount;

		private bool shutdown;

		private ConnectionFactory factory;

		internal DbConnectionStringBuilder connectionStringBuilder;

		internal static char[] Separators;

		private object syncRoot = new object();

		/// <summary>
		/// An empty provider name is replaced with "Data Provider", and options are copied key by
		/// key into a fresh ConnectionContext3. Prefill then opens MinSize connections, so an open
		/// failure there propagates out of the constructor.
		/// </summary>
		public ConnectionPool(string name, string connStr, string tag, ConnectionContext3 options, PoolSettings poolSettings, ConnectionFactory connectionFactory = null)
		{
			settings = poolSettings;
			factory = connectionFactory;
			if (StringUtil.wF(name))
			{
				providerName = "Data Provider";
			}
			else
			{
				providerName = name;
			}
			connectionTag = tag;
			connectionString = connStr;
			KeyEnumerator keys = options.e();
			while (keys.NN())
			{
				string text = (string)keys.NP();
				properties.R(text, options.U(text));
			}
			idleCount = 0;
			openCount = 0;
			available = new Semaphore(0, poolSettings.MaxSize);
			shutdown = false;
			Prefill();
		}

		/// <summary>
		/// Returns null after Shutdown. It holds syncRoot while deciding what to do. When idle
		/// connections are queued or the pool is full, it waits up to ConnectionTimeout for a
		/// permit and retries on null; otherwise it opens a new connection.
		/// </summary>
		public PooledConnection GetConnection()
		{
			if (shutdown)
			{
				return null;
			}
			PooledConnection connection = null;
			while (true)
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(syncRoot, ref lockTaken);
					// Example: with MaxSize 10, openCount 10 and idleCount 0 it waits; with
					// openCount 3 and idleCount 0 it creates a fourth connection.
					if (idleCount != 0 || openCount >= settings.MaxSize)
					{
						connection = WaitForIdle(settings.ConnectionTimeout);
						if (connection != null)
						{
							break;
						}
						continue;
					}
					// CreateConnection returns null if the pool filled up in the meantime, and
					// that null leads to the timeout exception below.
					connection = CreateConnection();
					break;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			// If the pool was shut down during the wait, the connection just obtained is destroyed
			// rather than handed out.
			if (shutdown)
			{
				if (connection != null)
				{
					Destroy(connection);
				}
				return null;
			}
			// A connection in the Returned state is swapped for a fresh one by Replace, which
			// leaves openCount unchanged.
			if (connection != null && connection.GetState() == PooledConnection.Returned)
			{
				connection = Replace(connection);
			}
			if (connection == null)
			{
				throw new CdcException("EvdeFenPooledConnection", "Timeout exceeded when opening pooled connection.");
			}
			connection.SetState(PooledConnection.Connecting);
			// Stores Lifetime plus ByteCopy.R() as the expiry that PruneIdleConnections compares
			// against.
			connection.SetLastUsed(settings.Lifetime + ByteCopy.R());
			return connection;
		}

		public void ReturnConnection(PooledConnection connection)
		{
			if (shutdown)
			{
				Destroy(connection);
				return;
			}
			// When pooling is off, the connection is closed and removed from the tracked set,
			// so openCount drops.
			if (!settings.IsPooled)
			{
				Destroy(connection);
				return;
			}
			if (connection.GetState() == PooledConnection.InUse)
			{
				Destroy(connection);
				return;
			}
			// An IdleTimeout of zero or less disables this check. Otherwise the connection is
			// dropped once GetConnectionOptions() plus IdleTimeout is below ByteCopy.R().
			if (settings.IdleTimeout > 0 && connection.GetConnectionOptions() + settings.IdleTimeout < ByteCopy.R())
			{
				Destroy(connection);
				return;
			}
			connection.SetLastUsed(settings.Lifetime + ByteCopy.R());
			connection.SetState(PooledConnection.Idle);
			connection.GetExecutor().ot();
			// The enqueue happens before Release, so a thread woken by the permit finds an entry
			// to dequeue.
			lock (idleConnections)
			{
				idleConnections.Enqueue(connection);
				Interlocked.Increment(ref idleCount);
			}
			available.Release();
		}

		public bool IsShutdown()
		{
			return shutdown;
		}

		/// <summary>
		/// Only sets the flag; queued idle connections stay in the queue until
		/// DestroyIdleConnections runs.
		/// </summary>
		public void Shutdown()
		{
			shutdown = true;
		}

		/// <summary>
		/// Each destroyed connection also takes one semaphore permit, so the count stays matched
		/// with the queue.
		/// </summary>
		public void DestroyIdleConnections()
		{
			// WaitOne(0) does not block, so the loop stops as soon as no permit is free, even if
			// queue entries remain.
			lock (idleConnections)
			{
				while (idleConnections.Count > 0 && available.WaitOne(0))
				{
					PooledConnection item = idleConnections.Dequeue();
					Interlocked.Decrement(ref idleCount);
					try
					{
						Destroy(item);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Cycles through the idle connections counted at the start. Each one whose stored expiry
		/// is below ByteCopy.R() is destroyed, and the rest are requeued at the tail. It returns
		/// the idle count left. A Lifetime of zero or less, or an unpooled pool, does nothing and
		/// returns 0.
		/// </summary>
		public int PruneIdleConnections()
		{
			if (settings.Lifetime <= 0)
			{
				return 0;
			}
			int count = idleCount;
			if (settings != null && settings.IsPooled && count != 0)
			{
				for (int i = 0; i < count; i++)
				{
					// Other threads may take idle connections in the meantime, so once the queue
					// is empty the remaining iterations are skipped.
					if (idleCount <= 0)
					{
						continue;
					}
					try
					{
						// Waits with a timeout of 1. A null result, for example when validation
						// destroyed the connection, is skipped.
						PooledConnection connection = WaitForIdle(1);
						if (connection != null)
						{
							if (connection.GetLastUsed() < ByteCopy.R())
							{
								Destroy(connection);
							}
							else
							{
								Requeue(connection);
							}
						}
					}
					catch (Exception)
					{
					}
				}
				return idleCount;
			}
			return 0;
		}

		private void Requeue(PooledConnection c)
		{
			lock (idleConnections)
			{
				idleConnections.Enqueue(c);
				Interlocked.Increment(ref idleCount);
			}
			available.Release();
		}

		/// <summary>
		/// Takes one permit and dequeues the matching idle connection, or returns null on timeout
		/// or shutdown. A timeout of zero or less keeps polling in 20 ms waits until a permit
		/// arrives. A positive timeout bounds the loop by the deadline timeout plus ByteCopy.R().
		/// </summary>
		private PooledConnection WaitForIdle(int timeout)
		{
			bool signaled = false;
			PooledConnection result = null;
			long num = timeout + ByteCopy.R();
			while (timeout <= 0 || (timeout > 0 && num > ByteCopy.R() && !shutdown))
			{
				// Thread interruptions during the wait are swallowed and the loop waits again.
				try
				{
					if (timeout <= 0)
					{
						signaled = available.WaitOne(20);
					}
					else
					{
						signaled = available.WaitOne(timeout);
					}
					if (signaled)
					{
						break;
					}
				}
				catch (ThreadInterruptedException)
				{
				}
			}
			if (shutdown)
			{
				return null;
			}
			if (signaled)
			{
				lock (idleConnections)
				{
					Interlocked.Decrement(ref idleCount);
					result = idleConnections.Dequeue();
				}
				// With ValidateOnGet, Commit() is called as a check. A connection that fails it is
				// marked InUse, destroyed and reported as null, so GetConnection loops again.
				if (settings.ValidateOnGet && result != null)
				{
					try
					{
						result.Commit();
					}
					catch (Exception)
					{
						result.SetState(PooledConnection.InUse);
						Destroy(result);
						result = null;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Reserves a slot under the connections lock by incrementing openCount and registering the
		/// connection. It then configures and opens the connection outside the lock. On failure it
		/// destroys the connection, which frees the slot, and rethrows.
		/// </summary>
		private PooledConnection CreateConnection()
		{
			bool first = false;
			PooledConnection connection;
			lock (connections)
			{
				if (openCount >= settings.MaxSize)
				{
					return null;
				}
				int num = Interlocked.Increment(ref openCount);
				// Only the connection that takes openCount from 0 to 1 counts as first. So once
				// every connection has been destroyed, the next one applies the stored properties
				// again.
				if (num == 1)
				{
					first = true;
				}
				connection = (factory == null) ? new PooledConnection(providerName) : factory.D(providerName);
				connections.Add((object)connection);
			}
			try
			{
				connection.RegisterHandler(connectionString);
				connection.SetLastUsed(settings.Lifetime + ByteCopy.R());
				connection.SetPoolEntry(this);
				connection.SetConnectionTag(connectionTag);
				// The lower-cased key is looked up in the stored properties, and a true value
				// calls S(true) on the connection's options.
				if (StringUtil.Ax((string)properties.U("DriverConfigOnly".ToLower()), false))
				{
					((DataConnection)connection).GetConnectionOptions().S(true);
				}
				if (first)
				{
					ApplyProperties(connection);
					properties = connection.ExportSettings();
				}
				else
				{
					connection.ImportSettings(properties);
				}
				connection.Open();
				return connection;
			}
			catch (Exception ex)
			{
				Destroy(connection);
				throw ex;
			}
		}

		/// <summary>
		/// Close errors are ignored. The connection is always removed and openCount decremented, so
		/// each connection has to be destroyed exactly once.
		/// </summary>
		private void Destroy(PooledConnection c)
		{
			try
			{
				c.Close();
			}
			catch (Exception)
			{
			}
			lock (connections)
			{
				connections.Remove((object)c);
				Interlocked.Decrement(ref openCount);
			}
		}

		/// <summary>
		/// Opens the replacement before destroying the old one; an open failure closes the
		/// replacement and destroys the old connection.
		/// </summary>
		private PooledConnection Replace(PooledConnection a)
		{
			PooledConnection connection = (factory == null) ? new PooledConnection(providerName) : factory.D(providerName);
			connection.RegisterHandler(connectionString);
			connection.SetLastUsed(settings.Lifetime + ByteCopy.R());
			connection.SetPoolEntry(this);
			connection.SetConnectionTag(connectionTag);
			connection.ImportSettings(properties);
			((DataConnection)connection).GetConnectionOptions().S(((DataConnection)a).GetConnectionOptions().R());
			try
			{
				connection.Open();
			}
			catch (Exception)
			{
				try
				{
					connection.Close();
				}
				catch (Exception)
				{
				}
				Destroy(a);
				throw;
			}
			// Destroy(a) decrements openCount and the increment below restores it, so the swap
			// leaves openCount unchanged. The nested lock inside Destroy re-enters the same
			// monitor.
			lock (connections)
			{
				Destroy(a);
				connections.Add((object)connection);
				Interlocked.Increment(ref openCount);
			}
			return connection;
		}

		/// <summary>
		/// Each created connection goes straight through ReturnConnection, so the idle queue and
		/// the permits fill up together.
		/// </summary>
		private void Prefill()
		{
			for (int i = 0; i < settings.MinSize; i++)
			{
				PooledConnection connection = CreateConnection();
				if (connection != null)
				{
					ReturnConnection(connection);
				}
			}
		}

		/// <summary>
		/// Copies every stored property onto the first connection before it opens.
		/// </summary>
		private void ApplyProperties(PooledConnection d)
		{
			KeyEnumerator keys = properties.e();
			while (keys.NN())
			{
				string text = (string)keys.NP();
				d.SetConnectionProperty(text, properties.U(text));
			}
		}

		/// <summary>
		/// The first call that supplies a builder wins, and later calls are ignored.
		/// </summary>
		internal void SetConnectionStringBuilder(DbConnectionStringBuilder p)
		{
			if (connectionStringBuilder == null)
			{
				connectionStringBuilder = p;
			}
		}
	}
}
