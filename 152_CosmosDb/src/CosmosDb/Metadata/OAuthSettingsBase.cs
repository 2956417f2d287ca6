/*
 * Holds shared OAuth settings and runs the two request flows built on them. Each flow first calls
 * ReadConnectionSettings, which copies optional OAuth URLs, the version and the grant type from
 * the connection. It then calls WriteRequestParams, which writes them into the request properties
 * and reads back the client id, secret and callback; subclasses override both to add their own
 * values. The flows then write granttype, check the required URLs and credentials, copy optional
 * tokens from the context into props and hand props with the auth step to context.Xa.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace CosmosDb.Metadata {
  internal class OAuthSettingsBase {
    
public string CallbackUrl = null;
public string ClientId = null;
public string ClientSecret = null;
public string GrantType = null;
public string OAuthVersion = null;
public string AuthorizationUrl = null;
public string AccessTokenUrl = null;
public string RequestTokenUrl = null;
public string RefreshTokenUrl = null;
/// <summary>
/// Auth-mode flow with a new sti step; it also forwards authmode, verifier and state.
/// </summary>
public void AuthenticateWithAuthMode(RequestContext context,ConnectionProperties props) {
ExecuteAuthModeRequest(context,props,new sti());
}
/// <summary>
/// Grant flow with a new stB step.
/// </summary>
public void AuthenticateWithGrant(RequestContext context, ConnectionProperties props) {
ExecuteGrantRequest(context,props,new stB());
}
/// <summary>
/// Each value is copied only when the connection supplies one, so field defaults and values already
/// set by a subclass survive when it is absent.
/// </summary>
protected internal virtual void ReadConnectionSettings(RequestContext context, ConnectionProperties props) {
ConnectionSettings connection = (ConnectionSettings)context.rN("connection");
bool skip = ConnectionStringUtil.cI(connection.dv("OAuthVersion"));
if (!skip) {
OAuthVersion = connection.dv("OAuthVersion");
}
skip = ConnectionStringUtil.cI(connection.dv("OAuthAuthorizationUrl"));
if (!skip) {
AuthorizationUrl = connection.dv("OAuthAuthorizationUrl");
}
skip = ConnectionStringUtil.cI(connection.dv("OAuthAccessTokenUrl"));
if (!skip) {
AccessTokenUrl = connection.dv("OAuthAccessTokenUrl");
}
skip = ConnectionStringUtil.cI(connection.dv("OAuthRequestTokenUrl"));
if (!skip) {
RequestTokenUrl = connection.dv("OAuthRequestTokenUrl");
}
skip = ConnectionStringUtil.cI(connection.dv("OAuthRefreshTokenURL"));
if (!skip) {
RefreshTokenUrl = connection.dv("OAuthRefreshTokenURL");
}
// The grant type is mapped from one connection value, tested in order against AzurePassword or
// OAuthPassword, OAuthClient, OAuthImplicit, OAuthSAML1 and OAuthSAML2. Only when none matches is
// an explicit OAuthGrantType value used.
skip = ConnectionStringUtil.cI(connection.dv("")) || !ConnectionStringUtil.jA("AzurePassword",connection.dv("")) && !ConnectionStringUtil.jA("OAuthPassword",connection.dv(""));
if (!skip) {
this.GrantType = "Password";
}else {
    skip = ConnectionStringUtil.cI(connection.dv(""))  ||  !ConnectionStringUtil.jA("OAuthClient",connection.dv(""));
    if (!skip) {
      this.GrantType = "Client";
    }else {
    skip = ConnectionStringUtil.cI(connection.dv(""))  ||  !ConnectionStringUtil.jA("OAuthImplicit",connection.dv(""));
    if (!skip) {
      this.GrantType = "Implicit";
    }else {
    skip = ConnectionStringUtil.cI(connection.dv(""))  ||  !ConnectionStringUtil.jA("OAuthSAML1",connection.dv(""));
    if (!skip) {
      this.GrantType = "SAML_1";
    }else {
    skip = ConnectionStringUtil.cI(connection.dv(""))  ||  !ConnectionStringUtil.jA("OAuthSAML2",connection.dv(""));
    if (!skip) {
      this.GrantType = "SAML_2";
    }else {
    skip = ConnectionStringUtil.cI(connection.dv("OAuthGrantType"));
    if (!skip) {
      this.GrantType = connection.dv("OAuthGrantType");
    }
    }
    }
    }
    }
}
      skip = ConnectionStringUtil.cI(connection.dv(""));
      if (!skip) {
        Scope = connection.dv("");
      }
    }
    /// <summary>
    /// Writes the version and URLs into props and then calls OAuthDefaults.F. client_id,
    /// client_secret and callback_url are read back from props after F, so they reflect whatever F
    /// has written.
    /// </summary>
    protected internal virtual void WriteRequestParams(RequestContext context, ConnectionProperties props) {
      props.UN("version",this.OAuthVersion);
      props.UN("OAuthAuthorizationUrl",AuthorizationUrl);
      props.UN("OAuthAccessTokenUrl",AccessTokenUrl);
      props.UN("oauthversion",this.OAuthVersion);
      props.UN("useEvdeFenCallback",string.Concat(UseEvdeFenCallback));
      OAuthDefaults.F((ConnectionSettings)context.rN("connection"),props,SecretKeyName,TokenKeyName,DefaultPrefix);
      ClientId = props.rw("client_id");
      ClientSecret = props.rw("client_secret");
      CallbackUrl = props.rw("callback_url");
      props.UN("callbackurl",CallbackUrl);
      // A granttype on the context overrides one in props; with neither, GrantType keeps the value
      // from ReadConnectionSettings or a subclass.
      bool skip = ConnectionStringUtil.cI(context.rS("granttype"));
      if (!skip) {
        this.GrantType = context.rS("granttype");
        
      }else {
        skip = ConnectionStringUtil.cI(props.rw("granttype"));
        if (!skip) {
          this.GrantType = props.rw("granttype");
        }
        
      }
      
    }
    /// <summary>
    /// Settings are read and written before any check, so subclass values take part in validation,
    /// and granttype is written back before context.Xa receives props.
    /// </summary>
    protected internal void ExecuteGrantRequest(RequestContext context, ConnectionProperties props, IAuthStep step) {
      ReadConnectionSettings(context,props);
      WriteRequestParams(context,props);
      props.UN("granttype",this.GrantType);
      bool skip = ConnectionStringUtil.cI(this.OAuthVersion);
      if (!skip) {
        // OAuth 1.0 needs a request-token URL; an unset version skips this check.
        skip = !this.OAuthVersion.Equals("1.0") || !ConnectionStringUtil.cI(RequestTokenUrl);
        if (!skip) {
          throw OAuthErrors.c("GetOAuthAccessToken","The OAuthRequestTokenURL must be specified when using OAuth version 1.0.",new object[0]);
        }
      }
      // Both flows need an access-token URL and throw without one.
      skip = !ConnectionStringUtil.cI(AccessTokenUrl);
      if (!skip) {
        throw OAuthErrors.c("GetOAuthAccessToken","The OAuthAccessTokenURL must be specified.",new object[0]);
      }
      // For the REFRESH grant, the refresh URL replaces the access-token URL in props; the
      // AccessTokenUrl field itself is left unchanged.
      skip = !ConnectionStringUtil.jA("REFRESH",this.GrantType) || ConnectionStringUtil.cI(RefreshTokenUrl);
      if (!skip) {
        props.UN("OAuthAccessTokenUrl",RefreshTokenUrl);
      }
      // Credentials are demanded only when Scope is not set and the grant is neither PASSWORD nor
      // SAML_1. In that case both ClientId and ClientSecret must pass cI, and missing either one
      // throws.
      skip = !ConnectionStringUtil.cI(Scope) || ConnectionStringUtil.jA(this.GrantType,"PASSWORD") || ConnectionStringUtil.jA(this.GrantType,"SAML_1") || !ConnectionStringUtil.cI(ClientId) && !ConnectionStringUtil.cI(ClientSecret);
      if (!skip) {
        throw OAuthErrors.c("GetOAuthAccessToken","The OAuthClientId and OAuthClientSecret values must be specified.",new object[0]);
      }
      // The optional context values AuthToken, AuthSecret and OAuthVersion are copied into props
      // only when present.
      skip = ConnectionStringUtil.cI(context.rS("AuthToken"));
      if (!skip) {
        props.UN("AuthToken",context.rS("AuthToken"));
      }
      skip = ConnectionStringUtil.cI(context.rS("AuthSecret"));
      if (!skip) {
        props.UN("AuthSecret",context.rS("AuthSecret"));
      }
      skip = ConnectionStringUtil.cI(context.rS("OAuthVersion"));
      if (!skip) {
        props.UN("OAuthVersion",context.rS("OAuthVersion"));
      }
      context.Xa(step,props);
    }
    /// <summary>
    /// Takes the same steps and checks as ExecuteGrantRequest, and also forwards authmode, Verifier
    /// and State.
    /// </summary>
    protected internal void ExecuteAuthModeRequest(RequestContext context, ConnectionProperties props, IAuthStep step) {
      ReadConnectionSettings(context,props);
      WriteRequestParams(context,props);
      props.UN("granttype",this.GrantType);
      bool skip = ConnectionStringUtil.cI(this.OAuthVersion);
      if (!skip) {
        skip = !this.OAuthVersion.Equals("1.0") || !ConnectionStringUtil.cI(RequestTokenUrl);
        if (!skip) {
          throw OAuthErrors.c("GetOAuthAccessToken","The OAuthRequestTokenURL must be specified when using OAuth version 1.0.",new object[0]);
        }
      }
      skip = !ConnectionStringUtil.cI(AccessTokenUrl);
      if (!skip) {
        throw OAuthErrors.c("GetOAuthAccessToken","The OAuthAccessTokenURL must be specified.",new object[0]);
      }
      // Unlike the grant flow, this uses string.Equals, which is case-sensitive, so only an exact
      // "REFRESH" swaps in the refresh URL.
      skip = !"REFRESH".Equals(this.GrantType) || ConnectionStringUtil.cI(RefreshTokenUrl);
      if (!skip) {
        props.UN("OAuthAccessTokenUrl",RefreshTokenUrl);
      }
      skip = !ConnectionStringUtil.cI(Scope) || ConnectionStringUtil.jA(this.GrantType,"PASSWORD") || ConnectionStringUtil.jA(this.GrantType,"SAML_1") || !ConnectionStringUtil.cI(ClientId) && !ConnectionStringUtil.cI(ClientSecret);
      if (!skip) {
        throw OAuthErrors.c("GetOAuthAccessToken","The OAuthClientId and OAuthClientSecret values must be specified.",new object[0]);
      }
      skip = ConnectionStringUtil.cI(context.rS("authmode"));
      if (!skip) {
        string authMode = context.rS("authmode");
        // An authmode of "web" in any letter case becomes Web; any other value that passes the
        // check becomes App.
        skip = !authMode.ToLower().Equals("web");
        if (!skip) {
          props.UN("authmode","Web");
        }else {
          props.UN("authmode","App");
        }
      }
      skip = ConnectionStringUtil.cI(context.rS("Verifier"));
      if (!skip) {
        props.UN("verifier",context.rS("Verifier"));
      }
      skip = ConnectionStringUtil.cI(context.rS("AuthToken"));
      if (!skip) {
        props.UN("AuthToken",context.rS("AuthToken"));
      }
      skip = ConnectionStringUtil.cI(context.rS("AuthSecret"));
      if (!skip) {
        props.UN("AuthSecret",context.rS("AuthSecret"));
      }
      skip = ConnectionStringUtil.cI(context.rS("State"));
      if (!skip) {
        props.UN("State",context.rS("State"));
      }
      skip = ConnectionStringUtil.cI(context.rS("OAuthVersion"));
      if (!skip) {
        props.UN("OAuthVersion",context.rS("OAuthVersion"));
      }
      context.Xa(step,props);
    }
    /// <summary>
    /// WriteRequestParams writes this flag to props as its string form.
    /// </summary>
    public bool UseEvdeFenCallback = false;
    /// <summary>
    /// WriteRequestParams passes these key names and the prefix to OAuthDefaults.F.
    /// </summary>
    public string TokenKeyName = null;
    public string SecretKeyName = null;
    public string DefaultPrefix = OAuthDefaults.m;
    /// <summary>
    /// A set Scope lifts the client id and secret requirement in both flows.
    /// </summary>
    public string Scope = null;
    
  
  }
  
}
