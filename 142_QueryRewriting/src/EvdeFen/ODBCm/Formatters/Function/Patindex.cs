using System;
using System.Linq;
using System.Text;
using EvdeFen.ODBCm.Formatters;

namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for PATINDEX: maps a %-delimited pattern to a regex and returns a 1-based match
  /// position, or 0 when nothing matches.
  /// </summary>
  class Patindex : BaseFormatter, IFormatter {
    public string GetAttributes() {
      // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='PATINDEX(pattern, expression)' desc='Returns the starting position of the first occurrence of the pattern in the expression. Returns 0 if the pattern is not found.'>
        <input name='pattern' desc='The character expression that contains the sequence to be found. The wild-card character % can be used only at the start or end of the expression.' req='true'/>
        <input name='expression' desc='The expression, typically a column, to search for the pattern.' req='true'/>
        <output desc='The starting position of the first occurrence of the pattern in the expression.' xs:type='int'/>
      </rsb:info>
      */
      string attr = @"<rsb:info title='PATINDEX(pattern, expression)' desc='Returns the starting position of the first occurrence of the pattern in the expression. Returns 0 if the pattern is not found.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='pattern' desc='The character expression that contains the sequence to be found. The wild-card character % can be used only at the start or end of the expression.' req='true'/><input name='expression' desc='The expression, typically a column, to search for the pattern.' req='true'/><output desc='The starting position of the first occurrence of the pattern in the expression.' xs:type='int'/></rsb:info>";
      return attr;
    }

    /// <summary>
    /// Argument count is never checked, so fewer than two arguments throws
    /// IndexOutOfRangeException.
    /// </summary>
    public override string Run(string[] args) {
      string pattern;
      // A null or empty pattern gives null before any search.
      if (args[0] == null || args[0].Length <= 0) {
        return null;
      } else {
        pattern = args[0];
      }

      bool startsWith = false;
      bool endsWith = false;

      // Check to see if pattern begins or ends with %
      if (pattern.StartsWith("%")) {
        startsWith = true;
      }
      // A single "%" both starts and ends the pattern, and the Substring below then yields an
      // empty pattern that matches at index 0, giving 1.
      if (pattern.EndsWith("%")) {
        endsWith = true;
      }

      // Adjust pattern for regex
      if (startsWith && endsWith) {
        // Starts & Ends with %
        pattern = pattern.Length > 1 ? pattern.Substring(1, pattern.Length - 2) : "";

      } else if (startsWith || endsWith) {
        // A leading % anchors the rest to the end, and a trailing % anchors it to the start, for
        // example "%abc" becomes "abc$".
        if (startsWith) {
          // Starts with %
          pattern = pattern.Substring(1) + "$";
        } else {
          // Ends with %
          pattern = "^" + pattern.Substring(0, pattern.Length - 1);
        }

      } else {
        // No wildcards
        return "0";
      }

      // Replace underscores
      System.Text.StringBuilder patternSB = new System.Text.StringBuilder();
      bool inSet = false;
      for (int i = 0; i < pattern.Length; i++) {
        char c = pattern[i];
        if (inSet) {
          patternSB.Append(c);
          inSet = c != ']';
        } else if (c == '_') {
          // Each underscore becomes ".", exactly one character. The added anchors and "[...]"
          // sets are copied as they are; other characters are escaped so they match literally.
          patternSB.Append(".");
        } else if (c == '[' || (i == 0 && !startsWith) || (i == pattern.Length - 1 && !endsWith)) {
          patternSB.Append(c);
          inSet = c == '[';
        } else {
          patternSB.Append(System.Text.RegularExpressions.Regex.Escape(c.ToString()));
        }
      }
      pattern = patternSB.ToString();

      // Create regex and apply it to the given expression
      System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.Singleline);
      // A null expression makes Regex.Match throw.
      System.Text.RegularExpressions.Match match = regex.Match(args[1]);
      // Compute results
      if (match.Success) {
        // Converts the 0-based regex index to the 1-based position, so a match at the start gives
        // "1".
        return "" + (match.Index + 1);
      } else {
        return "0";
      }
    }
  }
}
