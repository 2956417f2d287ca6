/*
 * Holds static lookup tables. The static constructor registers one handler type under each
 * upper-cased command name (execute operation, select, insert, delete, test connection) in W, and
 * stores a date-time pattern and aDD.fhs in hcu. t wraps the connection built by umQ.Y in an aaB
 * together with a new EVN.
 */
using System;
using System.Data.SqlTypes;
using System.Xml.XPath;
using System.Data.Common;

using amazons3ADOOpsApi;

namespace sx220t {
  internal class EuD {
    public static Nmm<string, Type> W = new Nmm<string, Type>();
    public static Nmm<string, Type> M = null;

    public static Nto hcu = new Nto();
    
    static EuD() {
      EuD.hcu.k(Ntg.di, new string[] { "yyyy-MM-dd'T'HH:mm:ss.fffzzz" });
      EuD.hcu.k(Ntg.ak, aDD.fhs);
      
      EuD.W.sw(@"MELMETRO.AMAZONS3ADOOPS.EXECUTEOPERATION".ToUpper(), typeof(EuB));
      EuD.W.sw(@"MELMETRO.AMAZONS3ADOOPS.SELECT".ToUpper(), typeof(EuP));
      EuD.W.sw(@"MELMETRO.AMAZONS3ADOOPS.INSERT".ToUpper(), typeof(Eum));
      EuD.W.sw(@"MELMETRO.AMAZONS3ADOOPS.DELETE".ToUpper(), typeof(EuQ));
      EuD.W.sw(@"MELMETRO.AMAZONS3ADOOPS.TESTCONNECTION".ToUpper(), typeof(Eus));
    }
    
    internal static tBK t(tDh settings, Ntr connection) {
      tBK inner = umQ.Y(settings, connection, null);
      tBK result = new aaB(settings, inner, new EVN());
      return result;
    }
  }
  
}
