/*
 * Implements the cache-related commands of the query engine as QueryStatement subclasses; every
 * concrete command overrides Execute, and most work through the context's schema CacheManager and
 * its connections. CacheCommandBase gives several of them shared helpers that open data readers,
 * turn a reader into a CachedResultSet and install a ResultContext after execution. Around the
 * commands sit helpers: ColumnMode packs comma-separated null/empty handling modes into one bit
 * field, and ConnectionRegistry caps registered connections under a lock. UpdategramCommand runs
 * parsed sync blocks and collects per-block errors, and NamedCollection keeps a list with an
 * on-demand, upper-cased name index.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace QueryEngine
{
	/// <summary>
	/// Base for commands reading through a cache connection; the reader helpers and BuildResultSet
	/// share one failure rule: call r on the connection, then rethrow through
	/// ErrorMessages.AsException, so callers receive a wrapped exception.
	/// </summary>
	abstract class CacheCommandBase : QueryStatement
	{
		/// <summary>
		/// Calls M on the connection, then r with the SQL text, the flags converted by IntParser.D
		/// and OR-ed with CommandBehavior.KeyInfo, and the command's parameters; KeyInfo is the
		/// standard ADO.NET behavior that makes the reader return column and primary key
		/// information.
		/// </summary>
		protected internal System.Data.IDataReader OpenKeyInfoReader(DatabaseConnection c, string d, int e)
		{
			try
			{
				c.M();
				System.Data.IDataReader f = c.r(d, IntParser.D(e) | System.Data.CommandBehavior.KeyInfo, parameters);
				return f;
			}
			catch (System.Exception h)
			{
				c.r();
				throw ErrorMessages.AsException(h);
			}
		}

		/// <summary>
		/// Same sequence as OpenKeyInfoReader, including the KeyInfo flag, except that the reader
		/// comes from s instead of r.
		/// </summary>
		protected internal System.Data.IDataReader OpenReader(DatabaseConnection c, string d, int e)
		{
			try
			{
				c.M();
				System.Data.IDataReader f = c.s(d, IntParser.D(e) | System.Data.CommandBehavior.KeyInfo, parameters);
				return f;
			}
			catch (System.Exception h)
			{
				c.r();
				throw ErrorMessages.AsException(h);
			}
		}

		/// <summary>
		/// Runs the base post-processing first, then builds a ResultContext with the current table
		/// name (null when no table resolves) and the query, installs it as the context's lifecycle
		/// handler and returns the row set the base produced.
		/// </summary>
		protected internal override IRowSet PostProcess(IRowSet c)
		{
			c = base.PostProcess(c);
			TableReference2 d = ResolveCurrentTable();
			ResultContext e = new ResultContext(context, d == null ? null : d.GetTableName(), query);
			e.SetPrimaryCommand(c);
			context.SetLifecycleHandler(e);
			IRowSet f = c;
			return f;
		}

		/// <summary>
		/// Three steps: a ReaderSchemaBuilder reads the open reader's schema under table name d, a
		/// dummy SELECT is generated from that schema, and its expression is walked with the
		/// builder as visitor before reader and expression go to CachedResultSet.
		/// </summary>
		protected internal CachedResultSet BuildResultSet(DatabaseConnection c, string d, System.Data.IDataReader e)
		{
			try
			{
				ReaderSchemaBuilder f = new ReaderSchemaBuilder(context, c, e, d);
				CacheQuery h = SchemaColumnBuilder.BuildDummySelect(f.GetSchema2());
				ISqlExpression m = h.B();
				m.Qb((IVisitor) f);
				return new CachedResultSet(c, e, m, context);
			}
			catch (System.Exception o)
			{
				c.r();
				throw ErrorMessages.AsException(o);
			}
		}
	}
	/// <summary>
	/// Runs a CACHE statement against the schema cache; Execute chooses the update path and
	/// PostProcess reports the resulting count.
	/// </summary>
	sealed class CacheQueryCommand : CacheCommandBase
	{
		private DatabaseConnection connection = null;
		/// <summary>
		/// Cache entry key, set by SetCacheFilePath or by RegisterEntry, and reset to null in
		/// Execute's finally blocks depending on MetadataHelper.Hs of the registered key.
		/// </summary>
		private string cacheKey = null;
		/// <summary>
		/// Written by Execute and read by PostProcess, so PostProcess must follow Execute on the
		/// same instance.
		/// </summary>
		private bool isInsertOrUpdate;
		public void SetCacheFilePath(string c)
		{
			cacheKey = c;
		}

		protected internal override IRowSet Execute()
		{
			CacheQuery c = query;
			// True when the TL() target is a SelectQuery or PrimaryKey; PostProcess then traces an
			// inserted/updated count instead of doing the offline bookkeeping.
			this.isInsertOrUpdate = c.TL() != null && (c.TL().x() is SelectQuery || c.TL().x() is PrimaryKey);
			CacheManager d = context.GetSchemaCache();
			DatabaseConnection e = connection;
			bool o = !(e == null);
			// The command's own connection is preferred; otherwise the cache's Connection is used,
			// and with neither the command fails.
			if (!o)
			{
				e = d.Connection;
			}
			o = !(e == null);
			if (!o)
			{
				throw ErrorFactory.w("ExecutionException", "Cannot execute command: Cache has not been configured.");
			}
			// The cast throws InvalidCastException when the parsed statement is not an EKl; a null
			// x() is still accepted when Kc or KK holds.
			EKl f = (EKl) query.T();
			o = !(f.x() == null);
			if (!o)
			{
				o = f.Kc() || f.KK();
				if (!o)
				{
					string aa = "ExecutionException";
					string ac = "Invalid query [{0}].";
					object[] t = new object[] {query.C()};
					throw ErrorFactory.w(aa, ac, t);
				}
			}
			// Three outcomes: a null or SelectQuery x() goes to ApplyCacheUpdate, a PrimaryKey
			// goes to ApplyDirectUpdate, and any other x() is rejected with its text rendered by
			// CreateProvider().Wy.
			o = f.x() != null && !(f.x() is SelectQuery);
			IRowSet m;
			if (!o)
			{
				string h = null;
				try
				{
					h = RegisterEntry();
					m = d.ApplyCacheUpdate(cacheKey, e, f, parameters);
				}
				finally
				{
					// RegisterEntry returns null when it creates no entry; the entry is removed
					// and cacheKey reset only when Hs is false for the returned key, so a later
					// execution registers afresh.
					o = MetadataHelper.Hs(h);
					if (!o)
					{
						EntryRegistry.RemoveEntry(h);
						cacheKey = null;
					}
				}
			}
			else
			{
				o = !(f.x() is PrimaryKey);
				if (!o)
				{
					string h = null;
					try
					{
						h = RegisterEntry();
						m = d.ApplyDirectUpdate(cacheKey, e, f, parameters);
					}
					finally
					{
						o = MetadataHelper.Hs(h);
						if (!o)
						{
							EntryRegistry.RemoveEntry(h);
							cacheKey = null;
						}
					}
				}
				else
				{
					string ai = "CacheStatement";
					string aj = "Unsupported cache query: {0}";
					object[] t = new object[] {QueryStatement.CreateProvider().Wy(f.x())};
					throw ErrorFactory.w(ai, aj, t);
				}
			}
			return m;
		}

		protected internal override IRowSet PostProcess(IRowSet c)
		{
			// The count is captured before base post-processing because a buffered result is
			// replaced below by a RowCursor holding this number.
			int d = c.GetColumnCount();
			if (this.isInsertOrUpdate)
			{
				context.WriteTrace(MessageResources.Format("Cache: {0} rows inserted or updated.", new object[] {d}), 1);
			}
			else
			{
				// In offline mode the total from IntParser.I is passed to IntParser.r together
				// with the flags and the start ticks recorded for this command.
				bool m = !context.GetBoolSetting("offline", false);
				if (!m)
				{
					long f = IntParser.I(c);
					IntParser.r(context, query, flags, f, startTicks);
				}
			}
			c = base.PostProcess(c);
			// A BufferedResultSet is reset with any error ignored and replaced by a RowCursor
			// carrying d, so the caller receives only the count.
			bool e = c == null || !(c is BufferedResultSet);
			if (!e)
			{
				try
				{
					c.Reset();
				}
				catch (System.Exception)
				{
				}
				c = new RowCursor(d);
			}
			IRowSet h = c;
			return h;
		}
		/// <summary>
		/// Creates and enables an entry keyed from the current DateTimeValue only when Hs is true
		/// for the current cacheKey, storing it in cacheKey; otherwise returns null.
		/// </summary>
		private string RegisterEntry()
		{
			string c;
			bool d = !MetadataHelper.Hs(cacheKey);
			if (!d)
			{
				cacheKey = EntryRegistry.GetOrCreateEntry(this, DateTimeValue.r());
				EntryRegistry.SetEnabled(cacheKey, true);
				c = cacheKey;
			}
			else
			{
				c = null;
			}
			return c;
		}
	}
	/// <summary>
	/// Runs a query against the cache's local database after synchronizing metadata, returning
	/// EmptyState when no local connection exists.
	/// </summary>
	sealed class SchemaProbeCommand : CacheCommandBase
	{
		protected internal override IRowSet Execute()
		{
			CacheManager c = context.GetSchemaCache();
			c.InitializeLocalDatabase();
			DatabaseConnection d = c.LocalConnection;
			try
			{
				bool x = d == null;
				if (!x)
				{
					d.M();
					c.SynchronizeMetadata();
					// The SQL text comes from query.TB().o() with default behavior; the result set
					// is labelled with table name DUAL and keeps raw values because
					// SetConvertValues(false) follows.
					System.Data.IDataReader e = d.r(query.TB().o(), System.Data.CommandBehavior.Default, parameters);
					CachedResultSet f = this.BuildResultSet(d, "DUAL", e);
					f.SetConvertValues(false);
					IRowSet w = f;
					return w;
				}
			}
			catch (System.Exception m)
			{
				// On failure each listed metadata table is passed to w on the local connection one
				// at a time, with individual errors ignored so every table is tried, before r is
				// called and the original error is rethrown wrapped.
				string[] t = new string[] {"asys_tables", "asys_tablecolumns", "asys_procedures", "asys_procedureparameters", "asys_constraints", "asys_constraintcolumns"};
				int o = 0;
				bool h = o < t.Length;
				while (h)
				{
					try
					{
						d.w(t[o]);
					}
					catch (System.Exception)
					{
					}
					o++;
					h = o < t.Length;
				}
				d.r();
				throw ErrorMessages.AsException(m);
			}
			return new EmptyState();
		}
	}
	/// <summary>
	/// Truncates the cached copy of the query's table by running a generated CACHE WITH TRUNCATE
	/// statement.
	/// </summary>
	sealed class CacheTruncateCommand : CacheCommandBase
	{
		protected internal override IRowSet Execute()
		{
			// The truncate runs only when not offline; offline, nothing happens and EmptyState is
			// returned.
			bool h = !context.GetBoolSetting("offline", false);
			if (!h)
			{
				return new EmptyState();
			}
			CacheManager c = context.GetSchemaCache();
			DatabaseConnection d;
			// With autocache the cache's existing Connection is reused; otherwise a new
			// DatabaseConnection is built from the cache's provider name and connection string.
			h = !context.GetBoolSetting("autocache", false);
			if (!h)
			{
				d = c.Connection;
			}
			else
			{
				d = new DatabaseConnection(c.GetProviderName(), c.GetConnectionString());
			}
			d.brt = context;
			// brs is set to false only when verbosity exceeds 10; at 10 or below the connection
			// keeps its own value.
			h = context.GetVerbosity() <= 10;
			if (!h)
			{
				d.brs = false;
			}
			// The chosen connection becomes the cache's MainConnection, which CacheSelectCommand
			// reads when neither offline nor autocache is set.
			c.MainConnection = d;
			// Example: if query.TJ().G() yields Orders, the statement is CACHE WITH TRUNCATE
			// Orders, applied with a null cache key and an empty parameter list when none were
			// given.
			CacheQuery e = CacheQuery.h("CACHE WITH TRUNCATE " + query.TJ().G());
			IRowSet f = c.ApplyCacheUpdate(null, d, e.TL(), parameters != null ? parameters : new ResultList<QueryParameter>());
			return f;
		}
	}
	/// <summary>
	/// Reads from the cache: picks a connection, opens a KeyInfo reader on the query's TV() text
	/// and wraps it with BuildResultSet.
	/// </summary>
	sealed class CacheSelectCommand : CacheCommandBase
	{
		protected internal override IRowSet Execute()
		{
			CacheManager c = context.GetSchemaCache();
			DatabaseConnection d = null;
			// Offline or autocache reads use the cache's Connection; the default online mode reads
			// MainConnection, which CacheTruncateCommand assigns.
			bool t = !context.GetBoolSetting("offline", false) && !context.GetBoolSetting("autocache", false);
			if (!t)
			{
				d = c.Connection;
			}
			else
			{
				d = c.MainConnection;
			}
			CacheQuery e = GetQuery();
			System.Data.IDataReader h;
			string f;
			IRowSet o;
			try
			{
				f = e.TV().I();
				// flags is reset to 0 on the instance before the reader opens, so later steps that
				// read flags also see 0.
				flags = 0;
				h = OpenKeyInfoReader(d, e.TV().w(), flags);
				o = this.BuildResultSet(d, f, h);
			}
			catch (System.Exception m)
			{
				// Any failure in this block also calls r on the connection before the wrapped
				// error is rethrown.
				d.r();
				throw ErrorMessages.AsException(m);
			}
			return o;
		}
	}
	/// <summary>
	/// Creates a cache table for the query's target when needed, then executes the query against
	/// the cache connection.
	/// </summary>
	class CacheCreateTableCommand : CacheCommandBase
	{
		/// <summary>
		/// parameters defaults to an empty list so later steps never see null; when
		/// ParameterExtractor.B returns true the query is rendered through the Sqlite dialect and
		/// reparsed, and the table is resolved before base.Prepare runs.
		/// </summary>
		protected internal override void Prepare()
		{
			bool e = !(parameters == null);
			if (!e)
			{
				parameters = new ResultList<QueryParameter>();
			}
			ParameterExtractor c = new ParameterExtractor(context, parameters);
			e = !c.B(query);
			if (!e)
			{
				IDialect d = IDialect.y("Sqlite");
				query = CacheQuery.h(d.Wy(query.T()));
			}
			resolvedTable = ResolveCurrentTable();
			base.Prepare();
		}

		protected internal override IRowSet Execute()
		{
			CacheManager c = context.GetSchemaCache();
			bool m = !(c.Connection == null);
			if (!m)
			{
				throw ErrorFactory.w("ExecutionException", "Cannot execute command: Cache has not been configured.");
			}
			DatabaseConnection d = c.Connection;
			// Everything after M sits in a try whose finally calls r on the connection, on success
			// and failure alike.
			d.M();
			try
			{
				// EnsureCacheTable runs only when the query has a TM() part, whose Qg() list
				// supplies the column definitions.
				m = query.TM() == null;
				if (!m)
				{
					EnsureCacheTable(context, d, resolvedTable.GetTableName(), query.TM().Qg(), parameters);
				}
				QueryFactory e = new QueryFactory(context, d);
				try
				{
					e.Close();
					IRowSet h = e.CreateWriter(new ExpressionContext(query, this.timeout), parameters, this.flags);
					return h;
				} 
				catch (System.Exception f)
				{
					// Failures are traced at level 0 with the query text and message before the
					// wrapped rethrow; Dispose2 on the factory runs either way.
					context.WriteTrace("Executed query: " + query.C() + ". ", 0);
					context.WriteTrace("Cache failed: " + MetadataHelper.QN(f) + ".", 0);
					throw ErrorMessages.AsException(f);
				}
				finally
				{
					e.Dispose2();
				}
			}
			finally
			{
				d.r();
			}
		}
		/// <summary>
		/// Creates table e on connection d only when d.f(e) is false; the
		/// CacheTableFromQueryColumns setting decides between a CREATE TABLE built from the query's
		/// column references and a CACHE SCHEMA ONLY select.
		/// </summary>
		private static void EnsureCacheTable(ConnectionBase c, DatabaseConnection d, string e, ExpressionList<NamedExpression> f, ResultList<QueryParameter> h)
		{
			bool ap = d.f(e);
			if (!ap)
			{
				ParameterBinder m = d.D();
				bool o = ConnectorRegistry.Settings.q(SettingKey.CacheTableFromQueryColumns, false);
				ap = !o;
				if (!ap)
				{
					SqlBuilder t = new SqlBuilder();
					int w = 0;
					ap = w < f.r();
					while (ap)
					{
						NamedExpression x = f.E(w);
						// Only CommandType entries become columns; other expressions in the list
						// are skipped.
						ap = !(x is CommandType);
						if (!ap)
						{
							DataValue y = x.EvaluateValue();
							ParameterDirection2 aa = y.GetDataType();
							string ac;
							// The type string comes from the binder's G with a code chosen by the
							// value's data type: one for Integer, one for Double, and a third with
							// 65535 for anything else.
							ap = !(aa == ParameterDirection2.Integer);
							if (!ap)
							{
								ac = m.G(8, -1, -1, -1);
							}
							else
							{
								ap = !(aa == ParameterDirection2.Double);
								if (!ap)
								{
									ac = m.G(6, -1, -1, -1);
								}
								else
								{
									ac = m.G(16, 65535, -1, -1);
								}
							}
							// A comma is written only once the builder already holds text, so
							// columns a and b give "a type, b type" with no leading separator.
							ap = t.B() <= 0;
							if (!ap)
							{
								t.eW(", ");
							}
							t.eW(m.s(x.Name())).eW(" ").eW(ac);
						}
						w++;
						ap = w < f.r();
					}
					SqlBuilder af = new SqlBuilder();
					// Table and column names pass through the binder's s before being written; the
					// statement runs with an empty parameter list.
					af.eW("CREATE TABLE ").eW(m.s(e)).eW(" (").eW(t).eW(")");
					d.r(af.ToString(), new ResultList<QueryParameter>());
				}
				else
				{
					// The table name is wrapped in brackets and run through a new filter
					// statement; its result is reset at once, and the finally block calls C(true)
					// on the binder and resets the statement even if execution fails.
					string ai = "CACHE SCHEMA ONLY SELECT * FROM [" + e + "]";
					QueryStatement aj = new CommandFactory().CreateFilter(c, 1, ai);
					try
					{
						IRowSet ao = aj.ExecuteWithParameters(null);
						ao.Reset();
					}
					finally
					{
						d.D().C(true);
						aj.Reset();
					}
				}
			}
		}
	}
	/// <summary>
	/// Serves queries from a per-connection TableCache by turning the statement into a
	/// Sqlite-dialect SELECT over the cached table.
	/// </summary>
	sealed class LocalCacheQueryCommand : QueryStatement
	{
		private TableCache cache = null;
		private CacheQuery localQuery;
		/// <summary>
		/// Prefixed to the connection string to form the TableCache key, so each connection string
		/// gets its own cache.
		/// </summary>
		private string cachePrefix = "LocalCache:";
		private int operation;
		protected internal override void Prepare()
		{
			bool e = !(cache == null);
			if (!e)
			{
				// The cache is looked up once per instance, but SetTimeout(-1) is applied on every
				// Prepare.
				cache = TableCache.GetOrCreate(cachePrefix + context.GetConnectionString(true));
			}
			cache.SetTimeout(-1);
			ISqlExpression c = query.T();
			string d = null;
			// Only EpO statements are accepted: their j() text is reparsed, and the reparsed root
			// decides the operation code passed to the cache.
			e = !(c is EpO);
			if (!e)
			{
				d = ((EpO) c).j();
				ISqlExpression f = CacheQuery.h(d).T();
				e = !(f is EKl);
				if (!e)
				{
					// For EKl the inner x() statement is used, its table is invalidated in the
					// cache first, and the query is built without a WHERE clause.
					f = ((EKl) f).x();
					cache.InvalidateTable(f.Qb().GetTableName());
					operation = 0;
					d = BuildLocalQuery(f, false, operation);
				}
				else
				{
					e = !(f is SelectQuery);
					if (!e)
					{
						// SelectQuery uses operation 0, UpdateStatement 2 and DeleteStatement 3,
						// each keeping its WHERE clause; any other root throws Not Implemented.
						operation = 0;
						d = BuildLocalQuery(f, true, operation);
					}
					else
					{
						e = !(f is UpdateStatement);
						if (!e)
						{
							operation = 2;
							d = BuildLocalQuery(f, true, operation);
						}
						else
						{
							e = !(f is DeleteStatement);
							if (!e)
							{
								operation = 3;
								d = BuildLocalQuery(f, true, operation);
							}
							else
							{
								throw new MetadataException("QueryCacheStatement", "Not Implemented.");
							}
						}
					}
				}
			}
			else
			{
				throw new MetadataException("QueryCacheStatement", "Not Implemented.");
			}
			localQuery = CacheQuery.h(d);
		}

		protected internal override IRowSet Execute()
		{
			// Runs the rewritten query as an AutoCacheOperation with timeout 1, zero flags and
			// this command's parameters; a null result becomes an empty RowCursor.
			QueryStatement c = new AutoCacheOperation();
			c.query = localQuery;
			c.context = context;
			c.timeout = 1;
			c.SetFlags(0);
			c.SetParameters(parameters);
			IRowSet d = cache.ExecuteWith(operation, c);
			IRowSet e = d == null ? new RowCursor(0) : d;
			return e;
		}

		/// <summary>
		/// Builds the SELECT text for statement c; d decides whether a WHERE clause is added and e
		/// is the operation code.
		/// </summary>
		private string BuildLocalQuery(ISqlExpression c, bool d, int e)
		{
			IDialect f = IDialect.y("Sqlite");
			TableReference2 h = c.Qb();
			SqlBuilder m = new SqlBuilder();
			ExpressionList<NamedExpression> o = new ExpressionList<NamedExpression>();
			m.eW("SELECT ");
			// Table metadata supplies the columns when the select list is exactly one StarColumn
			// or the operation is not 0; otherwise the statement's own select items are
			// translated.
			bool af = (c.Qg().r() != 1 || !(c.Qg().E(0) is StarColumn)) && e == 0;
			if (!af)
			{
				ColumnInfo[] t = context.GetColumns(h.GetCatalog(), h.GetSchema(), h.GetTableName());
				ColumnInfo[] ai = t;
				for (int aj = 0; aj < ai.Length; aj++)
				{
					ColumnInfo w = ai[aj];
					// Columns are skipped when y() is true or their IsPseudoColumn property reads
					// as true.
					af = !w.y() && !MetadataHelper.B(w.T("IsPseudoColumn"), false);
					if (!af) continue;
					NamedExpression x = new CommandType(w.x());
					o.Add(x);
				}
			}
			else
			{
				ListEnumerator<NamedExpression> ao = c.Qg().T();
				try
				{
					while (ao.MoveNext())
					{
						NamedExpression y = ao.Current;
						NamedExpression x;
						// Function calls named ISNULL by HX become IFNULL with the same alias and
						// arguments, other function calls pass unchanged, and any non-function
						// item is replaced by a CommandType built from its name.
						af = !(y is FunctionCall2);
						if (!af)
						{
							af = !MetadataHelper.HX("ISNULL", y.Name());
							if (!af)
							{
								x = new FunctionCall2("IFNULL", y.Alias(), ((FunctionCall2) y).GetArguments());
							}
							else
							{
								x = y;
							}
						}
						else
						{
							x = new CommandType(y.Name());
						}
						o.Add(x);
					}
				}
				finally
				{
					af = ao == null;
					if (!af)
					{
						ao.Dispose();
					}
				}
			}
			// Select list, table and condition are formatted by the Sqlite dialect's Wi, WK and
			// Wd.
			m.eW(f.Wi(o));
			m.eW(" FROM ");
			// FROM uses a new reference holding only the table name, so the original catalog and
			// schema are not carried over.
			m.eW(f.WK(new TableReference2(h.GetTableName())));
			af = !d;
			if (!af)
			{
				string aa = f.Wd(c.QV());
				// WHERE is written only when d is true and the formatted condition is non-empty,
				// so an unconditioned select ends at its FROM clause.
				af = aa.Length <= 0;
				if (!af)
				{
					m.eW(" WHERE ");
					m.eW(aa);
				}
			}
			string ac = m.ToString();
			return ac;
		}
	}
	/// <summary>
	/// Static single-bit tests: each returns true when its bit is set, whatever other bits hold;
	/// IsBit2Set(6) is true since 6 &amp; 2 = 2.
	/// </summary>
	class ModeBits
	{
		public static bool IsBit2Set(int a)
		{
			bool b = (a & 2) > 0;
			return b;
		}

		public static bool IsBit8Set(int a)
		{
			bool b = (a & 8) > 0;
			return b;
		}

		public static bool IsBit16Set(int a)
		{
			bool b = (a & 16) > 0;
			return b;
		}
	}
	class CommandPlaceholder
	{
	}
	/// <summary>
	/// Packs column handling modes into one int: read modes in bits 16 and up, update modes in bits
	/// 8 to 15, insert modes in bits 0 to 7, so each group is read with a shift and a 255 mask.
	/// </summary>
	sealed class ColumnMode
	{
		private static TypedHashtable<string, int> modeValues = new TypedHashtable<string, int>();
		internal int Bits;
		private static TypedHashtable<int, string> modeNames = new TypedHashtable<int, string>();
		public static ColumnMode NullMode;
		public static ColumnMode EmptyMode;
		static ColumnMode()
		{
			// NullMode is 65793 = 65536 + 256 + 1 (READASNULL, UPDATETONULL, INSERTASNULL);
			// EmptyMode is 131586 = 131072 + 512 + 2 (READASEMPTY, UPDATETOEMPTY, INSERTASEMPTY).
			NullMode = new ColumnMode(65793);
			EmptyMode = new ColumnMode(131586);
			modeValues.Set("READASNULL", 65536);
			modeValues.Set("READASEMPTY", 131072);
			modeValues.Set("UPDATETONULL", 256);
			modeValues.Set("UPDATETOEMPTY", 512);
			modeValues.Set("IGNOREINUPDATE", 1024);
			modeValues.Set("INSERTASNULL", 1);
			modeValues.Set("INSERTASEMPTY", 2);
			modeValues.Set("IGNOREININSERT", 4);
			modeNames.Set(65536, "READASNULL");
			modeNames.Set(131072, "READASEMPTY");
			modeNames.Set(256, "UPDATETONULL");
			modeNames.Set(512, "UPDATETOEMPTY");
			modeNames.Set(1024, "IGNOREINUPDATE");
			modeNames.Set(1, "INSERTASNULL");
			modeNames.Set(2, "INSERTASEMPTY");
			modeNames.Set(4, "IGNOREININSERT");
		}
		private ColumnMode(int a)
		{
			Bits = a;
		}

		/// <summary>
		/// A null or empty string returns the shared EmptyMode instance; otherwise the string is
		/// parsed and the empty variants fill any group left unset.
		/// </summary>
		public static ColumnMode ParseEmptyMode(string a)
		{
			bool c = a != null && a.Length > 0;
			ColumnMode b;
			if (!c)
			{
				b = EmptyMode;
			}
			else
			{
				string f = a;
				int[] d = new int[] {modeValues.Get("READASEMPTY"), modeValues.Get("UPDATETOEMPTY"), modeValues.Get("INSERTASEMPTY")};
				b = CreateMode(f, d);
			}
			return b;
		}

		/// <summary>
		/// A null or empty string returns the shared NullMode instance; otherwise the null variants
		/// fill any group the string leaves unset.
		/// </summary>
		public static ColumnMode ParseNullMode(string a)
		{
			bool c = a != null && a.Length > 0;
			ColumnMode b;
			if (!c)
			{
				b = NullMode;
			}
			else
			{
				string f = a;
				int[] d = new int[] {modeValues.Get("READASNULL"), modeValues.Get("UPDATETONULL"), modeValues.Get("INSERTASNULL")};
				b = CreateMode(f, d);
			}
			return b;
		}

		/// <summary>
		/// Each group may hold at most one mode: an empty group takes its default from b in read,
		/// update, insert order, and two modes in one group throw; "ReadAsNull,IgnoreInInsert" with
		/// null defaults gives 65536 + 4, plus 256 for the empty update group, 65796.
		/// </summary>
		private static ColumnMode CreateMode(string a, int[] b)
		{
			ColumnMode c = new ColumnMode(0);
			c.ParseModes(a);
			int d = c.GetReadBits();
			bool m = !(d == 0);
			if (!m)
			{
				c.Bits |= b[0];
			}
			else
			{
				m = CountBits(d) <= 1;
				if (!m)
				{
					throw ErrorFactory.w("ConnectionException", "Only one value can be specified. Possible values are ReadAsNull and ReadAsEmpty.");
				}
			}
			int e = c.GetUpdateBits();
			m = !(e == 0);
			if (!m)
			{
				c.Bits |= b[1];
			}
			else
			{
				m = CountBits(e) <= 1;
				if (!m)
				{
					throw ErrorFactory.w("ConnectionException", "Only one value can be specified. Possible values are UpdateToNull, UpdateToEmpty, and IgnoreInUpdate.");
				}
			}
			int f = c.GetInsertBits();
			m = !(f == 0);
			ColumnMode k;
			if (!m)
			{
				c.Bits |= b[2];
			}
			else
			{
				m = CountBits(f) <= 1;
				if (!m)
				{
					throw ErrorFactory.w("ConnectionException", "Only one value can be specified. Possible values are InsertAsNull, InsertAsEmpty, and IgnoreInInsert.");
				}
			}
			k = c;
			return k;
		}

		/// <summary>
		/// Counts set bits by clearing the lowest one each pass: 6 (binary 110) becomes 4, then 0,
		/// giving 2.
		/// </summary>
		private static int CountBits(int a)
		{
			int b = 0;
			bool d = !(a == 0);
			while (d)
			{
				b++;
				a &= a - 1;
				d = !(a == 0);
			}
			int c;
			c = b;
			return c;
		}

		/// <summary>
		/// Pieces from MetadataHelper.v are added in order; the first unknown name throws, leaving
		/// bits from earlier pieces already set on this instance.
		/// </summary>
		public void ParseModes(string a)
		{
			string[] b = MetadataHelper.v(a, true, ',');
			string[] d = b;
			for (int e = 0; e < d.Length; e++)
			{
				string c = d[e];
				this.AddMode(c);
			}
		}

		private void AddMode(string a)
		{
			// Names match case-insensitively because they are upper-cased before lookup; the error
			// message shows the text as given.
			string b = a.ToUpper();
			bool c = modeValues.ContainsKey(b);
			if (!c)
			{
				string e = "ConnectionException";
				string f = "Unknown mode encountered: [{0}]";
				object[] d = new object[] {a};
				throw ErrorFactory.w(e, f, d);
			}
			Bits |= modeValues.Get(b);
		}

		private int GetReadBits()
		{
			int a = Bits >> 16 & 255;
			return a;
		}

		private int GetUpdateBits()
		{
			int a = Bits >> 8 & 255;
			return a;
		}

		private int GetInsertBits()
		{
			int a = Bits & 255;
			return a;
		}
	}
	/// <summary>
	/// Process-wide singleton tracking connections by key; every access to the static map and limit
	/// goes through the one syncRoot lock.
	/// </summary>
	class ConnectionRegistry
	{
		private static TypedHashtable<string, ConnectionBase> connections = new TypedHashtable<string, ConnectionBase>();
		private static object syncRoot = new object();
		private static int maxConnections = 255;
		private static ConnectionRegistry instance = new ConnectionRegistry();
		private ConnectionRegistry()
		{
		}

		public void RemoveConnection(string c)
		{
			bool d = false;
			object e = null;
			try
			{
				// The ref-bool Enter overload records whether the lock was taken, so Exit in
				// finally runs only when it was.
				System.Threading.Monitor.Enter(e = syncRoot, ref d);
				connections.Remove(c);
			}
			finally
			{
				bool f = !d;
				if (!f)
				{
					System.Threading.Monitor.Exit(e);
				}
			}
		}

		public void AddConnection(string c, ConnectionBase d)
		{
			bool e = false;
			object f = null;
			try
			{
				System.Threading.Monitor.Enter(f = syncRoot, ref e);
				// The limit is checked before Set, so once the count reaches maxConnections every
				// further AddConnection throws until entries are removed.
				bool k = connections.GetCount() < maxConnections;
				if (!k)
				{
					string o = "ConnectionException";
					string p = "Too many open connections. You have configured the provider to have no more than {0} connections open at a time. Ensure that connections are closed after use.";
					object[] m = new object[] {maxConnections};
					throw ErrorFactory.w(o, p, m);
				}
				connections.Set(c, d);
			}
			finally
			{
				bool k = !e;
				if (!k)
				{
					System.Threading.Monitor.Exit(f);
				}
			}
		}

		public static ConnectionRegistry GetInstance()
		{
			ConnectionRegistry c = instance;
			return c;
		}

		/// <summary>
		/// Static, so it changes the limit for all callers; lowering it below the current count
		/// removes nothing but makes later additions throw.
		/// </summary>
		public static void SetMaxConnections(int c)
		{
			bool d = false;
			object e = null;
			try
			{
				System.Threading.Monitor.Enter(e = syncRoot, ref d);
				maxConnections = c;
			}
			finally
			{
				bool f = !d;
				if (!f)
				{
					System.Threading.Monitor.Exit(e);
				}
			}
		}
	}
	/// <summary>
	/// Executes updategram sync blocks parsed from the query's element name and returns the total
	/// count as a RowCursor.
	/// </summary>
	sealed class UpdategramCommand : QueryStatement
	{
		/// <summary>
		/// Empty override, so the base StartTimer step does nothing for this command.
		/// </summary>
		protected internal override void StartTimer()
		{
		}

		/// <summary>
		/// Declared without override, so it hides QueryStatement.PostProcess; calls through a
		/// QueryStatement reference still reach the base version.
		/// </summary>
		protected internal IRowSet PostProcess(IRowSet c)
		{
			IRowSet d = c;
			return d;
		}

		protected internal override IRowSet Execute()
		{
			NamedElement c = query.Tq();
			SyncScriptParser d = new SyncScriptParser(c.GetName());
			SqlBuilder e = new SqlBuilder();
			int f = 1;
			SyncBlock[] h = d.GetBlocks();
			// More than one block requires EnableMultipleSyncs, which counts as enabled when
			// unset.
			bool at = h.Length <= 1 || IsMultipleSyncsEnabled();
			if (!at)
			{
				throw ErrorFactory.w("ExecutionException", "Multiple sync blocks were detected but EnableMultipleSyncs was set to false.");
			}
			int m = 0;
			SyncBlock[] ay = h;
			int az = 0;
			at = az < ay.Length;
			while (at)
			{
				SyncBlock o = ay[az];
				// Errors are caught per block: a failing block appends "Sync[n]: message" (n
				// counting from 1) to e and processing moves on; all messages are thrown together
				// after the loop.
				try
				{
					// Blocks with more than one row need the SupportsBatchOperations setting.
					at = o.GetRowCount() <= 1 || ConnectorRegistry.Settings.E(SettingKey.SupportsBatchOperations);
					if (!at)
					{
						throw ErrorFactory.w("ExecutionException", "Batch operations are not supported.");
					}
					bool t = o.GetRowCount() > 1;
					at = !t;
					if (!at)
					{
						// Each SqlBatch runs its change statements one by one with parameters
						// rebuilt from their ColumnValue lists, then its BuildStatement text with
						// no parameters, after which the "#Temp" table named from row x is
						// dropped.
						ResultList<SqlBatch> w = SqlBatch.Split(o);
						int x = 0;
						at = x < w.h();
						while (at)
						{
							SqlBatch y = w.Ru(x);
							string aa = o.GetRow(x).TableName + "#Temp";
							int ac = 0;
							at = ac < y.Changes.h();
							while (at)
							{
								ResultList<ColumnValue> af = y.Changes.Ru(ac);
								// parameters is the command's shared list and is cleared before
								// each statement, so it must be non-null and values never carry
								// over to the next statement.
								parameters.Clear();
								Cursor<ColumnValue> bc = af.B();
								try
								{
									while (bc.MoveNext())
									{
										ColumnValue ai = bc.Current;
										parameters.Add(new QueryParameter(ai.ColumnName, ai.Value));
									}
								}
								finally
								{
									at = bc == null;
									if (!at)
									{
										bc.Dispose();
									}
								}
								string aj = y.Statements.Ru(ac);
								// When RewriteStatements is set, each SQL string is reparsed and
								// rendered with CreateProvider().Wy before it runs.
								at = !ConnectorRegistry.Settings.q(SettingKey.RewriteStatements, false);
								if (!at)
								{
									aj = QueryStatement.CreateProvider().Wy(CacheQuery.h(aj).T());
								}
								ExecuteStatement(aj, parameters);
								ac++;
								at = ac < y.Changes.h();
							}
							parameters.Clear();
							string ao = y.BuildStatement();
							at = !ConnectorRegistry.Settings.q(SettingKey.RewriteStatements, false);
							if (!at)
							{
								ao = QueryStatement.CreateProvider().Wy(CacheQuery.h(ao).T());
							}
							m += this.ExecuteAndDropTable(ao, parameters, aa);
							x++;
							at = x < w.h();
						}
					}
					else
					{
						// A block with no rows takes neither branch and contributes nothing to the
						// count.
						at = !(o.GetRowCount() == 1);
						if (!at)
						{
							SyncStatement ap = o.GetRow(0);
							string aj = ap.BuildSql(false);
							at = !ConnectorRegistry.Settings.q(SettingKey.RewriteStatements, false);
							if (!at)
							{
								aj = QueryStatement.CreateProvider().Wy(CacheQuery.h(aj).T());
							}
							ResultList<ColumnValue> af = ap.Parameters;
							parameters.Clear();
							Cursor<ColumnValue> bc = af.B();
							try
							{
								while (bc.MoveNext())
								{
									ColumnValue ai = bc.Current;
									parameters.Add(new QueryParameter(ai.ColumnName, ai.Value));
								}
							}
							finally
							{
								at = bc == null;
								if (!at)
								{
									bc.Dispose();
								}
							}
							IRowSet aq = ExecuteStatement(aj, parameters);
							// Only a positive GetColumnCount is added to m.
							at = aq.GetColumnCount() <= 0;
							if (!at)
							{
								m += aq.GetColumnCount();
							}
						}
					}
				}
				catch (System.Exception ar)
				{
					at = e.B() <= 0;
					if (!at)
					{
						e.eW(System.Environment.NewLine);
					}
					e.eW("Sync[" + f + "]: " + MetadataHelper.QN(ar));
				}
				f++;
				az++;
				at = az < ay.Length;
			}
			at = e.B() <= 0;
			if (!at)
			{
				string cm = "ExecutionException";
				string ct = "Updategrams error: {0}";
				object[] ch = new object[] {e.ToString()};
				throw ErrorFactory.w(cm, ct, ch);
			}
			// m sums the positive GetColumnCount values of the executed single-row and final batch
			// statements.
			IRowSet @as = new RowCursor(m);
			return @as;
		}

		/// <summary>
		/// Each statement runs through a new filter statement created on the same context with
		/// argument 1.
		/// </summary>
		private IRowSet ExecuteStatement(string c, ResultList<QueryParameter> d)
		{
			QueryStatement e = new CommandFactory().CreateFilter(context, 1, c);
			IRowSet f = e.ExecuteWithParameters(d);
			return f;
		}

		/// <summary>
		/// Returns the statement's positive GetColumnCount, or 0; table e is dropped in finally
		/// unless Hs is true for its name, and a failing drop is ignored so it never replaces the
		/// statement's own exception.
		/// </summary>
		private int ExecuteAndDropTable(string c, ResultList<QueryParameter> d, string e)
		{
			int m = 0;
			try
			{
				IRowSet f = ExecuteStatement(c, d);
				bool o = f.GetColumnCount() <= 0;
				if (!o)
				{
					m = f.GetColumnCount();
				}
			}
			finally
			{
				try
				{
					bool o = MetadataHelper.Hs(e);
					if (!o)
					{
						ExecuteStatement("DROP TABLE " + e, d);
					}
				}
				catch (System.Exception)
				{
				}
			}
			return m;
		}

		/// <summary>
		/// A null or empty EnableMultipleSyncs means enabled; any other value goes to
		/// MetadataHelper.B with default false.
		/// </summary>
		private bool IsMultipleSyncsEnabled()
		{
			string c = context.GetStringSetting("enablemultiplesyncs");
			bool d = true;
			bool e;
			bool f = c == null || !(c.Length > 0);
			if (!f)
			{
				d = MetadataHelper.B(c, false);
			}
			e = d;
			return e;
		}
	}
	/// <summary>
	/// Does nothing and returns an empty RowCursor; StartTimer is emptied and PostProcess hides the
	/// base version as in UpdategramCommand.
	/// </summary>
	sealed class NoOpCommand : QueryStatement
	{
		protected internal override void StartTimer()
		{
		}

		protected internal IRowSet PostProcess(IRowSet c)
		{
			IRowSet d = c;
			return d;
		}

		protected internal override IRowSet Execute()
		{
			IRowSet c = new RowCursor(0);
			return c;
		}
	}
	sealed class ExecuteStatementCommand : QueryStatement
	{
		protected internal override void StartTimer()
		{
		}

		protected internal IRowSet PostProcess(IRowSet c)
		{
			IRowSet d = c;
			return d;
		}

		/// <summary>
		/// Registers an entry keyed with the current DateTimeValue for the duration of replication
		/// and removes it in finally, whether Replicate succeeds or throws.
		/// </summary>
		protected internal override IRowSet Execute()
		{
			string c = EntryRegistry.GetOrCreateEntry(this, DateTimeValue.r());
			IRowSet d;
			try
			{
				CacheReplicator e = new CacheReplicator(context, this, query);
				d = e.Replicate(c);
			}
			finally
			{
				EntryRegistry.RemoveEntry(c);
			}
			return d;
		}
	}
	sealed class FileCleanupCommand : QueryStatement
	{
		protected internal override void StartTimer()
		{
		}

		protected internal IRowSet PostProcess(IRowSet c)
		{
			IRowSet d = c;
			return d;
		}

		/// <summary>
		/// Disables, without removing, the entry named by query.Ty().a(), skipped when Hs is true
		/// for that name; always returns an empty RowCursor.
		/// </summary>
		protected internal override IRowSet Execute()
		{
			Epv c = query.Ty();
			string d = c.a();
			IRowSet e;
			bool f = MetadataHelper.Hs(d);
			if (!f)
			{
				EntryRegistry.SetEnabled(d, false);
			}
			e = new RowCursor(0);
			return e;
		}
	}
	sealed class ClearConnectionsCommand : QueryStatement
	{
		/// <summary>
		/// With the cache enabled it clears the shared TableCaches and gives the schema cache a new
		/// ResultCache; otherwise a positive max-connection value updates ConnectionRegistry's
		/// limit, and zero or less changes nothing.
		/// </summary>
		protected internal override IRowSet Execute()
		{
			CacheStatement c = query.TE();
			CacheManager d = context.GetSchemaCache();
			IRowSet e;
			bool f = !c.IsCacheEnabled();
			if (!f)
			{
				CacheManager.TableCaches.Clear();
				d.TableCache = new ResultCache();
			}
			else
			{
				f = c.GetMaxConnections() <= 0;
				if (!f)
				{
					ConnectionRegistry.SetMaxConnections(c.GetMaxConnections());
				}
			}
			e = new RowCursor(0);
			return e;
		}
	}
	/// <summary>
	/// Items in list order plus a name-to-position index built on demand; Filter, MergeCollection
	/// and ClearIndex set the index to null so the next lookup rebuilds it from current positions.
	/// </summary>
	abstract class NamedCollection<TItem>
	{
		protected internal ResultList<TItem> Items;
		private TypedHashtable<string, int> index;
		/// <summary>
		/// Copies the array's items into a new list in order; the index starts null.
		/// </summary>
		protected internal NamedCollection(TItem[] a)
		{
			Items = new ResultList<TItem>();
			TItem[] c = a;
			int d = 0;
			bool e = d < c.Length;
			while (e)
			{
				TItem b = c[d];
				Items.Add(b);
				d++;
				e = d < c.Length;
			}
		}

		public int CountItems()
		{
			int a = Items.h();
			return a;
		}

		public void Sort()
		{
			Items.U(new System.Comparison<TItem>(this.CompareItems));
		}

		public abstract int CompareItems(TItem p0, TItem p1);

		/// <summary>
		/// Keeps items whose name, after MetadataHelper.Hw, matches the lower-cased b under mode a:
		/// 1 uses StringUtil2.n, 2 StartsWith, 3 EndsWith, 4 Contains; any other mode keeps every
		/// named item, and items with a null name are always dropped.
		/// </summary>
		public void Filter(int a, string b)
		{
			b = b.ToLower();
			ResultList<TItem> c = new ResultList<TItem>();
			Cursor<TItem> m = Items.B();
			bool n;
			try
			{
				while (m.MoveNext())
				{
					TItem d = m.Current;
					string e = this.GetItemName(d);
					n = !(e == null);
					if (n)
					{
						e = MetadataHelper.Hw(e);
						bool f = true;
						int o = a;
						switch (o)
						{
							case 1:
							{
								f = StringUtil2.n(e, b);
								break;
							}
							case 4:
							{
								f = e.Contains(b);
								break;
							}
							case 2:
							{
								f = e.StartsWith(b);
								break;
							}
							case 3:
							{
								f = e.EndsWith(b);
								break;
							}
						}
						n = !f;
						if (!n)
						{
							c.Add(d);
						}
					}
				}
			}
			finally
			{
				n = m == null;
				if (!n)
				{
					m.Dispose();
				}
			}
			Items = c;
			ClearIndex();
		}

		public void AppendCollection(NamedCollection<TItem> a)
		{
			MergeCollection(a, null);
		}

		/// <summary>
		/// With key b, appends only a's item under that key and only if a contains it; with null b,
		/// appends all of a's items.
		/// </summary>
		public void MergeCollection(NamedCollection<TItem> a, string b)
		{
			bool c = b == null;
			if (!c)
			{
				c = !a.ContainsKey(b);
				if (!c)
				{
					Items.Add(a.GetItemByKey(b));
					index = null;
				}
			}
			else
			{
				Items.s(a.Items);
				index = null;
			}
		}

		public void AddItem(TItem a)
		{
			Items.Add(a);
		}

		public virtual string GetColumnNameByIndex(int a, string b)
		{
			throw new MetadataException("ColumnCollection", "Not Implemented.");
		}

		public virtual string GetColumnNameByName(string a, string b)
		{
			throw new MetadataException("ColumnCollection", "Not Implemented.");
		}

		public virtual string[] GetColumnNamesByIndex(int a, string b)
		{
			throw new MetadataException("ColumnCollection", "Not Implemented.");
		}

		public virtual string[] GetColumnNamesByName(string a)
		{
			throw new MetadataException("ColumnCollection", "Not Implemented.");
		}

		/// <summary>
		/// The key is upper-cased, with null treated as the empty string; any exception while
		/// building or reading the index yields false.
		/// </summary>
		public bool ContainsKey(string a)
		{
			try
			{
				BuildIndex();
				string b = a == null ? "" : a.ToUpper();
				bool c = index.ContainsKey(b);
				return c;
			}
			catch (System.Exception)
			{
				bool c = false;
				return c;
			}
		}

		public void ClearIndex()
		{
			index = null;
		}

		public bool IsEmpty()
		{
			bool a = Items == null || !(Items.h() > 0);
			return a;
		}

		public TItem GetItem(int a)
		{
			TItem b;
			// Valid indexes are 0 to count - 1; anything else throws MetadataException.
			bool c = a <= -1 || !(a < Items.h());
			if (!c)
			{
				b = Items.Ru(a);
			}
			else
			{
				throw new MetadataException("Collection", "The index '" + a + "' is out of range.");
			}
			return b;
		}

		protected internal abstract string GetItemName(TItem p0);

		internal ResultList<TItem> GetItems()
		{
			ResultList<TItem> a = Items;
			return a;
		}

		/// <summary>
		/// Same key handling as ContainsKey, but a missing key throws MetadataException naming the
		/// key as given.
		/// </summary>
		protected internal TItem GetItemByKey(string a)
		{
			BuildIndex();
			string b = a == null ? "" : a.ToUpper();
			bool e = !index.ContainsKey(b);
			TItem d;
			if (!e)
			{
				int c = index.Get(b);
				d = Items.Ru(c);
			}
			else
			{
				throw new MetadataException("Collection", "The key '" + a + "' can't be found in the collection");
			}
			return d;
		}

		/// <summary>
		/// Case-insensitive through lower-casing: both null gives 0, only a null gives -1, only b
		/// null gives a positive value from String.CompareTo.
		/// </summary>
		protected internal int CompareKeys(string a, string b)
		{
			a = a == null ? null : a.ToLower();
			b = b == null ? null : b.ToLower();
			bool d = a == null;
			int c;
			if (!d)
			{
				c = a.CompareTo(b);
			}
			else
			{
				d = !(b == null);
				if (!d)
				{
					c = 0;
				}
				else
				{
					c = -1;
				}
			}
			return c;
		}

		/// <summary>
		/// Built only when index is null: each item's upper-cased name maps to its position, and
		/// names for which Hs is true are skipped but still advance the position counter.
		/// </summary>
		private void BuildIndex()
		{
			bool e = !(index == null);
			if (!e)
			{
				index = new TypedHashtable<string, int>();
				int a = -1;
				Cursor<TItem> f = Items.B();
				try
				{
					while (f.MoveNext())
					{
						TItem b = f.Current;
						a++;
						string c = this.GetItemName(b);
						e = MetadataHelper.Hs(c);
						if (!e)
						{
							string d = c.ToUpper();
							index.Set(d, a);
						}
					}
				}
				finally
				{
					e = f == null;
					if (!e)
					{
						f.Dispose();
					}
				}
			}
		}
	}
}
