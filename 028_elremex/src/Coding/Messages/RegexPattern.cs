/*
 * Holds a regex pattern and turns integer bit flags into RegexOptions once, in the constructor.
 * FindMatches then runs the stored pattern and options over each given text and wraps the matches
 * in a MatchResults.
 */
using System.Text.RegularExpressions;

namespace Coding.Messages {
    /// <summary>
    /// 正規表現対応したStringオブジェクト
    /// </summary>
    sealed class RegexPattern {
        /// <summary>
        /// Bit values tested by the constructor; for example, flags 5 selects single-line plus
        /// ignore-case.
        /// </summary>
        const int SingleLineFlag = 1;
        const int MultiLineFlag = 2;
        const int IgnoreCaseFlag = 4;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pattern">指定文字列</param>
        public RegexPattern(string pattern)
            : this(pattern, 0) {
        }
        RegexOptions options = RegexOptions.None;
        string pattern = "";
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pattern">正規表現</param>
        /// <param name="flags">オプション</param>
        public RegexPattern(string pattern, int flags) {
            options = RegexOptions.None;
            if ((flags & SingleLineFlag) == SingleLineFlag) {
                options |= RegexOptions.Singleline;
            } else {
                // Multi-line applies only when the single-line bit is clear, so flags 3 yields
                // Singleline alone.
                if ((flags & MultiLineFlag) == MultiLineFlag) {
                    options |= RegexOptions.Multiline;
                }
            }
            if ((flags & IgnoreCaseFlag) == IgnoreCaseFlag) {
                options |= RegexOptions.IgnoreCase;
            }

            // Added whatever the flags are.
            options |= RegexOptions.CultureInvariant;

            this.pattern = pattern;
        }

        /// <summary>
        /// 正規表現に一致したMatchResultsを返します。
        /// </summary>
        public MatchResults FindMatches(string text) {
            // The pattern is first parsed here, so an invalid pattern throws ArgumentException
            // from this call, not from the constructor.
            var data = new MatchResults(text, Regex.Matches(text, pattern, options));
            return data;
        }
    }
}
