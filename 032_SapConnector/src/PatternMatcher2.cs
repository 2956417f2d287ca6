/*
 * Turns an integer flag mask into regex options, stores them with a pattern, and finds all matches
 * in an input string, wrapped in MatchResults.
 */
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Web;
using Microsoft.VisualBasic;


namespace SapConnector
{
	internal sealed class PatternMatcher2
	{
		private RegexOptions   options = RegexOptions.None;
		private string          pattern = "";

        public PatternMatcher2 (string pattern):this (pattern,0)
        {
        }
		public PatternMatcher2 (string pattern, int flags)
		{
			this.options = RegexOptions.None;			
			if((flags & 0x1) == 0x1){
				 this.options |= RegexOptions.Singleline;
			}else if((flags & 0x2) == 0x2){
				 this.options |= RegexOptions.Multiline;				
			}			
			if((flags & 0x4) == 0x4){
				this.options |= RegexOptions.IgnoreCase;
			}			
			// CultureInvariant is added for every flag value, including 0.
			this.options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}		
			
		public MatchResults Find(string input)
		{
			MatchResults x = new MatchResults (input, Regex.Matches(input, this.pattern, this.options));
			return x;
		}

	}
}
