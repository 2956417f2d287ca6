/*
 * Builds a user authorization URL for an OAuth flow and returns it as the "url" output. iY returns
 * an rsb:info block describing the inputs and that output. vs hands its input to d, which copies
 * the optional scope and grant_type into the request parameters and then asks Fbs.L for the
 * redirect text.
 */
using System.Data.Common;
using System.Security.Cryptography;

using evdefen.util;
using evdefen.security;

namespace cx160D {
  internal class FbG : cr {
    public string iY() {
      var info = new FDx();
      info.jO("<rsb:info desc='Generate user authorization url.'>");
      info.jO("<input name='Scope' desc='The specific permissions request from the user.'/>");
      info.jO("<input name='client_id' required='true' desc='The client id.'/>");
      info.jO("<input name='callback_url' desc='The callback URL.'/>");
      info.jO("<input name='grant_type' values='code,token' default='code' desc='Authorization grant type. Only available for OAUTH v2.0.'/>");
      info.jO("<output name='url' desc='The URL used to be user authorization.'/>");
      info.jO("</rsb:info>");
      string result = info.ToString();
      return result;
    }

    public void vs(Fia input) {
      FsF log = FsF.hj(input);
      input.uw("url", d(log, input));
      input.sn();
    }

    /// <summary>
    /// Empty values are skipped, so a missing scope or grant_type leaves the parameter set
    /// unchanged. grant_type is stored under the key response_type, so grant_type=token yields
    /// response_type=token.
    /// </summary>
    public static string d(FsF log, Fia input) {
      if (!FKy.Ov(input.se("scope"))) {
        log.cP().a("scope", input.se("scope"));
      }
      if (!FKy.Ov(input.se("grant_type"))) {
        log.cP().a("response_type", input.se("grant_type"));
      }
      // The third argument passes true to Fbs.L.
      string oAuthHtmlRedirectText = Fbs.L(log, input, true);
      return oAuthHtmlRedirectText;
    }
  }
}
