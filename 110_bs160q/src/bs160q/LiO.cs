/*
 * Splits the attribute value through LBL.Y on the first parameter, or on a space when LBL.BH is
 * true for it. It returns one token chosen by the second parameter. Positive indexes count from
 * the right starting at 1, and negative ones count from the left starting at -1. Zero or any
 * out-of-range index gives "".
 */
namespace bs160q 
{ 
  using System;
  internal class LiO : LBc, Ze
  {
    public String fx() {
      String val = "<rsb:info title='[rss:attr | rsplit(delimiter, integer_index)]' desc='Splits " +
    "the string represented by the attribute value into tokens delimited with the first parameter " +
    "and returns the token at the index specified by the second parameter; counts from the right.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='delimiter' desc='The string used as a separator for splitting the string into tokens.' " +
    "required='true' /><input name='index' desc='The index of the token requested where the first token is at index 1.' required='true' /><output desc='The requested token.'/></rsb:info>";
      return val;
    }

    public override String sQ(String attr, String[] parms)
    {
      if(parms.Length < 2)
      {
        throw new Lva(LBL.gV(this), "You must set two paramters.");
      }
      int index = LBL.w(parms[1], 1);
      // Index 0, or an attribute for which LBL.BH is true, returns "" before any split.
      if(index == 0 || LBL.BH(attr))
        return "";

      String delimiter = LBL.BH(parms[0]) ? " " : parms[0];
      String[] split = LBL.Y(attr, false, delimiter);
      int length = split.Length;
      if(index >= 1 && index <= length)
      {
        // Counting from the right with tokens {a, b, c}: index 1 maps to 2 and returns "c", and
        // index 3 maps to 0 and returns "a".
        index = length - index;
      }
      else if(index < 0 && length + index >= 0)
      {
        // Counting from the left: index -1 maps to 0 and returns "a", and -3 maps to 2. Index -4
        // fails the check above and returns "".
        index = -1 - index;
      } 
      else 
      {
        return "";
      }
      return split[index];
    }
  }
}
