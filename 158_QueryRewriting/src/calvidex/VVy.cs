/*
 * Modifies attributes of an LDAP entry. When EmptyUpdateBehavior is present, nothing is sent and
 * one row reports 1 affected row for ONEROWSAFFECTED and 0 for any other value. Otherwise it
 * requires dn, builds numbered modifications from attrModOp#n, attrType#n and attrValue#n starting
 * at 1, runs "modify", and on result code zero emits the result row and a success message.
 */
using System;

namespace calvidex {
  internal class VVy : VVa, RS {

    /* LDAP MODIFY ENTRY REQUEST */

    public string jC() {
      string result = "";
      return result;
    }

    public void jG(aGu request) {
      this.J = request;
      bool check = BV.Ag(request.rr("EmptyUpdateBehavior"));
      if (!check) {
        string behavior = request.rr("EmptyUpdateBehavior");
        if (behavior.Equals("ONEROWSAFFECTED")) {
          request.fy("@affectedrows", 1.ToString());
        }
        else {
          request.fy("@affectedrows", 0.ToString());
        }
        request.he();
      }
      else {
        check = !BV.Ag(request.rr("dn"));
        if (!check) {
          string code = "Modify Entry Exception";
          string format = "Property \' {0} \' must be specified in the input.";
          object[] args = new object[1];
          args[0] = "DN";
          throw VVJ.Q(code, format, args);
        }
        F = new iiF(this);
        K = "modify";
        u(K);
        L();
        int index = 1;
        do {
          // ADD maps to 0, DELETE to 1 and REPLACE to 2; any other operation name keeps 0.
          int modOp = 0;
          string opName = request.rr("attrModOp#" + index).ToUpper();
          if (opName.Equals("ADD")) {
            modOp = 0;
          }
          else if (opName.Equals("DELETE")) {
            modOp = 1;
          }
          else if (opName.Equals("REPLACE")) {
            modOp = 2;
          }
          // On the BASE64 path, input #n goes through BV.Sx into slot n-1, so #1 fills slot 0;
          // every other type goes through F.F in one call.
          check = !request.rr("attrType#" + index).Equals("BASE64");
          if (!check) {
            F.S(request.rr("attrType#" + index));
            F.M(index - 1, BV.Sx(request.rr("attrValue#" + index)));
            F.E(index - 1, modOp);
          }
          else {
            F.F(request.rr("attrType#" + index), request.rr("attrValue#" + index), modOp);
          }
          index++;
        }
        while (request.rr("attrType#" + index) != null);
        F.L(request.rr("dn"));
        F.T();
        R();
        // Result code 0 sets V; any other code leaves V false, and the row output and success
        // message below follow V.
        check = (F.k() != 0);
        if (!check) {
          this.V = true;
        }
        check = this.V;
        if (check) {
          request.fy("@affectedrows", 1.ToString());
          request.he();
          request.fy("dn", request.rr("dn"));
          request.fy("resultcode", F.k().ToString());
          request.fy("result", F.H());
          request.fy("success", this.V.ToString());
        }
        w();
        check = this.V;
        if (check) {
          request.fn("Entry modified successfully.", null);
        }
      }
    }

  }

}
