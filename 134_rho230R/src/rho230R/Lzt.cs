using System;


using System.Globalization;

using rho.io;
using rho.percentb;
using rho.collect;

namespace rho230R {
/// <summary>
/// Class Lzt is used internally to parse SQL text into its individual tokens.
/// </summary>
internal class Lzt {
	// Character set introducers which may precede a quoted string.
	private static string[] charsetPrefixes={"_latin1", "_utf8", "N"};

	// Symbols we know about.
	private static string[] symbols={"+", "-", "*", "/", ">", "<", "==", ">=", "<=", "!="};

	// The query text to parse.
	private string queryText;

	// Position in the query text of the current token being parsed.
	private int position;

	// The next token in the query to parse.
	protected internal LGU cco;

	// Do we need a special lexical analysis phase for field names which
	// can contain ANY characters?
	protected internal bool R;

	// Used by the tokenizer to keep track of its position as it ingests the query text.
	private int mark;

	// Character used to escape characters inside quoted text.
	private readonly char escapeChar;

	// Used for culture invariant number conversions
	private static CultureInfo invariantCulture=CultureInfo.InvariantCulture;

	/// <summary>
	/// Constructor to create an instance which will lexically analyze and then parse the input query text.
	/// </summary>
	/// <param name="text">the query text to by lexically analyzed and then parsed</param>
	/// <param name="escape">the escape character for this query processor</param>
	public Lzt(string text, char escape) {
		queryText=text;
		position=0;
		mark=0;
		cco=LGU.q;
		escapeChar=escape;
	}

	/// <summary>
	/// Getter which returns the parsed token.
	/// </summary>
	/// <returns>the parsed token</returns>
	public LGU V() {
		LGU token=cco;
		return token;
	}

	/// <summary>
	/// Getter which returns the query text being parsed.
	/// </summary>
	/// <returns>the query text</returns>
	public string w() {
		string text=queryText;
		return text;
	}

	/// <summary>
	/// Returns everything from the mark to the last character we've visited, trimmed of
	/// whitespace and semicolons.
	/// </summary>
	/// <returns>the text between the current position and the marker position</returns>
	public string T() {
		int end=position;

		if (position>queryText.Length) {
			end--;
		}

		// When position ran past the end, end is pulled back by one so the substring stays within
		// the text.
		string text=WWx.x(queryText, mark, end).Trim(' ', '\t', '\r', '\n', ';');
		return text;
	}

	/// <summary>
	/// Skips whitespace and sets the mark to the current position.
	/// </summary>
	public void A() {
		SkipWhitespace();
		mark=position;
	}

	/// <summary>
	/// Getter returning the current position of the tokenizer within the query text.
	/// </summary>
	/// <returns>query text parse position</returns>
	public int I() {
		int current=position;
		return current;
	}

	/// <summary>
	/// Strict-ness method which will demand the next token be an identifier.
	/// </summary>
	/// <returns>the identifier token seen next</returns>
	public LGU g() {
		LGU next=B();

		LGU result;

		if (!next.u()&&next.Y!=LUA.q) {
			throw o(LEV.H("Expected identifier but found {0} with value '{1}' instead"
							+" at position {2}.", new object[]{next.Y, next.y, I()}));
		} else {
			result=next;
		}

		return result;
	}

	/// <summary>
	/// Strict-ness method which will require the next token be the given identifier.
	/// </summary>
	/// <param name="identifier">identifier whose presence in the query text is required</param>
	public void V(string identifier) {
		LGU next=B();

		if (next.u()) {
			throw o(LEV.H("Expected {0} but statement ended prematurely.", new object[]{identifier}));
		}

		if (!next.N(identifier)) {
			throw o(LEV.H("Expected identifier but found {0} with value '{1}' instead"
					+" at position {2}.", new object[]{next.Y, next.y, I()}));
		}
	}

	/// <summary>
	/// Strict-ness method which will require the next token be the given symbol.
	/// </summary>
	/// <param name="symbol">text of symbol whose presence in the query text is required</param>
	public void s(string symbol) {
		LGU next=B();

		if (next.u()) {
			throw o(LEV.H("Expected {0} but statement ended prematurely.", new object[]{symbol}));
		}

		if (!next.K(symbol)) {
			throw o(LEV.H("Expected token '{0}' but found {1} with value '{2}' instead"
					+" at position {3}.", new object[]{symbol, next.Y, next.y, I()}));
		}
	}

	/// <summary>
	/// Reads the next token in the query text, categorizes it and advances the tokenizer.
	/// </summary>
	/// <returns>the next token</returns>
	public virtual LGU B() {
		// Take a bite out of the whitespace.
		SkipWhitespace();

		char current;

		if (wU()) {
			cco=LGU.q;
			R=false;

			return LGU.q;
		}
		current=CurrentChar();

		cco=LGU.q;
		R=false;

		// Skip a character set introducer directly in front of a quoted string.
		foreach (string prefix in charsetPrefixes) {
			// Each introducer is tried from the same start; if it is not followed directly by a
			// single quote, position is reset so the word can still be read as an identifier.
			int start=position;
			int matched=0;
			int length=prefix.Length;

			do {
				if (wU()) {
					break;
				}

				current=wg();

				if (current!=prefix[matched]) {
					break;
				}
			} while (++matched<length);

			// The introducer is consumed only when a single quote follows at once, e.g. _utf8'x'
			// leaves position on the quote.
			if (matched==length&&!wU()&&'\''==CurrentChar()) {
				current=CurrentChar();
				break;
			}

			position=start;
		}

		// Tests run in this order, so a letter goes to ReadIdentifier before IsStringLiteralStart,
		// and '-' followed by a digit becomes a number before the comment or operator checks.
		if ('?'==current) {
			wg();
			cco=LGU.cay;
		} else if (IsIdentifierStart(current)) {
			cco=ReadIdentifier();
		} else if (IsStringLiteralStart(current)) {
			cco=ReadStringLiteral();
		} else if (char.IsDigit(current)||(('-'==current)&&char.IsDigit(PeekNextChar()))||(('.'==current)&&char.IsDigit(PeekNextChar()))) {
			cco=J();
		} else if (('/'==current)&&('*'==PeekNextChar())) { // Comment tokens begin...
			wg();
			wg();

			cco=ReadBlockComment();

			// Proceed to process the next token.
			cco=B();
		} else if ((('-'==current)&&('-'==PeekNextChar()))||(('/'==current)&&('/'==PeekNextChar()))) {
			wg();
			wg();

			cco=ReadLineComment();

			// Proceed to process the next token.
			cco=B();
		} else if (IsOperatorStart(current)) {
			cco=ReadOperator();
		} else if ('('==current) {
			wg();
			cco=LGU.U;
		} else if (')'==current) {
			wg();
			cco=LGU.M;
		} else if ('.'==current) {
			wg();
			cco=LGU.l;
		} else if (';'==current) {
			// A semicolon ends the statement and yields the same end token as running out of text.
			wg();
			cco=LGU.q;
		} else if ('{'==current) {
			wg();
			cco=LGU.P;
		} else if ('}'==current) {
			wg();
			cco=LGU.s;
		} else {
			throw o(LEV.H("Unknown token {0} encountered during parsing at position {1}",
					new object[]{current, position}));
		}

		LGU token=cco;
		return token;
	}

	/// <summary>
	/// Returns the next token in the query text without permanently advancing the
	/// tokenizer.  In other words, repeatedly called, it will return the same token
	/// on every invocation.
	/// </summary>
	/// <returns>the next token in the statement's text without advancing the tokenizer</returns>
	public LGU H() {
		// Position and the current token are restored after the read so peeking leaves the
		// tokenizer as it was; the flag R is not restored.
		int savedPosition=position;
		LGU savedToken=cco;
		LGU next=B();
		position=savedPosition;
		cco=savedToken;

		LGU result=next;
		return result;
	}

	/// <summary>
	/// Method which returns the next n tokens in the query text as an array without permanently
	/// advancing the tokenizer.  In other words, repeatedly called, it will return the same tokens
	/// on every invocation.
	/// </summary>
	/// <param name="count">the number of tokens to advance beyond the current position</param>
	/// <returns>array of the next n tokens in the query text, doesn't advance the tokenizer</returns>
	public LGU[] c(int count) {
		// Reads count tokens and then rewinds; past the end of the text the remaining slots hold
		// the end token.
		int savedPosition=position;
		LGU savedToken=cco;
		LGU[] tokens=new LGU[count];

		int index=0;

		while (count-- >0) {
			tokens[index++]=B();
		}

		position=savedPosition;
		cco=savedToken;

		LGU[] result=tokens;
		return result;
	}

	/// <summary>
	/// Static utility method which, given a database value, attempts to parse it from its native
	/// type and return the text portion of it in a form which can be used to update the query text.
	/// </summary>
	/// <param name="value">database native value to be converted to query text</param>
	/// <param name="options">unused</param>
	/// <returns>query text version of the given native value, useful for replacing '?' placeholders</returns>
	public static string P(LUD value, LOV options) {
		string result;

		if (value!=null) {
			// Values of kind t are wrapped in single quotes without escaping their contents.
			if (value.P()==LUV.t) {
				result="'"+value.s(null)+"'";
			} else if (value.P()==LUV.k) {
				string raw=value.s("");
				WWM builder=new WWM("'");

				for (int i=0; i<raw.Length; i++) {
					char ch=raw[i];

					// Backslashes and single quotes are doubled, so it's becomes 'it''s' and a\b
					// becomes 'a\\b'.
					if (ch=='\\') {
						builder.kW('\\');
					} else if (ch=='\'') {
						builder.kW('\'');
					}

					builder.kW(ch);
				}

				builder.kW("'");

				result=builder.ToString();
			} else {
				// Any other kind is inserted without quotes.
				result=value.s("");
			}
		} else {
			result=null;
		}
		return result;
	}

	/// <summary>
	/// Utility method to consume all whitespace.
	/// </summary>
	private void SkipWhitespace() {
		while (!wU()) {
			char ch=wg();

			// A null character counts as whitespace; the first other character is pushed back so
			// it is read as part of the next token.
			if (!char.IsWhiteSpace(ch)&&ch!='\0') {
				wR();
				break;
			}
		}
	}

	/// <summary>
	/// Usually used to consume an identifier but could also return a constant (true/false).
	/// </summary>
	/// <returns>an identifier or constant</returns>
	private LGU ReadIdentifier() {
		char ch=CurrentChar();
		LGU token=null;

		// Quoted names keep their delimiters on the token and are always classed as plain
		// identifiers, never as keywords.
		if ('['==ch) {
			token=new LGU(ReadBracketQuoted(), true, "[", "]", LUA.q);
		} else if ('\"'==ch) {
			token=new LGU(ReadDoubleQuoted(), true, "\"", "\"", LUA.q);
		} else if (('`'==ch)) {
			token=new LGU(ReadBacktickQuoted(), true, "`", "`", LUA.q);
		} else if ('*'==ch) { // Easy to process...
			token=new LGU(wg().ToString(), LUA.q);
		} else {
			WWM builder=new WWM();

			while (!wU()) {
				ch=wg();

				if (char.IsWhiteSpace(ch)) {
					wR();
					break;
				} else if (ch=='.') {
					wR();
					break;
				} else if (IsIdentifierTerminator(ch)) {
					wR();
					break;
				}

				builder.kW(ch);
			}

			string text=builder.ToString();

			// The word is upper-cased before lookup, so keywords match in any case; the token
			// keeps the original text.
			token=new LGU(text, ClassifyWord(text.ToUpperInvariant()));
		}

		LGU result=token;
		return result;
	}

	/// <summary>
	/// Usually used to consume a string literal or a number.
	/// </summary>
	/// <returns>a string literal or number</returns>
	private LGU ReadStringLiteral() {
		char ch=CurrentChar();

		if ('\''==ch) {
			// A single- or double-quoted literal is read by ReadBracketQuoted, which picks the
			// closing character from the opening one.
			return new LGU(ReadBracketQuoted(), true, "'", "'", LUA.N);
		} else if ('"'==ch) {
			return new LGU(ReadBracketQuoted(), true, "\"", "\"", LUA.N);
		}

		WWM builder=new WWM();

		while (!wU()) {
			ch=wg();

			// Whitespace ending a literal is consumed rather than pushed back, unlike other
			// terminators.
			if (char.IsWhiteSpace(ch)) {
				break;
			}

			if (IsLiteralTerminator(ch)) {
				wR();
				break;
			}

			builder.kW(ch);
		}

		// If nothing was gathered the end token is returned instead of an empty literal.
		LGU token=builder.K()>0 ? new LGU(builder.ToString(), LUA.N) : LGU.q;
		return token;
	}

	/// <summary>
	/// Used solely to consume doubles, floats, and numbers since I need to handle
	/// exponents to signify scientific notation.
	/// </summary>
	/// <returns>a number</returns>
	public virtual LGU J() {
		LGU token=LGU.q;
		WWM builder=new WWM();
		bool numeric=true;
		bool exponent=false;

		while (!wU()) {
			char ch=wg();

			// An E or e after at least one numeric character marks an exponent, so a following
			// sign stays in the number, as in 1e-5.
			if (builder.K()>0&&numeric&&('E'==ch||'e'==ch)) {
				exponent=true;
			}

			if (!char.IsDigit(ch)&&'.'!=ch&&builder.K()>0) {
				numeric=false;
			}

			bool sign=exponent&&('+'==ch||'-'==ch);

			// The first character is always taken, so a leading '-' or '.' starts the number;
			// after that only letters, digits, '.' and an exponent sign continue it.
			if (','==ch||')'==ch||'='==ch||';'==ch||!(builder.K()<=0||'.'==ch||char.IsLetterOrDigit(ch)||sign)) {
				wR();
				break;
			}

			if (char.IsWhiteSpace(ch)) {
				break;
			}

			builder.kW(ch);
		}

		if (builder.K()>0) {
			string text=builder.ToString();

			try {
				// Text starting 0x is a number only when all characters after the prefix are hex
				// digits; otherwise it is kept as a literal.
				if (text.StartsWith("0x")) {
					if (IsHexDigits(WWx.x(text, 2))) {
						token=new LGU(builder.ToString(), LUA.k);
					} else {
						token=new LGU(builder.ToString(), LUA.N);
					}
				} else {
					double number=KO.y(text, 0D, invariantCulture);

					// A value like .5 is rewritten with the invariant culture as 0.5 so the token
					// has a leading digit; other numbers keep their text.
					if (text.StartsWith(".")&&0D!=number) {
						NumberFormatInfo format=invariantCulture.NumberFormat;
						string normalized=number.ToString(null, format);
						token=new LGU(normalized, LUA.k);
					} else {
						token=new LGU(text, LUA.k);
					}
				}
			} catch (Exception) {
				token=new LGU(builder.ToString(), LUA.N);
			}
		}
		LGU result=token;
		return result;
	}

	/// <summary>
	/// Used solely to consume multiline comments not within quoted strings.
	/// </summary>
	/// <returns>a comment</returns>
	private LGU ReadBlockComment() {
		LGU token=LGU.q;
		WWM builder=new WWM();

		while (!wU()) {
			char ch=wg();

			if ('*'==ch&&('/'==CurrentChar())) {
				wg();
				break;
			}

			builder.kW(ch);
		}

		if (builder.K()>0) {
			token=new LGU(builder.ToString(), LUA.F);
		}

		LGU result=token;
		return result;
	}

	/// <summary>
	/// Used solely to consume single line comments not within quoted strings.
	/// </summary>
	/// <returns>a comment</returns>
	private LGU ReadLineComment() {
		LGU token=LGU.q;
		WWM builder=new WWM();

		while (!wU()) {
			char ch=wg();

			// A CRLF pair is consumed as one line end; a lone CR or LF ends the comment too.
			if ((ch=='\r')&&!wU()&&('\n'==CurrentChar())) {
				wg();
				break;
			}

			if ('\n'==ch||'\r'==ch) {
				break;
			}

			builder.kW(ch);
		}

		if (builder.K()>0) {
			token=new LGU(builder.ToString(), LUA.F);
		}

		LGU result=token;
		return result;
	}

	/// <summary>
	/// Used to consume operators within the query text not within quotes.
	/// </summary>
	/// <returns>an operator</returns>
	private LGU ReadOperator() {
		if (wU()) {
			return LGU.q;
		}

		char first=wg();
		char second;
		bool twoChar=false;

		switch(first) {
		case '!':
		case '<':
		case '>':
		case '=':
		case '|':
			twoChar=true;

			break;
		default:

			break;
		}

		// At the end of the text a possible two-character operator is returned as one character.
		if (twoChar&&!wU()) {
			second=wg();

			if (first=='|'&&('|'==second)) { // This is a string concatenation!
				return new LGU(first+""+second, LUA.B);
			} else if (first=='!'&&('='==second)) {
				return new LGU(first+""+second, LUA.B);
			} else if (first=='<'&&('>'==second)) {
				return new LGU(first+""+second, LUA.B);
			} else if (first=='<'&&('='==second)) {
				// After <= a third character is read to recognise <=>; if it is not '>' position
				// is reset to before it.
				int saved=I();

				char third=wg();

				if ('>'==third) {
					return new LGU(first+""+second+""+third, LUA.B);
				}

				K(saved);

				return new LGU(first+""+second, LUA.B);
			} else if (first=='>'&&('='==second)) {
				return new LGU(first+""+second, LUA.B);
			} else if (first=='='&&('='==second)) {
				return new LGU(first+""+second, LUA.B);
			}

			// The second character did not form a known pair, so it is pushed back and only the
			// first is returned.
			wR();
		}

		return new LGU(first+"", LUA.B);
	}

	/// <summary>
	/// Consumes a name enclosed in double quotes.
	/// </summary>
	/// <returns>the name without its quotes</returns>
	private string ReadDoubleQuoted() {
		wg();
		char closing='\"';

		R=true;
		string text=ReadUntilQuote(closing);

		return text;
	}

	/// <summary>
	/// Consumes a name enclosed in backticks.
	/// </summary>
	/// <returns>the name without its quotes</returns>
	private string ReadBacktickQuoted() {
		wg();
		char closing='`';

		R=true;
		string text=ReadUntilQuote(closing);

		return text;
	}

	/// <summary>
	/// Consumes text enclosed in square brackets, or in single or double quotes.
	/// </summary>
	/// <returns>the text without its enclosing characters</returns>
	private string ReadBracketQuoted() {
		char opening=wg();
		char closing=']';

		if (opening=='"'||opening=='\'') {
			closing=opening;
		}

		R=true;
		string text=ReadUntilQuote(closing);

		return text;
	}

	private string ReadUntilQuote(char closing) {
		WWM builder=new WWM();
		// Points at the opening character, used in the error message.
		int start=position-1;

		bool closed=false;
		bool escaped=false;
		bool doubled=false;

		while (!wU()) {
			char ch=wg();

			// The character after the escape character is taken as is, even if it is the closing
			// character.
			if (escaped) {
				builder.kW(ch);

				escaped=false;
			} else if (ch==closing) { // Could be an escape or it might be the escaped and containing quote.
				// A closing character ends the text unless the next character is the same one; a
				// doubled closing character stands for one literal copy, so "a""b" yields a"b.
				if (wU()||(CurrentChar()!=closing&&!doubled)) {
					closed=true;
					break;
				}

				if (!doubled) {
					builder.kW(ch);
				}

				// doubled flips on the first of a pair and off on the second, so the second copy
				// is skipped and the pair adds one character.
				doubled=!doubled;
			} else if (ch==escapeChar) {
				escaped=true;
			} else {
				builder.kW(ch);
			}
		}

		// Running out of text before a closing character is an error.
		if (!(closed)) {
			throw o(LEV.H("Could not find expected closing quote character {0} matching the one found at position {1}", new object[]{closing, start}));
		}

		string text=builder.ToString();
		return text;
	}

	/// <summary>
	/// Can't be called at the end of the query text, if so, an exception is thrown.
	/// </summary>
	/// <returns>the next character</returns>
	private char CurrentChar() {
		// Reads without bounds checks; callers must test wU first or indexing throws.
		char ch=queryText[position];
		return ch;
	}

	/// <summary>
	/// Determines if the given character should cease literal parsing.
	/// </summary>
	/// <param name="ch">character to test for being the end of a token</param>
	/// <returns>whether the given char is the end of a token or not</returns>
	private bool IsLiteralTerminator(char ch) {
		bool result;

		if (char.IsLetterOrDigit(ch)) {
			result=false;
		} else if (IsStringLiteralStart(ch)) {
			result=false;
		} else {
			result=true;
		}

		return result;
	}

	/// <summary>
	/// Determines if the given character should cease an identifier's processing.
	/// </summary>
	/// <param name="ch">character to test for being the end of a token</param>
	/// <returns>whether the given char is the end of a token or not</returns>
	private bool IsIdentifierTerminator(char ch) {
		bool result;

		if (char.IsLetterOrDigit(ch)) {
			result=false;
		} else {
			// $, @, :, # and _ may appear inside an identifier along with letters and digits.
			result="$@:#_".IndexOf(ch)<0;
		}

		return result;
	}

	/// <summary>
	/// Determines whether the given character can be the beginning of an identifier.
	/// </summary>
	/// <param name="ch">the character to be tested</param>
	/// <returns>whether the given char can be the beginning of an identifier</returns>
	private bool IsIdentifierStart(char ch) {
		bool result;

		if (char.IsLetter(ch)) {
			result=true;
		} else if ('\"'==ch) {
			result=true;
		} else {
			// '*' starts an identifier here, so it is read as a one-character identifier, not an
			// operator.
			result="#$@:_[*`".IndexOf(ch)>=0;
		}

		return result;
	}

	/// <summary>
	/// Determines whether the given character can be the beginning of a StringLiteral.
	/// </summary>
	/// <param name="ch">the character to be tested</param>
	/// <returns>whether the given char can be the beginning of a StringLiteral</returns>
	private bool IsStringLiteralStart(char ch) {
		bool result;

		if (char.IsLetter(ch)) {
			result=true;
		} else if ('#'==ch) {
			result=true;
		} else {
			result='\''==ch||'"'==ch;
		}

		return result;
	}

	/// <summary>
	/// Determines whether the given character can be the beginning of an operator.
	/// </summary>
	/// <param name="ch">the character to be tested</param>
	/// <returns>whether the given char can be the beginning of an operator</returns>
	private bool IsOperatorStart(char ch) {
		// '*' is listed but is caught first by IsIdentifierStart in B.
		bool result="!<=>*,+-%/|&".IndexOf(ch)>=0;
		return result;
	}

	/// <summary>
	/// Tests to see if there are any characters left in the query text to be lexed.
	/// </summary>
	/// <returns>are we at the end of the query text</returns>
	public bool wU() {
		bool atEnd=position>=queryText.Length;
		return atEnd;
	}

	/// <summary>
	/// Utility method to look at the character after the current one in the query text
	/// without consuming it, which is quite useful when determining lexical
	/// type without being destructive.
	/// </summary>
	/// <returns>the character after the current one without advancing the tokenizer</returns>
	private char PeekNextChar() {
		// Must not be called on the last character: CurrentChar would then index past the end.
		char ch=wg();
		ch=CurrentChar();

		wR();

		char result=ch;
		return result;
	}

	/// <summary>
	/// Utility method to seamlessly return the next character in the query text
	/// and advance the tokenizer.
	/// </summary>
	/// <returns>the next character in the query text with tokenizer advancement</returns>
	public char wg() {
		if (wU()) {
			throw o(LEV.H("End of input text was reached.", new object[0]));
		}

		char ch=queryText[position];
		position++;

		return ch;
	}

	/// <summary>
	/// Utility method to decrement the tokenizer's pointer for the
	/// query text.
	/// </summary>
	protected internal void wR() {
		// Only valid right after wg has consumed a character; it does not check for going below
		// zero.
		position--;
	}

	/// <summary>
	/// Utility method to set the tokenizer's position within the query text.
	/// </summary>
	/// <param name="newPosition">the position within the statement text to set the tokenizer state</param>
	public void K(int newPosition) {
		position=newPosition;
	}

	/// <summary>
	/// Throws the given query text malformation reason as an exception.
	/// </summary>
	/// <param name="reason">what was wrong with the query text</param>
	/// <returns>never returns; the exception is always thrown</returns>
	public Exception o(string reason) {
		// Always throws, so callers writing throw o(...) never reach their own throw.
		throw LEV.H("SqlException", "Malformed SQL Statement: {0}\r\nStatement:{1}", new object[]{reason, queryText});
	}

	/// <summary>
	/// Categorizes an upper-cased word as a parameter, keyword, boolean constant, null or
	/// plain identifier.
	/// </summary>
	/// <param name="word">the upper-cased word</param>
	/// <returns>the category of the word</returns>
	private static LUA ClassifyWord(string word) {
		// Expects a non-empty word; an empty string would throw here.
		char first=word[0];

		if ('@'==first) { // A parameter;
			return LUA.Parameter;
		} else if ('A'==first) {
			if (word.Equals("ASC")) {
				return LUA.Keyword;
			}

			return LUA.q;
		} else if ('C'==first) {
			if (word.Equals("CROSS")) {
				return LUA.Keyword;
			} else if (word.Equals("COLLATE")) {
				return LUA.Keyword;
			} else if (word.Equals("CURRENT_DATE")) {
				return LUA.Keyword;
			} else if (word.Equals("CURRENT_TIMESTAMP")) {
				return LUA.Keyword;
			} else if (word.Equals("CURRENT_TIME")) {
				return LUA.Keyword;
			}

			return LUA.q;
		} else if ('D'==first) {
			if (word.Equals("DISTINCT")) {
				return LUA.Keyword;
			} else if (word.Equals("DESC")) {
				return LUA.Keyword;
			}

			return LUA.q;
		} else if ('E'==first) {
			if ("EXCEPT".Equals(word)) {
				return LUA.Keyword;
			} else if ("EXISTS".Equals(word)) {
				return LUA.Keyword;
			}

			return LUA.q;
		} else if ('F'==first) {
			if ("FROM".Equals(word)) {
				return LUA.Keyword;
			} else if ("FALSE".Equals(word)) {
				return LUA.K;
			}

			return LUA.q;
		} else if ('G'==first) {
			if ("GROUP".Equals(word)) {
				return LUA.Keyword;
			}

			return LUA.q;
		} else if ('H'==first) {
			if ("HAVING".Equals(word)) {
				return LUA.Keyword;
			}

			return LUA.q;
		} else if ('I'==first) {
			if ("INNER".Equals(word)) {
				return LUA.Keyword;
			} else if ("INTERSECT".Equals(word)) {
				return LUA.Keyword;
			} else if ("IS".Equals(word)) {
				return LUA.Keyword;
			} else if ("INTO".Equals(word)) {
				return LUA.Keyword;
			} else if ("INTERVAL".Equals(word)) {
				return LUA.Keyword;
			}

			return LUA.q;
		} else if ('J'==first) {
			if ("JOIN".Equals(word)) {
				return LUA.Keyword;
			}

			return LUA.q;
		} else if ('L'==first) {
			if ("LIMIT".Equals(word)) {
				return LUA.Keyword;
			} else if ("LIKE".Equals(word)) {
				return LUA.Keyword;
			} else if ("LOCALTIME".Equals(word)) {
				return LUA.Keyword;
			} else if ("LOCALTIMESTAMP".Equals(word)) {
				return LUA.Keyword;
			}

			return LUA.q;
		} else if ('M'==first) {
			if ("MINUS".Equals(word)) {
				return LUA.Keyword;
			}

			return LUA.q;
		} else if ('N'==first) {
			if ("NOT".Equals(word)) {
				return LUA.Keyword;
			} else if ("NATURAL".Equals(word)) {
				return LUA.Keyword;
			} else if ("NULL".Equals(word)) {
				return LUA.Null;
			}

			return LUA.q;
		} else if ('O'==first) {
			if ("ON".Equals(word)) {
				return LUA.Keyword;
			} else if ("OFFSET".Equals(word)) {
				return LUA.Keyword;
			} else if ("ORDER".Equals(word)) {
				return LUA.Keyword;
			}

			return LUA.q;
		} else if ('S'==first) {
			if ("SELECT".Equals(word)) {
				return LUA.Keyword;
			} else if ("SET".Equals(word)) {
				return LUA.Keyword;
			}

			return LUA.q;
		} else if ('P'==first) {
			if ("PIVOT".Equals(word)) {
				return LUA.Keyword;
			}

			return LUA.q;
		} else if ('T'==first) {
			if ("TRUE".Equals(word)) {
				return LUA.K;
			}

			return LUA.q;
		} else if ('U'==first) {
			if ("UNION".Equals(word)) {
				return LUA.Keyword;
			} if ("USING".Equals(word)) {
				return LUA.Keyword;
			} else if ("UNPIVOT".Equals(word)) {
				return LUA.Keyword;
			}

			return LUA.q;
		} else if ('W'==first) {
			if ("WHERE".Equals(word)) {
				return LUA.Keyword;
			}

			return LUA.q;
		}

		return LUA.q;
	}

	/// <summary>
	/// Determines whether a string consists only of hexadecimal digits.
	/// </summary>
	/// <param name="text">the string to check</param>
	/// <returns>whether or not the string holds only hexadecimal digits</returns>
	private bool IsHexDigits(string text) {
		// An empty hex part, as in 0x alone, is not hex.
		if (KO.jj(text)) {
			return false;
		}

		char[] chars=text.ToCharArray();

		for (int i=0; i<chars.Length; i++) {
			if (!KO.jG(chars[i])) {
				return false;
			}
		}

		return true;
	}
}
} // End of namespace.
