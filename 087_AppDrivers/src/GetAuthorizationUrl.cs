/*
 * Starts the OAuth 1.0 user authorization step. Execute builds an OAuthClient from the request
 * context, obtains the URL from AuthFlow.r and requires both client credentials. It then passes
 * the URL and the client's r() and W() results to lp.YN under the output names url, token and
 * secret_key declared in BuildDescription, and calls lp.dE() last. Unlike the other operations
 * here, it derives from no connector base class and opens no RequestScope.
 */
namespace App.Drivers 
{ 
	internal class GetAuthorizationUrl: IApiMethod
	{
		public	void	Execute(IRequestContext lp)
		{
			OAuthClient laccessor = new OAuthClient(lp);
			
			string s1 =  AuthFlow.r(laccessor, lp, true);
			
			// need to have the oauth_client_id and oauth_client_secret set.
			bool x = !ApiHelpers.bK(lp.dH("oauth_client_id")) && !ApiHelpers.bK(lp.dH("oauth_client_secret"));
			// x is true only when bK returns false for both oauth_client_id and
			// oauth_client_secret, so one missing value is enough to throw.
			if (!x)
				throw ErrorHelper.F("GetUserAuthorizationURL", "The OAuthClientId and OAuthClientSecret connection properties must be specified.");
			
			lp.YN("url", s1);	
			lp.YN("token", laccessor.r());
			lp.YN("secret_key", laccessor.W());
			lp.dE();	
		}
		
		public	string	BuildDescription()
		{
			DescriptionBuilder sb  = new DescriptionBuilder();
			sb.qd("<rsb:info desc='Generate user authorization url. Only available for OAUTH v1.0.'>");
			sb.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
			
			sb.qd("<input name='callbackurl' desc='For OAuth 1.0a compliance, The value you specify here will be used as the URL a user is redirected to should they approve your application&apos;s access to their account.' />");
			sb.qd("<input name='oauth_client_id' desc='The consumer key for your twitter app.'/>");
			sb.qd("<input name='oauth_client_secret' desc='The consumer secret key for your twitter app.'/>");
			sb.qd("<output name='url' desc='The URL used to be user authorization.'/>");
			sb.qd("<output name='token' desc='The request token.'/>");
			sb.qd("<output name='secret_key' desc='The request token secret.'/>");
			sb.qd("</rsb:info>");
			
			string s = sb.ToString();
			return s;
			
		}
	}
}
