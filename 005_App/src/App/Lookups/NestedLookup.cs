/*
 * Declares one static, initially null map of inner maps, plus a string map per instance.
 */
using System;

namespace App.Lookups
{
    partial class NestedLookup
    {
        private static StringMap<String, StringMap<String, String>> lookups = null;
		private StringMap<String, String> values = new StringMap<String, String>();

        /// <summary>
        /// Private, so only code inside this class can create instances.
        /// </summary>
        private NestedLookup()
        {
        }
    }
}
