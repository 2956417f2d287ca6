/*
 * Handles an LDAP modify-DN request: it requires the DN and NewRDN inputs, runs the "modifyrdn"
 * operation through a new iiF, and on result code zero emits one result row and a success message.
 */
using System;

namespace calvidex {
  internal class VVG : VVa, RS {

    /* LDAP MODIFY DN REQUEST */

    public string jC() {
      string result = "";
      return result;
    }

    public void jG(aGu request) {
      this.J = request;
      // Both input checks run before any iiF is created, so a missing input throws before the
      // operation is started.
      bool check = !BV.Ag(request.rr("DN"));
      if (!check) {
        string code = "Modify DN Exception";
        string format = "Property \' {0} \' must be specified in the input.";
        object[] args = new object[1];
        args[0] = "DN";
        throw VVJ.Q(code, format, args);
      }
      check = !BV.Ag(request.rr("NewRDN"));
      if (!check) {
        string rdnCode = "Modify DN Exception";
        string rdnFormat = "Property \' {0} \' must be specified in the input.";
        object[] rdnArgs = new object[1];
        rdnArgs[0] = "NewRDN";
        throw VVJ.Q(rdnCode, rdnFormat, rdnArgs);
      }
      F = new iiF(this);
      K = "modifyrdn";
      u(K);
      L();
      F.L(request.rr("dn"));
      F.SY(request.rr("newRDN"));
      R();
      // A zero result code sets V and emits the result row; a non-zero code produces no row and no
      // message.
      check = (F.k() != 0);
      if (!check) {
        this.V = true;
        request.fy("@affectedrows", 1.ToString());
        request.he();
        request.fy("dn", request.rr("dn"));
        request.fy("resultcode", F.k().ToString());
        request.fy("result", F.H());
        request.fy("modified", this.V.ToString());
      }
      // w() runs on both outcomes, before the success message that depends on V.
      w();
      check = this.V;
      if (check) {
        request.fn("The modification was successful.", null);
      }
    }

  }

}
