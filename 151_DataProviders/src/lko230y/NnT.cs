/*
 * Produces the Azure login URL for the authorization-code step. xFw keeps its context, builds
 * arguments with OAuthArguments.Build and hands them, a new xFc and itself to context.Ou. xFc.Ja
 * formats the URL from AzureAuthorizationParameters and stores it under url, and xFw.MH copies url
 * back into the kept context before CV. xFc.SetAuthorizationParameters puts the same values on an
 * xRO request for xFh's APP branch.
 */
using System;
using System.Net;
namespace lko230y
{
    // provider-wise implementation for oauthgetauthorizationcode
    internal class xFw : lG, FRQ
    {
        /// <summary>
        /// Set by Ja and read by MH.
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
            lG next = new xFc();
            context.Ou(next, args, this);
        }

        public void MH(JRG args) {
            string urlAuthAfter = args.uV("url");
            m_context.Tb("url", urlAuthAfter);
            m_context.CV();
        }
    }

    // provider-wise implementation for oauthgetauthorizationcode
    internal class xFc : lG
    {
        // using login webbrowser
        public string MW() {
            string html = null;
            return html;
        }

        public void Ja(BTF context) {
            AzureAuthorizationParameters authParams = AzureAuthorizationParameters.Load(context);
            // -- Authorization URL
            string sf_urlAuth = "{0}?client_id={1}&response_type=code&redirect_uri={2}&response_mode=query&scope={3}&state={4}";
            // The arguments line up with {0} to {4}; client id, callback and state pass through
            // aE.BB, while the authorize URL and the scope go in as they are.
            string str = aE.BZ(sf_urlAuth, authParams.AuthorizationUrl, aE.BB(authParams.ClientId), aE.BB(authParams.CallbackUrl), authParams.Scope, aE.BB(authParams.State));

            context.Tb("url", str);
            context.CV();
        }

        public static void SetAuthorizationParameters(xRO request, BTF context) {
            AzureAuthorizationParameters authParams = AzureAuthorizationParameters.Load(context);
            String authUrl = authParams.AuthorizationUrl;
            request.I("2.0");
            request.h(authUrl); // -- tokenBaseUrl
            // -- Parameters for Auth URL
            request.t(aE.BB(authParams.ClientId)); // -- client_id
            request.v(aE.BB(authParams.CallbackUrl)); // -- redirect_uri
            request.yb().w("scope", authParams.Scope);
            request.yb().w("state", aE.BB(authParams.State));
            // Here response_type and response_mode come from the fields, whereas Ja writes code
            // and query straight into its format string.
            request.yb().w("response_type", authParams.ResponseType);
            request.yb().w("response_mode", authParams.ResponseMode);
        }
    }
}
