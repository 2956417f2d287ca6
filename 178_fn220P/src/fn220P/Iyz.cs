/*
 * Builds an authorization URL: an Iuw receives version, authorize_url and optional scope and
 * response_type parameters, Iul.r returns the URL, and the URL is written to the url output.
 */
using System;
using System.Data.Common;

namespace fn220P {
  internal class Iyz : Mj {
    public string yS() {
      string result = "";
      return result;
    }
    public void Ao(EvdeFen.ODBCm.SAPConcur.kwM input) {
      Iuw oauth = Iuw.Eg(input);
      oauth.L(input.fl("version"));
      oauth.U(input.fl("authorize_url"));
      if (!fc.UY(input.fl("scope"))) {
        oauth.Of().Y("scope", input.fl("scope"));
      }
      if (!fc.UY(input.fl("grant_type"))) {
        // grant_type is lowercased and sent as response_type.
        oauth.Of().Y("response_type", input.fl("grant_type").ToLower());
      }
      string url = Iul.r(oauth, input, true);
      input.Du("url", url);
      input.Nc();
    }
  }
}
