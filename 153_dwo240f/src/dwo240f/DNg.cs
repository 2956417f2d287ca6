/*
 * Returns the square root of one numeric argument as text; Info returns the descriptor.
 */
using MelmeTro;

using System;
using System.Web;

namespace dwo240f {
  class DNg : DMq, RSBFormatter {
    public String Info() {
      string info="<rsb:info title='SQRT ( " +
                              "float_expression" +
                              " )' " +
                  "desc='Returns the square root of the specified float value.'>" +
                  "<ns prefix=SqlMath        " +
                  "name=http://www.melmetro.com/formatters/string />" +
                  "<input name='float_expression' "+
                  "desc='The expression of type float.' " +
                  "required='true' />" +
                  "<output desc='The square root of the specified float expression.' xs:type='double'/>" +
                  "</rsb:info>";
      return info;
    }
    /// <summary>
    /// Only the first argument is read. Its value comes back through the one-element array given to
    /// DBA.R, and DBA.S gets the name and raw text when DBA.R returns false. Math.Sqrt gives NaN
    /// for negative input, which is returned as text too.
    /// </summary>
    public override string Mr(string[] a) {
      if(a.Length < 1)
        throw DuB.c("SQRT", "You must set one parameter.");
      double[] param = new double[1];
      if(!DBA.R(a[0], param))
        DBA.S("SQRT", a[0]);
      string str = Math.Sqrt(param[0]) + "";
      return str;
    }
  }
}
