namespace QueryRewriting
{
  using System;
  using System.Collections.Generic;

  /// <summary>A class used to parse SQL text found in the provided string.
  /// </summary>
  internal class SqlTokenizer : IReadCursor
  {
    /// <summary>
    /// Stores the text being parsed.
    /// </summary>
    private string text;

    /// <summary>
    /// The current read position in the text.
    /// </summary>
    private int position;

    /// <summary>
    /// Info associated with the most recent token.
    /// </summary>
    protected internal Token currentToken;

    /// <summary>
    /// Start position for the current token
    /// </summary>
    private int tokenStart;

    /// <summary>
    /// Flag indicating whether or not the most recent token was quoted.
    /// </summary>
    protected internal bool lastWasQuoted;

    /// <summary>
    /// Position where the current statement segment starts.
    /// </summary>
    private int segmentStart;

    /// <summary>
    /// Introducers that may precede a quoted value.
    /// </summary>
    private string[] introducers = new string[]{"_latin1", "_utf8", "N"};

    /// <summary>
    /// Parameter markers.
    /// </summary>
    private string[] parameterMarkers = new string[]{"?", "@"};

    /// <summary>
    /// List of built-in symbols that can be used as operators.
    /// </summary>
    private string operatorChars = "!<=>*,+-%/|&";

    /// <summary>
    /// Escape characters used in quoted identifiers.
    /// </summary>
    private readonly char[] identifierEscapeChars;

    /// <summary>
    /// Escape characters used in quoted literals.
    /// </summary>
    private readonly char[] literalEscapeChars;

    /// <summary>
    /// Buffer to hold a single value and avoid allocations.
    /// </summary>
    private TextBuilder buffer;

    /// <summary>
    /// The provider used to add more parsing options.
    /// </summary>
    private Dialect dialect;

    /// <summary>
    /// Class to keep track of commonly used column names.
    /// </summary>
    private IdentifierNormalizer normalizer;

    /// <summary>
    /// A reference to the InvariantCulture culture information.
    /// </summary>
    private static System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;

    /// <summary>
    /// Creates a new Parser for the input string.
    /// </summary>
    public SqlTokenizer(string text)
    {
      this.text = text;
      position = 0;
      tokenStart = 0;
      this.segmentStart = 0;
      currentToken = Token.Empty;
      identifierEscapeChars = new char[] { '\\' };
      literalEscapeChars = new char[] { '\\' };
      buffer = new TextBuilder();
      normalizer = new IdentifierNormalizer();
    }

    /// <summary>
    /// Creates a new Parser for the input string using the given dialect.
    /// </summary>
    public SqlTokenizer(string text, Dialect dialect)
    {
      this.text = text;
      position = 0;
      tokenStart = 0;
      this.segmentStart = 0;
      currentToken = Token.Empty;
      this.dialect = dialect;
      identifierEscapeChars = dialect.GetEscapeChars();
      literalEscapeChars = dialect.GetLiteralEscapeChars();

      string[] dialectIntroducers = dialect.GetIntroducers();
      if (dialectIntroducers != null && dialectIntroducers.Length > 0)
      {
        this.introducers = dialectIntroducers;
      }

      string[] dialectMarkers = dialect.GetParameterMarkers();
      if (dialectMarkers != null && dialectMarkers.Length > 0)
      {
        parameterMarkers = dialectMarkers;
      }

      string dialectOperators = dialect.GetOperatorChars();
      if (dialectOperators != null && dialectOperators.Length > 0)
      {
        operatorChars = dialectOperators;
      }

      buffer = new TextBuilder();
      normalizer = new IdentifierNormalizer();
    }

    /// <summary>
    /// Returns the current token.
    /// </summary>
    public Token GetCurrentToken()
    {
      return currentToken;
    }

    /// <summary>
    /// Returns the SQL Command text.
    /// </summary>
    public string GetSourceText()
    {
      return this.text;
    }

    /// <summary>
    /// Returns the text of the current statement segment, from the marked
    /// start up to the current position.
    /// </summary>
    public string GetStatementText()
    {
      // The position can pass the end of the text, so the end is pulled back by one before
      // slicing.
      int end = position;
      if (end > this.text.Length)
      {
        end--;
      }

      string statement = StringHelper.Y(this.text, this.segmentStart, end);
      // Surrounding white space and statement separators are removed from the slice.
      return statement.Trim(' ', '\t', '\r', '\n', ';');
    }

    /// <summary>
    /// Marks the current position (after any white space) as the start of
    /// the statement segment.
    /// </summary>
    public void MarkSegmentStart()
    {
      SkipWhiteSpace();
      this.segmentStart = position;
    }

    /// <summary>
    /// Returns the current position.
    /// </summary>
    public int GetCount()
    {
      return position;
    }

    /// <summary>
    /// Returns the starting position of the current token
    /// </summary>
    public int GetTokenStart()
    {
      return tokenStart;
    }

    /// <summary>
    /// Consumes the next token, throwing an exception if it is neither an
    /// identifier nor the end of the input.
    /// </summary>
    public Token ExpectIdentifier()
    {
      Token token = this.ReadNextToken();
      if (!token.IsEndOfInput() && token.Kind != TokenKind.Identifier)
      {
        string message = "Expected identifier but found {0} with value '{1}' instead at position {2}.";
        throw CreateParseException(SqlErrors.H(message, new object[] { token.Kind, token.Text, GetCount() }));
      }

      return token;
    }

    /// <summary>
    /// Consumes the next token, throwing an exception if it is not the
    /// expected keyword (case insensitive).
    /// </summary>
    public void ExpectKeyword(string keyword)
    {
      Token token = this.ReadNextToken();
      if (token.IsEndOfInput())
      {
        string message = "Expected {0} but statement ended prematurely.";
        throw CreateParseException(SqlErrors.H(message, new object[] { keyword }));
      }

      if (!token.MatchesKeyword(keyword))
      {
        string message = "Expected identifier but found {0} with value '{1}' instead at position {2}.";
        throw CreateParseException(SqlErrors.H(message, new object[] { token.Kind, token.Text, GetCount() }));
      }
    }

    /// <summary>
    /// Consumes the next token, throwing an exception if it is not the
    /// expected token (case sensitive).
    /// </summary>
    public void ExpectToken(string expected)
    {
      Token token = this.ReadNextToken();
      if (token.IsEndOfInput())
      {
        string message = "Expected {0} but statement ended prematurely.";
        throw CreateParseException(SqlErrors.H(message, new object[] { expected }));
      }

      if (!token.Matches(expected))
      {
        string message = "Expected token '{0}' but found {1} with value '{2}' instead at position {3}.";
        throw CreateParseException(SqlErrors.H(message, new object[] { expected, token.Kind, token.Text, GetCount() }));
      }
    }

    /// <summary>
    /// Reads the next token and makes it the current token.
    /// </summary>
    public virtual Token ReadNextToken()
    {
      SkipWhiteSpace();
      if (MoveNext())
      {
        // At end of input the current token is reset so callers see the same empty token that is
        // returned.
        currentToken = Token.Empty;
        lastWasQuoted = false;
        return Token.Empty;
      }

      tokenStart = position;
      char current = CurrentChar();
      currentToken = Token.Empty;
      lastWasQuoted = false;

      // Each introducer is tried at the token start; it is consumed only when fully matched and
      // followed directly by a quote, otherwise the position is restored before the next one is
      // tried.
      foreach (string introducer in introducers)
      {
        int start = position;
        int matched = 0;
        do
        {
          if (MoveNext())
          {
            break;
          }

          current = GetChar();
          if (current != introducer[matched])
          {
            break;
          }

          matched++;
        } while (matched < introducer.Length);

        // After a match the current character becomes the quote, so the literal branch reads the
        // quoted value and the introducer text is not part of it.
        if (matched == introducer.Length && !MoveNext() && '\'' == CurrentChar())
        {
          current = CurrentChar();
          break;
        }

        position = start;
      }

      // A question mark is always a placeholder, checked before the dialect's parameter markers.
      if (current == '?')
      {
        GetChar();
        currentToken = Token.Placeholder;
      }
      else if (StringUtil2.UN(parameterMarkers, current.ToString(), true))
      {
        buffer.k(0);
        buffer.Md(current);
        GetChar();
        while (!MoveNext())
        {
          current = GetChar();
          // The parameter name runs until the first character that would also end an unquoted
          // identifier.
          if (IsIdentifierTerminator(current))
          {
            Rewind();
            break;
          }

          buffer.Md(current);
        }

        currentToken = new Token(buffer.ToString(), TokenKind.Parameter);
      }
      else if (IsIdentifierStart(current))
      {
        currentToken = this.ReadIdentifier(buffer);
      }
      else if (IsLiteralStart(current))
      {
        currentToken = ReadLiteral(buffer);
      }
      else if (char.IsDigit(current) || (current == '-' && char.IsDigit(this.PeekChar())) || IsFractionStart(current))
      {
        currentToken = this.ReadNumber();
      }
      else if (current == '/' && this.PeekChar() == '*')
      {
        GetChar();
        GetChar();
        // Comments are skipped: the comment token is replaced by whatever follows it.
        currentToken = this.ReadBlockComment(buffer);
        currentToken = this.ReadNextToken();
      }
      else if ((current == '-' && this.PeekChar() == '-') || (current == '/' && this.PeekChar() == '/'))
      {
        GetChar();
        GetChar();
        currentToken = this.ReadLineComment(buffer);
        currentToken = this.ReadNextToken();
      }
      else if (IsOperatorChar(current))
      {
        currentToken = ReadOperator();
      }
      else if (current == '(')
      {
        GetChar();
        currentToken = Token.OpenParen;
      }
      else if (current == ')')
      {
        GetChar();
        currentToken = Token.CloseParen;
      }
      else if (current == '.')
      {
        GetChar();
        currentToken = Token.Dot;
      }
      else if (current == ';')
      {
        GetChar();
        // A semicolon yields the empty token, the same as end of input, so statement boundaries
        // look like an end to callers.
        currentToken = Token.Empty;
      }
      else if (current == '{')
      {
        GetChar();
        currentToken = Token.OpenBrace;
      }
      else if (current == '}')
      {
        GetChar();
        currentToken = Token.CloseBrace;
      }
      else
      {
        string message = "Unknown token {0} encountered during "
              + "parsing at position {1}";
        throw CreateParseException(SqlErrors.H(message, new object[] { current, position }));
      }

      return currentToken;
    }

    /// <summary>
    /// Checks for a floating point number starting with a period or '-.'.
    /// </summary>
    /// <returns>True if the number format matches.</returns>
    private bool IsFractionStart(char current)
    {
      bool startsWithDot = current == '.' && char.IsDigit(this.PeekChar());
      // Covers forms such as "-.5", which need two characters of lookahead.
      bool startsWithMinusDot = current == '-' && this.PeekChar() == '.' && char.IsDigit(PeekAhead(2));
      return startsWithDot ? true : startsWithMinusDot;
    }

    /// <summary>
    /// Returns the next token in the statement without actually advancing
    /// the parser.
    /// </summary>
    public Token PeekNextToken()
    {
      // Position, token start and current token are all saved and restored, so peeking leaves the
      // reader where it was.
      int savedPosition = position;
      Token savedToken = currentToken;
      int savedStart = tokenStart;

      Token next = this.ReadNextToken();
      position = savedPosition;
      tokenStart = savedStart;
      currentToken = savedToken;
      return next;
    }

    /// <summary>
    /// Retrieves the requested number of tokens as an array without advancing
    /// the current token.
    /// </summary>
    public Token[] PeekTokens(int count)
    {
      int savedPosition = position;
      int savedStart = tokenStart;
      Token savedToken = currentToken;
      Token[] tokens = new Token[count];
      int index = 0;
      while (count-- > 0)
      {
        tokens[index++] = this.ReadNextToken();
      }

      position = savedPosition;
      tokenStart = savedStart;
      currentToken = savedToken;
      return tokens;
    }

    /// <summary>
    /// Returns the SQL text for a value.
    /// </summary>
    /// <returns>The text.</returns>
    public static string FormatLiteral(SqlValue value, ParameterBuilder builder)
    {
      if (value == null)
      {
        return null;
      }

      if (value.c() == ValueKind.Date)
      {
        return "'" + value.c((string)null) + "'";
      }

      if (value.c() == ValueKind.String)
      {
        string content = value.c("");
        TextBuilder result = new TextBuilder("'");
        for (int index = 0; index < content.Length; index++)
        {
          char ch = content[index];
          // Backslashes and single quotes are doubled, so O'Brien becomes 'O''Brien'.
          if (ch == '\\')
          {
            result.Md('\\');
          }
          else if (ch == '\'')
          {
            result.Md('\'');
          }

          result.Md(ch);
        }

        result.Md("'");
        return result.ToString();
      }

      return value.c("");
    }

    /// <summary>
    /// Skips any leading white space.
    /// </summary>
    private void SkipWhiteSpace()
    {
      while (!MoveNext())
      {
        char ch = GetChar();
        // Null characters are skipped like white space.
        if (!char.IsWhiteSpace(ch) && ch != 0)
        {
          Rewind();
          break;
        }
      }
    }

    /// <summary>
    /// Reads an identifier or keyword, quoted or unquoted.
    /// </summary>
    private Token ReadIdentifier(TextBuilder buffer)
    {
      char current = CurrentChar();
      Token token = null;
      if (current == '[')
      {
        token = new Token(this.ReadQuoted(buffer, identifierEscapeChars), true, "[", "]", TokenKind.Identifier);
      }
      else if (current == '"')
      {
        token = new Token(ReadDoubleQuoted(buffer), true, "\"", "\"", TokenKind.Identifier);
      }
      else if (current == '`')
      {
        token = new Token(ReadBacktickQuoted(buffer), true, "`", "`", TokenKind.Identifier);
      }
      else if (current == '*')
      {
        // A lone star is returned as an identifier, as in a column list.
        token = new Token(GetChar().ToString(), TokenKind.Identifier);
      }
      else
      {
        buffer.k(0);
        while (!MoveNext())
        {
          current = GetChar();
          if (char.IsWhiteSpace(current))
          {
            Rewind();
            break;
          }

          if (current == '.')
          {
            Rewind();
            break;
          }

          // A double colon ends the name only after at least one character, so a leading "::" is
          // kept in the identifier.
          if (IsIdentifierTerminator(current) || (current == ':' && CurrentChar() == ':' && buffer.D() > 0))
          {
            Rewind();
            break;
          }

          buffer.Md(current);
        }

        if (buffer.D() <= 0)
        {
          token = Token.Empty;
        }

        string name = normalizer.I(buffer);
        // The keyword check uses the upper-cased name, while the token keeps the original casing.
        token = new Token(name, GetKeywordKind(name.ToUpperInvariant()));
      }

      return token;
    }

    /// <summary>
    /// Reads a literal value, quoted or up to the next white space.
    /// </summary>
    private Token ReadLiteral(TextBuilder buffer)
    {
      char current = CurrentChar();
      Token token;
      if (current == '\'')
      {
        token = new Token(this.ReadQuoted(buffer, literalEscapeChars), true, "'", "'", TokenKind.Literal);
      }
      else if (current == '"')
      {
        token = new Token(this.ReadQuoted(buffer, literalEscapeChars), true, "\"", "\"", TokenKind.Literal);
      }
      else
      {
        buffer.k(0);
        while (!MoveNext())
        {
          current = GetChar();
          if (char.IsWhiteSpace(current))
          {
            // White space ends the literal and is consumed rather than rewound.
            break;
          }

          if (IsLiteralTerminator(current))
          {
            Rewind();
            break;
          }

          buffer.Md(current);
        }

        token = buffer.D() > 0 ? new Token(buffer.ToString(), TokenKind.Literal) : Token.Empty;
      }

      return token;
    }

    /// <summary>
    /// Reads a numeric constant.
    /// </summary>
    public virtual Token ReadNumber()
    {
      Token token = Token.Empty;
      buffer.k(0);
      bool canHaveExponent = true;
      bool hasExponent = false;
      char current = CurrentChar();
      bool isHex = false;
      // Hex is recognized only for a leading "0x" with a lowercase x.
      if (current == '0' && this.HasCharAfterCurrent() && 'x' == this.PeekChar())
      {
        isHex = true;
      }

      while (!MoveNext())
      {
        current = GetChar();
        // An E or e counts as an exponent only while every earlier character was a digit or
        // period.
        if (buffer.D() > 0 && canHaveExponent && (current == 'E' || current == 'e'))
        {
          hasExponent = true;
        }

        if (!char.IsDigit(current) && current != '.' && buffer.D() > 0)
        {
          canHaveExponent = false;
        }

        bool isSign = hasExponent && (current == '+' || current == '-');
        bool accept = false;
        // These characters always end the number so expressions like "1,2" or "(3)" split
        // correctly.
        if (current != ',' && current != ')' && current != '=' && current != ';')
        {
          if (buffer.D() <= 0 || current == '.' || char.IsLetterOrDigit(current) || isSign)
          {
            // After the "0x" prefix only hex digits are accepted.
            if (!isHex || buffer.D() < 2 || "0123456789ABCDEFabcdef".IndexOf(current) != -1)
            {
              // Letters are accepted only in hex numbers or after an exponent marker, so "12abc"
              // stops at "12".
              accept = isHex || hasExponent || !char.IsLetter(current);
            }
          }
        }

        if (!accept)
        {
          Rewind();
          break;
        }

        if (char.IsWhiteSpace(current))
        {
          break;
        }

        buffer.Md(current);
      }

      if (buffer.D() > 0)
      {
        string number = buffer.ToString();
        double value = 0.0d;
        try
        {
          // A "0x" value with no valid hex digits after the prefix becomes a literal instead of a
          // number.
          if (number.StartsWith("0x"))
          {
            if (IsHexString(StringHelper.N(number, 2)))
            {
              token = new Token(buffer.ToString(), TokenKind.Number);
            }
            else
            {
              token = new Token(buffer.ToString(), TokenKind.Literal);
            }
          }
          else
          {
            value = StringUtil2.S(number, 0.0d, invariantCulture);
            // Numbers starting with a period are re-formatted, so ".5" becomes "0.5" and "-.5"
            // becomes "-0.5"; a zero value keeps its text.
            if ((number.StartsWith("-.") || number.StartsWith(".")) && value != 0.0d)
            {
              string formatted = value.ToString((string)null, invariantCulture.NumberFormat);
              token = new Token(formatted, TokenKind.Number);
            }
            else
            {
              token = new Token(number, TokenKind.Number);
            }
          }
        }
        catch (System.Exception)
        {
          // Any conversion failure falls back to a literal holding the raw text.
          token = new Token(buffer.ToString(), TokenKind.Literal);
        }
      }

      return token;
    }

    /// <summary>
    /// Reads a C style block comment from the input.
    /// </summary>
    private Token ReadBlockComment(TextBuilder buffer)
    {
      Token token = Token.Empty;
      buffer.k(0);
      while (!MoveNext())
      {
        char current = GetChar();
        // An unterminated block comment runs to the end of input without an error.
        if (current == '*' && CurrentChar() == '/')
        {
          GetChar();
          break;
        }

        buffer.Md(current);
      }

      if (buffer.D() > 0)
      {
        token = new Token(buffer.ToString(), TokenKind.Comment);
      }

      return token;
    }

    /// <summary>
    /// Reads a line comment from the input.
    /// </summary>
    private Token ReadLineComment(TextBuilder buffer)
    {
      Token token = Token.Empty;
      buffer.k(0);
      while (!MoveNext())
      {
        char current = GetChar();
        // CR LF is consumed as one line break; a lone CR or LF also ends the comment.
        if (current == '\r' && !MoveNext() && CurrentChar() == '\n')
        {
          GetChar();
          break;
        }

        if (current == '\n' || current == '\r')
        {
          break;
        }

        buffer.Md(current);
      }

      if (buffer.D() > 0)
      {
        token = new Token(buffer.ToString(), TokenKind.Comment);
      }

      return token;
    }

    /// <summary>
    /// Reads an operator.
    /// </summary>
    private Token ReadOperator()
    {
      if (dialect != null)
      {
        // The dialect gets first chance to read an operator; an empty token means it declined.
        Token dialectToken = dialect.GetCollation(this);
        if (!dialectToken.Equals(Token.Empty))
        {
          return dialectToken;
        }
      }

      if (MoveNext())
      {
        return Token.Empty;
      }

      char current = GetChar();
      char next;
      if (current == '!')
      {
        if (MoveNext())
        {
          return Token.Bang;
        }

        next = GetChar();
        if (next == '=')
        {
          return Token.NotEqual;
        }

        Rewind();
        return Token.Bang;
      }

      if (current == '<')
      {
        if (MoveNext())
        {
          return Token.LessThan;
        }

        next = GetChar();
        if (next == '>')
        {
          return Token.NotEqualAlt;
        }

        if (next == '=')
        {
          // Reads a third character to tell "<=>" from "<="; this throws at end of input when "<="
          // ends the text.
          char third = GetChar();
          if (third == '>')
          {
            return Token.NullSafeEqual;
          }

          Rewind();
          return Token.LessOrEqual;
        }

        Rewind();
        return Token.LessThan;
      }

      if (current == '>')
      {
        if (MoveNext())
        {
          return Token.GreaterThan;
        }

        next = GetChar();
        if (next == '=')
        {
          return Token.GreaterOrEqual;
        }

        Rewind();
        return Token.GreaterThan;
      }

      if (current == '=')
      {
        if (MoveNext())
        {
          return Token.Equal;
        }

        next = GetChar();
        if (next == '=')
        {
          return Token.DoubleEqual;
        }

        Rewind();
        return Token.Equal;
      }

      if (current == '|')
      {
        if (MoveNext())
        {
          return Token.Pipe;
        }

        next = GetChar();
        if (next == '|')
        {
          return Token.Concat;
        }

        Rewind();
        return Token.Pipe;
      }

      if (current == '+')
      {
        return Token.Plus;
      }

      if (current == '-')
      {
        return Token.Minus;
      }

      if (current == '*')
      {
        return Token.Star;
      }

      if (current == '/')
      {
        return Token.Slash;
      }

      if (current == '%')
      {
        return Token.Percent;
      }

      // Any other operator character becomes a one-character operator token.
      return new Token(current.ToString(), TokenKind.Operator);
    }

    /// <summary>
    /// Reads a double quoted string.
    /// </summary>
    private string ReadDoubleQuoted(TextBuilder buffer)
    {
      GetChar();
      lastWasQuoted = true;
      return this.ReadUntilQuote('"', identifierEscapeChars, buffer);
    }

    /// <summary>
    /// Reads a backtick quoted string.
    /// </summary>
    private string ReadBacktickQuoted(TextBuilder buffer)
    {
      GetChar();
      lastWasQuoted = true;
      return this.ReadUntilQuote('`', identifierEscapeChars, buffer);
    }

    /// <summary>
    /// Reads a quote surrounded string.
    /// </summary>
    private string ReadQuoted(TextBuilder buffer, char[] escapeChars)
    {
      char open = GetChar();
      // Square brackets close with "]"; quotes close with the same character.
      char close = ']';
      if (open == '"' || open == '\'')
      {
        close = open;
      }

      lastWasQuoted = true;
      return this.ReadUntilQuote(close, escapeChars, buffer);
    }

    /// <summary>
    /// Reads up to the closing quote character.
    /// </summary>
    private string ReadUntilQuote(char quote, char[] escapeChars, TextBuilder buffer)
    {
      // Start points at the opening quote, used only in the error message.
      int start = position - 1;
      bool closed = false;
      bool escaped = false;
      bool doubled = false;
      buffer.k(0);
      while (!MoveNext())
      {
        char current = GetChar();
        if (escaped)
        {
          buffer.Md(current);
          escaped = false;
        }
        else if (current == quote)
        {
          // Two quotes in a row yield one quote character: the first is stored, the second is
          // skipped by the doubled flag.
          if (!MoveNext() && (CurrentChar() == quote || doubled))
          {
            if (!doubled)
            {
              buffer.Md(current);
            }

            doubled = !doubled;
            continue;
          }

          closed = true;
          break;
        }
        else if (StringUtil2.uE(escapeChars, current))
        {
          escaped = true;
        }
        else
        {
          buffer.Md(current);
        }
      }

      // Reaching the end without a closing quote is an error.
      if (!closed)
      {
        string message = "Could not find expected closing quote character {0} matching "
                        + "the one found at position {1}";
        throw CreateParseException(SqlErrors.H(message, new object[] { quote, start }));
      }

      return normalizer.I(buffer);
    }

    /// <summary>
    /// Return the character at the current position.
    /// </summary>
    private char CurrentChar()
    {
      // Callers must check MoveNext first; this indexes the text directly.
      return this.text[position];
    }

    /// <summary>
    /// Returns true if the character ends an unquoted literal.
    /// </summary>
    private bool IsLiteralTerminator(char ch)
    {
      if (char.IsLetterOrDigit(ch))
      {
        return false;
      }

      if (IsLiteralStart(ch))
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Returns true if the character ends an unquoted identifier.
    /// </summary>
    private bool IsIdentifierTerminator(char ch)
    {
      if (char.IsLetterOrDigit(ch))
      {
        return false;
      }

      return "$@:#_".IndexOf(ch) < 0;
    }

    /// <summary>
    /// Returns true if the character is the first character of an
    /// identifier.
    /// </summary>
    private bool IsIdentifierStart(char ch)
    {
      if (char.IsLetter(ch))
      {
        return true;
      }

      if (ch == '"')
      {
        return true;
      }

      return "#$@:_[*`".IndexOf(ch) >= 0;
    }

    /// <summary>
    /// Returns true if the character is the first character of a literal.
    /// </summary>
    private bool IsLiteralStart(char ch)
    {
      if (char.IsLetter(ch))
      {
        return true;
      }

      if (ch == '#')
      {
        return true;
      }

      return ch == '\'' || ch == '"';
    }

    /// <summary>
    /// Checks the operator list.
    /// </summary>
    private bool IsOperatorChar(char ch)
    {
      return operatorChars.IndexOf(ch) >= 0;
    }

    /// <summary>
    /// Returns true when the end of the input has been reached.
    /// </summary>
    public bool MoveNext()
    {
      return position >= this.text.Length;
    }

    /// <summary>
    /// Returns the character after the current one without moving the read
    /// pointer.
    /// </summary>
    private char PeekChar()
    {
      // This throws when no next character exists, so callers check bounds or the current
      // character first.
      GetChar();
      char next = CurrentChar();
      Rewind();
      return next;
    }

    /// <summary>
    /// Checks whether another character follows the current one.
    /// </summary>
    /// <returns>True if there is a character after the current one.</returns>
    private bool HasCharAfterCurrent()
    {
      GetChar();
      bool hasMore = !MoveNext();
      Rewind();
      return hasMore;
    }

    /// <summary>
    /// Returns the character the given number of positions after the current
    /// one without moving the read pointer.
    /// </summary>
    /// <param name="count">The number of characters to look ahead.</param>
    /// <returns>The character.</returns>
    private char PeekAhead(int count)
    {
      char result = '\0';

      for (int index = 0; index < count; index++)
      {
        GetChar();
        result = CurrentChar();
      }

      // Moves back by the count, undoing every read made in the loop.
      position -= count;
      return result;
    }

    /// <summary>
    /// Returns the current character and moves to the next.
    /// </summary>
    public char GetChar()
    {
      if (MoveNext())
      {
        throw CreateParseException(SqlErrors.H("End of input text was reached.", new object[0]));
      }

      // Reads the character and then advances, so Rewind steps back exactly one.
      return this.text[position++];
    }

    /// <summary>
    /// Decrement the pointer one character to allow reparsing.
    /// </summary>
    protected internal void Rewind()
    {
      position--;
    }

    /// <summary>
    /// Restores the saved position of the input buffer.
    /// </summary>
    public void Skip(int newPosition)
    {
      position = newPosition;
    }

    /// <summary>
    /// Throws a Malformed SQL exception with the message given to the
    /// method and the statement contained in this parser.
    /// </summary>
    /// <param name="message">A string containing details of the error
    ///                                                 that occured.</param>
    public System.Exception CreateParseException(string message)
    {
      string format = "Malformed SQL Statement: {0}\r\nStatement:{1}";
      // This throws rather than returns, so the callers' throw statements are never reached.
      throw SqlErrors.S(format, new object[] { message, this.text });
    }

    /// <summary>
    /// Determines if a word is a keyword.
    /// </summary>
    /// <param name="word">The upper case word to examine.</param>
    /// <returns>The given word's kind.</returns>
    private static TokenKind GetKeywordKind(string word)
    {
      TokenKind kind;
      // The first letter selects a short keyword list; words not in any list are identifiers.
      switch (word[0])
      {
      case '@':
        kind = TokenKind.Parameter;
        break;
      case 'A':
        kind = word.Equals("ASC") ? TokenKind.Keyword : TokenKind.Identifier;
        break;
      case 'C':
        if (word.Equals("CROSS") || word.Equals("COLLATE") || word.Equals("CURRENT_DATE")
            || word.Equals("CURRENT_TIMESTAMP") || word.Equals("CURRENT_TIME"))
        {
          kind = TokenKind.Keyword;
        }
        else
        {
          kind = TokenKind.Identifier;
        }
        break;
      case 'D':
        kind = (word.Equals("DISTINCT") || word.Equals("DESC")) ? TokenKind.Keyword : TokenKind.Identifier;
        break;
      case 'E':
        kind = ("EXCEPT".Equals(word) || "EXISTS".Equals(word)) ? TokenKind.Keyword : TokenKind.Identifier;
        break;
      case 'F':
        if ("FROM".Equals(word))
        {
          kind = TokenKind.Keyword;
        }
        else if ("FALSE".Equals(word))
        {
          kind = TokenKind.Boolean;
        }
        else
        {
          kind = TokenKind.Identifier;
        }
        break;
      case 'G':
        kind = "GROUP".Equals(word) ? TokenKind.Keyword : TokenKind.Identifier;
        break;
      case 'H':
        kind = "HAVING".Equals(word) ? TokenKind.Keyword : TokenKind.Identifier;
        break;
      case 'I':
        if ("INNER".Equals(word) || "INTERSECT".Equals(word) || "IS".Equals(word)
            || "INTO".Equals(word) || "INTERVAL".Equals(word))
        {
          kind = TokenKind.Keyword;
        }
        else
        {
          kind = TokenKind.Identifier;
        }
        break;
      case 'J':
        kind = "JOIN".Equals(word) ? TokenKind.Keyword : TokenKind.Identifier;
        break;
      case 'L':
        if ("LIMIT".Equals(word) || "LIKE".Equals(word) || "LOCALTIME".Equals(word)
            || "LOCALTIMESTAMP".Equals(word))
        {
          kind = TokenKind.Keyword;
        }
        else
        {
          kind = TokenKind.Identifier;
        }
        break;
      case 'M':
        kind = "MINUS".Equals(word) ? TokenKind.Keyword : TokenKind.Identifier;
        break;
      case 'N':
        if ("NOT".Equals(word) || "NATURAL".Equals(word))
        {
          kind = TokenKind.Keyword;
        }
        else if ("NULL".Equals(word))
        {
          kind = TokenKind.Null;
        }
        else
        {
          kind = TokenKind.Identifier;
        }
        break;
      case 'O':
        if ("ON".Equals(word) || "OFFSET".Equals(word) || "ORDER".Equals(word))
        {
          kind = TokenKind.Keyword;
        }
        else
        {
          kind = TokenKind.Identifier;
        }
        break;
      case 'S':
        kind = ("SELECT".Equals(word) || "SET".Equals(word)) ? TokenKind.Keyword : TokenKind.Identifier;
        break;
      case 'P':
        kind = ("PIVOT".Equals(word) || "PERCENT".Equals(word)) ? TokenKind.Keyword : TokenKind.Identifier;
        break;
      case 'T':
        if ("TRUE".Equals(word))
        {
          kind = TokenKind.Boolean;
        }
        else if ("TABLESAMPLE".Equals(word))
        {
          kind = TokenKind.Keyword;
        }
        else
        {
          kind = TokenKind.Identifier;
        }
        break;
      case 'U':
        if ("UNION".Equals(word) || "USING".Equals(word) || "UNPIVOT".Equals(word))
        {
          kind = TokenKind.Keyword;
        }
        else
        {
          kind = TokenKind.Identifier;
        }
        break;
      case 'W':
        kind = "WHERE".Equals(word) ? TokenKind.Keyword : TokenKind.Identifier;
        break;
      default:
        kind = TokenKind.Identifier;
        break;
      }

      return kind;
    }

    /// <summary>
    /// Checks the given string to determine if it contains only hex digits.
    /// </summary>
    /// <returns>True if all the characters in the string are valid
    /// hex digits.</returns>
    private bool IsHexString(string value)
    {
      // An empty value is not treated as hex.
      if (StringUtil2.CZ(value))
      {
        return false;
      }

      foreach (char ch in value.ToCharArray())
      {
        if (!StringUtil2.vI(ch))
        {
          return false;
        }
      }

      return true;
    }
  }
}
