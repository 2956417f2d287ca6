/*
 * Turns integer flag bits into RegexOptions and keeps them with a pattern, then matches input
 * against that pattern and wraps the input and its matches in a Cik.
 */
using System.Data.Common;
using System.Drawing.Design;
using System.Web.UI.Design.WebControls;
using System.Web.UI;
using System.Resources;
using System.Text.RegularExpressions;
using System.Runtime.Remoting;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Security.Cryptography.X509Certificates;

namespace fx220U
{
    internal sealed class RegexMatcher
    {
        public RegexMatcher(string pattern)
          : this(pattern, 0)
        {
        }

        private RegexOptions options = RegexOptions.None;
        private string pattern = "";

        public RegexMatcher(string pattern, int flags)
        {
            this.options = RegexOptions.None;
            // Bit 1 takes priority over bit 2, so flags 3 yields Singleline only and never
            // Multiline.
            if ((flags & 1) == 1)
                this.options |= RegexOptions.Singleline;
            else if ((flags & 2) == 2)
                this.options |= RegexOptions.Multiline;
            if ((flags & 4) == 4)
                this.options |= RegexOptions.IgnoreCase;
            this.options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public Cik Matches(string input)
        {
            // The pattern is parsed only here, so an invalid pattern throws on each call rather
            // than in the constructor.
            Cik cik = new Cik(input, Regex.Matches(input, this.pattern, this.options));
            return cik;
        }
    }
}
