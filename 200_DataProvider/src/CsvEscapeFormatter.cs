using System;
namespace DataProvider {
  /// <summary>
  /// csvescape()
  /// </summary>
  internal class CsvEscapeFormatter: AttributeFormatterBase, IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title='[rss:attr | csvescape()]' desc='Converts the attribute value to a CSV-escaped, single-line string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A CSV-escaped version of the attribute value.'/></rsb:info>";
      return retval;
    }
    /// <summary>
    /// Formatter method.
    /// </summary>
    /// <param name="strTv">original Value</param>
    /// <param name="strParams">parameters array</param>
    /// <returns>string</returns>
    public override string Evaluate (string strTv, string[] strParams) {
      // Parameters are ignored.
      string ret = StringUtil.xj(strTv);
      return ret;
    }
  }
}
