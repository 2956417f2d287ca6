/*
 * Runs a multi-column subquery whose rows must have exactly the column count given at
 * construction, turns each row into a tuple of typed parameter entries, and keeps the distinct
 * tuples in a RowSet. GetGroupedValues later reads that stored result back and renders each tuple
 * as a list of value expressions, either the NULL keyword or a formatted literal, one list per
 * distinct tuple.
 */
using DataProviderSettings;
namespace DataProviderSettings {
    /// <summary>File: DataProviderSettings.ColumnSet2.cs.</summary>
    internal class ColumnSet2 : MultiColumnSource {
        private int columnCount;
        /// <summary>
        /// One entry per column, each set to 1 by the constructor, and passed to every NodeTuple
        /// built in BuildResult.
        /// </summary>
        private int[] marks;
        internal ColumnSet2(IFilterNode filter, string name, IParentNode parent, bool flag, IQueryPlanner planner, ISessionState session, int count) : base (filter, name, parent, flag, planner, session)

        {

            columnCount = count;
            marks = new int[count];
            int i = 0;


            for (; i < count; i++) marks[i] = 1;
        }


        protected override SubqueryNode Clone(IFilterNode filter, string name, IParentNode parent, bool flag, IQueryPlanner planner, ISessionState session)

        {

            // Carries columnCount over so the copy checks and builds tuples of the same width.
            SubqueryNode clone = new ColumnSet2(filter, name, parent, flag, planner, session, columnCount);
            return clone;
        }


        protected override bool MatchesAllColumns(IRowSet rows)

        {

            // Only an exact match passes: a row set with 2 columns fails for a node built with
            // count 3.
            bool matches = rows.GetColumnCount() == columnCount;
            return matches;
        }


        protected override ILeaf BuildResult(IRowSet rows)

        {

            ColumnInfo[] columns = rows.GetColumns();
            NodeSetCollector collector = new NodeSetCollector();
            for (; rows.MoveNext(); ) {

                INodeSet tuple = new NodeTuple(marks);
                for (int i = 0; i < columns.Length; i++) {

                    object value = rows.GetValue(i);
                    tuple.AddNode(new ParameterEntry(value, columns[i].GetDataType()));
                }


                // Tuples are first gathered here in row order; duplicates are removed afterwards
                // when they are copied into the RowSet.
                collector.Add(tuple, null);
            }


            RowSet result = new RowSet();
            // AddIfMissing keeps only the first of equal tuples, so rows (1,a), (1,a), (2,b) leave
            // two keys.
            foreach (ILeaf item in collector.GetItems())

                result.AddIfMissing(item);
            ILeaf leaf = result;
            return leaf;
        }


        protected override string Describe()

        {

            throw new ProviderException("Method not supported");
        }


        protected override RowList<RowList<EntityLink>> GetGroupedValues()

        {

            RowSet rowSet = (RowSet)GetResult();
            // An empty result yields null rather than an empty list of groups.
            if (rowSet.GetCount() == 0) return null;
            RowList<RowList<EntityLink>> groups = new RowList<RowList<EntityLink>>();
            foreach (ILeaf key in rowSet.Keys) {

                CompositeKey composite = (CompositeKey)key;
                RowList<EntityLink> values = new RowList<EntityLink>();
                foreach (ILeaf part in composite.GetItems()) {

                    // Empty parts become the NULL keyword instead of going through the value
                    // formatter.
                    if (part.IsEmpty())

                        values.Add(new ValueExpression(new ColumnMapping(FieldKind.Keyword, "NULL")));
                    else {

                        string text = ValueFormatter.GetInstance(false).Format(part.GetValue());
                        values.Add(new ValueExpression(new ColumnMapping(FieldKind.Literal, text)));
                    }
                }


                groups.Add(values);
            }


            return groups;
        }
    }
}
