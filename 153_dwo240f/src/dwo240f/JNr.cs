/*
 * Removes every run of whitespace from the attribute value with one regular expression, where \s
 * covers spaces, tabs, line breaks and other Unicode whitespace. For example, "a b\tc" becomes
 * abc. Parameters are ignored.
 */
namespace dwo240f {

internal class JNr :
  dwo240f.JEP, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = "<rsb:info title='[rss:attr | nowhitespace() ]' desc='Removes the white space from the string represented by the atttribute value.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The string without the space.'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    string result = 
      System.Text.RegularExpressions.Regex.Replace(
        value, 
        @"\s+", 
        "", 
        System.Text.RegularExpressions.RegexOptions.IgnoreCase | 
        System.Text.RegularExpressions.RegexOptions.Multiline);
    return result;
  }

  public JNr() {
  }
}

}
