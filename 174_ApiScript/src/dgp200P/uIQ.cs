/*
 * Reads a sample-setting string into a sample size, a recent flag and a none flag. Instances are
 * made only through the static factory u.
 */
using dgp200P;

namespace dgp200P
{
    internal class uIQ
    {
        /// <summary>
        /// Defaults are 100, recent true and none false; all three stay unchanged whenever
        /// NJ.ih(srs) is true.
        /// </summary>
        private int sampleSize = 100;
        private bool recent = true;
        private bool none = false;

        private uIQ()
        {
        }

        internal static uIQ u(string srs, int defSampleSize)
        {
            uIQ result = new uIQ();
            bool check;
            // A defSampleSize of zero or less keeps the default of 100.
            check = 0 < defSampleSize;
            if (check)
            {
                result.sampleSize = defSampleSize;
            }
            check = !NJ.ih(srs);
            if (check)
            {
                // A match with "None" sets none and leaves recent at its default of true.
                check = NJ.wa("None", srs);
                if (check)
                {
                    result.none = true;
                }
                else
                {
                    // Any other text clears recent first. It is set back only when the first comma
                    // token matches "RowScan" and the second matches "Recent". So "RowScan,Recent"
                    // gives true, while "RowScan" alone or any other text gives false.
                    result.recent = false;
                    string[] toks = NJ.VV(srs, ",");
                    check = null != toks && toks.Length > 0;
                    if (check)
                    {
                        check = NJ.wa("RowScan", toks[0]);
                        if (check)
                        {
                            check = toks.Length > 1;
                            if (check)
                            {
                                check = NJ.wa("Recent", toks[1]);
                                if (check)
                                {
                                    result.recent = true;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        public bool H()
        {
            bool recent = this.recent;
            return recent;
        }

        public bool L()
        {
            bool none = this.none;
            return none;
        }
    }
}
