/*
 * Dispatches the OAuth operations to their handler by exact operation name and receives the
 * resulting rows as an IRowSink. Execute must run first, because ApplyOAuthResponse uses the
 * Context it stores.
 */
namespace App.Records {

    internal class OAuthHandler : IOperation, IRowSink {
        protected internal RequestContext Context;
        protected internal string OperationName;

        public string GetProcessingUrl() {
            string url = null;
            return url;
        }

        public void Execute(RequestContext context) {
            ParameterCollection parameters;
            IOperation handler;
            OperationName = "";
            Context = context;
            parameters = context.wu();
            parameters.kE(context.nw());
            OperationName = context.dc("Operation");
            // string.Equals is case-sensitive, so only these exact spellings match; any other name
            // throws OAuthException.
            if (OperationName.Equals("mailchimpGetOAuthAccessToken")) {
                handler = new OAuthAuthorizeHandler();
            } else {
                if (OperationName.Equals("mailchimpGetUserAuthorizationURL")) {
                    handler = new OAuthAuthorizeConnector();
                } else {
                    throw new MailChimpException("OAuthException", "Invalid operation name: [" + OperationName + "]");
                }
            }

            // The connection parameters are applied to the copied parameters. tR then runs the
            // chosen handler with those parameters and this object as the sink.
            ConnectionParameters.ApplyConnectionParameters(context, parameters);
            context.tR(handler, parameters, this);
        }

        /// <summary>
        /// Adds OAuthAccessToken and OAuthRefreshToken from oauthtoken and refresh_token, sets
        /// ExpiresIn to -1, then calls wS on the stored Context.
        /// </summary>
        public void ApplyOAuthResponse(ParameterCollection row) {
            row.Eu("OAuthAccessToken", row.kR("oauthtoken"));
            row.Eu("OAuthRefreshToken", row.kR("refresh_token"));
            row.Eu("ExpiresIn", "-1");
            Context.wS();
        }
    }
}
