/*
 * Splits definition text into tokens for Wke's recursive parsers. It keeps one character of
 * lookahead and tracks line and column for error messages. Q() skips whitespace and returns one of
 * three things: a quoted string without its quotes, a single-character token, or a run of other
 * characters. It returns null at end of input. P(String) and the check methods wrap Q() so that a
 * missing or wrong token raises an error naming the line and column. The caller must call P() to
 * close the reader.
 */
using System;
using System.IO;

namespace dds240O {
    /// <summary>
    /// A simplified scanner class for input streams.
    /// </summary>
    internal sealed class Wky : dOt {

        /// <summary>
        /// The reader.
        /// </summary>
        private TextReader reader;

        /// <summary>
        /// The column from the input stream.
        /// </summary>
        private int bufferIndex;

        /// <summary>
        /// The current line from the input stream.
        /// </summary>
        private int line;

        /// <summary>
        /// Flag to indicate that we've reached the end of the file.
        /// </summary>
        private bool eofHasBeenReached;

        /// <summary>
        /// Pushback char.
        /// </summary>
        private char pushback= '\0';

        /// <summary>
        /// Constructs a CharStream.
        /// </summary>
        public Wky() {
            this.bufferIndex = -1;
            this.line = 1;
            this.eofHasBeenReached = false;
            this.pushback= '\0';
        }

        /// <summary>
        /// Constructs a CharStream instance that scans from the given stream.
        /// </summary>
        /// <param name="input">The input stream to use to create a reader.</param>
        public Wky(dmg input) {
            // bufferIndex starts at -1, so the first character read is column 0. line starts at 1.
            this.reader= new StreamReader(input);
            this.bufferIndex = -1;
            this.line = 1;
            this.eofHasBeenReached = false;
            this.pushback= '\0';
        }

        /// <summary>
        /// Closes the reader.
        /// </summary>
        public void P() {
            // A close failure is ignored. The reader is nulled, so a second call does nothing.
            if (this.reader != null) {
                try {
                    this.reader.Close();
                } catch (IOException) {
                }
                this.reader= null;
            }
        }

        /// <summary>
        /// Returns the next syntactic unit on the input stream and
        /// asserts that it is present.
        /// </summary>
        /// <param name="expectedValue">A description of the expected syntactic unit.</param>
        public String P(String expectedValue) {
            String actualValue= Q();
            Q(actualValue, expectedValue);
            return actualValue;
        }

        /// <summary>
        /// Returns the next syntactic unit on the input stream,
        /// skipping all leading whitespace.<p/>
        /// Quoted sequences and unquoted sequences are separate syntactic units.
        /// Unquoted sequences are sequences of characters containing no whitespace
        /// or or single-quote character (').<p/>
        /// Quoted sequences begin and end with a single-quote character.
        /// </summary>
        public String Q() {
            try {
                // EOF is checked twice, because skipping whitespace can itself run into the end of
                // the input.
                if (x()) {
                    return null;
                }
                m();
                if (x()) {
                    return null;
                }
                char c= GetChar();
                // A single quote starts a quoted token. The quotes are dropped, so 'ST' returns
                // ST.
                if (c == '\'') {
                    return ReadQuotedString();
                } else {
                    return ReadUnquotedString(c);
                }
            } catch (IOException ex) {
                throw new WIk(ex);
            }
        }

        /// <summary>
        /// Skip whitespace.
        /// </summary>
        public void m() {
            while (!x()) {
                char ch= PeekChar();
                // PeekChar can hit end of input, so x() is checked again before the peeked
                // character is used. Characters that WXH.U accepts are consumed, and the first
                // other character stays in pushback.
                if (x() || !WXH.U(ch)) {
                    break;
                }
                GetChar();
            }
        }

        /// <summary>
        /// Returns TRUE if the character is a single-character token
        /// that ends an unquoted sequence.
        /// </summary>
        /// <param name="value">The character value to check.</param>
        public bool Q(char value) {
            // True means the character stands alone as a token and ends an unquoted run. That
            // holds for anything both WXH.yg and WXH.yo reject, except '.', which never ends a
            // run.
            if (WXH.yg(value) || WXH.yo(value) || value == '.') {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false if token is null or empty, otherwise whether
        /// it equals the char string.
        /// </summary>
        /// <param name="token">The token to check against.</param>
        /// <param name="charValue">The char value to check against.</param>
        public bool P(String token, String charValue) {
            // Returns false for an empty token before comparing it with IWz.ir.
            if (WXH.g(token)) {
                return false;
            }
            return IWz.ir(token, charValue);
        }

        /// <summary>
        /// Returns TRUE if the input stream has been read to the end.
        /// </summary>
        public bool x() {
            return this.eofHasBeenReached;
        }

        /// <summary>
        /// Throws an exception if the actual value is null or empty.
        /// </summary>
        /// <param name="actualValue">The actual value to compare.</param>
        /// <param name="expectedValue">A description of the expected value.</param>
        public void Q(String actualValue, String expectedValue) {
            if (WXH.g(actualValue)) {
                ThrowPrematureEnd(expectedValue);
            }
        }

        /// <summary>
        /// Throws a premature-end error for an empty token. Otherwise it throws an unexpected-value
        /// error unless IWz.ir says the token equals the expected text.
        /// </summary>
        public void m(String actualValue, String expectedValue) {
            if (WXH.g(actualValue)) {
                ThrowPrematureEnd(expectedValue);
            }
            if (!IWz.ir(actualValue, expectedValue)) {
                ThrowUnexpected(expectedValue, actualValue);
            }
        }

        /// <summary>
        /// Returns the rest of a quoted sequence, that is, everything up to
        /// the next quote character.
        /// </summary>
        private String ReadQuotedString() {
            String result= "";
            while (true) {
                char ch= GetChar();
                // Reaching end of input before the closing quote is an error. No escape for a
                // quote inside the string is recognised.
                if (x()) {
                    ThrowPrematureEnd("quoted string");
                }
                if (ch == '\'') {
                    break;
                } else {
                    result= result.ToString() + ch;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the rest of an unquoted sequence.
        /// The end-of-sequence characters are either whitespace
        /// characters or single-character tokens.
        /// </summary>
        /// <param name="initialCharacter">The initial character to compose the unquoted string sequence.</param>
        private String ReadUnquotedString(char initialCharacter) {
            String result= initialCharacter.ToString();
            // A single-character token is returned alone. Otherwise characters are added until
            // whitespace, end of input or such a token. The stopping character is left in
            // pushback, so with ':' as a token, MIN: yields MIN and then :.
            if (Q(initialCharacter)) {
                return result;
            }
            while (true) {
                char ch= PeekChar();
                if (x()) {
                    break;
                }
                if (WXH.U(ch) || Q(ch)) {
                    break;
                }
                result= result.ToString() + ch;
                GetChar();
            }
            return result;
        }

        /// <summary>
        /// Returns the next character that would be returned by GetChar(), but
        /// does not consume it
        /// </summary>
        private char PeekChar() {
            // pushback is '\0' when empty, so the stored character is returned until GetChar takes
            // it.
            if (this.pushback != '\0') {
                return this.pushback;
            }
            int read= this.reader.Read();
            if (read < 0) {
                this.eofHasBeenReached= true;
                return '\0';
            } else {
                // Line counting happens when a character is first read from the reader, whether by
                // peek or by get. A peeked newline is therefore not counted twice when GetChar
                // later consumes it.
                if (read == 10) {
                    line++;
                    this.bufferIndex= -1;
                }
                this.pushback= (char)read;
                return this.pushback;
            }
        }

        /// <summary>
        /// Returns the next character on the input stream or '\0' if the
        /// end of the stream has been reached.
        /// </summary>
        private char GetChar() {
            // The pushback is taken first and cleared. Only when it is empty is the reader used.
            char buffered= this.pushback;
            this.pushback= '\0';
            if (buffered != '\0') {
                bufferIndex++;
                return buffered;
            } else if (eofHasBeenReached) {
                return '\0';
            } else {
                int read;
                read= this.reader.Read();
                if (read < 0) {
                    this.eofHasBeenReached= true;
                    return '\0';
                } else {
                    if (read == 10) {
                        line++;
                        this.bufferIndex= -1;
                    }
                    bufferIndex++;
                    return (char)read;
                }
            }
        }

        /// <summary>
        /// Throws an exception containing an error
        /// about finding an unexpected value instead of the one
        /// that was expected.
        /// </summary>
        /// <param name="expectedValue">The value that was expected.</param>
        /// <param name="actualValue">The value that was found instead.</param>
        private void ThrowUnexpected(String expectedValue, String actualValue) {
            this.ThrowError("Expected '" + expectedValue + "' but found '" + actualValue + "'.");
        }

        /// <summary>
        /// Throws an exception containing an error
        /// about reaching the end of the file while a value
        /// was expected.
        /// </summary>
        /// <param name="expectedValue">The value that was expected.</param>
        private void ThrowPrematureEnd(String expectedValue) {
            this.ThrowError("Premature end of file while parsing " + expectedValue + ".");
        }

        /// <summary>
        /// Throws an exception containing an error
        /// message and information about where in the file the error
        /// occurred.
        /// </summary>
        /// <param name="message">The message to include in the exception.</param>
        private void ThrowError(String message) {
            // The position added here is the one after the last character consumed.
            message= message + " Line " + line + ", Column " + bufferIndex + ".";
            throw WXH.E(message);
        }
    }
}
