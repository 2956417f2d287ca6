/*
 * Masks secret values in text in one of two ways. The key constructor builds a case-insensitive
 * regular expression for one key and one content format by filling a pattern template and a
 * replacement template for the chosen RuleKind. The marker constructor uses RuleKind.uk, which
 * Mask handles with plain index searches, replacing everything between a start marker and an end
 * marker with six asterisks. BuildCacheKey gives the string under which RedactionRules stores a
 * rule.
 */
using System;
using System.Text.RegularExpressions;

namespace DataProvider
{
  internal sealed class RedactionRule
  {
    private readonly RuleKind kind;
    private string pattern;
    private readonly string replacement;
    private readonly string startMarker;
    private readonly string endMarker;

    public RedactionRule(RuleKind ruleKind, string key)
    {
      kind = ruleKind;
      startMarker = null;
      endMarker = null;
      string patternTemplate = null;
      string replacementTemplate = null;
      switch (kind)
      {
      case RuleKind.jp:
        // Matches a quoted key, a colon and a quoted value up to the next comma or closing brace,
        // so "token": "abc" becomes "token": "******".
        patternTemplate = "\"{1}%K%\"{1}\\s*:{1}\\s*\"{1}.+?\"{1}(?=\\s*[,}])";
        replacementTemplate = "\"%K%\": \"******\"";
        break;
      case RuleKind.xpath:
        // Matches an element named by the key, with any namespace prefix and attributes. $1, $2
        // and $3 put the prefixes and attributes back around the masked text.
        patternTemplate = "<([^>:]+:)?%K%([^>]*)>[^<]+</([^:>]+:)?%K%\\s*>";
        replacementTemplate = "<$1%K%$2>******</$3%K%>";
        break;
      case RuleKind.header:
        // The three alternatives cover key="quoted" before a comma or ampersand, key=value before
        // an ampersand, and the key followed by a colon, space or equals sign up to the end of the
        // line. header, keyvalue and parameter share this pattern and differ only in the
        // replacement.
        patternTemplate = "((%K%=(\"){1})(.+?)(\"){1}(?=[,&])|(%K%=(.+?)(?=[&]))|(%K%*[: =] *(.*(?:(\\r\\n)|(\\r)|(\\n)|$))))";
        // The replacement ends with a line break because the matched text can include one.
        replacementTemplate = "%K%: ******\r\n";
        break;
      case RuleKind.keyvalue:
        patternTemplate = "((%K%=(\"){1})(.+?)(\"){1}(?=[,&])|(%K%=(.+?)(?=[&]))|(%K%*[: =] *(.*(?:(\\r\\n)|(\\r)|(\\n)|$))))";
        replacementTemplate = "%K%:******";
        break;
      case RuleKind.parameter:
        patternTemplate = "((%K%=(\"){1})(.+?)(\"){1}(?=[,&])|(%K%=(.+?)(?=[&]))|(%K%*[: =] *(.*(?:(\\r\\n)|(\\r)|(\\n)|$))))";
        replacementTemplate = "%K% = ******";
        break;
      }

      // Only the pattern receives the key through StringUtil.Ic; the replacement uses the key as
      // given.
      string resolvedPattern = patternTemplate.Replace("%K%", StringUtil.Ic(key));
      pattern = resolvedPattern;
      replacement = replacementTemplate.Replace("%K%", key);
    }

    public RedactionRule(string start, string end)
    {
      kind = RuleKind.uk;
      pattern = null;
      replacement = null;
      startMarker = start;
      endMarker = end;
    }

    public string Mask(string input)
    {
      int searchFrom, startLength, endLength, endIndex, maskedLength, shift;
      string result;
      bool flag = !(kind == RuleKind.uk);
      if (!flag)
      {
        searchFrom = 0;
        startLength = startMarker.Length;
        endLength = endMarker.Length;
        // Example with markers "<p>" and "</p>" on "<p>secret123</p>": the start is at 0 and the
        // end at 12. The nine masked characters become six, so shift is 3, and the search resumes
        // at 12 + 4 - 3 = 13, just past the end marker in the shortened text.
        while (true)
        {
          searchFrom = input.IndexOf(startMarker, searchFrom);
          flag = !(searchFrom == -1);
          if (!flag)
          {
            break;
          }

          endIndex = input.IndexOf(endMarker, searchFrom + startLength);
          flag = !(endIndex == -1);
          if (!flag)
          {
            // Stops at the first start marker that has no end marker after it, leaving that part
            // unmasked.
            break;
          }

          maskedLength = (endIndex - (searchFrom + startLength));
          shift = (maskedLength - 6);
          input = StringSlicer.g(input, 0, searchFrom + startLength) + "******" + StringSlicer.j(input, endIndex);
          searchFrom = endIndex + endLength - shift;
        }
        result = input;
      }
      else 
      {
        result = Regex.Replace(input, pattern, replacement, RegexOptions.IgnoreCase);
      }

      return result;
    }

    public static string BuildCacheKey(RuleKind ruleKind, string key)
    {
      string result;
      switch (ruleKind)
      {
        case RuleKind.jp:
          // The \0 separator keeps the kind prefix apart from the key. RuleKind.uk and any other
          // kind give null.
          result = "json\0" + key;
          break;
        case RuleKind.xpath:
          result = "xml\0" + key;
          break;
        case RuleKind.header:
          result = "header\0" + key;
          break;
        case RuleKind.keyvalue:
          result = "keyvalue\0" + key;
          break;
        case RuleKind.parameter:
          result = "parameter\0" + key;
          break;
        default:
          result = null;
          break;
      }

      return result;
    }
  }
}
