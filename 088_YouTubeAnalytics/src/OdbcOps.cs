/*
 * Defines the two SQL commands exposed as operations: one runs a SELECT, and the other runs an
 * INSERT, UPDATE or DELETE. Each command returns an XML description of its inputs and outputs from
 * Describe. In Execute, each command passes itself, the request and the request's connection input
 * to a shared executor. The Operation subclasses add nothing and only give each command a second
 * type name.
 */
#pragma warning disable 168

namespace YouTubeAnalytics 
{
    class CommandBase {
        /// <summary>
        /// The base implementation leaves the connection untouched, and neither command here
        /// overrides it.
        /// </summary>
        public virtual void Configure(Connection connection) {
        }
    }
	
// Queries
	internal class ExecuteQueryCommand : CommandBase, ICommand {
		public string Describe() {
			// The param:* inputs and the numbered paramname#/paramvalue#/paramtype# inputs are two
			// alternative ways of passing query parameters.
			return "<rsb:info desc='Executes a SELECT query.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name='query' desc='The query to be executed.' req='true'/><input name='param:*' desc='The parameters for the Query. It is not recommended to use this style of input for Java editions.'/> \r\n<input name='paramname#'  desc='The name of the parameter.'/> \r\n<input name='paramvalue#' desc='The value of the parameter.'/> \r\n<input name='paramtype#'  desc='The type of the parameter.'/><output name='*:*' desc='The results of the query.'/></rsb:info>";
		}

        public void Execute(CommandRequest context) {
			// The connection input is passed to QueryExecutor unchecked; this command does not
			// validate it.
			QueryExecutor.ExecuteQuery(this, context, context.GetInputValue("connection"));
        }
    }

	internal class ExecuteQueryOperation : ExecuteQueryCommand {
		
	}

// UPDATES
    internal class ExecuteStatementCommand : CommandBase, ICommand {
        public string Describe() {
			// Besides the affected row count, the statement outputs any other values it returns,
			// such as an inserted Id.
			return "<rsb:info desc='Execute a statement - INSERT, UPDATE or DELETE.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name='query' desc='The statement to be executed.' req='true'/><input name='param:*' desc='The parameters for the Query. It is not recommended to use this style of input for Java editions.'/> \r\n<input name='paramname#'  desc='The name of the parameter.'/> \r\n<input name='paramvalue#' desc='The value of the parameter.'/> \r\n<input name='paramtype#'  desc='The type of the parameter.'/><output name='rows' desc='The number of rows affected by the statement.'/><output name='*' desc='The other values returned by the statement. E.g. the Id in case of an insert.'/></rsb:info>";
		}
        public void Execute(CommandRequest context) {
			// Same shape as the query command, but it is routed to
			// StatementExecutor.ExecuteUpdate.
			StatementExecutor.ExecuteUpdate(this, context, context.GetInputValue("connection"));
		}
    }

	internal class ExecuteStatementOperation : ExecuteStatementCommand {
		
	}
}
