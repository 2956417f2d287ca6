namespace App.Events {
    /// <summary>
    /// String checks of the provider.
    /// </summary>
    internal static class KeywordValidator {
        /// <summary>
        /// True for null or "".
        /// </summary>
        public static bool IsEmpty(string value) {
            return string.IsNullOrEmpty(value);
        }
    }
}
