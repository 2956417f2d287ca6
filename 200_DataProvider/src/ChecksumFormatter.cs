/*
 * Computes one check digit over the attribute value's characters using GS1-128 weighting, which is
 * the only type accepted. A value that StringUtil.vO accepts yields an empty string.
 */
using System;
namespace DataProvider {
  /// <summary>
  /// checksum([type])
  /// </summary>
  internal class ChecksumFormatter: AttributeFormatterBase, IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title='[rss:attr | checksum([type])]' desc='Returns the checksum of the attribute value and the type specified by the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='type' desc='The optional checksum type to calculate the specified attribute value. Default is GS1-128.' default='GS1-128'/><output desc='Result of checksum the specified parameter type to the attribute value.'/></rsb:info>";
      return retval;
    }
    /// <summary>
    /// Formatter method.
    /// </summary>
    /// <param name="strTv">original Value</param>
    /// <param name="strParams">parameters array</param>
    /// <returns>string</returns>
    public override string Evaluate (string strTv, string[] strParams) {
      if(StringUtil.vO(strTv)) {
        return "";
      }
      int type = 0;
      if((strParams != null) && (strParams.Length > 0)) {
        // Any type other than GS1-128, as tested by StringUtil.tN, throws a DetailedException that
        // names the given type. With no parameter, type stays 0.
        if((StringUtil.tN("GS1-128", strParams[0]))) {
          type = 0;
        } else {
          throw new DetailedException("checksum", ("Unknown checksum type: " + strParams[0] + "."));
        }
      }

      int sum = 0;
      if((type == 0)) {
        // Counting from the rightmost character, every second character gets weight 3 and the
        // characters between them get weight 1. A character that StringUtil.tk cannot convert
        // contributes its fallback of 0.
        for( int ij = (strTv.Length - 1); (ij >= 0); ij = (ij - 2)) {
          sum = (sum + StringUtil.tk(StringSlicer.g(strTv, ij, (ij + 1)), 0));
        }
        sum = (sum * 3);
        for( int ij = (strTv.Length - 2); (ij >= 0); ij = (ij - 2)) {
          sum = (sum + StringUtil.tk(StringSlicer.g(strTv, ij, (ij + 1)), 0));
        }
        // A weighted total of 60 gives 10 - 0 = 10, which the final % 10 turns into 0. A total of
        // 57 gives 10 - 7 = 3.
        sum = (10 - (sum % 10));
      }

      return StringUtil.vx((sum % 10));
    }
  }
}
