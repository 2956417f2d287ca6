/*
 * Runs a cache query through either a transaction supplied by the caller or one the statement
 * opens itself. CommandBase.Execute drives the order: ValidateQuery, then PrepareExecution (which
 * creates the transaction), then BuildResult, then ProcessResult. BuildResult takes one of two
 * paths. When Query.i() is an IReferenceGroup, it loads column sets for every table in the query,
 * compiles and rewrites the query, runs it, and wraps the result with a projection rebuilt from
 * the compiled select list. Otherwise the query is sent unchanged. ProcessResult then registers
 * the target table, the query and the result with the connection's BatchRequest.
 */
using System;

namespace QueryEngine
{
	internal class CacheQueryStatement : CommandBase
	{
		/// <summary>
		/// Recreated on every PrepareExecution. Its H and C values are passed to LimitAliases as
		/// the alias length limit and the keep-vowels flag.
		/// </summary>
		private SchemaSettings schema_info_rec;
		/// <summary>
		/// Transaction this statement opened itself because none was supplied. ReleaseResources
		/// calls Savepoint on it and clears it, so the next PrepareExecution opens a fresh one.
		/// </summary>
		private ITransaction cached_con;
		/// <summary>
		/// Caller-supplied transaction. While it is set, PrepareExecution opens nothing and
		/// getCNDataParser returns it instead of cached_con.
		/// </summary>
		private ITransaction connect;
		/// <summary>
		/// Compiled form of Query built by makeInto. BuildProjection reads the select group from
		/// it, not from the rewritten copy that is sent to the database.
		/// </summary>
		private ColumnCheck query;
		/// <summary>
		/// Lowercased table name mapped to that table's columns. It is built once by GetColumnCache
		/// and is not cleared by ReleaseResources, so later executions on the same instance reuse
		/// it.
		/// </summary>
		private AliasMap<string,ColumnSet> primaryKeys;

		public CacheQueryStatement()
		{}

		public void SetExternalCommand(ITransaction transaction)
		{
			this.connect = transaction;
		}

		/// <summary>
		/// Only the statement's own transaction gets Savepoint; an external one is left untouched.
		/// The base call then closes the current result and any prepared command.
		/// </summary>
		public override void ReleaseResources()
		{
			if(this.cached_con != null)
			{
				this.cached_con.Savepoint();
			}
			this.cached_con = null;
			
			base.ReleaseResources();
		}

		protected internal override AliasMap<string,ColumnSet> GetColumnCache()
		{
			// The lookup runs only on the first call. Because the map is assigned only after the
			// whole loop finishes, an exception during a lookup leaves primaryKeys null, and the
			// next call starts over.
			if( this.primaryKeys == null)
			{
				AliasMap<string,ColumnSet> pk = new AliasMap<string,ColumnSet>();
				
				IReferenceList<IQueryClause> table_names = TableNameHelper.q(this.Query.U());
				
				IReferenceEnumerator<IQueryClause> tables = table_names.S();
				try {
					while (tables.MoveNext()) {
						IQueryClause p = tables.Current;
						String myCAT = p.t();
						String mySKEM = p.L();
						String myTABLE = p.a();
						
						// When the clause gives no catalog or schema, the connection's current
						// settings are used, so unqualified tables are looked up where the
						// connection points.
						if( myCAT == null ) {
							myCAT = this.Connection.GetCatalogSetting();
						}
						if( mySKEM == null ) {
							mySKEM = this.Connection.GetSchemaSetting();
						}
						
						ColumnDefinition[] ps = getCNDataParser().GetColumnList(myCAT,mySKEM,myTABLE);
						// Tables with a null or empty column list are left out, so the map can end
						// up empty. makeInto treats an empty map as a schema failure.
						if( ps != null && ps.Length > 0  )
						{
							// The key is the table name in lowercase, and Replace overwrites
							// earlier entries. A table listed twice keeps only the column set from
							// its last occurrence.
							pk.Replace( p.a().ToLower() , new ColumnSet(ps) );
						}
					}
				} finally {
					// The enumerator is disposed even when a column lookup throws.
					if (tables != null) {
						((IDisposable)tables).Dispose();
					}
				}
				this.primaryKeys = pk;
			}
			return this.primaryKeys;
		}

		protected internal override void ValidateQuery()
		{
			base.ValidateQuery();
			
			// AllowCacheQuery is true from the CommandBase constructor, so by default the provider
			// must report capability F, or execution stops here before the query itself is
			// checked.
			if( this.AllowCacheQuery && ! this.Connection.HasCapability(ProviderCapabilityFlags.F))
			{
				throw ErrorFactory.q("CacheQueryStatement" , "The provider does not allow the \"{0}\" operation." , new Object[] { "CACHE QUERY" });
			}
			
			if( this.Query == null )
			{
				throw ErrorFactory.q( "ExecutionException" , "Invalid query [{0}]." , new Object[] { "<NULL>" } );
			}
			
			// A select statement needs Query.U(); both GetColumnCache and ResolveTable read table
			// references from it.
			if( this.Query.F() == StatementKind.Select && this.Query.U() == null)
			{
				throw ErrorFactory.q( "ExecutionException" , "Invalid query [{0}]." , new Object[] { Query.H() } );
			}
		}

		/// <summary>
		/// The base version is not called, so TraceExecution, ApplyRewrites and the TargetTable
		/// refresh do not run for this statement.
		/// </summary>
		protected internal override void PrepareExecution()
		{
			this.schema_info_rec = this.Connection.CreateSchemaSettings( );
			// A transaction is opened only when neither kind exists. Repeated executions reuse
			// cached_con until ReleaseResources clears it.
			if( this.connect == null && this.cached_con == null )
			{
				this.cached_con = (  this.Connection.BeginTransactionWith( true));
				this.cached_con.Rollback();
			}
		}

		protected internal override IResultSet BuildResult()
		{
			if (this.Query.i() is IReferenceGroup) {
				return this.makeInto();
			} else {
				return this.makeRenow();
			}
		}

		protected internal override IResultSet ProcessResult(IResultSet result)
		{
			// This runs for both BuildResult paths. The registered table comes from
			// ResolveTargetTable at this point, not from the TargetTable field.
			result = base.ProcessResult(result);
			BatchRequest batch = this.Connection.GetAttributes();
			batch.n(this.ResolveTargetTable(), this.Query, result);
			return result;
		}

		private IResultSet makeRenow()
		{
			// The plain path passes StatementOptions, while the grouped path in makeInto always
			// passes 1.
			IResultSet result = getCNDataParser().CreateCommandWith(new DbCommandRequest(this.Query, StatementOptions, (string)null, (string)null), this.Arguments, QueryFlags);
			return result;
		}

		private IResultSet makeInto()
		{
			// The column cache must be filled before compiling, because QueryCompiler.U receives
			// primaryKeys.
			GetColumnCache();
			if( this.primaryKeys == null || this.primaryKeys.GetCount() == 0 )
			{
				throw ErrorFactory.q("ExecutionException", "Unable to get schema.", new Object[0]);
			}
			this.query = QueryCompiler.U(this.Query, this.primaryKeys, (CommandBase)null);
			// The rewrites run in a fixed order: functions, then alias limits, then schema
			// qualification. Each one takes the previous step's result. The result's columns come
			// back in the order of the rewritten query, and BuildProjection pairs them by index
			// with the compiled select list.
			ColumnCheck rewritten = RewriteFunctions(this.query, JsonFilter);
			rewritten = LimitAliases(rewritten, this.schema_info_rec.H, this.schema_info_rec.C);
			rewritten = QualifySchema(rewritten, this.Connection.GetSchemaSetting());
			IResultSet result = getCNDataParser().CreateCommandWith(new DbCommandRequest(rewritten, 1, (string)null, (string)null), this.Arguments, QueryFlags);
			ColumnSpec projection = BuildProjection((IReferenceGroup)this.query.U(), result.GetColumns());
			return new IndexedResultSet(result, projection, this.Connection);
		}

		private ColumnSpec BuildProjection(IReferenceGroup group, ColumnDefinition[] columns)
		{
			// The check passes when either side is null or the counts match. Example: three select
			// items and two result columns throws.
			if( ! ( columns == null || group == null || group.vv() == null || columns.Length == group.vv().H() ) )
			{
				throw ErrorFactory.q( "ExecutionException" , "Invalid query [{0}]." , new Object[] { this.Query.H() } );
			}

			// The new group receives the source group's k() list and an empty column list. The
			// loop below fills that list with one node for each select item, in the same order.
			IReferenceGroup projected = new IReferenceGroup((IConnectionHelper)null);
			projected.H(group.k());
			projected.vD(new IReferenceList<INode>());
			IReferenceList<INode> source_columns = group.vv();
			IReferenceList<INode> target_columns = projected.vv();

			int count = group.vv().H();
			for (int i = 0; i < count; i++)
			{
				ColumnDefinition info = columns[i];
				INode column = source_columns.r(i);
				if (column is ColumnExpr)
				{
					// Plain columns keep their name and S() value, but their table clause is
					// rebuilt. The name from group.t(table.a()) is used as both the name and the
					// alias, and the catalog and schema are kept.
					IQueryClause table = column.vl();
					IQueryClause resolved = table;
					if (table != null)
					{
						string alias = group.t(table.a());
						resolved = new IQueryClause(table.t(), table.L(), alias, alias);
					}
					column = new ColumnExpr(resolved, column.C(), column.S());
				}
				else if (column is IFunctionColumn || column is IExpressionColumn)
				{
					// The database has already computed functions and expressions, so they become
					// plain columns named from the result metadata at the same index.
					column = new ColumnExpr((IQueryClause)null, info.H(), info.Pc());
				}
				else if (column is WrappedExpr)
				{
					column = new ColumnExpr(info.Pc());
				}
				else if (column is IGroupTerm)
				{
					// TryCreateQuery returns true for any function not in JSON_FUNCTIONS. Example:
					// COUNT(x) is replaced by a plain column, while JSON_SUM(t.c) keeps its term
					// and has only its first argument requalified like a plain column.
					if (JsonFilter.TryCreateQuery(null, (IGroupTerm)column))
					{
						column = new ColumnExpr((IQueryClause)null, info.H(), info.Pc());
					}
					else
					{
						IReferenceList<ITerm> args = ((IGroupTerm)column).o();
						if (args.H() > 0)
						{
							// The first argument must be a ColumnExpr; otherwise this cast throws
							// InvalidCastException.
							ColumnExpr first = (ColumnExpr)args.r(0);
							string catalog = null;
							string schema = null;
							string table_name = null;
							IQueryClause owner = first.vl();
							if (owner != null)
							{
								catalog = owner.t();
								schema = owner.L();
								table_name = group.t(owner.a());
							}
							args.e(0, new ColumnExpr(new IQueryClause(catalog, schema, table_name), first.C(), ((INode)first).S()));
						}
					}
				}
				target_columns.Add(column);
			}

			// The binder is created only when the first JSON term is reached. Its map is populated
			// from the finished projected group, so it sees the requalified arguments.
			QueryColumnBinder binder = null;
			count = target_columns.H();
			for (int i = 0; i < count; i++)
			{
				ColumnDefinition info = columns[i];
				INode column = target_columns.r(i);
				if (column is IGroupTerm)
				{
					if (binder == null)
					{
						JsonColumnMap map = new JsonColumnMap(this.Connection);
						map.Populate(projected);
						binder = new QueryColumnBinder(this.Connection, map, null, null, null, null);
						binder.VisitSource(projected);
					}
					binder.VisitCommand(column);
				}
				else
				{
					// Every column except the JSON terms gets a descriptor built from result
					// column i. This relies on the one-to-one count checked at the start.
					column.M(new ColumnDesc(ColumnInfo2.l(info.e(), info.d(), info.Pb(), column.C(), column.S(), info)));
				}
			}
			return projected;
		}

		private ITransaction getCNDataParser()
		{
			ITransaction transaction = this.connect == null ? this.cached_con : this.connect;
			return transaction;
		}

		private static ColumnCheck RewriteFunctions(ColumnCheck query, IQueryProvider provider)
		{
			query = (ColumnCheck)query.vg();
			FunctionRewriter rewriter = new FunctionRewriter(provider, query, false);
			rewriter.U(query);
			return query;
		}

		/// <summary>
		/// The rewrite runs only when a positive limit is set or vowels should be stripped.
		/// Example: maxLength 0 with keepVowels true returns the query as given.
		/// </summary>
		private static ColumnCheck LimitAliases(ColumnCheck query, int maxLength, bool keepVowels)
		{
			if (maxLength > 0 || !keepVowels)
			{
				query = (ColumnCheck)query.vg();
				ColumnAliasResolver resolver = new ColumnAliasResolver();
				resolver.SetMaxLength(maxLength);
				resolver.SetStripVowels(!keepVowels);
				resolver.U(query);
			}
			return query;
		}

		private static ColumnCheck QualifySchema(ColumnCheck query, string schema)
		{
			if (!StringHelper.Ev(schema))
			{
				query = (ColumnCheck)query.vg();
				SchemaRewriter rewriter = new SchemaRewriter();
				rewriter.U(7);
				rewriter.k(null);
				rewriter.p(schema);
				rewriter.U(query);
			}
			return query;
		}
		
		/// <summary>
		/// This one shared instance serves as the function provider for RewriteFunctions and as the
		/// JSON test in BuildProjection.
		/// </summary>
		internal static readonly IQueryProvider JsonFilter = new JsonFunctionMatcher();

        /// <summary>
        /// Both JsonFunctionMatcher and JsonColumnMap compare names against this list with
        /// StringHelper.mK, so any change here affects both.
        /// </summary>
        private static readonly string[] JSON_FUNCTIONS = new string[] { "JSON_EXTRACT", "JSON_AVG", "JSON_COUNT", "JSON_MAX", "JSON_MIN", "JSON_SUM" };
		
		private sealed class JsonFunctionMatcher : IQueryProvider {
			public IValueConverter CreateQuery(IGroupTerm term) {
				IValueConverter converter = null;
				return converter;
			}
			
			public IValueConverter CreateQueryFor(string name, int index) {
				return null;
			}
			
			public void ReleaseQuery(IValueConverter converter) {
			}
			
			/// <summary>
			/// Returns false at the first match and true when nothing matches. Example: JSON_MAX
			/// gives false, and SUM gives true.
			/// </summary>
			public bool TryCreateQuery(string name, IGroupTerm term) {
				for (int i = 0; i < JSON_FUNCTIONS.Length; i++) {
					if (StringHelper.mK(term.C(), JSON_FUNCTIONS[i])) {
						return false;
					}
				}
				return true;
			}
		}
		
		/// <summary>
		/// Maps a projected column alias to the invocation for its JSON function. QueryColumnBinder
		/// resolves JSON terms through it.
		/// </summary>
		internal sealed class JsonColumnMap : IObjectLookup {
			private ConnectionBase connection;
			private AliasMap<string, IValueProvider> projColToDescMap;
			
			public JsonColumnMap(ConnectionBase connection) {
				this.connection = connection;
				this.projColToDescMap = new AliasMap<string, IValueProvider>();
			}
			
			public void Populate(IReferenceGroup group) {
				// Clearing first makes Populate a full rebuild. The key is StringHelper.EY applied
				// to the term's S(), and a later term with the same key replaces an earlier one.
				projColToDescMap.Clear();
				
				IReferenceList<INode> proj_columns = group.vv();
				int count = proj_columns.H();
				for(int i = 0 ; i < count ; i++)
				{
					if(proj_columns.r(i) is IGroupTerm)
					{
						IGroupTerm ct_col = (IGroupTerm) proj_columns.r(i);
						
						String ct_name = ct_col.C();
						for (int j = 0; j < JSON_FUNCTIONS.Length; j++) {
							if (StringHelper.mK(ct_name, JSON_FUNCTIONS[j])) {
								String proj_name = StringHelper.EY(ct_col.S());

								FunctionInvocation invocation = ProjectionBuilder.CreateInvocation(FunctionInvocation.Create(this.connection, group, ct_col, group.vT(), null, null), ct_col, null);
								projColToDescMap.Replace(proj_name, invocation);
							}
						}
					}
				}
			}
			
			public IValueProvider FindObject(String alias) {
				// The alias goes through the same EY transform as the keys in Populate, so the two
				// forms match. A missing key yields null.
				String ex_alias = StringHelper.EY(alias);

				if(projColToDescMap.ContainsKey(ex_alias)) {
					return projColToDescMap.Get(ex_alias);
				}
				else {
					return null;
				}
			}
			
			public CacheEntry2 FindObjectType(String alias) {
				CacheEntry2 c = null;
				return c;
			}
		}
	}
}
