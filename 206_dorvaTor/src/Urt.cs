/*
 * Returns Uni.Mw applied to the path value, or an empty string when Uni.MB reports true for the
 * value; any parameters are ignored.
 */
using dorvaTor;
using System;
using System.IO;

namespace dorvaTor
{
  class Urt : Unr, Al
  {
    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | " + Uni.fM(this) + "()]' desc='Returns the root directory for the specified path string.'>" +
           "<ns prefix='Path'           name='http://www.formatters.example/formatters/path' />" +
           "<output desc='The root directory path.'/>" +
           "</rsb:info>";
      return res;
    }

    public override String Ge(String a, String[] b)
    {
      if (Uni.MB(a)) return "";
      return Uni.Mw(a);
    }
  }
}
