using System;

namespace QueryRewriting
{
    /// <summary>
    /// Used to rewrite count(distinct ...).
    /// </summary>
    internal sealed class CountDistinctRule : ResultRewriter
    {
        /// <summary>
        /// Give the schema and exception listener.
        /// </summary>
        /// <param name="d">The schema metadata manager.</param>
        /// <param name="_eAM2">The listener for exception.</param>
        public CountDistinctRule(IDataSource d, ResultList<Exception> _eAM2)
            : base(ProviderKind.BE, d, _eAM2)
        {
        }

        /// <summary>
        /// Add a listener that is used to deal with expression.
        /// </summary>
        /// <param name="_eAM3">The sql object.</param>
        /// <param name="_gAM3">The collector for exceptions. </param>
        public override void Apply(QueryNode _eAM3, QueryScope _gAM3)
        {
            CountDistinctVisitor _fAM3 = new CountDistinctVisitor(null, bvx);
            // The cast assumes the base check has already accepted a column-set node.
            _fAM3.I((ColumnSetNode)_eAM3, bvw, _gAM3);
        }

        /// <summary>
        /// Whether the sql can be parsed.
        /// </summary>
        /// <param name="d">The sql object.</param>
        /// <returns>Return true, if successfully, else false.</returns>
        protected internal override bool IsApplicable(QueryNode d)
        {
            // The rule applies only when the shared base check accepts the statement.
            return ResultRewriter.S(d);
        }
    }
}
