/*
 * Exposes an operation that reads the connectionid input from the action context and closes that
 * id's pooled HTTP connections through HttpConnectionPool.
 */
using SapConnector;

namespace SapConnector{
	class CloseConnectionCommand : IOperation{
		public string GetDescription(){
			string retVal = "<rsb:info desc='Close the alive http connections.'><input name='connectionid' desc='The connection id.' required='true' /></rsb:info>";

			return retVal;
		}

		public void Execute(ActionContext session){
			string id = session.GetInput("connectionid");
			HttpConnectionPool.Close(id);
		}
	}
}
