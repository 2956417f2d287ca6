using System.Text.RegularExpressions;

namespace dvo160T
{
    /// <summary>
    /// The result of a parse: the parsed data and the matches found in it.
    /// </summary>
    internal sealed class ParseResult
    {
        private string data = "";
        private MatchCollection matches = null;

        public ParseResult(string data, MatchCollection matches)
        {
            this.data = data;
            this.matches = matches;
        }
    }
}
