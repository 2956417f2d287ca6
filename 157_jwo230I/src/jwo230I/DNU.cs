/*
 * Executes by passing a new DNS instance to fbm.dY.
 */
using EvdeFen.ODBCm;

namespace jwo230I {
 internal class DNU : DNT, bP {

  public string PB() {
   string str = null;
   return str;
  }

  public void xw(fbM fbm) {
   fbm.dY(new DNS());
  }
 }

}
