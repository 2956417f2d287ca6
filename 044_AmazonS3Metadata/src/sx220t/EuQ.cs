/*
 * Handles DELETE: ywy prepares gou through EuJ.S, then the buckets table sends EEu and every other
 * table sends EEE through Q.UQ.
 */
using System.Data.SqlTypes;
using System.Xml.XPath;
using System.Data.Common;

using amazons3ADOOpsApi;

namespace sx220t {
  internal class EuQ: uBK {
    public override void yww() {
      ywy();

      if (tQr.EG(u, "buckets"))
      {
        Q.UQ(new EEu(), gou);
      }
      else
      {
        Q.UQ(new EEE(), gou);
      }

      return;
    }
    
    public override void ywy() {
      EuJ.S(I, gou, u);
      return;
    }
  }
  
}
