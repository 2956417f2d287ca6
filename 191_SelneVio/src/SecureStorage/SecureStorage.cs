using System;
using System.Globalization;

namespace SecureStorage
{
	internal class SqlTokenizer
	{
		/// <summary>
		/// Creates a new instance containing the text to tokenize.
		/// </summary>
		/// <param name="text"></param>
		public SqlTokenizer(string text)
		{
			_text = text;
			tokenStart = 0;
			tokenStart2 = 0;
			nextTokenType = Token.Empty;
		}

		/// <summary>
		/// Read the next token in the expression and return its text.
		/// </summary>
		/// <returns></returns>
		public string NextValue()
		{
			string result = this.ReadToken().Text;

			return result;
		}

		/// <summary>
		/// Get the token that was read last, don't move the index.
		/// </summary>
		/// <returns></returns>
		public Token CurrentToken()
		{
			Token result = nextTokenType;

			return result;
		}

		/// <summary>
		/// Get the currently buffered text.
		/// </summary>
		/// <returns></returns>
		public string GetInput()
		{
			string result = _text;

			return result;
		}

		/// <summary>
		/// Set the cursor at the beginning of what would be the next token
		/// and remember that position.
		/// </summary>
		public void MarkPosition()
		{
			this.SkipWhiteSpace();
			this.tokenStart2 = this.tokenStart;
		}

		/// <summary>
		/// Get the current position in the text.
		/// </summary>
		/// <returns></returns>
		public int GetPosition()
		{
			int result = tokenStart;

			return result;
		}

		/// <summary>
		/// Get the next token and expect it to be an identifier or the end of
		/// the statement.  Otherwise throw an exception.
		/// </summary>
		/// <returns></returns>
		public Token ReadIdentifier()
		{
			Token token = this.ReadToken();
			Token result;

			if (token.IsEmpty() || token.Kind == TokenKind.Identifier)
			{
				result = token;
			}
			else
			{
				throw this.CreateError(ErrorFactory.Format(
						"Expected identifier but found {0} with value {1} instead.",
						new object[] { token.Kind, token.Text }));
			}

			return result;
		}

		/// <summary>
		/// Get the next token and check that caseinsensitively it matches
		/// the expected string.
		/// </summary>
		/// <param name="value"></param>
		public void ExpectKeyword(string value)
		{
			Token token = this.ReadToken();

			if (token.IsEmpty())
			{
				throw this.CreateError(
						ErrorFactory.Format("Expected {0} but statement ended prematurely.", new object[] { value }));
			}

			if (!token.IsKeyword(value))
			{
				throw this.CreateError(
						ErrorFactory.Format("Expected identifier but found {0} with value {1} instead.",
							new object[] { token.Kind, token.Text }));
			}
		}

		/// <summary>
		/// Get the next token and check that it exactly matches the expected
		/// string.
		/// </summary>
		/// <param name="value"></param>
		public void ExpectToken(string value)
		{
			Token token = this.ReadToken();

			if (token.IsEmpty())
			{
				throw this.CreateError(
						ErrorFactory.Format("Expected {0} but statement ended prematurely.", new object[] { value }));
			}

			if (!token.Equals(value))
			{
				throw this.CreateError(ErrorFactory.Format(
						"Expected token {0} but found {1} with value {2} instead.",
						new object[] { value, token.Kind, token.Text }));
			}
		}

		/// <summary>
		/// This method will examine the next token chars and infer what kind of
		/// token it is. If the text contains an unknown token then an exception
		/// will get thrown.
		/// </summary>
		/// <returns>The next token.</returns>
		public Token ReadToken()
		{
			this.SkipWhiteSpace();

			if (this.IsAtEnd())
			{
				this.nextTokenType = Token.Empty;
				this.isQuoted = false;

				return Token.Empty;
			}

			char c = this.PeekChar();
			this.nextTokenType = Token.Empty;
			this.isQuoted = false;

			// N'xyz' is read as the constant 'xyz'
			if (c == 'N')
			{
				// A leading N is consumed only to test for N'...'; when no quote follows,
				// Backtrack returns to the N so it is read as an identifier start, e.g. "NAME"
				// stays one identifier.
				this.ConsumeChar();
				char c2 = this.IsAtEnd() ? '\0' : this.PeekChar();

				if (c2 == '\'')
				{
					// The cursor now sits on the quote, so TokenizeConstant sees the quote and
					// drops the N prefix from the value.
					c = c2;
				}
				else {
					this.Backtrack();
				}
			}

			if (c == '?')
			{
				this.ConsumeChar();
				this.nextTokenType = Token.Placeholder;
			}
			else if (IsIdentifierStart(c))
			{
				this.nextTokenType = this.TokenizeIdentifier();
			}
			else if (this.IsQuoteIdentifierStart(c))
			{
				this.nextTokenType = this.TokenizeConstant();
			}
			else if (char.IsDigit(c) || c == '-')
			{
				this.nextTokenType = this.TokenizeNumber();
			}
			else if (this.IsOperatorChar(c))
			{
				this.nextTokenType = this.TokenizeOperator();
			}
			else if (c == ';')
			{
				// A semicolon ends the statement and yields Empty, so callers treat it exactly
				// like end of input.
				this.ConsumeChar();
				this.nextTokenType = Token.Empty;
			}
			else if (c == '/' && this.PeekChar2() == '*')
			{
				c = this.ConsumeChar();
				c = this.ConsumeChar();
				this.nextTokenType = TokenizeComment();
			}
			else if (c == '{')
			{
				this.ConsumeChar();
				this.nextTokenType = Token.OpenBrace;
			}
			else if (c == '}')
			{
				this.ConsumeChar();
				this.nextTokenType = Token.CloseBrace;
			}
			else
			{
				throw CreateError(ErrorFactory.Format(
						"Unknown token {0} encountered during parsing at position {1}",
						new object[] { c, this.tokenStart }));
			}

			return nextTokenType;
		}

		/// <summary>
		/// Get the next token without moving the index.
		/// </summary>
		/// <returns></returns>
		public Token PeekToken()
		{
			// PeekToken restores both the position and the last token, so CurrentToken is
			// unchanged after a peek; isQuoted is not restored.
			int position = this.tokenStart;
			Token lastToken = this.nextTokenType;
			Token result = this.ReadToken();
			this.tokenStart = position;
			this.nextTokenType = lastToken;

			return result;
		}

		/// <summary>
		/// Static method that will rectreate a query string from a token.
		/// </summary>
		/// <param name="token"></param>
		/// <param name="pd"></param>
		/// <returns></returns>
		internal static string FormatToken(Token token, IdentifierQuoter pd)
		{
			string value;
			TokenKind tokenType = token.Kind;

			switch (tokenType)
			{
				case TokenKind.Identifier:
					value = FormatValue(token.Text, pd);
					break;
				case TokenKind.ParenExpression:
				case TokenKind.NumericConstant:
				case TokenKind.BooleanConstant:
				case TokenKind.ParameterPromise:
					value = token.Text;
					break;
				// Every other kind, including Constant and Comment, is written as a single-quoted
				// literal: a backslash is doubled and a quote is doubled, e.g. O'Br\n becomes
				// 'O''Br\\n'.
				default:
					string str = token.Text;
					SqlTextBuilder sb = new SqlTextBuilder("'");

					for (int i = 0; i < str.Length; i++)
					{
						char c = str[i];

						if (c == '\\')
						{
							sb.Append('\\');
						}
						else if (c == '\'')
						{
							sb.Append('\'');
						}

						sb.Append(c);
					}

					sb.Append("'");
					value = sb.ToString();
					break;
			}

			return value;
		}

		/// <summary>
		/// Given a string that may be a dot modified identifier, return it
		/// quoted by the given identifier quoting rules.  A "*" is left as is.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="pd"></param>
		/// <returns></returns>
		internal static string FormatValue(string data, IdentifierQuoter pd)
		{
			// Whitespace is trimmed before the "*" test, so " * " is also left unquoted.
			string name = data.Trim();
			string result;

			if (name != "*")
			{
				result = pd.QuoteIdentifier(name);
			}
			else {
				result = name;
			}

			return result;
		}

		/// <summary>
		/// On return the cursor is on the first non-whitespace character or at end; it never
		/// consumes a non-whitespace character.
		/// </summary>
		void SkipWhiteSpace()
		{
			while (!this.IsAtEnd())
			{
				char c = this.ConsumeChar();

				if (!char.IsWhiteSpace(c))
				{
					this.Backtrack();

					break;
				}
			}
		}

		/// <summary>
		/// This method will pull out an identifier.  An identifier is a value
		/// with no quotes and is seperated by special characters, or a value
		/// quoted with [], "" or ``.  A boolean value or null is recognized too.
		/// </summary>
		/// <returns></returns>
		Token TokenizeIdentifier()
		{
			char c = this.PeekChar();
			bool specialKeyword = false;
			Token token = null;

			if (c == '[')
			{ // SQL Server style quotes
				token = new Token(this.ScanQuotedIdentifier(), true, TokenKind.Identifier);
				specialKeyword = true;
			}
			else if (c == '"')
			{ // SQL normal style quotes
				token = new Token(this.ScanConstant(), true, TokenKind.Identifier);
				specialKeyword = true;
			}
			else if (c == '`')
			{ // MySQL style quotes
				token = new Token(this.ScanBacktickIdentifier(), true, TokenKind.Identifier);
				specialKeyword = true;
			}
			else if (c == '*')
			{
				token = new Token(this.ConsumeChar() + "", TokenKind.Identifier);
				specialKeyword = true;
			}
			else {
				SqlTextBuilder sb = new SqlTextBuilder();
				string tty = "";

				while (!this.IsAtEnd())
				{
					c = this.ConsumeChar();

					if (char.IsWhiteSpace(c))
					{
						this.Backtrack();

						break;
					}
					// A dot consumes the rest of the dotted name recursively and ends this
					// identifier, so "a.b.c" is one token; the recursion also stops at whitespace.
					if (c == '.')
					{
						Token rng = this.TokenizeIdentifier();
						tty = rng.Text;
						sb.Append(c);

						if (tty.Length > 0)
						{
							sb.Append(tty);
						}

						break;
					}
					if (IsIdentifierEnd(c))
					{
						this.Backtrack();

						break;
					}

					sb.Append(c);
				}

				// The Empty assigned here is always overwritten below, so an empty name still
				// yields an Identifier with empty text.
				if (sb.Length() <= 0)
				{
					token = Token.Empty;
				}

				string s = sb.ToString();

				// null, true and false are matched case-insensitively; booleans are stored
				// lowercased, e.g. TRUE becomes "true".
				if (StringHelper.EqualsIgnoreCase(s, "null"))
				{
					token = Token.Null;
				}
				else if ((StringHelper.EqualsIgnoreCase(s, "true") || StringHelper.EqualsIgnoreCase(s, "false")))
				{
					token = new Token(s.ToLower(), TokenKind.BooleanConstant);
				}
				else {
					token = new Token(s, TokenKind.Identifier);
				}
			}

			// Only after a quoted name or "*" are directly following identifier characters glued
			// on, e.g. [dbo].x or "a"b joins into one Identifier text.
			while (specialKeyword && !this.IsAtEnd() && IsIdentifierStart(this.PeekChar()) && token.Kind == TokenKind.Identifier)
			{
				Token lastToken = this.TokenizeIdentifier();
				token = new Token(token.Text + lastToken.Text, TokenKind.Identifier);
			}

			return token;
		}

		/// <summary>
		/// This method will process either a single quoted string or a double
		/// quoted string, or an unquoted constant that ends at whitespace or
		/// at a delimiting character.
		/// </summary>
		/// <returns></returns>
		Token TokenizeConstant()
		{
			char c = this.PeekChar();
			SqlTextBuilder sb = new SqlTextBuilder();

			if (c == '\'' || c == '"')
			{
				return new Token(this.ScanQuotedIdentifier(), true, TokenKind.Constant);
			}

			while (!this.IsAtEnd())
			{
				c = this.ConsumeChar();

				if (char.IsWhiteSpace(c))
				{
					break;
				}
				else if (this.IsTokenDelimeter(c))
				{
					this.Backtrack();

					break;
				}
				else {
					sb.Append(c);
				}
			}

			Token result = sb.Length() > 0 ? new Token(sb.ToString(), TokenKind.Constant) : Token.Empty;

			return result;
		}

		/// <summary>
		/// If we have encountered a number then this method will pull out the
		/// rest of the number.
		/// </summary>
		/// <returns></returns>
		Token TokenizeNumber()
		{
			Token result = Token.Empty;

			// make sure this is the end of our value.
			SqlTextBuilder sb = new SqlTextBuilder();

			while (!this.IsAtEnd())
			{
				char c = this.ConsumeChar();

				// A number ends before ',', ')', '=' or ';' so those remain separate tokens;
				// whitespace is consumed and ends it too.
				if ((c == ',') || (c == ')') || (c == '=') || (c == ';'))
				{
					this.Backtrack();

					break;
				}
				else if (char.IsWhiteSpace(c))
				{
					break;
				}
				else {
					sb.Append(c);
				}
			}

			if (sb.Length() > 0)
			{
				string value = sb.ToString();

				// Parsing only validates the text; the token keeps the original text. Hex is
				// detected by a lowercase "0x" prefix only, and decimal parsing uses the invariant
				// culture, so a dot is the decimal separator regardless of locale.
				try
				{
					if (value.StartsWith("0x"))
					{
						ValueHelpers.ParseHex(StringHelper.Substring(value, 2));
					}
					else {
						ValueHelpers.ParseDouble(value, 0d, CultureInfo.InvariantCulture);
					}

					result = new Token(value, TokenKind.NumericConstant);
				}
				catch (Exception)
				{
					result = new Token(sb.ToString(), TokenKind.Constant);
				}
			}

			return result;
		}

		/// <summary>
		/// If we've hit a comment block then this method will find the rest of the
		/// comment.
		/// </summary>
		/// <returns></returns>
		Token TokenizeComment()
		{
			Token result = Token.Empty;

			// make sure this is the end of our value.
			SqlTextBuilder sb = new SqlTextBuilder();

			while (!this.IsAtEnd())
			{
				char c = this.ConsumeChar();

				if (c == '*' && this.PeekChar() == '/')
				{
					this.ConsumeChar();

					break;
				}
				else {
					sb.Append(c);
				}
			}

			if (sb.Length() > 0)
			{
				result = new Token(sb.ToString(), TokenKind.Comment);
			}

			return result;
		}

		/// <summary>
		/// This will gather up the non alhpa-numeric characters that can make up
		/// an operator. EX: <,>,!=,= are all valid operators that might be
		/// encountered.
		/// </summary>
		Token TokenizeOperator()
		{
			Token result;

			if (this.IsAtEnd())
			{
				result = Token.Empty;
			}
			else {
				char c = this.ConsumeChar();

				// Two-character operators are != <> <= >= ==; any other second character is pushed
				// back, e.g. "=(" gives "=" then "(".
				if ((c == '!' || c == '<' || c == '>' || c == '=') && !this.IsAtEnd())
				{
					char c2 = this.ConsumeChar();

					if (c == '!' && c2 == '=')
					{
						result = new Token(c + "" + c2, TokenKind.Operator);
					}
					else if (c == '<' && c2 == '>')
					{
						result = new Token(c + "" + c2, TokenKind.Operator);
					}
					else if (c == '<' && c2 == '=')
					{
						result = new Token(c + "" + c2, TokenKind.Operator);
					}
					else if (c == '>' && c2 == '=')
					{
						result = new Token(c + "" + c2, TokenKind.Operator);
					}
					else if (c == '=' && c2 == '=')
					{
						result = new Token(c + "" + c2, TokenKind.Operator);
					}
					else
					{
						this.Backtrack();
						result = new Token(c + "", TokenKind.Operator);
					}
				}
				else {
					result = new Token(c + "", TokenKind.Operator);
				}
			}

			return result;
		}

		/// <summary>
		/// This function will pull out everything that is between two double
		/// quotes.
		/// </summary>
		/// <returns></returns>
		string ScanConstant()
		{
			char c = this.ConsumeChar();
			char qc = '"';
			this.isQuoted = true;
			string result = this.ScanForString(qc);

			return result;
		}

		/// <summary>
		/// Backtick quoting used with MySQL.
		/// </summary>
		/// <returns></returns>
		string ScanBacktickIdentifier()
		{
			char c = this.ConsumeChar();
			char qc = '`';
			this.isQuoted = true;
			string result = this.ScanForString(qc);

			return result;
		}

		/// <summary>
		/// Reads a value quoted MSSQL style with [], or quoted with double or
		/// single quotes.
		/// </summary>
		/// <returns></returns>
		string ScanQuotedIdentifier()
		{
			char c = this.ConsumeChar();
			char qc = ']';

			if (c == '"' || c == '\'')
			{
				qc = c;
			}

			this.isQuoted = true;
			string result = this.ScanForString(qc);

			return result;
		}

		/// <summary>
		/// The whole point of this method is to ignore quote characters if they
		/// have been escaped. It will find the next unescaped occurance of
		/// teh given quote character.
		/// </summary>
		/// <param name="quoteChar"></param>
		/// <returns></returns>
		string ScanForString(char quoteChar)
		{
			SqlTextBuilder sb = new SqlTextBuilder();
			// The opening quote is already consumed, so tokenStart - 1 is its position, used only
			// in the error message.
			int idx = this.tokenStart - 1;
			bool closed = false;
			bool escaped = false;
			bool doubled = false;

			while (!this.IsAtEnd())
			{
				char c = this.ConsumeChar();

				if (escaped)
				{
					sb.Append(c);
					escaped = false;
				}
				else if (c == quoteChar)
				{
					// Within single quotes a doubled quote '' stands for one quote: the first is
					// appended, then the doubled flag makes the second skipped, e.g. 'it''s' reads
					// as it's.
					if (quoteChar == '\'' && !this.IsAtEnd() && (this.PeekChar() == '\'' || doubled))
					{
						if (!doubled)
						{
							sb.Append(c);
						}

						doubled = !doubled;

						continue;
					}
					else {
						closed = true;

						break;
					}
				}
				else if (c == '\\')
				{
					// A backslash escapes the next character in any quoting style, including the
					// quote character itself.
					escaped = true;
				}
				else {
					sb.Append(c);
				}
			}

			// Reaching end of input without the closing quote always throws.
			if (!closed)
			{
				throw this.CreateError(ErrorFactory.Format(
						"Could not find expected closing quote character {0} matching the one found at position {1}",
						new object[] { quoteChar, idx }));
			}

			string result = sb.ToString();

			return result;
		}

		/// <summary>
		/// Get the character at the current position without consuming it.
		/// </summary>
		/// <returns></returns>
		char PeekChar()
		{
			// No bounds check; callers test IsAtEnd first, otherwise an IndexOutOfRangeException
			// escapes instead of a SQL error.
			char c = _text[tokenStart];

			return c;
		}

		/// <summary>
		/// Tells whether the given character ends an unquoted constant.
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		bool IsTokenDelimeter(char c)
		{
			bool result;

			if (char.IsLetterOrDigit(c))
			{
				result = false;
			}
			else if (this.IsQuoteIdentifierStart(c))
			{
				result = false;
			}
			else {
				result = true;
			}

			return result;
		}

		/// <summary>
		/// Tells whether the given character ends an unquoted identifier.
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		bool IsIdentifierEnd(char c)
		{
			bool result;

			if (char.IsLetterOrDigit(c))
			{
				result = false;
			}
			else {
				result = "$@:_-#.*".IndexOf(c) < 0;
			}

			return result;
		}

		/// <summary>
		/// Given a character it will tell us whether or not that character could
		/// be the beginning of an identifier.
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		bool IsIdentifierStart(char c)
		{
			bool result;

			if (char.IsLetter(c))
			{ // identifier or contant
				result = true;
			}
			else if (c == '"')
			{
				result = true;
			}
			else {
				result = "$@:_[*`.".IndexOf(c) >= 0;
			}

			return result;
		}

		/// <summary>
		/// This will verify that we have a letter, a # sign or a quote, which are
		/// valid starting characters of constants.
		/// </summary>
		bool IsQuoteIdentifierStart(char c)
		{
			bool result;

			if (char.IsLetter(c))
			{
				result = true;
			}
			else if (c == '#')
			{
				result = true;
			}
			else {
				result = (c == '\'' || c == '"');
			}

			return result;
		}

		/// <summary>
		/// There are currently only a finite number of characters that can make
		/// up an operator, we match against those.
		/// </summary>
		bool IsOperatorChar(char c)
		{
			bool result = "!<=>()*,.".IndexOf(c) >= 0;

			return result;
		}

		/// <summary>
		/// This just checks to see if this is the end of our text.
		/// </summary>
		/// <returns></returns>
		public bool IsAtEnd()
		{
			bool result = this.tokenStart >= this._text.Length;

			return result;
		}

		/// <summary>
		/// Get the character after the current one without moving the index.
		/// </summary>
		char PeekChar2()
		{
			// Needs at least two remaining characters; with one left, PeekChar reads past the end.
			char c = this.ConsumeChar();
			c = this.PeekChar();
			this.Backtrack();

			return c;
		}

		char ConsumeChar()
		{
			if (this.IsAtEnd())
			{
				throw this.CreateError(ErrorFactory.Format("End of input text was reached.", new object[0]));
			}

			return _text[tokenStart++];
		}

		/// <summary>
		/// Put the last character that was consumed back into the
		/// stream. EX: If we see a ")" that signifies we're done
		/// with the last value, then we want to be able to infer
		/// that the next token, the ")" token and the current constant
		/// stop at the right place.
		/// </summary>
		internal void Backtrack()
		{
			// Only valid right after a ConsumeChar; calling it twice in a row steps back two
			// characters.
			tokenStart--;
		}

		/// <summary>
		/// Set the current position in the text.
		/// </summary>
		internal void SetPosition(int value)
		{
			tokenStart = value;
		}

		public System.Exception CreateError(string message)
		{
			// This throws itself, so `throw CreateError(...)` at call sites never reaches its own
			// throw.
			throw ErrorFactory.Create("SqlException", "Malformed SQL Statement: "
				+ "{0}\r\nStatement:{1}", new object[] { message, _text });
		}

		string _text;
		int tokenStart;
		Token nextTokenType;
		bool isQuoted;
		int tokenStart2;
		internal int ParseCount = 0;
	}
	internal class ValueList : Token
	{
		private TokenList<Token> tokens = new TokenList<Token>();

		public ValueList() : base("", TokenKind.ParenExpression)
		{
		}

		public void AddItem(Token tok)
		{
			this.tokens.Add(tok);
		}

		public override string ToString()
		{
			SqlTextBuilder sb = new SqlTextBuilder();
			sb.Append("(");
			
			for (int i = 0; i < this.tokens.Count(); i++)
			{
				Token token = this.tokens.Get(i);

				if (i > 0)
				{
					sb.Append(",");
				}

				// Quoted items are wrapped in single quotes, doubling embedded backslashes and quotes.
				if (token.Quoted)
				{
					sb.Append("'").Append(token.Text.Replace("\\", "\\\\").Replace("'", "''")).Append("'");
				}
				else
				{
					sb.Append(token.Text);
				}
			}

			sb.Append(")");
			string str = sb.ToString();

			return str;
		}
	}
	internal class UpdateStatement : QueryBuilder
	{
		QueryBuilder2 _selectCommand;

		public UpdateStatement() : base()
		{
		}

		/// <summary>
		/// Read an UPDATE statement from text in SQL92 style.
		/// </summary>
		/// <param name="tk"></param>
		public UpdateStatement(SqlTokenizer tk)
		{
			ParseTable(tk);
			Token firstToken = tk.PeekToken();

			// UPDATE t (cols) SELECT ... form: the column list is paired by position with the
			// SELECT items, and each SELECT item is aliased to its target column.
			if (firstToken.Equals("("))
			{
				tk.ReadToken();

				ParseColumnList(tk, ")");
				tk.ExpectKeyword("SELECT");
				_selectCommand = new QueryBuilder2(tk);

				// Counts must match exactly and "*" is rejected on either side, since a wildcard
				// cannot be paired with a named column.
				if (_selectCommand.selectItems.Count() != this.selectItems.Count())
				{
					throw tk.CreateError(ErrorFactory.Format("SQL column count does not match.", new object[0]));
				}

				for (int i = 0; i < this.selectItems.Count(); i++)
				{
					if (this.selectItems.Get(i).Property.Equals("*")
						|| _selectCommand.selectItems.Get(i).Property.Equals("*"))
					{
						throw ErrorFactory.Create("QueryException",
							"Column name '*' cannot be used for "
							+ "UPDATE-SELECT query.", new object[0]);
					}

					_selectCommand.selectItems.Get(i).Alias = this.selectItems.Get(i).Property;
				}
			}
			else {
				// WHERE is parsed before the trailing group columns; the order matches the SQL
				// clause order.
				ParseSetClause(tk);
				this.ParseWhere(tk, true);
				CollectGroupColumns(tk);
			}
		}

		protected internal override QueryBuilder CreateEmpty()
		{
			QueryBuilder result = new UpdateStatement();

			return result;
		}

		public override string FormatName(IdentifierQuoter pd)
		{
			SqlTextBuilder sb = new SqlTextBuilder();
			sb.Append("UPDATE ").Append(pd.QuoteIdentifier(this.keyword)).Append(" ");
			int i;

			if (_selectCommand != null)
			{
				sb.Append("(");

				for (i = 0; i < this.selectItems.Count(); i++)
				{
					if (i > 0)
					{
						sb.Append(",");
					}

					sb.Append(pd.QuoteIdentifier(this.selectItems.Get(i).Property));
				}

				sb.Append(") ").Append(_selectCommand.FormatName(pd));
			}
			else {
				// The preceding Append already ends with a space, so this form renders two spaces
				// before SET.
				sb.Append(" SET ");

				for (i = 0; i < this.selectItems.Count(); i++)
				{
					if (i > 0)
					{
						sb.Append(", ");
					}

					sb.Append(pd.QuoteIdentifier(this.selectItems.Get(i).Property)).Append(" = ");

					// Parameters render through the value itself; everything else goes through
					// FormatToken, which quotes identifiers and strings.
					if (this.selectItems.Get(i).Value.IsParameter())
					{
						sb.Append(this.selectItems.Get(i).Value.Render(pd));
					}
					else {
						sb.Append(SqlTokenizer.FormatToken(this.selectItems.Get(i).Value, pd));
					}
				}

				if (this.whereCondition != null)
				{
					sb.Append(" WHERE ");
					AppendTo(sb, pd);
				}
			}

			string result = sb.ToString();

			return result;
		}

		public void ParseTable(SqlTokenizer tk)
		{
			Token name = tk.ReadToken();

			if (name.IsEmpty())
			{
				throw tk.CreateError(ErrorFactory.Format(
						"Expected table name but statement ended prematurely.", new object[0]));
			}

			this.defaultKind = name;
			this.keyword = name.Text;
		}

		public void ParseSetClause(SqlTokenizer tk)
		{
			tk.ExpectKeyword("SET");

			while (true)
			{
				// Each assignment is read as exactly three tokens, column, operator and value; the
				// operator text is not checked to be "=".
				Token column = tk.ReadToken();
				Token oper = tk.ReadToken();
				Token val = tk.ReadToken();

				if (column.IsEmpty() || oper.IsEmpty() || val.IsEmpty())
				{
					throw tk.CreateError(ErrorFactory.Format(
							"Expected column=value expression but statement ended prematurely.", new object[0]));
				}

				// Placeholder values are replaced with numbered parameters.
				if (val.Equals(Token.Placeholder))
				{
					// Each ? becomes @0, @1, ... in reading order, numbered from this statement's
					// parameterCounter.
					val = new Token("@" + (this.parameterCounter++), TokenKind.Identifier);
				}
				else if (val.Kind == TokenKind.Operator && val.Equals("("))
				{
					// A parenthesised value may hold only a single token, e.g. SET a = (5);
					// anything longer fails ExpectToken(")").
					val = tk.ReadToken();
					tk.ExpectToken(")");
				}

				this.selectItems.Add(
					new ColumnAssignment(column.Text, "", val));
				Token maybeSeperator = tk.PeekToken();

				// The WHERE check is case-sensitive only as far as Token.Equals is; a missing
				// comma between assignments throws.
				if (maybeSeperator.IsEmpty() || maybeSeperator.Equals("WHERE"))
				{
					break;
				}

				if (!maybeSeperator.Equals(","))
				{
					throw tk.CreateError(ErrorFactory.Format("Expected ',', found '{0}'",
						new object[] { maybeSeperator }));
				}

				tk.ReadToken();
			}
		}
	}
	internal class UpsertStatement : SqlKeywordStatement
	{
		internal static char[] Separators;

		public UpsertStatement() : base()
		{
			this.columnAliases = "UPSERT";
		}

		public UpsertStatement(SqlTokenizer tk) : base(tk)
		{
			this.columnAliases = "UPSERT";
		}

		protected internal override QueryBuilder CreateEmpty()
		{
			QueryBuilder cmd = new UpsertStatement();

			return cmd;
		}
	}
	internal class RawSql : QueryBuilder
	{
		internal string Text;

		/// <summary>
		/// Create a new sql object that doesn't parse.
		/// </summary>
		/// <param name="text"></param>
		public RawSql(string text) : base()
		{
			// The text is returned unchanged by FormatName, with no quoting or tokenizing.
			this.Text = text;
		}

		public override string FormatName(IdentifierQuoter pd)
		{
			string result = this.Text;

			return result;
		}
	}
}
