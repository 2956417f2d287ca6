/*
 * Returns the first optional parameter (default "true") when every character of the attribute
 * value is a letter or digit, else the second (default "false"). When Uni.MB reports true for the
 * value, the negative result is returned at once.
 */
using dorvaTor;
using System;

namespace dorvaTor
{
  class UyS : Unr, Al
  {
    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | " + Uni.fM(this) + "([ifalphanum][, ifnotalphanum]) ]' desc='Returns true (or ifalphanum) if all characters in the attribute value are alphanumeric and there is at least one character, false (or ifnotalphanum) otherwise.'>" +
           "<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
           "<input name='ifalphanum' desc='The optional value returned if the attribute value contains only alphabetic or numeric characters.' default= 'true' />" +
           "<input name='ifnotalphanum' desc='The optional value returned if the attribute value contains nonalphabetic or nonnumeric characters.' default= 'false' />" +
           "<output desc='The string true/false or ifalphanum/ifnotalphanum as described.'/>" +
           "</rsb:info>";
      return res;
    }

    public override String Ge(String a, String[] b)
    {
      String ifAlphaNum = ((b != null && b.Length > 0) ? b[0] : "true");
      String ifNotAlphaNum = ((b != null && b.Length > 1) ? b[1] : "false");
      if (Uni.MB(a)) return ifNotAlphaNum;
        for(int i = 0; i < a.Length; i++)
        {
          char c = a[i];

          // char.IsLetterOrDigit accepts letters and digits from any script, so "abc123" and "é9"
          // pass. A space or punctuation, as in "abc 123", returns ifNotAlphaNum immediately.
          if (!char.IsLetterOrDigit(c)) return ifNotAlphaNum;
      }
      return ifAlphaNum;
    }
  }
}
