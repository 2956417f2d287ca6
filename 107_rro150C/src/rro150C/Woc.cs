/*
 * Computes a logical OR of the attribute value and the first argument, testing each with WIS.T and
 * false as its second argument. It returns the string true or false.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace rro150C {
  internal class Woc : WIN, Yx {
    public String jD() {
      string info = "<rsb:info title='[rss:attr | or(value)]' desc='Returns the OR of two values.  The values provided on each side must be 1/0, yes/no or true/false.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The boolean value to compare by.' required='true' /><output desc='The binary OR of the two inputs.'/></rsb:info>";
      return info;
    }
    public override String OB(String value, String[] args) {
      if (args.Length < 1) { 
        throw new CodedException(WIS.Px(this), "You must provide at least one parameter."); 
      }
      Exception lastError;
      // An exception on either side is caught and counted as not true, so the other side still
      // decides. The value is checked first, and a true result returns at once.
      try {
        if (WIS.T(value, false)) { return "true"; }
      } catch (Exception ex) { lastError = ex; }

      try {
        if (WIS.T(args[0], false)) { return "true"; }
      } catch (Exception ex) { lastError = ex; }

      return "false";
    }
  }
}
