/*
 * Returns LA.hY's output for the attribute value, for a descriptor that promises a PSV-escaped
 * single-line string, and ignores the parameters.
 */
namespace dwo240f {

internal class JNI :
  dwo240f.JEP, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[rss:attr | psvescape()]' desc='Converts the attribute value to a PSV-escaped, single-line string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A PSV-escaped version of the attribute value.'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    string result = 
      dwo240f.LA.hY(value);
    return result;
  }

  public JNI() {
  }
}

}
