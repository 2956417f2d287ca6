/*
 * Handles INSERT: ywy prepares gou with EuJ.S, then yww sends EEN through Q.UQ.
 */
using System.Data.SqlTypes;
using System.Xml.XPath;
using System.Data.Common;

using amazons3ADOOpsApi;

namespace sx220t {
  internal class Eum: uBF {
    public override void yww() {
      ywy();
      Q.UQ(new EEN(), gou);
      return;
    }
    
    public override void ywy() {
      EuJ.S(I, gou, u);
      return;
    }
  }
  
}
