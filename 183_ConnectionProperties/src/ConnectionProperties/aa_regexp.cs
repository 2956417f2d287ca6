/*
 * Wraps .NET regular expressions. PatternReplacer turns numeric flags into RegexOptions and keeps
 * the pattern string, and IsMatch and Matches pass both to the static Regex methods on each call.
 * Matches hands the input and its MatchCollection to a MatchIterator, which moves a cursor over
 * the matches and records the current match's span and where the previous match ended. ReplaceAll
 * and the static Replace use that cursor to rebuild the input from the gaps between matches and
 * each expanded replacement.
 */
namespace ConnectionProperties 
{
	using System;
	using Match = System.Text.RegularExpressions.Match;
	using MatchCollection = System.Text.RegularExpressions.MatchCollection;
	using Pattern = System.Text.RegularExpressions.Regex;
	using RegexOptions = System.Text.RegularExpressions.RegexOptions;


	/// <summary>
	/// Regular expression evaluator holding a pattern and its options.
	/// </summary>
	internal sealed class PatternReplacer
	{
		private const int SINGLE_LINE = 1;
		private const int MULTILINE = 2;
		private const int CASE_INSENSITIVE = 4;

		public PatternReplacer(String exp) : this(exp, 0)
		{
		}

		private RegexOptions options = RegexOptions.None;

		private String pattern = "";

		/// <summary>
		/// Create new evaluator.
		/// </summary>
		/// <param name="exp">Pattern to bind.</param>
		/// <param name="flags">1 for single line, else 2 for multiline; 4 for case insensitive.</param>
		public PatternReplacer(String exp, int flags)
		{
			options = RegexOptions.None;
			// Single-line wins over multiline: with flags 3 only Singleline is set, because the
			// multiline test sits in the else branch.
			if ((flags & SINGLE_LINE) == SINGLE_LINE)
			{
				options |= RegexOptions.Singleline;
			}
			else if ((flags & MULTILINE) == MULTILINE)
			{
				options |= RegexOptions.Multiline;
			}
			if ((flags & CASE_INSENSITIVE) == CASE_INSENSITIVE)
			{
				options |= RegexOptions.IgnoreCase;
			}
			// Culture-invariant matching is added for every flag value.
			options |= RegexOptions.CultureInvariant;
			pattern = exp;
		}

		public bool IsMatch(String input)
		{
			bool ret = Pattern.IsMatch(input, pattern, options);
			return ret;
		}

		public MatchIterator Matches(String input)
		{
			MatchIterator ret = new MatchIterator(input, Pattern.Matches(input, pattern, options));
			return ret;
		}

		public static String Replace(String input, String pattern, String replace)
		{
			PatternReplacer r = new PatternReplacer(pattern, 0);
			MatchIterator m = r.Matches(input);
			if (m.HasMatch() == false)
			{
				return input;
			}
			String ret = m.ReplaceAll(replace);
			return ret;
		}
	}

	/// <summary>
	/// Stateful walker over the matches of a pattern in an input.
	/// </summary>
	internal sealed class MatchIterator
	{
		private MatchCollection check = null;
		private int _index = 0;
		private Match match = null;
		/// <summary>
		/// begin and end span the current match, and next holds the end of the previous match,
		/// which is 0 before the first match.
		/// </summary>
		private int begin = 0;
		private int end = 0;
		private int next = 0;
		private bool matches = false;
		private String exp = "";

		public MatchIterator(String exp, MatchCollection result)
		{
			this.exp = exp;
			this.check = result;
			// Reset loads the first match, so matches tells whether the input has any match at
			// all.
			Reset();
		}

		public bool HasMatch()
		{
			return matches;
		}

		// ---------------------------------------------
		/// <summary>
		/// Moves to the next match.
		/// </summary>
		/// <returns>true if another match is available.</returns>
		public bool MoveNext()
		{
			if (check == null)
			{
				return false;
			}
			if (_index >= check.Count)
			{
				// Past the last match the current match is cleared, so group and replacement calls
				// need a successful MoveNext first.
				match = null;
				return false;
			}
			match = check[_index++];
			// Example: input a1b22c with pattern \d+ gives next 0, begin 1, end 2, then next 2,
			// begin 3, end 5.
			next = end;
			begin = match.Index;
			end = begin + match.Length;
			return true;
		}

		public bool IsGroupEmpty(int i)
		{
			String res = GetGroupValue(i);
			return res == null || res.Length == 0;
		}

		public String GetGroupValue(int i)
		{
			String ret = match.Groups[i].Value;
			return ret;
		}

		/// <summary>
		/// Restarts at the first match.
		/// </summary>
		public void Reset()
		{
			_index = 0;
			match = null;
			begin = 0;
			end = 0;
			next = 0;
			matches = MoveNext();
		}

		// ---------------------------------------------
		public String GetTextBeforeMatch()
		{
			// Passes the gap between the previous match's end and this match's start, which is
			// offsets 0,1 and then 2,3 in the a1b22c example.
			String ret = StringUtil.wt(exp, next, begin);
			return ret;
		}

		public void AppendReplacement(TextBuilder result, String rep)
		{
			result.YIA(match.Result(rep));
		}

		public String GetRemainingText()
		{
			String ret = StringUtil.DB(exp, end);
			return ret;
		}

		public void AppendAllReplacements(TextBuilder result, String rep)
		{
			// Resets first so the rebuild starts at the first match wherever the cursor was. The
			// do-while needs at least one match, which ReplaceAll checks.
			Reset();
			do
			{
				result.YIA(GetTextBeforeMatch());
				AppendReplacement(result, rep);
			} while (MoveNext());
			result.YIA(GetRemainingText());
			Reset();
		}

		/// <summary>
		/// Replaces every match with the replacement.
		/// </summary>
		/// <returns>the resulting text.</returns>
		public String ReplaceAll(String rep)
		{
			if (!matches)
			{
				return exp;
			}
			TextBuilder result = new TextBuilder();
			AppendAllReplacements(result, rep);
			String ret = result.g();
			return ret;
		}
	}

}
