/*
 * Wraps every whole-word, case-insensitive occurrence of the first parameter in a highlighted
 * span. The keyword goes through Uni.le before it is placed in the pattern.
 */
using dorvaTor;
using System;
using System.Text.RegularExpressions;

namespace dorvaTor
{
  class Uyg : Unr, Al
  {
    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | " + Uni.fM(this) + "(keyword)]' desc='Highlights occurrences of the specified keyword for easier viewing.'>" +
           "<ns prefix=HTML             name=http://www.formatters.example/formatters/html />" +
           "<input name='keyword' desc='The keyword to highlight.' required='true'/>" +
           "<output desc='The highlighted HTML string.' />" +
           "</rsb:info>";
      return res;
    }

    public override String Ge(String a, String[] b)
    {
      if (b.Length < 1) throw new UgQ(Uni.fM(this), "You must set one parameter.");
      //get the string to highlight
      if (Uni.MB(b[0])) return a;
      // The span holds the keyword as given, not the matched text, so with the keyword "cat" an
      // occurrence "Cat" is shown as "cat".
      String replacement = "<span style='background-color:#FFFF00'>" + b[0] + "</span>";
      // The \b anchors keep "cat" from matching inside "concatenate".
      String regexstr = "\\b" + Uni.le(b[0]) + "\\b";
      String result = Regex.Replace(a, regexstr, replacement, RegexOptions.IgnoreCase);
      return result;
    }
  }
}
