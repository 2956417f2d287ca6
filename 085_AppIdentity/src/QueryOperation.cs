/*
 * Query operation with two methods: one returns XML metadata describing a SELECT call's inputs and
 * outputs, and the other hands the request to OperationRunner.RunQuery together with this instance
 * and the request's connection input.
 */
using System;

namespace App.Identity {
  internal class QueryOperation : OperationBase, IOperation {
    public String GetQueryDescription() {
      String description = "<rsb:info desc='Executes a SELECT query.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name='query' desc='The query to be executed.' req='true'/><input name='param:*' desc='The parameters for the Query. It is not recommended to use this style of input for Java editions.'/> \r\n<input name='paramname#'  desc='The name of the parameter.'/> \r\n<input name='paramvalue#' desc='The value of the parameter.'/> \r\n<input name='paramtype#'  desc='The type of the parameter.'/><output name='*:*' desc='The results of the query.'/></rsb:info>"; return description;
    }

    public void ExecuteQuery(RequestContext context) {
      // The connection string comes from the "connection" input named in the metadata above; the
      // whole context also goes along to the runner.
      OperationRunner.RunQuery(this, context, context.GetInput("connection"));
    }
  }

}
