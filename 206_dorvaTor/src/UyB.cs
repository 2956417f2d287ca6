/*
 * Chooses between two strings by whether UnB.s reports a match between the attribute value and the
 * first parameter. The second and third parameters replace the default results "true" and "false".
 */
using dorvaTor;
using System;

namespace dorvaTor
{
  class UyB : Unr, Al
  {
    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | ifmatches(value[, ifmatch][, ifnotmatch])]' desc='Returns true (or ifmatch) if the attribute value matches the first parameter, otherwise false (or ifnotmatch).'>" +
           "<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
           "<input name='value'      desc='The value that will be compared with the attribute value.' required='true' />" +
           "<input name='ifmatch'    desc='The optional value returned if the attribute value matches the parameter value.' default='true'  />" +
           "<input name='ifnotmatch' desc='The optional value returned if the attribute value does not match the parameter value.' default='false' />" +
           "<output desc='The result of the match.'/>" +
           "</rsb:info>";
      return res;
    }

    public override String Ge(String a, String[] b)
    {
      //Initialize to the default values
      String ifmatch = "true";
      String ifnotmatch = "false";
      // The count check runs before b[0] is read, so a call with no parameters fails with UgQ
      // rather than with an index error.
      if (b.Length < 1) throw new UgQ(Uni.fM(this), "You must set at least one parameter.");
      if (b.Length > 1)
        ifmatch = b[1];
      if (b.Length > 2)
        ifnotmatch = b[2];
      // For b=["x","yes"], the result is "yes" when UnB.s reports a match and "false" otherwise,
      // since only the match result was overridden.
      String res = UnB.s(a, b[0]) ? ifmatch : ifnotmatch;
      return res;
    }
  }
}
