/*
 * Passes the attribute value to Uni.lD and returns the result, or an empty string when Uni.MB
 * reports true for the value; parameters are ignored.
 */
using dorvaTor;
using System;

namespace dorvaTor
{
  class UyW : Unr, Al
  {
    public string YB()
    {
      string res = "<rsb:info title = '[rss:attr | htmldecode()]' desc='Converts the attribute value to an HTML-decoded string.'>" +
           "<ns prefix=HTML             name=http://www.formatters.example/formatters/html />" +
           "<output desc='The result of HTML decoding.'/>" +
           "</rsb:info>";
      return res;
    }

    public override String Ge(String a, String[] b)
    {
      if (Uni.MB(a)) return "";
      return Uni.lD(a);
    }
  }
}
