/*
 * Runs the part of a query that is pushed to an execution source and hands the outcome back as a
 * DataReader that a join operator reads row by row. PushdownReader.CreateState picks a statement
 * from the shape of the TableInfo and brackets execution with PushTrace and PopTrace. It sends
 * join, aliased or container statements to ExecuteRemoteQuery and everything else to
 * ExecutePushedQuery, which tries cached, schema-only and empty-result shortcuts before it builds
 * and runs a command. When the built block set holds more than one statement, SlicedReader splits
 * them into a chain of SliceExecutor batches, runs each batch on the calling thread or on one
 * thread per statement, buffers its rows and serves them batch by batch. WrapperExpression
 * forwards evaluation to one inner node and lets subclasses rewrite the values that node yields.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace QueryEngine
{
	/// <summary>
	/// Join operator whose per-table state is a DataReader: CreateState opens a reader for a table,
	/// ReadRow copies its current values into a row, and rowPending gates ReadRow. CloseState and
	/// CountPending set rowPending, and ReadRow clears it.
	/// </summary>
	internal class PushdownReader : JoinOperator<DataReader>
	{
		internal PushdownReader(IExecutionSource executor, BuildContext context, TableInfo table, JoinKind joinKind, ISession2 session) : base(table, joinKind, session)
		{
			this.executor = executor;
			this.context = context;
			// Apply joins execute unshared commands on the context's parent source instead of the
			// constructor's executor, and the flag is passed to every model.Build call.
			this.isApplyJoin = joinKind == JoinKind.Apply;
			// Read once with a default of false and passed to every IntegerConstant that ReadRow
			// creates.
			this.legacyMode = context.GetConfig().GetOptionBool(ConnectionOption.LegacyMode, false);
		}
		protected override IColumnInfo[] CreateColumns(DataReader reader, IDocumentModel model)
		{
			IColumnInfo[] columns;
			columns = reader.GetColumns();
			return columns;
		}
		protected bool UsesLegacyMode()
		{
			return this.legacyMode;
		}
		protected override void DisposeState(DataReader reader)
		{
			// A null reader is skipped, so disposing state that was never opened does nothing.
			if (reader != null)
			{
				reader.Close();
			}
		}

		protected override DataReader CreateState(IDocumentModel model, TableInfo table, IColumnInfo[] columns, IRow row, int behavior)
		{
			// Built only when tracing is on; otherwise it stays empty, because every branch below
			// overwrites it only under tracing.
			string traceText = ExecutionModel.tracingEnabled ? ("Composing query to push into '" + this.executor + "'") : "";
			bool pushJoin = false;
			ColumnSet statement = null;
			// When table.II() is non-null, the first built block's statement is rewritten by
			// model.Update with the source column names, and II().M() picks "pivot" or "unpivot"
			// for the trace.
			if (table.II() != null)
			{
				IBlockSet blocks = model.Build(this.isApplyJoin, table, this.context.GetConfig());
				statement = blocks.GetBlocks()[0].S();
				// GetPivotSourceColumns may itself call CreateState in schema-only mode, so a
				// nested query can run before the outer one.
				string[] columnNames = this.GetPivotSourceColumns(statement.fJ(), table, model, columns, row);
				statement = model.Update(statement, table, columnNames);
				if (statement != null && ExecutionModel.tracingEnabled)
				{
					traceText = string.Concat(new object[]
					{
						"*** Construct and execute internal ",
						(table.II().M() == PivotKind.Pivot) ? "pivot" : "unpivot",
						" query ***\n\t",
						statement
					});
				}
			}
			else if (table.H() != null)
			{
				string alias = table.A();
				// A blank alias, or one without the fixed prefix, builds its own statement (traced
				// as a nested join). An alias with the prefix leaves statement null, so the
				// dispatch below sends the table to ExecutePushedQuery (traced as a pushed join).
				if (IdentifierUtil.IsBlank(alias) || !alias.StartsWith("mj1234567890"))
				{
					IBlockSet blocks = model.Build(this.isApplyJoin, table, this.context.GetConfig());
					statement = blocks.GetBlocks()[0].S();
				}
				else
				{
					pushJoin = true;
				}
				if (ExecutionModel.tracingEnabled)
				{
					traceText = (pushJoin ? "*** Pushing join ***" : "*** Executing nested join ***");
				}
			}
			else if (table.IA())
			{
				// No statement is chosen for this branch, so the table always reaches
				// ExecutePushedQuery, where the table-value-function checks apply.
				if (ExecutionModel.tracingEnabled)
				{
					traceText = "*** Executing TVF-query ***";
				}
			}
			else
			{
				// Otherwise table.L() supplies a ready statement; a NamedSource is traced as a
				// CTE, labelled recursive when IsDistinct() is true.
				statement = table.L();
				if (statement != null)
				{
					if (ExecutionModel.tracingEnabled)
					{
						if (statement is NamedSource)
						{
							bool isDistinct = ((NamedSource)statement).IsDistinct();
							string alias = ((NamedSource)statement).GetAlias();
							traceText = string.Concat(new object[]
							{
								"*** Executing ",
								(isDistinct ? "recursive " : "union "),
								"CTE query of name '",
								alias,
								"' ***\n\t",
								statement
							});
						}
						else
						{
							traceText = "*** Executing sub-query ***\n\t" + statement;
						}
					}
					// Behavior 2 is the schema-only mode, as the trace texts name it. If not
					// already in it, the table becomes the model root, and if model.HasKey then
					// reports the table, behavior is switched to 2 before execution.
					if (behavior != 2)
					{
						model.SetRoot(table);
						if (model.HasKey(table))
						{
							behavior = 2;
							if (ExecutionModel.tracingEnabled)
							{
								traceText = "*** Executing sub-query (schema-only detected) ***\n\t" + statement;
							}
						}
					}
				}
			}
			DataReader reader = null;
			// Captured so PopTrace in the finally block can report the failure; the bare throw
			// keeps the original stack trace.
			Exception error = null;
			DataReader result;
			try
			{
				ExecutionModel.PushTrace(traceText);
				// Only JoinStatement, IAliasedSource and ContainerNode statements go to
				// ExecuteRemoteQuery. A null statement (pushed join, table-value function, L()
				// returned null) or any other type goes to ExecutePushedQuery, which builds from
				// the table again.
				reader = ((statement != null && (statement is JoinStatement || statement is IAliasedSource || statement is ContainerNode)) ? this.ExecuteRemoteQuery(statement, row, behavior, model) : this.ExecutePushedQuery(table, model, behavior));
				result = reader;
			}
			catch (Exception ex)
			{
				error = ex;
				throw;
			}
			finally
			{
				// Runs on both outcomes: after a failure reader is null and error is set, and
				// after success it is the other way round.
				ExecutionModel.PopTrace(error, reader);
			}
			return result;
		}
		/// <summary>
		/// Returns the source column names that model.Update needs, or null when none are needed.
		/// Pivot always needs them; unpivot needs them only when some item is a ProjectionClause or
		/// its e() name equals "*".
		/// </summary>
		private string[] GetPivotSourceColumns(NodeList<Expression> items, TableInfo table, IDocumentModel model, IColumnInfo[] columns, IRow row)
		{
			bool needColumns = table.II().M() == PivotKind.Pivot;
			if (!needColumns)
			{
				// The enumerator is disposed in the finally block, so the early break also
				// releases it.
				IExpressionEnumerator<Expression> enumerator = items.fr();
				try
				{
					while (enumerator.MoveNext())
					{
						Expression item = enumerator.Current;
						if (item is ProjectionClause || IdentifierUtil.NamesEqual(item.e(), "*"))
						{
							needColumns = true;
							break;
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			IColumnInfo[] sourceColumns = null;
			if (needColumns)
			{
				// Columns come from session metadata when table.IC() is true. Otherwise a copy of
				// the TableInfo, with its last constructor argument null, is opened through
				// CreateState with behavior 2 and its reader's columns are taken.
				if (table.IC())
				{
					sourceColumns = this.context.GetConfig().GetTableColumns(table.I(), table.V(), table.A());
				}
				else
				{
					DataReader reader = this.CreateState(model, new TableInfo(table.I(), table.V(), table.A(), table.C(), table.R(), table.H(), table.L(), table.B(), table.Iw(), null), columns, row, 2);
					sourceColumns = reader.GetColumns();
				}
			}
			string[] names;
			if (sourceColumns == null)
			{
				names = null;
			}
			else
			{
				// Names keep their original case, using mu() unless it is blank, then mf().
				// Duplicates are found case-insensitively: source columns "Amount" and "AMOUNT"
				// both lower to "amount", so the second is passed to
				// SelectPlanBuilder.ThrowAmbiguousColumn, naming a table built from
				// table.II().Y().
				string[] array = new string[sourceColumns.Length];
				HashSet<string> hashSet = new HashSet<string>();
				for (int i = 0; i < sourceColumns.Length; i++)
				{
					IColumnInfo column = sourceColumns[i];
					string text = IdentifierUtil.IsBlank(column.mu()) ? column.mf() : column.mu();
					string item = text.ToLower();
					if (hashSet.Contains(item))
					{
						SelectPlanBuilder.ThrowAmbiguousColumn(text, new TableInfo(table.II().Y()));
					}
					hashSet.Add(item);
					array[i] = text;
				}
				names = array;
			}
			return names;
		}

		/// <summary>
		/// Uses the first route that applies, in this order: a schema-cache hit, a table accepted
		/// by IsValuesDerivedTable, or a reader already bound to the request under the table alias.
		/// After those come an empty metadata-only reader, multi-statement slicing, vertical
		/// slicing and finally one registered command.
		/// </summary>
		private DataReader ExecutePushedQuery(TableInfo table, IDocumentModel model, int behavior)
		{
			if (ISchemaCache.H(table))
			{
				return ISchemaCache.V();
			}
			if (ResultSetReader2.IsValuesDerivedTable(table))
			{
				return ResultSetReader2.Create(table.B());
			}
			IResultCursor request = model.GetContext().GetRequest();
			if (request is ExecutableCommand)
			{
				CacheEntry cached = ((ExecutableCommand)request).GetBinding(table.A());
				if (cached != null)
				{
					return cached;
				}
			}
			ISessionContext config = this.context.GetConfig();
			IBlockSet blocks = model.Build(this.isApplyJoin, table, config);
			CommandParameter[] statements = blocks.GetBlocks();
			// When model.HasKey reports the table, an IC() table returns an empty reader over its
			// metadata columns and executes nothing. Any other table continues with behavior
			// forced to 2.
			if (model.HasKey(table))
			{
				if (table.IC())
				{
					string traceText;
					if (ExecutionModel.tracingEnabled)
					{
						traceText = ((statements.Length > 1) ? "!!! Sliced pushed query suppressed because the empty resultset is expected. Metadata request only !!!" : ("!!! Pushed query suppressed because the empty resultset is expected. Metadata request only !!! -> \n\t" + statements[0].S()));
						ExecutionModel.W(traceText);
					}
					IColumnInfo[] tableColumns = config.GetTableColumns(table.I(), table.V(), table.A());
					return this.CreateEmptyReader(ColumnMetadata.S(tableColumns));
				}
				behavior = 2;
				if (ExecutionModel.tracingEnabled)
				{
					string traceText = "!!! Pushed query assigned with CCmdBehavior.SCHEMA_ONLY because the empty resultset is expected !!! -> \n\t" + statements[0].S();
					ExecutionModel.W(traceText);
				}
			}
			// Computed once, so slices, vertical slices and the single command all make the same
			// choice between context.Execute and an execution source.
			bool executeThroughContext = model.Contains(table) || blocks.IsComplete();
			// With more than one block, each block's statement becomes a child of one container
			// that SlicedReader executes. For example, three blocks give a container of three
			// statements, run in batches of up to the registry page size.
			if (statements.Length > 1)
			{
				ContainerNode slices = new ContainerNodeCopy();
				if (ExecutionModel.tracingEnabled)
				{
					ExecutionModel.W("*** Sliced! Composing united resultset with ");
				}
				for (int j = 0; j < statements.Length; j++)
				{
					CommandParameter statement = statements[j];
					if (ExecutionModel.tracingEnabled)
					{
						Console.Out.WriteLine("\t\tslice (" + j + ") >>> " + statement.U());
					}
					slices.AddChild(statement.S());
				}
				return this.CreateSlicedReader(slices, behavior, model, executeThroughContext);
			}
			// Vertical slicing is tried only outside schema-only mode, and only when the cache
			// holds a final ParseState for the table; its depth sizes the IndexedNode.
			if (behavior != 2)
			{
				object state = model.GetContext().GetCache().B(table);
				if (state is ParseState && ((ParseState)state).IsFinal())
				{
					ContainerNode slices = new IndexedNode(((ParseState)state).GetDepth());
					slices.AddChild(statements[0].S());
					// The request's attachment for the table is attached again under the
					// statement's fu() value before the vertical slices run.
					model.GetContext().GetRequest().Attach(statements[0].S().fu(), model.GetContext().GetRequest().GetAttachment(table));
					if (ExecutionModel.tracingEnabled)
					{
						ExecutionModel.W("*** Slicing the pushed query vertically *** -> \n\t" + statements[0].S());
					}
					DataReader reader = this.ExecuteVerticalSlices(slices, behavior, model, executeThroughContext);
					// A null reader from the cache falls through to the single-command path below,
					// and the warning is written whether or not tracing is on.
					if (reader != null)
					{
						return reader;
					}
					ExecutionModel.W("*** (Warning!) Slicing the pushed query vertically did not succeed *** -> \n\t" + statements[0].S());
				}
			}
			ExecutableCommand command = this.context.CreateSession(model.GetContext().GetRequest(), statements[0], null, model.GetContext().GetScope());
			if (ExecutionModel.tracingEnabled)
			{
				ColumnSet pushed = statements[0].S();
				string traceText = ((pushed == null) ? statements[0].M() : pushed.ToString());
				ExecutionModel.W("*** Pushed query " + ((behavior == 2) ? "(schema only) " : "") + "*** -> \n\t" + traceText);
			}
			// The command is registered with the context before it runs on either route.
			this.context.Register(command);
			DataReader result;
			if (executeThroughContext)
			{
				result = this.context.Execute(command, command.GetRows(), behavior);
			}
			else
			{
				// Apply joins use the context's parent source; other joins use the executor given
				// to the constructor.
				IExecutionSource source = this.isApplyJoin ? this.context.GetParent() : this.executor;
				ExecutionModel.TraceParameters(command.GetRows(), "Pushed parameters: ");
				if (table.IA())
				{
					// Evaluated before SetAtEnd below, so it reflects the command's state as
					// created.
					bool nativeAllowed = config.GetBoolOption("", false) || command.IsAtEnd();
					// For table-value functions, a native query marks the command at end and skips
					// the remaining checks. Otherwise, unless nativeAllowed, a special command
					// runs through a new DbQueryBuilder and returns, and any other function must
					// be listed in the SupportedTableFunctions option.
					if (SelectPlanBuilder.IsNativeQuery(table))
					{
						command.SetAtEnd(true);
					}
					else if (!nativeAllowed)
					{
						if (DbQueryBuilder.IsSpecialCommand(table))
						{
							IExecutionSource builder = new DbQueryBuilder(config, config.GetExecutorWithViews());
							return builder.ExecuteReader(command, command.GetRows(), behavior);
						}
						string[] supportedFunctions = config.GetOptionListOrDefault(ConnectionOption.SupportedTableFunctions, null);
						bool supported = false;
						// The loop stops at the first match, compared with
						// IdentifierUtil.NamesEqual. For example, the list ["fnA", "fnB"] with
						// alias "fnB" sets supported on the second pass. A null list leaves
						// supported false, so the exception below is thrown.
						for (int i = 0; supportedFunctions != null && i < supportedFunctions.Length && !supported; i++)
						{
							string text = supportedFunctions[i];
							supported = IdentifierUtil.NamesEqual(table.A(), text);
						}
						if (!supported)
						{
							throw new Exception("Table value function [" + table.A() + "] is not supported");
						}
					}
				}
				result = source.ExecuteReader(command, command.GetRows(), behavior);
			}
			return result;
		}
		private DataReader CreateEmptyReader(IColumnInfo[] columns)
		{
			return new PushdownReader.ColumnSetReader(columns);
		}
		/// <summary>
		/// StartSlicing executes the first batch right away, so its queries have run before the
		/// reader is returned.
		/// </summary>
		private DataReader CreateSlicedReader(ContainerNode slices, int behavior, IDocumentModel model, bool executeThroughContext)
		{
			SlicedReader reader = new SlicedReader(slices.GetChildren(), this.executor, this.context, behavior, model, executeThroughContext);
			reader.StartSlicing();
			return reader;
		}
		/// <summary>
		/// Wraps the whole container in one CommandParameter with no scope and lets the cache's M
		/// run it; a null result makes the caller fall back to a single command.
		/// </summary>
		private DataReader ExecuteVerticalSlices(ContainerNode slices, int behavior, IDocumentModel model, bool executeThroughContext)
		{
			ExecutableCommand command = this.context.CreateSession(model.GetContext().GetRequest(), new CommandParameter(slices), null, null);
			return model.GetContext().GetCache().M(command, behavior, this.context, this.context.GetConfig());
		}
		/// <summary>
		/// Without an outer row, ExecuteRemoteQuery uses this variant, which resolves every
		/// expression of the found visitor against the model's context; a missing visitor is
		/// returned as null.
		/// </summary>
		private ExpressionVisitor FindResolvedVisitor(ColumnSet statement, IDocumentModel model)
		{
			ExpressionVisitor visitor = model.Find(statement);
			if (visitor != null)
			{
				visitor.ResolveAll(model.GetContext());
			}
			return visitor;
		}
		/// <summary>
		/// With an outer row, ExecuteRemoteQuery uses this variant, which assigns that row as the
		/// filter of every expression in the found visitor.
		/// </summary>
		private ExpressionVisitor FindFilteredVisitor(ColumnSet statement, IDocumentModel model, IRow row)
		{
			ExpressionVisitor visitor = model.Find(statement);
			if (visitor != null)
			{
				visitor.AssignFilterAll(row);
			}
			return visitor;
		}
		/// <summary>
		/// Under UsesSecondaryPath the matching visitor, if any, becomes the command's scope. A
		/// non-outer ScopedNode runs straight on the executor with behavior 0, whatever behavior
		/// was requested. Every other case, including an outer ScopedNode, is streamed through the
		/// context, and resolved tells CreateStream whether one of the preceding branches ran.
		/// </summary>
		protected DataReader ExecuteRemoteQuery(ColumnSet statement, IRow row, int behavior, IDocumentModel model)
		{
			ExecutableCommand command = this.context.CreateSession(model.GetContext().GetRequest(), new CommandParameter(statement), null, null);
			bool resolved = false;
			if (this.UsesSecondaryPath())
			{
				ExpressionVisitor visitor = (row == null) ? this.FindResolvedVisitor(statement, model) : this.FindFilteredVisitor(statement, model, row);
				if (visitor != null)
				{
					command.SetScope(visitor);
				}
				resolved = true;
			}
			else if (statement is ScopedNode)
			{
				if (!((ScopedNode)statement).IsOuterJoin())
				{
					if (ExecutionModel.tracingEnabled)
					{
						ExecutionModel.W("*** Part of the mocked query pushed directly to provider  -> \n\t" + statement);
					}
					ExecutionModel.TraceParameters(command.GetRows(), "Pushed parameters: ");
					return this.executor.ExecuteReader(command, command.GetRows(), 0);
				}
				resolved = true;
			}
			return this.context.CreateStream(command, behavior, resolved);
		}
		/// <summary>
		/// Passes the no-position marker to the reader's IsNull (SlicedReader restarts slicing on
		/// -1) and arms rowPending so the next ReadRow reads again.
		/// </summary>
		protected override void CloseState(DataReader reader)
		{
			reader.IsNull(ExecutionCursor.NoPosition);
			this.rowPending = true;
		}
		/// <summary>
		/// Appends one IntegerConstant per reader column (value, mm() type, legacyMode) to the
		/// given row and returns that same row. Once HasRows reports false, rowPending is cleared,
		/// and every later call returns null until CloseState or CountPending sets it again.
		/// </summary>
		protected override IRow ReadRow(DataReader reader, IRow row)
		{
			if (reader != null && this.rowPending && reader.HasRows())
			{
				IColumnInfo[] columns = reader.GetColumns();
				int i = 0;
				while (i < columns.Length)
				{
					row.AddNode(new IntegerConstant(reader.GetValue(i), columns[i].mm(), this.legacyMode));
					i++;
				}
				return row;
			}
			this.rowPending = false;
			return null;
		}
		/// <summary>
		/// The reader must also implement IBitSet, or the cast throws InvalidCastException. Returns
		/// GetFirstSetBit() when GetBit(-1) holds, otherwise -1.
		/// </summary>
		protected override int CountRows(DataReader reader)
		{
			if (((IBitSet)reader).GetBit(-1))
			{
				return ((IBitSet)reader).GetFirstSetBit();
			}
			return -1;
		}

		/// <summary>
		/// Like CountRows, but it also requires IsFull() and arms rowPending whenever it returns a
		/// count.
		/// </summary>
		protected override int CountPending(DataReader reader)
		{
			if (((IBitSet)reader).IsFull() && ((IBitSet)reader).GetBit(-1))
			{
				this.rowPending = true;
				return ((IBitSet)reader).GetFirstSetBit();
			}
			return -1;
		}
		protected override void BindFilter(DataReader reader, IVisitor2 filter)
		{
			reader.ApplyFilter(filter);
		}

		private IExecutionSource executor;
		private BuildContext context;
		private bool isApplyJoin;
		private bool legacyMode;
		/// <summary>
		/// Starts false, so ReadRow returns null until CloseState or CountPending arms it.
		/// </summary>
		private bool rowPending = false;
		/// <summary>
		/// Row-less reader for metadata-only results: it reports columns, never has rows, returns
		/// null from every value getter and ignores Close and filters.
		/// </summary>
		private sealed class ColumnSetReader : DataReader
		{
			public ColumnSetReader(IColumnInfo[] columns)
			{
				this.columns = columns;
				// Null input becomes an empty array, so FieldCount returns 0 instead of throwing.
				if (columns == null)
				{
					this.columns = new IColumnInfo[0];
					return;
				}
				ItemList<IColumnInfo> visibleColumns = new ItemList<IColumnInfo>();
				foreach (IColumnInfo column in columns)
				{
					// Columns whose "IsPseudoColumn" property equals "true" are dropped, and the
					// array is replaced only when at least one was dropped. For example, 5 columns
					// with 1 pseudo column leave 4.
					if (IdentifierUtil.NamesEqual(column.cD("IsPseudoColumn"), "true"))
					{
						continue;
					}
					visibleColumns.Add(column);
				}
				if (visibleColumns.CountItems() < this.columns.Length)
				{
					this.columns = visibleColumns.ToArrayOf(typeof(IColumnInfo));
				}
			}
			public bool Read()
			{
				return false;
			}
			public bool HasRows()
			{
				return false;
			}
			public bool IsNull(int index)
			{
				return false;
			}
			public void Close()
			{
			}
			public IColumnInfo[] GetColumns()
			{
				return this.columns;
			}
			public object GetValue(int index)
			{
				return null;
			}
			public object GetMappedValue(int index, int mappedIndex)
			{
				return null;
			}
			public int FieldCount()
			{
				return this.columns.Length;
			}
			public int RowCount()
			{
				return 0;
			}
			public void ApplyFilter(IVisitor2 filter)
			{
			}

			private IColumnInfo[] columns;
		}
	}
	/// <summary>
	/// Unites the results of many statements. They are split into a linked chain of SliceExecutor
	/// batches, each batch is executed and buffered when reached, and HasRows walks the buffered
	/// rows batch by batch. StartSlicing (or IsNull(-1)) must run before reading; until then
	/// currentSlice is null and HasRows returns false.
	/// </summary>
	internal sealed class SlicedReader : DataReader
	{
		private SlicedReader.SliceExecutor firstSlice;
		private SlicedReader.SliceExecutor currentSlice;
		private IColumnInfo[] columns;
		private ProjectionSet projections;

		/// <summary>
		/// Batches fill in source order: 25 sources with a page size of 10 give slices of 10, 10
		/// and 5. Only the first slice detects the key mask; each later slice receives it in
		/// MoveToNextSlice.
		/// </summary>
		public SlicedReader(ItemList<ColumnSet> sources, IExecutionSource executor, BuildContext context, int behavior, IDocumentModel model, bool executeThroughContext)
		{
			// Shared by every slice to build rows, and cleared in Close.
			this.projections = new ProjectionSet(model.GetContext());
			SlicedReader.SliceExecutor slice = new SlicedReader.SliceExecutor(executor, context, behavior, model, executeThroughContext, true);
			this.firstSlice = slice;
			using (ColumnEnumerator<ColumnSet> enumerator = sources.CreateEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ColumnSet source = enumerator.Current;
					if (slice.TryAddSource(source))
					{
						continue;
					}
					slice = slice.SetNextSlice(new SlicedReader.SliceExecutor(executor, context, behavior, model, executeThroughContext, false));
					slice.TryAddSource(source);
				}
			}
		}

		public bool Read()
		{
			return false;
		}
		/// <summary>
		/// Steps through the current slice's rows; when they run out, AdvanceSlice frees them and
		/// executes the next slice. Returns false only after the last slice is exhausted.
		/// </summary>
		public bool HasRows()
		{
			while (this.currentSlice != null)
			{
				if (this.currentSlice.MoveNextResult())
				{
					return true;
				}
				if (!this.AdvanceSlice())
				{
					return false;
				}
			}
			return false;
		}
		public bool IsNull(int index)
		{
			if (index == -1)
			{
				return this.StartSlicing();
			}
			return false;
		}
		public void Close()
		{
			this.projections.Clear();
			for (SlicedReader.SliceExecutor slice = this.firstSlice; slice != null; slice = slice.GetNextSlice())
			{
				slice.Reset();
			}
		}
		/// <summary>
		/// Taken from the first slice after it has run, then cached; FieldCount reports 0 until
		/// this caches a non-null array.
		/// </summary>
		public IColumnInfo[] GetColumns()
		{
			if (this.columns != null)
			{
				return this.columns;
			}
			this.columns = this.firstSlice.GetKeyColumns();
			return this.columns;
		}
		public object GetValue(int index)
		{
			return this.currentSlice.GetCurrentValue(index);
		}
		public object GetMappedValue(int index, int mappedIndex)
		{
			return this.currentSlice.GetValueAtIndex(index, mappedIndex);
		}
		public int FieldCount()
		{
			if (this.columns != null)
			{
				return this.columns.Length;
			}
			return 0;
		}
		/// <summary>
		/// The loop assigns rather than adds, so the result is the buffered count of the last slice
		/// in the chain.
		/// </summary>
		public int RowCount()
		{
			int count = 0;
			for (SlicedReader.SliceExecutor slice = this.firstSlice; slice != null; slice = slice.GetNextSlice())
			{
				count = slice.GetResultCount();
			}
			return count;
		}
		/// <summary>
		/// Forwarded to every slice's SetOrdering, which has an empty body.
		/// </summary>
		public void ApplyFilter(IVisitor2 filter)
		{
			for (SlicedReader.SliceExecutor slice = this.firstSlice; slice != null; slice = slice.GetNextSlice())
			{
				slice.SetOrdering(filter);
			}
		}
		public bool StartSlicing()
		{
			this.currentSlice = this.firstSlice;
			return this.firstSlice != null && this.firstSlice.FinishSlicing(this.projections);
		}
		/// <summary>
		/// Clears the rows of the slice being left, passes its key mask on and executes the next
		/// slice.
		/// </summary>
		public bool AdvanceSlice()
		{
			this.currentSlice.ClearResults();
			this.currentSlice = this.currentSlice.MoveToNextSlice();
			return this.currentSlice != null && this.currentSlice.FinishSlicing(this.projections);
		}
		/// <summary>
		/// Static, so every SlicedReader shares it. useDirectExecution makes non-context slices
		/// stream through context.CreateStream instead of the executor, and waitTimeoutMs is the
		/// re-check interval in SliceScheduler.Dequeue.
		/// </summary>
		public static bool useDirectExecution = false;
		public static int waitTimeoutMs = 1000;

		/// <summary>
		/// One batch of statements with its buffered rows and a read position. Rows are built
		/// through the shared ProjectionSet, filtered by the key mask when one is known and whole
		/// otherwise.
		/// </summary>
		private sealed class SliceExecutor
		{
			private BuildContext context;
			private IExecutionSource executor;
			private int behavior;
			private IDocumentModel model;
			private IColumnInfo[] columns;
			private SlicedReader.SliceExecutor nextSlice;
			private bool executeThroughContext;
			private bool throwsKeyNotFound;
			private bool asynchronous;
			private ItemList<ColumnSet> sources = new ItemList<ColumnSet>();
			private ItemList<IRow> rows = new ItemList<IRow>();
			private bool emptyResult = false;
			private int[] keyMask = null;
			private bool detectKeys = false;
			private int position = -1;
			/// <summary>
			/// Replaced by the registry page size when a registry exists; zero or less means
			/// TryAddSource never refuses.
			/// </summary>
			private int maxSources = 10;

			public SliceExecutor(IExecutionSource executor, BuildContext context, int behavior, IDocumentModel model, bool executeThroughContext, bool detectKeys)
			{
				this.context = context;
				this.executor = executor;
				this.behavior = behavior;
				this.model = model;
				this.executeThroughContext = executeThroughContext;
				this.detectKeys = detectKeys;
				// Without a registry the slice runs synchronously and keeps the default limit of
				// 10 sources.
				QueryOptions options = this.context.GetRegistry();
				if (options != null)
				{
					this.asynchronous = options.IsReadOnly();
					this.maxSources = options.GetPageSize();
				}
				this.throwsKeyNotFound = this.context.GetConfig().GetBoolOption("ThrowsKeyNotFound", false);
				this.nextSlice = null;
			}
			/// <summary>
			/// Runs once, for the first slice, on the first reader's columns, and marks result
			/// columns whose Xy() is true. The walk from source.fu() follows R().U() while ID() is
			/// true and counts Xy() columns only of the first table whose ID() is false. For
			/// example, 2 marked columns against 2 counted keep the mask; against 3, the mask is
			/// null and rows are fully united.
			/// </summary>
			private void DetectKeyColumns(ColumnSet source)
			{
				if (!this.detectKeys)
				{
					return;
				}
				this.keyMask = new int[this.columns.Length];
				int keyCount = 0;
				for (int i = 0; i < this.columns.Length; i++)
				{
					if (this.columns[i].Xy())
					{
						this.keyMask[i] = 1;
						keyCount++;
					}
				}
				if (keyCount > 0)
				{
					int tableKeyCount = 0;
					ISessionContext config = this.context.GetConfig();
					for (TableInfo table = source.fu(); table != null; table = (table.ID() ? table.R().U() : null))
					{
						if (!table.ID())
						{
							IColumnInfo[] array = config.GetTableColumns(table.I(), table.V(), table.A());
							foreach (IColumnInfo column in array)
							{
								if (column.Xy())
								{
									tableKeyCount++;
								}
							}
						}
					}
					if (keyCount != tableKeyCount)
					{
						this.keyMask = null;
					}
				}
				else
				{
					this.keyMask = null;
				}
				this.detectKeys = false;
			}
			/// <summary>
			/// Returns null instead of throwing when StringUtil.Mj matches the CdcException to
			/// KeyNotFoundError and the ThrowsKeyNotFound option is off; ExecuteSynchronously then
			/// skips that source.
			/// </summary>
			private DataReader ExecuteSlice(ColumnSet source, int index)
			{
				ExecutableCommand command = this.context.CreateSession(this.model.GetContext().GetRequest(), new CommandParameter(source), null, this.model.GetContext().GetScope());
				try
				{
					DataReader result;
					if (this.executeThroughContext)
					{
						result = this.context.Execute(command, command.GetRows(), this.behavior);
					}
					else
					{
						// Context execution comes first; otherwise the static useDirectExecution
						// chooses between streaming and ExecuteSliceQuery on the executor.
						result = (SlicedReader.useDirectExecution ? this.context.CreateStream(command, this.behavior, false) : this.ExecuteSliceQuery(command, index++));
					}
					return result;
				}
				catch (CdcException ex)
				{
					if (StringUtil.Mj(ex, typeof(KeyNotFoundError)) && !this.throwsKeyNotFound)
					{
						return null;
					}
					throw;
				}
			}
			/// <summary>
			/// Closes the reader on every path. The first reader fixes the slice's columns and key
			/// mask; after that each row is built filtered by the mask, where a null build drops
			/// the row, or built whole.
			/// </summary>
			private void CollectRows(ColumnSet source, DataReader reader, ProjectionSet projections)
			{
				try
				{
					if (this.columns == null)
					{
						this.columns = reader.GetColumns();
						this.DetectKeyColumns(source);
						if (ExecutionModel.tracingEnabled)
						{
							if (this.keyMask != null)
							{
								SqlBuilder builder = new SqlBuilder();
								for (int i = 0; i < this.columns.Length; i++)
								{
									if (this.columns[i].Xy())
									{
										if (builder.C() > 0)
										{
											builder.Py("|");
										}
										builder.Py(this.columns[i].mf());
									}
								}
								Console.Out.WriteLine("*** Sliced result set will be grouped by key value: " + builder + " ***");
							}
							else
							{
								Console.Out.WriteLine("*** Sliced result set will be fully united [unknown key value to group by] ***");
							}
						}
					}
					while (reader.HasRows())
					{
						IRow row;
						if (this.keyMask != null)
						{
							row = projections.BuildFilteredRow(reader, this.keyMask);
							if (row == null)
							{
								continue;
							}
						}
						else
						{
							row = projections.BuildFullRow(reader);
						}
						this.rows.Add(row);
					}
				}
				finally
				{
					reader.Close();
				}
			}
			/// <summary>
			/// Sources run in order on the calling thread, and each reader is drained and closed
			/// before the next query starts.
			/// </summary>
			private void ExecuteSynchronously(ProjectionSet projections)
			{
				for (int i = 0; i < this.sources.CountItems(); i++)
				{
					ColumnSet source = this.sources.GetAt(i);
					DataReader reader = this.ExecuteSlice(source, i);
					if (reader != null)
					{
						this.CollectRows(source, reader, projections);
					}
				}
			}
			/// <summary>
			/// Starts one thread per source, then collects rows on the calling thread in completion
			/// order, so row order can differ between runs. Errors from tasks or from CollectRows
			/// are gathered; once every task is dequeued they are thrown as one Exception whose
			/// message joins their messages, one per line.
			/// </summary>
			private void ExecuteAsynchronously(ProjectionSet projections)
			{
				SlicedReader.SliceExecutor.SliceScheduler scheduler = new SlicedReader.SliceExecutor.SliceScheduler();
				for (int i = 0; i < this.sources.CountItems(); i++)
				{
					scheduler.Start(new SlicedReader.SliceExecutor.SliceTask(i, this.sources.GetAt(i), this));
				}
				ItemList<Exception> errors = null;
				for (;;)
				{
					try
					{
						SlicedReader.SliceExecutor.SliceTask task;
						if ((task = scheduler.Dequeue()) == null)
						{
							break;
						}
						if (task.GetError() != null)
						{
							throw task.GetError();
						}
						this.CollectRows(task.GetSource(), task.GetResult(), projections);
					}
					catch (Exception ex)
					{
						Exception item = ex;
						if (errors == null)
						{
							errors = new ItemList<Exception>();
						}
						errors.Add(item);
					}
				}
				if (errors != null)
				{
					SqlBuilder builder = new SqlBuilder();
					using (ColumnEnumerator<Exception> enumerator = errors.CreateEnumerator())
					{
						while (enumerator.MoveNext())
						{
							Exception error = enumerator.Current;
							string message = error.Message;
							builder.Py((message == null) ? error.ToString() : message).Py("\n");
						}
					}
					throw new Exception(builder.ToString());
				}
			}
			/// <summary>
			/// Executes only when nothing is buffered and no earlier run came back empty, so a
			/// later FinishSlicing reuses the buffered rows; an empty outcome sets emptyResult, so
			/// the batch is not run again.
			/// </summary>
			private void EnsureExecuted(ProjectionSet projections)
			{
				if (this.rows.CountItems() > 0 || this.emptyResult)
				{
					return;
				}
				if (ExecutionModel.tracingEnabled)
				{
					ExecutionModel.W("*** Slicing " + (this.asynchronous ? "asynchronously" : "synchronously") + " ***");
				}
				if (this.asynchronous)
				{
					this.ExecuteAsynchronously(projections);
				}
				else
				{
					this.ExecuteSynchronously(projections);
				}
				this.emptyResult = (this.rows.CountItems() == 0);
			}
			private DataReader ExecuteSliceQuery(ExecutableCommand command, int index)
			{
				if (ExecutionModel.tracingEnabled)
				{
					object[] array = new object[4];
					array[0] = "*** Pushed query slice (";
					array[1] = index;
					array[2] = ") *** ";
					array[3] = command.GetTable().C().U();
					ExecutionModel.W(string.Concat(array));
				}
				ExecutionModel.TraceParameters(command.GetRows(), "Pushed parameters: ");
				return this.executor.ExecuteReader(command, command.GetRows(), this.behavior);
			}
			public void ClearResults()
			{
				this.rows.Clear();
			}
			public SlicedReader.SliceExecutor SetNextSlice(SlicedReader.SliceExecutor slice)
			{
				this.nextSlice = slice;
				return this.nextSlice;
			}
			public SlicedReader.SliceExecutor GetNextSlice()
			{
				return this.nextSlice;
			}
			/// <summary>
			/// A false return tells the SlicedReader constructor to start a new slice for the
			/// source.
			/// </summary>
			public bool TryAddSource(ColumnSet source)
			{
				if (this.maxSources <= 0 || this.sources.CountItems() < this.maxSources)
				{
					this.sources.Add(source);
					return true;
				}
				return false;
			}
			/// <summary>
			/// Always returns true, so StartSlicing reports true whenever a first slice exists,
			/// even if it buffered no rows.
			/// </summary>
			public bool FinishSlicing(ProjectionSet projections)
			{
				this.EnsureExecuted(projections);
				this.position = -1;
				return true;
			}
			/// <summary>
			/// Position starts at -1, so the first successful call moves to row 0.
			/// </summary>
			public bool MoveNextResult()
			{
				int next = this.position + 1;
				if (next < this.rows.CountItems())
				{
					this.position = next;
					return true;
				}
				return false;
			}
			public void Reset()
			{
				this.ClearResults();
			}
			public IColumnInfo[] GetKeyColumns()
			{
				return this.columns;
			}

			public void SetOrdering(IVisitor2 filter)
			{
			}
			/// <summary>
			/// Returns null once the position is past the buffered rows.
			/// </summary>
			public object GetCurrentValue(int index)
			{
				if (this.position < this.rows.CountItems())
				{
					return this.rows.GetAt(this.position).GetAt(index).GetValue();
				}
				return null;
			}
			public object GetValueAtIndex(int index, int mappedIndex)
			{
				// Ignores mappedIndex and returns the same value as GetCurrentValue.
				return this.GetCurrentValue(index);
			}
			public int GetResultCount()
			{
				return this.rows.CountItems();
			}
			/// <summary>
			/// Hands this slice's key mask to the next one, so later batches group rows the same
			/// way as the first.
			/// </summary>
			public SlicedReader.SliceExecutor MoveToNextSlice()
			{
				if (this.nextSlice != null)
				{
					this.nextSlice.keyMask = this.keyMask;
				}
				return this.nextSlice;
			}
			private sealed class SliceTask
			{
				public SliceTask(int index, ColumnSet source, SlicedReader.SliceExecutor owner)
				{
					this.index = index;
					this.source = source;
					this.owner = owner;
				}
				/// <summary>
				/// Any exception is stored rather than thrown, and the task is always enqueued, so
				/// every started task is dequeued exactly once.
				/// </summary>
				public void Run()
				{
					try
					{
						this.result = this.owner.ExecuteSlice(this.source, this.index);
					}
					catch (Exception ex)
					{
						this.error = ex;
					}
					this.scheduler.Enqueue(this);
				}
				public Exception GetError()
				{
					return this.error;
				}
				public ColumnSet GetSource()
				{
					return this.source;
				}
				public DataReader GetResult()
				{
					return this.result;
				}
				public void SetScheduler(SlicedReader.SliceExecutor.SliceScheduler scheduler)
				{
					this.scheduler = scheduler;
				}
				private int index;
				private ColumnSet source;
				private SlicedReader.SliceExecutor owner;
				private SlicedReader.SliceExecutor.SliceScheduler scheduler;
				private DataReader result = null;
				private Exception error = null;
			}
			private sealed class SliceScheduler
			{
				/// <summary>
				/// The pending count rises under the lock before the thread starts, so Dequeue
				/// already counts the task before it can finish.
				/// </summary>
				public void Start(SlicedReader.SliceExecutor.SliceTask task)
				{
					task.SetScheduler(this);
					Thread thread = new Thread(new ThreadStart(task.Run));
					lock (this.syncRoot)
					{
						this.pending++;
					}
					thread.Start();
				}
				/// <summary>
				/// Returns null once every started task has been taken. Otherwise Monitor.Wait
				/// releases the lock so Enqueue can proceed, and the queue is re-checked at least
				/// every waitTimeoutMs until a finished task appears; pending drops in the finally
				/// block after each take.
				/// </summary>
				public SlicedReader.SliceExecutor.SliceTask Dequeue()
				{
					lock (this.syncRoot)
					{
						if (this.pending <= 0)
						{
							return null;
						}
						try
						{
							while (this.completed.Count == 0)
							{
								Monitor.Wait(this.syncRoot, 1 * SlicedReader.waitTimeoutMs);
							}
							return this.completed.Dequeue();
						}
						finally
						{
							this.pending--;
						}
					}
				}
				public void Enqueue(SlicedReader.SliceExecutor.SliceTask task)
				{
					lock (this.syncRoot)
					{
						this.completed.Enqueue(task);
						// Wakes a Dequeue that is waiting on the same lock.
						Monitor.Pulse(this.syncRoot);
					}
				}
				private object syncRoot = new object();
				private int pending = 0;
				private Queue<SlicedReader.SliceExecutor.SliceTask> completed = new Queue<SlicedReader.SliceExecutor.SliceTask>();
			}
		}
	}
	/// <summary>
	/// Leaf expression that delegates to one inner node: text, root test and context go to it.
	/// ComputeLeafResult passes the inner Resolve result through RewriteOuter, and Evaluate passes
	/// the inner Evaluate result through RewriteInner. inner is assigned only by Swap, while the
	/// constructor hands expression to the base.
	/// </summary>
	internal abstract class WrapperExpression : LeafExpression
	{
		protected WrapperExpression(string text, IExpression expression) : base(text, expression)
		{
		}
		protected IExpression GetInner()
		{
			return this.inner;
		}

		protected abstract IValueNode RewriteOuter(IValueNode value);

		protected abstract IValueNode RewriteInner(IValueNode value);

		/// <summary>
		/// Ignores oldNode, replaces the inner node and drops the cached sibling list so
		/// GetSiblings rebuilds it.
		/// </summary>
		public override void Swap(ExpressionNode2 oldNode, ExpressionNode2 newNode)
		{
			this.inner = newNode;
			this.siblings = null;
		}
		/// <summary>
		/// Builds a one-item list lazily and caches it; while inner is null it returns null.
		/// </summary>
		public override ItemList<ExpressionNode2> GetSiblings()
		{
			if (this.siblings != null)
			{
				return this.siblings;
			}
			if (this.inner != null)
			{
				this.siblings = new ItemList<ExpressionNode2>();
				this.siblings.Add(this.inner);
			}
			return this.siblings;
		}
		public override bool IsRoot()
		{
			return this.inner.IsRoot();
		}
		public override string GetText()
		{
			return this.inner.GetText();
		}
		public override void SetContext(IQueryContext queryContext)
		{
			this.inner.SetContext(queryContext);
		}
		protected override IValueNode ComputeLeafResult(IRow row)
		{
			return this.RewriteOuter(this.inner.Resolve(row));
		}

		public override IValueNode Evaluate(IRow row)
		{
			return this.RewriteInner(this.inner.Evaluate(row));
		}
		/// <summary>
		/// Uses the inner node's range when there is one, otherwise a descriptor for the index.
		/// </summary>
		protected override IColumnInfo CreateFrame(int index, int count)
		{
			if (this.inner != null)
			{
				return this.inner.GetRange(index, count);
			}
			return this.CreateDescriptor(index);
		}
		private ExpressionNode2 inner;
		private ItemList<ExpressionNode2> siblings;
	}
}
