/*
 * Matches accepts only NULLIF calls with exactly two arguments, and Resolve builds the CASE form.
 */
namespace QueryEngine {
    using System;


    /// <summary>
    /// Rewrites NULLIF(a, b) as CASE WHEN a = b THEN NULL ELSE a END.
    /// </summary>
    internal sealed class NullIfRewriter : IRouteMatcher {
        public ExpressionBase Resolve(ColumnBase column) {
            if (!StringUtil.AreEqual("NULLIF", column.GetName())) {
                return column;
            }
            RoutineReference routine = (RoutineReference)column;
            ColumnList<ExpressionBase> caseItems = new ColumnList<ExpressionBase>();
            caseItems.Add(null);
            // The first argument is used twice, in the equality test and as the ELSE value.
            // Example: NULLIF(x, 0) yields items [null, x = 0, NULL, x].
            LeafExpression condition = new LeafExpression(routine.GetArguments().ItemAt(0), AtomKind.Equal, routine.GetArguments().ItemAt(1));
            caseItems.Add(condition);
            caseItems.Add(new ColumnRef(ColumnMeta.NullValue()));
            caseItems.Add(routine.GetArguments().ItemAt(0));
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
            return StringUtil.AreEqual("NULLIF", routine.GetName()) && 2 == routine.GetArguments().Count();
        }
    }
}
