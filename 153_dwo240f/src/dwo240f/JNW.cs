/*
 * Combines the attribute value with an integer exponent through Lf's S method, for a descriptor
 * that advertises raising to a power. JLP.U supplies the value, and JLP.v supplies the result
 * string.
 */
namespace dwo240f {

internal class JNW :
  dwo240f.JEP, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[rss:attr | " +
      dwo240f.LA.hn((object)this) +
      "([value])]' desc='Returns the numeric attribute value raised to the power specified by the parameter value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional power to raise the attribute value to. Default is 2.' default='2' /><output desc='Result of raising the attribute value to the specified power.'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    // The exponent is 2 when no parameter is given, and it is also LA.LQ's fallback for the first
    // parameter.
    int power = 2;
    if(
      parameters != null &&
      parameters.Length > 0) {
      power =
        dwo240f.LA.LQ(parameters[0], 2);
    }

    dwo240f.Lf number =
      dwo240f.JLP.U(value, dwo240f.Lf.s);
    string result =
      dwo240f.JLP.v(number.S(power));
    return result;
  }

  public JNW() {
  }
}

}
