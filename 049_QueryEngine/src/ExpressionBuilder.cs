/*
 * Collects an operand, an alias and a source table through chained setters, then Build produces a
 * copy of the operand with those settings applied. The copy's type depends on the operand's type.
 */
namespace QueryEngine {
    internal sealed class ExpressionBuilder {
        public ExpressionBuilder WithAlias(string alias) {
            this.alias = alias;
            // WithAlias always marks the alias as explicit; WithExplicitAlias lets the caller
            // choose.
            explicitAlias = true;
            return this;
        }
        public ExpressionBuilder WithExplicitAlias(string alias, bool isExplicit) {
            this.alias = alias;
            explicitAlias = isExplicit;
            return this;
        }
        public ExpressionBuilder WithOperand(ExpressionBase operand) {
            this.operand = operand;
            return this;
        }
        public ExpressionBuilder WithSourceTable(QueryField table) {
            sourceTable = table;
            return this;
        }
        public ExpressionBase Build() {
            // A null operand matches no branch, so Build returns null.
            if (operand is RoutineReference) {
                RoutineReference routine = (RoutineReference)operand;
                if (alias != null) {
                    return new RoutineReference(routine.GetName(), alias, routine.GetArguments(), explicitAlias, routine.GetOptions());
                }
                // Without an alias, a routine that has no explicit name is returned as is.
                // Otherwise it is rebuilt without any alias.
                if (!routine.HasExplicitName()) {
                    return operand;
                }
                return new RoutineReference(routine.GetName(), routine.GetArguments(), routine.GetOptions());
            } else if (operand is ColumnProjection) {
                // The set source table replaces the operand's table when one was given, and
                // likewise for ResultColumn below.
                return new ColumnProjection(sourceTable != null ? sourceTable : ((ColumnProjection)operand).GetTable());
            } else if (operand is ResultColumn) {
                ResultColumn result = (ResultColumn)operand;
                if (alias != null) {
                    return new ResultColumn(sourceTable != null ? sourceTable : result.GetTable(), result.GetName(), alias, (ExpressionBase)null, explicitAlias);
                }
                return new ResultColumn(sourceTable != null ? sourceTable : result.GetTable(), result.GetName());
            } else if (operand is ColumnReference2) {
                // The alias is passed even when null.
                return new ColumnReference2(alias, (ColumnRef)((ColumnReference2)operand).GetTarget());
            } else {
                return operand;
            }
        }
        private string alias = null;
        private bool explicitAlias = false;
        private ExpressionBase operand = null;
        private QueryField sourceTable = null;
    }
}
