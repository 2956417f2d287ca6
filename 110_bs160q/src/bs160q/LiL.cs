/*
 * Right-justifies the attribute value by padding it on the left to the width in the first
 * parameter. The pad character is the first character of the second parameter, or a space. A value
 * already at or beyond the width comes back unchanged.
 */
namespace bs160q 
{ 
  using System;
  internal class LiL : LBc, Ze
  {
    public String fx() {
      String val = "<rsb:info title='[rss:attr | rjust(integer_width[, character])]' desc='Returns the right-justified attribute value in a string of length specified by the second parameter. Padding is done using the fillchar specified by the first parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding, if not specified this defaults to a space.' default=' ' /><output desc='The string right justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/></rsb:info>";
      return val;
    }

    public override String sQ(String attr, String[] parms)
    {

      // Fewer than one parameter throws.
      if(parms.Length < 1)
      {
        throw new Lva(LBL.gV(this), "You must set at least one parameter.");
      }
      char fill = ' ';
      if(parms.Length > 1)
      {
        // Only the first character counts, and an empty second parameter throws
        // IndexOutOfRangeException.
        fill = parms[1][0];
      }
      // Passed to LBL.w with 0 as fallback, so a zero or negative width pads nothing.
      int fixedSize = LBL.w(parms[0], 0);

      if(attr.Length < fixedSize)
      {
        // The pad count is the shortfall: "42" at width 5 with fill "0" gets 3 fill characters and
        // becomes "00042".
        int numParms= fixedSize - attr.Length;

        String outp = "";
        for(int i = 0; i < numParms; i++)
        {
          outp += fill;
        }

        return outp + attr;
      }
      else
        return attr;
    }
  }
}
