using System.Data.SqlTypes;
using System.Xml.XPath;
using System.Data.Common;

using amazons3ADOOpsApi;

namespace sx220t {
  /// <summary>
  /// Has no members; only the constructor.
  /// </summary>
  internal class EuF {
    public EuF() {
      return;    }
  }
  
}
