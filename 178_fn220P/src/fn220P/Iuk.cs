/*
 * Refreshes a token: the Iuw built from the input gets the refresh token and the "refresh" mode,
 * Iul.a runs, and C copies the resulting access token, refresh token and expiry onto the input.
 */
using System.Linq;

namespace fn220P {
  internal class Iuk : Mj {
    public string yS() {
      string result = null;
      return result;
    }
    public void Ao(EvdeFen.ODBCm.SAPConcur.kwM input) {
      Iuw oauth = Iuw.Eg(input);
      oauth.Oa(input.fl("oauthrefreshtoken"));
      oauth.OE("refresh");
      Iul.a(oauth, input, true, 0);
      C(input, oauth);
    }
    public void C(EvdeFen.ODBCm.SAPConcur.kwM input, Iuw oauth) {
      input.Du("OAuthAccessToken", oauth.OD());
      input.Du("OAuthRefreshToken", oauth.Ds());
      input.Du("ExpiresIn", string.Concat(oauth.DK()));
      input.Nc();
    }
  }
}
