/*
 * Rewrites a passthrough BigQuery SQL text by replacing @name and ? placeholders with literal
 * values from a ParameterSet. It scans the query once with a shared position cursor and writes
 * into an IndentBuilder. Rewrite dispatches on the current character. The Copy methods pass string
 * literals, backquoted identifiers and comments through verbatim, so placeholders inside them are
 * left alone. The Read methods hand each placeholder to BindParameter, which formats the matching
 * value.
 */
using System;
using System.Globalization;

namespace BigQueryConnector {
  internal class PassthroughQueryRewriter {
    private string query;
    /// <summary>
    /// Index of the next unread character; every helper advances it, and AtEnd compares it to
    /// query.Length.
    /// </summary>
    private int position;
    private int nextOrdinal;
    private IndentBuilder output;
    private ParameterSet parameters;
    private bool inlineRawValues;

    public PassthroughQueryRewriter(string query, ParameterSet parameters, bool inlineRawValues) {
      this.query = query;
      position = 0;
      nextOrdinal = 1;
      output = new IndentBuilder();
      this.parameters = parameters;
      this.inlineRawValues = inlineRawValues;
    }

    public string Rewrite() {
      // With no parameters the text is returned untouched, so even unterminated strings or
      // comments raise no error on this path.
      if (parameters == null || parameters.t() == 0) {
        return query;
      }

      while (!AtEnd()) {
        char ch = query[position];
        if (ch == '@') {
          ReadNamedParameter();
        }
        else if (ch == '?') {
          ReadPositionalParameter();
        }
        else if (ch == '`') {
          this.CopyQuotedIdentifier();
        }
        else if (ch == '"') {
          CopyQuotedString('"');
        }
        else if (ch == '\'') {
          CopyQuotedString('\'');
        }
        else if (ch == '/') {
          CopyBlockComment();
        }
        else if (ch == '-') {
          CopyLineComment();
        }
        else if (ch == '#') {
          this.CopyHashComment();
        }
        else {
          position++;
          output.YH(ch);
        }
      }

      return output.ToString();
    }

    /// <summary>
    /// Finds the first parameter that matches either by name or, when ordinal is positive, by its
    /// 1-based place in the set, and writes its literal form. Named placeholders pass -1 so only
    /// the name can match, while ? passes its ordinal as both name and position. Throws if nothing
    /// matches.
    /// </summary>
    private void BindParameter(string name, int ordinal) {
      int index = 1;
      using (Cursor2<NamedParameter> cursor = parameters.O()) {
        while (cursor.MoveNext()) {
          NamedParameter parameter = cursor.Current;
          // index is advanced before the skip, so it counts every parameter, not just matching
          // ones.
          bool matches = StringUtils.BY(name, parameter.L()) || ordinal > 0 && index == ordinal;
          index++;
          if (!matches) {
            continue;
          }

          if (parameter.J() == null) {
            output.YH("null");
            return;
          }

          string value = parameter.D();
          // When inlineRawValues is set, values with y() equal to 16 are written with no quoting
          // or checks.
          if (this.inlineRawValues && parameter.y() == 16) {
            output.YH(value);
            return;
          }

          CacheableResult date;
          switch (parameter.y()) {
            case 3:
            case 8:
            case 10:
            case 11:
            case 12:
            case 14:
            case 15:
              // These y() codes are written bare, so the value must parse as an invariant-culture
              // number or a bool; anything else would land in the SQL unquoted, hence the
              // exception.
              if (!IsPlainLiteral(value)) {
                throw new BigQueryException("BigQuery", string.Concat("Could not bind parameter ", name, " in passthrough query: value is not a valid literal"));
              }

              output.YH(value);
              return;
            case 6:
              // Codes 6, 5 and 17 parse the value with CacheableResult.X(value, "UNIX") and write
              // the formatted result in single quotes; only code 5 uses the fixed pattern
              // yyyy-MM-dd.
              date = CacheableResult.X(value, "UNIX");
              output.YH("'");
              output.YH(date.U("", true));
              output.YH("'");
              return;
            case 5:
              date = CacheableResult.X(value, "UNIX");
              output.YH("'");
              output.YH(date.Rq("yyyy-MM-dd"));
              output.YH("'");
              return;
            case 17:
              date = CacheableResult.X(value, "UNIX");
              output.YH("'");
              output.YH(date.Rq(""));
              output.YH("'");
              return;
            default:
              output.YH("'");
              // Backslashes are doubled before quotes are escaped, so the backslashes added for
              // quotes are not doubled again: O'a\b becomes 'O\'a\\b'.
              output.YH(value.Replace("\\", "\\\\").Replace("'", "\\'"));
              output.YH("'");
              return;
          }
        }
      }

      throw new BigQueryException("BigQuery", string.Concat("Could not bind parameter ", name, " in passthrough query"));
    }

    /// <summary>
    /// Accepts text that parses as a float in invariant culture ("1.5", "-2e3") or as a bool
    /// ("true", case ignored); "1,5" fails because NumberStyles.Float allows no thousands
    /// separator.
    /// </summary>
    private static bool IsPlainLiteral(string value) {
      double number;
      bool flag;
      return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
        || bool.TryParse(value, out flag);
    }

    /// <summary>
    /// Skips the @ and collects the following letters and digits as the name; a lone @ at the end
    /// of the query is copied as is.
    /// </summary>
    private void ReadNamedParameter() {
      position++;
      if (AtEnd()) {
        output.YH('@');
        return;
      }

      char ch = ' ';
      IndentBuilder name = new IndentBuilder();
      while (!AtEnd()) {
        ch = query[position];
        // Underscores end the name, since only char.IsLetterOrDigit characters are collected.
        if (!char.IsLetterOrDigit(ch)) {
          break;
        }

        name.YH(ch);
        position++;
      }

      string parameterName = name.ToString();
      if (StringUtils.bJ(parameterName)) {
        output.YH("@");
        output.YH(ch);
      }
      else {
        BindParameter(parameterName, -1);
      }
    }

    /// <summary>
    /// Each ? takes the next ordinal, so in "a = ? AND b = ?" the first binds parameter 1 and the
    /// second parameter 2.
    /// </summary>
    private void ReadPositionalParameter() {
      position++;
      BindParameter(nextOrdinal.ToString(), nextOrdinal);
      nextOrdinal++;
    }

    /// <summary>
    /// Copies a quoted literal verbatim. If the opening quote is followed by two more, the literal
    /// is triple-quoted and ends only at three quotes; otherwise one quote ends it. An empty '' is
    /// not mistaken for triple quoting, because two further quotes are required. A backslash always
    /// copies the next character, so \' does not close the string. Throws if the query ends first.
    /// </summary>
    private void CopyQuotedString(char quote) {
      position++;
      output.YH(quote);
      string doubled = new string(quote, 2);
      string tripled = new string(quote, 3);
      bool tripleQuoted = false;
      if (TryConsume(doubled)) {
        tripleQuoted = true;
        output.YH(doubled);
      }

      bool escaped = false;
      while (!AtEnd()) {
        if (escaped) {
          escaped = false;
          CopyChar();
        }
        else if (tripleQuoted && TryConsume(tripled)) {
          output.YH(tripled);
          return;
        }
        else if (!tripleQuoted && Consume(quote)) {
          output.YH(quote);
          return;
        }
        else if (Consume('\\')) {
          output.YH("\\");
          escaped = true;
        }
        else {
          CopyChar();
        }
      }

      throw new BigQueryException("BigQuery", "Could not process passthrough query: string was not terminated before query ended");
    }

    /// <summary>
    /// Copies a backquoted identifier up to the next backquote with no escape handling; an
    /// unterminated identifier throws.
    /// </summary>
    private void CopyQuotedIdentifier() {
      position++;
      output.YH('`');
      while (!AtEnd()) {
        if (Consume('`')) {
          output.YH('`');
          return;
        }

        CopyChar();
      }

      throw new BigQueryException("BigQuery", "Could not process passthrough query: quoted identifier was not terminated before query ended");
    }

    /// <summary>
    /// Copies a -- comment up to and including the first \r or \n; reaching the end of the query is
    /// not an error here, unlike block comments. With \r\n only the \r is consumed and Rewrite
    /// copies the \n.
    /// </summary>
    private void CopyLineComment() {
      position++;
      output.YH("-");
      if (!Consume('-')) {
        return;
      }

      output.YH("-");
      while (!AtEnd()) {
        if (Consume('\r')) {
          output.YH('\r');
          return;
        }

        if (Consume('\n')) {
          output.YH('\n');
          return;
        }

        CopyChar();
      }
    }

    /// <summary>
    /// Same handling as CopyLineComment for # comments, which need no second character.
    /// </summary>
    private void CopyHashComment() {
      position++;
      output.YH("#");
      while (!AtEnd()) {
        if (Consume('\r')) {
          output.YH('\r');
          return;
        }

        if (Consume('\n')) {
          output.YH('\n');
          return;
        }

        CopyChar();
      }
    }

    private void CopyBlockComment() {
      position++;
      output.YH('/');
      if (!Consume('*')) {
        return;
      }

      output.YH("*");
      while (!AtEnd()) {
        if (TryConsume("*/")) {
          output.YH("*/");
          return;
        }

        CopyChar();
      }

      throw new BigQueryException("BigQuery", "Could not process passthrough query: block comment was not terminated before end of query");
    }

    private void CopyChar() {
      char ch = query[position];
      output.YH(ch);
      position++;
    }

    private bool AtEnd() {
      return position == query.Length;
    }

    /// <summary>
    /// Advances past one character only if it matches; at the end it returns false without moving.
    /// </summary>
    private bool Consume(char expected) {
      if (AtEnd() || query[position] != expected) {
        return false;
      }

      position++;
      return true;
    }

    /// <summary>
    /// Checks the whole text ahead before moving position, so a partial match such as a * not
    /// followed by / leaves the cursor where it was.
    /// </summary>
    private bool TryConsume(string text) {
      int index = position;
      for (int i = 0; i < text.Length; i++) {
        if (index >= query.Length || text[i] != query[index]) {
          return false;
        }

        index++;
      }

      position = index;
      return true;
    }
  }
}
