/*
 * Splits a LIKE search string into PatternChar tokens, then rebuilds it with escaping backslashes
 * removed. BuildPattern reads the list that Tokenize fills, so Tokenize must run first.
 */
namespace QueryEngine
{
	internal sealed class LikePatternParser
	{
		public LikePatternParser(string theInputSearchString)
		{
			this.input = theInputSearchString;
			this.position = 0;
			this.length = theInputSearchString.Length;
			this.chars = new ItemList<PatternChar>();
		}

		public PatternChar[] Tokenize()
		{
			bool flag = false;
			while (this.position < this.length)
			{
				bool isWildcard = false;
				bool escapesNext = false;
				char @char = this.input[this.position];
				// Only % is flagged as a wildcard. Each character right after a backslash is
				// marked escaped, even when that backslash was itself escaped.
				if (@char == '\\')
				{
					escapesNext = true;
				}
				else if (@char == '%')
				{
					isWildcard = true;
				}
				this.chars.Add(new PatternChar(@char, isWildcard, flag));
				flag = escapesNext;
				this.position++;
			}
			PatternChar[] result = this.chars.ToArray();
			return result;
		}

		public string BuildPattern()
		{
			// The result is cached after the first non-empty build; with no tokens it returns null
			// and caches nothing.
			if (this.pattern == null)
			{
				if (this.chars == null || this.chars.CountItems() == 0)
				{
					return null;
				}
				SqlBuilder builder = new SqlBuilder();
				for (int i = 0; i < this.chars.CountItems(); i++)
				{
					PatternChar patternChar = this.chars.GetAt(i);
					char @char = patternChar.GetSymbol();
					// An unescaped backslash is dropped when followed by %, _, ^, [, ] or another
					// backslash. So a\%b becomes a%b, and two backslashes collapse to one.
					if (patternChar.GetSymbol() != '\\' || !(!patternChar.IsEscaped() && i + 1 < this.chars.CountItems() && (this.chars.GetAt(i + 1).GetSymbol() == '%' || this.chars.GetAt(i + 1).GetSymbol() == '_' || this.chars.GetAt(i + 1)
						.GetSymbol() == '^' || this.chars.GetAt(i + 1).GetSymbol() == '[' || this.chars.GetAt(i + 1).GetSymbol() == ']' || this.chars.GetAt(i + 1).GetSymbol() == '\\')))
					{
						builder.Py(@char);
					}
				}
				this.pattern = builder.ToString();
			}
			return this.pattern;
		}

		private int position;

		private string pattern;

		private ItemList<PatternChar> chars;

		private int length;

		private string input;
	}
}
