/*
 * Formatter that takes a substring counted from the right of the attribute value. xM returns the
 * XML description of its inputs and output, and Lh reads an index and an optional length from the
 * parameters. Lh turns them into two bounds for Xry.P, or returns the value unchanged when the
 * index falls outside it.
 */
using System;

namespace rjo150g {

 internal class XBC : Xon, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[rss:attr | substring(integer_index[, integer_length])]'"
   + " desc='Returns a substring of the attribute value; starts at the index specified by the parameter and counts to the right.'>"

   + "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"

   + "<input name='index' desc='The zero-based index at which the substring starts from the right.' required='true' />"
   + "<input name='length' desc='The optional length of characters from the start index. The substring to the end is returned if length is not specified.'/>"

   + "<output desc='The substring.'/>"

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
   int index, length;
   string outs;
   if(paramValue.Length < 1) {
    throw new XHa(Xor.EQ(this), "You must set one parameter.");
   }

   // The index comes from Xor.AX with fallback 0. A missing length becomes -1, which selects the
   // no-length branch below.
   index = Xor.AX(paramValue[0], 0);
   length = paramValue.Length > 1 ? Xor.AX(paramValue[1], -1) : -1;
   // A negative index, or one at or past the end, skips both branches and the original value is
   // returned.
   if(index >= 0 && attrValue.Length > index) {
    if(length < 0) {
     // With no length, the bounds are 0 and Length - index; for "abcdef" and index 2 that is 0 and
     // 4.
     attrValue = Xry.P(attrValue, 0, attrValue.Length - index);
    } else  {
     // The end offset is capped at the string length; for "abcdef", index 1 and length 2 this
     // gives min(6, 3) = 3, so the bounds become 3 and 5.
     length = Math.Min(attrValue.Length, index+length);
     attrValue = Xry.P(attrValue, attrValue.Length - length, attrValue.Length - index);
    }
   }
   outs = attrValue;
   return outs;
  }
 }
}
