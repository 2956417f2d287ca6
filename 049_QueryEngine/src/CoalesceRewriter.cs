/*
 * Turns a COALESCE call into a CASE call whose branches test each argument but the last for
 * not-null, in order. The last argument becomes the fallback value. Matches selects only COALESCE
 * calls with at least two arguments, and Resolve performs the conversion.
 */
namespace QueryEngine {
    using System;


    internal sealed class CoalesceRewriter : IRouteMatcher {
        public ExpressionBase Resolve(ColumnBase column) {
            if (!StringUtil.AreEqual("COALESCE", column.GetName())) {
                return column;
            }
            ColumnList<ExpressionBase> caseItems = new ColumnList<ExpressionBase>();
            // The first slot is left null, as in the other CASE rewriters here, followed by
            // condition/result pairs.
            caseItems.Add(null);
            RoutineReference routine = (RoutineReference)column;
            // Example: COALESCE(a, b, c) yields items [null, a IS NOT NULL, a, b IS NOT NULL, b,
            // c]. The last argument is added after the loop as the fallback.
            for (int index = 0; index < routine.GetArguments().Count() - 1; index++) {
                ExpressionBase argument = routine.GetArguments().ItemAt(index);
                LeafExpression condition = new LeafExpression(argument, AtomKind.IsNot, new ColumnRef(ColumnMeta.NullValue()));
                caseItems.Add(condition);
                caseItems.Add(argument);
            }
            caseItems.Add(routine.GetArguments().ItemAt(routine.GetArguments().Count() - 1));
            // The alias is carried over only when the call has an explicit name.
            if (routine.HasExplicitName()) {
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
            return StringUtil.AreEqual("COALESCE", routine.GetName()) && routine.GetArguments().Count() > 1;
        }
    }
}
