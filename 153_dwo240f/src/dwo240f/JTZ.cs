/*
 * Configures the base OAuth flow for Azure AD and ADFS sign-in. The constructor picks endpoint
 * templates for the configured environment and endpoint version. ET then resolves the tenant,
 * resource and ADFS server and rebuilds the authorization, token and refresh URLs before deferring
 * to the base, so explicit URL settings in the base win. Ef fills resource or scope parameters and
 * lets the base copy credentials, then settles the grant type, and fq checks that the credentials
 * that grant needs are present.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using MelmeTro;
using MetaMelmeTro;
using CDP;
using CDPHTTP;
namespace dwo240f {
  internal class  JTZ : dwo240f.JTh {
    /// <summary>
    /// Endpoint templates are indexed 0 for the v1 endpoint, 1 for v2.0 and 2 for ADFS: k holds
    /// authorization URLs, w token URLs and a refresh URLs. b holds only the two admin-consent
    /// URLs, so it has no ADFS entry. They are static, so each constructor call replaces them for
    /// every instance.
    /// </summary>
    public static string[] k;
    public static string[] w;
    public static string[] a;
    public static string[] b;
    /// <summary>
    /// These are attribute key names. Q and f hide the base fields of the same names, which is why
    /// the client id and refresh URL are reached as base.Q and base.f.
    /// </summary>
    public static string J;
    public static string Y;
    public static string x;
    public static string Q;
    public static string f;
    public static string dfq;
    public static string A;
    /// <summary>
    /// c holds the ADFS server, V the resource and E the scope, and S is the tenant, which falls
    /// back to common. V hides the base V, so the value the base passes to Jfs.m is not this one.
    /// </summary>
    public string c = null;
    public string V = null;
    public string S = "common";
    public string E = null;
    private string endpointVersion;
    private string authScheme;
    private bool adminConsent = false;
    static JTZ() {
      k = new string[] {
  "https://login.microsoftonline.com/{0}/oauth2/authorize", "https://login.microsoftonline.com/{0}/oauth2/v2.0/authorize", "{0}/adfs/oauth2/authorize"
};
      w = new string[] {
  "https://login.microsoftonline.com/{0}/oauth2/token", "https://login.microsoftonline.com/{0}/oauth2/v2.0/token", "{0}/adfs/oauth2/token"
};
      a = new string[] {
  "https://login.microsoftonline.com/{0}/oauth2/token", "https://login.microsoftonline.com/{0}/oauth2/v2.0/token", "{0}/adfs/oauth2/token"
};
      b = new string[] {
  "https://login.microsoftonline.com/{0}/adminconsent", "https://login.microsoftonline.com/{0}/v2.0/adminconsent"
};
      J = "ADFSServer";
      Y = "ApiVersion";
      x = "IncludeNavigationProperties";
      Q = "AzureTenant";
      f = "Tenant";
      dfq = "UseDeprecatedTenant";
      A = "http://localhost:33333";
    }
    public  JTZ(string resource, MelmeTro.RSBItem item) {
      this.endpointVersion = item.GetAttr("oauthendpointversion");
      // The static A here is a key name, so the OAuth version has to be set through base.A.
      base.A = "2.0";
      string environment = LA.LU(item.GetAttr("AzureEnvironment"), "GLOBAL");
      k = new string[] {
  JfX.Ws(environment, "{0}", 1), JfX.Ws(environment, "{0}", 2), "{0}/adfs/oauth2/authorize"
};
      w = new string[] {
  JfX.Wg(environment, "{0}", 1), JfX.Wg(environment, "{0}", 2), "{0}/adfs/oauth2/token"
};
      a = new string[] {
  JfX.Wg(environment, "{0}", 1), JfX.Wg(environment, "{0}", 2), "{0}/adfs/oauth2/token"
};
      b = new string[] {
  JfX.WJ(environment, "{0}", 1), JfX.WJ(environment, "{0}", 2)
};
      // c is still null here, so the first URLs are built from the common tenant; ET rebuilds them
      // once the real tenant is known.
      SetEndpoints();
      K(item);
      bool skip = !LA.NL(this.endpointVersion, "2.0");
      if (!skip) {
        this.E = item.GetAttr("scope");
      }
      else {
        V = resource;
      }
    }
    public static void K(MelmeTro.RSBItem item) {
      item.AppendAttr("errormessagepath", "/json/error_description");
      item.AppendAttr("errorcodepath", "/json/error_codes");
    }
    protected internal override void ET(MelmeTro.RSBContext context, MelmeTro.RSBItem item) {
      kE connection = (kE)context.GetObject("connection");
      authScheme = connection.Wu("");
      bool useTenant;
      bool skip = LA.Gh(connection.Wu("AzureADResource"));
      if (!skip) {
        V = connection.Wu("AzureADResource");
      }
      // Tenant precedence is connection Tenant, then item Tenant, both ignored when
      // UseDeprecatedTenant is false, then connection AzureTenant, then item AzureTenant. If all
      // are empty, S keeps its prior value.
      useTenant = LA.LS(item.GetAttr(dfq), true);
      skip = LA.Gh(connection.Wu(f)) || !useTenant;
      if (!skip) {
        S = connection.Wu(f);
      }
      else {
        skip = LA.Gh(item.GetAttr(f)) || !useTenant;
        if (!skip) {
          S = item.GetAttr(f);
        }
        else {
          skip = LA.Gh(connection.Wu(Q));
          if (!skip) {
            S = connection.Wu(Q);
          }
          else {
            skip = LA.Gh(item.GetAttr(Q));
            if (!skip) {
              S = item.GetAttr(Q);
            }
          }
        }
      }
      skip = LA.Gh(connection.Wu(J));
      if (!skip) {
        c = LA.ND(connection.Wu(J), true);
      }
      // This runs before base.ET, so explicit OAuthAuthorizationUrl, OAuthAccessTokenUrl and
      // OAuthRefreshTokenURL settings overwrite the derived URLs.
      skip = LA.Gh(S);
      if (!skip) {
        SetEndpoints();
      }
      base.ET(context, item);
    }
    protected internal override void Ef(MelmeTro.RSBContext context, MelmeTro.RSBItem item) {
      string scheme;
      string[] scopes;
      int index;
      string scope, grantType, requestedGrantType;
      bool skip = base.W != null || LA.Gh(item.GetAttr("granttype"));
      if (!skip) {
        base.W = item.GetAttr("granttype");
      }
      // A resource takes priority; scope is sent only when no resource is set and the grant is not
      // PASSWORD.
      skip = LA.Gh(V);
      if (!skip) {
        item.SetAttr("oauthparam:resource", V);
        item.SetAttr("param:resource", V);
      }
      else {
        skip = LA.Gh(this.E) || LA.NL(base.W, "PASSWORD");
        if (!skip) {
          item.SetAttr("oauthparam:scope", this.E);
          item.SetAttr("param:scope", this.E);
        }
      }
      scheme = LA.LU(item.GetAttr("authscheme"), authScheme);
      base.Ef(context, item);
      // This is applied after base.Ef because Jfs.n, reached through it, may have set
      // oauth_use_jwt to true.
      skip = !LA.NL(scheme, "AzureADOpenID");
      if (!skip) {
        item.SetAttr("oauth_use_jwt", "false");
      }
      item.SetAttr("authscheme", "NONE");
      skip = base.W == null || !LA.NL(base.W, "CLIENT");
      if (!skip) {
        skip = !LA.NL(this.endpointVersion, "2.0");
        if (!skip) {
          skip = LA.Gh(this.E) || this.E.Contains("/.default") || !(this.E.IndexOf("https://") > -1);
          if (!skip) {
            scopes = LA.oq(this.E, true, ' ');
            for (index = 0; index < scopes.Length; index++) {
              skip = !(scopes[index].IndexOf("https://") == 0);
              if (!skip) {
                scope = "https://" + LA.jj(scopes[index]) + "/.default";
                item.SetAttr("oauthparam:scope", scope);
                item.SetAttr("param:scope", scope);
                break;
              }
            }
          }
          item.SetAttr("other_options", " ");
        }
        // Client credentials cannot use the common tenant, so ET must have resolved a specific
        // tenant.
        skip = !S.Equals("common");
        if (!skip) {
          throw new MelmeTro.RSBException("500", "When the client credential grant type, the Tenant must be specified!");
        }
      }
      // Service principal schemes force CLIENT, and AzurePassword gives PASSWORD unless the item
      // asks for SAML_1. Otherwise CODE is used when no grant is set yet. U and i write the result
      // into granttype.
      skip = !LA.NL(authScheme, "AzureServicePrincipal") && !LA.NL(authScheme, "AzureServicePrincipalCert");
      if (!skip) {
        base.W = "CLIENT";
        item.SetAttr("other_options", " ");
        item.SetAttr("grant_type", "client");
      }
      else {
        skip = !LA.NL(authScheme, "AzurePassword");
        if (!skip) {
          grantType = "PASSWORD";
          requestedGrantType = item.GetAttr("GrantType");
          skip = !LA.NL(requestedGrantType, "SAML_1");
          if (!skip) {
            grantType = requestedGrantType;
          }
          base.W = grantType;
        }
        else {
          skip = base.W != null && !adminConsent;
          if (!skip) {
            base.W = "CODE";
          }
        }
      }
    }
    private void SetEndpoints() {
      // Index 0 or 1 is chosen by endpoint version, or 2 when an ADFS server is set, and that
      // server or tenant fills the {0} of each template. For example, version 2.0 with tenant
      // common and no ADFS server yields the v2.0 authorization and token templates filled with
      // common.
      int index = LA.NL(this.endpointVersion, "2.0") ? 1 : 0;
      bool skip = LA.Gh(c);
      if (!skip) {
        index = 2;
        skip = c.ToLower().StartsWith("http:") || c.ToLower().StartsWith("https:");
        if (!skip) {
          c = "https://" + c;
        }
        d = LA.EV(k[index], new string[] {
  c
});
        t = LA.EV(w[index], new string[] {
  c
});
        base.f = LA.EV(a[index], new string[] {
  c
});
      }
      else {
        d = LA.EV(adminConsent ? b[index] : k[index], new string[] {
  S
});
        t = LA.EV(w[index], new string[] {
  S
});
        base.f = LA.EV(a[index], new string[] {
  S
});
      }
    }
    protected internal override void fq() {
      bool isPkce;
      // No check is needed when O is set or the grant is PASSWORD or SAML_1. Otherwise PKCE
      // requires only the client id, and any other scheme requires both the client id and the
      // client secret.
      bool valid = !LA.Gh(this.O) || LA.NL(base.W, "PASSWORD") || LA.NL(base.W, "SAML_1");
      if (!valid) {
        isPkce = LA.NL("AzureADPKCE", authScheme);
        valid = !isPkce || !LA.Gh(base.Q);
        if (!valid) {
          throw JfT.Q("GetOAuthAccessToken", "The OAuthClientId value must be specified.", new object[] {
});
        }
        valid = isPkce || !LA.Gh(base.Q) && !LA.Gh(dfp);
        if (!valid) {
          throw JfT.Q("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.", new object[] {
});
        }
      }
    }
  }

}
