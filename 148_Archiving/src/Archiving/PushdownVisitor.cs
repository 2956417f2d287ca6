/*
 * A visitor that only inspects table references. Its expression, parameter, literal, function,
 * join, ordering and limit hooks all return false. External-table checks, including those for
 * derived tables, record whether any table was seen and whether one was an external source.
 * VisitNode runs the base visit, then wraps the base plan and the visited plan in a
 * MergedPlanNode, passing both flags.
 */
namespace Archiving {
    internal sealed class PushdownVisitor : VisitorBase {
        private IPlanTree basePlan;
        private bool hasExternalTable;
        /// <summary>
        /// Starts true and is cleared by the first IsExternalTable call. It is passed as
        /// MergedPlanNode's forced flag, so a request with no table references yields a DUA plan.
        /// </summary>
        private bool noTables = true;

        internal PushdownVisitor(IPlanTree e) {
            basePlan = e;
        }

        public override IPlanTree VisitNode(QueryRequest e) {
            IPlanTree visited = base.VisitNode(e);
            // The flags must be read after base.VisitNode, since visiting is what sets them.
            IPlanTree merged = new MergedPlanNode(basePlan, visited, hasExternalTable, noTables);
            return merged;
        }

        protected internal override bool IsSpecialNode(Clause e) {
            return e is ColumnExpression;
        }

        protected internal override bool IsExternalTable(ObjectName e) {
            noTables = false;
            bool external = MetadataHelpers.IsMySqlEvdeFenSource(e.V(), e.n(), e.H());
            if (external) {
                // Only ever set to true, so one external table anywhere marks the whole request.
                hasExternalTable = external;
            }
            return external;
        }

        protected internal override bool VisitExpression(Expression e) {
            return false;
        }

        protected internal override bool VisitParameter(Expression e) {
            return false;
        }

        protected internal override bool VisitLiteral(Expression e) {
            return false;
        }

        protected internal override bool VisitFunction(Expression e) {
            return false;
        }

        protected internal override bool VisitJoin(Condition e) {
            return false;
        }

        protected internal override bool VisitDerivedTable(DerivedTableNode e) {
            // Runs the external check on e.I() so that a derived table counts as a seen table.
            IsExternalTable(e.I());
            return false;
        }

        protected internal override bool VisitOrdering(SortKey e) {
            return false;
        }

        protected internal override bool VisitLimit(LimitNode e) {
            return false;
        }
    }
}
