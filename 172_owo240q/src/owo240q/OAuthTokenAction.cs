/*
 * Runs an OAuth token request. FA gets an RcL client into the oauth field, copies a non-empty
 * scope into its extra parameters, reads AuthMode and lets Configure adjust the client before
 * calling RcT.Y. An fL goes to HandleError, which builds a message from the provider's error
 * response. StoreResult then writes the access token, refresh token and expiry as outputs.
 */
using System;

namespace owo240q
{
    internal class OAuthTokenAction : Ye
    {
        /// <summary>
        /// Both fields are set by FA; HandleError reads oauth, so it must not run before FA.
        /// </summary>
        protected internal string authMode = null;
        protected internal RcL oauth;

        public void FA(RRk input)
        {
            oauth = RcL.tG(input);
            if (!JQ.Wx(input.jC("scope")))
                oauth.yk().P("scope", input.jC("scope"));
            authMode = input.jC("AuthMode");
            Configure(input, oauth);


            try
            {
                // RcT.Y gets 0 only on the else branch, when AuthMode is present and passes the
                // WEB check, and 1 otherwise.
                if (JQ.Wx(authMode) || !JQ.IM(authMode, "WEB"))
                    RcT.Y(oauth, input, true, 1);
                else
                    RcT.Y(oauth, input, true, 0);
            }
            catch (fL e)
            {
                HandleError(e);
            }
            // StoreResult follows the catch, so if a HandleError override returns instead of
            // throwing, the outputs come from whatever state the client then has.
            StoreResult(input, oauth);
        }

        public virtual void Configure(RRk input, RcL client)
        {
            
        }

        public virtual void StoreResult(RRk input, RcL client)
        {
            input.tM("OAuthAccessToken", client.yt());
            input.tM("OAuthRefreshToken", client.tv());
            input.tM("ExpiresIn", Convert.ToString(client.th()));
            input.en();
        }

        public virtual void HandleError(fL error)
        {
            Ruf response = oauth.yE();
            // The description parameter name comes from the client's errorDescriptionParameterName
            // setting, with "error_description" as the default.
            string errorParamName = JQ.AU(oauth.oA().jC("errorDescriptionParameterName"), "error_description");
            var message = (string)response.h("error");
            var usesDefaultHost = JQ.IM(oauth.yC(), "https://oauth.evdefen.com/oauth/");

            // When the response has no error value, or oauth.i() is non-empty, the original error
            // is rethrown, except that a timeout becomes a 500 error naming its likely causes.
            if (JQ.Wx(message) || !JQ.Wx(oauth.i()))
            {
                if (error.w().Equals("Timeout. Please try again."))
                    throw Nmk.P("500", "Request timed out. Either there is a server issue, or you've entered wrong credentials or wrong callback url.");
                else
                    throw error;
            }
            else
            {
                // JQ.PP is applied only when yC() equals the built-in default host. Elsewhere,
                // error "invalid_grant" with description "bad code" gives "invalid_grant : bad
                // code".
                if (usesDefaultHost)
                    message = JQ.PP(message);

                var error_description = (string)response.h(errorParamName);
                if (!JQ.Wx(error_description))
                {
                    if (usesDefaultHost)
                        message = message + " : " + JQ.PP(error_description);
                    else
                        message = message + " : " + error_description;
                }
                throw Nmk.P("500", message);
            }
        }

        public string FW()
        {
            string r;
            r = "";
            return r;
        }
    }
}
