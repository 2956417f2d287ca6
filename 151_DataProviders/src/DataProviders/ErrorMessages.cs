using System.Globalization;

namespace DataProviders {
    /// <summary>
    /// Builds the provider's message texts.
    /// </summary>
    internal static class ErrorMessages {
        /// <summary>
        /// Fills the message's {0}, {1}... with args, with the invariant culture.
        /// </summary>
        public static string h(string message, params object[] args) {
            return string.Format(CultureInfo.InvariantCulture, message, args);
        }
    }
}
