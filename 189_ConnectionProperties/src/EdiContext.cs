using System.Data.Common;

namespace ConnectionProperties {
    /// <summary>
    /// Mutable holder for two integer fields with no validation.
    /// </summary>
    internal sealed class EdiContext {
        public int First;
        public int Second;
        /// <summary>
        /// Both fields start at zero.
        /// </summary>
        public EdiContext() {}
    }
}
