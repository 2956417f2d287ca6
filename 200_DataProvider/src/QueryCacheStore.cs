/*
 * Caches SELECT results in the provider's memory connection and tracks one CacheEntry per table
 * name, keyed in lower case. Execute holds the static syncRoot lock throughout and, for modes
 * other than 1, opens the memory connection and runs the query there. It loads the table first
 * through EnsureCached and LoadIntoCache whenever no usable entry exists. Adding an entry starts
 * the cleanup timer, whose ticks call Invalidate; removing the last entry stops it. Failures while
 * querying the cache turn into null results rather than exceptions.
 */
namespace DataProvider
{
	internal class QueryCacheStore
	{
		private static ConnectionProperties<string, QueryCacheStore> instances = new ConnectionProperties<string, QueryCacheStore>();
		private static object syncRoot = new object();

		/// <summary>
		/// While true, the limit comes from the provider's GetQueryCacheLimit and queryCacheLimit
		/// is not read.
		/// </summary>
		private bool useProviderLimit = true;
		private int queryCacheLimit = -1;
		private ConnectionProperties<string, CacheEntry> entries = new ConnectionProperties<string, CacheEntry>();
		private CacheCleanupTimer cleanupTimer = null;

		private QueryCacheStore()
		{
			cleanupTimer = new CacheCleanupTimer(this);
		}

		public void Invalidate(string name)
		{
			try {
				this.Execute(1, name);
			} catch (System.Exception) {
			}
		}

        /// <summary>
        /// Keys are copied under syncRoot, so the timer thread iterates a snapshot while entries
        /// may change.
        /// </summary>
        public string[] GetKeys()
		{
            RecordList2<string> a = new RecordList2<string>();

            lock (syncRoot)
            {
                ConnectionStringEnumerator gq = entries.Y();

                while (gq.ie())
                {
                    a.Add((string)gq.ib());
                }
            }
            
            string[] d = a.ToTypedArray(typeof(string));
            
            return d;
        }

        /// <summary>
        /// The name is lower-cased, so "Orders" and "ORDERS" share one entry.
        /// </summary>
        public CacheEntry GetEntry(string name)
		{
            CacheEntry r = entries.j(name.ToLower());
            return r;
        }
        
        private bool ContainsEntry(string name)
        {
            bool r = entries.ContainsKey(name.ToLower());
            return r;
        }

        /// <summary>
        /// Returns false for a null connection or a non-SELECT statement. Mode 3 runs a statement
        /// rebuilt from the parsed node, only if the table exists in the cache connection;
        /// otherwise the count is 0. Mode 2 prefixes the whole query with CACHE. Other modes cache
        /// the whole table: schema dbo and table Orders give CACHE SELECT * FROM [dbo].[Orders], or
        /// CACHE SELECT * FROM [Orders] when the schema fails the StringUtil.vO test.
        /// </summary>
        private bool LoadIntoCache(IStatementBuilder connection, int mode, DataStatement statement, int limit)
		{
			if (connection == null) {
				return false;
			}

			ParsedStatement s = statement.GetQuery();

			if (s.AsSelect() == null) {
				return false;
			}

			string tName = s.AsSelect().GX().GetName();

			string sName = s.AsSelect().GX().GetSchema();

			EvdeFenStatement query = null;

			ResultSet result = null;
			int count = 0;
			try {
				if (mode == 3) {

					if (ReplicationTableHelper.TableExists(connection, QualifiedName.Begin(tName).U())) {

						ColumnSchemaRow operation = s.GetNode();

                        ParameterNode v = new ParameterNode((SqlDialect)null);
						v.yu(operation.GX());
						v.af(operation.Gy());
						
						query = connection.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(IdentifierFormatter.I().Ak(v)), 1));

						result = connection.CreateTable(query, statement.GetParameters(), 0);
						
						count = result.RS();
					}
					else {
						count = 0;
					}
				}
				else {
					int type = 58;
					
					int prepare = 0;
					
					ParsedStatement operation;
					
					if (mode == 2) {
						operation = ParsedStatement.ParseSingle("CACHE " + IdentifierFormatter.I().Ak(s.GetNode()));
					} else {
						string ov = "CACHE SELECT * FROM " +
							((!StringUtil.vO(sName)) ? ("[" + sName + "].") : "") + "[" + tName + "]";
					
						operation = ParsedStatement.ParseSingle(ov);
						
						prepare = 1;
					}
					
					CacheStatement ls = new CacheStatement(false);
					
					ls.Attach(statement.GetDatabase());
					
					ls.SetQuery(operation);
					
					ls.SetOptions(1);
					
					ls.RefreshSchema();
					
					ls.SetDataAccess(connection);
					
					ls.Options2.X = type;
					
					ls.Options2.R = prepare;
					
					ls.Options2.S = 0;
					
					result = ls.Execute(statement.GetParameters());
					
					count = result.RS();
				}
			} finally {
				if (result != null) {
					try {
						result.RP();
					} catch (System.Exception) {
					}
				}
				if (query != null) {
					try {
						query.wh();
					} catch (System.Exception) {
					}
				}
			}
            
            // A count of zero or less removes any entry and reports a miss; otherwise the table
            // gets a new entry with the given limit.
            if (count <= 0) {
				this.RemoveEntry(connection, tName);
				
				return false; // as miss.
			} else {
				this.AddEntry(tName, limit);

				return true;
			}
        }
        
        /// <summary>
        /// StartTimer returns at once when a timer already exists, so calling it on every add
        /// starts at most one timer.
        /// </summary>
        private void AddEntry(string name, int limit)
		{
			entries.I(name.ToLower(),  new CacheEntry(limit));

            cleanupTimer.StartTimer();

        }

		private object Execute(int mode, object request)
		{
			lock (syncRoot)
			{
				DataStatement command = (DataStatement)request;

                CacheConnectionProvider idh = command.GetDatabase().GetTableMetadata();

				IStatementBuilder ic = null;
				switch (mode)
				{
					case 1:
						ic = idh.GetMemoryConnection(false).GetConnection();
						
						string cacheName = (string) request;
						
						RemoveEntry(ic, cacheName);
						break;
					default:
						ic = idh.GetMemoryConnection(true).GetConnection();
						
						return ExecuteCached(ic, mode, request);
				}

				return null;
			}
		}

		/// <summary>
		/// The cache name comes from the SELECT node. Null is returned if EnsureCached fails, and
		/// also if running the original query on the cache connection throws, in which case that
		/// entry is dropped first.
		/// </summary>
		private object ExecuteCached(IStatementBuilder connection, int mode, object request)
		{
			DataStatement g = (DataStatement)request;
			ParsedStatement w = g.GetQuery();

			string cacheName = ((ColumnSchemaRow)w.AsSelect()).F();

			if (!this.EnsureCached(connection, g, mode)) {
				return null;
			}
			
			try {
                return connection.CreateTable(connection.CreateTableHandle(new NamedItem(w, 1)), g.GetParameters(), 0);
			} catch (System.Exception) {
				this.RemoveEntry(connection, cacheName);
				
				return null;
			}
		}

		/// <summary>
		/// Drops the cached table and forgets the entry. If the drop throws, all entries are
		/// cleared and the name removal still runs. Whenever entries.F() reports zero or less,
		/// ClearEntries also stops the cleanup timer.
		/// </summary>
		private void RemoveEntry(IStatementBuilder connection, string name)
		{
			if (connection == null) {
				return;
			}

			if (entries.ContainsKey(name.ToLower())) {
				try {
                    ReplicationTableHelper.DropTable(connection, QualifiedName.Begin(name).U());
				} catch (System.Exception) {
				    ClearEntries();
				}
				entries.F(name.ToLower());
			}
			
			if (entries.F() <= 0) {
				ClearEntries();
			}
		}

		/// <summary>
		/// Only mode 0 reuses an existing entry: when d.U with the limit is false, the cached rows
		/// are used as they are; otherwise the entry is removed and reloaded. Every other mode goes
		/// straight to LoadIntoCache.
		/// </summary>
		private bool EnsureCached(IStatementBuilder connection, DataStatement statement, int mode)
		{
            SelectStatement device = statement.GetQuery().AsSelect();
			
			CacheConnectionProvider idh = statement.GetDatabase().GetTableMetadata();

            int qcValue = useProviderLimit ? idh.GetQueryCacheLimit() : queryCacheLimit;
			
			if (mode == 0 && ContainsEntry(((ColumnSchemaRow)device).F())) {
				
				CacheEntry d = GetEntry(((ColumnSchemaRow)device).F());
				
				if (!d.U(qcValue)) {
					return true;
				}

				this.RemoveEntry(connection, ((ColumnSchemaRow)device).F());				
			}

			return LoadIntoCache(connection, mode, statement, qcValue);
		}

		private void ClearEntries()
		{
			cleanupTimer.StopTimer();

			entries.Clear();
		}
	}
}
