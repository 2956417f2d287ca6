/*
 * Holds one static instance c, created in the static constructor with F, o and K set to "a", "b"
 * and "c".
 */
using System;
using System.Data.SqlTypes;
using System.Xml.XPath;
using System.Data.Common;

using amazons3ADOOpsApi;

namespace sx220t {
  internal class Euw {
    public static Euw c;
    
    public String F;
    public String o;
    public String K;
    
    static Euw() {
      c = new Euw();
      c.F = "a";
      c.o = "b";
      c.K = "c";
    }
    
    public Euw() {
      return;    }
  }
  
}
