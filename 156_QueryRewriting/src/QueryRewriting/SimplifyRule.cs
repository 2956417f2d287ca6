using System;

namespace QueryRewriting
{
    /// <summary>
    /// Used to simplify the select list.
    /// </summary>
    internal sealed class SimplifyRule : ResultRewriter
    {
        /// <summary>
        /// Give the schema and exception listener.
        /// </summary>
        /// <param name="d">The schema metadata manager.</param>
        /// <param name="_eAL3">The listener for exception.</param>
        public SimplifyRule(IDataSource d, ResultList<Exception> _eAL3)
            : base(ProviderKind.Bi, d, _eAL3)
        {
        }

        /// <summary>
        /// Add a listener that is used to simplify the select list.
        /// </summary>
        /// <param name="_eAL4">The sql object.</param>
        /// <param name="_gAL4">The collector for exceptions. </param>
        public override void Apply(QueryNode _eAL4, QueryScope _gAL4)
        {
            ExpressionVisitor _fAL4 = new ExpressionSimplifier(null, bvx);
            // The cast assumes the base check has already accepted a column-set node.
            _fAL4.I((ColumnSetNode)_eAL4, bvw, _gAL4);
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
