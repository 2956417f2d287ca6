/*
 * Immutable token for one LIKE character, holding its symbol, whether the tokenizer flagged it as
 * a wildcard, and whether a backslash came right before it.
 */
namespace QueryEngine
{
	internal sealed class PatternChar
	{
		public PatternChar(char symbol, bool wild, bool isEscaped)
		{
			this.symbol = symbol;
			this.escaped = isEscaped;
			this.wildcard = wild;
		}

		public char GetSymbol()
		{
			return this.symbol;
		}

		public bool IsEscaped()
		{
			return this.escaped;
		}

		public bool IsWildcard()
		{
			return this.wildcard;
		}

		private bool wildcard;

		private bool escaped;

		private char symbol;
	}
}
