/*
 * Wraps every whole-word, case-insensitive occurrence of one keyword in a span with a yellow
 * background; an empty keyword returns the input unchanged.
 */
using System;
using System.Text.RegularExpressions;

namespace rro150C {
  class FSFormatter_HighlightKeyword: FSFormatter, iRIFormatterInformation {
    public string Get() {
      return "<rsb:info title='[rss:attr | " + Utils.getName(this) + @"(keyword)]' desc='Highlights occurrences of the specified keyword for easier viewing.'>"
             + @"<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />"
             
        + "<input name='keyword' desc='The keyword to highlight.' required='true'/>"
        + "<output desc='The highlighted HTML string.' /></rsb:info>";
    }
    public override string Save(string val, string[] parameters) {
      if (parameters.Length < 1) {
        throw new RIFormatterException(Utils.getName(this), "You must set one parameter."); 
      }

      if (Utils.isNullOrEmpty(parameters[0])) {
        return val;
      }

      string rep = "<span style='background-color:#FFFF00'>" + parameters[0] + "</span>";
      // The \b anchors keep "cat" from matching inside "concat"; the keyword passes through
      // Utils.quoteString before it is placed in the pattern.
      string regexPattern = @"\b" + Utils.quoteString(parameters[0]) + @"\b";
      // The replacement uses the keyword as supplied, so with keyword "Hello" both "hello" and
      // "HELLO" come out as "Hello" inside the span.
      return Regex.Replace(val, regexPattern, rep, RegexOptions.IgnoreCase);
    }
  }
}
