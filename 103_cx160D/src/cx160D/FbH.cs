/*
 * Completes an Office365 authorization. It sets the success and failure messages, adds a Microsoft
 * Graph resource parameter and runs Fbs.m. It then copies the access token, expires_in and
 * refresh_token into the outputs.
 */
using System.Data.Common;
using System.Security.Cryptography;

using evdefen.util;
using evdefen.security;

namespace cx160D {
  internal class FbH : cr,Nu {
    public void vs(Fia input) {
      var log = FsF.hj(input);
      log.hr("Office365 Authorization Successful!");
      log.hd("Office365 Authorization Failed!");
      var text = input.se("AuthMode");
      var parameters = new FoD();
      parameters.a("resource","https://graph.microsoft.com/");
      log.hh(parameters);
      // Only an AuthMode that FKy.Yb matches against "APP" selects mode 1. An empty or other value
      // uses mode 0.
      if (!FKy.Ov(text) && FKy.Yb(text, "APP")) {
        Fbs.m(log, input, true, 1);
      }
      else {
        Fbs.m(log, input, true, 0);
      }
      
      input.uw("OAuthAccessToken",log.F());
      string expiresIn = log.cP().a("expires_in").ToString();
      input.uw("ExpiresIn", expiresIn);
      input.uw("OAuthRefreshToken", log.cP().a("refresh_token").ToString());
      input.sn();
    }

    public void vH(Fia input) {}

    public string iY() {
      return "";
    }
  }
}
