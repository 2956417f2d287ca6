/*
 * Runs a ColumnResolvingRewriter over query nodes that pass HasTerms. The exception is a
 * QueryBlock whose primary field is plain and whose field list's C() is 1, which is left alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class DuplicateRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public DuplicateRule(Context context, IList<Exception> errors) : base(VisitKind.Duplicate, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            ChainedVisitor visitor = new ColumnResolvingRewriter(null, errors);
            // Unlike most rules here, the node is traversed without a cast to ColumnSource.
            visitor.Traverse(node, Config);
        }

        protected internal override bool Matches(IQueryNode node)
        {
            ColumnSource query;
            bool result;
            if (!RewriteRule.HasTerms(node))
            {
                result = false;
            }
            else
            {
                query = ((ColumnSource) (node));
                // Example: a QueryBlock with a plain primary field and a field-list C() of 1 gives
                // false. The same block with a C() of 2, or a ColumnSource that is not a
                // QueryBlock, gives true.
                if (((query is QueryBlock)
                    && ((query.GetPrimaryField().IsPlainField()
                        && (((QueryBlock) (query)).GetFieldList().C() == 1)))))
                {
                    result = false;
                }
                else
                {
                    result = true;
                }
            }

            return result;
        }
    }
}
