/*
 * Returns the last position at which the first parameter occurs in the attribute value, as text
 * through LA.Gj. The search runs backward from an optional start index. The start defaults to the
 * last character and is clamped to the range 0 through length minus one.
 */
namespace dwo240f {

internal class JrW :
  dwo240f.JEP, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[rss:attr | rfind(substring[, integer_startindex]) ]' desc='Returns the highest zero-based index at which the substring is found in the attribute value.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The string to search for in the original value.' required='true' /><input name='startindex' desc='The optional index at which to start the search.' /><output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    if(parameters.Length < 1) {
      throw new MelmeTro.RSBException(
        dwo240f.LA.hn((object)this), 
        "You must set at least one parameter.");
    }

    int startIndex = 
      parameters.Length > 1 ? 
      dwo240f.LA.LQ(parameters[1], 
        (value.Length - 1)) : 
        (value.Length - 1);
    startIndex = 
      System.Math.Min(startIndex, 
        (value.Length - 1));
    startIndex = System.Math.Max(startIndex, 0);

    // LastIndexOf(string, int) compares by the current culture and needs the whole match to end at
    // or before startIndex. For abcabc with bc and start 4, the result is 1.
    string result =
      dwo240f.LA.Gj(
        value.LastIndexOf(
          parameters[0], startIndex));
    return result;
  }

  public JrW() {
  }
}

}
