/*
 * Formats the attribute value as a percentage using fixed en-US conventions, with two decimal
 * places unless the first parameter sets another count. JLP.U turns the value into an Lf, and an
 * LI formatter built from the culture produces the text through m.
 */
namespace dwo240f {

internal class JNC :
  dwo240f.JEP, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[rss:attr | percentage([integer_count])]' desc='Returns the numeric value formatted as a percentage.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed.' default='2'/><output desc='The original value formated as a percentage.'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    int places = 2;
    if(
      parameters != null &&
      parameters.Length > 0) {
      places = 
        dwo240f.LA.LQ(parameters[0], 2);
    }

    dwo240f.Lf number =
      dwo240f.JLP.U(
        value, 
        dwo240f.Lf.s);
    // Passing false as the second CultureInfo argument ignores any user overrides of the en-US
    // settings on the host.
    dwo240f.LI numberFormat = 
      dwo240f.LI.j(
        new System.Globalization.CultureInfo(
          "en-US",
          false));
    // A negative count skips both t and e and leaves the formatter's own setting.
    if(places >= 0) {
      numberFormat.t(
        places);
      numberFormat.e(
        places);
    }
    string result = 
      numberFormat.m(number);

    return result;
  }

  public JNC() {
  }
}

}
