/*
 * Declares tCh, a tDi subclass whose constructors only pass an optional tCE owner, null by
 * default, to the base.
 */
using System.Web;
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;

namespace cao220y {
  internal class tCh:tDi {
    public tCh():this(null) {
    }
    public tCh(tCE owner):base(owner) {
    }
  }
}
