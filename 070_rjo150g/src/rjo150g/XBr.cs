using System;

namespace rjo150g {

 /// <summary>
 /// Returns the last index at which the substring occurs, searching backwards from the start index;
 /// -1 when it is not found.
 /// </summary>
 internal class XBr : Xon, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[rss:attr | rfind(substring[, integer_startindex]) ]'"
   + " desc='Returns the highest zero-based index at which the substring is found in the attribute value.'>"

   + "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"

   + "<input name='substring' desc='The string to search for in the original value.' required='true' />"
   + "<input name='startindex' desc='The optional index at which to start the search.' />"
  
   + "<output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/>"

   + "</rsb:info>";
   return info;
  }

  /**
   * Formatter method.
   *
   * @param attrValue original value which needs to be formatted
   * @param paramValue an array of all the passed in parameters
   * @return formatted value
   */
  public override string Lh(string attrValue, string[] paramValue) {
   int startAt;
   string outs;
   if(paramValue.Length < 1) {
    throw new XHa(Xor.EQ(this), "You must set at least one parameter.");
   }

   // The start index defaults to the last character and is then clamped to the range from 0 to
   // length-1.
   startAt = paramValue.Length > 1 ? Xor.AX(paramValue[1], attrValue.Length-1) : attrValue.Length-1;
   startAt = Math.Min(startAt, attrValue.Length-1);
   // The clamp keeps an empty value at 0 rather than -1.
   startAt = Math.Max(startAt, 0);

   // LastIndexOf searches backwards from startAt, so a match must begin at or before that index.
   outs = Xor.Xl(attrValue.LastIndexOf(paramValue[0], startAt));
   return outs;
  }
 }
}
