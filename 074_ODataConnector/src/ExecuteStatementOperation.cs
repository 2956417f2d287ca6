/*
 * Defines the action for statements, built like the query action. It differs in its markup and in
 * Execute passing the operation, the context and the 'connection' value to StatementRunner.F
 * instead of ConnectionRunner.m.
 */
using System.Data.Common;

namespace ODataConnector
{
    #region AdoRequestOpSysExecStmt
    internal class ExecuteStatementOperation : OperationBase, IAction
    {
        public string GetDescription()
        {
            // Unlike the query action's markup, the outputs declared here are a rows count and any
            // further values the statement returns.
            string description = "<rsb:info desc='Execute a statement - INSERT, UPDATE or DELETE.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name='query' desc='The statement to be executed.' req='true'/><input name='param:*' desc='The parameters for the Query. It is not recommended to use this style of input for Java editions.'/> \r\n" +
                "<input name='paramname#'  desc='The name of the parameter.'/> \r\n" +
                "<input name='paramvalue#' desc='The value of the parameter.'/> \r\n" +
                "<input name='paramtype#'  desc='The type of the parameter.'/>" +
                "<output name='rows' desc='The number of rows affected by the statement.'/><output name='*' desc='The other values returned by the statement. E.g. the Id in case of an insert.'/></rsb:info>";
            return description;
        }

        public void Execute(ActionContext context)
        {
            StatementRunner.F(this, context, context.TJ("connection"));
        }
    }

    /// <summary>
    /// Adds no members, so it behaves exactly as its base class.
    /// </summary>
    internal class ExecuteStatementAltOperation : ExecuteStatementOperation
    {
    }
    #endregion AdoRequestOpSysExecStmt
}
