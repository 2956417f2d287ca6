/*
 * Runs a StatementValidator over each node it is applied to, for the Statement kind, collecting
 * any validation exception in Errors instead of throwing.
 */
using System;
using System.Data.Common;

namespace QueryRewriting
{
    internal sealed class StatementExecutor : ResultRewriter
    {
        public StatementExecutor(IDataSource source, ResultList<System.Exception> errors) : base(ProviderKind.Statement, source, errors)
        {
        }

        public override void Apply(QueryNode node, QueryScope scope)
        {
            try
            {
                // Nothing in the node is changed; the only outcome is an error added when
                // validation throws.
                new StatementValidator().VisitStatement(new ICommandText(node));
            }
            catch (System.Exception ex)
            {
                this.Errors.Add(ex);
            }
        }

        protected internal override bool CanHandle(QueryNode node)
        {
            bool result = ResultRewriter.IsSupported(node);
            return result;
        }
    }
}
