/*
 * Turns a pattern plus an integer flag set into .NET regex options and runs Regex.Matches over an
 * input, passing the input and match collection to MatchResult. ReplaceIfMatch builds one with
 * flags 0 and returns either the input or the result of A.
 */
using system = System;
namespace App.Drivers {
internal sealed class RegexPattern {
    public RegexPattern ( string pattern ) : this( pattern, 0 ) { }
    private system.Text.RegularExpressions.RegexOptions options = system.Text.RegularExpressions.RegexOptions.None;
    private system.String pattern = "";
    public RegexPattern ( string pattern, int flags ) {
        RegexPattern self = this;
        self.options = system.Text.RegularExpressions.RegexOptions.None;
        // Bit 1 selects Singleline. Bit 2 is only checked when bit 1 is clear, so flags 3 yields
        // Singleline without Multiline.
        bool notSet = !( ( flags & 1 ) == 1 );
        if ( ! notSet ) {
            self.options |= system.Text.RegularExpressions.RegexOptions.Singleline;
        }
        else {
            notSet = !( ( flags & 2 ) == 2 );
            if ( ! notSet ) {
                self.options |= system.Text.RegularExpressions.RegexOptions.Multiline;
            }
        }
        // Bit 4 is tested on its own, so flags 6 gives Multiline plus IgnoreCase.
        notSet = !( ( flags & 4 ) == 4 );
        if ( ! notSet ) {
            self.options |= system.Text.RegularExpressions.RegexOptions.IgnoreCase;
        }
        // CultureInvariant is added for every flags value, including 0.
        self.options |= system.Text.RegularExpressions.RegexOptions.CultureInvariant;
        self.pattern = pattern;
    }
    public MatchResult Find ( string input ) {
        // The static Regex.Matches receives the stored pattern and options on each call.
        MatchResult result = new MatchResult( input, system.Text.RegularExpressions.Regex.Matches( input, this.pattern, this.options ) );
        return result;
    }
    public static string ReplaceIfMatch ( string input, string pattern, string replacement ) {
        RegexPattern regex = new RegexPattern( pattern, 0 );
        MatchResult matches = regex.Find( input );
        string output;
        bool matched = matches.U();
        // When U returns false, the input comes back unchanged and A is never called.
        if ( ! matched ) {
            output = input;
        }
        else {
            output = matches.A( replacement );
        }
        return output;
    }
}
}
