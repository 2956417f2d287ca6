/*
 * Chooses, by column type code, whether and how one column condition is cut into several smaller
 * ones. Codes 5, 6 and 17 get IntervalSplitStrategy, and any other code gets NullStrategy, whose
 * Partition returns null. IntervalSplitStrategy acts only under a SlicingRestriction on a leaf
 * holding one pair of bounds. It turns both bounds into ticks, cuts the range into steps of the
 * restriction's duration and builds one new leaf per step.
 */
using System;
using QueryRewriting;
namespace QueryRewriting
{
	sealed class StrategyFactory
	{
		/// <summary>
		/// Gets the partitioning strategy for a column type.
		/// </summary>
		/// <param name="type">The column type.</param>
		/// <returns>Partitioning strategy.</returns>
		internal static saQ CreateStrategy(int type)
		{
			switch (type)
			{
				case 5:
				case 6:
				case 17:
					return new IntervalSplitStrategy();
				default:
				    return new NullStrategy();
			}
		}
	}

	sealed class NullStrategy : saQ
	{
		public ValueList<ColumnGroup> Partition(ColumnGroup leaf, IndexDescriptor constr, IExecutionContext eval)
		{
			ValueList<ColumnGroup> res = null;
			// Default implementation does nothing.
			return res;
		}
	}

	sealed class IntervalSplitStrategy : saQ
	{
		/// <summary>
		/// The leaf must report one child whose own count is two, because Partition reads entries 0
		/// and 1 of that child as the left and right bounds.
		/// </summary>
		private bool IsSplittable(ColumnGroup leaf)
		{
			ColumnRef col = leaf.N();
			if (!(col is scl) || !((scl)col).i())
			{
				return false;
			}
			if (col.W() != 6 && col.W() != 17 && col.W() != 5)
			{
				return false;
			}
			if (leaf.lK() != 1 || leaf.RX(0).lK() != 2)
			{
				return false;
			}
			return true;
		}

		public ValueList<ColumnGroup> Partition(ColumnGroup leaf, IndexDescriptor constr, IExecutionContext eval)
		{
			if (!(constr is SlicingRestriction) || !this.IsSplittable(leaf))
			{
				return null;
			}
			CandidateList p = leaf.RX(0);
			return SplitInterval(leaf.N(), (SlicingRestriction) constr, p.RX(0), p.RX(1), eval);
		}
		
		private static ValueList<ColumnGroup> SplitInterval(ColumnRef col, SlicingRestriction constr, CandidateEntry left, CandidateEntry right, IExecutionContext eval)
		{
			ValueList<ColumnGroup> res = null;

			ComparisonOp leftComp = left.v();
			// Inner cut points pair with the left comparison: a GreaterThan lower bound gets
			// LessThanOrEqual and any other gets LessThan, while the last piece takes the original
			// right comparison.
			ComparisonOp rightComp = leftComp == ComparisonOp.GreaterThan ? ComparisonOp.LessThanOrEqual : ComparisonOp.LessThan;

			ColumnRef leftBound = left.x();
			ColumnRef rightBound = right.x();
			
			long from = GetTicks(leftBound, eval);
			long to = GetTicks(rightBound, eval);
			// Example: bounds 250 seconds apart with a 100-second duration give pieces 0 to 100,
			// 100 to 200 and 200 to 250, and Math.Min clamps the last piece. If the left bound is
			// not below the right one, no piece is built and null is returned.
			long diff = constr.GetDurationSeconds() * TimeSpan.TicksPerSecond;
			while (from < to)
			{
				long next = Math.Min(from + diff, to);
				if (next == to)
				{
					rightComp = right.v();
				}

				// Subdivide the original leaf node.
				ColumnRef newLeft = CreateBound(col.W(), from, eval);
				ColumnRef newRight = CreateBound(col.W(), next, eval);
				CandidateList children = new CandidateList();
				children.Add(new CandidateEntry(newLeft, leftComp, MergeMode.And));
				children.Add(new CandidateEntry(newRight, rightComp, MergeMode.And));
				ColumnGroup newLeaf = new ColumnGroup(col, children);

				if (res == null)
				{
					res = new ValueList<ColumnGroup>();
				}
				res.Add(newLeaf);
				
				from = next;
			}

			return res;
		}
		
		private static ColumnRef CreateBound(int type, long time, IExecutionContext eval)
		{
			// Type 17 gets Nc(2), type 5 gets Nc(1) and type 6 is left as created; the literal is
			// bound to the context before it is wrapped in a ColumnRef.
			DateTimeParameterValue tod = DateTimeParameterValue.Y(time, true);
			if (type == 17)
			{
				tod.Nc(2);
			}
			else if (type == 5)
			{
				tod.Nc(1);
			}
			ITableRow arg = new ColumnBinding(new RowMatch(new LiteralValue(type, tod, null)), null, null);
			((IFieldSet) arg).Bind(eval);
			return new ColumnRef(arg, eval.GetEvaluator());
		}

		private static long GetTicks(ColumnRef col, IExecutionContext eval)
		{
			// Reads the bound's value without a row; a value that is not a date-time is converted
			// by CellMath.C with code 6, and 0 is returned if that still gives no
			// DateTimeParameterValue.
			IDataValue p = ((IFieldSet) col.i()).JT(null);
			object v = p.GetRawValue();
			if (v is DateTimeParameterValue)
			{
				return ((DateTimeParameterValue) v).VS().x();
			}
			p = CellMath.C(p, 6, eval);
			v = p.GetRawValue();
			return v is DateTimeParameterValue ? ((DateTimeParameterValue) v).VS().x() : 0;
		}
	}

}
