/*
 * Runs a GetUserInfoCommand with itself as progress sink; rows are ignored and the result text is
 * empty.
 */
namespace SalesforceConnector
{
	internal class SalesforceRequestHandler : SalesforceCommand, IOperation, IQueryProgress
	{
		public void Execute(IExecutionContext executionContext)
		{
			this.Initialize(executionContext);
			executionContext.NM(new GetUserInfoCommand(), this.requestOptions, this);
		}
		public string GetResultText()
		{
			string result = "";
			return result;
		}
		public void CollectResult(IOptionBag row)
		{
		}
	}
}
