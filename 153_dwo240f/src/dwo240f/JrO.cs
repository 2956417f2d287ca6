/*
 * Pads the attribute value to a target width with a fill character, which is a space unless the
 * second parameter supplies one. The sign of the width picks the side: a positive width pads on
 * the left and a negative width pads on the right. A value already at least that wide comes back
 * unchanged and is never truncated.
 */
namespace dwo240f {

internal class JrO :
  dwo240f.JEP, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[rss:attr | rjust(integer_width[, character])]' desc='Returns the right-justified attribute value in a string of length specified by the second parameter. Padding is done using the fillchar specified by the first parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding, if not specified this defaults to a space.' default=' ' /><output desc='The string right justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    if(parameters.Length < 1) {
      throw new MelmeTro.RSBException(
        dwo240f.LA.hn((object)this), 
        "You must set at least one parameter.");
    }

    char padChar = ' ';
    if(parameters.Length > 1) {
      // Only the first character of the second parameter is used.
      padChar = parameters[1][0];
    }

    int width = 
      dwo240f.LA.LQ(parameters[0], 0);
    int absoluteWidth = System.Math.Abs(width);
    string result;
    if(value.Length < absoluteWidth) {
      int padCount = absoluteWidth - value.Length;
      string padding = "";
      for(int index=0; index<padCount; index++) {
        padding = padding + padChar;
      }
      // For 42 with width 5 and fill 0 the result is 00042; with width -5 it is 42000.
      result = 
        width >= 0 ? padding + value : value + padding;
    }
    else {
      result = value;
    }

    return result;
  }

  public JrO() {
  }
}

}
