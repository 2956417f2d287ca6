/*
 * Builds this object's string form from a new Pw made from it and X.
 */
using System.Data.Common;
using System.Data.Odbc;

namespace fn240G {
  internal class Pc : PL {
    internal int X = 1;
    internal Pc() {

    }
    public override string ToString() {
      // A new Pw is built on each call, so it always gets X's current value.
      Pw pw = new Pw(this, X);
      return pw.ToString();
    }
  }
}
