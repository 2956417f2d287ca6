/*
 * Evaluates per-row functions over rows grouped by an optional partition child and an optional
 * ordering child, which Bind picks out of the children and turns into a partition store and an
 * ordered row store. AddRow takes each incoming row: without ordering it sets the row's Yb() slot
 * from its partition's first row at once, otherwise it queues the row by order key. FlushPending
 * then finishes the partitions or passes the queued rows through ProcessRows, which detects key
 * and partition changes and calls SetCurrent before each row. The level, group flag and counts
 * that the function classes from BuildOperator read through the getters therefore describe that
 * row.
 */
using System;
using System.Collections.Generic;

namespace Compression
{
	internal sealed class GroupByNode : Pqb, PcO, NodeOptions, PqY
	{
		private PDq partitions;

		private NodeOptions partitionSpec;

		/// <summary>
		/// Filled only when an ordering child exists; keyed by order key and cleared after each
		/// FlushPending.
		/// </summary>
		private PDL<Pqm, Pqn> orderedRows;

		private NodeOptions orderSpec;

		/// <summary>
		/// With neither partition nor ordering, every row takes its Yb() slot value from this first
		/// row.
		/// </summary>
		private Pqn firstRow;

		private Pqn currentRow;

		private int rowIndex;

		private int level;

		private bool grouped;

		private ItemList<Pqn> groupRows;

		private int groupStart;

		private int totalCount;

		private KeyValueMap<string, object> options;

		/// <summary>
		/// Stored upper-cased so IsSupportedName matches any case; the six names are the ones
		/// BuildOperator maps to a function class.
		/// </summary>
		private static HashSet<string> supportedNames;

		static GroupByNode()
		{
			supportedNames = new HashSet<string>();
			supportedNames.Add(PfZ.l.ToUpper());
			supportedNames.Add(PfZ.P.ToUpper());
			supportedNames.Add(PfZ.d.ToUpper());
			supportedNames.Add(PfZ.O.ToUpper());
			supportedNames.Add(PfZ.B.ToUpper());
			supportedNames.Add(PfZ.r.ToUpper());
		}

		public GroupByNode(DistinctSpec spec, NodeOptions parent)
			: base(spec, parent)
		{
			if (spec.c() == null || spec.c().j() == 0)
			{
				CR(null, new PDY(ConstantExpression.B(), this, ""));
			}
			// ignore_nulls is set only for an Hgi spec whose y() holds; otherwise GetOptions
			// returns null.
			if (spec is Hgi && ((Hgi)spec).y())
			{
				options = new KeyValueMap<string, object>();
				options.T("ignore_nulls", true);
			}
		}

		private static void ReplaceValue(Pqn row, int index, IEntryKey value)
		{
			row.RemoveAt(index);
			row.Insert(index, value);
		}

		private void SetCurrent(Pqn row, Pqn source, int rowLevel, bool newGroup, ItemList<Pqn> rows, int start, int count)
		{
			// IO runs before the current-row fields change and nK(null) only after all of them are
			// set.
			IO(source, Yb(), false);
			currentRow = row;
			level = rowLevel;
			grouped = newGroup;
			groupRows = rows;
			groupStart = start;
			totalCount = count;
			nK(null);
		}

		public ItemList<NodeOptions> CollectStages(ItemList<NodeOptions> stages)
		{
			if (stages == null)
			{
				stages = new ItemList<NodeOptions>();
			}
			// This node goes to index 0 and its plain children (neither YF nor YI, the kinds Bind
			// turns into specs) follow in order, ahead of what stages held: [X] with children A
			// and B becomes [this, A, B, X].
			stages.Insert(0, this);
			int num = 1;
			foreach (OperatorNode item in GetChildren().i())
			{
				if (!item.YF() && !item.YI())
				{
					stages.Insert(num++, item);
				}
			}
			return stages;
		}

		public IEntryKey PlaceRow(Pqn row, Pqn source, int index)
		{
			WZ(index);
			IO(source, index, true);
			return nK(row);
		}

		protected override PqL BuildOperator(OperatorNode node, CompositionState state)
		{
			ColumnInfo2 column = node.CU(-1, 0);
			// Jt() picks the class; d and O share RangeFunction with the flag false and true, and
			// names outside the six fall to the base class.
			if (Equality.u(Jt(), PfZ.d))
			{
				return new RangeFunction(this, column, state, false);
			}
			if (Equality.u(Jt(), PfZ.O))
			{
				return new RangeFunction(this, column, state, true);
			}
			if (Equality.u(Jt(), PfZ.P))
			{
				return new RangeLastFunction(this, column, state);
			}
			if (Equality.u(Jt(), PfZ.l))
			{
				return new NtileFunction(this, column, state);
			}
			if (Equality.u(Jt(), PfZ.B))
			{
				return new PercentFunction(this, column, state);
			}
			if (Equality.u(Jt(), PfZ.r))
			{
				return new LagFunction(this, column, state);
			}
			return base.BuildOperator(node, state);
		}

		public void AddRow(Pqn row, int count)
		{
			// No partition and no ordering: all rows form one group anchored on the first row
			// seen.
			if (partitionSpec == null && orderSpec == null)
			{
				G();
				if (firstRow == null)
				{
					firstRow = row;
				}
				SetCurrent(row, firstRow, 0, false, null, 0, count);
				ReplaceValue(row, Yb(), firstRow.pM(Yb()));
				return;
			}
			if (partitionSpec != null)
			{
				bool flag = orderSpec == null;
				G();
				PqZ partitionKey = (PqZ)partitionSpec.nV(row);
				partitionKey.nY(true);
				Pqn partition = partitions.Yt(partitionKey);
				// The first row of a new partition becomes its stored entry with nJ(0); nJ(gO() +
				// 1) below runs for every row, so a partition of three rows ends with gO() 3,
				// which ProcessRows uses as groupCount.
				if (partition == null)
				{
					row.nJ(0);
					partitions.Rn(partitionKey, (PDf)row);
					// Without ordering the row is finished here; with ordering this only counts,
					// and the row waits in orderedRows.
					if (flag)
					{
						SetCurrent(row, row, 0, true, null, 0, count);
					}
					partition = row;
				}
				else if (flag)
				{
					SetCurrent(row, partition, 0, false, null, 0, count);
					ReplaceValue(row, Yb(), partition.pM(Yb()));
				}
				partition.nJ(partition.gO() + 1);
			}
			if (orderSpec != null)
			{
				Pqm orderKey = (Pqm)orderSpec.nV(row);
				orderKey.nY(false);
				orderedRows.Rq(orderKey, row);
			}
		}

		public ItemList<Pqn> FlushPending(CompositionState state)
		{
			G();
			// Without ordering, nV runs on the single anchor row or on each partition's entry,
			// then partitions are cleared and null returned; with ordering, a() chooses between
			// one emitting pass and a buffered pass that records levels first.
			if (orderSpec == null)
			{
				if (partitionSpec == null)
				{
					nV(firstRow);
					return null;
				}
				foreach (PDf item in partitions.xq())
				{
					nV(item);
				}
				partitions.Clear();
				return null;
			}
			ItemList<Pqn> result = ProcessRows(!a(), orderedRows.xK(), orderedRows.xq(), new ItemList<Pqn>(), 0, orderedRows.xK().Count, a() ? new ItemList<int>() : null, partitionSpec, state);
			orderedRows.Clear();
			return result;
		}

		/// <summary>
		/// With emit true it walks rows and keys together, restarts the group on each nonzero rank
		/// and writes the group value into each row's Yb() slot. With emit false it only buffers
		/// rows and records ranks in levels; whenever the partition changes it calls itself with
		/// emit true on the buffer, no keys and that partition's slice of levels.
		/// </summary>
		private ItemList<Pqn> ProcessRows(bool emit, ICollection<Pqm> keys, ICollection<Pqn> rows, ItemList<Pqn> output, int start, int count, ItemList<int> levels, NodeOptions partitioner, CompositionState state)
		{
			Pqn currentPartition = null;
			Pqn groupRow = null;
			Pqm previousKey = null;
			int groupCount = count;
			int offset = start;
			ItemList<Pqn> buffer = emit ? null : new ItemList<Pqn>();
			IEnumerator<Pqm> keyEnumerator = (keys != null) ? keys.GetEnumerator() : null;
			int position = 0;
			bool newGroup = true;
			IEnumerator<Pqn> rowEnumerator = rows.GetEnumerator();
			// With keys the loop stops at whichever enumerator ends first; in the recursive call
			// keys is null and rank comes from levels.
			while (rowEnumerator.MoveNext() && (keyEnumerator == null || keyEnumerator.MoveNext()))
			{
				Pqn row = rowEnumerator.Current;
				if (groupRow == null)
				{
					groupRow = row;
				}
				// In the recursive call output is the buffer itself, so rows are not added twice.
				if (output != rows)
				{
					output.Add(row);
				}
				int rank;
				if (keyEnumerator != null)
				{
					Pqm key = keyEnumerator.Current;
					// The first row gets rank 1; later rows take CE against the last key that
					// changed, and previousKey moves only on a nonzero result, so rows with rank 0
					// stay in the current group.
					if (previousKey == null)
					{
						previousKey = key;
						rank = 1;
					}
					else
					{
						key.nY(true);
						try
						{
							rank = key.CE(previousKey, state);
							if (rank != 0)
							{
								previousKey = key;
							}
						}
						finally
						{
							key.nY(false);
						}
					}
					if (levels != null)
					{
						levels.Add(rank);
					}
				}
				else
				{
					rank = levels.pM(position);
				}
				if (rank != 0)
				{
					// Partition changes are checked only on rows whose rank is nonzero.
					if (partitioner != null)
					{
						PqZ partitionKey = (PqZ)partitioner.nV(row);
						partitionKey.nY(true);
						Pqn partition = partitions.Yt(partitionKey);
						if (partition != currentPartition)
						{
							if (!emit && buffer.bC() > 0)
							{
								// position - buffer.bC() is the index of the partition's first
								// buffered row: rows 0 to 2 buffered and row 3 opening a new
								// partition give SliceLevels(levels, 0, 3).
								ProcessRows(true, null, buffer, buffer, 0, buffer.bC(), SliceLevels(levels, position - buffer.bC(), buffer.bC()), null, state);
								buffer.Clear();
								offset += groupCount;
							}
							newGroup = true;
							currentPartition = partition;
							groupCount = partition.gO();
						}
					}
					if (emit)
					{
						groupRow = groupRow.YZ();
						ValueBase value = ((ValueBase)groupRow.pM(Yb())).Q();
						if (X())
						{
							nV(groupRow);
						}
						// At a group start (first row or new partition) y() is called on the value
						// from Q() and rank is forced to 1.
						if (newGroup)
						{
							value.y();
							rank = 1;
						}
						ReplaceValue(groupRow, Yb(), value);
					}
				}
				if (!emit)
				{
					buffer.Add(row);
				}
				else
				{
					SetCurrent(row, groupRow, rank, newGroup, output, offset, groupCount);
					newGroup = false;
					ValueBase value2 = (ValueBase)groupRow.pM(Yb());
					// When X() is false the row gets Q()'s result from the group value rather than
					// the group value itself.
					if (!X())
					{
						value2 = value2.Q();
					}
					ReplaceValue(row, Yb(), value2);
				}
				position++;
			}
			// The last group is finished here: nV on its group row when emitting, or a final
			// recursive pass over the partition still in the buffer.
			if (groupRow != null)
			{
				if (emit)
				{
					nV(groupRow);
				}
				else
				{
					ProcessRows(true, null, buffer, buffer, 0, buffer.bC(), SliceLevels(levels, position - buffer.bC(), buffer.bC()), null, state);
				}
			}
			return output;
		}

		/// <summary>
		/// Copies the recorded levels of one partition, starting at the given index.
		/// </summary>
		private static ItemList<int> SliceLevels(ItemList<int> levels, int start, int count)
		{
			ItemList<int> slice = new ItemList<int>();
			for (int i = 0; i < count; i++)
			{
				slice.Add(levels.pM(start + i));
			}
			return slice;
		}

		public bool IsSupportedName()
		{
			return supportedNames.Contains(Jt().ToUpper());
		}

		public override ItemList<OperatorNode> GetChildren()
		{
			return base.GetChildren();
		}

		public override void Bind(CompositionState state)
		{
			base.Bind(state);
			ItemList<OperatorNode> children = B();
			if (children != null)
			{
				// Children are walked through a copy; YI children become partitionSpec with a new
				// PDV store, YF children become orderSpec with a new PDw store, and each goes to
				// CR(item, null). With several of one kind the last one wins.
				ItemList<OperatorNode> copy = new ItemList<OperatorNode>();
				copy.T(children);
				foreach (OperatorNode item in copy.i())
				{
					if (item.YI())
					{
						partitions = new PDV(state);
						partitionSpec = item;
					}
					else if (item.YF())
					{
						orderedRows = new PDw<Pqm, Pqn>(state);
						orderSpec = item;
					}
					else
					{
						continue;
					}
					CR(item, null);
				}
			}
			Q(partitionSpec, orderSpec);
			v();
		}

		protected override IEntryKey ResolveValue(Pqn row)
		{
			IEntryKey value = base.ResolveValue(row);
			IEntryKey result = value;
			return result;
		}

		protected override ItemList<IEntryKey> GetRowValues(Pqn row)
		{
			ItemList<IEntryKey> result;
			if (row != null)
			{
				result = base.GetRowValues(row);
			}
			else
			{
				ItemList<IEntryKey> values = null;
				if (B() != null)
				{
					values = new ItemList<IEntryKey>();
					// With row null the values come from currentRow after rowIndex: rowIndex 4 and
					// two children read slots 5 and 6.
					int num = rowIndex + 1;
					for (int k = 0; k < B().bC(); k++)
					{
						values.Add(currentRow.pM(num));
						num++;
					}
				}
				result = values;
			}
			return result;
		}

		protected override IEntryKey GetCurrentValue(Pqn row)
		{
			// With row null the value is read from currentRow at the index set through
			// SetRowIndex.
			IEntryKey value = (row == null) ? currentRow.pM(rowIndex) : base.GetCurrentValue(row);
			return value;
		}

		public int GetLevel()
		{
			return level;
		}

		public bool IsGrouped()
		{
			return grouped;
		}

		public int GetTotalCount()
		{
			return totalCount;
		}

		public void SetRowIndex(int index)
		{
			rowIndex = index;
		}

		public override bool SupportsMultiKey()
		{
			return false;
		}

		public override bool SupportsNesting()
		{
			return false;
		}

		public override bool IsSequential()
		{
			return true;
		}

		public KeyValueMap<string, object> GetOptions()
		{
			return options;
		}
	}
}
