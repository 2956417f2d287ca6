/*
 * Supplies the Facebook OAuth token. RV describes the inputs and outputs. dC copies the callback
 * URL, auth type and permissions into X and then calls k(context). If X then holds an AccessToken,
 * that token is returned together with the stored expiry. Otherwise the qNK operation runs with X,
 * and any failure is rethrown wrapped in qrW.
 */
using System;
using System.Linq;
using evdefen.ga;

namespace obrelio
{
    class qNF : qHN, oH
    {
		public String RV()
		{
			qcA sb = new qcA();
			sb.fl("<rsb:info                     desc='Gets the OAuthToken from Facebook.'>");
			sb.fl("<input name='AuthMode'        description='The authentication mode to use. Select App for getting authentication tokens via a Windows forms app. Select Web for getting authentication tokens via a Web app.' />");
			sb.fl("<input name='AuthType'        description='An optional parameter to pass Facebook. Set the value to rerequest to request the same permissions again if the user declined some of them.' />");
			sb.fl("<input name='Permissions'     description='A comma-separated list of permissions to request from the user. Please check the Facebook API for a list of available permissions.'/>");
			sb.fl("<input name='CallbackUrl'     description='The URL the user will be redirected to after authorizing your application. Only needed when the AuthMode is Web. Note that this must match the Site URL and App Domain you have specified in your Facebook app settings.'/>");
			sb.fl("<input name='Verifier'        description='The verifier returned from Facebook after the user has authorized your app to have access to their data. This value will be returned as a parameter to the callback URL in GetAuthURL.'/>");
			sb.fl("<output name='oauthaccesstoken'    description='The access token used for communication with Facebook.'/>");
			sb.fl("<output name='ExpiresIn'           description='The remaining lifetime on the access token. A -1 denotes that it will not expire.'/>");
			sb.fl("</rsb:info>");
			String result = sb.ToString();
			return result;
		}

		public void dC(qWW context)
		{
			// X is filled from the context before k(context) runs, so the AccessToken check below
			// sees whatever X holds after k.
			X = context.jj();
			X.SetAttr("callback_url", context.jg("CallbackUrl"));
			X.SetAttr("auth_type", context.jg("AuthType"));
			X.SetAttr("Scope", context.jg("Permissions"));

			k(context);
			if (!(qrM.lx(X.GetAttr("AccessToken"))))
			{
				// ExpiresIn is read from the persisted connection attribute rather than
				// recomputed, and jf is called only after both outputs are set.
				context.Hd("ExpiresIn", cfh.GetAttr("_persist_oauthexpiresin"));
				context.Hd("oauthaccesstoken", X.GetAttr("AccessToken"));
				context.jf();
			}
			else
			{
				try
				{
					((qWB)context).Hf(new qNK(), X);
				}
				catch (Exception e)
				{
					// Every exception, whatever its type, is wrapped in qrW, so callers need to
					// catch only that type.
					throw new qrW(e);
				}
			}
		}
	}
}
