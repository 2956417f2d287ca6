/*
 * Converts an integer flag set into .NET regex options in the constructor; T then matches the
 * stored pattern against an input and passes the input and its matches to an Rvi.
 */
using System;

namespace rfo220k
{
    //Wrapper around .net Regex	
    internal sealed class Rvv
    {
        public Rvv(string pattern)
            : this(pattern, 0)
        {
        }
        private System.Text.RegularExpressions.RegexOptions _regexOptions = System.Text.RegularExpressions.RegexOptions.None;
        private string _pattern = "";
        public Rvv(string pattern, int options)
        {
            _regexOptions = System.Text.RegularExpressions.RegexOptions.None;
            //Convert Options

            if ((options & 1) == 1)
            {
                _regexOptions |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else if ((options & 2) == 2)
            {
                _regexOptions |= System.Text.RegularExpressions.RegexOptions.Multiline;
            }
            if ((options & 4) == 4)
            {
                _regexOptions |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // Always added, so case folding does not depend on the current culture.
            _regexOptions |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;

            _pattern = pattern;
        }

        //Returns all matches of the pattern in the input
        public Rvi T(string inputStr)
        {
            // Static Regex.Matches keeps no Regex object, so an invalid pattern throws here rather
            // than in the constructor.
            Rvi re_matches = new Rvi(inputStr, System.Text.RegularExpressions.Regex.Matches(inputStr, _pattern, _regexOptions));
            return re_matches;
        }
    }
}
