/*
 * Replaces occurrences of the first parameter in the attribute value with the second, through
 * LBL.N. When a third parameter equals "true" in any case, the first parameter is read as the
 * hexadecimal code of one character. That character is then searched for in its place.
 */
namespace bs160q 
{ 
  using System;
  internal class LHZ : LBc, Ze
  {
    public String fx() {
      String def = "<rsb:info title='[rss:attr | replace(oldvalue, newvalue[, ishex])]' desc='Replaces all occurrences of the first parameter " +
      "in the string represented by the attribute value with the value of the second parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string />" +
      "<input name='oldvalue' desc='The string to be replaced.' required='true' /><input name='newvalue' desc='The string to replace all occurrences of the first parameter.' " +
      "required='true' /><input name='ishex' desc='The optional boolean value specifying whether the first parameter is a hex representation of a character to replace. Default is false.' " +
      "default='false' /><output desc='The attribute value with all occurrences of the first parameter replaced with the value of the second parameter.'/></rsb:info>";
      return def;
    }

    public override String sQ(String attr, String[] parms)
    {
      // Fewer than two parameters throws.
      if(parms.Length < 2)
      {
        throw new Lva(LBL.gV(this), "You must set at least one parameter.");
      }
      // When LBL.BH(attr) is true the attribute is returned untouched.
      if(LBL.BH(attr))
      {
        return attr;
      }
      if(parms.Length > 2 && "true".Equals(parms[2].ToLower()))
        parms[0] = TranslateValue(parms[0]);

      // An empty search string returns the replacement text instead of the attribute.
      if(parms[0] == "")
      {
        return parms[1];
      }

      attr = LBL.N(attr, parms[0], parms[1]);
      return attr;
    }

    private String TranslateValue(String hexNum)
    {
      // Parses the text as base 16: "41" becomes 65 and so "A", and "0A" becomes 10, a line feed.
      // Non-hex text throws FormatException, and a value above 0xFFFF makes Convert.ToChar throw
      // OverflowException.
      int value = Convert.ToInt32(hexNum, 16);
      String character = Convert.ToChar(value).ToString();
      return character;
    }

  }
}
