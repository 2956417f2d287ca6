/*
 * Lexical token holding its text, its type and a keyword flag, with shared instances for common
 * punctuation, NULL, the parameter mark and an empty identifier. Equality ignores the case of the
 * text.
 */
using System;

namespace QueryEngine
{
	internal class SqlToken
	{

		/// <summary>
		/// Empty has empty text and the Identifier type. IsEmpty compares through Equals, so any
		/// Identifier token with empty text counts as empty.
		/// </summary>
		public static SqlToken Empty = new SqlToken("", SqlTokenType.Identifier);
		public static SqlToken Null = new SqlToken("NULL", SqlTokenType.Null);
		public static SqlToken Question = new SqlToken("?", SqlTokenType.Parameter);
		public static SqlToken OpenBrace = new SqlToken("{", SqlTokenType.OpenBrace);
		public static SqlToken CloseBrace = new SqlToken("}", SqlTokenType.CloseBrace);
		public static SqlToken OpenParen = new SqlToken("(", SqlTokenType.OpenParen);
		public static SqlToken CloseParen = new SqlToken(")", SqlTokenType.CloseParen);
		public static SqlToken Dot = new SqlToken(".", SqlTokenType.Dot);
		public SqlTokenType Type;
		public string Text;
		public bool IsKeyword;

		public SqlToken(string text, SqlTokenType type)
			: this(text, false, type)
		{
		}

		public SqlToken(string text, bool isKeyword, SqlTokenType type)
		{
			Type = type;
			Text = text;
			IsKeyword = isKeyword;
		}

		public bool IsEmpty()
		{
			bool result = Equals(SqlToken.Empty);
			return result;
		}

		public override string ToString()
		{
			string result = Text;
			return result;
		}

		/// <summary>
		/// False for tokens that are not identifiers and for tokens flagged as keywords; otherwise
		/// compares the text to keyword, ignoring case.
		/// </summary>
		public bool MatchesKeyword(string keyword)
		{
			bool result;
			if (Type != SqlTokenType.Identifier)
			{
				result = false;
			}
			else if (IsKeyword)
			{
				result = false;
			}
			else
			{
				result = StringUtil2.EqualsIgnoreCase(Text, keyword);
			}
			return result;
		}

		public override int GetHashCode()
		{
			// Combines the type and the lowercased text, so tokens whose text differs only in case
			// get the same hash.
			int hash = 7;
			hash = 97 * hash + Type.GetHashCode();
			hash = 97 * hash + Text.ToLower().GetHashCode();
			int result = hash;
			return result;
		}

		public override bool Equals(object o)
		{
			bool result;
			if (o is SqlToken)
			{
				SqlToken token = (SqlToken)o;
				result = (StringUtil2.EqualsIgnoreCase(Text, token.Text) && token.Type == Type);
			}
			else if (o is string)
			{
				string text = (string)o;
				result = StringUtil2.EqualsIgnoreCase(Text, text);
			}
			else
			{
				result = false;
			}
			return result;
		}
	}
}
