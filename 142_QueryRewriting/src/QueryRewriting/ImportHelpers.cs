namespace QueryRewriting {
    /// <summary>
    /// String checks of the provider.
    /// </summary>
    internal static class ImportHelpers {
        /// <summary>
        /// True for null or "".
        /// </summary>
        public static bool IsNullOrEmpty(string value) {
            return string.IsNullOrEmpty(value);
        }
    }
}
