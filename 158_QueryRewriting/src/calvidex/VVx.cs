/*
 * Moves an LDAP entry under a new parent: it requires DN and NewParentDN, runs "movetodn" through
 * an iiF, writes resultcode, result and modified to the request, and sends a message on both
 * outcomes.
 */
using System;

namespace calvidex {
  internal class VVx : VVa, RS {

    /* LDAP MOVE DN REQUEST */

    public string jC() {
      string result = "";
      return result;
    }

    public void jG(aGu request) {
      this.J = request;
      bool check = !BV.Ag(request.rr("DN"));
      if (!check) {
        string code = "Move DN Exception";
        string format = "Property \' {0} \' must be specified in the input.";
        object[] args = new object[1];
        args[0] = "DN";
        throw VVJ.Q(code, format, args);
      }
      check = !BV.Ag(request.rr("NewParentDN"));
      if (!check) {
        string parentCode = "Move DN Exception";
        string parentFormat = "Property \' {0} \' must be specified in the input.";
        object[] parentArgs = new object[1];
        parentArgs[0] = "NewParentDN";
        throw VVJ.Q(parentCode, parentFormat, parentArgs);
      }
      F = new iiF(this);
      K = "movetodn";
      u(K);
      L();
      F.L(request.rr("DN"));
      F.SO(request.rr("NewParentDN"));
      R();
      check = (F.k() == 0);
      if (check) {
        this.V = true;
      }
      request.fy("resultcode", F.k().ToString());
      request.fy("result", F.H());
      request.fy("modified", this.V.ToString());
      w();
      // The failure text is built from the resultcode and result keys written just above, read
      // through request.hD(). For example, code 32 with description X gives "The movement was
      // unsuccessful with code 32: X."
      request.fn("The movement was " + (this.V ? "successful" : "unsuccessful with code " + request.hD().KO("resultcode") + ": " + request.hD().KO("result")) + ".", null);
    }

  }

}
