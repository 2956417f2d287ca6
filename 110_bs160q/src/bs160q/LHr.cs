/*
 * Removes every run of whitespace from the attribute value, including tabs and line breaks.
 */
namespace bs160q
{
  using System;
  using System.Text.RegularExpressions;
  internal class LHr : LBc, Ze
  {
    public String fx() {
      String val = "<rsb:info title='[rss:attr | nowhitespace() ]' desc='Removes the white space from the string represented by the atttribute value.'>" +
                   "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" +
                   "<output desc='The string without the space.'/></rsb:info>";
      return val;
    }

    public override String sQ(String attr, string[] parms) 
    {
      // IgnoreCase and Multiline have no effect on \s, and "a b\t\nc" becomes "abc". A null
      // attribute makes Regex.Replace throw ArgumentNullException.
      String retval = Regex.Replace(attr, @"\s+", "", RegexOptions.IgnoreCase | RegexOptions.Multiline);
      return retval;
    }
  }
}
