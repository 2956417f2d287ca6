/*
 * Dispatches an LDAP stored-procedure call: it reads the Operation input, picks the handler for
 * it, checks connection permissions, converts the connection settings through VVF.o, then passes
 * the handler, the property set and itself to request.WW. CreateTableFromSchema instead ends at
 * F.he() without running the handler. hh and hb are empty virtual hooks; hh runs before dispatch
 * and hb runs from jC(acO).
 */
using System;

namespace calvidex
{
  internal class VVR : RS, wc {

    protected internal aGu F = null;

    protected internal string V;

    protected internal RS J = null;

    public string jC() {
      string result = "";
      return result;
    }

    public void jG(aGu request) {
      V = "";
      F = request;
      cy connection = (cy) request.rn("connection");
      acO properties = request.hf();
      properties.KD(request.hW());
      V = request.rr("Operation");
      
      // Operation names not in this chain raise the "has not been mapped" error before any
      // permission check.
      if (aFZ.L(V, "ldapAuthenticate")) {
        J = new VVi();
      }
      else if (aFZ.L(V, "ldapChangePassword")) {
        J = new VVQ();
      }
      else if (aFZ.L(V, "CreateTableFromSchema")) {
        J = new VVl();
      }
      else if (aFZ.L(V, "ldapSearchEntries")) {
        J = new VVH();
      }
      else if (aFZ.L(V, "ldapResetPassword")) {
        J = new VVc();
      }
      else if (aFZ.L(V, "ldapMove")) {
        J = new VVx();
      }
      else {
        throw VVJ.Q("LDAP ADO StoredProcedures", "The operation {0} has not been mapped.", new object[] { V });
      }

      bool allowSchema = connection.Tm(ll.m);
      bool allowAdmin = connection.Tm(ll.N);
      bool allowMove = connection.Tm(ll.A);
      
      string deniedOperation = "";

      // ChangePassword and ResetPassword need ll.N, CreateTableFromSchema needs both ll.m and
      // ll.N, and a move needs both ll.N and ll.A. Authenticate and search are not checked here.
      // The first rule that matches sets deniedOperation, which then throws.
      if (J is VVQ && !allowAdmin) {
        deniedOperation = "ChangePassword";
      }
      else if (J is VVl && !(allowSchema && allowAdmin)) {
        deniedOperation = "CreateTableFromSchema";
      }
      else if (J is VVc && !allowAdmin) {
        deniedOperation = "ResetPassword";
      }
      else if (J is VVx && !(allowAdmin && allowMove)) {
        deniedOperation = "MoveToDN";
      }

      if (!BV.Ag(deniedOperation)) {
        string[] args = new string[] { deniedOperation };
        throw TQ.S(deniedOperation, "The provider does not allow the \"{0}\" operation.", args);
      }

      // Translate each of the ADO connection properties to LDAP connection
      // properties.
      VVF.o(request, properties);

      // set the admindn for all operations
      if (!BV.Ag(properties.KO("AdminUser"))) {
        properties.eh("admindn", properties.KO("adminuser"));
      }
      // set the user dn for all operations
      if (!BV.Ag(properties.KO("user"))) {
        properties.eh("dn", properties.KO("user"));
      }

      hh(properties);
      
      if (V.Equals("CreateTableFromSchema")) {
        F.he();
      }
      else {
        request.WW(J, properties, this);
      }
    }

    /// <summary>
    /// Runs hb and then F.he() on the request that jG stored, so jG must run first or F is still
    /// null.
    /// </summary>
    public void jC(acO properties) {
      hb(properties);
      F.he();
    }

    protected internal virtual void hh(acO properties) {
    }

    protected internal virtual void hb(acO properties) {
    }
    
  }

}
