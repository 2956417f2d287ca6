namespace App.Web
{	
	internal class OAuthOperationDispatcher : PayPalServiceBase, IOperation
	{
		/// <summary>
		/// Runs the OAuth operation named by the operationName input.
		/// </summary>
		public void Execute(IOperationContext operationContext)
		{
			Initialize(operationContext);
			
			string operationName = operationContext.LR("operationName");
			
			if(StringUtility.b(operationName, "GetOAuthAccessToken"))
			{
				operationContext.Uq(new OAuthAuthorizeOperation(), connectionParams);
			}
			else if(StringUtility.b(operationName, "GetOAuthAuthorizationURL"))
			{
				operationContext.Uq(new OAuthAuthorizeUrlOperation(), connectionParams);
			}
			else if(StringUtility.b(operationName, "RefreshOAuthAccessToken"))
			{
				operationContext.Uq(new ClientCredentialsOperation(), connectionParams);
			}
		}
		/// <summary>
		/// Returns just the description of this script
		/// </summary>
		public string GetDescription()
		{
			string result = "";
			return result;
		}
	}
}
