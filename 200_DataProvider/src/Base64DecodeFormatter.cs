using System;
namespace DataProvider {
  /// <summary>
  /// base64decode()
  /// </summary>
  internal class Base64DecodeFormatter: AttributeFormatterBase, IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title = '[rss:attr | base64decode()]' desc='Converts the attribute value to a base 64 decoded string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The result of base 64 decoding.'/></rsb:info>";
      return retval;
    }
    /// <summary>
    /// Formatter method.
    /// </summary>
    /// <param name="strTv">original Value</param>
    /// <param name="strParams">parameters array</param>
    /// <returns>string</returns>
    public override string Evaluate (string strTv, string[] strParams) {
      // An empty or blank input returns "" without decoding.
      if(StringUtil.vO(strTv)) {
        return "";
      }
      // Parameters are ignored.
      return StringUtil.Ij(strTv);
    }
  }
}
