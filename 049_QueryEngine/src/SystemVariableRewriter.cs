namespace QueryEngine {
    using System;


    /// <summary>
    /// Turns a column reference to an @@-prefixed name into a SYSTEM_VARIABLE call taking that name
    /// as a string argument.
    /// </summary>
    internal sealed class SystemVariableRewriter : IRouteMatcher {
        public ExpressionBase Resolve(ColumnBase column) {
            // The cast relies on Matches having confirmed the target is a ColumnRef. Example:
            // @@ROWCOUNT becomes SYSTEM_VARIABLE('@@ROWCOUNT'), keeping the prefix.
            ColumnRef variable = (ColumnRef)column.GetTarget();
            ColumnList<ExpressionBase> arguments = new ColumnList<ExpressionBase>();
            arguments.Add(new ColumnRef(ValueKind.String, variable.GetText()));
            // The alias is kept only when it was given explicitly.
            if (column.HasExplicitAlias()) {
                return new RoutineReference("SYSTEM_VARIABLE", column.GetAlias(), arguments);
            } else {
                return new RoutineReference("SYSTEM_VARIABLE", arguments);
            }
        }
        public bool Matches(ColumnBase column) {
            ColumnReference2 reference = column as ColumnReference2;
            if (reference == null) {
                return false;
            }
            if (!ColumnRefHelper.IsColumnRef(reference.GetTarget())) {
                return false;
            }
            ColumnRef variable = (ColumnRef)reference.GetTarget();
            string text = variable.GetText();
            // A null text never matches.
            return text != null && text.StartsWith("@@");
        }
    }
}
