/*
 * Base for all statements. It holds the connection, query, arguments, options and current result,
 * and runs the shared execution pipeline. Execute logs at verbosity 2 and above. Unless a prepared
 * command exists, it then runs ValidateQuery, BeforeExecute and PrepareExecution. After that come
 * InitializeTransaction, the subclass's BuildResult and ProcessResult, and every error leaves as a
 * ConnectionException. Prepare runs the same three setup steps to keep a reusable command, and
 * ReleaseResources closes whatever either one left open. The default PrepareExecution traces the
 * query and applies rewrites, refreshing TargetTable when anything changed.
 */
using System;

namespace QueryEngine
{
	/// <summary>
	/// Abstract base class for all statement implementations.
	/// </summary>
	internal abstract class CommandBase : IColumnInfo
	{
		/// <summary>
		/// Must be set through SetConnection before Execute, Prepare or ApplyRewrites, all of which
		/// dereference it directly.
		/// </summary>
		protected internal ConnectionBase Connection;
		protected internal IErrorLogger Session;
		/// <summary>
		/// A zero value is one of the conditions for the automatic MaxRows limit in ApplyRewrites.
		/// It is also passed to TraceExecution's check and to the tracing call in Execute.
		/// </summary>
		protected internal int QueryFlags;
		/// <summary>
		/// ReplaceQuery swaps this during dialect conversion, so code must read it after
		/// PrepareExecution rather than keep an earlier reference.
		/// </summary>
		protected internal ColumnCheck Query;
		/// <summary>
		/// Passed to ResolveTable as its options argument; a value of 1 selects the branch that
		/// applies y() to the table.
		/// </summary>
		protected internal int StatementOptions;
		protected internal bool IsActive;
		protected internal IResultSet CurrentResult;
		protected internal IQueryClause TargetTable;
		protected internal AliasMap<string,ColumnSet> ColumnCache;
		/// <summary>
		/// A mechanism for reusing prepared query statement.
		/// </summary>
		protected internal DbCommandRequest PreparedCommand;
		protected internal bool AllowCacheQuery;
		/// <summary>
		/// True only while Prepare runs. TraceExecution checks it and does not trace during that
		/// time.
		/// </summary>
		private bool executingQuery;
		private IRecordLookup parser = null;
		private AliasMap<string,Object> prefs;
		private String description;
	
		private IQueryResolver dateHandler = null;

		private ConnectionBase.ConnectionOptions connectionProperties;

		private string[] dropMemoryTableColumns;

		/// <summary>
		/// Volatile, so a write from another thread is seen here. Each Execute resets it to false.
		/// </summary>
		internal volatile bool IsCancelled;

		public long StartTicks;

		/// <summary>
		/// Returning null makes Execute throw, reporting Query.F() as unsupported.
		/// </summary>
		protected internal abstract IResultSet BuildResult();

		protected internal ParameterList Arguments = new ParameterList();
		protected internal int DefaultFetchSize = 6;
		protected internal bool AutoCommit = true;
	
		/// <summary>
		/// Create a new statement.
		/// </summary>
		protected internal CommandBase() 
		{
			QueryFlags = 0;
			AllowCacheQuery = true; 
		}

		public virtual IResultSet Execute(ParameterList arguments)
		{
			// The logger and options are refreshed on every call, and InitializeTransaction reads
			// connectionProperties. Execute must therefore run before InitializeTransaction is
			// used.
			this.Session = this.Connection.CreateLogger();

			this.connectionProperties = this.Connection.GetOptions2();

			this.Arguments = arguments;
			this.IsCancelled = false;
			long localStartTime = 0L;
			// Timing is measured only at verbosity 2 or above; otherwise 0 is kept as the start
			// time.
			if( this.Connection.GetVerbosity() >= 2 )
			{   localStartTime = Clock.F();
			    this.Connection.LogErrorText(MessageFormatter.y("Executing query: [{0}].", new Object[] { this.Query.H() }), 2 );
				if( this.Arguments != null && this.Arguments.H() > 0 )
				{
					TextBuilder p = new TextBuilder();
					for( int i = 0 ; i < this.Arguments.H() ; i++ )
					{
						QueryParameter2 n = this.Arguments.r(i);

						if(i>0) p.Ys(", ");

						// An entry whose e() is null is shown by its index, and a null a() is
						// shown as null. Example: "0 = 5, id = null".
						p.Ys(n.e() == null ? i.ToString() : n.e() );
						p.Ys(" = ");
						p.Ys(n.a() == null ? "null" : n.a() );
					}
					this.Connection.LogErrorText(MessageFormatter.y("Parameter: {0}", new Object[] { p.ToString() }), 2);
				}
			}
			
			try
			{
				// A prepared statement already went through validation and preparation in Prepare,
				// so those steps are skipped here.
				if( this.PreparedCommand == null )
				{
					ValidateQuery();
					BeforeExecute();
					PrepareExecution();
				}

				// This runs on every execution, including prepared ones, and restarts StartTicks.
				InitializeTransaction();
				
				IResultSet  query_stmt = BuildResult();
				if( query_stmt == null )
				{
					throw ErrorFactory.q( "ExecuteException" , "The query cannot be executed: {0} is not supported." , new Object[] { Query.F() } );
				}
				
				try
				{
					this.CurrentResult = ProcessResult( query_stmt );
				}
				catch( Exception )
				{
					if( query_stmt != null )
					{
						try
						{
							query_stmt.Close();
						}
						catch( Exception )
						{}
					}
					throw;
				}
				
				if( ! ( query_stmt is IBitSet && ((IBitSet) query_stmt).Reset() ) )
				{
					
					if( this.Connection.GetVerbosity() >= 2 )
					{
						ConnectionHelper.r( this.Connection, this.Query , this.QueryFlags , -1L , localStartTime);
					}
				}
				
				return this.CurrentResult;
			}
			catch( Exception  e2 )
			{
				String q = ( this.Query == null ) ? "<NULL>" : this.Query.H();
				this.Connection.LogErrorText("Query Failed: [" + q + "]. Error: " + CryptoException.e(e2), 0);
				
				this.Connection.LogErrorException(e2, 0);
				if( e2 is ConnectionException )
				{
					throw;
				}
				throw new ConnectionException("EvdeFenStatement" , CryptoException.e( e2 ) , e2);
			}
		}

		public virtual IResultSet Prepare()
		{
			executingQuery = true;
			try
			{
				ITransaction cnn = CreateCommand();
				IResultSet query_stmt = null;
				// Clearing first means that if the AllowPreparedStatement check via
				// StringHelper.mg fails, or no command is created, Execute later runs the full
				// setup.
				this.PreparedCommand = null;

				if( StringHelper.mg( Connection.ResolveConnection("AllowPreparedStatement") , false )  )
				{
					ValidateQuery();
					BeforeExecute();
					PrepareExecution();

					DbCommandRequest xxx = new DbCommandRequest(this.Query, StatementOptions, (string)null, (string)null);
					query_stmt = cnn.CreateCommand(
						xxx
						);
					if( query_stmt != null ) 
					{
						// The request keeps the created result through M. ReleaseResources later
						// reads it back with o() to close it.
						this.PreparedCommand = xxx;
						this.PreparedCommand.M(query_stmt);
					}
				}

				return query_stmt;
			}
			finally
			{
				// Reset even when preparation throws, so tracing resumes afterwards.
				executingQuery = false;
			}
		}

		public ConnectionBase GetConnection()
		{
			ConnectionBase current = Connection; 
			return current;
		}

		public void SetConnection(ConnectionBase connection)
		{
			this.Connection = connection;
		}

		public ColumnCheck GetSourceColumn()
		{
			ColumnCheck current = Query; 
			return current;
		}

		public virtual void SetQuery(ColumnCheck query)
		{
			this.Query = query;
		}

		public int GetPosition()
		{
			int current = StatementOptions;
			return current;
		}

		public void SetOptions(int options)
		{
			StatementOptions = options;
		}

		public int GetSize()
		{
			int current = QueryFlags;
			return current;
		}

		public void SetQueryFlags(int flags)
		{
			QueryFlags = flags;
		}
		
		/// <summary>
		/// Returns the parameters for this statement.
		/// </summary>
		public ParameterList GetColumnType()
		{
			ParameterList current = Arguments; 
			return current;
    	}
		/// <summary>
		/// Sets the parameters for this prepared statement.
		/// </summary>
		public void BindArguments(ParameterList arguments)
		{
			if(arguments != null) {
				IReferenceEnumerator<QueryParameter2> d = arguments.S();
				try {
					while(d.MoveNext()) {
						QueryParameter2 z = d.Current;

						// Only DateTime values of parameters whose t() is 5 or 6 are replaced by
						// text. A UTC value is first converted to local time, and the text uses
						// the default DateTime.ToString format of the current culture.
						if((z.t() == 6 || z.t() == 5) && z.a() is System.DateTime) {
							try {
								System.DateTime dt = (System.DateTime)z.a();
								String str = "";

								if(dt.Kind == System.DateTimeKind.Utc) {
									str = dt.ToLocalTime().ToString();
								} else {
									str = dt.ToString();
								}
								z.C(str);
							} catch(Exception e) {
								throw new ConnectionException("Error", 
									              ErrorFactory.y("Error parsing date value in parameter [{0]}]" , new Object[] { z.e() } ) , e);
							}
						}
					}
				} finally {
					if(d != null) {
						((IDisposable)d).Dispose();
					}
				}
			}
			this.Arguments = arguments;
		}

		public void SetAutoCommit(bool autoCommit)
		{
			AutoCommit = autoCommit;
		}

		public virtual void ReleaseResources()	
		{
			// An exception from closing the current result propagates. Errors from closing the
			// prepared command are swallowed.
			if( this.CurrentResult != null )
			{
				this.CurrentResult.Close();
				this.CurrentResult = null;
			}

			if( PreparedCommand != null )
			{
				IResultSet  query_stmt = PreparedCommand.o();
				if( query_stmt != null )
				{
					try
					{
						 query_stmt.Close();
					}catch( Exception )
					{}
				}
			}
			PreparedCommand = null;
		
			if( prefs != null )
			{
				prefs = null;
			}
		}

		public virtual void RefreshTargetTable()
		{
			this.TargetTable = this.ResolveTargetTable();
		}

		/// <summary>
		/// Gets the value of the Preference query.
		/// </summary>
		public object GetParameter(String name)
		{
			object value_of = null;
			// Returns null when StringHelper.Ev rejects the name or no preferences exist. The name
			// is lowercased before lookup, so stored keys must be lowercase.
			if( ! StringHelper.Ev( name ) && this.prefs != null )
			{
				String q = name.ToLower();
				if( this.prefs.ContainsKey( q ) )
				{
					value_of =  this.prefs.Get( q );
				}
			}
			return value_of;
		}

		public virtual int GetFetchSize()
		{
			int current = this.DefaultFetchSize;
			return current;
		}

		public void SetExecutionTag(string tag)
		{
			description = tag;
		}

		public string GetExecutionTag()
		{
			string current = description;
			return current;
		}

		public ITransaction CreateCommand()
		{
			ITransaction database = Connection.GetMetadataDatabase();
			return database;
		}

		internal IRecordLookup CreateExecutor()
		{
			// The type comes from the RecordParserType setting and needs a public parameterless
			// constructor. If the setting is null, null is returned and the next call tries again.
			if( this.parser == null)
			{
				object d_cls = this.Connection.G(SettingKey.RecordParserType);
				if( d_cls != null )
				{
					this.parser = (IRecordLookup) Activator.CreateInstance( (Type)d_cls  );
				}
			}
			return this.parser;
		}

		internal IQueryResolver GetProviderHelper()
		{
			if( this.dateHandler == null)
			{
				// Created once per statement and reused afterwards.
				this.dateHandler = new QueryResolver( this.Connection );
			}
			return this.dateHandler;
		}

		/// <summary>
		/// Identifies the primary table of the query.
		/// </summary>
		public static IQueryClause ResolveTable( ConnectionBase connection, ColumnCheck query , int options )
		{

			IQueryClause primary_schema;
			if( query.U() == null )
			{
				primary_schema = new IQueryClause("");
			}
			else if( connection.IsOffline() )
			{
				if( query.U() != null )
				{
					primary_schema = query.U().vK();
				}
				else
				{
					primary_schema = new IQueryClause("");
				}
			}
			else if( options == 1 || query.rq() != null )
			{
				primary_schema = query.U().vK();
				if( primary_schema != null ) primary_schema = primary_schema.y();

			}
			else if( query.ra() != null )
			{
				primary_schema = query.U().vK();
			}
			else
			{
				primary_schema = new IQueryClause("");
			}
			return primary_schema;
		}

        protected internal static SqlDialect2 CreateProvider()
		{
			// A null setting selects "Sqlite", and an IConnectionHelper goes to SqlDialect2.i.
			// Anything else is cast to string, so another type throws, and that exception is
			// wrapped as a ConnectionException.
			try
			{
				object protocol_name = ConfigurationLookup.Converters.q(SettingKey.SqlDialect);
				
				if( null == protocol_name )
				{
					return SqlDialect2.o("Sqlite");
				}
				else if( protocol_name is IConnectionHelper )
				{
					return SqlDialect2.i(protocol_name as IConnectionHelper);
				}
				else
				{
					return SqlDialect2.o((String)protocol_name );
				}
			}
			catch( Exception  e)
			{
				throw new ConnectionException( "" , CryptoException.e( e) , e);
			}
		}

		protected internal virtual void InitializeTransaction()
		{
			this.StartTicks = Clock.F();
			// ProviderInfo.S is called unless V is set and true.
			if( ! this.connectionProperties.V.HasValue || ! this.connectionProperties.V.Value )
			{
				ProviderInfo info = ProviderDefaults.GetProviderInfo();
				if( info != null )
				{
					info.S(this.Connection);
				}
			}
		}

		protected internal virtual IResultSet ProcessResult(IResultSet result)
		{
			IResultSet processed = result;
			return processed;
		}

		/// <summary>
		/// Tracing happens before rewrites, so the trace shows the query as received. TargetTable
		/// is recomputed only when a rewrite reported a change.
		/// </summary>
		protected internal virtual void PrepareExecution()
		{
			TraceExecution();
			if( ApplyRewrites() )
			{
				this.TargetTable = this.ResolveTargetTable();
			}
		}

		protected internal virtual void BeforeExecute()
		{
		}

		protected internal virtual void ValidateQuery()
		{
		}
		
		public virtual bool ApplyRewrites()
		{
			// Changes from each step are OR-ed together, so one changing step is enough for the
			// method to return true.
			bool is_modified = false;
			
			if( ! this.Connection.IsOffline() && this.Query.U() != null )
			{
				// The query manager comes from the connection setting, or a new one is made.
				// Either way it is bound to the connection before use.
				QueryManager query_manager = QueryManager.t( ( QueryManager ) Connection.G(SettingKey.QueryManagerInstance) );
				if( query_manager == null)
				{
					query_manager = new QueryManager();
				}
				query_manager.n( this.Connection );
				is_modified |= query_manager.U( this.Query );
				if( this.Connection.GetBoolSetting(SettingKey.UseQueryParser , false) )
				{
					QueryParser q_parser= new QueryParser( this.Connection );
					is_modified |= q_parser.U( this.Query );
				}
				if( this.Connection.GetBoolSetting(SettingKey.ConvertSqlDialect , false) )
				{
					// Dialect conversion replaces the whole Query, and ReplaceQuery traces it
					// again. That is why the result counts as modified without a further check.
					String sql = CreateProvider().Qv(Query.U());
					ReplaceQuery( ColumnCheck.n( sql ) );
					is_modified = true;
				}
				// U() is checked again because the converted query replaced the old one.
				if( this.Query.U() != null )
				{
					is_modified |= this.EvaluatePreCondition();
				}
			}
			
			// A MaxRows value of -1, the default, adds no limit. Example: with MaxRows 100, zero
			// flags, and a select with no positive limit that GroupByAnalyzer accepts, the limit
			// clause receives the integer literal "100".
			int user_defined_max_row = StringHelper.S(this.Connection.ResolveConnection("MaxRows") , -1);
	
			if(	   this.QueryFlags == 0
				&& ! this.Query.q()
				&& ! this.Connection.IsBulkOperationEnabled("limit")
				&& ! this.Connection.IsOffline()
				&& this.Query.F() == StatementKind.Select
				&& ! ( user_defined_max_row < 0 ))
			{
				ColumnDef limit_clause = this.Query.i();
				// A positive limit already in the query is kept, and no row limit is added.
				if( limit_clause.d() > 0 )
				{
					return is_modified;
				}

				GroupByAnalyzer groupByHandler = new GroupByAnalyzer();
				groupByHandler.U( this.Query );
				if( ! groupByHandler.B() )
				{
					return is_modified;
				}
				
				limit_clause = this.Query.i();
				
				limit_clause.n(new ParameterMarker( LiteralKind.Integer , user_defined_max_row + ""));

				is_modified = true;
			}

			return is_modified;
		}

		public virtual void AttachToConnection(ColumnCheck query)
		{
			ColumnCheck.i(query, this.Connection);
		}

        public void TraceExecution()
        {
            // No trace is written during Prepare, or when QueryFlagHelper.j accepts the flags.
            if( ! executingQuery && ! QueryFlagHelper.j(this.QueryFlags) )
            {
                ConnectionHelper.W(this.Query, this.Arguments, ConfigurationLookup.Converters.o(SettingKey.TraceOptions, CacheEntry2.P));
            }
        }

        protected internal IQueryClause ResolveTargetTable()
		{
			IQueryClause schema = ResolveTable( this.Connection , this.Query , this.StatementOptions );
			return schema;
		}
		
		protected internal virtual AliasMap<string,ColumnSet> GetColumnCache()
		{
			// Filled once from Query.U(), and only after TargetTable is set. Until then the
			// current value is returned, possibly null.
			if( ColumnCache == null && this.TargetTable != null )
			{
				IReferenceList<IReferenceCondition> pp = null;
				IReferenceList<IQueryClause> l2 = null;
				if( this.Query.i() != null )
				{
					pp = this.Query.i().Pu();
					if( this.Query.i() is IReferenceGroup )
					{
						l2 = (( IReferenceGroup ) this.Query.i()).k();
					}
				}
				
				ColumnCache = this.Connection.GetResultSetMap( this.Query.U() );
			}
			return ColumnCache;
		}
		
		protected internal void ReplaceQuery( ColumnCheck query)
		{
			this.Query = query;
			TraceExecution();
		}
		
		protected internal static void CheckReadOnlyColumn( ConnectionBase connection, INode column, ColumnSet columns)
		{
			bool override_check = connection.HasOption("allowreadonlycolumnsinupdate", false);
			
			// Throws only when the columns both know the column (x) and mark it (Wf), and the
			// allowreadonlycolumnsinupdate option is off.
			bool is_read_only = columns.x(column.C()) && columns.Wf(column.C());
			
			if( is_read_only && ! override_check )
			{
				throw ErrorFactory.q( "ReadOnlyException" , "Column [{0}] could not be updated. This column is read-only." , new Object[] { column.C() } );
			}
		}
		
		protected internal bool EvaluatePreCondition()
		{
			PreEvaluator objPreEvalRel = new PreEvaluator(GetConnection());
			try
			{
				return objPreEvalRel.U( this.Query );
			}
			catch( Exception  e)
			{
				// Any evaluator error is wrapped with the code "preEvaluate", so it reaches
				// Execute as a ConnectionException.
				throw new ConnectionException("preEvaluate" , StringHelper.Cd( e ) , e);
			}
		}
		
		protected internal bool IsMemoryTable( String table_name)
		{
			// The DropMemoryTables setting is read once and cached for later calls.
			if( this.dropMemoryTableColumns == null )
			{
				this.dropMemoryTableColumns = Connection.d( SettingKey.DropMemoryTables );
			}
			
			// With an empty list, only the name DROP_MEMORY_TABLE matches through mK. Otherwise
			// the name must give an mO position above -1 in the list.
			if( this.dropMemoryTableColumns.Length == 0 && 
					StringHelper.mK("DROP_MEMORY_TABLE" , table_name ) )
			{
				return true;
			}
			
			return ( StringHelper.mO(this.dropMemoryTableColumns , table_name) > - 1 );
		}
	}
}
