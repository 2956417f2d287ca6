/*
 * Builds the Google authorization address. ro runs the URL request through RunWithKeyType.
 * Configure fills the OAuth object from connection and context inputs, and BuildUrl configures it
 * and then gets the URL from KmR.J. The access-token request also reuses Configure in its APP
 * mode.
 */
using System;

namespace dbo230h
{

  internal class GetOAuthAuthorizationUrlOperation : RO
  {

    public String Sp()
    {
      String result = null;
      return result;
    }

    public void ro(hmx context)
    {
      GoogleAuthOperation.RunWithKeyType(context, new OAuthAuthorizationUrlRequest());
    }

    public static void Configure(KZK oauth, hmx context)
    {

      OC connection = (OC)context.Cx("connection");

      oauth.J("2.0");
      oauth.I("https://accounts.google.com/o/oauth2/auth");
      oauth.U(context.Cq("redirect_uri"));

      // Only a response type equal to code, ignoring case, selects code; every other value selects
      // implicit.
      String responseType = aa.PJ(context.Cq("response_type"), "code");
      if (responseType.ToLower().Equals("code"))
      {
        oauth.VJ("code");
      }
      else
      {
        oauth.VJ("implicit");
      }

      // The connection's scope is tried before the context input.
      String scope = connection.fD("scope");
      if (aa.SZ(scope))
      {
        scope = context.Cq("scope");
      }
      if (!aa.SZ(scope))
      {
        oauth.Px().k("scope", scope);
      }

      String prompt = aa.PJ(context.Cq("prompt"), "select_account").ToLower();

      // A prompt of select_account is widened to "select_account consent", so both the account
      // picker and the consent screen are requested. Any other prompt passes through lowercased.
      if (prompt.Equals("select_account"))
      {
        prompt += " consent";
      }

      oauth.Px().k("access_type", aa.PJ(context.Cq("access_type"), "online").ToLower());
      oauth.Px().k("prompt", prompt);
    }

    public static String BuildUrl(KZK oauth, hmx context)
    {
      Configure(oauth, context);
      string url = KmR.J(oauth, context, true);
      return url;
    }

  }

}
