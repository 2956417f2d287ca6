/*
 * Lists the available tables. ExecuteListTables loads the connection, passes the context's FZ()
 * value and the connection to StringSplitter.W, then hands the connection to vY with a
 * TableListHandler. GetDocumentation returns a fixed rsb:info block that describes the TableName
 * output.
 */
using System.Data.SqlTypes;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace App.Records {
internal class ListTablesCommand : CommandBase, ICommand {
	public void ExecuteListTables(ExecutionContext executionContext) {
		this.LoadConnection(executionContext);
	
		StringSplitter.W(executionContext.FZ(), connection, false);	

		executionContext.vY(new TableListHandler(), connection);			
	}

	public string GetDocumentation()
	{
		InfoBuilder info = new InfoBuilder();
	
		info.eF("<rsb:info                     desc='Lists the tables available in Sugar CRM.'>");
		info.eF("<output name='TableName'      desc='Id of the returned entity.' />");
		info.eF("<output name='*'              desc='Entities may be returned with many values.' />");
		info.eF("</rsb:info>");
		string result = info.ToString();
		
		return result;
	}
}

}  // END NAMESPACE
