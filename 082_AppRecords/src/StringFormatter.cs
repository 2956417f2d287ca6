using System.Globalization;

namespace App {
    internal static class StringFormatter {
        /// <summary>
        /// Fills the {0}, {1}, ... places of a provider message.
        /// </summary>
        public static string P(string format, params object[] args) {
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }
    }
}
