using System;
using System.Diagnostics;

namespace QueryRewriting
{
	/// <summary>
	/// Executes queries that may be answered from the cache.
	/// </summary>
	internal abstract class CacheQueryBase : QueryExecutor2
	{
		/// <summary>
		/// Gets the node that executes the query when no cache path applies.
		/// </summary>
		/// <returns>The node.</returns>
		protected internal abstract IItemCollection BuildQuery();

		/// <summary>
		/// Sets the cache mode.
		/// </summary>
		/// <param name="cache">The cache setting.</param>
		public void SetCacheMode(int cache)
		{
			this.CacheMode = cache;
		}

		/// <summary>
		/// Checks that the data source is available before executing.
		/// </summary>
		protected internal override void OnBeforeExecute()
		{
			// The availability checks run only when bit value 2 of the default fetch size is set;
			// otherwise a missing data source is not reported here.
			if ((GetDefaultFetchSize() & 2) > 0)
			{
				if (dataSource == null)
				{
					throw ErrorMessages2.CreateException(240);
				}

				if (!dataSource.b())
				{
					throw ErrorMessages2.CreateException(201);
				}
			}
		}

		/// <summary>
		/// Validates the statement.
		/// </summary>
		public override void ValidateQuery()
		{
			base.ValidateQuery();

			if (!dataSource.bg())
			{
				ApplyCatalogFilter();
			}
			// Select-into statements in pass-through mode must pass the read-only check.
			if (isPassThrough && query.Y() == ChangeOperation.Single)
			{
				CheckReadOnly(TraceFlags.SelectInto, "SELECTINTO");
			}
		}

		/// <summary>
		/// This method sets the cache mode to its default if not yet set.
		/// </summary>
		public override void PrepareExecution()
		{
			// Mode 0 means unset: 2 selects autocache, which needs no hint from Sn() and the
			// autocache session option on; 1 is the normal path.
			if (CacheMode == 0)
			{
				if (query.Sn() == null && session.Po("autocache", false))
				{
					CacheMode = 2;
				}
				else
				{
					CacheMode = 1;
				}
			}
			if (query.l() != null && query.l().Th() != null)
			{
				new SortedColumnRewriter().VisitStatement(query);
			}
			// Base preparation is skipped when the capabilities report p(); CreatePlan also tests
			// p() before the native path.
			if (!this.capabilities.p())
			{
				base.PrepareExecution();
			}
		}

		/// <summary>
		/// This method builds the node that executes the query.
		/// </summary>
		/// <returns>The node.</returns>
		public override IItemCollection CreatePlan()
		{
			bool repositioning = CacheFlagTests.HasBitTwo(executionFlags);
			if (repositioning)
			{
				if (HasTableFunction(query.l()))
				{
					// Only a table function named ExecSp takes the stored-procedure path; a null
					// result falls through to the later paths.
					if (query.l() != null && query.l().Tv() != null && StringUtil2.uQ("ExecSp", query.l().Tv().GetName()))
					{
						IItemCollection rband = ExecuteStoredProcedure();
						if (rband != null)
						{
							return rband;
						}
					}
				}
				else if (!session.PQ(OptionKey.allowSelectFromNoTable, false))
				{
					// A statement with no table is allowed only when every projected column passes
					// NameNormalizer.Nt; it yields an empty result with the requested columns.
					if (query.l() != null && query.l().W().Equals(""))
					{
						ExpressionList<Expression2> columns = query.l().Th();
						using (ListEnumerator<Expression2> itrColumns = columns.c())
						{
							while (itrColumns.MoveNext())
							{
								Expression2 col = itrColumns.Current;
								if (!NameNormalizer.Nt(col))
								{
									throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ERROR_EXECUTING_SQL, "The table name is not specified.");
								}
							}
						}

						IItemCollection emptyResult = new ResultSetBuilder(session, null)
								.CreateFromColumns(new ColumnInfo2[0], new ColumnList<RowValues>())
								.GetResult();

						QueryContext whereClause = new QueryContext(session, null, new ColumnInfo2[0]);
						whereClause.SetOption(OptionKey.leftColumn, "Disable");

						FilteredResultSet filtered = new FilteredResultSet(session, query.c(), emptyResult);
						filtered.SetDataSource(new ColumnResolver2(emptyResult.GetAllItems()));
						filtered.SetRowSource(whereClause);
						filtered.SetUseSourceName(false);
						filtered.Initialize();

						return filtered;
					}
					else
					{
						ICommandText tableView = query;
						Qat tableViewHandler = new Qat(session.PQ(OptionKey.disableDecodeFullRange, false));
						
						tableViewHandler.W(tableView.c().Te());
						tableViewHandler.R(dataSource.Qy());

						ExpressionList<Expression2> whereColumns = tableView.c().Th();
						QFn select = GetSchemaLoader(session, tableView.c());
						for (int i = 0; i < whereColumns.l(); i++)
						{
							// Each column is resolved in turn and the first resolution error is
							// thrown at once, so later columns are not checked.
							select.D(whereColumns.t(i), tableViewHandler);

							if (tableViewHandler.R() != null)
							{
								throw tableViewHandler.R();
							}
						}

						// With no object name, only the column shape is returned with zero rows.
						if (objectName == null)
						{
							return new ResultSetBuilder(dataSource, null)
									.CreateFromColumns(tableViewHandler.c().ToArray(), new ColumnList<RowValues>())
									.GetResult();
						}

						return new ResultSetBuilder(session, null)
								.CreateQueryResult(query, tableViewHandler.c(), null, objectName);
					}
				}
			}

			// Base tables that are table functions are sent straight to the native executor,
			// bypassing the cache.
			if (!this.capabilities.p() && HasDirectTableFunction(query))
			{
				NativeQueryExecutor nativeExecutor = new NativeQueryExecutor(dataSource, session.yP());
				this.preparedStatement = nativeExecutor.GetItem(new ConnectionSource(query, this.GetTimeout(), null, null));
				return nativeExecutor.GetItemOptions(this.preparedStatement, this.boundParameters, GetFlags());
			}
			
			// With change tracking, results come from the schema cache as an empty materialized
			// set with the filter applied.
			if (base.trackChanges)
			{
				ICommandText tableView = GetCursor();

				MaterializedResultSet selectIntoB = new MaterializedResultSet(session, tableView.c(), new ResultList<ResultRow>());
				selectIntoB.Setup(schemaCache);

				return new ResultSetBuilder(session, selectIntoB)
				  .ApplyFilter(new FormulaFactory(), tableView.c(), true)
				  .GetResult();
			}
			
			string viewSchemaName = dataSource.rx("UserViewsSchemaName");
			// An empty setting falls back to the schema "UserViews".
			if (StringUtil2.CZ(viewSchemaName))
			{
				viewSchemaName = "UserViews";
			}
			CacheTableFilter v = new CacheTableFilter(viewSchemaName);
			v.VisitStatement(query);

			// Autocache is skipped while repositioning and for statements that touch the user
			// views schema, since those tables are not loaded into the cache.
			if (!repositioning && !v.IsMatched() && CacheMode == 2)
			{
				// autocache means the tables are loaded into the cache first, then the query runs against the cache.
				ExpressionList<SelectQuery> ranges = NameNormalizer.A(query.c());
				try
				{
					for (int indexer = 0; indexer < ranges.l(); indexer++)
					{
						PopulateCache(ranges.t(indexer));
					}
				}
				catch (Exception e)
				{
					// Any failure while loading any table is wrapped into one SQL error; tables
					// loaded before the failure stay loaded.
					throw
					SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ERROR_EXECUTING_SQL, "AutoCache execution failed. " +
					"Please delete the cache data or disable AutoCache and try again. " +
					"Error:{0}", e, StringUtil2.xq(e));
				}
				CachedQueryExecutor cacheExecutor = new CachedQueryExecutor();

				ICommandText viewLevel = (ICommandText)query.TT();

				wPj tableNameSpecs = wPj.U(session.yu(), null, null);

				// maps each column of each table to a unique name used in the statement sent to the cache.
				int fromclause = ranges.l();
				PropertyDictionary<string, string> columnIndexMap = new PropertyDictionary<string, string>();
				PropertyDictionary<string, ColumnInfo2> columnDetailsMap = new PropertyDictionary<string, ColumnInfo2>();
				wFK uniqueNameMap = new wFK();
				for (int indexer = 0; indexer < fromclause; indexer++)
				{
					SelectQuery curRange = ranges.t(indexer);
					ColumnList2 columnData = ColumnMapRewriter.D((IConnectionHost)session, curRange.GetCatalog(), curRange.GetSchema(), curRange.GetName());

					int innerCount = columnData.Count();
					for (int columnIndex = 0; columnIndex < innerCount; columnIndex++)
					{
						ColumnInfo2 column = columnData.GetItemAt(columnIndex);

						// ResolveConflict checks the names already recorded so two tables' columns
						// with the same name get distinct names in the cache statement.
						string uniqueName = ColumnNameResolver.ResolveConflict(columnIndexMap, curRange, column.J(), tableNameSpecs.cko, tableNameSpecs.ckm ? false : true);

						// The key is the rendered table plus the bracketed column, such as
						// "t[id]", passed through Cf.
						string columnTableName = StringUtil2.Cf(curRange.Render() + "[" + column.J() + "]");
						columnIndexMap.W(columnTableName, uniqueName);
						columnDetailsMap.W(uniqueName, column);
						
						uniqueNameMap.D(curRange.GetCatalog(), curRange.GetSchema(), curRange.GetName(), column.J());
						uniqueNameMap.D(curRange.GetCatalog(), curRange.GetSchema(), curRange.GetName(), column.J(), uniqueName);
					}
				}
				// The view-level statement is rewritten with the unique names before it is sent to
				// the cache.
				uniqueNameMap.rd(viewLevel);

				QueryRewriter2 vl = new QueryRewriter2();
				vl.SetOptionFlags(1);
				vl.VisitStatement(viewLevel);

				cacheExecutor.SetDataSource(dataSource);
				cacheExecutor.SetQuery(viewLevel);
				cacheExecutor.SetTimeout(1);
				cacheExecutor.RefreshObjectName();
				cacheExecutor.SetStatementFactory(session.rz(false));
				IItemCollection newColumns = cacheExecutor.ExecuteStatement(this.boundParameters);
				
				ColumnInfo2[] projection = newColumns.GetAllItems();
				ColumnInfo2[] anothercopy = new ColumnInfo2[projection.Length];

				ICommandText source = query;
				if (query.l() != null && query.l().S())
				{
					source = aw.R(query, this);
				}

				ExpressionList<Expression2> columns = source.c().Th();

				// Assumes the cache result has the same column order and count as the source
				// projection; index i of one matches index i of the other.
				for (int index = 0; index < projection.Length; index++)
				{
					Expression2 curColumn = columns.t(index);
					ColumnInfo2 curItem = projection[index];
					ColumnInfo2 origColumn = columnDetailsMap.Y(curItem.J());

					// Columns not found in the map, such as expressions, keep the cache's
					// descriptor but take the query's name and alias.
					if (origColumn == null)
					{
						string effectiveTN = curColumn.A() ? curColumn.t() : curColumn.F();
						anothercopy[index] = ColumnInfo3.FromDescriptor(index, null, null, curColumn.F(), effectiveTN, curItem);
					}
					else
					{
						string effectiveTN = curColumn.A() ? curColumn.t() : curColumn.F();
						// An explicit type on the query column overrides the table's type name.
						string effectiveST = curColumn.TB() == null ? origColumn.Y() : curColumn.TB().O();

						anothercopy[index] = ColumnInfo3.FromDescriptor(index, origColumn.Y(), effectiveST, curColumn.F(), effectiveTN, origColumn);
					}
				}

				// now execute the new statement.
				ParameterizedScriptWrapper result = new ParameterizedScriptWrapper(session, newColumns, anothercopy);

				return result;
			}

			return BuildQuery();
		}

		/// <summary>
		/// Applies the options of the statement.
		/// </summary>
		/// <param name="rdcf">The statement.</param>
		public override void ApplyOptions(ICommandText rdcf)
		{
			base.ApplyOptions(rdcf);
		}

		/// <summary>
		/// Loads the data of the given table into the cache.
		/// </summary>
		/// <param name="table">The table to cache.</param>
		private void PopulateCache(SelectQuery table)
		{
			Printer printer = Printer.b();
			SyncRequestFilter request = new SyncRequestFilter(null);
			request.iM(table);
			printer.k(request);

			QtO cacheStatement = new QtO(false);
			cacheStatement.SetDataSource(dataSource);
			cacheStatement.SetQuery(ICommandText.J(printer.V()));
			cacheStatement.SetTimeout(1);
			cacheStatement.RefreshObjectName();

			ConnectionDescriptor2[] connections = dataSource.D(table.GetCatalog(), table.GetSchema(), table.GetName());
			// A table with no connection descriptors sets ckp on the cache statement.
			if (connections.Length == 0 && cacheStatement.l != null)
			{
				cacheStatement.l.ckp = true;
			}
			// Tolerance defaults to 600 when the session does not set CacheTolerance.
			cacheStatement.e = session.Py("CacheTolerance", 600);
			// Values missing from the statement are taken from the session.
			if (cacheStatement.l != null && StringUtil2.CZ(cacheStatement.l.b))
			{
				cacheStatement.l.b = session.yo().H();
			}
			if (cacheStatement.l != null && StringUtil2.CZ(cacheStatement.l.X))
			{
				cacheStatement.l.X = session.yo().U();
			}

			cacheStatement.ExecuteStatement(new BindParameterList());
		}

		/// <summary>
		/// Determines the statement to run against the cache.
		/// </summary>
		/// <returns>A viewLevel.</returns>
		protected internal ICommandText GetCursor()
		{
			ICommandText arg1 = ResolveSource(null);
			return arg1;
		}

		/// <summary>
		/// Determines the statement to run against the cache.
		/// </summary>
		/// <returns>A viewLevel.</returns>
		protected internal ICommandText ResolveSource(string ch)
		{
			GetSchemaCache();

			ICommandText viewLevel = query;
			if (query.l() != null && query.l().S())
			{
				viewLevel = aw.R(query, this);
			}

			return viewLevel;
		}
		
		/// <summary>
		/// Performs a short form execution path if the table specified is an ExecSP.
		/// </summary>
		/// <returns>The query node.</returns>
		private IItemCollection ExecuteStoredProcedure()
		{
			if (query.l() != null)
			{
				ColumnSetNode rdcf = query.l();
				SelectQuery table = rdcf.Tv();
				if (table != null && table.HasSource())
				{
					if (StringUtil2.uQ("ExecSp", table.GetName()))
					{
						ExpressionList<Expression2> parameters = table.GetSource().S();

						if (parameters != null && parameters.l() > 0)
						{
							// The first parameter of ExecSp names the procedure; with none an
							// error is thrown.
							objectName = ExecProcedureCommand.BuildProcedure(parameters.t(0));
						}
						else
						{
							throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ERROR_EXECUTING_SQL, "There are no parameters specified in the ExecSP TableValueFunction.");
						}
					}
				}
			}
			IItemCollection subSelect = ExecProcedureCommand.ExecuteSchemaOnly(dataSource, query, objectName);

			return subSelect;
		}

		/// <summary>
		/// Determines if there are any TableValueFunction specifications in the TableSpec supplied.
		/// </summary>
		/// <param name="tbl">Table to check for TableValueFunction specifications.</param>
		/// <returns>True if TableValueFunction exists in the TableSpec supplied, false otherwise.</returns>
		private static bool HasTableFunction(ColumnSetNode tbl)
		{
			if (tbl != null)
			{
				SelectQuery table = tbl.Tv();
				if (table != null)
				{
					if (table.HasNestedSource())
					{
						// Nested sources are followed down, so a table function inside a subquery
						// also counts.
						return HasTableFunction(table.GetNestedSource());
					}
					else if (table.HasSource())
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Determines if the base table of the statement is a TableValueFunction.
		/// </summary>
		/// <param name="tbl">Statement to check.</param>
		/// <returns>True if the base table is a TableValueFunction, false otherwise.</returns>
		private static bool HasDirectTableFunction(ICommandText tbl)
		{
			// Unlike HasTableFunction, only the top-level base table is checked.
			if (tbl.l() != null)
			{
				ColumnSetNode pivot = tbl.l();
				SelectQuery pivotBaseTable = pivot.Tv();
				if (pivotBaseTable != null && pivotBaseTable.HasSource())
				{
					return true;
				}
			}

			return false;
		}

		protected internal int CacheMode = 0;

		/// <summary>
		/// Inner Class to determine if the statement uses a table of the given schema
		/// </summary>
		internal sealed class CacheTableFilter : SqlTreeRewriter
		{
			private bool matched;
			private string schemaName;

			public CacheTableFilter(string schemname)
			  : base()
			{
				schemaName = schemname;
				matched = false;
			}

			public bool IsMatched()
			{
				return matched;
			}

			protected override SelectQuery RewriteTableSource(SelectQuery table)
			{
				// Schema names are compared with uQ; one match anywhere in the statement sets the
				// flag for good.
				if (StringUtil2.uQ(table.GetSchema(), this.schemaName))
				{
					matched = true;
				}

				return base.RewriteTableSource(table);
			}
		}
	}
}
