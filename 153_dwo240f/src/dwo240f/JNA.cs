/*
 * Rounds the numeric attribute value to a number of decimal places, two unless the first parameter
 * gives another count. Format scales the value by a power of ten, rounds it to a whole number and
 * scales it back. Info returns descriptor markup whose title embeds what LA.hn returns for this
 * instance.
 */
namespace dwo240f {

internal class JNA :
  dwo240f.JEP, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[rss:attr | " +
      dwo240f.LA.hn((object)this) +
      "([integer_value])]' desc='Returns the numeric attribute value rounded to the number of decimal places specified by the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional number of decimal places. Default is 2.' default='2' /><output desc='Result of rounding the attribute value to the specified number of decimal places.'/></rsb:info>";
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

    double amount =
      dwo240f.LA.LD(value, (double)0);
    amount =
      amount *
      System.Math.Pow((double)10, (double)places);
    // System.Math.Round sends midpoints to the even neighbour: 0.125 at two places becomes 12.5,
    // then 12, then 0.12 rather than 0.13.
    amount =
      System.Math.Round(amount);
    amount =
      amount /
      System.Math.Pow((double)10, (double)places);

    string result =
      dwo240f.LA.Gs(amount);
    return
      result;
  }

  public JNA() {
  }
}

}
