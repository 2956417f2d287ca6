/*
 * Applies a regular-expression replacement to the attribute value, optionally leaving a leading
 * part untouched. Ge returns input as-is when Uni.MB(input) holds and reads an optional start
 * index, 0 by default. An empty pattern returns the replacement text outright. Otherwise input is
 * split around startat with UlQ.I and UlQ.y, only the second piece is rewritten, and both pieces
 * are joined back in order.
 */
using System;
using System.Text.RegularExpressions;

namespace dorvaTor {
  class UFQ : Unr, Al {
    public string YB() {
      return @"<rsb:info title='[rss:attr | regexreplace(search, replacewith[, integer_startat])]' desc='Replaces all occurrences of the regular expression pattern found in the attribute value with replacewith.'><ns prefix=String         name=http://formatters.example/string /><input name='search'        desc='The regular expression to search with.'   required=true /><input name='replacewith'   desc='The text to replace the match with.'      required=true /><input name='startat'       desc='The optional character index at which to start replacement. Default is 0.' default='0' /><output                     desc='The regex replaced string.'/></rsb:info>";
    }
    
    public override string Ge(string input, string[] parameters) {
    	if (parameters.Length < 2)
    		throw new UgQ(Uni.fM(this), "You must provide both the search string and the replacement text to regexreplace.");
      if (Uni.MB(input)) {
        return input;
      } else {
        int startat = 0;
        if (parameters.Length > 2) {
          startat = Uni.u(parameters[2], 0);
        }
         
        if (parameters[0] == "")
          return parameters[1];
        
        string first = UlQ.I(input, 0, startat);
        string last = UlQ.y(input, startat);
                    
        // A new Regex is built on every call; Multiline lets ^ and $ match at each line break, and
        // a malformed pattern throws ArgumentException.
        Regex rex = new Regex(parameters[0], RegexOptions.Multiline);
             
        last = rex.Replace(last, parameters[1]);
        return first + last;
      }
    }
  }
}
