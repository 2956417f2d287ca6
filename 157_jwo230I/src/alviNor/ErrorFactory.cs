using System.Globalization;

namespace alviNor {
    /// <summary>
    /// Builds the provider's message texts.
    /// </summary>
    internal static class ErrorFactory {
        /// <summary>
        /// Fills the message's {0}, {1}... with args, with the invariant culture.
        /// </summary>
        public static string V(string message, params object[] args) {
            return string.Format(CultureInfo.InvariantCulture, message, args);
        }
    }
}
