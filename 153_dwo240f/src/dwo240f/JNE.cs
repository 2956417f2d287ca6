/*
 * Combines the attribute value with an operand through Lf's v method, for a descriptor that
 * advertises subtracting the parameter from the attribute value. Both values come from JLP.U, and
 * JLP.v turns the outcome into the result.
 */
namespace dwo240f {

internal class JNE :
  dwo240f.JEP, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[rss:attr | " +
      dwo240f.LA.hn((object)this) +
      "([value])]' desc='Returns the difference between the numeric attribute value and the value specified by the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional numeric value to subtract the attribute value by.' default='1' /><output desc='Result of subtracting the specified parameter value from the attribute value .'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    dwo240f.Lf number =
      dwo240f.JLP.U(value, dwo240f.Lf.s);
    // The operand is 1 unless a first parameter is given.
    dwo240f.Lf operand =
      dwo240f.Lf.vQ((long)1);
    if(
      parameters != null &&
      parameters.Length > 0) {
      operand =
        dwo240f.JLP.U(parameters[0], operand);
    }

    string result =
      dwo240f.JLP.v(number.v(operand));
    return result;
  }

  public JNE() {
  }
}

}
