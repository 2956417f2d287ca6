/*
 * Buffered cursor for merge joins between two data streams, with an extra key filter built from
 * the master keys. BuildMergeKeys must run before rows are filtered. It ANDs one equality per
 * equal-comparison candidate whose source column matches a master key, and throws unless every
 * master key is covered. FilterRow keeps rows that pass the base condition. Rows that fail it but
 * satisfy the key filter come back padded with null on the side set by the join kind. OnRowEmitted
 * adds a null-padded left row when a left outer join produced nothing for it.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{

    class MergeJoinCursor : BufferedCursor
    {

        private ValueList<ITableRow> masterKeys;
        private IFileEntry joinFilter;

        internal MergeJoinCursor(ValueList<ITableRow> keys , IJoinOperator a) : base(a)
        {
            this.masterKeys = keys;
        }

        private IFileEntry Combine(IFileEntry a, IFileEntry b)
        {
            // The first expression is returned as is. Later ones fold into a left-deep AND, e.g.
            // a, b, c gives (a AND b) AND c.
            if( a == null ) return b;
            else
            {
                LogicalExpression combined = new LogicalExpression(a.GetTarget(), LogicalOperator.And, b.GetTarget());
                LogicalExpression2 r = new LogicalExpression2(combined, null, null, false);
                r.L(a);
                r.t(b);
                return r;
            }
        }
        private bool MatchesFilter(IRowList2 a)
        {
            // Without a key filter nothing matches, and an Unknown evaluation also counts as no
            // match.
            return joinFilter == null ? false : joinFilter.JT(a).Equals(ThreeValuedBool.True);
        }
        // builds the filter that matches the master keys of both data streams
        internal void BuildMergeKeys(ConditionGroup groups, Int32 offset)
        {
            HashSet<ITableRow> set = null;
            try { 
                // A null group returns early. The finally block still runs and throws, because the
                // set is null.
                if( groups == null ) return;
                set = new HashSet<ITableRow>();
                IFileEntry top = null;
                foreach(ColumnRef column in groups.Keys)
                {
                    var candidates = groups[column];
                    var target = column.i();
                    target = target.JT();
                    target.fU(target.bZ()+offset);
                    
                    foreach(CandidateList list in candidates)
                    {
                        foreach(CandidateEntry entry in list)
                        {
                            // Only equality candidates can build the merge key filter.
                            if( entry.v() != ComparisonOp.Equal ) continue;        // not qualifying

                            foreach(ITableRow key in masterKeys )
                            {
                                var sourceRow = entry.x().i() as ITableRow;

                                // A master key is used only when both compared identifier pairs
                                // match this candidate's source column.
                                if( !IdentifierUtils.C(sourceRow.ba(),key.ba()) || !IdentifierUtils.C( sourceRow.bm().v(),key.bm().v()) )
                                {
                                    continue;
                                }

                                // The set records which master keys are covered. The finally block
                                // compares its size with the master key count.
                                set.Add(key);
                                sourceRow = (ITableRow)sourceRow.JT();

                                var refcond = new ComparisonExpression(sourceRow.bX(), ComparisonOp.Equal, target.bX());
                                var rs = new ColumnExpression(refcond, null, null, false);
                                rs.L(sourceRow);
                                rs.t(target);
                                rs.bZ(entry.L());
                                top = Combine(top, rs);
                            }
                        }
                    }
                }
                // to be anded on merge join
                joinFilter = top;

            }
            finally { 
                // for merge join between 2 data streams the concatenation of the left hand side 
                // expression of this filter needs to match the keys defined for the sequence list 
                if( set == null || set.Count != masterKeys.lK() || joinFilter == null )
                {
                    // Example: two master keys with equalities found for only one give a set of
                    // size 1, so the filter is discarded and the exception is thrown. An exception
                    // from the try block is replaced by this one.
                    joinFilter = null;
                    throw new Exception("Master keys cannot be joined by merge join");
                }
            }
        }

        protected override IRowList2 FilterRow(IRowList2 left, IRowList2 right, IRowList2 joined )
        {
            joined = base.FilterRow(left,right,joined);
            IRowList2 p = null;
            if( joined != null ) 
            {
                p = joined;
            }
            else if( MatchesFilter(this.JoinRows(left,right)) )
            {
                // A row rejected by the condition but matching the keys is kept padded. Left outer
                // keeps the left row with a null right; every other kind keeps the right row with
                // a null left.
                p = this.GetStatus() == JoinKind.LeftOuter ? this.JoinRows(left,null) : this.JoinRows(null,right);
            }
            return p;
        }
        public override void OnRowEmitted(IRowList2 left, ValueList<IRowList2> results)
        {
            base.OnRowEmitted(left, results);
            // A left outer join with no results for this left row still emits that row, padded
            // with null.
            if( results.lK() == 0 && this.GetStatus() == JoinKind.LeftOuter )
            {
                results.Add(this.JoinRows(left,null));
            }
        }
    } // class MergeJoinCursor

}
