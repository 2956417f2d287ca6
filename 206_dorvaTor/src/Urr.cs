/*
 * Finds the first position of the first parameter inside the attribute value, starting from an
 * optional index in the second parameter. The position is returned through Uni.MT, and IndexOf
 * yields -1 when the text is absent.
 */
using dorvaTor;
using System;

namespace dorvaTor
{
  class Urr : Unr, Al
  {
    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | " + Uni.fM(this) + "(substring[, integer_startindex]) ]' desc='Returns the lowest zero-based index at which the substring is found in the attribute value.'>" +
           "<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
           "<input name='substring' desc='The string to search for in the attribute value.' required='true' />" +
           "<input name='startindex' desc='The optional index at which to start the search.' default='0' />" +
           "<output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/>" +
           "</rsb:info>";
      return res;
    }

    public override String Ge(String a, String[] b)
    {
      if (b.Length<1) throw new UgQ(Uni.fM(this), "You must set at least one parameter.");
      int startindex = (b.Length>1) ? Uni.u(b[1],0) : 0;
      // The start is clamped to 0..a.Length-1. For a="hello" and b=["l","10"] it becomes 4, and
      // IndexOf from 4 returns -1. For an empty value the clamp yields 0.
      startindex = Math.Min(startindex, a.Length-1);
      startindex = Math.Max(startindex, 0);
      String res = Uni.MT(a.IndexOf(b[0], startindex));
      return res;
    }
  }
}
