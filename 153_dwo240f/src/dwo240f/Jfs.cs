/*
 * Copies OAuth settings from a connection or settings object onto a request item, and maps
 * response attributes back. d and G prepare OAuth 1.0 items, and c, H, m and Q prepare OAuth 2.0
 * items. Each sets tokens and version, then shares w, which fills scope, callback and client
 * credentials, falls back to embedded credentials and calls n for JWT options. U renames token
 * response fields, and c(item) turns caller attributes into request parameter names.
 */
using MelmeTro;
using System;
using dwo240f;
using EvdeFenMono;
namespace dwo240f {
  internal class  Jfs {
    /// <summary>
    /// This default callback URL is used when neither the item nor the settings give one.
    /// </summary>
    public static string X = "http://localhost:33333";
    public static void d(kE connection, MelmeTro.RSBItem item, string embeddedClientId, string embeddedClientSecret, string defaultCallbackUrl) {
      Jfs.G(new dwo240f.DDE(connection), item, embeddedClientId, embeddedClientSecret, defaultCallbackUrl);
    }
    public static void G(dwY.gOZ settings, MelmeTro.RSBItem item, string embeddedClientId, string embeddedClientSecret, string defaultCallbackUrl) {
      // For each value, the explicit setting wins and the _persist_ copy is used only when it is
      // empty.
      item.SetAttr("version", "1.0");
      string tokenSecret = settings.EA("oauthaccesstokensecret");
      string token;
      bool skip = !LA.Gh(tokenSecret);
      if (!skip) {
        tokenSecret = settings.EA("_persist_oauthaccesstokensecret");
      }
      item.SetAttr("token_secret", tokenSecret);
      token = settings.EA("oauthaccesstoken");
      skip = !LA.Gh(token);
      if (!skip) {
        token = settings.EA("_persist_oauthaccesstoken");
      }
      item.SetAttr("token", token);
      // Both OAuth versions end in w, so they share the client credential and callback rules.
      Jfs.w(settings, item, embeddedClientId, embeddedClientSecret, defaultCallbackUrl);
    }
    /// <summary>
    /// c, H and m differ only in whether they take a connection, which they wrap in DDE, or a
    /// settings object, and in whether the default callback is X or supplied by the caller.
    /// </summary>
    public static void c(kE connection, MelmeTro.RSBItem item, string embeddedClientId, string embeddedClientSecret) {
      Jfs.Q(new dwo240f.DDE(connection), item, embeddedClientId, embeddedClientSecret, Jfs.X);
    }
    public static void H(dwY.gOZ settings, MelmeTro.RSBItem item, string embeddedClientId, string embeddedClientSecret) {
      Jfs.Q(settings, item, embeddedClientId, embeddedClientSecret, Jfs.X);
    }
    public static void m(kE connection, MelmeTro.RSBItem item, string embeddedClientId, string embeddedClientSecret, string defaultCallbackUrl) {
      Jfs.Q(new dwo240f.DDE(connection), item, embeddedClientId, embeddedClientSecret, defaultCallbackUrl);
    }
    public static void Q(dwY.gOZ settings, MelmeTro.RSBItem item, string embeddedClientId, string embeddedClientSecret, string defaultCallbackUrl) {
      // Item attributes beat settings for both the access and the refresh token; when both are
      // empty, the attribute is left unset.
      bool skip = LA.Gh(item.GetAttr("OAuthAccessToken"));
      if (!skip) {
        item.SetAttr("token", item.GetAttr("OAuthAccessToken"));
      }
      else {
        skip = LA.Gh(settings.EA("OAuthAccessToken"));
        if (!skip) {
          item.SetAttr("token", settings.EA("OAuthAccessToken"));
        }
      }
      skip = LA.Gh(item.GetAttr("OAuthRefreshToken"));
      if (!skip) {
        item.SetAttr("refresh_token", item.GetAttr("OAuthRefreshToken"));
      }
      else {
        skip = LA.Gh(settings.EA("OAuthRefreshToken"));
        if (!skip) {
          item.SetAttr("refresh_token", settings.EA("OAuthRefreshToken"));
        }
      }
      item.SetAttr("version", "2.0");
      Jfs.w(settings, item, embeddedClientId, embeddedClientSecret, defaultCallbackUrl);
    }
    public static void w(dwY.gOZ settings, MelmeTro.RSBItem item, string embeddedClientId, string embeddedClientSecret, string defaultCallbackUrl) {
      // The scope from settings is used only when the item has none.
      bool skip = !LA.Gh(item.GetAttr("scope")) || LA.Gh(settings.EA("scope"));
      if (!skip) {
        item.SetAttr("scope", settings.EA("scope"));
      }
      skip = LA.Gh(settings.EA("OAuthLaunchBrowserCmd"));
      if (!skip) {
        item.SetAttr("launch_browser_cmd", settings.EA("OAuthLaunchBrowserCmd"));
      }
      // Callback precedence is item CallbackUrl, then settings CallbackUrl, then the supplied
      // default.
      skip = LA.Gh(item.GetAttr("CallbackUrl"));
      if (!skip) {
        item.SetAttr("callback_url", item.GetAttr("CallbackUrl"));
      }
      else {
        skip = LA.Gh(settings.EA("CallbackUrl"));
        if (!skip) {
          item.SetAttr("callback_url", settings.EA("CallbackUrl"));
        }
        else {
          item.SetAttr("callback_url", defaultCallbackUrl);
        }
      }
      skip = LA.Gh(settings.EA("oauthclientid"));
      if (!skip) {
        item.SetAttr("client_id", settings.EA("oauthclientid"));
      }
      skip = LA.Gh(settings.EA("oauthclientsecret"));
      if (!skip) {
        item.SetAttr("client_secret", settings.EA("oauthclientsecret"));
      }
      // The embedded-credential path runs only when neither client id nor client secret is set. A
      // CloudHub app then fails unless UseEvdeFenCallback is true.
      skip = !LA.Gh(settings.EA("oauthclientid")) || !LA.Gh(settings.EA("oauthclientsecret"));
      if (!skip) {
        skip = !LA.NL(settings.EA("EvdeFenApp"), "CloudHub") || LA.LS(item.GetAttr("UseEvdeFenCallback"), false);
        if (!skip) {
          throw new MelmeTro.RSBException("OAuthException", "Custom OAuth credentials must be specified.");
        }
        // Embedded values are decoded with LT.U on first use and cached on the settings under
        // _embedded_ keys, and later calls reuse the cache. With no embedded client id, both
        // values stay empty even if a cache exists. Any decoding failure is rethrown as an
        // RSBException.
        string cachedClientId = settings.EA("_embedded_clientid");
        string cachedClientSecret = settings.EA("_embedded_clientsecret");
        // placeholder for the embedded credential key
        byte[] key = new byte[] {0, 0, 0, 0, 0, 0, 0
};
        string clientId = "";
        string clientSecret = "";
        skip = LA.Gh(embeddedClientId);
        if (!skip) {
          skip = !LA.Gh(cachedClientId);
          if (!skip) {
            try {
              clientId = LA.hs(LT.U(LA.hs(key), embeddedClientId));
              skip = LA.Gh(embeddedClientSecret);
              if (!skip) {
                clientSecret = LA.hs(LT.U(LA.hs(key), embeddedClientSecret));
              }
              settings.Wg("_embedded_clientid", clientId);
              settings.Wg("_embedded_clientsecret", clientSecret);
            }
            catch (System.Exception ex) {
              throw new MelmeTro.RSBException("", LA.hx(ex));
            }
          }
          else {
            clientId = cachedClientId;
            clientSecret = cachedClientSecret;
          }
        }
        item.SetAttr("client_id", clientId);
        item.SetAttr("client_secret", clientSecret);
        item.SetAttr("IsEvdeFenOAuth", "true");
        // With this callback, the caller's callback URL travels in state and callback_url is
        // replaced by a fixed URL.
        skip = !LA.LS(item.GetAttr("UseEvdeFenCallback"), false);
        if (!skip) {
          item.SetAttr("state", item.GetAttr("callback_url"));
          item.SetAttr("callback_url", "https://oauth.example/oauth/");
        }
      }
      else {
        // Custom credentials on a CloudHub app always get the same state and fixed-callback swap.
        skip = !LA.NL(settings.EA("EvdeFenApp"), "CloudHub");
        if (!skip) {
          item.SetAttr("IsEvdeFenOAuth", "true");
          item.SetAttr("state", item.GetAttr("callback_url"));
          item.SetAttr("callback_url", "https://oauth.example/oauth/");
        }
      }
      // This is skipped when the setting is empty, which leaves any authscheme already on the
      // item.
      skip = LA.Gh(settings.EA(""));
      if (!skip) {
        item.SetAttr("authscheme", settings.EA(""));
      }
      Jfs.n(settings, item);
    }
    public static void n(dwY.gOZ settings, MelmeTro.RSBItem item) {
      // Each JWT option is copied only when it is set, so otherwise an existing item value
      // survives.
      bool skip = LA.Gh(settings.EA("oauthusejwt"));
      if (!skip) {
        item.SetAttr("oauth_use_jwt", settings.EA("oauthusejwt"));
      }
      skip = LA.Gh(settings.EA("OAuthJWTIssuer"));
      if (!skip) {
        item.SetAttr("jwt_issuer", settings.EA("OAuthJWTIssuer"));
      }
      skip = LA.Gh(settings.EA("OAuthJWTSubject"));
      if (!skip) {
        item.SetAttr("jwt_subject", settings.EA("OAuthJWTSubject"));
      }
      skip = LA.Gh(settings.EA("OAuthJWTValidityTime"));
      if (!skip) {
        item.SetAttr("jwt_validity_time", settings.EA("OAuthJWTValidityTime"));
      }
      skip = LA.Gh(settings.EA("OAuthJWTCertType"));
      if (!skip) {
        item.SetAttr("jwt_cert_store_type", settings.EA("OAuthJWTCertType"));
      }
      string certStore = settings.EA("OAuthJWTCert");
      skip = LA.Gh(certStore);
      if (!skip) {
        item.SetAttr("jwt_cert_store", certStore);
      }
      string scheme = settings.EA("");
      // JWT with a cert store is turned on for OAuthJWT, or for auto when a certificate is set.
      // Otherwise AzureServicePrincipalCert, or AzureServicePrincipal with a certificate, turns on
      // only the cert store and leaves oauth_use_jwt as copied above.
      skip = !LA.NL(scheme, "OAuthJWT") && (!LA.NL(scheme, "auto") || LA.Gh(certStore));
      if (!skip) {
        item.SetAttr("oauth_use_jwt", "true");
        item.SetAttr("oauth_use_jwt_cert_store", "true");
      }
      else {
        skip = !LA.NL(scheme, "AzureServicePrincipalCert") && (!LA.NL(scheme, "AzureServicePrincipal") || LA.Gh(certStore));
        if (!skip) {
          item.SetAttr("oauth_use_jwt_cert_store", "true");
        }
      }
      skip = LA.Gh(settings.EA("OAuthJWTCertPassword"));
      if (!skip) {
        item.SetAttr("jwt_cert_store_password", settings.EA("OAuthJWTCertPassword"));
      }
      skip = LA.Gh(settings.EA("OAuthJWTCertSubject"));
      if (!skip) {
        item.SetAttr("jwt_cert_subject", settings.EA("OAuthJWTCertSubject"));
      }
    }
    /// <summary>
    /// Copies authtoken to OAuthAccessToken, and refresh_token, expires_in and url to their output
    /// names likewise, clearing the matching ggl: attribute after each copy.
    /// </summary>
    public static void U(MelmeTro.RSBItem item) {
      bool skip = LA.Gh(item.GetAttr("authtoken"));
      if (!skip) {
        item.SetAttr("OAuthAccessToken", item.GetAttr("authtoken"));
        item.ClearAttrs("ggl:authtoken");
      }
      skip = LA.Gh(item.GetAttr("refresh_token"));
      if (!skip) {
        item.SetAttr("OAuthRefreshToken", item.GetAttr("refresh_token"));
        item.ClearAttrs("ggl:refresh_token");
      }
      skip = LA.Gh(item.GetAttr("expires_in"));
      if (!skip) {
        item.SetAttr("ExpiresIn", item.GetAttr("expires_in"));
        item.ClearAttrs("ggl:expires_in");
      }
      skip = LA.Gh(item.GetAttr("url"));
      if (!skip) {
        item.SetAttr("URL", item.GetAttr("url"));
        item.ClearAttrs("ggl:url");
      }
    }
    /// <summary>
    /// Uppercases AuthMode, Prompt, ResponseType and AccessType into request parameters.
    /// redirect_uri comes from callback_url, else CallbackURL; refreshToken comes from
    /// refresh_token, else OAuthRefreshToken; Verifier becomes code.
    /// </summary>
    public static void c(MelmeTro.RSBItem item) {
      bool skip = LA.Gh(item.GetAttr("AuthMode"));
      if (!skip) {
        item.SetAttr("authmode", item.GetAttr("AuthMode").ToUpper());
      }
      skip = LA.Gh(item.GetAttr("Scope"));
      if (!skip) {
        item.SetAttr("scope", item.GetAttr("Scope"));
      }
      skip = LA.Gh(item.GetAttr("callback_url"));
      if (!skip) {
        item.SetAttr("redirect_uri", item.GetAttr("callback_url"));
      }
      else {
        skip = LA.Gh(item.GetAttr("CallbackURL"));
        if (!skip) {
          item.SetAttr("redirect_uri", item.GetAttr("CallbackURL"));
        }
      }
      skip = LA.Gh(item.GetAttr("Prompt"));
      if (!skip) {
        item.SetAttr("prompt", item.GetAttr("Prompt").ToUpper());
      }
      skip = LA.Gh(item.GetAttr("ResponseType"));
      if (!skip) {
        item.SetAttr("response_type", item.GetAttr("ResponseType").ToUpper());
      }
      skip = LA.Gh(item.GetAttr("AccessType"));
      if (!skip) {
        item.SetAttr("access_type", item.GetAttr("AccessType").ToUpper());
      }
      // This runs after AccessType is copied, so an APP authmode, as JqD.t judges it, overrides
      // access_type with OFFLINE.
      skip = LA.Gh(item.GetAttr("authmode"));
      if (!skip) {
        string authMode = item.GetAttr("authmode");
        skip = !JqD.t(authMode, "APP");
        if (!skip) {
          item.SetAttr("access_type", "OFFLINE");
        }
      }
      skip = LA.Gh(item.GetAttr("refresh_token"));
      if (!skip) {
        item.SetAttr("refreshToken", item.GetAttr("refresh_token"));
      }
      else {
        skip = LA.Gh(item.GetAttr("OAuthRefreshToken"));
        if (!skip) {
          item.SetAttr("refreshToken", item.GetAttr("OAuthRefreshToken"));
        }
      }
      skip = LA.Gh(item.GetAttr("Verifier"));
      if (!skip) {
        item.SetAttr("code", item.GetAttr("Verifier"));
      }
    }
  }

}
