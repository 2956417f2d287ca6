/*
 * Compares the attribute value with the first argument. It returns the optional second argument
 * when they differ (default true) or the third when they match (default false). At least one
 * argument is required.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace rro150C {
  internal class Wof : WIN, Yx {
    public String jD() {
      string info = "<rsb:info title='[rss:attr | notequals(value[, notequals][, equals])]' desc='Compares the attribute value with the first parameter value. Returns true (or notequals) if they are not equal and false (or equals) if they are.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='value' desc='The string to compare with the attribute value.' required='true' /><input name='notequals'    desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.' default= 'true' /><input name='equals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.' default= 'false' /><output desc='The string true/false or equals/notequals as described.'/></rsb:info>";
      return info;
    }
    public override String OB(String value, String[] args) {
      if (args.Length < 1) {
        throw new CodedException(WIS.Px(this), "You must set at least one parameter.");
      }
      // Note the order: the second argument is the not-equal result and the third is the equal
      // result.
      String notEqualsResult = args != null && args.Length > 1 ? args[1] : "true";
      String equalsResult = args != null && args.Length > 2 ? args[2] : "false";
      // String.Equals here is ordinal and case-sensitive, so Abc and abc count as different and
      // yield the not-equal result.
      return value.Equals(args[0]) ? equalsResult : notEqualsResult;
    }
  }
}
