using System;


namespace DataProvider {
	//----------------------------------------------------------------------------
	//
	// Breaks a SQL statement string into tokens. The tokenizer is 'stateful':
	// it tracks the current position and the last token read.
	//
	internal class SqlTokenizer {
		private string mSql;
		private int mPos;
		protected internal Token CurrentToken;
		private int mTokenPos;
		protected internal bool LastWasQuoted;
		private int mCreatePos;
		private readonly char mQuote;
		private SqlBuilder mBuffer;

		//
		// Charset prefixes of literals such as _utf8'abc' or N'abc'
		private string[] mParameters = new string[] { "_latin1", "_utf8", "N" };
		//
		// Characters that start a parameter
		private string[] mParamProps = new string[] { "?", "@" };

		public SqlTokenizer( string sqlStatement ) {
			mSql = sqlStatement;
			mPos = 0;
			mTokenPos = 0;
			mCreatePos = 0;
			CurrentToken = Token.Empty;
			// Backslash is the default escape character inside quoted text, so 'it\'s' reads as
			// it's.
			mQuote = '\\';
            mBuffer = new SqlBuilder();
            LastWasQuoted = false;
        }

        //
        // Overload taking the escape character, charset prefixes and parameter markers
        // from a name format
        //
        public SqlTokenizer( string sqlStatement, NameFormat nativeIdentifierList )
        {
            mSql = sqlStatement;
            mPos = 0;
            mTokenPos = 0;
            mCreatePos = 0;
            CurrentToken = Token.Empty;
            // The escape character always comes from the name format. Prefixes and markers keep
            // their defaults when the format returns null or an empty array.
            mQuote = nativeIdentifierList.GetEscapeCharacter();

            string[] tags = nativeIdentifierList.GetCharsetSuffixes();
            if ( tags != null && tags.Length > 0 )
            {
                mParameters = tags;
            }

            string[] props = nativeIdentifierList.GetSpecialMarkers();
            if ( props != null && props.Length > 0 )
            {
                mParamProps = props;
            }

            mBuffer = new SqlBuilder();
            LastWasQuoted = false;
        }


        //
        // returns the last token
        //
        public Token GetCurrentToken() {
			return CurrentToken;
		}

		//
		// Returns the complete statement
		//
		public string GetText() {
			return mSql;
		}

		//
		// Returns the text from the position marked by StartToken up to the current
		// position, trimmed of whitespace and semicolons.
		//
		public string GetTrimmedSegment() {
			// The position is pulled back by one only when it has gone past the end, so the slice
			// never runs beyond the statement.
			int actualPos = mPos;
			if ( mPos > mSql.Length ) {
				actualPos--;
			}

			string tok = StringSlicer.g(mSql, mCreatePos, actualPos);
            // Surrounding whitespace and statement-ending semicolons are dropped, so "  a = 1;"
            // gives "a = 1".
            tok = tok.Trim(' ', '\t', '\r', '\n', ';');

			return tok;
		}

		//
		// Marks the current position in the tokenization stream for create
		// purposes
		//
		public void StartToken() {
			// Whitespace is skipped first, so the marked segment starts at the next real
			// character.
			SkipWhitespace();
			mCreatePos = mPos;
		}

		//
		// returns the current character position in the statement
		//
		public int GetPosition() {
			int pos = mPos;

			return pos;
		}

		//
		// Gets the position of the first char of the last token
		//
		public int GetTokenStart() {
			int pos = mTokenPos;

			return pos;
		}

        public Token ExpectIdentifier()
        {
            // Reaching the end of input is allowed here, and the caller gets Token.Empty back.
            Token t = ReadToken();

            // anything other than a word (or the end of input) is an error
            if (!t.IsEmpty() && t.Kind != TokenKind.Word) {
                throw CreateSyntaxError(ErrorFormatter.q("Expected identifier but found {0} with value '{1}' instead at position {2}.",

                    t.Kind,
                    t.Text,
                    GetPosition()));
            }

            return t;
        }

		//
		// Checks for identifier of the supplied string name.
		//
		public void ExpectKeyword( string identifier ) {
			// Unlike ExpectIdentifier, the end of input is an error here.
			Token t = ReadToken();

			// if we have an EOF, end of input, etc... throw an exception
			if ( t.IsEmpty() ) {
				throw CreateSyntaxError(ErrorFormatter.q("Expected {0} but statement ended prematurely.",
					identifier));
			}

			// if the token is not the expected keyword, throw an exception
			if (!t.MatchesKeyword(identifier)) {
				throw CreateSyntaxError(ErrorFormatter.q("Expected identifier but found {0} with value '{1}' instead at position {2}.",

					t.Kind,
					t.Text,
					GetPosition()));
			}
		}

		//
		// Checks for a token of the supplied string name
		//
		public void ExpectToken( string token ) {
			Token t = ReadToken();

			// if we have an EOF, end of input, etc... throw an exception
			if ( t.IsEmpty() ) {
                throw CreateSyntaxError(ErrorFormatter.q("Expected {0} but statement ended prematurely.", token));
			}

			if (!t.MatchesText( token )) {
				throw CreateSyntaxError(ErrorFormatter.q("Expected token '{0}' but found {1} with value '{2}' instead at position {3}.",
					token,
					t.Kind,
					t.Text,
					GetPosition()));
			}
		}

        // Returns the next parsable token, ignores things like comments
        // (-- up to line break, // up to line break, /* up to terminating */ inclusive...)
        // and whitespace.
        //
        // whether it's a word, identifier, string, contextual token or symbol (comma, parens, etc..)
        public virtual Token ReadToken() {
            // Whitespace, including '\0', is skipped before every token, so mTokenPos marks the
            // token's first real character.
            SkipWhitespace();

            char cVal;

            if (IsAtEnd()) {
                CurrentToken = Token.Empty;
                LastWasQuoted = false;
                return Token.Empty;
            }

            mTokenPos = mPos;
            cVal = CurrentChar();
            CurrentToken = Token.Empty;
            LastWasQuoted = false;

            // Each charset prefix is tried in turn. When a prefix is followed directly by a quote,
            // the position stays after the prefix and cVal becomes the quote, so _utf8'abc' is
            // read as a single literal 'abc' and the prefix text is dropped. Otherwise the
            // position is restored before the next prefix is tried.
            foreach (string normalizedCI in mParameters) {
                int pos = mPos;
                int chk = 0;
                int tagSize = normalizedCI.Length;

                do {
                    if ( IsAtEnd() ) {
                        break;
                    }
                    cVal = this.ReadChar();
                    if ( cVal != normalizedCI[chk] ) {
                        break;
                    }
                    chk++;
                }
                while ( chk < tagSize );

                // If found and the next character is a single quote - 
                // hold on to that normalized case insensitive portion so that it can be
                // used by the caller.  Just use one token rather than two.
                if ( chk == tagSize && !IsAtEnd() && '\'' == CurrentChar() ) {
                    cVal = CurrentChar();
                    break;
                }
                mPos = pos;
            }

            // '?' is checked before the marker list, so it always gives a bare QuestionMark token
            // even when '?' is also a marker.
            if ( cVal == '?' ) {
                this.ReadChar();
                CurrentToken = Token.QuestionMark;
            }
            else if ( StringUtil.tg(mParamProps, String.Concat(cVal), true) )
            {
                // The parameter text keeps its marker and stops at the first name terminator,
                // which is left unread. For example, "@id," gives "@id".
                mBuffer.W( 0 );
                mBuffer.NM( cVal );
                this.ReadChar();

                while (!IsAtEnd())
                {
                    char c = this.ReadChar();
                    if (IsNameTerminator(c)) {
                        Rewind();
                        break;
                    }
                    mBuffer.NM( c );
                }

                CurrentToken = new Token( mBuffer.ToString(), TokenKind.Param );
            }
            //
            // words and quoted identifiers
            //
            else if ( IsWordStart(cVal) ) {
                CurrentToken = ReadWord(mBuffer);
            }
            else if ( IsLiteralStart(cVal) ) {
                CurrentToken = ReadLiteral(mBuffer);
            }
            // handle numbers alone or with -.[digit] forms
            else if (char.IsDigit(cVal) || (cVal == '-' && char.IsDigit(PeekNextChar())) || StartsDecimalFraction(cVal)) {
                CurrentToken = ReadNumber();
            }
            // Get rid of multi-line comments
            else if ( cVal == '/' && PeekNextChar() == '*' ) {
                // The comment text is read and thrown away. The recursive call returns the next
                // real token in its place.
                ReadChar();
                ReadChar();
                CurrentToken = ReadBlockComment(mBuffer);
                CurrentToken = ReadToken();
            }
            // Get rid of single line comments
            else if ( ( cVal == '-' && PeekNextChar() == '-' ) || ( cVal == '/' && PeekNextChar() == '/' ) ) {
                ReadChar();
                ReadChar();
                CurrentToken = ReadLineComment(mBuffer);
                CurrentToken = ReadToken();
            }
            else if ( IsOperatorChar(cVal) ) {
                CurrentToken = ReadOperator();
            }
            // Check for open paren!
            else if ( cVal == '(' ) {
                ReadChar();
                CurrentToken = Token.OpenParen;
            }
            // Check for close paren!
            else if ( cVal == ')' ) {
                ReadChar();
                CurrentToken = Token.CloseParen;
            }
            // Check for the solitary dot
            else if ( cVal == '.' ) {
                ReadChar();
                CurrentToken = Token.Dot;
            }
            // Check for the simple semi colon that's hanging out in the middle of a statement
            else if ( cVal == ';' ) {
                // A semicolon yields Token.Empty, the same result as the end of input, so callers
                // treat it as the end of the statement.
                ReadChar();
                CurrentToken = Token.Empty;
            }
            // Check for extended literal
            else if ( cVal == '{' ) {
                ReadChar();
				CurrentToken = Token.OpenBrace;
            }
            else if ( cVal == '}' ) {
                ReadChar();
				CurrentToken = Token.CloseBrace;
            }
            // OK, something we don't recognize
            else {
                // CreateSyntaxError throws by itself, so the outer throw is never reached.
                throw CreateSyntaxError(ErrorFormatter.q("Unknown token {0} encountered during parsing at position {1}", cVal, mPos));
            }

            return CurrentToken;
        }

        /// <summary>
        /// Matches ".5" and "-.5", which are numbers written without a leading zero.
        /// </summary>
        private bool StartsDecimalFraction( char c ) {
            bool dotDigit = c == '.' && char.IsDigit(PeekNextChar());
            bool dotMinusDigit = c == '-' && PeekNextChar() == '.' && char.IsDigit(PeekCharAt(2));
            bool result = dotDigit ? true : dotMinusDigit;
            return result;
        }


        //
        // this routine preserves position and returns the token, used to look ahead a token
        //
        public Token PeekToken() {
            // Position, token start and current token are saved and restored, so reading ahead
            // leaves the stream where it was.
            int safePos = mPos;
            Token safeToken = CurrentToken;
            int safeTokenPos = mTokenPos;
            Token item = ReadToken();
            mPos = safePos;
            mTokenPos = safeTokenPos;
            CurrentToken = safeToken;

            return item;
        }


        //
        // preserves position, returns n tokens, used to look-ahead n tokens
        //
        public Token[] PeekTokens( int n ) {
            int safePos = mPos;
            int safeTokenPos = mTokenPos;
            Token safeToken = CurrentToken;
            Token[] items = new Token[n];
            int index = 0;

            // Exactly n tokens are read. Past the end, each extra entry is Token.Empty.
            while( n-- > 0 ) {
                items[index++] = ReadToken();
            }
            mPos = safePos;
            mTokenPos = safeTokenPos;
            CurrentToken = safeToken;

            return items;
        }


        //
        // translate a value into its SQL literal text
        //
        public static string FormatLiteral(SqlValue v, NameCaseOptions dataConverter) {
            // A null value gives null. Dates are always wrapped in single quotes.
            if ( v!= null ) {
                if ( v.GetKind() == LiteralKind.Date ) {
                    return "'" + v.FormatOrDefault(null) + "'";
                }
                else if ( v.GetKind() == LiteralKind.String ) {
                    // we need to double up the quotes of quoted strings to be
                    // able to round trip the generated SQL back into a valid parse...
                    string str = v.FormatOrDefault("AW");
                    SqlBuilder buffer = new SqlBuilder( "'" );
                    for ( int i = 0; i < str.Length; i++ ) {
                        char cVal = str[i];
                        // Backslashes and single quotes are written twice so the output parses
                        // back to the same text. For example, O'Brien becomes 'O''Brien' and a\b
                        // becomes 'a\\b'.
                        if ( cVal == '\\' ) {
                            buffer.NM( '\\' );
                        }
                        else if ( cVal == '\'' ) {
                            buffer.NM( '\'' );
                        }
                        buffer.NM( cVal );
                    }
                    buffer.NM( "'" );
                    return buffer.ToString();
                }
                return v.FormatOrDefault("AW");
            }
            return null;
        }

        //
        // skip any whitespace, moves the pointer
        //
        private void SkipWhitespace() {
            while (!IsAtEnd())
            {
                char c = this.ReadChar();
                // '\0' counts as whitespace. The first other character is put back by Rewind.
                if ( !char.IsWhiteSpace( c ) && c != '\0' ) {
                    Rewind();
                    break;
                }
            }
        }

        //
        // return a word, moves the pointer up to the first non-valid word, quotes
        // change all that (where a quote would end a word by the earlier code)..
        //
        private Token ReadWord(SqlBuilder st) {
            char cVal = CurrentChar();
            bool outerIdentifier = false;
            Token result = null;

            // Bracket, double-quote and backtick names are read up to their closing delimiter and
            // marked as quoted. '*' on its own is a one-character word.
            if ( cVal == '[' ) {
                result = new Token(ReadBracketQuoted(st), true, "[", "]", TokenKind.Word);
                outerIdentifier = true;
            }
            else if ( cVal == '"' ) {
                result = new Token(ReadDoubleQuoted(st), true, "\"", "\"", TokenKind.Word);
                outerIdentifier = true;
            }
            else if (cVal == '`')
            {
                result = new Token(ReadBacktickQuoted(st), true, "`", "`", TokenKind.Word);
                outerIdentifier = true;
            }
            else if ( cVal == '*' ) {
                result = new Token( String.Concat(ReadChar()), TokenKind.Word );
                outerIdentifier = true;
            }
            else {
                st.W( 0 );

                while (!IsAtEnd())
                {
                    // what we need to look for is a non-ok name character
                    // [a-z,A-Z,0-9,$,@,:,#,_], if found we break, the search char IS NOT
                    // included (done in body)...

                    cVal = this.ReadChar();

                    if ( char.IsWhiteSpace( cVal ) ) {
                        Rewind();
                        break;
                    }
                    else if ( cVal == '.' ) {
                        Rewind();
                        break;
                    }
                    else if ( IsNameTerminator( cVal ) || ( ( cVal == ':' && CurrentChar() == ':' && st.I() > 0 ) ) ) {
                        Rewind();
                        break;
                    }

                    st.NM( cVal );
                }

                if ( st.I() <= 0 ) {
                    result = Token.Empty;
                }

                string s = st.ToString();
                // The word is classified on its upper-case form, but the token keeps the original
                // case.
                result = new Token( s, ClassifyWord( s.ToUpperInvariant() ) );
            }

            return result;
        }

        //
        // catch quotes etc
        //
        private Token ReadLiteral(SqlBuilder st) {
            char cVal = CurrentChar( );

            if ( cVal == '\'' ) {
                // ReadBracketQuoted takes its closing delimiter from the opening character, so a
                // literal that starts with a quote also ends with one.
                return new Token(ReadBracketQuoted(st), true, "'", "'", TokenKind.Literal);
            }
            else if ( cVal == '"' ) {
                return new Token(ReadBracketQuoted(st), true, "\"", "\"", TokenKind.Literal);
            }

            st.W( 0 );
            // scan till we hit white space or something else
            while (!IsAtEnd())
            {
                cVal = this.ReadChar();

                // Unlike a terminator, whitespace is consumed here and not put back.
                if ( char.IsWhiteSpace( cVal ) ) {
                    break;
                }
                else if (IsLiteralTerminator(cVal))
                {
                    Rewind();
                    break;
                }

                st.NM( cVal );
            }

            return st.I() > 0 ? new Token(st.ToString(), TokenKind.Literal) : Token.Empty;
        }

        //
        // Parses a numeric literal
        //
        public virtual Token ReadNumber() {
            Token retVal = Token.Empty;

            mBuffer.W(0);

            bool valid = true;
            bool foundExponent = false;
            char lookAhead = CurrentChar();

            // If this is a hex representation, embrace and continue onward
            const int hexMod12 = 0;
            const int hexModX = 1;
            int hexMode = hexMod12;

            // A hex number is recognised only with a lowercase 'x', as in "0x1F". "0X1F" is read
            // in decimal mode and stops at the 'X'.
            if (lookAhead == '0' && HasNextChar() && PeekNextChar() == 'x')
            {
                hexMode = hexModX;
            }

            while (!IsAtEnd())
            {
                lookAhead = ReadChar();

                // An 'e' or 'E' counts as an exponent only after at least one character and while
                // everything read so far is digits or dots. This lets "1e-5" keep its sign.
                if (mBuffer.I() > 0 && valid && (lookAhead == 'E' || lookAhead == 'e'))
                {
                    foundExponent = true;
                }
                if (!char.IsDigit(lookAhead) && lookAhead != '.' && mBuffer.I() > 0)
                {
                    valid = false;
                }

                bool exponentSign = foundExponent && (lookAhead == '+' || lookAhead == '-');

                bool terminalChar2 = lookAhead == ',' || lookAhead == ')' || lookAhead == '=' || lookAhead == ';';
                // Once any character has been read, a symbol other than '.' or an exponent sign
                // ends the number. For example, "1+2" stops before the '+'.
                bool terminalChar3 = mBuffer.I() > 0 && lookAhead != '.' && !char.IsLetterOrDigit(lookAhead) && !exponentSign;

                // In hex mode, the first non-hex character after "0x" ends the number, so "0x1FG"
                // gives "0x1F".
                bool terminalChar4 = hexMode == hexModX && mBuffer.I() >= 2 && "0123456789ABCDEFabcdef".IndexOf(lookAhead) == -1;
                // In decimal mode, a letter other than an exponent ends the number, so "12abc"
                // gives "12" and leaves "abc" unread.
                bool terminalChar5 = (hexMode == hexMod12 && foundExponent == false && char.IsLetter(lookAhead));
                if (terminalChar2 || terminalChar3 || terminalChar4 || terminalChar5)
                {
                    Rewind();
                    break;
                }

                if (char.IsWhiteSpace(lookAhead))
                {
                    break;
                }

                mBuffer.NM(lookAhead);
            }

            if (mBuffer.I() > 0)
            {
                var parsedValue = mBuffer.ToString();

                try
                {
                    // A "0x" value whose digits do not all pass the hex check becomes a Literal,
                    // not a Numeric.
                    if (parsedValue.StartsWith("0x"))
                    {
                        if (IsHexString(parsedValue.Substring(2)))
                        {
                            retVal = new Token(mBuffer.ToString(), TokenKind.Numeric);
                        }
                        else
                        {
                            retVal = new Token(mBuffer.ToString(), TokenKind.Literal);
                        }
                    }
                    else
                    {
                        double numericValue = 0.0;
                        // Parsing uses the invariant culture, so '.' is always the decimal point
                        // whatever the machine's locale.
                        numericValue = StringUtil.F(parsedValue, 0.0, m_culture);

                        //
                        // Values may lack the leading zero of the decimal,
                        // standardize it here, so -.4 and .4 parse the same
                        // and that .4 become 0.4, etc...

                        if ((parsedValue.StartsWith("-.") || parsedValue.StartsWith(".")) && numericValue != 0.0)
                        {
                            var info = m_culture.NumberFormat;
                            var newValue = numericValue.ToString(null, info);
                            retVal = new Token(newValue, TokenKind.Numeric);
                        }
                        else
                        {
                            retVal = new Token(parsedValue, TokenKind.Numeric);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any parse failure turns the text into a Literal token instead of failing the
                    // statement.
                    retVal = new Token(mBuffer.ToString(), TokenKind.Literal);
                }
            }

            return retVal;
        }

        //
        // multi-line style comments
        //
        private Token ReadBlockComment( SqlBuilder st ) {
            Token retVal = Token.Empty;

            st.W( 0 );

            while (!IsAtEnd())
            {
                char cVal = this.ReadChar();

                if ( cVal == '*' && CurrentChar() == '/' ) {
                    ReadChar();
                    break;
                }
                st.NM( cVal );
            }

            if ( st.I() > 0 ) {
                retVal = new Token(st.ToString(), TokenKind.Comment);
            }

            return retVal;
        }

        //
        // single line comments
        //
        private Token ReadLineComment( SqlBuilder st ) {
            Token retVal = Token.Empty;

            st.W( 0 );

            while (!IsAtEnd())
            {
                char cVal = this.ReadChar();

                // A CR LF pair is consumed as one line break. A lone CR or LF also ends the
                // comment and is consumed.
                if ( cVal == '\r' && !IsAtEnd() && CurrentChar() == '\n' ) {
                    ReadChar();
                    break;
                }
                else if ( cVal == '\n' || cVal == '\r' ) {
                    break;
                }

                st.NM( cVal );
            }

            if ( st.I() > 0 ) {
                retVal = new Token(st.ToString(), TokenKind.Comment);
            }

            return retVal;
        }

        //
        // conditional tokens, >, <, =, >=, <=, <>, !=
        //
        private Token ReadOperator() {
            char cVal, nextChar;

            if (IsAtEnd())
            {
                return Token.Empty;
            }

            cVal = this.ReadChar();
            // Only these first characters can start a two-character operator. All other operator
            // characters are returned on their own.
            bool snooped = cVal == '!' || cVal == '<' || cVal == '>' || cVal == '=' || cVal == '|';
            if (snooped && !IsAtEnd())
            {
                nextChar = this.ReadChar();

                //
                // ||
                // !=
                // <>
                // <= OR <=>
                // >=
                // ==
                //
                if ( cVal == '|' && nextChar == '|' ) {
                    return new Token( String.Concat(cVal, nextChar), TokenKind.Operator);
                }
                else if ( cVal == '!' && nextChar == '=' ) {
                    return new Token( String.Concat(cVal, nextChar), TokenKind.Operator);
                }
                else if ( cVal == '<' && nextChar == '>' ) {
                    return new Token( String.Concat(cVal, nextChar), TokenKind.Operator);
                }
                else if ( cVal == '<' && nextChar == '=' ) {
                    int backup = GetPosition();
                    char other = this.ReadChar();

                    // <=> null-safe equality
                    if ( other == '>' ) {
                        // "<=>" is read as one three-character operator.
                        return new Token( String.Concat(cVal, nextChar, other), TokenKind.Operator);
                    }
                    // When "<=" is not followed by '>', the third character is put back.
                    SetPosition( backup );
                    return new Token( String.Concat(cVal, nextChar), TokenKind.Operator);
                }
                else if ( cVal == '>' && nextChar == '=' ) {
                    return new Token( String.Concat(cVal, nextChar), TokenKind.Operator);
                }
                else if ( cVal == '=' && nextChar == '=' ) {
                    return new Token( String.Concat(cVal, nextChar), TokenKind.Operator);
                }
                else {
                    // The second character does not form a pair, so it is put back. For example,
                    // "<5" gives "<" and leaves "5" unread.
                    Rewind();
                }
            }
            return new Token( String.Concat(cVal), TokenKind.Operator);
        }

        //
        // parses out a quoted string (double)
        //
        private string ReadDoubleQuoted(SqlBuilder st) {
            char quote = this.ReadChar();
            char whacker = '"';
            LastWasQuoted = true;

            return ReadDelimited( whacker, st );
        }

        //
        // parses out a quoted string (back tic)
        //
        private string ReadBacktickQuoted( SqlBuilder st ) {
            char quote = this.ReadChar();
            char whacker = '`';
            LastWasQuoted = true;

            return ReadDelimited( whacker, st );
        }

        //
        // parses out a quoted string (bracket)
        //
        private string ReadBracketQuoted(SqlBuilder st) {
            char quote = this.ReadChar();
            char whacker = ']';

            if ( quote == '"' || quote == '\'' ) {
                whacker = quote;
            }
            
            LastWasQuoted = true;
            return ReadDelimited(whacker, st);
        }

        //
        // delimites and returns a special character token
        //
        private string ReadDelimited(char delim, SqlBuilder st) {
        
            // This is the position of the opening delimiter, used in the error message.
            int start = (mPos - 1);
            bool foundTerm = false;
            bool foundEscape = false;
            bool foundSelfEscape = false;

            st.W( 0 );

            while (!IsAtEnd())
            {
                char cVal = this.ReadChar();
                bool termChar = cVal == delim;

                // The character after the escape character is copied as is, even if it is the
                // delimiter.
                if ( foundEscape ) {
                    st.NM( cVal );
                    foundEscape = false;
                }
                else if ( termChar ) {
                    // A doubled delimiter stands for one delimiter character, so 'it''s' gives
                    // it's. The flag skips the second delimiter of the pair.
                    if (!IsAtEnd() && (CurrentChar() == delim || foundSelfEscape))
                    {
                        if (!foundSelfEscape)
                        {
                            st.NM(cVal);
                        }
                        //Toggle the check for self escaping terminators on each term char
                        foundSelfEscape = !foundSelfEscape;
                        continue;
                    }
                    foundTerm = true;
                    break;

                }
                else if ( cVal == mQuote ) {
                    foundEscape = true;
                }
                else {
                    st.NM( cVal );
                }
            }

            // A quote with no closing delimiter always raises a syntax error.
            if ( !foundTerm ) {
                throw CreateSyntaxError(ErrorFormatter.q("Could not find expected closing quote character {0} matching the one found at position {1}", delim, start));
            }

            return st.ToString();
        }

        //
        // Return the character at the current position
        //
        private char CurrentChar() {
            // There is no bounds check. Callers test IsAtEnd before calling.
            char cVal = mSql[mPos];

            return cVal;
        }

        //
        // Does the character end a literal?
        //
        private bool IsLiteralTerminator( char cVal ) {
            bool retVal;

            if ( char.IsLetterOrDigit( cVal ) ) {
                retVal = false;
            }
            else if ( IsLiteralStart( cVal ) ) {
                retVal = false;
            }
            else {
                retVal = true;
            }

            return retVal;
        }

        //
        // Does the character end a name?
        //
        private bool IsNameTerminator( char cVal ) {
            bool retVal;

            if (char.IsLetterOrDigit(cVal))
            {
                retVal = false;
            }
            else
            {
                // Letters, digits and "$@:#_" continue a name. Every other character ends it.
                retVal = "$@:#_".IndexOf(cVal) < 0;
            }
            return retVal;
        }

        //
        // is the character a starting character for a word?
        //
        private bool IsWordStart( char cVal ) {
            bool retVal;

            if ( char.IsLetter( cVal ) ) {
                retVal = true;
            }
            else if ( cVal == '"' ) {
                retVal = true;
            }
            else {
                retVal = "#$@:_[*`".IndexOf( cVal ) >= 0;
            }
            return retVal;
        }

        //
        // is the character a starting character for a literal?
        //
        private bool IsLiteralStart( char cVal ) {
            bool retVal;

            if ( char.IsLetter( cVal ) ) {
                retVal = true;
            }
            else if ( cVal == '#' ) {
                retVal = true;
            }
            else {
                retVal = ( cVal == '\'' || cVal == '"' );
            }
            return retVal;
        }

        //
        // is this a valid operator character?
        //
        private bool IsOperatorChar( char cVal ) {
            // '*' is listed here, but IsWordStart claims it first, so ReadToken always reads '*'
            // as a word.
            bool retVal = ( "!<=>*,+-%/|&".IndexOf( cVal ) >= 0 );
            return retVal;
        }

        //
        // Has the tokenization pointer reached the end of the string
        //
        public bool IsAtEnd() {
            bool retVal = mPos >= mSql.Length;
            return retVal;
        }

        //
        // Returns the character at the next position for look-ahead
        //
        private char PeekNextChar() {
            // Requires at least one character after the current one, because CurrentChar is read
            // without a bounds check.
            char ch = this.ReadChar();
            ch = CurrentChar();
            Rewind();

            return ch;
        }

        //
        // Is there a character after the current one?
        //
        private bool HasNextChar() {
            this.ReadChar();

            bool retVal;

            if(IsAtEnd())
            {
                Rewind();
                retVal = false;
            }
            else
            {
                Rewind();
                retVal = true;
            }

            return retVal;
        }

        //
        // look at the character [n] places away (and rewind)
        //
        private char PeekCharAt( int n ) {
            char cVal = '\0';

            for ( int ndx = 0; ndx < n; ndx++ ) {
                this.ReadChar();
                cVal = CurrentChar();
            }
            // The position is moved back by the number of steps taken, so the stream is unchanged.
            mPos = mPos - n;
            return cVal;
        }

        //
        // return the next (raw) character
        //
        public char ReadChar()
        {
            // Reading past the end is a syntax error, not an index exception.
            if ( IsAtEnd() ) {
                throw CreateSyntaxError(ErrorFormatter.q("End of input text was reached.", new object[0]));
            }
            return mSql[mPos++];
        }


        //
        // back the pointer up by one (do after a next character)
        //
        protected internal void Rewind() {
            mPos--;
        }

        //
        // Sets the current position in the tokenization stream
        //
        public void SetPosition( int pos ) {
            mPos = pos;
        }

        //
        // Raises a syntax error that includes the statement
        //
        public Exception CreateSyntaxError(string msg) {
            // Throws itself, so "throw CreateSyntaxError(...)" at call sites only satisfies the
            // compiler. The full statement text is added to the message.
            throw ErrorFormatter.I("SqlException", "Malformed SQL Statement: {0}\r\nStatement:{1}", msg, mSql);
        }

        //
        // This routine is used to map final output conditions (simple translations)
        //
        private static TokenKind ClassifyWord( string token ) {
            TokenKind type;

            // Expects an upper-case, non-empty word. Only the listed keywords become RootWord,
            // NULL becomes IsNull, TRUE and FALSE become TrueFalse, a leading '@' becomes Param,
            // and everything else is a plain Word.
            switch (token[0]) {
                case '@' : {
                        type = TokenKind.Param;
                        break;
                    }
                case 'A' : {
                        if ( token.Equals("ASC") ) {
                            type = TokenKind.RootWord;
                        }
                        else {
                            type = TokenKind.Word;
                        }
                        break;
                    }
                case 'C' : {
                        if ( token.Equals("CROSS") ) {
                            type = TokenKind.RootWord;
                        }
                        else if ( token.Equals("COLLATE") ) {
                            type = TokenKind.RootWord;
                        }
                        else if ( token.Equals("CURRENT_DATE") ) {
                            type = TokenKind.RootWord;
                        }
                        else if ( token.Equals("CURRENT_TIMESTAMP") ) {
                            type = TokenKind.RootWord;
                        }
                        else if ( token.Equals("CURRENT_TIME") ) {
                            type = TokenKind.RootWord;
                        }
                        else {
                            type = TokenKind.Word;
                        }
                        break;
                    }
                case 'D' : {
                        if ( token.Equals("DISTINCT") ) {
                            type = TokenKind.RootWord;
                        }
                        else if ( token.Equals("DESC") ) {
                            type = TokenKind.RootWord;
                        }
                        else {
                            type = TokenKind.Word;
                        }
                        break;
                    }
                case 'E' : {
                        if ( "EXCEPT".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else if ( "EXISTS".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else {
                            type = TokenKind.Word;
                        }
                        break;
                    }
                case 'F' : {
                        if ( "FROM".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else if ( "FALSE".Equals(token) ) {
                            type = TokenKind.TrueFalse;
                        }
                        else {
                            type = TokenKind.Word;
                        }
                        break;
                    }
                case 'G' : {
                        if ( "GROUP".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else {
                            type = TokenKind.Word;
                        }
                        break;
                    }
                case 'H' : {
                        if ( "HAVING".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else {
                            type = TokenKind.Word;
                        }
                        break;
                    }
                case 'I' : {
                        if ( "INNER".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else if ( "INTERSECT".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else if ( "IS".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else if ( "INTO".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else if ( "INTERVAL".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else {
                            type = TokenKind.Word;
                        }
                        break;
                    }
                case 'J' : {
                        if ( "JOIN".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else {
                            type = TokenKind.Word;
                        }
                        break;
                    }
                case 'L' : {
                        if ( "LIMIT".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else if ( "LIKE".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else if ( "LOCALTIME".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else if ( "LOCALTIMESTAMP".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else {
                            type = TokenKind.Word;
                        }
                        break;
                    }
                case 'M' : {
                        if ( "MINUS".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else {
                            type = TokenKind.Word;
                        }
                        break;
                    }
                case 'N' : {
                        if ( "NOT".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else if ( "NATURAL".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else if ( "NULL".Equals( token ) ) {
                            type = TokenKind.IsNull;
                        }
                        else {
                            type = TokenKind.Word;
                        }
                        break;
                    }
                case 'O' : {
                        if ( "ON".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else if ( "OFFSET".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else if ( "ORDER".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else {
                            type = TokenKind.Word;
                        }
                        break;
                    }
                case 'S' : {
                        if ( "SELECT".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else if ( "SET".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else {
                            type = TokenKind.Word;
                        }
                        break;
                    }
                case 'P' : {
                        if ( "PIVOT".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else if ( "PERCENT".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else {
                            type = TokenKind.Word;
                        }
                        break;
                    }
                case 'T' : {
                        if ( "TRUE".Equals(token) ) {
                            type = TokenKind.TrueFalse;
                        }
                        else if ( "TABLESAMPLE".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else {
                            type = TokenKind.Word;
                        }
                        break;
                    }
                case 'U' : {
                        if ( "UNION".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else if ( "USING".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else if ( "UNPIVOT".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else {
                            type = TokenKind.Word;
                        }
                        break;
                    }
                case 'W' : {
                        if ( "WHERE".Equals(token) ) {
                            type = TokenKind.RootWord;
                        }
                        else {
                            type = TokenKind.Word;
                        }
                        break;
                    }
                default : {
                        type = TokenKind.Word;
                        break;
                    }
            }
            return type;
        }

        //
        // Checks that the string passes the quick check and every character is a valid digit
        //
        private bool IsHexString( string tok ) {
            // quick escape
            if ( StringUtil.vO( tok ) ) {
                // The quick check runs before the per-character loop. Any character that fails vp
                // rejects the whole string.
                return false;
            }

            char[] bytes = tok.ToCharArray();

            foreach (var b in bytes)
            {
                if (!StringUtil.vp(b))
                {
                    return false;
                }
            }

            return true;
        }

        //
        // Comparison operators
        //
        private static string[] m_cmpTags = new string[] { 
          "+", "-", "*", "/", ">", "<", "==", ">=", "<=", "!="
        };

        //
        // Formatting...
        //
        private static System.Globalization.CultureInfo m_culture = System.Globalization.CultureInfo.InvariantCulture;
    }
}
