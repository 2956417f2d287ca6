using System.Globalization;

namespace dwo240f {
    /// <summary>
    /// Builds the provider's message texts.
    /// </summary>
    internal static class hN {
        /// <summary>
        /// Fills the message's {0}, {1}... with args, with the invariant culture.
        /// </summary>
        public static string j(string message, params object[] args) {
            return string.Format(CultureInfo.InvariantCulture, message, args);
        }
    }
}
