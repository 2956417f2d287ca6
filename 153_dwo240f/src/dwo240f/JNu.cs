/*
 * Returns the month of the date in the attribute value, for the month descriptor. The value,
 * Af.gf() and an optional input format go to LA.d, and LA.Gj turns the resulting Af's DD value
 * into text. Any exception is rethrown as an RSBException that carries LA.hx's text for it.
 */
namespace dwo240f {

internal class JNu :
  dwo240f.JEP, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[rss:attr | " +
      dwo240f.LA.hn((object)this) +
      "([inputformat])]' desc='Returns the month component expressed as a value between 1 and 12 of the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the month of the year.'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    try {
      // This stays null when no parameter is given, and LA.d then receives null.
      string inputFormat = null;
      if(
        parameters != null &&
        parameters.Length > 0) {
        inputFormat = parameters[0];
      }

      dwo240f.Af date =
        dwo240f.LA.d(value, dwo240f.Af.gf(), inputFormat);

      string result =
        dwo240f.LA.Gj(date.DD());

      return result;
    }
    catch(System.Exception e) {
      throw new MelmeTro.RSBException(dwo240f.LA.hn((object)this), 
        dwo240f.LA.hx(e));
    }
  }

  public JNu() {
  }
}

}
