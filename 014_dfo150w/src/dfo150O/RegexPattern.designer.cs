namespace dfo150O {
	internal sealed class RegexPattern {

	public RegexPattern(string pattern) : this(pattern, 0) {
	}

	private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
	private string expression = "";
	public RegexPattern(string pattern, int flags) {
		options = System.Text.RegularExpressions.RegexOptions.None;
		bool notSet = !((flags & 1) == 1);
		if (!notSet) {
			options |= System.Text.RegularExpressions.RegexOptions.Singleline;
		} else {
			notSet = !((flags & 2) == 2);
			if (!notSet) {
				options |= System.Text.RegularExpressions.RegexOptions.Multiline;
			}
		}
		notSet = !((flags & 4) == 4);
		if (!notSet) {
			options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
		}

		options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
		expression = pattern;
	}

	public BSv Matches(string input) {
		BSv result = new BSv(input, System.Text.RegularExpressions.Regex.Matches(input, expression, options));
		return result;
	}
}
}
