/*
 * Caches schema metadata in sys_ tables of a separate cache database reached through the
 * connection, and falls back to the inner Database when the cache misses. Each lookup opens an
 * adapter, builds a case-insensitive filter with numbered parameters, queries the cache, maps the
 * rows back through a ColumnMapperBase subclass and closes the adapter in finally. A failure to
 * open, query, read or store counts as a miss, so the caller still gets the inner result. Indexes
 * are always empty, and the remaining calls are forwarded to inner.
 */
using System;

namespace DataProvider
{
	internal class SystemTableProvider2 : Database, IMetaDataListener
	{
		/// <summary>
		/// Set at construction and by SetSource; every cache lookup dereferences it.
		/// </summary>
		private MongoConnection connection;

		private Database inner;

		private IMetaDataListener observer;

		public SystemTableProvider2(IDataSource source, Database inner)
		{
			connection = (MongoConnection)source;
			this.inner = inner;
		}

		public void SetObserver(IMetaDataListener listener)
		{
			observer = listener;
		}

		public IMetaDataListener GetObserver()
		{
			IMetaDataListener v = observer;
			return v;
		}

		public ProviderOptions2 GetSourceInfo()
		{
			ProviderOptions2 v = connection.GetNativeDriver();
			return v;
		}

		public void SetSource(IDataSource source)
		{
			connection = (MongoConnection)source;
		}

		public bool IsReady()
		{
			if (inner != null)
			{
				return inner.IsReady();
			}
			return true;
		}

		public void SetEnabled(bool enabled)
		{
			if (inner != null)
			{
				inner.SetEnabled(enabled);
			}
		}

		public void Connect()
		{
			if (inner != null)
			{
				inner.Connect();
			}
		}

		public void Disconnect()
		{
			if (inner != null)
			{
				inner.Disconnect();
			}
		}

		public void Reset()
		{
			if (inner != null)
			{
				inner.Reset();
			}
		}

		public int GetTimeout()
		{
			if (inner != null)
			{
				return inner.GetTimeout();
			}
			return 0;
		}

		public void SetTimeout(int timeout)
		{
			if (inner != null)
			{
				inner.SetTimeout(timeout);
			}
		}

		public void Prepare()
		{
		}

		public string[] GetTableNames()
		{
			return (inner == null) ? new string[0] : inner.GetTableNames();
		}

		public SchemaInfo[] GetCatalogs(string catalog)
		{
			return (inner == null) ? new SchemaInfo[0] : inner.GetCatalogs(catalog);
		}

		/// <summary>
		/// Only the full table list of a catalog and schema is stored in the cache; a lookup by
		/// table name reads from it but does not store its own result.
		/// </summary>
		public TableInfo[] GetTables(string catalog, string schema, string table)
		{
			DatabaseCache cache = connection.GetCacheDatabase();
			CacheAdapter adapter = OpenCache(cache.GetCacheProvider(), cache.GetCacheConnectionString());
			TableInfo[] array = null;
			try
			{
				ColumnMapperBase mapper = new bs();
				QueryParameters parameters = new QueryParameters();
				TextBuilder filter = new TextBuilder();
				AddFilter(filter, parameters, "catalogname", catalog);
				AddFilter(filter, parameters, "schemaname", schema);
				AddFilter(filter, parameters, "tablename", table);
				// ReadTables gives null when there are no rows or the read fails, and that null
				// sends the call on to inner.
				if (QueryCache(adapter, "sys_tables", filter.ToString(), parameters))
				{
					array = ReadTables(adapter, mapper);
				}
				if (array == null)
				{
					array = (inner == null) ? new TableInfo[0] : inner.GetTables(catalog, schema, table);
					if (table == null)
					{
						StoreCache(adapter, "sys_tables", mapper, array);
					}
				}
			}
			finally
			{
				if (adapter != null)
				{
					adapter.A();
				}
			}
			return array;
		}

		public TableInfo[] GetViews(string catalog, string schema, string view)
		{
			DatabaseCache cache = connection.GetCacheDatabase();
			CacheAdapter adapter = OpenCache(cache.GetCacheProvider(), cache.GetCacheConnectionString());
			TableInfo[] array = null;
			try
			{
				ColumnMapperBase mapper = new bs();
				QueryParameters parameters = new QueryParameters();
				TextBuilder filter = new TextBuilder();
				AddFilter(filter, parameters, "catalogname", catalog);
				AddFilter(filter, parameters, "schemaname", schema);
				AddFilter(filter, parameters, "tablename", view);
				if (QueryCache(adapter, "sys_views", filter.ToString(), parameters))
				{
					array = ReadTables(adapter, mapper);
				}
				if (array == null)
				{
					array = (inner == null) ? new TableInfo[0] : inner.GetViews(catalog, schema, view);
					if (view == null)
					{
						StoreCache(adapter, "sys_views", mapper, array);
					}
				}
			}
			finally
			{
				if (adapter != null)
				{
					adapter.A();
				}
			}
			return array;
		}

		public ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			DatabaseCache cache = connection.GetCacheDatabase();
			CacheAdapter adapter = OpenCache(cache.GetCacheProvider(), cache.GetCacheConnectionString());
			ColumnInfo[] array = null;
			try
			{
				ColumnMapperBase mapper = new bq();
				QueryParameters parameters = new QueryParameters();
				TextBuilder filter = new TextBuilder();
				AddFilter(filter, parameters, "catalogname", catalog);
				AddFilter(filter, parameters, "schemaname", schema);
				AddFilter(filter, parameters, "tablename", table);
				if (QueryCache(adapter, "sys_tablecolumns", filter.ToString(), parameters))
				{
					array = ReadColumns(adapter, mapper);
				}
				if (array == null)
				{
					array = (inner == null) ? new ColumnInfo[0] : inner.GetColumns(catalog, schema, table);
					// Unlike tables, views and procedures, columns are stored even when the call
					// is filtered by table name.
					StoreCache(adapter, "sys_tablecolumns", mapper, array);
				}
			}
			finally
			{
				if (adapter != null)
				{
					adapter.A();
				}
			}
			return array;
		}

		public IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			// Always empty; neither the cache nor inner is consulted.
			return new IndexInfo[0];
		}

		public ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			DatabaseCache cache = connection.GetCacheDatabase();
			CacheAdapter adapter = OpenCache(cache.GetCacheProvider(), cache.GetCacheConnectionString());
			ProcedureInfo[] array = null;
			try
			{
				ColumnMapperBase mapper = new bN();
				QueryParameters parameters = new QueryParameters();
				TextBuilder filter = new TextBuilder();
				AddFilter(filter, parameters, "catalogname", catalog);
				AddFilter(filter, parameters, "schemaname", schema);
				AddFilter(filter, parameters, "procedurename", procedure);
				if (QueryCache(adapter, "sys_sps", filter.ToString(), parameters))
				{
					array = ReadProcedures(adapter, mapper);
				}
				if (array == null)
				{
					array = (inner == null) ? new ProcedureInfo[0] : inner.GetProcedures(catalog, schema, procedure);
					if (procedure == null)
					{
						StoreCache(adapter, "sys_sps", mapper, array);
					}
				}
			}
			finally
			{
				if (adapter != null)
				{
					adapter.A();
				}
			}
			return array;
		}

		public ParameterInfo2[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			DatabaseCache cache = connection.GetCacheDatabase();
			CacheAdapter adapter = OpenCache(cache.GetCacheProvider(), cache.GetCacheConnectionString());
			ParameterInfo2[] array = null;
			try
			{
				ColumnMapperBase mapper = new bX();
				QueryParameters parameters = new QueryParameters();
				TextBuilder filter = new TextBuilder();
				// Only the procedure name filters the cache query; catalog and schema reach inner
				// only.
				AddFilter(filter, parameters, "procedurename", procedure);
				if (QueryCache(adapter, "sys_spparams", filter.ToString(), parameters))
				{
					array = ReadParameters(adapter, mapper);
				}
				if (array == null)
				{
					array = (inner == null) ? new ParameterInfo2[0] : inner.GetProcedureParameters(catalog, schema, procedure);
					StoreCache(adapter, "sys_spparams", mapper, array);
				}
			}
			finally
			{
				if (adapter != null)
				{
					adapter.A();
				}
			}
			return array;
		}

		public IRecordCursor GetQueryPlan(CommandRequest request)
		{
			if (inner != null)
			{
				return inner.GetQueryPlan(request);
			}
			return null;
		}

		public IRecordCursor BuildQueryPlan(CommandRequest request, QueryParameters parameters, int mode)
		{
			if (inner != null)
			{
				return inner.BuildQueryPlan(request, parameters, mode);
			}
			return null;
		}

		public void BeginTransaction()
		{
			if (inner != null)
			{
				inner.BeginTransaction();
			}
		}

		public void CommitTransaction()
		{
			if (inner != null)
			{
				inner.CommitTransaction();
			}
		}

		public void RollbackTransaction()
		{
			if (inner != null)
			{
				inner.RollbackTransaction();
			}
		}

		public Database GetInner()
		{
			Database v = inner;
			return v;
		}

		/// <summary>
		/// Returns null on any failure, which makes QueryCache return false and StoreCache return
		/// early, so the call goes straight to inner.
		/// </summary>
		private CacheAdapter OpenCache(string provider, string connectionString)
		{
			try
			{
				DatabaseCache cache = connection.GetCacheDatabase();
				return SchemaHelper.u(provider, connectionString, cache.GetCacheOptions());
			}
			catch (Exception ex)
			{
				_ = ex;
				return null;
			}
		}

		private bool QueryCache(CacheAdapter adapter, string tableName, string filter, QueryParameters parameters)
		{
			if (tableName == null || tableName.Length == 0 || adapter == null)
			{
				return false;
			}
			if (filter == null)
			{
				filter = "";
			}
			if (connection.GetBoolSetting("storesuppercaseidentifiers", false))
			{
				tableName = tableName.ToUpper();
				filter = filter.ToUpper();
			}
			else if (connection.GetBoolSetting("storeslowercaseidentifiers", false))
			{
				tableName = tableName.ToLower();
				filter = filter.ToLower();
			}
			TableRef table = new TableRef(tableName);
			try
			{
				if (SchemaHelper.K(adapter, table))
				{
					string text = null;
					text = SchemaHelper.W(adapter, table, filter);
					adapter.M(text, false);
					Enumerator2<QueryParameter> enumerator = parameters.K();
					try
					{
						while (enumerator.MoveNext())
						{
							QueryParameter current = enumerator.Current;
							// Binds each parameter by name, with its type code converted by
							// BulkInserter.W, and with its value.
							adapter.p(new Tab(current.N(), BulkInserter.W(current.T()), current.B()));
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
					adapter.Qn();
					return true;
				}
			}
			catch (Exception ex)
			{
				_ = ex;
				try
				{
					// After an error, the table is passed to SchemaHelper.q unless its name starts
					// with "sys_".
					if (!tableName.ToLower().StartsWith("sys_"))
					{
						SchemaHelper.q(adapter, table);
					}
				}
				catch (Exception ex2)
				{
					_ = ex2;
				}
			}
			return false;
		}

		/// <summary>
		/// Reads every remaining row through the mapper. An empty result or any exception gives
		/// null, which callers treat as a cache miss.
		/// </summary>
		private TableInfo[] ReadTables(CacheAdapter adapter, ColumnMapperBase mapper)
		{
			try
			{
				ItemList<TableInfo> list = new ItemList<TableInfo>();
				while (adapter.QU())
				{
					TableInfo item = (TableInfo)mapper.ReadRecord(adapter);
					list.Add(item);
				}
				if (list.G() > 0)
				{
					return list.M(typeof(TableInfo));
				}
				return null;
			}
			catch (Exception ex)
			{
				_ = ex;
				return null;
			}
		}

		private ColumnInfo[] ReadColumns(CacheAdapter adapter, ColumnMapperBase mapper)
		{
			try
			{
				ItemList<ColumnInfo> list = new ItemList<ColumnInfo>();
				while (adapter.QU())
				{
					ColumnInfo item = (ColumnInfo)mapper.ReadRecord(adapter);
					list.Add(item);
				}
				if (list.G() > 0)
				{
					return list.M(typeof(ColumnInfo));
				}
				return null;
			}
			catch (Exception ex)
			{
				_ = ex;
				return null;
			}
		}

		private ProcedureInfo[] ReadProcedures(CacheAdapter adapter, ColumnMapperBase mapper)
		{
			try
			{
				ItemList<ProcedureInfo> list = new ItemList<ProcedureInfo>();
				while (adapter.QU())
				{
					ProcedureInfo item = (ProcedureInfo)mapper.ReadRecord(adapter);
					list.Add(item);
				}
				if (list.G() > 0)
				{
					return list.M(typeof(ProcedureInfo));
				}
				return null;
			}
			catch (Exception ex)
			{
				_ = ex;
				return null;
			}
		}

		private ParameterInfo2[] ReadParameters(CacheAdapter adapter, ColumnMapperBase mapper)
		{
			try
			{
				ItemList<ParameterInfo2> list = new ItemList<ParameterInfo2>();
				while (adapter.QU())
				{
					ParameterInfo2 item = (ParameterInfo2)mapper.ReadRecord(adapter);
					list.Add(item);
				}
				if (list.G() > 0)
				{
					return list.M(typeof(ParameterInfo2));
				}
				return null;
			}
			catch (Exception ex)
			{
				_ = ex;
				return null;
			}
		}

		/// <summary>
		/// A null value adds no condition. A non-null value adds "LOWER(column) = &lt;param&gt;",
		/// joined to any earlier condition with AND, and is bound lower-cased. The parameter number
		/// is one more than parameters.B(). For example, "Orders" is bound as "orders".
		/// </summary>
		private void AddFilter(TextBuilder filter, QueryParameters parameters, string column, string value)
		{
			if (value != null)
			{
				if (filter.f() > 0)
				{
					filter.tx(" AND ");
				}
				int num = parameters.B() + 1;
				filter.tx("LOWER(").tx(column).tx(") = ")
					.tx(GetParameterName(num));
				parameters.Add(new QueryParameter("p" + num, 16, (object)value.ToLower()));
			}
		}

		private string GetParameterName(int index)
		{
			DatabaseCache cache = connection.GetCacheDatabase();
			if (cache != null && cache.cacheDatabase != null)
			{
				return cache.cacheDatabase.E().Qb() + "p" + index;
			}
			return "@p" + index;
		}

		/// <summary>
		/// Creates the cache table from the mapper's descriptors if it is absent, then inserts one
		/// row per item. Insert parameters are named with the adapter's Qb() prefix and numbered
		/// from p0 in descriptor order, so three descriptors give p0, p1 and p2, whereas AddFilter
		/// numbers from one past parameters.B(). On failure the table is passed to SchemaHelper.q.
		/// </summary>
		private void StoreCache(CacheAdapter adapter, string tableName, ColumnMapperBase mapper, object[] items)
		{
			if (connection.GetBoolSetting("storesuppercaseidentifiers", false))
			{
				tableName = tableName.ToUpper();
			}
			else if (connection.GetBoolSetting("storeslowercaseidentifiers", false))
			{
				tableName = tableName.ToLower();
			}
			string text = (adapter != null) ? adapter.Qb() : null;
			int num = 0;
			// Empty results are never stored, so a lookup that finds nothing goes to inner every
			// time.
			if (adapter == null || items == null || items.Length == 0 || tableName == null || tableName.Equals(""))
			{
				return;
			}
			TableRef table = new TableRef(tableName);
			try
			{
				TextBuilder definitions = new TextBuilder();
				TextBuilder columnNames = new TextBuilder();
				TextBuilder parameterNames = new TextBuilder();
				NodeList names = new NodeList();
				bl[] array = mapper.GetColumnDescriptors();
				foreach (bl descriptor in array)
				{
					// A comma goes before every descriptor except the first, keeping the three
					// lists aligned.
					if (columnNames.f() > 0)
					{
						definitions.tx(",");
						columnNames.tx(",");
						parameterNames.tx(",");
					}
					names.Add(descriptor.J);
					definitions.tx(adapter.G(descriptor.J)).tx(" ").tx(adapter.B(descriptor.H, descriptor.w));
					columnNames.tx(adapter.G(descriptor.J));
					parameterNames.tx(text + "p" + num++);
				}
				string text2 = "INSERT INTO " + adapter.xJ(table) + " (" + columnNames.ToString() + ") VALUES (" + parameterNames.ToString() + ")";
				string text3 = "CREATE TABLE " + adapter.xJ(table) + " (" + definitions.ToString() + ")";
				if (!SchemaHelper.K(adapter, table))
				{
					SchemaHelper.E(adapter, text3);
				}
				foreach (object obj in items)
				{
					NodeList values = mapper.ToSqlValue(obj);
					SchemaHelper.T(adapter, text2, values);
				}
			}
			catch (Exception ex)
			{
				_ = ex;
				if (adapter != null)
				{
					SchemaHelper.q(adapter, table);
				}
			}
		}
	}
}
