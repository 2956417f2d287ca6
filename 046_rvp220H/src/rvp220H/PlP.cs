using evdefen.api;
using evdefen.util;
using System;
using System.Threading; // OAuth

namespace rvp220H {
  class PlP : ell {
    #region Constants

    protected internal static string acs = "https://accounts.accesscontrol.windows.net/{0}/tokens/OAuth/2";
    protected internal static string spPrincipalId = "00000003-0000-0ff1-ce00-000000000000";

    #endregion

    #region Methods

    /// <summary>
    /// Returns an OAuth component initialized to be used for a series of OAuth calls.
    /// </summary>
    public static IdS u(CWh dataManager) {
      IdS oauth = IdS.xE(dataManager);

      oauth.m("2.0");
      oauth.x(dataManager.jp("siteurl") + "/_layouts/oauthauthorize.aspx");
      oauth.T(dataManager.jp("CallbackUrl"));
      oauth.kS("SharePoint Authorization Successful!");
      oauth.kF("SharePoint Authorization Failed!");
      oauth.n(dataManager.jp("access_token_url"));
      return oauth;
    }

    public static void F(CWh DataManager, IdS u) {
      DataManager.NM("OAuthAccessToken", u.Le());
      DataManager.NM("OAuthRefreshToken", (string)u.mQ().A("refresh_token"));
      DataManager.NM("ExpiresIn", (string)u.mQ().A("expires_in"));
      DataManager.sk();
    }

    public string XL() {
      string result = "";
      return result;
    }

    public void Xc(CWh a) {
      IdS OAuth = PlP.u(a);
      string host = A(a.jp("siteURL"));
      string realm = A(a, a.jp("siteURL"));
      if (ShP.wL(host))
        throw new SFC("SharePoint Exception","Retrieving SharePoint host name failed.");
      if (ShP.wL(realm))
        throw new SFC("SharePoint Exception","Retrieving SharePoint realm failed.");
      OAuth.b(ShP.by(acs, realm));
      ICb parameters = new ICb();
      parameters.l("client_id", a.jp("client_id") + "@" + realm);
      parameters.l("resource", spPrincipalId + "/" + host + "@" + realm);
      OAuth.nu(parameters);
      Ivu.F(OAuth, a, true, 1);
      PlP.F(a, OAuth);
    }

    /// <summary>
    /// This method is used to extract a Shared SharePoint realm for this instance.
    /// This is a potentially expensive operation, as it contacts the target site.
    /// </summary>
    /// <param name="dataManager"></param>
    /// <param name="resourcePath"></param>
    /// <returns></returns>
    protected internal static string A(CWh dataManager, string resourcePath) {
      IlW request = dataManager.st();
      ShP.bW(dataManager.sL(), request, false);
      Sbv webRequest = new Sbv(request);
      SaW response = new SaW(webRequest);
      try {
        webRequest.wj("Bearer");
        webRequest.og(resourcePath);
        response.A();
      } catch (System.Exception) {; }
      ICb headers = response.y();

      // Interrogate WWW-Authenticate in result to get the realm from the result OAuth title.
      ICI heads = headers.P();
      String header;
      string values = null;
      string realm = null;
      while (heads.Zv()) {
        header = (String)heads.sZ();
        if (ShP.yW("www-authenticate", header)) {
          values = (string)headers.A(header);
        }
      }
      // Specifics of realm extraction from this specific header:
      if (!ShP.wL(values)) {
        string[] resultSet = ICY.o(values, ",");
        if (resultSet != null && resultSet.Length > 0) {
          for (int nResult = 0; nResult < resultSet.Length; nResult++) {
            string result = resultSet[nResult];
            if (result.StartsWith("Bearer realm=")) {
              realm = ICY.J(result, 13);
              if (realm.StartsWith("\"")) {
                realm = ICY.F(realm, 1, realm.Length-1);
              }
            }
          }
        }
      }
      return realm;
    }

    /// <summary>
    /// This method is used to extract a SharePoint host URL for this instance.
    /// </summary>
    /// <param name="siteUrl"></param>
    /// <returns></returns>
    protected internal static string A(string siteUrl) {
      int scheme = siteUrl.IndexOf("//");
      if (scheme != -1) {
        int firstColon = siteUrl.IndexOf(':', scheme + 2);
        int firstSlash = siteUrl.IndexOf('/', scheme + 2);
        if (firstColon == -1) {
          return firstSlash == -1 ? ICY.J(siteUrl, scheme + 2) : ICY.F(siteUrl, scheme + 2, firstSlash);
        }
        else {
          return ICY.F(siteUrl, scheme + 2, firstSlash);
        }
      }
      return null;
    }

    #endregion
  }
}
