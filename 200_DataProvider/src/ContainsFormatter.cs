/*
 * Tests whether the attribute value contains the first parameter. It returns the second parameter
 * on a hit and the third on a miss, defaulting to the strings "true" and "false".
 */
using System;
namespace DataProvider {
  /// <summary>
  /// contains(value[, ifcontains][, ifnotcontains])
  /// </summary>
  internal class ContainsFormatter: AttributeFormatterBase, IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title='[rss:attr | " + StringUtil.xf(this) + "(value[, ifcontains][, ifnotcontains])]' desc='Returns true (or ifcontains) if the attribute value contains the parameter value, false (or ifnotcontains) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='value' desc='The string to find from the attribute value.' required='true' /><input name='ifcontains'    desc='The optional value returned if the attribute value contains the parameter value.' default='true'  /><input name='ifnotcontains' desc='The optional value returned if the attribute value does not contain the parameter value.' default='false' /><output desc='The string true/false or ifcontains/ifnotcontains as described.'/></rsb:info>";
      return retval;
    }
    /// <summary>
    /// Formatter method.
    /// </summary>
    /// <param name="strTv">original Value</param>
    /// <param name="strParams">parameters array</param>
    /// <returns>string</returns>
    public override string Evaluate (string strTv, string[] strParams) {
      string ifContains = "true";
      string ifNotContains = "false";
      // The search value is required, and each optional outcome is read only when supplied. So
      // contains(x, yes) still answers "false" on a miss.
      if(strParams.Length < 1){
        throw new DetailedException(StringUtil.xf(this), "You must set at least one parameter.");
      }

      if(strParams.Length > 1) {
        ifContains = strParams[1];
      }
      if(strParams.Length > 2) {
        ifNotContains = strParams[2];
      }

      // string.IndexOf(string) compares using the current culture. An empty search string is found
      // at index 0, so an empty first parameter always selects ifContains.
      return (((strTv.IndexOf(strParams[0]) >= 0)) ? ifContains : ifNotContains);
    }
  }
}
