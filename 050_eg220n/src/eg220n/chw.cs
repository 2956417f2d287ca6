/*
 * Registers a MariaDB data-access handler built around the CData MariaDB provider type, which is
 * loaded by name, and answers whether a given provider name refers to MariaDB.
 */
using System;
using System.Data.Common;

namespace eg220n {
internal class chw:cSP {
  private cJX g = null;

  /// <summary>
  /// g is still null here, so the handler is always created and passed to x; a load failure is
  /// rethrown wrapped around its cause.
  /// </summary>
  public chw(cnP dll) : base(dll) {
    if (g == null) {
      cSX dm = null;
      try {
        dm = cSX.a("System.Data.CData.MariaDB");
      } catch (Exception e) {
        throw new Exception("[MariaDB] Creating CDATAMariaDBDataAccess is failed.", e);
      }
      g = new cJX(dll, "MariaDB", dm);
      this.x(g);
    }
  }

  protected internal override string Io() {
    return "MariaDB";
  }
  protected internal override cSX uF(string a, string b, bhw<string, string> c) {
    cSX dz = cSX.a("System.Data.CData.MariaDB");
    return dz;
  }
  protected internal override chT Il() {

    chT a = g.Il();
    return a;
  }

  protected internal override string Im(bhw<string, string> a) {
    throw new cXD("MariaDB", "The CDatMariaDB could not invoked this method.");
  }

  /// <summary>
  /// Names for which cwn.sH is true are rejected before either name test.
  /// </summary>
  public static bool V(string a) {
    return !cwn.sH(a) && (cwn.iM(a, "mariadb") || cwn.iM(a, "System.Data.CData.MariaDB"));
  }
}
}
