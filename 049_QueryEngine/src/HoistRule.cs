/*
 * Rewrites the HAVING and WHERE conditions of every query block in a query tree with
 * PredicateGuardRewriter. HoistConditions recurses through the inner and right sides of each
 * WrappedQuery and treats any other node as a QueryBlock. It replaces each non-null condition in
 * place with the rewriter's output. An exception anywhere in the walk goes to the shared errors
 * list and ends the walk.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class HoistRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public HoistRule(Context context, IList<Exception> errors) : base(VisitKind.Hoist, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            try
            {
                // The returned ColumnSource is discarded; the conditions are replaced inside the
                // existing blocks.
                HoistConditions(((ColumnSource) (node)));
            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }
        }

        protected internal override bool Matches(IQueryNode node)
        {
            bool matches = RewriteRule.HasTerms(node);
            return matches;
        }

        private static ColumnSource HoistConditions(ColumnSource query)
        {
            ColumnSource innerQuery;
            ColumnSource rightQuery;
            QueryBlock block;
            PredicateGuardRewriter rewriter;
            Expression havingCondition;
            Expression whereCondition;
            ColumnSource result;
            if ((query is WrappedQuery))
            {
                innerQuery = ((WrappedQuery) (query)).GetInnerQuery();
                // Both sides are processed before the wrapper itself is returned unchanged.
                HoistConditions(innerQuery);
                rightQuery = ((WrappedQuery) (query)).GetRightQuery();
                HoistConditions(rightQuery);
                result = query;
            }
            else
            {
                block = (((QueryBlock) (query)));
                // One rewriter serves both conditions; its output is read right after each
                // TryRewrite, before the next TryRewrite call.
                rewriter = new PredicateGuardRewriter();
                havingCondition = block.GetHavingCondition();
                // A block without a HAVING condition keeps its null; nothing is set.
                if ((havingCondition != null))
                {
                    rewriter.TryRewrite(havingCondition);
                    block.SetHavingCondition(((Expression) (rewriter.GetOutput())));
                }

                whereCondition = block.GetWhereCondition();
                if ((whereCondition != null))
                {
                    rewriter.TryRewrite(whereCondition);
                    block.SetWhereCondition(((Expression) (rewriter.GetOutput())));
                }

                result = ((ColumnSource) (block));
            }

            return result;
        }
    }
}
