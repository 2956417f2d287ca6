/*
 * Builds .NET regex options from integer bit flags and runs the stored pattern over input,
 * returning every match wrapped with that input.
 */
namespace rfo150L {
internal sealed class RegexPattern
{
	public RegexPattern(string pattern) : this(pattern, 0) { }
	private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
	private string patternText = "";
	public RegexPattern(string pattern, int flags)
	{
		options = System.Text.RegularExpressions.RegexOptions.None;
		// Bit 1 selects Singleline; bit 2 is only checked when bit 1 is clear, so flags 3 yields
		// Singleline alone.
		bool isSet = ((flags & 1) == 1);
		if (isSet) {
			options |= System.Text.RegularExpressions.RegexOptions.Singleline;
		} else {
			isSet = ((flags & 2) == 2);
			if (isSet) {
				options |= System.Text.RegularExpressions.RegexOptions.Multiline;
			}
		}
		
		// Bit 4 adds IgnoreCase independently, so flags 6 yields Multiline plus IgnoreCase.
		isSet = ((flags & 4) == 4);
		if (isSet) {
			options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
		}
		options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
		patternText = pattern;
	}
	
	public lYY Match(string input)
	{
		// The static Regex.Matches call gets the pattern text and options on every call.
		lYY result = new lYY(input, System.Text.RegularExpressions.Regex.Matches(input, patternText, options));
		return result;
	}
}
}
