/*
 * Exchanges a refresh token for a new access token. The token, client id and secret go into the
 * RefreshTokenUrl query, na sends the request with the reply collected in nJ, and Wn parses it at
 * /Access_Token. Wn then calls back yQ, which publishes Token and the difference between
 * Expiration_Date and now as ExpiresIn.
 */
using System;

namespace fn230e {
  internal class nBI : Cu, lH {

    private Wn reader;
    protected internal na e;
    protected internal nz i;
    protected internal nJ U;

    public void du(Ofn obj) {
      this.i = new nz(obj.aT(), Qu.xv(obj));
      this.e = new na(this.i);
      this.U = new nJ();
      this.e.I(this.U);

      this.reader = new Wn(obj);
      this.reader.v(this);

      string oauthrefreshtoken = obj.ir("oauthrefreshtoken");
      string accesstoken = obj.ir("accesstoken");
      string client_secret = obj.ir("client_secret");
      string client_id = obj.ir("client_id");
      string refreshtokenurl = obj.ir("RefreshTokenUrl");

      // Null inputs become empty strings before escaping, so a missing value still yields e.g.
      // '&client_id=' instead of failing.
      refreshtokenurl = refreshtokenurl + "?refresh_token=" + Uri.EscapeDataString(oauthrefreshtoken ?? "")
        + "&client_id=" + Uri.EscapeDataString(client_id ?? "")
        + "&client_secret=" + Uri.EscapeDataString(client_secret ?? "");
      this.i.MM("OAuth " + accesstoken );
      this.i.MK("xml");
      this.i.MO(true);
      this.i.MT(true);
      this.i.bL("client_id,client_secret,refresh_token");
      this.i.bK("Token");
      this.i.br(refreshtokenurl);

      try {
        this.e.w();
        string body = this.e.G();
        // A null from e.G() passes this check; any failure here or in w is rewrapped as an EP with
        // only its message, and e.U runs either way.
        if (body != null && !body.Contains("xml"))
          throw lf.l("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[] { body });
      } catch (Exception e) {
        throw new EP("", aB.lt(e));
      } finally {
        this.e.U();
      }

      this.reader.P(this.U.A(), "/Access_Token");
    }

    public void yQ(Ofn obj) {
      EB t = EB.w(obj.ad().iN("Expiration_Date"));
      long date = t.Vf() - EB.j().Vf();

      obj.pM("ExpiresIn", "" + date);
      obj.pM("OAuthAccessToken", obj.ad().iN("Token"));
      obj.ab();
    }
    public void yu(HdJ<nVB> objs) { }
    public string Eo() { string rr = ""; return rr; }
  }
}
