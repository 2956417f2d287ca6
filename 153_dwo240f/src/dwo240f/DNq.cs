/*
 * Returns the tangent of one numeric argument as text; Info returns the descriptor.
 */
using MelmeTro;

using System;
using System.Web;

namespace dwo240f {
  class DNq : DMq, RSBFormatter {
    public String Info() {
      string info="<rsb:info title='TAN ( " +
                              "float_expression" +
                              " )' " +
                  "desc='Returns the tangent of the input expression.'>" +
                  "<ns prefix=SqlMath        " +
                  "name=http://www.melmetro.com/formatters/string />" +
                  "<input name='float_expression' "+
                  "desc='The expression of type float.' " +
                  "required='true' />" +
                  "<output desc='The tangent of the input expression.' xs:type='double'/>" +
                  "</rsb:info>";
      return info;
    }
    /// <summary>
    /// Only the first argument is read, through the one-element array passed to DBA.R, with DBA.S
    /// called when DBA.R returns false. Math.Tan takes radians, so an input of 0 gives "0". Values
    /// near odd multiples of pi/2 give very large results.
    /// </summary>
    public override string Mr(string[] a) {
      if(a.Length < 1)
        throw DuB.c("TAN", "You must set one parameter.");
      double[] param = new double[1];
      if(!DBA.R(a[0], param))
        DBA.S("TAN", a[0]);
      string str = Math.Tan(param[0]) + "";
      return str;
    }
  }
}
