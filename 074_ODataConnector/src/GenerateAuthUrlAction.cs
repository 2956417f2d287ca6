/*
 * Produces a user authorization URL. Execute creates an OAuthClient from the context and stores
 * BuildAuthUrl's result under "url". BuildAuthUrl first adds the optional scope and grant_type
 * values to the client's parameter list, then lets OAuthHelper.u assemble the URL. The parameters
 * must be set before that call to be included.
 */
using System.Linq;
using System.Web;

namespace ODataConnector
{
    class GenerateAuthUrlAction : IAction
    {
        public string GetDescription()
        {
            // The description lists client_id as the only required input and gives grant_type the
            // values code or token, with code as the default.
            DescriptionBuilder sb = new DescriptionBuilder();
            sb.gL("<rsb:info desc='Generate user authorization url.'>");
            sb.gL("<input name='Scope' desc='The specific permissions request from the user.'/>");
            sb.gL("<input name='client_id' required='true' desc='The client id.'/>");
            sb.gL("<input name='callback_url' desc='The callback URL.'/>");
            sb.gL("<input name='grant_type' values='code,token' default='code' desc='Authorization grant type. Only available for OAUTH v2.0.'/>");
            sb.gL("<output name='url' desc='The URL used to be user authorization.'/>");
            sb.gL("</rsb:info>");
            return sb.ToString();
        }

        public void Execute(ActionContext context)
        {
            OAuthClient oAuth = OAuthClient.qh(context);
            context.ML("url", BuildAuthUrl(oAuth, context));
            context.Tg();
        }

        public static string BuildAuthUrl(OAuthClient oauthHandler_, ActionContext context)
        {
            //Authorization
            if (!PayloadUtil.IB(context.TJ("scope")))
            {
                oauthHandler_.Vw().Y("scope", context.TJ("scope"));
            }

            // grant_type is added under the name response_type, the parameter that selects the
            // flow in an OAuth 2.0 authorization request. When IB is true for the input, nothing
            // is added.
            if (!PayloadUtil.IB(context.TJ("grant_type")))
            {
                oauthHandler_.Vw().Y("response_type", context.TJ("grant_type"));
            }

            string userAuthURL = OAuthHelper.u(oauthHandler_, context, true);
            return userAuthURL;
        }
    }
}
