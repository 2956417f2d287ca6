/*
 * Runs regular-expression searches and replacements: a pattern and a bit-flag integer are kept,
 * the flags become RegexOptions, and Matches wraps Regex.Matches results with the input in a
 * MatchSet. The static Replace builds an instance with no flags, then either returns the input or
 * asks the MatchSet to produce the replaced text.
 */
namespace QbXmlRequests {

internal sealed class PatternReplacer {
    public PatternReplacer(global::System.String pattern)
        : this(pattern, 0) {

    }

    private global::System.Text.RegularExpressions.RegexOptions options = global::System.Text.RegularExpressions.RegexOptions.None;

    private global::System.String pattern = "";

    /// <summary>
    /// Bit 1 sets Singleline, and bit 2 sets Multiline only when bit 1 is clear; bit 4 sets
    /// IgnoreCase. For example, flags 3 give Singleline alone, and flags 6 give Multiline with
    /// IgnoreCase.
    /// </summary>
    public PatternReplacer(global::System.String pattern, global::System.Int32 flags) {
        this.options = global::System.Text.RegularExpressions.RegexOptions.None;
        global::System.Boolean notSet = !((flags & 1) == 1);
        if (!notSet) {
            this.options |= global::System.Text.RegularExpressions.RegexOptions.Singleline;
        }
        else {
            notSet = !((flags & 2) == 2);
            if (!notSet) {
                this.options |= global::System.Text.RegularExpressions.RegexOptions.Multiline;
            }
        }
        notSet = !((flags & 4) == 4);
        if (!notSet) {
            this.options |= global::System.Text.RegularExpressions.RegexOptions.IgnoreCase;
        }
        // Added whatever the flags, so case-insensitive matching does not vary with the current
        // culture.
        this.options |= global::System.Text.RegularExpressions.RegexOptions.CultureInvariant;
        this.pattern = pattern;
    }

    public global::QbXmlRequests.MatchSet Matches(global::System.String input) {
        global::QbXmlRequests.MatchSet matchSet = new global::QbXmlRequests.MatchSet(input, global::System.Text.RegularExpressions.Regex.Matches(input, this.pattern, this.options));
        return matchSet;
    }

    public static global::System.String Replace(global::System.String input, global::System.String pattern, global::System.String replacement) {
        global::QbXmlRequests.PatternReplacer replacer = new global::QbXmlRequests.PatternReplacer(pattern, 0);
        global::QbXmlRequests.MatchSet matchSet = replacer.Matches(input);
        global::System.String result;
        // When c() reports false, the original input is returned and w is never called.
        global::System.Boolean noMatch = !matchSet.c();
        if (noMatch) {
            result = input;
        }
        else {
            result = matchSet.w(replacement);
        }

        return result;
    }

}

}
