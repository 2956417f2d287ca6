using System.Text.RegularExpressions;
namespace rro150h
{
	///
	/// A better, object oriented wrapper around the .NET Framework's
	/// infrastructure for Regular Expressions.
	///
	internal sealed class RegexPattern 
	{
		// Public constructors
		
		/// Builds a Regular Expression on a pattern using default flags and
		/// CultureInvariant format
		public RegexPattern(string pattern) : this( pattern, 0 ) {}

		// Processing options
		private System.Text.RegularExpressions.RegexOptions _regexOptions = System.Text.RegularExpressions.RegexOptions.None;

		// The raw pattern
		private string _pattern = "";
		
		// Constructors
		
		/// Handles all other constructor options in a way that doesn't reveal the
		/// underlying implementation too much.
		
		public RegexPattern(string pattern, int flags) 
		{
			
			// Set up options to default values
			_regexOptions = System.Text.RegularExpressions.RegexOptions.None;

			// Bit 1 takes precedence over bit 2, so flags of 3 give Singleline only and never
			// Multiline.
			if ((flags & 1) == 1) 
			{
				_regexOptions |= System.Text.RegularExpressions.RegexOptions.Singleline;
			}
			else if ((flags & 2) == 2) 
			{
				_regexOptions |= System.Text.RegularExpressions.RegexOptions.Multiline;
			}

			// Bit 4 is tested on its own, so flags of 5 give Singleline plus IgnoreCase; other
			// bits are ignored.
			if ((flags & 4) == 4) 
			{
				_regexOptions |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			}

			// Not sure this is really worth doing by default, but trying to get
			// things closer to Perl. Really for multilingual support, shouldn't we
			// be defaulting to Culture Sensitive?
			_regexOptions |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;

			// Put the pattern into a local member
			_pattern = pattern;
		}

		/// Applies a regular expression to an input string
		public Xvg Match(string input) 
		{
			// The pattern is only parsed here, so a malformed pattern throws ArgumentException on
			// the first Match call, not in the constructor.
			Xvg oRE = new Xvg(
				input,
				System.Text.RegularExpressions.Regex.Matches(
				input, 
				_pattern,
				_regexOptions
				)
				);
			return oRE;
		}

		/// Execute a binding of any Regular Expression
		/// Find the pattern in the input and replace with the repl pattern.
		public static string Replace(string input, string pattern, string repl) 
		{
			// Flags of 0, so CultureInvariant is the only option applied.
			RegexPattern oRE1 = new RegexPattern( pattern );
			Xvg reMatch = oRE1.Match(input);
			
			// When w() is false the input is returned as given and f is never called.
			if(!reMatch.w())
			{
				return input;
			}

			return reMatch.f(repl);
		}
	}
}
