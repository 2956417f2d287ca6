/*
 * Reads OAuth settings from the connection properties into fields, copies them into cvb and checks
 * them before a subclass adds its own step. GetOAuthAccessToken is the entry point. It calls
 * LoadOAuthSettings, then ApplyOAuthParameters, then the checks, then ExtendAuthParameters, so the
 * fields are loaded before they are applied. LoadOAuthSettings is virtual, and
 * ExtendAuthParameters is an empty hook that subclasses override to run their token command.
 */
using System;


namespace App.Connector.Metadata {
internal class OAuthConnectorBase : FeedBase {
    
    protected internal virtual void LoadOAuthSettings(){
        OAuthVersion = cve.CC("OAuthVersion");
        OAuthAuthorizationUrl = cve.CC("OAuthAuthorizationUrl");
        OAuthAccessTokenUrl = cve.CC("OAuthAccessTokenUrl");
        OAuthRequestTokenUrl = cve.CC("OAuthRequestTokenUrl");
        OAuthRefreshTokenUrl = cve.CC("OAuthRefreshTokenURL");

        // AzureResource falls back to AzureADResource when Ov holds for AzureResource.
        string resource = cve.CC("AzureResource");
            
        if ((StringHelper.Ov(resource))) {
            resource = cve.CC("AzureADResource");
        }

        AzureResource = resource;

        string tenant = cve.CC("AzureTenant");

        if ((StringHelper.Ov(tenant))) {
            tenant = cve.CC("AzureADTenant");
        }

        if (((StringHelper.Ov(tenant)) == false)) {
            AzureTenant = cve.CC("AzureADTenant");
        }

        GrantType = cve.CC("OAuthGrantType");
        OAuthClientId = cve.CC("oauthclientid");
        OAuthClientSecret = cve.CC("oauthclientsecret");

        // CallbackUrl keeps its current value unless the connection gives one.
        if (((StringHelper.Ov(cve.CC("CallbackUrl"))) == false)) {
            CallbackUrl = cve.CC("CallbackUrl");
        }
    }
    
    protected internal void ApplyOAuthParameters(){
        cvb.aI("version", OAuthVersion);
        cvb.aI("OAuthAuthorizationUrl", OAuthAuthorizationUrl);
        cvb.aI("OAuthAccessTokenUrl", OAuthAccessTokenUrl);

        // The resource and tenant entries are written only when a resource is set.
        if ((StringHelper.Ov(AzureResource)) == false) {
            cvb.aI("param:resource", AzureResource);

                if ((StringHelper.Ov(AzureTenant)) == false) {
                cvb.aI("version", AzureTenant);
            }
        }
        
        cvb.aI("callbackurl", CallbackUrl);
        cvb.aI("oauthversion", OAuthVersion);
    }

    protected internal void GetOAuthAccessToken(ConnectionContext context){
        LoadOAuthSettings();
        ApplyOAuthParameters();

        // A scope already in cvb is kept; the connection's scope is used only when cvb has none.
        if ((StringHelper.Ov(cvb.oK("scope"))) && (StringHelper.Ov(cve.CC("scope")) == false)) {
            cvb.aI("scope", cve.CC("scope"));
        }

        // A granttype input on the context replaces the connection's OAuthGrantType for this call.
        if ((StringHelper.Ov(context.RM("granttype"))) == false) {
            GrantType = context.RM("granttype");
        }

        cvb.aI("granttype", GrantType);

        // Version 1.0 also needs a request token URL; every version needs an access token URL.
        if ((StringHelper.Ov(OAuthVersion)) == false) {
            if (OAuthVersion.Equals("1.0") && (StringHelper.Ov(OAuthRequestTokenUrl))) {
                throw OAuthErrorHelper.s("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.");
            }
        }

        if (StringHelper.Ov(OAuthAccessTokenUrl)) {
            throw OAuthErrorHelper.s("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.");
        }

        // For the REFRESH grant (exact case), a refresh URL, if set, replaces the access token URL
        // in cvb.
        if ("REFRESH".Equals(GrantType) && (StringHelper.Ov(this.OAuthRefreshTokenUrl)) == false) {
            cvb.aI("OAuthAccessTokenUrl", this.OAuthRefreshTokenUrl);
        }

        // Unless YU holds for PASSWORD, both a client id and a client secret are required.
        if ((((StringHelper.YU(GrantType, "PASSWORD") || ((((StringHelper.Ov(OAuthClientId)) == false) && ((StringHelper.Ov(OAuthClientSecret)) == false))))) == false)) {
            throw OAuthErrorHelper.s("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.");
        }

        // Any authmode other than web (ignoring case) becomes App; with no authmode input, nothing
        // is set.
        if ((StringHelper.Ov(context.RM("authmode"))) == false) {
            string authMode = context.RM("authmode");
            if (authMode.ToLower().Equals("web")) {
                cvb.aI("authmode", "Web");
            } else {
                cvb.aI("authmode", "App");
            }
        }

        // AuthToken, AuthSecret and CallbackUrl from cva are copied into cvb only when present.
        if ((StringHelper.Ov(this.cva.RM("AuthToken"))) == false) {
            cvb.aI("AuthToken", this.cva.RM("AuthToken"));
        }

        if ((StringHelper.Ov(this.cva.RM("AuthSecret"))) == false) {
            cvb.aI("AuthSecret", this.cva.RM("AuthSecret"));
        }

        if ((StringHelper.Ov(this.cva.RM("CallbackUrl"))) == false) {
            cvb.aI("CallbackUrl", this.cva.RM("CallbackUrl"));
        }

        // Runs last, so subclasses get the fully built cvb.
        this.ExtendAuthParameters();
    }

    protected internal virtual void ExtendAuthParameters(){
    }

    public string AzureResource = null;
    public string AzureTenant = null;
    public string CallbackUrl = null;
    public string OAuthClientId = null;
    public string OAuthClientSecret = null;
    public string GrantType = null;
    public string OAuthVersion = null;
    public string OAuthAuthorizationUrl = null;
    public string OAuthAccessTokenUrl = null;
    public string OAuthRequestTokenUrl = null;
    public string OAuthRefreshTokenUrl = null;
}

}
