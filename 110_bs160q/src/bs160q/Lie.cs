/*
 * Finds the last position of the first parameter in the attribute value, at or before a start
 * index, and returns it as text through LBL.BJ. A result of -1 means no match. The start comes
 * from the second parameter, defaults to the last index, and is clamped into range.
 */
namespace bs160q 
{ 
  using System;
  internal class Lie : LBc, Ze
  {
    public String fx() {
      String val = "<rsb:info title='[rss:attr | rfind(substring[, integer_startindex]) ]' desc='Returns the highest zero-based index at which the substring " +
      "is found in the attribute value.'>" +
        "<ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The string to search for in the original value.' " +
      "required='true' /><input name='startindex' " +
      "desc='The optional index at which to start the search.' /><output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/></rsb:info>";
      return val;
    }

    public override String sQ(String attr, String[] parms)
    {
      if(parms.Length < 1)
      {
        throw new Lva(LBL.gV(this), "You must set at least one parameter.");
      }

      int start = parms.Length > 1 ? LBL.w(parms[1], attr.Length - 1) : attr.Length - 1;
      // Clamping keeps the start between 0 and the last index. For "abcabc" and "bc" the default
      // start 5 gives 4. Start 3 gives 1, because the match must end by the start index.
      start = Math.Min(start, attr.Length - 1);
      // For an empty attribute the start becomes 0 instead of -1.
      start = Math.Max(start, 0);
      return LBL.BJ(attr.LastIndexOf(parms[0], start));
    }
  }
}
