/*
 * Builds the Azure AD OAuth endpoints and request parameters for a connection. The constructor
 * rebuilds the URL template tables for the configured environment and resolves a first set of
 * endpoints. HK then picks the tenant, resource and ADFS server from connection and settings
 * values and resolves the endpoints again. HP writes the resource or scope parameters and chooses
 * base.I from the auth scheme. The URL tables are static, so each new instance overwrites them for
 * every other instance.
 */
using System;
using EvdeFen.ADO;
namespace lordaro {
  using Visonet.ODataProvider;
  using lordaro.Visonet;
  internal class AzureADOAuthProvider : Vmp {
    /// <summary>
    /// In each table, indexes 0 and 1 put the tenant into {0} and index 2 puts in an ADFS server
    /// base; the constructor replaces these defaults.
    /// </summary>
    public static string [] AuthorizeUrls = new string [] {"https://login.microsoftonline.com/{0}/oauth2/authorize", "https://login.microsoftonline.com/{0}/oauth2/v2.0/authorize", "{0}/adfs/oauth2/authorize"};
    public static string [] AccessTokenUrls = new string [] {"https://login.microsoftonline.com/{0}/oauth2/token", "https://login.microsoftonline.com/{0}/oauth2/v2.0/token", "{0}/adfs/oauth2/token"};
    public static string [] RefreshTokenUrls = new string [] {"https://login.microsoftonline.com/{0}/oauth2/token", "https://login.microsoftonline.com/{0}/oauth2/v2.0/token", "{0}/adfs/oauth2/token"};
    /// <summary>
    /// This table has only two entries, which is enough because ResolveEndpoints reads it only in
    /// the non-ADFS branch, where the index is 0 or 1.
    /// </summary>
    public static string [] AdminConsentUrls = new string [] {"https://login.microsoftonline.com/{0}/adminconsent", "https://login.microsoftonline.com/{0}/v2.0/adminconsent"};
    public static string AdfsServerProperty = "ADFSServer", ApiVersionProperty = "ApiVersion", IncludeNavigationPropertiesProperty = "IncludeNavigationProperties", AzureTenantProperty = "AzureTenant", TenantProperty = "Tenant", UseDeprecatedTenantProperty = "UseDeprecatedTenant", DefaultCallbackUrl = "http://localhost:33333";
    private string oauthEndpointVersion, authScheme;
    /// <summary>
    /// Tenant starts as "common", and HP throws for the CLIENT value of base.I if it is still
    /// exactly "common".
    /// </summary>
    public string AdfsServer = null, Resource = null, Tenant = "common", Scope = null;
    private bool adminConsent = false;
    public AzureADOAuthProvider(string resource, VId settings) {
      this.oauthEndpointVersion = settings.of("oauthendpointversion");
      base.O = "2.0";
      string environment = dN.Mc(settings.of("AzureEnvironment"), "GLOBAL");
      // Entries 0 and 1 are rebuilt from VmT for the chosen environment with versions 1 and 2,
      // keeping {0} for ResolveEndpoints to fill; the ADFS entry stays a fixed template.
      AuthorizeUrls = new string [] {VmT.h(environment, "{0}", 1), VmT.h(environment, "{0}", 2), "{0}/adfs/oauth2/authorize"};
      AccessTokenUrls = new string [] {VmT.p(environment, "{0}", 1), VmT.p(environment, "{0}", 2), "{0}/adfs/oauth2/token"};
      RefreshTokenUrls = new string [] {VmT.p(environment, "{0}", 1), VmT.p(environment, "{0}", 2), "{0}/adfs/oauth2/token"};
      AdminConsentUrls = new string [] {VmT.e(environment, "{0}", 1), VmT.e(environment, "{0}", 2)};
      // This resolves with the default tenant, because HK has not run yet; HK resolves again once
      // a tenant is chosen.
      ResolveEndpoints();
      SetErrorPaths(settings);
      // For endpoint version "2.0" the scope setting is stored instead of the resource argument,
      // and HP sends Resource in preference to Scope.
      if (dN.Md(this.oauthEndpointVersion, "2.0"))
        this.Scope = settings.of("scope");
      else
        this.Resource = resource;
    }
    public void RequestAdminConsent(VAz context, VId settings) {
      this.adminConsent = true;
      base.I = "CODE";
      j(context, settings, new Vmm());
    }
    public static void SetErrorPaths(VId settings) {
      settings.JD("errormessagepath", "/json/error_description");
      settings.JD("errorcodepath", "/json/error_codes");
    }
    protected internal override void HK(VAz context, VId settings) {
      RA connection = (RA)context.cV("connection");
      this.authScheme = connection.BB("");
      if (!dN.mo(connection.BB("AzureADResource")))
        this.Resource = connection.BB("AzureADResource");
      // With UseDeprecatedTenant allowed, the sources are tried in this order: connection Tenant,
      // settings Tenant, connection AzureTenant, settings AzureTenant. Without it, only the
      // AzureTenant sources are tried. If no source is accepted, Tenant keeps its current value.
      bool useTenant = dN.Me(settings.of(UseDeprecatedTenantProperty), true);
      if (!dN.mo(connection.BB(TenantProperty)) && useTenant)
        Tenant = connection.BB(TenantProperty);
      else if (!dN.mo(settings.of(TenantProperty)) && useTenant)
        Tenant = settings.of(TenantProperty);
      else if (!dN.mo(connection.BB(AzureTenantProperty)))
        Tenant = connection.BB(AzureTenantProperty);
      else if (!dN.mo(settings.of(AzureTenantProperty)))
        Tenant = settings.of(AzureTenantProperty);
      if (!dN.mo(connection.BB(AdfsServerProperty)))
        this.AdfsServer = dN.UU(connection.BB(AdfsServerProperty), true);
      // This recomputes the endpoints so that they use the tenant and ADFS server chosen above
      // before base.HK runs.
      if (!dN.mo(Tenant))
        ResolveEndpoints();
      base.HK(context, settings);
    }
    protected internal override void HP(VAz context, VId settings) {
      if (base.I == null && !dN.mo(settings.of("granttype")))
        base.I = settings.of("granttype");
      // Each value is written under both the oauthparam: and param: keys; scope is left out when
      // base.I is "PASSWORD".
      if (!dN.mo(this.Resource)) {
        settings.JT("oauthparam:resource", this.Resource);
        settings.JT("param:resource", this.Resource);
      } else if (!dN.mo(this.Scope) && !dN.Md(base.I, "PASSWORD")) {
	settings.JT("oauthparam:scope", this.Scope);
	settings.JT("param:scope", this.Scope);
      }
      // The scheme is read before base.HP runs and tested only after it.
      string scheme = dN.Mc(settings.of(""), this.authScheme);
      base.HP(context, settings);
      if (dN.Md(scheme, "AzureADOpenID")) {
        settings.JT("oauth_use_jwt", "false");
      }
      settings.JT("authscheme", "NONE");
      if (base.I != null && dN.Md(base.I, "CLIENT")) {
        if (dN.Md(this.oauthEndpointVersion, "2.0")) {
          if (!dN.mo(this.Scope) && !this.Scope.Contains("/.default") && this.Scope.IndexOf("https://") > -1) {
            string[] values = dN.nw(this.Scope, true, ' ');
            for (int i = 0; i < values.Length; ++i) {
              if (values[i].IndexOf("https://") == 0) {
                string _Scope = "https://" + dN.Rc(values[i]) + "/.default";
                settings.JT("oauthparam:scope", _Scope);
                settings.JT("param:scope", _Scope);
                break;
              }
            }
          }
          settings.JT("other_options", " ");
        }
        if(Tenant.Equals("common"))
          throw new gO("500", "When the client credential grant type, the Tenant must be specified!");
      }
      // Because this runs after the CLIENT block, the scope rewrite and the tenant check apply
      // only when base.I was already "CLIENT" before this point.
      if (dN.Md(this.authScheme, "AzureServicePrincipal") || dN.Md(this.authScheme, "AzureServicePrincipalCert")) {
        base.I = "CLIENT";
        settings.JT("other_options", " ");
        settings.JT("grant_type", "client");
      } else if (dN.Md(this.authScheme, "AzurePassword")) {
        // The value is "PASSWORD" unless the GrantType setting matches "SAML_1".
        string gt = "PASSWORD";
	string grantType = settings.of("GrantType");
	if (dN.Md(grantType, "SAML_1"))
	  gt = grantType;
        base.I = gt;
      } else if (base.I == null || this.adminConsent) {
        base.I = "CODE";
      }
    }
    private void ResolveEndpoints() {
      int index = dN.Md(this.oauthEndpointVersion, "2.0") ? 1 : 0;
      if (!dN.mo(this.AdfsServer)) {
	index = 2;
        if (!this.AdfsServer.ToLower().StartsWith("http:") && !this.AdfsServer.ToLower().StartsWith("https:")) {
          this.AdfsServer = "https://" + this.AdfsServer;
        }
        this.K = dN.TJ(AuthorizeUrls[index], new [] {this.AdfsServer});
        this.B = dN.TJ(AccessTokenUrls[index], new [] {this.AdfsServer});
        this.u = dN.TJ(RefreshTokenUrls[index], new [] {this.AdfsServer});
      } else {
        // When adminConsent is set, the authorize slot takes the admin consent template, while the
        // token and refresh slots are unchanged.
        this.K = dN.TJ(!this.adminConsent ? AuthorizeUrls[index] : AdminConsentUrls[index], new [] {Tenant});
        this.B = dN.TJ(AccessTokenUrls[index], new [] {Tenant});
        this.u = dN.TJ(RefreshTokenUrls[index], new [] {Tenant});
      }
    }
    protected internal override void un() {
      // These checks run only when base.N passes the check and base.I is neither "PASSWORD" nor
      // "SAML_1".
      if (dN.mo(base.N) && !dN.Md(base.I, "PASSWORD") && !dN.Md(base.I, "SAML_1")) {
        bool isPkce = dN.Md("AzureADPKCE", this.authScheme);
        // The PKCE scheme needs only h; every other scheme needs both h and base.L.
        if (isPkce && dN.mo(h)) {
          throw VBS.k("GetOAuthAccessToken", "The OAuthClientId value must be specified.");
        }
        if (!isPkce && (dN.mo(h) || dN.mo(base.L))) {
          throw VBS.k("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.");
        }
      }
    }
  }
}
