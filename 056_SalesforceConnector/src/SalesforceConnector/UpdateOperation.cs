/*
 * Validates inputs and runs a SOAP 'update' on the object named by objectname. objectname must be
 * non-empty, and at least one id or soapbody input must exist; otherwise a QueryException-category
 * error is thrown before requestContext is set.
 */
namespace SalesforceConnector
{
	internal class UpdateOperation : SalesforceSoapClient, IOperation
	{
		public string GetOperationName()
		{
			string k = null;
			return k;
		}
		public void Execute(IExecutionContext executionContext)
		{
			bool flag = !SafeStringUtil.IsNullOrEmpty(executionContext.GetInput("objectname"));
			if (!flag)
			{
				throw ErrorMessages.CreateException("QueryException", "The 'objectname' input attribute must be specified.", new object[0]);
			}
			flag = (executionContext.CountInputs("id") >= 1 || executionContext.CountInputs("soapbody") >= 1);
			if (!flag)
			{
				throw ErrorMessages.CreateException("QueryException", "The 'id' input attribute must be specified.", new object[0]);
			}
			this.requestContext = executionContext;
			base.RunOperation(executionContext, "update", executionContext.GetInput("objectname"));
		}
	}
}
