/*
 * Scalar subquery source that accepts only one-column results with at most one row, and turns that
 * row into a typed parameter entry, or into the shared null value when no row comes back.
 */
using DataProviderSettings;
namespace DataProviderSettings {
    /// <summary>File: DataProviderSettings.ScalarSource.cs.</summary>
    internal class ScalarSource : SubquerySource {
        internal ScalarSource(IFilterNode filter, string name, IParentNode parent, bool flag, IQueryPlanner planner, ISessionState session) : base (filter, name, parent, flag, true, planner, session)

        {
        }


        protected override SubqueryNode Clone(IFilterNode filter, string name, IParentNode parent, bool flag, IQueryPlanner planner, ISessionState session)

        {

            SubqueryNode clone = new ScalarSource(filter, name, parent, flag, planner, session);
            return clone;
        }


        protected override bool MatchesSingleRow(IRowSet rows)

        {

            // Two source rows or two columns each make the match fail.
            bool matches = rows.GetColumnCount() == 1 && rows.GetSourceRowCount() <= 1;
            return matches;
        }


        protected override ILeaf BuildScalar(IRowSet rows)

        {

            ILeaf result;
            if (rows.MoveNext()) {

                // The value is read converted to the column's declared type, and that same type is
                // kept on the entry.
                int type = rows.GetColumns()[0].GetDataType();
                result = new ParameterEntry(rows.GetValueAs(0, type), type);
            }


            else
                result = NullExpressionFactory.NullValue;
            return result;
        }
    }
}
