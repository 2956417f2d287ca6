/*
 * Holds a regex pattern and options built from integer bit flags, then runs the pattern over input
 * strings and hands each input with its matches to mni.
 */
#pragma warning disable IDE1006 // Naming Styles
#pragma warning disable CS0109 // Member does not hide an inherited member
#pragma warning disable IDE0029 // Null checking
#pragma warning disable IDE0018 // Inline variable declaration
#pragma warning disable CS1591
#pragma warning disable IDE0044 // Make field readonly
#pragma warning disable IDE0060 // Remove unused parameter

namespace cos160A
{
    internal sealed class mnU
    {
        /// <summary>
        /// Passing flags 0 leaves CultureInvariant as the only option.
        /// </summary>
        public mnU(string pattern) : this(pattern, 0)
        {

        }

        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string regexPattern = "";

        public mnU(string pattern, int flags)
        {
            options = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 selects Singleline and, being checked first, suppresses the Multiline of bit
            // 2: flags 3 yields Singleline only, while flags 6 yields Multiline plus IgnoreCase.
            bool notSet = !((flags & 1) == 1);
            if (!notSet)
            {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else
            {
                notSet = !((flags & 2) == 2);
                if (!notSet)
                {
                    options |= System.Text.RegularExpressions.RegexOptions.Multiline;
                }
            }
            notSet = !((flags & 4) == 4);
            if (!notSet)
            {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // CultureInvariant is added whatever the flags hold.
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            regexPattern = pattern;
        }

        public mni E(string input)
        {
            // The static Regex.Matches call throws on a null input or pattern, and its
            // MatchCollection finds matches lazily as it is enumerated.
            mni result = new mni(input, System.Text.RegularExpressions.Regex.Matches(input, regexPattern, options));
            return result;
        }
    }
}
