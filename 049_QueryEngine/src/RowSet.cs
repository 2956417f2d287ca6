/*
 * Tracks nested row sequences added to a row set and walks their combinations one index at a time.
 * AddFlattened and ReplaceChild set hasNestedRows, and AddFlattened raises maxCombinations to the
 * largest eD value seen. NextCombination uses combinationIndex as a cursor that restart resets.
 * Bind uses the same flag to skip the plan when nothing is nested.
 */
using System.Collections;
using System.Collections.Generic;
namespace QueryEngine
{
	internal class RowSet : RowValueBase, IRowSetView, IRowCollection, IList<IValue>, ICollection<IValue>, IEnumerable<IValue>, IEnumerable, IValue
	{
		private int maxCombinations = 0;
		private int combinationIndex = 0;
		private bool hasNestedRows;

		public RowSet(bool descending, string name, IRelation parent, int[] weights, int[] altWeights) : base(name, parent, descending, weights, altWeights)
		{
		}

		protected RowSet(string name, IRelation parent) : base(name, parent)
		{
		}

		public override void AddFlattened(IValue value)
		{
			base.AddFlattened(value);
			if (value is IRowSequence)
			{
				hasNestedRows = true;
				IRowSequence sequence = (IRowSequence)value;
				int count = sequence.eD();
				if (maxCombinations < count)
				{
					maxCombinations = count;
				}
			}
		}

		public override void ReplaceChild(ColumnRef2 oldChild, ColumnRef2 newChild)
		{
			base.ReplaceChild(oldChild, newChild);
			hasNestedRows = hasNestedRows || newChild is WindowOperatorBase;
		}

		public override bool HasNestedRows()
		{
			return hasNestedRows;
		}

		public IRowSetView NextCombination(bool restart)
		{
			if (!HasNestedRows())
			{
				// Without nesting there is a single combination: the set itself on restart, and
				// null on any later call.
				return restart ? this : null;
			}
			if (restart)
			{
				combinationIndex = 0;
			}
			if (combinationIndex >= maxCombinations)
			{
				return null;
			}
			// With one combination, the set itself is returned. With more, a fresh copy is cleared
			// and refilled with the item cA picks for this index; maxCombinations 3 gives copies
			// for indexes 0, 1 and 2, then null.
			bool copy = maxCombinations > 1;
			RowSet target = copy ? Create(IsDescending(), GetName(), GetParent(), GetWeights(), GetAltWeights()) : this;
			RowSet result;
			do
			{
				result = target;
				if (copy)
				{
					result.Clear();
				}
				using (Cursor2<IValue> items = CreateEnumerator())
				{
					while (items.MoveNext())
					{
						IValue item = items.Current;
						IValue value = item;
						if (item is IRowSequence)
						{
							IRowSequence sequence = (IRowSequence)item;
							value = sequence.cA(combinationIndex);
							// When ec holds, this index yields no row set, and the do loop moves
							// on to the next index.
							if (sequence.ec())
							{
								result = null;
								break;
							}
						}
						if (copy)
						{
							result.AddFlattened(value);
						}
					}
				}
				combinationIndex++;
			}
			while (combinationIndex < maxCombinations && result == null);
			return result;
		}

		public override void Bind(IRowPlan plan)
		{
			if (plan == null || !HasNestedRows())
			{
				return;
			}
			foreach (IRowSetView view in plan.Qe())
			{
				foreach (IValue item in view)
				{
					if (item is IRowSequence && ((IRowSequence)item).ec())
					{
						plan.wx(view).Qz();
						break;
					}
				}
			}
		}
	}
}
