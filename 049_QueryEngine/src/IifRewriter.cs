/*
 * Turns IIF(cond, then, else) into a CASE call with items [null, cond, then, else]. Matches
 * accepts only IIF calls with exactly three arguments, which Resolve then reads by position.
 */
namespace QueryEngine {
    using System;


    internal sealed class IifRewriter : IRouteMatcher {
        public ExpressionBase Resolve(ColumnBase column) {
            // Other names are returned unchanged.
            if (!StringUtil.AreEqual("IIF", column.GetName())) {
                return column;
            }
            RoutineReference routine = (RoutineReference)column;
            ColumnList<ExpressionBase> caseItems = new ColumnList<ExpressionBase>();
            caseItems.Add(null);
            caseItems.Add(routine.GetArguments().ItemAt(0));
            caseItems.Add(routine.GetArguments().ItemAt(1));
            caseItems.Add(routine.GetArguments().ItemAt(2));
            // The alias is kept only when it was given explicitly.
            if (column.HasExplicitAlias()) {
                return new RoutineReference("CASE", routine.GetAlias(), caseItems);
            } else {
                return new RoutineReference("CASE", caseItems);
            }
        }
        public bool Matches(ColumnBase column) {
            RoutineReference routine = column as RoutineReference;
            if (routine == null) {
                return false;
            }
            return StringUtil.AreEqual("IIF", routine.GetName()) && 3 == routine.GetArguments().Count();
        }
    }
}
