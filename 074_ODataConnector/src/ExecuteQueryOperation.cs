/*
 * Defines the action that runs a query. GetDescription returns fixed markup naming its inputs and
 * outputs. Execute hands the operation itself, the context and the value context.TJ returns for
 * 'connection' to ConnectionRunner.m.
 */
using System.Data.Common;

namespace ODataConnector
{
    #region AdoRequestOpSystemExecuteQuery
    internal class ExecuteQueryOperation : OperationBase, IAction
    {
        public string GetDescription()
        {
            // The markup marks connection and query as required with req='true'. Parameters may be
            // given either as param:* entries or as paramname#, paramvalue# and paramtype#
            // entries.
            string description = "<rsb:info desc='Executes a SELECT query.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name='query' desc='The query to be executed.' req='true'/><input name='param:*' desc='The parameters for the Query. It is not recommended to use this style of input for Java editions.'/> \r\n" +
                "<input name='paramname#'  desc='The name of the parameter.'/> \r\n" +
                "<input name='paramvalue#' desc='The value of the parameter.'/> \r\n" +
                "<input name='paramtype#'  desc='The type of the parameter.'/><output name='*:*' desc='The results of the query.'/></rsb:info>";
            return description;
        }

        public void Execute(ActionContext context)
        {
            ConnectionRunner.m(this, context, context.TJ("connection"));
        }
    }

    /// <summary>
    /// Adds no members, so it describes itself and executes exactly like its base class.
    /// </summary>
    internal class ExecuteQueryAltOperation : ExecuteQueryOperation
    {
    }
    #endregion AdoRequestOpSystemExecuteQuery
}
