/*
 * Matches joined rows for a merge join by evaluating a condition built from the equality terms
 * that refer to the master keys. BuildMergeJoin must run first: it turns each equality between a
 * master key column and a node column into a FilterPredicate2 and ANDs them through LogicalNode.
 * It throws when the condition is empty or some master key was not matched. CheckMatch keeps the
 * base class's result when it is not null and otherwise tests the merged row against this
 * condition. For a join that is not inner, AddGroup adds a row joined with null to an empty group.
 */
using System;
using System.Collections.Generic;
using QueryRewriting;

namespace QueryRewriting
{
    /// <summary>
    /// <p>Implements a row matcher for merge joins: rows are accepted when
    /// the join condition built over the master keys holds.</p>
    /// </summary>

    internal class MergeJoinMatcher : QueuedRowMatcher
    {
        // Merge join condition
        private FilterPredicate condition;
        // Master keys
        private ResultList<ColumnExpression2> masterKeys;

        internal MergeJoinMatcher(ResultList<ColumnExpression2> keys, IInfoHolder holder)
            : base(holder)
        {
            masterKeys = keys;
        }

		private FilterPredicate Combine(FilterPredicate left, FilterPredicate right) {
			FilterPredicate retVal;
			// The first predicate becomes the whole condition and later ones are ANDed onto it, so
			// three terms give ((t1 AND t2) AND t3).
			if (left == null)
				retVal = right;
			else {
				LogicalCondition joinExpr = new LogicalCondition(left.GetSourceA(), LogicalOperator.And, right.GetSourceA());
				LogicalNode newLeft
					= new LogicalNode(joinExpr, null, null, false);
				newLeft.SetLeft(left);
				newLeft.SetRight(right);
				retVal = newLeft;
			}
			return retVal;
		}

        /// <summary>
        /// <p>Returns whether the merge join condition holds for the row.</p>
        /// </summary>

		private bool Matches(IItemList row) {
			// A null condition, and any result other than ThreeValuedBoolean.True, rejects the
			// row.
			bool retVal = condition != null
				&& condition.FindItem(row).Equals(ThreeValuedBoolean.True);
			return retVal;
		}

		/// <summary>
		/// Builds the merge join condition from the equality terms that
		/// match the master keys.
		/// </summary>
		/// <param name="nodeSet">The terms of the join.</param>
		/// <param name="offset">The offset added to the column index.</param>
		/// <exception cref="Exception">If not all master keys can be joined.</exception>
		internal void BuildMergeJoin(NodeSet nodeSet, int offset) {
			System.Collections.Generic.HashSet<ColumnExpression2> matchedKeys = null;
			try {
				if (nodeSet == null)
					return;

				matchedKeys = new System.Collections.Generic.HashSet<ColumnExpression2>();
				FilterPredicate joined = null;
				foreach (DecisionNode node in nodeSet.Keys) {
					Disjunction terms = nodeSet.GetValue22(node);
					ColumnExpression2 rightColumn = node.GetColumn();
					rightColumn = rightColumn.GetNodeParent();
					// The parent column's index is shifted by offset, so an index of 2 with offset
					// 5 becomes 7. This happens once per node, even when no term matches.
					rightColumn.SetNodeIndex(rightColumn.GetNodeIndex() + offset);
					foreach (Conjunction conjunction in terms)
						foreach (NodeEntry entry in conjunction) {
							if (entry.GetKind() != ConditionOperator.Equal)
								continue;
							foreach (ColumnExpression2 masterKey in this.masterKeys) {
								ColumnExpression2 leftColumn = entry.GetNode().GetColumn();
								// A term matches a master key only when both the column text and
								// the owner alias agree under StringUtil.NamesEqual.
								if (!StringUtil.NamesEqual(leftColumn.GetNodeText(), masterKey.GetNodeText())
									|| !StringUtil.NamesEqual(leftColumn.GetNodeOwner().GetAlias(),
										masterKey.GetNodeOwner().GetAlias()))
									continue;
								matchedKeys.Add(masterKey);

								leftColumn = leftColumn.GetNodeParent();
								BinaryExpression newJexpr
									= new BinaryExpression(leftColumn.GetNodeB(), ConditionOperator.Equal,
										rightColumn.GetNodeB());
								FilterPredicate2 joinSoFar
									= new FilterPredicate2(newJexpr, null, null,
										false);
								joinSoFar.SetLeft(leftColumn);
								joinSoFar.SetRight(rightColumn);
								joinSoFar.Enter(nodeSet.GetComparer());
								joined = this.Combine(joined, joinSoFar);
							}
						}
				}
				this.condition = joined;
			}
			finally {
				// Because the check is in the finally block, it also runs when nodeSet is null,
				// where matchedKeys stays null and the exception is thrown; it also replaces any
				// exception raised inside the try.
				if (matchedKeys == null || matchedKeys.Count != this.masterKeys.Size()
					|| this.condition == null) {
					this.condition = null;
					throw new Exception(
						"Master keys cannot be joined by merge join");
				}
			}
		}

        protected override IItemList CheckMatch(IItemList left, IItemList right, IItemList value)
        {
            value = base.CheckMatch(left, right, value);
            IItemList retVal;
            if (value != null)
                retVal = value;
            else
            {
                if (!Matches(Join(left, right)))
                    retVal = null;
                else
                    retVal = GetJoinType() == JoinKind.Inner
                        ? Join(left, null) : Join(null, right);
            }
            return retVal;
        }

        public override void AddGroup(IItemList index, ResultList<IItemList> value)
        {
            base.AddGroup(index, value);
            if (value.Size() == 0 && !(GetJoinType() == JoinKind.Inner))
                value.Add(Join(index, null));
        }
    }
}
