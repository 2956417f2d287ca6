/*
 * Fills in Azure AD and ADFS OAuth endpoints and request parameters on top of OAuthSettingsBase.
 * The constructor rebuilds the static URL templates for the configured Azure environment and
 * chooses between a v1 resource and a v2 scope. LoadOAuthSettings then resolves the tenant and
 * ADFS server from connection options and settings and recomputes the endpoints. ApplyOAuthParams
 * writes the resource or scope parameters and settles the grant type, and
 * ValidateClientCredentials checks the client id and secret. The URL arrays are static, so each
 * new instance overwrites them for every instance.
 */
namespace DataProvider {
  internal class AzureOAuthProvider : OAuthSettingsBase {
    /// <summary>
    /// URL templates whose {0} is filled with the tenant or ADFS host; index 0 is the v1 endpoint,
    /// 1 the v2 endpoint and 2 ADFS.
    /// </summary>
    public static string[] AuthorizeUrls;
    public static string[] TokenUrls;
    public static string[] TokenExchangeUrls;
    public static string[] AdminConsentUrls;
    public static string AdfsServerKey;
    public static string ApiVersionKey;
    public static string IncludeNavigationPropertiesKey;
    public static string AzureTenantKey;
    public static string TenantKey;
    public static string UseDeprecatedTenantKey;
    public static string LocalRedirectUri;
    /// <summary>
    /// Read from "oauthendpointversion"; "2.0" selects the v2 endpoints and a scope instead of a
    /// resource.
    /// </summary>
    private string endpointVersion;
    /// <summary>
    /// Read in LoadOAuthSettings and used to pick the grant type and the credential checks.
    /// </summary>
    private string authScheme;
    public string AdfsServer = null;
    public string AzureAdResource = null;
    /// <summary>
    /// Stays "common" unless a tenant is configured; the client credential grant rejects this
    /// value.
    /// </summary>
    public string TenantId = "common";
    public string Scope = null;

    public AzureOAuthProvider(string resource, AttributeCollection2 settings) {
      this.endpointVersion = settings.Get("oauthendpointversion");
      oauthVersion = "2.0";
      string environment = StringUtil.DefaultIfEmpty(settings.Get("AzureEnvironment"), "GLOBAL");
      // The literal "{0}" is passed so that each built URL remains a template for UpdateEndpoints;
      // the environment defaults to GLOBAL when empty.
      AuthorizeUrls = new string[] {
        OAuthUrlBuilder.BuildAuthorizeUrl(environment, "{0}", 1),
        OAuthUrlBuilder.BuildAuthorizeUrl(environment, "{0}", 2),
        "{0}/adfs/oauth2/authorize"
      };
      TokenUrls = new string[] {
        OAuthUrlBuilder.BuildTokenUrl(environment, "{0}", 1),
        OAuthUrlBuilder.BuildTokenUrl(environment, "{0}", 2),
        "{0}/adfs/oauth2/token"
      };
      TokenExchangeUrls = new string[] {
        OAuthUrlBuilder.BuildTokenUrl(environment, "{0}", 1),
        OAuthUrlBuilder.BuildTokenUrl(environment, "{0}", 2),
        "{0}/adfs/oauth2/token"
      };
      // Only v1 and v2 entries exist here, with no ADFS admin consent URL.
      AdminConsentUrls = new string[] {
        OAuthUrlBuilder.BuildAdminConsentUrl(environment, "{0}", 1),
        OAuthUrlBuilder.BuildAdminConsentUrl(environment, "{0}", 2)
      };
      // At this point TenantId is "common" and no ADFS server is set, so these endpoints hold only
      // until LoadOAuthSettings recomputes them.
      this.UpdateEndpoints();
      ConfigureErrorPaths(settings);
      // In v2 mode only the scope is kept and AzureAdResource stays null; otherwise the resource
      // argument is used.
      if (StringUtil.EqualsIgnoreCase(this.endpointVersion, "2.0")) {
        this.Scope = settings.Get("scope");
      } else {
        AzureAdResource = resource;
      }
    }

    /// <summary>
    /// Points error extraction at the error_description and error_codes fields of a JSON error
    /// body.
    /// </summary>
    public static void ConfigureErrorPaths(AttributeCollection2 settings) {
      settings.SetDefault("errormessagepath", "/json/error_description");
      settings.SetDefault("errorcodepath", "/json/error_codes");
    }

    protected internal override void LoadOAuthSettings(RequestContext context, AttributeCollection2 settings) {
      IDatabase connection = (IDatabase) context.GetObject("connection");
      authScheme = connection.GetConnectionOption("");
      // A non-empty AzureADResource connection option replaces the constructor resource, even in
      // v2 mode, where it then takes precedence over the scope in ApplyOAuthParams.
      if (!StringUtil.IsNullOrEmpty(connection.GetConnectionOption("AzureADResource"))) {
        AzureAdResource = connection.GetConnectionOption("AzureADResource");
      }
      // Tenant precedence: the Tenant key (connection, then settings) while UseDeprecatedTenant is
      // true, which is the default; then AzureTenant (connection, then settings); otherwise
      // TenantId keeps "common". Example: UseDeprecatedTenant=false, Tenant=a, AzureTenant=b gives
      // b.
      bool useDeprecatedTenant = StringUtil.ParseBool(settings.Get(UseDeprecatedTenantKey), true);
      if (!StringUtil.IsNullOrEmpty(connection.GetConnectionOption(TenantKey)) && useDeprecatedTenant) {
        this.TenantId = connection.GetConnectionOption(TenantKey);
      } else if (!StringUtil.IsNullOrEmpty(settings.Get(TenantKey)) && useDeprecatedTenant) {
        this.TenantId = settings.Get(TenantKey);
      } else if (!StringUtil.IsNullOrEmpty(connection.GetConnectionOption(AzureTenantKey))) {
        this.TenantId = connection.GetConnectionOption(AzureTenantKey);
      } else if (!StringUtil.IsNullOrEmpty(settings.Get(AzureTenantKey))) {
        this.TenantId = settings.Get(AzureTenantKey);
      }
      if (!StringUtil.IsNullOrEmpty(connection.GetConnectionOption(AdfsServerKey))) {
        AdfsServer = StringUtil.TrimValue(connection.GetConnectionOption(AdfsServerKey), true);
      }
      // Recomputes the endpoints only after AdfsServer is set, so an ADFS server switches them to
      // index 2.
      if (!StringUtil.IsNullOrEmpty(this.TenantId)) {
        this.UpdateEndpoints();
      }
      base.LoadOAuthSettings(context, settings);
    }

    protected internal override void ApplyOAuthParams(RequestContext context, AttributeCollection2 settings) {
      // The granttype setting fills in the grant type only when none has been set yet.
      if (grantType == null && !StringUtil.IsNullOrEmpty(settings.Get("granttype"))) {
        grantType = settings.Get("granttype");
      }
      // A resource wins over a scope, and the scope is never sent for the PASSWORD grant.
      if (!StringUtil.IsNullOrEmpty(AzureAdResource)) {
        settings.Set("oauthparam:resource", AzureAdResource);
        settings.Set("param:resource", AzureAdResource);
      } else if (!StringUtil.IsNullOrEmpty(this.Scope) && !StringUtil.EqualsIgnoreCase(grantType, "PASSWORD")) {
        settings.Set("oauthparam:scope", this.Scope);
        settings.Set("param:scope", this.Scope);
      }
      // The scheme from settings falls back to the scheme read in LoadOAuthSettings.
      string scheme = StringUtil.DefaultIfEmpty(settings.Get(""), authScheme);
      base.ApplyOAuthParams(context, settings);
      // Set after the base call, so this value is the one left in settings.
      if (StringUtil.EqualsIgnoreCase(scheme, "AzureADOpenID")) {
        settings.Set("oauth_use_jwt", "false");
      }
      settings.Set("authscheme", "NONE");
      if (grantType != null && StringUtil.EqualsIgnoreCase(grantType, "CLIENT")) {
        if (StringUtil.EqualsIgnoreCase(this.endpointVersion, "2.0")) {
          if (!StringUtil.IsNullOrEmpty(this.Scope) && !this.Scope.Contains("/.default") && this.Scope.IndexOf("https://") > -1) {
            string[] scopes = StringUtil.Split(this.Scope, true, ' ');
            foreach (string item in scopes) {
              if (item.IndexOf("https://") == 0) {
                string defaultScope = "https://" + StringUtil.GetHost(item) + "/.default";
                settings.Set("oauthparam:scope", defaultScope);
                settings.Set("param:scope", defaultScope);
                break;
              }
            }
          }
          settings.Set("other_options", " ");
        }
        // The comparison is case-sensitive, so only the exact value "common" is rejected here.
        if (this.TenantId.Equals("common")) {
          throw new DetailedException("500", "When the client credential grant type, the Tenant must be specified!");
        }
      }
      // These schemes force the CLIENT grant; because this runs after the tenant check above, a
      // grant type set here is not checked against "common" in the same call.
      if (StringUtil.EqualsIgnoreCase(authScheme, "AzureServicePrincipal") || StringUtil.EqualsIgnoreCase(authScheme, "AzureServicePrincipalCert")) {
        grantType = "CLIENT";
        settings.Set("other_options", " ");
        settings.Set("grant_type", "client");
      } else if (StringUtil.EqualsIgnoreCase(authScheme, "AzurePassword")) {
        string passwordGrant = "PASSWORD";
        string configuredGrant = settings.Get("GrantType");
        if (StringUtil.EqualsIgnoreCase(configuredGrant, "SAML_1")) {
          passwordGrant = configuredGrant;
        }
        grantType = passwordGrant;
      } else if (grantType == null) {
        grantType = "CODE";
      }
    }

    private void UpdateEndpoints() {
      int index = StringUtil.EqualsIgnoreCase(this.endpointVersion, "2.0") ? 1 : 0;
      string host;
      if (!StringUtil.IsNullOrEmpty(AdfsServer)) {
        index = 2;
        if (!(AdfsServer.ToLower().StartsWith("http:") || AdfsServer.ToLower().StartsWith("https:"))) {
          AdfsServer = "https://" + AdfsServer;
        }
        host = AdfsServer;
      } else {
        host = this.TenantId;
      }
      authorizationUrl = StringUtil.Format(AuthorizeUrls[index], new string[] { host });
      accessTokenUrl = StringUtil.Format(TokenUrls[index], new string[] { host });
      refreshTokenUrl = StringUtil.Format(TokenExchangeUrls[index], new string[] { host });
    }

    /// <summary>
    /// Skipped when an alternate credential is present or the grant is PASSWORD or SAML_1; PKCE
    /// needs only a client id, while every other case needs both id and secret.
    /// </summary>
    protected internal override void ValidateClientCredentials() {
      if (StringUtil.IsNullOrEmpty(this.altCredential) && !StringUtil.EqualsIgnoreCase(grantType, "PASSWORD") && !StringUtil.EqualsIgnoreCase(grantType, "SAML_1")) {
        bool usePkce = StringUtil.EqualsIgnoreCase("AzureADPKCE", authScheme);
        if (usePkce && StringUtil.IsNullOrEmpty(clientId)) {
          throw ValidationHelper.CreateException("GetOAuthAccessToken", "The OAuthClientId value must be specified.", new object[0]);
        }
        if (!usePkce && (StringUtil.IsNullOrEmpty(clientId) || StringUtil.IsNullOrEmpty(this.clientSecret))) {
          throw ValidationHelper.CreateException("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.", new object[0]);
        }
      }
    }

    /// <summary>
    /// Sets the default templates and setting key names; each instance constructor replaces the
    /// four URL arrays.
    /// </summary>
    static AzureOAuthProvider() {
      AuthorizeUrls = new string[] {
        "https://login.microsoftonline.com/{0}/oauth2/authorize",
        "https://login.microsoftonline.com/{0}/oauth2/v2.0/authorize",
        "{0}/adfs/oauth2/authorize"
      };
      TokenUrls = new string[] {
        "https://login.microsoftonline.com/{0}/oauth2/token",
        "https://login.microsoftonline.com/{0}/oauth2/v2.0/token",
        "{0}/adfs/oauth2/token"
      };
      TokenExchangeUrls = new string[] {
        "https://login.microsoftonline.com/{0}/oauth2/token",
        "https://login.microsoftonline.com/{0}/oauth2/v2.0/token",
        "{0}/adfs/oauth2/token"
      };
      AdminConsentUrls = new string[] {
        "https://login.microsoftonline.com/{0}/adminconsent",
        "https://login.microsoftonline.com/{0}/v2.0/adminconsent"
      };
      AdfsServerKey = "ADFSServer";
      ApiVersionKey = "ApiVersion";
      IncludeNavigationPropertiesKey = "IncludeNavigationProperties";
      AzureTenantKey = "AzureTenant";
      TenantKey = "Tenant";
      UseDeprecatedTenantKey = "UseDeprecatedTenant";
      LocalRedirectUri = "http://localhost:33333";
    }
  }
}
