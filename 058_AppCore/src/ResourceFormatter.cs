namespace App {
    using System.Globalization;

    /// <summary>
    /// Fills the {0}, {1}, ... places of a provider message, under the member name each caller
    /// uses.
    /// </summary>
    internal static class ResourceFormatter {
        public static string F(string format, params object[] args) {
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }

        public static string o(string format, object[] args) {
            return F(format, args);
        }

        public static string t(string format, object[] args) {
            return F(format, args);
        }
    }
}
