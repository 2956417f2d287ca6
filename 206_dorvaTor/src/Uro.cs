/*
 * Counts the characters of the attribute value and formats the count with Uni.MT, giving 0 when
 * Uni.MB reports true.
 */
using dorvaTor;
using System;

namespace dorvaTor
{
  class Uro : Unr, Al
  {
    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | getlength()]' desc='Returns the number of characters in the attribute value.'>" +
           "<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
           "<output desc='The number of characters.'/>" +
           "</rsb:info>";
      return res;
    }

    public override String Ge(String a, String[] b)
    {
      if (Uni.MB(a)) return Uni.MT(0);
      // Length counts UTF-16 code units, so a character outside the Basic Multilingual Plane
      // counts as 2.
      return Uni.MT(a.Length);
    }
  }
}
