/*
 * Holds one static nested PMj shared across the class, plus one PMj per instance.
 */
using dalmenex._6;

namespace brarenex
{
    internal partial class wM
    {
        private static PMj<string, PMj<string, string>> sections;

        private PMj<string, string> values = new PMj<string, string>();

        /// <summary>
        /// Being private, this lets only code inside wM create instances.
        /// </summary>
        private wM()
        {
        }
    }
}
