/*
 * Splits a SQL statement string into tokens on demand, using one cursor (position) over the text
 * that every reader advances with ReadChar and steps back with Backtrack. ReadToken skips
 * whitespace, tries the charset prefixes, then picks a reader by the current character: parameter,
 * identifier, literal, number, comment, operator or punctuation. Comments are consumed and the
 * following token is returned in their place. PeekToken and PeekTokens call ReadToken and then
 * restore position, tokenStart and CurrentToken, which gives a parser lookahead; the Expect
 * methods wrap ReadToken and report mismatches through CreateException. An optional
 * ITokenizerOptions can replace the escape characters, charset prefixes, parameter marks and
 * operator characters, and gets first try at reading operators.
 */
using System;
using System.Globalization;

namespace QueryRewriting {
  /// <summary>
  /// Each instance holds a cursor into one source string, and every read moves it, so an instance
  /// serves one sequential pass over its statement.
  /// </summary>
  internal class SqlTokenizer : TokenizerBase {
    private string text;
    /// <summary>
    /// Index of the next character to read; it equals text.Length once all input is consumed.
    /// </summary>
    private int position;
    protected internal SqlToken CurrentToken;
    /// <summary>
    /// Index where the latest token began, after any skipped whitespace; ReadToken sets it, and the
    /// peek methods restore it.
    /// </summary>
    private int tokenStart;
    /// <summary>
    /// Set by the quoted readers and cleared at the start of each ReadToken, so it describes only
    /// the most recent token.
    /// </summary>
    protected internal bool LastWasQuoted;
    /// <summary>
    /// Start of the raw text span that GetTrimmedSegment returns; MarkSegmentStart sets it.
    /// </summary>
    private int segmentStart;
    /// <summary>
    /// Characters treated as escapes inside quoted identifiers; the default is a backslash, and the
    /// options constructor takes whatever the options return.
    /// </summary>
    private readonly char[] identifierEscapes;
    private readonly char[] literalEscapes;
    /// <summary>
    /// Scratch builder shared by all readers. Each reader turns its contents into a string before
    /// building the token, because the next read reuses it.
    /// </summary>
    private TextBuilder buffer;
    private ITokenizerOptions options;
    private TextCache cache;

    private static string[] operators = new string[]{
      "+",
      "-",
      "*",
      "/",
      ">",
      "<",
      "==",
      ">=",
      "<=",
      "!=",
    };

    /// <summary>
    /// Prefixes that are consumed only when a single quote follows them, so N'abc' reads as the
    /// literal abc and the prefix is dropped.
    /// </summary>
    private string[] charsetPrefixes = new string[]{
      "_latin1",
      "_utf8",
      "N",
    };

    /// <summary>
    /// Invariant culture, so number text is handled with '.' as the decimal separator whatever the
    /// machine's locale.
    /// </summary>
    private static CultureInfo culture = CultureInfo.InvariantCulture;
    private string[] parameterPrefixes = new string[]{
      "?",
      "@"
    };

    /// <summary>
    /// Characters that send ReadToken to ReadOperator. It includes ',', which comes out of
    /// ReadOperator's fallback as a one-character Operator token.
    /// </summary>
    private string operatorChars = "!<=>*,+-%/|&";
    /// <summary>
    /// Without options, ReadOperator skips the options hook and the defaults declared above stay in
    /// force.
    /// </summary>
    public SqlTokenizer(string sourceText) {
      this.text = sourceText;
      this.position = 0;
      this.tokenStart = 0;
      this.segmentStart = 0;
      this.CurrentToken = SqlToken.h;
      this.identifierEscapes = new char[] {
        '\\'
      };
      this.literalEscapes = new char[] {
        '\\'
      };
      this.buffer = new TextBuilder();
      this.cache = new TextCache();
    }
    /// <summary>
    /// The prefix lists and operator characters from the options replace the defaults only when
    /// non-null and non-empty. The escape arrays are taken exactly as the options return them.
    /// </summary>
    public SqlTokenizer(string sourceText, ITokenizerOptions tokenizerOptions) {
      this.text = sourceText;
      this.position = 0;
      this.tokenStart = 0;
      this.segmentStart = 0;
      this.CurrentToken = SqlToken.h;
      this.options = tokenizerOptions;
      this.identifierEscapes = tokenizerOptions.RU();
      this.literalEscapes = tokenizerOptions.Rp();
      string[] prefixes = tokenizerOptions.N();
      if (prefixes != null && prefixes.Length > 0) {
        this.charsetPrefixes = prefixes;
      }
      string[] parameterMarks = tokenizerOptions.B();
      if (parameterMarks != null && parameterMarks.Length > 0) {
        this.parameterPrefixes = parameterMarks;
      }
      string operatorText = tokenizerOptions.v();
      if (operatorText != null && operatorText.Length > 0) {
        this.operatorChars = operatorText;
      }
      this.buffer = new TextBuilder();
      this.cache = new TextCache();
    }
    
    public SqlToken GetCurrentToken() {
      return this.CurrentToken;
    }

    public string GetSourceText() {
      return text;
    }

    /// <summary>
    /// Takes the slice StringSlice.s gives for segmentStart and the current position, then strips
    /// spaces, tabs, CR, LF and semicolons from both ends. Call MarkSegmentStart first and read
    /// tokens to the end of the span before calling this.
    /// </summary>
    public string GetTrimmedSegment() {
      int end = position;
      if (end > text.Length) {
        end--;
      }
      string segment = StringSlice.s(this.text, this.segmentStart, end);
      segment = segment.Trim(new char[] {' ','\t','\r','\n', ';'});
      string result = segment;
      return result;
    }

    /// <summary>
    /// Whitespace is skipped first, so the segment starts at the first character of the next token.
    /// </summary>
    public void MarkSegmentStart() {
      SkipWhitespace();
      this.segmentStart = position;
    }

    public int GetPosition() {
      return this.position;
    }

    public int GetTokenStart() {
      return this.tokenStart;
    }

    /// <summary>
    /// Accepts a token when N() is true or its kind is Identifier; otherwise it raises an error
    /// that reports the position after the token was consumed.
    /// </summary>
    public SqlToken ExpectIdentifier() {
      SqlToken token = ReadToken();
      if (token.N() || token.E == TokenKind.Identifier) {
        return token;
      }
      throw CreateException(
        ErrorFactory2.j("Expected identifier but found {0} with value '{1}' instead at position {2}.", new object[] {token.E, token.K, GetPosition()})
      );
    }

    /// <summary>
    /// The token is consumed even when it does not match, so a failed expectation leaves the cursor
    /// past it.
    /// </summary>
    public void ExpectKeyword(string keyword) {
      SqlToken token = ReadToken();
      if (token.N()) {
        throw CreateException(
          ErrorFactory2.j("Expected {0} but statement ended prematurely.", new object[] {keyword})
        );
      }
      // Whether the token counts as the keyword is decided by token.v.
      if (!token.v(keyword)) {
        throw CreateException(
          ErrorFactory2.j("Expected identifier but found {0} with value '{1}' instead at position {2}.", new object[] {token.E, token.K, GetPosition()})
        );
      }
    }

    /// <summary>
    /// Same order of checks as ExpectKeyword, with token.x deciding the match against the symbol
    /// text.
    /// </summary>
    public void ExpectSymbol(string symbol) {
      SqlToken token = ReadToken();
      if (token.N()) {
        throw CreateException(
          ErrorFactory2.j("Expected {0} but statement ended prematurely.", new object[] {symbol})
        );
      }
      if (!token.x(symbol)) {
        throw CreateException(
          ErrorFactory2.j("Expected token '{0}' but found {1} with value '{2}' instead at position {3}.", new object[] {symbol,token.E,token.K,GetPosition()})
        );
      }
    }

    /// <summary>
    /// The order of the branches below matters: earlier tests claim characters that later ones
    /// would also accept.
    /// </summary>
    public virtual SqlToken ReadToken() {
      SkipWhitespace();
      char ch;
      // At the end of input tokenStart keeps its old value; only CurrentToken and LastWasQuoted
      // are reset.
      if (IsAtEnd()) {
        this.CurrentToken = SqlToken.h;
        this.LastWasQuoted = false;
        return SqlToken.h;
      }
      this.tokenStart = this.position;
      ch = PeekChar();
      this.CurrentToken = SqlToken.h;
      this.LastWasQuoted = false;
      // Each prefix attempt reads forward and restores position if the prefix does not match or no
      // quote follows it. When nothing matches, ch holds the last character an attempt read; with
      // the default list, whose last entry is one character long, that is the character at
      // position.
      foreach (string prefix in this.charsetPrefixes) {
        int start = this.position;
        int matched = 0;
        do {
          ch = ReadChar();
          if (ch != prefix[matched]) {
            break;
          }
        } while (++matched < prefix.Length);
        // On a match the cursor stays past the prefix and ch becomes the quote, so the literal
        // branch reads the quoted text without the prefix.
        if (matched == prefix.Length && !IsAtEnd() && '\'' == PeekChar()) {
          ch = PeekChar();
          break;
        }
        position = start;
      }

      // A lone '?' is handled here, before parameterPrefixes is consulted, and consumes only that
      // one character.
      if (ch == '?') {
        this.ReadChar();
        this.CurrentToken = SqlToken.clm;
      } else if (StringUtil.aH(this.parameterPrefixes, string.Concat(ch), true)) {
        this.buffer.C(0);
        this.buffer.ZT(ch);
        this.ReadChar();
        while (!this.IsAtEnd()) {
          ch = this.ReadChar();
          if (this.IsIdentifierTerminator(ch)) {
            this.Backtrack();
            break;
          }
          this.buffer.ZT(ch);
        }
        this.CurrentToken = new SqlToken(this.buffer.ToString(), TokenKind.Parameter);
      } else if (this.IsIdentifierStart(ch)) {
        this.CurrentToken = ReadIdentifier(this.buffer);
      } else if (this.IsLiteralStart(ch)) {
        this.CurrentToken = ReadLiteral(this.buffer);
      } else if (char.IsDigit(ch) || (ch == '-' && char.IsDigit(this.PeekNextChar())) || IsNumberStart(ch)) {
        this.CurrentToken = ReadNumber();
      } else if (ch == '/' && this.PeekNextChar() == '*') {
        this.ReadChar();
        this.ReadChar();
        this.CurrentToken = ReadBlockComment(buffer);
        this.CurrentToken = ReadToken();
      } else if ((ch == '-' && this.PeekNextChar() == '-') || (ch == '/' && this.PeekNextChar() == '/')) {
        this.ReadChar();
        this.ReadChar();
        this.CurrentToken = ReadLineComment(this.buffer);
        this.CurrentToken = ReadToken();
      } else if (IsOperatorChar(ch)) {
        this.CurrentToken = ReadOperator();
      } else if (ch == '(') {
        this.ReadChar();
        this.CurrentToken = SqlToken.t;
      } else if (ch == ')') {
        this.ReadChar();
        this.CurrentToken = SqlToken.m;
      } else if (ch == '.') {
        this.ReadChar();
        this.CurrentToken = SqlToken.O;
      } else if (ch == ';') {
        this.ReadChar();
        this.CurrentToken = SqlToken.h;
      } else if (ch == '{') {
        this.ReadChar();
        this.CurrentToken = SqlToken.P;
      } else if (ch == '}') {
        this.ReadChar();
        this.CurrentToken = SqlToken.J;
      } else {
        // Any character no branch accepts (for example ']' or a backslash) raises an error;
        // position is still that character's index because it was not consumed.
        throw CreateException(
          ErrorFactory2.j("Unknown token {0} encountered during parsing at position {1}", new object[] {ch,position})
        );
      }
      return this.CurrentToken;
    }
    
    /// <summary>
    /// Covers the forms ".5" and "-.5"; PeekCharAt(2) looks two characters ahead.
    /// </summary>
    private bool IsNumberStart(char ch) {
      bool dotDigit = (ch == '.') && char.IsDigit(this.PeekNextChar());
      bool minusDotDigit = (ch == '-') && (this.PeekNextChar() == '.') && char.IsDigit(this.PeekCharAt(2));
      bool result = dotDigit ? true : minusDotDigit;
      return result;
    }

    /// <summary>
    /// LastWasQuoted and the buffer are not restored, so after a peek they reflect the peeked
    /// token.
    /// </summary>
    public SqlToken PeekToken() {
      int savedPosition = position;
      SqlToken savedToken = CurrentToken;
      int savedStart = this.tokenStart;
      SqlToken next = ReadToken();
      position = savedPosition;
      this.tokenStart = savedStart;
      CurrentToken = savedToken;
      SqlToken result = next;
      return result;
    }
    
    /// <summary>
    /// Loops exactly count times. A count of 0 gives an empty array, and a negative count makes the
    /// array allocation throw OverflowException. Peeking past the end fills the remaining slots
    /// with whatever ReadToken returns at the end of input.
    /// </summary>
    public SqlToken[] PeekTokens(int count) {
      int savedPosition = position;
      int savedStart = this.tokenStart;
      SqlToken savedToken = CurrentToken;
      SqlToken[] tokens = new SqlToken[count];
      for (int index = 0; count-- > 0; ) {
        tokens[index++] = this.ReadToken();
      }
      position = savedPosition;
      this.tokenStart = savedStart;
      CurrentToken = savedToken;
      SqlToken[] result = tokens;
      return result;
    }

    /// <summary>
    /// Turns a LiteralValue back into SQL text: Date values are wrapped in single quotes, String
    /// values are quoted with escapes, other kinds are returned as W("") gives them, and a null
    /// value gives null.
    /// </summary>
    public static string FormatLiteral(LiteralValue value, ConnectionScope scope) {
      if (value != null) {
        if (value.r() == LiteralKind.Date) {
          return "'" + value.W((ConnectionScope) null) + "'";
        } else if (value.r() == LiteralKind.String) {
          string raw = value.W("");
          TextBuilder quoted = new TextBuilder("'");
          for (int index = 0; index < raw.Length; index++) {
            char ch = raw[index];
            // Each backslash and single quote is written twice, so it's becomes 'it''s' and a\b
            // becomes 'a\\b'.
            if (ch == '\\') {
              quoted.ZT('\\');
            } else if (ch == '\'') {
              quoted.ZT('\'');
            }
            quoted.ZT(ch);
          }
          quoted.ZT("'");
          return quoted.ToString();
        }
        else {
          return value.W("");
        }
      } else {
        return null;
      }
    }

    /// <summary>
    /// Also skips NUL characters. It stops with position on the first other character, or at the
    /// end of the text.
    /// </summary>
    private void SkipWhitespace() {
      while (!IsAtEnd()) {
        char ch = ReadChar();
        if (!char.IsWhiteSpace(ch) && ch != 0) {
          Backtrack();
          break;
        }
      }
    }

    /// <summary>
    /// Bracket, double-quote and backtick forms produce tokens marked with their quote pair. A bare
    /// word is read up to whitespace, '.', or a terminator, so "t.col" yields t, then '.', then
    /// col.
    /// </summary>
    private SqlToken ReadIdentifier(TextBuilder target) {
      char ch = PeekChar();
      SqlToken token = null;
      if (ch == '[') {
        token = new SqlToken(this.ReadBracketQuoted(target, this.identifierEscapes), true, "[", "]", TokenKind.Identifier);
      } else if (ch == '"') {
        token = new SqlToken(this.ReadDoubleQuoted(target), true, "\"", "\"", TokenKind.Identifier);
      } else if (ch == '`') {
        token = new SqlToken(this.ReadBacktickQuoted(target), true, "`", "`", TokenKind.Identifier);
      } else if (ch == '*') {
        token = new SqlToken(string.Concat(this.ReadChar()), TokenKind.Identifier);
      } else {
        target.C(0);
        for (; !IsAtEnd(); ) {
          ch = ReadChar();
          if (char.IsWhiteSpace(ch)) {
            Backtrack();
            break;
          }
          if (ch == '.') {
            Backtrack();
            break;
          }
          if (IsIdentifierTerminator(ch) || (ch == ':' && PeekChar() == ':' && target.Y() > 0)) {
            Backtrack();
            break;
          }
          target.ZT(ch);
        }
        // The kind is chosen from the upper-cased name while the token keeps the text as written,
        // so "select" becomes a Keyword token with the value select.
        string name = cache.Lookup(target);
        token = new SqlToken(name, GetKeywordKind(name.ToUpperInvariant()));
      }
      SqlToken result = token;
      return result;
    }

    /// <summary>
    /// Only the single-quote form is reachable from ReadToken, because the identifier test claims
    /// the other starting characters first.
    /// </summary>
    private SqlToken ReadLiteral(TextBuilder target) {
      char ch = PeekChar();
      SqlToken token;
      if (ch == '\'') {
        // escapeOnlyBeforeQuote is false here, so any escape character escapes the character after
        // it, wherever it appears.
        string singleQuoted = ReadQuoted(target, this.literalEscapes, false);
        token = new SqlToken(singleQuoted, true, "'", "'", TokenKind.StringLiteral);
      }
      else if (ch == '"') {
        string doubleQuoted = ReadQuoted(target,this.literalEscapes,false);
        token = new SqlToken(doubleQuoted,true,"\"","\"",TokenKind.StringLiteral);
      }
      else {
        // The bare form stops at whitespace, which it consumes, or at a literal terminator, which
        // it leaves unread.
        target.C(0);
        for (;!IsAtEnd();){
          ch = this.ReadChar();
          if (char.IsWhiteSpace(ch)) {
            break;
          }
          if (this.IsLiteralTerminator(ch)) {
            this.Backtrack();
            break;
          }
          target.ZT(ch);
        }
        if (target.Y() > 0) {
          token = new SqlToken(target.ToString(), TokenKind.StringLiteral);
        }
        else {
          token = SqlToken.h;
        }
      }
      return token;
    }

    /// <summary>
    /// Reads digits and '.', plus an exponent once one has started, and stops before ',', ')', '=',
    /// ';' or other punctuation. For example, "12.5e-3," yields the Number 12.5e-3 and leaves the
    /// comma.
    /// </summary>
    public virtual SqlToken ReadNumber() {
      SqlToken result = SqlToken.h;
      buffer.C(0);
      bool digitsOnly = true;
      bool hasExponent = false;
      char ch = PeekChar();
      int decimalMode = 0;
      int hexMode = 1;
      int mode = decimalMode;
      // "0x" switches to hex mode, where any character outside 0-9, A-F and a-f ends the number
      // once "0x" has been read.
      if (ch == '0' && this.HasNextChar() && 'x' == this.PeekNextChar()) {
        mode = hexMode;
      }
      for (; !IsAtEnd(); ) {
        ch = ReadChar();
        // An 'E' or 'e' counts as an exponent only while everything gathered so far is digits or
        // '.'; once it is seen, a following '+' or '-' is kept as part of the number.
        if (buffer.Y() > 0 && digitsOnly && (ch == 'E' || ch == 'e')) {
          hasExponent = true;
        }
        if (!(char.IsDigit(ch) || ch == '.') && buffer.Y() > 0) {
          digitsOnly = false;
        }
        bool exponentSign = hasExponent && (ch == '+' || ch == '-');
        // In decimal mode a letter that is not an exponent ends the number, so "5abc" yields the
        // number 5 followed by the identifier abc.
        if (ch == ',' || ch == ')' || ch == '=' || ch == ';' || (buffer.Y() > 0 && ch != '.' && !char.IsLetterOrDigit(ch) && !exponentSign) || (mode == hexMode && buffer.Y() >= 2 && "0123456789ABCDEFabcdef".IndexOf(ch) == -1) || (mode == decimalMode && !hasExponent && char.IsLetter(ch))) {
          Backtrack();
          break;
        }
        if (char.IsWhiteSpace(ch)) {
          break;
        }
        buffer.ZT(ch);
      }
      if (buffer.Y() > 0) {
        string numberText = buffer.ToString();
        double numberValue = 0;
        try {
          // Hex text becomes a Number only when IsHexDigits accepts everything after "0x";
          // otherwise, as with "0x" alone, it becomes a StringLiteral.
          if (numberText.StartsWith("0x")) {
            if (this.IsHexDigits(numberText, 2)) {
              result = new SqlToken(buffer.ToString(), TokenKind.Number);
            }
            else {
              result = new SqlToken(buffer.ToString(),TokenKind.StringLiteral);
            }
          }
          else {
            numberValue = StringUtil.W(numberText, 0D, culture);
            // For text starting with '.' or '-.', a non-zero value from StringUtil.W replaces the
            // text with that double formatted in the invariant culture; a zero value keeps the
            // text as written.
            if ((numberText.StartsWith("-.") || numberText.StartsWith(".")) && numberValue != 0) {
              IFormatProvider format = culture.NumberFormat;
              string formatted = ((IFormattable) numberValue).ToString(null, format);
              result = new SqlToken(formatted, TokenKind.Number);
            }
            else {
              result = new SqlToken(numberText,TokenKind.Number);
            }
          }
        }
        catch (Exception) {
          // Any exception while building the number falls back to a StringLiteral token holding
          // the gathered text.
          result = new SqlToken(buffer.ToString(), TokenKind.StringLiteral);
        }
      }
      SqlToken token = result;
      return token;
    }

    private SqlToken ReadBlockComment(TextBuilder target) {
      SqlToken token = SqlToken.h;
      target.C(0);
      for (; !IsAtEnd(); ) {
        char ch = ReadChar();
        if (ch == '*' && PeekChar() == '/') {
          this.ReadChar();
          break;
        }
        target.ZT(ch);
      }
      if (target.Y() > 0) {
        token = new SqlToken(target.ToString(),TokenKind.Comment);
      }
      SqlToken result = token;
      return result;
    }

    /// <summary>
    /// Stops at "\r\n", "\n" or "\r" and consumes the line break, so the next token starts on the
    /// following line.
    /// </summary>
    private SqlToken ReadLineComment(TextBuilder target) {
      SqlToken token = SqlToken.h; 
      target.C(0);
      for (; !IsAtEnd(); ) {
        char ch = ReadChar();
        if (ch == '\r' && !IsAtEnd() && PeekChar() == '\n') {
          this.ReadChar();
          break;
        }
        if (ch == '\n' || ch == '\r') {
          break;
        }
        target.ZT(ch);
      }
      if (target.Y() > 0) {
        token = new SqlToken(target.ToString(), TokenKind.Comment);
      }
      SqlToken result = token;
      return result;
    }

    /// <summary>
    /// When options are present, they get the first chance to read the operator, and any result
    /// that does not equal SqlToken.h is returned unchanged. Otherwise the longest known form wins:
    /// "!=", "&lt;&gt;", "&lt;=&gt;", "&lt;=", "&gt;=", "==" and "||" beat their one-character
    /// prefixes.
    /// </summary>
    private SqlToken ReadOperator() {
      SqlToken token;
      if (this.options != null) {
        token = this.options.Ia(this);
        if (!token.Equals(SqlToken.h)) {
          return token;
        }
      }
      if (IsAtEnd()) {
        token = SqlToken.h;
      }
      else {
        char ch = ReadChar();
        if (ch == '!') {
          if (IsAtEnd()) {
            token = SqlToken.clr;
          }
          else {
            char next = ReadChar();
            if (next == '=') {
              token = SqlToken.r;
            }
            else {
              Backtrack();
              token = SqlToken.clr;
            }
          }
        }
        else if (ch == '<') {
          if (IsAtEnd()) {
            token = SqlToken.s;
          }
          else {
            char next = ReadChar();
            if (next == '>') {
              token = SqlToken.l;
            }
            else if (next == '=') {
              // After "<=", one more character is read. A '>' gives the three-character form <=>;
              // anything else is backed off, leaving "<=".
              char third = ReadChar();
              if (third == '>') {
                token = SqlToken.d;
              }
              else {
                Backtrack();
                token = SqlToken.n;
              }
            }
            else {
              Backtrack();
              token = SqlToken.s;
            }
          }
        }
        else if (ch == '>') {
          if (IsAtEnd()) {
            token = SqlToken.a;
          }
          else {
            char next = ReadChar();
            if (next == '=') {
              token = SqlToken.V;
            }
            else {
              Backtrack();
              token = SqlToken.a;
            }
          }
        }
        else if (ch == '=') {
          if (IsAtEnd()) {
            token = SqlToken.G;
          }
          else {
            char next = ReadChar();
            if (next == '=') {
              token = SqlToken.clo;
            }
            else {
              Backtrack();
              token = SqlToken.G;
            }
          }
        }
        else if (ch == '|') {
          if (IsAtEnd()) {
            token = SqlToken.q;
          }
          else {
            char next = ReadChar();
            if (next == '|') {
              token = SqlToken.w;
            }
            else {
              Backtrack();
              token = SqlToken.q;
            }
          }
        }
        else if (ch == '+') {
          token = SqlToken.clq;
        }
        else if (ch == '-') {
          token = SqlToken.u;
        }
        else if (ch == '*') {
          token = SqlToken.F;
        }
        else if (ch == '/') {
          token = SqlToken.i;
        }
        else if (ch == '%') {
          token = SqlToken.Y;
        }
        else {
          // Any other operator character, such as ',' or '&', becomes an Operator token holding
          // just that character.
          token = new SqlToken(string.Concat(ch),TokenKind.Operator);
        }
      }
      SqlToken result = token;
      return result;
    }

    /// <summary>
    /// Consumes the opening quote and then uses the three-argument ReadUntilQuote, so escapes apply
    /// only when they come right before a quote.
    /// </summary>
    private string ReadDoubleQuoted(TextBuilder target) {
      ReadChar();
      char quote = '"';
      LastWasQuoted = true;
      string result = this.ReadUntilQuote(quote, this.identifierEscapes, target);
      return result;
    }
 
    private string ReadBacktickQuoted(TextBuilder target) {
      ReadChar();
      char quote = '`';
      LastWasQuoted = true;
      string result = this.ReadUntilQuote(quote, this.identifierEscapes, target);
      return result;
    }

    /// <summary>
    /// Brackets go through ReadQuoted, which pairs '[' with ']' because it falls back to ']' for
    /// any opening character other than a quote.
    /// </summary>
    private string ReadBracketQuoted(TextBuilder target, char[] escapes) {
      string result = ReadQuoted(target, escapes, true);
      return result;
    }
    
    /// <summary>
    /// The opening character is consumed here. Only '"' and '\'' close with themselves; every other
    /// opening character closes with ']'.
    /// </summary>
    private string ReadQuoted(TextBuilder target, char[] escapes, bool escapeOnlyBeforeQuote) {
      char opening = ReadChar();
      char closing = ']';
      if (opening == '"' || opening == '\'') {
        closing = opening;
      }
      LastWasQuoted = true;
      string result = this.ReadUntilQuote(closing, escapes, target, escapeOnlyBeforeQuote);
      return result;
    }

    private string ReadUntilQuote(char quote, char[] escapes, TextBuilder target) {
      string result = this.ReadUntilQuote(quote, escapes, target, true);
      return result;
    }

    /// <summary>
    /// Collects the quoted content after the opening character and stops at an unpaired closing
    /// character, which is consumed. A doubled closing character stands for one literal copy, so
    /// [a]]b] gives a]b and 'it''s' gives it's.
    /// </summary>
    private string ReadUntilQuote(char quote, char[] escapes, TextBuilder target, bool escapeOnlyBeforeQuote) {
      // Index of the opening character, reported if no closing character is found.
      int openingPosition = position - 1;
      bool closed = false;
      bool escaped = false;
      target.C(0);
      for (; !IsAtEnd(); ) {
        char ch = ReadChar();
        if (escaped) {
          target.ZT(ch);
          escaped = false;
        }
        else if (ch == quote) {
          if (!IsAtEnd() && PeekChar() == quote) {
            escaped = true;
            continue;
          }
          else {
            closed = true;
            break;
          }
        }
        else if (StringUtil.nl(escapes, ch)) {
          // With escapeOnlyBeforeQuote, a character accepted by StringUtil.nl escapes only a
          // following closing character and is otherwise kept. With a backslash as such a
          // character, [a\b] keeps a\b and [a\]b] gives a]b.
          if (escapeOnlyBeforeQuote) {
            if (!IsAtEnd() && PeekChar() == quote) {
              escaped = true;
              continue;
            }
            else {
              target.ZT(ch);
              continue;
            }
          }
          else {
            // Without that restriction, such a character always escapes the next one and is itself
            // dropped, so with a backslash 'a\nb' gives anb.
            escaped = true;
            continue;
          }
        }
        else {
          target.ZT(ch);
        }
      }
      // Reaching the end of the input without a closing character raises an error naming the quote
      // and where it opened.
      if (!closed) {
        throw CreateException(
          ErrorFactory2.j("Could not find expected closing quote character {0} matching the one found at position {1}", new object[] {quote, openingPosition})
        );
      }
      string result = cache.Lookup(target);
      return result;
    }

    /// <summary>
    /// Does not consume the character. Callers check IsAtEnd first, because at the end the indexer
    /// throws IndexOutOfRangeException.
    /// </summary>
    private char PeekChar() {
      char ch = this.text[this.position];
      return ch;
    }

    /// <summary>
    /// Letters, digits and literal-start characters ('#', quotes) continue a bare literal; anything
    /// else ends it.
    /// </summary>
    private bool IsLiteralTerminator(char ch) {
      bool result;
      if (char.IsLetterOrDigit(ch)) {
        result = false;
      }
      else if (this.IsLiteralStart(ch)) {
        result = false;
      }
      else {
        result = true;
      }
      return result;
    }

    /// <summary>
    /// Letters, digits and $ @ : # _ continue an identifier or parameter name; every other
    /// character ends it.
    /// </summary>
    private bool IsIdentifierTerminator(char ch) {
      bool result;
      if (char.IsLetterOrDigit(ch)) {
        result = false;
      }
      else {
        result = "$@:#_".IndexOf(ch) < 0;
      }
      return result;
    }
    
    /// <summary>
    /// Letters, '"' and the characters # $ @ : _ [ * ` start an identifier.
    /// </summary>
    private bool IsIdentifierStart(char ch) {
      bool result;
      if (char.IsLetter(ch)) {
        result = true;
      }
      else if (ch == '"') {
        result = true;
      } else {
        result = "#$@:_[*`".IndexOf(ch) >= 0;
      }
      return result;
    }

    private bool IsLiteralStart(char ch) {
      bool result;
      if (char.IsLetter(ch)) {
        result = true;
      }
      else if (ch == '#') {
        result = true;
      }
      else {
        result = (ch == '\'') || (ch == '"');
      }
      return result;
    }

    private bool IsOperatorChar(char ch) {
      bool result = operatorChars.IndexOf(ch) >= 0;
      return result;
    }

    public bool IsAtEnd() {
      bool atEnd = (this.position >= this.text.Length);
      return atEnd;
    }

    /// <summary>
    /// Returns the character after the current one without moving the cursor. It needs at least two
    /// characters remaining; otherwise ReadChar or PeekChar throws.
    /// </summary>
    private char PeekNextChar() {
      ReadChar();
      char ch = PeekChar();
      this.Backtrack();
      char result = ch;
      return result;
    }

    /// <summary>
    /// True when at least two characters remain from position; the cursor ends where it started.
    /// </summary>
    private bool HasNextChar() {
      ReadChar();
      bool result;
      if (IsAtEnd()) {
        Backtrack();
        result = false;
      }
      else {
        Backtrack();
        result = true;
      }
      return result;
    }

    /// <summary>
    /// Returns the character offset places ahead and restores position by subtracting offset. An
    /// offset of 0 returns '\0', and offset + 1 characters must remain.
    /// </summary>
    private char PeekCharAt(int offset) {
      char ch = '\0';
      for (int index = 0; index < offset; index++) {
        ReadChar();
        ch = PeekChar();
      }
      this.position -= offset;
      char result = ch;
      return result;
    }
    
    /// <summary>
    /// Consumes one character; at the end of input it raises an error through CreateException
    /// instead of returning.
    /// </summary>
    public char ReadChar() {
      char ch;
      if (IsAtEnd()) {
        throw CreateException(ErrorFactory2.j("End of input text was reached.", new object[0]));
      }
      else {
        ch = this.text[this.position++];
      }
      return ch;
    }

    /// <summary>
    /// Moves back one character with no lower bound, so call it only after a ReadChar.
    /// </summary>
    protected internal void Backtrack() {
      this.position--;
    }

    /// <summary>
    /// Sets the cursor without validation and leaves tokenStart, CurrentToken and segmentStart
    /// unchanged.
    /// </summary>
    public void SetPosition(int newPosition) {
      position = newPosition;
    }
    
    /// <summary>
    /// Adds the whole statement text to the message. The result of ErrorFactory2.L is thrown right
    /// here, so the throw written at call sites never receives a returned value.
    /// </summary>
    public Exception CreateException(string message) {
      string format = "Malformed SQL Statement: {0}\r\nStatement:{1}";
      object[] args = new object[2];
      args[0] = message;
      args[1] = this.text;
      throw ErrorFactory2.L(format, args);
    }

    /// <summary>
    /// Classifies an upper-cased word by its first character and then an exact match. TRUE and
    /// FALSE are Boolean, NULL is Null, the listed words are Keyword, and everything else,
    /// including AND, OR, AS and BY, is Identifier. The word must be non-empty, because word[0] is
    /// read.
    /// </summary>
    private static TokenKind GetKeywordKind(string word) {
      TokenKind kind;
      switch (word[0]) {
        // A word beginning with '@' becomes a Parameter here; this only happens when '@' was not
        // caught earlier by parameterPrefixes.
        case '@':
          kind = TokenKind.Parameter;
          break;
        case 'A':
          if (word.Equals("ASC")) {
            kind = TokenKind.Keyword;
          } else {
            kind = TokenKind.Identifier;
          }
          break;
        case 'C':
          if (word.Equals("CROSS")) {
            kind = TokenKind.Keyword;
          }
          else if (word.Equals("COLLATE")) {
            kind = TokenKind.Keyword;
          }
          else if (word.Equals("CURRENT_DATE")) {
            kind = TokenKind.Keyword;
          }
          else if (word.Equals("CURRENT_TIMESTAMP")) {
            kind = TokenKind.Keyword;
          }
          else if (word.Equals("CURRENT_TIME")) {
            kind = TokenKind.Keyword;
          }
          else {
            kind = TokenKind.Identifier;
          }
          break;
        case 'D':
          if (word.Equals("DISTINCT")) {
            kind = TokenKind.Keyword;
          }
          else if (word.Equals("DESC")) {
            kind = TokenKind.Keyword;
          }
          else {
            kind = TokenKind.Identifier;
          }
          break;
        case 'E':
          if("EXCEPT".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else if("EXISTS".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else {
            kind = TokenKind.Identifier;
          }
          break;
        case 'F':
          if ("FROM".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else if ("FALSE".Equals(word)) {
            kind = TokenKind.Boolean;
          }
          else {
            kind = TokenKind.Identifier;
          }
          break;
        case 'G':
          if ("GROUP".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else {
            kind = TokenKind.Identifier;
          }
          break;
        case 'H':
          if ("HAVING".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else {
            kind = TokenKind.Identifier;
          }
          break;
        case 'I':
          if ("INNER".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else if ("INTERSECT".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else if ("IS".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else if ("INTO".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else if ("INTERVAL".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else {
            kind = TokenKind.Identifier;
          }
          break;
        case 'J':
          if ("JOIN".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else {
            kind = TokenKind.Identifier;
          }
          break;
        case 'L':
          if ("LIMIT".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else if ("LIKE".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else if ("LOCALTIME".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else if ("LOCALTIMESTAMP".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else {
            kind = TokenKind.Identifier;
          }
          break;
        case 'M':
          if ("MINUS".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else {
            kind = TokenKind.Identifier;
          }
          break;
        case 'N':
          if ("NOT".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else if ("NATURAL".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else if ("NULL".Equals(word)) {
            kind = TokenKind.Null;
          }
          else {
            kind = TokenKind.Identifier;
          }
          break;
        case 'O':
          if ("ON".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else if ("OFFSET".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else if ("ORDER".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else {
            kind = TokenKind.Identifier;
          }
          break;
        case 'S':
          if ("SELECT".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else if ("SET".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else {
            kind = TokenKind.Identifier;
          }
          break;
        case 'P':
          if ("PIVOT".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else if ("PERCENT".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else {
            kind = TokenKind.Identifier;
          }
          break;
        case 'T':
          if ("TRUE".Equals(word)) {
            kind = TokenKind.Boolean;
          }
          else if ("TABLESAMPLE".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else {
            kind = TokenKind.Identifier;
          }
          break;
        case 'U':
          if ("UNION".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else if ("USING".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else if ("UNPIVOT".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else {
            kind = TokenKind.Identifier;
          }
          break;
        case 'W':
          if ("WHERE".Equals(word)) {
            kind = TokenKind.Keyword;
          }
          else {
            kind = TokenKind.Identifier;
          }
          break;
        default:
          kind = TokenKind.Identifier;
          break;
      }
      return kind;
    }

    /// <summary>
    /// Returns false when StringUtil.uu(value) holds or when startIndex is at or past the end, as
    /// for "0x" with startIndex 2. Otherwise every character from startIndex must give something
    /// other than -1 from StringUtil.uD.
    /// </summary>
    private bool IsHexDigits(string value, int startIndex) {
      if (StringUtil.uu(value)) {
        return false;
      }
      else {
        int length = value.Length;
        if (startIndex >= length){
          return false;
        }
        else {
          for (int index = startIndex; index < length; index ++) {
            if (StringUtil.uD(value[index]) == -1){
              return false;
            }
          }
          return true;
        }
      }
    }
  }
}
