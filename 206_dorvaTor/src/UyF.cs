/*
 * Returns the first optional parameter (default "true") when every character of the attribute
 * value is a digit, else the second (default "false"). When Uni.MB reports true for the value, the
 * not-numeric result is returned without scanning.
 */
using dorvaTor;
using System;

namespace dorvaTor
{
  class UyF : Unr, Al
  {
    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | " + Uni.fM(this) + "([ifnum][, ifnotnum])]' desc='Returns true (or ifnum) if all characters in the attribute value are digits and there is at least one character, false (or ifnotnum) otherwise.'>" +
           "<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
           "<input name='ifnum' desc='The optional value returned if the attribute value is numeric.' default= 'true' />" +
           "<input name='ifnotnum' desc='The optional value returned if the attribute value is not numeric.' default= 'false' />" +
           "<output desc='The string true/false or ifnum/ifnotnum as described.'/>" +
           "</rsb:info>";
      return res;
    }

    public override String Ge(String a, String[] b)
    {
      String ifNum = ((b != null && b.Length > 0) ? b[0] : "true");
      String ifNotNum = ((b != null && b.Length > 1) ? b[1] : "false");
      if (Uni.MB(a)) return ifNotNum;
      for(int i = 0; i < a.Length; i++)
      {
        char c = a[i];
        
        // char.IsDigit accepts any Unicode decimal digit, but signs and decimal points fail, so
        // "-5" and "1.5" give ifNotNum. The loop stops at the first failing character.
        if (!char.IsDigit(c)) return ifNotNum;
      }
      return ifNum;
    }
  }
}
