/*
 * Builds an OAuth authorization URL from the version, authorize_url, optional scope and
 * lower-cased grant_type (as response_type), and returns it as the url output.
 */
using System;

namespace fn230e {
  internal class nBG : Cu {

    public string Eo() { string rr = ""; return rr; }
    public void du(Ofn obj) {
      nMd auth = nMd.Yi(obj);
      auth.C(obj.ir("version" ));
      auth.Y(obj.ir("authorize_url"));

      if (!aB.yj(obj.ir("scope")))
        auth.HR().H("scope", obj.ir("scope"));

      if (!aB.yj(obj.ir("grant_type")))
        auth.HR().H("response_type", obj.ir("grant_type").ToLower());

      string url = nME.m(auth, obj, true);
      obj.pM("url", url);
      obj.ab();
    }
  }
}
