/*
 * Configures an OAuth 2.0 client for Azure AD or an ADFS server by choosing its authorize, token
 * and refresh URLs and its grant type, and leaves OAuthClientBase to run the exchange. The
 * constructor rebuilds the URL template tables for the configured AzureEnvironment and builds a
 * first set of URLs. LoadEndpointSettings then resolves the tenant, resource and ADFS server and
 * builds the URLs again. WriteClientParams writes the resource or scope, settles the grant type
 * and enforces the tenant rules. The template tables are static, so all instances share whatever
 * the last constructor wrote.
 */
using System;

namespace Archiving {
  internal class AzureOAuthClient : OAuthClientBase {
    /// <summary>
    /// The three URL tables share one index: 0 is the v1 endpoint, 1 is v2.0 and 2 is ADFS, and
    /// UpdateEndpoints fills {0}. The admin-consent table has no ADFS entry.
    /// </summary>
    public static string[] AuthorizationUrlTemplates;
    public static string[] TokenUrlTemplates;
    public static string[] RefreshUrlTemplates;
    public static string[] AdminConsentUrlTemplates;
    public static string AdfsServerKey;
    public static string ApiVersionKey;
    public static string IncludeNavigationPropertiesKey;
    public static string AzureTenantKey;
    public static string TenantKey;
    public static string UseDeprecatedTenantKey;
    public static string FallbackCallbackUrl;
    public string AdfsServer = null;
    public string AzureAdResource = null;
    public string Tenant = "common";
    public string Scope = null;
    /// <summary>
    /// Any value containing the item 2.0 selects the v2.0 templates and sends a scope in place of a
    /// resource.
    /// </summary>
    private string endpointVersion;
    private string azureGrantType;
    private bool useAdminConsent = false;
    static AzureOAuthClient() {
      AuthorizationUrlTemplates = new string[] {
        "https://login.microsoftonline.com/{0}/oauth2/authorize",
        "https://login.microsoftonline.com/{0}/oauth2/v2.0/authorize",
        "{0}/adfs/oauth2/authorize"
      };
      TokenUrlTemplates = new string[] {
        "https://login.microsoftonline.com/{0}/oauth2/token",
        "https://login.microsoftonline.com/{0}/oauth2/v2.0/token",
        "{0}/adfs/oauth2/token"
      };
      RefreshUrlTemplates = new string[] {
        "https://login.microsoftonline.com/{0}/oauth2/token",
        "https://login.microsoftonline.com/{0}/oauth2/v2.0/token",
        "{0}/adfs/oauth2/token"
      };
      AdminConsentUrlTemplates = new string[] {
        "https://login.microsoftonline.com/{0}/adminconsent",
        "https://login.microsoftonline.com/{0}/v2.0/adminconsent"
      };
      AdfsServerKey = "ADFSServer";
      ApiVersionKey = "ApiVersion";
      IncludeNavigationPropertiesKey = "IncludeNavigationProperties";
      AzureTenantKey = "AzureTenant";
      TenantKey = "Tenant";
      UseDeprecatedTenantKey = "UseDeprecatedTenant";
      FallbackCallbackUrl = "http://localhost:33333";
    }
    public AzureOAuthClient(string resource, IConfigSource settings) {
      endpointVersion = settings.Get("oauthendpointversion");
      OAuthVersion = "2.0";
      // A blank AzureEnvironment means GLOBAL. Index 2 of each table stays the fixed ADFS
      // template.
      string environment = StringUtil.Coalesce(settings.Get("AzureEnvironment"), "GLOBAL");
      string[] authorizeUrls = new string[3];
      authorizeUrls[0] = AzureEndpoints.GetAuthorizeUrl(environment, "{0}", 1);
      authorizeUrls[1] = AzureEndpoints.GetAuthorizeUrl(environment, "{0}", 2);
      authorizeUrls[2] = "{0}/adfs/oauth2/authorize";
      AuthorizationUrlTemplates = authorizeUrls;
      string[] tokenUrls = new string[3];
      tokenUrls[0] = AzureEndpoints.GetTokenUrl(environment, "{0}", 1);
      tokenUrls[1] = AzureEndpoints.GetTokenUrl(environment, "{0}", 2);
      tokenUrls[2] = "{0}/adfs/oauth2/token";
      TokenUrlTemplates = tokenUrls;
      string[] refreshUrls = new string[3];
      refreshUrls[0] = AzureEndpoints.GetTokenUrl(environment, "{0}", 1);
      refreshUrls[1] = AzureEndpoints.GetTokenUrl(environment, "{0}", 2);
      refreshUrls[2] = "{0}/adfs/oauth2/token";
      RefreshUrlTemplates = refreshUrls;
      string[] consentUrls = new string[2];
      consentUrls[0] = AzureEndpoints.GetAdminConsentUrl(environment, "{0}", 1);
      consentUrls[1] = AzureEndpoints.GetAdminConsentUrl(environment, "{0}", 2);
      AdminConsentUrlTemplates = consentUrls;
      // Builds the URLs while Tenant is still common and AdfsServer is null. LoadEndpointSettings
      // builds them again once those values are resolved.
      UpdateEndpoints();
      SetErrorPaths(settings);
      // v2.0 sends a scope and v1 sends a resource. If both end up set, WriteClientParams prefers
      // the resource.
      if (StringUtil.ContainsItem(endpointVersion, "2.0")) {
        this.Scope = settings.Get("scope");
      } else {
        AzureAdResource = resource;
      }
    }
    public static void SetErrorPaths(IConfigSource settings) {
      settings.SetDefault("errormessagepath", "/json/error_description");
      settings.SetDefault("errorcodepath", "/json/error_codes");
    }
    protected internal override void LoadEndpointSettings(IConnectionContext context, IConfigSource settings) {
      DbConnection2 connection = (DbConnection2)context.GetObject("connection");
      this.azureGrantType = connection.GetStringSetting("AzureGrantType");
      if (!StringUtil.IsBlank(connection.GetStringSetting("AzureADResource"))) {
        AzureAdResource = connection.GetStringSetting("AzureADResource");
      }
      // Tenant is taken in this order: Tenant on the connection, Tenant in settings, AzureTenant
      // on the connection, AzureTenant in settings. The first two are skipped when
      // UseDeprecatedTenant parses false, and it defaults to true. If none is set, Tenant keeps
      // its value, normally common.
      bool useTenant = StringUtil.ParseBool(settings.Get(UseDeprecatedTenantKey), true);
      if (!StringUtil.IsBlank(connection.GetStringSetting(TenantKey)) && useTenant) {
        this.Tenant = connection.GetStringSetting(TenantKey);
      } else {
        if (!StringUtil.IsBlank(settings.Get(TenantKey)) && useTenant) {
          this.Tenant = settings.Get(TenantKey);
        } else {
          if (!StringUtil.IsBlank(connection.GetStringSetting(AzureTenantKey))) {
            this.Tenant = connection.GetStringSetting(AzureTenantKey);
          } else {
            if (!StringUtil.IsBlank(settings.Get(AzureTenantKey))) {
              this.Tenant = settings.Get(AzureTenantKey);
            }
          }
        }
      }
      if (!StringUtil.IsBlank(connection.GetStringSetting(AdfsServerKey))) {
        this.AdfsServer = StringUtil.NormalizeUrl(connection.GetStringSetting(AdfsServerKey), true);
      }
      // The endpoints are rebuilt before the base call. The base call then overwrites them with
      // any explicit OAuthAuthorizationUrl, OAuthAccessTokenUrl or OAuthRefreshTokenURL, so
      // explicit URLs win.
      if (!StringUtil.IsBlank(this.Tenant)) {
        UpdateEndpoints();
      }
      base.LoadEndpointSettings(context, settings);
    }
    protected internal override void WriteClientParams(IConnectionContext context, IConfigSource settings) {
      if (base.GrantType == null && !StringUtil.IsBlank(settings.Get("granttype"))) {
        base.GrantType = settings.Get("granttype");
      }
      // A resource wins over a scope, and the scope is not sent for password grants.
      if (!StringUtil.IsBlank(AzureAdResource)) {
        settings.Set("oauthparam:resource", AzureAdResource);
        settings.Set("param:resource", AzureAdResource);
      } else {
        if (!StringUtil.IsBlank(this.Scope) && !StringUtil.ContainsItem(base.GrantType, "PASSWORD")) {
          settings.Set("oauthparam:scope", this.Scope);
          settings.Set("param:scope", this.Scope);
        }
      }
      string environment = StringUtil.Coalesce(settings.Get("AzureEnvironment"), this.azureGrantType);
      base.WriteClientParams(context, settings);
      // This runs after the base call so that it overrides any oauth_use_jwt written by
      // OAuthParamWriter.WriteJwtParams, and authscheme NONE likewise replaces a copied
      // AuthScheme. The environment value falls back to AzureGrantType, so that setting can also
      // trigger this.
      if (StringUtil.ContainsItem(environment, "AzureADOpenID")) {
        settings.Set("oauth_use_jwt", "false");
      }
      settings.Set("authscheme", "NONE");
      if (base.GrantType != null && StringUtil.ContainsItem(base.GrantType, "CLIENT")) {
        if (StringUtil.ContainsItem(endpointVersion, "2.0")) {
          if (!StringUtil.IsBlank(this.Scope) && !this.Scope.Contains("/.default") && this.Scope.IndexOf("https://") > -1) {
            string[] scopes = StringUtil.SplitTrim(this.Scope, true, ' ');
            for (int index = 0; index < scopes.Length; index++) {
              if (scopes[index].IndexOf("https://") == 0) {
                string defaultScope = "https://" + StringUtil.GetHost(scopes[index]) + "/.default";
                settings.Set("oauthparam:scope", defaultScope);
                settings.Set("param:scope", defaultScope);
                break;
              }
            }
          }
          settings.Set("other_options", " ");
        }
        // Client credentials need a concrete tenant, so the common default is refused.
        if (this.Tenant.Equals("common")) {
          throw new LogException("500", "When the client credential grant type, the Tenant must be specified!");
        }
      }
      // AzureGrantType decides the grant type last. This block runs after the CLIENT checks above,
      // so those checks see the grant type as it was before this block.
      if (StringUtil.ContainsItem(this.azureGrantType, "AzureServicePrincipal") || StringUtil.ContainsItem(this.azureGrantType, "AzureServicePrincipalCert")) {
        base.GrantType = "CLIENT";
        settings.Set("other_options", " ");
        settings.Set("grant_type", "client");
      } else {
        // The grant becomes PASSWORD, unless the requested GrantType contains SAML_1, in which
        // case that value is kept.
        if (StringUtil.ContainsItem(this.azureGrantType, "AzurePassword")) {
          string grantType = "PASSWORD";
          string requestedGrantType = settings.Get("GrantType");
          if (StringUtil.ContainsItem(requestedGrantType, "SAML_1")) {
            grantType = requestedGrantType;
          }
          base.GrantType = grantType;
        } else {
          if (base.GrantType == null || this.useAdminConsent) {
            base.GrantType = "CODE";
          }
        }
      }
    }
    private void UpdateEndpoints() {
      int index = StringUtil.ContainsItem(endpointVersion, "2.0") ? 1 : 0;
      if (!StringUtil.IsBlank(this.AdfsServer)) {
        index = 2;
        if (!this.AdfsServer.ToLower().StartsWith("http:") && !this.AdfsServer.ToLower().StartsWith("https:")) {
          this.AdfsServer = "https://" + this.AdfsServer;
        }
        this.AuthorizationUrl = StringUtil.Format(AuthorizationUrlTemplates[index], new string[] { this.AdfsServer });
        this.AccessTokenUrl = StringUtil.Format(TokenUrlTemplates[index], new string[] { this.AdfsServer });
        this.RefreshTokenUrl = StringUtil.Format(RefreshUrlTemplates[index], new string[] { this.AdfsServer });
      } else {
        this.AuthorizationUrl = StringUtil.Format(!this.useAdminConsent ? AuthorizationUrlTemplates[index] : AdminConsentUrlTemplates[index], new string[] { this.Tenant });
        this.AccessTokenUrl = StringUtil.Format(TokenUrlTemplates[index], new string[] { this.Tenant });
        this.RefreshTokenUrl = StringUtil.Format(RefreshUrlTemplates[index], new string[] { this.Tenant });
      }
    }
    protected internal override void ValidateCredentials() {
      // This check applies only when no Credential is set and the grant is neither password nor
      // SAML_1. An AzureADPKCE grant type needs only a client id; any other needs both the id and
      // the secret.
      if (StringUtil.IsBlank(Credential) && !StringUtil.ContainsItem(base.GrantType, "PASSWORD") && !StringUtil.ContainsItem(base.GrantType, "SAML_1")) {
        if (StringUtil.ContainsItem("AzureADPKCE", this.azureGrantType)) {
          if (StringUtil.IsBlank(ClientId)) {
            throw OAuthResources.CreateProtocolError("The OAuthClientId value must be specified.", new object[0]);
          }
        } else {
          if (StringUtil.IsBlank(ClientId) || StringUtil.IsBlank(ClientSecret)) {
            throw OAuthResources.CreateProtocolError("The OAuthClientId and OAuthClientSecret values must be specified.", new object[0]);
          }
        }
      }
    }
  }
}
