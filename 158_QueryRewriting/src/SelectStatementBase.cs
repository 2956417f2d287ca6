/*
 * Base for SELECT commands. It checks connection state and restrictions, decides a cache mode, and
 * chooses how to produce the result reader. CreateStatement tries these paths in order: a special
 * plan when FlagTests.HasFlagTwo(RowLimit) holds, a table-function source, an in-memory cursor
 * when IsEnabled, an AutoCache path, and finally the subclass's CreatePlan. The AutoCache path
 * refreshes each referenced table's cache and runs a query whose columns are renamed to cache
 * names. CacheMode must be set by PrepareForExecution or SetCacheMode before CreateStatement reads
 * it, and UserViewsFilter keeps queries on the user views schema off the cache path.
 */
using cdo19x;
using cdo94k;
using cdo95k;
using cdo108k;
using cdo130k;
using ckr;
using us.sk;
using System;

namespace QueryRewriting
{    
    abstract internal class SelectStatementBase : QueryCommandBase
    {
		/// <summary>
		/// 0 means undecided. PrepareForExecution picks 1 or 2, and only 2 allows the AutoCache
		/// path.
		/// </summary>
		protected internal int CacheMode = 0;

		public void SetCacheMode(int value)
		{
			CacheMode = value;
		}

		protected internal override void OnBeforeExecute()
		{
			// The connection checks run only when bit 2 of GetRetryLimit() is set: a missing
			// connection throws error 240, and t() being false throws 201.
			if ((GetRetryLimit() & 2) > 0)
			{
				if (ActiveConnection == null)
					throw BH.i(240);
				if (!ActiveConnection.t())
					throw BH.i(201);
			}
		}

		public override void CheckCapabilities()
		{
			base.CheckCapabilities();
			// Schema restrictions are applied only when HB() is false.
			if (!ActiveConnection.HB())
				ApplySchemaRestrictions();
			if (PassthroughEnabled && CurrentQuery.Y() == OperationType.SELECTINTO)
				CheckReadOnlyRestriction(TraceOptions.FilterLogSettingsFlag, "SELECTINTO");
		}
		

		public override void PrepareForExecution()
		{
			// Example: with dx() null and autocache true the mode is 2; a non-null dx() or
			// autocache off (the default) gives 1. A value already set through SetCacheMode is
			// kept.
			if (CacheMode == 0)
				CacheMode = CurrentQuery.dx() != null || !Context.dU("autocache", false) ? 1 : 2;
			
			if(CurrentQuery.B() != null && CurrentQuery.B().GetDefinitionColumns() != null)
				 new ColumnListFilter().Visit(CurrentQuery);
			// The base preparation is skipped when Capabilities.N() holds.
			if (!Capabilities.N())
				base.PrepareForExecution();
		}

		protected internal abstract DataReaderWrapper CreatePlan();
		
		public override DataReaderWrapper CreateStatement()
		{
			// The flag is kept in a variable because the AutoCache path also requires it to be
			// false.
			bool specialPlanRequested = FlagTests.HasFlagTwo(RowLimit);
			if(specialPlanRequested)
			{
				DataReaderWrapper specialResult = TryBuildSpecialPlan();
				if (specialResult != null)
					return specialResult;
			}

			// Table-function sources run through a QMX source built from the connection instead of
			// the default statement factory.
			if (!Capabilities.N() && UsesTableFunction(CurrentQuery))
			{
				IDataSource source = new QMX(ActiveConnection, Context.Un());
				CurrentStatement = source.nZ(new IOptions(CurrentQuery, GetTimeout(), null, null));
				return source.VQ(CurrentStatement, Parameters, GetRowLimit());
			}
			if(IsEnabled)
			{
				QueryDefinition query = GetDefaultQuery();
				InMemoryCursor cursor = new  InMemoryCursor(Context, query.j(), new ValueList<IStringList>());
				cursor.Prepare(ColumnMap);
				return new ResultSetBuilder(Context, cursor).WithTransform(new ResultBuilder(), query.j(), true).GetCurrent();
			}
			
			// The views schema falls back to "UserViews" when uu holds for the configured name.
			string schemaName = ActiveConnection.ym("UserViewsSchemaName");
			if (StringUtil.uu(schemaName))
				schemaName = "UserViews";
			
			SelectStatementBase.UserViewsFilter filter = 
				new  SelectStatementBase.UserViewsFilter(schemaName);
			filter.Visit(CurrentQuery);
			// AutoCache runs only for a normal request, with no table in the views schema, and
			// with CacheMode 2.
			if (!specialPlanRequested && !filter.IsMatched() && CacheMode == 2)
			{
				ColumnCollection<MappingSpec> tables = SqlHelpers.CollectQueries(CurrentQuery.j());
				// A failure while refreshing any table is rethrown as a General error that asks
				// the user to delete the cache data or disable AutoCache.
				try
				{
					for(int index = 0; index < tables.j(); index++)
						RefreshCache(tables.N(index));
				}
				catch (Exception ex)
				{
					throw CacheErrorFactory.W(ErrorCode.General, "AutoCache execution failed. Please delete the cache data or disable AutoCache and try again. Error:{0}", ex, StringUtil.hR(ex));
				}

				ShowStatement cacheQuery = new ShowStatement();
				QueryDefinition query = (QueryDefinition)CurrentQuery.RV();
				jXw cacheSettings = jXw.j(Context.Ul(), null, null);
				int tableCount = tables.j();
				LookupTable<string, string> cacheNames = new LookupTable<string, string>();
				LookupTable<string, ColumnDescriptor> columnsByCacheName = new LookupTable<string, ColumnDescriptor>();
				jMe columnRenamer = new  jMe();
				ValueList<string> visitedTables = new  ValueList<string>();
				for(int index = 0; index < tableCount; index++)
				{
					// Tables are deduplicated by u(), so a table named twice is mapped once.
					if(visitedTables.Contains(tables.N(index).u()))
						continue;
					visitedTables.Add(tables.N(index).u());
					MappingSpec table = tables.N(index);
					ColumnMapping tableColumns = DataTypeConverter.VH(Context, table.j(), table.L(), table.M());
					int columnCount = tableColumns.j();
					for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
					{
						ColumnDescriptor column = tableColumns.o(columnIndex);
						string cacheName = QlO.M(cacheNames, table, column.GetNativeTypeName(), cacheSettings.cro, !cacheSettings.D);
						// Example: a table whose u() is T and a column A give the key built from
						// "T[A]", which maps to that column's cache name.
						string text = StringUtil.Gn(table.u() + "[" + column.GetNativeTypeName() + "]");
						cacheNames.j(text, cacheName);
						columnsByCacheName.j(cacheName, column);
						columnRenamer.i(table.j(), table.L(), table.M(), column.GetNativeTypeName());
						columnRenamer.i(table.j(), table.L(), table.M(), column.GetNativeTypeName(), cacheName);
					}
				}

				// The copied query has its columns renamed to cache names, and is then run through
				// a ShowStatement on the source from Context.yZ(false) with timeout 1.
				columnRenamer.yV(query);
				jRQ cacheRewriter = new  jRQ();
				cacheRewriter.i(1);
				cacheRewriter.yV(query);
				cacheQuery.SetConnection(ActiveConnection);
				cacheQuery.SetQuery(query);
				cacheQuery.SetTimeout(1);
				cacheQuery.CaptureTarget();
				cacheQuery.j((IDataSource)Context.yZ(false));
				DataReaderWrapper cacheResult = cacheQuery.Execute(Parameters);
				ColumnDescriptor[] cacheColumns = cacheResult.pd();
				
				// Descriptors are built by position: the cache column at index i is paired with
				// the select column at index i of the query, which is rewritten when
				// B().GetColumnNames() holds.
				ColumnDescriptor[] resultColumns = new ColumnDescriptor[cacheColumns.Length];
                query = CurrentQuery;
				if (CurrentQuery.B() != null && CurrentQuery.B().GetColumnNames())
					query = PlanRewriter.k(CurrentQuery, this);
				ColumnCollection<NamedReference> selectColumns = query.j().GetDefinitionColumns();
				for (int index = 0; index < cacheColumns.Length; index++)
				{
					NamedReference selectColumn = selectColumns.N(index);
					ColumnDescriptor cacheColumn = cacheColumns[index];
					ColumnDescriptor sourceColumn = columnsByCacheName.t(cacheColumn.GetNativeTypeName());
					// A cache column with no source entry keeps its own descriptor and null schema
					// fields. A matched column takes its schema from the source column, and its
					// owner from the select column's owner when one is set.
					if(sourceColumn == null)
					{
						string text = selectColumn.IsDelimited() ? selectColumn.GetAlias() : selectColumn.GetName();
						resultColumns[index] = ErrorInfo.FromErrorData(index, null, null, selectColumn.GetName(), text, cacheColumn);
					}
					else
					{
						string text = selectColumn.IsDelimited() ? selectColumn.GetAlias() : selectColumn.GetName();
						string owner = selectColumn.GetOwner() == null ? sourceColumn.GetSchemaName() : selectColumn.GetOwner().v();
						resultColumns[index] = ErrorInfo.FromErrorData(index, sourceColumn.GetSchemaName(), owner, selectColumn.GetName(), text,  sourceColumn);
					}
				}

				return new QBe(Context, cacheResult, resultColumns);
			}
			return CreatePlan();
		}

		public DataReaderWrapper TryBuildSpecialPlan()
		{
			// A procedure source is executed only when its identifier matches "ExecSp". A null
			// procedure result falls through to the final return of null.
			if(IsStoredProcedureSource(CurrentQuery.B()))
			{
				if(CurrentQuery.B() != null && CurrentQuery.B().GetIdentifier() != null && StringUtil.nk("ExecSp", CurrentQuery.B().GetIdentifier().M()))
				{
					DataReaderWrapper procedureResult = ExecuteStoredProcedure();
					if(procedureResult != null)
						return procedureResult;
				}
			}
			else if (!Context.dy(ConnectionFlag.QueryPassthrough, false))
			{
				// A select whose keyword equals "" may contain only constant columns, otherwise it
				// fails with "The table name is not specified."; it then gets an empty,
				// column-less reader with caching disabled.
				if (CurrentQuery.B() != null && CurrentQuery.B().GetKeyword().Equals(""))
				{
					ColumnCollection<NamedReference> selectColumns = CurrentQuery.B().GetDefinitionColumns();
					foreach(NamedReference column in selectColumns)
					{
						if(!SqlHelpers.IsConstantExpression(column))
							throw CacheErrorFactory.W(ErrorCode.General, "The table name is not specified.");
					}
					DataReaderWrapper emptyResult = new  ResultSetBuilder(Context, null).WithColumnList(new ColumnDescriptor[0], new ItemList<StringList2>()).GetCurrent();
					CreateDefaultStore store = new  CreateDefaultStore(Context, null, new  ColumnDescriptor[0]);
					store.j(ConnectionFlag.RowCaching, "Disable");
					DirectResultSetReader reader = new  DirectResultSetReader(Context, CurrentQuery.j(), emptyResult);
					reader.SetFieldResolver(new Qje(emptyResult.pd()));
					reader.SetCursor(store);
					reader.SetUseAliases(false);
					reader.Initialize();
					return reader;
				}

				QueryDefinition query = CurrentQuery;
				// Each select column is resolved into the schema builder, and the first error the
				// builder records is thrown.
				ColumnSchemaBuilder schemaBuilder = new  ColumnSchemaBuilder(Context.dy(ConnectionFlag.CaseSensitiveColumns, false));
				schemaBuilder.SetPreserveColumnNames(query.j().IsReadOnly());
				schemaBuilder.SetFilter(ActiveConnection.HG());
				ColumnCollection<NamedReference> columns = query.j().GetDefinitionColumns();
				var columnMapping = GetMetadataQuery(Context, query.j());
				for (int index = 0; index < columns.j(); index++)
				{
					columnMapping.t(columns.N(index), schemaBuilder);
					if(schemaBuilder.GetException() != null)
						throw schemaBuilder.GetException();
				}
				// Without a Target, the result carries column descriptors and no rows; with one,
				// CreateRowSet builds it for Target.
				if(Target == null)
					return new ResultSetBuilder(ActiveConnection, null).WithColumnList(schemaBuilder.GetResultSet().F(), new ItemList<StringList2>()).GetCurrent();
				return new ResultSetBuilder(Context, null).CreateRowSet(CurrentQuery, schemaBuilder.GetResultSet(), null, Target);
			}

			// Reached for procedure sources that give no result and when QueryPassthrough is on.
			return null;
		}

		private void RefreshCache(MappingSpec table)
		{
			// A jjR statement for the table is rendered to text and run as a DeleteStatement2
			// command with timeout 1.
			CodeContext formatter = CodeContext.N();
			jjR cacheStatement = new jjR(null);
			cacheStatement.SetIdentifier(table);
			formatter.bU(cacheStatement);
			DeleteStatement2 cacheCommand = new DeleteStatement2(false);
			cacheCommand.SetConnection(ActiveConnection);
			cacheCommand.SetQuery(QueryDefinition.i(formatter.v()));
			cacheCommand.SetTimeout(1);
			cacheCommand.CaptureTarget();
			FieldDescriptor[] cachedTables = ActiveConnection.t(table.j(), table.L(), table.M());
			// When t() returns no FieldDescriptors, crp is set on cacheCommand.a; ced takes
			// CacheTolerance, which defaults to 600.
			if (cachedTables.Length == 0 && cacheCommand.a != null)
				cacheCommand.a.crp = true;
			cacheCommand.ced = Context.dp("CacheTolerance", 600);
			// crm and p are taken from Context.Ug() only when uu holds for their current values.
			if (cacheCommand.a != null && StringUtil.uu(cacheCommand.a.crm))
				cacheCommand.a.crm = Context.Ug().Ld();
			if (cacheCommand.a != null && StringUtil.uu(cacheCommand.a.p))
				cacheCommand.a.p = Context.Ug().LL();
			cacheCommand.Execute(new CommandParameters());
		}

		protected internal QueryDefinition GetDefaultQuery()
		{
			return ResolveQuery(null);
		}

		protected internal QueryDefinition ResolveQuery(string name)
		{
			// GetColumnMap is called for its effect before the query is chosen; the name argument
			// is not read.
			GetColumnMap();
			QueryDefinition query = CurrentQuery;
			if(CurrentQuery.B() != null && CurrentQuery.B().GetColumnNames())
				query = PlanRewriter.k(CurrentQuery, this);
			return query;
		}

        public override void ApplyColumnSelection(QueryDefinition query)
		{
			base.ApplyColumnSelection(query);
		}

        private DataReaderWrapper ExecuteStoredProcedure()
        {
            if (CurrentQuery.B() != null)
            {
                SourceItem source = CurrentQuery.B();
                MappingSpec table = source.GetIdentifier();
                if (table != null && table.wj() && StringUtil.nk("ExecSp", table.M()))
                {
                    ColumnCollection<SchemaNode> arguments = table.i().N();
                    // ExecSp needs at least one argument, and Target becomes eR.i applied to the
                    // first.
                    if (arguments == null || !(arguments.j() > 0))
                        throw CacheErrorFactory.W(ErrorCode.General, "There are no parameters specified in the ExecSP TableValueFunction.");
                    Target = eR.i(arguments.N(0));
                }
            }
            return eR.h(ActiveConnection, CurrentQuery, Target);
        }
        private static bool IsStoredProcedureSource(SourceItem source)
        {
            if (source != null)
            {
                MappingSpec table = source.GetIdentifier();
                if (table != null)
                {
                    // Follows wc() links through table.k() recursively until an identifier for
                    // which wj() holds is found; every other case gives false.
                    if (table.wc())
                        return IsStoredProcedureSource(table.k());
                    else if (table.wj())
                        return true;
                }
            }
            return false;
        }
    
        private static bool UsesTableFunction(QueryDefinition query)
        {
            if (query.B() != null)
            {
                SourceItem source = query.B();
                MappingSpec table = source.GetIdentifier();
                // Only the top-level identifier is tested, without following wc() links.
                if (table != null && table.wj())
                    return true;
            }
            return false;
        }

		#region [ Nested Class: SelectStatementBase.UserViewsFilter ] ---------------------------------------------------------------
		/// <summary>
		/// A rewriter pass that only observes: a table whose L() matches the schema name through nk
		/// sets matched, and the table is still passed to the base Rewrite.
		/// </summary>
		internal sealed class UserViewsFilter : BaseRewriter
		{

			/// <summary>
			/// Starts false and is only ever set to true, so each query needs a new filter, which
			/// CreateStatement creates.
			/// </summary>
			private bool matched;
            private string schemaName;
			
			public UserViewsFilter(string viewsSchemaName):base()
			{
                schemaName = viewsSchemaName;
				matched = false;
			}

			public bool IsMatched()
			{
				return matched;
			}
			
			protected override MappingSpec Rewrite(MappingSpec table)
			{
				if(StringUtil.nk(table.L(), schemaName))
					matched = true;
				return base.Rewrite(table);
			}
		}
		#endregion
	}
}
