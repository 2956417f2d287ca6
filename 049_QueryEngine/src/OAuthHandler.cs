/*
 * Builds a Google OAuth 2.0 authorization URL from configuration and request inputs and returns it
 * in the url output. Execute checks that the configured client id and scope are present.
 * BuildAuthUrl then fills the OAuthContext with version, endpoint, callback, grant type and extra
 * query parameters before OAuthFlow.BuildAuthorizationUrl assembles the address.
 */
using System;

namespace QueryEngine {
    internal class OAuthHandler : ICommand {
        public string GetDescription() {
            string description = "";
            return description;
        }
        public void Execute(RequestContext2 context) {
            OAuthContext oauth = OAuthContext.FromConfig(context);
            // Both values come from the configuration loaded by FromConfig, not from request
            // inputs; if either is empty the command throws.
            bool valid = !StringUtil.IsNullOrEmpty(oauth.ClientId()) && !StringUtil.IsNullOrEmpty(oauth.Scope());
            if (!valid) {
                throw new TimeParseException("client_id and scope must be specified");
            }
            context.SetOutput("url", BuildAuthUrl(oauth, context));
            context.WriteResult();
        }
        public static string BuildAuthUrl(OAuthContext oauth, RequestContext2 context) {
            oauth.Version("2.0");
            oauth.AuthorizeUrl("https://accounts.google.com/o/oauth2/auth");
            oauth.CallbackUrl(context.GetInput("redirect_uri"));
            // response_type defaults to code; any value other than code, compared after ToLower,
            // selects the implicit grant.
            string responseType = StringUtil.Coalesce(context.GetInput("response_type"), "code");
            if (responseType.ToLower().Equals("code")) {
                oauth.GrantType("code");
            } else {
                oauth.GrantType("implicit");
            }
            // scope and state are added as custom parameters only when given as non-empty inputs.
            string scope = context.GetInput("scope");
            if (!StringUtil.IsNullOrEmpty(scope)) {
                oauth.CustomParameters().Add("scope", scope);
            }
            string state = context.GetInput("state");
            if (!StringUtil.IsNullOrEmpty(state)) {
                oauth.CustomParameters().Add("state", state);
            }
            // access_type defaults to online and approval_prompt to auto. Each is checked
            // case-insensitively and sent in lower case, so OFFLINE is sent as offline.
            string accessType = StringUtil.Coalesce(context.GetInput("access_type"), "online");
            bool valid = StringUtil.IsNullOrEmpty(accessType) || StringUtil.EqualsIgnoreCase(accessType, "online") || StringUtil.EqualsIgnoreCase(accessType, "offline");
            if (!valid) {
                throw new TimeParseException("access_type should be set to one of these values: online or offline");
            }
            string approvalPrompt = StringUtil.Coalesce(context.GetInput("approval_prompt"), "auto");
            valid = StringUtil.IsNullOrEmpty(approvalPrompt) || StringUtil.EqualsIgnoreCase(approvalPrompt, "auto") || StringUtil.EqualsIgnoreCase(approvalPrompt, "force");
            if (!valid) {
                throw new TimeParseException("approval_prompt should be set to one of these values: auto or force");
            }
            oauth.CustomParameters().Add("access_type", accessType.ToLower());
            oauth.CustomParameters().Add("approval_prompt", approvalPrompt.ToLower());
            string authorizationUrl = OAuthFlow.BuildAuthorizationUrl(oauth, context, true);
            return authorizationUrl;
        }
    }
}
