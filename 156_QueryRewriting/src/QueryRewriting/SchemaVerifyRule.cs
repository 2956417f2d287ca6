using System;

namespace QueryRewriting
{
    /// <summary>
    /// Used to support select...update.
    /// </summary>
    internal sealed class SchemaVerifyRule : ResultRewriter
    {
        /// <summary>
        /// Give the schema and exception listener.
        /// </summary>
        /// <param name="d">The schema metadata manager.</param>
        /// <param name="_eAL9">The listener for exception.</param>
        public SchemaVerifyRule(IDataSource d, ResultList<Exception> _eAL9)
            : base(ProviderKind.Bl, d, _eAL9)
        {
        }

        /// <summary>
        /// Whether the sql can be parsed.
        /// </summary>
        /// <param name="d">The sql object.</param>
        /// <returns>Return true, if successfully, else false.</returns>
        protected internal override bool IsApplicable(QueryNode d)
        {
            return ResultRewriter.S(d);
        }

        /// <summary>
        /// Rewrite the statement.
        /// </summary>
        /// <param name="_eAM0">The sql object.</param>
        /// <param name="_gAM0">The collector for exceptions. </param>
        public override void Apply(QueryNode _eAM0, QueryScope _gAM0)
        {
            try
            {
                DuplicateExpressionRewriter _fAM0 = new DuplicateExpressionRewriter();
                // The statement is wrapped before it is visited.
                _fAM0.VisitStatement(new ICommandText(_eAM0));
            }
            catch (Exception _hAM0)
            {
                // Failures are collected so that the remaining rules still run.
                bvx.Add(_hAM0);
            }
        }
    }
}
