/*
 * Concatenates all attribute values into one string, separated by the first parameter or by a
 * comma by default. Unlike the single-value formatters, sQ takes a string array, and the class
 * implements only Ze.
 */
namespace bs160q 
{ 
  using System;
  internal class LHY : Ze
  {
    public String fx() {
      String def = "<rsb:info title='[rss:attr | print([delim])]' desc='Returns a string with all the values of the attribute concatenated using the specified " +
      "delimiter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='delim' desc='The optional delimiter to separate values with. Default is a " +
      "comma.' default=','/><output desc='The concatenated values.'/></rsb:info>";
      return def;
    }

    public String sQ(String[] attrs, String[] parms)
    {
      // A null or empty value array throws instead of returning an empty string.
      if(attrs == null || attrs.Length < 1)
      {
        throw new Lva(LBL.gV(this), "Attribute value is required.");
      }
      String delim = ",";
      if(parms != null && parms.Length > 0) {
        delim = parms[0];
      }
      String retVal = "";
      for(int i = 0; i < attrs.Length; i++)
      {
        // No delimiter follows the last value: {"a","b","c"} with ";" gives "a;b;c".
        retVal += attrs[i] + (i == attrs.Length - 1 ? "" : delim);
      }
      return retVal;
    }
  }
}
