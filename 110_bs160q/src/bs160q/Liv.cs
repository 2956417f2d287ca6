/*
 * Takes a substring measured from the right end of the attribute value. The first parameter says
 * how many trailing characters to skip. The optional second, passed with -1 as fallback, bounds
 * the other end. A negative start, or one at or past the length, returns the value unchanged.
 */
namespace bs160q 
{ 
  using System;
  internal class Liv : LBc, Ze
  {
    public String fx() {
      String val = "<rsb:info title='[rss:attr | substring(integer_index[, integer_length])]' desc='Returns a substring of the attribute value; starts at the index specified by the parameter and counts to the right.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='index' desc='The zero-based index at which the substring starts from the right.' required='true' /><input name='length' desc='The optional length of characters from the start index. The substring to the end is returned if length is not specified.'/><output desc='The substring.'/></rsb:info>";
      return val;
    }

    public override String sQ(String attr, String[] parms)
    {
      if(parms.Length < 1)
      {
        throw new Lva(LBL.gV(this), "You must set one parameter.");
      }
      int start = LBL.w(parms[0], 0);
      int end = (parms.Length > 1 ? LBL.w(parms[1], -1) : -1);

      if(start >= 0 && attr.Length > start)
      {
        if(end < 0)
        {
          // Without a length the result is everything left of the skipped tail, so "abcdef" with
          // start 2 gives "abcd".
          attr = attr.Substring(0, attr.Length - start); 
        }
        else 
        {
          // The far end is capped at the length, so Length - end is never negative. For "abcdef"
          // with start 2 and length 10, end becomes 6 and Lja.O gets 0 and 4.
          end = Math.Min(attr.Length, start + end);
          attr = Lja.O(attr, attr.Length - end, attr.Length - start);
        }
      }
      return attr;
    }
  }
}
