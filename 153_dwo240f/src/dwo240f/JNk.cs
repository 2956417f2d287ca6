/*
 * Returns true when LA.LS yields true for either the attribute value or the first parameter, and
 * false otherwise, for the or descriptor. An exception from LA.LS on one side counts as false for
 * that side instead of failing the call.
 */
namespace dwo240f {

internal class JNk :
  dwo240f.JEP, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[rss:attr | or(value)]' desc='Returns the OR of two values.  The values provided on each side must be 1/0, yes/no or true/false.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The boolean value to compare by.' required='true' /><output desc='The binary OR of the two inputs.'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    if(parameters.Length < 1) {
      throw new MelmeTro.RSBException(
        dwo240f.LA.hn((object)this),
        "You must provide at least one parameter.");
    }

    try {
      if(
        dwo240f.LA.LS(value, false)) {
        return "true";
      }
    }
    catch(System.Exception) {
    }

    // This is reached only when the attribute value did not yield true, so the parameter is
    // examined only in that case.
    try {
      if(
        dwo240f.LA.LS(parameters[0], false)) {
        return "true";
      }
    }
    catch(System.Exception) {
    }

    return "false";
  }

  public JNk() {
  }
}

}
