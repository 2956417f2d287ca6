/*
 * Inserts the second parameter into the attribute value at the position given by the first, after
 * clamping that position into range.
 */
using dorvaTor;
using System;

namespace dorvaTor
{
  class Uyi : Unr, Al
  {
    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | insert(integer_index, string)]' desc='Inserts the specified string at the specified index.'>" +
           "<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
           "<input name='index' desc='The zero-based index of the position in the original value where the new string should be inserted.' required='true' />" +
           "<input name='string' desc='The string to insert into the original value.' required='true' />" +
           "<output desc='The updated string.'/>" +
           "</rsb:info>";
      return res;
    }

    public override String Ge(String a, String[] b)
    {
      if (b.Length < 2) throw new UgQ(Uni.fM(this), "Not enough arguments.");
      int index = Uni.u(b[0], 0);
      // The index is clamped to 0..a.Length before the value is split there with UlQ.I and UlQ.y.
      // For a="abc", a requested 99 becomes 3 and appends, while -3 becomes 0 and prepends.
      index = Math.Max(index, 0);
      index = Math.Min(index, a.Length);
      String toInsert = b[1];
      String res = UlQ.I(a,0,index) + toInsert + UlQ.y(a,index);
      return res;
    }
  }
}
