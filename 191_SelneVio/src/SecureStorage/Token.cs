/*
 * Token holds one lexical unit: its kind, its text and whether it was quoted. Equality ignores
 * letter case, so parser checks such as "from" versus "FROM" match; comparing with a string
 * ignores the kind as well. Keyword tests reject quoted tokens, and Render rewrites parameter
 * tokens using the quoter's prefix.
 */
using System;

namespace SecureStorage
{
	internal class Token
	{
		public static Token Empty = new Token("", TokenKind.IDENTIFIER);
		public static Token Null = new Token("NULL", TokenKind.NULL);
		public static Token Placeholder = new Token("?", TokenKind.IDENTIFIER);
		public static Token OpenBrace = new Token("{", TokenKind.IDENTIFIER);
		public static Token CloseBrace = new Token("}", TokenKind.IDENTIFIER);

		public TokenKind Kind;

		public String Text;

		public bool Quoted;

		public Token(String v, TokenKind t) : this(v, false, t)
		{
		}

		public Token(String v, bool i, TokenKind t)
		{
			Kind = t;
			Text = v;
			Quoted = i;
		}

		public bool IsEmpty()
		{
			// Uses Equals, so any identifier token whose text matches Empty's text counts as
			// empty.
			return Equals(Token.Empty);
		}

		public override string ToString()
		{
			return Text;
		}

		public bool IsKeyword(string s)
		{
			if (Kind != TokenKind.IDENTIFIER)
			{
				return false;
			}
			// A quoted word never counts as a keyword, so a quoted FROM can serve as a name.
			if (Quoted)
			{
				return false;
			}
			return StringHelper.EqualsIgnoreCase(Text, s);
		}

		public bool IsSymbol(string s)
		{
			if (Kind != TokenKind.SYMBOL)
			{
				return false;
			}
			if (Quoted)
			{
				return false;
			}
			return StringHelper.EqualsIgnoreCase(Text, s);
		}

		public override int GetHashCode()
		{
			int hash = 7;
			hash = 97 * hash + Kind.GetHashCode();
			// Lowercasing keeps hashes equal for tokens that Equals treats as equal regardless of
			// case.
			hash = 97 * hash + Text.ToLower().GetHashCode();
			return hash;
		}

		public override bool Equals(object obj)
		{
			if (obj is Token)
			{
				Token qt = (Token)obj;
				// Token comparison needs matching kind too; string comparison below checks text
				// only.
				return StringHelper.EqualsIgnoreCase(Text, qt.Text) && qt.Kind == Kind;
			}
			else if (obj is string)
			{
				string s = (string)obj;
				return StringHelper.EqualsIgnoreCase(Text, s);
			}
			return false;
		}

		public bool IsParameter()
		{
			return Equals(Token.Placeholder) || Kind == TokenKind.IDENTIFIER & Text.StartsWith("@");
		}

		public string Render(IdentifierQuoter a)
		{
			if (IsParameter())
			{
				// Drops the first character, so "@id" renders as the prefix plus "id", and "?" as
				// the prefix alone.
				return a.ParameterPrefix() + (!string.IsNullOrEmpty(Text) ? Text.Substring(1) : Text);
			}
			return Text;
		}
	}
}
