using System;

namespace QueryRewriting
{
    /// <summary>
    /// Rewrites the column references of a query.
    /// </summary>
    internal sealed class SingleSourceRule : ResultRewriter
    {
        /// <summary>
        /// Give the schema and exception listener.
        /// </summary>
        /// <param name="d">The schema metadata manager.</param>
        /// <param name="_eAK5">The listener for exception.</param>
        public SingleSourceRule(IDataSource d, ResultList<Exception> _eAK5)
            : base(ProviderKind.RC, d, _eAK5)
        {
        }

        /// <summary>
        /// Add a listener that is used to deal with the column references.
        /// </summary>
        /// <param name="e">The sql object.</param>
        /// <param name="g">The collector for exceptions. </param>
        public override void Apply(QueryNode e, QueryScope g)
        {
            // Exceptions go to the rule's collector rather than escaping, so later rules still
            // run.
            ExpressionVisitor _eAK6 = new ColumnReferenceRewriter(null, bvx);
            _eAK6.I(e, bvw, g);
        }

        /// <summary>
        /// Whether the sql can be parsed.
        /// </summary>
        /// <param name="d">The sql object.</param>
        /// <returns>Return true, if successfully, else false.</returns>
        protected internal override bool IsApplicable(QueryNode d)
        {
            // The shared base check must pass first, and it is what makes the cast below valid.
            if (!ResultRewriter.S(d))
            {
                return false;
            }

            ColumnSetNode _eAK7 = (ColumnSetNode)d;

            // A select with an empty source and exactly one item is excluded, so the column
            // reference rewrite never runs on it.
            if ((_eAK7 is SelectNode) && _eAK7.Tv().IsEmpty()
                && ((SelectNode)_eAK7).k().l() == 1)
            {
                return false;
            }

            return true;
        }
    }
}
