using System;

namespace QueryRewriting
{
    /// <summary>
    /// Used to support select...insert into.
    /// </summary>
    internal sealed class SchemaCheckRule : ResultRewriter
    {
        /// <summary>
        /// Give the schema and exception listener.
        /// </summary>
        /// <param name="d">The schema metadata manager.</param>
        /// <param name="_eAL1">The listener for exception.</param>
        public SchemaCheckRule(IDataSource d, ResultList<Exception> _eAL1)
            : base(ProviderKind.CZ, d, _eAL1)
        {
        }

        /// <summary>
        /// Add a listener that is used to rewrite the statement.
        /// </summary>
        /// <param name="_eAL2">The sql object.</param>
        /// <param name="_gAL2">The collector for exceptions. </param>
        public override void Apply(QueryNode _eAL2, QueryScope _gAL2)
        {
            try
            {
                TypeCoercionRewriter _fAL2 = new TypeCoercionRewriter();
                // The statement is wrapped before it is visited.
                _fAL2.VisitStatement(new ICommandText(_eAL2));
            }
            catch (Exception _hAL2)
            {
                // Failures are collected instead of thrown, so the remaining rules still run.
                bvx.Add(_hAL2);
            }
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
