/*
 * Runs one source table of a query plan and exposes its result as rows, either by pushing a
 * composed statement to a statement builder or by composing it locally. CreateRow sorts the table
 * into pivot, nested join, table-valued function, sub-query/CTE or plain table, and logs a message
 * for it. It then sends derived, compound and composite sources to ComposeResult and all other
 * cases to ExecutePushedQuery. ExecutePushedQuery returns early with a dummy, VALUES, container,
 * metadata-only or sliced result when one applies. Otherwise it pushes the statement. The row
 * overrides share the rowsPending flag: CloseRow and CountRowsAfter set it, and FetchNext copies
 * values while it stays set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DataProvider {
	internal class PushdownQueryModel : QueryOperator<ResultSet> {
		private IStatementBuilder builder;
		private IFactory factory;
		/// <summary>
		/// True only for ColumnKind.Nested. It selects the parent factory both when compiling the
		/// select and as the push target.
		/// </summary>
		private bool useParentFactory;
		/// <summary>
		/// Read once from the default options when the object is built, with false as the default.
		/// It is passed to every ValueHolder2 that FetchNext creates.
		/// </summary>
		private bool pushDownEnabled;
		/// <summary>
		/// Set by CloseRow and CountRowsAfter, cleared by FetchNext once the result has no more
		/// rows.
		/// </summary>
		private bool rowsPending = false;
		
		internal PushdownQueryModel(IStatementBuilder statementBuilder, IFactory queryFactory, QualifiedName table, ColumnKind kind, ReadyFlag readyFlag, bool flag, ICompilationContext compilationContext) : base(table, kind, readyFlag, flag, compilationContext) {
			builder = statementBuilder;
			factory = queryFactory;
			useParentFactory = kind == ColumnKind.Nested;
			pushDownEnabled = queryFactory.GetDefaultOptions().GetBoolSetting(ConnectionOption.PushDown, false);
		}
		
		protected override ConnectionSettings5[] GetColumns(ResultSet result, IEmitContext context) {
			ConnectionSettings5[] columns = result.GetColumnArray();
			return columns;
		}
		
		protected override void ReleaseRow(ResultSet result) {
			if (result != null) {
				result.ResetState();
			}
		}
		
		/// <summary>
		/// Builds the log message and the optional composed query, then picks the route. When query
		/// is still null after classification, the table is always executed through
		/// ExecutePushedQuery.
		/// </summary>
		protected override ResultSet CreateRow(IEmitContext context, QualifiedName table, ConnectionSettings5[] columns, IChildCollection row, int behavior) {
			IDiagnosticsReporter reporter = QueryExecModel.m(context.GetContext().GetFactory());
			String message = "Composing individual query to push";
			bool pushJoin = false;
			SelectStatement query = null;
			
			if (table.GetHint() != null) {
				IChunkList chunks = context.CompileSelect(useParentFactory, false, table);
				query = chunks.GetCommands()[0].AsSelect();
				// The names may be null when no source columns were needed. In that case
				// ApplyPivot gets null names.
				String[] names = GetPivotColumnNames(query.GetColumns(), table, context, columns, row);
				query = context.ApplyPivot(query, table, names);
				// If ApplyPivot returns null, the default message stays and the table is executed
				// as a pushed query.
				if (query != null) {
					message = "*** Construct and execute internal " + ((table.GetHint().r() == PivotKind.Pivot) ? "pivot" : "unpivot") + " query ***\n\t" + query;
				}
			} else if (table.GetParent() != null) {
				String name = table.GetName();
				// Only parent-linked tables whose name has this prefix skip compilation. They are
				// logged as a pushed join and reach ExecutePushedQuery with query left null.
				if (StringHelper2.IsNullOrEmpty(name) || (!name.StartsWith("mj1234567890"))) {
					IChunkList chunks = context.CompileSelect(useParentFactory, false, table);
					query = chunks.GetCommands()[0].AsSelect();
				} else {
					pushJoin = true;
				}
				message = pushJoin ? "*** Pushing join ***" : "*** Executing nested join ***";
			} else if (table.HasOptions()) {
				// Table-valued function calls leave query null, so ExecutePushedQuery validates
				// and runs them.
				message = "*** Executing TVF-query ***";
			} else {
				query = table.GetSource();
				if (query != null) {
					if (query is AliasedSource) {
						bool recursive = ((AliasedSource) query).GetTableRef();
						String cteName = ((AliasedSource) query).GetName();
						message = "*** Executing " + (recursive ? "recursive " : "union ") + "CTE query of name '" + cteName + "' ***\n\t" + query;
					} else {
						message = "*** Executing sub-query ***\n\t" + query;
					}
					// Behavior 2 is the schema-only mode, as the later log messages show. A table
					// that CanFilter accepts after a refresh is downgraded to it, so no rows are
					// fetched.
					if (behavior != 2) {
						context.RefreshTable(table);
						if (context.CanFilter(table)) {
							behavior = 2;
							message = "*** Executing sub-query (schema-only parent query detected) ***\n\t" + query;
						}
					}
				}
			}
			
			ResultSet result = null;
			Exception error = null;
			
			try {
				if (query == null) {
					reporter.Note(message);
				} else {
					reporter.Execute(query, message);
				}
				// A pivot query that is not one of these three node types is only logged.
				// ExecutePushedQuery recompiles from the table itself.
				result = ((query != null) && ((query is DerivedTable) || (query is CompoundSource) || (query is CompositeNode)) ) ? ComposeResult(query, row, behavior, context) : ExecutePushedQuery(table, context, behavior);
			} catch (Exception ex) {
				error = ex;
				throw;
			} finally {
				// Runs on success and failure alike. On success error is null; on failure result
				// is still null and the exception is rethrown unchanged.
				reporter.ReportException(error, result);
			}
			
			ResultSet created = result;
			return created;
		}
		
		/// <summary>
		/// A pivot always needs the source columns. An unpivot needs them only when its select list
		/// has a wildcard; otherwise null is returned and no metadata is read.
		/// </summary>
		private String[] GetPivotColumnNames(ItemList2<SqlNode> items, QualifiedName table, IEmitContext context, ConnectionSettings5[] columns, IChildCollection row) {
			bool needColumns = (table.GetHint().r() == PivotKind.Pivot);
			
			if (!needColumns) {
				foreach (SqlNode item in items) {
					if (item is WildcardSource || StringHelper2.EqualsIgnoreCase(item.q(),"*")) {
						needColumns = true;
						break;
					}
				}
			}
			
			ConnectionSettings5[] sourceColumns = null;
			
			if (needColumns) {
				// For a simple table the columns come straight from catalog metadata. Otherwise a
				// rebuilt name of the same table is run through CreateRow with behavior 2, which
				// gives column metadata without rows.
				if (StringHelper2.IsSimpleColumn(table)) {
					sourceColumns = factory.GetDefaultOptions().GetIndexes(table.GetCatalog(), table.GetSchema(), table.GetName());
				} else {
					QualifiedName schemaTable = QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), table.GetName()).U(table.GetAlias()).o(table.GetCondition()).E(table.GetParent()).H(table.GetSource()).r(table.GetOptions()).F(table.GetOrdering()).l(null).U();
					ResultSet schemaResult = CreateRow(context, schemaTable, columns, row, 2);
					sourceColumns = schemaResult.GetColumnArray();
				}
			}
			
			if (sourceColumns == null) {
				return null;
			}
			
			String[] names = new String[sourceColumns.Length];
			System.Collections.Generic.HashSet<String> seen = new System.Collections.Generic.HashSet<String>();
			
			for (int index = 0; index < sourceColumns.Length; index++) {
				ConnectionSettings5 column = sourceColumns[index];
				// The unit name is used when present, and the password field is the fallback.
				String name = StringHelper2.IsNullOrEmpty(column.GetUnitName()) ? column.GetPassword() : column.GetUnitName();
				// Duplicates are checked case-insensitively. For example "Amount" followed by
				// "AMOUNT" gives the same key and raises an ambiguous-column error against the
				// pivot's name.
				String key = name.ToLower();
				if (seen.Contains(key)) {
					String pivotName = table.GetHint().U();
					SelectClauseBuilder.ThrowAmbiguousColumn(name, QualifiedName.Begin(pivotName).U());
				}
				seen.Add(key);
				names[index] = name;
			}
			
			return names;
		}
		
		/// <summary>
		/// Returns null unless the table is simple, has no options and every select item is a plain
		/// column expression. When all three hold, no query is sent: a data-less result is built
		/// from catalog columns.
		/// </summary>
		private ResultSet TryCreateMetadataResult(IDatabaseEx options, QualifiedName table, ParsedStatement[] commands, IDiagnosticsReporter reporter) {
			if (!StringHelper2.IsSimpleColumn(table)) {
				return null;
			}
			
			if (table.GetOptions() != null) {
				return null;
			}
			
			ItemList2<SqlNode> items = commands[0].AsSelect().GetColumns();
			foreach (SqlNode item in items) {
				if (!(item is ColumnExpression)) {
					return null;
				}
			}
			
			String message = (commands.Length > 1) ? "Sliced pushed query replaced with metadata request" : "Pushed query replaced with metadata request:\n\t" + commands[0].AsSelect();
			reporter.ReportNamed(message, TraceLevel.Verbose);
			ConnectionSettings5[] tableColumns = options.GetIndexes(table.GetCatalog(), table.GetSchema(), table.GetName());
			ResultSet result = CreateMockResult(table.GetAlias(), items, OptionListHelpers.ToDescriptors(tableColumns));
			return result;
		}
		
		/// <summary>
		/// Tries its shortcuts in a fixed order, and the first that applies wins. Only after all of
		/// them is the composed statement pushed to a builder.
		/// </summary>
		private ResultSet ExecutePushedQuery(QualifiedName table, IEmitContext context, int behavior) {
			// A star column whose filtered result columns hold no terminal node needs no data, so
			// a default dummy row set is returned.
			if (DummyRowSet.IsStarColumn(table)) {
				bool hasTerminal = false;
				ItemEnumerator<ITypeNode> nodes = context.FilterResultColumns(table.GetAlias()).CreateEnumerator();
				try {
					while (nodes.MoveNext()) {
						if (nodes.Current.IsTerminal()) {
							hasTerminal = true;
							break;
						}
					}
				}
				finally {
					if (nodes != null) {
						nodes.Dispose();
					}
				}
				
				if (!hasTerminal) {
					return DummyRowSet.CreateDefault();
				}
			}
			
			if (ValuesTableSource.IsValuesTable(table)) {
				return ValuesTableSource.Create(table.GetOptions());
			}
			
			EvdeFenStatement statement = context.GetContext().GetFactory();
			if (statement is IScopeContext) {
				// A container found under the table's name in the current scope is returned as the
				// result itself.
				IContainerNode container = ((IScopeContext) statement).FindContainer(table.GetName());
				if (container != null) {
					return container;
				}
			}
			
			IDatabaseEx options = factory.GetDefaultOptions();
			IChunkList chunks = context.CompileSelect(useParentFactory, false, table);
			Y(chunks.GetOffset());
			ParsedStatement[] commands = chunks.GetCommands();
			IDiagnosticsReporter reporter = QueryExecModel.m(context.GetContext().GetFactory());
			
			// When an empty result is expected, the request is forced to schema-only before the
			// metadata shortcut is tried.
			if (context.CanFilter(table)) {
				behavior = 2;
				String message = "Pushed query assigned with CCmdBehavior.SCHEMA_ONLY because the empty resultset is expected:\n\t" + commands[0].AsSelect();
				reporter.ReportNamed(message, TraceLevel.Verbose);
			}
			
			if (behavior == 2) {
				ResultSet metadataResult = TryCreateMetadataResult(options, table, commands, reporter);
				if (metadataResult != null) {
					return metadataResult;
				}
			}
			
			// Re-entry is chosen when the table is planned, the chunk list flag is set, or a
			// slicing spec covering all slices exists.
			bool reenter = context.IsPlanned(table) || chunks.GetFlag();
			if (!reenter) {
				Object slicing = context.GetContext().GetTypes().m(table);
				reenter = (slicing is SlicingSpec) && ((SlicingSpec) slicing).IsAll();
			}
			
			// Several commands, or an alias already known to the context, go through SlicedQuery.
			// If that yields no columns, a mock result built from catalog columns takes its place.
			if ((commands.Length > 1) || context.GetContext().ContainsName(table.GetAlias())) {
				ResultSet sliced = new SlicedQuery(context, commands, table, useParentFactory, builder, factory, behavior, reenter);
				if (sliced.GetColumnArray() == null) {
					ConnectionSettings5[] tableColumns = options.GetIndexes(table.GetCatalog(), table.GetSchema(), table.GetName());
					return CreateMockResult(table.GetAlias(), commands[0].AsSelect().GetColumns(), OptionListHelpers.ToDescriptors(tableColumns));
				}
				return sliced;
			}
			
			// Vertical slicing is tried only for non-schema-only requests. A null result from
			// ExecuteSliced falls through to the normal push and is logged.
			if (behavior != 2) {
				Object slicing = context.GetContext().GetTypes().m(table);
				if ((slicing is SlicingSpec) && ((SlicingSpec) slicing).IsAll()) {
					IndexedNodeGroup group = new IndexedNodeGroup(((SlicingSpec) slicing).GetSliceCount());
					group.AddChild(commands[0].AsSelect());
					// Binds the select's source table to the same binding as the original table,
					// so the sliced group resolves it the same way.
					context.GetContext().GetFactory().RegisterBinding(commands[0].AsSelect().GetSourceTable(), context.GetContext().GetFactory().GetBinding(table));
					reporter.ReportNamed("Slicing the pushed query vertically: " + commands[0].AsSelect(), TraceLevel.Info);
					ResultSet sliced = ExecuteSliced(group, behavior, context, reenter);
					if (sliced != null) {
						return sliced;
					}
					reporter.ReportNamed("Slicing the pushed query vertically did not succeed: " + commands[0].AsSelect(), TraceLevel.Verbose);
				}
			}
			
			IScopeContext scope = factory.CreateContext(context.GetContext().GetFactory(), commands[0], null, context.GetContext().GetContext());
			SelectStatement query = commands[0].AsSelect();
			String queryText = (query == null) ? commands[0].GetText() : query.ToString();
			reporter.ReportNamed("Composed query to push " + (reenter ? "(re-entering ExecModel for evaluation) " : "") + ((behavior == 2) ? "(schema only) " : "") + ": \n" + queryText, TraceLevel.Info);
			factory.ReleaseToken(scope);
			IStatementBuilder target;
			
			// Re-entry evaluates the statement through the factory itself and skips the
			// table-function checks below.
			if (reenter) {
				return factory.CreateTable(scope, scope.wQ(), behavior);
			} else {
				target = (useParentFactory) ? factory.GetParentFactory() : builder;
			}
			
			reporter.ReportLocation(scope);
			// Table-valued functions: a native query call only marks the scope. Otherwise, unless
			// pass-through applies, procedure calls go to ProcedureCommand and any other function
			// must be listed in SupportedTableFunctions.
			if (table.HasOptions()) {
				bool passThrough;
				if (options.GetBoolValue("", false) || scope.wV()) {
					passThrough = true;
				} else {
					passThrough = false;
				}
				if (SelectClauseBuilder.IsNativeQueryCall(table)) {
					scope.VO(true);
				} else if (!passThrough) {
					if (ProcedureCommand.IsProcedureCall(table)) {
						IStatementBuilder procedure = new ProcedureCommand(options, options.GetConnectionInfo());
						return procedure.CreateTable(scope, scope.wQ(), behavior);
					}
					
					String[] functions = options.GetStringArraySetting(ConnectionOption.SupportedTableFunctions, null);
					bool supported = false;
					
					String function;
					// Name matching ignores case. For example, a list of ["foo","bar"] accepts
					// table "FOO". A null list leaves supported false, so the exception below is
					// thrown.
					for (int index = 0; (functions != null) && (index < functions.Length) && !supported; supported = StringHelper2.EqualsIgnoreCase(table.GetName(), function)) {
						function = functions[index];
						index++;
					}
					
					if (!supported) {
						throw new System.Exception("Table value function [" + table.GetName() + "] is not supported");
					}
				}
			}
			
			return target.CreateTable(scope, scope.wQ(), behavior);
		}
		
		private ResultSet CreateMockResult(String tableName, ItemList2<SqlNode> items, ConnectionSettings5[] tableColumns) {
			ResultSet result = new PushdownQueryModel.MockResultSet(tableName, items, tableColumns);
			return result;
		}
		
		/// <summary>
		/// Wraps the slice group in a single parsed statement and evaluates it with the default
		/// options. A null return tells the caller that slicing failed.
		/// </summary>
		private ResultSet ExecuteSliced(CompositeNode group, int behavior, IEmitContext context, bool reenter) {
			IScopeContext scope = factory.CreateContext(context.GetContext().GetFactory(), new ParsedStatement(group), null, null);
			ResultSet result = context.GetContext().GetTypes().U(scope, behavior, factory, factory.GetDefaultOptions());
			return result;
		}
		
		private ExecutionState2 PrepareSourceInfo(SelectStatement query, IEmitContext context) {
			ExecutionState2 state = context.GetSourceInfo(query);
			ExecutionState2 result;
			
			if (state != null) {
				state.l(context.GetContext());
			}
			
			result = state;
			return result;
		}
		
		/// <summary>
		/// Same lookup as PrepareSourceInfo, but it hands the current row to the state instead of
		/// the context.
		/// </summary>
		private ExecutionState2 PrepareSourceInfoWithRow(SelectStatement query, IEmitContext context, IChildCollection row) {
			ExecutionState2 state = context.GetSourceInfo(query);
			ExecutionState2 result;
			
			if (state != null) {
				state.g(row);
			}
			
			result = state;
			return result;
		}
		
		protected bool IsPushDownEnabled() {
			bool enabled = pushDownEnabled;
			return enabled;
		}
		
		/// <summary>
		/// A plain scan attaches the source info, built with the current row when one is given, and
		/// composes with scoping on. An alias scope in default mode whose columns pass
		/// CanPushDirectly is pushed straight to the builder with behavior 0, whatever behavior was
		/// requested.
		/// </summary>
		protected ResultSet ComposeResult(SelectStatement query, IChildCollection row, int behavior, IEmitContext context) {
			IScopeContext scope = factory.CreateContext(context.GetContext().GetFactory(), new ParsedStatement(query), null, null);
			bool scoped = false;
			
			if (IsPlainScan()) {
				ExecutionState2 state = (row == null) ? PrepareSourceInfo(query, context) : PrepareSourceInfoWithRow(query, context, row);
				if (state != null) {
					scope.SetScope(state);
				}
				
				scoped = true;
			} else if (query is AliasScope) {
				if (((AliasScope) query).IsDefaultMode() && CanPushDirectly(query)) {
					IDiagnosticsReporter reporter = QueryExecModel.m(scope);
					reporter.ReportNamed("Part of the mocked query pushed directly to provider: " + query, TraceLevel.Info);
					reporter.ReportLocation(scope);
					return builder.CreateTable(scope, scope.wQ(), 0);
				}
				
				// Outside the direct push, alias scopes compose with scoping on unless they are in
				// explicit mode. All other queries compose with scoping off.
				scoped = !((AliasScope) query).IsExplicitMode();
			}
			
			ResultSet composed = factory.CreateScope(scope, behavior, scoped);
			ResultSet result = composed;
			return result;
		}
		
		/// <summary>
		/// Blocks the direct push when a column's inner source table name is hash-prefixed, or when
		/// a function call in the list has a non-null value from Gc.
		/// </summary>
		private bool CanPushDirectly(SelectStatement query) {
			foreach (SqlNode item in query.GetColumns()) {
				if (item is ColumnItem) {
					// Assumes every ColumnItem wraps a SourceExpression. Any other item type would
					// throw an InvalidCastException here.
					SourceExpression source = (SourceExpression) item.GetItem();
					SelectStatement inner = source.GetSource();
					if ((inner.GetSourceTable() != null) && SqlTypeMapper.IsHashPrefixed(inner.GetSourceTable().GetName())) {
						return false;
					}
				} else if (item is FunctionCall) {
					if (((FunctionCall) item).Gc() != null) {
						return false;
					}
				}
			}
			return true;
		}
		
		protected override void CloseRow(ResultSet result) {
			result.IsNullAt(CursorSource.NoRow);
			// Re-arms FetchNext for this result.
			rowsPending = true;
		}
		
		/// <summary>
		/// Fills the caller's row with one ValueHolder2 per column and returns that same row. When
		/// the result is null or empty, it clears rowsPending and returns null, and keeps returning
		/// null until the flag is set again.
		/// </summary>
		protected override IChildCollection FetchNext(ResultSet result, IChildCollection row) {
			if ((result != null) && rowsPending && result.HasRows()) {
				ConnectionSettings5[] columns = result.GetColumnArray();
				for (int index = 0; index < columns.Length; index++) {
					row.AddItem(new ValueHolder2(result.GetValue(index), columns[index].GetPort(), pushDownEnabled));
				}
				
				return row;
			}
			
			rowsPending = false;
			return null;
		}
		
		/// <summary>
		/// Returns -1 when the result reports that a row limit applies. The cast throws if the
		/// result does not implement IDataReader2.
		/// </summary>
		protected override int CountRowsBefore(ResultSet result) {
			int count;
			
			if (((IDataReader2) result).IsNoRowLimit(-1)) {
				count = ((IDataReader2) result).GetRowCountInt();
			} else {
				count = -1;
			}
			
			return count;
		}
		
		/// <summary>
		/// Also needs an active result. When it returns a real count, it sets rowsPending so rows
		/// can then be fetched.
		/// </summary>
		protected override int CountRowsAfter(ResultSet result) {
			int count;
			
			if (((IDataReader2) result).HasActiveResultFlag() && ((IDataReader2) result).IsNoRowLimit(-1)) {
				rowsPending = true;
				count = ((IDataReader2) result).GetRowCountInt();
			} else {
				count = -1;
			}
			
			return count;
		}
		
		protected override void WriteDetails(ResultSet result, IConnectionHandler handler) {
			result.SetSink(handler);
		}
		
		/// <summary>
		/// Result with columns but no data. It never has rows, every value is null and the sink is
		/// ignored, so schema-only requests can report columns without querying.
		/// </summary>
		private sealed class MockResultSet : ResultSet {
			private ConnectionSettings5[] columns;
			
			/// <summary>
			/// For each select item it scans the table columns and skips pseudo-columns. A named
			/// item takes the first column with the same name, ignoring case, and stops. A wildcard
			/// item adds every remaining non-pseudo column. Ordinals run in sequence across all
			/// matches.
			/// </summary>
			public MockResultSet(String tableName, ItemList2<SqlNode> items, ConnectionSettings5[] tableColumns) {
				columns = tableColumns;
				
				if (tableColumns == null) {
					columns = new ConnectionSettings5[0];
				} else {
					RecordList2<ConnectionSettings5> matched = new RecordList2<ConnectionSettings5>();
					int ordinal = 0;
					
					for (int index = 0; index < items.GetCount(); index++) {
						SqlNode item = items.GetAt(index);
						
						foreach (ConnectionSettings5 column in tableColumns) {
							if (StringHelper2.EqualsIgnoreCase(column.ResolveName("IsPseudoColumn"), "true")) {
								continue;
							}
							if (StringHelper2.EqualsIgnoreCase(column.GetPassword(), item.q())) {
								ExtendedSettings setting = ExtendedSettings.FromSettings(ordinal++, column.GetUsername(), tableName, column.GetPassword(), item.l(), column);
								matched.Add(setting);
								break;
							}
							if (((item is WildcardSource) || StringHelper2.EqualsIgnoreCase("*", item.q()))) {
								ExtendedSettings setting = ExtendedSettings.FromSettings(ordinal++, column.GetUsername(), tableName, column.GetPassword(), column.GetPassword(), column);
								matched.Add(setting);
							}
						}
					}
					
					// The matched list replaces the table columns only when it is shorter.
					// Example: items [Name] over [Id, Name] give one match, which is kept. Items
					// [Id, *] over the same columns give three matches, so the raw table columns
					// stay.
					if (matched.Length() < columns.Length) {
						columns = matched.ToTypedArray(typeof(ConnectionSettings5));
					}
				}
			}
			
			public bool IsDone() {
				bool done = false;
				return done;
			}
			
			public bool HasRows() {
				bool hasRows = false;
				return hasRows;
			}
			
			public bool IsNullAt(int index) {
				bool isNull = false;
				return isNull;
			}
			
			public void ResetState() {
			}
			
			public ConnectionSettings5[] GetColumnArray() {
				ConnectionSettings5[] result = columns;
				return result;
			}
			
			public Object GetValue(int index) {
				Object value = null;
				return value;
			}
			
			public Object GetValueAt(int index, int type) {
				Object value = null;
				return value;
			}
			
			public int GetColumnCount() {
				int count = columns.Length;
				return count;
			}
			
			public int GetRowNumber() {
				int rowNumber = 0;
				return rowNumber;
			}
			
			public void SetSink(IConnectionHandler handler) {
			}
		}
	}
}
