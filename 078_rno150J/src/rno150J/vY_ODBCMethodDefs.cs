/*
 * Looks up method definitions for one data source. get upper-cases the DSN name and, when the
 * shared static table has an entry for it, gives the new instance that entry. Name lookups on the
 * instance upper-case the name too.
 */
using System;

namespace rno150J {
internal partial class vY {
    static XFF<string, XFF<string, string>> Methoddefs;

    XFF<string, string> methoddefs = null;

    public string GetMethoddef(string name) {
        string val = null;

        // A null or empty name, or an instance that has no definitions, yields null.
        if (String.IsNullOrEmpty(name))
            return val;

      name = name.ToUpper();
      if (methoddefs != null && methoddefs.ContainsKey(name))
        val = methoddefs.c(name);

      return val;
    }
    public bool ContainsMethoddef(string name) {
        bool retVal = false;

        if (GetMethoddef(name) != null)
            retVal = true;

        return retVal;
    }
    public string[] GetMethoddefs() {
        XFG enumerator = methoddefs.T();
        string[] methodefs = new string[methoddefs.E()];
        int i = 0;
        while(enumerator.Ld()){
            methodefs[i++] = (string)enumerator.LY();
        }
        return methodefs;
    }
    public static vY get() { 
      return get("QuickBooksOnline");
    }
    public static vY get(string dsn) {
      // A null dsn throws here, before any lookup.
      string dsnName = dsn.ToUpper();

      vY obj = new vY();

      if (Methoddefs.ContainsKey(dsnName))
        obj.methoddefs = Methoddefs.c(dsnName);
      return obj;
    }
  }
}
