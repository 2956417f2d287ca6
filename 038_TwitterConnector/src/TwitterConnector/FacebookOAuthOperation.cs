/*
 * Returns an OAuth access token. When the request already carries a token, it is echoed back with
 * its secret key as one output row. Otherwise, the authtoken and authkey inputs are moved into
 * token and secret_key, and AuthenticateProcedure runs with this object as the receiver.
 * CollectResponse stores each row handed back into Results, and Execute then copies every stored
 * row into a new output row.
 */
namespace TwitterConnector 
{ 
using System;

internal class FacebookOAuthOperation : ConnectorOperation, CommandBase, IFileOperation
{
	public void Execute(OperationContext callInfo)
	{
		Context = callInfo;

		Request = callInfo.Br();
		StringUtil.Hg(callInfo.BP(), Request, false);
		ConnectionConfigurator.ConfigureConnection(callInfo, Request);

		// StringUtil.Pl returning false for token takes the direct branch, which adds nothing to
		// Results, so the loop below emits no further rows.
		bool retry = !StringUtil.Pl(Request.BH("token"));
		if (retry)
		{
			callInfo.AI("secret_key", Request.BH("secret_key"));
			callInfo.AI("access_token", Request.BH("token"));
			callInfo.Bo();
		}
		else
		{			
			try
			{
				//Get the access token
				Request.Az("token", Request.BH("authtoken"));
				Request.Az("secret_key", Request.BH("authkey"));
				callInfo.IA(new AuthenticateProcedure(), Request, this);
			}
			catch (System.Exception ex)
			{
				// Any failure during authentication reaches the caller wrapped in a
				// ProtocolVersionException.
				throw new ProtocolVersionException(ex);
			}
		}
		
		for (int res = 0; res < Results.v(); res++)
		{
			ResponseEntry rRow = (ResponseEntry)Results.K(res);
			// Each collected row's values are copied into a fresh row taken from Context before
			// Context.Bo() is called for it.
			ResponseEntry row = ((RecordAdapter)Context.BJ()).E();
			row.b(rRow.E());
			Context.Bo();
		}
	}

	public string GetDescription()
	{
		StringBuilderList retVal = new StringBuilderList();
		retVal.Cn("<rsb:info                     desc='Gets the OAuth token from Facebook.'>");
		retVal.Cn("<input name='AuthMode'        description='The type of authentication mode to use. Use App for getting authentication tokens via a Windows forms app. Use Web for getting authentication tokens via a Web app.' />");
		retVal.Cn("<input name='AuthToken'       description='The auth token returned by GetOAuthAuthorizationUrl. Only required for the Web auth mode.'/>");
		retVal.Cn("<input name='AuthKey'         description='The AuthKey parameter returned by GetOAuthAuthorizationUrl. Only required for the Web auth mode.'/>");
		retVal.Cn("<input name='Scope'           description='A comma-separated list of permissions to request from the user. Please check the Facebook API for a list of available permissions.'/>");
		retVal.Cn("<input name='Callback_URL'    description='The URL the user will be redirected to after authorizing your application. Only needed when the auth mode is Web. Note that this must match the site URL and app domain you have specified in your Facebook app settings.'/>");
		retVal.Cn("<input name='Verifier'        description='The verifier returned from Facebook after the user has authorized your app to have access to their data. This value will be returned as a parameter to the to the callback URL in GetAuthURL.'/>");
		retVal.Cn("<output name='Token'          description='The access token used for communication with Facebook.'/>");
		retVal.Cn("<output name='Expires'        description='The remaining lifetime on the access token. A -1 denotes that it will not expire.'/>");
		retVal.Cn("</rsb:info>");

		return retVal.ToString();
	}

	public void CollectResponse(IInfoRow nrwRowWriterWrapper)
	{
		ResponseEntry row = ((RecordAdapter) nrwRowWriterWrapper).E();
		Results.Add(row);
	}
}
}
