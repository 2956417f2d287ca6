using System;

namespace QueryRewriting
{
    /// <summary>
    /// Used to support select.
    /// </summary>
    internal sealed class SortRemovalRule : ResultRewriter
    {
        /// <summary>
        /// Give the schema and exception listener.
        /// </summary>
        /// <param name="d">The schema metadata manager.</param>
        /// <param name="_eAL7">The listener for exception.</param>
        public SortRemovalRule(IDataSource d, ResultList<Exception> _eAL7, ProviderKind _fAL7)
            : base(_fAL7, d, _eAL7)
        {
        }

        /// <summary>
        /// Add a listener that is used to deal with the sort list.
        /// </summary>
        /// <param name="_eAL8">The sql object.</param>
        /// <param name="_gAL8">The collector for exceptions. </param>
        public override void Apply(QueryNode _eAL8, QueryScope _gAL8)
        {
            SortRemovalVisitor _fAL8 = new SortRemovalVisitor(null, bvx);
            // Exceptions go to the rule's collector.
            _fAL8.I(_eAL8, bvw, _gAL8);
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
