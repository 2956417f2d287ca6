/*
 * Sits in front of an inner BaseProvider and decides, for each query, whether to send it straight
 * to that source or to decompose it and execute it locally. ExecuteQuery is the main path.
 * Pass-through connections go to the inner source, as do statements that are not SELECT and trees
 * an inner exec model accepts; among those, UPDATEs that carry a field list are rebuilt by
 * ExecuteUpdate. Other SELECTs are evaluated by a scope provider, and the resulting CacheDecision
 * chooses bypass, partial or full decomposition through a Resolver. Metadata and transaction calls
 * forward to the inner source through overridable helpers. Static trace state is shared by all
 * instances and guarded by locking TraceStack.
 */
using System;

using QueryEngine;


namespace QueryEngine
{
	internal class ExecModel: ExecModelBase, BaseProvider {
		#region Constructor
		/// <summary>
		/// Passes the shared ExecSettings.Default instance, which InitializePaging then writes its
		/// row limit into.
		/// </summary>
		public ExecModel(AdapterOptions cDatabase, BaseProvider dataSource): this(
			cDatabase,
			dataSource,
			ExecSettings.Default) {}
		#endregion

		#region Construction/Initialization
		/// <summary>
		/// The explicit cast throws InvalidCastException if the options object does not implement
		/// IConnectionSettings.
		/// </summary>
		public ExecModel(AdapterOptions cDatabase, BaseProvider dataSource, ExecSettings settings) {
			this.m_Connection = (IConnectionSettings)cDatabase;
			this.m_DataAccess = dataSource;

			AssertHelper.Assert(
				this.m_DataAccess != null,
				"You should pass data source instance to ExecModel c-tor");

			// Passing this would make every forwarding method, such as ConnectSource, call itself
			// without end.
			AssertHelper.Assert (
				this.m_DataAccess != this,
				"When class is inherited, you cannot use 'this' instance as argument value in c-tor. You should override ExecModel methods instead.");

			// When the inner source is itself an exec model, ModelSupportsQuery lets it take
			// CreateCursor and ExecuteQuery work for every tree that is not a WrappedQuery.
			this.m_bExtension = this.m_DataAccess is ExecModelBase;
			this.InitializeDefaultOperators();

			// Settings must be assigned before InitializePaging, which calls SetMaxRows on them;
			// in the other order that call would hit a null field.
			this.m_Settings = settings;
			this.InitializePaging();
		}
		#endregion
  
		#region ExecModelBase Members
		public IConnectionSettings GetConnection() {
			IConnectionSettings cDatabase = this.m_Connection;
			return (cDatabase);
		}

		public IMappingSource EvaluateQuery(SessionContext someContext) {
			// Prefers the inner source as scope provider when it implements IScopeProvider,
			// otherwise takes the one supplied by the connection.
			IScopeProvider cDatabase = this.m_DataAccess is IScopeProvider ? (IScopeProvider)this.m_DataAccess : this.GetConnection().KV();

			// The start time is used only for the trace line below.
			long timeBegin = Clock.O();

			IMappingSource result = cDatabase.ResolveLeft(someContext);

			if(ExecModel.TraceEnabled) {
				CacheDecision state = result.GetKind();
				String timeInfo = String.Format(" (evaluated in {0} msec)", Clock.O() - timeBegin);
				Console.Out.WriteLine("Evaluation result -> " + state + timeInfo);
			}

			return (result);
		}

		public ExecSettings GetSettings()
		{
			ExecSettings result = this.m_Settings;
			return (result);
		}

		public BaseProvider GetExecutor() {
			BaseProvider element = this.GetConnection().He();
			return (element);
		}

		/// <summary>
		/// A non-null columnMap becomes the request's options, which makes HasOptions true and
		/// makes ExecuteQuery skip query evaluation for that request.
		/// </summary>
		public ExecRequest CreateExecRequest(ConnectionHandle s, SqlText n, FilterWalker columnMap) {
			ExecRequest context = new WrappedRequest(s, new SessionContext(n, 1), columnMap);
			return (context);
		}

		public virtual IChildQuery CreateCursor(IQueryNode parseTree, QueryField field, ExecMode sContext) {
			// Delegates to the inner exec model when there is one and the tree is not a
			// WrappedQuery; otherwise builds a local cursor.
			IChildQuery result = this.ModelSupportsQuery(parseTree) ? ((ExecModelBase)this.m_DataAccess).CreateCursor(parseTree, field, sContext) : CreateDefaultCursor(parseTree, field, sContext);
			return (result);
		}

		/// <summary>
		/// Writes nothing when the connection has no log sink.
		/// </summary>
		public void LogQuery(ConnectionHandle request) {
			IConnectionSettings cDatabase = this.GetConnection();
			ILogSink logSink = ((AdapterOptions)cDatabase).HQ();

			if(logSink != null)
			{
				// Falls back to the tree's ToString when the session has no query text.
				String qText = request.GetQuery().GetSession().g();
				if(qText == null)
				{
					qText = request.GetQuery().GetSession().B().ToString();
				}

				String connectionType = cDatabase.Hb("_userconnection");
				String qInfo = LogFormat.k("Executing query: [{0}]", new Object[] { qText });

				// The four details fill placeholders {0} to {3} in order, so a connection property
				// value conn gives "[conn|Q-Id]\t[EXEC|Normlz] Executing query: [...]".
				String[] details = new String[4];
				details[0] = connectionType;
				details[1] = qInfo;
				details[2] = "EXEC";
				details[3] = "Normlz";

				logSink.LogListDetail(
					3, 
					"", 
					"[{0}|Q-Id]\t[{2}|{3}] {1}",
					details,
					"EXEC",
					"Normlz");
			}
		}
		#endregion

		#region Pagination
		/// <summary>
		/// Derives the row limit from connection settings. "Fixed" uses five times PageCount,
		/// "ConnectionString" uses five times the PageSize property, and any other strategy uses
		/// the SQLEngineCacheSize property as it is. Only the first two strategies throw on a
		/// non-positive result. SetMaxRows ignores values outside 1 to 149999, so a missing engine
		/// cache size leaves the current limit unchanged.
		/// </summary>
		private void InitializePaging()
		{
			const String DEFAULT_PAGING_STRATEGY = "Other";

			String sPagingStrategy = DEFAULT_PAGING_STRATEGY;
			sPagingStrategy = this.m_Connection.GA(SettingKey.PagingStrategy, sPagingStrategy);

			const int CACHE_SIZE_DEFAULT = -1;

			bool isValidCacheSize = true;
			int cacheSize;

			if(IdentifierComparer.NamesEqual(sPagingStrategy, "Fixed"))
			{
				int pageCount;
				// With PageCount 20 the limit becomes 100; a missing setting yields -1, so -5, and
				// the check below throws.
				pageCount = this.m_Connection.GV(SettingKey.PageCount, CACHE_SIZE_DEFAULT);			
				cacheSize = 5 * pageCount;
			}
			else if(IdentifierComparer.NamesEqual(sPagingStrategy, "ConnectionString"))
			{
				int pageSize = CACHE_SIZE_DEFAULT;
				String strPageSize;
					
				strPageSize = this.m_Connection.Hb("PageSize");
				if(strPageSize != null)
				{
					// A parse failure is only logged; pageSize stays -1, and the check below then
					// throws.
					try
					{
						pageSize = int.Parse(strPageSize);
					}
					catch(Exception ex)
					{
						ILogSink pObjError = ((AdapterOptions)this.m_Connection).HQ();
						if(pObjError != null)
						{	
							QueryContext.WriteLogEntry(2, "Wrong connection property 'PageSize' value: " + strPageSize + "[" + ex.Message + "]", pObjError);
						}
					}
				}
				else
				{
					ILogSink pObjError = ((AdapterOptions)this.m_Connection).HQ();
					if(pObjError != null)
					{
						QueryContext.WriteLogEntry(2, "Connection property 'PageSize' is not initialized", pObjError);
					}
				}

				cacheSize = 5 * pageSize;                
			}
			else
			{
				int engineCacheSize = CACHE_SIZE_DEFAULT;
				// Exempts this branch from the positivity check, so a -1 from a missing or bad
				// value reaches SetMaxRows and is ignored there.
				isValidCacheSize = false;
        
				String strCacheSize;
					
				strCacheSize = this.m_Connection.Hb("SQLEngineCacheSize");
				if(strCacheSize != null)
				{
					try
					{
						engineCacheSize = int.Parse(strCacheSize);
					}
					catch(Exception ex)
					{
						ILogSink pObjError = ((AdapterOptions)this.m_Connection).HQ();
						if(pObjError != null)
						{	
							QueryContext.WriteLogEntry(2, "Wrong connection property 'SQLEngineCacheSize' (default value will be used): " + strCacheSize + "[" + ex.Message + "]", pObjError);
						}
					}
				}

				cacheSize = engineCacheSize;
			}

			// Example: PageSize 40000 gives 200000, which passes here but is dropped by SetMaxRows
			// because it is not below 150000.
			if(cacheSize <= 0 && isValidCacheSize)
			{
				throw new Exception("Page size is either wrong or not assigned.");
			}

			this.m_Settings.SetMaxRows(cacheSize);
		}

		/// <summary>
		/// WrappedQuery trees get a UnionQueryExecutor and ignore field; any other tree gets a
		/// QueryCursor. Both receive this model's m_Lock.
		/// </summary>
		private IChildQuery CreateDefaultCursor (
			IQueryNode parseTree,  
			QueryField field, 
			ExecMode sContext) 
		{
			IChildQuery result;

			if(parseTree is WrappedQuery)
			{
				WrappedQuery selectTree = (WrappedQuery)parseTree;
				result = new UnionQueryExecutor(m_DataAccess, this, selectTree, sContext, m_Lock);
			}
			else
			{
				result = new QueryCursor(
						m_DataAccess,
						this,
						field,
						sContext,
						m_Lock);
			}

			return (result);
		}
		#endregion

		#region Tracing Mechanism
		public static bool Verbose = false;
		public static bool TraceEnabled = false;
		public static int RootContextId = 0;
		/// <summary>
		/// Copied from TraceEnabled once, when the static fields initialize, so setting
		/// TraceEnabled later does not turn plan tracing on.
		/// </summary>
		public static bool TracePlanEnabled = TraceEnabled;
		/// <summary>
		/// Stack of [entry point, context id] pairs, shared by all instances; every trace method
		/// locks it.
		/// </summary>
		public static TypedList<Object[]> 
			TraceStack = new TypedList<Object[]>();
		public static bool ExtraFlag = false;
		public static bool DebugEnabled = false;
		/// <summary>
		/// Last context id handed out by TraceEnter; ids start at 1.
		/// </summary>
		private static int nGid = 0;
		/// <summary>
		/// Id of the context TraceExit last popped, used to skip a repeated exit for the same
		/// context.
		/// </summary>
		private static int m_nLastComplete = 0;
                        
		/// <summary>
		/// Pushes a new context with the next id and prints its entry line; does nothing when
		/// tracing is off.
		/// </summary>
		public static void TraceEnter(String entryPoint) 
		{
			if(false == ExecModel.TraceEnabled)
			{
				return;
			}

			lock(ExecModel.TraceStack) 
			{
				++ExecModel.nGid;
				Console.Out.WriteLine("<< Enter (IN) #" + ExecModel.nGid + " [" + entryPoint + "] >>");

				Object[] id = new Object[2];
				id[0] = entryPoint;
				id[1] = ExecModel.nGid;

				ExecModel.TraceStack.Add(id);
			}
		}

		/// <summary>
		/// Names this instance and the innermost open trace context, or marks a first entry when
		/// the stack is empty.
		/// </summary>
		private String GetContextDescription() 
		{
			if(false == ExecModel.TraceEnabled)
			{
				return ("");
			}

			lock(ExecModel.TraceStack) 
			{
				String descr = "Execmodel(" + this.m_nContextId + " instance) " + 
					(ExecModel.TraceStack.CountItems() == 0 ? "[First entry]" : " loop in [Context #" + ((int)ExecModel.TraceStack.GetAt(ExecModel.TraceStack.CountItems() - 1)[1]).ToString() + "]") +
					" -> \n\t";
				return (descr);
			}
		}

		public static void TraceMessage(String msgInfo) 
		{
			if(false == ExecModel.TraceEnabled)
			{
				return;
			}

			lock(ExecModel.TraceStack) 
			{
				string prefix = (ExecModel.TraceStack.CountItems() == 0 ? "" : "[Current context #" + ((int)ExecModel.TraceStack.GetAt(ExecModel.TraceStack.CountItems() - 1)[1]).ToString() + "] ");
				Console.Out.WriteLine(prefix + msgInfo);
			}
		}

		/// <summary>
		/// Pops the innermost context and prints its exit; if that context was already closed, it
		/// returns without popping. Only the context whose id equals RootContextId gets its schema
		/// and rows printed, and that printing happens outside the lock.
		/// </summary>
		public static void TraceExit(Exception e, DbConnection2 results) 
		{
			if(false == ExecModel.TraceEnabled)
			{
				return;
			}

			lock(ExecModel.TraceStack) 
			{
				if(ExecModel.TraceStack.CountItems() == 0) 
				{
					return;
				}
				Object[] id = ExecModel.TraceStack.GetAt(ExecModel.TraceStack.CountItems() - 1);
				if(ExecModel.m_nLastComplete == (int)id[1]) 
				{
					return;
				}
				ExecModel.m_nLastComplete = (int)id[1];
				ExecModel.TraceStack.RemoveAt(ExecModel.TraceStack.CountItems() - 1);

				if(e != null)
				{
					Console.Out.WriteLine(String.Format("<< Exception while Exit (OUT) and getting result of context #{0} [{1}] ({2})>> \n\t", id[1], id[0], e));
					return;
				}

				Console.Out.WriteLine(String.Format("<< Exit (OUT) and getting result of context#{0} [{1}] >> \n\t", id[1], id[0]));

				if(id == null || (int)id[1] != ExecModel.RootContextId)
				{
					return;
				}
			}

			// PrintData moves through results with MoveNext, so the rows printed here are read
			// from the same object the caller receives.
			ColumnMetadata[] fields = results.GetColumns();

			ExecModel.PrintSchema(fields);
			ExecModel.PrintData(results);
		}

		/// <summary>
		/// Prints one line: row number 00000, then "| schema(catalog).name(table)" for each column.
		/// </summary>
		public static void PrintSchema(ColumnMetadata[] fields) 
		{
			Console.Out.WriteLine("@@@@@@ Intermediate schema");
			String info = String.Format("#{0:d5} ", 0);

			for(int i = 0; i < fields.Length; ++i)	
			{
				info = String.Format("{0}| {1}.{2} ", info, fields[i].GetSchemaName() + "(" + fields[i].GetCatalogName() + ")", fields[i].GetDisplayName() + "(" + fields[i].GetTableName() + ")");
			}

			Console.Out.WriteLine(info);
			Console.Out.WriteLine("\n\t");
		}

		/// <summary>
		/// Numbers rows from 00001 and prints each value after a bar, with &lt;NULL&gt; for null.
		/// Any failure is rethrown as a new exception carrying only the message, and the closing
		/// line is printed either way.
		/// </summary>
		public static void PrintData(DbConnection2 results) 
		{
			ColumnMetadata[] fields = results.GetColumns();
			Console.Out.WriteLine("@@@@@@ Intermediate data");

			try 
			{
				for(int row = 1; results.MoveNext(); ++row) 
				{
					String str = String.Format("#{0:d5} ", row);
					for(int col = 0; col < fields.Length; ++col) 
					{
						Object value = results.GetValue(col);
						str = String.Format("{0}|{1}", str, ((value == null) ? "<NULL>" : value) );
					}
					Console.Out.WriteLine(str);
				}
			} 
			catch(Exception e) 
			{
				throw new Exception("[Tracing info] Getting result set while tracing has been interrupted by exception: " + e.Message);
			} 
			finally 
			{
				Console.Out.WriteLine("@@@@@@ " + "\n\t");
			}
		}

		/// <summary>
		/// Opens a cursor on this model inside a trace context. The caught exception is recorded
		/// only so TraceExit can report it, and throw; rethrows it unchanged.
		/// </summary>
		private DbConnection2 ObtainResults(
			ConnectionHandle	request,
			DataValueCollection	parameters,
			Int32	cchMaximum,
			Resolver	resolver,
			String	debugInfo)
		{
			ResultSetCursor2 helper = new ResultSetCursor2(this);
			Exception ex = null;
			
			try
			{
				ExecModel.TraceEnter(debugInfo);
				helper.Open(request, parameters, cchMaximum, resolver);
			}
			catch(Exception e)
			{
				ex = e;
				throw;
			}
			finally
			{
				ExecModel.TraceExit(ex, helper);
			}

			DbConnection2 results = helper;
			return (results);
		}

		private DbConnection2 ExecuteUpdate(
			ConnectionHandle	q,
			CollateExpression	sel,
			DataValueCollection	parameters,
			Int32	cchMaximum) 
		{
			QueryField keyField = sel.bs();
			ColumnList<QueryField> fieldList = sel.u();
			ColumnList<ColumnBase> targetColumns = sel.bF();
			ColumnList<ColumnBase> selectColumns = new ColumnList<ColumnBase>();

			ItemSequence<ColumnBase> targets = targetColumns.n();
			try
			{
				while(targets.MoveNext())
				{
					ColumnBase target = targets.Current;
					ExpressionBase expression = target.bU();

					// Only plain columns and column references can be reselected; any other
					// assigned expression aborts the update.
					if(expression is ColumnBase)
					{
						selectColumns.Add((ColumnBase)target.bU());
					}
					else if(expression is ColumnRef)
					{
						selectColumns.Add(new ColumnReference2((ColumnRef)expression));
					}
					else
					{
						throw new Exception("Expression cannot be assigned in UPDATE statement");
					}
				}
			}
			finally
			{
				// The enumerator is disposed even when the loop throws.
				if(targets != null)
				{
					((IDisposable)targets).Dispose();
				}
			}

			// The key projection goes last, so every column at or past targetColumns.C() belongs
			// to the WHERE clause below.
			selectColumns.Add(new ColumnProjection(keyField));

			QueryBlock selStatement = new QueryBlock(sel.C());
			selStatement.SetTableSources(selectColumns);
			selStatement.SetHavingCondition(sel.bx());
			selStatement.SetFieldList(fieldList);
			selStatement.Y(sel.f());

			ExecRequest selectRequest = this.CreateExecRequest(q, new SqlText(selStatement), null);
			DbConnection2 reSelEngineResult = this.GetExecutor().ExecuteQuery(selectRequest, parameters, 0);

			TextBuilder updateText = new TextBuilder("UPDATE ");
			FormulaPrinter printer = FormulaPrinter.C();
			updateText.NV(printer.MR(keyField)).NV(" SET ");

			DataValueCollection updateParameters = new DataValueCollection();
			ColumnMetadata[] fields = reSelEngineResult.GetColumns();

			for(int nCol = 0; nCol < fields.Length; ++nCol)
			{
				// Parameters are named by 1-based column position, so column 0 binds to @1.
				String paramName = (nCol + 1).ToString();
				DataValue param = new DataValue(paramName, fields[nCol].GetPrecision(), (object)null);
				updateParameters.Add(param);

				// Only the first targetColumns.C() columns enter the SET list.
				if(nCol < targetColumns.C())
				{
					if(nCol > 0)
					{
						updateText.NV(", ");
					}
					updateText.NV("[").NV(targetColumns.t(nCol).h()).NV("]");
					updateText.NV("=@").NV(paramName);
				}
			}

			int nAffected = 0;
			BaseProvider sProvider = this.GetExecutor();

			/* Runs one parameterized UPDATE for every reselected row */
			while(reSelEngineResult.MoveNext())
			{
				// The same parameter objects serve every row; their values are overwritten before
				// each statement.
				TextBuilder statementText = new TextBuilder().NV(updateText).NV(" WHERE ");

				for(int nCol = 0; nCol < fields.Length; ++nCol)
				{
					DataValue param = updateParameters.t(nCol);
					Object value = reSelEngineResult.GetValue(nCol);
					param.SetValue(value);

					if(nCol >= targetColumns.C())
					{
						// The first key column adds no AND; each later one is joined with AND.
						if(nCol > targetColumns.C())
						{
							statementText.NV(" AND ");
						}
						statementText.NV("[").NV(fields[nCol].GetDisplayName()).NV("]");

						// A null key value becomes IS NULL, because comparing with = against a
						// null parameter matches no row in SQL.
						if(value == null)
						{
							statementText.NV(" IS NULL");
						}
						else
						{
							statementText.NV("=@").NV(param.GetName());
						}
					}
				}

				ExecRequest updateRequest = this.CreateExecRequest(q, SqlText.g(statementText.ToString()), null);
				this.LogQuery(updateRequest);
				DbConnection2 updateResult = sProvider.ExecuteQuery(updateRequest, updateParameters, cchMaximum);
				nAffected += updateResult.GetAffectedRows();
			}

			// The summed count is returned as a row set that only reports affected rows.
			DbConnection2 results = new AffectedRowsResult(nAffected);
			return (results);
	  	}

		/// <summary>
		/// With decompose set, builds a Resolver over the query tree, evaluates the query unless it
		/// is a SubqueryNode that reports itself not countable, and executes through ObtainResults.
		/// Without it, only SELECT is accepted; the query is logged and sent to the connection's
		/// executor as it is.
		/// </summary>
		public DbConnection2 ExecuteRequest(ExecRequest request, DataValueCollection parameters, int maxRows, bool decompose)
		{
			DbConnection2 result;

			if(decompose)
			{
				SessionContext query = request.GetQuery();
				Resolver resolver = new Resolver(query.GetSession().B(), this.GetConnection(), this.m_Settings);

				bool evaluate = true;
				if(query.GetSession().Z() is SubqueryNode)
				{
					evaluate = ((SubqueryNode)query.GetSession().Z()).IsCountable();
				}

				if(evaluate)
				{
					IMappingSource mapping = this.EvaluateQuery(query);
					// Passes true, as ExecuteQuery does for CacheDecision.Full.
					resolver.Refresh(mapping, true);
				}

				result = this.ObtainResults(request, parameters, maxRows, resolver, ExecModel.TraceEnabled ? this.GetContextDescription() + "Direct recursion" : null);
			}
			else
			{
				if(!SupportChecker.IsSupported(request.GetQuery()))
				{
					throw new Exception("Provider doesn't support query: " + FormulaPrinter.C().MW(request.GetQuery().GetSession().B()));
				}

				if(ExecModel.TraceEnabled)
				{
					ExecModel.TraceMessage("*** Executing via IDataAccess chain top entry *** -> \n\t" + request.GetQuery().GetSession().B().ToString());
				}

				this.LogQuery(request);
				BaseProvider executor = this.GetExecutor();
				result = executor.ExecuteQuery(request, parameters, maxRows);
			}

			return (result);
		}

		public virtual void ConnectSource()
		{
			this.m_DataAccess.ConnectSource();
		}

		public virtual void DisconnectSource()
		{
			this.m_DataAccess.DisconnectSource();
		}

		public virtual BaseProvider GetInnerSource()
		{
			BaseProvider source = this.m_DataAccess;
			return (source);
		}

		/// <summary>
		/// The order of checks matters. Pass-through wins over everything, then statements that are
		/// not SELECT and trees an inner exec model accepts go to the inner source, and only the
		/// remaining SELECTs are decomposed.
		/// </summary>
		public DbConnection2 ExecuteQuery(ConnectionHandle request, DataValueCollection parameters, int maxRows)
		{
			SessionContext query = request.GetQuery();
			bool passThrough;

			// A DataConnection supplies the pass-through flag itself; any other connection derives
			// it from a connection property.
			if(this.m_Connection is DataConnection)
			{
				passThrough = ((DataConnection)this.m_Connection).sO();
			}
			else
			{
				passThrough = StringUtil.QX(this.m_Connection.Hb(""), false);
			}

			DbConnection2 result;

			if(passThrough)
			{
				result = this.m_DataAccess.ExecuteQuery(request, parameters, maxRows);
			}
			else if(!SupportChecker.IsSupported(query) || this.ModelSupportsQuery(query.GetSession().B()))
			{
				if(this.m_DataAccess == null)
				{
					throw new Exception("Provider doesn't support query: " + query.GetSession().g());
				}

				IQueryNode node = query.GetSession().B();
				if(node is CollateExpression)
				{
					CollateExpression statement = (CollateExpression)node;
					ColumnList<QueryField> fieldList = statement.u();
					// Only statements with a non-empty field list are rebuilt as
					// reselect-and-update; the rest go to the inner source unchanged.
					if(fieldList != null && fieldList.C() > 0)
					{
						result = this.ExecuteUpdate(request, statement, parameters, maxRows);
						return (result);
					}
				}

				result = this.m_DataAccess.ExecuteQuery(request, parameters, maxRows);
			}
			else
			{
				String description = null;
				if(ExecModel.TraceEnabled)
				{
					description = this.GetContextDescription() + query.GetSession().B().ToString();
					Console.Out.WriteLine(description);
				}

				ColumnSource source = query.GetSession().Z();
				// A session without a column source fails with the session's stored exception, or
				// with a generic one when none was stored.
				if(source == null)
				{
					Exception error = query.GetSession().ffs;
					if(error == null)
					{
						error = new Exception("Wrong query object");
					}
					throw error;
				}

				// Calls Exit on the ScopeFlag shared with this model's cursors; FinishRequest
				// calls Enter on it when it manages the request.
				this.GetStateHolder().Exit();
				Resolver resolver = new Resolver(source, this.GetConnection(), this.m_Settings);

				// Requests carrying options, and models without an inner source, skip evaluation
				// and go straight to ObtainResults.
				bool hasOptions = request is ExecRequest && ((ExecRequest)request).HasOptions();
				if(!hasOptions && this.m_DataAccess != null)
				{
					IMappingSource mapping = this.EvaluateQuery(query);
					CacheDecision decision = mapping.GetKind();

					switch(decision)
					{
						// Bypass runs the request on the inner source inside its own trace context
						// and returns that result directly.
						case CacheDecision.Bypass:
						{
							DbConnection2 bypassed = null;
							Exception bypassError = null;
							try
							{
								ExecModel.TraceEnter("Execmodel bypassed ->\n\t" + source);
								bypassed = this.m_DataAccess.ExecuteQuery(request, parameters, maxRows);
							}
							catch(Exception e)
							{
								bypassError = e;
								throw;
							}
							finally
							{
								ExecModel.TraceExit(bypassError, bypassed);
							}
							return (bypassed);
						}
						// Partial refreshes with false; Full and any unlisted decision refresh
						// with true.
						case CacheDecision.Partial:
							resolver.Refresh(mapping, false);
							break;
						case CacheDecision.Full:
						default:
							resolver.Refresh(mapping, true);
							break;
					}

					if(ExecModel.TracePlanEnabled)
					{
						this.PrintPushdownLevel(mapping.GetValues(), resolver.GetPriority());
					}

					// A null result from the resolver falls through to local execution via
					// ObtainResults.
					DbConnection2 resolved = resolver.ResolveTarget(request, parameters, maxRows, this, this.m_Connection);
					if(resolved != null)
					{
						return (resolved);
					}
				}

				result = this.ObtainResults(request, parameters, maxRows, resolver, ExecModel.TraceEnabled ? "Decompose and execute evaluated query ->\n\t" + source : null);
			}

			return (result);
		}

		/// <summary>
		/// Prints each item the evaluation reported as not supported: operators by name, columns
		/// and fields by name, and the two QueryValidator marker objects as WHERE or GROUP BY
		/// notes. The level line needs TraceEnabled, while the item lines print on every call.
		/// </summary>
		private void PrintPushdownLevel(TypedList<Object> values, ExecutionLevel level)
		{
			if(ExecModel.TraceEnabled)
			{
				Console.Out.WriteLine("Pushing level -> " + level);
			}

			if(values == null)
			{
				return;
			}

			Cursor2<Object> items = values.CreateEnumerator();
			try
			{
				while(items.MoveNext())
				{
					Object item = items.Current;
					String line = "not supported: ";

					if(item is LeafExpression)
					{
						line = line + " operator " + ((LeafExpression)item).n();
					}
					else if(item is ColumnBase)
					{
						line += ((ColumnBase)item).h();
					}
					else if(item is QueryField)
					{
						line += ((QueryField)item).GetColumnName();
					}
					else if(item == QueryValidator.SyncRootA)
					{
						line += " WHERE (partial only)";
					}
					else if(item == QueryValidator.SyncRootB)
					{
						line += " GROUP BY (partial)";
					}
					else
					{
						line = line + item;
					}

					Console.Out.WriteLine(line);
				}
			}
			finally
			{
				if(items != null)
				{
					((IDisposable)items).Dispose();
				}
			}
		}
      
		private bool ModelSupportsQuery(IQueryNode dQueryTree) 
		{
			bool result = this.m_bExtension && !(dQueryTree is WrappedQuery);
			return (result);
		}

		/// <summary>
		/// Registers eleven function objects on the connection options; with no connection it does
		/// nothing.
		/// </summary>
		private void InitializeDefaultOperators() 
		{
			if(this.m_Connection == null)
			{
			}
			else
			{
				((AdapterOptions)m_Connection).Hc(new CountFunction());
				((AdapterOptions)m_Connection).Hc(new CountBigFunction());
				((AdapterOptions)m_Connection).Hc(new NumericAggregateFunction());
				((AdapterOptions)m_Connection).Hc(new MedianFunction());
				((AdapterOptions)m_Connection).Hc(new StdDevFunction());
				((AdapterOptions)m_Connection).Hc(new StdDevPopFunction());
				((AdapterOptions)m_Connection).Hc(new VarianceFunction());
				((AdapterOptions)m_Connection).Hc(new VariancePopFunction());
				((AdapterOptions)m_Connection).Hc(new SumFunction2());
				((AdapterOptions)m_Connection).Hc(new MinFunction());
				((AdapterOptions)m_Connection).Hc(new MaxFunction());
			}
		}

		/// <summary>
		/// Asks the inner source first, and builds a new QueryInfo for this connection when there
		/// is no inner source or it returns null.
		/// </summary>
		public ConnectionHandle FindRequest(SessionContext elt) {
			ConnectionHandle result = this.m_DataAccess == null ? null : this.m_DataAccess.FindRequest(elt);

			ConnectionHandle element;
			if(result != null)
			{
				element = result;
			}
			else
			{
				element = new QueryInfo(this.GetConnection(), elt);
			}

			return (element);
		}

		/// <summary>
		/// Always returns null.
		/// </summary>
		public FunctionSignature GetQueryHints(ConnectionHandle dOperator) {
			FunctionSignature container = null;

			return (container);
		}
		#endregion


		#region BaseProvider Members
		/// <summary>
		/// Each BaseProvider member below forwards to a helper, which by default calls the inner
		/// source. A subclass without an inner source must override the helpers it needs, as their
		/// assert messages state.
		/// </summary>
		public TypeNameKey[] GetSchemaTables() {
			TypeNameKey[] containers = this.ReadSchemaTables();
			return (containers);
		}

		public NamedDescriptor[] GetSchemaRoutines(String sCatalog) {
			NamedDescriptor[] catalogs = this.ReadRoutines(sCatalog);
			return (catalogs);
		}
    
		public void CommitPending() {
			this.CommitSource();
		}

		public bool GetAutoCommit()
		{
			bool result = this.ReadAutoCommit();
			return (result);
		}

		public void SetAutoCommit(bool value)
		{
			this.WriteAutoCommit(value);
		}

		public void BeginTransactionPublic()
		{
			this.BeginSourceTransaction();
		}

		public void CommitTransaction() 
		{
			this.CommitSourceTransaction();
		}

		public void RollbackTransaction() 
		{
			this.RollbackSourceTransaction();
		}

		public int GetIsolationLevel() 
		{
			int result = this.ReadIsolationLevel();
			return (result);
		}

		public void SetIsolationLevel(int value)
		{
			this.WriteIsolationLevel(value);
		}
    
		/// <summary>
		/// Does nothing.
		/// </summary>
		public void Reset() 
		{
		}

		public CacheKey[] GetTables (String sCatalog, String sSchema, String sTable, String[] sTableTypes) 
		{
			CacheKey[] result = this.ReadTables(sCatalog, sSchema, sTable, sTableTypes);
			return(result);
		}
        
		public ColumnMetadata[] GetColumns (
			String sCatalog,
			String sSchema,
			String sTable) 
		{
			ColumnMetadata[] result;

			// A dummy table name is answered from DummyRowSource without asking the inner source.
			if(DummyRowSource.IsDummyName(sTable))
			{
				result = DummyRowSource.CreateDefault().GetColumns();
			}
			else
			{
				result = this.ReadColumns(sCatalog, sSchema, sTable);
			}

			return (result);
		}

		public IndexDefinition[] GetPrimaryKeys(
			String sCatalog,
			String sSchema,
			String sTable){ 
			IndexDefinition[] containers = this.ReadPrimaryKeys(sCatalog, sSchema, sTable);
			return (containers);
		}

		public FieldDefinition[] GetForeignKeys(
			String sCatalog,
			String sSchema,
			String sTable,
			int nType) 
		{
			FieldDefinition[] bindingInfos = this.ReadForeignKeys(sCatalog, sSchema, sTable, nType);
			return (bindingInfos);
		}
		
		public ColumnSpec[] GetIndexes(
			String sCatalog,
			String sSchema,
			String sTable) 
		{
			ColumnSpec[] contexts = this.ReadIndexes(sCatalog, sSchema, sTable);
			return (contexts);
		}
    
		public ModuleDescriptor[] GetProcedures(
			String sCatalog,
			String sSchema,
			String sTable) 
		{
			ModuleDescriptor[] tables = this.ReadProcedures(sCatalog, sSchema, sTable);
			return (tables);
		}
    
		public ScanSettings[] GetProcedureParameters(
			String sCatalog,
			String sSchema,
			String sProcedure) 
		{
			ScanSettings[] procs = this.ReadProcedureParameters(sCatalog, sSchema, sProcedure);
			return (procs);
		}
    
		/// <summary>
		/// Forwards to the inner source only when one exists and the settings report bypass.
		/// Otherwise it calls Enter on the shared ScopeFlag, the counterpart of the Exit in
		/// ExecuteQuery.
		/// </summary>
		public void FinishRequest(ConnectionHandle parameters) 
		{
			bool manageTransaction = (this.m_DataAccess == null) || !this.m_Settings.IsBypassed();

			if(!manageTransaction)
			{
				this.m_DataAccess.FinishRequest(parameters);
			}
			else
			{
				this.GetStateHolder().Enter();
			}
		}

		protected ScopeFlag GetStateHolder() 
		{
			ScopeFlag result = this.m_Lock;
			return (result);
		}

		protected virtual bool ReadAutoCommit()
		{
			AssertHelper.Assert(this.m_DataAccess != null, "You should override the method: onGetAutoCommit");
			bool result = this.m_DataAccess.GetAutoCommit();
			return (result);
		}

		protected virtual void WriteAutoCommit(bool v) {
			AssertHelper.Assert(this.m_DataAccess != null, "You should override the method: onSetAutoCommit");
			this.m_DataAccess.SetAutoCommit(v);
		}

		protected virtual void BeginSourceTransaction() {
			AssertHelper.Assert(this.m_DataAccess != null, "You should override the method: onBeginTransaction");
			this.m_DataAccess.BeginTransactionPublic();
		}

		protected virtual void CommitSourceTransaction() 
		{
			AssertHelper.Assert(this.m_DataAccess != null, "You should override the method: onCommitTransaction");
			this.m_DataAccess.CommitTransaction();
		}

		protected virtual void RollbackSourceTransaction() 
		{
			AssertHelper.Assert(this.m_DataAccess != null, "You should override the method: onRollbackTransaction");
			this.m_DataAccess.RollbackTransaction();
		}

		protected virtual int ReadIsolationLevel() 
		{
			AssertHelper.Assert(this.m_DataAccess != null, "You should override the method: onGetIsolationLevel");
			int result = this.m_DataAccess.GetIsolationLevel();
			return (result);
		}

		protected virtual void WriteIsolationLevel(int v) 
		{
			AssertHelper.Assert(this.m_DataAccess != null, "You should override the method: onSetIsolationLevel");
			this.m_DataAccess.SetIsolationLevel(v);
		}

		protected virtual CacheKey[] ReadTables (String sCatalog, String sSchema, String sTable, String[] sTableTypes) 
		{
			AssertHelper.Assert(this.m_DataAccess != null, "You should override the method: onGetTables");
			CacheKey[] result = this.m_DataAccess.GetTables(sCatalog, sSchema, sTable, sTableTypes);
			return (result);
		}

		protected virtual ColumnMetadata[] ReadColumns(
			String sCatalog,
			String sSchema,
			String sTable) 
		{
			AssertHelper.Assert(this.m_DataAccess != null, "You should override the method: onGetColumns");
			ColumnMetadata[] result = this.m_DataAccess.GetColumns(sCatalog, sSchema, sTable);
			return (result);
		}

		protected virtual IndexDefinition[] ReadPrimaryKeys(
			String sCatalog,
			String sSchema,
			String sTable)
		{
			AssertHelper.Assert(this.m_DataAccess != null, "You should override the method: getPrimaryKeys");
			IndexDefinition[] containers = this.m_DataAccess.GetPrimaryKeys(sCatalog, sSchema, sTable);
			return (containers);
		}

		/// <summary>
		/// Unlike most neighboring helpers this one is not virtual, so subclasses cannot replace
		/// it; the same holds for ReadIndexes.
		/// </summary>
		protected FieldDefinition[] ReadForeignKeys(
			String sCatalog,
			String sSchema,
			String sTable,
			int nOptimize) 
		{
			AssertHelper.Assert(this.m_DataAccess != null, "You should override the method: getForeignKeys");
			FieldDefinition[] bindingInfos = this.m_DataAccess.GetForeignKeys(sCatalog, sSchema, sTable, nOptimize);
			return (bindingInfos);
		}
    
		protected ColumnSpec[] ReadIndexes(
			String sCatalog,
			String sSchema,
			String sTable) 
		{
			AssertHelper.Assert(this.m_DataAccess != null, "You should override the method: onGetIndexes");
			ColumnSpec[] groups = this.m_DataAccess.GetIndexes(sCatalog, sSchema, sTable);
			return (groups);
		}

		protected virtual ModuleDescriptor[] ReadProcedures(
			String sCatalog,
			String sSchema,
			String sTable) 
		{
			AssertHelper.Assert(this.m_DataAccess != null, "You should override the method: onGetProcedures");
			ModuleDescriptor[] tables = this.m_DataAccess.GetProcedures(sCatalog, sSchema, sTable);
			return (tables);
		}

		protected virtual ScanSettings[] ReadProcedureParameters(
			String sCatalog,
			String sSchema,
			String sTable) 
		{
			AssertHelper.Assert(this.m_DataAccess != null, "You should override the method: onGetProcedureParameters");
			ScanSettings[] tables = this.m_DataAccess.GetProcedureParameters(sCatalog, sSchema, sTable);
			return (tables);
		}
    
		/// <summary>
		/// Unlike the protected helpers, this method and the next two have no assert and call the
		/// inner source directly.
		/// </summary>
		public virtual TypeNameKey[] ReadSchemaTables() 
		{
			TypeNameKey[] result = this.m_DataAccess.GetSchemaTables();
			return (result);
		}

		public virtual NamedDescriptor[] ReadRoutines(String sCatalog) 
		{
			NamedDescriptor[] cats = this.m_DataAccess.GetSchemaRoutines(sCatalog);
			return (cats);
		}

		public virtual void CommitSource() 
		{
			this.m_DataAccess.CommitPending();
		}
		#endregion

		#region Private Instance Fields
		private IConnectionSettings	m_Connection	= null;
		/// <summary>
		/// One per model, handed to every cursor the model creates.
		/// </summary>
		private ScopeFlag		m_Lock			= new ScopeFlag();
		private BaseProvider		m_DataAccess	= null;
		private bool				m_bExtension	= false;					// whether the data source is itself an exec model
		private ExecSettings		m_Settings		= null;
		#region Context ID
		private static int nNextId		= 0;		// the next context id to assign
		/// <summary>
		/// Each instance takes the next number from the static counter, starting at 0; it appears
		/// only in trace descriptions.
		/// </summary>
		private int m_nContextId				= nNextId++;
		#endregion
		#endregion

		#region Support Check
		/// <summary>
		/// Only SELECT commands count as supported.
		/// </summary>
		private sealed class SupportChecker
		{
			public static bool IsSupported(SessionContext query)
			{
				bool result = query.GetSession().a() == CommandKind.Select;
				return (result);
			}

			public SupportChecker()
			{
			}
		}
		#endregion
	}
}
