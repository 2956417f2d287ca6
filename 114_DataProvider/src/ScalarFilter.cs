namespace DataProvider
{
    /**
     * A subquery term whose result is a single value.
     */
    internal class ScalarFilter : SubqueryTerm
    {
        /**
         * Simple constructor.
         */
        internal ScalarFilter(ColumnReference cq, string a, INode jq, ExecModelBase jqq, IDataSource np) : base(cq, a, jq, jqq, np, true) { }

        protected override QueryTerm CreateInstance(ColumnReference b, string a, INode jq, ExecModelBase jqq, IDataSource np)
        {
            QueryTerm term = new ScalarFilter(b, a, jq, jqq, np);
            return term;
        }

        protected override bool TryApply(IRecordCursor b)
        {
            // This applies only when the result has one column and a result count of at most 1.
            bool applies = b.GetColumnCount() == 1 && !(b.GetResultIndex() > 1);
            return applies;
        }

        /**
         * Overridden to get a value from the first index of the 1x1 table.
         */
        protected override IListItem BuildResult(IRecordCursor b)
        {
            // An empty result yields RowMarkers.d in place of a value. Otherwise only the first
            // row is read, in the column's own type.
            IListItem res = b.MoveNext() ? new NullValue(b.GetTypedValue(0, b.GetColumns()[0].p())) : RowMarkers.d;
            return res;
        }
    }
}
