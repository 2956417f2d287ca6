/*
 * Holds a regex pattern plus options derived from a bit flag. t runs Regex.Matches over its input
 * and wraps the input and the matches in a TAc. W is a one-call helper: it builds a TAI with
 * default options, runs t, and returns either the TAc's S result or the original text, depending
 * on m.
 */
using System.Text.RegularExpressions;

namespace calneRen
{
    // TAI  = Text Analize Instrument
    // TAc  = Text Analize container
    // TAco = Text Analize container object
    // TAp  = Text Analize process

    internal sealed class TAI
    {
        RegexOptions _regexOpt = RegexOptions.None;
        string _strPattern = "";

        public TAI(string strPattern)
            : this(strPattern, 0)
        {

        }

        public TAI(string strPattern, int intOpt)
        {
            _regexOpt = RegexOptions.None;

            // Bit 1 takes precedence over bit 2, so intOpt 3 yields Singleline only; bit 4 adds
            // IgnoreCase independently, so intOpt 5 yields Singleline plus IgnoreCase.
            if ((intOpt & 1) == 1)
            {
                _regexOpt |= RegexOptions.Singleline;
            }
            else if ((intOpt & 2) == 2)
            {
                _regexOpt |= RegexOptions.Multiline;
            }

            if ((intOpt & 4) == 4)
            {
                _regexOpt |= RegexOptions.IgnoreCase;
            }
            // Added for every intOpt value, including 0.
            _regexOpt |= RegexOptions.CultureInvariant;

            _strPattern = strPattern;
        }

        public TAc t(string InputStr)
        {

            //入力文字列取得
            TAc TAc_this = new TAc(InputStr, System.Text.RegularExpressions.Regex.Matches(InputStr, _strPattern, _regexOpt));

            return TAc_this;
        }

        /// <summary>
        /// Goes through the one-argument constructor, so intOpt is 0 and matching is case
        /// sensitive.
        /// </summary>
        public static string W(string strText, string _strPattern, string vReplase)
        {

            var TAI_this = new TAI(_strPattern);

            TAc TAc_this = TAI_this.t(strText);

            if (TAc_this.m())
            {
                return TAc_this.S(vReplase);
            }
            else
            {
                // When m() is false, the input comes back unchanged.
                return strText;
            }
        }
    }
}
