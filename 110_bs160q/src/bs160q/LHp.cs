/*
 * Returns "true" when either the attribute value or the first parameter counts as true through
 * LBL.z, with false as fallback, and "false" otherwise.
 */
namespace bs160q 
{ 
  using System;
  internal class LHp : LBc, Ze
  {
    public String fx() {
      String val = "<rsb:info title='[rss:attr | or(value)]' desc='Returns the OR of two values.  The values provided on each " +
    "side must be 1/0, yes/no or true/false.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math />" +
    "<input name='value' desc='The boolean value to compare by.' required='true' />" +
      "<output desc='The binary OR of the two inputs.'/></rsb:info>";

      return val;
    }

  public override string sQ(string attr, string[] parms)
  {
      
     if (parms.Length < 1)
     {
       throw new Lva(LBL.gV(this), "You must provide at least one parameter.");
     }

      // An exception while reading the attribute is swallowed, so a bad attribute counts as not
      // true and the parameter is still checked.
      try
      {
        // A true attribute returns at once, without reading the parameter.
        if(LBL.z(attr, false) == true)
        {
          return "true";
        }
      }
      catch(Exception ex) {
      
      }

      // Exceptions here are swallowed too, which leads to "false".
      try 
      {
        if(LBL.z(parms[0], false) == true)
        {
         return "true";
        }

      }catch(Exception ex) {
      
      }
      

    return "false";
  }
  }
}
