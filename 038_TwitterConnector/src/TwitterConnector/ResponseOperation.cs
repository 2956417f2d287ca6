/*
 * Prepares request state without the OperationName check, then passes Request with a
 * ConnectionCloseCommand to nCallInfo.Aw.
 */
namespace TwitterConnector 
{ 
internal class ResponseOperation:ConnectorOperation, CommandBase 
{
	public void Execute(OperationContext nCallInfo)
	{
		 	InitializeRequest(nCallInfo, false);
			nCallInfo.Aw(new ConnectionCloseCommand(), Request);
	}

	public string GetDescription()
	{
		string retVal = "";
		
		return retVal;
	}
}
}
