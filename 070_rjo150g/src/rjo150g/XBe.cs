/*
 * Formatter that deletes characters from the attribute value, starting at a zero-based index, for
 * an optional count. Lh clamps the index and count so that String.Remove stays within the string.
 * Out-of-range or non-positive inputs return the value unchanged.
 */
using System;

namespace rjo150g {

 internal class XBe : Xon, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[rss:attr | remove(integer_index[, integer_count])]'"
   + " desc='Deletes characters from the attribute value; begins at the zero-based index specified by the first parameter.'>"

   + "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"

   + "<input name='index' desc='The position to begin deleting the characters.' required='true' />"
   + "<input name='count' desc='The optional number of characters to delete. If not provided all characters starting from the specified index will be deleted.'  />"

   + "<output desc='The string that represents the attribute value after the specified number of characters has been deleted.'/>"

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
   int index, count;
   string outs;
   if(paramValue.Length < 1) {
    throw new XHa(Xor.EQ(this), "You must set at least one parameter.");
   }

   // When Xor.Xk reports true for the value, an empty string is returned.
   if(Xor.Xk(attrValue)) {
    outs = "";
    return outs;
   }
   // A negative index is clamped to 0, so deletion starts at the beginning.
   index = Math.Max(Xor.AX(paramValue[0], 0), 0);
   // An index at or past the end leaves nothing to delete.
   if(index >= attrValue.Length) {
    outs = attrValue;
    return outs;
   }

   // With no count, the default is the whole length, which removes everything from index onward.
   count = paramValue.Length > 1 ? Xor.AX(paramValue[1], attrValue.Length) : attrValue.Length;
   // A zero or negative count deletes nothing.
   if(count <= 0) {
    outs = attrValue;
    return outs;
   }

   // The count is capped at the characters left after index; for "abcdef", index 4 and count 10,
   // this becomes Remove(4, 2), giving "abcd".
   outs = attrValue.Remove(index, Math.Min(count, attrValue.Length - index));
   return outs;
  }
 }
}
