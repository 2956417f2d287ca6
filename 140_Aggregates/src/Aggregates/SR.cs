using System.Globalization;

namespace Aggregates {
    /// <summary>
    /// Builds the provider's message texts.
    /// </summary>
    internal static class SR {
        /// <summary>
        /// Fills the message's {0}, {1}... with args, with the invariant culture.
        /// </summary>
        public static string TR(string message, params object[] args) {
            return string.Format(CultureInfo.InvariantCulture, message, args);
        }
    }
}
