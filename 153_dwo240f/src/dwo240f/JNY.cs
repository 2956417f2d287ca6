/*
 * Produces the text for the random-integer descriptor. It passes an upper limit to LA.hQ and
 * returns LA.Gj's string for the integer that comes back, ignoring the attribute value.
 */
namespace dwo240f {

internal class JNY :
  dwo240f.JEI, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[rss:attr | " +
      dwo240f.LA.hn((object)this) +
      "([integer_value])]' desc='Returns a random integer between 0 and the parameter value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional value that limits the highest possible random integer. Default is 100.' default='100' /><output desc='A random integer between 0 and the specified value.'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    // The limit is 100 when no parameter is given, and it is also LA.LQ's fallback for the first
    // parameter.
    int limit = 100;
    if(
      parameters != null &&
      parameters.Length > 0) {
      limit = 
        dwo240f.LA.LQ(parameters[0], 100);
    }

    string result = 
      dwo240f.LA.Gj(
        dwo240f.LA.hQ(limit));
    return result;
  }

  public JNY() {
  }
}

}
