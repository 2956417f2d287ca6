/*
 * Removes every run of whitespace, including spaces, tabs and line breaks, from the attribute
 * value. For example, a b and tab c becomes abc.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Web;

namespace rro150C {
  internal class Woj : WIN, Yx {
    public String jD() {
      string info = "<rsb:info title='[rss:attr | nowhitespace() ]' desc='Removes the white space from the string represented by the atttribute value.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The string without the space.'/></rsb:info>";
      return info;
    }
    public override String OB(String value, String[] args) {
      // \s matches Unicode whitespace, so non-breaking and other Unicode spaces are removed as
      // well.
      return Regex.Replace(value, @"\s+", "", RegexOptions.IgnoreCase | RegexOptions.Multiline);
    }
  }
}
