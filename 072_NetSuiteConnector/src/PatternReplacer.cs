/*
 * Holds a regular expression pattern and options built from an integer flag set, runs it over
 * input strings to produce a MatchSet, and offers a static helper that applies a pattern and
 * replacement text in one call.
 */
#undef DEBUG
#define TRACE

using System.Configuration.Install;
using System.Data.Odbc;
using System.Management;
using System.Net.Sockets;
using System.Runtime;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace NetSuiteConnector
{
	#region Regex

	/// <summary>
	/// Regular Expression helper class
	/// </summary>
	internal sealed class PatternReplacer
	{
		#region Public Methods
		/// <summary>
		/// Uses flag value 0, so only CultureInvariant is set.
		/// </summary>
		public PatternReplacer(string a) : this(a, 0)
		{			
		}
	
		/// <summary>
		/// Construct object with supplied Regular Expression options
		/// </summary>
		/// <param name="a">pattern</param>
		/// <param name="c">options</param>
		public PatternReplacer(string a, int c)
		{
			m_options = RegexOptions.None;
	
			// Bit 1 wins over bit 2: with c = 3 only Singleline is set, so the two modes are never
			// combined.
			if ((c & 1) == 1)
				m_options |= RegexOptions.Singleline;
			else if ((c & 2) == 2)
				m_options |= RegexOptions.Multiline;
	
			if ((c & 4) == 4)
				m_options |= RegexOptions.IgnoreCase;
				
			// Added whatever c holds.
			m_options |= RegexOptions.CultureInvariant;
	
			m_pattern = a;
		}
	
		/// <summary>
		/// Return Regular Expression results for an input string
		/// </summary>
		/// <param name="a">input string</param>
		/// <returns></returns>
		public MatchSet Match(string a)
		{
			// Pattern and options go to the static Regex.Matches on every call.
			MatchSet c = new MatchSet(a, Regex.Matches(a, m_pattern, m_options));
			return c;
		}
	
		#endregion
	
	
		#region Static Methods
	
		public static string ReplaceMatches(string a, string c, string d)
		{
			PatternReplacer e;
			MatchSet f;
			string g;

			// Only default flags apply here.
			e = new PatternReplacer(c);
			f = e.Match(a);

			// When this check on f fails, the input comes back unchanged.
			if (f.h())
				g = f.r(d);
			else
				g = a;
				
			return g;
		}
		#endregion
	
		#region Private Data
		private RegexOptions m_options = RegexOptions.None;
		private string m_pattern = "";
		#endregion
	}
	#endregion
}
