using System.Globalization;

namespace App.Records {
    internal static class ExceptionFactory {
        /// <summary>
        /// Fills the {0}, {1}, ... places of a provider message.
        /// </summary>
        public static string H(string format, params object[] args) {
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }
    }
}
