namespace App.Buffering
{
	using System;

	/// <summary>
	/// Simple cache for storing connections.
	/// </summary>
	internal sealed class ConnectionPool
	{
		/// <summary>
		/// Gets the connection from the cache or from the database if not found.
		/// </summary>
		/// <param name="k">The database to be connected.</param>
		/// <param name="v">The connection string to be connected.</param>
		/// <returns>The connection based on the k or v.</returns>
		public ISchemaSource GetPooledConnection(string k, string v)
		{
			// Both arguments are checked before the lock is taken, so empty input fails without
			// waiting.
			if (ValueHelper.tq(k))
			{
				throw new RemotingException("MySqlInternalConnection", "The database can't be empty.");
			}

			if (ValueHelper.tq(v))
			{
				throw new RemotingException("MySqlInternalConnection", "The connection can't be empty.");
			}

			// syncRoot is static, so this lock is held across all pools, not just this one.
			lock (syncRoot)
			{
				// Keys are upper-cased, so database names that differ only in case share one
				// connection. The connection string is not part of the key, so a later call for
				// the same database gets the first connection even if its string differs.
				string db = k.ToUpper();

				if (connections.ContainsKey(db))
				{
					return connections.C(db);
				}

				try
				{
					ConnectionSettings str = new ConnectionSettings(v);
					ISchemaSource conn = new ISchemaSource();

					// Every pair parsed from the connection string is applied to the connection
					// before it is opened. The loop ends when the parser returns null.
					while (true)
					{
						ConnectionPacket param = str.T();

						if (param != null)
						{
							conn.b(param.C, param.E);
						}
						else
						{
							break;
						}
					}

					conn.Yl();
					// The connection is cached only after it has been opened. If opening fails,
					// nothing is stored and the next call tries again.
					connections.C(db, conn);

					return conn;
				}
				catch (Exception e)
				{
					throw new RemotingException("MySqlInternalConnection", ConnectionException.V(e));
				}
			}
		}

		/// <summary>
		/// Closes all of the cached connections.
		/// </summary>
		public void ClearPools()
		{
			lock (syncRoot)
			{
				KeyEnumerator t = connections.h();

				while (t.cH())
				{
					string k = (string)t.cm();
					ISchemaSource g = connections.C(k);

					if (g != null)
					{
						try
						{
							// Close errors are ignored, so one failing connection does not stop
							// the others from being closed or the map from being cleared.
							g.dd();
						}
						catch (Exception) {}
					}
				}

				// The map is cleared even if some closes failed, so later calls open new
				// connections.
				connections.Clear();
			}
		}

		private MessageMap<string, ISchemaSource> connections = new MessageMap<string, ISchemaSource>();
		private static object syncRoot = new object();
	}
}
