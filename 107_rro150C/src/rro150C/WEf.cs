/*
 * Tests whether the attribute value starts with the first argument. It returns the optional second
 * argument for a match and the third for no match, defaulting to the strings true and false. At
 * least one argument is required.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace rro150C {
  internal class WEf : WIN, Yx {
    public String jD() {
      string info = "<rsb:info title='[rss:attr | startswith(substring[, iftrue][, iffalse])]' desc='Returns true (or iftrue) if the attribute values starts with the specified parameter, false (or iffalse) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The string expected at the begining.' required='true' /><input name='iftrue' desc='The optional value returned if the attribute value starts with the parameter value.' default= 'true' /><input name='iffalse' desc='The optional value returned if the attribute value does not start with the parameter value.' default= 'false' /><output desc='The string true/false or iftrue/iffalse as described.'/></rsb:info>";
      return info;
    }
    public override String OB(String value, String[] args) {
      if (args.Length < 1) {
        throw new CodedException(WIS.Px(this), "You must set one parameter.");
      }
      String trueResult = args != null && args.Length > 1 ? args[1] : "true";
      String falseResult = args != null && args.Length > 2 ? args[2] : "false";
      // String.StartsWith(string) compares using the current culture and is case-sensitive. An
      // empty first argument always matches and gives the true result.
      return value.StartsWith(args[0]) ? trueResult : falseResult;
    }
  }
}
