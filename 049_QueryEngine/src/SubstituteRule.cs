/*
 * Applies a list of route matchers to every query block in a query tree. Substitute recurses
 * through both sides of each WrappedQuery and runs a RuleListRewriter over the SQL text of any
 * other node, which it treats as a QueryBlock. NormalizationPass builds two instances, one with
 * RuleRegistry.PrimaryRules and one with SecondaryRules. Exceptions are collected in the shared
 * errors list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class SubstituteRule
        : RewriteRule
    {
        private IList<Exception> errors;
        private IList<IRouteMatcher> matchers;
        public SubstituteRule(VisitKind kind, Context context, IList<Exception> errors, IList<IRouteMatcher> matchers) : base(kind, context)
        {
            this.errors = errors;
            this.matchers = matchers;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            try
            {
                Substitute(((ColumnSource) (node)), matchers);
            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }
        }

        protected internal override bool Matches(IQueryNode node)
        {
            // Because HasTerms is true only for a ColumnSource, this reduces to a type test. A
            // ColumnSource with no table sources or no primary field still matches.
            bool matches = ((RewriteRule.HasTerms(node) || (node is ColumnSource)));
            return matches;
        }

        private static ColumnSource Substitute(ColumnSource query, IList<IRouteMatcher> routeMatchers)
        {
            WrappedQuery wrapped;
            ColumnSource innerQuery;
            ColumnSource rightQuery;
            RuleListRewriter rewriter;
            SqlText text;
            QueryBlock block;
            ColumnSource result;
            if ((query is WrappedQuery))
            {
                wrapped = ((WrappedQuery) (query));
                innerQuery = wrapped.GetInnerQuery();
                rightQuery = wrapped.GetRightQuery();
                Substitute(innerQuery, routeMatchers);
                Substitute(rightQuery, routeMatchers);
                result = query;
            }
            else
            {
                // A new rewriter is built for each block, and all of them share the same matcher
                // list.
                rewriter = new RuleListRewriter(routeMatchers);
                text = new SqlText(((IQueryNode) (query)));
                rewriter.ProcessQuery(text);
                block = (((QueryBlock) (query)));
                result = ((ColumnSource) (block));
            }

            return result;
        }
    }
}
