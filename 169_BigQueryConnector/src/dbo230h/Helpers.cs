/*
 * Copies OAuth values from the connection (YS) and the incoming parameters (Kqf) into the
 * parameter names the OAuth layer reads. PrepareOAuth sets the tokens and version, then calls
 * PrepareClient. PrepareClient settles scope, callback, client credentials and auth scheme, and
 * then calls PrepareJwt for certificate and JWT settings. Most values prefer an explicit
 * parameter, then the connection property, then a default. ReadTokens copies token results back
 * under the connection-style names, and MapAuthParams derives lowercase or uppercased keys from
 * mixed-case ones.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;




namespace dbo230h {
  internal class Helpers {
    public static string DefaultCallbackUrl = "http://localhost:33333";

    /// <summary>
    /// Each token comes from the parameter when aa.SZ finds it non-empty, otherwise from the
    /// connection. When both are empty, the target key is left untouched.
    /// </summary>
    public static void PrepareOAuth(YS conn, Kqf parameters, string embeddedId, string embeddedSecret, string defaultCallback) {
      if (!aa.SZ(parameters.Ca("OAuthAccessToken"))) {
        parameters.nD("token", parameters.Ca("OAuthAccessToken"));
      } else if (!aa.SZ(conn.fD("OAuthAccessToken"))) {
        parameters.nD("token", conn.fD("OAuthAccessToken"));
      }
      if (!aa.SZ(parameters.Ca("OAuthRefreshToken"))) {
        parameters.nD("refresh_token", parameters.Ca("OAuthRefreshToken"));
      } else if (!aa.SZ(conn.fD("OAuthRefreshToken"))) {
        parameters.nD("refresh_token", conn.fD("OAuthRefreshToken"));
      }

      parameters.nD("version", "2.0");

      PrepareClient(conn, parameters, embeddedId, embeddedSecret, defaultCallback);
    }
    public static void PrepareClient(YS conn, Kqf parameters, string embeddedId, string embeddedSecret, string defaultCallback) {
      // A scope already present in the parameters wins; the connection scope only fills a gap.
      if (aa.SZ(parameters.Ca("scope")) && !aa.SZ(conn.fD("scope")))
        parameters.nD("scope", conn.fD("scope"));
      if (!aa.SZ(conn.fD("OAuthLaunchBrowserCmd")))
        parameters.nD("launch_browser_cmd", conn.fD("OAuthLaunchBrowserCmd"));

      // Example: with no CallbackUrl parameter and no CallbackUrl property, callback_url gets
      // defaultCallback.
      if (!aa.SZ(parameters.Ca("CallbackUrl")))
        parameters.nD("callback_url", parameters.Ca("CallbackUrl"));
      else if (!aa.SZ(conn.fD("CallbackUrl")))
        parameters.nD("callback_url", conn.fD("CallbackUrl"));
      else
        parameters.nD("callback_url", defaultCallback);
      

      // Connection client credentials are copied whenever set, replacing any client_id or
      // client_secret already in the parameters.
      if (!aa.SZ(conn.fD("oauthclientid")))
        parameters.nD("client_id", conn.fD("oauthclientid"));
      if (!aa.SZ(conn.fD("oauthclientsecret")))
        parameters.nD("client_secret", conn.fD("oauthclientsecret"));

      // With neither custom id nor secret set, embedded credentials are used instead. The app-mode
      // check below refuses this unless UseEvdeFenCallback is true by aa.Pg.
      if (aa.SZ(conn.fD("oauthclientid")) && aa.SZ(conn.fD("oauthclientsecret"))) {
        if (aa.PV(conn.fD("EvdeFenApp"), "CloudHub") && !aa.Pg(parameters.Ca("UseEvdeFenCallback"), false)) {
          throw new PP("OAuthException", "Custom OAuth credentials must be specified.");
        }

        // Values cached on the connection by an earlier call.
        String clientId = conn.fD("_embedded_clientid");
        String clientSecret = conn.fD("_embedded_clientsecret");
        byte[] bytes = Encoding.UTF8.GetBytes("<EMBEDDED_KEY>");
        string enc = "";
        string enc2 = "";
        // If embeddedId is empty, enc and enc2 stay empty, and empty client_id and client_secret
        // are written below.
        if (!aa.SZ(embeddedId)) {
          // On the first call, values are derived from the embedded id and secret through aa.Kf
          // and ab.Q, then cached on the connection so later calls reuse them. Any failure is
          // rethrown as PP carrying aa.KD's message.
          if (aa.SZ(clientId)) {
            try {
              enc = aa.Kf(ab.Q(aa.Kf(bytes), embeddedId));
              // The secret is optional; without it, enc2 stays empty and the empty value is
              // cached.
              if (!aa.SZ(embeddedSecret))
                enc2 = aa.Kf(ab.Q(aa.Kf(bytes), embeddedSecret));
              conn.ye("_embedded_clientid", enc);
              conn.ye("_embedded_clientsecret", enc2);
            } catch (System.Exception ex) { throw new PP("", aa.KD(ex)); }
          } else {
            enc = clientId;
            enc2 = clientSecret;
          }
        }

        parameters.nD("client_id", enc);
        parameters.nD("client_secret", enc2);
        parameters.nD("IsEvdeFenOAuth", "true");

        // The real callback moves into state, and callback_url is replaced by a fixed relay
        // address.
        if (aa.Pg(parameters.Ca("UseEvdeFenCallback"), false)) {
          parameters.nD("state", parameters.Ca("callback_url"));
          parameters.nD("callback_url", "https://oauth.example/oauth/");
        }
      } else if (aa.PV(conn.fD("EvdeFenApp"), "CloudHub")) {
        parameters.nD("IsEvdeFenOAuth", "true");
        parameters.nD("state", parameters.Ca("callback_url"));
        parameters.nD("callback_url", "https://oauth.example/oauth/");
      }
      if (!aa.SZ(conn.fD("")))
        parameters.nD("authscheme", conn.fD(""));

      // PrepareJwt runs last, so its oauth_use_jwt can replace values set earlier.
      PrepareJwt(conn, parameters);
    }
    /// <summary>
    /// Copies each non-empty JWT property from the connection, then sets the flags implied by
    /// authscheme.
    /// </summary>
    public static void PrepareJwt(YS conn, Kqf parameters) {
      if (!aa.SZ(conn.fD("oauthusejwt")))
        parameters.nD("oauth_use_jwt", conn.fD("oauthusejwt"));

      if (!aa.SZ(conn.fD("OAuthJWTIssuer")))
        parameters.nD("jwt_issuer", conn.fD("OAuthJWTIssuer"));

      if (!aa.SZ(conn.fD("OAuthJWTSubject")))
        parameters.nD("jwt_subject", conn.fD("OAuthJWTSubject"));

      if (!aa.SZ(conn.fD("OAuthJWTValidityTime")))
        parameters.nD("jwt_validity_time", conn.fD("OAuthJWTValidityTime"));

      if (!aa.SZ(conn.fD("OAuthJWTCertType")))
        parameters.nD("jwt_cert_store_type", conn.fD("OAuthJWTCertType"));

      string jwtCert = conn.fD("OAuthJWTCert");
      if (!aa.SZ(jwtCert))
        parameters.nD("jwt_cert_store", jwtCert);

      string auth = conn.fD("authscheme");
      // OAuthJWT, or auto together with a certificate, forces both JWT flags to true, overriding
      // any oauthusejwt value copied above. AzureServicePrincipalCert, or AzureServicePrincipal
      // together with a certificate, sets only the cert-store flag.
      if (aa.PV(auth, "OAuthJWT") || (aa.PV(auth, "auto") && !aa.SZ(jwtCert))) {
        parameters.nD("oauth_use_jwt", "true");
        parameters.nD("oauth_use_jwt_cert_store", "true");
      } else if (aa.PV(auth, "AzureServicePrincipalCert") || (aa.PV(auth, "AzureServicePrincipal") && !aa.SZ(jwtCert))) {
        parameters.nD("oauth_use_jwt_cert_store", "true");
      }

      if (!aa.SZ(conn.fD("OAuthJWTCertPassword")))
        parameters.nD("jwt_cert_store_password", conn.fD("OAuthJWTCertPassword"));

      if (!aa.SZ(conn.fD("OAuthJWTCertSubject")))
        parameters.nD("jwt_cert_subject", conn.fD("OAuthJWTCertSubject"));
    }
    /// <summary>
    /// Copies each non-empty token response field to its connection-style name and calls CM with
    /// that field's ggl:-prefixed key.
    /// </summary>
    public static void ReadTokens(Kqf parameters) {
      if (!aa.SZ(parameters.Ca("authtoken"))) {
        parameters.nD("OAuthAccessToken", parameters.Ca("authtoken"));
        parameters.CM("ggl:authtoken");
      }
      if (!aa.SZ(parameters.Ca("refresh_token"))) {
        parameters.nD("OAuthRefreshToken", parameters.Ca("refresh_token"));
        parameters.CM("ggl:refresh_token");
      }
      if (!aa.SZ(parameters.Ca("expires_in"))) {
        parameters.nD("ExpiresIn", parameters.Ca("expires_in"));
        parameters.CM("ggl:expires_in");
      }
      if (!aa.SZ(parameters.Ca("url"))) {
        parameters.nD("URL", parameters.Ca("url"));
        parameters.CM("ggl:url");
      }
    }
    /// <summary>
    /// Derives the keys the authorization request reads; AuthMode, Prompt, ResponseType and
    /// AccessType are uppercased.
    /// </summary>
    public static void MapAuthParams(Kqf parameters) {
      if (!aa.SZ(parameters.Ca("AuthMode")))
        parameters.nD("authmode", parameters.Ca("AuthMode").ToUpper());
      if (!aa.SZ(parameters.Ca("Scope")))
        parameters.nD("scope", parameters.Ca("Scope"));
      // callback_url wins over CallbackURL when both are set.
      if (!aa.SZ(parameters.Ca("callback_url")))
        parameters.nD("redirect_uri", parameters.Ca("callback_url"));
      else if (!aa.SZ(parameters.Ca("CallbackURL")))
        parameters.nD("redirect_uri", parameters.Ca("CallbackURL"));
      if (!aa.SZ(parameters.Ca("Prompt")))
        parameters.nD("prompt", parameters.Ca("Prompt").ToUpper());
      if (!aa.SZ(parameters.Ca("ResponseType")))
        parameters.nD("response_type", parameters.Ca("ResponseType").ToUpper());
      if (!aa.SZ(parameters.Ca("AccessType")))
        parameters.nD("access_type", parameters.Ca("AccessType").ToUpper());
      // This runs after the AccessType copy, so an authmode matching APP by KKa.O overrides any
      // access_type with OFFLINE.
      if (!aa.SZ(parameters.Ca("authmode"))) {
        string am = parameters.Ca("authmode");
        if (KKa.O(am, "APP"))
          parameters.nD("access_type", "OFFLINE");
      }
      // refresh_token is preferred over OAuthRefreshToken.
      if (!aa.SZ(parameters.Ca("refresh_token")))
        parameters.nD("refreshToken", parameters.Ca("refresh_token"));
      else if (!aa.SZ(parameters.Ca("OAuthRefreshToken")))
        parameters.nD("refreshToken", parameters.Ca("OAuthRefreshToken"));
      if (!aa.SZ(parameters.Ca("Verifier")))
        parameters.nD("code", parameters.Ca("Verifier"));
    }
  }

}
