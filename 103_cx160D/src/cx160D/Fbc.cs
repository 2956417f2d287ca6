/*
 * Refreshes an Office365 token. It sets grant_type to refresh_token, passes the stored
 * oauthrefreshtoken to log.hI and adds the Graph resource. It then runs Fbs.m in mode 0 and copies
 * the new access token, expiry and refresh token into the outputs. iY returns the same description
 * text as Fbr.
 */
using System.Data.Common;
using System.Security.Cryptography;

using evdefen.util;
using evdefen.security;

namespace cx160D {
  internal class Fbc : cr {
    public void vs(Fia input) {
      var log = FsF.hj(input);
      log.hr("Office365 Authorization Successful!");
      log.hd("Office365 Authorization Failed!");
      log.c("refresh");
      log.cP().a("grant_type","refresh_token");
      log.hI(input.se("oauthrefreshtoken"));
      var parameters = new FoD();
      parameters.a("resource","https://graph.microsoft.com/");
      log.hh(parameters);
      // Unlike FbH, no AuthMode check is made here, so mode 0 is always used.
      Fbs.m(log, input, true, 0);

      input.uw("OAuthAccessToken",log.F());
      string expiresIn = log.cP().a("expires_in").ToString();
      input.uw("ExpiresIn", expiresIn);
      input.uw("OAuthRefreshToken", log.cP().a("refresh_token").ToString());
      input.sn();

    }

    public string iY() {
      var info = new FDx();
      info.jO("<rsb:info                     desc='Executes a request against Hubspot.'>");
      info.jO("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
      info.jO("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
      info.jO("</rsb:info>");
      string result = info.ToString();
      return result;
    }
  }
}
