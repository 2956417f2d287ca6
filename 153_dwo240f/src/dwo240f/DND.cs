/*
 * Squares one numeric argument and returns the result as text; Info returns the fixed descriptor.
 */
using MelmeTro;

using System;
using System.Web;

namespace dwo240f {
  class DND : DMq, RSBFormatter {
    public String Info() {
      string info="<rsb:info title='SQUARE ( " +
                              "float_expression" +
                              " )' " +
                  "desc='Returns the square of the specified float value.'>" +
                  "<ns prefix=SqlMath        " +
                  "name=http://www.melmetro.com/formatters/string />" +
                  "<input name='float_expression' "+
                  "desc='The expression of type float.' " +
                  "required='true' />" +
                  "<output desc='The square of the specified float value.' xs:type='double'/>" +
                  "</rsb:info>";
      return info;
    }
    /// <summary>
    /// Only the first argument is read, so extra ones are ignored. The one-element array is handed
    /// to DBA.R and its slot is read afterwards; when DBA.R returns false, DBA.S receives the
    /// function name and the raw text. The product becomes text by string concatenation, e.g. 3
    /// gives "9".
    /// </summary>
    public override string Mr(string[] a) {
      if(a.Length < 1)
        throw DuB.c("SQUARE", "You must set one parameter.");
      double[] param = new double[1];
      if(!DBA.R(a[0], param))
        DBA.S("SQUARE", a[0]);
      string str = (param[0] * param[0]) + "";
      return str;
    }
  }
}
