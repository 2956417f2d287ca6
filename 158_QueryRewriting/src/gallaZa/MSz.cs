/*
 * Builds regex options from a bit mask, then finds every match of the stored pattern in a given
 * input.
 */
using System.Text.RegularExpressions;
namespace gallaZa {
internal sealed class MSz
{
	public MSz(string pattern): this(pattern, 0) {
	}
	private RegexOptions options = RegexOptions.None;
	private string regexPattern = "";
	public MSz(string pattern, int flags)
	{
		options = RegexOptions.None;
		// Bit 2 is checked only without bit 1, so flags 3 gives Singleline alone; bit 4 adds
		// IgnoreCase either way.
		if ((flags & 1) == 1) {
			options |= RegexOptions.Singleline;
		}
		else
			if ((flags & 2) == 2) {
				options |= RegexOptions.Multiline;
			}
			if ((flags & 4) == 4) {
				options |= RegexOptions.IgnoreCase;
			}
			options |= RegexOptions.CultureInvariant;
			regexPattern = pattern;
		}
		public Mvb U(string input)
		{
			Mvb result = new Mvb(input, Regex.Matches(input, regexPattern, options));
			return result;
		}
	}
}
