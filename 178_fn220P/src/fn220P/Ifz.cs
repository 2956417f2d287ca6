/*
 * Fills an OAuth settings object for the connection from the connection properties. G first stores
 * the settings object in oauthSettings. It then works out the sandbox and OAuth-version flags, the
 * host and instance URLs, the API base URL, the grant type and its credential rules, and the
 * token, callback and client values, and it sets the endpoint URLs last. GetHostUrl and
 * SetOAuthEndpoints both write into oauthSettings and read fields that G sets earlier, so they
 * rely on being called from G in this order. Invalid combinations of AuthScheme, grant type and
 * credentials stop setup with an exception.
 */
using System;
using EvdeFen.ODBCm;

namespace fn220P {
internal class Ifz {
  protected internal void G(kbh settings, ey properties) {
    // Has to come before GetHostUrl and SetOAuthEndpoints, which both write through oauthSettings.
    oauthSettings = settings;
    dl.x(settings, (jg)properties);
    settings.Ry("version", "2.0");
    settings.Ry("Region", properties.gN("Region"));
    // UseSandbox is read with false, and UseNewOAuthVersion with true, given to fc.wI.
    useSandbox = fc.wI(properties.gN("UseSandbox"), false);
    useNewOAuthVersion = fc.wI(properties.gN("UseNewOAuthVersion"), true);
    hostUrl = GetHostUrl(properties, useNewOAuthVersion);
    // ConcurInstanceUrl is read with hostUrl given to fc.wQ, and the result feeds BaseUrl below.
    instanceUrl = fc.wQ(properties.gN("ConcurInstanceUrl"), hostUrl);
    try {
      fb uri = new fb(instanceUrl);
      // When P() of the parsed URL matches concursolutions.com, the instance URL is pinned to the
      // www host. Any exception from parsing or from the check is swallowed, and the earlier
      // instanceUrl is kept.
      if (fc.wO(uri.P(), "concursolutions.com")) {
        instanceUrl = "https://www.concursolutions.com";
      }
    } catch (Exception) {
    }

    settings.Ry("UseNewOAuthVersion", fc.wQ(properties.gN("UseNewOAuthVersion"), "true"));
    // BaseUrl is the instance URL with /api/ appended.
    settings.Ry("BaseUrl", instanceUrl + "/api/");
    if (useNewOAuthVersion) {
      string grantType = properties.gN("oauthgranttype");
      string authScheme = properties.gN("");
      // An OAuthPassword AuthScheme forces the Password grant, whatever oauthgranttype says.
      if (fc.wO(authScheme, "OAuthPassword")) {
        grantType = "Password";
      }

      settings.Ry("grant_type", fc.wQ(grantType, "Code"));
      // The password grant requires both Username and password, and each missing one throws the
      // same 500 error.
      if (fc.wO(settings.TD("grant_type"), "PASSWORD")) {
        if (!fc.UY(properties.gN("Username"))) {
          settings.Ry("Username", properties.gN("Username"));
        } else {
          throw Iyv.L("500", "Username and Password must be provided to "
                     + "setup a connection.");
        }

        if (!fc.UY(properties.gN("password"))) {
          settings.Ry("password", properties.gN("password"));
        } else {
          throw Iyv.L("500", "Username and Password must be provided to "
                     + "setup a connection.");
        }
      } else if (fc.wO(authScheme, "OAuth")
                || fc.wO(settings.TD("grant_type"), "CODE")) {
        if (!fc.UY(properties.gN("Username"))
            || !fc.UY(properties.gN("password"))) {
          throw Iyv.L("500", "Username and Password connection properties "
                     + "are not allowed when using the 'OAuth' AuthScheme.");
        }
      } else {
        throw Iyv.L("500", "The only valid AuthScheme options are 'OAuth' "
                   + "and 'OAuthPassword'.");
      }
    }

    // An explicit oauthaccesstoken is used before a persisted _persist_oauthaccesstoken. With
    // neither set, AccessToken is not set here.
    if (!fc.UY(properties.gN("oauthaccesstoken"))) {
      settings.Ry("AccessToken", properties.gN("oauthaccesstoken"));
    } else if (!fc.UY(properties.gN("_persist_oauthaccesstoken"))) {
      settings.Ry("AccessToken", properties.gN("_persist_oauthaccesstoken"));
    }

    // callback_url takes a CallbackURL already present in the settings first, then the property,
    // and otherwise a fixed local address.
    if (!fc.UY(settings.TD("CallbackURL"))) {
      settings.Ry("callback_url", settings.TD("CallbackURL"));
    } else if (!fc.UY(properties.gN("CallbackURL"))) {
      settings.Ry("callback_url", properties.gN("CallbackURL"));
    } else {
      settings.Ry("callback_url", "http://localhost:33333");
    }

    if (!fc.UY(properties.gN("oauthclientid"))) {
      settings.Ry("client_id", properties.gN("oauthclientid"));
    }

    if (!fc.UY(properties.gN("oauthclientsecret"))) {
      settings.Ry("client_secret", properties.gN("oauthclientsecret"));
    }

    // Runs only after Region, useSandbox and useNewOAuthVersion are set, because it reads all
    // three.
    SetOAuthEndpoints();
    // RefreshTokenUrl is built from hostUrl under both OAuth versions.
    settings.Ry("RefreshTokenUrl", hostUrl + "/net2/oauth2/getaccesstoken.ashx");
    // A LoginId already present in the settings is not overwritten by the property.
    if (fc.UY(settings.TD("LoginId")) && !fc.UY(properties.gN("LoginId"))) {
      settings.Ry("LoginId", properties.gN("LoginId"));
    }
  }

  private void SetOAuthEndpoints() {
    string region = oauthSettings.TD("Region");
    if (useNewOAuthVersion) {
      // The sandbox supports only US and EU. Any other region, CN included, throws hb.
      if (useSandbox) {
        if (fc.wO(region, "US")) {
          oauthSettings.Ry("access_token_url",
               fc.gc("https://{0}-impl.api.concursolutions.com/oauth2/v0/token",
                     "us"));
          oauthSettings.Ry("authorize_url",
               fc.gc("https://www-{0}-impl.api.concursolutions.com/oauth2/v0/"
                     + "authorize", "us"));
        } else if (fc.wO(region, "EU")) {
          oauthSettings.Ry("access_token_url",
               fc.gc("https://{0}-impl.api.concursolutions.com/oauth2/v0/"
                     + "token", "emea"));
          oauthSettings.Ry("authorize_url",
               fc.gc("https://www-{0}-impl.api.concursolutions.com/oauth2/v0/"
                     + "authorize", "emea"));
        } else {
          throw new hb("500",
                       "CN region is not supported in Sandbox environment.");
        }
      } else {
        // In production, US and EU pass their templates to fc.gc with us or emea, and CN uses
        // fixed URLs. Any other region leaves both endpoints unset without raising an error.
        if (fc.wO(region, "US")) {
          oauthSettings.Ry("authorize_url",
               fc.gc("https://www-{0}.api.concursolutions.com/oauth2/v0/"
                     + "authorize", "us"));
          oauthSettings.Ry("access_token_url",
               fc.gc("https://{0}.api.concursolutions.com/oauth2/v0/token",
                     "us"));
        } else if (fc.wO(region, "EU")) {
          oauthSettings.Ry("authorize_url",
               fc.gc("https://www-{0}.api.concursolutions.com/oauth2/v0/"
                     + "authorize", "emea"));
          oauthSettings.Ry("access_token_url",
               fc.gc("https://{0}.api.concursolutions.com/oauth2/v0/token",
                     "emea"));
        } else if (fc.wO(region, "CN")) {
          oauthSettings.Ry("authorize_url",
               "https://www-cn.api.concurcdc.cn/oauth2/v0/authorize");
          oauthSettings.Ry("access_token_url",
               "https://cn.api.concurcdc.cn/oauth2/v0/token");
        }
      }
    } else {
      // The older OAuth version uses login and token pages under hostUrl, which GetHostUrl fixes
      // to the www host for that version.
      oauthSettings.Ry("authorize_url", hostUrl + "/net2/oauth2/Login.aspx");
      oauthSettings.Ry("access_token_url", hostUrl + "/net2/oauth2/GetAccessToken.ashx");
    }
  }

  private string GetHostUrl(ey properties, bool newVersion) {
    string url;
    // GeoLocation is written into oauthSettings and read back, so the settings and hostUrl hold
    // the same value. Without a GeoLocation property, the US API host is used.
    if (newVersion) {
      if (!fc.UY(properties.gN("GeoLocation"))) {
        oauthSettings.Ry("GeoLocation", properties.gN("GeoLocation"));
      } else {
        oauthSettings.Ry("GeoLocation", "https://us.api.concursolutions.com");
      }

      url = oauthSettings.TD("GeoLocation");
    } else {
      url = "https://www.concursolutions.com";
    }

    return url;
  }

  /// <summary>
  /// Set in G from UseSandbox, and read by SetOAuthEndpoints only when useNewOAuthVersion is true.
  /// </summary>
  private bool useSandbox = false;

  private bool useNewOAuthVersion = false;

  private string instanceUrl;

  private string hostUrl;

  /// <summary>
  /// The settings object passed to G, which GetHostUrl and SetOAuthEndpoints also write into.
  /// </summary>
  private kbh oauthSettings;
}
}
