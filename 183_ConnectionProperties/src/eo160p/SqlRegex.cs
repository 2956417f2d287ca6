/*
 * Turns an integer flag set into .NET RegexOptions and stores it with a pattern, then runs the
 * pattern against input strings and wraps each result, together with its input, in a
 * SqlMatchCollection.
 */
using System;


namespace eo160p
{
	/// <summary>
	/// SQL Regular Expression.
	/// </summary>
	internal sealed class SqlRegex
	{
		/// <summary>
		/// Bit flags read by the two-argument constructor and combinable, e.g. 5 means single-line
		/// plus case-insensitive.
		/// </summary>
		private const Int32 SingleLine = 1;
		private const Int32 MultiLine = 2;
		private const Int32 CaseInsensitive = 4;

		/// <summary>
		/// Regular Expression class constructor with RegexOptions.None option.
		/// </summary>
		/// <param name="pattern">A text of the Regular Expression.</param>
		public SqlRegex(String pattern) : this(pattern, 0)
		{
		}


		private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
		private String regexPattern = "";
		public SqlRegex(String pattern, int flags)
		{
			this.options = System.Text.RegularExpressions.RegexOptions.None;
			// Single-line wins over multi-line: flags 3 yields only Singleline, since the
			// multi-line bit is checked only in the else branch.
			if ((flags & SingleLine) == SingleLine)
			{
				this.options |= System.Text.RegularExpressions.RegexOptions.Singleline;
			}
			else
			{
				if ((flags & MultiLine) == MultiLine)
				{
					this.options |= System.Text.RegularExpressions.RegexOptions.Multiline;
				}
			}
			if ((flags & CaseInsensitive) == CaseInsensitive)
			{
				this.options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			}
			// Added for every flag value, including 0.
			this.options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
			this.regexPattern = pattern;
		}

		public SqlMatchCollection Matches(string input)
		{
			// The static Regex.Matches is given the stored pattern and options on every call.
			SqlMatchCollection result = new SqlMatchCollection(input, System.Text.RegularExpressions.Regex.Matches(input, this.regexPattern, this.options));
			return result;
		}
	}
}
