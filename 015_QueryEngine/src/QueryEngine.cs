/*
 * Wraps an optional inner ITransaction, forwarding most calls to it with fixed fallbacks when it
 * is null, and puts a cache in front of five metadata lookups. Each cached lookup takes a
 * transaction from the connection and builds a parameterised WHERE text with AppendCondition. It
 * then reads the matching cache table (sys_tables, sys_views, sys_tablecolumns, sys_sps or
 * sys_spparams) through QueryCache and turns rows into records with a MetadataRowMapper. When no
 * rows come back, the inner transaction is asked instead, and StoreCache writes its answer back
 * one row per record, in the column order the mapper's Fields array fixes. The mappers pack extra
 * name/value data into an XML string that the two builder classes read back when rows are loaded.
 * InvalidateTable and DropCacheTables act on the same cache tables from outside the lookup path.
 */
using System;
using System.Collections;

namespace QueryEngine
{
	/// <summary>
	/// Cache reads and writes go through transactions taken from connection with
	/// BeginTransactionWith(false), not through inner, which is consulted only on a cache miss.
	/// </summary>
	internal class CachingMetadataConnection : ITransaction
	{
		/// <summary>
		/// Source of cache transactions, identifier-case options, the logger and the type map; set
		/// by casting the constructor's context.
		/// </summary>
		private ConnectionBase connection;

		/// <summary>
		/// May be null; every forwarding member then returns a fixed value (true, 0, an empty array
		/// or null) or does nothing.
		/// </summary>
		private ITransaction inner;

		/// <summary>
		/// Null when connection is null, and each log call checks for that before use.
		/// </summary>
		private IErrorLogger logger;

		public CachingMetadataConnection(IConnectionContext c, ITransaction d)
		{
			// The cast throws InvalidCastException for a context of another type; a null context
			// leaves connection and logger null.
			ConnectionBase r = (ConnectionBase)c;
			connection = r;
			logger = connection == null ? null : connection.CreateLogger();
			inner = d;
		}

		/// <summary>
		/// Answers from connection, not inner, so it gives a result even with no inner transaction.
		/// </summary>
		public TypeMap GetTransactionInfo()
		{
			TypeMap r = connection.GetTypeMap();
			return r;
		}

		/// <summary>
		/// With no inner transaction this reports true.
		/// </summary>
		public bool IsActive()
		{
			bool r;
			bool l = inner == null;
			if (l != false)
			{
				r = true;
			}
			else
			{
				r = inner.IsActive();
			}
			return r;
		}

		public void SetReadOnly(bool c)
		{
			bool r = inner != null;
			if (r != false)
			{
				inner.SetReadOnly(c);
			}
		}

		public void Detach()
		{
			bool c = inner != null;
			if (c != false)
			{
				inner.Detach();
			}
		}

		public void Suspend()
		{
			bool c = inner != null;
			if (c != false)
			{
				inner.Suspend();
			}
		}

		public void Resume()
		{
			bool c = inner != null;
			if (c != false)
			{
				inner.Resume();
			}
		}

		public int GetIsolationLevel()
		{
			int r;
			bool l = inner == null;
			if (l != false)
			{
				r = 0;
			}
			else
			{
				r = inner.GetIsolationLevel();
			}
			return r;
		}

		public void SetTimeout(int c)
		{
			bool r = inner != null;
			if (r != false)
			{
				inner.SetTimeout(c);
			}
		}

		public void ReleaseSavepoint()
		{
		}

		/// <summary>
		/// c names the cache table to clear, and d, e and g filter its catalogname, schemaname and
		/// tablename columns. With all three null the condition is empty, so ClearCache deletes
		/// every row of that table.
		/// </summary>
		public void InvalidateTable(string c, string d, string e, string g)
		{
			ITransaction m = null;
			try
			{
				m = connection.BeginTransactionWith(false);
			}
			catch (Exception)
			{
			}
			// m stays null when BeginTransactionWith threw, and the call then does nothing.
			bool q = m == null;
			if (q == false)
			{
				ParameterList parameters = new ParameterList();
				TextBuilder r = new TextBuilder();
				AppendCondition(r, parameters, "catalogname", d);
				AppendCondition(r, parameters, "schemaname", e);
				AppendCondition(r, parameters, "tablename", g);
				ClearCache(m, c, r.ToString(), parameters);
			}
		}

		public CatalogInfo[] GetLocks()
		{
			CatalogInfo[] r;
			bool l = inner == null;
			if (l != false)
			{
				r = new CatalogInfo[0];
			}
			else
			{
				r = inner.GetLocks();
			}
			return r;
		}

		public CatalogItem[] GetProcedureList(string c)
		{
			CatalogItem[] r;
			bool l = inner == null;
			if (l != false)
			{
				r = new CatalogItem[0];
			}
			else
			{
				r = inner.GetProcedureList(c);
			}
			return r;
		}

		/// <summary>
		/// Looks up tables in the "sys_tables" cache filtered by catalog, schema and table name e.
		/// On a miss the live result is returned, and cached only when no table name was given.
		/// </summary>
		public MetadataRecord[] GetIndexList(string c, string d, string e)
		{
			// Each call takes a new transaction from connection for its cache reads and writes.
			ITransaction cache = connection.BeginTransactionWith(false);
			MetadataRecord[] array = null;
			TableRowMapper mapper = new TableRowMapper();
			ParameterList parameters = new ParameterList();
			TextBuilder r = new TextBuilder();
			// Only non-null arguments add conditions: for c "Main", d null and e "Orders" the text
			// holds two LOWER(...) = @p conditions joined by AND, with values "main" and "orders".
			AppendCondition(r, parameters, "catalogname", c);
			AppendCondition(r, parameters, "schemaname", d);
			AppendCondition(r, parameters, "tablename", e);
			// Null here means no cache transaction, an empty table name, a false answer from
			// TableOperations.y, or an exception while querying.
			IResultSet r2 = QueryCache(cache, "sys_tables", r.ToString(), parameters);
			bool r3 = r2 != null;
			if (r3 != false)
			{
				try
				{
					// ReadTables gives null for zero rows as well as for a read error, so an empty
					// cache answer also falls through to inner.
					array = ReadTables(r2, mapper);
				}
				finally
				{
					// Runs whether or not mapping succeeded, so the result set is closed on every
					// path.
					r2.Close();
				}
			}
			r3 = array == null;
			if (r3 != false)
			{
				// With no inner transaction an empty array is returned, like the pass-through
				// members.
				array = inner == null ? new MetadataRecord[0] : inner.GetIndexList(c, d, e);
				// A later name-filtered lookup runs against the same cache table, so storing only
				// the full list keeps a single-table answer from standing in for the whole set;
				// named misses go to inner each time.
				if (e == null)
				{
					StoreCache(cache, "sys_tables", mapper, array);
				}
			}
			return array;
		}

		/// <summary>
		/// Same pattern as GetIndexList but against "sys_views".
		/// </summary>
		public MetadataRecord[] GetKeyList(string c, string d, string e)
		{
			ITransaction cache = connection.BeginTransactionWith(false);
			MetadataRecord[] array = null;
			TableRowMapper mapper = new TableRowMapper();
			ParameterList parameters = new ParameterList();
			TextBuilder r = new TextBuilder();
			AppendCondition(r, parameters, "catalogname", c);
			AppendCondition(r, parameters, "schemaname", d);
			AppendCondition(r, parameters, "tablename", e);
			// Rows are read with TableRowMapper, as in GetIndexList, so sys_views shares the
			// sys_tables column layout.
			IResultSet r2 = QueryCache(cache, "sys_views", r.ToString(), parameters);
			bool r3 = r2 != null;
			if (r3 != false)
			{
				try
				{
					array = ReadTables(r2, mapper);
				}
				finally
				{
					r2.Close();
				}
			}
			r3 = array == null;
			if (r3 != false)
			{
				array = inner == null ? new MetadataRecord[0] : inner.GetKeyList(c, d, e);
				if (e == null)
				{
					StoreCache(cache, "sys_views", mapper, array);
				}
			}
			return array;
		}

		/// <summary>
		/// Unlike the table and procedure lookups, the inner result is stored even when a table
		/// name e was given, so sys_tablecolumns gathers rows per table; StoreCache skips an empty
		/// result.
		/// </summary>
		public ColumnDefinition[] GetColumnList(string c, string d, string e)
		{
			ITransaction cache = connection.BeginTransactionWith(false);
			ColumnDefinition[] array = null;
			ColumnRowMapper mapper = new ColumnRowMapper();
			ParameterList parameters = new ParameterList();
			TextBuilder r = new TextBuilder();
			AppendCondition(r, parameters, "catalogname", c);
			AppendCondition(r, parameters, "schemaname", d);
			AppendCondition(r, parameters, "tablename", e);
			IResultSet r2 = QueryCache(cache, "sys_tablecolumns", r.ToString(), parameters);
			bool r3 = r2 != null;
			if (r3 != false)
			{
				try
				{
					array = ReadColumns(r2, mapper);
				}
				finally
				{
					r2.Close();
				}
			}
			r3 = array == null;
			if (r3 != false)
			{
				array = inner == null ? new ColumnDefinition[0] : inner.GetColumnList(c, d, e);
				StoreCache(cache, "sys_tablecolumns", mapper, array);
			}
			return array;
		}

		/// <summary>
		/// Returns a new empty array on every call, without consulting the cache or inner.
		/// </summary>
		public IndexSchemaRow[] GetConstraintList(string c, string d, string e)
		{
			IndexSchemaRow[] array = new IndexSchemaRow[0];
			return array;
		}

		/// <summary>
		/// Same cache pattern against sys_sps, filtering on procedurename instead of tablename and
		/// storing only when no procedure name e was given.
		/// </summary>
		public ProcedureInfo[] GetPrivilegeList(string c, string d, string e)
		{
			ITransaction cache = connection.BeginTransactionWith(false);
			ProcedureInfo[] array = null;
			ProcedureRowMapper mapper = new ProcedureRowMapper();
			ParameterList parameters = new ParameterList();
			TextBuilder r = new TextBuilder();
			AppendCondition(r, parameters, "catalogname", c);
			AppendCondition(r, parameters, "schemaname", d);
			AppendCondition(r, parameters, "procedurename", e);
			IResultSet r2 = QueryCache(cache, "sys_sps", r.ToString(), parameters);
			bool r3 = r2 != null;
			if (r3 != false)
			{
				try
				{
					array = ReadProcedures(r2, mapper);
				}
				finally
				{
					r2.Close();
				}
			}
			r3 = array == null;
			if (r3 != false)
			{
				array = inner == null ? new ProcedureInfo[0] : inner.GetPrivilegeList(c, d, e);
				if (e == null)
				{
					StoreCache(cache, "sys_sps", mapper, array);
				}
			}
			return array;
		}

		/// <summary>
		/// Only the procedure name e filters sys_spparams. c and d reach inner on a miss but do not
		/// narrow the cache query, so a hit returns cached rows for that name from any catalog or
		/// schema. The inner result is stored whether or not e was given.
		/// </summary>
		public ProcedureParameterInfo[] GetSequenceList(string c, string d, string e)
		{
			ITransaction cache = connection.BeginTransactionWith(false);
			ProcedureParameterInfo[] array = null;
			ParameterRowMapper mapper = new ParameterRowMapper();
			ParameterList parameters = new ParameterList();
			TextBuilder r = new TextBuilder();
			AppendCondition(r, parameters, "procedurename", e);
			IResultSet r2 = QueryCache(cache, "sys_spparams", r.ToString(), parameters);
			bool r3 = r2 != null;
			if (r3 != false)
			{
				try
				{
					array = ReadProcedureParameters(r2, mapper);
				}
				finally
				{
					r2.Close();
				}
			}
			r3 = array == null;
			if (r3 != false)
			{
				array = inner == null ? new ProcedureParameterInfo[0] : inner.GetSequenceList(c, d, e);
				StoreCache(cache, "sys_spparams", mapper, array);
			}
			return array;
		}

		/// <summary>
		/// Returns null, not an empty result set, when there is no inner transaction.
		/// </summary>
		public IResultSet CreateCommand(DbCommandRequest c)
		{
			IResultSet r;
			bool l = inner == null;
			if (l != false)
			{
				r = null;
			}
			else
			{
				r = inner.CreateCommand(c);
			}
			return r;
		}

		public IResultSet CreateCommandWith(DbCommandRequest c, ParameterList d, int e)
		{
			IResultSet r;
			bool l = inner == null;
			if (l != false)
			{
				r = null;
			}
			else
			{
				r = inner.CreateCommandWith(c, d, e);
			}
			return r;
		}

		public void Commit()
		{
			bool c = inner != null;
			if (c != false)
			{
				inner.Commit();
			}
		}

		public void Rollback()
		{
			bool c = inner != null;
			if (c != false)
			{
				inner.Rollback();
			}
		}

		public void Savepoint()
		{
			bool c = inner != null;
			if (c != false)
			{
				inner.Savepoint();
			}
		}

		/// <summary>
		/// Hands back inner itself, possibly null, instead of starting anything.
		/// </summary>
		public ITransaction Begin()
		{
			ITransaction r = inner;
			return r;
		}

		public void Dispose2()
		{
		}

		/// <summary>
		/// Calls TableOperations.x once for each of the five cache table names the lookups use, all
		/// on a single transaction from connection.
		/// </summary>
		public void DropCacheTables()
		{
			ITransaction cache = connection.BeginTransactionWith(false);
			string[] array = new string[5]
			{
				"sys_tables",
				"sys_views",
				"sys_tablecolumns",
				"sys_sps",
				"sys_spparams"
			};
			string[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				string name2 = array2[i];
				TableOperations.x(cache, new IQueryClause(name2));
			}
		}

		/// <summary>
		/// d is the cache table name and e the WHERE text. Returns null when d is null or empty, c
		/// is null, or the query throws. The uppercase option is checked first: with
		/// storesuppercaseidentifiers set, "sys_tables" becomes "SYS_TABLES" and the WHERE text is
		/// uppercased too, and storeslowercaseidentifiers is consulted only when the uppercase
		/// option is off.
		/// </summary>
		private IResultSet QueryCache(ITransaction c, string d, string e, ParameterList g)
		{
			IResultSet r = null;
			bool flag2 = d != null && d.Length != 0 && c != null;
			if (flag2 != false)
			{
				flag2 = e == null;
				if (flag2 != false)
				{
					// A null condition becomes empty text so the case folding below cannot fail on
					// it.
					e = "";
				}
				flag2 = !connection.HasOption("storesuppercaseidentifiers", false);
				if (flag2 == false)
				{
					d = d.ToUpper();
					e = e.ToUpper();
				}
				else
				{
					flag2 = !connection.HasOption("storeslowercaseidentifiers", false);
					if (flag2 == false)
					{
						d = d.ToLower();
						e = e.ToLower();
					}
				}
				IQueryClause item = new IQueryClause(d);
				try
				{
					// TableOperations.M runs only when TableOperations.y returns true for the
					// table; otherwise r stays null and the caller treats that as a miss.
					flag2 = !TableOperations.y(c, item);
					if (flag2 == false)
					{
						r = TableOperations.M(c, item, e, g);
					}
				}
				catch (Exception)
				{
					try
					{
						// Names starting with sys_ in any letter case skip TableOperations.x; all
						// five cache tables here carry that prefix, so for them a query failure
						// only yields null.
						flag2 = d.ToLower().StartsWith("sys_");
						if (flag2 == false)
						{
							TableOperations.x(c, item);
						}
					}
					catch (Exception)
					{
					}
				}
			}
			return r;
		}

		/// <summary>
		/// Uses the same name and case handling as QueryCache, then runs DELETE FROM the
		/// formatter-quoted table, adding WHERE e only when e is non-empty. An empty e therefore
		/// removes every row. Failures are not rethrown: they are logged at level 5 with the table
		/// name.
		/// </summary>
		private void ClearCache(ITransaction c, string d, string e, ParameterList g)
		{
			bool flag2 = d != null && d.Length != 0;
			if (flag2 != false)
			{
				flag2 = c != null;
			}
			if (flag2 == false)
			{
				return;
			}
			flag2 = e == null;
			if (flag2 != false)
			{
				e = "";
			}
			flag2 = !connection.HasOption("storesuppercaseidentifiers", false);
			if (flag2 == false)
			{
				d = d.ToUpper();
				e = e.ToUpper();
			}
			else
			{
				flag2 = !connection.HasOption("storeslowercaseidentifiers", false);
				if (flag2 == false)
				{
					d = d.ToLower();
					e = e.ToLower();
				}
			}
			IQueryClause item = new IQueryClause(d);
			IResultSet result = null;
			try
			{
				flag2 = !TableOperations.y(c, item);
				if (flag2 == false)
				{
					ErrorFormatter2 formatter = ErrorFormatter2.B();
					string text = "DELETE FROM " + formatter.Qo(item);
					flag2 = e != null;
					if (flag2 != false)
					{
						flag2 = !e.Equals("");
					}
					if (flag2 != false)
					{
						text = text + " WHERE " + e;
					}
					result = c.CreateCommandWith(new DbCommandRequest(ColumnCheck.n(text), 1), g, 0);
				}
			}
			catch (Exception)
			{
				flag2 = result != null;
				if (flag2 != false)
				{
					try
					{
						result.Close();
					}
					catch (Exception)
					{
					}
				}
				flag2 = logger != null;
				if (flag2 != false)
				{
					logger.LogText(5, "DbMetaCacheContext", StringHelper.gC("Resetting cache is failed. TableName:{0}", new string[1] { d }));
				}
			}
		}

		/// <summary>
		/// Maps one row per loop pass for as long as c.IsClosed() returns true, collecting records
		/// in an Off list. Zero rows and any exception both give null, so callers cannot tell an
		/// empty cache from a failed read.
		/// </summary>
		private MetadataRecord[] ReadTables(IResultSet c, MetadataRowMapper<MetadataRecord> d)
		{
			MetadataRecord[] result;
			try
			{
				Off<MetadataRecord> off = new Off<MetadataRecord>();
				while (c.IsClosed())
				{
					MetadataRecord val = d.FromReader(c);
					off.Add(val);
				}
				if (off.S() > 0)
				{
					result = off.a(typeof(MetadataRecord));
					return result;
				}
			}
			catch (Exception)
			{
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Same shape as ReadTables, producing ColumnDefinition records for GetColumnList.
		/// </summary>
		private ColumnDefinition[] ReadColumns(IResultSet c, MetadataRowMapper<ColumnDefinition> d)
		{
			ColumnDefinition[] result;
			try
			{
				Off<ColumnDefinition> off = new Off<ColumnDefinition>();
				while (c.IsClosed())
				{
					ColumnDefinition val = d.FromReader(c);
					off.Add(val);
				}
				if (off.S() > 0)
				{
					result = off.a(typeof(ColumnDefinition));
					return result;
				}
			}
			catch (Exception)
			{
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Same shape as ReadTables, producing ProcedureInfo records for GetPrivilegeList.
		/// </summary>
		private ProcedureInfo[] ReadProcedures(IResultSet c, MetadataRowMapper<ProcedureInfo> d)
		{
			ProcedureInfo[] result;
			try
			{
				Off<ProcedureInfo> off = new Off<ProcedureInfo>();
				while (c.IsClosed())
				{
					ProcedureInfo val = d.FromReader(c);
					off.Add(val);
				}
				if (off.S() > 0)
				{
					result = off.a(typeof(ProcedureInfo));
					return result;
				}
			}
			catch (Exception)
			{
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Same shape as ReadTables, producing ProcedureParameterInfo records for GetSequenceList.
		/// </summary>
		private ProcedureParameterInfo[] ReadProcedureParameters(IResultSet c, MetadataRowMapper<ProcedureParameterInfo> d)
		{
			ProcedureParameterInfo[] result;
			try
			{
				Off<ProcedureParameterInfo> off = new Off<ProcedureParameterInfo>();
				while (c.IsClosed())
				{
					ProcedureParameterInfo val = d.FromReader(c);
					off.Add(val);
				}
				if (off.S() > 0)
				{
					result = off.a(typeof(ProcedureParameterInfo));
					return result;
				}
			}
			catch (Exception)
			{
			}
			result = null;
			return result;
		}

		private void AppendCondition(TextBuilder c, ParameterList d, string e, string g)
		{
			bool l = g != null;
			if (l != false)
			{
				l = c.p() > 0;
				if (l != false)
				{
					c.Ys(" AND ");
				}
				int num = d.H() + 1;
				c.Ys("LOWER(").Ys(e).Ys(") = ").Ys("@p" + num);
				d.Add(new QueryParameter2("p" + num, 16, g.ToLower()));
			}
		}

		/// <summary>
		/// d is the cache table name, e the mapper that fixes column order, and g the records. The
		/// name is case-folded as in QueryCache before the guard, and nothing happens for a null or
		/// empty g or an empty name. Any failure, including a value-count mismatch, is caught:
		/// TableOperations.x is then run on the table, and a failure of that call is logged at
		/// level 5.
		/// </summary>
		private void StoreCache<T>(ITransaction c, string d, MetadataRowMapper<T> e, object[] g)
		{
			bool flag2 = !connection.HasOption("storesuppercaseidentifiers", false);
			if (flag2 == false)
			{
				d = d.ToUpper();
			}
			else
			{
				flag2 = !connection.HasOption("storeslowercaseidentifiers", false);
				if (flag2 == false)
				{
					d = d.ToLower();
				}
			}
			flag2 = g != null && g.Length != 0 && d != null;
			if (flag2 != false)
			{
				flag2 = !d.Equals("");
			}
			if (flag2 == false)
			{
				return;
			}
			IQueryClause item = new IQueryClause(d);
			try
			{
				// Statements here come from the formatter obtained for "Sqlite", whereas
				// ClearCache uses ErrorFormatter2.B().
				ErrorFormatter2 formatter = ErrorFormatter2.o("Sqlite");
				// When TableOperations.y returns false, a statement is first built from one column
				// per mapper field and executed, with its result closed at once.
				flag2 = !TableOperations.y(c, item);
				if (flag2 != false)
				{
					IReferenceList<global::ColumnDefinition> val = new IReferenceList<global::ColumnDefinition>();
					ColumnDescriptor[] array = e.GetFields();
					for (int i = 0; i < array.Length; i++)
					{
						ColumnDescriptor val2 = array[i];
						global::ColumnDefinition val3 = new global::ColumnDefinition();
						val3.N = val2.Name;
						// Each column takes the field's Size through TableNameHelper.H and its
						// MaxSize as text: "2000" by default and "65535" for ExtraInfo.
						val3.H = TableNameHelper.H(val2.Size);
						val3.r = string.Concat((object)val2.MaxSize);
						val.Add(val3);
					}
					ConnectionOption val4 = new ConnectionOption((IConnectionHelper)null);
					val4.vw(item);
					val4.p(val);
					formatter.d(val4);
					IResultSet val5 = null;
					try
					{
						val5 = c.CreateCommandWith(new DbCommandRequest(ColumnCheck.n(formatter.x()), 1), null, 0);
					}
					finally
					{
						flag2 = val5 != null;
						if (flag2 != false)
						{
							val5.Close();
						}
					}
				}
				// The insert is built once with markers @p0 to @pN-1, one per field in GetFields
				// order, and reused for every record by overwriting the parameter values; with
				// TableRowMapper that is @p0 to @p7.
				IReferenceList<INode> val6 = new IReferenceList<INode>();
				ParameterList parameters = new ParameterList();
				int num = 0;
				ColumnDescriptor[] array2 = e.GetFields();
				for (int i = 0; i < array2.Length; i++)
				{
					ColumnDescriptor val2 = array2[i];
					val6.Add(new ColumnExpr(val2.Name, (ITerm)new ParameterMarker("@p" + num)));
					parameters.Add(new QueryParameter2("p" + num, (object)null));
					num++;
				}
				IBulkInsert val7 = new IBulkInsert((IConnectionHelper)null);
				val7.vw(item);
				val7.vD(val6);
				formatter.d(val7);
				string text = formatter.x();
				object[] array3 = g;
				for (int i = 0; i < array3.Length; i++)
				{
					object param = array3[i];
					NodeList val8 = e.ToValues(param);
					// ToValues must give exactly one value per field. Otherwise the
					// ConnectionException is caught by the outer catch, and no further records are
					// inserted.
					flag2 = val8.n() == parameters.H();
					if (flag2 == false)
					{
						throw new ConnectionException("", StringHelper.gC("Caching metadata failed. The values number [{0}] is different with parameter number [{1}].", new string[2]
						{
							string.Concat((object)val8.n()),
							string.Concat((object)parameters.H())
						}));
					}
					// Values are set by position, so ToValues order must match the Fields order
					// that named the columns.
					for (int j = 0; j < val8.n(); j++)
					{
						parameters.r(j).C(val8.U(j));
					}
					IResultSet val5 = null;
					try
					{
						// Each record runs as its own command, and its result is closed in
						// finally.
						val5 = c.CreateCommandWith(new DbCommandRequest(ColumnCheck.n(text), 1), parameters, 0);
					}
					finally
					{
						flag2 = val5 != null;
						if (flag2 != false)
						{
							val5.Close();
						}
					}
				}
			}
			catch (Exception)
			{
				flag2 = c != null;
				if (flag2 != false)
				{
					try
					{
						TableOperations.x(c, item);
					}
					catch (Exception val12)
					{
						flag2 = logger != null;
						if (flag2 != false)
						{
							logger.LogList(5, "", "Dropping {0} table is failed: Error:{1}.", new string[2]
							{
								item.S(),
								StringHelper.Cd(val12)
							});
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Defines one cache table layout. GetFields gives column names, ordinals and sizes; ToValues
	/// turns a record into values in that same order for inserts; FromReader builds a record from a
	/// row by ordinal. The protected helpers turn missing or DBNull values into caller-supplied
	/// defaults.
	/// </summary>
	internal abstract class MetadataRowMapper<TRecord>
	{
		public abstract ColumnDescriptor[] GetFields();

		/// <summary>
		/// Must return as many values as GetFields has entries, in the same order; StoreCache
		/// checks only the count.
		/// </summary>
		public abstract NodeList ToValues(object p0);

		public abstract TRecord FromReader(IResultSet p0);

		/// <summary>
		/// Casts whatever GetValueRange returns to string, so a non-string value throws
		/// InvalidCastException; null passes through unchanged.
		/// </summary>
		protected internal string ReadString(IResultSet a, int c)
		{
			string val = (string)a.GetValueRange(c, 16);
			string result;
			bool flag = val != null;
			if (flag == false)
			{
				val = null;
			}
			result = val;
			return result;
		}

		/// <summary>
		/// Maps both null and DBNull.Value to null, so the typed readers below test one case.
		/// </summary>
		protected internal object ReadObject(IResultSet a, int c)
		{
			object val = a.GetValueAt(c);
			bool flag = val != null;
			if (flag != false)
			{
				flag = val != DBNull.Value;
			}
			object result;
			if (flag == false)
			{
				val = null;
			}
			result = val;
			return result;
		}

		/// <summary>
		/// Null or DBNull yields the default e. Otherwise the value must be a string, since it is
		/// cast before StringHelper.S receives it along with the same default.
		/// </summary>
		protected internal int ReadInt(IResultSet a, int c, int e)
		{
			object val = ReadObject(a, c);
			int result;
			bool flag = val != null;
			if (flag == false)
			{
				result = e;
			}
			else
			{
				result = StringHelper.S((string)val, e);
			}
			return result;
		}

		/// <summary>
		/// Same handling as ReadInt, but with StringHelper.mg and a bool default.
		/// </summary>
		protected internal bool ReadBool(IResultSet a, int c, bool e)
		{
			object val = ReadObject(a, c);
			bool result;
			bool flag = val != null;
			if (flag == false)
			{
				result = e;
			}
			else
			{
				result = StringHelper.mg((string)val, e);
			}
			return result;
		}

		/// <summary>
		/// Returns e only when the column reads as null; an empty string is returned as it is.
		/// </summary>
		protected internal string ReadStringOrDefault(IResultSet a, int c, string e)
		{
			string value = ReadString(a, c);
			string result;
			bool flag = value != null;
			if (flag == false)
			{
				result = e;
			}
			else
			{
				result = value;
			}
			return result;
		}

		/// <summary>
		/// Returns null when StringHelper.Ev(a) holds. Otherwise AdvancedInfoBuilder is given the
		/// path /Root/Info, matching the Info elements BuildInfoXml writes, plus the text, and its
		/// collected name-to-value map is returned.
		/// </summary>
		protected internal ConnectionParams CreateInfoNode(string a)
		{
			if (StringHelper.Ev(a))
			{
				return null;
			}
			AdvancedInfoBuilder builder = new AdvancedInfoBuilder();
			builder.B("/Root/Info");
			builder.e(a);
			return builder.GetInfo();
		}

		/// <summary>
		/// Same input handling, but InfoListBuilder returns the Info entries as one flat list of
		/// names and values.
		/// </summary>
		protected internal Off<string> CreateInfoList(string a)
		{
			if (StringHelper.Ev(a))
			{
				return null;
			}
			InfoListBuilder builder = new InfoListBuilder();
			builder.B("/Root/Info");
			builder.e(a);
			return builder.GetList();
		}

		/// <summary>
		/// Reads the AdvancedInfo elements that ParameterRowMapper.AppendExtraXml adds, instead of
		/// the Info ones.
		/// </summary>
		protected internal ConnectionParams CreateAdvancedInfoNode(string a)
		{
			if (StringHelper.Ev(a))
			{
				return null;
			}
			AdvancedInfoBuilder builder = new AdvancedInfoBuilder();
			builder.B("/Root/AdvancedInfo");
			builder.e(a);
			return builder.GetInfo();
		}

		/// <summary>
		/// Casts the record to OII, so every record type passed here must be one; a null record
		/// gives null. Writes one Info element per name from val.Ps(), with the value from val.vh,
		/// both passed through StringHelper.MC, then lets AppendExtraXml add elements before the
		/// closing tag. For a parameter record with no names and a.i() true, the result is
		/// &lt;Root&gt;&lt;AdvancedInfo
		/// name="IsRequired"&gt;True&lt;/AdvancedInfo&gt;&lt;/Root&gt;.
		/// </summary>
		protected internal string BuildInfoXml(TRecord a)
		{
			OII val = (OII)(object)a;
			if (val == null)
			{
				return null;
			}
			TextBuilder r = new TextBuilder();
			r.Ys("<Root>");
			string[] array = val.Ps();
			for (int i = 0; i < array.Length; i++)
			{
				string name = array[i];
				string text = val.vh(name);
				r.Ys("<Info name=\"").Ys(StringHelper.MC(name)).Ys("\">");
				r.Ys(StringHelper.MC(text));
				r.Ys("</Info>");
			}
			AppendExtraXml(a, r);
			r.Ys("</Root>");
			return r.ToString();
		}

		/// <summary>
		/// Does nothing by default; an override appends elements inside Root after the Info
		/// elements.
		/// </summary>
		protected internal virtual void AppendExtraXml(TRecord a, TextBuilder c)
		{
		}
	}

	/// <summary>
	/// Layout of both the sys_tables and the sys_views cache rows: eight columns at ordinals 0 to
	/// 7, with ExtraInfo last and given the larger 65535 maximum.
	/// </summary>
	internal sealed class TableRowMapper : MetadataRowMapper<MetadataRecord>
	{
		public static ColumnDescriptor CatalogName = new ColumnDescriptor("CatalogName", 0);

		public static ColumnDescriptor SchemaName = new ColumnDescriptor("SchemaName", 1);

		public static ColumnDescriptor TableName = new ColumnDescriptor("TableName", 2);

		public static ColumnDescriptor TableType = new ColumnDescriptor("TableType", 3);

		public static ColumnDescriptor Properties = new ColumnDescriptor("Properties", 4);

		public static ColumnDescriptor Remark = new ColumnDescriptor("Remark", 5);

		public static ColumnDescriptor IsHidden = new ColumnDescriptor("IsHidden", 6);

		public static ColumnDescriptor ExtraInfo = new ColumnDescriptor("ExtraInfo", 7, 16, 65535);

		/// <summary>
		/// The array order is the column order used when StoreCache defines columns and inserts,
		/// and each entry's Ordinal equals its position in the array.
		/// </summary>
		public static ColumnDescriptor[] Fields = new ColumnDescriptor[8] { CatalogName, SchemaName, TableName, TableType, Properties, Remark, IsHidden, ExtraInfo };

		public override ColumnDescriptor[] GetFields()
		{
			ColumnDescriptor[] result = Fields;
			return result;
		}

		/// <summary>
		/// Yields eight values: seven record accessors, then BuildInfoXml for ExtraInfo.
		/// </summary>
		public override NodeList ToValues(object a)
		{
			MetadataRecord val = (MetadataRecord)a;
			NodeList values = new NodeList();
			values.Add((object)val.W());
			values.Add((object)val.F());
			values.Add((object)val.S());
			values.Add((object)val.j());
			values.Add((object)val.t());
			values.Add((object)val.o());
			values.Add((object)val.B());
			values.Add((object)BuildInfoXml(val));
			return values;
		}

		/// <summary>
		/// Every text column defaults to null and IsHidden to false; ExtraInfo text is parsed back
		/// into a list by CreateInfoList.
		/// </summary>
		public override MetadataRecord FromReader(IResultSet a)
		{
			string catalogName = ReadStringOrDefault(a, CatalogName.Ordinal, null);
			string schemaName = ReadStringOrDefault(a, SchemaName.Ordinal, null);
			string tableName = ReadStringOrDefault(a, TableName.Ordinal, null);
			string tableType = ReadStringOrDefault(a, TableType.Ordinal, null);
			string properties = ReadStringOrDefault(a, Properties.Ordinal, null);
			string remark = ReadStringOrDefault(a, Remark.Ordinal, null);
			bool flag = ReadBool(a, IsHidden.Ordinal, false);
			Off<string> val = CreateInfoList(ReadStringOrDefault(a, ExtraInfo.Ordinal, null));
			return new MetadataRecord(catalogName, schemaName, tableName, tableType, properties, remark, flag, val);
		}
	}

	/// <summary>
	/// Layout of sys_tablecolumns: 23 columns at ordinals 0 to 22.
	/// </summary>
	internal sealed class ColumnRowMapper : MetadataRowMapper<ColumnDefinition>
	{
		public static ColumnDescriptor Ordinal = new ColumnDescriptor("Ordinal", 0);

		public static ColumnDescriptor Id = new ColumnDescriptor("Id", 1);

		public static ColumnDescriptor CatalogName = new ColumnDescriptor("CatalogName", 2);

		public static ColumnDescriptor SchemaName = new ColumnDescriptor("SchemaName", 3);

		public static ColumnDescriptor TableName = new ColumnDescriptor("TableName", 4);

		public static ColumnDescriptor TableAlias = new ColumnDescriptor("TableAlias", 5);

		public static ColumnDescriptor ColumnName = new ColumnDescriptor("ColumnName", 6);

		public static ColumnDescriptor ColumnAlias = new ColumnDescriptor("ColumnAlias", 7);

		public static ColumnDescriptor DataType = new ColumnDescriptor("DataType", 8);

		public static ColumnDescriptor ColumnSize = new ColumnDescriptor("ColumnSize", 9);

		public static ColumnDescriptor Precision = new ColumnDescriptor("Precision", 10);

		public static ColumnDescriptor Scale = new ColumnDescriptor("Scale", 11);

		public static ColumnDescriptor DataTypeName = new ColumnDescriptor("DataTypeName", 12);

		public static ColumnDescriptor IsDbGenerated = new ColumnDescriptor("IsDbGenerated", 13);

		public static ColumnDescriptor IsOwnedByDb = new ColumnDescriptor("IsOwnedByDB", 14);

		public static ColumnDescriptor IsHidden = new ColumnDescriptor("IsHidden", 15);

		public static ColumnDescriptor IsNullable = new ColumnDescriptor("IsNullable", 16);

		public static ColumnDescriptor IsReadonly = new ColumnDescriptor("IsReadonly", 17);

		public static ColumnDescriptor IsKey = new ColumnDescriptor("IsKey", 18);

		public static ColumnDescriptor IsAutoIncrement = new ColumnDescriptor("IsAutoIncrement", 19);

		public static ColumnDescriptor Description = new ColumnDescriptor("Description", 20);

		public static ColumnDescriptor Reference = new ColumnDescriptor("Reference", 21);

		public static ColumnDescriptor ExtraInfo = new ColumnDescriptor("ExtraInfo", 22, 16, 65535);

		public static ColumnDescriptor[] Fields = new ColumnDescriptor[23]
		{
			Ordinal,
			Id,
			CatalogName,
			SchemaName,
			TableName,
			TableAlias,
			ColumnName,
			ColumnAlias,
			DataType,
			ColumnSize,
			Precision,
			Scale,
			DataTypeName,
			IsDbGenerated,
			IsOwnedByDb,
			IsHidden,
			IsNullable,
			IsReadonly,
			IsKey,
			IsAutoIncrement,
			Description,
			Reference,
			ExtraInfo
		};

		public override ColumnDescriptor[] GetFields()
		{
			ColumnDescriptor[] result = Fields;
			return result;
		}

		/// <summary>
		/// Writes an empty string for Id and DataTypeName, the second and thirteenth values, and
		/// record accessors elsewhere, 23 values in all.
		/// </summary>
		public override NodeList ToValues(object e)
		{
			ColumnDefinition val = (ColumnDefinition)e;
			NodeList values = new NodeList();
			values.Add((object)val.e());
			values.Add((object)"");
			values.Add((object)val.o());
			values.Add((object)val.a());
			values.Add((object)val.d());
			values.Add((object)val.Pb());
			values.Add((object)val.H());
			values.Add((object)val.Pc());
			values.Add((object)val.G());
			values.Add((object)val.y());
			values.Add((object)val.S());
			values.Add((object)val.W());
			values.Add((object)"");
			values.Add((object)val.F());
			values.Add((object)val.k());
			values.Add((object)val.L());
			values.Add((object)val.M());
			values.Add((object)val.q());
			values.Add((object)val.ce());
			values.Add((object)val.co());
			values.Add((object)val.ca());
			values.Add((object)val.cd());
			values.Add((object)BuildInfoXml(val));
			return values;
		}

		/// <summary>
		/// Missing values fall back to fixed defaults: 16 for DataType, 255 for ColumnSize and
		/// Precision, 0 for Ordinal and Scale, true for IsNullable and false for the other flags.
		/// The ExtraInfo text becomes a name-to-value map, cast to Hashtable for the constructor.
		/// </summary>
		public override ColumnDefinition FromReader(IResultSet e)
		{
			int ordinal = ReadInt(e, Ordinal.Ordinal, 0);
			string id = ReadStringOrDefault(e, Id.Ordinal, null);
			string catalogName = ReadStringOrDefault(e, CatalogName.Ordinal, null);
			string schemaName = ReadStringOrDefault(e, SchemaName.Ordinal, null);
			string tableName = ReadStringOrDefault(e, TableName.Ordinal, null);
			string tableAlias = ReadStringOrDefault(e, TableAlias.Ordinal, null);
			string columnName = ReadStringOrDefault(e, ColumnName.Ordinal, null);
			string columnAlias = ReadStringOrDefault(e, ColumnAlias.Ordinal, null);
			int dataType = ReadInt(e, DataType.Ordinal, 16);
			int columnSize = ReadInt(e, ColumnSize.Ordinal, 255);
			int precision = ReadInt(e, Precision.Ordinal, 255);
			int scale = ReadInt(e, Scale.Ordinal, 0);
			string dataTypeName = ReadStringOrDefault(e, DataTypeName.Ordinal, null);
			bool isDbGenerated = ReadBool(e, IsDbGenerated.Ordinal, false);
			bool isOwnedByDb = ReadBool(e, IsOwnedByDb.Ordinal, false);
			bool isHidden = ReadBool(e, IsHidden.Ordinal, false);
			bool isNullable = ReadBool(e, IsNullable.Ordinal, true);
			bool isReadonly = ReadBool(e, IsReadonly.Ordinal, false);
			bool isKey = ReadBool(e, IsKey.Ordinal, false);
			bool isAutoIncrement = ReadBool(e, IsAutoIncrement.Ordinal, false);
			string description = ReadStringOrDefault(e, Description.Ordinal, null);
			string reference = ReadStringOrDefault(e, Reference.Ordinal, null);
			return new ColumnDefinition(ordinal, catalogName, schemaName, tableName, tableAlias, columnName, columnAlias, dataType, columnSize, precision, scale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, (Hashtable)CreateInfoNode(ReadStringOrDefault(e, ExtraInfo.Ordinal, null)));
		}
	}

	/// <summary>
	/// Layout of sys_sps: six columns at ordinals 0 to 5, with ExtraInfo last.
	/// </summary>
	internal sealed class ProcedureRowMapper : MetadataRowMapper<ProcedureInfo>
	{
		public static ColumnDescriptor CatalogName = new ColumnDescriptor("CatalogName", 0);

		public static ColumnDescriptor SchemaName = new ColumnDescriptor("SchemaName", 1);

		public static ColumnDescriptor ProcedureName = new ColumnDescriptor("ProcedureName", 2);

		public static ColumnDescriptor ProcedureType = new ColumnDescriptor("ProcedureType", 3);

		public static ColumnDescriptor Description = new ColumnDescriptor("Description", 4);

		public static ColumnDescriptor ExtraInfo = new ColumnDescriptor("ExtraInfo", 5, 16, 65535);

		public static ColumnDescriptor[] Fields = new ColumnDescriptor[6] { CatalogName, SchemaName, ProcedureName, ProcedureType, Description, ExtraInfo };

		public override ColumnDescriptor[] GetFields()
		{
			ColumnDescriptor[] result = Fields;
			return result;
		}

		/// <summary>
		/// Six values, the last being BuildInfoXml for ExtraInfo.
		/// </summary>
		public override NodeList ToValues(object c)
		{
			ProcedureInfo val = (ProcedureInfo)c;
			NodeList values = new NodeList();
			values.Add((object)val.e());
			values.Add((object)val.t());
			values.Add((object)val.U());
			values.Add((object)val.a());
			values.Add((object)val.j());
			values.Add((object)BuildInfoXml(val));
			return values;
		}

		public override ProcedureInfo FromReader(IResultSet c)
		{
			string strCatalogName = ReadStringOrDefault(c, CatalogName.Ordinal, null);
			string schemaName = ReadStringOrDefault(c, SchemaName.Ordinal, null);
			string procedureName = ReadStringOrDefault(c, ProcedureName.Ordinal, null);
			string procedureType = ReadStringOrDefault(c, ProcedureType.Ordinal, null);
			string value = ReadStringOrDefault(c, Description.Ordinal, null);
			Off<string> val = CreateInfoList(ReadStringOrDefault(c, ExtraInfo.Ordinal, null));
			return new ProcedureInfo(strCatalogName, schemaName, procedureName, procedureType, value, (System.Collections.Generic.IList<string>)val);
		}
	}

	/// <summary>
	/// Layout of sys_spparams: 15 columns at ordinals 0 to 14.
	/// </summary>
	internal sealed class ParameterRowMapper : MetadataRowMapper<ProcedureParameterInfo>
	{
		public static ColumnDescriptor Ordinal = new ColumnDescriptor("Ordinal", 0);

		public static ColumnDescriptor Id = new ColumnDescriptor("Id", 1);

		public static ColumnDescriptor CatalogName = new ColumnDescriptor("CatalogName", 2);

		public static ColumnDescriptor SchemaName = new ColumnDescriptor("SchemaName", 3);

		public static ColumnDescriptor ProcedureName = new ColumnDescriptor("ProcedureName", 4);

		public static ColumnDescriptor ParameterName = new ColumnDescriptor("ParameterName", 5);

		public static ColumnDescriptor ParamType = new ColumnDescriptor("ParamType", 6);

		public static ColumnDescriptor DataType = new ColumnDescriptor("DataType", 7);

		public static ColumnDescriptor ColumnSize = new ColumnDescriptor("ColumnSize", 8);

		public static ColumnDescriptor Precision = new ColumnDescriptor("Precision", 9);

		public static ColumnDescriptor Scale = new ColumnDescriptor("Scale", 10);

		public static ColumnDescriptor IsNullable = new ColumnDescriptor("IsNullable", 11);

		public static ColumnDescriptor DataTypeName = new ColumnDescriptor("DataTypeName", 12);

		public static ColumnDescriptor Description = new ColumnDescriptor("Description", 13);

		public static ColumnDescriptor ExtraInfo = new ColumnDescriptor("ExtraInfo", 14, 16, 65535);

		public static ColumnDescriptor[] Fields = new ColumnDescriptor[15]
		{
			Ordinal,
			Id,
			CatalogName,
			SchemaName,
			ProcedureName,
			ParameterName,
			ParamType,
			DataType,
			ColumnSize,
			Precision,
			Scale,
			IsNullable,
			DataTypeName,
			Description,
			ExtraInfo
		};

		public override ColumnDescriptor[] GetFields()
		{
			ColumnDescriptor[] result = Fields;
			return result;
		}

		public override NodeList ToValues(object e)
		{
			ProcedureParameterInfo val = (ProcedureParameterInfo)e;
			NodeList values = new NodeList();
			values.Add((object)val.S());
			values.Add((object)val.e());
			values.Add((object)val.a());
			values.Add((object)val.p());
			values.Add((object)val.C());
			values.Add((object)val.V());
			values.Add((object)val.q());
			values.Add((object)val.d());
			values.Add((object)val.k());
			values.Add((object)val.U());
			values.Add((object)val.x());
			values.Add((object)val.n());
			values.Add((object)val.y());
			values.Add((object)val.wS());
			values.Add((object)BuildInfoXml(val));
			return values;
		}

		/// <summary>
		/// Defaults match ColumnRowMapper, with 0 for ParamType. The ExtraInfo text is read twice:
		/// the AdvancedInfo map supplies IsRequired and the Info list supplies the extra entries.
		/// </summary>
		public override ProcedureParameterInfo FromReader(IResultSet e)
		{
			int ordinal = ReadInt(e, Ordinal.Ordinal, 0);
			string id = ReadStringOrDefault(e, Id.Ordinal, null);
			string catalogName = ReadStringOrDefault(e, CatalogName.Ordinal, null);
			string schemaName = ReadStringOrDefault(e, SchemaName.Ordinal, null);
			string procedureName = ReadStringOrDefault(e, ProcedureName.Ordinal, null);
			string parameterName = ReadStringOrDefault(e, ParameterName.Ordinal, null);
			int paramType = ReadInt(e, ParamType.Ordinal, 0);
			int dataType = ReadInt(e, DataType.Ordinal, 16);
			int columnSize = ReadInt(e, ColumnSize.Ordinal, 255);
			int precision = ReadInt(e, Precision.Ordinal, 255);
			int scale = ReadInt(e, Scale.Ordinal, 0);
			bool isNullable = ReadBool(e, IsNullable.Ordinal, true);
			string dataTypeName = ReadStringOrDefault(e, DataTypeName.Ordinal, null);
			string description = ReadStringOrDefault(e, Description.Ordinal, null);
			string r = ReadStringOrDefault(e, ExtraInfo.Ordinal, null);
			ConnectionParams val = CreateAdvancedInfoNode(r);
			// IsRequired is false both when the map is missing and when StringHelper.mg falls back
			// to its false default.
			bool isRequired = val != null && StringHelper.mg((string)val.S((object)"IsRequired"), false);
			Off<string> val2 = CreateInfoList(r);
			return new ProcedureParameterInfo(ordinal, id, catalogName, schemaName, procedureName, parameterName, paramType, dataType, columnSize, precision, scale, isNullable, isRequired, dataTypeName, description, val2);
		}

		/// <summary>
		/// Always writes the IsRequired element as True or False from a.i(); FromReader reads it
		/// back through CreateAdvancedInfoNode.
		/// </summary>
		protected internal override void AppendExtraXml(ProcedureParameterInfo a, TextBuilder c)
		{
			c.Ys("<AdvancedInfo name=\"").Ys("IsRequired").Ys("\">");
			c.Ys(a.i() ? "True" : "False");
			c.Ys("</AdvancedInfo>");
		}
	}

	/// <summary>
	/// Name, position and sizes of one cache column. StoreCache turns Size into the column
	/// definition through TableNameHelper.H and stores MaxSize on it as text.
	/// </summary>
	internal sealed class ColumnDescriptor
	{
		public readonly string Name;

		public readonly int Ordinal;

		public readonly int Size;

		public readonly int MaxSize;

		/// <summary>
		/// The two-argument form fixes Size 16 and MaxSize 2000; here only the ExtraInfo columns
		/// use the four-argument form, with 16 and 65535.
		/// </summary>
		public ColumnDescriptor(string name, int ordinal)
		{
			Name = name;
			Ordinal = ordinal;
			Size = 16;
			MaxSize = 2000;
		}

		public ColumnDescriptor(string name, int ordinal, int size, int maxSize)
		{
			Name = name;
			Ordinal = ordinal;
			Size = size;
			MaxSize = maxSize;
		}
	}

	/// <summary>
	/// Collects name-to-value pairs from the parsed XML into a ConnectionParams map, keeping the
	/// first value seen for a repeated name.
	/// </summary>
	internal sealed class AdvancedInfoBuilder : zt
	{
		private string currentName = null;

		private ConnectionParams values = new ConnectionParams();

		public ConnectionParams GetInfo()
		{
			ConnectionParams result = values;
			return result;
		}

		public override void OnStartElement(string a, string c, string d, bool g)
		{
			// Cleared first so an element without a qualifying attribute cannot reuse the previous
			// element's name.
			currentName = null;
			base.OnStartElement(a, c, d, g);
			if (t)
			{
				// currentName is taken from q.S(0) only when t holds, q.e() is above zero and
				// q.U(0) matches "name" under TextUtil.e.
				if (q.e() > 0)
				{
					string text = q.U(0);
					if (text != null && TextUtil.e(text, "name"))
					{
						currentName = q.S(0);
					}
				}
			}
		}

		public override void OnEndElement(string a, string c, string d, bool g)
		{
			// Stores X.ToString() under currentName only when t holds, currentName fails
			// StringHelper.Ev, X is set and the key is new; the check runs before
			// base.OnEndElement.
			if (t && currentName != null && !StringHelper.Ev(currentName) && X != null && !values.ContainsKey((object)currentName))
			{
				values.S((object)currentName, (object)X.ToString());
			}
			base.OnEndElement(a, c, d, g);
		}
	}

	/// <summary>
	/// Follows the same parsing as AdvancedInfoBuilder but appends each pair to a flat list as name
	/// then value, so the pairs (a, 1) and (b, 2) give a, 1, b, 2.
	/// </summary>
	internal sealed class InfoListBuilder : zt
	{
		private string currentName = null;

		private Off<string> items = new Off<string>();

		public Off<string> GetList()
		{
			Off<string> result = items;
			return result;
		}

		public override void OnStartElement(string a, string c, string d, bool g)
		{
			currentName = null;
			base.OnStartElement(a, c, d, g);
			if (t)
			{
				if (q.e() > 0)
				{
					string text = q.U(0);
					if (text != null && TextUtil.e(text, "name"))
					{
						currentName = q.S(0);
					}
				}
			}
		}

		public override void OnEndElement(string a, string c, string d, bool g)
		{
			if (t && currentName != null)
			{
				if (!StringHelper.Ev(currentName))
				{
					if (X != null)
					{
						// IndexOf searches every entry, values included, so a name is skipped if
						// it already appears anywhere in the list, as a name or as a value.
						if (items.IndexOf(currentName) < 0)
						{
							items.Add(currentName);
							items.Add(X.ToString());
						}
					}
				}
			}
			base.OnEndElement(a, c, d, g);
		}
	}
}
