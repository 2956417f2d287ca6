/*
 * Multiplies the numeric attribute value by the first parameter and returns the product as text
 * through LBL.BC.
 */
namespace bs160q 
{ 
  using System;
  internal class LHj : LBc, Ze
  {
    public String fx() {
      String val = "<rsb:info title='[rss:attr | " + LBL.gV(this) +
      "([value])]' desc='Returns the result of multiplying " +
      "the numeric attribute value with the specified value of the parameter.'>" +
      "<ns prefix=Math             name=http://www.melmetro.com/formatters/math />" +
      "<input name='value' desc='The optional numeric value to multiply the numeric attribute value by. " +
      "Default is 2.' default='2'/><output desc='The results of multiplying the numeric attribute value " +
      "with the specified parameter value.'/></rsb:info>";
      
      return val;
    }

    public override String sQ(String attr, String[] parms)
    {  
      
      // The attribute goes to LBL.A with 0 as second argument, and the parameter goes with 2.
      double value = LBL.A(attr, 0);
      double mult = 2;
      // With no parameter the multiplier stays 2, so "7" becomes 14 before formatting.
      if(parms!=null && parms.Length > 0) {
         mult = LBL.A(parms[0], 2);
      }
      String result = LBL.BC(value * mult);
      
      return result;
    }
  }
}
