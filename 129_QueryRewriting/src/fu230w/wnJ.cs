/*
 * Shared singleton that maps names to aliases: j returns the stored alias only when kind equals
 * qn.c and DK.cr on the looked-up value is false; otherwise it returns the name unchanged.
 */
namespace fu230w
{
    using System;
    using GovT23;

    internal class wnJ : R
    {
        private RKZ<string, string> aliases = null;

        protected internal wnJ()
        {
            aliases = new RKZ<string, string>();
        }

        public string j(string kind, string name)
        {
            string result = name;
            if (kind.Equals(qn.c))
            {
                string alias = aliases.P(name);
                if (!DK.cr(alias))
                {
                    result = alias;
                }
            }
            return result;
        }

        public static wnJ a = new wnJ();
    }
}
