using System.Diagnostics.CodeAnalysis;

namespace Archiving {
    /// <summary>
    /// Holds date-time parsers registered by format string.
    /// </summary>
    internal class FormatRegistry {
        #region Variables

        /// <summary>
        /// The list of registered parsers, mapped by format
        /// string.
        /// </summary>
        private KeyedStore<string, TimeOfDay> parsers;

        /// <summary>
        /// The list of keys to the registered parsers, in the
        /// order that they are to be processed.
        /// </summary>
        private ItemList2<string> order;
        /// <summary>
        /// Options used by the registered parsers; the default constructor passes new defaults.
        /// </summary>
        private ParseOptions2 options;

        #endregion

        #region Methods

        public FormatRegistry()
            : this(new ParseOptions2()) {
        }

        public FormatRegistry(ParseOptions2 options) {
            parsers = new KeyedStore<string, TimeOfDay>();
            order = new ItemList2<string>();
            this.options = options;
        }

        #endregion
    }
}
