using System.Data.SqlTypes;
using System.Xml.XPath;
using System.Data.Common;

using amazons3ADOOpsApi;

namespace sx220t {
  /// <summary>
  /// Connection test: succeeds if listing buckets does not throw.
  /// </summary>
  internal class Eus: uma {
    public override void ywm() {
      return;    }
    
    public override void ywd() {
      string region = gou.CZ("Region");
      string customURL = gou.CZ("CustomURL");
      int serviceprovider = tQr.EW(gou.CZ("ServiceProvider"), 0);
      if (!tQr.ai(customURL) && serviceprovider == 255)
      {
          gou.VP("url", customURL);
      }
      else
      {
          gou.VP("url", tQr.bA("https://s3.{0}", uZr.o(gou.CZ("Region"))));
      }
      gou.VP("Region", uZr.n(region));
      this.Q.Ur(new EEK(), gou);
      return;
    }
  }
}
