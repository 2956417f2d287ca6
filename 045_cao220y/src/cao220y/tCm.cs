/*
 * Declares tCm, a tDv subclass whose constructors only pass an optional tCu owner, null by
 * default, to the base.
 */
using System.Web;
using System.Web.Security;
using System.Security.Cryptography.X509Certificates;

namespace cao220y {
  internal class tCm:tDv {
    public tCm():this(null) {
    }
    public tCm(tCu owner):base(owner) {
    }
  }
}
