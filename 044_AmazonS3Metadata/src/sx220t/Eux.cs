/*
 * Sets up connection configuration after base.mK has run. A CustomURL gets "/" appended when tQr.z
 * rejects it, and usevirtualhosting is set to false in d. Without a CustomURL, G is called for
 * usevirtualhosting instead. uZP.t then receives d and c.
 */
using System.Data.SqlTypes;
using System.Xml.XPath;
using System.Data.Common;

using amazons3ADOOpsApi;

namespace sx220t {
  internal class Eux: uBa {
    public override void mK(NZa a, tDh c, utQ d) {
      this.gos = uBa.TF.v;
      base.mK(a, c, d);
      this.G("Region", false);
      if (!tQr.ai(c.aK("CustomURL"))) {
        string url = c.aK("CustomURL");
        if (!tQr.z(url, "/", true)) {
          url = url + "/";
        }
        d.VP("CustomURL", url);
        d.VP("usevirtualhosting", "false");
      } else {
        this.G("usevirtualhosting", false);
      }
      
      uZP.t(d, (tJh)c);
      
      return;    }
  }
  
}
