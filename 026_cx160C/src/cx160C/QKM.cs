/*
 * Checks the OAuth settings read through h for an authorization-URL request, copies CallbackUrl
 * from Q into h, then clears C and hands h to qrr.bS with a new QgS. lo runs r first, then
 * GetAuthorizationUrl. There is no grant-type handling here, so the client id and secret are
 * required in every case.
 */
using System;
using System.Runtime.CompilerServices;
using cx160C;

namespace cx160C
{
  internal class QKM : QKb, PW
  {
    public void lo(Qrr qrr)
    {
      this.r(qrr);
      this.GetAuthorizationUrl(qrr);
    }
    public void GetAuthorizationUrl(Qrr qrr)
    {
      // Under string ==, only a version of exactly "1.0" demands the request-token URL; "1" or
      // "1.0 " do not.
      if (!Qbb.Pt(this.h.md("version")))
      {
        //if it was 1.0 and they didn't specify the request token URL, then that's an error.
        if (this.h.md("version") == "1.0" && Qbb.Pt(this.h.md("OAuthRequestTokenUrl")))
        {
          throw QgL.r("GetOAuthAuthorizationURL", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", new object[0]);
        }
      }
      if (Qbb.Pt(this.h.md("OAuthAccessTokenUrl")))
      {
        throw QgL.r("GetOAuthAuthorizationURL", "The OAuthAccessTokenURL must be specified.", new object[0]);
      }
      if (Qbb.Pt(this.h.md("OAuthClientID")) || Qbb.Pt(this.h.md("OAuthClientSecret")))
      {
        throw QgL.r("GetOAuthAuthorizationURL", "The OAuthClientId and OAuthClientSecret values must be specified.", new object[0]);
      }

      // CallbackUrl in h is overwritten only when Qbb.Pt returns false for the value from Q.
      if (!Qbb.Pt(this.Q.oU("CallbackUrl")))
      {
        this.h.AA("CallbackUrl", this.Q.oU("CallbackUrl"));
      }

      this.C.Clear();
      qrr.bS(new QgS(), this.h);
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
