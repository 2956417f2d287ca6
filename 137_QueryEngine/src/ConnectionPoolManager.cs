using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace QueryEngine {
/// <summary>
/// Process-wide manager that keys pools by connection string plus the extra string options. The
/// pool table is replaced copy-on-write under syncRoot, so lookups without the lock still see a
/// complete table.
/// </summary>
internal class ConnectionPoolManager : IPoolManager {
	public static readonly string UseConnectionPooling = "useconnectionpooling";
	public static readonly string PoolMaxSize = "poolmaxsize";
	public static readonly string PoolMinSize = "poolminsize";
	public static readonly string PoolWaitTime = "poolwaittime";
	public static readonly string ConnectionLifetime = "connectionlifetime";
	public static readonly string PoolIdleTimeout = "poolidletimeout";
	public static readonly string TestPooledConnection = "testpooledconnection";

	/// <summary>
	/// <para>The time to wait (in milliseconds) before checking the connection
	/// count.</para>
	/// </summary>
	private static readonly int checkInterval = 3000;

	/// <summary>
	/// <para>Member variable to the current connection pooling manager.</para>
	/// </summary>
	private static ConnectionPoolManager instance = new ConnectionPoolManager();

	/// <summary>
	/// <para>Member variable to the object to use a monitor.</para>
	/// </summary>
	private static object syncRoot = new object();

    private ConnectionFactory factory = null;

	/// <summary>
	/// <para>Member variable to the timer that checks the connection count.</para>
	/// </summary>
	private static System.Threading.Timer timer;

	/// <summary>
	/// <para>Member variable holding all the connection pools.</para>
	/// </summary>
	private static SyncHashtable<string, ConnectionPool> pools = new SyncHashtable<string, ConnectionPool>();

	public ConnectionPoolManager() {
	}

       public static ConnectionPoolManager GetInstance() {
		ConnectionPoolManager returnValue = instance;
		return returnValue;
	}

    public static ConnectionPoolManager SetConnectionFactory(ConnectionFactory manager) {
        bool lockTaken = false;
        ConnectionPoolManager returnValue;
        try {
            System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
            instance.factory = manager;

        } finally {
            if (lockTaken) {
                System.Threading.Monitor.Exit(syncRoot);
            }
        }

        returnValue = instance;
        return returnValue;
    }

    public IResultSource GetConnection(string drv, string constr) {
        IResultSource returnValue = AcquireConnection(drv, constr, null);
        return returnValue;
    }

	/// <summary>
	/// <para>Gets a connection from a connection pool or creates one
	/// if needed.</para>
	/// </summary>
	/// <param name="drv">The connection class to use.</param>
	/// <param name="constr">The connection string to use.</param>
	/// <param name="converttbl">The connection conversion dictionary.</param>
	/// <returns>The connection.</returns>
	public IResultSource AcquireConnection(string drv, string constr, ConnectionContext3 converttbl) {
		// Options whose names start with "_" and options with empty values are left out of the
		// key, so they do not split pools.
		string key = BuildPoolKey(constr, converttbl);
		ConnectionContext3 convert;

        // try a quick lookup first
        ConnectionPool pool = null;
        // Checked once without the lock and again inside it. Two threads asking for a new key
        // therefore create only one pool.
        if (pools.ContainsKey(key)) {
            pool = pools.Get(key);
        } else {
		    lock (syncRoot) {
			    // not found, may be this thread has been blocked, check again
                if (pools.ContainsKey(key)) {
                    pool = pools.Get(key);
                } else {
			        // pickup new converttbl from the orignal connection string
			        convert = ParseOptions(constr);
			        // add the options passed directly that the connection string lacks
			        convert = MergeOptions(convert, converttbl);

			        PoolSettings setting = ParsePoolOptions(convert);
			        if (!setting.IsPooled) {
				        // no pooling option
                    } else {
				        // The pool gets the factory as it stands at this moment; a later
				        // SetConnectionFactory does not reach pools that already exist.
				        pool = new ConnectionPool(drv, key, constr, convert, setting, factory);

				        // duplicate the existing pools
				        SyncHashtable<string, ConnectionPool> newPools = new SyncHashtable<string, ConnectionPool>();

				        // Copy all the pools
				        KeyEnumerator en = pools.GetKeySnapshot();
				        while (en.NN()) {
					        string keval = (string)en.NP();
					        newPools.Put(keval, pools.Get(keval));
				        }

				        // add this new pool to it
				        newPools.Put(key, pool);

				        pools = newPools;
			        }
                    }
		    }
        }

        // log sink passed in with the options
        ILogSink logSink = null;
        // A log sink travels in the options under "_logsinkevent". Because the name starts with
        // "_", it never affects the pool key.
        if (converttbl != null && converttbl.ContainsKey("_logsinkevent")) {
            object sink = converttbl.U("_logsinkevent");
            if (sink != null && sink is ILogSink) {
                logSink = (ILogSink)sink;
            }
        }

        // no pool, create a standalone connection
        if (pool == null) {
		    // With pooling off, each call builds, configures and opens a separate connection. The
		    // options are parsed again because the pool branch above did not run.
		    convert = ParseOptions(constr);
		    convert = MergeOptions(convert, converttbl);

            PooledConnection newcon = null;
            // if no manager, use default constructor
            if (factory == null) {
                newcon = new PooledConnection(drv);
            } else {
                newcon = factory.D(drv);
            }
            if (logSink != null) {
                newcon.SetLogListener(logSink);
            }
		    newcon.SetConnectionTag(constr);
		    newcon.RegisterHandler(key);

		    // DriverConfigOnly sets the flag that makes PooledConnection.Open return at once, so
		    // no real open happens.
		    bool bIsDriverConfigOnly = StringUtil.Ax((string)convert.U("DriverConfigOnly".ToLower()), false);
		    if (bIsDriverConfigOnly) {
			    ((DataConnection)newcon).GetConnectionOptions().S(true);
		    }
		    KeyEnumerator en = convert.e();
		    while (en.NN()) {
			    string keval = (string)en.NP();
			    object param = convert.U(keval);
			    newcon.SetConnectionProperty(keval, param);
		    }

		    newcon.Open();

            return newcon;
        } else {

            DataConnection o = null;

            if (!pool.IsShutdown()) {
                o = pool.GetConnection();
            }

            // A pool that shut down in the meantime has already left the table, so the recursive
            // call creates or finds a fresh pool. If the pool is still live and gives back null,
            // null is returned to the caller.
            if (o == null && pool.IsShutdown()) {
                // the pool has been shut down, try again
                return AcquireConnection(drv, constr, converttbl);
            }
            // set log sink
            if (logSink != null && o != null) {
                o.SetLogListener(logSink);
            }

            return o;
        }
	}

	/// <summary>
	/// <para>Releases a connection to its connection pool.</para>
	/// </summary>
	/// <param name="connection">The connection to release.</param>
    public void ReleaseConnection(IResultSource connection) {
		// A null connection is ignored. A connection that is not a PooledConnection makes the cast
		// throw.
		PooledConnection con = (PooledConnection) connection;
		if (con == null) {
			// just return like ADO pooling
			return;
		}

		ConnectionPool oCon = con.GetPoolEntry();
		if (oCon != null) {
            // The cleanup timer starts on the first return to any pool and then ticks every 3000
            // ms. It locks on syncRoot, as the table swap does.
            lock (syncRoot) {
                if (timer == null) {
                    // start timing
                    timer = new System.Threading.Timer(CleanupIdlePools,
                        null, checkInterval, checkInterval);             
                }
            }
			// yes, release code
			oCon.ReturnConnection(con);
		} else {
			// A connection with no pool is closed unless its state is InUse. Close itself sets
			// InUse, so a second release does not close it twice.
			if (con.GetState() != PooledConnection.InUse) {
				con.Close();
			}
		}
	}

	/// <summary>
	/// <para>Releases all connections of all connection pools.</para>
	/// </summary>
	public void ClearAllPools() {
        lock (pools) {
		    // release each connection in each connection pool
		    KeyEnumerator en = pools.GetKeySnapshot();
		    while (en.NN()) {
			    string key = (string)en.NP();
			    this.ClearPool(key);
		    }
        }
	}

	/// <summary>
	/// <para>Releases all connections of the connection pool identified
	/// by the key.</para>
	/// </summary>
	/// <param name="key">The key of the connection pool.</param>
	public void ClearPool(string key) {
		if (key == null) {
			return;
		}
        // The pool is shut down before it is removed, so a caller still holding it sees IsShutdown
        // and retries. Idle connections are destroyed last.
        lock (syncRoot) {
		    if (pools.ContainsKey(key)) {
			    ConnectionPool gPool = pools.Get(key);
			    gPool.Shutdown();
			    pools.Remove(key); 
			    gPool.DestroyIdleConnections();
		    }
        }
	}

	/// <summary>
	/// Timer callback. It sums what each pool's PruneIdleConnections returns, and a total of 0,
	/// which includes having no pools at all, stops and clears the timer.
	/// </summary>
	public static void CleanupIdlePools(object stateInfo) {
        lock (syncRoot) {
		    int uncontrolledConnections = 0;
		    if (pools.Count == 0) {
		    } else {
			    // count the controlled connections of each pool
			    IEnumerator intEnum = pools.Values.GetEnumerator();

			    while (intEnum.MoveNext()) {
				    ConnectionPool gPool = (ConnectionPool)intEnum.Current;
				    uncontrolledConnections += gPool.PruneIdleConnections();
			    }
		    }
		    // no connections at all, stop the timer
		    if (uncontrolledConnections == 0) {
			    timer.Dispose();
			    timer = null;
		    }
        }
	}
	/// <summary>
	/// <para>Returns the key for use in tracking pool usage.
	/// Combines the connection string with the given string options.</para>
	/// </summary>
	/// <param name="constr">The connection string.</param>
	/// <param name="input">The connection options.</param>
	/// <returns>The key for use in pooling operations.</returns>
	private static string BuildPoolKey(string constr, ConnectionContext3 input) {
		// With no extra options the key is just the connection string. Otherwise each name and
		// value pair is appended, for example "a;b" with {user=x} adds "user" and "x". Only string
		// values count.
		if (input == null || input.g() == 0) {
			return constr;
		}
		KeyBuilder tmp = new KeyBuilder();

		KeyEnumerator en = input.e();
		while (en.NN()) {
			string val = (string)en.NP();
			object retval = input.U(val);
			// we only compare values that are not null, string and not empty
			if (retval == null ||
				retval.Equals("") ||
				val.StartsWith("_")) {
				continue;
			}
			
			if (retval is string) {
				tmp.H(val);
				tmp.H((string)retval);
			}
		}

		// form a full string
		return constr + tmp.U();
	}

	/// <summary>
	/// <para>Retrieves the pooling connection parameter values from the
	/// ConnectionState dictionary.</para>
	/// </summary>
	/// <param name="convert">The ConnectionState object to examine for the
	/// pooling connection parameters.</param>
	/// <returns>An object that contains the pooling values.</returns>
	internal static PoolSettings ParsePoolOptions(ConnectionContext3 convert) {
		object useConnectionPooling;
		bool iscached = StringUtil.Ax((string)convert.U(UseConnectionPooling), false);

		int poolminsize, poolmaxsize, poolwaittime, connectionlifetime, poolidletimeout;
		bool testconnection;
		// When pooling is off the settings are min 1, max 1 and all times 0. The pool manager then
		// uses a standalone connection.
		if (!iscached) {
			useConnectionPooling = new PoolSettings(1, 1, 0, 0, 0, false, false);
			return (PoolSettings)useConnectionPooling;
		}

        poolminsize = StringUtil.Aq((string)convert.U(PoolMinSize), 1);
        poolmaxsize = StringUtil.Aq((string)convert.U(PoolMaxSize), 100);

        // Times are given in seconds and stored in milliseconds. For example, poolidletimeout 60
        // becomes 60000, and lifetime defaults to 0.
        connectionlifetime = StringUtil.Aq((string)convert.U(ConnectionLifetime), 0) * 1000;
        poolidletimeout = StringUtil.Aq((string)convert.U(PoolIdleTimeout), 60) * 1000;
        poolwaittime = StringUtil.Aq((string)convert.U(PoolWaitTime), 60) * 1000;
        testconnection = StringUtil.Ax((string)convert.U(TestPooledConnection), false);

		// Put minimun and maximum checks to ensure the correct
		// pool size is being passed.
		if (poolminsize > poolmaxsize) {
			poolminsize = poolmaxsize;
		}

		// Create the structure to hold the values
		useConnectionPooling = new PoolSettings(poolminsize, poolmaxsize, poolidletimeout, connectionlifetime, poolwaittime, iscached, testconnection);

		return (PoolSettings)useConnectionPooling;
	}

	/// <summary>
	/// <para>Adds the new options that the connection pooling state lacks.</para>
	/// </summary>
	/// <param name="input">The connection pooling state.</param>
	/// <param name="upt">The new connection pooling state options.</param>
	/// <returns>The updated connection pooling state option set.</returns>
	private ConnectionContext3 MergeOptions(ConnectionContext3 input, ConnectionContext3 upt) {
		if (upt == null) {
			return input;
		}
		KeyEnumerator en = upt.e();
		// just clone it if we need to update it
		ConnectionContext3 outputset = new ConnectionContext3((Hashtable)input);
		while (en.NN()) {
			string key = (string)en.NP();
			if (!input.ContainsKey(key)) {
				outputset.R(key, upt.U(key));
			}
		}
		return outputset;
	}

	/// <summary>
	/// <para>Parses the connection values of a connection string, with spaces
	/// removed from the keys.</para>
	/// </summary>
	/// <param name="constr">The connection string to parse.</param>
	/// <returns>A set of connection string parameters.</returns>
	private static ConnectionContext3 ParseOptions(string constr) {
		ConnectionContext3 b = new ConnectionContext3();
		ConnectionContext3 u = DbUtilities.ParseSettingsWithDefault(constr, true);
		KeyEnumerator en = u.e();
		while (en.NN()) {
			string key = (string)en.NP();
			object val = u.U(key);
			// Spaces are removed from the keys, so "Pool Max Size" matches "poolmaxsize" as long
			// as the parser has lowercased it.
			key = key.Replace(" ", string.Empty);
			b.R(key, val); 
		}
		return b;
	}
}
}
