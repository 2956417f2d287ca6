using System.Text.RegularExpressions;

namespace SapConnector {
	/// <summary>
	/// Regular expression construction.
	/// </summary>
	/// <remarks>
	/// Similar to the Regex class,
	/// but failed matches do not return null.
	/// </remarks>
	internal sealed class PatternReplacer {
	
		/// <summary>
		/// Constructs a new pattern object for
		/// pattern matching with default options
		/// </summary>
		/// <param name="pattern">Pattern to use for construction</param>
		public PatternReplacer(string pattern)
			: this(pattern, 0) {
		}

		RegexOptions _options = RegexOptions.None;

		string _pattern = "";

		/// <summary>
		/// Constructs a new pattern object for
		/// pattern matching with specified options
		/// </summary>
		/// <param name="pattern">Pattern to use for construction</param>
		/// <param name="options">Options to use in the construction</param>
		public PatternReplacer(string pattern, int options) {
			_options = RegexOptions.None;
			// With bits 1 and 2 both set, only Singleline applies; bit 4 adds IgnoreCase to
			// either.
			if ((options & 1) == 1) {
				_options |= RegexOptions.Singleline;
			} else if ((options & 2) == 2) {
				_options |= RegexOptions.Multiline;
			}
			if ((options & 4) == 4) {
				_options |= RegexOptions.IgnoreCase;
			}
			// Always added, so IgnoreCase does not depend on the current culture.
			_options |= RegexOptions.CultureInvariant;
			this._pattern = pattern;
		}
		
		/// <summary>
		/// Returns a match object for the specified input.
		/// </summary>
		/// <remarks>
		/// The match object can be used to obtain
		/// more information about the matches.
		/// </remarks>
		/// <param name="input">The string to match against.</param>
		/// <returns>The match object constructed from matches</returns>
		public RegexMatchSet Match(string input) {
			// The pattern is first parsed here, so an invalid pattern throws on matching, not in
			// the constructor. A null input or pattern throws ArgumentNullException.
			return new RegexMatchSet(input, 
				Regex.Matches(input, _pattern, _options)
			);
		}		

		/// <summary>
		/// Replaces all occurences of the pattern
		/// in the input with the given replacement.
		/// </summary>
		/// <param name="input">
		/// The string being processed for replacements.
		/// </param>
		/// <param name="pattern">
		/// The pattern to search for.
		/// </param>
		/// <param name="replacement">
		/// The string that is used as replacement.
		/// </param>
		/// <returns>The input string with the replacements</returns>
		public static string Replace(string input, string pattern, string replacement) {
			string result;
			// Option 0 means case-sensitive; ^ and $ anchor the whole input and . skips newlines.
			PatternReplacer bs = new PatternReplacer(pattern, 0);
			RegexMatchSet bt = bs.Match(input);
			if (!bt.A()) {
				result = input;
			} else {
				result = bt.Q(replacement);
			}
			return result;
		}
	}
}
