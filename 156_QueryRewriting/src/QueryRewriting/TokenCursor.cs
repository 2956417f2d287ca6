/*
 * Cursor over SQL text that forwards every call to one SqlTokenizer created from the text and
 * optional dialect. Some names differ from the tokenizer method they call: LookAhead calls
 * ExpectIdentifier, ReadIdentifier calls GetStatementText, and SkipWhitespace calls
 * MarkSegmentStart. Behaviour therefore has to be read from the tokenizer, not from these names.
 */
using System;

namespace QueryRewriting
{
	public sealed class TokenCursor : IReadCursor
	{
		private readonly SqlTokenizer tokenizer;

		public TokenCursor(string sql)
		{
			this.tokenizer = new SqlTokenizer(sql);
		}

		public TokenCursor(string sql, Dialect dialect)
		{
			this.tokenizer = new SqlTokenizer(sql, dialect);
		}

		public bool MoveNext()
		{
			bool result = this.tokenizer.MoveNext();
			return result;
		}

		public Token PeekToken()
		{
			Token result = this.tokenizer.PeekNextToken();
			return result;
		}

		public Token[] PeekTokens(int count)
		{
			Token[] result = this.tokenizer.PeekTokens(count);
			return result;
		}

		public Token NextToken()
		{
			Token result = this.tokenizer.ReadNextToken();
			return result;
		}

		public Token LookAhead()
		{
			Token result = this.tokenizer.ExpectIdentifier();
			return result;
		}

		/// <summary>
		/// Only builds the exception; callers throw it themselves.
		/// </summary>
		public Exception CreateError(string message)
		{
			Exception result = this.tokenizer.CreateParseException(message);
			return result;
		}

		public void SkipKeyword(string keyword)
		{
			this.tokenizer.ExpectKeyword(keyword);
		}

		public void ExpectText(string text)
		{
			this.tokenizer.ExpectToken(text);
		}

		public int GetCount()
		{
			int result = this.tokenizer.GetCount();
			return result;
		}

		public int GetOffset()
		{
			int result = this.tokenizer.GetTokenStart();
			return result;
		}

		public char GetChar()
		{
			char result = this.tokenizer.GetChar();
			return result;
		}

		public void Skip(int count)
		{
			this.tokenizer.Skip(count);
		}

		public Token CurrentToken()
		{
			Token result = this.tokenizer.GetCurrentToken();
			return result;
		}

		public string ReadIdentifier()
		{
			string result = this.tokenizer.GetStatementText();
			return result;
		}

		public string ReadText()
		{
			string result = this.tokenizer.GetSourceText();
			return result;
		}

		public void SkipWhitespace()
		{
			this.tokenizer.MarkSegmentStart();
		}

		/// <summary>
		/// Static forwarder to SqlTokenizer.FormatLiteral that needs no cursor instance.
		/// </summary>
		public static string RenderSql(SqlValue value, ParameterBuilder parameters)
		{
			string result = SqlTokenizer.FormatLiteral(value, parameters);
			return result;
		}
	}
}
