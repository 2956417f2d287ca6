/*
 * Runs an OAuth exchange in a fixed order. LoadEndpointSettings reads URLs, version, grant type
 * and credential from the connection. WriteClientParams copies them and the client settings into
 * the settings. The flow method then checks required URLs and copies request inputs,
 * ValidateCredentials checks the client credentials, and the given handler executes with the
 * settings. The three steps are virtual, so a subclass such as AzureOAuthClient can change
 * endpoints and grant type before the shared checks, and the public fields carry state from one
 * step to the next.
 */
using System;

namespace Archiving {
  internal class OAuthClientBase {
    /// <summary>
    /// Turns off PushExtraOAuthParams and runs RunAccessTokenFlow, which also copies the authmode,
    /// Verifier and State inputs.
    /// </summary>
    public void PushAuthorizationParams(IConnectionContext context, IConfigSource settings) {
      settings.Set("PushExtraOAuthParams", "false");
      this.RunAccessTokenFlow(context, settings, new OAuthAuthorizationAction());
    }
    /// <summary>
    /// Turns off PushExtraOAuthParams and runs RunAuthorizationFlow, which copies only the
    /// AuthToken, AuthSecret and OAuthVersion inputs.
    /// </summary>
    public void PushAccessTokenParams(IConnectionContext context, IConfigSource settings) {
      settings.Set("PushExtraOAuthParams", "false");
      RunAuthorizationFlow(context, settings, new OAuthAccessTokenAction());
    }
    /// <summary>
    /// Each connection setting overrides its field only when non-blank. Values set earlier, for
    /// example by AzureOAuthClient, survive when the connection leaves them empty.
    /// </summary>
    protected internal virtual void LoadEndpointSettings(IConnectionContext context, IConfigSource settings) {
      DbConnection2 connection = (DbConnection2)context.GetObject("connection");
      bool blank = StringUtil.IsBlank(connection.GetStringSetting("OAuthVersion"));
      if (!blank) {
        OAuthVersion = connection.GetStringSetting("OAuthVersion");
      }
      blank = StringUtil.IsBlank(connection.GetStringSetting("OAuthAuthorizationUrl"));
      if (!blank) {
        AuthorizationUrl = connection.GetStringSetting("OAuthAuthorizationUrl");
      }
      blank = StringUtil.IsBlank(connection.GetStringSetting("OAuthAccessTokenUrl"));
      if (!blank) {
        AccessTokenUrl = connection.GetStringSetting("OAuthAccessTokenUrl");
      }
      blank = StringUtil.IsBlank(connection.GetStringSetting("OAuthRequestTokenUrl"));
      if (!blank) {
        RequestTokenUrl = connection.GetStringSetting("OAuthRequestTokenUrl");
      }
      blank = StringUtil.IsBlank(connection.GetStringSetting("OAuthRefreshTokenURL"));
      if (!blank) {
        RefreshTokenUrl = connection.GetStringSetting("OAuthRefreshTokenURL");
      }
      // The grant type is chosen by the first match among AzurePassword, OAuthClient,
      // OAuthImplicit, OAuthSAML1 and OAuthSAML2; each must be set and match its own name, and
      // AzurePassword may also match OAuthPassword. After those comes a raw OAuthGrantType. If
      // nothing matches, GrantType keeps its prior value.
      blank = StringUtil.IsBlank(connection.GetStringSetting("AzurePassword")) || (!StringUtil.ContainsItem("AzurePassword", connection.GetStringSetting("AzurePassword")) && !StringUtil.ContainsItem("OAuthPassword", connection.GetStringSetting("AzurePassword")));
      if (!blank) {
        this.GrantType = "Password";
      } else {
        blank = StringUtil.IsBlank(connection.GetStringSetting("OAuthClient")) || !StringUtil.ContainsItem("OAuthClient", connection.GetStringSetting("OAuthClient"));
        if (!blank) {
          this.GrantType = "Client";
        } else {
          blank = StringUtil.IsBlank(connection.GetStringSetting("OAuthImplicit")) || !StringUtil.ContainsItem("OAuthImplicit", connection.GetStringSetting("OAuthImplicit"));
          if (!blank) {
            this.GrantType = "Implicit";
          } else {
            blank = StringUtil.IsBlank(connection.GetStringSetting("OAuthSAML1")) || !StringUtil.ContainsItem("OAuthSAML1", connection.GetStringSetting("OAuthSAML1"));
            if (!blank) {
              this.GrantType = "SAML_1";
            } else {
              blank = StringUtil.IsBlank(connection.GetStringSetting("OAuthSAML2")) || !StringUtil.ContainsItem("OAuthSAML2", connection.GetStringSetting("OAuthSAML2"));
              if (!blank) {
                this.GrantType = "SAML_2";
              } else {
                blank = StringUtil.IsBlank(connection.GetStringSetting("OAuthGrantType"));
                if (!blank) {
                  this.GrantType = connection.GetStringSetting("OAuthGrantType");
                }
              }
            }
          }
        }
      }
      // A non-blank value becomes Credential, which lets ValidateCredentials pass without a client
      // id and secret.
      blank = StringUtil.IsBlank(connection.GetStringSetting("DingTalkCDATACIPHERTEXT"));
      if (!blank) {
        Credential = connection.GetStringSetting("DingTalkCDATACIPHERTEXT");
      }
    }
    /// <summary>
    /// OAuthParamWriter later overwrites version with 2.0, while oauthversion keeps OAuthVersion.
    /// </summary>
    protected internal virtual void WriteClientParams(IConnectionContext context, IConfigSource settings) {
      settings.Set("version", OAuthVersion);
      settings.Set("OAuthAuthorizationUrl", AuthorizationUrl);
      settings.Set("OAuthAccessTokenUrl", AccessTokenUrl);
      settings.Set("oauthversion", OAuthVersion);
      settings.Set("useEvdeFenCallback", string.Concat((object)UseEvdeFenCallback));
      OAuthParamWriter.WriteParamsFromConnection((DbConnection2)context.GetObject("connection"), settings, EmbeddedClientId, EmbeddedClientSecret, DefaultCallbackUrl);
      // The client id, secret and callback are read back from what OAuthParamWriter resolved, so
      // they reflect the connection, the embedded values or the defaults.
      ClientId = settings.Get("client_id");
      ClientSecret = settings.Get("client_secret");
      CallbackUrl = settings.Get("callback_url");
      settings.Set("callbackurl", CallbackUrl);
      // A granttype input beats the granttype setting, and both beat what LoadEndpointSettings
      // chose.
      if (!StringUtil.IsBlank(context.GetInput("granttype"))) {
        GrantType = context.GetInput("granttype");
      } else {
        if (!StringUtil.IsBlank(settings.Get("granttype"))) {
          GrantType = settings.Get("granttype");
        }
      }
    }
    protected internal void RunAuthorizationFlow(IConnectionContext context, IConfigSource settings, IRequestHandler handler) {
      LoadEndpointSettings(context, settings);
      WriteClientParams(context, settings);
      // This is written after WriteClientParams, so the handler sees the grant type a subclass
      // settled on.
      settings.Set("granttype", GrantType);
      // Only version 1.0 needs a request token URL, and a blank version skips that check. The
      // access token URL is required for every version.
      bool valid = StringUtil.IsBlank(OAuthVersion);
      if (!valid) {
        valid = !OAuthVersion.Equals("1.0") || !StringUtil.IsBlank(RequestTokenUrl);
        if (!valid) {
          throw OAuthResources.CreateTimeoutError("The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", new object[0]);
        }
      }
      valid = !StringUtil.IsBlank(AccessTokenUrl);
      if (!valid) {
        throw OAuthResources.CreateTimeoutError("The OAuthAccessTokenURL must be specified.", new object[0]);
      }
      // For a grant type matching REFRESH, a configured refresh URL replaces the access token URL
      // in settings. The AccessTokenUrl field itself is unchanged.
      valid = !StringUtil.ContainsItem("REFRESH", GrantType) || StringUtil.IsBlank(RefreshTokenUrl);
      if (!valid) {
        settings.Set("OAuthAccessTokenUrl", RefreshTokenUrl);
      }
      valid = StringUtil.IsBlank(context.GetInput("AuthToken"));
      if (!valid) {
        settings.Set("AuthToken", context.GetInput("AuthToken"));
      }
      valid = StringUtil.IsBlank(context.GetInput("AuthSecret"));
      if (!valid) {
        settings.Set("AuthSecret", context.GetInput("AuthSecret"));
      }
      valid = StringUtil.IsBlank(context.GetInput("OAuthVersion"));
      if (!valid) {
        settings.Set("OAuthVersion", context.GetInput("OAuthVersion"));
      }
      // This runs last, after the inputs are copied, so it sees the ClientId, ClientSecret and
      // GrantType that WriteClientParams settled.
      ValidateCredentials();
      context.Execute(handler, settings);
    }
    protected internal void RunAccessTokenFlow(IConnectionContext context, IConfigSource settings, IRequestHandler handler) {
      LoadEndpointSettings(context, settings);
      WriteClientParams(context, settings);
      settings.Set("granttype", GrantType);
      bool valid = StringUtil.IsBlank(OAuthVersion);
      if (!valid) {
        valid = !OAuthVersion.Equals("1.0") || !StringUtil.IsBlank(RequestTokenUrl);
        if (!valid) {
          throw OAuthResources.CreateTimeoutError("The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", new object[0]);
        }
      }
      valid = !StringUtil.IsBlank(AccessTokenUrl);
      if (!valid) {
        throw OAuthResources.CreateTimeoutError("The OAuthAccessTokenURL must be specified.", new object[0]);
      }
      // Unlike RunAuthorizationFlow, this is an exact, case-sensitive match, so only the value
      // REFRESH triggers the swap.
      valid = !"REFRESH".Equals(GrantType) || StringUtil.IsBlank(RefreshTokenUrl);
      if (!valid) {
        settings.Set("OAuthAccessTokenUrl", RefreshTokenUrl);
      }
      valid = StringUtil.IsBlank(context.GetInput("authmode"));
      if (!valid) {
        string authMode = context.GetInput("authmode");
        // web in any case becomes Web; every other non-blank value becomes App.
        if (authMode.ToLower().Equals("web")) {
          settings.Set("authmode", "Web");
        } else {
          settings.Set("authmode", "App");
        }
      }
      valid = StringUtil.IsBlank(context.GetInput("Verifier"));
      if (!valid) {
        settings.Set("verifier", context.GetInput("Verifier"));
      }
      valid = StringUtil.IsBlank(context.GetInput("AuthToken"));
      if (!valid) {
        settings.Set("AuthToken", context.GetInput("AuthToken"));
      }
      valid = StringUtil.IsBlank(context.GetInput("AuthSecret"));
      if (!valid) {
        settings.Set("AuthSecret", context.GetInput("AuthSecret"));
      }
      valid = StringUtil.IsBlank(context.GetInput("State"));
      if (!valid) {
        settings.Set("State", context.GetInput("State"));
      }
      valid = StringUtil.IsBlank(context.GetInput("OAuthVersion"));
      if (!valid) {
        settings.Set("OAuthVersion", context.GetInput("OAuthVersion"));
      }
      ValidateCredentials();
      context.Execute(handler, settings);
    }
    protected internal virtual void ValidateCredentials() {
      // Passes when a Credential exists, when the grant type contains PASSWORD or SAML_1, or when
      // both client id and secret are set.
      bool valid = !StringUtil.IsBlank(Credential) || StringUtil.ContainsItem(GrantType, "PASSWORD") || StringUtil.ContainsItem(GrantType, "SAML_1") || (!StringUtil.IsBlank(ClientId) && !StringUtil.IsBlank(ClientSecret));
      if (!valid) {
        throw OAuthResources.CreateProtocolError("The OAuthClientId and OAuthClientSecret values must be specified.", new object[0]);
      }
    }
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
    /// Encrypted embedded credentials handed to OAuthParamWriter. They are decrypted only when the
    /// connection has no client id and no secret of its own.
    /// </summary>
    public string EmbeddedClientSecret = null;
    public string EmbeddedClientId = null;
    /// <summary>
    /// Fallback callback used when neither the settings nor the connection give a CallbackUrl.
    /// </summary>
    public string DefaultCallbackUrl = OAuthParamWriter.LocalCallbackUrl;
    public string Credential = null;
    public bool UseEvdeFenCallback = false;
  }
}
