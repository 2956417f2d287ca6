using System.Web;
using System.Windows.Forms;
using System.Configuration.Install;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Text.RegularExpressions;
namespace YouTubeAnalytics
{             /// <summary>
		/// Regex Class
		/// </summary>
		internal sealed class PatternReplacer
		{		/// <summary>
				/// Constructor
				/// </summary>
				/// <param name="regex">Regular Expression</param>
				public PatternReplacer(string regex)
					: this(regex, 0)
				{
				}
			    System.Text.RegularExpressions.RegexOptions options =  System.Text.RegularExpressions.RegexOptions.None;
                string pattern = "";
				/// <summary>
				/// Constructor
				/// </summary>
				/// <param name="regex">Regular Expression</param>
				/// <param name="flags">1=Singleline, 2=Multiline, 4=IgnoreCase</param>
				public PatternReplacer(string regex, int flags)
				{								options = System.Text.RegularExpressions.RegexOptions.None;
					if ((flags & 1) == 1)
					{options |= System.Text.RegularExpressions.RegexOptions.Singleline;
					}
					else
					{
						// Multiline is only checked when bit 1 is clear, so flags 3 yields
						// Singleline alone.
						if ((flags & 2) == 2)
						{
							options |= System.Text.RegularExpressions.RegexOptions.Multiline;
						}
					}

					if ((flags & 4) == 4)
					{
						options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
					}
					// Always added, so IgnoreCase matching does not depend on the current thread
					// culture.
					options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;

					// The pattern is stored unparsed; an invalid pattern throws ArgumentException
					// only when FindMatches runs.
					pattern = regex;
				}

				/// <summary>
				/// Find matches in a string
				/// </summary>
				/// <param name="input">Input string</param>
				/// <returns>Match object</returns>
				public MatchSet FindMatches(string input)
				{MatchSet c = new MatchSet(input, System.Text.RegularExpressions.Regex.Matches(input, pattern, options));
					return (c);
				}
			
				/// <summary>
				/// Replace match in a regular expression
				/// </summary>
				/// <param name="instring">Input string</param>
				/// <param name="regstring">Regular expression</param>
				/// <param name="repstring">Replacement string</param>
				/// <returns></returns>
				public static string ReplaceMatches(string instring, string regstring, string repstring)
				{
					// Flags 0 means case-sensitive matching with neither Singleline nor Multiline,
					// only CultureInvariant.
					PatternReplacer reg = new PatternReplacer(regstring);
					MatchSet m = reg.FindMatches(instring);
					return (m.N()) ? m.G(repstring) : instring;
				}
		}
}
