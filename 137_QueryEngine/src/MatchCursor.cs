/*
 * Steps through a precomputed MatchCollection, remembering the current match and where the
 * previous one ended, so the text between matches can be recovered. The constructor calls Reset,
 * which loads the first match and records in hasMatches whether any exist. ReplaceAll rebuilds the
 * input through a PemWriter by writing, for each match, the text before it and the substituted
 * replacement, and then the text after the last match.
 */
namespace QueryEngine
{
	using System;
	using System.Text.RegularExpressions;

	internal sealed class MatchCursor
	{
		private MatchCollection matches = null;
		private int matchIndex = 0;
		private Match currentMatch = null;
		private int matchStart = 0;
		private int matchEnd = 0;
		private int previousEnd = 0;
		private bool hasMatches = false;
		private string input = "";

		public MatchCursor(string input, MatchCollection matches)
		{
			this.input = input;
			this.matches = matches;
			Reset();
		}

		public bool HasMatches()
		{
			bool result = hasMatches;
			return result;
		}
		
		public bool NextMatch()
		{
			bool found = false;
			bool b;
			b = matches != null;
			if (b)
			{
				found = matchIndex < matches.Count;
				b = !found;
				if (!b)
				{
					currentMatch = matches[matchIndex++];
					// previousEnd is saved before matchEnd moves, so GetPreText spans the gap.
					// With matches at [2,4) and [7,9), the second pre-text is input[4..7).
					previousEnd = matchEnd;
					matchStart = currentMatch.Index;
					matchEnd = matchStart + currentMatch.Length;
				}
				else
				{
					currentMatch = null;
				}
			}
			return found;
		}
		
		public string GetGroup(int group)
		{
			string value = currentMatch.Groups[group].Value;
			return value;
		}
		
		public void Reset()
		{
			matchIndex = 0;
			currentMatch = null;
			matchStart = 0;
			matchEnd = 0;
			previousEnd = 0;
			hasMatches = NextMatch();
		}
		public string GetPreText()
		{
			string text = ByteStringHelper.k(input, previousEnd, matchStart);
			return text;
		}

		public void AppendReplacement(PemWriter writer, string replacement)
		{
			writer.ta(currentMatch.Result(replacement));
		}
		
		public string GetPostText()
		{
			string text = ByteStringHelper.CU(input, matchEnd);
			return text;
		}


		public void AppendAllReplacements(PemWriter writer, string replacement)
		{
			// The first Reset loads match 0 for the do-while. The final Reset leaves the cursor
			// back on the first match afterwards.
			Reset();
			do
			{
				writer.ta(GetPreText());
				AppendReplacement(writer, replacement);
			}
			while (NextMatch());
			writer.ta(GetPostText());
			Reset();
		}

		public string ReplaceAll(string replacement)
		{
			// The loop below assumes a current match exists, so input without matches is returned
			// unchanged.
			if (!hasMatches)
			{
				return input;
			}
			PemWriter writer = new PemWriter();
			AppendAllReplacements(writer, replacement);
			string result = writer.e();
			return result;
		}
	}
}
