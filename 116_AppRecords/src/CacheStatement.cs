/*
 * Runs cache statements: opening, committing and rolling back named transactions, renaming a
 * table, loading a source query into a cache region, and deleting from the cache. Initialize
 * builds Rules from session settings and the parsed query. When Source is null, the base Execute
 * then calls Validate and PrepareCache, which picks the data access: a registered transaction, or
 * a connection this statement opens. ExecuteStatement dispatches on the query's flags and plan
 * type, and ProcessResult logs and registers the result with the session. Open transactions live
 * in the static Transactions dictionary, shared by all instances and always accessed while holding
 * its lock.
 */
using System;
using System.Data.SqlTypes;

namespace App.Records
{
	/*---------------------------------------------------------------------
	 * The CacheStatement class is the command facility for query execution.
	 *---------------------------------------------------------------------*/
	class CacheStatement : CacheStatementBase
	{
		/// <summary>
		/// Filled once by BuildRules. Validate checks i and p, while CacheData, BuildTransform and
		/// the bulk transfer read the other values.
		/// </summary>
		public ddl Rules;
		/// <summary>
		/// Set from a registered transaction or by SetDataAccess. When present, it takes precedence
		/// over transfer in GetBulkTransfer and GetDataAccess.
		/// </summary>
		private DataAccessBase cachedDataContext;
		/// <summary>
		/// The connection this statement opened for itself in PrepareCache. Release calls nW on it
		/// and drops it.
		/// </summary>
		private CR transfer;
		/// <summary>
		/// Transform supplied by the caller. BuildTransform may chain a ColumnLimitTransform after
		/// it.
		/// </summary>
		private Vl resultIterator;

		public CacheStatement()
			: base()
		{
		}

		public void SetDataAccess(DataAccessBase v_DataContext_0)
		{
			this.cachedDataContext = v_DataContext_0;
		}

		public void SetTransform(Vl v_resultIterator_0)
		{
			this.resultIterator = v_resultIterator_0;
		}

		public override void Initialize(CacheHost context, CacheCommand v_Torquesql_0, int v_cs_1)
		{
			// BuildRules reads Session and Command, so base initialization has to run first.
			base.Initialize(context, v_Torquesql_0, v_cs_1);
			this.BuildRules();
		}

		public override void Release()
		{
			if ((object)this.transfer is DataAccessBase)
			{
				((DataAccessBase)(object)this.transfer).nW();
			}
			this.transfer = null;
			base.Release();
		}

		protected internal override void Validate()
		{
			if (this.Command == null)
			{
				throw ExceptionFactory.m("ExecutionException", "Invalid query [{0}].", new object[] { "<NULL>" });
			}

			/* validation of cache query */
			if (this.Command.Lr() == null)
			{
				throw ExceptionFactory.m("ExecutionException", "Invalid query [{0}].", new object[] { this.Command.D() });
			}
			iu v_cacheQuery_0 = this.Command.Lr();

			PlanNode v_cacheStatement_0 = v_cacheQuery_0.o();
			if (v_cacheStatement_0 == null)
			{
				// A query with no plan node is accepted only when iQ() or ii() holds; the empty
				// branch is the accepting path.
				if (v_cacheQuery_0.iQ() || v_cacheQuery_0.ii())
				{
				}
				else
				{
					throw ExceptionFactory.m("ExecutionException", "Invalid query [{0}].", new object[] { this.Command.D() });
				}
			}
			else if (!((object)v_cacheStatement_0 is QueryDefinitionSource) && !((object)v_cacheStatement_0 is mi))
			{
				// Only QueryDefinitionSource and mi plans can run. The error message shows the
				// plan as rendered by the configured dialect.
				throw ExceptionFactory.m("ExecutionException", "Unsupported cache query: {0}", new object[] { CacheStatementBase.CreateSqliteConnection().eT(v_cacheStatement_0) });
			}
			else if (this.Rules.i < 1)
			{
				// The batch size i must be at least 1.
				throw new Exception(DataHelper.dT("Invalid batch size: [{0}].", new string[] { this.Rules.i + "" }));
			}
			else if (this.Rules.Y && this.Rules.p < -1)
			{
				// This check applies only when Y holds, which BuildRules sets from the same
				// DataHelper.dQ test on the transaction identifier that BeginTransaction uses to
				// report a missing id. Here -1 is allowed and anything lower is rejected.
				throw new Exception(DataHelper.dT("Invalid transaction size: [{0}].", new string[] { this.Rules.p + "" }));
			}
		}

		protected internal override void PrepareCache()
		{
			// This replaces the base version entirely, so the base date formatting and cache-rule
			// steps do not run for this statement.
			iu v_Query_0 = this.Command.Lr();
			string v_insertTransactionId_1 = v_Query_0.T();

			/* transaction identifier */
			if (v_Query_0.ii())
			{
				/* do nothing */
			}
			else if (DataHelper.dQ(v_insertTransactionId_1))
			{
				// A connection is opened only when none has been chosen yet, so later executions
				// reuse it until Release.
				if (this.cachedDataContext == null && this.transfer == null)
				{
					DataAccessBase qtp = Session.o(true);
					this.transfer = (CR)(object)qtp;
					qtp.nR();
				}
			}
			else
			{
				// A named transaction must already be registered by BeginTransaction, which can
				// have been run by any statement because the dictionary is static.
				this.cachedDataContext = this.FindTransaction(v_insertTransactionId_1);
				if (this.cachedDataContext == null)
				{
					throw ExceptionFactory.m("ExecutionException", "The transaction [{0}] does not exist.", new object[] { v_insertTransactionId_1 });
				}
			}
		}

		protected internal override DataReader ExecuteStatement()
		{
			iu v_cacheQuery_0 = Calibrate(this.Command.Lr());
			PlanNode v_cacheStatement_0 = v_cacheQuery_0.o();
			string v_transactionId_1 = v_cacheQuery_0.T();

			// A script folder is created only when DataHelper.dQ rejects Rules.A, and the finally
			// block removes it on every exit.
			string v_ddlScriptFolder_2 = this.CreateScriptFolder();

			try
			{
				// The query flags are tested before the plan type, because Validate lets some
				// queries through with no plan node.
				if (v_cacheQuery_0.y())
				{
					return this.BeginTransaction(v_transactionId_1);
				}
				else if (v_cacheQuery_0.C())
				{
					return CommitTransaction(v_transactionId_1);
				}
				else if (v_cacheQuery_0.w())
				{
					return this.RollbackTransaction(v_transactionId_1);
				}
				else if (v_cacheQuery_0.iQ())
				{
					return this.RenameTable(v_cacheQuery_0.MJ(), v_cacheQuery_0.p());
				}
				else if ((object)v_cacheStatement_0 is QueryDefinitionSource)
				{
					return this.CacheData();
				}
				else if ((object)v_cacheStatement_0 is mi)
				{
					return DeleteFromCache();
				}
				throw ExceptionFactory.m("CacheStatement", "Unsupported cache query: {0}", new object[] { CacheStatementBase.CreateSqliteConnection().eT(v_cacheQuery_0.o()) });
			}
			finally
			{
				this.RemoveScriptFolder(v_ddlScriptFolder_2);
			}
		}

		protected internal override DataReader ProcessResult(DataReader v_Result_0)
		{
			// The row figure from ConnectionStringParser.N is logged at level 1 when a cache query
			// is present. Otherwise it goes to ConnectionStringParser.B, but only when the
			// session's offline setting is on.
			long v_rows_2 = ConnectionStringParser.N(v_Result_0);

			if (this.Command.Lr() != null)
			{
				this.Session.LG(StringFormatter.j("Cache: {0} rows inserted or updated.", new object[] { v_rows_2 }), 1);
			}
			else if (this.Session.p("offline", false))
			{
				ConnectionStringParser.B(this.Session, this.Command, this.Options, v_rows_2, base.Timestamp);
			}

			v_Result_0 = base.ProcessResult(v_Result_0);
			// H receives the result as returned by the base ProcessResult, and the Hk is then
			// registered with the session under this statement's cache key.
			Hk v_r_3 = new Hk(this.Session, GetCacheKey(), this.Command);
			v_r_3.H(v_Result_0);
			this.Session.N(v_r_3);

			DataReader v_result_1 = v_Result_0;
			return v_result_1;
		}

		private void BuildRules()
		{
			// Runs only once: an existing Rules or a missing Session leaves everything untouched.
			if (this.Rules == null && this.Session != null)
			{
				ddH v_at_0 = Session.rW();

				iu v_q_1 = Command.Lr();
				// A missing query is replaced by a new iu built from null, so the flags below can
				// still be read.
				v_q_1 = v_q_1 == null ? new iu((xl)null) : v_q_1;

				PlanNode v_stmt_2 = v_q_1.o();
				this.Rules = new ddl();

				// l becomes 3 for QueryDefinitionSource, 4 for mi and 0 otherwise, but is left as
				// is when j() holds. CacheData forces options to 2 when l is 1 or less.
				if (!v_q_1.j())
				{
					if ((object)v_stmt_2 is QueryDefinitionSource)
					{
						this.Rules.l = 3;
					}
					else if ((object)v_stmt_2 is mi)
					{
						this.Rules.l = 4;
					}
					else
					{
						this.Rules.l = 0;
					}
				}

				/* table attribute */
				if (!v_q_1.x() && v_at_0.l)
				{
					// t starts at 58 only when x() is false and the session's l flag is set. The
					// bit below can then be added, giving for example 58 | 1 = 59.
					this.Rules.t = 58;
				}
				else
				{
					this.Rules.t = 0;
				}

				if (v_q_1.i() || v_at_0.c)
				{
					this.Rules.t |= 1;
				}

				// E combines independent bits 1, 2 and 4, so all three conditions together give 7.
				this.Rules.E = 0;
				if (v_q_1.Q() || v_at_0.b)
				{
					this.Rules.E |= 1;
				}
				if (v_at_0.t)
				{
					this.Rules.E |= 2;
				}
				if (v_at_0.y)
				{
					this.Rules.E |= 4;
				}

				// The aws setting takes priority over awt.
				if (v_at_0.aws)
				{
					this.Rules.S = 1;
				}
				else if (v_at_0.awt)
				{
					this.Rules.S = 2;
				}
				else
				{
					this.Rules.S = 0;
				}

				this.Rules.awh = v_q_1.m() || v_at_0.i;
				this.Rules.awi = false;
				this.Rules.i = v_at_0.awl;
				this.Rules.p = v_at_0.awu;
				this.Rules.c = v_at_0.L;
				this.Rules.A = null;
				// L is the negation of the session's S flag. Together with F, it decides whether
				// BuildTransform adds a ColumnLimitTransform.
				this.Rules.L = !v_at_0.S;
				this.Rules.F = v_at_0.awp;
				this.Rules.Y = DataHelper.dQ(v_q_1.T());
			}
		}

		private iu Calibrate(iu v_cacheQuery_0)
		{
			JS v_default_1 = new JS();
			v_default_1.C(Session.PJ("cachecatalog"));
			v_default_1.m(Session.PJ("cacheschema"));
			v_default_1.r(7);
			CacheCommand v_cs_2 = new CacheCommand((string)null, (PlanNode)v_cacheQuery_0, Jl.Complete);
			v_default_1.m(v_cs_2);
			iu v_Query = v_cacheQuery_0;
			return v_Query;
		}

		/*---------------------------------------------------------
		 * It implements the 'converation' for 'begin transaction' statement.
		 * 
		 *---------------------------------------------------------*/
		private DataReader BeginTransaction(string v_cacheTransactionId_0)
		{
			if (DataHelper.dQ(v_cacheTransactionId_0))
			{
				throw ExceptionFactory.m("ExecutionException", "Transaction Id was missing.", new object[0]);
			}
			// The duplicate test and the registration happen under one lock, so no other access to
			// the dictionary can come between them.
			lock (CacheStatement.Transactions)
			{
				/* get the connection which is performing transaction */
				string v_transactionIdentifier_1 = DataHelper.dR(v_cacheTransactionId_0);
				if (CacheStatement.Transactions.ContainsKey(v_transactionIdentifier_1))
				{
					throw ExceptionFactory.m("ExecutionException", "Transaction [{0}] is already open.", new object[] { v_cacheTransactionId_0 });
				}
				else
				{
					// nR and nM are called on the new connection before it is registered. It stays
					// in the dictionary until a commit or rollback removes it.
					DataAccessBase v_transactionCS_2 = Session.o(true);
					v_transactionCS_2.nR();
					v_transactionCS_2.nM();
					CacheStatement.Transactions.r(v_transactionIdentifier_1, v_transactionCS_2);
				}
			}
			if (this.Logger != null)
			{
				this.Logger.LX(3, "", "The transaction '" + v_cacheTransactionId_0 + "' is opened.");
			}

			// All three transaction commands return uo(0).
			DataReader v_transactionStmt_2 = new uo(0);
			return v_transactionStmt_2;
		}

		/*---------------------------------------------------------
		 * It implements the 'converation' for 'commit transaction' statement.
		 * 
		 *---------------------------------------------------------*/
		private DataReader CommitTransaction(string v_cacheTransactionId_0)
		{
			if (DataHelper.dQ(v_cacheTransactionId_0))
			{
				throw ExceptionFactory.m("ExecutionException", "Transaction Id was missing.", new object[0]);
			}

			DataAccessBase v_transactionCS_1;
			lock (CacheStatement.Transactions)
			{
				/* get the connection which is performing transaction */
				string v_transactionIdentifier_2 = DataHelper.dR(v_cacheTransactionId_0);
				if (CacheStatement.Transactions.ContainsKey(v_transactionIdentifier_2))
				{
					// nX and then nW run inside the lock before the entry is removed, so if either
					// throws, the transaction stays registered.
					v_transactionCS_1 = CacheStatement.Transactions.N(v_transactionIdentifier_2);
				}
				else
				{
					throw ExceptionFactory.m("ExecutionException", "The transaction [{0}] does not exist.", new object[] { v_cacheTransactionId_0 });
				}
				/* ending the transaction and release it */
				v_transactionCS_1.nX();
				v_transactionCS_1.nW();
				CacheStatement.Transactions.y(v_transactionIdentifier_2);
			}
			if (this.Logger != null)
			{
				this.Logger.LX(3, "", "The transaction '" + v_cacheTransactionId_0 + "' is committed.");
			}

			DataReader v_transactionStmt_2 = new uo(0);
			return v_transactionStmt_2;
		}

		/*---------------------------------------------------------
		 * It implements the 'converation' for 'rollback transaction' statement.
		 * 
		 *---------------------------------------------------------*/
		private DataReader RollbackTransaction(string v_cacheTransactionId_0)
		{
			if (DataHelper.dQ(v_cacheTransactionId_0))
			{
				throw ExceptionFactory.m("ExecutionException", "Transaction Id was missing.", new object[0]);
			}

			DataAccessBase read_1;
			lock (CacheStatement.Transactions)
			{
				/* get the connection which is performing transaction */
				string v_transactionIdentifier_2 = DataHelper.dR(v_cacheTransactionId_0);
				if (CacheStatement.Transactions.ContainsKey(v_transactionIdentifier_2))
				{
					// Same steps as commit, except that nS is called in place of nX.
					read_1 = CacheStatement.Transactions.N(v_transactionIdentifier_2);
				}
				else
				{
					throw ExceptionFactory.m("ExecutionException", "The transaction [{0}] does not exist.", new object[] { v_cacheTransactionId_0 });
				}
				/* ending the transaction and release it */
				read_1.nS();
				read_1.nW();
				CacheStatement.Transactions.y(v_transactionIdentifier_2);
			}
			if (this.Logger != null)
			{
				this.Logger.LX(3, "", "The transaction '" + v_cacheTransactionId_0 + "' is rollbacked.");
			}

			DataReader v_transactionStmt_2 = new uo(0);
			return v_transactionStmt_2;
		}

		private DataReader RenameTable(SP viewName, string newViewName)
		{
			// Both names are required. The old name is rendered by viewName.j with bracket
			// arguments, and the new name is wrapped in brackets exactly as given.
			if (viewName == null || DataHelper.dQ(viewName.j()) || DataHelper.dQ(newViewName))
			{
				throw new Exception("Lack of the original table name or the new rename table for renaming table.");
			}
			CommandInfo ds_2;
			StringBuilderWrapper v_tempSource_1 = new StringBuilderWrapper();
			v_tempSource_1.uq("ALTER TABLE ").uq(viewName.j('[', ']')).uq(" ");
			v_tempSource_1.uq("RENAME TO [").uq(newViewName).uq("]");
			ds_2 = new CommandInfo(CacheCommand.p(v_tempSource_1.ToString()), 1);

			if (this.Logger != null)
			{
				this.Logger.LX(4, "", "Executing SQL: '" + ds_2.K().D() + "'.");
			}
			try
			{
				DataReader ds_3 = this.GetDataAccess().f(ds_2, new CommandParameters(), 0);
				if (this.Logger != null)
				{
					this.Logger.LX(3, "", "Executed SQL: '" + ds_2.K().D() + "'.");
				}
				DataReader v_result_4 = ds_3;
				return v_result_4;
			}
			catch (Exception tx)
			{
				if (this.Logger != null)
				{
					this.Logger.LX(1, "", "Error: " + DataHelper.ki(tx));
				}
				throw tx;
			}
		}

		private DataReader ExecuteSource(string referenceName, CommandParameters v_dictionary_1, int csop)
		{
			// A new statement from YS.LR runs the generated SQL with the options passed in; an oT
			// statement gets Q(1) first.
			CacheStatementBase v_stmt_2 = new YS().LR(Session, 1, referenceName);
			if ((object)v_stmt_2 is oT)
			{
				((oT)(object)v_stmt_2).Q(1);
			}
			v_stmt_2.SetOptions(csop);
			DataReader v_result_3 = v_stmt_2.Execute(v_dictionary_1);
			return v_result_3;
		}

		/*---------------------------------------------------------
		 * Caches the clause with a side effect that it intercepts the source data
		 * and store to the cache region.
		 * --------------------------------------------------------*/
		private DataReader CacheData()
		{
			CR cachingDs = this.GetBulkTransfer();

			iu v_cacheQuery_0 = Command.Lr();
			QueryDefinitionSource vCs = (QueryDefinitionSource)(object)v_cacheQuery_0.o();
			int v_cs_2 = this.Options;

			// Options are forced to 2 whenever Rules.l is 1 or less.
			if (this.Rules.l <= 1)
			{
				v_cs_2 = 2;
			}

			// The cache plan is rendered to SQL in the session's dialect and run as a source
			// query. Its reader, possibly wrapped, is then handed to the bulk transfer along with
			// the target and Rules.
			SqlDialects lDriver = SqlDialects.p();
			lDriver.Z(Session.hP());
			lDriver.m(vCs);
			String v_sql_3 = lDriver.x();
			DataReader v_source_5 = this.ExecuteSource(v_sql_3, Arguments, v_cs_2);
			Vl v_filter_6 = this.BuildTransform();
			// The reader is wrapped only when BuildTransform returns a transform. The command
			// built here becomes the cursor's context command.
			if (v_filter_6 != null)
			{
				CacheCommand friendlyCommand = new CacheCommand(v_sql_3, (PlanNode)(object)vCs, Jl.CompleteNoInnerAlias);
				v_source_5 = new TransformCursor(v_filter_6, friendlyCommand, v_source_5);
			}
			DataReader v_result_1;
			try
			{
				ddW cacheResult = cachingDs.X(v_source_5, v_cacheQuery_0.MJ(), this.Rules);
				v_result_1 = CacheStatement.CreateCacheResult(cacheResult, Session);
			}
			catch (Exception tx)
			{
				if (this.Logger != null)
				{
					this.Logger.LX(0, "", "Cache failed: " + DataHelper.ki(tx));
				}
				throw tx;
			}
			finally
			{
				// Closing the source is best effort: a close error is dropped, so it cannot
				// replace the result or the exception already raised.
				try
				{
					if (v_source_5 != null)
					{
						v_source_5.Close();
					}
				}
				catch (Exception)
				{
				}
			}
			return v_result_1;
		}

		public DataReader DeleteFromCache()
		{
			iu vq = Command.Lr();
			try
			{
				SP vdd = vq.MJ();
				// If q returns null, returns an empty KeyInfo array or throws, nothing is deleted
				// and uo(0) is returned.
				KeyInfo[] c = GetDataAccess().q(vdd.F(), vdd.T(), vdd.j());
				if (c == null || c.Length < 1)
				{
					return new uo(0);
				}
			}
			catch (Exception)
			{
				return new uo(0);
			}
			CR cachingDs = this.GetBulkTransfer();

			mi vStatement = (mi)(object)vq.o();
			SqlDialects lDriver = SqlDialects.p();
			lDriver.Z(Session.hP());
			lDriver.m(vStatement);
			String v_sql_3 = lDriver.x();
			DataReader v_source_5 = this.ExecuteSource(v_sql_3, Arguments, this.Options);

			try
			{
				ddW cacheResult = cachingDs.X(v_source_5, vq.MJ(), this.Rules);
				// The figure cacheResult.l is the same one CreateCacheResult reports as
				// AFFECTED_ROWS.
				return new uo(cacheResult.l);
			}
			catch (Exception tx)
			{
				if (this.Logger != null)
				{
					this.Logger.LX(0, "", "Delete from Cache failed: " + DataHelper.ki(tx));
				}
				throw tx;
			}
			finally
			{
				try
				{
					if (v_source_5 != null)
					{
						v_source_5.Close();
					}
				}
				catch (Exception)
				{
				}
			}
		}

		private string CreateScriptFolder()
		{
			if (!DataHelper.dQ(this.Rules.A))
			{
				string tm2 = PQ.D(this, LocalTimeValue.m());
				PQ.o(tm2, true);
				return tm2;
			}
			return null;
		}

		private void RemoveScriptFolder(string v_tempDDLScriptFolder_0)
		{
			if (!DataHelper.dQ(v_tempDDLScriptFolder_0))
			{
				PQ.A(v_tempDDLScriptFolder_0);
			}
		}

		private CR GetBulkTransfer()
		{
			CR writable;
			// cachedDataContext wins when set, but it must also be a CR. Otherwise the connection
			// from PrepareCache is used, and an exception is thrown when neither exists.
			if (this.cachedDataContext != null)
			{
				if ((object)this.cachedDataContext is CR)
				{
					writable = (CR)(object)this.cachedDataContext;
				}
				else
				{
					throw new Exception("Unable to cast the DataContext to IBulkTransfer.");
				}
			}
			else if (transfer == null)
			{
				throw new Exception("Unable to cast the DataContext to IBulkTransfer.");
			}
			else
			{
				writable = transfer;
			}
			return writable;
		}

		private DataAccessBase GetDataAccess()
		{
			DataAccessBase ds;
			// Uses the same precedence as GetBulkTransfer, except that the fallback connection
			// must be a DataAccessBase.
			if (this.cachedDataContext != null)
			{
				ds = this.cachedDataContext;
			}
			else
			{
				if (!((object)transfer is DataAccessBase))
				{
					throw new Exception("Unable to cast the Transfer to IDataAccess.");
				}

				ds = (DataAccessBase)(object)transfer;
			}
			return ds;
		}

		private DataAccessBase FindTransaction(string v_tranId_0)
		{
			// Returns null for an identifier rejected by DataHelper.dQ or not registered;
			// PrepareCache turns that null into the "does not exist" error.
			if (!DataHelper.dQ(v_tranId_0))
			{
				string vid = DataHelper.dR(v_tranId_0);
				lock (CacheStatement.Transactions)
				{
					if (CacheStatement.Transactions.ContainsKey(vid))
					{
						return CacheStatement.Transactions.N(vid);
					}
				}
			}
			return null;
		}

		private Vl BuildTransform()
		{
			Vl filter = this.resultIterator;

			// For example, with F = 30 and a caller transform T the result is ChainedTransform(T,
			// limit). With F = 0 and L false, T is returned unchanged, and it may be null.
			if (this.Rules.F > 0 || this.Rules.L)
			{
				Vl ft = new ColumnLimitTransform(this.Rules.F, this.Rules.L);
				filter = filter == null ? ft : new ChainedTransform(filter, ft);
			}

			Vl v_result_0 = filter;
			return v_result_0;
		}

		private static CachedReader CreateCacheResult(ddW a, CacheHost v_context_1)
		{
			PlanNode json = new Sl((xl)null);
			ResultSet<iZ> v_immediateValuesFields_2 = new ResultSet<iZ>();
			// The result has one row with four columns, and the two error columns are written only
			// when awg is set.
			v_immediateValuesFields_2.Add(CreateField("LAST_RECORD_MAX_TIME", 6, 0));
			v_immediateValuesFields_2.Add(CreateField("AFFECTED_ROWS", 11, 0));
			v_immediateValuesFields_2.Add(CreateField("LAST_ERROR_CODE", 16, 50));
			v_immediateValuesFields_2.Add(CreateField("LAST_ERROR_MESSAGE", 16, 2000));
			json.bt(v_immediateValuesFields_2);

			StringList<ColumnInfo> v_rows_3 = new StringList<ColumnInfo>();
			ColumnInfo gc = PZ.K();
			// A null y gives a null maximum time.
			gc.WJ("LAST_RECORD_MAX_TIME", a.y == null ? null : a.y.II(""));
			gc.WJ("AFFECTED_ROWS", a.l + "");
			if (a.awg != null)
			{
				// The error code is always written as an empty string; only the message carries
				// the error text.
				gc.WJ("LAST_ERROR_CODE", "");
				gc.WJ("LAST_ERROR_MESSAGE", DataHelper.ki(a.awg));
			}
			v_rows_3.Add(gc);

			CachedReader V_result_4 = new CachedReader(v_rows_3, json, v_context_1, (CacheStatementBase)null);
			return V_result_4;
		}

		/*---------------------------------------------------------
		 * Create a field instance according to specified column name, column type,
		 * column size.
		 * 
		 *---------------------------------------------------------*/
		private static iZ CreateField(string v_fieldName_0, int v_subType_1, int v_columnSize_2)
		{
			mu v_field_3 = new mu(v_fieldName_0);
			md x = new md(new KeyInfo(v_fieldName_0, v_subType_1, v_columnSize_2));
			x.I = v_fieldName_0;
			v_field_3.g(x);
			iZ v_result_4 = v_field_3;
			return v_result_4;
		}
		/* a hashtable stores running transaction instances */
		public static AccessDictionary<string, DataAccessBase> Transactions = new AccessDictionary<string, DataAccessBase>();
	}
}
