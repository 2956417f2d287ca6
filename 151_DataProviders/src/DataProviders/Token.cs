/*
 * Holds one token: its text, its TokenKind, a quoted flag, and optional prefix and suffix strings,
 * all set in the constructor. Equals and the text tests compare text through SqlFormatter.r, and
 * Equals also requires the same kind when the other side is a Token. Shared static instances cover
 * NULL, ?, braces, parentheses and the dot.
 */
using System;
namespace DataProviders
{
	public sealed class Token
    {
        public static Token Empty = new Token("", TokenKind.IDENTIFIER);
        public static Token Null = new Token("NULL", TokenKind.LITERAL_NULL);
        public static Token Placeholder = new Token("?", TokenKind.PARAM);
        public static Token OpenBrace = new Token("{", TokenKind.OPEN_BRACE);
        public static Token CloseBrace = new Token("}", TokenKind.CLOSE_BRACE);
        public static Token OpenParen = new Token("(", TokenKind.OPEN_PAREN);
        public static Token CloseParen = new Token(")", TokenKind.CLOSE_PAREN);
        public static Token Dot = new Token(".", TokenKind.DOT);
        public readonly TokenKind kind;
        public readonly string text;
        public readonly bool isQuoted;
        public readonly string prefix;
        public readonly string suffix;
        public Token(string text, TokenKind kind) : this(text, false, null, null, kind)
        {
        }
        public Token(string text, bool isQuoted, string prefix, string suffix, TokenKind kind)
        {
            this.kind = kind;
            this.text = text;
            this.isQuoted = isQuoted;
            this.prefix = prefix;
            this.suffix = suffix;
        }
        public bool IsEmpty()
        {
            bool result = this.Equals(Token.Empty);
            return result;
        }
        public override string ToString()
        {
            string result = this.text;
            return result;
        }
        /// <summary>
        /// Only unquoted IDENTIFIER tokens can match; their text is then compared with word through
        /// SqlFormatter.r.
        /// </summary>
        public bool IsWord(string word)
        {
            if (this.kind != TokenKind.IDENTIFIER)
            {
                return false;
            }
            if (this.isQuoted)
            {
                return false;
            }
            return SqlFormatter.r(this.text, word);
        }
        /// <summary>
        /// Mixes the kind and the lower-cased text using the constants 7 and 97. Text must not be
        /// null, or ToLower throws.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 7;
            hash = 97 * hash + this.kind.GetHashCode();
            hash = 97 * hash + this.text.ToLower().GetHashCode();
            int result = hash;
            return result;
        }
        /// <summary>
        /// A Token matches on text through SqlFormatter.r and on kind. A plain string matches on
        /// text alone, so a token of any kind can equal the string "?". Any other object gives
        /// false.
        /// </summary>
        public override bool Equals(object other)
        {
            Token token;
            string value;
            bool result;
            if (other is Token)
            {
                token = (Token)other;
                result = SqlFormatter.r(this.text, token.text) && token.kind == this.kind;
            }
            else if (other is string)
            {
                value = (string)other;
                result = SqlFormatter.r(this.text, value);
            }
            else
            {
                result = false;
            }
            return result;
        }
        public bool HasText(string value)
        {
            bool result = SqlFormatter.r(this.text, value);
            return result;
        }
        public bool IsPlaceholder()
        {
            bool result = this.Equals(Token.Placeholder) || this.kind == TokenKind.PARAM || (this.kind == TokenKind.IDENTIFIER && this.text.StartsWith("@") && !this.isQuoted);
            return result;
        }
    }
}
