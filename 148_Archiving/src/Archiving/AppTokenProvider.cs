/*
 * Gets a login result from two JSON POSTs that share one request settings object. Authenticate
 * first calls RequestAccessToken, which sends a client_credentials grant to tokenUrl with Basic
 * client credentials and reads /json/access_token. It then calls Login, which sends that token as
 * a bearer authorization to ssoUrl along with the user, password, app id and subdomain, and
 * returns the trimmed /json/data value. CreateRequestSettings prepares the shared object: it masks
 * token fields and sets the JSON paths where error messages and codes are found.
 */
namespace Archiving
{
    internal class AppTokenProvider : AuthProvider {
        private readonly string ssoUrl;
        private readonly string tokenUrl;
        private readonly string user;
        private readonly string password;
        private readonly string subdomain;
        private readonly string appId;
        private readonly string clientId;
        private readonly string secret;
        private readonly EvdeFenConnection ctx;

        public string Authenticate(IConnectionContext ignore)
        {
            ResponseSettings builder = this.CreateRequestSettings();
            // Arguments are evaluated left to right, so RequestAccessToken runs first and sets its
            // URL and headers on builder. Login then overwrites URL, content type, accept and
            // authorization on the same object before its own POST.
            string result = this.Login(builder, this.RequestAccessToken(builder));

            return result;
        }

        private ResponseSettings CreateRequestSettings()
        {
            ResponseSettings builder = ConnectionFactory3.CreateConnection(ctx);

            // Both POSTs use these settings, so access_token and refresh_token are masked in the
            // token response as well as in the login response.
            builder.GetMaskedResponseFields().AddRange(StringUtil.ToList(new string[] { "access_token", "refresh_token" }));
            builder.SetMaskSensitiveData(true);
            builder.SetMaskResponseData(true);
            
            KeyedStore<string, string[]> connectionPropertyCollection = new KeyedStore<string, string[]>();

            // Two candidate paths each for message and code, so errors shaped either as top-level
            // message/statusCode or nested under status can be read.
            connectionPropertyCollection.Put("errormessagepath", new string[] { "/json/message", "/json/status/message" });
            connectionPropertyCollection.Put("errorcodepath", new string[] { "/json/statusCode", "/json/status/code" });

            builder.SetErrorPaths(connectionPropertyCollection);

            return builder;
        }

        private string Login(ResponseSettings builder, string token)
        {
            builder.SetUrl(this.ssoUrl);
            builder.SetContentType("application/json");

            builder.SetAccept("application/json");
           
            // The header value is the literal prefix bearer: followed directly by the token
            // returned by RequestAccessToken.
            builder.SetAuthorization("bearer:" + token);

            HttpRequestHandler httpRecord = new HttpRequestHandler(builder);

            try {
                var request = new XPathJsonBuilder();

                request.SetPrettyPrint (false);
                request.AddXPath("/json/username_or_email", this.user, JsonValueTypes<JsonValueType>.StringValue);
                request.AddXPath("/json/password", this.password, JsonValueTypes<JsonValueType>.StringValue);
                request.AddXPath("/json/app_id", this.appId, JsonValueTypes<JsonValueType>.StringValue);
                request.AddXPath("/json/subdomain", this.subdomain, JsonValueTypes<JsonValueType>.StringValue);

                // The body is the compact JSON object built above, with all four values written as
                // JSON strings.
                httpRecord.SetRequestBodyText(request.ToString());

                string responseBody = new HttpCaller().Post(httpRecord);

                JsonParserAdapter reader = new JsonParserAdapter();

                reader.SetEnabled(true);
                reader.SetValue(responseBody);
                reader.ResetState();

                reader.SetCurrentTag("/json/data");

                return StringUtil.TrimValue(reader.GetErrorText(), true);
            } finally {
                // ResetState runs in finally, so the handler is reset even when the POST or the
                // JSON read throws.
                httpRecord.ResetState();
            }
        }

        private string RequestAccessToken(ResponseSettings ignored)
        {
            // For example, clientId abc and secret xyz produce Basic followed by the Base64
            // encoding of abc:xyz.
            ignored.SetAuthorization("Basic " + StringUtil.Base64Encode(this.clientId + ":" + secret));
            ignored.SetContentType("application/json");
            ignored.SetAccept("application/json");

            ignored.SetUrl(tokenUrl);

            HttpRequestHandler httpRecord = new HttpRequestHandler(ignored);

            try {
                // The grant body is fixed; the client identity travels only in the Basic header
                // set above.
                httpRecord.SetRequestBodyText ("{\"grant_type\":\"client_credentials\"}");

                string responseBody = new HttpCaller().Post(httpRecord);

                JsonParserAdapter reader = new JsonParserAdapter();

                reader.SetEnabled(true);
                reader.SetValue (responseBody);
                reader.ResetState();

                reader.SetCurrentTag("/json/access_token");

                return StringUtil.TrimValue(reader.GetErrorText(), true);
            } finally {
                httpRecord.ResetState();
            }
        }
    }
}
