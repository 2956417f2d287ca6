/*
 * Pads the attribute value on both sides with a fill character until it reaches the width taken
 * from the first parameter. A value that is already at least that long is returned unchanged.
 */
using System;
namespace DataProvider {
  /// <summary>
  /// center(integer_width[, character])
  /// </summary>
  internal class CenterFormatter: AttributeFormatterBase, IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title='[rss:attr | center(integer_width[, character])]' desc='Returns the attribute value centered in a string of width specified by the first parameter. Padding is done using the fillchar specified by the second parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding. If not specified this defaults to a space.' default=' ' /><output desc='The centered string.'/></rsb:info>";
      return retval;
    }
    /// <summary>
    /// Formatter method.
    /// </summary>
    /// <param name="strTv">original Value</param>
    /// <param name="strParams">parameters array</param>
    /// <returns>string</returns>
    public override string Evaluate (string strTv, string[] strParams) {
      if(strParams.Length < 1){
        throw new DetailedException(StringUtil.xf(this), "You must set one parameter.");
      }

      char fillChar = ' ';
      if((strParams.Length > 1)) {
        // Only the first character of the second parameter is used, so that parameter must be
        // non-empty when given. A space is used otherwise.
        fillChar = strParams[1][0];
      }

      long width = StringUtil.tk(strParams[0], 0);
      if(strTv.Length < width) {
        string pad = "";
        // The padding is split as padding / 2 on each side, with one extra fill character on the
        // left when the padding is odd. For example, "ab" with width 7 and '*' gives padding 5 and
        // pad "**", producing "***ab**".
        long padding = (width - strTv.Length);
        for( int ij = 0; ij < (padding / 2); ij++) {
          pad = (pad + fillChar);
        }
        strTv = (pad + ((padding - padding / 2) == (padding / 2) ? "" : fillChar + "") + strTv + pad);
      }

      return strTv;
    }
  }
}
