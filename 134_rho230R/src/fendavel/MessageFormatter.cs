using System.Globalization;

namespace fendavel {
    /// <summary>
    /// Builds the provider's message texts.
    /// </summary>
    internal static class MessageFormatter {
        /// <summary>
        /// Fills the message's {0}, {1}... with args, with the invariant culture.
        /// </summary>
        public static string Format(string message, params object[] args) {
            return string.Format(CultureInfo.InvariantCulture, message, args);
        }
    }
}
