/*
 * Copies OAuth settings from connection properties and an existing row into a row of OAuth keys,
 * and maps returned fields back. T resolves the access and refresh tokens, sets version 2.0 and
 * calls w. w settles client credentials, scope and callback URL and then calls c for JWT options,
 * so one call to T covers all of them. a copies fields such as authtoken back under option names,
 * and b converts option names into keys such as redirect_uri and response_type.
 */
using System;
using System.Data.Odbc;

using EvdeFen.ADO;
using Microsoft.VisualBasic;

namespace dbo200c {
  internal class TqH {
    public static string e = "http://localhost:33333";

    public static void T(SJ props, fvP row, string embeddedClientId, string embeddedClientSecret, string defaultCallbackUrl) {
      // Passing values from Connection Options into fields
      bool flag = !DZ.Kn(row.Kf("OAuthAccessToken"));
      // The row's own OAuthAccessToken wins. The props value is consulted only when DZ.Kn is true
      // for the row value, and if DZ.Kn also holds for the props value, no token key is passed on.
      if (flag) {
        row.OY("token", row.Kf("OAuthAccessToken"));
      } else {
        flag = !DZ.Kn(props.DG("OAuthAccessToken"));
        if (flag) {
          row.OY("token", props.DG("OAuthAccessToken"));
        }
      }

      // Same precedence as the access token: row first, then props.
      flag = !DZ.Kn(row.Kf("OAuthRefreshToken"));
      if (flag) {
        row.OY("refresh_token", row.Kf("OAuthRefreshToken"));
      } else {
        flag = !DZ.Kn(props.DG("OAuthRefreshToken"));
        if (flag) {
          row.OY("refresh_token", props.DG("OAuthRefreshToken"));
        }
      }

      row.OY("version", "2.0");
      w(props, row, embeddedClientId, embeddedClientSecret, defaultCallbackUrl);
    }

    public static void w(SJ props, fvP row, string embeddedClientId, string embeddedClientSecret, string defaultCallbackUrl) {
      byte[] keyPlaceholder = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
      string ssobAID = "";
      string ssobAS = "";
      // Embedded credentials are computed only when embeddedClientId passes this test. Any
      // exception in that step is rethrown as Bu, carrying DZ.dO of the original.
      bool flag = !DZ.Kn(embeddedClientId);
      if (flag) {
        try {
          ssobAID = DZ.dl(Pv.y(DZ.dl(keyPlaceholder), embeddedClientId));
          ssobAS = DZ.dl(Pv.y(DZ.dl(keyPlaceholder), embeddedClientSecret));
        } catch (System.Exception ee) {
          throw new Bu("", DZ.dO(ee));
        }
      }

      // Scope comes from props only when DZ.Kn holds for the row's scope and not for the props
      // scope.
      flag = !DZ.Kn(row.Kf("scope")) || DZ.Kn(props.DG("scope"));
      if (!flag) {
        row.OY("scope", props.DG("scope"));
      }

      flag = DZ.Kn(props.DG("OAuthLaunchBrowserCmd"));
      if (flag) {
      } else {
        row.OY("launch_browser_cmd", props.DG("OAuthLaunchBrowserCmd"));
      }

      // The order is row CallbackUrl, then props CallbackUrl, then defaultCallbackUrl. Every path
      // passes a callback_url, which the UseEvdeFenCallback step below reads back.
      flag = DZ.Kn(row.Kf("CallbackUrl"));
      if (!flag) {
        row.OY("callback_url", row.Kf("CallbackUrl"));
      } else {
        flag = DZ.Kn(props.DG("CallbackUrl"));
        if (!flag) {
          row.OY("callback_url", props.DG("CallbackUrl"));
        } else {
          row.OY("callback_url", defaultCallbackUrl);
        }
      }

      flag = DZ.Kn(props.DG("oauthclientid"));
      if (flag) {
      } else {
        row.OY("client_id", props.DG("oauthclientid"));
      }

      flag = DZ.Kn(props.DG("oauthclientsecret"));
      if (flag) {
      } else {
        row.OY("client_secret", props.DG("oauthclientsecret"));
      }

      // The embedded values and the IsEvdeFenOAuth marker are used only when DZ.Kn holds for both
      // props oauthclientid and oauthclientsecret, which is exactly when the two blocks above
      // passed nothing.
      flag = !DZ.Kn(props.DG("oauthclientid")) || !DZ.Kn(props.DG("oauthclientsecret"));
      if (!flag) {
        row.OY("client_id", ssobAID);
        row.OY("client_secret", ssobAS);
        row.OY("IsEvdeFenOAuth", "true");
        // With UseEvdeFenCallback true (DZ.th default false), the callback resolved above moves
        // into state and callback_url is replaced by a fixed value. This is why this step must run
        // after the callback_url block.
        flag = !DZ.th(row.Kf("UseEvdeFenCallback"), false);
        if (!flag) {
          row.OY("state", row.Kf("callback_url"));
          row.OY("callback_url", "https://oauth.provider.example/oauth/");
        }
      }

      flag = DZ.Kn(props.DG(""));
      if (flag) {
      } else {
        row.OY("authscheme", props.DG(""));
      }

      TqH.c(props, row);
    }

    public static void c(SJ props, fvP row) {
      // Setting non default options if set; JWT Authentication
      bool flag = DZ.Kn(props.DG("oauthusejwt"));
      if (flag) {
      } else {
        row.OY("oauth_use_jwt", props.DG("oauthusejwt"));
      }

      flag = DZ.Kn(props.DG("OAuthJWTIssuer"));
      if (flag) {
      } else {
        row.OY("jwt_issuer", props.DG("OAuthJWTIssuer"));
      }

      flag = DZ.Kn(props.DG("OAuthJWTSubject"));
      if (flag) {
      } else {
        row.OY("jwt_subject", props.DG("OAuthJWTSubject"));
      }

      flag = DZ.Kn(props.DG("OAuthJWTValidityTime"));
      if (flag) {
      } else {
        row.OY("jwt_validity_time", props.DG("OAuthJWTValidityTime"));
      }

      flag = DZ.Kn(props.DG("OAuthJWTCertType"));
      if (flag) {
      } else {
        row.OY("jwt_cert_store_type", props.DG("OAuthJWTCertType"));
      }

      flag = DZ.Kn(props.DG("OAuthJWTCert"));
      if (flag) {
      } else {
        // A certificate store implies JWT. oauth_use_jwt is forced to true here, after and
        // regardless of any oauthusejwt value passed above.
        row.OY("jwt_cert_store", props.DG("OAuthJWTCert"));
        row.OY("oauth_use_jwt", "true");
      }

      flag = DZ.Kn(props.DG("OAuthJWTCertPassword"));
      if (flag) {
      } else {
        row.OY("jwt_cert_store_password", props.DG("OAuthJWTCertPassword"));
      }

      flag = DZ.Kn(props.DG("OAuthJWTCertSubject"));
      if (flag) {
      } else {
        row.OY("jwt_cert_subject", props.DG("OAuthJWTCertSubject"));
      }
    }

    /// <summary>
    /// Each field that passes the DZ.Kn test is copied under its connection-option name, and the
    /// matching ggl:-prefixed name is passed to row.ih.
    /// </summary>
    public static void a(fvP row) {
      bool flag = DZ.Kn(row.Kf("authtoken"));
      if (flag) {
      } else {
        row.OY("OAuthAccessToken", row.Kf("authtoken"));
        row.ih("ggl:authtoken");
      }

      flag = DZ.Kn(row.Kf("refresh_token"));
      if (flag) {
      } else {
        row.OY("OAuthRefreshToken", row.Kf("refresh_token"));
        row.ih("ggl:refresh_token");
      }

      flag = DZ.Kn(row.Kf("expires_in"));
      if (flag) {
      } else {
        row.OY("ExpiresIn", row.Kf("expires_in"));
        row.ih("ggl:expires_in");
      }

      flag = DZ.Kn(row.Kf("url"));
      if (flag) {
      } else {
        row.OY("URL", row.Kf("url"));
        row.ih("ggl:url");
      }
    }

    public static void b(fvP newRow) {
      bool flag = DZ.Kn(newRow.Kf("AuthMode"));
      if (flag) {
      } else {
        // AuthMode, Prompt, ResponseType and AccessType are upper-cased on copy, so the APP check
        // below sees the upper-cased AuthMode.
        newRow.OY("authmode", newRow.Kf("AuthMode").ToUpper());
      }

      flag = DZ.Kn(newRow.Kf("Scope"));
      if (flag) {
      } else {
        newRow.OY("scope", newRow.Kf("Scope"));
      }

      // redirect_uri prefers callback_url over CallbackURL; if neither is present, nothing is
      // passed.
      flag = DZ.Kn(newRow.Kf("callback_url"));
      if (flag) {
        flag = DZ.Kn(newRow.Kf("CallbackURL"));
        if (flag) {
        } else {
          newRow.OY("redirect_uri", newRow.Kf("CallbackURL"));
        }
      } else {
        newRow.OY("redirect_uri", newRow.Kf("callback_url"));
      }

      flag = DZ.Kn(newRow.Kf("Prompt"));
      if (flag) {
      } else {
        newRow.OY("prompt", newRow.Kf("Prompt").ToUpper());
      }

      flag = DZ.Kn(newRow.Kf("ResponseType"));
      if (flag) {
      } else {
        newRow.OY("response_type", newRow.Kf("ResponseType").ToUpper());
      }

      flag = DZ.Kn(newRow.Kf("AccessType"));
      if (flag) {
      } else {
        newRow.OY("access_type", newRow.Kf("AccessType").ToUpper());
      }

      // This runs after the AccessType copy, so when fJr.x accepts authmode against APP,
      // access_type becomes OFFLINE whatever AccessType said.
      flag = DZ.Kn(newRow.Kf("authmode"));
      if (flag) {
      } else {
        var authmode = newRow.Kf("authmode");
        flag = !fJr.x(authmode, "APP");
        if (flag) {
        } else {
          newRow.OY("access_type", "OFFLINE");
        }
      }

      // refreshToken prefers refresh_token over OAuthRefreshToken.
      flag = DZ.Kn(newRow.Kf("refresh_token"));
      if (flag) {
        flag = DZ.Kn(newRow.Kf("OAuthRefreshToken"));
        if (flag) {
        } else {
          newRow.OY("refreshToken", newRow.Kf("OAuthRefreshToken"));
        }
      } else {
        newRow.OY("refreshToken", newRow.Kf("refresh_token"));
      }

      flag = DZ.Kn(newRow.Kf("Verifier"));
      if (flag) {
      } else {
        newRow.OY("code", newRow.Kf("Verifier"));
      }
    }
  }
}
