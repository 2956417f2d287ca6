namespace Compression {
    /// <summary>
    /// String checks of the provider.
    /// </summary>
    internal static class StringUtil {
        /// <summary>
        /// True for null or "".
        /// </summary>
        public static bool Ts(string value) {
            return string.IsNullOrEmpty(value);
        }
    }
}
