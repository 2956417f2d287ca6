/*
 * Compares the attribute value with the first parameter. It returns the second parameter, "true"
 * by default, when they differ, and the third, "false" by default, when they match.
 */
namespace bs160q 
{ 
  using System;
  internal class LHm : LBc, Ze
  {
    public String fx() {
      String def = "<rsb:info title='[rss:attr | notequals(value[, notequals][, equals])]' desc='Compares the attribute value with the first parameter value. Returns true (or notequals) if they are not equal and false (or equals) if they are.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='value' desc='The string to compare with the attribute value.' required='true' /><input name='notequals'    desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.' default= 'true' /><input name='equals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.' default= 'false' /><output desc='The string true/false or equals/notequals as described.'/></rsb:info>";

      return def;
    }

  public override String sQ(String attr, String[] parms)
  {
  
    // Fewer than one parameter throws.
    if(parms.Length < 1)
    {
      throw new Lva(LBL.gV(this), "You must set at least one parameter.");
    }

    String ifnotequal = (parms != null && parms.Length > 1) ? parms[1] : "true", 
           ifequal = (parms != null && parms.Length > 2) ? parms[2] : "false";
    
    // String.Equals is ordinal and case-sensitive. Attribute "a" against parameter "A" returns
    // "true", and parameters {"a", "diff", "same"} against attribute "a" return "same".
    String val = attr.Equals(parms[0]) ? ifequal : ifnotequal;
    return val;
  }
  }
}
