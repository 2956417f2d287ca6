/*
 * Requests a token using a refresh token, client id and client secret placed in the query of
 * RefreshTokenUrl, with "OAuth " plus the access token given to U.wM. Ao wires U into H, attaches
 * ctl to H, and registers this object with a PS parser as its IS handler before the call. After
 * k.c-style cleanup through H.c, the text collected by ctl is parsed under /Access_Token. BX then
 * turns the parsed Token and Expiration_Date fields into OAuthAccessToken and ExpiresIn on the
 * input.
 */
using System;
using System.Linq;
using System.Data.Common;

namespace fn220P {
  internal class IuN : Mj, IS {
    private PS tokenParser;
    protected internal kd H;
    protected internal IR U;
    protected internal Ik ctl;
    public void Ao(EvdeFen.ODBCm.SAPConcur.kwM input) {
      U = new IR(input.Nl());
      H = new kd(U);
      ctl = new Ik();
      H.t(ctl);
      tokenParser = new PS(input);
      tokenParser.m((IS)this);
      string refreshToken = input.fl("oauthrefreshtoken");
      string accessToken = input.fl("accesstoken");
      string clientSecret = input.fl("client_secret");
      string clientId = input.fl("client_id");
      string url = input.fl("RefreshTokenUrl");
      // Each value is escaped with Uri.EscapeDataString, and a null becomes an empty string first
      // because EscapeDataString throws on null.
      url = url + "?refresh_token=" + Uri.EscapeDataString(refreshToken ?? "") + "&client_id="
        + Uri.EscapeDataString(clientId ?? "") + "&client_secret=" + Uri.EscapeDataString(clientSecret ?? "");
      U.wM("OAuth " + accessToken);
      U.wO("xml");
      U.wp(true);
      U.wG(true);
      U.Lb("client_id,client_secret,refresh_token");
      U.LR("Token");
      U.LS(url);
      string contentType;
      try {
        try {
          H.m();
          contentType = H.Q();
          // A missing content type is accepted, and so is any type containing "xml"; for example
          // "application/json" raises the 500 error, which the catch below rewraps as hb.
          if (!(contentType == null || contentType.Contains("xml"))) {
            throw Po.r("500", "Invalid XML markup. Expected xml, but instead found [{0}].", contentType);
          }
        }
        catch (Exception ex) {
          throw new hb("", fc.PE(ex));
        }
      }
      finally {
        H.c();
      }
      tokenParser.s(ctl.Q(), "/Access_Token");
    }
    public void BX(EvdeFen.ODBCm.SAPConcur.kwM input) {
      ht expiration = ht.v(input.NE().TD("Expiration_Date"));
      // ExpiresIn is the Expiration_Date tU value minus the current one, so a date already past
      // gives a negative number.
      long expiresIn = expiration.tU() - ht.x().tU();
      input.Du("ExpiresIn", string.Concat(expiresIn));
      input.Du("OAuthAccessToken", input.NE().TD("Token"));
      input.Nc();
    }
    public void BB(Nou<EvdeFen.ODBCm.SAPConcur.kbh> rows) {
    }
    public string yS() {
      string result = "";
      return result;
    }
  }
}
