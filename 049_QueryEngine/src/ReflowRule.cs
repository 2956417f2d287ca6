/*
 * Runs ColumnAliasAssigner over a node's SQL text and records any exception in the shared errors
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class ReflowRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public ReflowRule(Context context, IList<Exception> errors) : base(VisitKind.Reflow, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            try
            {
                (new ColumnAliasAssigner()).ProcessQuery((new SqlText(node)));
            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }
        }

        /// <summary>
        /// This is a looser test than HasTerms: a ColumnSource needs only a non-zero C() on its
        /// table sources, and its primary field may be null. For example, a ColumnSource with
        /// sources but no primary field matches here, though HasTerms would reject it.
        /// </summary>
        protected internal override bool Matches(IQueryNode node)
        {
            bool result;
            if ((node is ColumnSource))
            {
                if ((node.GetTableSources().C() == 0))
                {
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
            else
            {
                result = false;
            }

            return result;
        }
    }
}
