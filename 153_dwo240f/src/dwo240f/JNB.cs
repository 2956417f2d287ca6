/*
 * Combines the attribute value with an operand through Lf's U method, for a descriptor that
 * advertises multiplication. Both values are built through JLP.U, and JLP.v turns the outcome into
 * the returned string.
 */
namespace dwo240f {

internal class JNB :
  dwo240f.JEP, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[rss:attr | " +
      dwo240f.LA.hn((object)this) +
      "([value])]' desc='Returns the result of multiplying the numeric attribute value with the specified value of the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional numeric value to multiply the numeric attribute value by. Default is 2.' default='2'/><output desc='The results of multiplying the numeric attribute value with the specified parameter value.'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    dwo240f.Lf number =
      dwo240f.JLP.U(value, dwo240f.Lf.s);
    // The operand is 2 when no parameter is given, and it is also the fallback that JLP.U receives
    // for the first parameter.
    dwo240f.Lf operand =
      dwo240f.Lf.vQ((long)2);
    if(
      parameters != null &&
      parameters.Length > 0) {
      operand =
        dwo240f.JLP.U(parameters[0], operand);
    }

    string result =
      dwo240f.JLP.v(number.U(operand));

    return result;
  }

  public JNB() {
  }
}

}
