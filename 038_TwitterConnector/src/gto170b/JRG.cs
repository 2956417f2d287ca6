/*
 * Runs the Twitter sign-in flow and returns the resulting token pair as one row. Ou checks the
 * client id, the client secret and the auth mode, and sets success and failure messages on a Jfd.
 * It then configures that Jfd for one of three paths and passes it to Jvm.J. The token and secret
 * are read back from the same Jfd and written as access_token and secret_key.
 */
using System;
using System.Runtime;

namespace gto170b
{
	internal class JRG : Ry
	{
		public string sc()
		{
			Jih info = new Jih();
			info.cq("<rsb:info desc='Authenticate to Twitter service. Gets the XAuth Token and Secret key associated with the User and Password provided.'>");
			info.cq(JRt.e);
			info.cq(JRt.T);
			info.cq("<input name='callbackurl' desc='The url Twitter should return to after going through the authorization prompt'/>");
			info.cq("<input name='verifier' desc='The verifier code. Only available for OAUTH v1.0.'/>");
			info.cq("<input name='authtoken' desc='The request token. Only available for OAUTH v1.0.'/>");
			info.cq("<input name='secret_key' desc='The request token secret. Only available for OAUTH v1.0.'/>");
			info.cq("<input name='oauth_client_id' desc='The consumer key for your twitter app.'/>");
			info.cq("<input name='oauth_client_secret' desc='The consumer secret key for your twitter app.'/>");
			info.cq("<input name='authmode' desc='Enter either APP or WEB. The mode to get auth request. If you choose the App mode, you do not need specify the verifier, token, secret_key both. It will launch your browser and auth your account. Only available for OAUTH v1.0.' def='APP'/>");
			info.cq("<input name='use_app_only_authentication' desc='Boolean indicating if you retrieving a token for an Application Only Login.' default='false'/>");
			info.cq(JRt.deu);
			info.cq(JRt.w);
			info.cq("</rsb:info>");
			string result = info.ToString();
			return result;
		}

		public void Ou(JJE context)
		{
			JPR tokenParams;
			Jfd oauth = new Jfd(context);
			if (vR.hT(context.AH("oauth_client_id")) || vR.hT(context.AH("oauth_client_secret")))
			{
				throw Jfa.d("Auth", "The OAuthClientId and OAuthClientSecret connection properties must be specified.", new object[0]);
			}
			// A missing authmode counts as Web. The value is upper-cased, so 'app' becomes APP,
			// and any value other than APP or WEB is rejected, even when app-only authentication
			// will be used.
			string authMode = vR.TP(context.AH("authmode"), "Web").ToUpper();
			if (!authMode.Equals("APP") && !authMode.Equals("WEB"))
			{
				throw Jfa.d("Auth", "Invalid AuthMode. Set AuthMode to 'Web' or 'App'.", new object[0]);
			}
			oauth.X("Twitter Authorization Successful!");
			oauth.a("Twitter Authorization Failed!");
			// App-only authentication is tested before authmode, so it overrides it. This path
			// switches the Jfd to version 2.0 against the oauth2/token endpoint with grant_type
			// client_credentials.
			if (vR.Tf(context.AH("use_app_only_authentication"), false))
			{
				oauth.h("2.0");
				oauth.k("https://api.twitter.com/oauth2/token");
				tokenParams = oauth.IJ();
				tokenParams.y("grant_type", "client_credentials");
				oauth.W(tokenParams);
				oauth.b("client");
				Jvm.J(oauth, context, true, 0);
			}
			else if (!authMode.Equals("APP"))
			{
				// Throws only when authtoken, user and password are all empty, so any one of them
				// is enough for the Web path to continue.
				if (vR.hT(context.AH("authtoken")) && vR.hT(context.AH("user")) && vR.hT(context.AH("password")))
				{
					throw Jfa.d("Auth", "Either user/password or oauth access token/secret must be specified.", new object[0]);
				}
				oauth.C(context.AH("authtoken"));
				Jvm.J(oauth, context, true, 0);
			}
			else
			{
				// App mode passes the callback url when one is given and an empty string
				// otherwise, and calls Jvm.J with 1 instead of 0.
				if (!vR.hT(context.AH("callbackurl")))
				{
					oauth.S(context.AH("callbackurl"));
				}
				else
				{
					oauth.S("");
				}
				Jvm.J(oauth, context, true, 1);
			}
			// Only when the Jfd reports client_credentials does the token pass through vR.hk
			// before it is written.
			if (!oauth.Id().Equals("client_credentials"))
			{
				context.KF("access_token", oauth.Io());
			}
			else
			{
				context.KF("access_token", vR.hk(oauth.Io()));
			}
			context.KF("secret_key", oauth.Ie());
			context.Ig();
		}
	}
}
