/*
 * Runs an OAuth token request as a fixed template. i and U call ET to read URL and grant settings
 * from the connection, then Ef to copy them and the credentials into the item. They then require a
 * request token URL for OAuth 1.0 and an access token URL, swap in the refresh URL for a REFRESH
 * grant and copy call inputs. Finally they run fq and call the given operation with the item.
 * Subclasses override ET, Ef and fq to change single steps while this order stays fixed.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using MelmeTro;
using MetaMelmeTro;
using CDP;
using CDPHTTP;
namespace dwo240f {
  internal class  JTh {
    /// <summary>
    /// Both public entry points turn off PushExtraOAuthParams and run the shared sequence with a
    /// fixed operation: i uses JfW, and j, through U, uses JfA.
    /// </summary>
    public void i(MelmeTro.RSBContext context, MelmeTro.RSBItem item) {
      item.SetAttr("PushExtraOAuthParams", "false");
      i(context, item, new JfW());
    }
    public void j(MelmeTro.RSBContext context, MelmeTro.RSBItem item) {
      item.SetAttr("PushExtraOAuthParams", "false");
      U(context, item, new JfA());
    }
    protected internal virtual void ET(MelmeTro.RSBContext context, MelmeTro.RSBItem item) {
      kE connection = (kE)context.GetObject("connection");
      bool skip = LA.Gh(connection.Wu("OAuthVersion"));
      if (!skip) {
        this.A = connection.Wu("OAuthVersion");
      }
      skip = LA.Gh(connection.Wu("OAuthAuthorizationUrl"));
      if (!skip) {
        d = connection.Wu("OAuthAuthorizationUrl");
      }
      skip = LA.Gh(connection.Wu("OAuthAccessTokenUrl"));
      if (!skip) {
        t = connection.Wu("OAuthAccessTokenUrl");
      }
      skip = LA.Gh(connection.Wu("OAuthRequestTokenUrl"));
      if (!skip) {
        n = connection.Wu("OAuthRequestTokenUrl");
      }
      skip = LA.Gh(connection.Wu("OAuthRefreshTokenURL"));
      if (!skip) {
        f = connection.Wu("OAuthRefreshTokenURL");
      }
      // The grant type comes from a connection value compared with scheme names in turn.
      // OAuthGrantType applies only when none matches, and Ef can still replace the result.
      skip = LA.Gh(connection.Wu("")) || (!LA.NL("AzurePassword", connection.Wu("")) && !LA.NL("OAuthPassword", connection.Wu("")));
      if (!skip) {
        this.W = "Password";
      }
      else {
        skip = LA.Gh(connection.Wu("")) || !LA.NL("OAuthClient", connection.Wu(""));
        if (!skip) {
          this.W = "Client";
        }
        else {
          skip = LA.Gh(connection.Wu("")) || !LA.NL("OAuthImplicit", connection.Wu(""));
          if (!skip) {
            this.W = "Implicit";
          }
          else {
            skip = LA.Gh(connection.Wu("")) || !LA.NL("OAuthSAML1", connection.Wu(""));
            if (!skip) {
              this.W = "SAML_1";
            }
            else {
              skip = LA.Gh(connection.Wu("")) || !LA.NL("OAuthSAML2", connection.Wu(""));
              if (!skip) {
                this.W = "SAML_2";
              }
              else {
                skip = LA.Gh(connection.Wu("OAuthGrantType"));
                if (!skip) {
                  this.W = connection.Wu("OAuthGrantType");
                }
              }
            }
          }
        }
      }
      skip = LA.Gh(connection.Wu(""));
      if (!skip) {
        this.O = connection.Wu("");
      }
    }
    protected internal virtual void Ef(MelmeTro.RSBContext context, MelmeTro.RSBItem item) {
      item.SetAttr("version", this.A);
      item.SetAttr("OAuthAuthorizationUrl", d);
      item.SetAttr("OAuthAccessTokenUrl", t);
      item.SetAttr("oauthversion", this.A);
      item.SetAttr("useEvdeFenCallback", ""+ this.T);
      // Jfs.m fills client_id, client_secret and callback_url, so they are read back only after it
      // returns.
      Jfs.m((kE)context.GetObject("connection"), item, X, V, y);
      Q = item.GetAttr("client_id");
      dfp = item.GetAttr("client_secret");
      M = item.GetAttr("callback_url");
      item.SetAttr("callbackurl", M);
      // The context input granttype beats the item's granttype, and both beat what ET chose.
      bool skip = LA.Gh(context.GetInput("granttype"));
      if (!skip) {
        this.W = context.GetInput("granttype");
      }
      else {
        skip = LA.Gh(item.GetAttr("granttype"));
        if (!skip) {
          this.W = item.GetAttr("granttype");
        }
      }
    }
    protected internal void U(MelmeTro.RSBContext context, MelmeTro.RSBItem item, MelmeTro.RSBOperation operation) {
      this.ET(context, item);
      this.Ef(context, item);
      item.SetAttr("granttype", this.W);
      bool skip = LA.Gh(this.A);
      if (!skip) {
        // Only OAuth 1.0 needs a request token URL; any other version, or no version at all, skips
        // this check.
        skip = !this.A.Equals("1.0") || !LA.Gh(n);
        if (!skip) {
          throw JfT.Q("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", new object[] {
});
        }
      }
      skip = !LA.Gh(t);
      if (!skip) {
        throw JfT.Q("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.", new object[] {
});
      }
      // For a refresh grant, the refresh URL replaces the access token URL sent with the request,
      // if one is set.
      skip = !LA.NL("REFRESH", this.W) || LA.Gh(f);
      if (!skip) {
        item.SetAttr("OAuthAccessTokenUrl", f);
      }
      skip = LA.Gh(context.GetInput("AuthToken"));
      if (!skip) {
        item.SetAttr("AuthToken", context.GetInput("AuthToken"));
      }
      skip = LA.Gh(context.GetInput("AuthSecret"));
      if (!skip) {
        item.SetAttr("AuthSecret", context.GetInput("AuthSecret"));
      }
      skip = LA.Gh(context.GetInput("OAuthVersion"));
      if (!skip) {
        item.SetAttr("OAuthVersion", context.GetInput("OAuthVersion"));
      }
      // fq runs last, after ET and Ef have set the grant type and the credentials it checks.
      this.fq();
      context.Call(operation, item);
    }
    protected internal void i(MelmeTro.RSBContext context, MelmeTro.RSBItem item, MelmeTro.RSBOperation operation) {
      this.ET(context, item);
      this.Ef(context, item);
      item.SetAttr("granttype", this.W);
      string authMode;
      bool skip = LA.Gh(this.A);
      if (!skip) {
        skip = !this.A.Equals("1.0") || !LA.Gh(n);
        if (!skip) {
          throw JfT.Q("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", new object[] {
});
        }
      }
      skip = !LA.Gh(t);
      if (!skip) {
        throw JfT.Q("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.", new object[] {
});
      }
      // Unlike U, this compares with string.Equals, so only an exact uppercase REFRESH switches
      // the URL.
      skip = !"REFRESH".Equals(this.W) || LA.Gh(f);
      if (!skip) {
        item.SetAttr("OAuthAccessTokenUrl", f);
      }
      skip = LA.Gh(context.GetInput("authmode"));
      if (!skip) {
        authMode = context.GetInput("authmode");
        // Any authmode other than web, in any letter case, becomes App.
        skip = !authMode.ToLower().Equals("web");
        if (!skip) {
          item.SetAttr("authmode", "Web");
        }
        else {
          item.SetAttr("authmode", "App");
        }
      }
      skip = LA.Gh(context.GetInput("Verifier"));
      if (!skip) {
        item.SetAttr("verifier", context.GetInput("Verifier"));
      }
      skip = LA.Gh(context.GetInput("AuthToken"));
      if (!skip) {
        item.SetAttr("AuthToken", context.GetInput("AuthToken"));
      }
      skip = LA.Gh(context.GetInput("AuthSecret"));
      if (!skip) {
        item.SetAttr("AuthSecret", context.GetInput("AuthSecret"));
      }
      skip = LA.Gh(context.GetInput("State"));
      if (!skip) {
        item.SetAttr("State", context.GetInput("State"));
      }
      skip = LA.Gh(context.GetInput("OAuthVersion"));
      if (!skip) {
        item.SetAttr("OAuthVersion", context.GetInput("OAuthVersion"));
      }
      this.fq();
      context.Call(operation, item);
    }
    protected internal virtual void fq() {
      // This passes when O is set, when the grant is PASSWORD or SAML_1, or when both client id
      // and client secret are present.
      bool valid = !LA.Gh(this.O) || LA.NL(this.W, "PASSWORD") || LA.NL(this.W, "SAML_1") || !LA.Gh(Q) && !LA.Gh(dfp);
      if (!valid) {
        throw JfT.Q("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.", new object[] {
});
      }
    }
    /// <summary>
    /// ET and Ef fill this state: M is the callback URL, Q the client id, dfp the client secret, W
    /// the grant type and A the OAuth version. d, t, n and f are the authorization, access token,
    /// request token and refresh URLs. X and V go to Jfs.m as the embedded client id and secret, y
    /// as the default callback, and T becomes useEvdeFenCallback.
    /// </summary>
    public string M = null;
    public string Q = null;
    public string dfp = null;
    public string W = null;
    public string A = null;
    public string d = null;
    public string t = null;
    public string n = null;
    public string f = null;
    public string V = null;
    public string X = null;
    public string y = Jfs.X;
    public string O = null;
    public bool T = false;
  }

}
