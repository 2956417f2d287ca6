/*
 * Passes the attribute value to Uni.xj with a boolean flag taken from the first parameter, or
 * returns an empty string when Uni.MB reports true for the value.
 */
using dorvaTor;
using System;

namespace dorvaTor
{
  class UyQ : Unr, Al
  {
    public string YB()
    {
      string res = "<rsb:info title = '[rss:attr | htmlencode([escapespaces])]' desc='Converts the attribute value to an HTML-encoded string.'>" +
           "<ns prefix=HTML             name=http://www.formatters.example/formatters/html />" +
           "<input name='escapespaces' desc='The optional boolean value specifying whether or not to encode spaces in the value. The default value is false.'/>" +
           "<output desc='The result of HTML encoding.'/>" +
           "</rsb:info>";
      return res;
    }

    public override String Ge(String a, String[] b)
    {
      if (Uni.MB(a)) return "";
      if (b != null && b.Length > 0)
      {
        // The flag is true only when the parameter, lowercased, equals "true", so "TRUE" and
        // "True" count but "yes" or "1" do not. With no parameter the flag is false.
        return Uni.xj(a, (b[0].ToLower().Equals("true")));
      } else
      {
        return Uni.xj(a, false);
      }
    }
  }
}
