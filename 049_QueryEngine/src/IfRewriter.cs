/*
 * Turns an IF call into a CASE call by copying every argument, in order, after a null first slot.
 */
namespace QueryEngine {
    internal sealed class IfRewriter : IRouteMatcher {
        public ExpressionBase Resolve(ColumnBase column) {
            // The cast relies on Matches having accepted the column first. The alias is always
            // carried over, whether explicit or not.
            RoutineReference routine = (RoutineReference)column;
            ColumnList<ExpressionBase> caseItems = new ColumnList<ExpressionBase>();
            caseItems.Add(null);
            foreach (ExpressionBase argument in routine.GetArguments()) {
                caseItems.Add(argument);
            }
            // Example: IF(c, x, y) yields items [null, c, x, y].
            return new RoutineReference("CASE", routine.GetAlias(), caseItems);
        }
        public bool Matches(ColumnBase column) {
            // Any number of arguments is accepted.
            return column is RoutineReference && StringUtil.AreEqual("IF", column.GetName());
        }
    }
}
