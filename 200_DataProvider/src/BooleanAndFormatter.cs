/*
 * Returns the string "true" only when both the attribute value and the first parameter pass
 * StringUtil.tX with fallback false; otherwise it returns "false".
 */
using System;
namespace DataProvider {
  /// <summary>
  /// and(value)
  /// </summary>
  internal class BooleanAndFormatter: AttributeFormatterBase, IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title='[rss:attr | and(value)]' desc='Returns the AND of two values.  The values provided on each side must be 1/0, yes/no or true/false.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The boolean value to compare by.' required='true' /><output desc='The binary AND of the two inputs.'/></rsb:info>";
      return retval;
    }
    /// <summary>
    /// Formatter method.
    /// </summary>
    /// <param name="strTv">original Value</param>
    /// <param name="strParams">parameters array</param>
    /// <returns>string</returns>
    public override string Evaluate (string strTv, string[] strParams) {
      // The first parameter is the second operand, and without it a DetailedException tagged by
      // StringUtil.xf(this) is thrown.
      if(strParams.Length < 1){
        throw new DetailedException(StringUtil.xf(this), "You must provide one parameter.");
      }

      // Each operand is tested in its own try, so an exception on either side yields "false"
      // instead of propagating. The parameter is never examined once the attribute side has
      // failed.
      try {
        if(!(StringUtil.tX(strTv, false))) {
          return "false";
        }
      } catch(Exception) {
        return "false";
      }
      try {
        if(!(StringUtil.tX(strParams[0], false))) {
          return "false";
        }
      } catch(Exception) {
        return "false";
      }
      return "true";
    }
  }
}
