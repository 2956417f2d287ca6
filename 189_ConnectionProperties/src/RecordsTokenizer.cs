using System;

namespace ConnectionProperties {
/// <summary>
/// Splits a Bots grammar or record definition file into tokens: words, quoted strings and
/// single delimiter characters.
/// </summary>
internal sealed class RecordsTokenizer : CertificateItemBase {

	private System.IO.TextReader reader;

	private Int32 currentColumn, currentLine;

	private bool EOF;

	/// <summary>
	/// A value of 0 means no character is waiting, so a NUL in the input is not kept as a
	/// lookahead.
	/// </summary>
	private char backup;


	/// <summary>
	/// Creates a new tokenizer without a source.
	/// </summary>
	public RecordsTokenizer() {
		// The column starts at -1 so that the first character read is column 0.
		currentColumn  = -1;
		currentLine    = 1;
		EOF            = false;
		backup         = (char) 0;
	}


	/// <summary>
	/// Creates a new tokenizer that reads the characters of the specified stream.
	/// </summary>
	public RecordsTokenizer(ByteStream stream) {
		this.reader = new System.IO.StreamReader((System.IO.Stream) stream);
		currentColumn  = -1;
		currentLine    = 1;
		EOF            = false;
		backup         = (char) 0;
	}

	public void Close() {
		if (this.reader != null) {
			try {
				// Errors while closing are ignored, and the reader is released either way.
				this.reader.Close();

			} catch (System.IO.IOException) {
			}
			this.reader = null;
		}
	}


	/// <summary>
	/// Reads the next token, which must exist. The method fails with an exception if the next
	/// token is null or empty, which happens when the source file is badly formed.
	/// </summary>
	public string ReadNonEmptyToken(string expected) {
		string token = ReadToken();
		RequireNonEmpty(token, expected);

		string result = token;
		return result;
	}


	/// <summary>
	/// Reads the next token from the current document. If the token is a quoted string the
	/// method returns the string without the quotes. Quoted strings are allowed in order to
	/// encode keywords as in 'binary'. Once the end of file has been reached, null is returned.
	/// </summary>
	public string ReadToken() {
		try {
			if (EOF == true) {
				return null;
			}

			SkipWhitespace();
			if (EOF) {
				return null;
			}
			// Skip all whitespace; reach either the quote or first char.

			char c = ReadChar();
			// Quoted strings have no escapes; everything up to the next single quote is returned
			// without the quotes.
			if (c == '\'') {
				return ReadQuotedString();

			} else {
				return ReadWord(c);
			}

		} catch (System.IO.IOException e) {
			throw new EdiException(e);
		}
	}


	/// <summary>
	/// Skips whitespace characters. When this method ends, the next character to be read is
	/// either the end of file or the first character that is not whitespace.
	/// </summary>
	public void SkipWhitespace() {
		while (!EOF) {
			char ch = PeekChar();
			if (EOF || !EdiStrings.IsWhitespace(ch)) {
				break;
			}
			ReadChar();
		}
	}


	/// <summary>
	/// Returns true for characters that are neither letters, digits nor '.'; such a character
	/// forms a token of its own.
	/// </summary>
	public bool IsWordChar(char c) {
		// The name reads backwards: true means a delimiter, which forms a one-character token.
		bool result;

		if (EdiStrings.IsLetter(c) ||
				EdiStrings.IsDigit(c) ||
				(c == '.')) {

			result = false;
		} else {
			result = true;
		}
		return result;
	}


	/// <summary>
	/// Compares a token with an expected value, ignoring case.
	/// </summary>
	/// <param name="token"> Token to be compared; an empty token never matches. </param>
	/// <param name="expected"> Expected value. </param>
	public bool IsTokenEqual(string token, string expected) {
		bool result;

		// An empty or null token never matches, even an empty expected value.
		if (EdiStrings.IsEmpty(token)) {
			result = false;
		} else {
			result = StringUtil.EqualsIgnoreCase(token, expected);
		}
		
		return result;
	}


	public bool IsEndOfFile() {
		return EOF;
	}


	public void RequireNonEmpty(string token, string expected) {
		if (EdiStrings.IsEmpty(token)) {
			FailPrematureEnd(expected);
		}
	}


	/// <summary>
	/// Checks that the token is not empty and equals the expected value, ignoring case.
	/// Otherwise an exception is thrown.
	/// </summary>
	/// <param name="token">Token to be checked</param>
	/// <param name="expected">Value that is expected</param>
	public void ExpectToken(string token, string expected) {
		if (EdiStrings.IsEmpty(token)) {
			FailPrematureEnd(expected);
		}

		if (!StringUtil.EqualsIgnoreCase(token, expected)) {
			FailUnexpected(expected, token);
		}
	}


	private string ReadQuotedString() {
		string str = "";

		while (true) {
			char ch = ReadChar();
			// End of file before the closing quote is an error.
			if (IsEndOfFile()) {
				FailPrematureEnd("quoted string");
			}

			if (ch == '\'') {
				break;
			}

			str = str + ch;
		} // while not closing quote

		string result = str;
		return result;
	}


	/// <summary>
	/// Processes the next characters until the end of file, whitespace or a delimiter
	/// character is reached. A delimiter character read first is returned on its own.
	/// </summary>
	/// <returns> The next token. </returns>
	private string ReadWord(char ch) {
		string str = string.Concat(ch);

		// A delimiter such as "[" or ":" read first is a token by itself.
		if (IsWordChar(ch)) {
			return str;
		}

		while (true) {
			char q = PeekChar();
			if (IsEndOfFile()) {
				break;
			}

			// A word ends at whitespace or a delimiter, and that character is left unread for the
			// next token.
			if (EdiStrings.IsWhitespace(q) || IsWordChar(q)) {
				break;
			}

			str = str + q;
			ReadChar();
		} // for forever

		string result = str;
		return result;
	}


	/// <summary>
	/// Returns the next character without consuming it.
	/// </summary>
	private char PeekChar() {
		if (backup != (char) 0) {
			return backup;
		}
		Int32 c = this.reader.Read();

		if (c < 0) {
			EOF = true;
			return (char) 0;
		}

		// Line counting happens when a newline is first pulled from the reader, whether by peek or
		// read, so it is counted once.
		if (c == 10) {
			currentLine++;
			currentColumn = -1;
		}
		backup = (char) c;

		return backup;
	}


	/// <summary>
	/// Reads the next character from the reader stream.
	/// </summary>
	private char ReadChar() {
		char c = backup;
		backup = (char) 0;

		// A peeked character is consumed here; only its column is advanced, because its line was
		// already counted when it was peeked.
		if (c != (char) 0) {
			currentColumn++;
			return c;
		}

		if (EOF) {
			return (char) 0;
		}
		Int32 i = this.reader.Read();

		if (i < 0) {
			EOF = true;
			return (char) 0;
		}

		if (i == 10) {
			currentLine++;
			currentColumn = -1;
		}
		currentColumn++;

		return (char) i;
	}


	/// <summary>
	/// Throws an exception indicating that another token was found than the one expected.
	/// </summary>
	/// <param name="expected"> Value expected. </param>
	/// <param name="actual"> Actual value encountered. </param>
	private void FailUnexpected(string expected, string actual) {
		string[] parts = new string[5];
		parts[0] = "Expected '";
		parts[1] = expected;
		parts[2] = "' but found '";
		parts[3] = actual;
		parts[4] = "'.";
		Fail(string.Concat(parts));
	}


	/// <summary>
	/// Throws an exception indicating that the parser expected a token but found EOF instead
	/// </summary>
	/// <param name="expected"> Value expected. </param>
	private void FailPrematureEnd(string expected) {
		Fail("Premature end of file while parsing " + expected + ".");
	}


	/// <summary>
	/// Throws an exception with the specified message and the current line and column.
	/// </summary>
	/// <param name="msg"> Error message. </param>
	private void Fail(string msg) {
		System.Object[] parts = new System.Object[6];

		parts[0] = msg;
		parts[1] = " Line ";
		// Lines are 1-based and columns 0-based.
		parts[2] = currentLine;
		parts[3] = ", Column ";
		parts[4] = currentColumn;
		parts[5] = ".";
		msg = string.Concat(parts);
		throw EdiStrings.CreateException(msg);
	}
}
}
