/*
 * Ignores the attribute value and parameters and returns Ung.l() formatted with the "file"
 * specifier. YB lowercases the Uni.fM(this) result when building the metadata title.
 */
using dorvaTor;
using System;

namespace dorvaTor
{
  class UrS : UnP, Al
  {
    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | " + Uni.fM(this).ToLower() + "()]' desc='Returns the date and time for the current system file time.'>" +
           "<ns prefix='Date'           name=http://www.formatters.example/formatters/date />" +
           "<output desc='Current system file time expressed as a date and time.'/>" +
           "</rsb:info>";
      return res;
    }

    public override String Ge(String a, String[] b)
    {
      String res = Ung.l().Ca("file");
      return res;
    }
  }
}
