using System;

namespace QueryRewriting
{
    /// <summary>
    /// Used to support insert.
    /// </summary>
    internal sealed class GenericVisitRule : ResultRewriter
    {
        /// <summary>
        /// Give the schema and exception listener.
        /// </summary>
        /// <param name="d">The schema metadata manager.</param>
        /// <param name="_eAL5">The listener for exception.</param>
        public GenericVisitRule(IDataSource d, ResultList<Exception> _eAL5)
            : base(ProviderKind.CD, d, _eAL5)
        {
        }

        /// <summary>
        /// Add a listener that is used to deal with expression.
        /// </summary>
        /// <param name="_eAL6">The sql object.</param>
        /// <param name="_gAL6">The collector for exceptions. </param>
        public override void Apply(QueryNode _eAL6, QueryScope _gAL6)
        {
            AggregateRewriter2 _fAL6 = new AggregateRewriter2(null, bvx);
            // The cast assumes the base check has already accepted a column-set node.
            _fAL6.I((ColumnSetNode)_eAL6, bvw, _gAL6);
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
