/*
 * Gets tokens with a username and password. NE builds an Iuw holding those credentials, and Ao
 * adds an optional scope, runs Iul.a, and copies the access token, refresh token, ExpiresIn and
 * the geolocation value onto the input.
 */
using System.Linq;
using System.Data.Common;

namespace fn220P {
  internal class Iyt : Mj {
    public static Iuw NE(EvdeFen.ODBCm.SAPConcur.kwM input) {
      Iuw oauth = Iuw.Eg(input);
      oauth.Q(input.fl("username"));
      oauth.v(input.fl("password"));

      return oauth;
    }
    public string yS() {
      string result = "";
      return result;
    }
    public void Ao(EvdeFen.ODBCm.SAPConcur.kwM input) {
      Iuw oauth = NE(input);
      if (!fc.UY(input.fl("scope"))) {
        oauth.Of().Y("scope", input.fl("scope"));
      }
      string authMode = input.fl("AuthMode");
      // Any AuthMode other than WEB, including an empty one, passes 1 as the last Iul.a argument;
      // WEB passes 0.
      if (fc.UY(authMode) || !fc.wO(authMode, "WEB")) {
        Iul.a(oauth, input, true, 1);
      } else {
        Iul.a(oauth, input, true, 0);
      }
      input.Du("OAuthAccessToken", oauth.OD());
      input.Du("OAuthRefreshToken", oauth.Ds());
      long expiresIn = oauth.DK();
      input.Du("ExpiresIn", string.Concat(expiresIn));
      input.Du("GeoLocation", string.Concat(oauth.Of().W("geolocation")));
      input.Nc();
    }
  }
}
