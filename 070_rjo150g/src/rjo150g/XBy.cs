using System;

namespace rjo150g {

 /// <summary>
 /// Builds random text of the requested length, 8 characters by default.
 /// </summary>
 internal class XBy : XoW, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[ rss:attr | randomtext([integer_count])]' "
   + "desc='Returns random text for the specified amount of characters.'>"

   + "<ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc />"

   + "<input name='count' desc='The optional number of characters to return. The default is 8.' default='8'/>"

   + "<output desc='The random text.'/>"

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
   int count = 8;
   string outs;
   int i;
   string s;
   // The count is only read when there is exactly one parameter; otherwise it stays 8.
   if(paramValue.Length == 1) {
    try {
     count = Xor.AX(paramValue[0], 8);
    } catch(Exception) {
    }
   }

   outs = "";
   for(i = 0; i < count; i++) {
    // Even positions hold digits and odd multiples of 3 hold upper-case letters; all other
    // positions hold lower-case letters. The pattern is then digit, lower, digit, upper, digit,
    // lower.
    if(i % 2 == 0) { // will hold all even things
     outs += (char) ('0' + random.Next(10));
    } else if(i % 3 == 0) { // will hold all divisible by 3
     outs += (char) ('A' + random.Next(26));
    } else { // will hold everything else
     outs += (char) ('a' + random.Next(26));
    }
   }

   s = outs;
   return s;
  }
  private static Random random = new Random();
 }
}
