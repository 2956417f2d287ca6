/*
 * Classifies a LIKE operand by where its unescaped % tokens sit, returning a kind code with the
 * operand to match, the rebuilt pattern and the escape string.
 */
namespace QueryEngine
{
	internal class LikePattern
	{
		public LikePattern(int kind, string operand, string pattern, string escape)
		{
			this.Kind = kind;
			this.Operand = operand;
			this.Pattern = pattern;
			this.Escape = escape;
		}

		public static LikePattern Classify(string operand, string escape, bool isPattern)
		{
			// A null operand, like an empty token list, gives kind 0; an operand that is not a
			// pattern is kind 1 and is used as is.
			if (operand == null)
			{
				return new LikePattern(0, null, null, escape);
			}
			if (!isPattern)
			{
				return new LikePattern(1, operand, operand, escape);
			}
			LikePatternParser parser = new LikePatternParser(operand);
			PatternChar[] array = parser.Tokenize();
			string originalString = parser.BuildPattern();
			int num = array.Length;
			if (array == null || array.Length == 0)
			{
				return new LikePattern(0, null, null, escape);
			}
			if (array.Length == 1)
			{
				// A lone % is kind 0 with its pattern kept; any other single character is kind 1.
				if (array[0].IsWildcard())
				{
					return new LikePattern(0, null, originalString, escape);
				}
				return new LikePattern(1, originalString, originalString, escape);
			}
			else
			{
				int num2 = originalString.Length;
				bool flag = array[0].IsWildcard() && !array[0].IsEscaped();
				bool flag2 = array[num - 1].IsWildcard() && !array[num - 1].IsEscaped();
				bool flag3 = false;
				for (int i = 1; i < num - 1; i++)
				{
					PatternChar patternChar = array[i];
					if (patternChar.IsWildcard() && !patternChar.IsEscaped())
					{
						flag3 = true;
					}
				}
				// Kind 5 means an unescaped interior %, 4 means both ends, 3 a leading one only, 2
				// a trailing one only, and otherwise 1. For "abc%", only the last token is a
				// wildcard, so the kind is 2 and LikeMatcher.R gets bounds 0 and 3.
				if (flag3)
				{
					return new LikePattern(5, originalString, originalString, escape);
				}
				if (flag && flag2)
				{
					return new LikePattern(4, LikeMatcher.R(originalString, 1, num2 - 1), originalString, escape);
				}
				if (flag)
				{
					return new LikePattern(3, LikeMatcher.R(originalString, 1, num2), originalString, escape);
				}
				if (flag2)
				{
					return new LikePattern(2, LikeMatcher.R(originalString, 0, num2 - 1), originalString, escape);
				}
				return new LikePattern(1, originalString, originalString, escape);
			}
		}

		public readonly int Kind;

		public readonly string Operand;

		public readonly string Pattern;

		public readonly string Escape;
	}
}
