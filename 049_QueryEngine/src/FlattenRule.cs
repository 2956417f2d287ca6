/*
 * Flattens subqueries through a single SubqueryFlattener3 traversal on query nodes that HasTerms
 * accepts, using the shared errors list and the rule's Context.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class FlattenRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public FlattenRule(Context context, IList<Exception> errors) : base(VisitKind.Flatten, context)
        {
            this.errors = errors;
        }

        /// <summary>
        /// A new flattener is created on each call.
        /// </summary>
        protected internal override void ApplyTo(IQueryNode node)
        {
            (new SubqueryFlattener3(null, errors)).Traverse(((ColumnSource) (node)), Config);
        }

        protected internal override bool Matches(IQueryNode node)
        {
            bool matches = RewriteRule.HasTerms(node);
            return matches;
        }
    }
}
