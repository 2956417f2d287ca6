using System;

namespace rjo150g {

 /// <summary>
 /// Returns a random integer from 0 up to the limit, 100 by default; the limit itself is excluded.
 /// </summary>
 internal class XBk : XoW, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "([integer_value])]'"
   + " desc='Returns a random integer between 0 and the parameter value.'>"

   + "<ns prefix=Math             name=http://www.melmetro.com/formatters/math />"

   + "<input name='value' desc='The optional value that limits the highest possible random integer. Default is 100.' default='100' />"

   + "<output desc='A random integer between 0 and the specified value.'/>"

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
   int value = 100;
   string outs;
   if(paramValue != null && paramValue.Length > 0) {
    value = Xor.AX(paramValue[0], 100);
   }

   // Random.Next excludes its upper bound, so a limit of 100 gives 0 to 99. A negative limit makes
   // Next throw.
   outs = Xor.Xl(random.Next(0, value));
   return outs;
  }
  /// <summary>
  /// One shared Random per type, so calls made close together do not repeat the same time-based
  /// seed.
  /// </summary>
  private static Random random = new Random();
 }
}
