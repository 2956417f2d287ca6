/*
 * Splits an expression string into tokens, one per call. NextToken reads from the saved position,
 * returns the token text and records its kind, which GetTokenType reports afterwards. Values are
 * runs of digits, letters, '.' and '@'. Operators are one character or a known two-character pair.
 * With option bit 1 set, text in single or double quotes becomes a string token with backslash
 * escapes. The words true and false, in any case, come back as "1" and "0".
 */
using System;
using System.Text;
using System.Linq;
using System.Data.Common;

namespace QueryRewriting {
    internal sealed class ExpressionTokenizer {
        /// <summary>
        /// Bit in the options value that turns on quote handling in NextToken.
        /// </summary>
        private const int QuoteOption = 1;
        /// <summary>
        /// Token kinds stored in tokenType; it stays TokenNone until NextToken meets its first
        /// significant character.
        /// </summary>
        private const int TokenNone = -1;
        private const int TokenOperator = 1;
        private const int TokenValue = 2;
        private const int TokenString = 3;

        private string expression;
        private int position;
        private int tokenType;
        private int options = 0;

        public ExpressionTokenizer(string sExpr, int iOptions) {
            expression = StringUtil.uk(sExpr);
            position = 0;
            tokenType = TokenNone;
            options = iOptions;
        }

        //
        // Returns true if there is another token
        //
        public bool HasMore() {
            return (!StringUtil.uu(expression) && (position < expression.Length));
        }

        //
        // Returns the next token
        //
        public string NextToken() {
            if (!HasMore()) {
                return null;
            }
            // The kind is reset on each call. A call that meets only whitespace up to the end
            // returns an empty string with the kind still TokenNone.
            tokenType = TokenNone;
            char c;
            // Quote states: 0 outside quotes, 1 inside single quotes, 2 inside double quotes.
            // States 3 and 4 mean just after a backslash inside single and double quotes.
            int nState = 0;
            StringBuilder sCurrent = new StringBuilder();
            while (position < expression.Length) {
                if (((options & QuoteOption) != 0)) {
                    c = expression[position];
                    // Outside quotes, an opening quote is consumed and not kept. Any other
                    // character falls through to the ordinary rules below.
                    if (nState == 0) {
                        switch (c) {
                            case '\'': {
                                nState = 1;
                                break;
                            }
                            case '\"': {
                                nState = 2;
                                break;
                            }
                            default: {
                                break;
                            }
                        }
                        if (nState != 0) {
                            position++;
                            continue;
                        }
                    } else {
                        // A backslash is dropped and the next character is kept as written, even a
                        // quote, so the input 'it\'s' yields it's.
                        if ((c == '\\') && nState != 3 && nState != 4) {
                            if (nState == 1)
                                nState = 3;
                            else if (nState == 2)
                                nState = 4;
                            position++;
                            continue;
                        }
                        // Only the matching quote closes the token; a quote of the other kind
                        // inside is kept as text.
                        if ((nState == 1) && (c == '\'') || (nState == 2) && (c == '\"')) {
                            // Done
                            position++;
                            if (tokenType == TokenNone) {
                                tokenType = TokenString;
                            }
                            nState = 0;
                            return sCurrent.ToString();
                        }
                        if (nState == 3)
                            nState = 1;
                        if (nState == 4)
                            nState = 2;
                        sCurrent.Append(c);
                        position++;
                        continue;
                    }
                }
                //
                // Skip white space
                //
                c = expression[position];
                if (Char.IsWhiteSpace(c)) {
                } else if ((Char.IsDigit(c)) || (c == '.') || (c == '@')) {
                    if (tokenType == TokenNone)
                        tokenType = TokenValue;
                    if (tokenType == TokenValue) {
                        // A value that starts with '.' gets a leading zero, so .5 becomes 0.5.
                        if ((c == '.') && (sCurrent.Length == 0)) {
                            sCurrent.Append('0');
                        }
                        sCurrent.Append(c);
                    } else if (tokenType == TokenOperator) {
                        return sCurrent.ToString();
                    }
                } else if (Char.IsLetter(c)) {
                    if (tokenType == TokenNone)
                        tokenType = TokenValue;
                    if (sCurrent.Length > 0) {
                        sCurrent.Append(c);
                    } else {
                        // Keywords are tried only at the start of a token and compared
                        // case-insensitively, so TRUE returns "1". MatchKeyword moves the position
                        // past the word.
                        if (MatchKeyword("true")) {
                            return "1";
                        }
                        if (MatchKeyword("false")) {
                            return "0";
                        }
                        // Letters after a started value join it, so x1 and 1x are each one value
                        // token.
                        sCurrent.Append(c);
                    }
                } else {
                    if (tokenType == TokenNone)
                        tokenType = TokenOperator;
                    if (tokenType == TokenOperator) {
                        // An operator is returned as soon as it is read. AppendIfNext adds a
                        // second character for the pairs **, <=, >=, ==, =~, =#, !=, && and ||.
                        sCurrent.Append(c);
                        switch (c) {
                            case '*': {
                                AppendIfNext(sCurrent, '*');
                                break;
                            }
                            case '<': {
                                AppendIfNext(sCurrent, '=');
                                break;
                            }
                            case '>': {
                                AppendIfNext(sCurrent, '=');
                                break;
                            }
                            case '=': {
                                // A lone '=' is rejected. In "a = b" the '=' sits at index 2 and
                                // is followed by a space, so EvaluationException is thrown with
                                // position 3.
                                if (!AppendIfNext(sCurrent, '=')
                                    && !AppendIfNext(sCurrent, '~')
                                    && !AppendIfNext(sCurrent, '#'))
                                    throw new EvaluationException(position + 1, "Unknown operator.");
                                break;
                            }
                            case '!': {
                                AppendIfNext(sCurrent, '=');
                                break;
                            }
                            case '&': {
                                AppendIfNext(sCurrent, '&');
                                break;
                            }
                            case '|': {
                                AppendIfNext(sCurrent, '|');
                                break;
                            }
                            default: {
                                break;
                            }
                        }
                        position++;
                        return sCurrent.ToString();
                    } else {
                        // An operator character that ends a value returns the value without
                        // consuming the operator. So x+1 yields x, + and 1 over three calls.
                        if (tokenType == TokenValue) {
                            return sCurrent.ToString();
                        }
                    }
                }
                position++;
            }
            // End of input returns whatever text was gathered.
            return sCurrent.ToString();
        }

        //
        // Returns the current cursor position
        //
        public int GetPosition() {
            return position;
        }

        //
        // Get's the last token's type
        //
        public int GetTokenType() {
            return tokenType;
        }

        /// <summary>
        /// Compares the next keyword.Length characters in lowercase. The length check keeps
        /// Substring from running past the end of the expression.
        /// </summary>
        private bool MatchKeyword(string keyword) {
            int k = keyword.Length;
            if ((expression.Length >= position + k)
                && (expression.Substring(position, (position + k) - (position)).ToLower().Equals(keyword.ToLower()))) {
                position += k;
                return true;
            }
            return false;
        }

        //
        // Returns true if the next character is b and increments the cursor
        //
        private bool AppendIfNext(StringBuilder sb, char b) {
            // Looks at position + 1 because position still rests on the first operator character.
            // The increment here and the one after the switch together move past both characters.
            if ((position + 1 < expression.Length) && (expression[position + 1] == b)) {
                sb.Append(b);
                position++;
                return true;
            }
            return false;
        }
    }
}
