using System;

namespace ODataConnector {
    /// <summary>
    /// Label, prefix and URI of a namespace.
    /// </summary>
    internal sealed class ElementRecord {

        /// <summary>
        /// Label.
        /// </summary>
        public String Label = "";

        /// <summary>
        /// Prefix string.
        /// </summary>
        public String Prefix = "";

        /// <summary>
        /// URI
        /// </summary>
        public String Uri = "";

    }
}
