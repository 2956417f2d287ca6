using System.Globalization;

namespace TorreDex {
    /// <summary>
    /// Builds the ExcelServices provider's error texts.
    /// </summary>
    internal static class ExcelServicesMessages {
        /// <summary>
        /// Fills the message's {0}, {1}... with args.
        /// </summary>
        public static string Format(string message, object[] args) {
            return string.Format(CultureInfo.InvariantCulture, message, args);
        }
    }
}
