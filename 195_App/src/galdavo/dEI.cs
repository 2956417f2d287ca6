/*
 * Sets up the service's static configuration once, in the static constructor. It stores feature
 * values on u, registers the DOCUMENT type and every type from dcI.J, replaces the function
 * rewrite list, and maps operation names to their types in O. R then builds the processing chain
 * for a connection.
 */
using System;

namespace galdavo
{
  internal class dEI {
    ///////////////
    // Constants //
    ///////////////
    public static
    IOF<string, System.Type> O = new IOF<string, System.Type>();

    public static
    IOF<string, System.Type> A = null;

    public static
    bzK u = new bzK();

    static dEI (){
      u.u((bzF)76, bET.R("FunctionSubstitute"));
      u.u((bzF)54, true);
      u.u((bzF)132, true);
      u.u((bzF)135, "UnregisteredFunction");
      u.u((bzF)125, new string[] {"AVG", "COUNT", "COUNT_DISTINCT", "DISTINCT", "MAX", "MIN", "SUM", "CAST"});
      u.u((bzF)44, new string[] {"CreateSchema.RSB"});
      u.u((bzF)162, "IFNULL");
      u.u((bzF)143, true);
      u.u((bzF)5, true);
      u.u((bzF)99, typeof(dOP));
      u.u((bzF)58, true);
      u.u((bzF)63, "`");
      u.u((bzF)62, "`");
      u.u((bzF)153, true);
      u.u((bzF)70, new string[] {"Server", "User"});
      u.u((bzF)158, true);
      u.u((bzF)55, typeof(dEd));
      u.u((bzF)38, typeof(dEm));
      u.u((bzF)133, true);
      bdK.o ((lO)(new lE("DOCUMENT", 16, 1, 1)));
      RegisterTypes();
      O.d("MELMETRO.COUCHBASEADOOPS.TESTCONNECTION", typeof(dcT));
      O.d("MELMETRO.COUCHBASEADOOPS.EXECUTEREQUEST", typeof(dOW));
      O.d("MELMETRO.COUCHBASEADOOPS.EXECUTETRANSACTION", typeof(dOg));
      O.d("MELMETRO.COUCHBASEADOOPS.LISTTABLES", typeof(dcu));
      O.d("MELMETRO.COUCHBASEADOOPS.LISTCOLUMNS", typeof(dcd));
      O.d("MELMETRO.COUCHBASEADOOPS.CREATESCHEMA", typeof(dOy));
      O.d("MELMETRO.COUCHBASEADOOPS.EXECUTEOPERATION", typeof(dOr));
      O.d("MELMETRO.COUCHBASEADOOPS.CREATETABLE", typeof(dOO));
      O.d("MELMETRO.COUCHBASEADOOPS.DROPTABLE", typeof(dOq));
    }

    public static
    nI R (cz connection, bzd mode){
      // Each stage wraps the one built before it: byh is innermost and dEb outermost, and IEc is
      // added only in mode bzd.P.
      nI chain = new byh(connection, null);
      chain = new dEJ(connection, chain);
      chain = new byr(connection, chain);
      bool isP = (mode == bzd.P);
      if (isP){
        chain = new IEc(connection, chain);
      }
      chain = new bIS(connection, chain);
      chain = new dEb(connection, chain);
      nI result = chain;
      return result;
    }

    private static
    void RegisterTypes (){
      foreach (string name in dcI.J.S()){
        dcb type = dcI.J.N(name);
        bdK.o ((lO)(new lE(type.W,type.Q,type.i,type.g)));
      }
      // bhu.N is cleared first, so dEu ends up as its only entry.
      bhu.N.Clear();
      bhu.N.Add(new dEu());
    }
  } // CouchbaseServiceFactory
} // galdavo
