/*
 * Evaluates a sub-query that must give a single value. The first column of the first row becomes
 * the value, or NullValue when there are no rows, and a second row raises an error. The first
 * evaluation also records that column's description for later result columns. The execution level
 * is captured from the binder and always passed on in place of the caller's. In row-based mode,
 * building a result column may force one evaluation at level 2 to learn the column.
 */
using System;



namespace ConnectionProperties
{
    internal sealed class SingleRowSubQuery : SubQueryList
	{
        private bool rowBased;
        private ColumnInfo resultColumn;
        private int level;


        public SingleRowSubQuery(bool isRowBased, ElementList<IRowSource> rowSources, FunctionCall call, string name, IParent parent, bool correlated, IContextFactory factory, IBinder binder) : base(rowSources, call, name, parent, correlated, factory, binder)
        {
            rowBased = isRowBased;
            level = binder.GetLevel();
        }


        protected override NodeBase CreateNode(FunctionCall call, string name, IParent parent, bool correlated, IContextFactory factory, IBinder binder)
        {
            // The copy keeps the row-based flag and gets a new list holding the same row sources.
            NodeBase node = new SingleRowSubQuery(rowBased, CopyRows(), call, name, parent, correlated, factory, binder);
            return node;
        }


        protected override IValueNode CreateResult(QueryResult queryResult)
        {
            ColumnInfo column = queryResult.GetColumns()[0];
            IValueNode value = queryResult.Read() ? new ScalarValue(queryResult.GetValue(0), column.GetDataType(), GetContext().GetCollation()) : NullValue.Instance;

            // Reads one row past the value, so any result with two or more rows throws. The
            // message includes the sub-query text.
            if (queryResult.Read()) { throw new Exception("Sub-query result cannot be a set of rows: " + SqlStatementWriter.Create().FormatNode(GetLastChild())); }
            // Recorded once with index -1. BuildResult later re-indexes it through
            // CreateResultWithRows.
            if (resultColumn == null) { resultColumn = CreateResultWithRows(-1, column); }

            return value;
        }


        public override bool IsRowBased()
        {
            return rowBased;
        }


        protected override ColumnInfo BuildResult(int index, int type)
        {
            if (!IsRowBased()) { return base.BuildResult(index, type); }

            // Runs one evaluation with the level forced to 2, so CreateResult can record the
            // column. Afterwards the level is reset to the binder's current level, even if
            // evaluation throws.
            if (resultColumn == null) { try { level = 2; Evaluate(false); } finally { level = GetContext().GetLevel(); } }
            return CreateResultWithRows(index, resultColumn);
        }


        protected override QueryResult ExecuteSubQuery(bool reevaluate, int requestedLevel)
        {
            // The requestedLevel argument is replaced by the stored level.
            return base.ExecuteSubQuery(reevaluate, level);
        }
    }

}
