/*
 * Validates the OAuth settings read through h for an access-token request, rewrites some of them,
 * and then hands h to qrr.bS with a new Qgd. lo calls r before GetAccessToken, so every check
 * below sees h as it is after r. A failed check throws the exception built by QgL.r before C is
 * cleared or bS is called. AC returns a fixed description text assembled through Qud.
 */
using System;
using System.Runtime.CompilerServices;
using cx160C;

using System.Windows.Forms;

namespace cx160C
{
  internal class QKK : QKb, PW
  {
    public void lo(Qrr qrr)
    {
      this.r(qrr);
      this.GetAccessToken(qrr);
    }

    public void GetAccessToken(Qrr qrr)
    {
      // A null GrantType becomes an empty string, so the Equals call below cannot throw.
      String grantType = this.h.md("GrantType") != null ? this.h.md("GrantType") : "";
      
      if (!Qbb.Pt(this.h.md("version")))
      {
        //if it was 1.0 and they didn't specify the request token URL, then that's an error.
        if (this.h.md("version") == "1.0" && Qbb.Pt(this.h.md("OAuthRequestTokenUrl")))
        {
          throw QgL.r("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", new object[0]);
        }
      }
      if (Qbb.Pt(this.h.md("OAuthAccessTokenUrl")))
      {
        throw QgL.r("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.", new object[0]);
      }
      // Equals is ordinal and case-sensitive, so only exactly "Refresh" switches URLs. The refresh
      // URL is read from e, not h. It replaces OAuthAccessTokenUrl only after the check above has
      // already required a value there.
      if (grantType.Equals("Refresh") && !Qbb.Pt(this.e.md("OAuthRefreshTokenURL")))
      {
        this.h.AA("OAuthAccessTokenUrl", this.e.md("OAuthRefreshTokenURL"));
      }
      if (!Quj.i(grantType, "PASSWORD") && (Qbb.Pt(this.h.md("OAuthClientId")) || Qbb.Pt(this.h.md("OAuthClientSecret"))))
      {
        throw QgL.r("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.", new object[0]);
      }
      if (!Qbb.Pt(this.h.md("authmode")))
      {
        String authmode = this.h.md("authmode");
        // Any casing of web, such as "WEB", is stored as "Web"; any other value, such as
        // "desktop", is stored as "App".
        if (authmode.ToLower().Equals("web"))
        {
          this.h.AA("authmode", "Web");
        }
        else
        {
          this.h.AA("authmode", "App");
        }
      }

      // A value from Q.oU overwrites the matching key in h only when Qbb.Pt returns false for it;
      // otherwise h keeps its own value.
      if (!Qbb.Pt(this.Q.oU("AuthToken")))
      {
        this.h.AA("AuthToken", this.Q.oU("AuthToken"));
      }
      if (!Qbb.Pt(this.Q.oU("AuthSecret")))
      {
        this.h.AA("AuthSecret", this.Q.oU("AuthSecret"));
      }
      if (!Qbb.Pt(this.Q.oU("CallbackUrl")))
      {
        this.h.AA("CallbackUrl", this.Q.oU("CallbackUrl"));
      }

      // Emptied before the hand-off so entries from an earlier call on this instance are not
      // carried over.
      this.C.Clear();
      qrr.bS(new Qgd(), this.h);
    }

    public string AC()
    {
      Qud qud = new Qud();
      qud.mE("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
      qud.mE("<input name='*'               desc='Inputs may vary for various operations.' />");
      qud.mE("<output name='id'             desc='Id of the returned entity.' />");
      qud.mE("<output name='*'              desc='Entities may be returned with many values.' />");
      qud.mE("</rsb:info>");

      String str = qud.ToString();
      return str;
    }

  }
}
