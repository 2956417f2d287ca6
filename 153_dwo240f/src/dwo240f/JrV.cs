/*
 * Replaces every occurrence of one string in the attribute value with another through LA.ot, for
 * the replace descriptor. When the third parameter is true, in any letter case, the first
 * parameter is read as a hexadecimal character code. A value that LA.Gh flags comes back
 * unchanged. An old value that LA.Gh flags makes the new value the whole result.
 */
namespace dwo240f {

internal class JrV :
  dwo240f.JEP, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[rss:attr | replace(oldvalue, newvalue[, ishex])]' desc='Replaces all occurrences of the first parameter in the string represented by the attribute value with the value of the second parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='oldvalue' desc='The string to be replaced.' required='true' /><input name='newvalue' desc='The string to replace all occurrences of the first parameter.' required='true' /><input name='ishex' desc='The optional boolean value specifying whether the first parameter is a hex representation of a character to replace. Default is false.' default='false' /><output desc='The attribute value with all occurrences of the first parameter replaced with the value of the second parameter.'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    if(parameters.Length < 2) {
      throw new MelmeTro.RSBException(
        dwo240f.LA.hn((object)this), 
        "You must set at least one parameter.");
    }

    string result;
    if(
      dwo240f.LA.Gh(value)) {
      result = value;
    }
    else {
      if(parameters.Length > 2 && "true".Equals(
        parameters[2].ToLower())) {
        // This writes back into the caller's parameter array, so the decoded character replaces
        // the hex text there as well.
        parameters[0] = 
          this.HexToChar(parameters[0]);
      }

      if(
        dwo240f.LA.Gh(parameters[0])) {
        result = parameters[1];
      }
      else {
        value = 
          dwo240f.LA.ot(value, 
            parameters[0], 
            parameters[1]);
        result = value;
      }
    }

    return result;
  }

  /// <summary>
  /// Reads hex as a base-16 number and returns that UTF-16 code unit as a one-character string; for
  /// example, 41 gives A. Non-hex text throws FormatException, and codes above 0xFFFF throw
  /// OverflowException.
  /// </summary>
  private string HexToChar(string hex) {
    int code = 
      System.Convert.ToInt32(hex, 16);
    string character = 
      System.Convert.ToChar(code).ToString();
    return character;
  }

  public JrV() {
  }
}

}
