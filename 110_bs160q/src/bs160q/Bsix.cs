/*
 * Implements a set of script formatters: each class offers fx, which returns an rsb:info XML
 * descriptor of its parameters, and sQ, which builds a string result from an attribute value and
 * an array of parameter tokens. Most classes derive from LBc or LBr and override sQ(string,
 * string[]), while LFp, LFF, LFY and LYe implement Ze directly and take the attribute as a string
 * array. Optional tokens either tune the operation or replace the literal "true"/"false" strings
 * that the conditional formatters return. Where a formatter checks for missing required
 * parameters, or wraps a failure, it raises Lva built from LBL.gV(this) and a message. Several
 * empty subclasses reuse a parent's behavior under another type.
 */
using System;
using System.Xml;
using System.Data.Common;
using System.Collections.Specialized;
using System.IO;
using System.Net.Security;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Web;
using Microsoft.VisualBasic;
using System.Data.SqlTypes;
using System.Management;
namespace bs160q
{
  /// <summary>
  /// Reports the size in bytes of the file named by the attribute value, as a decimal string.
  /// </summary>
  internal class LFQ : LBc, Ze
  {
    public string fx()
    {
      // The title embeds LBL.gV(this), so LFO, which inherits this method, passes an LFO instance
      // here rather than an LFQ.
      return (("<rsb:info title='[rss:attr | " + LBL.gV((object) this)) + "()]' desc='Returns the file size from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.script-formatters.example/formatters/path' /><output desc='The size of the file.'/></rsb:info>");
    }
    public override string sQ(string param, string[] tokens)
    {
      // Values that LBL.BH accepts give an empty result without touching the file system.
      if (LBL.BH(param))
        return "";
      // FileInfo.Length throws FileNotFoundException when the path is missing or names a
      // directory, and nothing here catches it, so the exception reaches the caller.
      System.IO.FileInfo fileInfo = new System.IO.FileInfo(param);
      // Concatenating the boxed long yields its ToString form, so a 2048-byte file gives "2048".
      return string.Concat((object) fileInfo.Length);
    }
  }
  /// <summary>
  /// Adds nothing, so any change to LFQ applies to LFO as well.
  /// </summary>
  internal class LFO : LFQ
  {
  }
  /// <summary>
  /// Ignores both the attribute value and the tokens; the result comes from the object Lpt.Y()
  /// returns, formatted through z with the literal "file", the same call LFj makes with a
  /// caller-chosen format.
  /// </summary>
  internal class LFv : LBr, Ze
  {
    public string fx()
    {
      return (("<rsb:info title='[rss:attr | " + LBL.gV((object) this).ToLower()) + "()]' desc='Returns the date and time for the current system file time.'><ns prefix='Date'           name=http://www.script-formatters.example/formatters/date /><output desc='Current system file time expressed as a date and time.'/></rsb:info>");
    }
    public override string sQ(string param, string[] tokens)
    {
      return Lpt.Y().z("file");
    }
  }
  /// <summary>
  /// Finds the substring given in tokens[0] inside the attribute value, starting at an optional
  /// index in tokens[1].
  /// </summary>
  internal class LFc : LBc, Ze
  {
    public string fx()
    {
      return (("<rsb:info title='[rss:attr | " + LBL.gV((object) this)) + "(substring[, integer_startindex]) ]' desc='Returns the lowest zero-based index at which the substring is found in the attribute value.'><ns prefix=String         name=http://www.script-formatters.example/formatters/string /><input name='substring' desc='The string to search for in the attribute value.' required='true' /><input name='startindex' desc='The optional index at which to start the search.' default='0' /><output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/></rsb:info>");
    }
    public override string sQ(string param, string[] tokens)
    {
      if (tokens.Length < 1)
        throw new Lva(LBL.gV((object) this), "You must set at least one parameter.");
      // The start index is read from tokens[1] through LBL.w with 0 as the second argument;
      // without a second token it is 0.
      int Startindex = tokens.Length > 1 ? LBL.w(tokens[1], 0) : 0;
      // The start is capped at param.Length - 1 and then raised to at least 0 on the next line, so
      // IndexOf never gets an out-of-range start: "abc" with start 10 gives min(10, 2) = 2, start
      // -4 gives 0, and an empty value gives min(s, -1) = -1, raised to 0.
      int index2 = System.Math.Min(Startindex, param.Length - 1);
      int length = System.Math.Max(index2, 0);
      // String.IndexOf(string, int) compares using the current culture; a miss returns -1, which
      // LBL.BJ turns into the result like any other index.
      return LBL.BJ(param.IndexOf(tokens[0], length));
    }
  }
  internal class LFd : LFc
  {
  }
  /// <summary>
  /// Flattens an XML attribute value into a separated list of the inner texts of the nodes an XPath
  /// in tokens[0] selects.
  /// </summary>
  internal class LFn : LBr, Ze
  {
    public string fx()
    {
      return (("<rsb:info title='[rss:attr | " + LBL.gV((object) this)) + "(xpath[, separator])]' desc='Uses the XPath to flatten an XML string. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.'><input name='xpath' desc='The XPath used to select the nodes. The value of the nodes selected is output in a token-separated list.' required='true'/><input name='separator' desc='The optional token used to separate the items in the flattened response. Default is a comma (,).' default=','/><output desc='Result of adding the specified parameter value to the attribute value.'/></rsb:info>");
    }
    public override string sQ(string param, string[] tokens)
    {
      LSw objectList = new LSw();
      // A comma is the separator unless tokens[1] is given.
      string separator = ",";
      // When LBL.BH accepts the value or there is no XPath token, the list stays empty but still
      // goes through the wrapping and LBL.H below.
      if (!LBL.BH(param) && tokens.Length > 0)
      {
        if (tokens.Length > 1)
          separator = tokens[1];
        try
        {
          XmlDocument xmlDocument = new XmlDocument();
          // XmlException from LoadXml and XPathException from SelectNodes are both caught below
          // and rethrown as Lpa, whose message adds the XPath so the failing expression shows.
          xmlDocument.LoadXml(param);
          // The XPath runs against the document element, so a relative path starts at the root:
          // for <a><b>x</b><b>y</b></a>, "b" selects two nodes and adds "x" and "y"; InnerText
          // joins all descendant text of a node.
          foreach (XmlNode selectNode in xmlDocument.DocumentElement.SelectNodes(tokens[0]))
            objectList.Add((object) selectNode.InnerText);
        }
        catch (Exception ex)
        {
          throw new Lpa(LBL.gM(ex) + " For xpath = " + tokens[0]);
        }
      }
      // The value list is nested as the only element of a second LSw before it is handed to LBL.H
      // with the separator and false.
      LSw wrapper = new LSw();
      wrapper.Add((object) objectList);
      return LBL.H(wrapper, separator, false);
    }
  }
  /// <summary>
  /// Rounds the numeric attribute value down toward negative infinity: 2.7 becomes 2 and -2.5
  /// becomes -3, not -2.
  /// </summary>
  internal class LFS : LBc, Ze
  {
    public string fx()
    {
      return (("<rsb:info title='[rss:attr | " + LBL.gV((object) this)) + "()]' desc='Returns the largest integer less than or equal to the numeric attribute value.'><ns prefix=Math             name=http://www.script-formatters.example/formatters/math /><output desc='The largest integer greater than or equal to the specified attribute value.'/></rsb:info>");
    }
    public override string sQ(string param, string[] tokens)
    {
      // The value is read by LBL.A with 0.0 as the second argument, and LBL.BC turns the floored
      // double back into text.
      return LBL.BC(Math.Floor(LBL.A(param, 0.0)));
    }
  }
  /// <summary>
  /// Reads the attribute value as a file time and writes it out as a date in an optional format.
  /// </summary>
  internal class LFj : LBc, Ze
  {
    public string fx()
    {
      return "<rsb:info title='[rss:attr | fromfiletime([outputformat])]' desc='Converts a valid file time to a valid datetime value formatted as specified by the parameter if one was provided.'><ns prefix='Date'           name=http://www.script-formatters.example/formatters/date /><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' /><output desc='The filetime converted to a valid datetime string.'/></rsb:info>";
    }
    public override string sQ(string param, string[] tokens)
    {
      try
      {
        // LBL.xU reads the value against the object Lpt.Y() returns, then z formats it with
        // tokens[0], or with null when tokens is null or empty.
        return LBL.xU(param, Lpt.Y()).z(tokens == null || tokens.Length <= 0 ? (string) null : tokens[0]);
      }
      catch (Exception ex)
      {
        // Any failure from reading or formatting is rethrown as Lva carrying LBL.gV(this) and the
        // LBL.gM text of the original exception.
        throw new Lva(LBL.gV((object) this), LBL.gM(ex));
      }
    }
  }
  /// <summary>
  /// Passes a path-like attribute value through LBL.e.
  /// </summary>
  internal class LFm : LBc, Ze
  {
    public string fx()
    {
      return (("<rsb:info title='[rss:attr | " + LBL.gV((object) this)) + "()]' desc='Returns the absolute path for the specified path string.'><ns prefix='Path'           name='http://www.script-formatters.example/formatters/path' /><output desc='The fully qualified location path.'/></rsb:info>");
    }
    public override string sQ(string param, string[] tokens)
    {
      // Values that LBL.BH accepts return an empty string instead of being passed to LBL.e.
      if (LBL.BH(param))
        return "";
      return LBL.e(param);
    }
  }
  /// <summary>
  /// Adds nothing to LFm; it inherits sQ and fx as they are.
  /// </summary>
  internal class LFr : LFm
  {
  }
  /// <summary>
  /// Takes the attribute as a string array but ignores it and the tokens. The result is the
  /// process-wide working directory, so it reflects whatever any code in the process last set as
  /// the current directory.
  /// </summary>
  internal class LFp : Ze
  {
    public string fx()
    {
      return "<rsb:info title='[rss:attr | getcwd()]' desc='Returns the current working directory.'><ns prefix='Path'           name='http://www.script-formatters.example/formatters/path' /><output desc='The current working directory.'/></rsb:info>";
    }
    public string sQ(string[] param, string[] tokens)
    {
      try
      {
        return System.IO.Directory.GetCurrentDirectory();
      }
      catch (IOException ex)
      {
        // Only IOException is wrapped into Lva; other exceptions that GetCurrentDirectory can
        // raise, such as UnauthorizedAccessException, propagate unchanged.
        throw new Lva(LBL.gV((object) this), "Could not get current directory: " + LBL.gM(ex));
      }
    }
  }
  /// <summary>
  /// Counts the characters of the attribute value.
  /// </summary>
  internal class LFB : LBc, Ze
  {
    public string fx()
    {
      return "<rsb:info title='[rss:attr | getlength()]' desc='Returns the number of characters in the attribute value.'><ns prefix=String         name=http://www.script-formatters.example/formatters/string /><output desc='The number of characters.'/></rsb:info>";
    }
    public override string sQ(string param, string[] tokens)
    {
      // Values that LBL.BH accepts count as 0 without reading Length.
      if (LBL.BH(param))
        return LBL.BJ(0);
      // Length counts UTF-16 code units, so a character outside the Basic Multilingual Plane
      // counts as 2.
      return LBL.BJ(param.Length);
    }
  }
  /// <summary>
  /// Passes a path-like attribute value through LBL.N, returning an empty string for values that
  /// LBL.BH accepts.
  /// </summary>
  internal class LFU : LBc, Ze
  {
    public string fx()
    {
      return (("<rsb:info title='[rss:attr | " + LBL.gV((object) this)) + "()]' desc='Returns the root directory for the specified path string.'><ns prefix='Path'           name='http://www.script-formatters.example/formatters/path' /><output desc='The root directory path.'/></rsb:info>");
    }
    public override string sQ(string param, string[] tokens)
    {
      if (LBL.BH(param))
        return "";
      return LBL.N(param);
    }
  }
  /// <summary>
  /// Builds one gauge-chart image tag for each attribute value by pointing an img src at the chart
  /// URL.
  /// </summary>
  internal class LFF : Ze
  {
    public string fx()
    {
      return "<rsb:info title='[rss:attr | googlemeter([label][, integer_width][, integer_height])]' desc='Returns a Google-o-meter chart pointing to the specified attribute value.'><ns prefix='Graphic'    name='http://www.script-formatters.example/formatters/graphics' /><input name='label'  desc='The optional chart label.' default='' /><input name='width'  desc='The optional width of the chart. Default is 400.' default='400' /><input name='height' desc='The optional height of the chart. Default is 600.' default='600' /><output desc='Google-o-meter chart pointing to the specified attr value.'/></rsb:info>";
    }
    public string sQ(string[] param, string[] tokens)
    {
      string str1 = "";
      // Width defaults to 225 and height to 125; tokens[1] and tokens[2] override them, while
      // tokens[0] is the label.
      string str2 = "225";
      string str3 = "125";
      if (tokens.Length > 1)
        str2 = tokens[1];
      if (tokens.Length > 2)
        str3 = tokens[2];
      // Tags are concatenated with no separator, and an empty value array yields an empty string.
      for (int index = 0; index < param.Length; ++index)
      {
        // By default the label is the value followed by a percent sign; when tokens[0] is given,
        // it labels every tag alike.
        string oldValue = param[index] + "%";
        if (tokens.Length > 0)
          oldValue = tokens[0];
        str1 = string.Concat(new string[6]
        {
          str1 + "<img src='",
          "http://chart.apis.google.com/chart?chs=",
          Uri.EscapeDataString(str2),
          "x",
          Uri.EscapeDataString(str3),
          "&cht=gom&chd=t:"
        });
        // Value and label are percent-escaped, so the value 42 with no tokens gives
        // chs=225x125&cht=gom&chd=t:42&chl=42%25.
        str1 = str1 + Uri.EscapeDataString(param[index]) + "&chl=" + Uri.EscapeDataString(oldValue);
        str1 = str1 + "'>";
      }
      return str1;
    }
  }
  /// <summary>
  /// Builds one QR-code image tag for each attribute value from the chart URL, with optional size
  /// and encoding.
  /// </summary>
  internal class LFY : Ze
  {
    public string fx()
    {
      return "<rsb:info title='[rss:attr | googleqrcode([integer_width][, integer_height][, encoding])]' desc='Returns a QR code that encodes the attribute value.'><ns prefix='Graphic'    name='http://www.script-formatters.example/formatters/graphics' /><input name='width'  desc='The optional width of the output. Default is 400.' default='400' /><input name='height' desc='The optional height of the output. Default is 600.' default='600' /><input name='encoding' desc='The optional encoding of the output. Available encodings are Shift_JIS, UTF-8, or ISO-8859-1. Default is UTF-8.' /><output desc='Google-o-meter chart pointing to the specified attr value.'/></rsb:info>";
    }
    public string sQ(string[] param, string[] tokens)
    {
      string str1 = "";
      string str2 = "UTF-8";
      // Width and height default to 150 and the encoding to UTF-8; tokens[0], tokens[1] and
      // tokens[2] override them in that order.
      string str3 = "150";
      string str4 = "150";
      if (tokens.Length > 0)
        str3 = tokens[0];
      if (tokens.Length > 1)
        str4 = tokens[1];
      if (tokens.Length > 2)
        str2 = tokens[2];
      // Tags are concatenated with no separator, and an empty value array yields an empty string.
      for (int index = 0; index < param.Length; ++index)
      {
        str1 = string.Concat(new string[4]
        {
          str1 + "<img src='",
          "http://chart.apis.google.com/chart?chs=",
          Uri.EscapeDataString(str3),
          "x"
        });
        // With the defaults, the value hi gives chs=150x150&cht=qr&chl=hi&choe=UTF-8, with every
        // piece passed through Uri.EscapeDataString.
        str1 += string.Concat(new string[5]
        {
          Uri.EscapeDataString(str4),
          "&cht=qr&chl=",
          Uri.EscapeDataString(param[index]),
          "&choe=",
          Uri.EscapeDataString(str2)
        });
        str1 = str1 + "'>";
      }
      return str1;
    }
  }
  /// <summary>
  /// Chooses between two strings by whether the numeric attribute value is greater than tokens[0].
  /// </summary>
  internal class LFH : LBc, Ze
  {
    public string fx()
    {
      return (("<rsb:info title='[rss:attr | " + LBL.gV((object) this)) + "(value[, ifgreater][, ifnotgreater])]' desc='Returns true (or ifgreater) if the attribute value is greater than the parameter value, false (or ifnotgreater) otherwise.'><ns prefix=Math             name=http://www.script-formatters.example/formatters/math /><input name='value' desc='The numeric value to compare with the attribute value.' required='true' /><input name='ifgreater'    desc='The optional value returned if the attribute value is greater than the parameter value.' default='true'  /><input name='ifnotgreater' desc='The optional value returned if the attribute value is not greater than the parameter value.' default='false' /><output desc='The string true/false or ifgreater/ifnotgreater as described.'/></rsb:info>");
    }
    public override string sQ(string param, string[] tokens)
    {
      if (tokens.Length < 1)
        throw new Lva(LBL.gV((object) this), "You must set one parameter.");
      // Both sides are read by LBL.A with 0.0 as the second argument and compared as doubles: an
      // attribute of 5 against 3 returns tokens[1] or "true", while 3 against 3 is not greater and
      // returns tokens[2] or "false".
      double A1 = LBL.A(param, 0.0);
      double A2 = LBL.A(tokens[0], 0.0);
      string str1 = tokens != null && tokens.Length > 1 ? tokens[1] : "true";
      string str2 = tokens != null && tokens.Length > 2 ? tokens[2] : "false";
      if (!(A1 > A2))
        return str2;
      return str1;
    }
  }
  /// <summary>
  /// Adds nothing to LFH.
  /// </summary>
  internal class LFi : LFH
  {
  }
  /// <summary>
  /// Returns a freshly generated GUID string on every call, whatever the attribute value.
  /// </summary>
  internal class LFk : LBr, Ze
  {
    public string fx()
    {
      return "<rsb:info title='[rss:attr | guid([printslashes])]' desc='Returns a new GUID.  If true is specified as a parameter, the slashes will be included.'><ns prefix=Miscellaneous    name=http://www.script-formatters.example/formatters/misc /><input name='printslashes' desc='The optional boolean value specifying whether to include slashes in the new GUID.' default='False'/><output desc='The new GUID.'/></rsb:info>";
    }
    public override string sQ(string param, string[] tokens)
    {
      bool flag = false;
      if (tokens != null && tokens.Length > 0)
        flag = LBL.z(tokens[0], false);
      // Guid.ToString() gives 36 characters in hyphenated 8-4-4-4-12 form; unless the flag is set,
      // the hyphens are removed, leaving 32 hex digits.
      string str = System.Guid.NewGuid().ToString();
      if (!flag)
        str = str.Replace("-", "");
      return str;
    }
  }
  /// <summary>
  /// Turns markup text into HTML in which every tag is split into colored spans for the tag marks,
  /// the element name, the arguments and the attribute values.
  /// </summary>
  internal class LFg : LBc, Ze
  {
    /// <summary>
    /// Matches one whole tag, from its opening marks to its closing marks, in four named groups
    /// that ColorizeTag reads.
    /// </summary>
    private Regex tagRegex;
    /// <summary>
    /// Matches an equals sign, optional whitespace and a quoted value up to the nearest closing
    /// quote.
    /// </summary>
    private Regex attributeValueRegex;
    /// <summary>
    /// Role-to-color map; the colorizing methods look colors up by these exact keys, and a
    /// NameValueCollection lookup of a missing key gives null, which concatenates as empty.
    /// </summary>
    private NameValueCollection colors;
    public string fx()
    {
      return "<rsb:info title='[rss:attr | " + LBL.gV((object) this) + "()]' desc='Colorizes RSBScript for easier viewing.'><ns prefix=HTML             name=http://www.script-formatters.example/formatters/html /><output desc='The colorized HTML string.' /></rsb:info>";
    }
    public override string sQ(string param, string[] tokens)
    {
      // Only text matched as a tag is rewritten by ColorizeTag; text between tags is copied
      // through as it stands.
      return this.tagRegex.Replace(param, new MatchEvaluator(this.ColorizeTag));
    }
    public LFg()
    {
      this.colors = new NameValueCollection();
      this.colors.Add("tag", "#0000FF");
      this.colors.Add("element", "#0000FF");
      this.colors.Add("args", "#0000A0");
      this.colors.Add("arg value", "#FF0080");
      this.colors.Add("comment", "#008000");
      this.colors.Add("equals", "#000000");
      // starttag takes "<" plus any slashes and question marks, element is a run of characters
      // other than whitespace, "?" and ">", args lazily takes everything before the end marks, and
      // endtag takes any slashes, question marks and hyphens before ">"; Singleline lets a tag
      // span lines.
      this.tagRegex = new Regex("(?<starttag></*\\?*)(?<element>[^\\s?>]+)(?<args>\\s*[^>]*?)(?<endtag>/*\\?*-*>)", RegexOptions.Singleline);
      // The lazy .*? stops at the first closing quote, so each attribute value is matched on its
      // own, for example ="1" and ='2' separately.
      this.attributeValueRegex = new Regex("=\\s*[\"|'].*?[\"|']", RegexOptions.Compiled | RegexOptions.Singleline);
    }
    private string ColorizeTag(Match match)
    {
      string str1 = "";
      string str2 = match.Groups["starttag"].Value;
      string str3 = match.Groups["element"].Value;
      string str4 = match.Groups["args"].Value;
      string str5 = match.Groups["endtag"].Value;
      // A tag counts as a comment only when the element group is exactly "!--", which needs
      // whitespace right after the opening, and the end marks are "-->"; its args text becomes the
      // comment body, encoded.
      if (str3 == "!--" && str5 == "-->")
        return str1 + "<span style='color:" + this.colors["comment"] + "'>&lt;--" + System.Net.WebUtility.HtmlEncode(str4) + "--&gt; </span>";
      // The start and end groups can only hold <, /, ?, - and >, so replacing < and > is enough to
      // display them; the element name needs full HtmlEncode.
      string str6 = str1 + "<span style='color:" + this.colors["tag"] + "'>" + str2.Replace("<", "&lt;").Replace(">", "&gt;") + "</span>";
      string str7 = str6 + "<span style='color:" + this.colors["element"] + "'>" + System.Net.WebUtility.HtmlEncode(str3) + "</span>";
      // The args span appears only when there is argument text; <br> has none.
      if (str4 != "")
        str7 = str7 + "<span style='color:" + this.colors["args"] + "'>" + this.ColorizeArgs(str4) + "</span>";
      return str7 + "<span style='color:" + this.colors["tag"] + "'>" + str5.Replace("<", "&lt;").Replace(">", "&gt;") + "</span>";
    }
    private string ColorizeArgs(string args)
    {
      string result = "";
      int last = 0;
      // Walks the attribute-value matches in order, encoding the gap before each and appending its
      // colored form; last marks where the next gap begins.
      foreach (Match m in this.attributeValueRegex.Matches(args))
      {
        result += System.Net.WebUtility.HtmlEncode(args.Substring(last, m.Index - last)) + this.ColorizeAttributeValue(m);
        // For args a="1" b='2', the gaps are " a" and " b" and the tail after the last match is
        // empty.
        last = m.Index + m.Length;
      }
      return result + System.Net.WebUtility.HtmlEncode(args.Substring(last));
    }
    /// <summary>
    /// Drops the leading "=" of the match and emits it as its own span; the rest, including any
    /// whitespace and quotes, is encoded into the value span.
    /// </summary>
    private string ColorizeAttributeValue(Match mf)
    {
      return "<span style='color:" + this.colors["equals"] + "'>=</span><span style='color:" + this.colors["arg value"] + "'>" + System.Net.WebUtility.HtmlEncode(mf.Value.Substring(1)) + "</span>";
    }
  }
  /// <summary>
  /// Wraps each whole-word occurrence of tokens[0] in a yellow-background span.
  /// </summary>
  internal class LFt : LBc, Ze
  {
    public string fx()
    {
      return "<rsb:info title='[rss:attr | " + LBL.gV((object) this) + "(keyword)]' desc='Highlights occurrences of the specified keyword for easier viewing.'><ns prefix=HTML             name=http://www.script-formatters.example/formatters/html /><input name='keyword' desc='The keyword to highlight.' required='true'/><output desc='The highlighted HTML string.' /></rsb:info>";
    }
    public override string sQ(string param, string[] tokens)
    {
      if (tokens.Length < 1)
        throw new Lva(LBL.gV((object) this), "You must set one parameter.");
      // A keyword that LBL.BH accepts leaves the value unchanged.
      if (LBL.BH(tokens[0]))
        return param;
      string highlighted = "<span style='background-color:#FFFF00'>" + System.Net.WebUtility.HtmlEncode(tokens[0]) + "</span>";
      // The keyword goes through LBL.gt before it joins the pattern. Because the replacement comes
      // from an evaluator, "$" in it is not read as a substitution. Each match, whatever its case,
      // is replaced by the encoded keyword as typed, so with keyword "foo" the text "Foo" becomes
      // a span showing "foo".
      return Regex.Replace(param, "\\b" + LBL.gt(tokens[0]) + "\\b", m => highlighted, RegexOptions.IgnoreCase);
    }
  }
  /// <summary>
  /// HTML-decodes the attribute value through LBL.BA, returning an empty string for values that
  /// LBL.BH accepts.
  /// </summary>
  internal class LFw : LBc, Ze
  {
    public string fx()
    {
      return "<rsb:info title = '[rss:attr | htmldecode()]' desc='Converts the attribute value to an HTML-decoded string.'><ns prefix=HTML             name=http://www.script-formatters.example/formatters/html /><output desc='The result of HTML decoding.'/></rsb:info>";
    }
    public override string sQ(string param, string[] tokens)
    {
      if (LBL.BH(param))
        return "";
      return LBL.BA(param);
    }
  }
  /// <summary>
  /// HTML-encodes the attribute value through LBL.xG, which receives whether spaces are to be
  /// escaped.
  /// </summary>
  internal class LFa : LBc, Ze
  {
    public string fx()
    {
      return "<rsb:info title = '[rss:attr | htmlencode([escapespaces])]' desc='Converts the attribute value to an HTML-encoded string.'><ns prefix=HTML             name=http://www.script-formatters.example/formatters/html /><input name='escapespaces' desc='The optional boolean value specifying whether or not to encode spaces in the value. The default value is false.'/><output desc='The result of HTML encoding.'/></rsb:info>";
    }
    public override string sQ(string param, string[] tokens)
    {
      if (LBL.BH(param))
        return "";
      if (tokens != null && tokens.Length > 0)
        return LBL.xG(param, tokens[0].ToLower().Equals("true"));
      return LBL.xG(param, false);
    }
  }
  /// <summary>
  /// Adds nothing to LUF.
  /// </summary>
  internal class LFX : LUF
  {
  }
  /// <summary>
  /// Chooses between two strings by the result of LpZ.D on the attribute value and tokens[0].
  /// </summary>
  internal class LFZ : LBc, Ze
  {
    public string fx()
    {
      return "<rsb:info title='[rss:attr | ifmatches(value[, ifmatch][, ifnotmatch])]' desc='Returns true (or ifmatch) if the attribute value matches the first parameter, otherwise false (or ifnotmatch).'><ns prefix=String         name=http://www.script-formatters.example/formatters/string /><input name='value'      desc='The value that will be compared with the attribute value.' required='true' /><input name='ifmatch'    desc='The optional value returned if the attribute value matches the parameter value.' default='true'  /><input name='ifnotmatch' desc='The optional value returned if the attribute value does not match the parameter value.' default='false' /><output desc='The result of the match.'/></rsb:info>";
    }
    public override string sQ(string param, string[] tokens)
    {
      string str1 = "true";
      string str2 = "false";
      if (tokens.Length < 1)
        throw new Lva(LBL.gV((object) this), "You must set at least one parameter.");
      // tokens[1] and tokens[2] replace the default "true" and "false" results only when present.
      if (tokens.Length > 1)
        str1 = tokens[1];
      if (tokens.Length > 2)
        str2 = tokens[2];
      if (!LpZ.D(param, tokens[0]))
        return str2;
      return str1;
    }
  }
  /// <summary>
  /// Joins the attribute's values into one string with a separator between neighbours.
  /// </summary>
  internal class LYe : Ze
  {
    public string fx()
    {
      return (("<rsb:info title='[rss:attr | " + LBL.gV((object) this)) + "([separator])]' desc='Implodes multiple values to a string separated by a separator.'><ns prefix=String         name=http://www.script-formatters.example/formatters/string /><input name='separator' desc='The optional separator.' default=' ' /><output desc='All the values of the attribute concatenated using the separator.'/>.'</rsb:info>");
    }
    public string sQ(string[] param, string[] tokens)
    {
      string str1 = " ";
      string str2 = "";
      // A null value array is rejected, while an empty one gives an empty string.
      if (param == null)
        throw new Lva(LBL.gV((object) this), "The attribute must exist for it to be exploded.");
      if (tokens != null && tokens.Length > 0)
        str1 = tokens[0];
      // The separator goes before every value except the first, so ["a","b","c"] with "-" gives
      // "a-b-c"; a null element adds nothing, since concatenating null appends nothing.
      for (int index = 0; index < param.Length; ++index)
      {
        if (index != 0)
          str2 += str1;
        str2 += param[index];
      }
      return str2;
    }
  }
  /// <summary>
  /// Inserts tokens[1] into the attribute value at the index in tokens[0].
  /// </summary>
  internal class LYL : LBc, Ze
  {
    public string fx()
    {
      return "<rsb:info title='[rss:attr | insert(integer_index, string)]' desc='Inserts the specified string at the specified index.'><ns prefix=String         name=http://www.script-formatters.example/formatters/string /><input name='index' desc='The zero-based index of the position in the original value where the new string should be inserted.' required='true' /><input name='string' desc='The string to insert into the original value.' required='true' /><output desc='The updated string.'/></rsb:info>";
    }
    public override string sQ(string param, string[] tokens)
    {
      if (tokens.Length < 2)
        throw new Lva(LBL.gV((object) this), "Not enough arguments.");
      // The index is read by LBL.w with 0 as the second argument.
      int L = LBL.w(tokens[0], 0);
      // The index is held to the range 0 to param.Length: on "abc", 10 becomes 3 and -2 becomes 0.
      int val1 = System.Math.Max(L, 0);
      int index = System.Math.Min(val1, param.Length);
      string str = tokens[1];
      // tokens[1] is placed between the two Lja.O results, which take the value up to and from the
      // clamped index.
      return Lja.O(param, 0, index) + str + Lja.O(param, index);
    }
  }
  /// <summary>
  /// Returns tokens[0] or "true" when every character of the value is a letter, and tokens[1] or
  /// "false" otherwise.
  /// </summary>
  internal class LYQ : LBc, Ze
  {
    public string fx()
    {
      return (("<rsb:info title='[rss:attr | " + LBL.gV((object) this)) + "([ifalpha][, ifnotalpha])]' desc='Returns true (or ifalpha) if all characters in the attribute value are alphabetic and there is at least one character, false (or ifnotalpha) otherwise.'><ns prefix=String         name=http://www.script-formatters.example/formatters/string /><input name='ifalpha' desc='The optional value returned if the attribute value is alphabetic.' default= 'true' /><input name='ifnotalpha' desc='The optional value returned if the attribute value is not alphabetic.' default= 'false' /><output desc='The string true/false or ifalpha/ifnotalpha as described.'/></rsb:info>");
    }
    public override string sQ(string param, string[] tokens)
    {
      string str1 = tokens != null && tokens.Length > 0 ? tokens[0] : "true";
      string str2 = tokens != null && tokens.Length > 1 ? tokens[1] : "false";
      // Values that LBL.BH accepts give the negative result, so "at least one character" is
      // enforced here.
      if (!LBL.BH(param))
      {
        for (int index = 0; index < param.Length; ++index)
        {
          char c = param[index];
          // char.IsLetter accepts any Unicode letter, so "é" passes, while a digit, space or
          // punctuation returns the negative result at the first such character.
          if (!char.IsLetter(c))
            return str2;
        }
        return str1;
      }
      return str2;
    }
  }
  /// <summary>
  /// Adds nothing to LYQ.
  /// </summary>
  internal class LYO : LYQ
  {
  }
  /// <summary>
  /// Like LYQ, but a character passes when it is a letter or a decimal digit: "ab12" is positive
  /// and "ab-12" is not.
  /// </summary>
  internal class LYv : LBc, Ze
  {
    public string fx()
    {
      return (("<rsb:info title='[rss:attr | " + LBL.gV((object) this)) + "([ifalphanum][, ifnotalphanum]) ]' desc='Returns true (or ifalphanum) if all characters in the attribute value are alphanumeric and there is at least one character, false (or ifnotalphanum) otherwise.'><ns prefix=String         name=http://www.script-formatters.example/formatters/string /><input name='ifalphanum' desc='The optional value returned if the attribute value contains only alphabetic or numeric characters.' default= 'true' /><input name='ifnotalphanum' desc='The optional value returned if the attribute value contains nonalphabetic or nonnumeric characters.' default= 'false' /><output desc='The string true/false or ifalphanum/ifnotalphanum as described.'/></rsb:info>");
    }
    public override string sQ(string param, string[] tokens)
    {
      string str1 = tokens != null && tokens.Length > 0 ? tokens[0] : "true";
      string str2 = tokens != null && tokens.Length > 1 ? tokens[1] : "false";
      if (!LBL.BH(param))
      {
        for (int index = 0; index < param.Length; ++index)
        {
          char c = param[index];
          if (!char.IsLetterOrDigit(c))
            return str2;
        }
        return str1;
      }
      return str2;
    }
  }
  /// <summary>
  /// Adds nothing to LYv.
  /// </summary>
  internal class LYc : LYv
  {
  }
  /// <summary>
  /// Tests whether the numeric attribute value lies in the closed range from tokens[0] to
  /// tokens[1].
  /// </summary>
  internal class LYd : LBc, Ze
  {
    public string fx()
    {
      return "<rsb:info title='[rss:attr | isbetween(integer_lowvalue, integer_highvalue[, ifbetween][, ifnotbetween])]' desc='Returns true (or ifbetween) if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value, false (or ifnotbetween) otherwise.'><ns prefix=Math             name=http://www.script-formatters.example/formatters/math /><input name='lowvalue' desc='The lower bound of the range to check.' required='true' /><input name='highvalue' desc='The higher bound of the range to check.' required='true' /><input name='ifbetween'    desc='The optional value returned if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value.' default='true'  /><input name='ifnotbetween' desc='The optional value returned if the attribute value is less than the first parameter value or greater than the second parameter value.' default='false' /><output desc='The string true/false or ifbetween/ifnotbetween as described.'/></rsb:info>";
    }
    public override string sQ(string param, string[] tokens)
    {
      if (tokens.Length < 2)
        throw new Lva(LBL.gV((object) this), "You must set two parameters.");
      double A1 = LBL.A(param, 0.0);
      double A2 = LBL.A(tokens[0], 0.0);
      double A3 = LBL.A(tokens[1], 0.0);
      string str1 = tokens != null && tokens.Length > 2 ? tokens[2] : "true";
      string str2 = tokens != null && tokens.Length > 3 ? tokens[3] : "false";
      // Both bounds are inclusive, so 5 in [1, 5] is positive; when the low bound exceeds the high
      // one, no value passes.
      if (!(A1 >= A2 && A1 <= A3))
        return str2;
      return str1;
    }
  }
  /// <summary>
  /// Decides whether the attribute path lies inside the path in tokens[0], returning tokens[1] or
  /// "true" when it does and tokens[2] or "false" when it does not.
  /// </summary>
  internal class LYn : LBc, Ze
  {
    public string fx()
    {
      return (("<rsb:info title='[rss:attr | " + LBL.gV((object) this)) + "(path[, ifchild][, ifnotchild])]' desc='Returns true (or ifchild) if the parameter value is a child of the path represented by the attribute value, false (or ifnotchild) otherwise.'><ns prefix='Path'           name='http://www.script-formatters.example/formatters/path' /><input name='path' desc='The path to compare with the path represented by the attribute value.' required='true' /><input name='ifchild'    desc='The optional value returned if the parameter value is a child of the path represented by the attribute value.' default='true'  /><input name='ifnotchild' desc='The optional value returned if the parameter value is not a child of the path represented by the attribute value.' default='false' /><output desc='The string true/false or ifchild/ifnotchild as described.'/></rsb:info>");
    }
    public override string sQ(string param, string[] tokens)
    {
      if (tokens.Length < 1)
        throw new Lva(LBL.gV((object) this), "You must set one parameter.");
      // Both LSt objects are built before the try block, so any exception their construction
      // raises is not caught by the catch below.
      LSt path = new LSt(param);
      LSt lsPath = new LSt(tokens[0]);
      bool flag = false;
      try
      {
        // True when the attribute path begins with the token path at a folder boundary, on the
        // forms p() returns. Any exception from building or comparing the paths counts as not a
        // child.
        string child = path.p();
        // Trailing separators are trimmed, so "C:\a\" and "C:\a" behave alike; a token of only
        // separators trims to empty, and then a path qualifies only when it is empty or begins
        // with a separator.
        string parent = lsPath.p().TrimEnd('\\', '/');
        // The boundary check keeps "C:\ab" from counting as inside "C:\a", and equal paths count
        // as inside; StartsWith(string) compares by the current culture and is case-sensitive.
        flag = child.StartsWith(parent)
          && (child.Length == parent.Length || child[parent.Length] == '\\' || child[parent.Length] == '/');
      }
      catch (Exception)
      {
        flag = false;
      }
      string str1 = tokens != null && tokens.Length > 1 ? tokens[1] : "true";
      string str2 = tokens != null && tokens.Length > 2 ? tokens[2] : "false";
      if (!flag)
        return str2;
      return str1;
    }
  }
  /// <summary>
  /// Returns tokens[0] or "true" when every character is a digit and the value is non-empty, and
  /// tokens[1] or "false" otherwise.
  /// </summary>
  internal class LYS : LBc, Ze
  {
    public string fx()
    {
      return (("<rsb:info title='[rss:attr | " + LBL.gV((object) this)) + "([ifnum][, ifnotnum])]' desc='Returns true (or ifnum) if all characters in the attribute value are digits and there is at least one character, false (or ifnotnum) otherwise.'><ns prefix=String         name=http://www.script-formatters.example/formatters/string /><input name='ifnum' desc='The optional value returned if the attribute value is numeric.' default= 'true' /><input name='ifnotnum' desc='The optional value returned if the attribute value is not numeric.' default= 'false' /><output desc='The string true/false or ifnum/ifnotnum as described.'/></rsb:info>");
    }
    public override string sQ(string param, string[] tokens)
    {
      string str1 = tokens != null && tokens.Length > 0 ? tokens[0] : "true";
      string str2 = tokens != null && tokens.Length > 1 ? tokens[1] : "false";
      if (!LBL.BH(param))
      {
        for (int index = 0; index < param.Length; ++index)
        {
          char c = param[index];
          // char.IsDigit accepts any Unicode decimal digit, but a sign or decimal point fails, so
          // "-1" and "3.5" give the negative result.
          if (!char.IsDigit(c))
            return str2;
        }
        return str1;
      }
      return str2;
    }
  }
  /// <summary>
  /// Adds nothing to LYS.
  /// </summary>
  internal class LYj : LYS
  {
  }
  /// <summary>
  /// Chooses between two strings by whether the attribute value and tokens[0] are numerically
  /// equal.
  /// </summary>
  internal class LYm : LBc, Ze
  {
    public string fx()
    {
      return "<rsb:info title='[rss:attr | isequal(value[, ifequal][, ifnotequal])]' desc='Returns true (or ifequal) if the attribute value is equal to the parameter value, false (or ifnotequal) otherwise.'><ns prefix=Math             name=http://www.script-formatters.example/formatters/math /><input name='value' desc='The numeric value to compare with the attribute value.' required='true' /><input name='ifequal'    desc='The optional value returned if the attribute value is equal to the parameter value.' default='true'  /><input name='ifnotequal' desc='The optional value returned if the attribute value is not equal to the parameter value.' default='false' /><output desc='The string true/false or ifequal/ifnotequal as described.'/></rsb:info>";
    }
    public override string sQ(string param, string[] tokens)
    {
      if (tokens.Length < 1)
        throw new Lva(LBL.gV((object) this), "You must set one parameter.");
      // Both sides are read by LBL.A with 0.0 as the second argument, so equality is exact
      // equality of the resulting doubles.
      double A1 = LBL.A(param, 0.0);
      double A2 = LBL.A(tokens[0], 0.0);
      string str1 = tokens != null && tokens.Length > 1 ? tokens[1] : "true";
      string str2 = tokens != null && tokens.Length > 2 ? tokens[2] : "false";
      if (A1 != A2)
        return str2;
      return str1;
    }
  }
}
