/*
 * Renews an access token by POSTing the current token as JSON to the
 * clients/{client_id}/access-token/renew endpoint. The request is authorized with "Client " plus
 * oauthclientsecret from the connection row p. The reply goes through a ResultWriter with this
 * object as handler. HandleResponse maps access_token, expires_at and merchant_id into outputs and
 * emits one row.
 */
using System;

namespace AdoOperations
{
    internal class RefreshTokenCommand : ConnectorCommandBase, ICommand, IResultHandler
    {

        public void Execute(CommandRequest request)
        {
            K(request);

            String myUrl = "https://connect.squareup.com/oauth2/clients/" +
                         q.af("client_id") +
                         "/access-token/renew";

            string refreshToken = q.af("refresh_token");
            // The body is built by concatenation, e.g. refresh_token abc gives
            // {"access_token":"abc"}.
            string txtPostData = "{\"access_token\":\"" + refreshToken + "\"}";

            HttpClientWrapper httpops = new HttpClientWrapper(q);
            httpops.x("Authorization", "Client " + p.af("oauthclientsecret"));
            httpops.s("application/json");
            httpops.F("application/json");
            httpops.W(txtPostData);
            string response = httpops.A(myUrl);

            ResultWriter solution = new ResultWriter(request);
            solution.A(this);
            solution.A(response, "/json");
        }

        public string GetDescription()
        {
            XmlBuilder builder = new XmlBuilder();
            builder.ab("<rsb:info                     desc='Executes a request against Hubspot.'>");
            builder.ab("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
            builder.ab("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
            builder.ab("</rsb:info>");
            return builder.ToString();
        }
        public void HandleResponse(CommandRequest request)
        {
            IDataRow jt = request.tf();
            request.YE("OAuthAccessToken", jt.af("access_token"));
            request.YE("OAuthRefreshToken", jt.af("access_token"));

            string expiresAt = jt.af("expires_at");
            DateTimeValue dt = DateTimeValue.r(expiresAt);

            DateTimeValue now = DateTimeValue.L(); // current time

            // Truncated whole seconds until expires_at, negative once it has passed; both token
            // outputs above are taken from access_token.
            long expiresIn = (long)(dt.Lp() - now.Lp()).TotalSeconds;
            request.YE("ExpiresIn", expiresIn + "");

            request.YE("MerchantId", jt.af("merchant_id"));
            request.ta();
        }
    }
}
