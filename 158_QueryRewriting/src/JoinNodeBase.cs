using System;
using System.Collections.Generic;

namespace QueryRewriting
{
	/// <summary>
	/// Abstract join step over one table. TState is the per-scan cursor state that subclasses
	/// create, fetch from and release. A Root node drives the whole query: it also does grouping,
	/// HAVING, sorting, window operators and the limit. Non-root nodes match their rows against
	/// outer rows handed down to them.
	/// </summary>
	abstract internal class JoinNodeBase<TState> : IJoinRowBuffer, IJoinContext, IJoinOperator
	{
		/// <summary>
		/// Row ids handed to FetchRow. Reset to 0 before each new inner scan so ids restart at 1.
		/// </summary>
		private int nextRowId = 0;
		private int outputRowId = 0;
		private TState state;
		private TableRef table;
		private JoinKind kind;
		private IFieldSet slicingKeyField;
		private HashSet<int> matchedLeftIds;
		private HashSet<int> matchedRightIds;
		private LookupTable<int, IRowList2> unmatchedLeftRows;
		private LookupTable<int, IRowList2> unmatchedRightRows;
		private int pageSize = 100;
		private int batchSize;
		private bool bufferAll = false;
		private bool limitGroups;
		private bool firstBatch;
		private bool aggregatesNeedFullScan = false;
		private bool interrupted = false;
		private bool stateFresh;
		private ConditionGroup mergeConditions;
		private ColumnDescriptor[] columns;
		private ColumnDescriptor[] outerColumns;
		private ValueList<IFieldSet> projection;
		private IFieldSet havingFilter;
		private ValueList<IFieldSet> havingFields = new ValueList<IFieldSet>();
		private IFieldSet sortKey;
		private ValueList<IFieldSet> sortKeyFields = new ValueList<IFieldSet>();
		private ValueList<IValueScope> windowOperators;
		private ValueList<ValueList<IFieldSet>> windowOperatorFields = new ValueList<ValueList<IFieldSet>>();
		private int projectionCount = -1;
		private int columnCount;
		private int outerColumnCount;
		private JoinResultSet results = new JoinResultSet(null);
		private RowSet distinctRows;
		private IJoinContext innerJoin;
		private IRecordCollection groups;
		private IKeyedCollection<IValueList, IRowList2> sortedRows;
		private IEnumerator<IRowList2> sortedEnumerator;
		private int sortedRowIndex;
		private ErrorInfo[] columnDefinitions;
		private JoinFilterBuilder filterBuilder;
		private bool innerStreams = false;
		private bool emitEmptyGroup = false;
		private bool traceSorting = false;
		/// <summary>
		/// Rows still allowed out. Set to limit + offset at the start of a run, and int.MaxValue
		/// when there is no limit. Zero means finished.
		/// </summary>
		private int remainingRows = int.MaxValue;
		/// <summary>
		/// Negative limit and offset mean "not set".
		/// </summary>
		private int limit = -1;
		private int offset = -1;
		private CancellationFlag cancellation;
		private JoinTimer timer;
		private IQueryPlan plan;
		private IJoinStrategy strategy;
		private OrderByOperator orderBy = new OrderByOperator();

		protected abstract ColumnDescriptor[] CreateKeyColumns(TState joinState, IQueryPlan queryPlan);
		protected abstract void ReleaseState(TState joinState);
		protected abstract TState CreateState(IQueryPlan queryPlan, TableRef tableRef, ColumnDescriptor[] outerDescriptors, IRowList2 outerRow, int options);
		protected abstract void DisposeState(TState joinState);
		protected abstract IRowList2 FetchRow(TState joinState, IRowList2 row);
		protected abstract int GetPagePosition(TState joinState);
		protected abstract int GetPageTotal(TState joinState);
		protected abstract void SetProjection(TState joinState, IHashSink sink);

		protected JoinNodeBase(TableRef tableRef, JoinKind joinKind, CancellationFlag cancellationFlag, bool distinct, IExecutionContext context)
		{
			table = tableRef;
			kind = joinKind;
			cancellation = cancellationFlag;
			if (distinct)
			{
				distinctRows = new RowSet(context);
			}
		}

		protected bool IsFinished()
		{
			return remainingRows == 0;
		}

		/// <summary>
		/// Counts one row against remainingRows, unless the row is going into a distinct set, group
		/// map, sort buffer or window pass. Those stages count their rows later, when they emit, so
		/// counting here too would charge the same row twice.
		/// </summary>
		private void CountEmitted(bool grouped, bool sorted, bool distinctCheck, bool windowed)
		{
			if (distinctCheck && distinctRows != null)
			{
				return;
			}
			if (grouped && groups != null)
			{
				return;
			}
			if (sorted && sortedRows != null)
			{
				return;
			}
			if (windowed && windowOperators != null)
			{
				return;
			}
			if (remainingRows > 0)
			{
				remainingRows--;
			}
		}

		/// <summary>
		/// Used only when limitGroups is set. Once the number of open groups equals the rows still
		/// wanted, those groups are emitted at once and the node is marked finished. Each group's
		/// capacity is set to its 1-based position.
		/// </summary>
		private ValueList<IRowList2> TakeGroupsIfComplete()
		{
			if (!limitGroups)
			{
				return null;
			}
			if (groups.GetKeys().Count != remainingRows)
			{
				return null;
			}
			ValueList<IRowList2> rows = new ValueList<IRowList2>();
			int index = 0;
			foreach (IRowCollection group in groups.GetValues())
			{
				group.SetCapacity(++index);
				rows.Add(group);
			}
			groups.Clear();
			remainingRows = 0;
			return rows;
		}

		/// <summary>
		/// With bufferAll the batch never counts as full, so a whole result is gathered before it
		/// is emitted.
		/// </summary>
		private bool IsBatchFull()
		{
			return results.GetRowCount() >= (bufferAll ? int.MaxValue : batchSize);
		}

		/// <summary>
		/// Matches one outer row against inner rows from the strategy. Root has no outer row and
		/// returns at most one inner row per call, or null at the end. For other kinds an empty
		/// list means no match.
		/// </summary>
		private ValueList<IRowList2> JoinOuterRow(IRowList2 outerRow)
		{
			Guard.Assert(kind == JoinKind.Root || outerRow != null);
			IRowList2 innerRow = strategy.NextRow(outerRow);
			if (kind == JoinKind.Root)
			{
				if (innerRow == null)
				{
					return null;
				}
				ValueList<IRowList2> single = new ValueList<IRowList2>();
				single.Add(innerRow);
				return single;
			}
			ValueList<IRowList2> joined = new ValueList<IRowList2>();
			int matchCount = 0;
			while (innerRow != null)
			{
				cancellation.ThrowIfCancelled();
				if (strategy.EmitMatch(outerRow, innerRow, joined))
				{
					MarkMatched(outerRow, innerRow);
				}
				else
				{
					TrackUnmatchedRight(innerRow);
				}
				// The strategy can stop the scan early, for example after the first match.
				// matchCount++ == 0 is true only on the first pass.
				if (strategy.IsPending(matchCount++ == 0))
				{
					break;
				}
				innerRow = strategy.NextRow(outerRow);
			}
			strategy.OnRowEmitted(outerRow, joined);
			// An outer row with no joined output is kept for the outer and anti padding step.
			if (joined.GetSize() == 0)
			{
				TrackUnmatchedLeft(outerRow);
			}
			// Anti join never emits matched pairs. Its output comes only from the unmatched left
			// rows gathered in CollectUnmatched.
			if (kind == JoinKind.Anti)
			{
				joined.Clear();
			}
			return joined;
		}

		/// <summary>
		/// Builds a combined row without modifying its inputs. A missing right side gets
		/// columnCount nulls appended. A missing left side gets outerColumnCount nulls inserted in
		/// front. So every row has outer columns first, then this table's columns.
		/// </summary>
		private IRowList2 CombineRows(IRowList2 left, IRowList2 right)
		{
			if (right == null)
			{
				left = left.Clone();
				for (int i = 0; i < columnCount; i++)
				{
					left.AddFlattened(LiteralValue2.Null);
				}
			}
			else if (left == null)
			{
				left = right.Clone();
				for (int i = 0; i < outerColumnCount; i++)
				{
					left.InsertFirst(LiteralValue2.Null);
				}
			}
			else
			{
				left = left.Clone();
				left.Append(right);
			}
			return left;
		}

		/// <summary>
		/// With a filter builder the buffered inner rows are replayed for this outer row. Otherwise
		/// the cursor may be rebuilt (after building any inner filter, which must come first), and
		/// then row ids restart at 1.
		/// </summary>
		private void PrepareInnerScan(IRowList2 outerRow)
		{
			if (filterBuilder != null)
			{
				filterBuilder.Rewind(outerRow);
			}
			else
			{
				if (NeedsRescan())
				{
					BuildInnerFilter();
					CreateInnerState(false, outerRow);
				}
				this.DisposeState(state);
				nextRowId = 0;
			}
		}

		private IRowList2 NextInnerRow()
		{
			if (filterBuilder != null)
			{
				return filterBuilder.NextRow();
			}
			// Once a row has been fetched, the state is no longer fresh, so NeedsRescan stops
			// forcing a rebuild.
			stateFresh = false;
			return FetchRow(state, new ExpressionList(++nextRowId, columnCount));
		}

		private bool SupportsSeek()
		{
			return state is IBitSet && ((IBitSet)state).SupportsSeek();
		}

		/// <summary>
		/// A rebuild is needed only for a fresh, ready state that cannot seek, or that can seek but
		/// has no inner part.
		/// </summary>
		private bool NeedsRescan()
		{
			if (!stateFresh)
			{
				return false;
			}
			if (!IsReady())
			{
				return false;
			}
			if (!SupportsSeek())
			{
				return true;
			}
			return !((IBitSet)state).HasInner();
		}

		/// <summary>
		/// Pages per block for seekable states. It falls back to 1 when the state cannot seek or
		/// reports 0 or less.
		/// </summary>
		private int GetFetchSize()
		{
			if (SupportsSeek())
			{
				int fetchSize = ((IBitSet)state).GetFetchSize();
				if (fetchSize > 0)
				{
					return fetchSize;
				}
			}
			return 1;
		}

		private void SetPosition(int position)
		{
			if (SupportsSeek())
			{
				((IBitSet)state).SetPosition(position);
			}
		}

		/// <summary>
		/// -1 when the state cannot seek. FillFilterBuilder ignores page counts in that case.
		/// </summary>
		private int CurrentPagePosition()
		{
			if (!SupportsSeek())
			{
				return -1;
			}
			return GetPagePosition(state);
		}

		private int CurrentPageTotal()
		{
			if (!SupportsSeek())
			{
				return -1;
			}
			return GetPageTotal(state);
		}

		/// <summary>
		/// Joins one outer row and, if there is a nested join, passes the matches to it in a single
		/// call. Null (end of Root input) and empty results are returned unchanged.
		/// </summary>
		private ValueList<IRowList2> JoinAndChain(IRowList2 outerRow, bool rescan)
		{
			if (rescan)
			{
				PrepareInnerScan(outerRow);
			}
			ValueList<IRowList2> joined = JoinOuterRow(outerRow);
			if (joined == null || joined.GetSize() == 0)
			{
				return joined;
			}
			ValueList<IRowList2> chained = new ValueList<IRowList2>();
			chained.AddAll(innerJoin == null ? joined : innerJoin.ProduceResults(joined).GetRows());
			return chained;
		}

		/// <summary>
		/// Computes grouping and projection for joined rows. Without a projection, rows pass
		/// through unchanged. Predicate fields at or above projectionCount must yield a
		/// ThreeValuedBool. A row is dropped unless that value is True, or includeAll is set.
		/// </summary>
		private ValueList<IRowList2> GroupRows(ValueList<IRowList2> rows, bool includeAll)
		{
			if (projection.Count == 0)
			{
				return rows;
			}
			ValueList<IRowList2> output = new ValueList<IRowList2>();
			using (Enumerator2<IRowList2> rowEnumerator = rows.GetItemEnumerator())
			{
				while (rowEnumerator.MoveNext())
				{
					IRowList2 row = rowEnumerator.Current;
					if (IsFinished())
					{
						break;
					}
					IRowList groupKey = null;
					bool accepted = true;
					// Walks the trailing non-output fields from the end. An aggregate among them
					// supplies the group key; the others are filters.
					for (int i = projection.Count - 1; i >= projectionCount && accepted; i--)
					{
						IFieldSet field = projection[i];
						if (field.HasValue())
						{
							continue;
						}
						IDataValue value = field.Compute(row);
						if (field.IsAggregate() || field.IsOrderedAggregate())
						{
							groupKey = (IRowList)value;
							field.AttachGroups(groups);
						}
						else
						{
							Guard.Assert(value is ThreeValuedBool);
							accepted = includeAll || value.Equals(ThreeValuedBool.True);
						}
					}
					if (!accepted)
					{
						continue;
					}
					ThreeValuedBool status;
					do
					{
						IRowList2 groupRow = null;
						ValueList<object[]> keyedRows = null;
						bool isNew = false;
						if (groups != null)
						{
							// A null key puts every row in a single group. A keyed aggregate can
							// yield several keys, so the row is added to each key's group.
							if (groupKey == null)
							{
								IRowCollection flagged = new FlaggedRow(row.GetLength(), true, groupKey);
								groups.AddIfAbsent(groupKey, flagged);
								groupRow = flagged;
							}
							else
							{
								IRowList key = groupKey.NextKey(true);
								while (key != null)
								{
									if (keyedRows == null)
									{
										keyedRows = new ValueList<object[]>();
									}
									IRowCollection flagged = new FlaggedRow(row.GetLength(), true, key);
									groups.AddIfAbsent(key, flagged);
									keyedRows.Add(new object[] { key, flagged });
									groupRow = flagged;
									key = groupKey.NextKey(false);
								}
							}
							// No key was produced, so the row joins no group.
							if (groupRow == null)
							{
								break;
							}
						}
						else
						{
							// Without grouping, each row becomes its own new output row. Window
							// operators need the flagged row type so later passes can work on it.
							ExpressionList newRow = windowOperators == null ? new ExpressionList(row.GetLength()) : new FlaggedRow(row.GetLength(), true, (IRowList)null);
							newRow.SetCapacity(++outputRowId);
							groupRow = newRow;
							isNew = true;
						}
						bool exhausted = false;
						// Evaluation repeats while it returns True, so a field can produce more
						// than one output row from the same source row.
						if (groupKey == null || keyedRows == null)
						{
							status = EvaluateRow(row, groupRow, groupKey, includeAll);
							if (status == ThreeValuedBool.Unknown)
							{
								exhausted = true;
							}
							else if (isNew)
							{
								output.Add(groupRow);
							}
						}
						else
						{
							status = ThreeValuedBool.False;
							exhausted = true;
							using (Enumerator2<object[]> keyEnumerator = keyedRows.GetItemEnumerator())
							{
								while (keyEnumerator.MoveNext())
								{
									object[] entry = keyEnumerator.Current;
									ThreeValuedBool keyStatus;
									do
									{
										groupKey = (IRowList)entry[0];
										groupRow = (IRowCollection)entry[1];
										keyStatus = EvaluateRow(row, groupRow, groupKey, includeAll);
										exhausted = exhausted && status == ThreeValuedBool.Unknown;
									}
									while (keyStatus == ThreeValuedBool.True);
								}
							}
						}
						if (exhausted)
						{
							break;
						}
						// All flags are true, so only rows that skip every buffering stage count
						// toward the limit here.
						CountEmitted(true, true, true, true);
						ValueList<IRowList2> completed = TakeGroupsIfComplete();
						if (completed != null)
						{
							return completed;
						}
					}
					while (status == ThreeValuedBool.True);
				}
			}
			return output;
		}

		/// <summary>
		/// Fills target cells in a fixed layout: projection cells, then sort keys, then HAVING
		/// fields, then each window group in turn. For example, with projectionCount 3, 2 sort keys
		/// and 1 HAVING field, the first window group starts at index 6. AnalyzeProjection assigns
		/// the same indexes, so the two must stay in step.
		/// </summary>
		private ThreeValuedBool EvaluateRow(IRowList2 source, IRowList2 target, IRowList groupKey, bool includeAll)
		{
			ThreeValuedBool status = EvaluateFields(source, target, projection, projectionCount, 0, groups, groupKey, includeAll);
			// Unknown means the row contributes nothing. The remaining sections are not filled.
			if (status == ThreeValuedBool.Unknown)
			{
				return status;
			}
			EvaluateFields(source, target, sortKeyFields, sortKeyFields.GetSize(), projectionCount, groups, groupKey, includeAll);
			EvaluateFields(source, target, havingFields, havingFields.GetSize(), projectionCount + sortKeyFields.GetSize(), groups, groupKey, includeAll);
			int startIndex = projectionCount + sortKeyFields.GetSize() + havingFields.GetSize();
			using (Enumerator2<ValueList<IFieldSet>> fieldGroups = windowOperatorFields.GetItemEnumerator())
			{
				while (fieldGroups.MoveNext())
				{
					ValueList<IFieldSet> fieldGroup = fieldGroups.Current;
					EvaluateFields(source, target, fieldGroup, fieldGroup.GetSize(), startIndex, groups, groupKey, includeAll);
					startIndex += fieldGroup.GetSize();
				}
			}
			return status;
		}

		/// <summary>
		/// Appends one cell per field to target, starting at startIndex. Ordered fields are first
		/// attached to the group for groupKey. The result is Unknown or True from the last
		/// predicate field, and False if there was none.
		/// </summary>
		private ThreeValuedBool EvaluateFields(IRowList2 source, IRowList2 target, ValueList<IFieldSet> fields, int count, int startIndex, IRecordCollection groupMap, IRowList groupKey, bool includeAll)
		{
			ThreeValuedBool status = ThreeValuedBool.False;
			for (int i = 0; i < count; i++)
			{
				IFieldSet field = fields[i];
				if (field.IsOrdered())
				{
					field.SetIndex(i + startIndex);
					((IFieldCollection)field).AttachGroup(groupMap.TryGet(groupKey), includeAll);
				}
				IDataValue value;
				if (field is IValueScope)
				{
					value = ((IValueScope)field).Open(source, target, i + startIndex);
				}
				else
				{
					value = field.Compute(source);
				}
				if (field is IPredicateField)
				{
					status = value is UnknownValue ? ThreeValuedBool.Unknown : ThreeValuedBool.True;
				}
				target.AddFlattened(value);
			}
			return status;
		}

		/// <summary>
		/// rowsPerBatch must be at least 1. Nested joins get no limit or offset (-1), because the
		/// limit applies only at the Root.
		/// </summary>
		public void SetWindow(int rowLimit, int rowOffset, int rowsPerBatch, int rowsPerPage)
		{
			limit = rowLimit;
			offset = rowOffset;
			batchSize = rowsPerBatch;
			pageSize = rowsPerPage;
			Guard.Assert(batchSize >= 1);
			if (innerJoin != null)
			{
				innerJoin.SetWindow(-1, -1, rowsPerBatch, rowsPerPage);
			}
		}

		/// <summary>
		/// Fills and returns the shared result set for one batch. It is cleared on every call, so
		/// callers must read a batch before asking for the next one.
		/// </summary>
		public IJoinResult ProduceResults(ValueList<IRowList2> outerRows)
		{
			results.ClearRows();
			if (firstBatch)
			{
				outputRowId = 0;
			}
			if (IsFinished())
			{
				return results;
			}
			// A sort from an earlier call is still being drained. Continue it instead of reading
			// new input.
			if (sortedEnumerator != null)
			{
				DrainSorted();
				return results;
			}
			if (kind == JoinKind.Root)
			{
				// Root loop: read joined rows until the batch is full or the limit is reached.
				// Then add the outer padding rows, flush groups, and run window operators and the
				// sort.
				bool rescan = firstBatch;
				if (innerStreams && !interrupted)
				{
					rescan = HasMore(firstBatch);
				}
				do
				{
					interrupted = false;
					bool more;
					do
					{
						ValueList<IRowList2> rows = JoinAndChain(null, rescan);
						while (rows != null)
						{
							cancellation.ThrowIfCancelled();
							rows = orderBy.OrderRows(rows, false);
							AddRows(GroupRows(rows, false));
							if (IsFinished() || (!CanStream() && IsBatchFull()))
							{
								interrupted = true;
								break;
							}
							rows = JoinAndChain(null, false);
						}
						// An interrupted read resumes from the same cursor position. Only a
						// finished read starts a new scan.
						rescan = !interrupted;
						more = innerStreams && !IsBatchFull() && !IsFinished() && HasMore(false);
					}
					while (more);
					// Unmatched rows are added only once all input has been read: when nothing was
					// emitted this round, or when everything is being buffered.
					if (IsOutputEmpty() || bufferAll)
					{
						AddRows(GroupRows(orderBy.OrderRows(CollectUnmatched(), true), false));
					}
				}
				while (!FlushGroups(!interrupted));
				ApplyWindowOperators();
				SortResults();
			}
			else
			{
				using (Enumerator2<IRowList2> rowEnumerator = outerRows.GetItemEnumerator())
				{
					while (rowEnumerator.MoveNext())
					{
						IRowList2 row = rowEnumerator.Current;
						// Semi join: an outer row already matched is skipped. Row identity is the
						// value from GetLength().
						if (kind != JoinKind.Semi || !matchedLeftIds.Contains(row.GetLength()))
						{
							results.AddRows(JoinAndChain(row, strategy.ConsumeFlag()));
						}
					}
				}
			}
			return results;
		}

		/// <summary>
		/// Distinct wrapper around ProduceResults. It loops until a batch yields at least one new
		/// row, or there is no input left. The finally block always leaves results pointing at the
		/// de-duplicated set.
		/// </summary>
		public IJoinResult JoinBatch(ValueList<IRowList2> outerRows)
		{
			JoinResultSet distinct = null;
			if (IsFinished())
			{
				return null;
			}
			do
			{
				IJoinResult batch = ProduceResults(outerRows);
				if (batch == null || batch.GetRowCount() == 0)
				{
					return batch;
				}
				distinct = new JoinResultSet(results.GetOperators());
				try
				{
					foreach (IRowList2 row in batch.GetRows())
					{
						if (distinctRows.AddRow(row))
						{
							distinct.AddRow(row);
							// Distinct rows are counted here, because CountEmitted skips them
							// while distinctRows exists.
							CountEmitted(false, false, false, false);
							if (IsFinished())
							{
								return distinct;
							}
						}
					}
				}
				finally
				{
					results = distinct;
				}
			}
			while (distinct.GetRowCount() == 0);
			return distinct;
		}

		/// <summary>
		/// Rows from the left and right sides that never matched, padded with nulls. A nested join
		/// joins them in turn, then adds its own unmatched rows.
		/// </summary>
		public ValueList<IRowList2> CollectUnmatched()
		{
			ValueList<IRowList2> rows = new ValueList<IRowList2>();
			rows.AddAll(CollectUnmatchedLeft());
			rows.AddAll(CollectUnmatchedRight());
			if (innerJoin != null)
			{
				ValueList<IRowList2> chained = new ValueList<IRowList2>();
				if (rows.GetSize() > 0)
				{
					bool streaming = CanStream() && innerJoin.HasMore(true);
					do
					{
						chained.AddAll(innerJoin.ProduceResults(rows).GetRows());
					}
					while (streaming && innerJoin.HasMore(false));
				}
				chained.AddAll(innerJoin.CollectUnmatched());
				rows = chained;
			}
			return rows;
		}

		/// <summary>
		/// Appends nulls for this table's columns and for each nested table's columns. The row is
		/// modified in place.
		/// </summary>
		public IRowList2 PadRow(IRowList2 row)
		{
			for (int i = 0; i < columnCount; i++)
			{
				row.AddFlattened(new ConstantCell((object)null));
			}
			return innerJoin == null ? row : innerJoin.PadRow(row);
		}

		/// <summary>
		/// Classifies the Root projection and sets how rows are buffered. Index assignment must
		/// follow the layout used in EvaluateRow: sort keys, then HAVING fields, then window
		/// groups, all after projectionCount.
		/// </summary>
		private void AnalyzeProjection()
		{
			int orderedCount = 0;
			int aggregateCount = 0;
			int groupedCount = 0;
			int orderedAggregateCount = 0;
			int sortCount = 0;
			int batchingCount = 0;
			IFieldSet lastAggregate = null;
			traceSorting = false;
			using (Enumerator2<IFieldSet> fields = projection.GetItemEnumerator())
			{
				while (fields.MoveNext())
				{
					IFieldSet field = fields.Current;
					field.Bind(plan.GetExecutionContext());
					if (field is RowNumberExpression)
					{
						results.AddOperator(field);
					}
					if (field.IsOrdered())
					{
						orderedCount++;
						aggregatesNeedFullScan = aggregatesNeedFullScan || ((IFieldCollection)field).RequiresFullScan();
					}
					if (field.IsAggregate())
					{
						aggregateCount++;
						if (field.IsGrouped())
						{
							groupedCount++;
						}
						else
						{
							lastAggregate = field;
						}
					}
					if (field.IsOrderedAggregate())
					{
						orderedAggregateCount++;
					}
					if (field.SupportsBatching())
					{
						batchingCount++;
					}
				}
			}
			int nextIndex = projectionCount;
			if (sortKey != null)
			{
				// The sort buffer holds at most limit + offset rows. For example, limit 10 with
				// offset 20 keeps 30. If the sum would overflow an int, the bound stays -1.
				int bufferLimit = -1;
				if (limit >= 0)
				{
					int skip = offset > 0 ? offset : 0;
					if (limit <= int.MaxValue - skip)
					{
						bufferLimit = limit + skip;
					}
				}
				sortedRows = plan.GetExecutionContext().CreateBuffer(bufferLimit, cancellation);
				using (Enumerator2<IFieldSet> fields = sortKeyFields.GetItemEnumerator())
				{
					while (fields.MoveNext())
					{
						fields.Current.SetIndex(nextIndex++);
					}
				}
				sortKey.Bind(plan.GetExecutionContext());
				sortCount++;
			}
			if (havingFilter != null)
			{
				using (Enumerator2<IFieldSet> fields = havingFields.GetItemEnumerator())
				{
					while (fields.MoveNext())
					{
						IFieldSet field = fields.Current;
						field.SetIndex(nextIndex++);
						if (field.IsOrdered())
						{
							orderedCount++;
						}
					}
				}
				havingFilter.Bind(plan.GetExecutionContext());
			}
			if (windowOperators != null)
			{
				for (int i = 0; i < windowOperators.GetSize(); i++)
				{
					IValueScope scope = windowOperators.GetAt(i);
					ValueList<IFieldSet> scopeFields = windowOperatorFields.GetAt(i);
					scope.SetOffset(nextIndex);
					using (Enumerator2<IFieldSet> fields = scopeFields.GetItemEnumerator())
					{
						while (fields.MoveNext())
						{
							fields.Current.SetIndex(nextIndex++);
						}
					}
					batchingCount++;
				}
			}
			bool havingOnly = orderedCount == 0 && aggregateCount == 0 && havingFilter != null;
			if (orderedCount > 0 || aggregateCount > 0 || orderedAggregateCount > 0 || havingOnly)
			{
				// Groups can be cut early only for a simple ungrouped aggregate with a limit and
				// no sort, ordering, batching or HAVING. With a nested join, this also requires
				// that join's sorted input.
				bool canLimit = limit >= 0 && aggregateCount > 0 && orderedCount == 0 && orderedAggregateCount == 0 && sortKey == null && batchingCount == 0 && CanLimitGroups(lastAggregate) && havingFilter == null;
				if (canLimit)
				{
					limitGroups = innerJoin == null || innerJoin.RequiresSortedInput();
				}
				// Without grouped aggregates, all rows must be seen before anything is emitted.
				bufferAll = groupedCount == 0;
				if (!bufferAll && orderedAggregateCount > 0)
				{
					throw ExceptionFactory.Create(new EvdeFen.Sql.ErrorRecord(393217, "ORDER BY cannot be used in this expression."));
				}
				groups = new NullKeyMap(plan.GetExecutionContext());
			}
			if (batchingCount > 0)
			{
				bufferAll = true;
			}
			if (sortCount > 0)
			{
				bufferAll = true;
			}
			traceSorting = orderedAggregateCount > 0 && sortKey == null;
			if (sortKey != null && windowOperators != null && groups == null)
			{
				results.AppendSource(plan.GetExecutionContext().CreateBufferedRowSet());
			}
			// An ordered field without aggregates, or a HAVING filter alone, still yields one row
			// when there is no input.
			emitEmptyGroup = (orderedCount > 0 && aggregateCount == 0) || havingOnly;
		}

		/// <summary>
		/// Match tracking exists only when the strategy can emit early. Semi needs matched left ids
		/// only, because it never pads unmatched rows.
		/// </summary>
		private void InitOuterTracking()
		{
			if (!strategy.CanEmitEarly())
			{
				return;
			}
			if (kind == JoinKind.RightOuter || kind == JoinKind.FullOuter)
			{
				matchedRightIds = new HashSet<int>();
				unmatchedRightRows = new LookupTable<int, IRowList2>();
			}
			if (kind == JoinKind.LeftOuter || kind == JoinKind.FullOuter || kind == JoinKind.Anti || kind == JoinKind.Semi)
			{
				matchedLeftIds = new HashSet<int>();
				if (kind != JoinKind.Semi)
				{
					unmatchedLeftRows = new LookupTable<int, IRowList2>();
				}
			}
		}

		/// <summary>
		/// Sets the row's 1-based position. Buffered rows go to the sort buffer when there is one
		/// and no window pass follows. Otherwise they are emitted and counted.
		/// </summary>
		private void EmitRow(IRowList2 row, int index, bool buffered)
		{
			row.SetCapacity(index);
			if (buffered && sortedRows != null && windowOperators == null)
			{
				AddSortedRow(row);
			}
			else
			{
				results.AddRow(row);
				CountEmitted(false, buffered, true, buffered);
			}
		}

		private bool UsesSortBuffer()
		{
			return sortedRows != null && groups == null && windowOperators == null;
		}

		/// <summary>
		/// Emits finished groups. flushAll also emits flagged (still open) groups. Returns true
		/// when flushing is done: the limit was reached, everything was flushed, or some rows came
		/// out. Without flushAll, only the emitted groups are removed and the open ones are kept;
		/// with flushAll, null is passed.
		/// </summary>
		private bool FlushGroups(bool flushAll)
		{
			ErrorSink sink = null;
			Exception error = null;
			try
			{
				if (groups == null || groups.IsEmpty())
				{
					if (!emitEmptyGroup)
					{
						return true;
					}
					// Builds the single empty-input group through the normal path, with a padded
					// empty row.
					IRowList2 emptyRow = PadRow(new ExpressionList(0));
					ValueList<IRowList2> emptyRows = new ValueList<IRowList2>();
					emptyRows.Add(emptyRow);
					GroupRows(emptyRows, true);
				}
				else if (traceSorting)
				{
					sink = ExecutionModel.GetStatementState((ISqlContext)plan.GetExecutionContext().GetStatement());
					sink.Notify(TraceCategory.Sorting.WithDescription("Sorting/Grouping"));
				}
				emitEmptyGroup = false;
				results.ClearRows();
				ValueList<IRowList> emitted = new ValueList<IRowList>();
				int emittedCount = 0;
				try
				{
					// Plain groups are emitted as they are. The second loop first finalizes
					// ordered fields and applies HAVING.
					if (!(aggregatesNeedFullScan || havingFilter != null || sortKey != null))
					{
						foreach (IRowCollection group in groups.GetValues())
						{
							if (group.IsFlagged() && !flushAll)
							{
								continue;
							}
							if (IsFinished())
							{
								flushAll = true;
								return true;
							}
							emitted.Add(group.GetOwner());
							EmitRow(group, ++emittedCount, true);
						}
						return flushAll || results.GetRowCount() > 0;
					}
					foreach (IRowCollection group in groups.GetValues())
					{
						if (group.IsFlagged() && !flushAll)
						{
							continue;
						}
						if (IsFinished())
						{
							flushAll = true;
							return true;
						}
						emitted.Add(group.GetOwner());
						for (int i = 0; i < projectionCount; i++)
						{
							IFieldSet field = projection[i];
							if (field.IsOrdered())
							{
								field.Evaluate(group);
							}
						}
						if (havingFilter == null)
						{
							EmitRow(group, ++emittedCount, true);
						}
						else if (havingFilter.Evaluate(group).Equals(ThreeValuedBool.True))
						{
							EmitRow(group, ++emittedCount, true);
						}
					}
					return flushAll || results.GetRowCount() > 0;
				}
				finally
				{
					groups.RemoveRange(!flushAll ? emitted : null);
				}
			}
			catch (Exception ex)
			{
				error = ex;
				throw;
			}
			finally
			{
				if (sink != null)
				{
					sink.Close(error, null);
				}
			}
		}

		/// <summary>
		/// Runs window operators in order over the current results. Each operator's output becomes
		/// the input for the next, and the previous intermediate set is released.
		/// </summary>
		private void ApplyWindowOperators()
		{
			if (windowOperators == null)
			{
				return;
			}
			if (results.HasNoRows())
			{
				return;
			}
			IIdentityStore current = results.GetRowSet();
			IIdentityStore produced = null;
			// Only a single window operator with no distinct or sort step can stop at
			// remainingRows. Otherwise later steps still need every row.
			bool singlePass = distinctRows == null && sortedRows == null && windowOperators.GetSize() == 1;
			LookupTable<string, IKeyedCollection<IValueList, IRowList2>> indexMaps = new LookupTable<string, IKeyedCollection<IValueList, IRowList2>>();
			LookupTable<string, IRecordCollection> storeMaps = new LookupTable<string, IRecordCollection>();
			// A store or index name shared by several operators is given the shared empty
			// placeholder, rather than a set of its own.
			if (windowOperators.GetSize() > 1)
			{
				HashSet<string> storeNames = new HashSet<string>();
				HashSet<string> indexNames = new HashSet<string>();
				using (Enumerator2<IValueScope> scopes = windowOperators.GetItemEnumerator())
				{
					while (scopes.MoveNext())
					{
						IValueScope scope = scopes.Current;
						string storeName = scope.GetStoreName();
						if (!IdentifierUtils.IsEmpty(storeName))
						{
							if (storeNames.Contains(storeName))
							{
								storeMaps.Put(storeName, AggregateOperator.EmptyRowStore);
							}
							else
							{
								storeNames.Add(storeName);
							}
						}
						string indexName = scope.GetIndexName();
						if (!IdentifierUtils.IsEmpty(indexName))
						{
							if (indexNames.Contains(indexName))
							{
								indexMaps.Put(indexName, AggregateOperator.EmptyIndexMap);
							}
							else
							{
								indexNames.Add(indexName);
							}
						}
					}
				}
			}
			bool changed = false;
			try
			{
				using (Enumerator2<IValueScope> scopes = windowOperators.GetItemEnumerator())
				{
					while (scopes.MoveNext())
					{
						IValueScope scope = scopes.Current;
						if (!scope.TryBind(storeMaps, indexMaps))
						{
							foreach (IRowList2 row in current.GetRows())
							{
								scope.Fill(row, current.GetCount(), storeMaps, indexMaps);
							}
						}
						IIdentityStore output = scope.Finish(plan.GetExecutionContext(), singlePass ? remainingRows : int.MaxValue, storeMaps, indexMaps);
						changed = output != null;
						if (changed)
						{
							if (produced != null)
							{
								produced.Release();
							}
							produced = output;
							current = produced;
						}
					}
				}
				// With a sort, the window output goes into the sort buffer instead of back into
				// the results.
				if (changed && sortedRows != null)
				{
					results.FinishRows();
					foreach (IRowList2 row in current.GetRows())
					{
						AddSortedRow(row);
					}
					return;
				}
				bool replace = changed || results.HasResults() && produced != null;
				results.ReplaceRows(replace ? current : null);
				if (distinctRows != null || sortedRows != null)
				{
					return;
				}
				// Moves to the limit position so rows beyond it are not read. This is done only
				// when nothing later needs the full set.
				if (results.SeekRow(remainingRows))
				{
					remainingRows = 0;
				}
			}
			finally
			{
				if (produced != null)
				{
					produced.Release();
				}
				using (Enumerator2<IValueScope> scopes = windowOperators.GetItemEnumerator())
				{
					while (scopes.MoveNext())
					{
						scopes.Current.Reset();
					}
				}
			}
		}

		/// <summary>
		/// The sort key is computed from the whole row. Then the trailing sortKeyFields cells are
		/// removed before the row is stored. For example, 5 cells with 2 sort fields are stored as
		/// 3 cells.
		/// </summary>
		private void AddSortedRow(IRowList2 row)
		{
			KeyFactory2 key = (KeyFactory2)sortKey.Evaluate(row);
			int remaining = sortKeyFields.GetSize();
			int index = row.Count - 1;
			while (index >= 0 && remaining > 0)
			{
				row.RemoveAt(index);
				index--;
				remaining--;
			}
			sortedRows.Put222(key, row);
		}

		private void AddRows(ValueList<IRowList2> rows)
		{
			if (UsesSortBuffer())
			{
				for (int i = 0; i < rows.Count; i++)
				{
					AddSortedRow(rows.GetAt(i));
				}
			}
			else
			{
				results.AddRows(rows);
			}
		}

		private bool IsOutputEmpty()
		{
			if (UsesSortBuffer())
			{
				return sortedRows.IsEmpty();
			}
			return results.HasNoRows();
		}

		/// <summary>
		/// Moves every result row into the sorted buffer, with the same trimming as AddSortedRow,
		/// then starts draining in key order. If the move fails, the buffer is cleared so no
		/// partial sort remains.
		/// </summary>
		private void SortResults()
		{
			if (sortKey == null)
			{
				return;
			}
			bool sorted = false;
			ErrorSink sink = ExecutionModel.GetStatementState((ISqlContext)plan.GetExecutionContext().GetStatement());
			try
			{
				sink.Notify(TraceCategory.Sorting);
				try
				{
					foreach (IRowList2 row in results.GetRows())
					{
						KeyFactory2 key = (KeyFactory2)sortKey.Evaluate(row);
						int remaining = sortKeyFields.GetSize();
						int index = row.Count - 1;
						while (index >= 0 && remaining > 0)
						{
							row.RemoveAt(index);
							index--;
							remaining--;
						}
						sortedRows.Put222(key, row);
					}
					results.ClearRows();
					sorted = true;
				}
				finally
				{
					if (!sorted)
					{
						sortedRows.Clear();
					}
				}
				// Batches may fill again, so the sorted output comes out in batchSize pieces.
				bufferAll = false;
				sortedRowIndex = 0;
				sortedEnumerator = sortedRows.GetValues().GetEnumerator();
				DrainSorted();
			}
			finally
			{
				sink.Close(null, null);
			}
		}

		/// <summary>
		/// Emits sorted rows until the batch is full. When it stops because the batch is full, the
		/// enumerator is kept so the next ProduceResults call can continue. Otherwise the buffer is
		/// released.
		/// </summary>
		private void DrainSorted()
		{
			bool pending = false;
			try
			{
				while (sortedEnumerator.MoveNext())
				{
					cancellation.ThrowIfCancelled();
					if (IsFinished())
					{
						break;
					}
					IRowList2 row = sortedEnumerator.Current;
					EmitRow(row, ++sortedRowIndex, false);
					if (IsBatchFull())
					{
						pending = true;
						return;
					}
				}
			}
			finally
			{
				if (!pending)
				{
					sortedEnumerator = null;
					sortedRows.Clear();
				}
			}
		}

		/// <summary>
		/// A matched row is removed from the unmatched tables. Ids come from GetLength() on each
		/// side.
		/// </summary>
		private void MarkMatched(IRowList2 outerRow, IRowList2 innerRow)
		{
			if (matchedRightIds != null)
			{
				int rightId = innerRow.GetLength();
				if (!matchedRightIds.Contains(rightId))
				{
					matchedRightIds.Add(rightId);
				}
				if (unmatchedRightRows.ContainsKey(rightId))
				{
					unmatchedRightRows.Remove(rightId);
				}
			}
			if (matchedLeftIds != null)
			{
				int leftId = outerRow.GetLength();
				if (!matchedLeftIds.Contains(leftId))
				{
					matchedLeftIds.Add(leftId);
				}
				if (unmatchedLeftRows != null && unmatchedLeftRows.ContainsKey(leftId))
				{
					unmatchedLeftRows.Remove(leftId);
				}
			}
		}

		private void TrackUnmatchedLeft(IRowList2 outerRow)
		{
			if (unmatchedLeftRows == null)
			{
				return;
			}
			int leftId = outerRow.GetLength();
			// A row matched earlier by another inner row is never put back into the unmatched set.
			if (!matchedLeftIds.Contains(leftId))
			{
				unmatchedLeftRows.Put(leftId, outerRow);
			}
		}

		private void TrackUnmatchedRight(IRowList2 innerRow)
		{
			if (unmatchedRightRows == null)
			{
				return;
			}
			int rightId = innerRow.GetLength();
			if (!matchedRightIds.Contains(rightId))
			{
				unmatchedRightRows.Put(rightId, innerRow);
			}
		}

		private ValueList<IRowList2> CollectUnmatchedRight()
		{
			ValueList<IRowList2> rows = new ValueList<IRowList2>();
			if (!(matchedRightIds != null && unmatchedRightRows.GetCount() != 0))
			{
				return rows;
			}
			foreach (IRowList2 row in unmatchedRightRows.Values)
			{
				if (!matchedRightIds.Contains(row.GetLength()))
				{
					rows.Add(CombineRows(null, row));
				}
			}
			// Collecting consumes the tracking, so these rows are emitted once.
			matchedRightIds = null;
			unmatchedRightRows = null;
			return rows;
		}

		private ValueList<IRowList2> CollectUnmatchedLeft()
		{
			ValueList<IRowList2> rows = new ValueList<IRowList2>();
			if (unmatchedLeftRows == null)
			{
				return rows;
			}
			foreach (IRowList2 row in unmatchedLeftRows.Values)
			{
				rows.Add(CombineRows(row, null));
			}
			unmatchedLeftRows = null;
			matchedLeftIds = null;
			return rows;
		}

		public IJoinResult GetResults()
		{
			return results;
		}

		public IJoinRowBuffer AsSource()
		{
			return this;
		}

		public int GetCount()
		{
			return GetResults().GetRowCount();
		}

		/// <summary>
		/// Order matters: the inner state must exist before columns can be created. Column names
		/// are registered before the nested join is initialized with the combined outer and own
		/// descriptors.
		/// </summary>
		public void Initialize(IQueryPlan queryPlan, int outerCount, ColumnDescriptor[] outerDescriptors)
		{
			Guard.Assert(outerCount >= 0);
			plan = queryPlan;
			plan.SetLimits(limit, offset);
			if (kind == JoinKind.Root)
			{
				SetJoinAlgorithm(queryPlan);
			}
			outerColumns = outerDescriptors;
			outerColumnCount = outerCount;
			CreateInnerState(true, null);
			Guard.Assert(state != null);
			columns = CreateColumns();
			columnCount = columns.Length;
			RegisterColumnNames();
			ConfigureOrderBy();
			if (innerJoin != null)
			{
				int leftCount = outerColumns == null ? 0 : outerColumns.Length;
				int ownCount = columns.Length;
				ColumnDescriptor[] combined = new ColumnDescriptor[leftCount + ownCount];
				for (int i = 0; i < leftCount; i++)
				{
					combined[i] = outerColumns[i];
				}
				for (int i = 0; i < ownCount; i++)
				{
					combined[leftCount + i] = columns[i];
				}
				// The nested join's outer columns are this node's outer columns followed by its
				// own.
				innerJoin.Initialize(plan, outerColumnCount + columnCount, combined);
			}
			if (kind == JoinKind.Root)
			{
				projection = plan.GetProjection();
				projectionCount = plan.GetProjectionCount();
				havingFilter = SplitFirst(plan.GetHavingFields(), havingFields);
				sortKey = SplitFirst(plan.GetSortKeyFields(), sortKeyFields);
				using (Enumerator2<ValueList<IFieldSet>> fieldGroups = plan.GetWindowFieldGroups().GetItemEnumerator())
				{
					while (fieldGroups.MoveNext())
					{
						ValueList<IFieldSet> fieldGroup = fieldGroups.Current;
						ValueList<IFieldSet> rest = new ValueList<IFieldSet>();
						IFieldSet first = SplitFirst(fieldGroup, rest);
						if (first is IValueScope)
						{
							if (windowOperators == null)
							{
								windowOperators = new ValueList<IValueScope>();
							}
							windowOperators.Add((IValueScope)first);
							windowOperatorFields.Add(rest);
						}
					}
				}
				BindRootTables(projection);
				AnalyzeProjection();
				innerStreams = innerJoin != null && innerJoin.HasRemainingRows();
			}
			else
			{
				mergeConditions = plan.GetMergeConditions(table, outerColumnCount);
				FindSlicingKey();
				SetupStrategy();
				if (CanStream())
				{
					timer = new JoinTimer();
				}
				InitOuterTracking();
			}
		}

		public void SetJoinAlgorithm(IQueryPlan queryPlan)
		{
			// Only inner, left and right outer joins ask the plan for a strategy. Other kinds, and
			// a plan that returns no strategy, use MergeCursor.
			if (kind == JoinKind.Inner || kind == JoinKind.LeftOuter || kind == JoinKind.RightOuter)
			{
				strategy = queryPlan.CreateJoinStrategy(table, this);
			}
			else
			{
				strategy = new MergeCursor(this);
			}
			if (strategy == null)
			{
				strategy = new MergeCursor(this);
			}
			if (kind != JoinKind.Root)
			{
				ErrorSink sink = ExecutionModel.GetStatementState((ISqlContext)queryPlan.GetExecutionContext().GetStatement());
				sink.WriteTraceMessage(TraceMessage.CreateBold(strategy is BufferedCursor ? "Merge join." : "Block-nested loop (hashing) join"), TraceSeverity.Info);
			}
			if (innerJoin != null)
			{
				innerJoin.SetJoinAlgorithm(queryPlan);
			}
		}

		/// <summary>
		/// If merge keys or the slicing key cannot be set up, the slicing key is dropped, the
		/// native-order property is blanked, and a pushdown error is raised for the table join.
		/// </summary>
		private void SetupStrategy()
		{
			try
			{
				if (strategy is MergeJoinCursor)
				{
					((MergeJoinCursor)strategy).BuildMergeKeys(mergeConditions, outerColumnCount);
				}
				strategy.SetKey(slicingKeyField);
			}
			catch (Exception)
			{
				slicingKeyField = null;
				plan.GetExecutionContext().GetStatement().GetProperties().Set("TableWithNativeOrderForSlicingKeys", "");
				throw new QueryModificationException(QueryModificationException.PushdownErrorCode.TableJoin, null);
			}
		}

		private void BindRootTables(ValueList<IFieldSet> fields)
		{
			using (Enumerator2<IFieldSet> fieldEnumerator = fields.GetItemEnumerator())
			{
				while (fieldEnumerator.MoveNext())
				{
					IFieldSet field = fieldEnumerator.Current;
					// Walks up to the outermost field. Only directory entries at the top are bound
					// to this table.
					IFieldSet root = field;
					IFieldSet outer = field.GetOuter();
					while (outer != null)
					{
						root = outer;
						outer = root.GetOuter();
					}
					if (root is IDirectoryEntry)
					{
						((IDirectoryEntry)root).SetTable(table);
					}
				}
			}
		}

		/// <summary>
		/// False when some output column is derived from the aggregate's own arguments. Cutting
		/// groups early would then change that column.
		/// </summary>
		private bool CanLimitGroups(IFieldSet aggregate)
		{
			if (!(aggregate != null && aggregate.IsAggregate()))
			{
				return false;
			}
			HashSet<IFieldValue> values = new HashSet<IFieldValue>();
			using (Enumerator2<IFieldValue> children = aggregate.GetChildren2().GetItemEnumerator())
			{
				while (children.MoveNext())
				{
					values.Add(children.Current);
				}
			}
			for (int i = 0; i < projectionCount; i++)
			{
				IFieldSet field = projection.GetAt(i);
				IFieldSet ancestor = QueryTranslator2.FindGroupedAncestor(field, values, plan.GetExecutionContext());
				if (ancestor != null)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Any existing state is released first. Streaming sets the options to 16 unless flag two
		/// is already set. The first filtered or hashed scan uses 2 instead. Such a state never
		/// counts as fresh.
		/// </summary>
		private void CreateInnerState(bool initial, IRowList2 outerRow)
		{
			if (state != null)
			{
				Reset(false);
			}
			int options = plan.GetExecutionContext().GetOptions();
			if (IsStreaming() && !FlagTests.HasFlagTwo(options))
			{
				options = 16;
			}
			bool filtered = initial && (UsesInnerFilter() || UsesHashing());
			if (filtered)
			{
				options = 2;
			}
			if (innerJoin != null && kind == JoinKind.Root)
			{
				plan.BeginInnerScan();
			}
			TState created = CreateState(plan, table, outerColumns, outerRow, options);
			stateFresh = created != null && !filtered;
			state = created;
		}

		/// <summary>
		/// Asks the filter builder for a server-side filter over the buffered rows. Nothing is
		/// built if the threshold is 0 or less, or if there is no slicing key or builder yet.
		/// </summary>
		public void BuildJoinFilter(TableRef target)
		{
			int threshold = plan.GetFilterThreshold(kind);
			if (threshold <= 0)
			{
				return;
			}
			if (slicingKeyField == null || filterBuilder == null)
			{
				return;
			}
			ISessionChannel statement = plan.GetExecutionContext().GetStatement();
			ErrorSink sink = ExecutionModel.GetStatementState((ISqlContext)statement);
			try
			{
				sink.WriteCategory((ISqlContext)statement, TraceCategory.BuildingDetailedFilter);
				string filter = filterBuilder.BuildFilter(threshold, plan.GetExecutionContext().GetBufferPolicy().GetMaxSize(), plan.GetExecutionContext().GetStatement().GetDialect(), sink);
				if (filter != null)
				{
					sink.WriteTraceMessage(TraceMessage.CreatePlain("[*] Detailed joining filter has been built: " + filter), TraceSeverity.Info);
					plan.AddJoinFilter(target, filter);
				}
			}
			finally
			{
				sink.Close(null, null);
			}
		}

		public JoinKind GetMode()
		{
			return kind;
		}

		public IRowList2 CombineRow(IRowList2 left, IRowList2 right)
		{
			return CombineRows(left, right);
		}

		public IRowList2 NextResult()
		{
			return NextInnerRow();
		}

		private bool UsesInnerFilter()
		{
			if (kind != JoinKind.Root)
			{
				return false;
			}
			if (innerJoin == null)
			{
				return false;
			}
			if (!innerJoin.HasRemainingRows())
			{
				return false;
			}
			return plan.GetFilterThreshold(innerJoin.GetMode()) > 0;
		}

		protected bool UsesHashing()
		{
			if (kind != JoinKind.Inner)
			{
				return false;
			}
			return CrossApplyRewriter.IsApplyAliasTable(table);
		}

		/// <summary>
		/// Any positive count drops the offset, so it is not applied a second time.
		/// </summary>
		protected void SetOffset(int count)
		{
			if (count > 0)
			{
				offset = -1;
			}
		}

		private void BuildInnerFilter()
		{
			if (UsesInnerFilter())
			{
				innerJoin.BuildJoinFilter(table);
			}
		}

		/// <summary>
		/// The slicing key is the first valued file-entry field whose alias matches this table.
		/// </summary>
		private void FindSlicingKey()
		{
			using (Enumerator2<IFieldSet> fields = plan.GetProjection().GetItemEnumerator())
			{
				while (fields.MoveNext())
				{
					IFieldSet field = fields.Current;
					if (field.HasValue() && IdentifierUtils.NamesEqual(field.GetAlias(), table.GetAlias()) && field is IFileEntry)
					{
						slicingKeyField = field;
						field.Bind(plan.GetExecutionContext());
						return;
					}
				}
			}
		}

		/// <summary>
		/// Returns the first field, or null if the list is empty, and puts the others into rest.
		/// rest is cleared first.
		/// </summary>
		private IFieldSet SplitFirst(ValueList<IFieldSet> fields, ValueList<IFieldSet> rest)
		{
			rest.Clear();
			if (fields.GetSize() <= 0)
			{
				return null;
			}
			for (int i = 1; i < fields.GetSize(); i++)
			{
				rest.Add(fields.GetAt(i));
			}
			return fields.GetAt(0);
		}

		private bool IsStreaming()
		{
			return CanStream();
		}

		private ColumnDescriptor[] CreateColumns()
		{
			return CreateKeyColumns(state, plan);
		}

		private void RegisterColumnNames()
		{
			RegisterNames(table, plan, columns);
		}

		private void ConfigureOrderBy()
		{
			orderBy.Configure(plan.GetOrderBy(), plan.GetExecutionContext());
		}

		public void SetInnerJoin(IJoinContext inner)
		{
			innerJoin = inner;
		}

		/// <summary>
		/// Runs batches until ShouldContinue accepts one. On the first run it also skips the
		/// offset. For example, offset 5 with batches of 3 and 4 trims the first batch completely,
		/// then 2 rows of the next. Returns false on cancellation.
		/// </summary>
		public bool Execute(bool first)
		{
			bool traced = first && kind == JoinKind.Root && innerJoin != null;
			ErrorSink sink = null;
			Exception error = null;
			if (traced)
			{
				sink = ExecutionModel.GetStatementState((ISqlContext)plan.GetExecutionContext().GetStatement());
				sink.Notify(TraceCategory.ExecutingJoinQuery);
			}
			int toSkip = 0;
			if (first)
			{
				// The counter includes offset rows, because they are produced and then trimmed.
				remainingRows = int.MaxValue;
				if (limit >= 0)
				{
					remainingRows = limit;
					if (offset > 0)
					{
						remainingRows += offset;
					}
				}
				if (offset > 0)
				{
					toSkip = offset;
				}
			}
			try
			{
				IJoinResult batch = null;
				try
				{
					do
					{
						firstBatch = first;
						OnBeginBatch();
						batch = distinctRows == null ? ProduceResults(null) : JoinBatch(null);
						first = !ShouldContinue(batch);
					}
					while (first);
					while (toSkip > 0 && batch != null && batch.GetRowCount() > 0)
					{
						int skipped = Math.Min(toSkip, batch.GetRowCount());
						batch.TrimRows(skipped);
						toSkip -= skipped;
						if (batch.GetRowCount() > 0)
						{
							break;
						}
						Execute(false);
					}
				}
				catch (QueryCancelledException)
				{
					return false;
				}
				return batch != null && batch.GetRowCount() > 0;
			}
			catch (Exception ex)
			{
				error = ex;
				throw;
			}
			finally
			{
				if (traced)
				{
					sink.Close(error, null);
				}
			}
		}

		public bool HasRemainingRows()
		{
			return CanStream() && (innerJoin == null || innerJoin.HasRemainingRows());
		}

		public bool RequiresSortedInput()
		{
			return kind == JoinKind.Inner && (innerJoin == null || innerJoin.RequiresSortedInput());
		}

		/// <summary>
		/// True while more input blocks remain. On a non-first call, when the nested join runs dry,
		/// this node loads its next block and restarts the nested join.
		/// </summary>
		public bool HasMore(bool first)
		{
			bool innerHasMore = false;
			if (innerJoin != null)
			{
				innerHasMore = innerJoin.HasMore(first);
				if (!innerHasMore)
				{
					if (first)
					{
						return false;
					}
					return CanStream() && FillFilterBuilder(false) && innerJoin.HasMore(true);
				}
				if (!first)
				{
					return true;
				}
			}
			if (!CanStream())
			{
				return innerHasMore;
			}
			// A first call always reports more, even when the first block is empty.
			return FillFilterBuilder(first) || first;
		}

		private bool CanStream()
		{
			if (CrossApplyRewriter.IsApplyAliasTable(table))
			{
				return false;
			}
			return kind != JoinKind.Root && strategy.CanEmitEarly();
		}

		/// <summary>
		/// Loads the next block of inner rows into the filter builder and returns true if any were
		/// loaded. The builder is detached while it fills, so NextInnerRow reads from the cursor
		/// rather than from the builder. Block size comes from the timer after the first call.
		/// </summary>
		private bool FillFilterBuilder(bool first)
		{
			JoinFilterBuilder builder = filterBuilder;
			if (builder != null)
			{
				builder.Clear();
			}
			else
			{
				builder = new JoinFilterBuilder(mergeConditions, columns, outerColumns);
			}
			filterBuilder = null;
			int pageCount = -1;
			int pagesPerBlock = GetFetchSize();
			bool seekable = SupportsSeek();
			if (first)
			{
				PrepareInnerScan(null);
				pageCount = CurrentPagePosition();
			}
			else
			{
				timer.Measure();
				pagesPerBlock = timer.ComputeNewPages();
				SetPosition(pagesPerBlock);
				pageCount = CurrentPageTotal();
			}
			int treatedPages = pagesPerBlock;
			timer.StartCycle(treatedPages);
			int pagesLeft = pagesPerBlock;
			while (pagesLeft > 0 && (!seekable || pageCount > 0))
			{
				int rowsWanted = seekable ? pageCount : pageSize;
				builder.SetRowLimit(builder.GetRowCount() + rowsWanted);
				int rowsBefore = builder.GetRowCount();
				// When right rows are tracked, every fetched row is recorded as unmatched until a
				// match clears it.
				if (unmatchedRightRows == null)
				{
					bool added;
					do
					{
						added = builder.TryAdd(NextInnerRow());
					}
					while (added);
				}
				else
				{
					IRowList2 row = NextInnerRow();
					while (row != null)
					{
						unmatchedRightRows.Put(row.GetLength(), row);
						if (!builder.TryAdd(row))
						{
							break;
						}
						row = NextInnerRow();
					}
				}
				if (state is AdaptiveCursor)
				{
					break;
				}
				// A page that returned fewer rows than wanted means the input is exhausted.
				if (builder.GetRowCount() - rowsBefore < rowsWanted)
				{
					break;
				}
				pagesLeft--;
				if (pagesLeft > 0)
				{
					pageCount = CurrentPageTotal();
				}
				else if (first && builder.GetRowCount() < pageSize)
				{
					pagesLeft = pagesPerBlock;
					treatedPages += pagesPerBlock;
					pageCount = CurrentPageTotal();
				}
			}
			timer.SetTreatedRows(treatedPages);
			// The cursor position is set back to 1 after the block is loaded.
			SetPosition(1);
			int rowCount = builder.GetRowCount();
			filterBuilder = builder;
			timer.UpdateRowCount(rowCount);
			return rowCount > 0;
		}

		/// <summary>
		/// all also resets nested joins, the sort buffer and the result rows. Otherwise only the
		/// state and the distinct set are cleared.
		/// </summary>
		public void Reset(bool all)
		{
			ReleaseState(state);
			state = default(TState);
			if (all && innerJoin != null)
			{
				innerJoin.Reset(all);
			}
			if (kind == JoinKind.Root)
			{
				plan.EndScan();
			}
			if (distinctRows != null)
			{
				distinctRows.Clear();
			}
			if (all)
			{
				if (sortedRows != null)
				{
					sortedRows.Clear();
					sortedEnumerator = null;
				}
				results.ReleaseRows();
			}
		}

		public int GetColumnCount()
		{
			return GetColumnDefinitions().Length;
		}

		/// <summary>
		/// Computed once and cached. Subquery items are left out. Each child column gets a running
		/// overall index.
		/// </summary>
		public ErrorInfo[] GetColumnDefinitions()
		{
			if (columnDefinitions != null)
			{
				return columnDefinitions;
			}
			ValueList<ErrorInfo> definitions = new ValueList<ErrorInfo>();
			int index = 0;
			for (int i = 0; i < projectionCount; i++)
			{
				IFieldSet field = projection.GetAt(i);
				if (field is SubQueryItem)
				{
					continue;
				}
				int childIndex = 0;
				IFieldSet[] children = field.GetChildren();
				for (int j = 0; j < children.Length; j++)
				{
					ErrorInfo info = children[j].GetColumnInfo(index, childIndex);
					Guard.Assert(info != null);
					info = ErrorInfo.WithCode(index, info);
					definitions.Add(info);
					childIndex++;
					index++;
				}
			}
			columnDefinitions = definitions.ToArray(typeof(ErrorInfo));
			return columnDefinitions;
		}

		public void ApplyProjection(IHashSink sink)
		{
			SetProjection(state, sink);
			if (innerJoin != null)
			{
				innerJoin.ApplyProjection(sink);
			}
		}

		protected virtual void RegisterNames(TableRef tableRef, IQueryPlan queryPlan, ColumnDescriptor[] descriptors)
		{
			bool useBaseNames = tableRef.UseBaseColumnNames();
			bool useQualifiedNames = tableRef.UseQualifiedNames();
			LookupTable<string, ValueList<ColumnDescriptor>> names = new LookupTable<string, ValueList<ColumnDescriptor>>();
			for (int i = 0; i < descriptors.Length; i++)
			{
				ColumnDescriptor descriptor = descriptors[i];
				// Keys are lowercased. If two descriptors produce the same name, the later one
				// replaces the earlier.
				string name = useBaseNames ? descriptor.GetBaseColumnName() : (useQualifiedNames ? descriptor.GetBaseColumnName() + "::" + descriptor.GetBaseSchemaName() : descriptor.GetNativeTypeName());
				ValueList<ColumnDescriptor> entries = new ValueList<ColumnDescriptor>();
				entries.Add(descriptor);
				names.Put(name.ToLower(), entries);
			}
			ValueList<TableRef> leafTables = QueryTranslator2.GetLeafColumns(tableRef);
			queryPlan.RegisterColumns(tableRef, leafTables, names, descriptors, outerColumnCount);
		}

		protected virtual bool IsReady()
		{
			return true;
		}

		protected virtual void OnBeginBatch()
		{
		}

		protected virtual bool ShouldContinue(IJoinResult batch)
		{
			return true;
		}

		public int GetBufferedCount()
		{
			return results.GetRowCount();
		}

		public IRowList2 GetCurrentRow()
		{
			return results.NextRowValue();
		}

		private static int timerCount = 0;

		/// <summary>
		/// Adapts the number of pages per block from the time spent per row. ComputeNewPages adds 2
		/// * step pages (4 by default) when the trend is getting better, and removes step pages
		/// when it is getting worse and there are more than step pages.
		/// </summary>
		private sealed class JoinTimer
		{
			private long[] ticks;
			private float[] timePerRow;
			private float[] timeTrend;
			private float acceleration;
			private int step;
			private int pagesPerBlock;
			private int treatedRows;
			private int rowDelta;
			private int tableId;
			private int cycle;

			private float GetTimePerRow()
			{
				return timePerRow[1];
			}

			private float GetTimeTrend()
			{
				return timeTrend[1];
			}

			private float GetAcceleration()
			{
				return acceleration;
			}

			public void StartCycle(int pages)
			{
				ticks[1] = DateTime.Now.Ticks;
				cycle++;
				pagesPerBlock = pages;
			}

			public void SetTreatedRows(int pages)
			{
				pagesPerBlock = pages;
			}

			public void Measure()
			{
				ticks[0] = ticks[1];
				ticks[1] = DateTime.Now.Ticks;
				timePerRow[0] = timePerRow[1];
				// A zero divisor is replaced by 1000000, so the first cycles give very small
				// values instead of dividing by zero.
				timePerRow[1] = (float)(ticks[1] - ticks[0]) / (float)(treatedRows == 0 ? 1000000 : treatedRows);
				timeTrend[0] = timeTrend[1];
				timeTrend[1] = (timePerRow[1] - timePerRow[0]) / (rowDelta == 0 ? 1000000 : rowDelta);
				acceleration = (timeTrend[1] - timeTrend[0]) * (rowDelta >= 0 ? 1 : -1);
			}

			public void UpdateRowCount(int rows)
			{
				rowDelta = rows - treatedRows;
				treatedRows = rows;
			}

			public int ComputeNewPages()
			{
				int pages = pagesPerBlock;
				float trend = GetTimeTrend();
				float accel = GetAcceleration();
				if (accel < 0f || (accel > 0f && trend < 0f))
				{
					pages += step * 2;
				}
				else if (accel > 0f && trend > 0f && pages > step)
				{
					pages -= step;
				}
				if (ExecutionModel.skipMerging)
				{
					string message = string.Format("[table:{0}; cycle:{1}] time_per_row={2}, treated_rows={3}, new_pages_per_block={4}", new object[]
					{
						tableId,
						cycle,
						GetTimePerRow(),
						treatedRows,
						pages
					});
					Console.Out.WriteLine("Joining:" + message);
				}
				return pages;
			}

			public JoinTimer()
			{
				ticks = new long[2];
				timePerRow = new float[2];
				timeTrend = new float[2];
				step = defaultStep;
				treatedRows = 0;
				rowDelta = 0;
				tableId = ++timerCount;
			}

			private static int defaultStep = 2;
		}

		private sealed class JoinResultSet : IJoinResult
		{
			private readonly ResultBuffer buffer;
			private ValueList<IFieldSet> operators;
			private IEnumerator<IRowList2> cursor;

			public JoinResultSet(ValueList<IFieldSet> rowOperators)
			{
				operators = rowOperators;
				buffer = new ResultBuffer();
			}

			internal void AppendSource(IIdentitySet source)
			{
				if (source != null)
				{
					buffer.Append(source);
				}
			}

			internal bool HasResults()
			{
				return buffer.HasSource();
			}

			internal IIdentityStore GetRowSet()
			{
				return buffer;
			}

			private void DetachBuffer()
			{
				buffer.Detach();
			}

			internal void FinishRows()
			{
				if (HasResults())
				{
					DetachBuffer();
				}
				else
				{
					buffer.Clear();
				}
			}

			internal void ReplaceRows(IIdentityStore rows)
			{
				if (HasResults())
				{
					DetachBuffer();
					if (rows != null)
					{
						AddRows(rows.GetRows());
					}
				}
				else if (rows != null)
				{
					ClearRows();
					AddRows(rows.GetRows());
				}
			}

			internal void ReleaseRows()
			{
				buffer.Release();
			}

			public int GetRowCount()
			{
				return buffer.GetCount();
			}

			public bool HasNoRows()
			{
				return buffer.IsEmpty();
			}

			public void AddRow(IRowList2 row)
			{
				buffer.Add(row);
			}

			public void AddRows(ICollection<IRowList2> rows)
			{
				buffer.AddAll(rows);
			}

			public void ClearRows()
			{
				cursor = null;
				buffer.Clear();
			}

			public void TrimRows(int count)
			{
				buffer.RemoveFirst(count);
			}

			public ICollection<IRowList2> GetRows()
			{
				return buffer.GetRows();
			}

			public void AddOperator(IFieldSet rowOperator)
			{
				if (operators == null)
				{
					operators = new ValueList<IFieldSet>();
				}
				operators.Add(rowOperator);
			}

			public ValueList<IFieldSet> GetOperators()
			{
				return operators;
			}

			public IRowList2 NextRowValue()
			{
				if (cursor == null)
				{
					cursor = GetRows().GetEnumerator();
				}
				if (!cursor.MoveNext())
				{
					return null;
				}
				IRowList2 row = cursor.Current;
				if (operators != null)
				{
					using (Enumerator2<IFieldSet> operatorEnumerator = operators.GetItemEnumerator())
					{
						while (operatorEnumerator.MoveNext())
						{
							operatorEnumerator.Current.Evaluate(row);
						}
					}
				}
				return row;
			}

			/// <summary>
			/// Out-of-range indexes leave the buffer as it is and return false.
			/// </summary>
			public bool SeekRow(int index)
			{
				if (index < 0 || !(index < GetRowCount()))
				{
					return false;
				}
				buffer.Seek(index);
				return true;
			}
		}
	}
}
