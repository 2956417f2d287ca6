/*
 * Immutable lexical token made of kind, text, a quoted flag and optional prefix and suffix
 * strings. Shared static instances cover the fixed punctuation and operator tokens. Equality and
 * keyword checks ignore letter case, so Equals, Matches and MatchesKeyword all compare text
 * case-insensitively through StringHelper.EqualsIgnoreCase.
 */
using System;

namespace QueryRewriting
{
	public sealed class Token
	{
		/// <summary>
		/// Identifier token with empty text; IsEndOfInput compares against it.
		/// </summary>
		public static Token Empty = new Token("", TokenKind.Identifier);

		public static Token Null = new Token("NULL", TokenKind.Null);

		public static Token Placeholder = new Token("?", TokenKind.Parameter);

		public static Token OpenBrace = new Token("{", TokenKind.OpenBrace);

		public static Token CloseBrace = new Token("}", TokenKind.CloseBrace);

		public static Token OpenParen = new Token("(", TokenKind.OpenParen);

		public static Token CloseParen = new Token(")", TokenKind.CloseParen);

		public static Token Dot = new Token(".", TokenKind.Dot);

		public static Token Equal = new Token("=", TokenKind.Operator);

		public static Token GreaterThan = new Token(">", TokenKind.Operator);

		public static Token GreaterOrEqual = new Token(">=", TokenKind.Operator);

		public static Token LessThan = new Token("<", TokenKind.Operator);

		public static Token LessOrEqual = new Token("<=", TokenKind.Operator);

		public static Token NotEqual = new Token("!=", TokenKind.Operator);

		public static Token Concat = new Token("||", TokenKind.Operator);

		public static Token NotEqualAlt = new Token("<>", TokenKind.Operator);

		public static Token NullSafeEqual = new Token("<=>", TokenKind.Operator);

		public static Token DoubleEqual = new Token("==", TokenKind.Operator);

		public static Token Plus = new Token("+", TokenKind.Operator);

		public static Token Minus = new Token("-", TokenKind.Operator);

		public static Token Star = new Token("*", TokenKind.Operator);

		public static Token Slash = new Token("/", TokenKind.Operator);

		public static Token Percent = new Token("%", TokenKind.Operator);

		public static Token Bang = new Token("!", TokenKind.Operator);

		public static Token Pipe = new Token("|", TokenKind.Operator);

		public readonly TokenKind Kind;

		public readonly string Text;

		public readonly bool IsQuoted;

		public readonly string Prefix;

		public readonly string Suffix;

		public Token(string text, TokenKind kind) : this(text, false, null, null, kind)
		{
		}

		public Token(string text, bool isQuoted, string prefix, string suffix, TokenKind kind)
		{
			this.Kind = kind;
			this.Text = text;
			this.IsQuoted = isQuoted;
			this.Prefix = prefix;
			this.Suffix = suffix;
		}

		/// <summary>
		/// True for any token that Equals treats as Empty: kind Identifier and text equal to
		/// Empty's text, ignoring case.
		/// </summary>
		public bool IsEndOfInput()
		{
			bool result = Equals(Token.Empty);
			return result;
		}

		public override string ToString()
		{
			string result = this.Text;
			return result;
		}

		/// <summary>
		/// Quoted identifiers and non-identifier kinds never match, so a quoted identifier reading
		/// "SELECT" is not taken as a keyword.
		/// </summary>
		public bool MatchesKeyword(string keyword)
		{
			bool result;
			bool flag = this.Kind != TokenKind.Identifier;
			if (flag)
			{
				result = false;
			}
			else
			{
				bool quoted = this.IsQuoted;
				if (quoted)
				{
					result = false;
				}
				else
				{
					result = StringHelper.EqualsIgnoreCase(this.Text, keyword);
				}
			}
			return result;
		}

		/// <summary>
		/// Starts from 7 and folds in the kind and the lower-cased text, multiplying by 97 at each
		/// step. Lower-casing follows the case-insensitive text comparison in Equals.
		/// </summary>
		public override int GetHashCode()
		{
			int num = 7;
			num = 97 * num + this.Kind.GetHashCode();
			num = 97 * num + this.Text.ToLower().GetHashCode();
			int result = num;
			return result;
		}

		/// <summary>
		/// Two tokens are equal when their text matches ignoring case and their kinds are the same.
		/// A plain string is compared to the text alone, ignoring kind. Any other object, or null,
		/// gives false.
		/// </summary>
		public override bool Equals(object value)
		{
			bool result = value is Token;
			bool flag = result;
			bool result2;
			if (flag)
			{
				Token other = (Token)value;
				result2 = (StringHelper.EqualsIgnoreCase(this.Text, other.Text) && other.Kind == this.Kind);
				return result2;
			}
			result = !(value is string);
			flag = !result;
			if (flag)
			{
				string text = (string)value;
				result2 = StringHelper.EqualsIgnoreCase(this.Text, text);
			}
			else
			{
				result2 = false;
			}
			return result2;
		}

		public bool Matches(string text)
		{
			bool result = StringHelper.EqualsIgnoreCase(this.Text, text);
			return result;
		}

		public bool IsTerminal()
		{
			bool result = Equals(Token.Placeholder) || this.Kind == TokenKind.Parameter || (this.Kind == TokenKind.Identifier && this.Text.StartsWith("@") && !this.IsQuoted);
			return result;
		}
	}
}
