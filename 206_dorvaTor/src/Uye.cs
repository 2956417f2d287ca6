/*
 * Turns markup text into HTML that shows each tag in color. One regex finds every tag, and
 * ColorMatches rebuilds each tag as colored spans with escaped text. ColorQuote then colors every
 * quoted attribute value inside the tag's arguments. The constructor must fill the color table and
 * build both regexes before Ge runs, because both evaluators read those fields. Text outside tags
 * passes through unchanged.
 */
using dorvaTor;
using System;
using System.Text.RegularExpressions;
using System.Collections.Specialized;

namespace dorvaTor
{
  class Uye : Unr, Al
  {
    /// <summary>
    /// Splits a tag into start marker, element name, arguments and end marker. For &lt;x a='1'&gt;,
    /// the groups are "&lt;", "x", " a='1'" and "&gt;".
    /// </summary>
    private Regex colorizePattern;
    /// <summary>
    /// Matches an equals sign, optional whitespace and a quoted value, lazily up to the next quote
    /// character.
    /// </summary>
    private Regex colorizeQuotePattern;
    /// <summary>
    /// Maps each tag part to the CSS color of its span, and both match evaluators look colors up
    /// here by key.
    /// </summary>
    private NameValueCollection colorizeList;

    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | " + Uni.fM(this) + "()]' desc='Colorizes RSBScript for easier viewing.'>" +
           "<ns prefix=HTML             name=http://www.formatters.example/formatters/html />" +
           "<output desc='The colorized HTML string.' />" +
           "</rsb:info>";
      return res;
    }

    public override String Ge(String a, String[] b)
    {
      // Get the string to colorize.
      String strText = a;

      // Replace the element tags.
      strText = colorizePattern.Replace(strText,
                                        new MatchEvaluator(ColorMatches));

      return strText;
    }

    public Uye()
    {
      // initialize colorize array
      colorizeList = new NameValueCollection();
      colorizeList.Add("tag", "#0000FF");
      colorizeList.Add("element", "#0000FF");
      colorizeList.Add("args", "#0000A0");
      colorizeList.Add("arg value", "#FF0080");
      colorizeList.Add("comment", "#008000");
      colorizeList.Add("equals", "#000000");

      // The args group is lazy, so it stops at the first point where the end marker can match,
      // which keeps each match inside a single tag.
      colorizePattern =
        new Regex("(?<starttag></*\\?*)(?<element>[^\\s?>]+)(?<args>\\s*[^>]*?)(?<endtag>/*\\?*-*>)",
        RegexOptions.Singleline);
      colorizeQuotePattern =
        new Regex("=\\s*[\"|'].*?[\"|']",
        RegexOptions.Compiled | RegexOptions.Singleline);
    }

    /*
     * Each tag match is sent here so they can
     * be colorized if necessary.
     */
    private String ColorMatches(Match match)
    {
      // Builds the replacement as spans in the order start marker, element, arguments, end marker.
      // Ampersands are escaped before < and > so that the entities those later replacements add
      // are not escaped again. The markers only need < and > escaped because the pattern lets them
      // hold just <, /, ?, - and >.
      String strText = "";
      String strStartTag = match.Groups["starttag"].Value;
      String strElementName = match.Groups["element"].Value;
      String strArgs = match.Groups["args"].Value;
      String strEndTag = match.Groups["endtag"].Value;

      // did we find a comment tag? If so colorize it as a whole...
      if (strElementName == "!--" && strEndTag == "-->")
      {
        // This branch only fires when whitespace follows "<!--". Otherwise the greedy element
        // group swallows the text: "<!--x-->" yields the element "!--x--" and is colored as a
        // normal tag.
        strText += "<span style='color:" +
                   colorizeList["comment"] +
                   "'>&lt;--" +
                   strArgs.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;") +
                   "--&gt; </span>";
        return strText;
      }

      /*
       * Colorize the starting tag:
       * &lt;startelement
       */
      strText += "<span style='color:" +
                 colorizeList["tag"] +
                 "'>" +
                 strStartTag.Replace("<", "&lt;").Replace(">", "&gt;") +
                 "</span>";

      /*
       * Colorize the element name:
       * &lt;startelement
       */
      strText += "<span style='color:" +
                 colorizeList["element"] +
                 "'>" +
                 strElementName.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;") +
                 "</span>";

      //  did we find any arguments? if so handle them...
      if (strArgs != "")
      {
        /*
         * Colorize the arguments:
         * &nbsp;element_name attribute="value" attribute="value"
         */
        strText += "<span style='color:" +
                   colorizeList["args"] +
                   "'>" +
                   colorizeQuotePattern.Replace(strArgs.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;"),
                                                new MatchEvaluator(ColorQuote)) +
                   "</span>";
      }

      /*
       * Colorize the ending tag:
       * &gt;
       */
      strText += "<span style='color:" +
                 colorizeList["tag"] +
                 "'>" +
                 strEndTag.Replace("<", "&lt;").Replace(">", "&gt;") +
                 "</span>";

      // The arguments span is left out when args is empty, so <br> produces exactly three spans.
      return strText;
    }


    /// <summary>
    /// Receives one quoted-argument match. Substring(1) drops the leading '=' so it can be emitted
    /// in its own span, and any whitespace after it stays in the value span. For example, ="x"
    /// becomes an '=' span followed by a span holding "x" with its quotes.
    /// </summary>
    private String ColorQuote(Match match)
    {
      String strText;

      strText = "<span style='color:" +
                colorizeList["equals"] +
                "'>=</span><span style='color:" +
                colorizeList["arg value"] +
                "'>" +
                match.Value.Substring(1) +
                "</span>";

      return strText;
    }
  }
}
