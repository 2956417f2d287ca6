/*
 * Hashes the attribute value for the sha1hash descriptor by passing the value, the parameters and
 * the name SHA-1 to the inherited Juk.i, which does all the work. The optional base64 switch
 * travels in the parameters untouched.
 */
namespace dwo240f {

internal class JrM :
  dwo240f.Juk, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[rss:attr | sha1hash([converttobase64])]' desc='Computes the SHA-1 hash of the attribute value.'><input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' /><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><output desc='The base 64 encoded SHA1 hash.'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    string result =
      this.i(value, 
        parameters, 
        "SHA-1");
    return result;
  }

  public JrM() {
  }
}

}
