/*
 * Statement operation for INSERT, UPDATE or DELETE. One method returns XML metadata naming its
 * inputs and the rows-affected output, and the other passes this instance, the request and its
 * "connection" input to StatementRunner.Run.
 */
using System;

namespace App.Identity {
  internal class UpdateOperation : OperationBase, IOperation {

    public String GetUpdateDescription() {
      String description = "<rsb:info desc='Execute a statement - INSERT, UPDATE or DELETE.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name='query' desc='The statement to be executed.' req='true'/><input name='param:*' desc='The parameters for the Query. It is not recommended to use this style of input for Java editions.'/> \r\n<input name='paramname#'  desc='The name of the parameter.'/> \r\n<input name='paramvalue#' desc='The value of the parameter.'/> \r\n<input name='paramtype#'  desc='The type of the parameter.'/><output name='rows' desc='The number of rows affected by the statement.'/><output name='*' desc='The other values returned by the statement. E.g. the Id in case of an insert.'/></rsb:info>"; return description;
    }

    public void ExecuteUpdate(RequestContext context) {
      // The runner receives the whole context, so the query and parameter inputs declared in the
      // metadata can still be reached through it.
      StatementRunner.Run(this, context, context.GetInput("connection"));
    }
  }

}
