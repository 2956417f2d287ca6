/*
 * Reads the bucket and object parameters from gpe. n and W return the value only when the
 * parameter exists and its type is aDK.String, and null otherwise; ywK returns an empty string.
 */
using System;
using System.Data.SqlTypes;
using System.Xml.XPath;
using System.Data.Common;

using amazons3ADOOpsApi;

namespace sx220t {
  internal class Euh: uBy {
    
    public Euh(): base() {
      return;    }
    
    public override string ywK() {
      string result = "";
      return result;    }
    
    internal string n() 
      {      uBh parameter = gpe.k("bucket");
      if (parameter != null && parameter.A() == aDK.String) {
        return (string) parameter.W();
      }
      return null;
    }
    
    internal string W() 
      {      uBh parameter = gpe.k("object");
      if (parameter != null && parameter.A() == aDK.String) {
        return (string) parameter.W();
      }
      return null;
    }
  }
  
}
