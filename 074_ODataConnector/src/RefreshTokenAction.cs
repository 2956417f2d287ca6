/*
 * Renews the Office365 access token. It prepares an OAuthClient like the authorization action, but
 * switches it to "refresh" with grant_type refresh_token and passes in the oauthrefreshtoken
 * value. It then calls OAuthHelper.H and writes the returned access token, expires_in and
 * refresh_token back to the context.
 */
using System.Web;

namespace ODataConnector
{
    class RefreshTokenAction : IAction
    {
        #region IAction

        public void Execute(ActionContext context)
        {
            OAuthClient oauthHandler = OAuthClient.qh(context);
            oauthHandler.qv("Office365 Authorization Successful!");
            oauthHandler.qn("Office365 Authorization Failed!");
            // The grant type is set to "refresh_token", and the stored refresh token is passed in
            // before the request is made.
            oauthHandler.i("refresh");
            oauthHandler.Vw().Y("grant_type", "refresh_token");
            oauthHandler.qF(context.TJ("oauthrefreshtoken"));
            NameList Properties_ = new NameList();
            // The Graph resource property matches the one sent during authorization, so both
            // requests carry the same resource value.
            Properties_.Y("resource", "https://graph.microsoft.com/");
            oauthHandler.qc(Properties_);

            // AuthMode is not read here, so the flag is fixed at 0 even for a connection that was
            // authorized with mode 1.
            OAuthHelper.H(oauthHandler, context, true, 0);

            context.ML("OAuthAccessToken", oauthHandler.z());
            string expiresIn = oauthHandler.Vw().r("expires_in").ToString();
            context.ML("ExpiresIn", expiresIn);
            context.ML("OAuthRefreshToken", oauthHandler.Vw().r("refresh_token").ToString());

            context.Tg();
        }

        public string GetDescription()
        {
            DescriptionBuilder sb = new DescriptionBuilder();
            // The description gives wildcard inputs and outputs, so no particular parameter names
            // are advertised for this action.
            sb.gL("<rsb:info                     desc='Executes a request against Hubspot.'>");
            sb.gL("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
            sb.gL("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
            sb.gL("</rsb:info>");
            return sb.ToString();
        }
        #endregion
    }
}
