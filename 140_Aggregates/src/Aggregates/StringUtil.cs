namespace Aggregates {
    /// <summary>
    /// String checks of the provider.
    /// </summary>
    internal static class StringUtil {
        /// <summary>
        /// True for null or "".
        /// </summary>
        public static bool IsClearKeyName(string value) {
            return string.IsNullOrEmpty(value);
        }
    }
}
