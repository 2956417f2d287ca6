/*
 * Hashes the attribute value for the md5hash descriptor by passing the value, the parameters and
 * the name MD5 to the inherited Juk.i, which does all the work. Parameters such as the base64
 * switch go through untouched.
 */
namespace dwo240f {

internal class JNM :
  dwo240f.Juk, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[rss:attr | md5hash([converttobase64])]' desc='Computes the MD5 hash of the attribute value.'><input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' /><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><output desc='The base 64 encoded MD5 hash.'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    string result =
      this.i(value, parameters, "MD5");
    return result;
  }

  public JNM() {
  }
}

}
