/*
 * Applies a multiline regular-expression replacement only to the part of the attribute value from
 * a start offset onward, leaving the earlier characters untouched. Fewer than two arguments
 * throws. When WIS.dl holds for the value, it is returned as is. An empty pattern returns the
 * replacement text in place of the whole value.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Web;

namespace rro150C {
  internal class WEM : WIN, Yx {
    public String jD() {
      string info = "<rsb:info title='[rss:attr | regexreplace(search, replacewith[, integer_startat])]' desc='Replaces all occurrences of the regular expression pattern found in the attribute value with replacewith.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='search'        desc='The regular expression to search with.'   required=true /><input name='replacewith'   desc='The text to replace the match with.'      required=true /><input name='startat'       desc='The optional character index at which to start replacement. Default is 0.' default='0' /><output                     desc='The regex replaced string.'/></rsb:info>";
      return info;
    }
    public override String OB(String value, String[] args) {
      if (args.Length < 2) {
        throw new CodedException(WIS.Px(this), "You must provide both the search string and the replacement text to regexreplace.");
      }
      if (WIS.dl(value)) {
        return value;
      }
      int startAt = 0;
      if (args.Length > 2) {
        startAt = WIS.r(args[2], 0);
      }
      if (args[0] == "") {
        return args[1];
      }
      // startAt must lie between 0 and the value length, or Substring throws. Example: aXbX with
      // startAt 2, pattern X and replacement - gives aXb-.
      String prefix = value.Substring(0, startAt);
      String suffix = value.Substring(startAt);
      Regex searcher = new Regex(args[0], RegexOptions.Multiline);
      suffix = searcher.Replace(suffix, args[1]);
      return prefix + suffix;
    }
  }
}
