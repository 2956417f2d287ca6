/*
 * Fills OAuth request settings from a settings store: access and refresh tokens, scope, callback
 * URL, client id and secret, auth scheme and JWT certificate options. For most values, what the
 * settings already hold wins over the store, and the store wins over a passed default.
 * WriteTokenAndRefreshParams calls WriteClientCredentialParams, which calls WriteJwtParams, so
 * both entry points run all three. When the store has no client id or secret, embedded encrypted
 * credentials are decrypted once and cached back in the store.
 */
using System;

namespace Archiving {
  internal class OAuthParamWriter {
    public static string LocalCallbackUrl = "http://localhost:33333";
    public static void WriteAccessParams(ISettingsStore store, IConfigSource settings, string encryptedClientId, string encryptedClientSecret) {
      // Uses LocalCallbackUrl as the last-resort callback.
      WriteTokenAndRefreshParams(store, settings, encryptedClientId, encryptedClientSecret, LocalCallbackUrl);
    }
    public static void WriteParamsFromConnection(DbConnection2 connection, IConfigSource settings, string encryptedClientId, string encryptedClientSecret, string callbackUrl) {
      // Wraps the connection in a SettingsAdapter so it can be read as a store.
      WriteTokenAndRefreshParams(new SettingsAdapter(connection), settings, encryptedClientId, encryptedClientSecret, callbackUrl);
    }
    public static void WriteTokenAndRefreshParams(ISettingsStore store, IConfigSource settings, string encryptedClientId, string encryptedClientSecret, string callbackUrl) {
      // Tokens given in settings take precedence over stored ones, and either is copied under the
      // names token and refresh_token.
      if (!StringUtil.IsBlank(settings.Get("OAuthAccessToken"))) {
        settings.Set("token", settings.Get("OAuthAccessToken"));
      } else {
        if (!StringUtil.IsBlank(store.ResolveKey("OAuthAccessToken"))) {
          settings.Set("token", store.ResolveKey("OAuthAccessToken"));
        }
      }
      if (!StringUtil.IsBlank(settings.Get("OAuthRefreshToken"))) {
        settings.Set("refresh_token", settings.Get("OAuthRefreshToken"));
      } else {
        if (!StringUtil.IsBlank(store.ResolveKey("OAuthRefreshToken"))) {
          settings.Set("refresh_token", store.ResolveKey("OAuthRefreshToken"));
        }
      }
      // Forces version 2.0, replacing any version written before this call.
      settings.Set("version", "2.0");
      WriteClientCredentialParams(store, settings, encryptedClientId, encryptedClientSecret, callbackUrl);
    }
    public static void WriteClientCredentialParams(ISettingsStore store, IConfigSource settings, string encryptedClientId, string encryptedClientSecret, string callbackUrl) {
      // A scope from the store only fills a blank scope. The callback prefers the settings'
      // CallbackUrl, then the store's, then the callbackUrl argument.
      if (StringUtil.IsBlank(settings.Get("scope")) && !StringUtil.IsBlank(store.ResolveKey("scope"))) {
        settings.Set("scope", store.ResolveKey("scope"));
      }
      if (!StringUtil.IsBlank(store.ResolveKey("OAuthLaunchBrowserCmd"))) {
        settings.Set("launch_browser_cmd", store.ResolveKey("OAuthLaunchBrowserCmd"));
      }
      if (!StringUtil.IsBlank(settings.Get("CallbackUrl"))) {
        settings.Set("callback_url", settings.Get("CallbackUrl"));
      } else {
        if (!StringUtil.IsBlank(store.ResolveKey("CallbackUrl"))) {
          settings.Set("callback_url", store.ResolveKey("CallbackUrl"));
        } else {
          settings.Set("callback_url", callbackUrl);
        }
      }
      if (!StringUtil.IsBlank(store.ResolveKey("oauthclientid"))) {
        settings.Set("client_id", store.ResolveKey("oauthclientid"));
      }
      if (!StringUtil.IsBlank(store.ResolveKey("oauthclientsecret"))) {
        settings.Set("client_secret", store.ResolveKey("oauthclientsecret"));
      }
      // With no client id and no secret in the store, embedded credentials are allowed only when
      // EvdeFenApp contains CloudHub and UseEvdeFenCallback is false; otherwise this throws.
      if (StringUtil.IsBlank(store.ResolveKey("oauthclientid")) && StringUtil.IsBlank(store.ResolveKey("oauthclientsecret"))) {
        if (!StringUtil.ContainsItem(store.ResolveKey("EvdeFenApp"), "CloudHub") || StringUtil.ParseBool(settings.Get("UseEvdeFenCallback"), false)) {
          throw new LogException("OAuthException", "Custom OAuth credentials must be specified.");
        }
        string cachedClientId = store.ResolveKey("_embedded_clientid");
        string cachedClientSecret = store.ResolveKey("_embedded_clientsecret");
        byte[] key = new byte[] {0, 0, 0, 0, 0, 0, 0};
        string clientId = "";
        string clientSecret = "";
        if (!StringUtil.IsBlank(encryptedClientId)) {
          // Decrypted values are written to _embedded_clientid and _embedded_clientsecret, so
          // later calls reuse them without decrypting. Any decryption error is rethrown as a
          // LogException carrying its message. A blank encrypted id leaves both values empty.
          if (StringUtil.IsBlank(cachedClientId)) {
            try {
              clientId = StringUtil.BytesToString(CryptoHelper.DecryptWithPassword(StringUtil.BytesToString(key), encryptedClientId));
              if (!StringUtil.IsBlank(encryptedClientSecret)) {
                clientSecret = StringUtil.BytesToString(CryptoHelper.DecryptWithPassword(StringUtil.BytesToString(key), encryptedClientSecret));
              }
              store.WriteString("_embedded_clientid", clientId);
              store.WriteString("_embedded_clientsecret", clientSecret);
            } catch (System.Exception ex) {
              throw new LogException("", StringUtil.GetExceptionMessage(ex));
            }
          } else {
            clientId = cachedClientId;
            clientSecret = cachedClientSecret;
          }
        }
        settings.Set("client_id", clientId);
        settings.Set("client_secret", clientSecret);
        settings.Set("IsEvdeFenOAuth", "true");
        if (StringUtil.ParseBool(settings.Get("UseEvdeFenCallback"), false)) {
          settings.Set("state", settings.Get("callback_url"));
          settings.Set("callback_url", "https://oauth.evdefen.com/oauth/");
        }
      } else {
        // When the store has its own credentials, a CloudHub app still routes the callback through
        // a fixed URL: the resolved callback_url moves into state and is then replaced.
        if (StringUtil.ContainsItem(store.ResolveKey("EvdeFenApp"), "CloudHub")) {
          settings.Set("IsEvdeFenOAuth", "true");
          settings.Set("state", settings.Get("callback_url"));
          settings.Set("callback_url", "https://oauth.evdefen.com/oauth/");
        }
      }
      // A store AuthScheme is copied here, but AzureOAuthClient later sets authscheme to NONE
      // regardless.
      if (!StringUtil.IsBlank(store.ResolveKey("AuthScheme"))) {
        settings.Set("authscheme", store.ResolveKey("AuthScheme"));
      }
      WriteJwtParams(store, settings);
    }
    public static void WriteJwtParams(ISettingsStore store, IConfigSource settings) {
      if (!StringUtil.IsBlank(store.ResolveKey("oauthusejwt"))) {
        settings.Set("oauth_use_jwt", store.ResolveKey("oauthusejwt"));
      }
      if (!StringUtil.IsBlank(store.ResolveKey("OAuthJWTIssuer"))) {
        settings.Set("jwt_issuer", store.ResolveKey("OAuthJWTIssuer"));
      }
      if (!StringUtil.IsBlank(store.ResolveKey("OAuthJWTSubject"))) {
        settings.Set("jwt_subject", store.ResolveKey("OAuthJWTSubject"));
      }
      if (!StringUtil.IsBlank(store.ResolveKey("OAuthJWTValidityTime"))) {
        settings.Set("jwt_validity_time", store.ResolveKey("OAuthJWTValidityTime"));
      }
      if (!StringUtil.IsBlank(store.ResolveKey("OAuthJWTCertType"))) {
        settings.Set("jwt_cert_store_type", store.ResolveKey("OAuthJWTCertType"));
      }
      string certStore = store.ResolveKey("OAuthJWTCert");
      if (!StringUtil.IsBlank(certStore)) {
        settings.Set("jwt_cert_store", certStore);
      }
      string grantType = store.ResolveKey("AzureGrantType");
      // OAuthJWT, or auto with a certificate configured, turns on both JWT and the certificate
      // store, overriding any oauthusejwt copied above. AzureServicePrincipalCert, or
      // AzureServicePrincipal with a certificate, turns on only the certificate store.
      if (StringUtil.ContainsItem(grantType, "OAuthJWT") || (StringUtil.ContainsItem(grantType, "auto") && !StringUtil.IsBlank(certStore))) {
        settings.Set("oauth_use_jwt", "true");
        settings.Set("oauth_use_jwt_cert_store", "true");
      } else {
        if (StringUtil.ContainsItem(grantType, "AzureServicePrincipalCert") || (StringUtil.ContainsItem(grantType, "AzureServicePrincipal") && !StringUtil.IsBlank(certStore))) {
          settings.Set("oauth_use_jwt_cert_store", "true");
        }
      }
      if (!StringUtil.IsBlank(store.ResolveKey("OAuthJWTCertPassword"))) {
        settings.Set("jwt_cert_store_password", store.ResolveKey("OAuthJWTCertPassword"));
      }
      if (!StringUtil.IsBlank(store.ResolveKey("OAuthJWTCertSubject"))) {
        settings.Set("jwt_cert_subject", store.ResolveKey("OAuthJWTCertSubject"));
      }
    }
  }
}
