/*
 * Walks a QueryNode tree for OPTIMIZE_RIGHT_SCHEMA_REF, descending through SelectQuery nodes into
 * u() and S(). On every other node it passes the wY() and k() clauses through an LII and writes
 * the results back. Exceptions from the walk are recorded in the shared errors list.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class SplitAssignRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public SplitAssignRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.OPTIMIZE_RIGHT_SCHEMA_REF, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            try
            {
                RewriteClauses((QueryNode) expression);
            }
            catch (System.Exception ex)
            {
                errors.Add(ex);
            }
        }

        protected internal override bool Matches(IExpression expression)
        {
            bool result = NormalizationRule.IsSimpleCall(expression);
            return result;
        }

        private static QueryNode RewriteClauses(QueryNode node)
        {
            QueryNode result;
            if (node is SelectQuery)
            {
                QueryNode left = ((SelectQuery) node).u();
                RewriteClauses(left);
                QueryNode right = ((SelectQuery) node).S();
                RewriteClauses(right);
                result = node;
            }
            else
            {
                // Every node that is not a SelectQuery must be an IDefinition. Otherwise the cast
                // throws InvalidCastException, which Apply records, and subtrees not yet visited
                // are skipped.
                IDefinition definition = (IDefinition) node;
                // One LII serves both clauses of this node. wY() goes through V and the G() result
                // is stored with pv; then k() goes through V and the G() result is stored with G.
                // A null clause is skipped.
                var splitter = new LII();
                IHavingClause filter = definition.wY();
                if ((filter != null))
                {
                    splitter.V(filter);
                    definition.pv((IHavingClause) splitter.G());
                }
                IHavingClause having = definition.k();
                if ((having != null))
                {
                    splitter.V(having);
                    definition.G((IHavingClause) splitter.G());
                }
                result = definition;
            }
            return result;
        }
    }
}
