/*
 * Defines the query and statement operations; each returns a description of its inputs and outputs
 * from CJ and hands the actual work, with the "connection" input, to Ln.V or FQ.H. QueryScanOp and
 * UpdateScanOp only inherit, so they run exactly as SelectOp and ExecuteOp.
 */
using System.Data.Common;
using System.Data.Odbc;

namespace djo160V
{
	internal class SelectOp : BaseOp, My {
		public string CJ() {
			// Per this description, parameters come either as param:* pairs or as numbered
			// paramname#, paramvalue# and paramtype# triples.
			string info = "<rsb:info desc='Executes a SELECT query.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name='query' desc='The query to be executed.' req='true'/><input name='param:*' desc='The parameters for the Query. It is not recommended to use this style of input for Java editions.'/> \r\n<input name='paramname#'  desc='The name of the parameter.'/> \r\n<input name='paramvalue#' desc='The value of the parameter.'/> \r\n<input name='paramtype#'  desc='The type of the parameter.'/><output name='*:*' desc='The results of the query.'/></rsb:info>";
			return info;
		}

		public void Ug(jij input) {
			// Passes itself, the input and the connection string; producing the result rows is
			// left to Ln.V.
			Ln.V(this,input,input.np("connection"));
		}
	}

	internal class QueryScanOp:SelectOp {}
	
	internal class ExecuteOp : BaseOp, My {

		public string CJ() {
			// Per the description, the output holds the affected row count plus any other values
			// the statement returns.
			string info = "<rsb:info desc='Execute a statement - INSERT, UPDATE or DELETE.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name='query' desc='The statement to be executed.' req='true'/><input name='param:*' desc='The parameters for the Query. It is not recommended to use this style of input for Java editions.'/> \r\n<input name='paramname#'  desc='The name of the parameter.'/> \r\n<input name='paramvalue#' desc='The value of the parameter.'/> \r\n<input name='paramtype#'  desc='The type of the parameter.'/><output name='rows' desc='The number of rows affected by the statement.'/><output name='*' desc='The other values returned by the statement. E.g. the Id in case of an insert.'/></rsb:info>";
			return info;
		}

		public void Ug(jij input) {
			FQ.H(this,input,input.np("connection"));
    	}
	}

	internal class UpdateScanOp : ExecuteOp {}	
}
