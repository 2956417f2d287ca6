/*
 * Returns a freshly generated GUID, ignoring the attribute value. The first parameter, read
 * through Uni.l with false, decides whether the hyphens stay.
 */
using dorvaTor;
using System;

namespace dorvaTor
{
  class Uyx : UnP, Al
  {
    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | guid([printslashes])]' desc='Returns a new GUID.  If true is specified as a parameter, the slashes will be included.'>" +
           "<ns prefix=Miscellaneous    name=http://www.formatters.example/formatters/misc />" +
           "<input name='printslashes' desc='The optional boolean value specifying whether to include slashes in the new GUID.' default='False'/>" +
           "<output desc='The new GUID.'/>" +
           "</rsb:info>";
      return res;
    }

    public override String Ge(String a, String[] b)
    {
      bool printSlashes = false;
      if (!(b == null || b.Length == 0))
      {
        printSlashes = Uni.l(b[0], false);
      }

      string retStr = System.Guid.NewGuid().ToString();
      if (!printSlashes)
      {
        // Guid.ToString() gives 36 characters including four hyphens, and removing them leaves the
        // 32 hex digits.
        retStr = retStr.Replace("-", "");
      }
      return retStr;
    }
  }
}
