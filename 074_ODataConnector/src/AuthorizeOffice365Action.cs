/*
 * Runs the Office365 OAuth authorization as an action. It prepares an OAuthClient from the context
 * with success and failure messages and a "resource" property for Microsoft Graph, then hands it
 * to OAuthHelper.H. Afterwards it writes the access token, expires_in and refresh_token back to
 * the context.
 */
using System.Web;

namespace ODataConnector
{
    class AuthorizeOffice365Action : IAction, INextPageHandler
    {
        #region INextPageHandler

        public void FetchNextPage(ActionContext context)
        {

        }

        public string GetDescription()
        {
            return "";
        }
        #endregion

        #region IAction

        public void Execute(ActionContext context)
        {
            OAuthClient oauthHandler = OAuthClient.qh(context);
            oauthHandler.qv("Office365 Authorization Successful!");
            oauthHandler.qn("Office365 Authorization Failed!");

            string authMode = context.TJ("AuthMode");
            NameList Properties_ = new NameList();

            Properties_.Y("resource", "https://graph.microsoft.com/");
            oauthHandler.qc(Properties_);

            // Flag 1 is chosen only when PayloadUtil.IB is false for AuthMode and z matches it
            // against "APP". Any other value, including no AuthMode at all, uses 0.
            if(!PayloadUtil.IB(authMode) && PayloadUtil.z(authMode, "APP"))
            {
                OAuthHelper.H(oauthHandler, context, true, 1);
            }else
            {
                OAuthHelper.H(oauthHandler, context, true, 0);
            }

            context.ML("OAuthAccessToken", oauthHandler.z());
            string expiresIn = oauthHandler.Vw().r("expires_in").ToString();
            context.ML("ExpiresIn", expiresIn);
            context.ML("OAuthRefreshToken", oauthHandler.Vw().r("refresh_token").ToString());

            context.Tg();
        }
        #endregion
    }
}
