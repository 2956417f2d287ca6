/*
 * Tests whether the attribute value begins with the first parameter. It returns the second
 * parameter, "true" by default, or the third, "false" by default.
 */
namespace bs160q 
{ 
  using System;
  internal class Lim : LBc, Ze
  {
    public String fx() {
      String def = "<rsb:info title='[rss:attr | startswith(substring[, iftrue][, iffalse])]' desc='Returns true (or iftrue) if the attribute value starts with the specified " +
    "parameter, false (or iffalse) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The string expected at the begining.' " +
    "required='true' /><input name='iftrue' desc='The optional value returned if the attribute value starts with the parameter value.' default= 'true' />" +
    "<input name='iffalse' desc='The optional value returned if the attribute value does not start with the parameter value.' default= 'false' />" +
    "<output desc='The string true/false or iftrue/iffalse as described.'/></rsb:info>";

      return def;
    }


  public override String sQ(String attr, String[] parms)
  {

    // Fewer than one parameter throws.
    if (parms.Length < 1)
    {
      throw new Lva(LBL.gV(this), "You must set one parameter.");
    }

    String ifstarts = parms != null && parms.Length > 1 ? parms[1] : "true", ifnot = parms != null && parms.Length > 2 ? parms[2] : "false";

    // StartsWith with a string argument uses the current culture and is case-sensitive. "Report"
    // with prefix "Rep" gives "true" and with "rep" gives "false", and an empty prefix always
    // matches.
    String val = attr.StartsWith(parms[0]) ? ifstarts : ifnot;
    return val;
  }
  }
}
