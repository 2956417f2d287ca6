/*
 * Gets a SAML response from an ADFS server for the configured relying party. The constructor
 * rejects a blank relyingParty, then reads the IdP URL, user name and password from the settings
 * store through SsoPropertyReader. Authenticate picks one of two flows. When both user and
 * password are blank it sends a GET with the Negotiate scheme; otherwise it POSTs a login form.
 * Both flows target the URL from BuildSsoUrl and call SetFollowRedirects(1). Each pulls the SAML
 * response out of the final page with AuthSchemeResolver.ExtractSamlResponse and throws error
 * 0x50005 when none is found.
 */
namespace Archiving
{
    /// <summary>
    /// Implements ADFS integration via username/password/sso. 
    /// </summary>
    internal class AdfsProvider : AuthProvider
    {
        private readonly string user;
        private readonly string password;
        private readonly string ssoLoginUrl;
        private readonly string relyingParty;
        
        private readonly ISettingsStore ctx;

        /// <summary>
        /// CTOR for username & PW auth scheme
        /// </summary>
        public AdfsProvider(ISettingsStore ctx, string relyingParty)
        {
            this.ctx = ctx;
            this.relyingParty = relyingParty;

            // The relying party is checked before SsoPropertyReader is created, so a blank value
            // fails without reading any other SSO setting.
            if (StringUtil.IsBlank(relyingParty))
            {
                throw ErrorFactory.CreateError(0x50003, "[ADFS] Login failed: You must provide a relyingParty for authenticating with ADFS.", new object[0]);
            }

            var connectionPropertyHelper = new SsoPropertyReader(ctx);
            ssoLoginUrl = connectionPropertyHelper.GetIdpUrl(AuthScheme.Adfs);

            user = connectionPropertyHelper.GetUserName();
            password = connectionPropertyHelper.GetPassword();
        }

        public string Authenticate(IConnectionContext ignore)
        {
            string tokenOrSAMLResponse;
            // If no username/password -> Windows integrated flow. Otherwise -> forms flow.
            if (StringUtil.IsBlank(user) && StringUtil.IsBlank(password)) {
                tokenOrSAMLResponse = AuthenticateWithIntegratedSecurity();
            } else {
                // Reached when either value is non-blank. For example, a user name with an empty
                // password still takes the forms flow and posts an empty Password field.
                tokenOrSAMLResponse = AuthenticateWithForms();
            }

            return tokenOrSAMLResponse;
        }

        /// <summary>
        /// Process for authenticating users in an ADFS instance. 
        /// </summary>
        /// <returns>SAML assertion</returns>
        private string AuthenticateWithForms()
        {
            ResponseSettings postRequestSender = ConnectionFactory3.CreateConnection((EvdeFenConnection)ctx.GetConnection());
            // Authorization is set to null, so the UserName and Password form fields added below
            // are what carry the login on this POST.
            postRequestSender.SetAuthorization(null);
            postRequestSender.SetContentType("application/x-www-form-urlencoded");

            // build the URL for authenticating. It would be something like this https://sts.myidp.example/adfs/ls/IdpInitiatedSignOn.aspx?loginToRp=xyz
            string ssoUrl = BuildSsoUrl();

            postRequestSender.SetUrl(ssoUrl);

            postRequestSender.SetFollowRedirects(1);
            postRequestSender.SetMaskSensitiveData(true);
            // The masked name must match the form field name "Password" added below for masking to
            // apply to that value.
            postRequestSender.GetMaskedRequestFields().Add("Password");

            HttpRequestHandler safePostRequestSender = new HttpRequestHandler(postRequestSender, false);

            safePostRequestSender.AddFormField("UserName", this.user);
            safePostRequestSender.AddFormField("Password", password);

            safePostRequestSender.AddFormField("AuthMethod", "FormsAuthentication");

            string responseLandingPage;
            try
            {
                responseLandingPage = new HttpCaller().Post(safePostRequestSender);
            }
            finally
            {
                // ResetState runs in finally, so the handler is reset whether the POST returns or
                // throws; on success the response text has already been captured.
                safePostRequestSender.ResetState();
            }

            string samlResponseValue = AuthSchemeResolver.ExtractSamlResponse(responseLandingPage);

            // Any landing page from which no SAML response can be extracted ends in error 0x50005
            // instead of returning a blank assertion.
            if (StringUtil.IsBlank(samlResponseValue))
            {
                throw ErrorFactory.CreateError(0x50005, "Failed to parse SAML assertion response.", new object[0]);
            }

            return samlResponseValue;
        }

        /// <summary>
        /// Process for authenticating users with Windows integrated authentication. 
        /// </summary>
        /// <returns>SAML assertion</returns>
        private string AuthenticateWithIntegratedSecurity()
        {
            var request = ConnectionFactory3.CreateConnection((EvdeFenConnection)ctx.GetConnection());
            
            // This is the same target URL as the forms flow. Only the transport differs: there are
            // no form fields, and SendNegotiateRequest applies the Negotiate scheme.
            request.SetUrl(BuildSsoUrl());

            var responseBody = SendNegotiateRequest(request);

            string samlResponse = AuthSchemeResolver.ExtractSamlResponse(responseBody);

            if (StringUtil.IsBlank(samlResponse))
            {
                throw ErrorFactory.CreateError(0x50005, "Failed to parse SAML assertion response.", new object[0]);
            }

            return samlResponse;
        }

        private string BuildSsoUrl()
        {
            // The result is ssoLoginUrl followed by the fixed ADFS sign-on path and the
            // URL-encoded relying party; for example, relyingParty app1 ends the URL with
            // loginToRp=app1. ssoLoginUrl is concatenated as-is.
            return ssoLoginUrl + "/adfs/ls/IdpInitiatedSignOn.aspx?loginToRp=" + StringUtil.UrlEncode(relyingParty);
        }

        private string SendNegotiateRequest(ResponseSettings request)
        {
            request.SetFollowRedirects(1);
            request.SetAuthScheme("Negotiate");
            request.SetUserAgent("Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 10.0; WOW64; Trident/7.0; .NET4.0C; .NET4.0E)");

            // The option value comes from the UsePlatformSecurityAPI connection setting, parsed
            // with a default of true, so an absent setting turns the option on.
            request.AddOption("UsePlatformSecurityAPI=" + StringUtil.BoolToString(StringUtil.ParseBool(ctx.GetSetting("UsePlatformSecurityAPI"), true)));
            request.AddOption("PreAuthenticate=true");

            HttpRequestHandler wf = new HttpRequestHandler(request, false);

            string responseBody;
            try
            {
                responseBody = new HttpCaller().Get(wf);
            }
            finally
            {
                // ResetState sits in finally for the same reason as in the forms flow; the body
                // read by Get is returned afterwards.
                wf.ResetState();
            }

            return responseBody;
        }
    }
}
