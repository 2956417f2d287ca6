using System.Globalization;

namespace CertificateSelector {
    internal static class MessageFormatter {
        /// <summary>
        /// Fills the {0}, {1}, ... places of a provider message.
        /// </summary>
        public static string u(string format, params object[] args) {
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }
    }
}
