/*
 * Exchanges an Azure authorization code for tokens, with the same two-step shape as the refresh
 * handlers. xFU builds the arguments and hands them, a new xFh and itself to context.Ou; its MH
 * copies oauthaccesstoken, oauthrefreshtoken and expiresin back into the kept context before CV.
 * xFh loads AzureTokenParameters and picks one of two request setups from the authmode argument.
 * The APP branch first applies xFc.SetAuthorizationParameters and calls xRB.R with 1. The other
 * branch adds the verifier and calls xRB.R with 0.
 */
using System;
using System.Net;
namespace lko230y
{
    // provider-wise implementation for oauthgetaccesstoken
    internal class xFU : lG, FRQ
    {
        /// <summary>
        /// Set in Ja and read in MH, so MH needs Ja to have run first.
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
            lG next = new xFh();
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

    // provider-wise implementation for oauthgetaccesstoken
    internal class xFh : lG
    {
        // using login window html
        public string MW() {
            string html = null;
            return html;
        }

        public void Ja(BTF context) {
            AzureTokenParameters tokenParams = AzureTokenParameters.Load(context);
            xRO request = xRO.hv(context);
            request.I("2.0");
            request.yQ("Azure Databricks Authorization Successful!");
            request.yz("Azure Databricks Authorization Failed!");
            if (aE.FO(context.us("hiderequestfromlogfile"), true)) request.hM(true);

            request.U(tokenParams.TokenUrl); //tokenUrl
            
            // aE.FE gets "Web" as its second argument, and the result is upper-cased before it is
            // compared with "APP".
            string authMode = aE.FE(context.us("authmode"), "Web").ToUpper();
            if (aE.Fh(authMode, "APP")) {
                xFc.SetAuthorizationParameters(request, context);
                // SetAuthorizationParameters already set t and v with aE.BB applied; these calls
                // then pass the raw values from tokenParams.
                request.t(tokenParams.ClientId);
                request.v(tokenParams.CallbackUrl);
                // scope and state go into request.ya(), a different collection from the
                // request.yb() fields filled by SetAuthorizationParameters.
                JBm postFields = request.ya();
                postFields.w("scope", tokenParams.Scope);
                postFields.w("state", tokenParams.State);
                request.yX(tokenParams.GrantType);
                xRB.R(request, context, true, 1);
            } else {
                request.t(tokenParams.ClientId);
                request.v(tokenParams.CallbackUrl);
                JBm tp = request.ya();
                tp.w("scope", tokenParams.Scope);
                tp.w("state", tokenParams.State);
                // Only this branch sends the verifier.
                request.X(tokenParams.Verifier);
                request.yX(tokenParams.GrantType);
                xRB.R(request, context, true, 0);                
            }

            string accessToken = request.yU();
            string refreshToken = request.hI();
            string expiresIn = aE.FT(request.hb());
            context.Tb("oauthaccesstoken", accessToken);
            context.Tb("oauthrefreshtoken", refreshToken);
            context.Tb("expiresin", expiresIn);
            context.CV();
        }
    }

}
