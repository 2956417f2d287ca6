/*
 * Keeps per-instance string values and string-array rows, alongside static string-keyed caches
 * that every instance shares.
 */
namespace alviNor {
    internal partial class MetadataStore {
        /// <summary>
        /// Static fields start null until assigned.
        /// </summary>
        private static xjF<string,xjF<string,string>> nestedCache;
        private static xjF<string, System.Collections.Generic.List<string[]>> rowCache;
        private xjF<string, string> values = new xjF<string, string>();
        private System.Collections.Generic.List<string[]> rows = (System.Collections.Generic.List<string[]>) new RCR<string[]>();
        /// <summary>
        /// Private, so only code inside this partial class can create instances.
        /// </summary>
        private MetadataStore(){}
    }
}
