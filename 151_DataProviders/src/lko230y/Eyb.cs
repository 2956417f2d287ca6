/*
 * Refreshes Azure tokens in two steps. xFm.Ja keeps its context, builds the argument set with
 * OAuthArguments.Build and hands it, a new xFl and itself to context.Ou. xFl.Ja loads
 * AzureRefreshParameters, sends a "2.0" request to the token URL and stores the access token,
 * refresh token and expiry in the context it receives. xFm.MH copies those same three keys from
 * the returned arguments into the kept context and calls CV.
 */
namespace lko230y
{
    // provider-wise implementation for oauthgetauthorizationcode_jsp
    internal class xFm : lG, FRQ
    {
        /// <summary>
        /// Set by Ja and read by MH, so MH relies on Ja having run first on the same instance.
        /// </summary>
        private BTF m_context;

        // using login window html
        public string MW() {
            string html = null;
            return html;
        }

        public void Ja(BTF context) {
            m_context = context;
            JRG args = OAuthArguments.Build(context);
            lG next = new xFl();
            context.Ou(next, args, this);
        }

        public void MH(JRG args) {
            string accessToken = args.uV("oauthaccesstoken");
            string refreshToken = args.uV("oauthrefreshtoken");
            string expiresIn = args.uV("expiresin");
            m_context.Tb("oauthaccesstoken", accessToken);
            m_context.Tb("oauthrefreshtoken", refreshToken);
            m_context.Tb("expiresin", expiresIn);
            m_context.CV();
        }
    }

    // provider-wise implementation for oauthgetauthorizationcode_jsp
    internal class xFl : lG
    {
        // using login window html
        public string MW() {
            string html = null;
            return html;
        }
        
        public void Ja(BTF context) {
            AzureRefreshParameters refreshParams = AzureRefreshParameters.Load(context);
            xRO request = xRO.hv(context);
            request.I("2.0");
            // hM(true) is set only when aE.FO accepts the hiderequestfromlogfile argument with
            // true as its second argument.
            if (aE.FO(context.us("hiderequestfromlogfile"), true)) request.hM(true);
            // -- tokenUrl
            request.U(refreshParams.TokenUrl);
            request.hy(refreshParams.RefreshToken);
            // -- RequestMethod
            request.yX(refreshParams.GrantType);
            xRB.R(request, context, true, 0);

            string accessToken = request.yU();
            string refreshToken = request.hI();
            // The value from request.hb() passes through aE.FT before it is stored under
            // expiresin.
            string expiresIn = aE.FT(request.hb());
            context.Tb("oauthaccesstoken", accessToken);
            context.Tb("oauthrefreshtoken", refreshToken);
            context.Tb("expiresin", expiresIn);
            context.CV();
        }
    }

}
