namespace DataProviders {
    /// <summary>
    /// String checks of the provider.
    /// </summary>
    internal static class KeywordValidator {
        /// <summary>
        /// True for null or "".
        /// </summary>
        public static bool uh(string value) {
            return string.IsNullOrEmpty(value);
        }
    }
}
