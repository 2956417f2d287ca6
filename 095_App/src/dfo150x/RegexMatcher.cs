/*
 * Converts integer flag bits into .NET regex options when constructed, then runs the stored
 * pattern over each input and wraps all matches in a qSB.
 */
using System.Text.RegularExpressions;
namespace dfo150x {
	sealed class RegexMatcher {
	    private RegexOptions options = RegexOptions.None;
	    private string pattern = "";
	    public RegexMatcher(string pattern) : this(pattern, 0) {}
	    public RegexMatcher(string pattern, int flags) {
	      options = RegexOptions.None;
	      bool isSet = (flags & 1) == 1;
	      // Bit 1 overrides bit 2, so flags 3 yields Singleline only, never Multiline.
	      if (isSet) {
	        options |= RegexOptions.Singleline;
	      } else {
	        isSet = (flags & 2) == 2;
	        if (isSet) {
	          options |= RegexOptions.Multiline;
	        }
	      }
	      isSet = (flags & 4) == 4;
	      if (isSet) {
	        options |= RegexOptions.IgnoreCase;
	      }
	      // Added for every flags value, so case-insensitive matching ignores the current culture.
	      this.options |= RegexOptions.CultureInvariant;
	      this.pattern = pattern;
	    }
		public qSB Match(string input) {
	      qSB result = new qSB(input, Regex.Matches(input, this.pattern, this.options));
	      return result;
	    }
	}
}
