/*
 * Replaces regular-expression matches in the attribute value from a start index onward, for the
 * regexreplace descriptor. The pattern and the replacement are required, and an optional third
 * parameter gives the start index, default 0. A value that LA.Gh flags comes back unchanged. A
 * pattern that LA.Gh flags makes the replacement text the whole result.
 */
using MelmeTro;

namespace dwo240f {

internal class JrD :
  dwo240f.JEP, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[rss:attr | regexreplace(search, replacewith[, integer_startat])]' desc='Replaces all occurrences of the regular expression pattern found in the attribute value with replacewith.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='search'        desc='The regular expression to search with.'   required=true /><input name='replacewith'   desc='The text to replace the match with.'      required=true /><input name='startat'       desc='The optional character index at which to start replacement. Default is 0.' default='0' /><output                     desc='The regex replaced string.'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    if(parameters.Length < 2) {
      throw new MelmeTro.RSBException(
        dwo240f.LA.hn((object)this), 
        "You must provide both the search " +
        "string and the replacement text to " +
        "regexreplace.");
    }

    if(
      dwo240f.LA.Gh(value)) {
      return value;
    }

    int startAt = 0;
    if(parameters.Length > 2) {
      startAt = 
        dwo240f.LA.LQ(parameters[2], 0);
    }

    if(
      dwo240f.LA.Gh(parameters[0])) {
      return parameters[1];
    }

    // head and tail come from JqD.Q and JqD.H split at startAt. Only tail goes through the regex,
    // and head is put back in front as it was.
    string head =
      dwo240f.JqD.Q(value, 0, startAt);
    string tail =
      dwo240f.JqD.H(value, startAt);
    
    // Multiline makes ^ and $ match at each line break. The replacement may use .NET substitutions
    // such as $1. An invalid pattern throws ArgumentException out of Format.
    System.Text.RegularExpressions.Regex regex = 
      new System.Text.RegularExpressions.Regex(
        parameters[0], 
        System.Text.RegularExpressions.RegexOptions.Multiline);

    tail = regex.Replace(tail, parameters[1]);

    string result = head + tail;

    return result;
  }

  public JrD() {
  }
}

}
