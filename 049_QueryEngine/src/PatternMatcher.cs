/*
 * Stores a regex pattern together with RegexOptions built from integer flag bits.
 */
namespace QueryEngine
{
    using System;
    using System.Text.RegularExpressions;

    [Serializable]
    internal class PatternMatcher
    {
        private RegexOptions options;
        private string pattern;

        public PatternMatcher(string pattern, int flags)
        {
            this.options = RegexOptions.None;
            // Bit 1 selects Singleline and takes precedence: Multiline from bit 2 is added only
            // when bit 1 is clear, so flags 3 give Singleline alone.
            bool flag = (flags & 1) == 1;
            if (!flag)
            {
                bool flag2 = (flags & 2) == 2;
                if (flag2)
                {
                    this.options |= RegexOptions.Multiline;
                }
            }
            else
            {
                this.options |= RegexOptions.Singleline;
            }
            flag = (flags & 4) == 4;
            if (flag)
            {
                this.options |= RegexOptions.IgnoreCase;
            }
            // Bit 4 adds IgnoreCase; CultureInvariant is added in every case.
            this.options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
    }
}
