using System;

namespace QueryRewriting
{
    /// <summary>
    /// Merges the criteria of the sql.
    /// </summary>
    internal sealed class MergeRule : ResultRewriter
    {
        /// <summary>
        /// Give the schema and exception listener.
        /// </summary>
        /// <param name="d">The schema metadata manager.</param>
        /// <param name="_eAK8">The listener for exception.</param>
        public MergeRule(IDataSource d, ResultList<Exception> _eAK8) :
            base(ProviderKind.CI, d, _eAK8)
        {
        }

        /// <summary>
        /// Add a listener that is used to merge the criteria.
        /// </summary>
        /// <param name="_eAK9">The sql object.</param>
        /// <param name="_gAK9">The collector for exceptions. </param>
        public override void Apply(QueryNode _eAK9, QueryScope _gAK9)
        {
            // The visitor keeps the whole statement so that it can later look up column types for
            // the top-level source.
            MergeVisitor _fAK9 = new MergeVisitor(null, bvx, _eAK9);
            _fAK9.I(_eAK9, bvw, _gAK9);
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
