/*
 * Compares the attribute value with the first parameter and returns one of two caller-chosen
 * strings. By default the result is true when the two differ and false when they match. The second
 * and third parameters replace those two results.
 */
namespace dwo240f {

internal class JNN :
  dwo240f.JEP, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[rss:attr | notequals(value[, notequals][, equals])]' desc='Compares the attribute value with the first parameter value. Returns true (or notequals) if they are not equal and false (or equals) if they are.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='value' desc='The string to compare with the attribute value.' required='true' /><input name='notequals'    desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.' default= 'true' /><input name='equals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.' default= 'false' /><output desc='The string true/false or equals/notequals as described.'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    if(parameters.Length < 1) {
      throw new MelmeTro.RSBException(
        dwo240f.LA.hn((object)this),
        "You must set at least one parameter.");
    }

    string notEqualsValue = 
      parameters != null &&
      parameters.Length > 1 ? parameters[1] : "true";
    string equalsValue = 
      parameters != null &&
      parameters.Length > 2 ? parameters[2] : "false";
    // string.Equals compares ordinally and case-sensitively. With value abc and parameters [ABC]
    // the result is true. With parameters [abc, no, yes] the result is yes.
    string result = 
      value.Equals(parameters[0]) ? 
      equalsValue : notEqualsValue; 
    return result;
  }

  public JNN() {
  }
}

}
