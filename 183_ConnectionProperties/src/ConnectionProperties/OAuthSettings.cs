/*
 * Fills an OAuth request item from connection settings. The OAuth1 and OAuth2 entry points wrap a
 * ConnectionInfo in an adapter, set the version and tokens, and both then run ApplyCommonSettings.
 * That step sets scope, browser command, callback, client credentials and any EvdeFen callback
 * routing, then finishes with ApplyJwtSettings. Values already in the item usually take precedence
 * over connection settings. Some of them, such as callback_url, are read back from the item in
 * later steps, so the order of the steps matters.
 */
using System;
using System.Text;

namespace ConnectionProperties
{
  internal class OAuthSettings
  {

    public static string DefaultCallbackUrl = "http://localhost:33333";

    public static void ApplyOAuth1(ConnectionInfo a, IItem b, string c, string e, string o)
    {
      ApplyOAuth1Settings(new ConnectionSettingsAdapter(a), b, c, e, o);
    }

    public static void ApplyOAuth1Settings(ConnectionSettingsBase a, IItem b, string c, string e, string o)
    {
      b.IB("version", "1.0");
      // The access token secret falls back to the persisted setting when the aE check holds for
      // the direct one; the token below works the same way.
      string p = a.It("oauthaccesstokensecret");
      if (PropertyNameValidator.aE(p))
      {
        p = a.It("_persist_oauthaccesstokensecret");
      }
      b.IB("token_secret", p);
      string q = a.It("oauthaccesstoken");
      if (PropertyNameValidator.aE(q))
      {
        q = a.It("_persist_oauthaccesstoken");
      }
      b.IB("token", q);
      ApplyCommonSettings(a, b, c, e, o);
    }

    public static void ApplyOAuth2(ConnectionInfo a, IItem b, string c, string e, string o)
    {
      ApplyOAuth2Settings(new ConnectionSettingsAdapter(a), b, c, e, o);
    }

    public static void ApplyOAuth2Settings(ConnectionSettingsBase a, IItem b, string c, string e, string o)
    {
      // For the access token and the refresh token, a value already in the item wins over the
      // connection setting. If neither has one, the key is not set.
      if (!PropertyNameValidator.aE(b.Sm("OAuthAccessToken")))
      {
        b.IB("token", b.Sm("OAuthAccessToken"));
      }
      else if (!PropertyNameValidator.aE(a.It("OAuthAccessToken")))
      {
        b.IB("token", a.It("OAuthAccessToken"));
      }
      if (!PropertyNameValidator.aE(b.Sm("OAuthRefreshToken")))
      {
        b.IB("refresh_token", b.Sm("OAuthRefreshToken"));
      }
      else if (!PropertyNameValidator.aE(a.It("OAuthRefreshToken")))
      {
        b.IB("refresh_token", a.It("OAuthRefreshToken"));
      }
      b.IB("version", "2.0");
      ApplyCommonSettings(a, b, c, e, o);
    }

    public static void ApplyCommonSettings(ConnectionSettingsBase a, IItem b, string c, string e, string o)
    {
      // Scope is copied only when the item lacks one, so a caller-set scope is kept.
      if (PropertyNameValidator.aE(b.Sm("scope")) && !PropertyNameValidator.aE(a.It("scope")))
      {
        b.IB("scope", a.It("scope"));
      }
      if (!PropertyNameValidator.aE(a.It("OAuthLaunchBrowserCmd")))
      {
        b.IB("launch_browser_cmd", a.It("OAuthLaunchBrowserCmd"));
      }
      // The callback URL is taken from the item first, then from the connection setting, and
      // finally from the parameter o.
      if (!PropertyNameValidator.aE(b.Sm("CallbackUrl")))
      {
        b.IB("callback_url", b.Sm("CallbackUrl"));
    }
      else if (!PropertyNameValidator.aE(a.It("CallbackUrl")))
      {
        b.IB("callback_url", a.It("CallbackUrl"));
      }
 else
  {
        b.IB("callback_url", o);
      }
      if (!PropertyNameValidator.aE(a.It("oauthclientid")))
      {
        b.IB("client_id", a.It("oauthclientid"));
      }
      if (!PropertyNameValidator.aE(a.It("oauthclientsecret")))
      {
        b.IB("client_secret", a.It("oauthclientsecret"));
      }
      // This branch runs only when neither a client id nor a client secret is configured.
      if (PropertyNameValidator.aE(a.It("oauthclientid")) && PropertyNameValidator.aE(a.It("oauthclientsecret")))
      {
        // With the EvdeFenApp setting equal to CloudHub and no UseEvdeFenCallback flag, custom
        // credentials are required, so the method throws.
        if (PropertyNameValidator.KR(a.It("EvdeFenApp"), "CloudHub") && !PropertyNameValidator.Kp(b.Sm("UseEvdeFenCallback"), false))
        {
          throw new QueueException("OAuthException", "Custom OAuth credentials must be specified.");
        }
        string p = a.It("_embedded_clientid");
        string q = a.It("_embedded_clientsecret");
        byte[] r = Encoding.ASCII.GetBytes("EMBEDDED_KEY_PLACEHOLDER");
        string s = "";
        string t = "";
        // When c is given and no _embedded_clientid is stored yet, the id and secret are derived
        // through CryptoHelper2.D and saved in the settings, so later calls reuse them. When c is
        // empty, both stay empty strings.
        if (!PropertyNameValidator.aE(c))
        {
          if (PropertyNameValidator.aE(p))
          {
            try
            {
              s = PropertyNameValidator.rf(CryptoHelper2.D(PropertyNameValidator.rf(r), c));
              if (!PropertyNameValidator.aE(e))
              {
                t = PropertyNameValidator.rf(CryptoHelper2.D(PropertyNameValidator.rf(r), e));
              }
              a.lf("_embedded_clientid", s);
              a.lf("_embedded_clientsecret", t);
            }   catch(Exception ex)
            {
              throw new QueueException("", PropertyNameValidator.rO(ex));
            }
      }
          else
            {
            s = p;
            t = q;
          }
        }
        b.IB("client_id", s);
        b.IB("client_secret", t);
        b.IB("IsEvdeFenOAuth", "true");
        if (PropertyNameValidator.Kp(b.Sm("UseEvdeFenCallback"), false))
        {
          // state must capture the current callback_url before that key is overwritten with the
          // fixed provider endpoint.
          b.IB("state", b.Sm("callback_url"));
          b.IB("callback_url", "https://oauth.provider.example/oauth/");
        }
      }
      else if (PropertyNameValidator.KR(a.It("EvdeFenApp"), "CloudHub"))
      {
        b.IB("IsEvdeFenOAuth", "true");
        b.IB("state", b.Sm("callback_url"));
        b.IB("callback_url", "https://oauth.provider.example/oauth/");
      }
        if (!PropertyNameValidator.aE(a.It("")))
     {
        b.IB("authscheme", a.It(""));
      }
      ApplyJwtSettings(a, b);
    }

    /// <summary>
    /// Copies each JWT setting that passes the not-aE check onto the item under its own key. The
    /// scheme value in e then decides which certificate-store flags are set.
    /// </summary>
    public static void ApplyJwtSettings(ConnectionSettingsBase a, IItem b)
    {
      if (!PropertyNameValidator.aE(a.It("oauthusejwt")))
      {
        b.IB("oauth_use_jwt", a.It("oauthusejwt"));
      }
      if (!PropertyNameValidator.aE(a.It("OAuthJWTIssuer")))
      {
        b.IB("jwt_issuer", a.It("OAuthJWTIssuer"));
    }
      if (!PropertyNameValidator.aE(a.It("OAuthJWTSubject")))
      {
        b.IB("jwt_subject", a.It("OAuthJWTSubject"));
      }
      if (!PropertyNameValidator.aE(a.It("OAuthJWTValidityTime")))
      {
        b.IB("jwt_validity_time", a.It("OAuthJWTValidityTime"));
      }
      if (!PropertyNameValidator.aE(a.It("OAuthJWTCertType")))
      {
        b.IB("jwt_cert_store_type", a.It("OAuthJWTCertType"));
      }
      string c = a.It("OAuthJWTCert");
      if (!PropertyNameValidator.aE(c))
      {
        b.IB("jwt_cert_store", c);
      }
      string e = a.It("");
    // The OAuthJWT scheme, or auto with a certificate configured, sets both the JWT flag and the
    // certificate-store flag. The Azure service principal schemes set only the certificate-store
    // flag.
    if (PropertyNameValidator.KR(e, "OAuthJWT") || (PropertyNameValidator.KR(e, "auto") && !PropertyNameValidator.aE(c)))
      {
        b.IB("oauth_use_jwt", "true");
        b.IB("oauth_use_jwt_cert_store", "true");
      }
 else
  {
        if (PropertyNameValidator.KR(e, "AzureServicePrincipalCert") || (PropertyNameValidator.KR(e, "AzureServicePrincipal") && !PropertyNameValidator.aE(c)))
        {
          b.IB("oauth_use_jwt_cert_store", "true");
        }
      }
      if (!PropertyNameValidator.aE(a.It("OAuthJWTCertPassword")))
      {
        b.IB("jwt_cert_store_password", a.It("OAuthJWTCertPassword"));
      }
      if (!PropertyNameValidator.aE(a.It("OAuthJWTCertSubject")))
      {
        b.IB("jwt_cert_subject", a.It("OAuthJWTCertSubject"));
      }
    }
  }
}
