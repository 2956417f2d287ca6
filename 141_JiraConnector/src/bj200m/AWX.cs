/*
 * Builds OAuth endpoint URLs from a cloud-type keyword, an optional tenant and a protocol version.
 * GetAuthBaseUrl picks the sign-in host, GetOAuthBaseUrl appends the tenant segment, then
 * "oauth2/", then "v2.0/" for version 2, and b and q add "authorize" or "token" to that base. P
 * builds the admin-consent URL from the same host and tenant but without the "oauth2/" segment.
 */
using System;
using EvdeFen.Advanced;

namespace bj200m {
  internal class AWX {
    /// <summary>
    /// Matching uses case-sensitive string.Equals, so any other keyword, including lowercase forms,
    /// falls back to the default host; a null sAuthType throws.
    /// </summary>
    private static string GetAuthBaseUrl(string sAuthType) {
      string sAuthBaseURL = "https://login.microsoftonline.com/";
      if (sAuthType.Equals("CHINA")) {
        sAuthBaseURL = "https://login.chinacloudapi.cn/";
      } else if (sAuthType.Equals("GERMANY")) {
        sAuthBaseURL = "https://login.microsoftonline.de/";
      } else if (sAuthType.Equals("USGOVT")) {
        sAuthBaseURL = "https://login.microsoftonline.us/";
      } else if (sAuthType.Equals("USGOVTDOD")) {
        sAuthBaseURL = "https://login.microsoftonline.us/";
      }

      return sAuthBaseURL;
    }

    public static string b(string sAuthType, string sTenant, int version) {
      string sAuthServerURL = AWX.GetOAuthBaseUrl(sAuthType, sTenant, version) + "authorize";
      return sAuthServerURL;
    }

    public static string q(string sAuthType, string sTenant, int version) {
      string sAuthTokenURL = AWX.GetOAuthBaseUrl(sAuthType, sTenant, version) + "token";
      return sAuthTokenURL;
    }

    static string GetOAuthBaseUrl(string sAuthType, string sTenant, int version) {
      string sAuthBaseURL = GetAuthBaseUrl(sAuthType);
      if (!tX.oP(sTenant)) {
        sAuthBaseURL = sAuthBaseURL + sTenant + "/";
      }
      sAuthBaseURL += "oauth2/";
      if (version == 2) {
        sAuthBaseURL += "v2.0/";
      }
      return sAuthBaseURL;
    }

    public static string P(string sAuthType, string sTenant, int version) {
      string sAdminConsentURL = AWX.GetAuthBaseUrl(sAuthType);
      if (!tX.oP(sTenant)) {
        sAdminConsentURL = sAdminConsentURL + sTenant + "/";
      }
      if (version == 2) {
        sAdminConsentURL += "v2.0/";
      }
      sAdminConsentURL = sAdminConsentURL + "adminconsent";
      return sAdminConsentURL;
    }
  }
}
