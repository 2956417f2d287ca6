/*
 * Validates inputs and runs a SOAP 'upsert' on the named object. objectname is required, and
 * externalidcolumn is required unless a non-empty soapbody is given. A failed check throws
 * SalesforceJobException before requestContext is set.
 */
namespace SalesforceConnector
{
	internal class UpsertOperation : SalesforceSoapClient, IOperation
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
				throw new SalesforceJobException("The 'objectname' input attribute must be specified.");
			}
			flag = (!SafeStringUtil.IsNullOrEmpty(executionContext.GetInput("soapbody")) || !SafeStringUtil.IsNullOrEmpty(executionContext.GetInput("externalidcolumn")));
			if (!flag)
			{
				throw new SalesforceJobException("The 'externalidcolumn' input attribute must be specified.");
			}
			this.requestContext = executionContext;
			base.RunOperation(executionContext, "upsert", executionContext.GetInput("objectname"));
		}
	}
}
