/*
 * Builds only the authorization URL and runs no token exchange. The OAuthClient gets version and
 * authorize_url, optional scope and response_type entries are added to its map, and the string
 * returned by OAuthFlow.W is passed on under the name url.
 */
namespace App.Web
{
    internal class OAuthAuthorizeUrlOperation : IOperation
    {
        public string GetDescription()
        {
            string description = "";
            return description;
        }

        public void Execute(IOperationContext operationContext)
        {
            OAuthClient client = OAuthClient.hb(operationContext);
            client.d(operationContext.LR("version"));
            client.m(operationContext.LR("authorize_url"));
            string scope = operationContext.LR("scope");
            if (!StringUtility.oE(scope))
            {
                client.cS().h("scope", scope);
            }
            // The grant_type input is stored as response_type; values for which StringUtility.oE
            // holds are skipped, so no blank entry is added.
            string grantType = operationContext.LR("grant_type");
            if (!StringUtility.oE(grantType))
            {
                client.cS().h("response_type", grantType);
            }
            string authorizeUrl = OAuthFlow.W(client, operationContext, true);
            operationContext.Uc("url", authorizeUrl);
            operationContext.Lq();
        }
    }
}
