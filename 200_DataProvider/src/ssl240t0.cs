/*
 * Runs a SQL UNION as two branch queries and merges their rows into one result with a combined
 * schema. CreateRow runs the top statement and then runs the bottom one at once, as schema only,
 * or not at all, depending on schema-only mode, the lazy-union option and whether a recursive CTE
 * is being run. GetColumns then reconciles both schemas in BuildUnionColumns. FetchNext drains the
 * top branch and then the bottom one, converting values to the combined types and dropping repeats
 * for a plain UNION. For a recursive CTE, a RecursionLimiter queue receives pushed rows through
 * IsDone and feeds them back to the bottom branch. The other classes build the projection, sort,
 * limit and offset of a compound query, and turn an UNPIVOT call into value and name rows.
 */
using System;
using System.Collections.Generic;

namespace DataProvider
{
	/// <summary>
	/// Performs the actual union, outputting rows coming from either the top or the bottom query, depending on
	/// which one is currently being read.
	/// </summary>
	internal class UnionQuery : PushdownQueryModel, IRootNode, INode, IHolder2
	{
		/// <summary>
		/// Bottom query column metadata; in recursive mode GetColumns sets this to the top columns,
		/// because the recursive branch reads rows shaped like the top query.
		/// </summary>
		ConnectionSettings5[] bottomColumns = null;
		// Top result set and bottom result set
		ResultSet topResult, bottomResult;

		// Top and bottom statements of the union.
		SelectStatement topStatement, bottomStatement;

		/// <summary>
		/// Detects duplicate rows for a UNION without ALL.
		/// </summary>
		UniqueRowSet seenRows = null;

		// Top query column metadata.
		ConnectionSettings5[] topColumns;

		// Combined column metadata.
		ConnectionSettings5[] unionColumns;

		/// <summary>
		/// Whether the bottom result is ready to be read.
		/// </summary>
		bool bottomReady = false;

		/// <summary>
		/// Converts values to the combined column types.
		/// </summary>
		ValueConverter3 converter = null;

		/// <summary>
		/// Whether the bottom query still has to be generated.
		/// </summary>
		bool bottomPending = false;

		/// <summary>
		/// Row buffer passed to the bottom query when it is generated later.
		/// </summary>
		IChildCollection pendingRow;

		/// <summary>
		/// Emit context used to generate the bottom query later.
		/// </summary>
		IEmitContext emitContext = null;

		/// <summary>
		/// Name of the common table expression, if any.
		/// </summary>
		string cteName = null;

		/// <summary>
		/// Whether to execute a recursive or non-recursive CTE.
		/// </summary>
		bool isRecursive = false;

		/// <summary>
		/// Set once the top query has been exhausted.
		/// </summary>
		bool topExhausted = false;

		/// <summary>
		/// Container that receives pushed rows for recursive evaluation.
		/// </summary>
		IContainerNode rootContainer;

		/// <summary>
		/// Lower-cased alias, or failing that the column name, mapped to the combined columns;
		/// BindSources hands it to ProcessNodes so that outer references can resolve union columns.
		/// </summary>
		ConnectionProperties<string, RecordList2<ConnectionSettings5>> columnMap = new ConnectionProperties<string, RecordList2<ConnectionSettings5>>();

		/// <summary>
		/// Only a plain Union gets a UniqueRowSet, so other accepted operators keep seenRows null
		/// and every row passes FetchNext. INTERSECT and EXCEPT are rejected before any state is
		/// set. An AliasedSource supplies the CTE name and the recursion flag.
		/// </summary>
		internal UnionQuery(IStatementBuilder builder, IFactory factory, CompoundSource source, ColumnKind kind, ReadyFlag readyFlag, bool pushDown, ICompilationContext context)
			: base(builder, factory, source.GetLeft().GetSourceTable(), kind, readyFlag, pushDown, context)
		{
			TableReference op = source.GetTableRef();

			if (op == TableReference.Intersect || op == TableReference.Except)
			{
				throw new Exception(op + " is not supported.");
			}

			if (op == TableReference.Union)
			{
				seenRows = new UniqueRowSet(context);
			}

			if (source is AliasedSource)
			{
				cteName = ((AliasedSource)source).GetName();
				isRecursive = ((AliasedSource)source).GetTableRef();
			}

			topStatement = source.GetLeft();
			bottomStatement = source.GetRight();

			converter = context.GetMatcher(false);
		}

		/// <summary>
		/// After the base release, also closes the bottom result, which CreateRow or FetchRow may
		/// have opened.
		/// </summary>
		protected override void ReleaseRow(ResultSet result)
		{
			base.ReleaseRow(result);

			if (null == bottomResult)
			{
				return;
			}

			bottomResult.Close();
		}

		private bool HasRoot()
		{
			return null != rootContainer;
		}

		/// <summary>
		/// When both a container and a CTE name are present, registers the container under that
		/// name in the factory's scope context, so the bottom statement's reference to the CTE
		/// reads the queued rows. The finally block reports every run to the diagnostics reporter;
		/// on failure it passes the exception and the rethrow keeps it propagating, and on success
		/// the exception is null.
		/// </summary>
		private ResultSet ExecuteBranch(IContainerNode container, SelectStatement statement, IEmitContext context, IChildCollection row, int flags, string branch)
		{
			if (container != null && cteName != null)
			{
				EvdeFenStatement owner = context.GetContext().GetFactory();

				if (owner is IScopeContext)
				{
					((IScopeContext)owner).RegisterContainer(cteName, container);
				}
			}

			Exception error = null;
			ResultSet result = null;
			IDiagnosticsReporter reporter = QueryExecModel.GetReporter(context.GetContext().GetFactory());
			try
			{
				reporter.Execute((ColumnSchemaRow)statement, "*** Executing " + branch + " union query " + (flags == 2 ? "(Schema only) " : "") + "*** ");
				result = ComposeResult(statement, row, flags, context);
			}
			catch (Exception e)
			{
				error = e;
				throw;
			}
			finally
			{
				reporter.ReportException(error, result);
			}

			return result;
		}

		/// <summary>
		/// Keeps the row buffer and emit context because FetchRow may run the bottom branch later.
		/// The top branch always runs here with the caller's flags.
		/// </summary>
		protected override ResultSet CreateRow(IEmitContext context, QualifiedName name, ConnectionSettings5[] columns, IChildCollection row, int flags)
		{
			pendingRow = row;
			emitContext = context;

			topResult = ExecuteBranch(null, topStatement, context, row, flags, "top");

			// In schema-only mode the bottom branch switches to flags 2 when both sides read a
			// table with the same name, compared case-insensitively. Otherwise, if this is not a
			// describe-only run and lazy union is enabled, the bottom branch runs now with flags 2
			// and is marked pending. FetchRow then runs it for real only after the top rows are
			// used up.
			if (SchemaFlags.IsSchemaOnly(flags))
			{
				QualifiedName top = topStatement.GetSourceTable();
				QualifiedName bottom = bottomStatement.GetSourceTable();

				if (StringHelper2.EqualsIgnoreCase(top.GetName(), bottom.GetName()))
				{
					flags = 2;
				}
			}
			else
			{
				if (!SchemaFlags.IsDescribeOnly(flags) && context.GetContext().GetOptions().IsLazyUnion())
				{
					bottomPending = true;
					flags = 2;
				}
			}

			// A recursive CTE runs no bottom query here. A RecursionLimiter, capped by the
			// MaximumRecursion setting (100 when unset), becomes the root container, and HasRoot
			// then turns on the recursive paths.
			if (this.isRecursive)
			{
				int maxRecursion = emitContext.GetContext().GetLogger().GetInt("MaximumRecursion", 100);

				bottomPending = true;

				Initialize(new RecursionLimiter(maxRecursion));
			}
			else
			{
				bottomResult = ExecuteBranch(null, bottomStatement, context, row, flags, "bottom");
			}

			return topResult;
		}

		/// <summary>
		/// Must follow CreateRow, since it reads both results. bottomResult is null in the
		/// recursive case, so the top columns stand in for the bottom ones and are also given to
		/// the container that serves recursive rows.
		/// </summary>
		protected override ConnectionSettings5[] GetColumns(ResultSet result, IEmitContext context)
		{
			topColumns = topResult.GetColumns();

			bottomColumns = HasRoot() ? topColumns : bottomResult.GetColumns();

			unionColumns = BuildUnionColumns();

			if (HasRoot())
			{
				rootContainer.SetItems(topColumns);
			}

			return unionColumns;
		}

		/// <summary>
		/// Inspects the schemas for the top and bottom axis of the union and attempts to combine the columns into a single
		/// resultset, with combined schema if needed.
		/// </summary>
		/// <returns>Metadata to be used by the UNION.</returns>
		private ConnectionSettings5[] BuildUnionColumns()
		{
			if (topColumns.Length != bottomColumns.Length)
			{
				string error = "Queries combined using a UNION must have an equal number of items in their target lists. Top query items: {0}. Bottom query items: {1}";

				throw new Exception(string.Format(error, topColumns.Length, bottomColumns.Length));
			}

			ConnectionProperties<string, RecordList2<ConnectionSettings5>> aliases = new ConnectionProperties<string, RecordList2<ConnectionSettings5>>();
			RecordList2<ConnectionSettings5> result = new RecordList2<ConnectionSettings5>();

			for (int i = 0; i < topColumns.Length; i++)
			{
				ConnectionSettings5 column = topColumns[i];

				ConnectionSettings5 target, other;
				// The column whose type wins the precedence comparison becomes the target. A
				// positive result against the top type picks the bottom column; zero or negative
				// picks the top one. The two types must still be compatible.
				if (BoundFactory.Types.ComparePrecedence(topColumns[i].GetPort(), bottomColumns[i].GetPort()) > 0)
				{
					target = bottomColumns[i]; other = topColumns[i];
				}
				else
				{
					target = topColumns[i]; other = bottomColumns[i];
				}

				if (!BoundFactory.Types.AreCompatible(target.GetPort(), other.GetPort()))
				{
					throw new Exception("Incompatible data types in UNION query: " + DataTypeNames.GetName(topColumns[i].GetPort()) + " and " + DataTypeNames.GetName(bottomColumns[i].GetPort()));
				}

				// Sizes start from the target. Only when both sides have exactly the same type are
				// they widened with CombineSize; with differing types the target's sizes are kept.
				int length = target.GetRetryCount();
				int scale = target.GetRetryDelay();
				int srid = target.GetPoolSize();

				if (target.GetPort() == other.GetPort())
				{
					length = CombineSize(length, other.GetRetryCount());
					scale = CombineSize(scale, other.GetRetryDelay());
					srid = CombineSize(srid, other.GetPoolSize());
				}

				// Identity, names, nullability, flags, charset and collation come from the top
				// column. Type, timeout and sizes come from the target chosen above.
				ConnectionSettings5 combined = new ExtendedSettings(column.GetId(), column.GetHost(), column.GetDatabase(), column.GetUsername(), column.GetDisplayName(), column.GetPassword(), column.GetUnitName(), target.GetPort(), target.GetTimeout(), length, scale, srid, column.AllowNulls(), column.IsPooled(), column.UseCache(), column.TrackChanges(), column.ForceEncryption(), column.AllowBatch(), column.LogQueries(), column.GetCharset(), column.GetCollation(), OptionListHelpers.Flatten(column));

				string name = combined.GetPassword();
				string alias = combined.GetUnitName();

				// The key is the alias, or the name when the alias is empty, lower-cased. Names
				// that differ from their alias go to a side map and enter columnMap only for keys
				// no alias claimed. For example, a column id aliased key is found under key, and
				// under id only if no column is aliased id.
				if (StringHelper2.IsNullOrEmpty(alias))
				{
					alias = name;
				}

				alias = alias.ToLower();
				name = name.ToLower();

				AddColumnMapping(columnMap, alias, combined, true);

				if (!StringHelper2.EqualsIgnoreCase(name, alias))
				{
					AddColumnMapping(aliases, name, combined, false);
				}

				result.Add(combined);
			}

			foreach (string name in aliases.GetKeys())
			{
				if (!columnMap.ContainsKey(name))
				{
					columnMap.Put(name, aliases.Get(name));
				}
			}

			return result.ToTypedArray(typeof(ConnectionSettings5));
		}

		/// <summary>
		/// Determines a combined scale or length, whatever is bigger; a negative value means unbounded.
		/// </summary>
		private int CombineSize(int length, int other)
		{
			// Returns other when length is bounded and either smaller than other or other is
			// unbounded. For example, (10,20) gives 20, (20,10) gives 20, (10,-1) gives -1, and
			// (-1,20) gives -1.
			return length >= 0 && (length < other || other < 0) ? other : length;
		}

		/// <summary>
		/// Creates the list on a new key. For an existing key, non-top entries are ignored, so the
		/// first one wins. Top entries are appended unless a column with the same name and alias,
		/// compared case-insensitively, is already listed.
		/// </summary>
		private void AddColumnMapping(ConnectionProperties<string, RecordList2<ConnectionSettings5>> map, string key, ConnectionSettings5 column, bool isTop)
		{
			RecordList2<ConnectionSettings5> list;

			if (map.ContainsKey(key))
			{
				// Only the top query adds further columns under an existing name.
				if (!isTop)
				{
					return;
				}

				list = map.Get(key);

				using (ItemEnumerator<ConnectionSettings5> entries = list.CreateEnumerator())
				{
					while (entries.MoveNext())
					{
						ConnectionSettings5 existing = entries.Current;

						if (StringHelper2.EqualsIgnoreCase(existing.GetPassword(), column.GetPassword()) && StringHelper2.EqualsIgnoreCase(existing.GetUnitName(), column.GetUnitName()))
						{
							return;
						}
					}
				}
			}
			else
			{
				list = new RecordList2<ConnectionSettings5>();
				map.Put(key, list);
			}

			list.Add(column);
		}

		/// <summary>
		/// Binds the union's single source name using the alias map built in BuildUnionColumns.
		/// </summary>
		protected override void BindSources(QualifiedName name, IEmitContext context, ConnectionSettings5[] columns)
		{
			RecordList2<QualifiedName> sources = new RecordList2<QualifiedName>();

			sources.Add(name);

			context.ProcessNodes(false, false, sources, columnMap, columns, 0);
		}

		/// <summary>
		/// Rewinds the bottom result to before its first row and marks it readable, so FetchRow
		/// moves on to it once the top is exhausted.
		/// </summary>
		private void ResetBottom()
		{
			bottomResult.Reset(CursorSource.NoRow);

			bottomReady = true;
		}

		/// <summary>
		/// An already executed bottom branch is rewound so the next pass reads it again; a pending
		/// one is left for FetchRow to run. Clearing seenRows limits duplicate removal to the
		/// current pass.
		/// </summary>
		protected override void CloseRow(ResultSet result)
		{
			base.CloseRow(result);

			if (!bottomPending)
			{
				ResetBottom();
			}

			if (seenRows != null)
			{
				seenRows.Clear();
			}
		}

		/// <summary>
		/// Top rows come first. Each top value goes through ConvertValue and replaces the row entry
		/// only when a different object comes back. When the top runs out in recursive mode,
		/// topExhausted is set and Dispose3 starts level counting in the container. In
		/// non-recursive mode the flag stays false, so the top is polled on every call.
		/// </summary>
		private IChildCollection FetchRow(ResultSet result, IChildCollection row)
		{
			if (topExhausted == false)
			{
				IChildCollection fetched = base.FetchNext(result, row);

				if (fetched != null)
				{
					for (int i = 0; i < result.ColumnCount(); i++)
					{
						object value = result.GetValue(i);

						object converted = ConvertValue(topColumns[i], unionColumns[i], value);

						if (value != converted)
						{
							row[i] = new ValueHolder2(converted, unionColumns[i].GetPort(), IsPushDownEnabled());
						}
					}

					return fetched;
				}

				if (HasRoot())
				{
					topExhausted = true;
					rootContainer.Dispose3();
				}
			}

			// A bottom branch that is neither ready nor pending means the union is finished. A
			// pending branch now runs with the context's own flags, replacing any schema-only
			// result; in recursive mode it gets the root container to read from.
			if (bottomReady == false)
			{
				if (bottomPending == false)
				{
					return null;
				}

				int flags = emitContext.GetContext().GetFlags();

				if (null != bottomResult)
				{
					bottomResult.Close();
				}
				bottomResult = ExecuteBranch(rootContainer, bottomStatement, emitContext, pendingRow, flags, (HasRoot() ? "recursive" : "bottom"));

				ResetBottom();

				bottomPending = false;
			}

			// When the bottom is exhausted it is marked not ready, so later calls return null
			// until CloseRow rewinds it.
			if (!bottomResult.MoveNext())
			{
				bottomReady = false;
				return null;
			}

			int count = bottomResult.ColumnCount();

			// The row was cleared by FetchNext, so bottom values are appended, each converted to
			// the combined column type.
			for (int i = 0; i < count; i++)
			{
				object value = bottomResult.GetValue(i);

				object converted = ConvertValue(bottomColumns[i], unionColumns[i], value);

				row.AddItem(new ValueHolder2(converted, unionColumns[i].GetPort(), IsPushDownEnabled()));
			}

			return row;
		}

		/// <summary>
		/// Loops until a row is produced or input ends. For a plain UNION, rows that AddDistinct
		/// reports as already seen are dropped and the next row is fetched.
		/// </summary>
		protected override IChildCollection FetchNext(ResultSet result, IChildCollection row)
		{
			while (true)
			{
				row.Clear();

				IChildCollection fetched = FetchRow(result, row);

				if (fetched == null || seenRows == null)
				{
					return fetched;
				}

				if (seenRows.AddDistinct(fetched))
				{
					return fetched;
				}
			}
		}

		/// <summary>
		/// Identical metadata returns the value untouched. Otherwise the value is turned into text
		/// and read back as the target column's type, using the target's GetPoolSize value.
		/// </summary>
		private object ConvertValue(ConnectionSettings5 source, ConnectionSettings5 target, object value)
		{
			if (source == target)
			{
				return value;
			}

			return converter.ReadObject(converter.ToText(value), target.GetPort(), target.GetPoolSize());
		}

		/// <summary>
		/// Setting a container makes HasRoot true, which switches on the recursive paths in
		/// GetColumns, FetchRow, IsDone and CanSkipNext.
		/// </summary>
		public void Initialize(IContainerNode container)
		{
			rootContainer = container;
		}

		protected override void WriteDetails(ResultSet result, IConnectionHandler handler)
		{
			result.Accept(handler);
			if (null != bottomResult)
			{
				bottomResult.Accept(handler);
			}
		}

		/// <summary>
		/// Hands the pushed rows in <paramref name="rows"/> to the recursive container.
		/// </summary>
		/// <param name="rows">Buffer of pushed rows.</param>
		/// <returns>True if iteration should go on.</returns>
		protected override bool IsDone(RecordList2<IChildCollection> rows)
		{
			// Without a container or a buffer there is nothing to feed, and the method returns
			// true. Otherwise the rows are queued, and iteration goes on while the buffer has
			// rows, rows are pending, or the container's queue is empty.
			if (!HasRoot() || null == rows)
			{
				return true;
			}

			rootContainer.SetChildLists(rows);

			bool more = rows.Length() > 0 || this.HasPendingRows() || rootContainer.IsOpen();

			return more;
		}

		/// <summary>
		/// Skipping is allowed only outside recursive mode.
		/// </summary>
		protected override bool CanSkipNext()
		{
			return !HasRoot();
		}

		/// <summary>
		/// Acts both as the container that collects rows pushed by IsDone and as the result set the
		/// recursive branch reads. Each dequeue counts toward the current recursion level.
		/// </summary>
		private sealed class RecursionLimiter : IContainerNode, ResultSet
		{
			private RowQueue queue = new RowQueue();
			private IChildCollection currentRow;
			private ConnectionSettings5[] columns;
			private int pendingCount;
			private int remainingInLevel;
			private bool topDone;
			private int maxRecursion;
			private int level = 0;

			public RecursionLimiter(int maxRecursion)
			{
				this.maxRecursion = maxRecursion;
			}

			/// <summary>
			/// The first dequeue after the top is exhausted sets the level budget to the rows
			/// pushed so far. Later dequeues lower the budget, and at zero the level rises and the
			/// rows pushed meanwhile become the new budget. For example, with 3 rows pushed, that
			/// first dequeue sets the budget to 3, and the fourth dequeue raises the level to 1.
			/// </summary>
			private void AdvanceLevel()
			{
				if (topDone)
				{
					remainingInLevel = pendingCount;
					pendingCount = 0;
					topDone = false;
				}
				else
				{
					remainingInLevel--;

					if (remainingInLevel <= 0)
					{
						level++;
						if (level >= maxRecursion)
						{
							throw new Exception("The maximum recursion " + maxRecursion + " has been exhausted before statement completion.");
						}

						remainingInLevel = pendingCount;
						pendingCount = 0;
					}
				}
			}

			public void SetItems(ConnectionSettings5[] items)
			{
				columns = items;
			}

			/// <summary>
			/// Queues every pushed row and adds the count to pendingCount, which becomes the next
			/// level's budget.
			/// </summary>
			public void SetChildLists(RecordList2<IChildCollection> rows)
			{
				using (ItemEnumerator<IChildCollection> entries = rows.CreateEnumerator())
				{
					while (entries.MoveNext())
					{
						IChildCollection row = entries.Current;

						queue.Enqueue(row);
					}
				}

				pendingCount += rows.Length();
			}

			public void Dispose3()
			{
				topDone = true;
			}

			/// <summary>
			/// Returns true when nothing is queued; IsDone relies on this.
			/// </summary>
			public bool IsOpen()
			{
				return queue.Count() == 0;
			}

			public bool ReachedEnd()
			{
				return false;
			}

			public bool MoveNext()
			{
				currentRow = null;

				if (queue.Count() > 0)
				{
					currentRow = queue.Dequeue();
					AdvanceLevel();
				}

				return currentRow != null;
			}

			/// <summary>
			/// The position is ignored: the current row is dropped, and the result says whether
			/// queued rows remain.
			/// </summary>
			public bool Reset(int position)
			{
				currentRow = null;

				return queue.Count() > 0;
			}

			public void Close()
			{
			}

			public ConnectionSettings5[] GetColumns()
			{
				return columns;
			}

			public object GetValue(int index)
			{
				return currentRow == null ? null : currentRow.GetAt(index).GetValue();
			}

			public object GetValueOrDefault(int index, int type)
			{
				return GetValue(index);
			}

			public int ColumnCount()
			{
				return columns.Length;
			}

			public int QueueCount()
			{
				return queue.Count();
			}

			public void Accept(IConnectionHandler handler)
			{
				return;
			}

			private sealed class RowQueue
			{
				private Queue<IChildCollection> rows = new Queue<IChildCollection>();

				public int Count()
				{
					return rows.Count;
				}

				public void Enqueue(IChildCollection row)
				{
					rows.Enqueue(row);
				}

				public IChildCollection Dequeue()
				{
					return rows.Dequeue();
				}
			}
		}
	}

	/// <summary>
	/// Builds the select clause of a compound query. It projects one wildcard over the first
	/// source, reuses that wildcard as the group item, takes sort items from the compound's
	/// annotations, and passes limit and offset to the emit context.
	/// </summary>
	internal class UnionQueryBuilder : SelectClauseBuilder
	{
		SqlNode wildcard;

		internal UnionQueryBuilder(ICompilationContext context, IFactory factory, ColumnSchemaRow node, CacheLevel<ICompilationContext> cache)
			: base(context, factory, node, cache)
		{
		}

		/// <summary>
		/// The counts of the two target lists are compared only when both are known. items must
		/// hold at least one entry. The wildcard is kept so that ReadGroupItems returns the same
		/// node.
		/// </summary>
		protected override void ProcessSelectItems(ItemList2<SqlNode> columns, RecordList2<QualifiedName> items)
		{
			CompoundSource compound = (CompoundSource)GetStatement();

			ItemList2<SqlNode> left = compound.GetLeft().GetColumns();
			ItemList2<SqlNode> right = compound.GetRight().GetColumns();

			if (left != null && right != null && left.GetCount() != right.GetCount())
			{
				throw new Exception("Queries combined using a UNION operator must have an equal number of expressions in their target lists");
			}

			QualifiedName first = items.GetAt(0);

			SqlNode node = new WildcardSource(first);
			wildcard = node;

			IBaseNode column = new SelectClauseBuilder.LiteralColumn(0, node.GetName(), first);
			RecordList2<ITypeNode> expanded = ExpandSelectList((IExpression)column, null, null, false, items);

			using (ItemEnumerator<ITypeNode> entries = expanded.CreateEnumerator())
			{
				while (entries.MoveNext())
				{
					ResolveSelectItem(entries.Current, items);
				}
			}
		}

		/// <summary>
		/// Falls back to the right statement's source table when the base finds no entry.
		/// </summary>
		protected override QualifiedName CreateEntryFor(ColumnSchemaRow node)
		{
			QualifiedName entry = base.CreateEntryFor(node);

			if (entry == null)
			{
				entry = ((CompoundSource)node).GetRight().GetSourceTable();
			}

			return entry;
		}

		protected override ItemList2<Expression> ReadProjectionItems(ColumnSchemaRow node)
		{
			return null;
		}

		protected override ItemList2<AliasedExpression> ReadSortItems(ColumnSchemaRow node)
		{
			return ((CompoundSource)node).GetAnnotations();
		}

		protected override void ProcessCollectionItems(ColumnSchemaRow node, RecordList2<QualifiedName> items)
		{
		}

		/// <summary>
		/// Creates a bare wildcard when ProcessSelectItems has not supplied one.
		/// </summary>
		protected override ItemList2<SqlNode> ReadGroupItems(ColumnSchemaRow node)
		{
			ItemList2<SqlNode> items = new ItemList2<SqlNode>();

			if (wildcard == null)
			{
				wildcard = new WildcardSource();
			}

			items.Add(wildcard);

			return items;
		}

		protected override QualifiedName RewriteEach(ColumnSchemaRow node, QualifiedName name)
		{
			return name;
		}

		protected override void ExpandSingle(RecordList2<QualifiedName> items)
		{
		}

		/// <summary>
		/// The compound's limit goes to SetLimit and its offset to SetMaxDepth.
		/// </summary>
		protected override void ApplyFlags(ColumnSchemaRow node, IEmitContext context)
		{
			CompoundSource compound = (CompoundSource)node;

			context.SetLimit(compound.GetLimit());
			context.SetMaxDepth(compound.GetOffset());
		}
	}


	/// <summary>
	/// Reads the limit and offset of a combined query.
	/// </summary>
	internal class LimitOffsetResolver : ProjectionVisitor
	{
		public LimitOffsetResolver(ICompilationContext context, IFactory factory, IEmitContext emitContext)
			: base(context, factory, emitContext)
		{
		}

		/// <summary>
		/// The cache context must be a CompoundSource; the primary count is its limit and the
		/// secondary count its offset.
		/// </summary>
		protected override int GetPrimaryCount(CacheLevel<ICompilationContext> cache)
		{
			CompoundSource compound = (CompoundSource)cache.GetContext();

			return compound.GetLimit();
		}

		protected override int GetSecondaryCount(CacheLevel<ICompilationContext> cache)
		{
			CompoundSource compound = (CompoundSource)cache.GetContext();

			return compound.GetOffset();
		}
	}


	internal sealed class UnpivotQuery : RowSourceBase
	{
		/// <summary>The unpivot column names.</summary>
		RecordList2<string> columnNames;
		/// <summary>Names of the value column and the name column.</summary>
		RecordList2<string> outputNames;

		/// <summary>
		/// Length of the longest unpivoted column name; CreateDescriptors uses it as the size of
		/// the name output column.
		/// </summary>
		int maxNameLength = 0;

		public UnpivotQuery(FunctionCall call, IExpression parent, RecordList2<QualifiedName> sources)
			: base(call.GetSource(), parent)
		{
			ReadColumns(call);
		}

		private void ReadColumns(FunctionCall call)
		{
			columnNames = new RecordList2<string>();
			outputNames = new RecordList2<string>();

			// The first two arguments name the output columns, the rest are the unpivoted columns.
			foreach (Expression argument in call.GetArgumentList())
			{
				if (outputNames.Length() < 2)
				{
					outputNames.Add(((SqlNode)argument).GetName());

					continue;
				}

				string name = ((SqlNode)argument).GetName();
				if (name.Length > maxNameLength)
				{
					maxNameLength = name.Length;
				}

				columnNames.Add(name);
			}
		}

		/// <summary>
		/// Children whose text matches either output column name are not linked, so those names are
		/// never treated as source references.
		/// </summary>
		public override void Link(IBaseNode parent, IBaseNode child)
		{
			if (child != null && (StringHelper2.EqualsIgnoreCase(child.GetText(), outputNames.GetAt(0)) || StringHelper2.EqualsIgnoreCase(child.GetText(), outputNames.GetAt(1))))
			{
				return;
			}

			base.Link(parent, child);
		}

		protected override void OnBind(ICompilationContext context)
		{
		}

		/// <summary>
		/// Builds two columns. The first, the value column, copies the type and sizes of the first
		/// argument of the first source. The second, the name column, has type 16 and length
		/// maxNameLength. The local length holds the first argument's GetPort, and any argument
		/// with a different one throws.
		/// </summary>
		protected override ConnectionSettings5[] CreateDescriptors()
		{
			IExpression[] sources = GetChildSources();

			if (sources == null || sources.Length == 0)
			{
				throw new Exception("Unpivot columns should be specified.");
			}

			ConnectionSettings5[] columns = null;
			int length = int.MaxValue;

			foreach (IExpression source in sources)
			{
				int index = 0;
				foreach (IExpression argument in source.GetArguments())
				{
					ConnectionSettings5 column = argument.GetRange(argument.GetPriority(), index);

					if (columns == null)
					{
						length = column.GetPort();
						columns = new ConnectionSettings5[2];
						columns[0] = new ExtendedSettings(this.GetArity(), column.GetHost(), column.GetDatabase(), this.GetText(), this.GetText(), outputNames.GetAt(0), outputNames.GetAt(0), column.GetPort(), column.GetTimeout(), column.GetRetryCount(), column.GetRetryDelay(), column.GetPoolSize(), column.AllowNulls(), column.IsPooled(), column.UseCache(), column.TrackChanges(), column.ForceEncryption(), column.AllowBatch(), column.LogQueries(), null, null, null);
						columns[1] = new ExtendedSettings(this.GetArity(), "", "", this.GetText(), this.GetText(), outputNames.GetAt(1), outputNames.GetAt(1), 16, 0, maxNameLength, 0, 0, false, false, false, true, true, false, false, null, null, null);
					}
					else
					{
						if (column.GetPort() != length)
						{
							throw new Exception("Incomparable type of unpivot columns.");
						}
					}

					index++;
				}
			}

			return columns;
		}

		/// <summary>
		/// Because an UNPIVOT rowset will vary depending on the evaluation, they're constructed in a nonstandard way and
		/// partially manufactured and returned here.
		/// </summary>
		/// <param name="row">Buffer to be used to build pushed rows.</param>
		/// <returns>A ResultSet implementation.</returns>
		protected override ResultSet OpenCursor(IChildCollection row)
		{
			// Pairs the unpivoted names with the values of the source row in a RowSource2.
			return new RowSource2(columnNames, GetSourceRow(row), GetDescriptors());
		}

		protected override IElement ReadValue(ResultSet result, int index)
		{
			return (IElement)result.GetValue(index);
		}
	}

	/// <summary>
	/// Row i has the value rows[i] at index 0 and the name names[i] at index 1, wrapped as type 16.
	/// position starts before the first row.
	/// </summary>
	internal sealed class RowSource2 : ResultSet
	{
		// Unpivoted column names.
		RecordList2<string> names;

		// Raw rowset.
		RecordList2<IElement> rows;

		// The target list.
		ConnectionSettings5[] columns;

		int position = -1;

		public RowSource2(RecordList2<string> names, RecordList2<IElement> rows, ConnectionSettings5[] columns)
		{
			this.names = names;
			this.rows = rows;
			this.columns = columns;
		}

		public bool ReachedEnd()
		{
			return false;
		}

		/// <summary>
		/// Never advances past the last row; at the end the position stays where it is.
		/// </summary>
		public bool MoveNext()
		{
			if (position + 1 >= rows.Length())
			{
				return false;
			}

			position++;

			return true;
		}

		/// <summary>
		/// Only -1, meaning before the first row, is supported; any other target returns false.
		/// </summary>
		public bool Reset(int target)
		{
			if (target == -1)
			{
				position = -1;

				return true;
			}
			else
			{
				return false;
			}
		}

		public void Close()
		{
			names = null;
			rows = null;
		}

		public ConnectionSettings5[] GetColumns()
		{
			return columns;
		}

		public object GetValue(int index)
		{
			object value;

			if (!(position >= 0 && position < rows.Length()))
			{
				value = null;
			}
			else
			{
				value = index == 0 ? rows.GetAt(position) : new ValueHolder2(names.GetAt(position), 16, false);
			}

			return value;
		}

		public object GetValueOrDefault(int index, int type)
		{
			return GetValue(index);
		}

		public int ColumnCount()
		{
			return columns.Length;
		}

		public int QueueCount()
		{
			return 0;
		}

		public void Accept(IConnectionHandler handler)
		{
			return;
		}
	}
}
