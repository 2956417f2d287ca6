/*
 * Returns the first optional parameter (default "true") when every character of the attribute
 * value is a letter, else the second (default "false"). When Uni.MB reports true for the value,
 * the negative result is returned at once.
 */
using dorvaTor;
using System;

namespace dorvaTor
{
  class Uyd : Unr, Al
  {
    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | " + Uni.fM(this) + "([ifalpha][, ifnotalpha])]' desc='Returns true (or ifalpha) if all characters in the attribute value are alphabetic and there is at least one character, false (or ifnotalpha) otherwise.'>" +
           "<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
           "<input name='ifalpha' desc='The optional value returned if the attribute value is alphabetic.' default= 'true' />" +
           "<input name='ifnotalpha' desc='The optional value returned if the attribute value is not alphabetic.' default= 'false' />" +
           "<output desc='The string true/false or ifalpha/ifnotalpha as described.'/>" +
           "</rsb:info>";
      return res;
    }

    public override String Ge(String a, String[] b)
    {
      String ifAlpha = ((b != null && b.Length > 0) ? b[0] : "true");
      String ifNotAlpha = ((b != null && b.Length > 1) ? b[1] : "false");
      if (Uni.MB(a)) return ifNotAlpha;
        for(int i = 0; i < a.Length; i++)
        {
          char c = a[i];
          
          // char.IsLetter rejects digits, spaces and punctuation, so "abc" passes but "abc1" and
          // "a b" give ifNotAlpha. Letters from any script, such as "é", pass.
          if (!char.IsLetter(c)) return ifNotAlpha;
        }
      return ifAlpha;
    }
  }
}
