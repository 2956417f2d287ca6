namespace rso150G
{
    internal sealed class RegexMatcher
    {
        public RegexMatcher(string pattern) : this(pattern, 0)
        {
        }
        private System.Text.RegularExpressions.RegexOptions _options = System.Text.RegularExpressions.RegexOptions.None;
        private string _pattern = "";
        public RegexMatcher(string pattern, int flags)
        {
            _options = System.Text.RegularExpressions.RegexOptions.None;
            var flagMissing = ((flags & 1) != 1);
            if (flagMissing == false)
            {
                _options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            flagMissing = ((flags & 2) != 2);
            if (flagMissing == false)
            {
                _options |= System.Text.RegularExpressions.RegexOptions.Multiline;
            }
            flagMissing = ((flags & 4) != 4);
            if (flagMissing == false)
            {
                _options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            _options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            _pattern = pattern;
        }

        public MBr Match(string input)
        {
            var result = new MBr(input, System.Text.RegularExpressions.Regex.Matches(input, _pattern, _options));
            return result;
        }
    }
}
