/*
 * A queued join step with a second condition built from a PriceLevelBook. BuildMergeCondition
 * takes each equality entry whose key table matches a master key and pairs it with an equality
 * comparison against the book key's table. These comparisons are joined under AND, and it throws
 * unless every master key took part. FilterRow accepts what the base filter accepts. Other rows
 * that satisfy this condition come back padded on one side, chosen by join mode, and EmitPending
 * adds a left-padded row when a LEFT join emitted nothing.
 */
using System;
using System.Collections.Generic;

namespace Archiving {
    internal class MergeJoinStep : QueuedJoinStep {
		private JoinCondition condition;
        private ItemList2<TableRef> masterKeys;

        internal MergeJoinStep(ItemList2<TableRef> a, JoinContext c) : base(c) {
			masterKeys = a;
		}
		
		private JoinCondition Combine(JoinCondition a, JoinCondition c) {
			// The first condition is used as is; each later one joins the accumulated condition
			// under AND in a CombinedJoinCondition.
			if (a == null) return c;
            BinaryExpression cp = new BinaryExpression(a.up(), LogicalConnector.AND, c.up());
            CombinedJoinCondition schema = new CombinedJoinCondition(cp, null, null, false);
            schema.e(a);
            schema.y(c);
			return schema;
		}
		
		private bool Matches(IRow a) {
            // With no condition built, no row matches.
            bool c = condition != null && condition.Co(a).Equals(Comparers.d);
			return c;
		}
        
        internal void BuildMergeCondition(PriceLevelBook a, int c) {
            HashSet<TableRef> k = null;
            try {
                if (a == null) return;
                k = new HashSet<TableRef>();
                JoinCondition e = null;
                foreach (OrderKey i in a.Keys) {
                    MergeKeyValue q = a.xk(i);
                    TableRef f = i.A().Ch();
                    // The book key's table has its Cg value raised by c through xd before it is
                    // used in comparisons.
                    f.xd(f.Cg() + c);
                    foreach (OrderEntryList r in q) {
                        foreach (OrderEntry j in r) {
                            // Only equality entries can form a merge condition; any other operator
                            // is skipped.
                            if (j.State() != ComparisonOperator.EQUAL) continue;
                            foreach (TableRef t in masterKeys) {
                                TableRef b = j.GetKey().A();
                                if (
                                    !NameUtil.O(b.Cm(), t.Cm()) || 
                                    !NameUtil.O(b.uz().X(), t.uz().X())
                                ) continue;
                                k.Add(t);
                                b = b.Ch();
                                Comparison op = new Comparison(b.CW(), ComparisonOperator.EQUAL, f.CW());
                                MergeJoinNode schema = new MergeJoinNode(op, null, null, false);
                                schema.e(b);
                                schema.y(f);
                                schema.CF(a.GetComparerSource());
                                e = Combine(e, schema);
                            }
                        }
                    }
                }

                condition = e;
            } finally {
                // This runs on every exit, including the early return for a null book, where k is
                // still null, so that path throws too. k is a set, so its count equals the list
                // length only when each master key matched and the list holds no duplicates.
                if (k == null || k.Count != masterKeys.GetLength() || condition == null) {
                    condition = null;
                    throw new Exception("Master keys cannot be joined by merge join");
                }
            }
        }
		
		protected override IRow FilterRow(IRow a, IRow c, IRow d) {
            // Rows the key-owner filter accepts pass unchanged; otherwise this step's condition
            // decides.
            d = base.FilterRow(a, c, d);
            if (d != null) return d;
			if (!Matches(ComputeRow(a, c))) return null;
			// LEFT mode keeps the left row with a null right side; any other mode keeps the right
			// row with a null left side.
			return GetJoinMode() == JoinMode.LEFT ? ComputeRow(a, null) : ComputeRow(null, c);
		}

        public override void EmitPending(IRow a, ItemList2<IRow> c) {
            base.EmitPending(a, c);
            // Runs after the queue reset in the base class; a LEFT join adds its null-padded row
            // only when nothing was emitted for this left row.
            if (c.GetLength() == 0 && GetJoinMode() == JoinMode.LEFT) {
                c.Add(ComputeRow(a, null));
            }
        }
    }
}
