/*
 * Applies a regular-expression replacement to the attribute value. The part before an optional
 * start index from the third parameter is left unchanged. The pattern is built with Multiline, so
 * ^ and $ also match at line breaks, and the replacement text may use group references such as $1.
 */
namespace bs160q 
{ 
  using System;
  using System.Text.RegularExpressions;
  internal class LHa : LBc, Ze
  {
    public String fx() {
      String def = "<rsb:info title='[rss:attr | regexreplace(search, replacewith[, integer_startat])]' desc='Replaces all occurrences of the regular expression " +
      "pattern found in the attribute value with replacewith.'><ns prefix=String         name=http://www.melmetro.com/formatters/string />" +
      "<input name='search'        desc='The regular expression to search with.'   required=true />" +
      "<input name='replacewith'   desc='The text to replace the match with.'      required=true />" +
      "<input name='startat'       desc='The optional character index at which to start replacement. Default is 0.' default='0' />" +
      "<output                     desc='The regex replaced string.'/></rsb:info>";
      return def;
    }

    public override String sQ(String attr, String[] parms)
    {
      if(parms.Length < 2)
      {
        throw new Lva(LBL.gV(this), "You must provide both the search string and the replacement text to regexreplace.");
      }
      if(LBL.BH(attr))
      {
        return attr;
      }

      int startAt = 0;
      if(parms.Length > 2)
      {
        startAt = LBL.w(parms[2], 0);
      }

      // An empty pattern returns the replacement text instead of the attribute.
      if(parms[0] == "")
      {
        return parms[1];
      }

      // Only tail goes through Regex.Replace, and head is joined back afterwards. A ^ in the
      // pattern therefore matches at the start of tail even when startAt falls mid-line.
      String head = Lja.O(attr, 0, startAt);
      String tail = Lja.O(attr, startAt);
      // The Regex is built on each call, and an invalid pattern throws ArgumentException.
      Regex regex = new Regex(parms[0], RegexOptions.Multiline);
      tail = regex.Replace(tail, parms[1]);
      return head + tail;
    }
  }
}
