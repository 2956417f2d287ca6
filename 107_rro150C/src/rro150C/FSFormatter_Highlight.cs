/*
 * Colorizes markup source for display as HTML. A tag-matching regex splits the input: the text
 * between tags is HTML-encoded, and color rebuilds each tag as colored spans. The tag's attribute
 * text is split again by a second regex, and color2 colors each =value pair. The constructor fills
 * the color table once, and both callbacks read it by name.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace rro150C {
  class FSFormatter_Highlight : FSFormatter, iRIFormatterInformation {
    Regex re;
    Regex re2;
    /// <summary>
    /// Maps the role names that color and color2 look up to CSS color values; the keys must match
    /// those lookups exactly.
    /// </summary>
    System.Collections.Specialized.NameValueCollection htmlcodes = new System.Collections.Specialized.NameValueCollection();
    public FSFormatter_Highlight() {
      htmlcodes.Add("tag", "#0000FF");
      htmlcodes.Add("element", "#0000FF");
      htmlcodes.Add("args", "#0000A0");
      htmlcodes.Add("arg value", "#FF0080");
      htmlcodes.Add("comment", "#008000");
      htmlcodes.Add("equals", "#000000");
     
      
      // The starttag group takes "<" with optional "/" and "?"; element runs up to whitespace, "?"
      // or ">"; args is the lazy remainder; endtag closes with optional "/", "?" and "-" before
      // ">". Singleline lets a tag span several lines.
      re = new Regex("(?<starttag></*\\?*)(?<element>[^\\s?>]+)(?<args>\\s*[^>]*?)(?<endtag>/*\\?*-*>)", RegexOptions.Singleline);
      // Matches an equals sign, optional whitespace and a quoted value, lazily, so each attribute
      // value is matched on its own.
      re2 = new Regex(@"=\s*[""|'].*?[""|']", RegexOptions.Compiled | RegexOptions.Singleline);
    }
    public string Get() {
      return "<rsb:info title='[rss:attr | " + Utils.getName(this) + "()]' desc='Colorizes RSBScript for easier viewing.'>"
              + "<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />"
              + "<output desc='The colorized HTML string.' />"
              + "</rsb:info>";
    }
    public override string Save(string val, string[] c) {
     
      string returnValue;
      returnValue = val;
      returnValue = replaceEncoded(re, returnValue, new MatchEvaluator(color));
      return returnValue;
    }

    private static string encode(string s) {
      return Utils.isNullOrEmpty(s) ? "" : Utils.htmlEncode(s, false);
    }

    /// <summary>
    /// Walks the matches in order. It encodes the gap before each match and appends the evaluator's
    /// output for the match itself, then encodes the tail. For "a&lt;b&gt;c" this yields "a", the
    /// colored tag, then "c".
    /// </summary>
    private static string replaceEncoded(Regex r, string input, MatchEvaluator evaluator) {
      StringBuilder sb = new StringBuilder();
      int last = 0;
      foreach (Match m in r.Matches(input)) {
        sb.Append(encode(input.Substring(last, m.Index - last)));
        sb.Append(evaluator(m));
        // last moves past each match, so the next gap starts where that match ended.
        last = m.Index + m.Length;
      }
      sb.Append(encode(input.Substring(last)));
      return sb.ToString();
    }

   

    private string color(Match m) {
      string returnValue = "";
      string starttag = m.Groups["starttag"].Value; ;
      string element = m.Groups["element"].Value;
      string args = m.Groups["args"].Value;
      string endtag = m.Groups["endtag"].Value;


      // A comment such as "<!-- x -->" matches with element "!--" and endtag "-->", and it is
      // drawn as a single comment-colored span with its inner text encoded.
      if (element == "!--" && endtag == "-->") {
        returnValue += "<span style='color:" + htmlcodes["comment"] + "'>&lt;--" + encode(args) + "--&gt; </span>";
      } else {
        // Only angle brackets need escaping here, because the starttag and endtag groups can hold
        // only <, >, /, ? and -.
        returnValue += "<span style='color:" + htmlcodes["tag"] + "'>" + starttag.Replace("<", "&lt;").Replace(">", "&gt;") + "</span>";
        returnValue += "<span style='color:" + htmlcodes["element"] + "'>" + encode(element) + "</span>";
        if (args != "") {
          // The attribute text goes through replaceEncoded again with re2, so names and spacing
          // are encoded plainly while each =value gets its own spans.
          returnValue += "<span style='color:" + htmlcodes["args"] + "'>" + replaceEncoded(re2, args, new MatchEvaluator(color2)) + "</span>";
        }
        returnValue += "<span style='color:" + htmlcodes["tag"] + "'>" + endtag.Replace("<", "&lt;").Replace(">", "&gt;") + "</span>";
      }
      return returnValue;

    }

    private string color2(Match m) {
      string returnValue = "<span style='color:" + htmlcodes["equals"] + "'>" + "=" + "</span>" + "<span style='color:"
                  + htmlcodes["arg value"] + "'>" + encode(m.Value.Substring(1)) + "</span>";
      return returnValue;
    }
  }
}
