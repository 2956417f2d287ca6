/*
 * Requests a token with the client-credentials grant. client_id and client_secret are joined as
 * "id:secret" for a Basic credential, and the form body grant_type=client_credentials is sent to
 * access_token_url. The reply goes to a RestRequest that has this object registered on it.
 * SaveToken later reads access_token and expires_in back and passes them on under the OAuth names.
 */
namespace App.Web
{
    internal class ClientCredentialsOperation : IOperation, IResultHandler
    {
        public void Execute(IOperationContext operationContext)
        {
            ConnectionProperties properties = operationContext.LU();
            HttpRequestHelper httpRequest = new HttpRequestHelper(properties);
            // The colon is the separator of the HTTP Basic scheme, so the client_id itself must
            // not contain a colon.
            httpRequest.i("Basic " + StringUtility.fJ(properties.qH("client_id") + ":" + properties.qH("client_secret")));
            httpRequest.m(operationContext.LR("access_token_url"));
            httpRequest.l("grant_type=client_credentials");
            string response = httpRequest.h();

            RestRequest request = new RestRequest(operationContext);
            request.y(this);
            request.x(response);
        }

        public string GetDescription()
        {
            string description = "";
            return description;
        }

        public void SaveToken(IOperationContext operationContext)
        {
            ConnectionProperties properties = operationContext.LP();
            operationContext.Uc("OAuthAccessToken", properties.qH("access_token"));
            operationContext.Uc("OAuthRefreshToken", properties.qH("access_token"));
            operationContext.Uc("ExpiresIn", properties.qH("expires_in"));
            operationContext.Lq();
        }
    }
}
